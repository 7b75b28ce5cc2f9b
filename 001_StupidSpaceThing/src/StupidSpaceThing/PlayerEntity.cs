/*
 * Defines the player's flying ship with a shared model, a light collision circle with heavy drag,
 * slow constant healing and spin, and controller vibration when hit.
 */
#region Using Directives

using FarseerGames.FarseerPhysics;
using StupidSpaceThing.MenuSystem;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace StupidSpaceThing
{
    class PlayerEntity : FlyingEntity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }


        /// <summary>
        /// _model must be set through InitModel before this runs.
        /// </summary>
        public PlayerEntity(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.0007f)
        {
            armor = 15f;
            float radius = 2;
            colObject = new ColCircle(this, 1, radius);

            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 3.5f;
        }

        public override void Update(RealGameTime gameTime)
        {
            // Healing and the 0.1 spin are applied per Update call, so their real rate depends on
            // how often Update runs.
            Heal(0.05f);
            Rotate(0, 0.1f, 0);
            base.Update(gameTime);
        }

        public override void DrawLifeQuad(Camera camera)
        {
            // The life quad is hidden once the owning Player has died; FactionEntity must be a
            // Player here or the cast throws.
            if (!((Player)FactionEntity).Died)
                base.DrawLifeQuad(camera);
        }

        public override void ApplyDamage(float damage, FactionEntity attacker)
        {
            // Vibration grows with damage relative to armor: with Armor at 15, a hit of 30 adds 30
            // / 15 / 10 = 0.2 to the first vibration slot.
            TopMenu.Vibration[0] += damage / Armor / 10;
            base.ApplyDamage(damage, attacker);
        }
    }
}
