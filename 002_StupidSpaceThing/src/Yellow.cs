/*
 * Yellow faction AI; each think step runs the shared simple production logic, then base growth.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class Yellow : FactionAI
    {
        public Yellow(Vector3 hivePosition)
            : base(FactionColor.Yellow, hivePosition)
        {
            
        }

        protected override void think()
        {
            simpleAI();

            base.think();
        }
    }
}
