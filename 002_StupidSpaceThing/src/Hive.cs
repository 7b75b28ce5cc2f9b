/*
 * Builds entities for its faction one at a time. Produce charges the cost at once, hides the
 * entity at zero scale and puts it on a queue; a unit is placed beside the hive and joins the
 * faction straight away. Each Update grows the current build from scale 0 to 1 over its
 * ProductionTime. A finished unit other than a data train is sent along a short path. The next
 * queued item then starts, and a structure whose map cell is taken is refunded and skipped.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class Hive : Structure
    {
        /// <summary>
        /// Counts the waiting entities plus the one being built, if any.
        /// </summary>
        public int Queued { get { int count = productionQueue.Count; if (production != null) { count++; } return count; } }
        /// <summary>
        /// The entity being built now, or null when idle; its build began at productionStart, in
        /// total game milliseconds.
        /// </summary>
        private FactionEntity production;
        private double productionStart;
        private Queue<FactionEntity> productionQueue = new Queue<FactionEntity>();
        public Hive(Vector3 position)
            : base(new HiveEntity(position))
        {
        }

        public void Produce(FactionEntity entity)
        {
            if (entity is Unit)
            {
                entity.Entered = false;
                if (entity is DataTrain)
                {
                    entity.Position = Position + new Vector3(0, -10, 0);
                }
                else
                {
                    entity.Position = Position + new Vector3(-5, 5, -5);
                }
                entity.Entity.UpdatePositionMatrix();
                Faction.Add(entity);
            }
            else
            {

            }
            if (entity.Collision)
            {
                entity.BodyEnabled = false;
            }
            entity.Entity.ScaleFactor = 0;
            // The cost is taken before any check, so Credits can go negative; only a structure
            // blocked on an occupied cell gets its cost back.
            Faction.Credits -= entity.ProductionCost;
            productionQueue.Enqueue(entity);
        }

        public override void Update(GameTime gameTime)
        {
            if (production != null)
            {
                // This is the time left in milliseconds. For example, with ProductionTime 2000
                // started at 10000 and now 10500, time = 10000 + 2000 - 10500 = 1500.
                float time = (float)(productionStart + production.ProductionTime - gameTime.TotalGameTime.TotalMilliseconds);
                // If the entity dies before it is finished, it is dropped without a refund or a
                // path.
                if (time <= 0 || production.Entity.Dead)
                {
                    if (!production.Entity.Dead)
                    {
                        production.Entity.ScaleFactor = 1;
                        if (production is Unit && !(production is DataTrain))
                        {
                            // The unit moves 7 along -Z, rises to Map.MaxHeight, and for Green or
                            // Yellow ends with a sideways step in X (-7 or +17).
                            List<Vector3> path = new List<Vector3>();
                            path.Add(production.Position + new Vector3(0, 0, -7));
                            path.Add(new Vector3(production.Position.X, Map.MaxHeight, production.Position.Z - 7));
                            if (Faction == Faction.Green)
                            {
                                path.Add(new Vector3(production.Position.X - 7, Map.MaxHeight, production.Position.Z - 7));
                            }
                            else if (Faction == Faction.Yellow)
                            {
                                path.Add(new Vector3(production.Position.X + 17, Map.MaxHeight, production.Position.Z - 7));
                            }
                            PathMover.Add(production, path.ToArray());
                        }
                    }
                    production = null;
                }
                else
                {
                    // The entity grows as time runs down. For example, with time 1500 of 2000 the
                    // ratio is 0.75, and Lerp(1, 0, 0.75) gives a scale of 0.25; at time 0 the
                    // scale reaches 1.
                    production.Entity.ScaleFactor = MathHelper.Lerp(1, 0, time / production.ProductionTime);
                }
            }
            // A new build starts only when nothing is in progress, so the queue is worked through
            // strictly in order.
            if (productionQueue.Count > 0 && production == null)
            {
                production = productionQueue.Dequeue();
                if (production is Structure)
                {
                    if (Game1.CurMap.GetCell(production).Occupier != null)
                    {
                        // Occupied!
                        Faction.Credits += production.ProductionCost;
                        production = null;
                    }
                    else
                    {
                        Game1.SoundBank.PlayCue("building");
                        // The structure joins the faction through AddNext, then claims its cell
                        // and turns on its collision body, which Produce had disabled.
                        Faction.AddNext(production);
                        Game1.CurMap.Occupy(production, false);
                        production.BodyEnabled = true;
                    }
                }
                // This also runs when a blocked structure was just refunded; production is null
                // then, so the next item is taken on the following frame.
                productionStart = gameTime.TotalGameTime.TotalMilliseconds;
            }
            
            base.Update(gameTime);
        }
    }
}
