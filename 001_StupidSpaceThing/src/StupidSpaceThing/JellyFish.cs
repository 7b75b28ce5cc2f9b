/*
 * Controls a jellyfish unit costing 1500 credits and 6000 ms to build. Every Update it spins its
 * body, damps the spin and copies the body angle to the model's yaw. While Shooting is set, it
 * spins harder and fires radial bursts using bullets obtained from Bullets.GetBullet.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    class JellyFish : Unit
    {
        public static int _ProductionCost = 1500;
        public static int _ProductionTime = 6000;

        public override int ProductionTime { get { return _ProductionTime; } }
        public override int ProductionCost { get { return _ProductionCost;  } }
        
        public JellyFish(Vector3 position)
            : base(new JellyFishEntity(position))
        {
            massModifier = 50;
        }

        private const int cooldownTime = 20;
        /// <summary>
        /// Update counter for the firing cycle: 0 to 3 fire, 4 to 20 wait, and 21 resets, giving a
        /// 22-Update cycle. It keeps its value while Shooting is false, so firing resumes where it
        /// stopped.
        /// </summary>
        private int lastShot;
        public bool Shooting;
        public override void Update(RealGameTime gameTime)
        {
            // Impulse size is 4 while shooting and 1 otherwise, and it is applied as negative
            // spin. Dividing angular velocity by 1.01 afterwards keeps the spin from growing
            // without limit.
            float rot = 4;
            if (Shooting)
            {

                if (lastShot < 4)
                {
                    float rotation = Entity.ColObject.Body.Rotation;
                    // Ten directions 36 degrees apart, with six bullets in each, give 60 bullets
                    // per burst, each offset by 0.8 of the circle radius.
                    for (int i = 0; i < 10; i++)
                    {
                        Vector3 direction = new Vector3((float)Math.Sin(rotation), 0, (float)Math.Cos(rotation));
                        Vector3 pos = direction * ((ColCircle)Entity.ColObject).Radius * 0.8f;
                        for (int j = 0; j < 6; j++)
                            Bullets.Fire(Bullets.GetBullet(Faction.Color, this, direction, pos, gameTime, true));
                        rotation += (float)Math.PI * 2 / 10f;
                    }

                    lastShot++;
                }
                else if (lastShot > cooldownTime) lastShot = 0;
                else lastShot++;
            }
            else rot = 1;
            Entity.ColObject.Body.ApplyAngularImpulse(-rot);
            Entity.ColObject.Body.AngularVelocity /= 1.01f;
            Entity.Rotation = Quaternion.CreateFromYawPitchRoll(Entity.ColObject.Body.Rotation, 0, 0);
            Entity.UpdateRotationMatrix();


            base.Update(gameTime);

        }
       
    }
}
