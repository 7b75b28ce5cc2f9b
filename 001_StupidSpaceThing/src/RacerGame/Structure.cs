/*
 * Gives stationary faction objects an update that cancels their physics velocity every tick. On
 * top of that it builds a trade portal that starts half full, refills its credits on every update
 * up to a cap, and adds itself to a global list.
 */
#region Using Directives

using System.Collections.Generic;
using RacerGame;
using Microsoft.Xna.Framework;

#endregion

namespace RacerGame
{
    abstract class Structure : FactionEntity
    {
        public Structure(Entity entity) : base(entity)
        {
        }

        /// <summary>
        /// Zeroing linear velocity before the base update cancels any motion the body picked up
        /// from collisions since the last tick; entities without a collision object are skipped.
        /// </summary>
        public override void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            if (Entity.ColObject != null)
                Entity.ColObject.Body.LinearVelocity = Vector2.Zero;
            base.Update(gameTime);
        }
    }

    class TradePortal : Structure
    {
        int credits;
        int maxCredits;
        int creditRate;
        /// <summary>
        /// Each portal constructed is added here, and nothing here removes one.
        /// </summary>
        public static List<TradePortal> Portals = new List<TradePortal>();
        public int Credits { get { return credits; } }

        public TradePortal(Vector3 position, float rotation, int maxCredits, int creditRate) : base(new TradePortalEntity(position))
        {
            entity.Rotate(0, rotation, 0);
            this.maxCredits = maxCredits;
            this.creditRate = creditRate;
            // Integer division sets the starting credits, so a maxCredits of 7 starts at 3.
            this.credits = maxCredits / 2;
            Portals.Add(this);
        }

        public override void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            // The rate is added once per Update, regardless of elapsed time; e.g. credits 95, rate
            // 10, max 100 gives 105, then clamped to 100.
            credits += creditRate;
            if (credits > maxCredits)
            {
                credits = maxCredits;
            }


 	        base.Update(gameTime);
        }
    }
}
