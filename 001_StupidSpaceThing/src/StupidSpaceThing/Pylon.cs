/*
 * A unit that flees the player, can show puzzle info when the player is near, and counts as caught
 * at close range. Each update can freeze its motion and then reacts to the player's distance. It
 * then spins the physics body and copies that rotation into the entity before the base update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RacerGame;

namespace StupidSpaceThing
{
    class Pylon : Unit
    {
        bool caught = false;
        public bool Moving = true;
        public Level3_PuzzleGuide InfoText;
        bool infoIsShowing = false;
        public Pylon(Vector3 position)
            : base(new PylonEntity(position))
        {
            massModifier = 5;
        }
        public override void Update(RealGameTime gameTime)
        {
            if (!Moving)
                Entity.ColObject.Body.LinearVelocity = Vector2.Zero;
            if (Game1.Player != null)
            {
                float distance = Vector3.Distance(Position, Game1.Player.Position);
                // Within 40 units the pylon is pushed away from the player, since the direction
                // runs from the player to the pylon.
                if (Moving && distance < 40)
                    ApplyForce(Vector2.Normalize(Position2D - Game1.Player.Position2D) * 100, false);
                if (InfoText != null)
                {
                    // The flag makes the guide open once on entering 12 units and close once on
                    // leaving, instead of on every frame.
                    if (distance < 12 && !infoIsShowing)
                    {
                        GuideSystem.ShowPriority(InfoText);
                        infoIsShowing = true;
                    }
                    else if (distance >= 12 && infoIsShowing)
                    {
                        GuideSystem.ClosePriority();
                        infoIsShowing = false;
                    }
                }
                if (distance < 6 && !Entity.Dead && !Game1.Player.Died)
                {
                    caught = true;
                    if (Game1.Level == 1)
                    {
                        Entity.Die();
                        LevelSystem.Level1_CatchPylon();
                    }
                }
            }

            // The constant impulse is damped by dividing the angular velocity by 1.01 each frame,
            // so the spin levels off instead of growing.
            Entity.ColObject.Body.ApplyAngularImpulse(2);
            Entity.ColObject.Body.AngularVelocity /= 1.01f;
            Entity.Rotation = Quaternion.CreateFromYawPitchRoll(Entity.ColObject.Body.Rotation, 0, 0);
            Entity.UpdateRotationMatrix();
            base.Update(gameTime);
        }
        /// <summary>
        /// Setting caught first lets the failure message show only once. Once the pylon has been
        /// caught, this does nothing.
        /// </summary>
        public override void Die()
        {
            if (!caught && Game1.Level == 1)
            {
                caught = true;
                GuideSystem.ShowPriority(new TextGuide(
                        "You have to get the file before its faction is eliminated!",
                        Game1.SpriteFont,
                        TextAlign.Both,
                        1,
                        Color.White,
                        3000d,
                        restart), true);
            }
        }
        private static void restart()
        {
            Game1.Game.Reset();
        }
    }
}
