/*
 * A fixed defensive structure. It acts only once its entity's ScaleFactor is exactly 1. While it
 * has a live target, it turns gradually toward a predicted aim direction and fires a burst when
 * its heading is close enough and the target is within 45 units. After each active update it
 * retargets to the nearest enemy. The heading carries over between updates in lastForce, so both
 * turning and alignment depend on the previous update.
 */
using System;   

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class Turret : Structure
    {
        /// <summary>
        /// Cooldown length; after a burst the counter runs from 1 to 21 and resets, so bursts are
        /// at least 21 updates apart.
        /// </summary>
        private const int cooldownTime = 20;

        public static int _ProductionTime = 5000;
        public override int ProductionTime
        {
            get { return Turret._ProductionTime; }
        }
        public static int _ProductionCost = 1000;
        public override int ProductionCost
        {
            get { return Turret._ProductionCost; }
        }

        private int lastShot = 0;
        /// <summary>
        /// Largest change allowed per update in each heading component.
        /// </summary>
        protected float turnSpeed = 0.01f;
        /// <summary>
        /// Per-component tolerance between the current heading and the wanted heading, within which
        /// the turret fires.
        /// </summary>
        private float shootWithin = 0.3f;

        /// <summary>
        /// Initial heading is straight along negative Z.
        /// </summary>
        protected Vector2 lastForce = new Vector2(0, -1);

        public Turret(Vector3 position)
            : base(new TurretEntity(position))
        {
            
        }

        public override void Update(GameTime gameTime)
        {
            if (Entity.ScaleFactor == 1)
            {
                if (Target != null)
                {
                    // A dead target is dropped; acquireTarget below still replaces it in the same
                    // update.
                    if (Target.Dead)
                    {
                        Target = null;
                    }
                    else
                    {
                        // The predicted aim is normalised in the XZ plane, then each component is
                        // clamped to within turnSpeed of the last heading. From (0,-1) toward
                        // (1,0), force becomes (0.01,-0.99); the result is not renormalised.
                        Vector3 lookTo = Bullets.FirePredict(gameTime, this, Target);
                        Vector2 wanted = new Vector2(lookTo.X, lookTo.Z);
                        Vector2 newForce = Vector2.Normalize(wanted);
                        Vector2 force = new Vector2(MathHelper.Clamp(newForce.X, lastForce.X - turnSpeed, lastForce.X + turnSpeed), MathHelper.Clamp(newForce.Y, lastForce.Y - turnSpeed, lastForce.Y + turnSpeed));
                        Vector3 forceTo = new Vector3(force.X, 0, force.Y);

                        lookTo = Position + forceTo;

                        entity.RotateTowards(lookTo);

                        if (lastShot == 0)
                        {
                            if (Vector3.Distance(Target.Position, Position) < 45f)
                            {
                                // Nothing inside the loop changes the alignment test, so an
                                // aligned turret fires all eight shots with eight sound cues in
                                // one update, and a misaligned one fires none. A misaligned turret
                                // keeps lastShot at 0 and tries again on the next update.
                                for (int i = 0; i < 8; i++)
                                {
                                    Vector2 differenceToTarget = (lastForce - newForce);

                                    // Alignment compares the previous heading with the wanted
                                    // direction; for example, a difference of (0.2,0.1) passes and
                                    // one of (0.4,0) does not.
                                    if (Math.Abs(differenceToTarget.X) < shootWithin && Math.Abs(differenceToTarget.Y) < shootWithin)
                                    {
                                        Game1.SoundBank.PlayCue("explode");
                                        Bullets.Fire(Faction.Color, this, forceTo, 1.4f, gameTime);
                                        lastShot = 1;
                                    }
                                }
                            }
                        }
                        else
                        {
                            lastShot++;

                            if (lastShot > cooldownTime)
                            {
                                lastShot = 0;
                            }
                        }

                        // Stored after the shot check, so the next update turns from and compares
                        // against this clamped heading.
                        lastForce = force;
                    }
                }

                // Retargets on every active update, so a nearer enemy takes over as soon as it
                // appears.
                Target = acquireTarget();
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Returns the nearest entity outside this turret's faction, skipping neutral structures;
        /// it returns null when none exist. Ties keep the first entity found.
        /// </summary>
        private FactionEntity acquireTarget()
        {
            FactionEntity closest = null;
            float closestDist = float.MaxValue;

            foreach (Faction faction in Faction.Factions)
            {
                if (faction == Faction)
                    continue;

                foreach (FactionEntity entity in faction.FactionEntities)
                {
                    if (faction == Faction.None && entity is Structure)
                        continue;

                    float dist = Vector3.Distance(Position, entity.Position);

                    if (closest == null || dist < closestDist)
                    {
                        closest = entity;
                        closestDist = dist;
                    }
                }
            }

            return closest;
        }
    }
}
