/*
 * A unit costing 1000 credits and 4000 ms that, once Entered, chases the nearest entity of any
 * other faction. Each Update it spins, pushes toward its current target with force 100 and syncs
 * the entity position to the body. It then picks a new target by scanning every faction other than
 * its own and Faction.None. The target chosen in one Update therefore steers the next one.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace StupidSpaceThing
{
    class Sunstar : Unit
    {
        public static int _ProductionCost = 1000;
        public static int _ProductionTime = 4000;

        public override int ProductionTime { get { return _ProductionTime; } }
        public override int ProductionCost { get { return _ProductionCost; } }
        
        public Sunstar(Vector3 position)
            : base(new SunstarEntity(position))
        {
            massModifier = 10;
        }

        public override void Update(RealGameTime gameTime)
        {
            if (Entered)
            {
                // There is no push until a target has been found in an earlier Update.
                if (Target != null)
                {
                    Entity.ColObject.Body.ApplyAngularImpulse(1f);
                    Entity.ColObject.Body.AngularVelocity /= 1.04f;
                    Entity.Rotation = Quaternion.CreateFromYawPitchRoll(Entity.ColObject.Body.Rotation, 0, 0);
                    Entity.UpdateRotationMatrix();
                    // The direction is the normalised 2D offset, so the force is 100 at any
                    // distance.
                    ApplyForce(Vector2.Normalize(Target.Position2D - Position2D) * 100f, false);
                    Entity.ColObject.UpdateEntityPosition();
                }

                FactionEntity closest = null;
                float closestDist = float.MaxValue;
                float dist;
                foreach (Faction faction in Faction.Factions)
                {
                    if (faction != Faction && faction != Faction.None)
                    {
                        foreach (FactionEntity entity in faction.FactionEntities)
                        {
                            // Nearest is measured by 3D distance. If no other faction has
                            // entities, Target becomes null and pushing stops.
                            dist = Vector3.Distance(Position, entity.Position);
                            if (closest == null || dist < closestDist)
                            {
                                closest = entity;
                                closestDist = dist;
                            }
                        }
                    }
                }
                Target = closest;
            }
           
            base.Update(gameTime);

        }
       
    }
}
