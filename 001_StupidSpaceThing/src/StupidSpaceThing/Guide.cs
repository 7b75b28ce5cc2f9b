/*
 * A base for on-screen guides with a fade state machine. Each Draw call moves Alpha up by 10 while
 * fading in and down by 10 while fading out, and Alpha is clamped to 0..255. End switches the
 * guide to fading out. Duration, the start time and Callback are only stored here.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    abstract class Guide
    {
        public readonly double Duration;
        private double startTime;
        public double StartTime
        {
            get { return startTime; }
        }
        /// <summary>
        /// Every guide begins by fading in from Alpha 0.
        /// </summary>
        protected GuideState state = GuideState.FadeIn;
        public GuideState State
        {
            get { return state; }
        }
        private int alpha;
        public int Alpha
        {
            get { return alpha; }
            set
            {
                alpha = value;
                if (alpha < 0)
                    alpha = 0;
                if (alpha > 255)
                    alpha = 255;
            }
        }
        public Color Color
        {
            // Plain white with the current Alpha; GetColor keeps another color's RGB instead.
            get { return new Color(255, 255, 255, (byte)Alpha); }
        }
        public Color GetColor(Color color)
        {
            return new Color(color.R, color.G, color.B, (byte)Alpha);
        }
        public GuideCallback Callback;
        public Guide(double duration)
        {
            Duration = duration;
        }
        public Guide(double duration, GuideCallback callback)
        {
            Duration = duration;
            Callback = callback;
        }
        public void Start(double startTime)
        {
            this.startTime = startTime;
        }
        public virtual void End()
        {
            state = GuideState.FadeOut;
        }
        public virtual void Update(RealGameTime gameTime)
        {
        }
        public virtual void Draw(SpriteBatch spriteBatch)
        {
            if (state == GuideState.FadeIn)
            {
                Alpha += 10;
                // Starting from 0, the 26th step gives 260, which is clamped to 255. The exact
                // comparison is then met and the state becomes Normal.
                if (Alpha == 255)
                    state = GuideState.Normal;
            }
            else if (state == GuideState.FadeOut)
                Alpha -= 10;
        }
    }
}
