/*
 * A flying entity whose instances share one static model, with fixed armor and a circular
 * collision body set for bounce, low friction and heavy drag; it draws no life quad.
 */
namespace StupidSpaceThing
{
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework;
    
    class JellyFishEntity : FlyingEntity
    {
        /// <summary>
        /// InitModel must run before the first constructor call, because the base constructor
        /// receives whatever this field holds at that moment.
        /// </summary>
        static Model _model;

        public JellyFishEntity(Vector3 position) :
            base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.003f)
        {
            float circleRadius = 14;
            armor = 30000;
            colObject = new ColCircle(this, 6, circleRadius);
            colObject.Geom.RestitutionCoefficient = 0.7f;
            colObject.Geom.FrictionCoefficient = 0.2f;
            colObject.Body.LinearDragCoefficient = 40f;
        }

        public override void DrawLifeQuad(Camera camera)
        {
            // Returning at once means no life quad is ever drawn for this entity.
            return;
        }

        public static void InitModel(Model model)
        {
            _model = model;
        }
    }
}
