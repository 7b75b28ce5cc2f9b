/*
 * A small floating mine that spins about its vertical axis every update, then defers to
 * FlyingEntity. The constructor gives it armour 3, a radius-2 collision circle and moderate drag.
 * InitModel must run before construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace StupidSpaceThing
{
    class MineEntity : FlyingEntity
    {
        /// <summary>
        /// Rotation added about the Y axis on each update; at 0.02 a full turn takes about 314
        /// updates.
        /// </summary>
        public float Spin = 0.02f;

        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public MineEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.0015f)
        {
            armor = 3;

            float radius = 2f;

            colObject = new ColCircle(this, 5.0f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 6;
        }

        public override void Update(GameTime gameTime)
        {
            Rotate(0, Spin, 0);

            base.Update(gameTime);
        }
    }
}
