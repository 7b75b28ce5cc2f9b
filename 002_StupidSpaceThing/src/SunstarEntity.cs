/*
 * A very small flying body, the smallest scale among these entities, with a radius-2 collision
 * circle and drag 2. It sets no armour, unlike the other entities. Its update adds nothing to
 * FlyingEntity's. InitModel must run before construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class SunstarEntity : FlyingEntity
    {
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public SunstarEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.00015f)
        {
            float radius = 2f;

            colObject = new ColCircle(this, 1.0f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 2;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
