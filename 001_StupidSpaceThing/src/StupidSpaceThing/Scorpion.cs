/*
 * A Unit that, once it has entered, pushes itself toward its current target and turns to face the
 * last applied force. Every 21 updates it picks the nearest living enemy entity, and while that
 * target is within 45 units it fires two bullets, then waits ten more updates before firing again.
 * It then hands over to Unit.Update. The static cost and time are shared by all scorpions.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
	class Scorpion : Unit
	{
		public static int _ProductionCost = 1000;
		public static int _ProductionTime = 6000;

		public override int ProductionTime
		{
			get { return _ProductionTime; }
		}
		public override int ProductionCost
		{
			get { return _ProductionCost; }
		}

		/// <summary>
		/// Both counters are counted in Update calls, not in time.
		/// </summary>
		const int cooldownTime = 10;
		const int targetTime = 20;

		/// <summary>
		/// Zero means a shot is ready. After a volley the counter climbs to 11 and falls back to 0,
		/// so volleys come every 11 updates while in range.
		/// </summary>
		int lastShot = 0;
		int lastTarget = 0;

		private Map.Cell nextCell;

		/// <summary>
		/// Distance to the target as measured at the last search. The range check below uses it,
		/// not the current distance.
		/// </summary>
		private float targetDistance = float.MaxValue;

		public Scorpion(Vector3 position)
			: base(new ScorpionEntity(position))
		{
			massModifier = 30;
		}
		public override void Update(RealGameTime gameTime)
		{
			if (Entered)
			{
				//If we have a target, move towards it.
				if ((Target != null))
				{
                    if (Target.Dead)
                        Target = null;
                    else
                    {
                        // A fixed force of 20 units along the direction to the target.
                        Vector2 force = Vector2.Normalize(Target.Position2D - Position2D) * 20f;
                        ApplyForce(force, false);

                        Entity.ColObject.UpdateEntityPosition();
                        Entity.RotateTowards(Position + new Vector3(lastForce.X, 0, lastForce.Y));
                    }
				}

				//Find new target
				if (lastTarget == 0)
				{
					// The search skips the scorpion's own faction, structures of Faction.None,
					// pylons, mines and jellyfish. It keeps only entities whose faction colour
					// shares a bit with Faction.Enemies.
					FactionEntity target = null;
                    targetDistance = float.MaxValue;
					foreach (Faction faction in Faction.Factions)
						if (faction != Faction)
							foreach (FactionEntity entity in faction.FactionEntities)
								if (!entity.Entity.Dead)
								{
									if (faction == Faction.None && entity is Structure)
										continue;
									if (entity is Pylon)
										continue;
                                    if (entity is Mine)
                                        continue;
									if (entity is JellyFish)
										continue;//jellyfish are immune against scorpions so far
									if (((entity.Faction.FactionColor & Faction.Enemies) != 0))
									{
                                        float dist = Vector3.Distance(Position, entity.Position);

                                        // The nearest candidate wins. On equal distances the first
                                        // one found is kept.
                                        if (target == null || dist < targetDistance)
                                        {
                                            target = entity;
                                            targetDistance = dist;
                                        }
									}
								}
					Target = target;
				}
				// The counter runs 0 to 21 and resets to 0, so a new search runs on every 21st
				// update.
				lastTarget++;
				if (lastTarget > targetTime)
					lastTarget = 0;

				//If the range is small enough and the cooldown is over, start shooting
				if (Target != null && targetDistance < 45.0f)
				{
					// The cooldown only advances while a target is in range, so it pauses when
					// none is.
					if (lastShot == 0)
					{
						SoundSystem.PlayCue("scorpion", Game1.Listener, AudioEmitter);
						// Each volley is two bullets fired in the same update.
						for (int i = 0; i < 2; i++)
						{
							Bullets.Fire(Faction.Color, this, Target, 0, gameTime);
						}
						lastShot++;
					}
					else
					{
						lastShot++;
						if (lastShot > cooldownTime)
							lastShot = 0;
					}
				}
			}

			base.Update(gameTime);
		}
	}
}
