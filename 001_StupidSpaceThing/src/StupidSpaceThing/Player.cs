/*
 * A player-controlled unit that switches faction after a delay, steers its own faction's mines and
 * jellyfish by force, and handles its own death. ChangeFaction moves the player into Faction.None
 * at once and records a target. Update completes the move once changeFactionLag has passed. Die
 * shows a death line with a reset callback and revives the entity instead of leaving it dead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RacerGame;
using Microsoft.Xna.Framework.Graphics;

using Color=Microsoft.Xna.Framework.Graphics.Color;
using Microsoft.Xna.Framework.Audio;

namespace StupidSpaceThing
{
    class Player : Unit
    {
        const double changeFactionLag = 1000; //In milliseconds
        double startChangeFaction;
        Faction changeFaction;

        public bool CanChangeFaction = true;
        public bool CanShoot = true;

        public bool CanControlMines;
        public bool Died;

        public Player(Vector3 position)
            : base(new PlayerEntity(position))
        {
            massModifier = 70f;
            turnSpeed = 1;
        }

        public void ChangeFaction(Faction newFaction, RealGameTime gameTime)
        {
            if (!CanChangeFaction)
                return;

            // A defeated target is not recorded, but the player still leaves its current faction
            // below. Any target pending from an earlier call stays in place.
            if (!newFaction.Defeated)
                this.changeFaction = newFaction;

            if (Faction != Faction.None)
            {
                Faction.Remove(this);
                Faction.None.Add(this);
            }

            SoundSystem.PlayCue("changecolor",Game1.Listener, AudioEmitter);
            // For example, a call at 5000 ms completes on the first Update after 6000 ms.
            if (!newFaction.Defeated)
                startChangeFaction = gameTime.TotalRealGameTime.TotalMilliseconds;
        }
        public void ControlMines(float force)
        {
            if (!CanControlMines)
                return;

            foreach(FactionEntity facE in Faction.FactionEntities)
                if(facE is Mine)
                {
                    float distance = Vector3.Distance(facE.Position, this.Position);
                    // The force points from each mine toward the player and is scaled by 100. A
                    // positive force pulls mines within 35 units in, and a negative one pushes
                    // them out.
                    if(distance < 35f)
                        (facE as Mine).ApplyForce(Vector2.Normalize(this.Position2D - facE.Position2D) * force * 100, true);
                }
        }

        public void ControlOneMine(float force)
        {
            if (!CanControlMines)
                return;

            // Mines count within 35 units and jellyfish within 65. Both kinds share closestDist,
            // so only the single nearest candidate of either kind is moved.
            FactionEntity closestMine = null;
            float closestDist = float.MaxValue;
            foreach (FactionEntity facE in Faction.FactionEntities)
            {
                float distance;
                if (facE is Mine || facE is JellyFish)
                {
                    distance = Vector3.Distance(facE.Position, this.Position);
                    if (facE is Mine)
                    {
                    if (distance < closestDist && distance < 35f)
                    {
                        closestMine = facE;
                        closestDist = distance;
                    }
                    }
                    else
                    {
                        if (distance < closestDist && distance < 65f)
                        {
                            closestMine = facE;
                            closestDist = distance;
                        }
                    }
                }
            }

            if (closestMine != null)
            {
                float factor = 1f;
                // Jellyfish move in the opposite direction to mines. With force 1, a mine is
                // pulled toward the player at 300 and a jellyfish is pushed away at 300.
                if(closestMine is JellyFish)
                    factor = -1;
                (closestMine as Unit).ApplyForce(Vector2.Normalize(this.Position2D - closestMine.Position2D) * force * factor * 300, true);
            }
        }

        /// <summary>
        /// Created on the first death and reused after that; invoking it resets the whole game
        /// through Game1.Game.Reset.
        /// </summary>
        static GuideCallback resetCallback;

        public override void Update(RealGameTime gameTime)
        {
            if (changeFaction != null && startChangeFaction + changeFactionLag < gameTime.TotalRealGameTime.TotalMilliseconds)
            {
                Faction.Remove(this);
                changeFaction.Add(this);
                // Clearing the target stops the switch from repeating on the next update.
                changeFaction = null;
            }

            base.Update(gameTime);
        }

        public override void Die()
        {
            // Died lets this block run only once. The guide is shown with priority and carries the
            // reset callback.
            if (!Died)
            {
                string line = getDeathLine();
                SpriteFont font = Game1.SpriteFont;
                TextAlign align = TextAlign.Both;
                float scale = 1f;
                Color color = Color.White;
                double visibilityTime = 4000;
                if (resetCallback == null)
                    resetCallback = new GuideCallback(()=> { Game1.Game.Reset(); });

                GuideSystem.ShowPriority(new TextGuide(line, font, align, scale, color, visibilityTime, resetCallback));


                // Instead of staying dead, the entity is revived: huge scale and armor, healed by
                // 100, and Dead cleared.
                this.Entity.ScaleFactor = 100000f;
                this.Entity.Heal(100);
                this.Entity.Armor = 10000;
                this.Entity.Dead = false;
                Died = true;
            }
        }

        string getDeathLine()
        {
            String[] lines1 ={
                "Come on, we don't have unlimited ressources you know",
                "Dammit, get your act together!",
                "Stop fooling around and do your job!",
            };
            String[] lines2 ={
                "Dammit. Next time try scouting ahead with the right stick",
                "Try again. Remember to change color when approaching an enemy!",
            };
            String[] lines3 ={
                "Get your act together agent!",
                "Try again, maybe try saving some logic bombs for later",
            };
            String[] lines4 ={
                "Try again, and go check the data entries first!",
            };

            // Levels 1 to 3 put their own hints before the generic lines, and other levels use
            // only the generic ones. Level 1 yields 5 lines, indexed 0 to 4 because Next's upper
            // bound is exclusive.
            String[] lines = null;
            switch (Game1.Level)
            {
                case 1:
                    lines = combine(lines2, lines1);
                    break;
                case 2:
                    lines = combine(lines3, lines1);
                    break;
                case 3:
                    lines = combine(lines4, lines1);
                    break;
                default:
                    lines = lines1;
                    break;
            }

            return lines[Game1.Random.Next(0, lines.Length )];
        }

        /// <summary>
        /// Returns a new array holding the first array's entries followed by the second's.
        /// </summary>
        string[] combine(string[] lines1, string[] lines2)
        {
            List<String> list = new List<string>();
            foreach (String s in lines1)
                list.Add(s);
            foreach (String s in lines2)
                list.Add(s);

            return list.ToArray();
        }
    }
}
