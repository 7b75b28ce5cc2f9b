/*
 * Routes by level number: LoadLevel builds levels 1 to 3, UpdateLevel runs per-frame rules for
 * levels 2 and 3, and DrawLevel draws only level two's border; any other number does nothing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace StupidSpaceThing {
	static partial class LevelSystem {
		public static void LoadLevel( int number ) {
			switch ( number ) {
				case 1:
					level1();
					break;
				case 2:
					level2();
					break;
				case 3:
					level3();
					break;
			}
		}
		
		public static void UpdateLevel( RealGameTime gameTime ) {
			switch ( Game1.Level ) {
				case 2:
					level2_Update();
					break;
				case 3:
					level3_Update();
					break;
			}
		}
		
		public static void DrawLevel( Camera camera ) {
			if ( Game1.Level == 2 ) {
				level2_Draw( camera );
			}
		}
	}
}
