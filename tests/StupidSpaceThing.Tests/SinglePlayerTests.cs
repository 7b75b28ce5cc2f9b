/*
 * Plays single player levels through Play.Run with a scripted controller. Each test hands Run a
 * list of steps, and the Steps reader turns them into input lines as the game asks for them. Steps
 * are only evaluated when the game reads its next line, so Actions and Funcs see the world as it
 * is at that moment, after every frame before them. Run puts a menu click in front of the steps
 * and seeds Game1.Random. The test then checks the returned text and the values its Actions
 * captured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using StupidSpaceThing.MenuSystem;
using Xunit;

namespace StupidSpaceThing.Tests
{
    /// <summary>
    /// Single player (Game1, levels 1 to 3) played from Program.Main. A step of a script is a line
    /// of input, a System.Action run between two frames (to look at the game, or to stand in for
    /// a long stretch of play), a Func&lt;string&gt; that makes a line from what the game shows, or a
    /// Func&lt;bool&gt; that idles frame by frame until it is true.
    /// </summary>
    public class SinglePlayerTests
    {
        /// <summary>
        /// Feeds the queue to the game as a TextReader. A line without a frame count holds for one
        /// frame, so each "" returned idles exactly one frame.
        /// </summary>
        internal sealed class Steps : TextReader
        {
            readonly Queue<object> steps;
            int idled;
            public Steps(IEnumerable<object> steps) { this.steps = new Queue<object>(steps); }
            /// <summary>
            /// Actions run and are dropped without giving a line, so several can run before the
            /// next frame. An empty queue gives null, which ends the script.
            /// </summary>
            public override string ReadLine()
            {
                while (steps.Count > 0)
                {
                    object step = steps.Peek();
                    // The condition is evaluated once per read, so it also works as a per-frame
                    // probe. After 15000 idle frames it is dropped anyway, so a condition that is
                    // never met ends the script instead of hanging, and the later assertions see
                    // the flags it left. Once true, it is dequeued and the loop goes straight on
                    // to the next step.
                    if (step is Func<bool> until && !until() && ++idled < 15000)
                        return "";
                    steps.Dequeue();
                    idled = 0;
                    if (step is string line)
                        return line;
                    if (step is Func<string> make)
                        return make();
                    if (step is System.Action act)
                        act();
                }
                return null;
            }
        }

        // Starts the level from the menu (A) and plays the steps; Random is seeded so that levels
        // are built alike.
        static string Run(int level, params object[] steps)
        {
            // A fixed seed, set before the game starts, so each run builds the same layout.
            Game1.Random = new Random(1);
            // A is pressed for one frame and then released, which starts the chosen level from the
            // menu. Five idle frames pass before the test's own steps.
            return Play.Run(new Steps(new object[] { "A", "", "5" }.Concat(steps)), level);
        }

        static IEnumerable<FactionEntity> All { get { return Faction.Factions.SelectMany(f => f.FactionEntities); } }
        /// <summary>
        /// Each part is searched for from the index where the previous one was found, and a failure
        /// names the missing part. An empty part is found at once, which is how level 1's empty
        /// countdown passes.
        /// </summary>
        static void InOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
                Assert.True((at = text.IndexOf(part, at)) >= 0, part);
        }
        /// <summary>
        /// Counts occurrences by splitting: "a-b-c" split on "-" gives 3 pieces, so the count is 2.
        /// </summary>
        static int Count(string text, string part) { return text.Split(part).Length - 1; }
        /// <summary>
        /// Reads Game1's private camera field from the running game by reflection.
        /// </summary>
        static Camera Camera { get { return (Camera)typeof(Game1).GetField("camera", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game1.Game); } }
        /// <summary>
        /// Teleports across the ground plane, keeping the player's current height.
        /// </summary>
        static void MoveTo(Vector3 position) { Game1.Player.Position = new Vector3(position.X, Game1.Player.Position.Y, position.Z); }
        /// <summary>
        /// The face button for each faction's colour; any other faction maps to A.
        /// </summary>
        static string Button(Faction faction) { return faction == Faction.Red ? "B" : faction == Faction.Blue ? "X" : faction == Faction.Yellow ? "Y" : "A"; }

        [Theory]
        [InlineData(1, "Level 1 - Stealth", "")]
        [InlineData(2, "Level 2 - Defense", "Reinforcement arrive in: 3:2")]
        [InlineData(3, "Level 3 - Reconnaissance", "Master controller starts in: 1:5")]
        public void LevelStartsWithItsIntroAndCountdown(int level, string title, string countdown)
        {
            // 600 idle frames give the intro time to print, and the three parts must appear in
            // this order.
            InOrder(Run(level, "600"), title, "Hold left shoulder button to see your mission", countdown);
        }

        [Fact]
        public void SticksMoveAimAndFireAndTheCameraFollows()
        {
            Vector3 start = Vector3.Zero, offset = Vector3.Zero;
            int bullets = 0;
            // The start position is taken before any input. Both sticks then point right for 40
            // frames, which moves, aims and fires at once.
            Run(2, (System.Action)(() => start = Game1.Player.Position), "40 LeftStick=1,0 RightStick=1,0",
                (System.Action)(() => { bullets = Bullets.BulletCount; offset = Camera.Position - Game1.Player.Position; }));
            Assert.True(Game1.Player.Position.X < start.X - 5, "left stick right moves the player toward -X");
            Assert.True(bullets > 0 && Camera.Yaw < -0.1f);
            // While following, the camera sits 35 above the player and 35 back along Z.
            Assert.Equal(35f, offset.Y, 2);
            Assert.Equal(-35f, offset.Z, 1);

            // A second pad drives the camera instead: it travels while the player stays.
            Run(1, (System.Action)(() => { start = Game1.Player.Position; offset = Camera.Position; }), "60 2:RightTrigger=1 2:RightStick=1,0");
            Assert.True(Vector3.Distance(Camera.Position, offset) > 5 && Camera.Yaw < -0.1f);
            Assert.True(Vector3.Distance(Game1.Player.Position, start) < 1);
        }

        [Theory]
        [InlineData(1, "X", FactionColor.Blue)]
        [InlineData(2, "X", FactionColor.Green)]
        public void ColourButtonsChangeFactionAfterOneSecondButNotInLevel2(int level, string button, FactionColor color)
        {
            // The colour is read 51 frames after the press (one frame of X, then 50), before the
            // second has passed, and again 20 frames later. In level 2 it must stay at the given
            // colour the whole time.
            FactionColor during = 0;
            Run(level, button, "50", (System.Action)(() => during = Game1.Player.Faction.FactionColor), "20");
            Assert.Equal(level == 2 ? color : FactionColor.None, during);
            Assert.Equal(color, Game1.Player.Faction.FactionColor);
        }

        [Fact]
        public void TriggersPullOwnMinesAndPushTheJellyfish()
        {
            Mine mine = null;
            float before = 0;
            // 150 frames of left stick bring the player near a mine. The nearest one is measured
            // before 90 frames of left trigger.
            Run(2, "150 LeftStick=0,1", (System.Action)(() =>
            {
                mine = All.OfType<Mine>().OrderBy(m => Vector3.Distance(m.Position, Game1.Player.Position)).First();
                before = Vector3.Distance(mine.Position, Game1.Player.Position);
            }), "90 LeftTrigger=1");
            Assert.True(before < 35 && Vector3.Distance(mine.Position, Game1.Player.Position) < before - 5);

            FactionEntity jelly = null;
            Run(3, (System.Action)(() =>
            {
                jelly = All.OfType<JellyFish>().Single();
                before = Vector3.Distance(jelly.Position, Game1.Player.Position);
            }), "60 RightTrigger=1");
            Assert.True(before < 65 && Vector3.Distance(jelly.Position, Game1.Player.Position) > before + 3);
        }

        [Theory]
        [InlineData("LeftShoulder", "Welcome to the grid, agent Man-in-the-Middle")]
        [InlineData("RightShoulder", null)]
        public void ShoulderHeldPausesWithBriefingAndReleaseResumes(string button, string briefing)
        {
            bool held = false;
            // The button is held for 30 frames. TopMenu.Paused is read while the button is still
            // down and again 5 frames after release.
            string printed = Run(1, "30 " + button, (System.Action)(() => held = TopMenu.Paused), "5");
            Assert.True(held);
            Assert.False(TopMenu.Paused);
            if (briefing != null)
                Assert.Contains(briefing, printed);
        }

        [Fact]
        public void StartPausesAndBackLeavesForTheMenuFromWhichASecondGameIsPlayed()
        {
            Vector3 start = Vector3.Zero;
            // The first Start pauses the game, so 60 frames of stick must leave the position
            // unchanged; this is checked inside the Action. Start, Back and idle frames then
            // return to the menu, where A starts a second game whose player must move.
            string printed = Run(1, "Start", "", (System.Action)(() => start = Game1.Player.Position), "60 LeftStick=1,0",
                (System.Action)(() => Assert.Equal(start, Game1.Player.Position)), "Start", "", "Back", "", "5",
                (System.Action)(() => Assert.False(TopMenu.GameRunning)), "A", "", "5",
                (System.Action)(() => start = Game1.Player.Position), "60 LeftStick=1,0");
            // Two titles show that the second game began from the menu.
            Assert.Equal(2, Count(printed, "Level 1 - Stealth"));
            Assert.True(Game1.Player.Position.X < start.X - 5);
        }

        // An enemy mine next to the player arms, explodes and kills: the pad rumbles, a hint shows
        // and the level is rebuilt.
        [Fact]
        public void PlayerKilledByAMineSeesAHintAndTheLevelIsRebuilt()
        {
            bool rumbled = false, rebuilt = false;
            // The player is placed 5 units from the first mine. The Func idles until pad One
            // rumbles, keeping its last result in rumbled, then 400 frames allow the rebuild.
            string printed = Run(1, (System.Action)(() => MoveTo(All.OfType<Mine>().First().Position + new Vector3(5, 0, 0))),
                (Func<bool>)(() => rumbled = TopMenu.Vibration[0] > 0), "400", (System.Action)(() => rebuilt = !Game1.Player.Died));
            Assert.True(rumbled && rebuilt);
            // Any one of these hint lines passes.
            Assert.Contains(new[] { "Dammit", "Try again", "Come on", "Stop fooling" }, line => printed.Contains(line));
            InOrder(printed, "Level 1 - Stealth", "Level 1 - Stealth");
        }

        // An armed mine killed (as if shot) once it has grown back to full size explodes too.
        [Fact]
        public void MineKilledAfterArmingExplodes()
        {
            Mine mine = null;
            bool died = false;
            // Waits until the mine has triggered and grown back to full scale, kills it as a shot
            // would, then allows 3 frames for the blast.
            Run(1, (System.Action)(() => MoveTo((mine = All.OfType<Mine>().First()).Position + new Vector3(5, 0, 0))),
                (Func<bool>)(() => mine.Triggered && mine.Entity.ScaleFactor >= 1), (System.Action)(() => mine.Entity.Die()), "3",
                (System.Action)(() => died = Game1.Player.Died));
            Assert.True(died);
        }

        // Touching the pylons stands in for the chase (a pylon runs from a player behind it and
        // is caught from the front).
        [Fact]
        public void Level1TouchingTheFourPylonsWinsAndLevel2Follows()
        {
            List<object> steps = new List<object>();
            // The lambdas run only when they are reached, so each one picks the first pylon still
            // alive after the previous touch and its 40 frames.
            for (int i = 0; i < 4; i++)
                steps.AddRange(new object[] { (System.Action)(() => MoveTo(All.OfType<Pylon>().First(p => !p.Entity.Dead).Position)), "40" });
            // 400 more frames for the win message and the move to level 2.
            string printed = Run(1, steps.Concat(new object[] { "400" }).ToArray());
            InOrder(printed, "Good, now get the remaining three", "Halfway, keep going", "Last one, hurry!", "Nice work, mission accomplished", "Level 2 - Defense");
            Assert.Equal(2, Game1.Level);
        }

        [Fact]
        public void Level1FactionEliminatedBeforeItsPylonIsCaughtRebuildsTheLevel()
        {
            bool rebuilt = false;
            // Red's hive dies before any pylon is taken. After 450 frames the level must be
            // rebuilt, with Red back and four pylons.
            string printed = Run(1, (System.Action)(() => Faction.Red.Hive.Entity.Die()), "450",
                (System.Action)(() => rebuilt = !Faction.Red.Defeated && All.OfType<Pylon>().Count() == 4));
            Assert.Contains("You have to get the file before its faction is eliminated!", printed);
            Assert.True(rebuilt);
        }

        [Fact]
        public void Level2HoldsThePlayerInTheCircleAndSurvivingTheCountdownLeadsToLevel3()
        {
            float farthest = 0;
            // 300 frames of pushing one way try to leave the circle. The distance is then taken in
            // the X-Z plane from X 128, Z 0, and must not exceed 80 beyond float rounding. The
            // Func afterwards idles until level 3 begins, and 30 frames follow for its title.
            string printed = Run(2, "300 LeftStick=0,1", (System.Action)(() =>
            {
                farthest = Vector3.Distance(new Vector3(128, Game1.Player.Position.Y, 0), Game1.Player.Position);
                Game1.Player.Entity.Armor = 1e9f; // a player who dodges every shot for 3.5 minutes
            }),
                (Func<bool>)(() => Game1.Level == 3), "30");
            Assert.True(farthest <= 80.01f);
            InOrder(printed, "The reinforcements are here, well done agent!", "Level 3 - Reconnaissance");
        }

        [Fact]
        public void Level2LosingTheGreenHiveRebuildsTheLevel()
        {
            bool rebuilt = false;
            // The hive is destroyed at once, and after 450 frames the hive and the player must
            // both be back.
            string printed = Run(2, (System.Action)(() => Faction.Green.Hive.Entity.Die()), "450",
                (System.Action)(() => rebuilt = !Faction.Green.Hive.Entity.Dead && !Game1.Player.Died));
            Assert.Contains(new[] { "Get your act", "Try again", "Come on", "Dammit", "Stop fooling" }, line => printed.Contains(line));
            Assert.True(rebuilt);
        }

        [Fact]
        public void Level3PylonShowsItsLinkAndTheCountdownStartsTheJellyfish()
        {
            bool shooting = false;
            Vector3 start = Vector3.Zero;
            // The player stands 8 units from the first pylon for 10 frames so the link text
            // prints. It then goes back to its start, and the Func idles until the jellyfish
            // shoots.
            string printed = Run(3, (System.Action)(() =>
            {
                start = Game1.Player.Position;
                MoveTo(All.OfType<Pylon>().First().Position + new Vector3(8, 0, 0));
            }), "10", (System.Action)(() =>
            {
                // Back out of the turrets' range, made proof against the waiting game's fire.
                MoveTo(start);
                Game1.Player.Entity.Armor = 1e9f;
            }), (Func<bool>)(() => shooting = All.OfType<JellyFish>().Single().Shooting));
            Assert.Contains("'s Beta-link target and Beta-link to ", printed);
            Assert.True(shooting);
        }

        [Theory]
        [InlineData(true, "You have served us well Man-in-the-middle. Good bye for now")]
        [InlineData(false, "You got it wrong! This will cost us dearly ...")]
        public void Level3OnlyTheRightFactionDefeatedFirstWins(bool right, string message)
        {
            Faction victim = null;
            bool running = true;
            // The Func<string> runs only after the level is built, so it presses the button of
            // this game's fourth faction. An idle frame releases it, and 70 frames let the
            // one-second change happen. Then the second faction's hive (right) or the first's
            // (wrong) is destroyed.
            string printed = Run(3, (Func<string>)(() => Button(LevelSystem.Level3_faction4)), "", "70", (System.Action)(() =>
            {
                victim = right ? LevelSystem.Level3_faction2 : LevelSystem.Level3_faction1;
                victim.Hive.Entity.Die();
            }), "750", (System.Action)(() => running = TopMenu.GameRunning));
            // A right answer ends in the credits and stops the game, leaving Level at 1. A wrong
            // one replays level 3's intro.
            InOrder(printed, message, right ? "Made by" : "Hold left shoulder button to see your mission");
            Assert.Equal(right, !running);
            Assert.Equal(right ? 1 : 3, Game1.Level);
        }

        // The AI of level 1 builds at its hives, trains bring credits home, turrets and scorpions
        // fire and hit;
        // a level 3 played first must not leave its prices behind.
        [Fact]
        public void WorldRunsOnItsOwn()
        {
            // Level 3 runs first for 5 frames, so that the level 1 run below starts after it.
            Run(3, "5");
            bool turret = false, scorpion = false, train = false, paid = false, hit = false, fired = false;
            // The private static bullet list, read by reflection and locked while it is walked.
            LinkedList<Bullet> bullets = (LinkedList<Bullet>)typeof(Bullets).GetField("bullets", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            HashSet<Type> shooters = new HashSet<Type>();
            Dictionary<DataTrain, bool> loads = new Dictionary<DataTrain, bool>();
            FieldInfo loaded = typeof(DataTrain).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Instance);
            // The Func is evaluated once per frame until all six flags are set. Each flag only
            // ever turns on.
            Run(1, (Func<bool>)(() =>
            {
                turret |= All.OfType<Turret>().Any(t => t.Built);
                scorpion |= All.OfType<Scorpion>().Any(t => t.Entered);
                train |= Faction.Factions.Any(f => f.DataTrains.Count > 0);
                foreach (DataTrain t in Faction.Factions.SelectMany(f => f.DataTrains))
                {
                    bool now = (bool)loaded.GetValue(t);
                    paid |= loads.ContainsKey(t) && loads[t] && !now; // unloaded at its hive
                    loads[t] = now;
                }
                // A wound on any entity other than the player counts, except on a triggered mine.
                hit |= All.Any(e => !(e is Player) && e.Entity.Life < 100 && !(e is Mine && (e as Mine).Triggered));
                lock (bullets)
                    shooters.UnionWith(bullets.Where(b => b.HitTest).Select(b => b.Owner.GetType()));
                fired = shooters.Contains(typeof(Turret)) && shooters.Contains(typeof(Scorpion));
                return turret && scorpion && train && paid && hit && fired;
            }));
            // The message lists the six flags, which shows the one that never turned true if the
            // idle limit ran out.
            Assert.True(turret && scorpion && train && paid && hit && fired, $"{turret} {scorpion} {train} {paid} {hit} {fired}");
        }

        // A scorpion whose target has died fires no more at it (it used to throw and end the game).
        [Fact]
        public void ScorpionDoesNotFireAtATargetThatHasDied()
        {
            // Everything here runs inside one Action between frames, so only the explicit Update
            // calls advance the scorpion.
            Run(1, (System.Action)(() =>
            {
                Scorpion scorpion = new Scorpion(Game1.Player.Position + new Vector3(20, 0, 0));
                Turret turret = new Turret(Game1.Player.Position + new Vector3(30, 0, 0));
                Faction.Red.Add(scorpion);
                Faction.Blue.Add(turret);
                RealGameTime time = new RealGameTime();
                scorpion.Update(time);
                Assert.Same(turret, scorpion.Target);
                // The turret dies and its scale is set to 0. Fifteen more updates must clear the
                // target.
                turret.Entity.Die();
                turret.Entity.ScaleFactor = 0;
                for (int i = 0; i < 15; i++)
                    scorpion.Update(time);
                Assert.Null(scorpion.Target);
            }));
        }
    }
}
