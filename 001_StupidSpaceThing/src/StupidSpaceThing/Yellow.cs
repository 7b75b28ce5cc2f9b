/*
 * Yellow AI faction: on every think it applies simpleAI, then continues with FactionAI's own think
 * step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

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
