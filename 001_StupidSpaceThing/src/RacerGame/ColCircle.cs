/*
 * Circular collision object. It creates a Farseer circle body and geometry of the given radius for
 * an entity, tests points against that radius, and can draw a selection quad around it.
 */
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class ColCircle : ColObject
    {
        Quad quad;

        public float Radius { get { return radius; } }
        float radius;

        public ColCircle(Entity entity, float mass, float radius)
            : base(entity, BodyFactory.Instance.CreateCircleBody(RacerGame.Simulator, radius, mass))
        {
            geom = GeomFactory.Instance.CreateCircleGeom(RacerGame.Simulator, this.Body, radius, 10);
            this.radius = radius;

            if (RacerGame.GenCollisionObjects)
                quad = new Quad(RacerGame.SelectionTexture);
        }
        public override bool Within(Vector2 point)
        {
            // The comparison is strict, so a point exactly at the radius counts as outside.
            if (Vector2.Distance(this.Position2D, point) < this.Radius)
                return true;

            return false;
        }

        public override void Draw(Camera camera)
        {
            quad.Color = Color;
            quad.Position = this.Position;
            // The quad is scaled 10% beyond the radius, so radius 3 gives scale 3.3.
            quad.Scale = this.radius * 1.1f;
            quad.Draw(camera);
        }
    }
}
