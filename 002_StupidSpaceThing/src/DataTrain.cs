/*
 * A unit that shuttles between the nearest trade portal owned by Faction.None and its own
 * faction's hive. Once ScaleFactor is 1 it pushes toward its destination on each update. Arriving
 * within 1 unit of a portal marks it loaded and sends it to the hive. Arriving at the hive unloads
 * it, pays the faction 500 credits and sends it back to the nearest portal.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class DataTrain : Unit
    {
        public override int ProductionTime
        {
            get
            {
                return DataTrain._ProductionTime;
            }
        }
        public override int ProductionCost
        {
            get
            {
                return DataTrain._ProductionCost;
            }
        }

        /// <summary>
        /// True while carrying cargo, which makes getDestination return the hive instead of a
        /// portal.
        /// </summary>
        private bool loaded = false;
        private FactionEntity destination = null;

        public DataTrain(Vector3 position)
            : base(new DataTrainEntity(position))
        {
            // Chosen before any faction is set; because loaded starts false, only Faction.None is
            // read here.
            this.destination = this.getDestination();
        }

        public override void Update(GameTime gameTime)
        {
            // Nothing moves until ScaleFactor is exactly 1, the same test that Built uses.
            if (this.Entity.ScaleFactor == 1f)
            {
                float dist = Vector2.Distance(this.destination.Position2D, this.Position2D);

                if (this.destination is Hive)
                {
                    if (dist < 1f)
                    {
                        this.loaded = false;
                        this.Faction.Credits += 500;
                        this.destination = this.getDestination();
                        ((DataTrainEntity)this.entity).SetModel(false);
                    }
                }
                else if (this.destination is TradePortal)
                    if (dist < 1f)
                    {
                        this.loaded = true;
                        this.destination = this.getDestination();
                        ((DataTrainEntity)this.entity).SetModel(true);
                    }
                // This runs after any switch of destination, so on arrival the train already pulls
                // toward its next stop in the same update.
                this.ApplyForce(this.destination.Position2D, 15f);
            }
            base.Update(gameTime);
        }

        private FactionEntity getDestination()
        {
            if (loaded)
                return this.Faction.Hive;

            FactionEntity destination = null;
            // Keeps the portal closest by straight-line distance among Faction.None's structures;
            // the result is null when there is none.
            foreach (Structure structure in Faction.None.Structures)
            {
                TradePortal portal = structure as TradePortal;
                if (portal != null)
                    if (destination == null || Vector2.Distance(portal.Position2D, this.Position2D) < Vector2.Distance(destination.Position2D, this.Position2D))
                        destination = portal;
            }
            return destination;
        }

        public static int _ProductionTime = 4000;
        public static int _ProductionCost = 500;
    }
}
