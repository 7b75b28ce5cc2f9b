/*
 * Runs program 002 through Play.Run with a script of input lines and a callback. Play.Run calls
 * the callback each time it reads a line and once more when the script ends, so entry i shows the
 * game after the frames of the lines before line i. Tests collect positions, colours or counts in
 * lists from the callback and check them by index afterwards. Private fields such as the camera,
 * the terrain worker and its bomb queue are reached by reflection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;

namespace StupidSpaceThing.Tests
{
    /// <summary>
    /// One test per job of program 002, each run from Program.Main with a script.
    /// </summary>
    public class JobTests
    {
        [Theory]
        [InlineData("Keys.Escape")]
        [InlineData("Back")]
        public void EscapeOrBackQuits(string quit)
        {
            int reads = 0;
            // Only one read happens: the quit input ends the game during the first line's frame,
            // so the 600 line is never reached.
            Play.Run(quit + "\n600\n", () => reads++);
            Assert.Equal(1, reads);
        }

        [Fact]
        public void SticksAndKeysMoveThePlayerAndFire()
        {
            var at = new List<Vector3>();
            var shot = new List<Vector3>();
            // at[0] and at[1] bracket the 10 stick frames, at[2] and at[3] the W frames, at[4] and
            // at[5] A, at[6] and at[7] S, and at[8] and at[9] D. shot[11] follows the RightStick
            // line and shot[13] the Keys.Up line.
            Play.Run("10 LeftStick=1,0\n60\n10 Keys.W\n60\n10 Keys.A\n60\n10 Keys.S\n60\n10 Keys.D\n60\n" +
                "RightStick=1,0\n\nKeys.Up\n\n", () =>
            {
                at.Add(Play.Player.Position);
                // Direction of the latest player bullet, or a zero vector when there is none.
                shot.Add(Play.Bullets.Where(b => b.Owner is Player).Select(b => b.Direction).LastOrDefault());
            });
            // This view mirrors X: the stick and D push toward -X, A toward +X; W is +Z.
            float[] moved = { at[0].X - at[1].X, at[3].Z - at[2].Z, at[5].X - at[4].X, at[6].Z - at[7].Z, at[8].X - at[9].X };
            Assert.All(moved, d => Assert.True(d > 0.5f, "moved " + d));
            Assert.True(shot[11].X < -0.9f && shot[13].Z > 0.9f);
        }

        [Fact]
        public void CameraTurnsPullsBackMovesAndFollows()
        {
            Game1 game = new Game1();
            FieldInfo field = typeof(Game1).GetField("camera", BindingFlags.NonPublic | BindingFlags.Instance);
            var yaw = new List<float>();
            var offset = new List<Vector3>();
            // Five lines give six entries, the last when the script ends.
            Play.Run("10 LeftShoulder\n10 RightShoulder\n20 RightStick=1,0\n10 RightStick=0,-1\n20 LeftStick=1,0\n", () =>
            {
                Camera camera = (Camera)field.GetValue(game);
                yaw.Add(camera.Yaw);
                offset.Add(camera.Position - Play.Player.Position);
            }, game);
            // The camera starts 35 behind the player; LB, RB and aiming down move it along Z.
            Assert.Equal(new[] { -35f, -32f, -35f, -35f, -40f, -35f }, offset.Select(o => (float)System.Math.Round(o.Z, 3)));
            Assert.True(yaw[3] < -0.05f);
            // After the left stick the camera is straight behind the player again, with an X
            // offset of 0.
            Assert.Equal(0f, offset[5].X, 3);
            Assert.True(Play.Player.Position.X < 88);
        }

        [Fact]
        public void FaceButtonsAndNumberKeysChangeFactionAfterOneSecond()
        {
            var seen = new List<FactionColor>();
            // seen[2] is 31 frames after the Y press (None) and seen[3] is 71 frames after it
            // (Yellow). The 10th entry kills Yellow's hive, so D1 pressed later leaves the player
            // Green in seen[12].
            Play.Run("Y\n30\n40\nX\n70\nB\n70\nKeys.D4\n70\n30\nKeys.D1\n70\n", () =>
            {
                seen.Add(Play.Player.Faction.FactionColor);
                if (seen.Count == 10) Faction.Yellow.Hive.Entity.Die();
            });
            // A click takes effect after one second (60 frames), during which the player is in None.
            Assert.Equal(new[] { FactionColor.None, FactionColor.Yellow, FactionColor.Blue, FactionColor.Red,
                FactionColor.Green, FactionColor.Green }, new[] { 2, 3, 5, 7, 9, 12 }.Select(i => seen[i]));
            Assert.True(Faction.Yellow.Defeated);
        }

        [Fact]
        public void AButtonHeldWhileASecondPadIsConnectedClicksOnlyOnRelease()
        {
            var seen = new List<FactionColor>();
            // Pad 2 connects on the first line and stays connected, since only unplug disconnects
            // it. seen[2] is read at the end of the 60 held frames of Y, and seen[3] 70 frames
            // after release.
            Play.Run("2:LeftStick=0,0\n60 Y\n70\n", () => seen.Add(Play.Player.Faction.FactionColor));
            Assert.Equal(new[] { FactionColor.Green, FactionColor.Yellow }, seen.Skip(2));
        }

        [Fact]
        public void LeftTriggerDentsTheGroundUnderThePlayer()
        {
            System.Threading.Thread worker = null;
            // One frame of left trigger, then at the next read the callback stops the map's worker
            // and waits for it.
            Play.Run("LeftTrigger=1\n\n", () =>
            {
                // The terrain worker is held so that the queued bombs stay to be read.
                if (worker != null) return;
                worker = (System.Threading.Thread)Play.Field(Game1.CurMap, "thread");
                Game1.CurMap.Stop();
                worker.Join();
            });
            var bombs = ((System.Collections.IEnumerable)Play.Field(Game1.CurMap, "bombQueue")).Cast<object>();
            // A queued bomb must have force 1 at the player's ground position.
            Assert.Contains(bombs, b => (float)Play.Field(b, "Force") == 1 && (Vector2)Play.Field(b, "Position2D") == Play.Player.Position2D);
        }

        [Fact]
        public void HudShowsFramesPerSecondLifeAndPhysicsCounts()
        {
            string counts = null;
            // 61 frames. counts is refreshed at each read, so it holds the simulator's list sizes
            // at the last read.
            string[] printed = Play.Run("61\n", () => counts = Game1.Simulator.GeomList.Count + " " + Game1.Simulator.BodyList.Count).Split('\n');
            // The rate is the number of frames drawn in the last second, shown from the second on.
            Assert.StartsWith("0fps, Life: 100, Simulator: ", printed[0]);
            Assert.Contains(printed, line => line.StartsWith("59fps, Life: 100, Simulator: " + counts + " - "));
        }

        [Fact]
        public void EachRoundBuildsItsWorldAndThePlayersDeathBuildsANewOne()
        {
            var rounds = new List<string>();
            Player player = null;
            bool allDying = false;
            // 80 idle frames. A round is logged whenever a new Player object appears, and 1000
            // damage in the first round forces the rebuild.
            Play.Run(string.Concat(Enumerable.Repeat("\n", 80)), () =>
            {
                // Data trains are kept apart from the faction entities and are dropped at the rebuild.
                allDying |= Game1.Ended && Faction.Factions.SelectMany(f => f.FactionEntities).All(e => e.Entity.Dead);
                if (Play.Player == null || Play.Player == player) return;
                player = Play.Player;
                rounds.Add(string.Join(" ", Faction.Factions.Select(f => f.FactionColor)) + ": " +
                    string.Join(", ", Play.All.Where(e => !(e is Unit) || e is Mine || e is Player).GroupBy(e => e.GetType().Name)
                        .OrderBy(g => g.Key).Select(g => g.Count() + " " + g.Key)) + ", player " + player.Faction.FactionColor);
                if (rounds.Count == 1) player.Entity.ApplyDamage(1000, player);
            });
            // Both rounds must list the same factions and the same non-unit entities, mines and
            // player, with the player in Green.
            string round = "None Blue Red Yellow Green: 4 Hive, 30 Mine, 1 Player, 1 TradePortal, player Green";
            Assert.Equal(new[] { round, round }, rounds);
            Assert.True(allDying);
        }

        [Fact]
        public void FactionsBuildTradeAndFire()
        {
            var built = new HashSet<string>();
            var shooters = new HashSet<string>();
            var credits = new Dictionary<Faction, int>();
            bool paid = false;
            // 2400 frames, which is 40 s at 60 frames a second.
            Play.Run(string.Concat(Enumerable.Repeat("\n", 2400)), () =>
            {
                // The player is kept alive, so that one round lasts the 40 s.
                Play.Player?.Entity.Heal(100);
                foreach (Faction faction in Faction.Factions)
                {
                    // A rise of exactly 500 between two reads counts as a delivery.
                    paid |= credits.TryGetValue(faction, out int last) && faction.Credits == last + 500;
                    credits[faction] = faction.Credits;
                }
                built.UnionWith(Play.All.Where(e => e.Faction.Hive != null && e.Entity.ScaleFactor == 1).Select(e => e.GetType().Name));
                shooters.UnionWith(Play.Bullets.Select(b => b.Owner.GetType().Name));
            });
            // xUnit's Subset takes the superset first, so all three names must have been seen.
            Assert.Subset(built, new HashSet<string> { "DataTrain", "Turret", "Scorpion" });
            Assert.True(paid);
            // The same check as above: turrets, scorpions and mines must each have fired.
            Assert.Subset(shooters, new HashSet<string> { "Turret", "Scorpion", "Mine" });
        }
    }
}
