/*
 * Defines a fixed pylon obstacle whose instances share one model and each get a collision circle
 * that objects bounce off fully and without friction.
 */
#region Using Directives

using RacerGame;

using StupidSpaceThing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;

#endregion

namespace RacerGame
{
    class Pylon2 : Entity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }


        /// <summary>
        /// InitModel must run before the first pylon is built, because the base constructor
        /// receives whatever _model holds at that moment.
        /// </summary>
        public Pylon2(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.002f)
        {
            float radius = 4;
            colObject = new ColCircle(this, 100, radius);

            // A restitution of 1 with zero friction makes objects rebound off the pylon without
            // losing speed to the contact.
            colObject.Geom.RestitutionCoefficient = 1f;
            colObject.Geom.FrictionCoefficient = 0f;
        }
    }
}
