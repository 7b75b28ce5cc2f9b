/*
 * Flying faction entity that steers by forces under a limited turn rate. Each update moves its
 * map-cell claim to where it now is, then updates the flying entity, its audio emitter and the
 * base behavior. The constructor takes a FlyingEntity, which is what the casts expect.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
	abstract class Unit : FactionEntity
	{
		/// <summary>
		/// Largest change allowed in each direction component per ApplyForce call.
		/// </summary>
		protected float turnSpeed = 0.01f;
		protected Vector2 lastForce = new Vector2(0, -1);

		public Unit(FlyingEntity entity) : base(entity) { }

		/// <summary>
		/// The entity moves in the direction of the force with the eingine power of the force 
		/// </summary>
		public void ApplyForce(Vector2 force, bool ignoreDirection)
		{
			// This path skips the turn limit and leaves lastForce unchanged.
			if (ignoreDirection)
			{
				(entity as FlyingEntity).ApplyForce(force);
				return;
			}
		
			float speed = force.Length();
			if (speed == 0)
				return;

			// Example: lastForce (0, -1) and desired (1, 0) clamp to (0.01, -0.99); the result is
			// not renormalized before scaling by speed.
			Vector2 direction = Vector2.Normalize(force);
			direction = new Vector2(
				MathHelper.Clamp(direction.X, lastForce.X - turnSpeed, lastForce.X + turnSpeed),
				MathHelper.Clamp(direction.Y, lastForce.Y - turnSpeed, lastForce.Y + turnSpeed));

			(entity as FlyingEntity).ApplyForce(direction * speed);
			lastForce = direction;
		}

		/// <summary>
		/// performs a move towards the destination with the parameterized speed
		/// </summary>
		/// <param name="destination"></param>
		/// <param name="force"></param>
		public void ApplyForce(Vector2 destination, float force)
		{
			// Returns at the destination, since there is no direction to normalize.
			Vector2 direction = destination - Position2D;
			if (direction == Vector2.Zero)
				return;
			direction.Normalize();
			ApplyForce(direction * force, false);
		}

		public void SetLastForce(Vector2 force)
		{
			lastForce = force;
		}

		public override void Update(RealGameTime gameTime)
		{
			if (Collision && !Entity.Dead)
			{
				// A living, collidable unit releases its old cell before claiming the current one.
				if ((entity as FlyingEntity).OccupiedCell != null)
					(entity as FlyingEntity).OccupiedCell.Occupier = null;
				(entity as FlyingEntity).OccupiedCell = Game1.CurMap.Occupy(this);
			}
			(entity as FlyingEntity).Update(gameTime);

			AudioEmitter.Position = Position;
			if (Collision)
				AudioEmitter.Velocity = Entity.ColObject.LinearVelocity;

			// Runs last, so shrinking and the map bomb use the updated position.
			base.Update(gameTime);
		}

	}
}
