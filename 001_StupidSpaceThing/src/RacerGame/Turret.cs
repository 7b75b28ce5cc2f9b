/*
 * A stationary defensive structure that becomes active once its entity reaches full scale. It aims
 * at a predicted firing direction, turning at a limited rate, and fires when its previous aim is
 * close enough to that direction. The target is re-chosen after aiming on every active update, so
 * each aim uses the previous update's choice. An update counter spaces out the volleys.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using StupidSpaceThing;

namespace RacerGame
{
    class Turret : Structure
    {
        public static int _ProductionTime = 10000;
        public override int ProductionTime
        {
            get
            {
                return _ProductionTime;
            }
        }

        private const int cooldownTime = 20;
        int lastShot;

        public override int ProductionCost
        {
            get
            {
                return _ProductionCost;
            }
        }
        public static int _ProductionCost = 2000;

        protected float turnSpeed = 0.01f;

        private float shootWithin = 0.3f;

        /// <summary>
        /// The starting aim is (0,−1), toward −Z in the XZ plane.
        /// </summary>
        protected Vector2 lastForce = new Vector2(0f, -1f);

        public Turret(Vector3 position)
            : base(new TurretEntity(position))
        { }

        public override void Update(RealGameTime gameTime)
        {
            // Only the base update runs until ScaleFactor is exactly 1.
            if (Entity.ScaleFactor == 1)
            {
                if (Target != null)
                {
                    if (Target.Dead)
                    {
                        Target = null;
                    }
                    else
                    {
                        // Only X and Z of the returned vector are used, as a flat aim direction.
                        Vector3 newPos = Bullets.FirePredict(gameTime, this, Target);

                        // smooth turning
                        Vector2 newForce = new Vector2(newPos.X, newPos.Z);
                        newForce.Normalize();
                        // Each component may move at most turnSpeed (0.01) from lastForce per
                        // update. Turning from (0,−1) to (1,0) therefore takes about 100 updates.
                        // The clamped result is not renormalized before it becomes the firing
                        // direction.
                        Vector2 force = new Vector2(MathHelper.Clamp(newForce.X, lastForce.X - turnSpeed, lastForce.X + turnSpeed), MathHelper.Clamp(newForce.Y, lastForce.Y - turnSpeed, lastForce.Y + turnSpeed));
                        Vector3 direction = new Vector3(force.X, 0, force.Y);
                        newPos = Position + direction;

                        Entity.RotateTowards(newPos);

                        // Shoot when lined up
                        if (lastShot == 0)
                        {
                            if (Vector3.Distance(Target.Position, Position) < 45f)
                            {
                                // The alignment test does not change inside the loop, so all eight
                                // bullets fire or none do. lastShot rises once per bullet, to 8
                                // for a full volley, and then counts up to 21 before resetting to
                                // 0.
                                for (int i = 0; i < 8; i++)
                                {
                                    Vector2 difference = lastForce - newForce;
                                    if (Math.Abs(difference.X) < shootWithin && Math.Abs(difference.Y) < shootWithin)
                                    {
                                        RacerGame.PlayCue("explode", RacerGame.Listener, AudioEmitter);
                                        Bullets.Fire(Faction.Color, this, direction, 1.4f, gameTime);
                                        lastShot++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            lastShot++;
                            if (lastShot > cooldownTime)
                                lastShot = 0;
                        }
                        // The next update's turn is limited relative to this clamped aim.
                        lastForce = force;
                    }
                }
                // Re-chosen on every active update, so a closer enemy takes over even while the
                // old target is alive.
                Target = acquireTarget();
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Returns the nearest entity of another faction, leaving out Faction.None structures, or
        /// null if there is none; on equal distances the first one found is kept.
        /// </summary>
        private FactionEntity acquireTarget()
        {
            FactionEntity minTarget = null;
            float minDistance = float.MaxValue;
            foreach (Faction faction in Faction.Factions)
            {
                if (faction != Faction)
                    foreach (FactionEntity otherEntity in faction.FactionEntities)
                    {
                        if (faction != Faction.None || !(otherEntity is Structure))
                        {
                            float dist = Vector3.Distance(Position, otherEntity.Position);
                            if (minTarget == null || dist < minDistance)
                            {
                                minTarget = otherEntity;
                                minDistance = dist;
                            }
                        }
                    }
            }
            return minTarget;
        }
    }
}
