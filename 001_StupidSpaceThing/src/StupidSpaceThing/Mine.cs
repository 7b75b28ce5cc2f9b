/*
 * A mine unit that arms, spins up and detonates in Update. While unarmed, it checks its own health
 * and how close enemy units are. Once armed, it shrinks, heals and grows back while its spin
 * falls, and then it detonates. Detonating bombs the map, pushes and damages nearby enemy
 * entities, and fires a ring of bullets. While the top menu runs no game, it fires random bursts
 * instead.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class Mine : Unit
    {
        const float triggerDistance = 10;
        bool triggered;

        public static int _ProductionCost = 300;
        public override int ProductionTime { get { return FactionEntity._ProductionTime; } }
        public override int ProductionCost { get { return _ProductionCost; } }
		
        /// <summary>
        /// Counts the updates spent in the detonation branch while the top menu runs no game. Even
        /// counts fire a burst, so a burst comes every other update.
        /// </summary>
        public int RemoveFromTopMenu = 0;

        public bool Triggered { get { return triggered; } set { triggered = value; } }

        public float DamageMultiplier = 1f;
        public float RangeMultiplier = 1f;

        public Mine(Vector3 position)
            : base(new MineEntity(position))
        {
            massModifier = 0f;
        }

        public override void Update(RealGameTime gameTime)
        {
            // The mine detonates when the entity is dead and at full scale, or when it is armed,
            // alive and spun below -0.15. The exact 1f test can match because growth is clamped to
            // 1f.
            if ((entity.Dead && entity.ScaleFactor == 1f) ||
                (triggered && !entity.Dead && (this.Entity as MineEntity).Spin < -0.15f))
            {
                // If the game has ended or the faction is missing or defeated, this block is
                // skipped and the arming code below runs instead.
                if ((!Game1.Ended && this.Faction != null && !this.Faction.Defeated) || !MenuSystem.TopMenu.GameRunning)
                {
                    if (!MenuSystem.TopMenu.GameRunning)
                    {
                        if (RemoveFromTopMenu % 2 == 0)
                        {
                            for (int i = 0; i < 20; i++)
                            {
                                Vector3 aim = new Vector3((float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI),
                                                          (float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI),
                                                          (float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI));

                                Color color = new Color((byte)MenuSystem.TopMenu.Rand.Next(0, 255),
                                                        (byte)MenuSystem.TopMenu.Rand.Next(0, 255),
                                                        (byte)MenuSystem.TopMenu.Rand.Next(0, 255), 100);

                                Bullets.Fire(Bullets.GetBullet(color, this, aim, this.Position.Y, gameTime, false));
                            }
                        }
                        RemoveFromTopMenu++;
                    }
                    else
                    {
                        if(!entity.Dead)
                            entity.Die();

                        Game1.CurMap.Bomb(gameTime, this.Position2D, 100, -5, this);

                        foreach (Faction faction in Faction.Factions)
                            foreach (FactionEntity enemy in faction.FactionEntities)
                                if (!enemy.Entity.Dead && enemy.Faction != this.Faction)
                                {
                                    ColObject col = enemy.Entity.ColObject;
                                    if (col != null)
                                    {
                                        // Points from the mine to the enemy, so the force pushes
                                        // enemies away.
                                        Vector2 unitVec = (enemy.Position2D - this.Position2D);
                                        float distance = unitVec.Length();
                                        unitVec.Normalize();

                                        // Force falls from 10000 at distance 0 to zero near 55.9,
                                        // which is 25^1.25. At distance 10, 10^0.8≈6.31 gives
                                        // 10000×(1−0.252)≈7476. Farther enemies get a negative
                                        // value, and the check skips them.
                                        float power = MathHelper.Lerp(10000, 0f, (float)Math.Pow(distance, 0.8f) / 25);
                                        if (power > 0)
                                        {
                                            enemy.Entity.ColObject.Body.ApplyForce(unitVec * power);
                                        }

										// Damage reaches zero where distance^0.8 =
										// 14×RangeMultiplier, about 27 units at multiplier 1. At
										// distance 10 with DamageMultiplier 1, it is
										// 700×(1−6.31/14)≈384.
										float damage = MathHelper.Lerp(700 * this.DamageMultiplier, 0f, (float)Math.Pow(distance, 0.8f) / (14 * this.RangeMultiplier));
                                        if (damage > 0)
                                        {
                                            enemy.Entity.ApplyDamage(damage, this);
                                        }
                                    }
                                }

                        // Steps of 0.02 rad over a full turn give 315 bullets in the XZ plane, in
                        // the faction's colour.
                        for (double r = 0; r < Math.PI * 2; r += 0.02f)
                        {
                            Bullets.Fire(Bullets.GetBullet(this.Faction.Color, this, new Vector3((float)Math.Sin(r), 0, (float)Math.Cos(r)), this.Position.Y, gameTime, false));
                        }
                        SoundSystem.PlayCue("mine", Game1.Listener, AudioEmitter);
                    }

                    base.Update(gameTime);
                    // Returning here skips the arming code below; base.Update has already run for
                    // this update.
                    return;
                }
            }

            if (!triggered)
            {
                if (entity.Life < 40)
                    triggered = true;
                else
                {
                    // Only units of other factions that are neither mines nor pylons and are
                    // closer than 10 units in 3D arm the mine.
                    foreach (Faction faction in Faction.Factions)
                        if (faction != Faction)
                            foreach (Unit unit in faction.Units)
                                if (!(unit is Mine) &&
                                    !(unit is Pylon) &&
                                    Vector3.Distance(unit.Position, Position) < triggerDistance)
                                    triggered = true;
                }
                if (triggered)
                {
                    // On arming, it shrinks to 0.1, heals fully, then grows back by 0.02 per
                    // update to exactly 1 (full scale) while spinning up.
                    entity.ScaleFactor = 0.1f;
                    entity.Heal(100);
                }
            }
            else if (triggered)
            {
                (this.Entity as MineEntity).Spin -= 0.002f;
                if (entity.ScaleFactor < 1)
                    entity.ScaleFactor = Math.Min(entity.ScaleFactor + 0.02f, 1f);
            }

            base.Update(gameTime);
        }
    }
}
