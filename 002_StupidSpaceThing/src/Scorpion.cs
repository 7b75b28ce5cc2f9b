/*
 * A mobile attack unit. Once it has entered, each update pushes it toward its current target and
 * turns it along the last applied force. It then retargets to the nearest entity of any other
 * faction and fires in bursts when that entity is within 45 units. Movement uses the target from
 * the previous update, because retargeting happens after the push. Cost and build time are also
 * static, so they can be read without an instance.
 */
using System;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class Scorpion : Unit
    {
        public static int _ProductionCost = 1500;
        public override int ProductionCost
        {
            get { return Scorpion._ProductionCost; }
        }
        public static int _ProductionTime = 6000;
        public override int ProductionTime
        {
            get { return _ProductionTime; }
        }

        /// <summary>
        /// Number of updates the shot counter climbs past before it resets; see the firing cycle
        /// below.
        /// </summary>
        private const int cooldownTime = 10;

        private Map.Cell nextCell;

        private int lastShot = 0;

        public Scorpion(Vector3 position)
            : base(new ScorpionEntity(position))
        {
            massModifier = 30;
        }

        public override void Update(GameTime gameTime)
        {
            if (Entered)
            {
                if (Target != null)
                {
                    // Constant force of 20 toward the target, none if both positions coincide.
                    Vector2 force = Target.Position2D - Position2D;
                    if (force != Vector2.Zero)
                        force = Vector2.Normalize(force) * 20;
                    ApplyForce(force, false);

                    // Syncs the entity with its physics body after the force, before the facing is
                    // computed from it.
                    Entity.ColObject.UpdateEntityPosition();

                    Entity.RotateTowards(Position + new Vector3(lastForce.X, 0, lastForce.Y));
                }

                // Nearest-enemy search: it skips the unit's own faction and neutral structures,
                // and leaves chosen null and distance at float.MaxValue when nothing qualifies, so
                // the range check then fails.
                FactionEntity chosen = null;
                float distance = float.MaxValue;
                
                foreach (Faction faction in Faction.Factions)
                {
                    if (faction == Faction)
                        continue;

                    foreach (FactionEntity entity in faction.FactionEntities)
                    {
                        if (faction == Faction.None && entity is Structure)
                            continue;

                        float dist = Vector3.Distance(Position, entity.Position);

                        if (chosen == null || dist < distance)
                        {
                            chosen = entity;
                            distance = dist;
                        }
                    }
                }

                Target = chosen;

                // Firing cycle: while in range, a counter of 0 fires two bullets and starts
                // counting; the counter resets once it passes 10. The unit therefore fires every
                // 11 in-range updates (fire at 0, then counts 1 to 11, reset, fire). Updates out
                // of range do not advance the counter.
                if (distance < 45)
                {
                    if (lastShot == 0)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            Bullets.Fire(Faction.Color, this, Target, 0, gameTime);
                        }

                        lastShot++;
                    }
                    else
                    {
                        lastShot++;

                        if (lastShot > cooldownTime)
                        {
                            lastShot = 0;
                        }
                    }
                }
            }

            base.Update(gameTime);
        }
    }
}
