/*
 * Builds level one: a neutral trade portal at the map center, four colored factions just outside
 * the map corners, 30 mines near randomly chosen hives and one pylon by each hive. A neutral
 * player who cannot shoot starts beside the portal. Level1_CatchPylon counts caught pylons and
 * shows progress text; on the fourth it queues the switch to level two.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;


namespace StupidSpaceThing {
	static partial class LevelSystem {
		private static void level1() {
			// The counter is static, so it is reset here whenever the level is built again.
			pylonsCaught = 0;
			
			TradePortal port = new TradePortal( Game1.CurMap.Center, MathHelper.PiOver2, 100, 1 );
			
			Faction.None.Add( port );
			
			new Blue( Game1.CurMap.TopLeft + new Vector3( -20, 0, -20 ) );
			new Yellow( Game1.CurMap.TopRight + new Vector3( 20, 0, -20 ) );
			new Red( Game1.CurMap.BottomRight + new Vector3( 20, 0, 20 ) );
			new Green( Game1.CurMap.BottomLeft + new Vector3( -20, 0, 20 ) );
			
			Map.Cell cell = null;
			
			for ( int i=0; i<30; i++ ) {
				// Each mine goes to a random colored faction, so the hives get uneven counts; each
				// mine sits in a free cell within range 20 of its hive.
				Faction faction = Faction.RandomFaction();
				cell = Game1.CurMap.GetFreeCell( faction.Hive.Position, 20 );
				faction.Add( new Mine( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) ) );
			}
			
			Pylon pylon = null;
			
			cell = Game1.CurMap.GetFreeCell( Faction.Red.Hive.Position, 10 );
			pylon = new Pylon( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) );
			Faction.Red.Add( pylon );
			
			cell = Game1.CurMap.GetFreeCell( Faction.Yellow.Hive.Position, 10 );
			pylon = new Pylon( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) );
			pylon.SetLastForce( new Vector2( 0, 1 ) );
			Faction.Yellow.Add( pylon );
			
			cell = Game1.CurMap.GetFreeCell( Faction.Blue.Hive.Position, 10 );
			pylon = new Pylon( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) );
			pylon.SetLastForce( new Vector2( 0, 1 ) );
			Faction.Blue.Add( pylon );
			
			cell = Game1.CurMap.GetFreeCell( Faction.Green.Hive.Position, 10 );
			Faction.Green.Add( new Pylon( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) ) );
			
			cell = Game1.CurMap.GetFreeCell( port.Position, 5 );
			Game1.Player = new Player( new Vector3( cell.X * Game1.CurMap.CellSize, 5.8f, cell.Z * Game1.CurMap.CellSize ) );
			Game1.Player.Entity.Armor = 1;
			Game1.Player.CanShoot = false;
			
			// These production values are static, so they stay in effect in later levels that do
			// not assign them; level two, for example, leaves Scorpion._ProductionCost at 500.
			Turret._ProductionCost = 2000;
			Scorpion._ProductionCost = 500;
			Scorpion._ProductionTime = 1000;
			
			Faction.None.Add( Game1.Player );
		}
		
		static int pylonsCaught = 0;
		
		public static void Level1_CatchPylon() {
			pylonsCaught++;
			
			switch ( pylonsCaught ) {
				case 1:
					GuideSystem.ShowPriority( new TextGuide( "Good, now get the remaining three", Game1.SpriteFont, TextAlign.Both, 3000 ) );
					break;
					
				case 2:
					GuideSystem.ShowPriority( new TextGuide( "Halfway, keep going", Game1.SpriteFont, TextAlign.Both, 3000 ) );
					break;
					
				case 3:
					GuideSystem.ShowPriority( new TextGuide( "Last one, hurry!", Game1.SpriteFont, TextAlign.Both, 3000 ) );
					break;
					
				case 4:
					// The fourth catch sets level 2 and resets the game once the message's
					// delegate runs; later catches match no case and show nothing.
					GuideSystem.ShowPriority( new TextGuide( "Nice work, mission accomplished", Game1.SpriteFont, TextAlign.Both, 1, Color.White, 5000, delegate{ Game1.Level = 2; Game1.Game.Reset(); } ), true );
					break;
			}
		}
	}
}
