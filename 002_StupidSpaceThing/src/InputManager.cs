/*
 * Declares the faction colours, the three kinds of input action, and the handler signatures for
 * keyboard and gamepad events. The gamepad handler also receives the player index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    public enum FactionColor {
        Red,
        Green,
        Blue,
        Yellow,
        /// <summary>
        /// Colour of the neutral side; FactionAI does not keep a grudge entry for it.
        /// </summary>
        None
    }

    public enum Action
    {
        Click,
        Down,
        Up
    }

    public delegate void KeyHandler(Keys key, Action action, GameTime gameTime);

    public delegate void ButtonHandler(Buttons button, Action action, PlayerIndex index, GameTime gameTime);
}
