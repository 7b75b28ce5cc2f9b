/*
 * A unit wrapping a JellyFishEntity, with a heavy mass modifier of 50, and otherwise updated by
 * Unit. Its cost and build time live in static fields, so they can be read before an instance
 * exists. The overriding properties return those same values for an instance.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class JellyFish : Unit
    {
        public static int _ProductionCost = 1500;
        public override int ProductionCost
        {
            get { return JellyFish._ProductionCost; }
        }
        public static int _ProductionTime = 6000;
        public override int ProductionTime
        {
            get { return _ProductionTime; }
        }

        private const int cooldownTime = 10;

        private int lastShot = 0;

        public JellyFish(Vector3 position)
            : base(new JellyFishEntity(position))
        {
            massModifier = 50;
        }

        public override void Update(GameTime gameTime)
        {
            if (Entered)
            {

            }

            base.Update(gameTime);
        }
    }
}
