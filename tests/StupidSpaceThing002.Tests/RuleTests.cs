/*
 * Checks single rules of program 002 by moving mines next to the player from the first callback
 * and watching them over a short script. Play.Run calls the callback at each line read, so the
 * minima and maxima gathered there catch effects that happen between reads. The terrain tests read
 * the map's private cells and worker thread by reflection.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;

namespace StupidSpaceThing.Tests
{
    /// <summary>
    /// The rules the jobs rest on: hits, mines, the ageing of bullets and the terrain worker.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Moves a faction's first mine relative to the player; called from the first callback,
        /// before the first line's frames.
        /// </summary>
        static Mine PlaceMine(Faction faction, Vector3 offset)
        {
            Mine mine = faction.Units.OfType<Mine>().First();
            mine.Position = Play.Player.Position + offset;
            return mine;
        }

        [Fact]
        public void BulletsDamageEnemiesOnlyAndPushEveryUnitHit()
        {
            Mine enemy = null, own = null;
            float enemyLife = 100, ownLife = 100, enemyPush = 0, ownPush = 0;
            // 3 frames of firing up (+Z) reach the Yellow mine 8 ahead, then 3 frames of firing
            // down reach the Green mine 8 behind. 12 idle frames let the bullets land.
            Play.Run("3 Keys.Up\n3 Keys.Down\n" + string.Concat(Enumerable.Repeat("\n", 12)), () =>
            {
                if (enemy == null)
                {
                    enemy = PlaceMine(Faction.Yellow, new Vector3(0, 0, 8));
                    own = PlaceMine(Faction.Green, new Vector3(0, 0, -8));
                }
                // A damaged mine heals on its next update, so the least life seen is kept.
                enemyLife = System.Math.Min(enemyLife, enemy.Entity.Life);
                ownLife = System.Math.Min(ownLife, own.Entity.Life);
                enemyPush = System.Math.Max(enemyPush, enemy.Entity.ColObject.LinearVelocity.Z);
                ownPush = System.Math.Min(ownPush, own.Entity.ColObject.LinearVelocity.Z);
            });
            // The pushes follow the bullets: +Z for the enemy mine, -Z for the own mine.
            Assert.True(enemyLife < 100 && enemyPush > 0 && ownPush < 0);
            // The own mine never loses life.
            Assert.Equal(100, ownLife);
        }

        [Fact]
        public void MinesTriggerOnEnemiesAndExplodeOnce()
        {
            Mine enemy = null, own = null;
            bool ownTriggered = false;
            float life = 100;
            Play.Run(string.Concat(Enumerable.Repeat("\n", 90)), () =>
            {
                if (enemy == null)
                {
                    // The Yellow mine at 20 is near enough to trigger; the Green one at 25 on the
                    // other side must never trigger.
                    enemy = PlaceMine(Faction.Yellow, new Vector3(20, 0, 0));
                    own = PlaceMine(Faction.Green, new Vector3(-25, 0, 0));
                }
                ownTriggered |= own.Triggered;
                life = System.Math.Min(life, Play.Player.Entity.Life);
            });
            Assert.True(enemy.Triggered && enemy.Entity.Dead && life < 90);
            // For the ring count below, a full turn of about 6.283 radians gives shots at 0, 0.05
            // … 6.25, which is 126.
            Assert.False(ownTriggered);
            // One ring of shots, one every 0.05 radians.
            Assert.Equal(126, Play.Bullets.Count(b => b.Owner == enemy));
        }

        [Fact]
        public void BulletsDieAfterTheirLifeSpanAndFadeOut()
        {
            var shots = new System.Collections.Generic.List<string>();
            // Entries come before firing, then after 1, 31 and 61 frames. At 60 frames a second,
            // 400 ms is 24 frames, so at 31 the shot is dead but inside its fade (frames 24 to
            // 44), and at 61 it is gone.
            Play.Run("Keys.Down\n30\n30\n", () => shots.Add(string.Join(" ", Play.Bullets.Where(b => b.Owner is Player)
                .Select(b => b.Dead ? "fading" : "flying"))));
            // The shot dies 400 ms after it was fired, then fades out over 20 frames.
            Assert.Equal(new[] { "", "flying", "fading", "" }, shots);
        }

        [Fact]
        public void GroundAwayFromEveryBlastStaysLevel()
        {
            float lowest = float.MaxValue;
            Play.Run(string.Concat(Enumerable.Repeat("\n", 30)), () =>
            {
                // The wait lets the worker level the ground between frames; nothing blasts near
                // cell (29, 45).
                Thread.Sleep(15);
                // Reads the private grid and keeps the lowest height seen over 30 reads, which
                // must equal the level height.
                lowest = System.Math.Min(lowest, ((Map.Cell[,])Play.Field(Game1.CurMap, "cells"))[29, 45].Height);
            });
            Assert.Equal(Map.MidHeight, lowest);
        }

        [Fact]
        public void TerrainWorkerEndsWithTheGame()
        {
            Thread worker = null;
            // The worker is captured at the first read. After Run returns, it must end within 5
            // seconds.
            Play.Run("\n", () => worker = worker ?? (Thread)Play.Field(Game1.CurMap, "thread"));
            Assert.True(worker.Join(5000));
        }
    }
}
