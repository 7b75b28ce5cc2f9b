using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The game's state is static, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StupidSpaceThing.Tests
{
    /// <summary>
    /// Runs program 002 from Program.Main with a script on standard input and returns what it
    /// printed. Before each line is read, the probe (if any) sees the game as the last line left it.
    /// </summary>
    static class Play
    {
        public static string Run(string script, System.Action probe = null, Game1 game = null)
        {
            // The factions, input listeners, bullets and paths are static: forget those of the last
            // run, as a new process would.
            Faction.Factions = new List<Faction>();
            foreach (Type type in new[] { typeof(RealInput), typeof(Bullets), typeof(PathMover) })
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                    if (field.FieldType.IsGenericType)
                        field.FieldType.GetMethod("Clear").Invoke(field.GetValue(null), null);
            // A fixed seed lays the mines alike on every run; with 28 no enemy mine lies within 60 of
            // the player's start, so nothing goes off around it unasked.
            Game1.Random = new Random(28);
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter printed = new StringWriter();
            Console.SetIn(new Script(script, probe));
            Console.SetOut(printed);
            try
            {
                // A test that reads the game's own fields runs it as Program.Main does.
                if (game != null)
                    using (game) game.Run();
                else
                    typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
            return printed.ToString();
        }

        public static IEnumerable<FactionEntity> All
        {
            get { return Faction.Factions.SelectMany(f => f.FactionEntities.Concat(f.DataTrains)); }
        }

        public static Player Player
        {
            get { return All.OfType<Player>().SingleOrDefault(); }
        }

        public static IEnumerable<Bullet> Bullets
        {
            get { return (IEnumerable<Bullet>)Field(typeof(StupidSpaceThing.Bullets), "bullets"); }
        }

        /// <summary>A field of any access, of an object or (given a type) static.</summary>
        public static object Field(object owner, string name)
        {
            Type type = owner as Type ?? owner.GetType();
            return type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)
                .GetValue(owner is Type ? null : owner);
        }

        class Script : StringReader
        {
            readonly System.Action probe;
            public Script(string script, System.Action probe) : base(script) { this.probe = probe; }
            public override string ReadLine()
            {
                if (probe != null) probe();
                return base.ReadLine();
            }
        }
    }
}
