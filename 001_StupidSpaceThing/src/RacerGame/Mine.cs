/*
 * A mine unit that arms when any non-mine unit of another faction comes within 30 units, or when
 * its life falls below 100. Once armed it spins and grows until it explodes. The explosion bombs
 * the map, pushes and damages nearby enemy faction entities with falloff by distance, and fires a
 * ring of bullets. A mine whose Z falls behind the camera is killed without exploding.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class Mine : Unit
    {
        public static int _ProductionCost = 300;
        public override int ProductionCost
        {
            get
            {
                return _ProductionCost;
            }
        }

        public override int ProductionTime
        {
            get
            {
                return _ProductionTime;
            }
        }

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

        public override void Update(RealGameTime gameTime)
        {
            if (Position.Z < RacerGame.CurCamera.Position.Z)
            {
                entity.Die();
            }

            // It explodes either when its entity has died at full scale, or when it is armed,
            // still alive, and its Spin has dropped below −0.08. Spin falls by 0.002 on each armed
            // update.
            if ((entity.Dead && entity.ScaleFactor == 1f) || (triggered && !entity.Dead && ((MineEntity)Entity).Spin < -0.08f))
            {
                // inactive mines behind the camera do not explode
                if (!RacerGame.Ended && !Faction.Defeated && !(Position.Z < RacerGame.CurCamera.Position.Z))
                {
                    if (!entity.Dead)
                        entity.Die();

                    RacerGame.CurMap.Bomb(Position2D, 100f, -5f);
                    foreach (Faction faction in Faction.Factions)
                        foreach (FactionEntity fentity in faction.FactionEntities)
                        {
                            if (!fentity.Entity.Dead && fentity.Faction != Faction)
                            {
                                ColObject colObject = fentity.Entity.ColObject;
                                if (colObject != null)
                                {
                                    Vector2 dir = fentity.Position2D - Position2D;
                                    float dist = dir.Length();
                                    dir.Normalize();
                                    // Force falls linearly in dist^0.8, from 10000 at the centre
                                    // to 0 where dist^0.8 reaches 15, about 29.5 units away.
                                    // Beyond that Lerp turns negative, and the check below skips
                                    // it.
                                    float force = MathHelper.Lerp(10000f, 0f, (float)Math.Pow(dist, 0.8f) / 15f);
                                    if (force > 0f)
                                        fentity.Entity.ColObject.Body.ApplyForce(dir * force);
                                    // Damage reaches 0 at about 21.8 units (dist^0.9 = 16).
                                    // Example: at dist 10, 10^0.9 ≈ 7.94, so t ≈ 0.496 and damage
                                    // ≈ 353.
                                    float damage = MathHelper.Lerp(700f, 0f, (float)Math.Pow(dist, 0.9f) / 16f);
                                    if (damage > 0f)
                                        fentity.Entity.ApplyDamage(damage, this);
                                }
                            }
                        }
                    // Angles step by 0.05 rad from 0 to below 2π, so 126 bullets fire in a flat
                    // ring around the mine.
                    for (double angle = 0; angle < Math.PI * 2; angle += 0.05f)
                    {
                        Bullets.Fire(new Bullet(Faction.Color, this, new Vector3((float)Math.Sin(angle), 0f, (float)Math.Cos(angle)), Position.Y, gameTime, false));
                    }

                    // Returning here keeps the arming and spin logic below from running on the
                    // explosion update.
                    base.Update(gameTime);
                    return;
                }
            }

            if (!triggered)
            {
                // Damage that drops life below 100 arms the mine and calls Heal(100). Otherwise
                // only Units of other factions are checked for proximity, and Mines among them are
                // ignored.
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
                // ScaleFactor grows by 0.02 per armed update while below 1.
                if (entity.ScaleFactor < 1)
                    entity.ScaleFactor += 0.02f;
            }

            base.Update(gameTime);
        }
    }
}
