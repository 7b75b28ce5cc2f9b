/*
 * Turret entity sharing one model set through InitModel; each instance sits at the given position
 * plus Map.MaxHeightOffset.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class TurretEntity : Entity
    {
        private static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public TurretEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.004f)
        {
            armor = 10f;
            colObject = new ColCircle(this, 50, 3f);
            colObject.Geom.RestitutionCoefficient = 1f;
            colObject.Geom.FrictionCoefficient = 0f;
            // Static, so bodies that hit it bounce off (restitution 1, no friction) without moving
            // it.
            colObject.Body.IsStatic = true;
        }
    }
}
