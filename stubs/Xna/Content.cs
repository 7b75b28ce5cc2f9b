// Stand-in for XNA Framework 3.1 (renderer, sound, controller and content pipeline not rebuilt; math and game loop real).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Reads no file: Load returns a blank placeholder, cached by name ('/' and '\' alike).
    /// </summary>
    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        internal ContentManager() { }
        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            lock (loaded)
            {
                if (!loaded.TryGetValue(key, out object asset))
                    loaded[key] = asset = Create(typeof(T));
                return (T)asset;
            }
        }

        static object Create(Type type)
        {
            if (type == typeof(Effect)) return new Effect();
            if (type == typeof(Model)) return new Model();
            if (type == typeof(SpriteFont)) return new SpriteFont();
            if (type == typeof(Texture2D)) return new Texture2D(64, 64);
            throw new NotSupportedException(type.Name);
        }
    }
}
