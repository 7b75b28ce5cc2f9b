/*
 * Builds a large, heavily armoured flying body: armour 300, a 14-radius collision circle and high
 * linear drag. InitModel must run first, because the constructor reads the shared static model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class JellyFishEntity : FlyingEntity
    {
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public JellyFishEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.003f)
        {
            float radius = 14f;

            armor = 300;

            colObject = new ColCircle(this, 10f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 100;
        }
    }
}
