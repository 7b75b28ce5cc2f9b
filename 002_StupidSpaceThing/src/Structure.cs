/*
 * Base for faction entities that must not move: each update zeroes the collision body's linear
 * velocity, when there is one, before the base update runs.
 */
namespace StupidSpaceThing
{
    abstract class Structure : FactionEntity
    {
        public Structure(Entity entity)
            : base(entity)
        {
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            if (this.Entity.ColObject != null)
            {
                this.Entity.ColObject.Body.LinearVelocity = Microsoft.Xna.Framework.Vector2.Zero;
            }

            base.Update(gameTime);
        }
    }
}
