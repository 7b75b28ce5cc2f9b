/*
 * Builds and runs level three. Neutral trade portals stand at the four edge midpoints, the colored
 * factions sit outside the corners with armored turret rings, and a neutral jellyfish and player
 * start at the center. The four factions are shuffled into Level3_faction1 to 4, and each gets a
 * fixed pylon whose puzzle guide names two of the others. Each frame, level3_Update moves the
 * jellyfish into the player's current faction. The first colored faction found defeated ends the
 * level, and it is a win only if that is Level3_faction2 while the jellyfish belongs to
 * Level3_faction4.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;


namespace StupidSpaceThing {
	static partial class LevelSystem {
		private static void level3() {
			level3_completed = false;
			
			Faction.None.Add( new TradePortal( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, 20 ), MathHelper.PiOver2, 100, 1 ));
			Faction.None.Add( new TradePortal( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, Game1.CurMap.Height * Game1.CurMap.CellSize - 20 ), MathHelper.PiOver2, 100, 1 ));
			Faction.None.Add( new TradePortal( new Vector3( 20, 0, Game1.CurMap.Height * Game1.CurMap.CellSize / 2 ), MathHelper.PiOver2, 100, 1 ));
			Faction.None.Add( new TradePortal( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize - 20, 0, Game1.CurMap.Height * Game1.CurMap.CellSize / 2 ), MathHelper.PiOver2, 100, 1 ));
			
			new Blue( Game1.CurMap.TopLeft + new Vector3( -30, 0, -30 ) );
			new Yellow( Game1.CurMap.TopRight + new Vector3( 30, 0, -30 ) );
			new Red( Game1.CurMap.BottomRight + new Vector3( 30, 0, 30 ) );
			new Green( Game1.CurMap.BottomLeft + new Vector3( -30, 0, 30 ) );
			
			int count = 6;
			// With count 6 the step is 2π/6, so the six turrets stand evenly spaced 30 units from
			// the hive.
			float cellRadians = (float)(Math.PI * 2 / count);
			// Factions includes None, which has no hive, so it is skipped.
			foreach ( Faction faction in Faction.Factions ) {
				if ( faction != Faction.None ) {
					for ( int i=0; i<count; i++ ) {
						Turret turret = new Turret( new Vector3( faction.Hive.Position.X + (float)Math.Cos( i * cellRadians ) * 30, 0, faction.Hive.Position.Z + (float)Math.Sin( i * cellRadians ) * 30 ) );
						turret.Entity.Armor = 30;
						faction.Add( turret );
					}
				}
			}
			
			Map.Cell cell = null;
			
			{
				// Drawing from a shrinking list gives a random order with no repeats: Next picks
				// among 4, then 3, then 2, and finally from the single one left.
				List<Faction> availableFactions = new List<Faction>( new Faction[]{ Faction.Green, Faction.Yellow, Faction.Red, Faction.Blue } );
				
				// initialize random factions
				Level3_faction1 = availableFactions[ Game1.Random.Next( 0, availableFactions.Count ) ];
				availableFactions.Remove( Level3_faction1 );
				
				Level3_faction2 = availableFactions[ Game1.Random.Next( 0, availableFactions.Count ) ];
				availableFactions.Remove( Level3_faction2 );
				
				Level3_faction3 = availableFactions[ Game1.Random.Next( 0, availableFactions.Count ) ];
				availableFactions.Remove( Level3_faction3 );
				
				Level3_faction4 = availableFactions[ Game1.Random.Next( 0, availableFactions.Count ) ];
				availableFactions.Remove( Level3_faction4 );
			}
			
			// Each guide names two factions other than its own pylon's faction: faction1's guide
			// names 4 and 2, faction2's names 3 and 4, faction3's names 2 and 1, and faction4's
			// names 1 and 3.
			level3_addPylon( Level3_faction1, new Level3_PuzzleGuide( Game1.SpriteFont, 1.0f, Level3_faction4, Level3_faction2 ) );
			level3_addPylon( Level3_faction2, new Level3_PuzzleGuide( Game1.SpriteFont, 1.0f, Level3_faction3, Level3_faction4 ) );
			level3_addPylon( Level3_faction3, new Level3_PuzzleGuide( Game1.SpriteFont, 1.0f, Level3_faction2, Level3_faction1 ) );
			level3_addPylon( Level3_faction4, new Level3_PuzzleGuide( Game1.SpriteFont, 1.0f, Level3_faction1, Level3_faction3 ) );
			
			// The turret cost is far above the starting credits; the scorpion and data train
			// values replace those left by earlier levels.
			Turret._ProductionCost = 1000000;
			Scorpion._ProductionTime = 3000;
			Scorpion._ProductionCost = 1200;
			DataTrain._ProductionCost = 400;
			
			// JellyFish
			level3_jellyfish = new JellyFish( Game1.CurMap.Center );
			Faction.None.Add( level3_jellyfish );
			
			// Player
			cell = Game1.CurMap.GetFreeCell( level3_jellyfish.Position, 10 );
			Game1.Player = new Player( new Vector3( cell.X * Game1.CurMap.CellSize, 5.8f, cell.Z * Game1.CurMap.CellSize ) );
			Game1.Player.Entity.Armor = 2;
			Game1.Player.CanChangeFaction = true;
			Game1.Player.CanControlMines = true;
			Game1.Player.CanShoot = false;
			Faction.None.Add( Game1.Player );
		}
		
		private static void level3_addPylon( Faction faction, Level3_PuzzleGuide guide ) {
			Map.Cell cell = null;
			Pylon pylon = null;
			
			// The pylon goes into a free cell within range 6 of the hive and is set not to move.
			cell = Game1.CurMap.GetFreeCell( faction.Hive.Position, 6 );
			pylon = new Pylon( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) );
			pylon.Moving = false;
			pylon.InfoText = guide;
			faction.Add( pylon );
		}
		
		public static void Level3_StartJellyFish() {
			// Lets the jellyfish start shooting and closes the guide that is shown permanently.
			level3_jellyfish.Shooting = true;
			GuideSystem.ClosePermanent();
		}
		
		static JellyFish level3_jellyfish = null;
		
		public static Faction Level3_faction1 = null;
		public static Faction Level3_faction2 = null;
		public static Faction Level3_faction3 = null;
		public static Faction Level3_faction4 = null;
		
		
		static bool level3_completed = false;
		private static void level3_Update() {
			// Runs every frame, even after completion. Whenever the player's faction differs, the
			// jellyfish is removed from its old faction and added to the player's.
			if ( level3_jellyfish.Faction != Game1.Player.Faction ) {
				level3_jellyfish.Faction.Remove( level3_jellyfish );
				Game1.Player.Faction.Add( level3_jellyfish );
			}
			
			if ( level3_completed ) {
				return;
			}
			
			// Any defeated colored faction ends the level. A wrong outcome calls Reset without
			// changing Game1.Level, while a win sets Game1.Level to 1 and stops the game through
			// the top menu.
			foreach ( Faction faction in Faction.Factions ) {
				if ( faction != Faction.None && faction.Defeated ) {
					level3_completed = true;
					
					if ( faction == Level3_faction2 && level3_jellyfish.Faction == Level3_faction4 ) {
						GuideSystem.ShowPriority( new TextGuide( "You have served us well Man-in-the-middle. Good bye for now", Game1.SpriteFont, TextAlign.Both, 1, Color.White, 5000, delegate{ Game1.Level = 1; MenuSystem.TopMenu.Menu.StopGame(); } ), true );
					} else {
						GuideSystem.ShowPriority( new TextGuide( "You got it wrong! This will cost us dearly ...", Game1.SpriteFont, TextAlign.Both, 1, Color.White, 5000, delegate{ Game1.Game.Reset(); } ), true );
					}
				}
			}
		}
	}
}
