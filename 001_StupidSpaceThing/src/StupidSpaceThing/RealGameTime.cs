/*
 * Holds timing values copied from an XNA GameTime; the implicit conversion lets a GameTime be
 * passed wherever a RealGameTime is expected, mapping TotalGameTime into TotalRealGameTime.
 */
using System;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    public class RealGameTime
    {
        public TimeSpan ElapsedRealTime;
        public TimeSpan ElapsedGameTime;
        public TimeSpan TotalRealGameTime;

        public RealGameTime()
        {
        }

        public static implicit operator RealGameTime(GameTime gameTime)
        {
            return new RealGameTime { ElapsedRealTime = gameTime.ElapsedRealTime,
                ElapsedGameTime = gameTime.ElapsedGameTime, TotalRealGameTime = gameTime.TotalGameTime };
        }
    }
}
