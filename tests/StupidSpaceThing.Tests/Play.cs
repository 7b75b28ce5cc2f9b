using System;
using System.IO;
using System.Reflection;
using StupidSpaceThing.MenuSystem;
using Xunit;

// The game's state is static, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StupidSpaceThing.Tests
{
    /// <summary>
    /// Runs the program from Program.Main with a script on standard input, as a player would, and
    /// returns what it printed.
    /// </summary>
    static class Play
    {
        public static string Run(string script, int level = 1)
        {
            return Run(new StringReader(script), level);
        }

        public static string Run(TextReader script, int level = 1)
        {
            // Input listeners are static and never removed: forget those of the last run, whose
            // menu is gone.
            foreach (Type type in new[] { typeof(RealInput), typeof(RacerGame.RealInput) })
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (field.FieldType.IsGenericType)
                        field.FieldType.GetMethod("Clear").Invoke(field.GetValue(null), null);
            Game1.Level = level;
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(script);
            Console.SetOut(printed);
            try
            {
                typeof(TopMenu).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return printed.ToString();
        }
    }
}
