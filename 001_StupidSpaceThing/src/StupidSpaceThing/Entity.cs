/*
 * Base for drawable game objects. It holds a model with bone transforms, a position, a quaternion
 * rotation and a scale, each cached as a matrix. Move and Rotate refresh the position and rotation
 * matrices, but direct sets of Position or Rotation don't. It tracks life from 0 to 100, reduced
 * through armor. Life drives a coloured health quad and the collision object's colour. On death it
 * reports to the faction, scatters bullets and kills the collision object.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    abstract class Entity
    {
        private static GraphicsDevice _device;
        public static void Init(GraphicsDevice device) { _device = device; }

        protected ColObject colObject;
        public FactionEntity FactionEntity;
        public ColObject ColObject
        {
            get { return colObject; }
        }

        public Quad LifeQuad;
        private bool dead;
        public bool Dead
        {
            get { return dead; }
            set { dead = value; }
        }

        protected Model model;
        protected Matrix[] transforms;
        protected float armor = 1.0f;
        public float Armor
        {
            get { return armor; }
            set { armor = value; }
        }
        /// <summary>
        /// ApplyDamage floors life at 0 and Heal caps it at 100.
        /// </summary>
        protected float life = 100;
        public float Life
        {
            get { return life; }
        }

        public Model Model
        {
            get { return model; }
        }

        public Matrix[] Transforms
        {
            get { return transforms; }
        }

        private Vector3 position;
        /// <summary>
        /// The life bar sits 6 units above the entity.
        /// </summary>
        private Vector3 lifeOffset = new Vector3(0, 6, 0);
        public Quaternion Rotation;
        private float scale;
        /// <summary>
        /// Multiplies the construction scale, but only once ScaleFactor is set.
        /// </summary>
        private float scaleFactor = 1;
        public Matrix Scale;
        protected float roll;

        private Matrix rotationMatrix;
        private Matrix positionMatrix;

        public Vector3 Position
        {
            get { return position; }
            // Doesn't refresh positionMatrix, so UpdatePositionMatrix must follow a direct set.
            set { position = value; }
        }
        public Vector2 Position2D
        {
            get { return new Vector2(position.X, position.Z); }
            // Maps X and Z onto the plane and keeps the current height Y.
            set { position = new Vector3(value.X, position.Y, value.Y); }
        }

        public float ScaleFactor
        {
            get
            {
                return scaleFactor;
            }

            set
            {
                // Clamped to 0–100. For example, scale 0.5 with value 150 gives factor 100 and
                // CreateScale(50).
                scaleFactor = MathHelper.Clamp(value, 0.0f, 100.0f);
                Scale = Matrix.CreateScale(scale * scaleFactor);
            }
        }
        public float Roll
        {
            get { return roll; }
        }
        public Matrix RotationMatrix
        {
            get { return rotationMatrix; }
            set { rotationMatrix = value; }
        }
        public Matrix PositionMatrix
        {
            get { return positionMatrix; }
            set { positionMatrix = value; }
        }

        public Entity(Model model)
            : this(model, new Vector3(0, 0, 0), Quaternion.Identity, 1) { }

        public Entity(Model model, Vector3 position)
            : this(model, position, Quaternion.Identity, 1) { }

        public Entity(Model model, Vector3 position, Quaternion rotation)
            : this(model, position, rotation, 1) { }

        /// <summary>
        /// model may be null, in which case transforms stays null.
        /// </summary>
        public Entity(Model model, Vector3 position, Quaternion rotation, float scale)
        {
            this.model = model;
            if (model != null)
                transforms = getTransforms(model);

            Position = position;
            UpdatePositionMatrix();
            Rotation = rotation;
            UpdateRotationMatrix();
            this.scale = scale;
            Scale = Matrix.CreateScale(scale);
            // Game1.FilledRectangleTexture must already be loaded when any entity is built. The
            // quad is turned a quarter turn about X.
            LifeQuad = new Quad(Game1.FilledRectangleTexture);
            LifeQuad.Rotation = Matrix.CreateRotationX(-(float)(Math.PI / 2));
        }

        public virtual void UpdateLifeDraw() { UpdateLifeDraw(lifeOffset); }

        protected void UpdateLifeDraw(Vector3 offset)
        {
            // FactionEntity must be assigned before this runs.
            LifeQuad.Color = FactionEntity.Faction.Color;
            LifeQuad.Position = Position + offset;
            // Width is Life/30: full life 100 gives about 3.33, and 0 gives zero width.
            LifeQuad.VectorScale = new Vector3(Life / 30, 1, 0.2f);
        }

        public virtual void DrawLifeQuad(Camera camera)
        {
            LifeQuad.DrawOpaque(camera);
        }

        protected static Matrix[] getTransforms(Model model)
        {
            // Absolute bone transforms are copied once into an array sized to the bone count.
            Matrix[] transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            return transforms;
        }

        protected void setModel(Model model, Matrix[] transforms)
        {
            this.model = model;
            this.transforms = transforms;
        }

        /// <summary>
        /// rotateX, rotateY and rotateZ don't refresh rotationMatrix. Rotate does that once after
        /// all three.
        /// </summary>
        private void rotateX(float pitch)
        {
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Right, pitch);
        }

        private void rotateY(float yaw)
        {
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, yaw);
        }

        private void rotateZ(float roll)
        {
            // Roll is also summed separately so that RotateToAngle and RotateTowards can apply it
            // again after rebuilding Rotation.
            this.roll += roll;
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
        }

        public void Rotate(float pitch, float yaw, float roll)
        {
            rotateX(pitch);
            rotateY(yaw);
            rotateZ(roll);
            UpdateRotationMatrix();
        }

        public void Rotate(Vector3 change)
        {
            rotateX(change.X);
            rotateY(change.Y);
            rotateZ(change.Z);
            UpdateRotationMatrix();
        }

        public void Move(Vector3 moveVector)
        {
            Position += moveVector;
            UpdatePositionMatrix();
        }

        public void MoveForwards(float distance)
        {
            // Forward is −Z in the entity's frame. This uses the cached rotationMatrix, so that
            // matrix must be current.
            Position += Vector3.Transform(new Vector3(0, 0, -distance), rotationMatrix);
            UpdatePositionMatrix();
        }

        public void MoveBackwards(float distance)
        {
            Position += Vector3.Transform(new Vector3(0, 0, distance), rotationMatrix);
            UpdatePositionMatrix();
        }

        public void UpdateRotationMatrix()
        {
            rotationMatrix = Matrix.CreateFromQuaternion(Rotation);
        }

        public void UpdatePositionMatrix()
        {
            positionMatrix = Matrix.CreateTranslation(Position);
        }

        public void RotateToAngle(Vector3 angle)
        {
            // CreateLookAt from the origin builds the inverse orientation, and the transpose gives
            // the facing rotation. angle must be non-zero and not parallel to Up.
            Matrix m = Matrix.CreateLookAt(Vector3.Zero, angle, Vector3.Up);
            m = Matrix.Transpose(m);
            Rotation = Quaternion.CreateFromRotationMatrix(m);
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
            UpdateRotationMatrix();
        }

        public void RotateTowards(Vector3 target)
        {
            // Same as RotateToAngle but towards a point, so a target equal to Position gives a
            // zero direction.
            Matrix m = Matrix.CreateLookAt(Vector3.Zero, target - Position, Vector3.Up);
            m = Matrix.Transpose(m);
            Rotation = Quaternion.CreateFromRotationMatrix(m);
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
            UpdateRotationMatrix();
        }

        public virtual void DrawColObject(Camera camera)
        {
            if (colObject != null) colObject.Draw(camera);
        }

        public virtual void ApplyDamage(float damage, FactionEntity attacker)
        {
            // Damage is divided by armor: armor 3 and damage 30 lower life by 10. Faction.Dead
            // fires only while the entity is still alive, but Die runs every time life reaches 0.
            if ((life -= damage / armor) <= 0)
            {
                life = 0;
                if(!Dead)
                    FactionEntity.Faction.Dead(FactionEntity, attacker);
                Die();
            }
            // Reports the raw damage, not the armor-reduced amount, and does so even for a dead
            // entity.
            FactionEntity.Faction.DamageReport(FactionEntity, attacker, damage);
            updateColObjectColor();
        }

        public virtual void Heal(float life)
        {
            // A dead entity gains no life, but its colour is still refreshed.
            if (!Dead)
            {
                this.life += life;
                if (this.life > 100) this.life = 100;
            }
            updateColObjectColor();
        }

        private void updateColObjectColor()
        {
            if(colObject != null)
                colObject.Color = GetLifeColor();
        }

        public Color GetLifeColor()
        {
            // Red rises as life falls. Life 100 gives (0,255,0), 50 gives (127,127,0) and 0 gives
            // (255,0,0).
            return new Color((byte)MathHelper.Lerp(0, 255, 1 - Life / 100), (byte)MathHelper.Lerp(0, 255, Life / 100), 0);
        }
        public Color GetWeakLifeColor()
        {
            // Same mapping capped at 200, which gives dimmer colours.
            return new Color((byte)MathHelper.Lerp(0, 200, 1 - Life / 100), (byte)MathHelper.Lerp(0, 200, Life / 100), 0);
        }

        public virtual void Die()
        {
            if (!dead)
            {
                // The explosion sound is skipped once the faction is defeated or the game has
                // ended.
                if (!FactionEntity.Faction.Defeated && !Game1.Ended) 
                    SoundSystem.PlayCue("explode", Game1.Listener, FactionEntity.AudioEmitter);
                // Fires Mass·3 bullets, each at random angles in [−π, π) on all three axes. Mass 2
                // gives 6 bullets.
                for (int i = 0; i < FactionEntity.Mass * 3; i++)
                {
                    var ang = new Vector3((float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI), (float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI), (float)(MenuSystem.TopMenu.Rand.NextDouble() * Math.PI * 2 - Math.PI));
                    Bullets.Fire(Bullets.GetBullet(FactionEntity.Faction.Color, FactionEntity, ang, Position.Y, null, false));
                }
                FactionEntity.Die();
            }
            // dead is set after the effects, so a repeat call skips sound, bullets and
            // FactionEntity.Die but still calls colObject.Die.
            dead = true;
            if (colObject != null) colObject.Die();
        }
    }
}
