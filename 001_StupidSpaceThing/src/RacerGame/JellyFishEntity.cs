/*
 * Flying entity for the jellyfish, placed Map.MaxHeightOffset above the given position, with armor
 * 300 and a bouncy, heavily dragged circle collider of size 14. InitModel must run before any
 * instance is built, since the constructor hands the shared model to the base.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using StupidSpaceThing;

namespace RacerGame
{
    class JellyFishEntity : FlyingEntity
    {
        static Model _model = null;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        public JellyFishEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.003f)
        {
            float size = 14f;
            armor = 300;
            colObject = new ColCircle(this, 10, size);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;

            colObject.Body.LinearDragCoefficient = 100f;
        }
    }
}
