/*
 * Builds procedural textures on Init (a 1x1 white point, a 64-pixel Gaussian blob, and a
 * 1024-pixel filled disc and ring) and offers a draw session that renders tinted copies of them
 * additively into a render target. Calls must go Init, then Begin with a target, then any Draw
 * methods, then End, which unbinds the target and returns its texture. Begin throws if a session
 * is already open. AnimatedTexture subclasses drive such a session, and MovingSpots uses it to
 * draw colored blobs drifting across a seamlessly tiling texture.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class TextureTools
    {
        const int textureSize = 64;
        const int circleTextureSize = 1024;

        static GraphicsDevice device;

        static SpriteBatch spriteBatch;
        public static SpriteBatch SpriteBatch { get { return spriteBatch; } }

        /// <summary>
        /// Set by Begin and cleared by End; volatile so that threads reading DrawInProgress see the
        /// latest value.
        /// </summary>
        static volatile bool drawInProgress;
        public static bool DrawInProgress { get { return drawInProgress; } }

        static RenderTarget2D currentRenderTarget;

        private static bool Initialized { get { return device != null; } }

        public static Texture2D Point;
        public static Texture2D Gauss;
        public static Texture2D FilledCircle;
        public static Texture2D Circle;
        
        public static void Init(GraphicsDevice device)
        {
            TextureTools.device = device;
            spriteBatch = new SpriteBatch(device);

            // White pixel that DrawPoint, DrawSquare and DrawRectangle tint and stretch to draw
            // solid color.
            Point = new Texture2D(device, 1, 1, 0, TextureUsage.None, SurfaceFormat.Color);
            Color[] pointData = new Color[] { Color.White };
            Point.SetData(pointData);

            Gauss = new Texture2D(device, textureSize, textureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            Color[] gaussData = new Color[textureSize * textureSize];
            
            // Center (32, 32); pixels are sampled at x + 0.5 so the blob is symmetric about it.
            Vector2 gaussCenter = new Vector2(textureSize / 2, textureSize / 2);

            const float center2 = 204.80426f;

            for (int x = 0; x < textureSize; x++)
            {
                for (int y = 0; y < textureSize; y++)
                {
                    Vector2 p = new Vector2(x + 0.5f, y + 0.5f);
                    float distance;
                    Vector2.DistanceSquared(ref p, ref gaussCenter, out distance);
                    // Alpha falls off as 255 * exp(-d² / center2): a pixel 10 away (d² = 100) gets
                    // about 156, the center pixel about 254, and the corners truncate to 0.
                    byte c = (byte)(255 * Math.Exp(-distance / center2));
                    gaussData[x + (y * textureSize)] = new Color(255, 255, 255, c);
                }
            }
            Gauss.SetData(gaussData);

            FilledCircle = new Texture2D(device, circleTextureSize, circleTextureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            Circle = new Texture2D(device, circleTextureSize, circleTextureSize, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            Color[] filledCircleData = new Color[circleTextureSize * circleTextureSize];
            Color[] circleData = new Color[circleTextureSize * circleTextureSize];
            gaussCenter = new Vector2(circleTextureSize / 2, circleTextureSize / 2);


            for (int x = 0; x < circleTextureSize; x++)
            {
                for (int y = 0; y < circleTextureSize; y++)
                {
                    Vector2 vp = new Vector2(x + 0.5f, y + 0.5f);
                    float distance;
                    Vector2.Distance(ref vp, ref gaussCenter, out distance);
                    // SmoothStep clamps its amount to 0..1, so with an amount of distance - 511
                    // the disc is fully opaque inside radius 511 and fades out by 512; at 511.5
                    // the alpha is 127.
                    byte filled = (byte)(255 - MathHelper.SmoothStep(0, 255, distance - circleTextureSize / 2 + 1));
                    // Rises from 0 to 255 between radius 495 and 496, marking where the ring's
                    // inner edge begins.
                    byte outline = (byte)(MathHelper.SmoothStep(0,255,distance - circleTextureSize / 2 + 17));
                    filledCircleData[x + y * circleTextureSize] = new Color(255, 255, 255, filled);
                    // filled + outline - 255 is 0 inside radius 495, 255 between 496 and 511, and
                    // 0 again past 512, leaving a ring about 16 pixels wide.
                    circleData[x + y * circleTextureSize] = new Color(255, 255, 255, (byte)(filled + outline - 255));
                }
            }
            FilledCircle.SetData(filledCircleData);
            Circle.SetData(circleData);
        }

        public static void Begin(RenderTarget2D renderTarget)
        {
            if (drawInProgress) throw new Exception("TextureTools.Draw already in progress.");
            currentRenderTarget = renderTarget;
            device.SetRenderTarget(0, currentRenderTarget);
            // Cleared to transparent so only this session's sprites end up in the returned
            // texture.
            device.Clear(ClearOptions.Target, new Color(0, 0, 0, 0), 1.0f, 0);
            // Additive blending makes overlapping blobs brighten each other instead of covering.
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            drawInProgress = true;
        }

        public static void DrawTexture(Texture2D texture, float opacity)
        {
            if (opacity < 0 || opacity > 1)
            {
                throw new Exception("opacity must be between 0 and 1");
            }
            // Opacity maps to the tint's alpha (0.5 gives 127), and the texture is drawn at its
            // own size from the top-left.
            spriteBatch.Draw(texture, new Vector2(0, 0), new Color(255, 255, 255, (byte)(255 * opacity)));

        }

        public static void DrawPoint(int x, int y, Color color)
        {
            spriteBatch.Draw(Point, new Vector2(x, y), color);
        }

        public static void DrawSquare(int x, int y, int size, Color color)
        {
            Rectangle rect = new Rectangle();
            // Centers the square on (x, y); for x 10 and size 5 the left edge is 7.5, truncated to
            // 7.
            rect.X = (int)(x - (size / 2.0f));
            rect.Y = (int)(y - (size / 2.0f));
            rect.Width = rect.Height = size;
            spriteBatch.Draw(Point, rect, color);
        }

        public static void DrawGauss(int x, int y, int size, Color color)
        {
            Rectangle rect = new Rectangle();
            rect.Width = rect.Height = size;

            rect.X = (int)(x - (size / 2.0f));

            rect.Y = (int)(y - (size / 2.0f));

            spriteBatch.Draw(Gauss, rect, color);

        }

        /// <summary>
        /// Draws gauss guaranteeing no edge effects, assuming seamless wrap around.
        /// </summary>
        public static void DrawRepeatingGauss(int x, int y, int size, Color color)
        {
            // Reads the current target, so this only works between Begin and End.
            int width = currentRenderTarget.Width;
            int height = currentRenderTarget.Height;
            int offset = size / 2;
            DrawGauss(x, y, size, color);
            // A blob that crosses an edge is drawn again, shifted by the target's width or height,
            // so the wrapped part appears on the opposite side; near a corner, three extra copies
            // cover both wraps. With width 256, x 5 and size 32, offset 16 puts the left edge at
            // -11, so a copy is drawn at x 261.
            if (x - offset < 0) //left
            {
                DrawGauss(x + width, y, size, color);
                if (y - offset < 0) // top
                {

                    DrawGauss(x + width, y + height, size, color);
                    DrawGauss(x, y + height, size, color);
                }
                else if (y + offset >= height)//bottom
                {
                    DrawGauss(x + width, y - height, size, color);
                    DrawGauss(x, y - height, size, color);
                }
            }
            else if (x + offset >= width) //right
            {
                DrawGauss(x - width, y, size, color);
                if (y - offset < 0) // top
                {
                    DrawGauss(x - width, y + height, size, color);
                    DrawGauss(x, y + height, size, color);
                }
                else if (y + offset >= height)//bottom
                {
                    DrawGauss(x - width, y - height, size, color);
                    DrawGauss(x, y - height, size, color);
                }
            }
            else
            {
                if (y - offset < 0) // top
                {
                    DrawGauss(x, y + height, size, color);
                }
                else if (y + offset >= height)//bottom
                {
                    DrawGauss(x, y - height, size, color);
                }
            }
        }

        public static void DrawFilledCircle(int x, int y, int size, Color color)
        {
            Rectangle rect = new Rectangle();
            rect.Width = rect.Height = size;

            rect.X = (int)(x - (size / 2.0f));

            rect.Y = (int)(y - (size / 2.0f));

            spriteBatch.Draw(FilledCircle, rect, color);

        }


        public static void DrawRectangle(Rectangle rectangle, Color color)
        {
            spriteBatch.Draw(Point, rectangle, color);
        }

        public static Texture2D End()
        {
            spriteBatch.End();
            // Unbinds the target and clears texture slot 0 before reading the target back as a
            // texture.
            device.SetRenderTarget(0, null);
            drawInProgress = false;
            device.Textures[0] = null;
            return currentRenderTarget.GetTexture();
        }

        /// <summary>
        /// Base for textures regenerated by drawing: each instance owns a render target of Width by
        /// Height, and a subclass's Update redraws into it and replaces Texture. Requires
        /// TextureTools.Init first, since the constructor uses the shared device.
        /// </summary>
        public abstract class AnimatedTexture
        {
            public Texture2D Texture;
            protected RenderTarget2D renderTarget;
            public readonly int Width, Height;

            public abstract void Update();

            public AnimatedTexture(int width, int height)
            {
                Width = width;
                Height = height;
                renderTarget = new RenderTarget2D(TextureTools.device, Width, Height, 1, SurfaceFormat.Color, MultiSampleType.None, 0);
                // A separate texture, exposed until the first redraw assigns the render target's
                // output.
                Texture = new Texture2D(device, Width, Height, 1, TextureUsage.AutoGenerateMipMap, SurfaceFormat.Color);
            }
        }

        public class MovingSpots : AnimatedTexture
        {
            Spot[] spotList;

            public MovingSpots(int width, int height, int numberOfSpots) : base(width, height)
            {
                Random r = new Random();

                spotList = new Spot[numberOfSpots];
                for (int i = 0; i < numberOfSpots; i++)
                {
                    // Speed per axis is uniform in [-1, 1). Color is lime with probability one
                    // third, otherwise red or blue equally, so each color gets about a third of
                    // the spots.
                    spotList[i] = new Spot(
                        new Vector2(r.Next(width), r.Next(height)),
                        new Vector2((float)(r.NextDouble() * 2) - 1, (float)(r.NextDouble() * 2) - 1),
                        r.NextDouble() > (1.0 / 3.0d) ? (r.NextDouble() > 0.5d ? Color.Red : Color.Blue) : Color.Lime
                        );
                    spotList[i].Move(width, height);
                }
            }
            /// <summary>
            /// With interval 1, every Update redraws; a value of N redraws on every Nth call.
            /// </summary>
            int updateInterval = 1;
            int frameCounter = 0;
            public override void Update()
            {
                frameCounter++;
                if (frameCounter == updateInterval)
                {
                    frameCounter = 0;
                    // Opens a TextureTools session, so no other session may be open when this
                    // runs.
                    TextureTools.Begin(renderTarget);
                    foreach (var spot in spotList)
                    {
                        spot.Move(Width, Height);

                        // Drawn as a 32-pixel repeating blob so the texture tiles without seams.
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
                /// Wraps with a single adjustment, which is enough while speed stays below the
                /// texture size: with width 256, an X that moves to -0.4 becomes 255.6.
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
