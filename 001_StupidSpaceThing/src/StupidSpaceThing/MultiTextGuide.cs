/*
 * Draws centered lines made of differently colored text pieces, each with a one-pixel black drop
 * shadow. The constructor splits the pieces into lines at each piece marked Endline. Draw measures
 * each line to center it horizontally and stacks the lines around the vertical center. It then
 * lets the base class advance the fade.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class MultiTextGuide : Guide
    {
        private float scale;
        private SpriteFont font;
        private List<List<TextBite>> lines = new List<List<TextBite>>();
        /// <summary>
        /// Duration 0 is passed to the base. A trailing Endline piece leaves an empty last line,
        /// which Draw skips but still counts.
        /// </summary>
        public MultiTextGuide(SpriteFont font, float scale, params TextBite[] bites)
            : base(0)
        {
            this.scale = scale;
            this.font = font;
            int line = 0;
            lines.Add(new List<TextBite>());
            for (int i = 0; i < bites.Length; i++)
            {
                lines[line].Add(bites[i]);
                if (bites[i].Endline)
                {
                    line++;
                    lines.Add(new List<TextBite>());
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            int lineCount = 0;
            foreach (List<TextBite> line in lines)
            {
                if (line.Count > 0)
                {
                    float txtWidth = 0;
                    foreach (TextBite bite in line)
                        txtWidth += font.MeasureString(bite.Text).X * scale;

                    int txtX = (int)(spriteBatch.GraphicsDevice.Viewport.Width / 2 - txtWidth / 2f);
                    int txtY = (int)(spriteBatch.GraphicsDevice.Viewport.Height / 2 - (font.MeasureString(line[0].Text).Y * scale * ((lines.Count / 2 - lineCount) * 2) / 2f));
                    float xCount = 0;
                    foreach (TextBite bite in line)
                    {
                        // The shadow pass draws one pixel up and left, in black with the guide's
                        // Alpha.
                        spriteBatch.DrawString(font,
                            bite.Text,
                            new Vector2(txtX + xCount - 1, txtY - 1),
                            GetColor(Color.Black),
                            0,
                            Vector2.Zero,
                            scale,
                            SpriteEffects.None,
                            0);
                        spriteBatch.DrawString(font,
                            bite.Text,
                            new Vector2(txtX + xCount, txtY),
                            GetColor(bite.Color),
                            0,
                            Vector2.Zero,
                            scale,
                            SpriteEffects.None,
                            0);
                        // Advances by the scaled width so the next piece starts where this one
                        // ended.
                        xCount += font.MeasureString(bite.Text).X * scale;
                    }
                }
                lineCount++;
            }
            base.Draw(spriteBatch);
        }
        public class TextBite
        {
            public readonly string Text;
            public readonly Color Color;
            public readonly bool Endline;
            public TextBite(string text)
                : this(text, Color.White, false) { }
            public TextBite(string text, bool endline)
                : this(text, Color.White, endline) { }
            public TextBite(string text, Color color)
                : this(text, color, false) { }
            public TextBite(string text, Color color, bool endline)
            {
                Text = text;
                Color = color;
                Endline = endline;
            }
        }
    }
}
