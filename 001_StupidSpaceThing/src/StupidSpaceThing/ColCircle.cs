/*
 * Wraps a Farseer physics body and geometry around a game Entity and keeps the two positions in
 * step: the physics plane's X and Y stand for the world's X and Z. The base constructor copies the
 * entity's 2D position onto the new body. UpdateEntityPosition copies the body's position back and
 * rebuilds the entity's matrix. ColCircle adds a round geometry, a strict point-in-circle test and
 * an optional debug quad.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FarseerGames.FarseerPhysics;

namespace StupidSpaceThing
{
	abstract class ColObject
	{
		protected Entity entity;
		FarseerGames.FarseerPhysics.Dynamics.Body body;
		protected FarseerGames.FarseerPhysics.Collisions.Geom geom;
		public abstract bool Within(Vector2 point);
		public abstract void Draw(Camera camera);

		public FarseerGames.FarseerPhysics.Collisions.Geom Geom { get { return geom; } }
		public FarseerGames.FarseerPhysics.Dynamics.Body Body { get { return body; } }
		public Vector3 Position { get { return entity.Position; } }
		public Vector2 Position2D { get { return entity.Position2D; } }
		public Vector3 LinearVelocity { get { return new Vector3(body.LinearVelocity.X, 0, body.LinearVelocity.Y); } }

		public Color Color = Color.Lime;
		public ColObject(Entity entity, FarseerGames.FarseerPhysics.Dynamics.Body body)
		{
			this.entity = entity;
			this.body = body;
			UpdateBodyPosition();

		}
		public bool Enabled { get { return body.Enabled; } set { body.Enabled = value; } }
		public void UpdateEntityPosition()
		{
			entity.Position2D = body.Position;
			entity.UpdatePositionMatrix();
		}
		public void UpdateBodyPosition()
		{
			body.Position = Position2D;
		}
		public virtual void Die()
		{
			Game1.Simulator.Remove(body);
			Game1.Simulator.Remove(geom);
		}
	}
	class ColCircle : ColObject
	{
		Quad quad;

		float radius;
		public float Radius { get { return radius; } }

		public ColCircle(Entity entity, float mass, float radius)
			: base(entity, FarseerGames.FarseerPhysics.Dynamics.BodyFactory.Instance.CreateCircleBody(Game1.Simulator, radius, mass))
		{
			// The geometry needs the finished body, so it is built here after the base constructor
			// rather than passed into it.
			geom = FarseerGames.FarseerPhysics.Collisions.GeomFactory.Instance.CreateCircleGeom(Game1.Simulator, Body, radius, 10);
			this.radius = radius;

			// Draw uses this quad, so it needs GenCollisionObjects to have been set when the
			// circle was constructed.
			if (Game1.GenCollisionObjects)
				quad = new Quad(Game1.SelectionTexture);
		}
		public override bool Within(Vector2 point)
		{
			// Points exactly one radius away count as outside.
			if (Vector2.Distance(Position2D, point) < Radius)
				return true;
			return false;
		}
		public override void Draw(Camera camera)
		{
			quad.Color = Color;
			quad.Position = Position;
			quad.Scale = radius * 1.1f;
			quad.Draw(camera);
		}
	}
}
