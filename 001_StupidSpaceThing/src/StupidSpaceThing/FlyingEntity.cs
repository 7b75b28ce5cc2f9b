/*
 * Adds movement. With a collision object, the physics body moves the entity and Update copies its
 * position back. Without one, a stored force moves the entity directly on each Update. On death it
 * frees its map cell.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class FlyingEntity : Entity
    {
        protected Vector2 force;

        public bool DoRotateToAngle = false;
        public Map.Cell OccupiedCell;

        public void ApplyForce(Vector2 force)
        {
            // Without a body, force/100 becomes the step taken each Update and lasts until
            // replaced. For example, (50,0) moves 0.5 along X per update.
            if (ColObject != null) colObject.Body.ApplyForce(force);
            else this.force = force / 100;
        }

        public FlyingEntity(Model model)
            : this(model, new Vector3(0, 0, 0), Quaternion.Identity, 1) { }

        public FlyingEntity(Model model, Vector3 position)
            : this(model, position, Quaternion.Identity, 1) { }

        public FlyingEntity(Model model, Vector3 position, Quaternion rotation)
            : this(model, position, rotation, 1) { }

        public FlyingEntity(Model model, Vector3 position, Quaternion rotation, float scale)
            : base(model, position, rotation, scale) { }
        
        public virtual void Update(RealGameTime gameTime)
        {
            if (ColObject != null)
            {
                colObject.UpdateEntityPosition();
            }
            else
            {
                Position += new Vector3(force.X, 0, force.Y);
                UpdatePositionMatrix();
                // Faces the movement direction. A zero force gives a zero direction.
                if (DoRotateToAngle) RotateTowards(Position + new Vector3(force.X, 0, force.Y));
            }
        }

        public override void Die()
        {
            if (OccupiedCell != null)
                OccupiedCell.Occupier = null;
            base.Die();
        }
    }
}
