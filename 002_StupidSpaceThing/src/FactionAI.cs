/*
 * Base for computer-controlled factions. Each think call grows three ratings by fixed steps.
 * DamageReport builds a per-colour grudge from damage taken. simpleAI is a spending routine that
 * the coloured subclasses call before this class's think. It checks credits against the static
 * production costs of data trains, turrets and scorpions, and queues each unit it can afford
 * through the hive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    abstract class FactionAI : Faction
    {
        protected float attackModifier = 0.01f;
        protected float attack = 0.0f;

        protected float defenseModifier = 0.01f;
        protected float defense = 0.0f;

        protected float economyModifier = 0.005f;
        protected float economy = 0.1f;

        // grudges
        protected Dictionary<FactionColor, float> anger = new Dictionary<FactionColor, float>();

        protected FactionAI()
        {
            init();
        }

        protected FactionAI(FactionColor color, Vector3 hivePosition)
            : base(color, hivePosition)
        {
            init();
        }

        /// <summary>
        /// Seeds a grudge for each of the four real colours, so DamageReport can add to an existing
        /// key; None is left out, and DamageReport returns early for neutral attackers before it
        /// would index it.
        /// </summary>
        private void init()
        {
            anger[FactionColor.Red] = 0;
            anger[FactionColor.Blue] = 0;
            anger[FactionColor.Yellow] = 0;
            anger[FactionColor.Green] = 0;
        }

        /// <summary>
        /// The ratings grow linearly, one step per call; for example, attack reaches 1.0 after 100
        /// calls.
        /// </summary>
        protected override void think()
        {
            attack += attackModifier;
            defense += defenseModifier;
            economy += economyModifier;
        }

        public override void DamageReport(FactionEntity target, FactionEntity attacker, float damage)
        {
            if (attacker.Faction == Faction.None)
                return;

            // The grudge grows by 1% of the damage; a 50-damage hit adds 0.5 against the
            // attacker's colour.
            anger[attacker.Faction.FactionColor] += 0.01f * damage;
        }

        protected void realAI()
        {
        }

        protected void simpleAI()
        {
            // Nothing is bought while more than two items are already queued at the hive.
            if (Hive.Queued > 2)
                return;

            // The three purchase checks are independent, so one call can queue a data train, a
            // turret and a scorpion together; data trains stop at ten.
            if (Credits >= DataTrain._ProductionCost && Credits > 0)
            {
                if (DataTrains.Count < 10)
                {
                    hive.Produce(new DataTrain(Vector3.Zero));
                }
            }

            if (Credits >= Turret._ProductionCost)
            {
                Vector3 attackFaction = hive.Position;

                foreach (Faction faction in Factions)
                {
                    if (faction == Faction.None)
                        continue;

                    foreach (FactionEntity entity in faction.FactionEntities)
                    {
                        if (entity.Target == Hive)
                            attackFaction = entity.Position;

                        if (attackFaction == hive.Position)
                            attackFaction = entity.Position;
                    }
                }

                // The turret is placed on a free map cell found from the hive position; the cell
                // indices are multiplied by CellSize to get world X and Z, with Y at zero.
                Map.Cell freeCell = Game1.CurMap.GetFreeCell(Hive.Position, 15);

                hive.Produce(new Turret(new Vector3(freeCell.X * Game1.CurMap.CellSize, 0, freeCell.Z * Game1.CurMap.CellSize)));
            }

            // Scorpions also need more than 500 credits, whatever their listed cost.
            if (Credits >= Scorpion._ProductionCost && Credits > 500)
            {
                Hive.Produce(new Scorpion(Vector3.Zero));
            }
        }
    }
}
