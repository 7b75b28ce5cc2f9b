/*
 * Rectangular collision shape. The base constructor builds a rectangle body of the given size and
 * mass, and this constructor then adds a matching geom. Within tests whether a point lies inside
 * an axis-aligned box centred on the entity's position.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    class ColRect : ColObject
    {
        private Quad quad;
        public readonly float Width;
        public readonly float HalfWidth;
        public readonly float Height;
        public readonly float HalfHeight;

        public ColRect(Entity entity, float mass, float width, float height)
            : base(entity, BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width, height, mass))
        {
            this.geom = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, this.Body, width, height);

            // The quad exists only when Game1.GenCollisionObjects is set; Draw uses it.
            if (Game1.GenCollisionObjects)
                this.quad = new Quad(Game1.RectangleTexture);

            this.Width = width;
            this.HalfWidth = width / 2;
            this.Height = height;
            this.HalfHeight = height / 2;
        }

        public override bool Within(Vector2 point)
        {
            // The bounds are strict, so points on an edge count as outside: with width 4 and the
            // entity at X = 10, only 8 < X < 12 passes.
            if (point.X > this.entity.Position2D.X - this.HalfWidth && point.X < this.entity.Position2D.X + this.HalfWidth
                && point.Y > this.entity.Position2D.Y - this.HalfHeight && point.Y < this.entity.Position2D.Y + this.HalfHeight)
                return true;
            return false;
        }

        public override void Draw(Camera camera)
        {
            this.quad.Color = this.Color;
            this.quad.Position = this.Position;
            // The quad is scaled by HalfWidth alone; Height plays no part in drawing.
            this.quad.Scale = this.HalfWidth;
            this.quad.Draw(camera);
        }
    }
}
