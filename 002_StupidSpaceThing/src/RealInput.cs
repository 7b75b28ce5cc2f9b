/*
 * Polls the keyboard and up to four gamepads on each call to Update and turns changes of state
 * into events for registered handlers. Each listener remembers whether its key or button was down.
 * A change fires Down or Up, and a release also fires Click right after Up. Listeners run in the
 * order they were registered, and several may watch the same key, each firing on its own.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    static class RealInput
    {
        class KeyListener
        {
            public readonly Keys Key;
            public readonly KeyHandler Handler;
            private bool down = false;

            public KeyListener(Keys key, KeyHandler handler)
            {
                this.Key = key;
                this.Handler = handler;
            }

            public void Update(KeyboardState keyboardState, GameTime gameTime)
            {
                bool currentDown = keyboardState.IsKeyDown(this.Key);
                // An unchanged state fires nothing, so a held key gives one Down rather than one
                // per frame.
                if (currentDown == this.down)
                    return;
                if (currentDown)
                    this.Handler(Key, Action.Down, gameTime);
                else
                    this.Handler(Key, Action.Up, gameTime);
                // The return above already guarantees a change, so this reduces to !currentDown: a
                // release gives Up and then Click.
                if (this.down != currentDown && !currentDown)
                    this.Handler(Key, Action.Click, gameTime);
                this.down = currentDown;
            }
        }
        class ButtonListener
        {
            public readonly Buttons Button;
            public readonly ButtonHandler Handler;
            /// <summary>
            /// Indexed by PlayerIndex cast to int, from 0 to 3.
            /// </summary>
            private bool[] down = new bool[4];

            public ButtonListener(Buttons button, ButtonHandler handler)
            {
                this.Button = button;
                this.Handler = handler;
            }

            /// <summary>
            /// One listener is shared by all pads, so it keeps a down flag for each pad.
            /// </summary>
            public void Update(GamePadState gamePadState, PlayerIndex index, GameTime gameTime)
            {
                bool currentDown = gamePadState.IsButtonDown(this.Button);
                if (currentDown == this.down[(int)index])
                    return;
                if (currentDown)
                    this.Handler(Button, Action.Down, index, gameTime);
                else
                    this.Handler(Button, Action.Up, index, gameTime);
                if (this.down[(int)index] != currentDown && !currentDown)
                    this.Handler(Button, Action.Click, index, gameTime);
                this.down[(int)index] = currentDown;
            }
        }

        private static List<KeyListener> keyListeners = new List<KeyListener>();
        private static List<ButtonListener> buttonListeners = new List<ButtonListener>();
        private static PlayerIndex[] gamePadIndices = new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

        /// <summary>
        /// Call once per frame; every handler runs synchronously inside this call.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            foreach (KeyListener keyListener in keyListeners)
                keyListener.Update(keyboardState, gameTime);
            for (ushort i = 0; i < gamePadIndices.Length; i++)
            {
                PlayerIndex index = gamePadIndices[i];
                GamePadState gamePadState = GamePad.GetState(index);
                // A disconnected pad is skipped without touching its flags, so a button held when
                // the pad drops out stays down; if it is up when the pad returns, Up and Click
                // fire then.
                if (!gamePadState.IsConnected)
                    continue;
                foreach (ButtonListener buttonListener in buttonListeners)
                    buttonListener.Update(gamePadState, index, gameTime);
            }
        }

        /// <summary>
        /// There is no duplicate check: registering the same key and handler twice makes each event
        /// fire twice.
        /// </summary>
        public static void Listen(Keys key, KeyHandler handler)
        {
            keyListeners.Add(new KeyListener(key, handler));
        }
        public static void Listen(Buttons button, ButtonHandler handler)
        {
            buttonListeners.Add(new ButtonListener(button, handler));
        }
    }
}
