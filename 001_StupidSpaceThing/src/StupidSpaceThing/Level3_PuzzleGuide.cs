/*
 * Draws a one-line hint naming two factions, each name in its faction's colour, centred on screen
 * with a black drop shadow. The constructor hands Guide a zero value and a null, then installs a
 * callback that switches the inherited state to FadeIn. Every colour passes through the inherited
 * GetColor before drawing, and the base Draw runs last.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace StupidSpaceThing
{
    /// <summary>
    /// A guide to solving the third level's puzzle. Linking to the other factions helps.
    /// </summary>
    class Level3_PuzzleGuide : Guide
    {
        /// <summary>
        /// One piece of the hint line, pairing its text with the colour it is drawn in.
        /// </summary>
        private class TextBite
        {
            public readonly string Text;
            public readonly Color Color;
            public TextBite(string text, Color color)
            {
                Text = text;
                Color = color;
            }
        }

        /// <summary>
        /// Multiplier applied both to glyph size when drawing and to every measured width and
        /// height.
        /// </summary>
        private float scale;
        private SpriteFont font;
        private Faction faction1;
        private Faction faction2;

        public Level3_PuzzleGuide(SpriteFont font, float scale, Faction faction1, Faction faction2)
            : base(0.0, null)
        {
            this.scale = scale;
            this.font = font;
            this.faction1 = faction1;
            this.faction2 = faction2;
            this.Callback = new GuideCallback(callback);
        }

        private void callback()
        {
            state = GuideState.FadeIn;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            var texts = new List<TextBite>();
            texts.Add(new TextBite("Alpha-link to ", Color.White));
            // Concatenating with an empty string turns the enum value into its name, such as
            // "Red".
            texts.Add(new TextBite(this.faction1.FactionColor + "", this.faction1.Color));
            texts.Add(new TextBite("'s Beta-link target and Beta-link to ", Color.White));
            texts.Add(new TextBite(this.faction2.FactionColor + "", this.faction2.Color));

            // Total scaled width of all pieces, needed before drawing so the whole line can be
            // centred.
            float length = 0f;

            foreach (var x in texts)
            {
                length += font.MeasureString(x.Text).X * scale;
            }

            // Left edge of the centred line: with an 800-wide viewport and a 300-wide line, this
            // gives 400 - 150 = 250.
            int middleX = (int)(spriteBatch.GraphicsDevice.Viewport.Width / 2 - length / 2f);
            // Despite its name this is the top edge of a vertically centred line, since DrawString
            // places text by its top-left corner; a 600-high viewport and 20-high text give 290.
            int bottomY = (int)(spriteBatch.GraphicsDevice.Viewport.Height / 2 - (font.MeasureString(texts[0].Text).Y * scale) / 2f);

            float currentX = 0f;
            foreach (var x in texts)
            {
                // The shadow is drawn one pixel up and left first, so the coloured text lands on
                // top of it.
                spriteBatch.DrawString(font, x.Text, new Vector2(middleX + currentX - 1, bottomY - 1), GetColor(Color.Black), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, x.Text, new Vector2(middleX + currentX, bottomY), GetColor(x.Color), 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0f);
                // Advancing by each piece's own scaled width keeps the pieces flush, matching the
                // total used for centring.
                currentX += font.MeasureString(x.Text).X * scale;
            }

            base.Draw(spriteBatch);
        }
    }
}
