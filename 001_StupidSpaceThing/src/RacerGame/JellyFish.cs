/*
 * Drives a spinning jellyfish unit that costs 1500 credits and takes 6000 ms to build. Each Update
 * spins its physics body, copies the body's angle to the model's yaw, and fires periodic radial
 * bullet bursts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class JellyFish : Unit
    {
        public static int _ProductionCost = 1500;
        public static int _ProductionTime = 6000;

        public override int ProductionTime { get { return _ProductionTime; } }
        public override int ProductionCost { get { return _ProductionCost; } }

        public JellyFish(Vector3 position)
            : base(new JellyFishEntity(position))
        {
            massModifier = 50;
        }

        private const int cooldownTime = 100;
        /// <summary>
        /// Counts Updates, not time. Values 0 to 3 fire a burst, 4 through 100 only increment, and
        /// 101 resets to 0, so one cycle is 102 Updates with 4 bursts.
        /// </summary>
        private int lastShot;
        public override void Update(RealGameTime gameTime)
        {

            Entity.ColObject.Body.ApplyAngularImpulse(20);
            Entity.ColObject.Body.AngularVelocity /= 1.01f;
            Entity.Rotation = Quaternion.CreateFromYawPitchRoll(Entity.ColObject.Body.Rotation, 0, 0);
            Entity.UpdateRotationMatrix();
            if (lastShot < 4)
            {
                float rotation = Entity.ColObject.Body.Rotation;
                // Fires in ten directions 36 degrees apart in the XZ plane, with six bullets each,
                // so one burst is 60 bullets. Each bullet is given an offset of 0.8 times the
                // circle radius along its direction.
                for (int i = 0; i < 10; i++)
                {
                    Vector3 direction = new Vector3((float)Math.Sin(rotation), 0, (float)Math.Cos(rotation));
                    Vector3 pos = direction * ((ColCircle)Entity.ColObject).Radius * 0.8f;
                    for (int j = 0; j < 6; j++)
                        Bullets.Fire(new Bullet(Faction.Color, this, direction, pos, gameTime, true));
                    rotation += (float)Math.PI * 2 / 10f;
                }

                lastShot++;
            }
            else if (lastShot > cooldownTime) lastShot = 0;
            else lastShot++;

            base.Update(gameTime);
        }

    }
}
