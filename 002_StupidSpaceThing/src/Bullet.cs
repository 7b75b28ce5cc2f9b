/*
 * Models one projectile fired from a FactionEntity. The constructor sets a slightly randomized
 * unit direction, a yaw rotation that matches it and a start point at the owner's position raised
 * by yModifier, and records the firing time in milliseconds. Each Update call moves it by Speed
 * along that direction. After Die is called it keeps moving while its Intensity fades.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace StupidSpaceThing {
    class Bullet {
        public bool Dead {
            get {
                return dead;
            }
        }
        public readonly bool HitTest;
        public readonly Color Color;
        public Vector2 Direction2D {
            get {
                return new Vector2(Direction.X, Direction.Z);
            }
        }
        public readonly Vector3 Direction;
        public Vector3 Position {
            get {
                return position;
            }
        }
        public Vector2 Position2D {
            get {
                return new Vector2(position.X, position.Z);
            }
        }
        private Vector3 position;
        public readonly double Fired;
        public float Intensity = 1f;
        public readonly Matrix RotationMatrix;
        public readonly FactionEntity Owner;
        public const float Speed = 1f;
        public const int LifeSpan = 400;
        const float jitter = 0.1f;
        static float halfJitter = jitter / 2f;
        private bool dead = false;
        public Bullet(Color color, FactionEntity owner, Vector3 direction, float yModifier, GameTime gameTime, bool hitTest) {
            Color = color;
            Owner = owner;
            Direction = direction;
            // The first normalize keeps the jitter small compared with a unit vector, and the
            // second restores unit length so each Update moves exactly Speed.
            Direction.Normalize();
            Direction += Jitter();
            Direction.Normalize();
            // This is the yaw about Y taken from the XZ heading; a direction of (1,0,0) gives
            // Atan2 = π/2.
            RotationMatrix = Matrix.CreateRotationY((float)Math.Atan2(Direction.X, Direction.Z));
            position = owner.Position + new Vector3(0, yModifier, 0);
            Fired = gameTime.TotalGameTime.TotalMilliseconds;
            HitTest = hitTest;
        }
        private Vector3 Jitter() {
            // Each component lies in [-0.05, 0.05).
            return new Vector3((float)Game1.Random.NextDouble() * jitter - halfJitter,
                (float)Game1.Random.NextDouble() * jitter - halfJitter,
                (float)Game1.Random.NextDouble() * jitter - halfJitter);
        }
        public void Update(GameTime gameTime) {
            position += Direction * Speed;
            if (Dead) {
                // Starting from 1, this reaches 0 after about 20 updates, and the clamp keeps it
                // from going negative.
                Intensity -= 0.05f;
                if (Intensity < 0) {
                    Intensity = 0;
                }
            }
        }
        public void Die() {
            dead = true;
        }
    }
}
