/*
 * Keeps a static registry of factions and the live entities each one owns. Constructing a faction
 * appends it to Factions, and a coloured faction also fills its static colour slot and founds a
 * Hive, so Clear must run before the coloured ones are built. Entities join at once through Add,
 * or at the next Update through the AddNext queue. Once per frame, Update walks every faction in
 * registry order: it drains that queue, sweeps dead entities out, tears down a defeated faction
 * and lets each faction other than None think. Removing a Hive defeats the faction that owns it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    abstract class Faction
    {
        public static Faction None;
        /// <summary>
        /// Each coloured slot is set by the constructor for that colour and is not reset by Clear,
        /// so it keeps pointing at the last faction built in that colour.
        /// </summary>
        public static Faction Red;
        public static Faction Green;
        public static Faction Blue;
        public static Faction Yellow;

        public static void Clear()
        {
            // Rebuilds the registry with only the unaffiliated faction, which its parameterless
            // constructor adds to the list, so call this before constructing the coloured
            // factions.
            Factions = new List<Faction>();
            None = new None();
        }

        public Hive Hive { get { return hive; } }
        public bool Defeated { get { return defeated; } }
        public LinkedList<Unit> Units { get { return units; } }
        public LinkedList<Structure> Structures { get { return structures; } }
        public LinkedList<FactionEntity> FactionEntities { get { return factionEntities; } }
        public LinkedList<DataTrain> DataTrains { get { return dataTrains; } }
        protected LinkedList<Structure> structures = new LinkedList<Structure>();
        protected LinkedList<Unit> units = new LinkedList<Unit>();
        protected LinkedList<FactionEntity> factionEntities = new LinkedList<FactionEntity>();
        protected LinkedList<DataTrain> dataTrains = new LinkedList<DataTrain>();

        /// <summary>
        /// Entities handed to AddNext wait here. They are moved into the lists at the start of this
        /// faction's next Update pass, not during a sweep over them.
        /// </summary>
        protected Queue<FactionEntity> addNext = new Queue<FactionEntity>();
        protected Hive hive;
        /// <summary>
        /// Starting balance; Hive.Produce deducts production costs from it and Defeat zeroes it.
        /// </summary>
        public int Credits = 10000;

        public readonly FactionColor FactionColor;
        public readonly Color Color;
        private bool defeated = false;

        /// <summary>
        /// Every constructor appends itself here, so Update and AddEntity visit factions in
        /// construction order.
        /// </summary>
        public static List<Faction> Factions = new List<Faction>();

        /// <summary>
        /// Used only for the unaffiliated faction: grey, colour None, and no hive, so hive stays
        /// null.
        /// </summary>
        protected Faction()
        {
            FactionColor = FactionColor.None;
            Color = Color.Gray;
            Factions.Add(this);
        }
        protected Faction(FactionColor color, Vector3 hivePosition)
        {
            // The None faction comes only from Clear, so a second one can't be built this way.
            if (color == FactionColor.None) { throw new ApplicationException("The faction with no affiliation is automagically created"); }
            FactionColor = color;
            Factions.Add(this);

            switch (color)
            {
                case FactionColor.Red:
                    Red = this;
                    Color = Color.Red;
                    break;
                case FactionColor.Green:
                    Green = this;
                    Color = Color.Green;
                    break;
                case FactionColor.Blue:
                    Blue = this;
                    Color = Color.SteelBlue;
                    break;
                case FactionColor.Yellow:
                    Yellow = this;
                    Color = Color.Yellow;
                    break;
            }

            // The hive is made after the colour is set, and Add then marks this faction as the
            // hive's owner.
            hive = new Hive(hivePosition);
            Add(hive);
        }

        /// <summary>
        /// Adds the entity to every registered faction with that colour, which is normally one. If
        /// no faction matches, the entity is added nowhere.
        /// </summary>
        public static void AddEntity(FactionEntity factionEntity, FactionColor color)
        {
            foreach (Faction faction in Factions)
            {
                if (faction.FactionColor == color)
                {
                    faction.Add(factionEntity);
                }
            }
        }

        public void AddNext(FactionEntity factionEntity)
        {
            // Ownership is set at once, even though the entity reaches the lists only on the next
            // Update.
            factionEntity.Faction = this;
            addNext.Enqueue(factionEntity);
        }

        public void Add(FactionEntity factionEntity)
        {
            factionEntity.Faction = this;
            // Data trains are kept only in dataTrains, never in factionEntities, so Update
            // sweeps the dead ones out of dataTrains on their own.
            if (factionEntity is DataTrain)
            {
                dataTrains.AddLast(factionEntity as DataTrain);
            }
            else
            {
                factionEntities.AddLast(factionEntity);

                if (factionEntity is Structure)
                {
                    structures.AddLast(factionEntity as Structure);
                    // Only a structure that is already built claims its map cell here. Hive claims
                    // the cell for a structure when it starts building it.
                    if (factionEntity.Built)
                    {
                        Game1.CurMap.Occupy(factionEntity, false);
                    }
                }
                else if (factionEntity is Unit)
                {
                    units.AddLast(factionEntity as Unit);
                }
            }
        }

        /// <summary>
        /// Mirrors Add: a data train leaves only dataTrains, and anything else leaves
        /// factionEntities plus its typed list.
        /// </summary>
        public void Remove(FactionEntity factionEntity)
        {
            if (factionEntity is DataTrain)
            {
                dataTrains.Remove(factionEntity as DataTrain);
            }
            else
            {
                factionEntities.Remove(factionEntity);

                if (factionEntity is Structure)
                {
                    structures.Remove(factionEntity as Structure);

                    // Every structure releases its cell, built or not, using the opposite flag to
                    // the one Add and Hive pass.
                    Game1.CurMap.Occupy(factionEntity, true);

                    if (factionEntity is Hive)
                    {
                        // The defeat goes to the hive's own Faction, which Add set to the faction
                        // that holds it.
                        factionEntity.Faction.Defeat();
                    }
                }
                else if (factionEntity is Unit)
                {
                    units.Remove(factionEntity as Unit);
                }
            }
        }

        public static void Update(GameTime gameTime)
        {
            foreach (Faction faction in Factions)
            {
                while (faction.addNext.Count > 0)
                {
                    faction.Add(faction.addNext.Dequeue());
                }

                // The next node is saved before Remove unlinks the current one, so the walk keeps
                // going after a removal.
                LinkedListNode<FactionEntity> node = faction.FactionEntities.First;
                LinkedListNode<FactionEntity> nextNode;
                while (node != null)
                {
                    nextNode = node.Next;
                    if (node.Value.Dead)
                    {
                        faction.Remove(node.Value);
                    }
                    else if (faction.Defeated)
                    {
                        // In a defeated faction, players move to the None faction and every other
                        // living entity is told to die; the ones that die are swept out once they
                        // report Dead.
                        if (node.Value is Player)
                        {
                            (node.Value as Player).ChangeFaction(Faction.None, gameTime);
                        }
                        else
                        {
                            node.Value.Entity.Die();
                        }
                    }

                    node = nextNode;
                }
                // The loop runs over a copy because Remove changes DataTrains while it is being
                // walked.
                foreach (DataTrain datatrain in new List<DataTrain>(faction.DataTrains))
                {
                    if (datatrain.Dead)
                    {
                        faction.Remove(datatrain);
                    }
                }

                // The unaffiliated faction has no AI step.
                if (faction != None)
                {
                    faction.think();
                }

                if (faction.Defeated)
                {
                    // A defeated faction's data trains are killed after think and removed on a
                    // later Update.
                    foreach (DataTrain datatrain in faction.DataTrains)
                    {
                        datatrain.Entity.Die();
                    }
                }
            }
        }
        protected abstract void think();
        public abstract void DamageReport(FactionEntity target, FactionEntity attacker, float damage);

        public void Defeat()
        {
            // Zeroing credits stops further spending, and the defeated flag starts the teardown in
            // Update.
            Credits = 0;
            defeated = true;
        }


        /// <summary>
        /// Next(0, 4) yields 0 to 3, so one of the four colour slots is returned. The result is
        /// null if no faction of that colour was ever constructed.
        /// </summary>
        public static Faction RandomFaction()
        {
            switch (Game1.Random.Next(0, 4))
            {
                case 0:
                    return Red;
                case 1:
                    return Green;
                case 2:
                    return Blue;
                case 3:
                    return Yellow;
            }
            return null;
        }
    }
}
