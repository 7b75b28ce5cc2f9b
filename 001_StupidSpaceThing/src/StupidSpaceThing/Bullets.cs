using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;

namespace StupidSpaceThing
{
    /// <summary>
    /// Pooled bullet store. Live bullets sit in one list drawn and updated on the game thread, and
    /// a second list is hit-tested on a background thread that locks on World and on the thread
    /// object.
    /// </summary>
    static class Bullets
    {
        public static int BulletCount
        {
            get { return bullets.Count; }
        }
        public static int BulletPool
        {
            get { return bulletPool.Count; }
        }
        /// <summary>
        /// Held by the hit-test thread for each pass and by the game thread while it updates or
        /// draws a game, so hits (damage, deaths, pushes, targets) never land in the middle of a
        /// frame.
        /// </summary>
        public static readonly object World = new object();
        /// <summary>
        /// Ends the hit-test thread and waits for it, unless the caller holds World: the thread is
        /// then in no pass and ends once it gets World. Fire, Remove and HitTest do nothing while
        /// no thread exists.
        /// </summary>
        public static void Stop()
        {
            Thread old = thread;
            thread = null;
            if (old != null && !Monitor.IsEntered(World))
                old.Join();
        }
        public static void Init(GraphicsDevice _device)
        {
            device = _device;
            // The pool is built only on the first Init, so a repeated Init keeps the bullets
            // already pooled but starts a new hit-test thread.
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);
            if (bulletPool == null)
            {
                bulletPool = new Stack<Bullet>();
                expandPool(1000);
            }
            Stop();
            thread = new Thread(new ThreadStart(hitTest));
            thread.Start();
        }
        public static void Init(Effect _effect, Texture2D texture)
        {
            effect = _effect;
            worldParameter = _effect.Parameters["World"];
            viewParameter = _effect.Parameters["View"];
            projectionParameter = _effect.Parameters["Projection"];
            effect.Parameters["SpriteTexture"].SetValue(texture);
        }
        private static void expandPool(int count)
        {
            // Grows maxBullets and reallocates the vertex array so it can hold three points per
            // bullet, for example 2000 bullets give 6000 vertices.
            maxBullets += count;
            for (int i = 0; i < count; i++)
                bulletPool.Push(new Bullet());
            spriteArray = new VertexPositionColor[maxBullets * 3];
        }
        private static LinkedList<Bullet> bullets = new LinkedList<Bullet>();
        private static LinkedList<Bullet> bulletsHitTest = new LinkedList<Bullet>();
        public static Bullet GetBullet(Color color, FactionEntity owner, Vector3 direction, float yModifier, RealGameTime gameTime, bool hitTest)
        {
            return GetBullet(color, owner, direction, new Vector3(0, yModifier, 0), gameTime, hitTest);
        }
        public static Bullet GetBullet(Color color, FactionEntity owner, Vector3 direction, Vector3 positionModifier, RealGameTime gameTime, bool hitTest)
        {
            Bullet bullet;
            // When the pool runs dry it grows by another 1000 bullets. The hit-test thread takes
            // bullets too (for the fragments of what it kills), so the pool is locked.
            lock (bulletPool)
            {
                if (bulletPool.Count == 0)
                    expandPool(1000);
                bullet = bulletPool.Pop();
            }
            bullet.Color = color;
            bullet.Owner = owner;
            bullet.Direction = direction;
            // The direction is normalized before jitter is added, so the spread stays about the
            // same for any input length, and it is normalized again afterwards.
            bullet.Direction.Normalize();
            bullet.Direction += Bullet.Jitter();
            bullet.Direction.Normalize();
            bullet.RotationMatrix = Matrix.CreateRotationY((float)Math.Atan2(bullet.Direction.X, bullet.Direction.Z));
            bullet.Position = owner.Position + positionModifier;
            // Without a game time, Fired is set to 0, and Update stamps it with the current time
            // on the first frame.
            if (gameTime != null)
                bullet.Fired = gameTime.TotalRealGameTime.TotalMilliseconds;
            else
                bullet.Fired = 0;
            bullet.HitTest = hitTest;
            bullet.Dead = false;
            bullet.Intensity = 1;
            return bullet;
        }
        public static Vector3 FirePredict(RealGameTime gameTime, FactionEntity owner, FactionEntity target)
        {
            // Targets without a collision object have no velocity to lead, so the bullet aims at
            // where the target is now; like the path below, this returns a unit direction in the
            // X-Z plane.
            if (target.Entity.ColObject == null)
            {
                Vector2 direction = Vector2.Normalize(target.Position2D - owner.Position2D);
                return new Vector3(direction.X, 0, direction.Y);
            }
            // The bullet speed is taken as one unit per step, matching Bullet.Speed.
            float v = Bullet.Speed;

            Vector2 oppPos = target.Position2D;
            Vector2 pos = owner.Position2D;

            Vector2 diff = oppPos - pos;

            /*The following is a quadratic equation. This quadratic equation will be used to find the time (t/ t * 0.25f) that a bullet is fired at.
             * Use the solution that gives the positive answer, or the bullet will temporarily travel back in time.
             */
            float a = (-v * v);//The a variable
            float b = 0;//The b variable
            float c = 0;//The c variable

            // The physics velocity is scaled by 0.02 to turn it into units per step at this speed.
            float ovx = target.Entity.ColObject.Body.LinearVelocity.X * 0.02f;
            float ovy = target.Entity.ColObject.Body.LinearVelocity.Y * 0.02f;

            //This adds the x, y values of the opponents velocity to the system, squares the value and adds it to variable a.
            a += ovx * ovx;
            a += ovy * ovy;

            b += diff.X * ovx;
            b += diff.Y * ovy;

            c += diff.X * diff.X;
            c += diff.Y * diff.Y;

            b *= 2;
            // a equals the target's speed squared minus 1, so it is negative when the target is
            // slower than the bullet. This root is then the positive time of intercept, for
            // example a=-0.75, b=0, c=4 gives t≈2.31.
            float t = (float)(-b - Math.Sqrt((b * b) - 4 * a * c)) / (2 * a);

            Vector2 aimPoint = new Vector2(oppPos.X + (ovx) * t, oppPos.Y + (ovy) * t);

            float aimAngle = (float)Math.Atan2(aimPoint.Y - pos.Y, aimPoint.X - pos.X); // Angle from us to the point we should be shooting at

            float shotVelocityX = (float)(Math.Cos(aimAngle)) * v; // x-component of our velocity
            float shotVelocityY = (float)(Math.Sin(aimAngle)) * v; // y-component of our velocity
            // Returns a unit-length direction in the X-Z plane, not a position.
            return new Vector3(shotVelocityX, 0, shotVelocityY);
        }
        public static void Fire(Color color, FactionEntity owner, Vector3 direction, float yModifier, RealGameTime gameTime)
        {
            Fire(GetBullet(color, owner, direction, yModifier, gameTime, true));
        }
        public static void Fire(Color color, FactionEntity owner, FactionEntity target, float yModifier, RealGameTime gameTime)
        {
            Fire(GetBullet(color, owner, target.Position - owner.Position, yModifier, gameTime, true));
        }
        public static void Fire(Bullet bullet)
        {
            if (thread == null)
                return;
            lock (bullets)
                bullets.AddLast(bullet);
            if (bullet.HitTest)
            {
                // bulletsHitTest is guarded by the thread object, the same lock the hit-test loop
                // holds.
                lock (thread)
                {
                    bulletsHitTest.AddLast(bullet);
                }
            }
        }
        public static void Remove(Bullet bullet)
        {
            if (thread == null)
                return;
            lock (bullets)
                bullets.Remove(bullet);
            if (bullet.HitTest)
            {
                lock (thread)
                {
                    bulletsHitTest.Remove(bullet);
                }
            }
        }
        static List<LinkedList<FactionEntity>> hitEntities = new List<LinkedList<FactionEntity>>();
        public static void HitTest(List<LinkedList<FactionEntity>> entities)
        {
            if (thread == null)
                return;
            lock (thread)
            {
                // Replaces the entity lists the background loop tests against. The swap is made
                // under the same lock as the loop.
                hitEntities = entities;
            }
        }
        public static void hitTest()
        {
            // Processor affinity is only available on the Xbox 360 build of XNA.
            thread.SetProcessorAffinity(new int[] { 4 });
            Thread me = Thread.CurrentThread;
            while (thread == me)
            {
                lock (World)
                lock (me)
                {
                    // Stop may have run while this thread waited for World.
                    if (thread != me)
                        break;
                    foreach (Bullet bullet in bulletsHitTest)
                    {
                        // Bullets that have faded out are skipped. A bullet that has hit something
                        // gets Intensity 0 right away and is tested no further, so it hits only
                        // once.
                        if (bullet.Intensity != 0)
                        {
                            foreach (LinkedList<FactionEntity> list in hitEntities)
                            {
                                LinkedListNode<FactionEntity> current = list.First;
                                while (current != null && bullet.Intensity != 0)
                                {
                                    FactionEntity entity = current.Value;
                                    if (ReferenceEquals(entity, bullet.Owner)
                                        || entity.Entity.Dead)
                                        current = current.Next;
                                    else
                                    {
                                        ColObject col = entity.Entity.ColObject;
                                        if (col != null && col.Within(bullet.Position2D))
                                        {
                                            if (entity is Unit)
                                                (entity as Unit).ApplyForce(bullet.Direction2D * 200, true);
                                            bullet.Die();
                                            bullet.Intensity = 0;
                                            // A hit on a friendly entity still pushes it and kills
                                            // the bullet, but it does no damage and does not
                                            // retarget.
                                            if (!ReferenceEquals(entity.Faction, bullet.Owner.Faction))
                                            {
                                                entity.Entity.ApplyDamage(10, bullet.Owner);
                                                bullet.Owner.Target = entity;
                                            }
                                        }
                                        current = current.Next;
                                    }
                                }
                            }
                        }
                    }
                }
                // The loop runs about every 30 ms, on its own clock and not tied to frames.
                Thread.Sleep(30);
            }
        }
        public static void Update(RealGameTime gameTime)
        {
            LinkedListNode<Bullet> current = bullets.First;
            while (current != null)
            {
                Bullet bullet = current.Value;
                // This fills in Fired for bullets created without a game time.
                if (bullet.Fired == 0)
                    bullet.Fired = gameTime.TotalRealGameTime.TotalMilliseconds;
                // The bullet starts dying after LifeSpan, 400 ms, and then fades out before it is
                // recycled.
                if (gameTime.TotalRealGameTime.TotalMilliseconds - Bullet.LifeSpan > bullet.Fired)
                    bullet.Die();
                if (bullet.Intensity == 0)
                {
                    // The next node is taken before removal because Remove unlinks the current
                    // node.
                    LinkedListNode<Bullet> next = current.Next;
                    Remove(bullet);
                    lock (bulletPool)
                        bulletPool.Push(bullet);
                    current = next;
                }
                else
                {
                    bullet.Update(gameTime);
                    current = current.Next;
                }
            }
        }
        public static void Draw(Camera camera)
        {
            if (bullets.Count == 0)
                return;
            viewParameter.SetValue(camera.View);
            projectionParameter.SetValue(camera.Projection);
            worldParameter.SetValue(Matrix.Identity);
            device.VertexDeclaration = vertexDeclaration;
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSize = 16;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            // Additive blending without depth writes makes overlapping bullets add up to a glow.
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.DepthBufferWriteEnable = false;
            int count = 0;
            lock (bullets)
            {
                foreach (Bullet bullet in bullets)
                {
                    Vector4 v = bullet.Color.ToVector4();
                    v.W = bullet.Intensity;
                    Color color = new Color(v);
                    spriteArray[count].Position = bullet.Position + 0.5f * bullet.Direction;
                    spriteArray[count].Color = color;

                    spriteArray[count + 1].Position = bullet.Position - 0.5f * bullet.Direction;
                    spriteArray[count + 1].Color = color;

                    spriteArray[count + 2].Position = bullet.Position;
                    spriteArray[count + 2].Color = color;
                    count += 3;
                }
            }

            // A point list draws one primitive per point, so all count points are drawn, three for
            // each bullet.
            if (count > 0)
            {
                effect.Begin();
                foreach (EffectPass p in effect.CurrentTechnique.Passes)
                {
                    p.Begin();
                    device.DrawUserPrimitives(PrimitiveType.PointList, spriteArray, 0, count);
                    p.End();
                }
                effect.End();
            }

            // Restores the default alpha blend and depth writes for the draws that follow.
            device.RenderState.PointSpriteEnable = false;
            device.RenderState.DepthBufferWriteEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
        }
        static GraphicsDevice device;
        static Effect effect;
        static EffectParameter worldParameter, viewParameter, projectionParameter;
        static VertexPositionColor[] spriteArray;
        static VertexDeclaration vertexDeclaration;
        static int maxBullets = 0;
        static Stack<Bullet> bulletPool;
        static volatile Thread thread = null;
    }
    class Bullet
    {
        public const float Speed = 1.0f;
        public const int LifeSpan = 400;
        public Color Color;
        public FactionEntity Owner;
        public Vector3 Direction;
        public Vector3 Position;
        public double Fired;
        public Matrix RotationMatrix;
        public bool Dead;
        public bool HitTest;
        public float Intensity = 1;
        public Vector2 Direction2D
        {
            get { return new Vector2(Direction.X, Direction.Z); }
        }
        public Vector2 Position2D
        {
            get { return new Vector2(Position.X, Position.Z); }
        }
        private static int jitterCount = 0;
        private const int jitterTotal = 300;
        private const float jitter = 0.1f;
        static float[] jitterNumbers;
        static Bullet()
        {
            if (jitterNumbers == null)
            {
                jitterNumbers = new float[jitterTotal * 3];
                for (int i = 0; i < jitterTotal; i++)
                {
                    // Each pass fills the three components of one of the 300 vectors.
                    jitterNumbers[i * 3] = (float)MenuSystem.TopMenu.Rand.NextDouble() * jitter - jitter / 2;
                    jitterNumbers[i * 3 + 1] = (float)MenuSystem.TopMenu.Rand.NextDouble() * jitter - jitter / 2;
                    jitterNumbers[i * 3 + 2] = (float)MenuSystem.TopMenu.Rand.NextDouble() * jitter - jitter / 2;
                }
            }
        }
        /// <summary>
        /// Returns offsets in the range [-0.05, 0.05), cycling through the table's 300 vectors.
        /// </summary>
        public static Vector3 Jitter()
        {
            Vector3 jit = new Vector3(jitterNumbers[jitterCount * 3], jitterNumbers[jitterCount * 3 + 1], jitterNumbers[jitterCount * 3 + 2]);
            jitterCount += 1;
            if (jitterCount == jitterTotal)
                jitterCount = 0;
            return jit;
        }
        public void Update(RealGameTime gameTime)
        {
            Position += Direction * Speed;
            if (Dead)
            {
                // A dead bullet keeps moving and fades over 20 updates, losing 0.05 intensity each
                // time.
                Intensity -= 0.05f;
                if (Intensity < 0)
                    Intensity = 0;
            }
        }
        public void Die()
        {
            Dead = true;
        }
    }
}
