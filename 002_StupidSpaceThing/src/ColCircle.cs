/*
 * Gives an entity a circular physics body and matching collision geometry, answers point-in-circle
 * hit tests, and draws a selection quad sized from the radius.
 */
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class ColCircle : ColObject
    {
        private Quad quad;

        private float radius;
        public float Radius { get { return radius; } }

        public ColCircle(Entity entity, float mass, float radius)
            : base(entity, BodyFactory.Instance.CreateCircleBody(Game1.Simulator, radius, mass))
        {
            this.geom = GeomFactory.Instance.CreateCircleGeom(Game1.Simulator, this.Body, radius, 10);
            
            this.radius = radius;
            // Draw reads quad, so drawing applies only to circles built while this flag was set.
            if (Game1.GenCollisionObjects)
            {
                quad = new Quad(Game1.SelectionTexture);
            }
        }

        public override bool Within(Vector2 point)
        {
            // Strict less-than puts a point exactly on the rim outside: with radius 2, a point at
            // distance 2 returns false.
            if (Vector2.Distance(this.Position2D, point) < this.Radius)
            {
                return true;
            }

            return false;
        }

        public override void Draw(Camera camera)
        {
            quad.Color = this.Color;
            quad.Position = this.Position;
            // Quad corners span -1 to 1, so scaling by radius times 1.1 draws a square slightly
            // wider than the circle.
            quad.Scale = radius * 1.1f;

            quad.Draw(camera);
        }
    }
}
