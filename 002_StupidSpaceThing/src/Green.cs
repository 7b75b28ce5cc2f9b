/*
 * Green faction AI; each think step runs the shared simple production logic, then base growth.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class Green : FactionAI
    {
        public Green(Vector3 hivePosition)
            : base(FactionColor.Green, hivePosition)
        {
        }

        protected override void think()
        {
            simpleAI();

            base.think();
        }
    }
}
