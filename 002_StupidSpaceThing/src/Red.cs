/*
 * Red faction AI; each think step runs the shared simple production logic, then base growth.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class Red : FactionAI
    {
        public Red(Vector3 hivePosition)
            : base(FactionColor.Red, hivePosition)
        {
        }

        protected override void think()
        {
            simpleAI();

            base.think();
        }
    }
}
