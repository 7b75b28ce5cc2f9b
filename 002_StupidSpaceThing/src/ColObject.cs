/*
 * Pairs a game Entity with a Farseer physics Body and Geom and keeps their positions in step.
 * Reads of Position come from the entity. UpdateBodyPosition pushes the entity's position into the
 * body, and UpdateEntityPosition pulls the simulated body position back into the entity and
 * rebuilds its matrix. Subclasses supply the Geom, the point test and drawing, and Die removes
 * both the body and the geom from Game1.Simulator.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    abstract class ColObject
    {
        protected Entity entity;
        private Body body;
        /// <summary>
        /// Left null by this class; each subclass assigns it after the base constructor has run.
        /// </summary>
        protected Geom geom;

        public Geom Geom
        {
            get
            {
                return this.geom;
            }
        }
        public Body Body
        {
            get
            {
                return this.body;
            }
        }
        public Vector3 Position
        {
            get
            {
                return this.entity.Position;
            }
        }
        public Vector2 Position2D
        {
            get
            {
                return this.entity.Position2D;
            }
        }
        public Vector3 LinearVelocity
        {
            get
            {
                // The body's 2D Y becomes world Z and the vertical part is always 0, so a body
                // velocity of (3, 4) gives (3, 0, 4).
                return new Vector3(this.body.LinearVelocity.X, 0, this.body.LinearVelocity.Y);
            }
        }

        public Color Color = Color.Lime;

        public ColObject(Entity entity, Body body)
        {
            this.entity = entity;
            this.body = body;

            // Puts the new body where the entity already is, so the entity must not be null here.
            this.UpdateBodyPosition();
        }

        public bool Enabled
        {
            get
            {
                return this.body.Enabled;
            }
            set
            {
                this.body.Enabled = value;
            }
        }

        public void UpdateEntityPosition()
        {
            this.entity.Position2D = this.body.Position;
            this.entity.UpdatePositionMatrix();
        }
        public void UpdateBodyPosition()
        {
            this.body.Position = this.Position2D;
        }

        public abstract bool Within(Vector2 point);

        public virtual void Die()
        {
            Game1.Simulator.Remove(this.body);
            Game1.Simulator.Remove(this.geom);
        }

        public abstract void Draw(Camera camera);
    }
}
