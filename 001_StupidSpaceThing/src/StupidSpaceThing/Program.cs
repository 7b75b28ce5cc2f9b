using StupidSpaceThing.MenuSystem;

namespace StupidSpaceThing
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            // Disposing the menu releases the game's graphics and content when Run returns.
            using (TopMenu menu = new TopMenu())
            {
                menu.Run();
            }
        }
    }
}
