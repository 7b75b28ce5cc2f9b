/*
 * Generates sprite textures once at startup and offers a small 2D drawing session that renders
 * additively into a render target and returns the result as a texture. Init must run first: it
 * stores the device, creates the SpriteBatch and computes the Point, Gauss, FilledCircle and
 * Circle pixels on the CPU. A drawing session is Begin, any number of Draw calls, then End. The
 * drawInProgress flag rejects a second Begin before End. The nested AnimatedTexture types use the
 * same static device, and MovingSpots runs a full Begin/End session on each refresh to paint
 * drifting soft spots that wrap at the edges.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class TextureTools
    {
        /// <summary>
        /// Edge length in pixels of the Gauss texture.
        /// </summary>
        const int textureSize = 64;
        /// <summary>
        /// Edge length of both circle textures, whose outer radius is half of it, 512.
        /// </summary>
        const int circleTextureSize = 1024;

        static GraphicsDevice device;
        static SpriteBatch spriteBatch;
        /// <summary>
        /// Begin sets this and End clears it; Begin throws while it is true.
        /// </summary>
        static volatile bool drawInProgress = false; // disallow nested calls to Begin.

        // all drawing takes place on this render target
        static RenderTarget2D currentRenderTarget;

        // the textures used for the sprites, generated in Init.
        public static Texture2D Point;
        public static Texture2D Gauss;

        public static Texture2D FilledCircle;
        public static Texture2D Circle;

        /// <summary>
        /// The sprite batch used. For convenience, but should not normically be used from the outside.
        /// </summary>
        public static SpriteBatch SpriteBatch
        {
            get
            {
                return spriteBatch;
            }
        }


        public static bool DrawInProgress
        {
            get
            {
                return drawInProgress;
            }
        }

        private static bool Initialized
        {
            get
            {
                return device != null;
            }
        }

        /// <summary>
        /// Initialize TextureTools with the graphicsdevice used.
        /// </summary>
        /// <param name="device">The graphicsdevice used.</param>
        public static void Init(GraphicsDevice device)
        {
            TextureTools.device = device;
            spriteBatch = new SpriteBatch(device);

            // A single white pixel that the Draw methods stretch and tint for points, squares and
            // rectangles.
            Point = new Texture2D(device, 1, 1, 0, TextureUsage.None, SurfaceFormat.Color);
            {
                Color[] data = { Color.White };
                Point.SetData(data);
            }
            Gauss = new Texture2D(device, textureSize, textureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            {
                Color[] data = new Color[textureSize * textureSize]; // gaussian looking function
                {
                    // Each pixel is sampled at its centre (x + 0.5, y + 0.5), so this middle lies
                    // on the corner shared by the four central pixels.
                    Vector2 middle = new Vector2(textureSize / 2f, textureSize / 2f);
                    float factor = 204.80426f;

                    for (int x = 0; x < textureSize; x++)
                    {
                        for (int y = 0; y < textureSize; y++)
                        {
                            Vector2 pos = new Vector2(x + 0.5f, y + 0.5f);
                            float distanceSquared;
                            Vector2.DistanceSquared(ref pos, ref middle, out distanceSquared);
                            // Alpha falls off as exp(-d²/factor). The centre pixel has d² = 0.5,
                            // giving alpha 254. An edge midpoint has d² = 992.5, giving about 2. A
                            // corner has d² = 1984.5, giving 0.
                            byte alpha = (byte)(255 * Math.Exp(-distanceSquared / factor));

                            // The colour stays white so that the tint passed to a Draw call sets
                            // the hue; only alpha varies.
                            data[x + y * textureSize] = new Color(255, 255, 255, alpha);
                        }
                    }
                }
                Gauss.SetData(data);
            }

            // Filled circle with smooth border.
            FilledCircle = new Texture2D(device, circleTextureSize, circleTextureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);

            // Circle with smooth inside and ouside border.
            Circle = new Texture2D(device, circleTextureSize, circleTextureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            {
                Color[] data = new Color[circleTextureSize * circleTextureSize];
                Color[] data2 = new Color[circleTextureSize * circleTextureSize];
                // Integer halves put the centre at (512, 512), on a pixel corner.
                Vector2 middle = new Vector2(circleTextureSize / 2, circleTextureSize / 2);

                for (int x = 0; x < circleTextureSize; x++)
                {
                    for (int y = 0; y < circleTextureSize; y++)
                    {
                        Vector2 pos = new Vector2(x + 0.5f, y + 0.5f);
                        float distance;
                        Vector2.Distance(ref pos, ref middle, out distance);
                        // SmoothStep clamps its amount to 0..1, so alpha is 255 up to distance 511
                        // and 0 from 512, with a one-pixel soft rim between.
                        byte alpha = (byte)(255 - MathHelper.SmoothStep(0f, 255f, distance - (float)circleTextureSize / 2 + 1));
                        // The same ramp sits 16 pixels further in: alpha2 is 0 up to distance 495
                        // and 255 from 496.
                        byte alpha2 = (byte)MathHelper.SmoothStep(0f, 255f, distance - ((float)circleTextureSize / 2 - 17));


                        data[x + y * circleTextureSize] = new Color(255, 255, 255, alpha);
                        // alpha + alpha2 - 255 is high only where both are high: 0 inside 495, 255
                        // from 496 to 511, and 0 beyond 512. The result is a soft-edged ring about
                        // 16 pixels thick. The ramps do not overlap, so the sum stays within
                        // 0..255.
                        data2[x + y * circleTextureSize] = new Color(255, 255, 255, (byte)(alpha + alpha2 - 255));
                    }
                }
                // FilledCircle receives the disc mask and Circle receives the ring.
                FilledCircle.SetData(data);
                Circle.SetData(data2);
            }
        }

        /// <summary>
        /// Start drawing sprites to a rendertarget. Use same graphicsdevice as in Init method.
        /// </summary>
        /// <param name="renderTarget"></param>
        public static void Begin(RenderTarget2D renderTarget)
        {
            // Refusing a nested session keeps the current render target and batch from being
            // replaced in the middle of drawing.
            if (drawInProgress)
                throw new Exception("TextureTools.Draw already in progress.");

            currentRenderTarget = renderTarget;
            device.SetRenderTarget(0, currentRenderTarget);
            // Clears to transparent black, so every additive draw that follows adds onto an empty
            // start.
            device.Clear(ClearOptions.Target, new Color(0, 0, 0, 0), 1, 0);
            // Additive blending lets overlapping spots sum up. Sorting by texture groups draws
            // that share a texture. SaveState restores device state when End calls
            // spriteBatch.End.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Texture, SaveStateMode.SaveState);
            drawInProgress = true;
        }

        public static void DrawTexture(Texture2D texture, float opacity)
        {
            // The cast to byte below would wrap for values outside 0..1 (1.5 gives 382, stored as
            // 126), so they are rejected.
            if (opacity < 0 || opacity > 1)
                throw new Exception("opacity must be between 0 and 1");

            // Drawn at native size from the top-left corner. Only alpha is set, so under additive
            // blending the opacity scales how much is added.
            spriteBatch.Draw(texture, new Vector2(0.0f, 0.0f), new Color(255, 255, 255, (byte)(255 * opacity)));
        }

        /// <summary>
        /// Draw a blended point at the specified coordinates.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="color"></param>
        public static void DrawPoint(int x, int y, Color color)
        {
            spriteBatch.Draw(Point, new Vector2(x, y), color);
        }

        /// <summary>
        /// Draw a blended square of pointsregion centered at the point specified, with the point specified as color.
        /// </summary>
        /// <param name="x">X coordinate of center.</param>
        /// <param name="y">Y coordinate of center.</param>
        /// <param name="size">Size in points.</param>
        /// <param name="color">The color the points use.</param>
        public static void DrawSquare(int x, int y, int size, Color color)
        {
            // Converts the centre to a top-left corner: x = 10 with size 5 gives 7.5, truncated to
            // 7, so the square covers columns 7..11.
            Rectangle shape = new Rectangle((int)(x - size / 2f), (int)(y - size / 2f), size, size);
            spriteBatch.Draw(Point, shape, color);
        }

        /// <summary>
        /// Draw a blended gaussian distribution centered at the point specified, with the point specified as color.
        /// </summary>
        public static void DrawGauss(int x, int y, int size, Color color)
        {
            Rectangle shape = new Rectangle((int)(x - size / 2f), (int)(y - size / 2f), size, size);
            spriteBatch.Draw(Gauss, shape, color);
        }

        /// <summary>
        /// Draws a Gauss and, where it crosses a border of the current render target, extra copies
        /// shifted by the target's width or height so the blob continues on the opposite side.
        /// Because it reads currentRenderTarget, it is only valid between Begin and End.
        /// </summary>
        public static void DrawRepeatingGauss(int x, int y, int size, Color color)
        {
            int width = currentRenderTarget.Width;
            int height = currentRenderTarget.Height;
            int sizeHalf = size / 2;

            DrawGauss(x, y, size, color);
            // Example: width 256, x = 5 and size 32 give 5 - 16 < 0, so a copy drawn at x = 261
            // covers 245..277 and fills in the part cut off at the left.
            if (x - sizeHalf < 0)
            {
                DrawGauss(x + width, y, size, color);

                // Near a corner the blob wraps in both axes, which needs a diagonal copy and a
                // vertical copy, so four draws in all.
                if (y - sizeHalf < 0)
                {
                    DrawGauss(x + width, y + height, size, color);
                    DrawGauss(x, y + height, size, color);
                }
                else if (y + sizeHalf >= height)
                {
                    DrawGauss(x + width, y - height, size, color);
                    DrawGauss(x, y - height, size, color);
                }
            }
            else if (x + sizeHalf >= width)
            {
                DrawGauss(x - width, y, size, color);

                if (y - sizeHalf < 0)
                {
                    DrawGauss(x - width, y + height, size, color);
                    DrawGauss(x, y + height, size, color);
                }
                else if (y + sizeHalf >= height)
                {
                    DrawGauss(x - width, y - height, size, color);
                    DrawGauss(x, y - height, size, color);
                }
            }
            else if (y - sizeHalf < 0)
            {
                DrawGauss(x, y + height, size, color);
            }
            else if (y + sizeHalf >= height)
            {
                DrawGauss(x, y - height, size, color);
            }
        }
        public static void DrawFilledCircle(int x, int y, int size, Color color)
        {
            Rectangle shape = new Rectangle((int)(x - size / 2f), (int)(y - size / 2f), size, size);
            spriteBatch.Draw(FilledCircle, shape, color);
        }

        /// <summary>
        /// Draw a rectangle.
        /// </summary>
        /// <param name="rectangle">The rectangle to fill.</param>
        /// <param name="color">Color of rectangle.</param>
        public static void DrawRectangle(Rectangle rectangle, Color color)
        {
            spriteBatch.Draw(Point, rectangle, color);
        }

        /// <summary>
        /// Stop drawing and reset the graphics device.
        /// </summary>
        public static Texture2D End()
        {
            // The batch is finished while the target is still set, and only then is the device
            // returned to the back buffer.
            spriteBatch.End();
            device.SetRenderTarget(0, null);
            drawInProgress = false;

            // Clears texture slot 0, which the batch may have left bound, before the render
            // target's texture is read.
            device.Textures[0] = null;

            // Returns the render target's current contents as a texture; MovingSpots stores this
            // as its Texture.
            return currentRenderTarget.GetTexture();
        }

        /// <summary>
        /// Base for textures that are redrawn over time. TextureTools.Init must run first because
        /// the constructor uses the static device.
        /// </summary>
        public abstract class AnimatedTexture
        {
            protected RenderTarget2D renderTarget;
            public Texture2D Texture;
            public readonly int Width;
            public readonly int Height;

            public abstract void Update();

            public AnimatedTexture(int width, int height)
            {
                Width = width;
                Height = height;

                renderTarget = new RenderTarget2D(device, Width, Height, 1, SurfaceFormat.Color, MultiSampleType.None, 0);
                // Blank texture that serves until the first redraw replaces it.
                Texture = new Texture2D(device, Width, Height, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            }
        }

        public class MovingSpots : AnimatedTexture
        {
            Spot[] spotList;

            int frameCounter;
            /// <summary>
            /// Number of Update calls per redraw. With 1, every call redraws; with 3, the counter
            /// reaches 3 on every third call and resets to 0.
            /// </summary>
            int updateInterval = 1;

            public MovingSpots(int width, int height, int numberOfSpots)
                : base(width, height)
            {
                Random rand = new Random();
                spotList = new Spot[numberOfSpots];

                for (int i = 0; i < numberOfSpots; i++)
                {
                    // Each spot gets a random start inside the texture and a speed in -1..1 on
                    // each axis. Its colour is lime with chance 1/3, otherwise red or blue with
                    // equal chance.
                    spotList[i] = new Spot(
                        new Vector2(rand.Next(width), rand.Next(height)),
                        new Vector2((float)(rand.NextDouble() * 2) - 1, (float)(rand.NextDouble() * 2) - 1),
                        rand.NextDouble() > (1f / 3f) ? (rand.NextDouble() > 0.5 ? Color.Red : Color.Blue) : Color.Lime
                        );
                    spotList[i].Move(width, height);
                }
            }

            public override void Update()
            {
                if ((++frameCounter) == updateInterval)
                {
                    frameCounter = 0;

                    // Each redraw is a full Begin/End session, so Begin throws if another
                    // TextureTools session is open at the time.
                    TextureTools.Begin(renderTarget);

                    foreach (Spot spot in spotList)
                    {
                        spot.Move(Width, Height);

                        // Each spot becomes a 32-pixel soft blob that wraps across the edges,
                        // matching the wrapping in Spot.Move.
                        TextureTools.DrawRepeatingGauss((int)spot.Position.X, (int)spot.Position.Y, 32, spot.Color);
                    }
                    Texture = TextureTools.End();
                }
            }

            class Spot
            {
                public Vector2 Position;
                public Vector2 Speed;
                public Color Color;

                public Spot(Vector2 position, Vector2 speed, Color color)
                {
                    Position = position;
                    Speed = speed;
                    Color = color;
                }

                public Spot()
                {
                    Position = Vector2.Zero;
                    Speed = Vector2.Zero;
                    Color = Color.White;
                }

                /// <summary>
                /// Adds Speed, then wraps by one width or height. The speeds the MovingSpots
                /// constructor assigns are under 1 per axis, so one correction is enough. A
                /// position exactly equal to width or height is kept.
                /// </summary>
                public void Move(int width, int height)
                {
                    Position += Speed;
                    if (Position.X < 0)
                    {
                        Position.X += width;
                    }
                    else if (Position.X > width)
                    {
                        Position.X -= width;
                    }
                    if (Position.Y < 0)
                    {
                        Position.Y += height;
                    }
                    else if (Position.Y > height)
                    {
                        Position.Y -= height;
                    }
                }
            }
        }
    }
}
