/*
 * Faction AI with no behaviour of its own, made by the parameterless base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class None : FactionAI
    {
        public None()
            : base()
        { }
    }
}
