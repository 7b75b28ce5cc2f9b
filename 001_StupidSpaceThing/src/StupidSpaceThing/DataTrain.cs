/*
 * A trade unit that shuttles between the nearest trade portal of Faction.None and its own
 * faction's hive. It starts unloaded and heads for a portal. Coming within 1.0 units of the portal
 * loads it and points it home. Reaching the hive unloads it, adds 500 credits and picks the
 * nearest portal again. Each switch also swaps the entity's model between its loaded and unloaded
 * look.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    using RacerGame;

    class DataTrain : Unit
    {
        public static int _ProductionTime = 4000;
        public override int ProductionTime { get { return _ProductionTime; } }

        /// <summary>
        /// This equals the 500 credits each delivery pays, so one round trip earns back the unit's
        /// cost.
        /// </summary>
        public static int _ProductionCost = 500;
        public override int ProductionCost { get { return _ProductionCost; } }

        bool loaded = false;
        FactionEntity destination;

        public DataTrain(Vector3 position)
            : base(new DataTrainEntity(position))
        {

            destination = getDestination();
        }

        public override void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            // Only steers once fully scaled, presumably after its spawn growth, so it stays still
            // until it reaches full size, and while it has no trade portal to go to.
            if (Entity.ScaleFactor == 1.0f && destination != null)
            {
                float distance = Vector2.Distance(destination.Position2D, Position2D);
                if (destination is Hive)
                {
                    if (distance < 1.0f)
                    {
                        loaded = false;
                        Faction.Credits += 500;
                        destination = getDestination();
                        (entity as DataTrainEntity).SetModel(false);
                    }
                }
                else if (destination is TradePortal)
                {
                    if (distance < 1.0f)
                    {
                        loaded = true;
                        destination = getDestination();
                        (entity as DataTrainEntity).SetModel(true);
                    }
                }
                ApplyForce(destination.Position2D, 15.0f);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// A loaded train always returns the hive. Otherwise it scans the structures of
        /// Faction.None and keeps the closest TradePortal by 2D distance. It returns null when
        /// there is none, and Update then skips steering.
        /// </summary>
        private FactionEntity getDestination()
        {
            if (loaded)
            {
                return Faction.Hive;
            }
            else
            {
                FactionEntity destination = null;
                float distance = float.MaxValue;
                foreach (var structure in Faction.None.Structures)
                {
                    if (structure is TradePortal)
                    {
                        float d = Vector2.Distance(structure.Position2D, Position2D);
                        if (d < distance)
                        {
                            destination = structure;
                            distance = d;
                        }
                    }
                }
                return destination;
            }
        }
    }
}
