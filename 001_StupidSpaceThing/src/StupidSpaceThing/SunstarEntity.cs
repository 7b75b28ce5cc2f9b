/*
 * Defines a small flying entity with a circular collider of radius 2 that bounces moderately and
 * loses speed through linear drag. Its Update adds nothing to the base behaviour, and its shared
 * model must be set through InitModel before construction.
 */
using StupidSpaceThing.MenuSystem;
using StupidSpaceThing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;

namespace StupidSpaceThing
{
    class SunstarEntity : FlyingEntity
    {
        public SunstarEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity,
            0.00015f)
        {
            float radius = 2f;

            // Restitution 0.7 keeps 70 percent of the bounce speed, and a drag of 2 slows the body
            // when no force acts on it.
            colObject = new ColCircle(this, 1, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 2f;
        }

        public override void Update(RealGameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Shared by every sunstar and passed to the base constructor, so InitModel must run before
        /// the first sunstar is built.
        /// </summary>
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }


    }
}
