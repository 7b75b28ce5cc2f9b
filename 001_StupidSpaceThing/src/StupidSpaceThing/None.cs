/*
 * An empty FactionAI subclass with no members of its own.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class None : FactionAI
    {
    }
}
