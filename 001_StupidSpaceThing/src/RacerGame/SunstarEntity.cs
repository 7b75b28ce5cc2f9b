/*
 * Creates a flying entity from a shared model, which InitModel must set first, and raises it by
 * Map.MaxHeightOffset. It collides as a radius-2 circle with the same bounce, friction and drag
 * values as the scorpion but sets no armor. Its Update adds nothing to FlyingEntity's.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;
using FarseerGames.FarseerPhysics.Dynamics;

namespace RacerGame
{
    class SunstarEntity : FlyingEntity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public SunstarEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.00015f)
        {
            float radius = 2f;

            colObject = new ColCircle(this, 1f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 2f;
        }

        public override void Update(RealGameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
