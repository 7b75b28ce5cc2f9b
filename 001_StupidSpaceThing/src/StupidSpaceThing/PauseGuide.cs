/*
 * Guide that only lasts the given duration, passing no callback.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class PauseGuide : Guide
    {

        public PauseGuide(double duration)
            : base(duration)
        { }
    }
}
