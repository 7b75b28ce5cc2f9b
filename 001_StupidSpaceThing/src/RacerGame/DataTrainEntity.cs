/*
 * A flying entity that shows one of two shared models, loaded or unloaded. InitModel caches the
 * bone transforms of each model once, in static fields. InitModel must run before any instance is
 * built, because the constructor takes the unloaded pair from those fields. SetModel switches
 * between the pairs later, and Update only defers to FlyingEntity.
 */
using StupidSpaceThing;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Factories;

namespace RacerGame
{
    class DataTrainEntity : FlyingEntity
    {
        private static Model _loaded;
        private static Model _unloaded;
        private static Matrix[] _loadedTransforms;
        private static Matrix[] _unloadedTransforms;

        public static void InitModel(Model loaded, Model unloaded)
        {
            _loaded = loaded;
            _loadedTransforms = Entity.getTransforms(_loaded);

            _unloaded = unloaded;
            _unloadedTransforms = Entity.getTransforms(_unloaded);
        }

        /// <summary>
        /// The base gets no model, so it builds no transforms of its own, and the start position is
        /// raised by Map.MaxHeightOffset.
        /// </summary>
        public DataTrainEntity(Vector3 position)
            : base(null, position + Map.MaxHeightOffset, Quaternion.Identity, 0.002f)
        {
            setModel(_unloaded, _unloadedTransforms);
            DoRotateToAngle = true;
        }

        public void SetModel(bool loaded)
        {
            if (loaded)
            {
                setModel(_loaded, _loadedTransforms);
            }
            else
            {
                setModel(_unloaded, _unloadedTransforms);
            }
        }

        public override void Update(StupidSpaceThing.RealGameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
