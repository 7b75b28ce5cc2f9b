/*
 * Runs the game's ships and buildings. FactionEntity wraps an Entity and links back to it. Each
 * update shrinks a dead entity and bombs the map at the entity's position when its collision body
 * is enabled. Unit adds steering, where a force can change direction only a little per call. Unit
 * also claims a map cell each update. Sunstar is a unit that spins, chases the nearest entity of
 * another faction and picks a new target after moving.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Mathematics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using StupidSpaceThing;
using Microsoft.Xna.Framework.Audio;

namespace RacerGame
{
    /// <summary>
    /// Base for anything owned by a faction; the map bombing in Update and the shrinking on death
    /// apply to every subclass that calls base.Update.
    /// </summary>
    internal abstract class FactionEntity
    {
        public Faction Faction;
        public static int _ProductionTime = 10000;
        public static int _ProductionCost = 1000;
        protected Entity entity;
        public Entity Entity { get { return entity; } }
        public virtual int ProductionTime { get { return _ProductionTime; } }
        public virtual int ProductionCost { get { return _ProductionCost; } }
        /// <summary>
        /// The physics body takes the X and Z of the 3D position as its 2D position, so both stay
        /// in step when an entity is moved by hand.
        /// </summary>
        public Vector3 Position { get { return entity.Position; } set { if (Collision) entity.ColObject.Body.Position = new Vector2(value.X, value.Z); entity.Position = value; } }
        public Vector2 Position2D { get { return entity.Position2D; } }
        /// <summary>
        /// Entity.Die alone is not enough; Dead becomes true only once Update has shrunk
        /// ScaleFactor to exactly zero, so dying entities stay visible while they shrink.
        /// </summary>
        public bool Dead { get { return entity.Dead && entity.ScaleFactor == 0; } }
        public bool Collision { get { return entity.ColObject != null; } }
        /// <summary>
        /// Holds only while ScaleFactor is exactly 1.
        /// </summary>
        public bool Built { get { return Entity.ScaleFactor == 1; } }
        public bool BodyEnabled { get { return entity.ColObject.Body.Enabled; } set { entity.ColObject.Body.Enabled = value; } }
        public FactionEntity Target;
        /// <summary>Adds a more dynamic to the collision stuff</summary>
        protected float massModifier = 1;
        public AudioEmitter AudioEmitter = new AudioEmitter();
        public bool Entered = true;


        /// <summary>
        /// Sets the back-link on the Entity so code holding only the Entity can reach this wrapper.
        /// </summary>
        public FactionEntity(Entity entity)
        {
            this.entity = entity;
            this.Entity.FactionEntity = this;
            AudioEmitter = new AudioEmitter();
            AudioEmitter.Position = entity.Position;
        }

        /// <summary>Retakes (if lost) ownership of the Entity and gives back position of the Entity</summary>
        public virtual void Enter()
        {
            this.Entered = true;
            if (Collision)
            {
                // Clearing leftover force first and then copying the entity's position into the
                // body keeps the body from starting at a stale place or with a stale push.
                this.Entity.ColObject.Body.ClearForce();
                this.Entity.ColObject.UpdateBodyPosition();
                BodyEnabled = true;
            }
        }

        public virtual void Update(RealGameTime gameTime)
        {
            if (entity.Dead)
            {
                // Shrinks by 0.05 per update, so a dead entity at scale 1 needs about 20 updates
                // to vanish.
                entity.ScaleFactor -= 0.05f;
            }
            if (Collision && BodyEnabled)
            {
                // Bomb strength grows with mass; for a body of mass 2 and massModifier 10 it is 2
                // * 10 / 20 = 1.
                RacerGame.CurMap.Bomb(Position2D, entity.ColObject.Body.Mass * massModifier / 20);
            }
        }
    }

    internal abstract class Unit : FactionEntity
    {
        protected float turnSpeed = 0.01f;
        protected Vector2 lastForce = new Vector2(0, -1);

        public Unit(FlyingEntity entity)
            : base(entity)
        {
        }

        /// <summary>
        /// With ignoreDirection false, each component of the unit direction may differ from the
        /// previous direction by at most turnSpeed. For example, with lastForce (0,-1) and force
        /// (5,0), the direction is clamped to (0.01,-0.99) and then scaled by 5. The result is not
        /// renormalized.
        /// </summary>
        public virtual void ApplyForce(Vector2 force, bool ignoreDirection)
        {
            if (ignoreDirection)
            {
                ((FlyingEntity)entity).ApplyForce(force);
                return;
            }
            float l = force.Length();
            // A zero force has no direction, so nothing is applied and lastForce stays as it was.
            if (l == 0) return;
            Vector2 normalizedForce = Vector2.Normalize(force);
            normalizedForce = new Vector2(MathHelper.Clamp(normalizedForce.X, lastForce.X - turnSpeed, lastForce.X + turnSpeed),
                MathHelper.Clamp(normalizedForce.Y, lastForce.Y - turnSpeed, lastForce.Y + turnSpeed));
            ((FlyingEntity)entity).ApplyForce(normalizedForce * l);
            // The clamped direction is stored, so the next call turns further from where this one
            // ended.
            lastForce = normalizedForce;
        }

        public void ApplyForce(Vector2 destination, float force)
        {
            Vector2 f = destination - Position2D;
            // At the destination there is no direction, and no force is applied.
            if (f != Vector2.Zero)
                f.Normalize();
            // Goes through the turn-limited overload, so the push can lag behind the true heading.
            ApplyForce(f * force, false);
        }

        public override void Update(RealGameTime gameTime)
        {
            if (Collision && !Entity.Dead)
            {
                // Releases the previously occupied cell before occupying a new one, so a unit
                // holds at most the cell it now stands in.
                if (((FlyingEntity)entity).OccupiedCell != null) ((FlyingEntity)entity).OccupiedCell.Occupier = null;
                ((FlyingEntity)entity).OccupiedCell = RacerGame.CurMap.Occupy(this);
            }
            ((FlyingEntity)entity).Update(gameTime);
            AudioEmitter.Position = Position;
            if (Collision) AudioEmitter.Velocity = Entity.ColObject.LinearVelocity;
            base.Update(gameTime);
        }
    }

    // -------------------------------------------
    // - UNIT BUILDINGS - UNIT BUILDINGS - UNIT BUILDINGS BEGIN -
    // -------------------------------------------

    internal class Sunstar : Unit
    {
        public static int _ProductionCost = 1000;
        public static int _ProductionTime = 4000;
        /// <summary>
        /// These return Sunstar's own static fields, which hide the base class fields of the same
        /// names.
        /// </summary>
        public override int ProductionTime { get { return _ProductionTime; } }
        public override int ProductionCost { get { return _ProductionCost; } }

        public Sunstar(Vector3 position)
            : base(new SunstarEntity(position))
        {
            // Makes a Sunstar's map bombing ten times as strong as that of an equally heavy body
            // with modifier 1.
            this.massModifier = 10;
        }

        public override void Update(RealGameTime gameTime)
        {
            if (Entered)
            {
                if (Target != null)
                {
                    // Spins the body with an impulse of 1 per update, and dividing by 1.04 damps
                    // the spin so it levels off. The body's rotation then becomes the model's yaw.
                    this.Entity.ColObject.Body.ApplyAngularImpulse(1);
                    Entity.ColObject.Body.AngularVelocity /= 1.04f;
                    this.Entity.Rotation = Quaternion.CreateFromYawPitchRoll(Entity.ColObject.Body.Rotation, 0, 0);
                    Entity.UpdateRotationMatrix();
                    // Pushes toward the target with force 100, limited by the turn rate. The body
                    // position is then copied back to the entity.
                    ApplyForce(Vector2.Normalize(Target.Position2D - Position2D) * 100, false);
                    Entity.ColObject.UpdateEntityPosition();
                }
                FactionEntity closest = null;
                float closestDistance = Single.MaxValue;
                foreach (Faction otherFaction in Faction.Factions)
                {
                    if (otherFaction != this.Faction && otherFaction != Faction.None)
                    {
                        foreach (FactionEntity otherEntity in otherFaction.FactionEntities)
                        {
                            float d = Vector3.Distance(Position, otherEntity.Position);
                            // The closest entity of any other real faction becomes the target; closest
                            // stays null if there are none.
                            if (closest == null || d < closestDistance)
                            {
                                closest = otherEntity;
                                closestDistance = d;
                            }
                        }
                    }
                }
                // The target chosen here is first chased in the next update.
                Target = closest;
            }
            base.Update(gameTime);
        }
    }

    // -------------------------------------------
    // - UNIT BUILDINGS - UNIT BUILDINGS - UNIT BUILDINGS END -
    // -------------------------------------------
}
