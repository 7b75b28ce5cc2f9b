/*
 * Creates a small flying unit with armor 6 from a shared model, which InitModel must supply before
 * construction. It is lifted by Map.MaxHeightOffset and collides as a radius-2 circle with some
 * bounce, light friction and linear drag.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;

namespace StupidSpaceThing
{
    class ScorpionEntity : FlyingEntity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public ScorpionEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.001f)
        {
            float radius = 2f;
            armor = 6f;

            colObject = new ColCircle(this, 1f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 2f;
        }
    }
}
