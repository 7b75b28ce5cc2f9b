/*
 * Base for game objects owned by a faction; it wraps an Entity and links back to itself through
 * Entity.FactionEntity. Writing Position updates the entity and, when there is a collision object,
 * its physics body too, mapping world X and Z onto the body's 2D X and Y. Each update shrinks a
 * dead entity's scale by 0.05 and, while the body is enabled, bombs the current map at the
 * object's position. Dead turns true only when the entity is dead and its scale equals exactly 0.
 */
using Microsoft.Xna.Framework;

namespace StupidSpaceThing
{
    abstract class FactionEntity
    {
        public Faction Faction;

        protected Entity entity;
        public Entity Entity
        {
            get
            {
                return this.entity;
            }
        }
        public Vector3 Position
        {
            get
            {
                return this.entity.Position;
            }
            set
            {
                if (this.Collision)
                    this.entity.ColObject.Body.Position = new Vector2(value.X, value.Z);
                this.entity.Position = value;
            }
        }
        public Vector2 Position2D
        {
            get
            {
                return this.entity.Position2D;
            }
        }
        public bool Dead
        {
            get
            {
                return this.entity.Dead && this.entity.ScaleFactor == 0f;
            }
        }
        public bool Collision
        {
            get
            {
                return this.entity.ColObject != null;
            }
        }
        protected float massModifier = 1f;
        /// <summary>
        /// This needs a collision object: with none, the access throws a NullReferenceException.
        /// </summary>
        public bool BodyEnabled
        {
            get
            {
                return this.entity.ColObject.Body.Enabled;
            }
            set
            {
                this.entity.ColObject.Body.Enabled = value;
            }
        }

        public bool Entered = true;

        public FactionEntity Target = null;

        public FactionEntity(Entity entity)
        {
            this.entity = entity;

            this.Entity.FactionEntity = this;
        }

        /// <summary>
        /// Clears any leftover force and moves the body to the entity's current position before
        /// enabling it, so the body resumes from where the entity is.
        /// </summary>
        public virtual void Enter()
        {
            this.Entered = true;
            if (this.Collision)
            {
                this.Entity.ColObject.Body.ClearForce();
                this.Entity.ColObject.UpdateBodyPosition();
                this.BodyEnabled = true;
            }
        }

        public static int _ProductionTime = 10000;
        public virtual int ProductionTime
        {
            get
            {
                return FactionEntity._ProductionTime;
            }
        }
        public static int _ProductionCost = 1000;
        public virtual int ProductionCost
        {
            get
            {
                return FactionEntity._ProductionCost;
            }
        }
        public bool Built
        {
            get
            {
                return this.Entity.ScaleFactor == 1f;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            if (this.entity.Dead)
                this.entity.ScaleFactor -= 0.05f;
            if (this.Collision && this.BodyEnabled)
                Game1.CurMap.Bomb(this.Position2D, this.entity.ColObject.Body.Mass * this.massModifier / 20f);
        }
    }
}
