/*
 * Draws a guide's text with a one-pixel black shadow, at (50, 30) by default or centred or near
 * the bottom of the viewport as the align flags ask, then lets Guide draw its own part. Alignment
 * flags can combine, and the scale given to the constructor applies both to the measured size used
 * for placement and to the drawn glyphs, so placement stays consistent at any scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing {
  class TextGuide : Guide {
    string text;
    SpriteFont font;
    TextAlign align;
    float scale;
    Color color;

    public TextGuide(string text, SpriteFont font, double duration) :
        this(text, font, TextAlign.None, 1.0f, Color.White, duration, null) {
    }
    public TextGuide(string text, SpriteFont font, TextAlign align, double duration) :
        this(text, font, align, 1.0f, Color.White, duration, null) {
    }
    public TextGuide(string text, SpriteFont font, TextAlign align, float scale, Color color,
        double duration, GuideCallback callback)
      : base(duration, callback) {
      this.text = text;
      this.font = font;
      this.align = align;
      this.scale = scale;
      this.color = color;
    }

    public override void Draw(SpriteBatch spriteBatch) {
      int x = 50, y = 30;
      // Flags combine: Horizontal centres x using the scaled text width, and Vertical centres y
      // using the scaled text height.
      if ((this.align & TextAlign.Horizontal) != 0) {
        Viewport vp = spriteBatch.GraphicsDevice.Viewport;
        x = (int)(vp.Width / 2 - this.font.MeasureString(this.text).X * this.scale / 2);
      }
      if ((this.align & TextAlign.Vertical) != 0) {
        Viewport vp = spriteBatch.GraphicsDevice.Viewport;
        y = (int)(vp.Height / 2 - this.font.MeasureString(this.text).Y * this.scale / 2);
      }
      // Checked after Vertical, so it wins. Here y is the viewport height minus 1.5 scaled text
      // heights minus 20; with height 720, text 40 high and scale 1, that gives 640.
      if ((this.align & TextAlign.Bottom) != 0) {
        y = (int)(spriteBatch.GraphicsDevice.Viewport.Height
            - this.font.MeasureString(this.text).Y * this.scale / 2
            - this.font.MeasureString(this.text).Y * this.scale);
        y -= 20;
      }
      // The shadow is drawn first, one pixel up and left, so the main text drawn next covers it.
      // Both colours pass through the base class's GetColor.
      spriteBatch.DrawString(this.font, this.text, new Vector2(x - 1, y - 1), this.GetColor(Color.Black),
          0, Vector2.Zero, this.scale, SpriteEffects.None, 0);
      spriteBatch.DrawString(this.font, this.text, new Vector2(x, y), this.GetColor(this.color),
          0, Vector2.Zero, this.scale, SpriteEffects.None, 0);
      base.Draw(spriteBatch);
    }
  }
}
