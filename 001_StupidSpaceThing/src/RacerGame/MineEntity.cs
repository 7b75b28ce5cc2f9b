/*
 * A spinning mine that shares one model across all mines. InitModel must run before any mine is
 * built, because the constructor hands that shared model to the base. Each update turns the mine
 * by Spin through Rotate, then runs the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class MineEntity : FlyingEntity
    {
        static Model _model;
        public float Spin = 0.02f;
        public static void InitModel(Model model)
        {
            _model = model;
        }
        public MineEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.0015f)
        {
            armor = 3;
            float collisionSize = 2;
            colObject = new ColCircle(this, 5, collisionSize);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 6f;
        }
        public override void Update(RealGameTime gameTime)
        {
            Rotate(0, Spin, 0);
            base.Update(gameTime);
        }
    }
}
