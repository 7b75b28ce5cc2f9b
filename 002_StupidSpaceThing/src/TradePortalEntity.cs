/*
 * Heavily armoured entity that shares one model set through InitModel. Each instance gets a static
 * physics circle that the simulation does not move.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class TradePortalEntity : Entity
    {
        private static Model _model;
        public static void InitModel(Model model)
        {
            _model = model;
        }

        /// <summary>
        /// The model is placed a fixed distance above the given position on Y.
        /// </summary>
        public TradePortalEntity(Vector3 position)
            : base(_model, position + new Vector3(0f, 0.6000001f, 0), Quaternion.Identity, 0.002f)
        {
            this.armor = 10000;
            this.colObject = new ColCircle(this, 400, 6);
            this.colObject.Geom.RestitutionCoefficient = 1f;
            this.colObject.Geom.FrictionCoefficient = 0f;
            this.colObject.Body.IsStatic = true;
        }
    }
}
