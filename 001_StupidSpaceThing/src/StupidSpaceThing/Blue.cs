/*
 * Blue AI faction; each think call runs simpleAI first and then falls through to the base think.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class Blue : FactionAI
    {
        public Blue(Vector3 hivePosition)
            : base(FactionColor.Blue, hivePosition)
        {
        }

        protected override void think()
        {

            simpleAI();

            base.think();
        }
    }
}
