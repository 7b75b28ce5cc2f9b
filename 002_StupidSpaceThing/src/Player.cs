/*
 * A unit whose faction changes take effect after a delay of 1000 ms. ChangeFaction moves it into
 * Faction.None at once and records the time. Update then moves it into the requested faction once
 * that much game time has passed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class Player : Unit
    {
        private const double changeFactionLag = 1000;
        private double startChangeFaction;
        private Faction changeFaction;

        public Player(Vector3 position)
            : base(new PlayerEntity(position))
        {
            this.massModifier = 40f;
            this.turnSpeed = 1f;
        }

        public void ChangeFaction(Faction newFaction, GameTime gameTime)
        {
            // A defeated faction is refused, and any change already pending stays as it was.
            if (newFaction.Defeated)
                return;
            this.changeFaction = newFaction;
            if (this.Faction != Faction.None)
            {
                this.Faction.Remove(this);
                Faction.None.Add(this);
            }
            startChangeFaction = gameTime.TotalGameTime.TotalMilliseconds;
        }

        public override void Update(GameTime gameTime)
        {
            // The test is strict: a request made at 5000 ms completes on the first update after
            // 6000 ms.
            if (this.changeFaction != null && startChangeFaction + changeFactionLag < gameTime.TotalGameTime.TotalMilliseconds)
            {
                this.Faction.Remove(this);
                this.changeFaction.Add(this);
                this.changeFaction = null;
            }
            base.Update(gameTime);
        }
    }
}
