/*
 * Draws a two-layer, horizontally scrolling backdrop with its own SpriteBatch. Init and
 * LoadTextures must both run before Draw. Each Draw advances both layer offsets by elapsed real
 * time. It draws the background normally, then blends the foreground on top. Afterwards it
 * restores the blend function and turns the depth test back on.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class Background
    {
        static GraphicsDevice device;
        static SpriteBatch spriteBatch;
        static Texture2D background;
        static Texture2D foreground;

        static float bgSpeed = 0.5f;
        static float fgSpeed = 0.2f;
        static int bgPos = 0;
        static int fgPos = 0;

        public static void Init(GraphicsDevice device)
        {
            Background.device = device;
            spriteBatch = new SpriteBatch(device);
        }

        public static void LoadTextures(Texture2D background, Texture2D foreground)
        {
            Background.background = background;
            Background.foreground = foreground;
        }
            

        public static void Draw(StupidSpaceThing.RealGameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedRealTime.TotalMilliseconds;
            int width = device.DisplayMode.Width;
            int height = device.DisplayMode.Height;

            // Each offset grows by elapsed ms × speed, truncated every frame. A 16 ms frame moves
            // the background 8 px and the foreground 3 px, since 3.2 is truncated.
            bgPos += (int)(elapsed * bgSpeed);
            fgPos += (int)(elapsed * fgSpeed);

            // Subtracting the width keeps each offset in [0, width), as long as one frame's step
            // is smaller than the texture width.
            if (bgPos >= background.Width)
                bgPos -= background.Width;

            if (fgPos >= foreground.Width)
                fgPos -= foreground.Width;

            device.RenderState.DepthBufferEnable = false;
            spriteBatch.Begin();
            // The two copies are one texture width apart, so the left copy fills the gap that
            // opens as the right one slides right.
            spriteBatch.Draw(background, new Vector2(bgPos - background.Width, 0), Color.White);
            spriteBatch.Draw(background, new Vector2(bgPos, 0), Color.White);
            spriteBatch.End();

            // Max blending keeps the brighter of the two layers for each channel, so dark areas of
            // the foreground let the background show. It is set after an immediate Begin, which
            // sets the blend states itself.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
            device.RenderState.BlendFunction = BlendFunction.Max;
            spriteBatch.Draw(foreground, new Vector2(fgPos - foreground.Width, 0), Color.White);
            spriteBatch.Draw(foreground, new Vector2(fgPos, 0), Color.White);
            spriteBatch.End();

            device.RenderState.BlendFunction = BlendFunction.Add;
            device.RenderState.DepthBufferEnable = true;
        }
    }
}
