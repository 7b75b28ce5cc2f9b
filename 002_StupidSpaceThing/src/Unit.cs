/*
 * Base for units backed by a FlyingEntity; each cast here relies on that type. Steering goes
 * through ApplyForce, which limits how far the direction may turn on each call. Update refreshes
 * the unit's occupied map cell and then updates the flying entity and the faction base.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    abstract class Unit : FactionEntity
    {
        protected float turnSpeed = 0.01f;
        /// <summary>
        /// The last direction applied, starting as (0, -1); the turn limit is measured from it.
        /// </summary>
        protected Vector2 lastForce = new Vector2(0, -1);

        public Unit(FlyingEntity entity)
            : base(entity)
        {

        }

        public void ApplyForce(Vector2 force, bool ignoreDirection)
        {
            if (ignoreDirection)
            {
                ((FlyingEntity)this.entity).ApplyForce(force);
                return;
            }
            float forceAmt = force.Length();
            if (forceAmt == 0)
                return;
            Vector2 newForce = Vector2.Normalize(force);
            // Each component may move at most turnSpeed away from the last direction. With
            // turnSpeed 0.01, a last direction of (0, -1) and a wanted (1, 0), the result is
            // (0.01, -0.99); that vector is not unit length, so the force applied changes with it.
            newForce = new Vector2(MathHelper.Clamp(newForce.X,
                lastForce.X - this.turnSpeed, lastForce.X + this.turnSpeed),
                MathHelper.Clamp(newForce.Y, lastForce.Y - this.turnSpeed, lastForce.Y + this.turnSpeed));
            ((FlyingEntity)this.entity).ApplyForce(newForce * forceAmt);
            lastForce = newForce;
        }
        public void ApplyForce(Vector2 destination, float force)
        {
            Vector2 forceDir = destination - this.Position2D;
            // At the destination itself there is no direction; the zero force is then skipped.
            if (forceDir != Vector2.Zero)
                forceDir.Normalize();
            this.ApplyForce(forceDir * force, false);
        }

        public override void Update(GameTime gameTime)
        {
            if (this.Collision && !this.Entity.Dead)
            {
                // The previous cell is released first, whatever Occupy returns next.
                if (((FlyingEntity)this.entity).OccupiedCell != null)
                    ((FlyingEntity)this.entity).OccupiedCell.Occupier = null;
                ((FlyingEntity)this.entity).OccupiedCell = Game1.CurMap.Occupy(this);
            }

            ((FlyingEntity)this.entity).Update(gameTime);
            base.Update(gameTime);
        }
    }
}
