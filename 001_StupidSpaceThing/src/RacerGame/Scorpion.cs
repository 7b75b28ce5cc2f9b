/*
 * A mobile attack unit. Once entered, it is pushed toward its current target, picks the nearest
 * entity of any other faction as its next target, and fires two bullets when that target is within
 * 45 units. A counter of updates then spaces out the volleys. Structures of Faction.None are never
 * picked.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class Scorpion : Unit
    {
        public static int _ProductionCost = 1000;
        public override int ProductionCost
        {
            get
            {
                return _ProductionCost;
            }
        }
        public static int _ProductionTime = 6000;
        public override int ProductionTime
        {
            get
            {
                return _ProductionTime;
            }
        }

        public Scorpion(Vector3 position)
            : base(new ScorpionEntity(position))
        {
            massModifier = 30;
        }

        int lastShot;
        const int cooldownTime = 10;
        Map.Cell nextCell;
        public override void Update(RealGameTime gameTime)
        {
            if (Entered)
            {
                if (Target != null)
                {
                    // This uses the target chosen on the previous update. A force of 20 points
                    // straight at it, then the entity is synced to its collision body and turned
                    // to face along lastForce.
                    Vector2 newForce = Vector2.Normalize(Target.Position2D - Position2D) * 20;

                    ApplyForce(newForce, false);
                    Entity.ColObject.UpdateEntityPosition();
                    Entity.RotateTowards(Position + new Vector3(lastForce.X, 0, lastForce.Y));
                }
                FactionEntity minTarget = null;
                float minDistance = float.MaxValue;
                foreach (Faction faction in Faction.Factions)
                {
                    if (faction != Faction)
                        foreach (FactionEntity otherEntity in faction.FactionEntities)
                        {
                            // Skips structures of Faction.None; every other entity of another
                            // faction is a candidate.
                            if (faction != Faction.None || !(otherEntity is Structure))
                            {
                                float dist = Vector3.Distance(Position, otherEntity.Position);
                                if (minTarget == null || dist < minDistance)
                                {
                                    minTarget = otherEntity;
                                    minDistance = dist;
                                }
                            }
                        }
                }
                // Target becomes null when no candidate exists; minDistance then stays
                // float.MaxValue, and the shooting branch below is skipped.
                Target = minTarget;

                // lastShot is 0 when ready. After a volley it counts up on each in-range update
                // and resets once it passes 10. Trace: fire (1), then 2…10, then 11 → 0, then fire
                // again, so a volley comes every 11 in-range updates.
                if (minDistance < 45)
                {
                    if (lastShot == 0)
                    {
                        RacerGame.PlayCue("shot_enemy", RacerGame.Listener, AudioEmitter);
                        for (int i = 0; i < 2; ++i)
                            Bullets.Fire(Faction.Color, this, Target, 0f, gameTime);
                        lastShot++;
                    }
                    else
                    {
                        lastShot++;
                        if (lastShot > cooldownTime)
                            lastShot = 0;
                    }
                }
            }
            base.Update(gameTime);
        }
    }
}
