/*
 * Defines a hive: a static, heavy rectangular obstacle with 100 armor whose collider gives full
 * bounce and no friction. Its shared model must be set through InitModel before any hive is built,
 * and its life bar floats 15 units above it.
 */
using StupidSpaceThing.MenuSystem;
using StupidSpaceThing;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class HiveEntity : Entity
    {
        public HiveEntity(Vector3 position)
            : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.004f)
        {
            // The constructor places the hive at the given position plus Map.MaxHeightOffset and
            // uses the shared static model, so InitModel has to run first.
            armor = 100;
            colObject = new ColRect(this, 1400, 18, 18);
            colObject.Geom.RestitutionCoefficient = 1f;
            colObject.Geom.FrictionCoefficient = 0f;
            colObject.Body.IsStatic = true;
        }

        public override void UpdateLifeDraw()
        {
            // The life bar is drawn 15 units above the hive.
            UpdateLifeDraw(new Vector3(0, 15, 0));
        }

        private static Model _model;

        public static void InitModel(Model model)
        {
            _model = model;
        }
    }
}
