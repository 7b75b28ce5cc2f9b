/*
 * Abstract game contract: subclasses supply initialisation, content loading and unloading, and
 * per-frame Update and Draw driven by RealGameTime.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace StupidSpaceThing
{
    public abstract class BaseGame
    {
        public abstract void Initialize();

        public abstract void LoadContent();

        public abstract void UnloadContent();

        protected BaseGame()
        {
        }

        /// <summary>
        /// Update and Draw are internal, so only code in this assembly can call them.
        /// </summary>
        internal abstract void Update(RealGameTime gameTime);

        internal abstract void Draw(RealGameTime gameTime);
    }
}
