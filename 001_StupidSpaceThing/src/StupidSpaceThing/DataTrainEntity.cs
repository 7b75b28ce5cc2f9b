/*
 * A flying entity for the data train that switches between a loaded and an unloaded model.
 * InitModel must run before any instance is built, since the constructor installs the unloaded
 * model and its transforms from the static fields. Each model's transforms are computed once in
 * InitModel, so SetModel reuses them instead of computing them again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace StupidSpaceThing
{
    class DataTrainEntity : FlyingEntity
    {
        static Model _loaded;
        static Model _unloaded;
        static Matrix[] _loadedTransforms;
        static Matrix[] _unloadedTransforms;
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
            setModel(_unloaded, _unloadedTransforms);
            DoRotateToAngle = true;
        }
        public void SetModel(bool loaded)
        {
            if (loaded)
                setModel(_loaded, _loadedTransforms);
            else
                setModel(_unloaded, _unloadedTransforms);
        }
        public override void Update(RealGameTime gameTime)
        {
            base.Update(gameTime);
        }
    }
}
