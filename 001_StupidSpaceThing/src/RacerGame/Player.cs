/*
 * Keeps a player's score and adds two behaviours on top of Unit: a delayed faction switch and a
 * forward push scaled by position in the race. ChangeFaction puts the player into Faction.None at
 * once and remembers the target. Update completes the move once a fixed lag has passed.
 * ApplyChainedForce ranks this player by Z against the shared RacerGame.Players table before
 * handing the force to ApplyForce.
 */
using System.Collections.Generic;

namespace RacerGame
{
    class Player : Unit
    {
        /// <summary>
        /// Milliseconds of real game time between ChangeFaction and the move into the new faction
        /// in Update.
        /// </summary>
        const double changeFactionLag = 1000; // a lag to avoid change of faction to often

        double startChangeFaction;
        /// <summary>
        /// Pending target faction, or null when no switch is waiting; Update clears it after the
        /// move.
        /// </summary>
        Faction changeFaction;

        public int Score;

        public Player(Microsoft.Xna.Framework.Vector3 position)
            : base(new PlayerEntity(position))
        {
            this.massModifier = 40f;
            this.turnSpeed = 1f;
        }

        public void ChangeFaction(Faction newFaction, StupidSpaceThing.RealGameTime gameTime)
        {
            // A defeated faction is refused, which leaves the current faction and any pending
            // switch untouched.
            if (newFaction.Defeated)
                return;

            this.changeFaction = newFaction;
            // The player leaves the old faction immediately, so during the lag it belongs to
            // Faction.None.
            if (this.Faction != Faction.None)
            {
                this.Faction.Remove(this);
                Faction.None.Add(this);
            }
            
            this.startChangeFaction = gameTime.TotalRealGameTime.TotalMilliseconds;
        }

        public override void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            if (this.changeFaction != null && startChangeFaction + changeFactionLag < gameTime.TotalRealGameTime.TotalMilliseconds)
            {
                this.Faction.Remove(this);
                this.changeFaction.Add(this);
                this.changeFaction = null;
            }

            base.Update(gameTime);
        }

        public void ApplyChainedForce(Microsoft.Xna.Framework.Vector2 force, bool ignoreDirection)
        {
            if (RacerGame.Players.Count > 1)
            {
                // Counts down from Count - 1, once for each other player with a smaller Z. With
                // three players, the greatest Z ends at 0 and the smallest at 2.
                int currentPlayerNumber = RacerGame.Players.Count - 1; // every other player has +1
                foreach (KeyValuePair<Microsoft.Xna.Framework.PlayerIndex, Player> pair in RacerGame.Players)
                {
                    if (pair.Value != this && this.Position.Z > pair.Value.Position.Z) // at last reduce by 1
                        currentPlayerNumber--;
                }

                // Always in 0..1: 0/2 = 0 for the greatest Z and 2/2 = 1 for the smallest. Ties do
                // not count down.
                float factor = ((float)currentPlayerNumber / (RacerGame.Players.Count - 1));

                // Only a positive Y is scaled. X, a negative Y and any single-player force pass
                // through unchanged.
                if (force.Y > 0) // weaker acceleration
                {
                    force.Y *= factor;
                }
            }

            this.ApplyForce(force, ignoreDirection);
        }
    }
}
