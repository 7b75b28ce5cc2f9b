/*
 * Manages on-screen guides on three channels: a queue shown one at a time, a priority guide that
 * takes over drawing while it lasts, and a permanent guide drawn when no queued guide is current.
 * Update only advances whichever guides are active. Draw runs their lifecycle: it starts them,
 * ends them once their duration passes, fires Callback when a fade-out reaches zero alpha and then
 * drops them, and pulls the next guide from the queue. Init must run before the first Draw because
 * it creates the sprite batch.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    static class GuideSystem
    {
        static SpriteBatch spriteBatch;

        static Guide currentGuide = null;
        static Queue<Guide> guides = new Queue<Guide>();

        static Guide priorityGuide = null;
        /// <summary>
        /// While set, ShowPriority calls are ignored; it is cleared only when the forced guide
        /// finishes fading in Draw, or on Reset.
        /// </summary>
        static bool priorityForce = false;
        public static bool PriorityForce { get { return priorityForce; } }

        static Guide permanentGuide = null;
        public static Guide PermanentGuide { get { return permanentGuide; } }

        public static void Init(GraphicsDevice device)
        {
            spriteBatch = new SpriteBatch(device);
        }

        public static void Reset()
        {
            currentGuide = null;
            priorityGuide = null;
            priorityForce = false;
            permanentGuide = null;
            guides.Clear();
        }

        /// <summary>
        /// Unlike Reset, leaves the priority and permanent guides in place.
        /// </summary>
        public static void Clear()
        {
            currentGuide = null;
            guides.Clear();
        }

        public static void Enqueue(Guide guide)
        {
            guides.Enqueue(guide);
        }

        public static void Enqueue(Guide guide, bool clear)
        {
            // Clearing drops only pending guides; the one already on screen keeps playing.
            if (clear) { guides.Clear(); }
            guides.Enqueue(guide);
        }

        public static void ShowPriority(Guide guide)
        {
            ShowPriority(guide, false);
        }
        public static void ShowPriority(Guide guide, bool force)
        {
            if (priorityForce)
            {
                return;
            }
            priorityGuide = guide;
            priorityForce = force;
        }
        /// <summary>
        /// Only begins ending the guide; Draw removes it later, once its fade-out reaches zero
        /// alpha.
        /// </summary>
        public static void ClosePriority()
        {
            if (priorityGuide != null)
            {
                priorityGuide.End();
            }
        }

        public static void ShowPermanent(Guide guide)
        {
            permanentGuide = guide;
        }

        public static void ClosePermanent()
        {
            if (permanentGuide != null)
            {
                permanentGuide.End();
            }
        }


        public static void Update(RealGameTime gameTime)
        {
            if (priorityGuide != null)
            {
                priorityGuide.Update(gameTime);
            }
            if (permanentGuide != null)
            {
                // StartTime 0 marks a guide that has not started; the permanent guide is started
                // here, while the priority and queued guides are started in Draw.
                if (permanentGuide.StartTime == 0)
                {
                    permanentGuide.Start(gameTime.TotalRealGameTime.TotalMilliseconds);
                }
                permanentGuide.Update(gameTime);
            }
            if (currentGuide != null)
            {
                currentGuide.Update(gameTime);
            }
        }

        public static void Draw(RealGameTime gameTime)
        {
            if (priorityGuide != null)
            {
                if (priorityGuide.Alpha == 0 && priorityGuide.State == GuideState.FadeOut)
                {
                    if (priorityGuide.Callback != null)
                    {
                        priorityGuide.Callback();
                    }
                    priorityGuide = null;
                    priorityForce = false;
                }
                else
                {
                    if (priorityGuide.StartTime == 0)
                    {
                        priorityGuide.Start(gameTime.TotalRealGameTime.TotalMilliseconds);
                    }
                    // A Duration of 0 or less keeps the priority guide up until it is closed;
                    // otherwise a guide with Duration 3000 started at 10000 ms ends once total
                    // time passes 13000 ms.
                    if (priorityGuide.Duration > 0
                        && priorityGuide.Duration + priorityGuide.StartTime < gameTime.TotalRealGameTime.TotalMilliseconds)
                    {
                        priorityGuide.End();
                    }

                    spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                    priorityGuide.Draw(spriteBatch);
                    spriteBatch.End();
                    // Returning here means the queue is neither advanced nor drawn and the
                    // permanent guide stays hidden while a priority guide shows.
                    return;
                }
            }
            if (currentGuide != null)
            {
                // Unlike the priority check, Duration is not tested for being positive, so a
                // queued guide with Duration 0 is ended on the Draw after it starts.
                if (currentGuide.Duration + currentGuide.StartTime < gameTime.TotalRealGameTime.TotalMilliseconds)
                {
                    currentGuide.End();
                }
                if (currentGuide.Alpha == 0 && currentGuide.State == GuideState.FadeOut)
                {
                    if (currentGuide.Callback != null)
                    {
                        currentGuide.Callback();
                    }
                    currentGuide = null;
                }
            }
            // Runs in the same Draw that dropped the previous guide, so the next one starts
            // without a skipped frame.
            if (currentGuide == null && guides.Count > 0)
            {
                currentGuide = guides.Dequeue();
                currentGuide.Start(gameTime.TotalRealGameTime.TotalMilliseconds);
            }

            if (currentGuide != null)
            {

                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                currentGuide.Draw(spriteBatch);
                spriteBatch.End();
            }
            else if (permanentGuide != null)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
                permanentGuide.Draw(spriteBatch);
                spriteBatch.End();
            }
        }
    }
}
