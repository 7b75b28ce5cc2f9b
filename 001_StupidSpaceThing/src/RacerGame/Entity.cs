/*
 * Base for placed game objects: it holds a model with its bone transforms, a position,
 * orientation, scale, life and armor, plus an optional collision object. Orientation is kept as a
 * quaternion and position as a vector, each mirrored in a cached matrix that the Move, Rotate and
 * Update*Matrix methods refresh. ApplyDamage and Heal keep life between 0 and 100, report to the
 * owning faction and recolor the collision object from red to green. When life reaches zero,
 * ApplyDamage calls Die, which marks the entity and its collision object dead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace RacerGame
{
    abstract class Entity
    {
        protected ColObject colObject;
        public ColObject ColObject { get { return colObject; } }
        /// <summary>
        /// Must be assigned before ApplyDamage or Die, which reach the faction through it.
        /// </summary>
        public FactionEntity FactionEntity;
        private bool dead = false;
        public bool Dead { get { return dead; } }
        protected Model model;
        protected Matrix[] transforms;
        private Vector3 position;
        /// <summary>
        /// After assigning Rotation directly, call UpdateRotationMatrix to refresh RotationMatrix.
        /// </summary>
        public Quaternion Rotation;
        private float scale;
        public Matrix Scale;
        /// <summary>
        /// Divisor for incoming damage: an armor of 2 halves every hit.
        /// </summary>
        protected float armor = 1f;
        protected float life = 100f;
        public float Armor { get { return armor; } }
        public float Life { get { return life; } }
        public Model Model { get { return model; } }
        public Matrix[] Transforms { get { return transforms; } }
        /// <summary>
        /// Setting Position directly leaves PositionMatrix stale until UpdatePositionMatrix runs.
        /// Move, MoveForwards and MoveBackwards call it themselves.
        /// </summary>
        public Vector3 Position { get { return position; } set { position = value; } }
        public Vector2 Position2D { get { return new Vector2(position.X, position.Z); } set { position = new Vector3(value.X, position.Y, value.Y); } }
        private float scaleFactor = 1f;
        /// <summary>
        /// Multiplies the constructor scale and is clamped to 0–100. For example, scale 0.002 with
        /// a factor of 2 gives a 0.004 Scale matrix.
        /// </summary>
        public float ScaleFactor
        {
            get { return scaleFactor; }
            set
            {
                scaleFactor = MathHelper.Clamp(value, 0, 100);
                Scale = Matrix.CreateScale(scale * scaleFactor);
            }
        }
        protected float roll = 0;
        public float Roll { get { return roll; } }
        private Matrix rotationMatrix;
        private Matrix positionMatrix;
        public Matrix RotationMatrix { get { return rotationMatrix; } set { rotationMatrix = value; } }
        public Matrix PositionMatrix { get { return positionMatrix; } set { positionMatrix = value; } }

        public Entity(Model model) : this(model, new Vector3(0, 0, 0), Quaternion.Identity, 1f) { }
        public Entity(Model model, Vector3 position) : this(model, position, Quaternion.Identity, 1f) { }
        public Entity(Model model, Vector3 position, Quaternion rotation) : this(model, position, rotation, 1f) { }
        public Entity(Model model, Vector3 position, Quaternion rotation, float scale)
        {
            this.model = model;
            // A null model is allowed, and transforms then stay null.
            if(model != null){ transforms = getTransforms(model); }
            Position = position;
            UpdatePositionMatrix();
            Rotation = rotation;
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
        private void rotateX(float pitch)
        {
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Right, pitch);
        }
        private void rotateY(float yaw)
        {
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Up, yaw);
        }
        /// <summary>
        /// Roll is also summed into the roll field so RotateToAngle and RotateTowards can reapply
        /// it after they rebuild the orientation.
        /// </summary>
        private void rotateZ(float roll)
        {
            this.roll += roll;
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
        }
        /// <summary>
        /// Applies pitch, then yaw, then roll, and refreshes the cached matrix once at the end.
        /// </summary>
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
            // Forward is local −Z, turned into world space by the cached rotation matrix, so it
            // follows the last UpdateRotationMatrix call.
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
            // CreateLookAt from the origin yields a pure rotation view matrix. Its transpose is
            // its inverse, the world orientation facing the given direction. The accumulated roll
            // is then reapplied.
            Matrix matrix = Matrix.CreateLookAt(Vector3.Zero, angle, Vector3.Up);
            matrix = Matrix.Transpose(matrix);
            Rotation = Quaternion.CreateFromRotationMatrix(matrix);
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
            UpdateRotationMatrix();
        }
        public void RotateTowards(Vector3 target)
        {
            // Same as RotateToAngle, but the direction runs from the current position to the
            // target.
            Matrix matrix = Matrix.CreateLookAt(Vector3.Zero, target-Position, Vector3.Up);
            matrix = Matrix.Transpose(matrix);
            Rotation = Quaternion.CreateFromRotationMatrix(matrix);
            Rotation *= Quaternion.CreateFromAxisAngle(Vector3.Backward, roll);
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
            // Example: 15 damage against armor 1.5 removes 10 life.
            life -= damage / armor;
            if (life <= 0)
            {
                life = 0;
                // The faction hears of the death only on the first lethal hit, because Die sets
                // dead right after.
                if (this.Dead == false){ this.FactionEntity.Faction.Dead(this.FactionEntity, attacker); }
                Die();
            }
            // This runs even for the lethal hit and passes the damage before armor.
            this.FactionEntity.Faction.DamageReport(this.FactionEntity, attacker, damage);
            updateColObjectColor();
        }
        public virtual void Heal(float life)
        {
            // A dead entity is not healed, but its color is still refreshed.
            if (this.Dead == false)
            {
                this.life += life;
                if (this.life > 100) { this.life = 100; }
            }
            updateColObjectColor();
        }
        private void updateColObjectColor()
        {
            if (colObject != null)
            {
                colObject.Color = GetLifeColor();
            }
        }
        /// <summary>
        /// Life 100 gives pure green (0,255,0). Life 25 gives (191,63,0), because the byte cast
        /// truncates.
        /// </summary>
        public Color GetLifeColor()
        {
            return new Color((byte)MathHelper.Lerp(0, 255, 1 - this.Life/100),
                             (byte)MathHelper.Lerp(0, 255, this.Life / 100),
                             0);
        }
        public virtual void Die()
        {
            // The explosion cue plays only on the first Die call, and only while the faction
            // stands, the game is running and sound is on.
            if (this.dead == false && this.FactionEntity.Faction.Defeated == false && RacerGame.Ended == false && RacerGame.PlaySound == true)
            {
                RacerGame.PlayCue("explode", RacerGame.Listener, FactionEntity.AudioEmitter);
            }
            dead = true;
            if (colObject != null)
            {
                colObject.Die();
            }
        }
    }
}
