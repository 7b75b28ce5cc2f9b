/*
 * A flying entity that switches between two shared models, loaded and unloaded. InitModel caches
 * both models and their bone transforms in static fields. The constructor starts every instance on
 * the unloaded model, and SetModel swaps between the two cached pairs without recomputing
 * transforms.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class DataTrainEntity : FlyingEntity
    {
        private static Model _loaded;
        private static Model _unloaded;

        private static Matrix[] _loadedTransforms;
        private static Matrix[] _unloadedTransforms;

        /// <summary>
        /// Must run before any instance is built, because the constructor reads the cached unloaded
        /// model and transforms.
        /// </summary>
        public static void InitModel(Model loaded, Model unloaded)
        {
            _loaded = loaded;
            _loadedTransforms = getTransforms(_loaded);
            _unloaded = unloaded;
            _unloadedTransforms = getTransforms(_unloaded);
        }

        public DataTrainEntity(Vector3 position)
            : base(null, position + Map.MaxHeightOffset, Quaternion.Identity, 0.002f)
        {
            // No model is passed to the base constructor, so the model is set here instead.
            setModel(_unloaded, _unloadedTransforms);
            DoRotateToAngle = true;
        }

        public void SetModel(bool loaded)
        {
            if (loaded) setModel(_loaded, _loadedTransforms);
            else setModel(_unloaded, _unloadedTransforms);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
