// Stand-in for XNA Framework 3.1 (renderer, sound, controller and content pipeline not rebuilt; math and game loop real).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The vector math is computed directly here, while Matrix and Quaternion wrap System.Numerics.
    /// Game.Run has no real clock. It creates the device from the preferred back-buffer size and
    /// calls Initialize, which loads content. It then runs Update, Draw and the sprite text
    /// bookkeeping once per frame until Exit is called or InputScript.NextFrame returns false, and
    /// finally calls UnloadContent.
    /// </summary>
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public static Vector2 Zero => default;
        public float Length() => (float)Math.Sqrt(X * X + Y * Y);
        public void Normalize() { float f = 1f / Length(); X *= f; Y *= f; }
        public static Vector2 Normalize(Vector2 v) { v.Normalize(); return v; }
        public static float Distance(Vector2 a, Vector2 b) => (a - b).Length();
        public static void Distance(ref Vector2 a, ref Vector2 b, out float result) => result = (a - b).Length();
        public static void DistanceSquared(ref Vector2 a, ref Vector2 b, out float result) { float x = a.X - b.X, y = a.Y - b.Y; result = x * x + y * y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.X * f, v.Y * f);
        public static Vector2 operator *(float f, Vector2 v) => new Vector2(v.X * f, v.Y * f);
        public static Vector2 operator /(Vector2 v, float f) => new Vector2(v.X / f, v.Y / f);
        public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y);
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero => default;
        public static Vector3 Up => new Vector3(0, 1, 0);
        public static Vector3 Right => new Vector3(1, 0, 0);
        public static Vector3 Left => new Vector3(-1, 0, 0);
        public static Vector3 Forward => new Vector3(0, 0, -1);
        public static Vector3 Backward => new Vector3(0, 0, 1);
        internal N.Vector3 Num => new N.Vector3(X, Y, Z);
        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        public float Length() => (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        public void Normalize() { float f = 1f / Length(); X *= f; Y *= f; Z *= f; }
        public static Vector3 Normalize(Vector3 v) { v.Normalize(); return v; }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();
        public static Vector3 Transform(Vector3 v, Matrix m) => new Vector3(N.Vector3.Transform(v.Num, m.M));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.X * f, v.Y * f, v.Z * f);
        public static Vector3 operator *(float f, Vector3 v) => new Vector3(v.X * f, v.Y * f, v.Z * f);
        public static Vector3 operator /(Vector3 v, float f) => new Vector3(v.X / f, v.Y / f, v.Z / f);
        public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    }

    public struct Vector4
    {
        /// <summary>
        /// X, Y and Z are internal here, unlike XNA, where they are public fields, so outside code
        /// can read only W.
        /// </summary>
        internal float X, Y, Z;
        public float W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public static Vector4 Zero => default;
    }

    public struct Matrix
    {
        internal N.Matrix4x4 M;
        Matrix(N.Matrix4x4 m) { M = m; }
        public static Matrix Identity => new Matrix(N.Matrix4x4.Identity);
        public static Matrix CreateScale(float s) => new Matrix(N.Matrix4x4.CreateScale(s));
        public static Matrix CreateScale(Vector3 s) => new Matrix(N.Matrix4x4.CreateScale(s.Num));
        public static Matrix CreateTranslation(Vector3 p) => new Matrix(N.Matrix4x4.CreateTranslation(p.Num));
        public static Matrix CreateRotationX(float a) => new Matrix(N.Matrix4x4.CreateRotationX(a));
        public static Matrix CreateRotationY(float a) => new Matrix(N.Matrix4x4.CreateRotationY(a));
        public static Matrix CreateFromQuaternion(Quaternion q) => new Matrix(N.Matrix4x4.CreateFromQuaternion(q.Q));
        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up) => new Matrix(N.Matrix4x4.CreateLookAt(position.Num, target.Num, up.Num));
        public static Matrix CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far) => new Matrix(N.Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, near, far));
        public static Matrix Transpose(Matrix m) => new Matrix(N.Matrix4x4.Transpose(m.M));
        public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a.M * b.M);
    }

    public struct Quaternion
    {
        internal N.Quaternion Q;
        Quaternion(N.Quaternion q) { Q = q; }
        public static Quaternion Identity => new Quaternion(N.Quaternion.Identity);
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) => new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.Num, angle));
        public static Quaternion CreateFromYawPitchRoll(float yaw, float pitch, float roll) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(yaw, pitch, roll));
        public static Quaternion CreateFromRotationMatrix(Matrix m) => new Quaternion(N.Quaternion.CreateFromRotationMatrix(m.M));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Q * b.Q);
    }

    public static class MathHelper
    {
        public const float PiOver2 = (float)(Math.PI / 2);
        public static float ToRadians(float degrees) => (float)(degrees * (Math.PI / 180));
        public static float Clamp(float value, float min, float max) => value > max ? max : value < min ? min : value;
        public static float Lerp(float a, float b, float amount) => a + (b - a) * amount;
        public static float SmoothStep(float a, float b, float amount)
        {
            float t = Clamp(amount, 0, 1), t2 = t * t, t3 = t2 * t;
            return a * (2 * t3 - 3 * t2 + 1) + b * (3 * t2 - 2 * t3);
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
    }

    public static class ThreadExtensions
    {
        /// <summary>Xbox 360 call; nothing to do here.</summary>
        public static void SetProcessorAffinity(this Thread thread, params int[] processors) { }
    }

    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        internal GameTime() { }
        public TimeSpan ElapsedGameTime { get; internal set; }
        /// <summary>
        /// This is always the fixed 1/60 s step set in Run, unlike XNA, where it is the measured
        /// wall-clock time of the frame.
        /// </summary>
        public TimeSpan ElapsedRealTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
    }

    public class GraphicsDeviceManager
    {
        public GraphicsDeviceManager(Game game) { game.graphics = this; }
        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; } = 800;
        public int PreferredBackBufferHeight { get; set; } = 600;
        internal void CreateDevice() => GraphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
    }

    /// <summary>
    /// Fixed-step loop of 1/60 s. Frames are paced by the input script on standard input
    /// (see GamePad); its end closes the game as closing the window would.
    /// </summary>
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphics;
        volatile bool exiting;
        public ContentManager Content { get; } = new ContentManager();
        public GraphicsDevice GraphicsDevice => graphics?.GraphicsDevice;
        protected virtual void Initialize() => LoadContent();
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
        protected virtual void Update(GameTime gameTime) { }
        protected virtual void Draw(GameTime gameTime) { }
        public void Exit() => exiting = true;
        public void Dispose() { }

        public void Run()
        {
            exiting = false;
            InputScript.Reset(Console.In);
            SpriteBatch.ResetTexts();
            graphics?.CreateDevice();
            Initialize();
            TimeSpan step = TimeSpan.FromTicks(166667);
            GameTime time = new GameTime { ElapsedGameTime = step, ElapsedRealTime = step };
            // Each pass calls Update and Draw exactly once with the same fixed step. Unlike XNA's
            // fixed-step loop, Draw is never skipped and Update is never repeated to catch up when
            // frames run slow.
            while (!exiting && InputScript.NextFrame())
            {
                time.TotalGameTime += step;
                Update(time);
                Draw(time);
                SpriteBatch.EndFrame();
            }
            UnloadContent();
        }
    }
}

namespace Microsoft.Xna.Framework.Storage { class Placeholder { } }
namespace Microsoft.Xna.Framework.GamerServices { class Placeholder { } }
namespace Microsoft.Xna.Framework.Net { class Placeholder { } }
