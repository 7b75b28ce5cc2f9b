/*
 * Builds a static, fully bouncy, frictionless obstacle from a shared model, lifted to the map's
 * maximum height; InitModel must set that model before any instance is constructed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RacerGame {
  class HiveEntity : Entity {
    private static Model _model;

    public static void InitModel(Model model) {
      _model = model;
    }

    public HiveEntity(Vector3 position)
      : base(_model, position + Map.MaxHeightOffset, Quaternion.Identity, 0.004f) {
      armor = 100;
      colObject = new ColRect(this, 1400, 18, 18);
      colObject.Geom.RestitutionCoefficient = 1.0f;
      colObject.Geom.FrictionCoefficient = 0.0f;
      colObject.Body.IsStatic = true;
    }
  }
}
