/*
 * Defines a menu entity that holds a fixed string and a Focus flag, shown with the given model at
 * a position and scale with no rotation.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using StupidSpaceThing;

namespace StupidSpaceThing.MenuSystem
{
    class Text : Entity
    {
        /// <summary>
        /// Focus starts as false. Value cannot change after the constructor sets it.
        /// </summary>
        public bool Focus = false;
        public readonly string Value;

        public Text(String text, Model model, Vector3 position, float scale) :
            base(model, position, Quaternion.Identity, scale)
        {
            Value = text;
        }
    }
}
