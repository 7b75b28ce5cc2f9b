/*
 * Guide that shows a text with a minutes:seconds countdown. Once the set time has passed since the
 * guide's start, it calls the callback, if there is one, and ends.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class CounterGuide : Guide
    {
        private double time;
        private string text;
        private double remaining;

        SpriteFont font;
        public CounterGuide(double time, string text, SpriteFont font, GuideCallback callback)
            : base(0, callback)
        {
            this.time = time;
            this.text = text;

            this.font = font;
        }
        public override void Update(RealGameTime gameTime)
        {
            // Elapsed real game milliseconds since StartTime. Once the time is exceeded, remaining
            // is held at 0, so Draw shows 0:00.
            double totalMs = gameTime.TotalRealGameTime.TotalMilliseconds - StartTime;
            remaining = time - totalMs;
            if (remaining < 0)
            {
                remaining = 0;
                if (Callback != null)
                    Callback();
                End();
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {
            int leftMargin = 50, upperMargin = 30;

            // Truncates to whole seconds. Example: 125,900 ms → 125 s → 2 minutes and 5 seconds,
            // drawn as "2:05".
            int remainingTotalSec = (int)(remaining / 1000);
            int minutes = (remainingTotalSec / 60);
            int seconds = remainingTotalSec % 60;

            spriteBatch.DrawString(font,
                text + " " + minutes + ":" + seconds.ToString().PadLeft(2, '0'),
                new Vector2(leftMargin, upperMargin),
                GetColor(Color.White));

            base.Draw(spriteBatch);
        }
    }
}
