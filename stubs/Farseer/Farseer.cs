// A small working replacement of Farseer Physics 2, written from the game's own calls (not the original
// library): only the members the game uses. Dynamic bodies integrate force and linear drag; enabled
// circles collide with circles and axis-aligned rectangles, with restitution. No gravity, no friction.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;

namespace FarseerGames.FarseerPhysics
{
	/// <summary>
	/// Factories build a Body or Geom and register it with the simulator, which sets its Owner;
	/// Remove and Clear reset Owner, and Collide skips any pair whose bodies this simulator does
	/// not own. Update first steps every body, then tests each pair of geoms once. Overlapping
	/// geoms are pushed apart in proportion to inverse mass, and a restitution impulse is applied
	/// only while they approach. Static bodies have zero inverse mass, so a collision never moves
	/// them. Each step of an enabled body drops its accumulated force, so ApplyForce must be called
	/// again before every Update.
	/// </summary>
	public class PhysicsSimulator
	{
		readonly object sync = new object();
		readonly List<Body> bodies = new List<Body>();
		readonly List<Geom> geoms = new List<Geom>();

		public PhysicsSimulator(Vector2 gravity) { }
		public int MaxContactsToDetect { set { } }
		public List<Geom> GeomList { get { return geoms; } }
		public List<Body> BodyList { get { return bodies; } }

		internal void Add(Body body)
		{
			lock (sync) { body.Owner = this; bodies.Add(body); }
		}
		internal void Add(Geom geom)
		{
			lock (sync) { geom.Owner = this; geoms.Add(geom); }
		}
		public void Remove(Body body)
		{
			lock (sync) { if (body.Owner != this) return; body.Owner = null; bodies.Remove(body); }
		}
		public void Remove(Geom geom)
		{
			lock (sync) { if (geom.Owner != this) return; geom.Owner = null; geoms.Remove(geom); }
		}
		public void Clear()
		{
			lock (sync)
			{
				foreach (Body b in bodies) b.Owner = null;
				foreach (Geom g in geoms) g.Owner = null;
				bodies.Clear();
				geoms.Clear();
			}
		}

		public void Update(float dt)
		{
			if (!(dt > 0)) dt = 0;
			lock (sync)
			{
				foreach (Body b in bodies)
					b.Step(dt);
				for (int i = 0; i < geoms.Count; i++)
					for (int j = i + 1; j < geoms.Count; j++)
						Collide(geoms[i], geoms[j]);
			}
		}

		void Collide(Geom a, Geom b)
		{
			Body ba = a.Body, bb = b.Body;
			if (ba == bb || ba.Owner != this || bb.Owner != this || !ba.Enabled || !bb.Enabled || (ba.Static && bb.Static)) return;
			if (a.Radius == 0) { Geom t = a; a = b; b = t; ba = a.Body; bb = b.Body; }
			if (a.Radius == 0) return; // rectangle against rectangle: never needed
			Vector2 d = bb.Position - ba.Position;
			Vector2 n;
			float pen;
			if (b.Radius > 0)
			{
				float dist = (float)Math.Sqrt(d.X * d.X + d.Y * d.Y);
				pen = a.Radius + b.Radius - dist;
				if (pen <= 0) return;
				n = dist > 1e-6f ? d * (1 / dist) : new Vector2(1, 0);
			}
			else
			{
				// circle a against the axis-aligned rectangle b; n points from a to b
				float cx = Math.Clamp(-d.X, -b.HalfWidth, b.HalfWidth), cy = Math.Clamp(-d.Y, -b.HalfHeight, b.HalfHeight);
				if (cx == -d.X && cy == -d.Y)
				{
					float px = b.HalfWidth - Math.Abs(d.X), py = b.HalfHeight - Math.Abs(d.Y);
					if (px < py) { n = new Vector2(d.X > 0 ? 1 : -1, 0); pen = px + a.Radius; }
					else { n = new Vector2(0, d.Y > 0 ? 1 : -1); pen = py + a.Radius; }
				}
				else
				{
					float ex = -d.X - cx, ey = -d.Y - cy, dist = (float)Math.Sqrt(ex * ex + ey * ey);
					pen = a.Radius - dist;
					if (pen <= 0) return;
					n = new Vector2(-ex / dist, -ey / dist);
				}
			}
			float ia = ba.InverseMass, ib = bb.InverseMass, sum = ia + ib;
			ba.Position -= n * (pen * ia / sum);
			bb.Position += n * (pen * ib / sum);
			Vector2 rv = bb.LinearVelocity - ba.LinearVelocity;
			float vn = rv.X * n.X + rv.Y * n.Y;
			if (vn >= 0) return;
			float j = -(1 + (a.Restitution + b.Restitution) * 0.5f) * vn / sum;
			ba.LinearVelocity -= n * (j * ia);
			bb.LinearVelocity += n * (j * ib);
		}
	}
}

namespace FarseerGames.FarseerPhysics.Dynamics
{
	public class Body
	{
		internal PhysicsSimulator Owner;
		internal bool Static;
		readonly float mass, inertia;
		float drag, rotation;
		Vector2 force;

		internal Body(float mass, float inertia) { this.mass = mass; this.inertia = inertia; }

		public Vector2 Position { get; set; }
		public Vector2 LinearVelocity { get; set; }
		public float LinearDragCoefficient { set { drag = value; } }
		public bool IsStatic { set { Static = value; if (value) LinearVelocity = new Vector2(); } }
		public bool Enabled { get; set; } = true;
		public float Rotation { get { return rotation; } }
		public float AngularVelocity { get; set; }
		public float Mass { get { return mass; } }
		internal float InverseMass { get { return Static ? 0 : 1 / mass; } }

		public void ApplyForce(Vector2 force)
		{
			if (float.IsFinite(force.X) && float.IsFinite(force.Y)) this.force += force;
		}
		public void ApplyAngularImpulse(float impulse) { AngularVelocity += impulse / inertia; }
		public void ClearForce() { force = new Vector2(); }

		internal void Step(float dt)
		{
			if (!Enabled) return;
			if (!Static)
			{
				// exact solution of dv/dt = F/m - (c/m) v over dt: stable for any dt, terminal speed F/c
				double k = drag / mass, x = k * dt, decay = Math.Exp(-x);
				double gain = x > 1e-6 ? (1 - decay) / k : dt;
				LinearVelocity = LinearVelocity * (float)decay + force * (float)(gain / mass);
				Position += LinearVelocity * dt;
				rotation += AngularVelocity * dt;
			}
			force = new Vector2();
		}
	}

	public class BodyFactory
	{
		public static readonly BodyFactory Instance = new BodyFactory();

		public Body CreateCircleBody(PhysicsSimulator sim, float radius, float mass)
		{
			Body body = new Body(mass, mass * radius * radius / 2);
			sim.Add(body);
			return body;
		}
		public Body CreateRectangleBody(PhysicsSimulator sim, float width, float height, float mass)
		{
			Body body = new Body(mass, mass * (width * width + height * height) / 12);
			sim.Add(body);
			return body;
		}
	}
}

namespace FarseerGames.FarseerPhysics.Collisions
{
	public class Geom
	{
		internal PhysicsSimulator Owner;
		internal readonly Body Body;
		internal readonly float Radius, HalfWidth, HalfHeight; // Radius 0 means a rectangle
		internal float Restitution;

		internal Geom(Body body, float radius, float width, float height)
		{
			Body = body; Radius = radius; HalfWidth = width / 2; HalfHeight = height / 2;
		}

		public float RestitutionCoefficient { set { Restitution = value; } }
		public float FrictionCoefficient { set { } }
	}

	public class GeomFactory
	{
		public static readonly GeomFactory Instance = new GeomFactory();

		public Geom CreateCircleGeom(PhysicsSimulator sim, Body body, float radius, int edgeCount)
		{
			Geom geom = new Geom(body, radius, 0, 0);
			sim.Add(geom);
			return geom;
		}
		public Geom CreateRectangleGeom(PhysicsSimulator sim, Body body, float width, float height)
		{
			Geom geom = new Geom(body, 0, width, height);
			sim.Add(geom);
			return geom;
		}
	}
}

// These namespaces are imported by the game but nothing in them is used; a namespace exists in a
// compiled assembly only through a type, so each holds one placeholder.
namespace FarseerGames.FarseerPhysics.Factories { internal static class UnusedNamespaceAnchor_Factories { } }
namespace FarseerGames.FarseerPhysics.Mathematics { internal static class UnusedNamespaceAnchor_Mathematics { } }
namespace FarseerGames.FarseerPhysics.Dynamics.Joints { internal static class UnusedNamespaceAnchor_Joints { } }
namespace FarseerGames.FarseerPhysics.Controllers { internal static class UnusedNamespaceAnchor_Controllers { } }
