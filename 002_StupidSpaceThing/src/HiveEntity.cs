/*
 * Builds a hive from a model shared by all hives, raised by the map's maximum height, with a
 * heavy, static, fully bouncy, frictionless 18 by 18 collision rectangle.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class HiveEntity : Entity
    {
        static Model _model;
        /// <summary>
        /// Must run before any hive is constructed, because the constructor hands _model to the
        /// base.
        /// </summary>
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public HiveEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, .004f)
        {
            this.armor = 100f;
            this.colObject = new ColRect(this, 1400f, 18, 18);
            this.colObject.Geom.RestitutionCoefficient = 1f;
            this.colObject.Geom.FrictionCoefficient = 0f;
            this.colObject.Body.IsStatic = true;
        }
    }
}
