/*
 * The player's flying body. Unlike the other flying entities, it is placed exactly at the given
 * position, with no height offset. On each update it heals a little and spins before
 * FlyingEntity's update runs. InitModel must run before construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace StupidSpaceThing
{
    class PlayerEntity : FlyingEntity
    {
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }


        public PlayerEntity(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.0007f)
        {
            armor = 3;

            float radius = 2f;

            colObject = new ColCircle(this, 1.0f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 3.5f;
        }

        public override void Update(GameTime gameTime)
        {
            // Regenerates by 0.05 per update, so 60 updates restore 3 points, the full starting
            // armour.
            Heal(0.05f);

            Rotate(0, 0.1f, 0);

            base.Update(gameTime);
        }
    }
}
