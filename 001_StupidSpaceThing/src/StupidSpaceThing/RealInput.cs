/*
 * Polls the keyboard and connected game pads on each Update and turns changes in registered keys
 * and buttons into Down, Up and Click callbacks. Listen only queues a listener, and the queue is
 * drained into the active list at the start of the next Update. This lets a handler register more
 * listeners without changing a list while it is being iterated. Key listeners run before button
 * listeners.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace StupidSpaceThing
{
    static class RealInput
    {
        static List<KeyListener> keyListeners = new List<KeyListener>();
        static Queue<KeyListener> keyListenerQueue = new Queue<KeyListener>();

        static List<ButtonListener> buttonListeners = new List<ButtonListener>();
        static Queue<ButtonListener> buttonListenerQueue = new Queue<ButtonListener>();
        public static PlayerIndex[] GamePadIndices = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

        /// <summary>
        /// Remembers the last polled state of one key and reports only transitions: Down on press,
        /// then Up followed by Click on release.
        /// </summary>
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
            public void Update(KeyboardState keyboardState, RealGameTime gameTime)
            {
                var isDown = keyboardState.IsKeyDown(Key);
                // An unchanged state means no callback, so holding a key fires Down only once.
                if (isDown == down) return;
                if (isDown) Handler(Key, Action.Down, gameTime); else Handler(Key, Action.Up, gameTime);
                // The state is known to differ here, so this is true only on release, and Click
                // always follows Up in the same poll.
                if (down != isDown && isDown == false)
                    Handler(Key, Action.Click, gameTime);
                down = isDown;
                
            }
            
        }

        /// <summary>
        /// Same edge logic as KeyListener, kept apart for each pad, with the pad index passed on to
        /// the handler.
        /// </summary>
        class ButtonListener
        {
            public readonly Buttons Button;
            public readonly ButtonHandler Handler;
            /// <summary>
            /// Indexed by the PlayerIndex value, 0 to 3, so each pad's pressed state is tracked
            /// separately.
            /// </summary>
            bool[] down = new bool[4];
            public ButtonListener(Buttons button, ButtonHandler handler)
            {
                Button = button;
                Handler = handler;
            }
            public void Update(GamePadState gamePadState, PlayerIndex index, RealGameTime gameTime)
            {
                var isDown = gamePadState.IsButtonDown(Button);
                if (isDown == down[(int)index]) return;
                if (isDown) Handler(Button, Action.Down, index, gameTime); else Handler(Button, Action.Up, index, gameTime);
                if (down[(int)index] != isDown && isDown == false)
                    Handler(Button, Action.Click, index, gameTime);
                down[(int)index] = isDown;
                
            }

        }

        public static void Update(RealGameTime gameTime)
        {
            while (keyListenerQueue.Count > 0)
            {
                keyListeners.Add(keyListenerQueue.Dequeue());
            }

            var keyState = Keyboard.GetState();
            foreach (var listener in keyListeners)
                listener.Update(keyState, gameTime);


            while (buttonListenerQueue.Count > 0)
            {
                buttonListeners.Add(buttonListenerQueue.Dequeue());
            }


            

            foreach (var i in GamePadIndices)
            {
                GamePadState buttonState = GamePad.GetState(i);
                // Disconnected pads are skipped and keep their stored state. A button held when
                // its pad drops reports Up and Click only after the pad reconnects with it
                // released.
                if(buttonState.IsConnected)
                foreach (var listener in buttonListeners)
                    listener.Update(buttonState, i, gameTime);
            }
        }

        /// <summary>
        /// Registration takes effect on the next Update; listeners are never removed, and
        /// registering a key twice makes both handlers fire.
        /// </summary>
        public static void Listen(Keys key, KeyHandler handler)
        {
            keyListenerQueue.Enqueue(new KeyListener(key, handler));
        }
        public static void Listen(Buttons button, ButtonHandler handler)
        {
            buttonListenerQueue.Enqueue(new ButtonListener(button, handler));
        }
    }
}
