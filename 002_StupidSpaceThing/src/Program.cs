/*
 * Entry point: creates the game, runs its loop, then disposes it.
 */
namespace StupidSpaceThing {
    internal static class Program {
        private static void Main(string[] args) {
            using (Game1 game = new Game1()) {
                game.Run();
            }
        }
    }
}
