/*
 * A static entity with a shared model, drawn at scale 0.002, with a circular collision body of
 * radius 6. InitModel must be called first, because the constructor reads _model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class Pylon : Entity
    {
        private static Model _model;

        public static void InitModel(Model model) { _model = model; }

        public Pylon(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.002f)
        {
            float radius = 6;
            colObject = new ColCircle(this, 100, radius);
            // Restitution 1 with zero friction makes bodies rebound from the pylon at full speed.
            colObject.Geom.RestitutionCoefficient = 1;
            colObject.Geom.FrictionCoefficient = 0;
        }
    }
    
}
