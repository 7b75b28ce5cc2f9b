/*
 * Static round obstacle: every Pylon shares the model set by InitModel, which must run before any
 * Pylon is built, and draws it at scale 0.002.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

namespace RacerGame
{
    class Pylon : Entity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public Pylon(Vector3 position)
            : base(_model, position, Quaternion.Identity, 0.002f)
        {
            float radius = 6;
            colObject = new ColCircle(this, 100, radius);
            // Restitution 1 and zero friction make colliding bodies bounce off fully.
            colObject.Geom.RestitutionCoefficient = 1;
            colObject.Geom.FrictionCoefficient = 0;
        }
    }
}
