using Microsoft.Xna.Framework;
 
namespace StupidSpaceThing
{
	abstract class FactionEntity
	{
		/// <summary>
		/// The mass of the entity times a modifier.
		/// </summary>
		public float Mass
		{
			get 
			{
				if (entity.ColObject == null)
					return 0;
				return entity.ColObject.Body.Mass * massModifier; 
			}
		} 
		protected float massModifier = 1;

		public Faction Faction;
		protected Entity entity;
		public FactionEntity Target;
		public Entity Entity
		{
			get { return entity; }
		}

		public Microsoft.Xna.Framework.Audio.AudioEmitter AudioEmitter = new Microsoft.Xna.Framework.Audio.AudioEmitter();

		/// <summary>
		/// future feature to determine whether the unit just entered the level 
		/// </summary>
		public bool Entered = true;
		
		public Vector3 Position
		{
			get { return entity.Position; }
			set 
			{
				if(Collision)
					entity.ColObject.Body.Position = new Vector2(value.X, value.Z);
				entity.Position = value;
			}
		}
		public Vector2 Position2D
		{
			get { return entity.Position2D; }
		}
		/// <summary>
		/// check whether the entity is dead
		/// </summary>
		public bool Dead
		{
			// An entity counts as dead only after its shrink animation has reached scale zero, not
			// at the moment it dies.
			get { return entity.Dead && entity.ScaleFactor == 0; }
		}
		/// <summary>
		/// Whether a body is present in the world
		/// </summary>
		public bool Collision
		{
			get {
				return !(entity.ColObject == null);
			}
		}
		
		/// <summary>
		/// Sets and gets whether a body is present in the world
		/// </summary>
		public bool BodyEnabled
		{
			get {return entity.ColObject.Body.Enabled; }
			set {entity.ColObject.Body.Enabled = value; }
		}

		public static int _ProductionTime = 10000;
		/// <summary>
		/// Gets the time a unit takes to produce 
		/// </summary>
		public virtual int ProductionTime
		{
			get { return _ProductionTime; }
		}

		public static int _ProductionCost = 1000;
		/// <summary>
		/// Gets the cost of a unit 
		/// </summary>
		public virtual int ProductionCost
		{
			get { return _ProductionCost; }
		}
		
		/// <summary>
		/// returns whether this unit is completely built 
		/// </summary>
		public bool Built
		{
			// Exact comparison with 1, so any scale slightly off 1 reads as unbuilt.
			get { return this.Entity.ScaleFactor == 1; }
		}
		
		public FactionEntity(Entity entity)
		{
			this.entity = entity;
			this.Entity.FactionEntity = this;
			
			AudioEmitter = new Microsoft.Xna.Framework.Audio.AudioEmitter();
			AudioEmitter.Position = entity.Position;
		}

		public virtual void Enter()
		{
			Entered = true;
			if (Collision)
			{
				// Clears force and resyncs the body with the entity before enabling it, so it
				// resumes from its current position without leftover force.
				Entity.ColObject.Body.ClearForce();
				Entity.ColObject.UpdateBodyPosition();
				BodyEnabled = true;
			}
		}
		

		public virtual void Update(RealGameTime gameTime)
		{
			// Dying entities shrink by 0.05 per update, reaching zero after 20 updates from full
			// scale, which lets Dead become true.
			if(entity.Dead)
				entity.ScaleFactor -= 0.05f;
			
			// Passes mass/20 with the modifier applied; a body of mass 40 and modifier 1 gives 2.
			if (Collision && BodyEnabled)
				Game1.CurMap.Bomb(gameTime, Position2D, Entity.ColObject.Body.Mass * massModifier / 20, this);
		}

		public virtual void Die()
		{
		}

	}
}
