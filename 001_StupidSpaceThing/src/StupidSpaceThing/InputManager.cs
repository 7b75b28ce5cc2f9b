/*
 * Same action kinds and handler signatures as the RacerGame namespace, but built on this
 * namespace's types, and faction colours here are combinable bit flags.
 */
using System;
using RacerGame;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    public enum Action
    {
        Click, Down, Up
    }
    public delegate void ButtonHandler(Buttons button, Action action, PlayerIndex index, RealGameTime gameTime);
    public delegate void KeyHandler(Keys key, Action action, RealGameTime gameTime);
    /// <summary>
    /// Each colour has its own bit, so None is 1 rather than 0 and can be combined with colours;
    /// for example Red | Blue is 10.
    /// </summary>
    [Flags]
    public enum FactionColor
    {
        None = 1,
        Red = 2,
        Green = 4,
        Blue = 8,
        Yellow = 16,
    }
}
