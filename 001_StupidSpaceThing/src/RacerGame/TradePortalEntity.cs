/*
 * Builds an immovable trade portal from a model that InitModel must set before any instance is
 * created. It sits 0.6 units above the given position, has very high armor, and collides as a
 * static radius-6 circle with full bounce and no friction.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RacerGame
{
    class TradePortalEntity : Entity
    {
        static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }


        public TradePortalEntity(Vector3 position)
            : base(_model, position + new Vector3(0, 0.6000001f, 0), Quaternion.Identity, 0.002f)
        {
            armor = 10000f;
            colObject = new ColCircle(this, 400f, 6f);

            colObject.Geom.RestitutionCoefficient = 1f;
            colObject.Geom.FrictionCoefficient = 0f;
            colObject.Body.IsStatic = true;
        }
    }
}
