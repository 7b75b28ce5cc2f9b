/*
 * Runs a turret that acts only while its entity's scale factor is exactly 1.0. It rotates towards
 * a predicted firing direction at a limited rate, fires when roughly aimed at a target within 45
 * units, and rescans for the nearest valid enemy on one update in 21. All timing is counted in
 * Update calls, not elapsed time.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing {
  class Turret : Structure {
    const int cooldownTime = 20; // in ticks
    const int targetTime = 20; // in ticks

    public override int ProductionTime {
      get { return _ProductionTime; }
    }
    public override int ProductionCost {
      get { return _ProductionCost; }
    }
    /// <summary>
    /// Static so the cost and time can be read without an instance; the overrides above return
    /// them.
    /// </summary>
    public static int _ProductionTime = 10000;
    public static int _ProductionCost = 2000;

    protected float turnSpeed = 0.01f;
    float shootWithin = 0.3f;
    protected Vector2 lastForce = new Vector2(0, -1);
    int lastShot = 0;

    public Turret(Vector3 position) : base(new TurretEntity(position)) {
    }
    int lastTarget = 0;

    public override void Update(RealGameTime gameTime) {
      if (this.Entity.ScaleFactor == 1.0f) {
        if (this.Target != null) {
          if (this.Target.Dead) {
            this.Target = null;
          } else {
            Vector3 forcePredict = Bullets.FirePredict(gameTime, this, this.Target);
            Vector2 newForce2d = new Vector2(forcePredict.X, forcePredict.Z);
            Vector2 newForceNormalized = Vector2.Normalize(newForce2d);
            // Each component may change by at most turnSpeed per update: turning from (0, -1)
            // towards (1, 0) gives a force of (0.01, -0.99). The result is not renormalised.
            Vector2 force2d = new Vector2(
                MathHelper.Clamp(newForceNormalized.X, this.lastForce.X - this.turnSpeed, this.lastForce.X + this.turnSpeed),
                MathHelper.Clamp(newForceNormalized.Y, this.lastForce.Y - this.turnSpeed, this.lastForce.Y + this.turnSpeed));
            Vector3 force3d = new Vector3(force2d.X, 0, force2d.Y);

            forcePredict = this.Position + force3d;
            this.entity.RotateTowards(forcePredict);

            if (this.lastShot == 0) {
              // The range check gates only firing; rotation towards a target happens at any
              // distance.
              if (Vector3.Distance(this.Target.Position, this.Position) < 45) {
                // The aim test does not change inside the loop, so an aimed turret fires eight
                // bullets in the same update.
                for (int i = 0; i < 8; i++) {
                  Vector2 forceDiff = this.lastForce - newForceNormalized;
                  if (Math.Abs(forceDiff.X) < this.shootWithin && Math.Abs(forceDiff.Y) < this.shootWithin) {
                    SoundSystem.PlayCue("shot_enemy2", Game1.Listener, this.AudioEmitter);
                    Bullets.Fire(this.Faction.Color, this, force3d, 1.4f, gameTime);
                    this.lastShot = 1;
                  }
                }
              }
            } else {
              // After a shot, lastShot counts 2 to 21 over the following updates and resets at 21,
              // giving 20 updates of cooldown.
              this.lastShot++;
              if (this.lastShot > cooldownTime) {
                this.lastShot = 0;
              }
            }
            this.lastForce = force2d;
          }
        }
        // lastTarget cycles from 0 to 20, so targets are reacquired on one update in 21. A dead
        // target is dropped at once but replaced only then.
        if (this.lastTarget == 0) {
          this.Target = acquireTarget();
        }
        this.lastTarget++;
        if (this.lastTarget > targetTime) {
          this.lastTarget = 0;
        }
      }
      base.Update(gameTime);
    }

    /// <summary>
    /// Picks the nearest living entity of another faction whose faction colour shares a bit with
    /// this faction's Enemies mask. Pylons, Mines and structures of Faction.None are skipped, and
    /// null is returned when nothing qualifies.
    /// </summary>
    FactionEntity acquireTarget() {
      FactionEntity target = null;
      float dist = 0;
      foreach (Faction faction in Faction.Factions) {
        if (faction != this.Faction) {
          foreach (FactionEntity entity in faction.FactionEntities) {
            if (!entity.Entity.Dead) {
              if (faction != Faction.None || !(entity is Structure)) {
                if (!(entity is Pylon) && !(entity is Mine)) {
                  if ((entity.Faction.FactionColor & this.Faction.Enemies) != 0) {
                    float newdist = Vector3.Distance(this.Position, entity.Position);
                    if (target == null || newdist < dist) {
                      target = entity;
                      dist = newdist;
                    }
                  }
                }
              }
            }
          }
        }
      }
      return target;
    }
  }
}
