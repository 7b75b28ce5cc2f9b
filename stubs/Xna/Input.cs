// Stand-in for XNA Framework 3.1 (renderer, sound, controller and content pipeline not rebuilt; math and game loop real).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// XNA's Buttons enum has more members, such as DPad left and right, the stick buttons and
    /// BigButton, and it uses other flag values. This stub keeps only the names used here, with
    /// values of its own.
    /// </summary>
    [Flags]
    public enum Buttons
    {
        DPadUp = 1, DPadDown = 2, Start = 4, Back = 8, LeftShoulder = 16, RightShoulder = 32,
        A = 64, B = 128, X = 256, Y = 512, LeftTrigger = 1024, RightTrigger = 2048
    }

    public enum ButtonState { Released, Pressed }

    public enum Keys
    {
        Escape = 27, Left = 37, Up = 38, Right = 39, Down = 40,
        D1 = 49, D2 = 50, D3 = 51, D4 = 52, A = 65, D = 68, S = 83, W = 87
    }

    public struct GamePadThumbSticks
    {
        internal GamePadThumbSticks(Vector2 left, Vector2 right) { Left = left; Right = right; }
        public Vector2 Left { get; }
        public Vector2 Right { get; }
    }

    public struct GamePadTriggers
    {
        internal GamePadTriggers(float left, float right) { Left = left; Right = right; }
        public float Left { get; }
        public float Right { get; }
    }

    /// <summary>
    /// Only Back is exposed here. XNA's GamePadButtons also has A, B, X, Y, Start, the shoulders
    /// and the stick buttons.
    /// </summary>
    public struct GamePadButtons
    {
        readonly Buttons held;
        internal GamePadButtons(Buttons held) { this.held = held; }
        public ButtonState Back => (held & Buttons.Back) != 0 ? ButtonState.Pressed : ButtonState.Released;
    }

    public struct GamePadState
    {
        internal bool connected;
        internal Buttons held;
        internal Vector2 left, right;
        internal float leftTrigger, rightTrigger;
        public bool IsConnected => connected;
        public GamePadThumbSticks ThumbSticks => new GamePadThumbSticks(left, right);
        public GamePadTriggers Triggers => new GamePadTriggers(leftTrigger, rightTrigger);
        public GamePadButtons Buttons => new GamePadButtons(held);
        public bool IsButtonDown(Buttons button) => (held & button) == button;
    }

    public struct KeyboardState
    {
        readonly HashSet<Keys> held;
        internal KeyboardState(HashSet<Keys> held) { this.held = held; }
        public bool IsKeyDown(Keys key) => held != null && held.Contains(key);
    }

    public static class GamePad
    {
        /// <summary>
        /// Returns the state InputScript set for the current frame instead of polling a controller
        /// as XNA does.
        /// </summary>
        public static GamePadState GetState(PlayerIndex playerIndex) => InputScript.Pads[(int)playerIndex];
        /// <summary>
        /// The motor speeds are ignored and nothing vibrates. The result only tells whether the
        /// scripted pad is connected.
        /// </summary>
        public static bool SetVibration(PlayerIndex playerIndex, float leftMotor, float rightMotor) => GetState(playerIndex).IsConnected;
    }

    public static class Keyboard
    {
        /// <summary>
        /// Returns the scripted keys instead of reading the keyboard as XNA does.
        /// </summary>
        public static KeyboardState GetState() => InputScript.Keyboard;
    }

    /// <summary>
    /// Controller and keyboard state read from a text script, one line at a time between frames.
    /// A line is "[N] token...": its state holds for N frames (default 1) and then until the next
    /// line is read. Tokens: a Buttons name, LeftStick=x,y, RightStick=x,y, LeftTrigger=v,
    /// RightTrigger=v (above 0.5 also holds its button), unplug, each for pad One or with a
    /// prefix 2: to 4: for that pad; Keys.Name for a key. A line naming a pad connects it;
    /// pad One is connected from the start. Whatever a line does not name is released.
    /// </summary>
    static class InputScript
    {
        static TextReader reader;
        static int framesLeft;
        static readonly bool[] connected = new bool[4];
        internal static volatile GamePadState[] Pads = new GamePadState[4];
        internal static KeyboardState Keyboard;

        internal static void Reset(TextReader input)
        {
            reader = input;
            framesLeft = 0;
            Array.Clear(connected);
            connected[0] = true;
            Apply(new GamePadState[4], new HashSet<Keys>());
        }

        /// <summary>Readies the input of the next frame; false at the end of the script.</summary>
        internal static bool NextFrame()
        {
            while (framesLeft <= 0)
            {
                string line = reader.ReadLine();
                if (line == null)
                    return false;
                Parse(line);
            }
            framesLeft--;
            return true;
        }

        static void Parse(string line)
        {
            string[] tokens = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int first = 0;
            framesLeft = 1;
            if (tokens.Length > 0 && int.TryParse(tokens[0], out int frames))
            {
                framesLeft = frames;
                first = 1;
            }
            GamePadState[] pads = new GamePadState[4];
            HashSet<Keys> keys = new HashSet<Keys>();
            for (int i = first; i < tokens.Length; i++)
            {
                string token = tokens[i];
                if (token.StartsWith("Keys.", StringComparison.Ordinal))
                {
                    if (Enum.TryParse(token.Substring(5), out Keys key) && char.IsLetter(token[5]))
                        keys.Add(key);
                    continue;
                }
                int pad = 0;
                if (token.Length > 2 && token[1] == ':' && token[0] >= '1' && token[0] <= '4')
                {
                    pad = token[0] - '1';
                    token = token.Substring(2);
                }
                if (token == "unplug")
                {
                    connected[pad] = false;
                    continue;
                }
                int eq = token.IndexOf('=');
                string name = eq < 0 ? token : token.Substring(0, eq), value = eq < 0 ? null : token.Substring(eq + 1);
                if (value != null && (name == "LeftStick" || name == "RightStick"))
                {
                    string[] xy = value.Split(',');
                    if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                        || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                        continue;
                    if (name == "LeftStick") pads[pad].left = new Vector2(x, y);
                    else pads[pad].right = new Vector2(x, y);
                }
                else if (value != null && (name == "LeftTrigger" || name == "RightTrigger"))
                {
                    if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        continue;
                    if (name == "LeftTrigger") pads[pad].leftTrigger = v;
                    else pads[pad].rightTrigger = v;
                }
                else if (value == null && char.IsLetter(name[0]) && Enum.TryParse(name, out Buttons button))
                    pads[pad].held |= button;
                else
                    continue;
                connected[pad] = true;
            }
            Apply(pads, keys);
        }

        static void Apply(GamePadState[] pads, HashSet<Keys> keys)
        {
            for (int i = 0; i < 4; i++)
            {
                if (!connected[i])
                {
                    pads[i] = default;
                    continue;
                }
                pads[i].connected = true;
                if (pads[i].leftTrigger > 0.5f) pads[i].held |= Buttons.LeftTrigger;
                if (pads[i].rightTrigger > 0.5f) pads[i].held |= Buttons.RightTrigger;
            }
            Pads = pads;
            Keyboard = new KeyboardState(keys);
        }
    }
}
