using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    /// <summary>
    /// Entity that either follows its physics object or, when it has none, moves by the stored
    /// force on the XZ plane.
    /// </summary>
    class FlyingEntity : Entity
    {
        protected Vector2 force;
        public bool DoRotateToAngle;

        public Map.Cell OccupiedCell = null;

        public void ApplyForce(Vector2 force)
        {
            if (ColObject != null)
            {
                colObject.Body.ApplyForce(force);
            }
            else
            {
                // Without physics, the force is scaled down by 100 and added to the position every
                // frame as a constant velocity, not an acceleration.
                this.force = force / 100.0f;
            }
        }

        public FlyingEntity(Model model, Vector3 position, Quaternion rotation, float scale)
            : base(model, position, rotation, scale)
        {
        }

        public virtual void Update(GameTime gameTime)
        {
            if (ColObject != null)
            {
                colObject.UpdateEntityPosition();
            }
            else
            {
                Position += new Vector3(force.X, 0, force.Y);
                UpdatePositionMatrix();
                if (DoRotateToAngle)
                {
                    // Faces along the direction of travel.
                    RotateTowards(Position + new Vector3(force.X, 0, force.Y));
                }
            }
        }

        public override void Die()
        {
            // Frees the map cell so other entities can occupy it after this one dies.
            if (OccupiedCell != null)
            {
                OccupiedCell.Occupier = null;
            }
            base.Die();
        }
    }
}
