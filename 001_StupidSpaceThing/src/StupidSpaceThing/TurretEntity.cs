/*
 * Builds the turret's model entity from a model shared by all turrets and set through InitModel.
 * The entity is raised by the map's maximum height offset and given a static collision circle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using RacerGame;

namespace StupidSpaceThing
{
    class TurretEntity : Entity
    {
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        /// <summary>
        /// InitModel must run before the first turret is built, since this passes _model to the
        /// base.
        /// </summary>
        public TurretEntity(Vector3 position)
             : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.004f)
        {
            armor = 15;

            colObject = new ColCircle(this, 50, 3);
            // Restitution 1 and friction 0 make bodies bounce off fully and slide along the
            // turret; IsStatic keeps it from being moved.
            colObject.Geom.RestitutionCoefficient = 1;
            colObject.Geom.FrictionCoefficient = 0;
            colObject.Body.IsStatic = true;
        }
    }
}
