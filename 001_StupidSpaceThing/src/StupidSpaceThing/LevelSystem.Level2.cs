/*
 * Builds and runs level two. Green's hive sits at the map's top-center edge, guarded by a half
 * ring of turrets and a wider half ring of stronger mines. Red, Yellow and Blue start near the
 * bottom with Green as their only enemy. The player belongs to Green and is kept inside a circle
 * around the border quad every frame. Level2_Completed runs only once per level: it heals, spawns
 * reinforcements and queues level three.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;


namespace StupidSpaceThing {
	static partial class LevelSystem {
		private static void level2() {
			level2_completed = false;
			
			level2_borderQuad = new Quad( Game1.SelectionTexture );
			level2_borderQuad.Position = new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, 0 );
			level2_borderQuad.Color = new Color( 147, 112, 219, 100 );
			level2_borderQuad.Scale = 87;
			
			TradePortal port = new TradePortal( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, Game1.CurMap.Height * Game1.CurMap.CellSize - 20 ), MathHelper.PiOver2, 100, 1 );
			Faction.None.Add( port );
			
			new Green( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, 20 ) );
			new Red( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2, 0, Game1.CurMap.Height * Game1.CurMap.CellSize - 60 ) );
			// Overwrites the flags the constructor set, leaving Green as the only enemy.
			Faction.Red.Enemies = FactionColor.Green;
			new Yellow( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2 - 100, 0, Game1.CurMap.Height * Game1.CurMap.CellSize - 80 ) );
			Faction.Yellow.Enemies = FactionColor.Green;
			new Blue( new Vector3( Game1.CurMap.Width * Game1.CurMap.CellSize / 2 + 100, 0, Game1.CurMap.Height * Game1.CurMap.CellSize - 80 ) );
			Faction.Blue.Enemies = FactionColor.Green;
			
			
			// Far above the 10000 starting credits, so turret cost checks fail unless credits
			// climb that high.
			Turret._ProductionCost = 100000;
			Scorpion._ProductionTime = 2000;
			
			int count = 10;
			// Dividing π by count-1 puts the first turret at angle 0 and the last at π. That gives
			// ten turrets at 20° steps on a half circle of radius 50 around the hive.
			float cellRadians = (float)(Math.PI / (count-1));
			for ( int i=0; i<count; i++ ) {
				Faction.Green.Add( new Turret( new Vector3( Faction.Green.Hive.Position.X + (float)Math.Cos( i * cellRadians ) * 50, 0, Faction.Green.Hive.Position.Z + (float)Math.Sin( i * cellRadians ) * 50 ) ) );
			}
			
			count = 20;
			// The same half-circle layout, with 20 mines at π/19 steps and radius 80.
			cellRadians = (float)(Math.PI / (count-1));
			for ( int i=0; i<count; i++ ) {
				Mine mine = new Mine( new Vector3( Faction.Green.Hive.Position.X + (float)Math.Cos( i * cellRadians ) * 80, 0, Faction.Green.Hive.Position.Z + (float)Math.Sin( i * cellRadians ) * 80 ) );
				mine.DamageMultiplier = 5;
				mine.RangeMultiplier = 2;
				Faction.Green.Add( mine );
			}
			
			Game1.Player = new Player( Faction.Green.Hive.Position + new Vector3( 0, 0, 20 ) );
			Game1.Player.Entity.Armor = 4;
			Game1.Player.CanChangeFaction = false;
			Game1.Player.CanControlMines = true;
			Faction.Green.Add( Game1.Player );
		}
		private static void level2_Update() {
			// Losing Green's hive kills the player.
			if ( Faction.Green.Hive.Entity.Dead ) {
				Game1.Player.Die();
			}
			
			float dist = Vector3.Distance( level2_borderQuad.Position, Game1.Player.Position );
			// Pulls the player back just inside the circle along the same line. Example: center
			// (100,0,0) and player at (200,y,0) give dist 100 and dir = atan2(0,-100) = π, so the
			// new position is (179.5, y, 0).
			if ( dist > maxDist ) {
				float dir = (float)Math.Atan2( level2_borderQuad.Position.Z - Game1.Player.Position.Z, level2_borderQuad.Position.X - Game1.Player.Position.X );
				Game1.Player.Entity.Position = level2_borderQuad.Position + new Vector3( - (float)(Math.Cos( dir ) * 79.5), Game1.Player.Position.Y, - (float)(Math.Sin( dir ) * 79.5) );
				// The position matrix, the physics body and the velocity are all updated, so the
				// body matches the moved entity and starts from rest.
				Game1.Player.Entity.UpdatePositionMatrix();
				Game1.Player.Entity.ColObject.UpdateBodyPosition();
				Game1.Player.Entity.ColObject.Body.LinearVelocity = Vector2.Zero;
			}
		}
		
		/// <summary>
		/// The radius of the circle level2_Update keeps the player in.
		/// </summary>
		const int maxDist = 80;
		
		static Quad level2_borderQuad = null;
		
		private static void level2_Draw( Camera camera ) {
			level2_borderQuad.Draw( camera );
		}
		
		
		static bool level2_completed = false;
		public static void Level2_Completed() {
			// Repeat calls return early, so reinforcements and the level switch happen once;
			// level2 clears the flag.
			if ( level2_completed ) {
				return;
			}
			level2_completed = true;
			
			Map.Cell cell = null;
			Faction.Green.Hive.Entity.Heal( 100 );
			Game1.Player.Entity.Heal( 100 );
			for ( int i=0; i<30; i++ ) {
				// Each scorpion takes a free cell within range 20 of Green's hive.
				cell = Game1.CurMap.GetFreeCell( Faction.Green.Hive.Position, 20 );
				Faction.Green.Add( new Scorpion( new Vector3( cell.X * Game1.CurMap.CellSize, 0, cell.Z * Game1.CurMap.CellSize ) ) );
			}
			
			GuideSystem.ShowPriority( new TextGuide( "The reinforcements are here, well done agent!", Game1.SpriteFont, TextAlign.Both, 1, Color.White, 5000, delegate{ Game1.Level = 3; Game1.Game.Reset(); } ), true );
		}
	}
}
