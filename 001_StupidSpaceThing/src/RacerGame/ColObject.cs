/*
 * Base for collision shapes that tie an entity to a Farseer body and geometry in
 * RacerGame.Simulator. The constructor copies the entity's 2D position into the body.
 * UpdateEntityPosition copies the body's position back and rebuilds the entity's matrix.
 * Subclasses must assign geom in their own constructor, and Die removes both body and geometry
 * from the simulator.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace RacerGame
{
    abstract class ColObject
    {
        protected Entity entity;
        Body body;
        protected Geom geom;

        public Geom Geom { get { return geom; } }
        public Body Body { get { return body; } }
        public Vector3 Position { get { return entity.Position; } }
        public Vector2 Position2D { get { return entity.Position2D; } }
        /// <summary>
        /// Physics runs in a 2D plane whose Y maps to world Z, and world Y is set to 0.
        /// </summary>
        public Vector3 LinearVelocity { get { return new Vector3(body.LinearVelocity.X, 0, body.LinearVelocity.Y); } }

        public Color Color = Color.Lime;
        public ColObject(Entity entity, Body body)
        {
            this.entity = entity;
            this.body = body;
            this.UpdateBodyPosition();
        }
        public abstract bool Within(Vector2 point);
        public bool Enabled
        {
            get { return body.Enabled; }
            set { body.Enabled = value; }
        }
        public void UpdateEntityPosition()
        {
            entity.Position2D = body.Position;
            entity.UpdatePositionMatrix();
        }
        public void UpdateBodyPosition()
        {
            body.Position = this.Position2D;
        }
        public abstract void Draw(Camera camera);
        public virtual void Die()
        {
            RacerGame.Simulator.Remove(body);
            RacerGame.Simulator.Remove(geom);
        }
    }
}
