/*
 * Keeps structures fixed in place by zeroing their physics velocity on every update, before the
 * base update. Structures without a collision object are skipped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    abstract class Structure : FactionEntity
    {
        public Structure(Entity entity)
            : base(entity)
        {
        }
        public override void Update(RealGameTime gameTime)
        {
            if (Entity.ColObject != null)
                Entity.ColObject.Body.LinearVelocity = Vector2.Zero;
            base.Update(gameTime);
        }
    }
}
