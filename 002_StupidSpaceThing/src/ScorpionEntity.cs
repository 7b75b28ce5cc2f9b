/*
 * Builds the scorpion's flying body: armour 6, a small radius-2 collision circle with mass
 * argument 1, and drag 2. InitModel must run first, because the constructor reads the shared
 * static model.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace StupidSpaceThing
{
    class ScorpionEntity : FlyingEntity
    {
        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }

        public ScorpionEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.001f)
        {
            float radius = 2f;

            armor = 6;

            colObject = new ColCircle(this, 1.0f, radius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 2;
        }
    }
}
