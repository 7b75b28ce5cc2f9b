/*
 * An AI-controlled faction with the green colour and a hive at the given position. Each think step
 * runs simpleAI and then the base class's think logic.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    class Green : FactionAI
    {
        public Green(Vector3 hivePosition)
            : base(FactionColor.Green, hivePosition)
        {
        }

    
        protected override void think()
        {
            simpleAI();
            base.think();
        }
    }
}
