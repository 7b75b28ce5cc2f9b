/*
 * Polls the keyboard and the four gamepads once per Update and turns state changes into events for
 * registered handlers. Each listener remembers whether its key or button was down at the last
 * poll: a press raises Down, a release raises Up followed by Click, and holding produces nothing
 * further. Button listeners keep that memory per PlayerIndex, so pads are tracked independently,
 * and disconnected pads are not polled at all.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace RacerGame
{
    static class RealInput
    {
        public static PlayerIndex[] GamePadIndices = new PlayerIndex[] 
        {
            PlayerIndex.One,
            PlayerIndex.Two, 
            PlayerIndex.Three, 
            PlayerIndex.Four
        };

        /// <summary>
        /// Handlers run in registration order while these lists are being enumerated, so calling
        /// Listen from inside a handler would change a list during iteration and throw.
        /// </summary>
        static List<KeyListener> keyListeners = new List<KeyListener>();
        static List<ButtonListener> buttonListeners = new List<ButtonListener>();

        public static void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            var keyboardState = Keyboard.GetState();
            foreach (var keyListener in keyListeners)
            {
                keyListener.Update(keyboardState, gameTime);
            }
            GamePadState gamePadState;
            foreach (var gamePadIndex in GamePadIndices)
            {
                gamePadState = GamePad.GetState(gamePadIndex);
                // A pad that disconnects keeps its last stored state, so a button held at
                // disconnection reports Up and Click only after the pad returns with it released.
                if (gamePadState.IsConnected)
                {
                    foreach (var buttonListener in buttonListeners)
                    {
                        buttonListener.Update(gamePadState, gamePadIndex, gameTime);
                    }
                }
            }
        }

        public static void Listen(Keys key, KeyHandler handler)
        {
            keyListeners.Add(new KeyListener(key, handler));
        }

        public static void Listen(Buttons button, ButtonHandler handler)
        {
            buttonListeners.Add(new ButtonListener(button, handler));
        }

        class KeyListener
        {
            public readonly Keys Key;
            public readonly KeyHandler Handler;
            bool down = false;
            public KeyListener(Keys key, KeyHandler handler)
            {
                Key = key;
                Handler = handler;
            }

            public void Update(KeyboardState keyboardState, StupidSpaceThing.RealGameTime gameTime)
            {
                var nowDown = keyboardState.IsKeyDown(Key);
                if (nowDown != down)
                {
                    if (nowDown)
                    {
                        Handler(Key, Action.Down, gameTime);
                    }
                    else
                    {
                        Handler(Key, Action.Up, gameTime);
                    }
                    // Reached only on a release, so Click always follows the Up event in the same
                    // poll.
                    if (down != nowDown && nowDown == false)
                    {
                        Handler(Key, Action.Click, gameTime);
                    }

                    down = nowDown;
                }
            }
        }

        class ButtonListener
        {
            public readonly Buttons Button;
            public readonly ButtonHandler Handler;

            Dictionary<PlayerIndex, bool> down = new Dictionary<PlayerIndex, bool>();

            public ButtonListener(Buttons button, ButtonHandler handler)
            {
                Button = button;
                Handler = handler;

                // Every pad starts as released, which also gives the lookups in Update a key for
                // every index in GamePadIndices.
                foreach (var gamePadIndex in GamePadIndices)
                {
                    down[gamePadIndex] = false;
                }
            }

            public void Update(GamePadState gamePadState, PlayerIndex index, StupidSpaceThing.RealGameTime gameTime)
            {
                var nowDown = gamePadState.IsButtonDown(Button);
                // Compared per pad, so pad One pressing while pad Two holds the same button still
                // raises its own Down.
                if (nowDown != down[index])
                {
                    if (nowDown)
                    {
                        Handler(Button, Action.Down, index, gameTime);
                    }
                    else
                    {
                        Handler(Button, Action.Up, index, gameTime);
                    }
                    if (down[index] != nowDown && nowDown == false)
                    {
                        Handler(Button, Action.Click, index, gameTime);
                    }

                    down[index] = nowDown;
                }
            }
        }
    }
}
