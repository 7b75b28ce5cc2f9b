/*
 * Heavily armored flying entity with a circular physics body that starts at 0.001 scale, raised by
 * the map's maximum height offset; InitModel must be called before any pylon is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RacerGame;

namespace StupidSpaceThing
{
    class PylonEntity : FlyingEntity
    {
        static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public PylonEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.001f)
        {
            float radius = 3.0f;
            armor = 10000;
            colObject = new ColCircle(this, 2.0f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 1.0f;
        }

        /// <summary>
        /// Empty, so no life quad is drawn for pylons.
        /// </summary>
        public override void DrawLifeQuad(Camera camera) { }
        
    }
}
