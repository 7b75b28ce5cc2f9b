/*
 * Keeps per-faction rosters of entities, credits and a defeated flag, and runs each faction's
 * per-frame housekeeping. Every constructor appends the new faction to the static Factions list;
 * colored factions also claim their static slot and build a hive that goes in through Add.
 * Entities join either at once through Add or later through AddNext, whose queue Update drains at
 * the start of that faction's turn. Update then removes dead entities, and once a faction is
 * defeated it moves Player entities to None, kills the rest and skips think. Clear resets the list
 * and recreates None, so colored factions have to be constructed after it.
 */
using System.Collections.Generic;
using StupidSpaceThing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
 
namespace RacerGame
{
	abstract class Faction
	{
		protected Hive hive;
		public Hive Hive
		{ get { return hive; } }

		public readonly FactionColor FactionColor;
		public readonly Color Color;

		public static Faction None;
		public static Faction Red;
		public static Faction Green;
		public static Faction Blue;
		public static Faction Yellow;

		private bool defeated = false;
		/// <summary>
		/// Whether the faction has been defeated. Only by its hive being destroyed
		/// </summary>
		public bool Defeated
		{ get { return defeated; } }

		/// <summary>
		/// Static registry that both constructors append to; Update and AddEntity walk it in
		/// construction order, and Clear replaces it.
		/// </summary>
		public static List<Faction> Factions = new List<Faction>();

		public LinkedList<Unit> Units
		{
			get { return units; }
		}

		public LinkedList<Structure> Structures
		{
			get { return structures; }
		}

		public LinkedList<FactionEntity> FactionEntities
		{
			get { return factionEntities; }
		}

		public LinkedList<DataTrain> DataTrains
		{
			get { return dataTrains; }
		}

		protected LinkedList<Structure> structures = new LinkedList<Structure>();
		protected LinkedList<Unit> units = new LinkedList<Unit>();
		protected LinkedList<FactionEntity> factionEntities = new LinkedList<FactionEntity>();
		protected LinkedList<DataTrain> dataTrains = new LinkedList<DataTrain>();

		/// <summary>
		/// Entities queued by AddNext get their Faction at once but only join the lists when Update
		/// drains this queue.
		/// </summary>
		protected Queue<FactionEntity> addNext = new Queue<FactionEntity>();

		public int Credits = 10000;
		/// <summary>
		/// Constructor for the unaffiliated faction: gray, no hive, so Hive stays null.
		/// </summary>
		protected Faction()
		{
			FactionColor = FactionColor.None;
			Color = Color.Gray;
			Factions.Add(this);
		}

		/// <summary>
		/// A fresh None registers itself in the new list through its base constructor; the static
		/// Red, Green, Blue and Yellow fields keep their old values until new colored factions are
		/// constructed.
		/// </summary>
		public static void Clear()
		{
			Factions = new List<Faction>();
			None = new None();
		}
		
		protected Faction(FactionColor color, Vector3 hivePosition)
		{
			// Only the unaffiliated constructor may use FactionColor.None; this one throws for it.
			if (color == FactionColor.None)
				throw new System.ApplicationException("The faction with no affiliation is automagically created");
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
			
			// The hive is made after Color and the static slot are set; Add files it under
			// factionEntities and structures, and occupies map cells only if it is already built.
			hive = new Hive(hivePosition);
			Add(hive);
		}

		public static Faction RandomFaction()
		{
			// Next(0, 4) yields 0 to 3, so one of the four cases is hit; a returned color may
			// still be null if that faction was never constructed.
			switch(RacerGame.Random.Next(0, 4))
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

		/// <summary>
		/// Adds to every faction of the matching color: with none nothing happens, and with two of
		/// the same color the entity is added twice and keeps the last one as its Faction.
		/// </summary>
		public static void AddEntity(FactionEntity factionEntity, FactionColor color)
		{
			foreach (Faction faction in Factions)
			{
				if (faction.FactionColor == color)
					faction.Add(factionEntity);
			}
		}

		public void AddNext(FactionEntity factionEntity)
		{
			factionEntity.Faction = this;
			addNext.Enqueue(factionEntity);
		}

		/// <summary>
		/// Adds a factionEntity to this faction.
		/// </summary>
		/// <param name="factionEntity">The factionEntity to add.</param>
		public void Add(FactionEntity factionEntity)
		{
			factionEntity.Faction = this;
			// Data trains go only into dataTrains, not factionEntities, so the entity walk in
			// Update never sees them and a separate pass handles them.
			if (factionEntity is DataTrain)
			{
				dataTrains.AddLast(factionEntity as DataTrain);
				return;
			}

			factionEntities.AddLast(factionEntity);

			if (factionEntity is Structure)
			{
				structures.AddLast(factionEntity as Structure);
				// Only structures at full ScaleFactor claim map cells here.
				if(factionEntity.Built)
					RacerGame.CurMap.Occupy(factionEntity, false);
			}
			else if (factionEntity is Unit)
				units.AddLast(factionEntity as Unit);
			
		}

		public void Remove(FactionEntity factionEntity)
		{
			if (factionEntity is DataTrain)
			{
				dataTrains.Remove(factionEntity as DataTrain);
				return;
			}

			factionEntities.Remove(factionEntity);

			if (factionEntity is Structure)
			{
				structures.Remove(factionEntity as Structure);
				// Passing true releases the structure's cells; losing a Hive defeats the faction
				// stored on the entity itself.
				RacerGame.CurMap.Occupy(factionEntity, true);
				if (factionEntity is Hive)
				{
					factionEntity.Faction.Defeat();
				}
			}
			else if (factionEntity is Unit)
				units.Remove(factionEntity as Unit);

		}


		public static void Update(RealGameTime gameTime)
		{
			foreach (Faction faction in Factions)
			{
				while (faction.addNext.Count > 0)
					faction.Add(faction.addNext.Dequeue());


				// nextNode is read before Remove so unlinking the current node does not end the
				// walk.
				LinkedListNode<FactionEntity> curNode = faction.FactionEntities.First, nextNode;
				while (curNode != null)
				{
					nextNode = curNode.Next;
					if (curNode.Value.Dead)
						faction.Remove(curNode.Value);
					else if (faction.Defeated)
					{
						// Players switch to None; other entities die and are removed on a later
						// pass once Dead becomes true.
						if (curNode.Value is Player)
							(curNode.Value as Player).ChangeFaction(None, gameTime);
						else
							curNode.Value.Entity.Die();
					}


					curNode = nextNode;
				}
				// Iterates a copy because Remove changes DataTrains during the loop.
				foreach (DataTrain dataTrain in new List<DataTrain>(faction.DataTrains))
					if (dataTrain.Dead)
						faction.Remove(dataTrain);
				// A defeated faction kills its trains and never reaches think; None skips think
				// too.
				if (faction.Defeated)
				{
					foreach (DataTrain dataTrain in faction.DataTrains)
						dataTrain.Entity.Die();
					continue;
				}
				if (faction != None)
					faction.think();

			}
		}

		public abstract void DamageReport(FactionEntity target, FactionEntity attacker, float damage);
		public abstract void Dead(FactionEntity target, FactionEntity attacker);

		protected abstract void think();

		/// <summary>
		/// Only sets state; Update applies the consequences on its next pass.
		/// </summary>
		public void Defeat()
		{
			Credits = 0;
			defeated = true;
		}
	}
}
