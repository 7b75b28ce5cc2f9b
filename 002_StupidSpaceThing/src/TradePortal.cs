/*
 * A structure that adds itself to a static list of all portals and holds credits, starting at half
 * its cap and gaining creditRate on every update until it reaches maxCredits.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class TradePortal : Structure
    {
        public static List<TradePortal> Portals = new List<TradePortal>();

        private int credits;
        public int Credits { get { return credits; } }
        private int maxCredits;
        private int creditRate;

        public TradePortal(Vector3 position, float rotation, int maxCredits, int creditRate)
            : base(new TradePortalEntity(position))
        {
            this.entity.Rotate(0f, rotation, 0f);

            this.maxCredits = maxCredits;
            this.creditRate = creditRate;

            // With maxCredits 1000 it starts at 500; at a creditRate of 3 it reaches the cap after
            // 167 updates.
            this.credits = maxCredits/2;
            Portals.Add(this);
        }

        public override void Update(GameTime gameTime)
        {
            // The gain is per call and ignores elapsed game time.
            credits += creditRate;
            if (credits > maxCredits)
            {
                credits = maxCredits;
            }

            base.Update(gameTime);
        }
    }
}
