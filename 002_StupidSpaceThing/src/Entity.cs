using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    /// <summary>
    /// Model, placement and life of a game object, with its optional physics object.
    /// </summary>
    abstract class Entity
    {
        protected ColObject colObject;
        public ColObject ColObject { get { return colObject; } }
        public FactionEntity FactionEntity;
        private bool dead = false;
        public bool Dead { get { return dead; } }
        protected Model model;
        protected Matrix[] transforms;
        private Vector3 position;
        private Quaternion rotation;
        private float scale;
        public Matrix Scale;
        protected float armor = 1f;
        protected float life = 100f;
        public float Life { get { return life; } }
        public Model Model { get { return model; } }
        public Vector3 Position { get { return position; } set { position = value; } }
        /// <summary>
        /// Maps X and Z to the 2D plane used for collision; setting it keeps the existing height Y.
        /// </summary>
        public Vector2 Position2D { get { return new Vector2(position.X, position.Z); } set { position = new Vector3(value.X, position.Y, value.Y); } }
        private float scaleFactor = 1f;
        public float ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                // Clamped to 0..100, so a dying entity stops at exactly 0, which is what
                // FactionEntity.Dead waits for. The matrix is rebuilt from the base scale.
                scaleFactor = MathHelper.Clamp(value, 0, 100);
                Scale = Matrix.CreateScale(scale * scaleFactor);
            }
        }
        private float roll = 0;
        private Matrix rotationMatrix;
        private Matrix positionMatrix;
        public Matrix RotationMatrix { get { return rotationMatrix; } }
        public Matrix PositionMatrix { get { return positionMatrix; } }

        public Entity(Model model, Vector3 position, Quaternion rotation, float scale)
        {
            this.model = model;
            if (model != null) { transforms = getTransforms(model); }
            Position = position;
            UpdatePositionMatrix();
            this.rotation = rotation;
            UpdateRotationMatrix();
            this.scale = scale;
            Scale = Matrix.CreateScale(scale);
        }
        protected static Matrix[] getTransforms(Model model)
        {
            var transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);
            return transforms;
        }
        protected void setModel(Model model, Matrix[] transforms)
        {
            this.model = model;
            this.transforms = transforms;
        }
        public void Rotate(float pitch, float yaw, float roll)
        {
            rotation *= Quaternion.CreateFromAxisAngle(Vector3.Right, pitch);
            rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, yaw);
            // The summed roll is kept so RotateTowards can reapply it after it rebuilds the heading.
            this.roll += roll;
            rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
            UpdateRotationMatrix();
        }
        private void UpdateRotationMatrix()
        {
            rotationMatrix = Matrix.CreateFromQuaternion(rotation);
        }
        public void UpdatePositionMatrix()
        {
            positionMatrix = Matrix.CreateTranslation(Position);
        }
        public void RotateTowards(Vector3 target)
        {
            // The transposed view matrix is an object orientation facing the target; the look-at
            // drops roll, so the stored roll is applied again on top.
            Matrix matrix = Matrix.CreateLookAt(Vector3.Zero, target - Position, Vector3.Up);
            matrix = Matrix.Transpose(matrix);
            rotation = Quaternion.CreateFromRotationMatrix(matrix);
            rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
            UpdateRotationMatrix();
        }
        public virtual void DrawColObject(Camera camera)
        {
            if (colObject != null)
            {
                colObject.Draw(camera);
            }
        }
        public virtual void ApplyDamage(float damage, FactionEntity attacker)
        {
            // Damage is divided by armor, so armor 2 halves each hit.
            life -= damage / armor;
            if (life <= 0)
            {
                life = 0;
                Die();
            }
            // The damage report is sent even for hits on an entity that is already dead.
            this.FactionEntity.Faction.DamageReport(this.FactionEntity, attacker, damage);
            updateColObjectColor();
        }
        public virtual void Heal(float life)
        {
            if (this.Dead == false)
            {
                this.life += life;
                // Healing is capped at 100 and ignored for dead entities.
                if (this.life > 100) { this.life = 100; }
            }
            updateColObjectColor();
        }
        private void updateColObjectColor()
        {
            if (colObject != null)
            {
                // Maps life 0..100 from red to green.
                colObject.Color = new Color((byte)MathHelper.Lerp(0, 255, 1 - this.Life / 100),
                    (byte)MathHelper.Lerp(0, 255, this.Life / 100), 0);
            }
        }
        /// <summary>
        /// Only the first call acts, so it is safe to call every frame while the entity shrinks.
        /// </summary>
        public virtual void Die()
        {
            if (dead) return;
            // The explosion plays only while the game and faction are still live.
            if (this.FactionEntity.Faction.Defeated == false && Game1.Ended == false)
            {
                Game1.SoundBank.PlayCue("explode");
            }
            dead = true;
            if (colObject != null)
            {
                colObject.Die();
            }
        }
    }
}
