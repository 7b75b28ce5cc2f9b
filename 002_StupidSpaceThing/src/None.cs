/*
 * Neutral faction; it uses the parameterless FactionAI constructor and inherits all behaviour.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class None : FactionAI
    {
        public None()
        {
            
        }
    }
}
