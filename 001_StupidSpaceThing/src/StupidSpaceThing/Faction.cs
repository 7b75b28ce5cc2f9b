/*
 * Tracks each side in the match and the entities it owns, and runs the per-frame bookkeeping and
 * AI for them. Building a colored faction adds it to the static Factions list, fills its static
 * color slot and spawns its hive. Clear starts a fresh list that holds only the neutral faction.
 * Entities enter through Add, or through AddNext, which holds them until the next Update. Update
 * drains that queue, removes dead entities, tears down defeated factions and then lets each living
 * colored faction think. FactionAI turns damage and death reports into attack, defense and economy
 * weights that steer what its hive produces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics.Dynamics;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace StupidSpaceThing {
	abstract class Faction {
		public static Faction None; // the neutral faction
		public static Faction Red, Green, Blue, Yellow;
		
		/// <summary>
		/// Every constructor appends to this list, so its order is construction order; Update and
		/// AddEntity walk it.
		/// </summary>
		public static List<Faction> Factions = new List<Faction>();
		
		protected Hive hive;
		public readonly FactionColor FactionColor;
		public readonly Color Color;
		
		public abstract void DamageReport( FactionEntity target, FactionEntity attacker, float damage );
		public abstract void Dead( FactionEntity target, FactionEntity attacker );
		protected abstract void think();
		
		public static Faction RandomFaction() {
			// Next(0, 4) yields 0 to 3, one value per colored faction; a slot whose faction has
			// not been built yet returns null.
			switch ( Game1.Random.Next( 0, 4 ) ) {
			case 0:
				return Red;
			case 1:
				return Green;
			case 2:
				return Blue;
			case 3:
				return Yellow;
			default:
				return null;
			}
		}
		
		public Hive Hive { get{ return hive; } }
		
		private bool defeated = false;
		public bool Defeated { get{ return defeated; } }
		
		/// <summary>
		/// A flag set of FactionColor values. The colored constructor sets every other color plus
		/// None, and levels may overwrite it.
		/// </summary>
		public FactionColor Enemies;
		
		public LinkedList<Unit> Units { get{ return units; } }
		public LinkedList<Structure> Structures { get{ return structures; } }
		public LinkedList<FactionEntity> FactionEntities { get{ return factionEntities; } }
		public LinkedList<DataTrain> DataTrains { get{ return dataTrains; } }
		
		protected LinkedList<Structure> structures = new LinkedList<Structure>();
		protected LinkedList<Unit> units = new LinkedList<Unit>();
		protected LinkedList<FactionEntity> factionEntities = new LinkedList<FactionEntity>();
		protected LinkedList<DataTrain> dataTrains = new LinkedList<DataTrain>();
		/// <summary>
		/// Holds entities given to AddNext until the start of the next Update, so they are not
		/// added to the lists while Update is walking them.
		/// </summary>
		protected Queue<FactionEntity> addNext = new Queue<FactionEntity>();
		
		/// <summary>
		/// Replaces the list rather than emptying it and builds a new neutral faction, which adds
		/// itself, so None is the first entry of the new list.
		/// </summary>
		public static void Clear() {
			Factions = new List<Faction>();
			None = new None();
		}
		
		/// <summary>
		/// Creates a faction whose color is None, drawn in gray, with no hive and no Enemies flags.
		/// </summary>
		protected Faction() {
			FactionColor = FactionColor.None;
			Color = Color.Gray;
			Factions.Add( this );
		}
		
		/// <summary>
		/// Starting credits; Defeat sets this to 0.
		/// </summary>
		public int Credits = 10000;
		
		protected Faction( FactionColor color, Vector3 hivePosition ) {
			if ( color == FactionColor.None ) {
				throw new ApplicationException( "The faction with no affiliation is automagically created" );
			}
			
			FactionColor = color;
			Factions.Add( this );
			
			switch ( color ) {
				case FactionColor.Red:
					Red = this;
					Color = Color.Red;
					Enemies = FactionColor.None | FactionColor.Green | FactionColor.Blue | FactionColor.Yellow;
					break;
				case FactionColor.Green:
					Green = this;
					Color = Color.Green;
					Enemies = FactionColor.None | FactionColor.Red | FactionColor.Blue | FactionColor.Yellow;;
					break;
				case FactionColor.Blue:
					Blue = this;
					Color = Color.SteelBlue;
					Enemies = FactionColor.None | FactionColor.Red | FactionColor.Green | FactionColor.Yellow;;
					break;
				case FactionColor.Yellow:
					Yellow = this;
					Color = Color.Yellow;
					Enemies = FactionColor.None | FactionColor.Red | FactionColor.Green | FactionColor.Blue;;
					break;
			}
			
			// The hive is created last, after the color and enemy flags are set. It goes through
			// Add, so it lands in factionEntities and structures like any other structure.
			hive = new Hive( hivePosition );
			Add( hive );
		}
		
		/// <summary>
		/// Adds the entity to every faction whose color matches; when nothing matches, it is added
		/// nowhere.
		/// </summary>
		public static void AddEntity( FactionEntity factionEntity, FactionColor color ) {
			foreach ( Faction faction in Factions ) {
				if ( faction.FactionColor == color ) {
					faction.Add( factionEntity );
				}
			}
		}
		
		public void AddNext( FactionEntity factionEntity ) {
			// The faction is assigned at once, even though the entity joins the lists only on the
			// next Update.
			factionEntity.Faction = this;
			addNext.Enqueue( factionEntity );
		}
		
		public void Add( FactionEntity factionEntity ) {
			factionEntity.Faction = this;
			
			// Data trains are kept only in dataTrains, never in factionEntities, so Update sweeps
			// the dead ones out of dataTrains on their own.
			if ( factionEntity is DataTrain ) {
				dataTrains.AddLast( factionEntity as DataTrain );
				return;
			}
			
			factionEntities.AddLast( factionEntity );
			
			// Built structures occupy their map cells at once. Occupy gets false here and true in
			// Remove.
			if ( factionEntity is Structure ) {
				structures.AddLast( factionEntity as Structure );
				if ( factionEntity.Built ) {
					Game1.CurMap.Occupy( factionEntity, false );
				}
			} else if ( factionEntity is Unit ) {
				units.AddLast( factionEntity as Unit );
			}
		}
		
		public void Remove( FactionEntity factionEntity ) {
			
			if ( factionEntity is DataTrain ) {
				dataTrains.Remove( factionEntity as DataTrain );
				return;
			}
			
			factionEntities.Remove( factionEntity );
			
			if ( factionEntity is Structure ) {
				structures.Remove( factionEntity as Structure );
				// Structures are taken off the map with Occupy(..., true) whether they were built
				// or not.
				Game1.CurMap.Occupy( factionEntity, true );
				
				// Losing the hive defeats the owning faction; Update then kills or releases the
				// rest of its entities.
				if ( factionEntity is Hive ) {
					factionEntity.Faction.Defeat();
				}
			} else if ( factionEntity is Unit ) {
				units.Remove( factionEntity as Unit );
			}
		}
		
		public static void Update( RealGameTime gameTime ) {
			foreach ( Faction faction in Factions ) {
				// Queued entities join first, so they take part in this frame's sweep.
				while ( faction.addNext.Count > 0 ) {
					faction.Add( faction.addNext.Dequeue() );
				}
				
				// next is read before a possible Remove, because removing the current node unlinks
				// it and its Next becomes null.
				for ( LinkedListNode<FactionEntity> entity = faction.FactionEntities.First, next; entity != null; entity = next ) {
					next = entity.Next;
					if ( entity.Value.Dead ) {
						faction.Remove( entity.Value );
					} else if ( faction.Defeated ) {
						if ( entity.Value is Player ) {
							(entity.Value as Player).ChangeFaction( None, gameTime );
						} else {
							entity.Value.Entity.Die();
						}
					}
				}
				// Iterates a copy because Remove changes DataTrains, and changing a LinkedList
				// during foreach throws.
				foreach ( DataTrain train in new List<DataTrain>( faction.DataTrains ) ) {
					if ( train.Dead ) {
						faction.Remove( train );
					}
				}
				
				// A defeated faction never thinks again, and None never thinks at all.
				if ( faction.Defeated ) {
					foreach ( DataTrain train in faction.DataTrains ) {
						train.Entity.Die();
					}
				} else if ( faction != None ) {
					faction.think();
				}
			}
		}
		
		public void Defeat() {
			Credits = 0;
			defeated = true;
		}
	}
	
	/// <summary>
	/// Keeps three growing weights and lets the largest decide what realAI builds; damage and
	/// losses push the matching weight up.
	/// </summary>
	abstract class FactionAI : Faction {
		protected float attack = 0;
		protected float attackModifier = 0.0001f;
		
		protected float defense = 0;
		protected float defenseModifier = 0.0002f;
		
		/// <summary>
		/// economy starts at 1 while attack and defense start at 0, so realAI first picks data
		/// trains until the other weights catch up.
		/// </summary>
		protected float economy = 1;
		protected float economyModifier = 0.0004f;
		
		public float Attack { get{ return attack; } }
		public float Defense { get{ return defense; } }
		public float Economy { get{ return economy; } }
		
		/// <summary>
		/// Per-color totals keyed by init on the four colors. The += in the reports needs the key
		/// to exist already, so a color missing from init would throw.
		/// </summary>
		protected Dictionary<FactionColor, float> anger = new Dictionary<FactionColor, float>();
		
		protected FactionAI() :
		base() {
			init();
		}
		
		protected FactionAI( FactionColor color, Vector3 hivePosition ) :
			base( color, hivePosition ) {
			init();
		}
		
		
		void init() {
			anger[ FactionColor.Red ] = 0;
			anger[ FactionColor.Blue ] = 0;
			anger[ FactionColor.Yellow ] = 0;
			anger[ FactionColor.Green ] = 0;
		}
		
		/// <summary>
		/// Each call grows the weights: after 1,000 calls attack has gained 0.1 and defense 0.2.
		/// economy grows only while Credits is under 10000.
		/// </summary>
		protected override void think() {
			attack += attackModifier;
			defense += defenseModifier;
			if ( Credits < 10000 ) {
				economy += economyModifier;
			}
		}
		
		/// <summary>
		/// Damage from the neutral faction is ignored. Example: 50 damage to a structure adds 0.005
		/// anger and 0.05 defense; 50 damage to a unit adds 0.005 anger and 0.005 attack.
		/// </summary>
		public override void DamageReport( FactionEntity target, FactionEntity attacker, float damage ) {
			if ( attacker.Faction.FactionColor != FactionColor.None ) {
				anger[ attacker.Faction.FactionColor ] += 0.0001f * damage;
			
				if ( target is Structure ) {
					defense += 0.001f * damage;
				} else if ( target is Unit ) {
					attack += 0.0001f * damage;
				}
			}
		}
		
		/// <summary>
		/// A kill by a colored faction adds a flat 0.01 anger, plus 0.3 defense for a lost
		/// structure or 0.1 attack for a lost unit.
		/// </summary>
		public override void Dead( FactionEntity target, FactionEntity attacker ) {
			if ( attacker.Faction == Faction.None ) {
				return;
			}
			anger[ attacker.Faction.FactionColor ] += 0.01f;
			
			if ( target is Structure ) {
				defense += 0.3f;
			} else if ( target is Unit ) {
				attack += 0.1f;
			}
		}
		
		protected void realAI() {
			// Waits while more than one item is already queued at the hive.
			if ( this.Hive.Queued > 1 ) {
				return;
			}
			
			int turretCount = 0;
			int scorpionCount = 0;
			foreach ( FactionEntity entity in factionEntities ) {
				if ( ! entity.Dead ) {
					if ( entity is Turret ) {
						++ turretCount;
					} else if ( entity is Scorpion ) {
						++ scorpionCount;
					}
				}
			}
			
			// Past ten living turrets, only scorpions are built.
			if ( turretCount > 10 ) {
				if ( Scorpion._ProductionCost < Credits ) {
					this.Hive.Produce( new Scorpion( Vector3.Zero ) );
				}
				return;
			}
			
			// The largest weight wins, with ties going to attack and then to defense; each build
			// lowers its weight, clamped at 0. Example: attack 0.3, defense 0.3 and economy 0.2
			// build a scorpion and leave attack at 0.1.
			if ( attack >= economy && attack >= defense ) {
				if ( Scorpion._ProductionCost < Credits ) {
					this.Hive.Produce( new Scorpion( Vector3.Zero ) );
					attack -= 0.2f;
					if ( attack < 0 )
						attack = 0;
				}
			} else if ( defense >= economy ) {
				if ( Turret._ProductionCost < Credits ) {
					// Cell indices are scaled by CellSize to get a world position; 15 is passed as
					// the search range around the hive.
					Map.Cell cell = Game1.CurMap.GetFreeCell( this.Hive.Position, 15 );
					hive.Produce( new Turret( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) ) );
					defense -= 0.5f;
					if ( defense < 0 )
						defense = 0;
				}
			} else {
				if ( DataTrain._ProductionCost < Credits ) {
					hive.Produce( new DataTrain( Vector3.Zero ) );
					economy -= 0.3f;
					if ( economy < 0 )
						economy = 0;
				}
			}
		}
		
		protected void simpleAI() {
			// Unlike realAI, one call can queue up to three items: a data train (while fewer than
			// ten exist), a turret and a scorpion, each only when Credits allow.
			if ( this.Hive.Queued > 2 ) {
				return;
			}
			
			if ( Credits >= DataTrain._ProductionCost && Credits > 0 && DataTrains.Count < 10 ) {
				hive.Produce( new DataTrain( this.Hive.Position ) );
			}
			
			if ( Credits >= Turret._ProductionCost ) {
				Vector3 closeTo = this.hive.Position;
				foreach ( Faction faction in Factions ) {
					if ( faction != Faction.None ) {
						foreach ( FactionEntity entity in faction.FactionEntities ) {
							if ( entity.Target == this.Hive ) {
								closeTo = entity.Position;
							}
							if ( closeTo == this.hive.Position ) {
								closeTo = entity.Position;
							}
						}
					}
				}
				Map.Cell cell = Game1.CurMap.GetFreeCell( this.Hive.Position, 15 );
				hive.Produce( new Turret( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) ) );
			}
			
			if ( Credits >= Scorpion._ProductionCost && Credits > 500 ) {
				this.Hive.Produce( new Scorpion( Vector3.Zero ) );
			}
		}
	}
	
	class Red : FactionAI {
		public Red( Vector3 hivePosition ) :
		base( FactionColor.Red, hivePosition ) {}
		
		/// <summary>
		/// simpleAI runs first, then base.think grows the weights, which simpleAI never reads.
		/// </summary>
		protected override void think() {
			simpleAI();
			base.think();
		}
	}
}
