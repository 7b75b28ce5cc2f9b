/*
 * Flying entity for a player, with armor 20, a small circle collider, slow healing and a constant
 * spin each Update. It renders its life value into a 40 by 40 texture shown on a quad above it. It
 * adds controller vibration when damaged, and on death awards a point to each other living player.
 * InitModel must run before construction, and Init before UpdateLifeDraw, because Init creates the
 * render target and LifeQuad.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using StupidSpaceThing;

namespace RacerGame
{
    class PlayerEntity : FlyingEntity
    {
        private static Model _model;

        private GraphicsDevice device;
        private RenderTarget2D lifeTarget;
        public Quad LifeQuad;

        public PlayerIndex PlayerIndex;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public PlayerEntity(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.0007f)
        {
            armor = 20;
            float size = 2f;
            colObject = new ColCircle(this, 1, size);

            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;

            colObject.Body.LinearDragCoefficient = 3.5f;
        }


        public void Init(GraphicsDevice device)
        {
            this.device = device;
            lifeTarget = new RenderTarget2D(
                device, 
                40,
                40,
                1,
                SurfaceFormat.Color,
                MultiSampleType.None,
                0);
            LifeQuad = new Quad(null);
            LifeQuad.Scale = 3;
            LifeQuad.Rotation = Matrix.CreateRotationX(-MathHelper.PiOver2);
        }

        public override void Update(RealGameTime gameTime)
        {
            // Heal(0.06) runs once per Update, so the healing rate follows the Update rate rather
            // than elapsed time.
            Heal(0.06f);
            Rotate(0, 0.1f, 0);
            base.Update(gameTime);
        }

        public void UpdateLifeDraw()
        {
            TextureTools.Begin(lifeTarget);

            string life = Life.ToString("N0");
            Vector2 size = RacerGame.SpriteFont.MeasureString(life);
            TextureTools.SpriteBatch.DrawString(RacerGame.SpriteFont,
                                   life,
                                   new Vector2(20 - (size.X / 2), 0),
                                   GetLifeColor(), 0, Vector2.Zero, 1, SpriteEffects.None, 0);


            LifeQuad.Texture = TextureTools.End();

            LifeQuad.Position = Position + new Vector3(0, 7, 0);
        }

        public override void ApplyDamage(float damage, FactionEntity attacker)
        {
            // Vibration grows by damage / Armor / 10, so 20 damage against Armor 20 adds 0.1.
            StupidSpaceThing.MenuSystem.TopMenu.Vibration[(int)PlayerIndex] += damage / Armor / 10;
            base.ApplyDamage(damage, attacker);
        }

        public override void Die()
        {
            // Scoring is skipped when this entity is already dead, its faction is defeated or the
            // game has ended.
            if (!Dead && !FactionEntity.Faction.Defeated && !RacerGame.Ended)
                foreach (KeyValuePair<PlayerIndex, Player> player in RacerGame.Players)
                    if (player.Value.Entity != this && !player.Value.Entity.Dead)
                        player.Value.Score++;
           base.Die();
        }
    }
}
