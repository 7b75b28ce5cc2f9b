/*
 * Manages a hive that builds one entity at a time from a FIFO queue. Produce takes the cost up
 * front, hides the entity at scale zero and queues it; units join the faction immediately beside
 * the hive. Update scales the current build from 0 to 1 over its ProductionTime, then dequeues the
 * next. A structure is refunded if its map cell is occupied, and otherwise is announced with a
 * sound, added, marked as occupying its cell and given its body back. Finished units other than
 * DataTrain receive a waypoint path via PathMover.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    class Hive : Structure
    {
        public int Queued 
        {
            get 
            {
                // Includes the in-progress build, so an empty queue with one build running reports
                // 1.
                int i = productionQueue.Count;
                if (production != null) i++;
                return i;
            }
        }

        Queue<FactionEntity> productionQueue = new Queue<FactionEntity>();
        FactionEntity production = null;
        /// <summary>
        /// Milliseconds of real game time at which the current build was dequeued.
        /// </summary>
        double productionStart;
        public Hive(Vector3 position)
            : base(new HiveEntity(position))
        {
            massModifier = 0.2f;
        }

        public void Produce(FactionEntity entity)
        {
            // Unaffordable requests are ignored without queuing anything.
            if (Faction.Credits < entity.ProductionCost) return;
            Faction.Credits -= entity.ProductionCost;

            if (entity is Unit)
            {
                entity.Entered = false;
                if (entity is DataTrain)
                    entity.Position = Position + new Vector3(0, -10, 0);
                else
                    entity.Position = Position + new Vector3(-5, 5, -5);
                entity.Entity.UpdatePositionMatrix();
                Faction.Add(entity);
            }

            // Only entities with collision have their body switched off while waiting and growing.
            if (entity.Collision) entity.BodyEnabled = false;
            entity.Entity.ScaleFactor = 0;
            productionQueue.Enqueue(entity);
        }


        public override void Update(RealGameTime gameTime)
        {
            if (production != null)
            {
                // remaining is the time left in milliseconds; for a ProductionTime of 4000 started at
                // 1000, at 3000 remaining is 2000 and the scale lerps to 0.5.
                float remaining = (float)(productionStart + production.ProductionTime - gameTime.TotalRealGameTime.TotalMilliseconds);
                // A build whose entity has died ends at once and its cost is not returned.
                if (remaining <= 0 || production.Entity.Dead)
                {
                    if (!production.Entity.Dead)
                    {
                        production.Entity.ScaleFactor = 1f;
                        if (production is Unit && !(production is DataTrain))
                        {
                            // Waypoints: 7 toward negative Z, up to Map.MaxHeight, then a sideways
                            // leg (Green 7 toward negative X, Red 17 toward positive X) and 22
                            // along positive Z. Any other faction gets only the first two points.
                            List<Vector3> list = new List<Vector3>();
                            list.Add(production.Position + new Vector3(0, 0, -7));
                            list.Add(new Vector3(production.Position.X, Map.MaxHeight, production.Position.Z - 7));
                            if (Faction == Faction.Green)
                            {
                                list.Add(new Vector3(production.Position.X - 7, Map.MaxHeight, production.Position.Z - 7));
                                list.Add(new Vector3(production.Position.X - 7, Map.MaxHeight, production.Position.Z + 15));
                            }
                            else if (Faction == Faction.Red)
                            {
                                list.Add(new Vector3(production.Position.X + 17, Map.MaxHeight, production.Position.Z - 7));
                                list.Add(new Vector3(production.Position.X + 17, Map.MaxHeight, production.Position.Z + 15));
                            }
                            PathMover.Add(production, list.ToArray());
                        }

                    }
                    // Clearing production lets the next queued entity start within this same
                    // Update.
                    production = null;
                }
                else
                    production.Entity.ScaleFactor = MathHelper.Lerp(1, 0, remaining / production.ProductionTime);
            }

            if (productionQueue.Count > 0 && production == null)
            {
                production = productionQueue.Dequeue();
                if (production is Structure)
                {
                   
                    // On an occupied cell the full cost is refunded and nothing is built this
                    // Update; the next entry starts on a later Update.
                    if (Game1.CurMap.GetCell(production).Occupier != null)
                    {
                        Faction.Credits += production.ProductionCost;
                        production = null;
                    }

                    else
                    {
                        SoundSystem.PlayCue("building", Game1.Listener, production.AudioEmitter);
                        Faction.AddNext(production);
                        Game1.CurMap.Occupy(production, false);
                        production.BodyEnabled = true;
                    }
                }
                // Timing starts when the build is dequeued, not when Produce was called.
                productionStart = gameTime.TotalRealGameTime.TotalMilliseconds;
            }

            base.Update(gameTime);

        }
    }
}
