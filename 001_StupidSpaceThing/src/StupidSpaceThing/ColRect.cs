/*
 * Collision shape for an entity, made of a Farseer rectangle body and geometry created in
 * Game1.Simulator with the given width, height and mass. The geometry is attached to the body that
 * the base constructor stores. Within tests a 2D point against the box, and Draw renders an
 * optional debug quad.
 */
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;

namespace StupidSpaceThing
{
    class ColRect : ColObject
    {
        Quad quad = null;

        public readonly float Width;
        public readonly float HalfWidth;

        public readonly float Height;
        public readonly float HalfHeight;

        public ColRect(Entity entity, float mass, float width, float height)
            : base(entity, BodyFactory.Instance.CreateRectangleBody(Game1.Simulator, width, height, mass))
        {
            geom = GeomFactory.Instance.CreateRectangleGeom(Game1.Simulator, Body, width, height);
            // The debug quad is built here only if Game1.GenCollisionObjects is set when the shape
            // is constructed; Draw uses it.
            if (Game1.GenCollisionObjects)
            {
                quad = new Quad(Game1.RectangleTexture);
            }

            Width = width;
            HalfWidth = width / 2;

            Height = height;
            HalfHeight = height / 2;
        }

        public override bool Within(Vector2 point)
        {
            // The box is centred on the entity's 2D position and ignores body rotation. The bounds
            // are exclusive, so with height 6 at Y 0, only -3 < Y < 3 is inside.
            if (point.X > entity.Position2D.X - HalfWidth && point.X < entity.Position2D.X + HalfWidth &&
                point.Y > entity.Position2D.Y - HalfHeight && point.Y < entity.Position2D.Y + HalfHeight)
            {
                return true;
            }
            else return false;
        }

        public override void Draw(Camera camera)
        {
            quad.Color = Color;
            quad.Position = Position;
            quad.Scale = HalfWidth;

            quad.Draw(camera);
        }
    }
}
