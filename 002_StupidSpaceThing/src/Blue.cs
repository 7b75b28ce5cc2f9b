/*
 * Blue faction AI; each think step runs the shared simple production logic, then the base growth
 * update.
 */
using Microsoft.Xna.Framework;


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
