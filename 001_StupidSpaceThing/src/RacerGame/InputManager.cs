/*
 * Declares input action kinds, handler signatures for gamepad buttons and keyboard keys, and a
 * plain faction colour list with None last.
 */
using System;
using StupidSpaceThing;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace RacerGame
{
    public enum Action
    {
        Click, Down, Up
    }
    /// <summary>
    /// Button handlers also receive which player's pad fired; key handlers get no player index.
    /// </summary>
    public delegate void ButtonHandler(Buttons button, Action action, PlayerIndex index, StupidSpaceThing.RealGameTime gameTime);
    public delegate void KeyHandler(Keys key, Action action, StupidSpaceThing.RealGameTime gameTime);
    public enum FactionColor
    {
        Red, Green, Blue, Yellow, None
    }
}
