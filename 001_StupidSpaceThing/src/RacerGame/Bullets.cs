/*
 * Keeps every live projectile in shared static lists, moves and fades them each frame, tests some
 * of them against entity collision shapes, and draws them as additive point sprites. Fire queues a
 * bullet whose direction is already jittered. Update marks each bullet dead LifeSpan milliseconds
 * after firing, lets it fade to zero intensity and then unlinks it from both lists. HitTest stops
 * a bullet at its first hit. Both Init overloads must run before Draw, which reads the device, the
 * effect and the cached parameters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using StupidSpaceThing;

namespace RacerGame
{
    static class Bullets
    {
        static GraphicsDevice device;
        static Effect effect;
        /// <summary>
        /// These are cached in the second Init so Draw can set the camera matrices without a name
        /// lookup each frame.
        /// </summary>
        static EffectParameter worldParameter, viewParameter, projectionParameter;
        public static void Init(GraphicsDevice _device)
        {
            device = _device;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);
        }
        /// <summary>
        /// The sprite texture is bound once here and stays set for every later Draw.
        /// </summary>
        public static void Init(Effect _effect, Texture2D texture)
        {
            effect = _effect;
            worldParameter = _effect.Parameters["World"];
            viewParameter = _effect.Parameters["View"];
            projectionParameter = _effect.Parameters["Projection"];
            effect.Parameters["SpriteTexture"].SetValue(texture);
        }

        static VertexDeclaration vertexDeclaration;

        /// <summary>
        /// Holds every bullet. bulletsHitTest holds only those built with HitTest true, and Fire
        /// and Remove keep the two lists in step.
        /// </summary>
        static LinkedList<Bullet> bullets = new LinkedList<Bullet>();
        static LinkedList<Bullet> bulletsHitTest = new LinkedList<Bullet>();

        public static Vector3 FirePredict(RealGameTime gameTime, FactionEntity owner, FactionEntity target)
        {
            if (target.Entity.ColObject == null)
            {
                Vector2 direction = Vector2.Normalize(target.Position2D - owner.Position2D);
                return new Vector3(direction.X, 0, direction.Y);
            }

            // Solves |D + V t|² = (speed·t)² for the interception time t. This gives a t² + b t +
            // c = 0 with a = |V|² − speed², b = 2 D·V and c = |D|², where V is the target velocity
            // scaled by 0.02.
            float speed = Bullet.Speed;
            Vector2 targetPosition = target.Position2D;
            Vector2 ownerPosition = owner.Position2D;
            Vector2 D = targetPosition - ownerPosition;
            float a = -(speed * speed);
            float b = 0;
            float c = 0;

            float targetVx = target.Entity.ColObject.Body.LinearVelocity.X * 0.02f;
            float targetVy = target.Entity.ColObject.Body.LinearVelocity.Y * 0.02f;
            a += targetVx * targetVx;
            a += targetVy * targetVy;

            b += D.X * targetVx;
            b += D.Y * targetVy;

            c += D.X * D.X;
            c += D.Y * D.Y;

            b *= 2;

            // Worked example: a stationary target 10 units away gives a = −1, b = 0 and c = 100,
            // so t = (0 − √400)/(−2) = 10 and the aim point is the target itself. When a < 0 (the
            // target is slower than the bullet), this root is the positive one.
            float time = (float)(-b - Math.Sqrt((b*b)-(4*a*c))) / (2 * a);
            var finalPosition = new Vector2(targetPosition.X + targetVx*time, targetPosition.Y + targetVy*time);
            // Only the angle to the predicted point is kept, so the result's length is Speed
            // whatever the distance.
            float finalAngle = (float)Math.Atan2(finalPosition.Y - ownerPosition.Y, finalPosition.X - ownerPosition.X);
            float x = (float)Math.Cos(finalAngle) * speed;
            float y = (float)Math.Sin(finalAngle) * speed;

            // Returns a unit direction on the ground plane, not a position; the early return above
            // aims straight at a target that has no velocity to lead.
            return new Vector3(x, 0, y);
        }

        public static void Fire(Color color, FactionEntity owner, Vector3 direction, float yModifier, RealGameTime gameTime)
        {
            Fire(new Bullet(color, owner, direction, yModifier, gameTime, true));
        }
        /// <summary>
        /// Aims at the target's current 3D position, height difference included, with no lead. The
        /// Bullet constructor normalizes the difference.
        /// </summary>
        public static void Fire(Color color, FactionEntity owner, FactionEntity target, float yModifier, RealGameTime gameTime)
        {
            Fire(new Bullet(color, owner, target.Position-owner.Position, yModifier, gameTime, true));
        }
        /// <summary>
        /// A bullet with HitTest false is only moved and drawn, never collided.
        /// </summary>
        public static void Fire(Bullet bullet)
        {
            bullets.AddLast(bullet);
            if (bullet.HitTest == true)
            {
                bulletsHitTest.AddLast(bullet);
            }
        }
        public static void Remove(Bullet bullet)
        {
            bullets.Remove(bullet);
            if (bullet.HitTest == true)
            {
                bulletsHitTest.Remove(bullet);
            }
        }
        /// <summary>
        /// For each bullet that is still visible, scans the entities in list order. It stops at the
        /// first live entity other than the owner whose collision shape contains the bullet's
        /// ground position.
        /// </summary>
        public static void HitTest(LinkedList<FactionEntity> entities)
        {
            ColObject entityColObject;
            foreach (var bullet in bulletsHitTest)
            {
                if (bullet.Intensity != 0)
                {
                    foreach (var entity in entities)
                    {
                        if (entity != bullet.Owner && entity.Entity.Dead == false)
                        {
                            entityColObject = entity.Entity.ColObject;
                            if (entityColObject != null)
                            {
                                if (entityColObject.Within(bullet.Position2D) == true)
                                {
                                    // Any Unit that is hit is pushed along the bullet's flight
                                    // direction, whether friend or foe.
                                    if(entity is Unit){ (entity as Unit).ApplyForce(bullet.Direction2D * 200, true); }
                                    bullet.Die();
                                    // Zeroing Intensity here, instead of letting Die start a fade,
                                    // removes the bullet on the next Update and keeps it out of
                                    // later HitTest passes.
                                    bullet.Intensity = 0;
                                    // A same-faction hit still stops the bullet and pushes the
                                    // entity but deals no damage. A foe takes 15 damage and
                                    // becomes the shooter's target.
                                    if (entity.Faction != bullet.Owner.Faction)
                                    {
                                        entity.Entity.ApplyDamage(15, bullet.Owner);
                                        bullet.Owner.Target = entity;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        public static void Update(RealGameTime gameTime)
        {
            var current = bullets.First;
            while (current != null)
            {
                // Expiry example: a bullet fired at 1000 ms is marked dead once the clock passes
                // 1400 ms, then fades over 20 more updates at 0.05 each.
                if (gameTime.TotalRealGameTime.TotalMilliseconds - Bullet.LifeSpan > current.Value.Fired)
                {
                    current.Value.Die();
                }
                if (current.Value.Intensity == 0)
                {
                    // Next is read before Remove unlinks the node, so the walk continues past the
                    // removed bullet.
                    var next = current.Next;
                    Remove(current.Value);
                    current = next;
                }
                else
                {
                    current.Value.Update(gameTime);
                    current = current.Next;
                }
            }
        }
        public static void Draw(Camera camera)
        {
            if (bullets.Count == 0) { return; }

            viewParameter.SetValue(camera.View);
            projectionParameter.SetValue(camera.Projection);

            worldParameter.SetValue(Matrix.Identity);

            device.VertexDeclaration = vertexDeclaration;

            // Additive blending with depth writes off lets overlapping bullets brighten each other
            // without hiding one another. The block after drawing turns depth writes back on and
            // resets the blend factors.
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSize = 8;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.DepthBufferWriteEnable = false;

            VertexPositionColor[] vertices = new VertexPositionColor[bullets.Count*5];
            int start = 0;
            foreach (var bullet in bullets)
            {
                Vector4 colorVector = bullet.Color.ToVector4();
                // Alpha comes from Intensity, so a fading bullet dims toward invisible.
                colorVector.W = bullet.Intensity;
                Color color = new Color(colorVector);
                // Each bullet is drawn as three points: half a unit ahead along its direction,
                // half a unit behind, and at its centre, which forms a short streak.
                vertices[start].Position = bullet.Position + 0.5f * bullet.Direction;
                vertices[start].Color = color;
                vertices[start+1].Position = bullet.Position - 0.5f * bullet.Direction;
                vertices[start + 1].Color = color;
                vertices[start+2].Position = bullet.Position;
                vertices[start + 2].Color = color;
                start += 3;
            }

            effect.Begin();
            foreach (EffectPass effectPass in effect.CurrentTechnique.Passes)
            {
                effectPass.Begin();
                device.DrawUserPrimitives(PrimitiveType.PointList, vertices, 0, vertices.Length);
                effectPass.End();
            }
            effect.End();

            device.RenderState.PointSpriteEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }
    }

    class Bullet
    {
        /// <summary>
        /// Distance moved along Direction on each Update call.
        /// </summary>
        public const float Speed = 1f;
        /// <summary>
        /// Milliseconds of real game time after Fired before Bullets.Update marks the bullet dead.
        /// </summary>
        public const int LifeSpan = 400;
        /// <summary>
        /// Each jitter component is drawn from [−0.05, 0.05).
        /// </summary>
        const float jitter = 0.1f;

        public readonly Color Color;
        public readonly FactionEntity Owner;
        public readonly Vector3 Direction;
        private Vector3 position;
        public readonly double Fired;
        public readonly Matrix RotationMatrix;
        bool dead = false;
        public readonly bool HitTest;
        static float halfJitter;

        private Vector3 linearVelocity = Vector3.Zero;

        public Vector2 Direction2D { get { return new Vector2(Direction.X, Direction.Z); } }
        public Vector3 Position { get { return position; } }
        public Vector2 Position2D { get { return new Vector2(position.X, position.Z); } }
        public bool Dead { get { return dead; } }

        public Bullet(Color color, FactionEntity owner, Vector3 direction, float yModifier, RealGameTime gameTime, bool hitTest) :
            this(color, owner, direction, new Vector3(0, yModifier, 0), gameTime, hitTest)
        { }

        /// <summary>
        /// Stays at 1 while the bullet flies and falls by 0.05 per Update once it is dead. At 0,
        /// Bullets removes it and HitTest skips it.
        /// </summary>
        public float Intensity = 1;

        public Bullet(Color color, FactionEntity owner, Vector3 direction, Vector3 positionModifier, RealGameTime gameTime, bool hitTest)
        {
            // The shooter's planar velocity, scaled by 0.016, is added on every step, so bullets
            // inherit the owner's motion.
            if (owner.Collision)
            {
                linearVelocity = new Vector3(owner.Entity.ColObject.LinearVelocity.X, 0, owner.Entity.ColObject.LinearVelocity.Z) * 0.016f;
            }

            Color = color;
            Owner = owner;
            Direction = direction;
            // Normalizing before and after adding jitter keeps the spread the same for any input
            // length and leaves Direction at unit length.
            Direction.Normalize();
            Direction += Jitter();
            Direction.Normalize();
            // Yaw about the Y axis, taken from the ground-plane heading.
            RotationMatrix = Matrix.CreateRotationY((float)Math.Atan2(Direction.X, Direction.Z));
            position = owner.Position + positionModifier;
            Fired = gameTime.TotalRealGameTime.TotalMilliseconds;
            HitTest = hitTest;
        }

        static Bullet() { halfJitter = jitter / 2; }
        private Vector3 Jitter()
        {
            return new Vector3((float)RacerGame.Random.NextDouble() * jitter - halfJitter,
                               (float)RacerGame.Random.NextDouble() * jitter - halfJitter,
                               (float)RacerGame.Random.NextDouble() * jitter - halfJitter);
        }

        public void Update(RealGameTime gameTime)
        {
            // Movement continues while the bullet fades after dying.
            position += Direction * Speed + linearVelocity;

            if (Dead == true)
            {
                Intensity -= 0.05f;
                if (Intensity < 0)
                {
                    Intensity = 0;
                }
            }
        }

        public void Die()
        {
            dead = true;
        }
    }
}
