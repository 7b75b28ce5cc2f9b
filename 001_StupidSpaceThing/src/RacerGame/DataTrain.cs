/*
 * Unit that ferries cargo between the nearest TradePortal owned by Faction.None and its own
 * faction's Hive, adding 500 credits to its faction for each delivery. Update does nothing of its
 * own until the entity is at full scale and a destination exists. Coming within 1 unit of the
 * destination flips the loaded flag, swaps the model and picks the next target through
 * getDestination. A force toward the current target is then applied on every frame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class DataTrain : Unit
    {
        public override int ProductionTime
        {
            get { return _ProductionTime; }
        }
        public override int ProductionCost
        {
            get { return _ProductionCost; }
        }
        /// <summary>
        /// Static, so the production figures can be read without an instance; the overrides above
        /// only return them.
        /// </summary>
        public static int _ProductionTime = 4000;
        public static int _ProductionCost = 500;
        private bool loaded = false;
        private FactionEntity destination;
        public DataTrain(Vector3 position)
            : base(new DataTrainEntity(position))
        {
            destination = getDestination();
        }
        public override void Update(RealGameTime gameTime)
        {
            // It only moves once it has grown to full size and has somewhere to go.
            if (Entity.ScaleFactor == 1 && destination != null)
            {
                float distance = Vector2.Distance(destination.Position2D, Position2D);
                if (destination is Hive)
                {
                    if (distance < 1)
                    {
                        loaded = false;
                        Faction.Credits += 500;
                        // loaded is cleared first so getDestination searches for a trade portal
                        // instead of returning the Hive.
                        destination = getDestination();
                        (entity as DataTrainEntity).SetModel(false);
                    }
                }
                else if (destination is TradePortal)
                {
                    if (distance < 1)
                    {
                        loaded = true;
                        // Set before the lookup so that getDestination returns the faction's Hive.
                        destination = getDestination();
                        (entity as DataTrainEntity).SetModel(true);
                    }
                }
                // Steering goes toward the target chosen above, even in the same frame as an
                // arrival.
                ApplyForce(destination.Position2D, 15);
            }
            base.Update(gameTime);
        }
        private FactionEntity getDestination()
        {
            if (loaded)
                return Faction.Hive;
            else
            {
                FactionEntity target = null;
                // Keeps the TradePortal with the smallest 2D distance from the train; returns null
                // when Faction.None has no trade portal.
                foreach (Structure structure in Faction.None.Structures)
                {
                    if (structure is TradePortal)
                        if (target == null || Vector2.Distance(structure.Position2D, Position2D) < Vector2.Distance(target.Position2D, Position2D))
                            target = structure;
                }
                return target;
            }
        }
    }
}
