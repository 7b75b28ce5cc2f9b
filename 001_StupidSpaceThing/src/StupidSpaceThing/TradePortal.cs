/*
 * Defines a trade portal: a structure built around a TradePortalEntity that adds itself to the
 * static Portals list on construction. Its credits start at half of maxCredits and grow by
 * creditRate on each Update, capped at maxCredits.
 */
using System.Collections.Generic;

using StupidSpaceThing.MenuSystem;
using StupidSpaceThing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class TradePortal : Structure
    {
        public int Credits
        {
            get { return credits; }
        }

        /// <summary>
        /// Each portal is added when constructed, so other code can reach every portal built.
        /// </summary>
        public static List<TradePortal> Portals = new List<TradePortal>();

        private int credits, maxCredits, creditRate;

        public TradePortal(Vector3 position,float rotation, int maxCredits, int creditRate) :
            base(new TradePortalEntity(position))
        {
            massModifier = 0.3f;

            entity.Rotate(0, rotation, 0);
            this.maxCredits = maxCredits;
            this.creditRate = creditRate;

            // Integer division: a maximum of 1000 starts at 500, and a maximum of 7 starts at 3.
            credits = maxCredits / 2;

            Portals.Add(this);
        }

        public override void Update(RealGameTime gameTime)
        {
            // The credit rate is applied once per update rather than scaled by elapsed time. With
            // a rate of 3, a portal at 999 of 1000 is capped back to 1000, and only the upper
            // bound is enforced.
            credits += creditRate;
            if (credits > maxCredits)
                credits = maxCredits;

            base.Update(gameTime);
        }
    }
}
