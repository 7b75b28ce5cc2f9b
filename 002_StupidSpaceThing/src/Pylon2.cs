/*
 * Entity that uses one shared model, which InitModel must set before any Pylon2 is built, because
 * the constructor passes it to the base.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class Pylon2 : Entity
    {
        private static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public Pylon2(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.002f)
        {
            float radius = 4f;
            this.colObject = new ColCircle(this, 100, radius);
            // With restitution 1 and zero friction, bodies bounce off the pylon at full strength
            // and lose no speed to friction.
            this.colObject.Geom.RestitutionCoefficient = 1f;
            this.colObject.Geom.FrictionCoefficient = 0f;
        }
    }
}
