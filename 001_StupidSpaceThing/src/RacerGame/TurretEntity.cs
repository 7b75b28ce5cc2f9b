/*
 * Stationary turret entity. InitModel must set the shared model before any turret is built. Each
 * turret is raised by Map.MaxHeightOffset and has armor 15 and a static, fully bouncy,
 * frictionless circle of radius 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame
{
    class TurretEntity : Entity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public TurretEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.004f)
        {
            armor = 15f;

            colObject = new ColCircle(this, 50f, 3f);
            colObject.Geom.RestitutionCoefficient = 1f;
            colObject.Geom.FrictionCoefficient = 0f;
            colObject.Body.IsStatic = true;
        }
    }
}
