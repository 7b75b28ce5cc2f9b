using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    /// <summary>
    /// Every live bullet: firing, hit tests against faction entities, ageing and drawing.
    /// </summary>
    static class Bullets
    {
        static GraphicsDevice device;
        static Effect effect;
        static EffectParameter worldParameter, viewParameter, projectionParameter;
        static VertexDeclaration vertexDeclaration;

        static LinkedList<Bullet> bullets = new LinkedList<Bullet>();
        static LinkedList<Bullet> bulletsHitTest = new LinkedList<Bullet>();

        public static void Init(GraphicsDevice _device)
        {
            device = _device;
            vertexDeclaration = new VertexDeclaration(device, VertexPositionColor.VertexElements);
        }

        public static void Init(Effect _effect, Texture2D texture)
        {
            effect = _effect;
            worldParameter = _effect.Parameters["World"];
            viewParameter = _effect.Parameters["View"];
            projectionParameter = _effect.Parameters["Projection"];
            effect.Parameters["SpriteTexture"].SetValue(texture);
        }

        /// <summary>
        /// Unit direction on the ground plane toward where a target moving at its body velocity
        /// meets a bullet of speed 1; a target without a body is aimed at where it is now.
        /// </summary>
        public static Vector3 FirePredict(GameTime gameTime, FactionEntity owner, FactionEntity target)
        {
            if (target.Entity.ColObject == null)
            {
                Vector2 direction = Vector2.Normalize(target.Position2D - owner.Position2D);
                return new Vector3(direction.X, 0, direction.Y);
            }

            float speed = Bullet.Speed;
            Vector2 targetPosition = target.Position2D;
            Vector2 ownerPosition = owner.Position2D;
            Vector2 D = targetPosition - ownerPosition;
            // Body velocity is scaled by 0.02 into the per-update units of the bullet speed.
            float targetVx = target.Entity.ColObject.Body.LinearVelocity.X * 0.02f;
            float targetVy = target.Entity.ColObject.Body.LinearVelocity.Y * 0.02f;
            float a = targetVx * targetVx + targetVy * targetVy - speed * speed;
            float b = 2 * (D.X * targetVx + D.Y * targetVy);
            float c = D.X * D.X + D.Y * D.Y;

            // Solves |D + V·t|² = (speed·t)² for the intercept time, taking the root with the
            // minus sign; a still target 10 away gives t = 10.
            float time = (float)(-b - Math.Sqrt((b * b) - (4 * a * c))) / (2 * a);
            var finalPosition = new Vector2(targetPosition.X + targetVx * time, targetPosition.Y + targetVy * time);
            float finalAngle = (float)Math.Atan2(finalPosition.Y - ownerPosition.Y, finalPosition.X - ownerPosition.X);
            return new Vector3((float)Math.Cos(finalAngle) * speed, 0, (float)Math.Sin(finalAngle) * speed);
        }

        public static void Fire(Color color, FactionEntity owner, Vector3 direction, float yModifier, GameTime gameTime)
        {
            Fire(new Bullet(color, owner, direction, yModifier, gameTime, true));
        }

        public static void Fire(Color color, FactionEntity owner, FactionEntity target, float yModifier, GameTime gameTime)
        {
            Fire(new Bullet(color, owner, target.Position - owner.Position, yModifier, gameTime, true));
        }

        public static void Fire(Bullet bullet)
        {
            bullets.AddLast(bullet);
            if (bullet.HitTest)
            {
                bulletsHitTest.AddLast(bullet);
            }
        }

        static void Remove(Bullet bullet)
        {
            bullets.Remove(bullet);
            if (bullet.HitTest)
            {
                bulletsHitTest.Remove(bullet);
            }
        }

        public static void HitTest(LinkedList<FactionEntity> entities)
        {
            foreach (Bullet bullet in bulletsHitTest)
            {
                // Zero intensity marks a bullet already spent, so it cannot hit twice.
                if (bullet.Intensity == 0)
                    continue;

                foreach (FactionEntity entity in entities)
                {
                    if (entity == bullet.Owner || entity.Entity.Dead || entity.Entity.ColObject == null)
                        continue;

                    if (entity.Entity.ColObject.Within(bullet.Position2D))
                    {
                        // Every unit that is hit is pushed, same faction or not; damage and
                        // retargeting apply only across factions.
                        if (entity is Unit) { (entity as Unit).ApplyForce(bullet.Direction2D * 200, true); }
                        bullet.Die();
                        // Zero intensity makes the next Update remove the bullet at once.
                        bullet.Intensity = 0;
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

        public static void Update(GameTime gameTime)
        {
            var current = bullets.First;
            while (current != null)
            {
                // A bullet older than LifeSpan milliseconds dies and fades out over later updates.
                if (gameTime.TotalGameTime.TotalMilliseconds - Bullet.LifeSpan > current.Value.Fired)
                {
                    current.Value.Die();
                }
                // Next is read before Remove so the walk goes on past the unlinked node.
                var next = current.Next;
                if (current.Value.Intensity == 0)
                {
                    Remove(current.Value);
                }
                else
                {
                    current.Value.Update(gameTime);
                }
                current = next;
            }
        }

        public static void Draw(Camera camera)
        {
            if (bullets.Count == 0) { return; }

            viewParameter.SetValue(camera.View);
            projectionParameter.SetValue(camera.Projection);
            worldParameter.SetValue(Matrix.Identity);

            device.VertexDeclaration = vertexDeclaration;

            // Additive point sprites with depth writes off; the states are restored afterwards.
            device.RenderState.PointSpriteEnable = true;
            device.RenderState.PointSize = 8;
            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.One;
            device.RenderState.DepthBufferWriteEnable = false;

            // Three points per bullet along its direction; alpha carries the fade intensity.
            VertexPositionColor[] vertices = new VertexPositionColor[bullets.Count * 3];
            int start = 0;
            foreach (Bullet bullet in bullets)
            {
                Vector4 colorVector = bullet.Color.ToVector4();
                colorVector.W = bullet.Intensity;
                Color color = new Color(colorVector);
                vertices[start].Position = bullet.Position + 0.5f * bullet.Direction;
                vertices[start + 1].Position = bullet.Position - 0.5f * bullet.Direction;
                vertices[start + 2].Position = bullet.Position;
                vertices[start].Color = vertices[start + 1].Color = vertices[start + 2].Color = color;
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
}
