/*
 * A Unit built on a MineEntity, with massModifier set to zero. Its Update first checks the blast
 * case, which returns early once it has run. Otherwise it checks for a trigger while untriggered,
 * or lowers the spin and regrows the mine once triggered, and then runs the base Unit update. The
 * blast pushes and damages only living entities of other factions that have a physics object.
 */
using System;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    /// <summary>
    /// Triggered by an enemy unit within 30 units or by any damage; it then spins faster until its
    /// Spin falls below -0.08 and explodes. Explosion force and damage fall off with distance.
    /// </summary>
    class Mine : Unit
    {
        private const float triggerDistance = 30;

        private bool triggered;
        public bool Triggered
        {
            get { return triggered; }
        }

        public Mine(Vector3 position)
            : base(new MineEntity(position))
        {
            massModifier = 0;
        }

        public override void Update(GameTime gameTime)
        {
            // Explodes either when it was killed while at full scale or when triggered and spun
            // down; at 0.002 per update the spin passes -0.08 after about 40 updates.
            if ((entity.Dead && entity.ScaleFactor == 1f) || (triggered && !entity.Dead && ((MineEntity)Entity).Spin < -0.08f))
            {
                // When the game has ended or the faction is defeated, the blast is skipped and
                // control falls through to the trigger and spin steps below.
                if (!Game1.Ended && !Faction.Defeated)
                {
                    if (!entity.Dead)
                        entity.Die();

                    Game1.CurMap.Bomb(Position2D, 100f, -5f);
                    foreach (Faction faction in Faction.Factions)
                        foreach (FactionEntity fentity in faction.FactionEntities)
                        {
                            if (!fentity.Entity.Dead && fentity.Faction != Faction && fentity.Entity.ColObject != null)
                            {
                                Vector2 dir = fentity.Position2D - Position2D;
                                float dist = dir.Length();
                                dir.Normalize();
                                // Force reaches zero at about 29.5 units, damage at about 21.8.
                                float force = MathHelper.Lerp(10000f, 0f, (float)Math.Pow(dist, 0.8f) / 15f);
                                // Past that range the Lerp turns negative and the check drops it.
                                // At 10 units, t is 10^0.8/15 ≈ 0.42, so the push is about 5800.
                                if (force > 0f)
                                    fentity.Entity.ColObject.Body.ApplyForce(dir * force);
                                // At 10 units, t is 10^0.9/16 ≈ 0.50, which gives about 353 damage
                                // before the target's armor divides it.
                                float damage = MathHelper.Lerp(700f, 0f, (float)Math.Pow(dist, 0.9f) / 16f);
                                if (damage > 0f)
                                    fentity.Entity.ApplyDamage(damage, this);
                            }
                        }
                    // Steps of 0.05 from 0 to below 2π give 126 bullets in a flat ring at the
                    // mine's height.
                    for (double angle = 0; angle < Math.PI * 2; angle += 0.05f)
                    {
                        Bullets.Fire(new Bullet(Faction.Color, this, new Vector3((float)Math.Sin(angle), 0f, (float)Math.Cos(angle)), Position.Y, gameTime, false));
                    }

                    base.Update(gameTime);
                    // Returning here skips the trigger and spin steps for this update.
                    return;
                }
            }

            if (!triggered)
            {
                // Life below 100 means the mine took damage, and Heal then refills it to the cap
                // of 100.
                if (entity.Life < 100)
                {
                    triggered = true;
                    entity.Heal(100);
                }
                else
                    foreach (Faction faction in Faction.Factions)
                    {
                        if (faction != Faction)
                        {
                            foreach (Unit unit in faction.Units)
                            {
                                // Mines of other factions never trigger it; only other units
                                // within range do.
                                if (!(unit is Mine))
                                    if (Vector3.Distance(unit.Position, Position) < triggerDistance)
                                        triggered = true;
                            }
                        }
                    }
            }
            else
            {
                ((MineEntity)Entity).Spin -= 0.002f;
                // While triggered, the mine grows back toward full size by 0.02 per update.
                if (entity.ScaleFactor < 1)
                    entity.ScaleFactor += 0.02f;
            }

            base.Update(gameTime);
        }
    }
}
