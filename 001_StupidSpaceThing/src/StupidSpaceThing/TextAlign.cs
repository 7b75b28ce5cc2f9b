/*
 * Text alignment options as bit flags, None being 1 rather than 0; Both combines Horizontal and
 * Vertical, giving 6.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    [Flags]
    enum TextAlign
    {
        None = 1, Vertical = 2, Horizontal = 4, Bottom = 8,
        Both = Horizontal | Vertical
    }
}
