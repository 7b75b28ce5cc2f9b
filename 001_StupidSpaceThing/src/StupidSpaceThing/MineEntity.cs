/*
 * Spinning mine with armor 3, scaled 0.0015 and raised by Map.MaxHeightOffset. InitModel must set
 * the shared model before construction. Its life bar is never updated or drawn.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class MineEntity : FlyingEntity
    {
        private static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }
        public float Spin = 0.02f;

        public MineEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.0015f)
        {
            armor = 3; //Thick outer shell protecting the mines
            var radius = 2f;
            // Outside a running game there is no collision object, so FlyingEntity's force
            // movement applies instead.
            if (MenuSystem.TopMenu.GameRunning)
            {
                colObject = new ColCircle(this, 5, radius);
                colObject.Geom.RestitutionCoefficient = 0.7f;
                colObject.Geom.FrictionCoefficient = 0.2f;
                colObject.Body.LinearDragCoefficient = 6;
            }
        }

        public override void UpdateLifeDraw() { }
        /// <summary>
        /// Adds Spin radians of yaw on each update before the base movement.
        /// </summary>
        public override void Update(RealGameTime gameTime)
        {
            //Spin!
            Rotate(0, Spin, 0);
            base.Update(gameTime);
        }
        public override void DrawLifeQuad(Camera camera) { }
    }
}
