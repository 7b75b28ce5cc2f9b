/*
 * Lists the display phases of a guide (steady, fading out, fading in) and a parameterless callback
 * type that guides can invoke.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    public enum GuideState
    {
        Normal, FadeOut, FadeIn
    }

    public delegate void GuideCallback();
}
