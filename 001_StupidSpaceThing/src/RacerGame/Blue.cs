/*
 * Blue faction's AI: on each think step it runs the shared simple AI, then the base think logic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    class Blue : FactionAI
    {
        public Blue(Vector3 hivePosition)
            : base(FactionColor.Blue, hivePosition)
        { }

        protected override void think()
        {
            simpleAI();

            base.think();
        }
    }
}
