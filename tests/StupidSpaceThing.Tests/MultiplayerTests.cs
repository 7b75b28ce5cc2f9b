using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace StupidSpaceThing.Tests
{
    using Racer = RacerGame.RacerGame;
    using Faction = RacerGame.Faction;
    using FactionColor = RacerGame.FactionColor;
    using TopMenu = StupidSpaceThing.MenuSystem.TopMenu;

    /// <summary>The menu's "multiplayer" racer, played from Program.Main with scripts.</summary>
    public class MultiplayerTests
    {
        // Focus down to "multiplayer" and select it; the race starts as A is released.
        const string Multi = "DPadDown\n\nA\n\n";
        const string TwoPads = "2:LeftStick=0,0\n" + Multi;

        static RacerGame.Player Craft(int pad) => Racer.Players[(PlayerIndex)(pad - 1)];

        static IEnumerable<RacerGame.Map.Cell> Cells(RacerGame.Map map) =>
            from x in Enumerable.Range(0, map.Width)
            from z in Enumerable.Range(0, map.Height)
            select map.GetCell(new Vector3(x * map.CellSize, 0, z * map.CellSize));

        [Fact]
        public void ConnectedPadsGetCraftsInJoinOrderSpacedAcrossTheTrack()
        {
            // Pads Three and Four join on the menu, Two never: join order, not pad number, gives colours.
            Play.Run("3:LeftStick=0,0 4:LeftStick=0,0\n" + Multi + "5\n");
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Three, PlayerIndex.Four }, Racer.Players.Keys);
            Assert.Equal(new[] { FactionColor.Green, FactionColor.Red, FactionColor.Blue }, Racer.Players.Values.Select(p => p.Faction.FactionColor));
            Assert.Equal(new[] { 40f, 30f, 20f }, Racer.Players.Values.Select(p => p.Position.X));
        }

        [Fact]
        public void LeftStickSteersEachCraftAllArePushedOnAndRightStickFires()
        {
            // At speed, pad One fires to its right at pad Two; then the two steer apart.
            Play.Run(TwoPads + "60\n20 RightStick=1,0\n20 LeftStick=-1,0 2:LeftStick=1,0\n");
            Assert.True(Craft(1).Position.X > 36);
            Assert.True(Craft(2).Position.X < 24);
            Assert.True(Craft(2).Entity.Life < 100);
            Assert.All(Racer.Players.Values, p => Assert.True(p.Position.Z > 100));
        }

        [Fact]
        public void ForwardStickSpeedsOnlyCraftsBehindTheLeader()
        {
            // Pad Two brakes and falls behind; then both push forward and pad Two catches up.
            Play.Run(TwoPads + "40 2:LeftStick=0,-1\n90 LeftStick=0,1 2:LeftStick=0,1\n");
            Assert.InRange(Craft(1).Position.Z - Craft(2).Position.Z, -5, 5);
        }

        [Fact]
        public void FaceButtonChangesColourAfterASecondThenOwnColourBulletsOnlyPush()
        {
            Play.Run(TwoPads + "B\n50\n");
            Assert.Equal(FactionColor.None, Craft(1).Faction.FactionColor);
            Play.Run(TwoPads + "B\n62\n30 RightStick=1,0\n");
            Assert.Same(Faction.Red, Craft(1).Faction);
            Assert.Equal(100, Craft(2).Entity.Life);
            Assert.True(Craft(2).Position.X < 24);
        }

        [Fact]
        public void NoColourChangeToADefeatedFaction()
        {
            Play.Run(Multi + "5\n");
            Faction.Red.Defeat();
            Craft(1).ChangeFaction(Faction.Red, new RealGameTime());
            Assert.Same(Faction.Green, Craft(1).Faction);
        }

        [Fact]
        public void LeftTriggerBombsAndMinesLaidAheadExplodeOnCraftsOfOtherColours()
        {
            // After a bomb, the slowed green craft steers for the nearest mine of another colour ahead.
            float lowest = 100;
            bool crater = false;
            Func<string> steer = () =>
            {
                RacerGame.Player craft = Craft(1);
                lowest = Math.Min(lowest, craft.Entity.Life);
                // Only a mine's blast digs below ground level.
                crater |= Cells(Racer.CurMap).Concat(Cells(Racer.NextMap)).Any(c => c.TargetHeight < -1);
                if (crater && lowest < 90)
                    return null;
                RacerGame.Mine mine = Faction.Factions.Where(f => f != craft.Faction).SelectMany(f => f.FactionEntities).OfType<RacerGame.Mine>()
                    .Where(m => !m.Dead && m.Position.Z > craft.Position.Z + 3 && m.Position.Z < Racer.NextMap.ZOffset).OrderBy(m => m.Position.Z).FirstOrDefault();
                return "LeftStick=" + (mine == null ? 0 : MathHelper.Clamp((craft.Position.X - mine.Position.X) / 5, -1, 1)) + ",-1";
            };
            Play.Run(new SinglePlayerTests.Steps(new object[] { "DPadDown", "", "A", "", "LeftTrigger=1" }.Concat(Enumerable.Repeat<object>(steer, 4000))));
            Assert.True(lowest < 90);
            Assert.True(crater);
        }

        [Fact]
        public void GroundAwayFromEveryBlastStaysLevel()
        {
            // The crafts press the ground under them from the first frame; the rest stays level.
            int lowCells = 0;
            System.Action look = () =>
            {
                System.Threading.Thread.Sleep(15); // the bomb thread levels the ground between frames
                lowCells = Math.Max(lowCells, Cells(Racer.CurMap).Count(c => c.Height < RacerGame.Map.MidHeight - 0.1f));
            };
            Play.Run(new SinglePlayerTests.Steps(new object[] { "DPadDown", "", "A", "" }.Concat(Enumerable.Repeat(new object[] { look, "" }, 20).SelectMany(s => s))));
            Assert.InRange(lowCells, 1, Cells(Racer.CurMap).Count() / 2);
        }

        [Fact]
        public void MineSparesACraftOfItsOwnColour()
        {
            Racer.Random = new Random(1);
            Play.Run(Multi + "800 LeftStick=0,-1\nX LeftStick=0,-1\n25 LeftStick=-1,-1\n300 LeftStick=0,-0.9\n");
            Assert.Equal(FactionColor.Blue, Craft(1).Faction.FactionColor);
            Assert.Equal(100f, Craft(1).Entity.Life);
            Assert.DoesNotContain(Cells(Racer.CurMap), c => c.TargetHeight < -1);
        }

        [Fact]
        public void CraftBehindTheCameraDiesOthersScoreAndANewRoundStarts()
        {
            // Pad Two brakes until it falls behind the camera; pad One's change of colour,
            // pressed 45 frames in, comes due while the round is being reset.
            string printed = Play.Run(TwoPads + "45 2:LeftStick=0,-1\nB 2:LeftStick=0,-1\n104 2:LeftStick=0,-1\n60\n");
            Assert.Contains("1:0", printed.Split('\n'));
            Assert.Equal(new[] { 1, 0 }, Racer.Players.Values.Select(p => p.Score));
            Assert.All(Racer.Players.Values, p => Assert.False(p.Dead));
            Assert.True(Craft(1).Position.Z < 150);
        }

        [Fact]
        public void PadUnpluggedBetweenRoundsLosesItsCraftAndScore()
        {
            // Pad Two is unplugged after its fall, while the round is being reset.
            Play.Run(TwoPads + "100 2:LeftStick=0,-1\n2:unplug\n60\n");
            Assert.Equal(new[] { PlayerIndex.One }, Racer.Players.Keys);
            Assert.Equal(1, Craft(1).Score);
        }

        [Fact]
        public void OnePadRoundGoesOnWhileItsCraftLivesAsTheMapsSwap()
        {
            Play.Run(Multi + "600\n");
            Assert.True(Craft(1).Position.Z > 750);
            Assert.Equal(630, Racer.CurMap.ZOffset);
            Assert.Equal(840, Racer.NextMap.ZOffset);
        }

        [Fact]
        public void PadJoiningMidRoundPlaysFromTheNextRound()
        {
            // Pad Three's presses before it has a craft are ignored; pad Two's fall ends the round.
            Play.Run(TwoPads + "10\n3:A\n\n3:LeftTrigger=1\n150 2:LeftStick=0,-1\n60\n");
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three }, Racer.Players.Keys);
            Assert.Equal(FactionColor.Blue, Craft(3).Faction.FactionColor);
        }

        [Fact]
        public void DamageRumblesStartPausesAndBackLeavesForTheMenu()
        {
            // Paused for 300 frames between the two presses of Start, then 30 frames on.
            Play.Run(Multi + "Start\n\n300\nStart\n\n30\n");
            Assert.InRange(Craft(1).Position.Z, 10, 40);
            Array.Clear(TopMenu.Vibration);
            // Pad One wins a round, then fires at pad Two in the next.
            string printed = Play.Run(TwoPads + "100 2:LeftStick=0,-1\n100\n20 RightStick=1,0\nBack\n\nA\n\n5\n");
            Assert.True(TopMenu.Vibration[1] > 0);
            Assert.Equal(0, TopMenu.Vibration[0]);
            Assert.Equal(2, printed.Split('\n').Count(l => l.StartsWith("Made by")));
            Assert.Contains("1:0", printed.Split('\n'));
            // The second game's crafts are new, at the start, and its scores start from nothing;
            // unloading it leaves only None listed.
            Assert.True(Craft(2).Position.Z < 10 && Craft(2).Entity.Life == 100);
            Assert.All(Racer.Players.Values, p => Assert.Equal(0, p.Score));
            Assert.Single(Faction.Factions);
        }

        [Fact]
        public void AiHivesBesideTheTrackBuild()
        {
            Play.Run(Multi + "300\n");
            foreach (Faction f in new[] { Faction.Green, Faction.Red, Faction.Blue, Faction.Yellow })
            {
                Assert.True(f.Hive.Position.X < 0 || f.Hive.Position.X > Racer.CurMap.Width * Racer.CurMap.CellSize);
                Assert.True(f.Credits < 10000);
                Assert.Contains(f.DataTrains, t => t.Built);
            }
        }

        [Fact]
        public void AiHiveOutOfCreditsLeavesNoBodiesOfRefusedBuilds()
        {
            // The craft lives on beside the track while Green spends all it has, then 1000 frames more.
            int bodies = 0, living = 0;
            Play.Run(new SinglePlayerTests.Steps(new object[] { "DPadDown", "", "A", "", "5",
                (Func<bool>)(() => Faction.Green.Credits < RacerGame.DataTrain._ProductionCost), "1000", (System.Action)(() =>
            {
                bodies = Racer.Simulator.BodyList.Count;
                living = Faction.Factions.Sum(f => f.FactionEntities.Count(e => !e.Dead));
            }) }));
            Assert.InRange(bodies, 1, 2 * living);
        }
    }
}
