/*
 * Red AI faction whose think step runs the shared simpleAI routine before the base class think
 * logic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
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
