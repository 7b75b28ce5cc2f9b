/*
 * Shows a texture centred on the screen, scaled by a fixed factor and tinted by the inherited
 * Color. The duration is passed to the Guide base.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class GraphicGuide : Guide
    {
        Texture2D graphic;
        float scale;

        public GraphicGuide(Texture2D graphic, float scale, double duration)
            : base(duration)
        {
            this.graphic = graphic;
            this.scale = scale;
        }


        public override void Draw(SpriteBatch spriteBatch)
        {
            // The casts truncate. For example, a 200x100 graphic at scale 0.5 in an 800x600
            // viewport becomes 100x50, drawn with its top-left corner at (350, 275).
            int width = (int)(graphic.Width * scale);
            int height = (int)(graphic.Height * scale);

            spriteBatch.Draw(graphic, new Rectangle(spriteBatch.GraphicsDevice.Viewport.Width / 2 - width / 2, spriteBatch.GraphicsDevice.Viewport.Height / 2 - height / 2, width, height), Color);
            
            base.Draw(spriteBatch);
        }
    }
}
