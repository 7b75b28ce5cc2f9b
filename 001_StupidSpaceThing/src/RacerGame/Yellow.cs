/*
 * A Yellow faction AI whose every think step runs simpleAI before the base FactionAI logic.
 */
using Microsoft.Xna.Framework;

namespace RacerGame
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
