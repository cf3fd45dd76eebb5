// Stand-in for the engine's asset bundles (AsyncOperation, AssetBundle, AssetBundleRequest, AssetBundleManifest): a bundle serves its assets from Resources.
namespace UnityEngine
{
    // Completes on the first engine frame after it was started.
    public class AsyncOperation : YieldInstruction
    {
        private readonly int startFrame = Time.frameCount;

        public bool isDone
        {
            get { return Time.frameCount != startFrame; }
        }

        public float progress
        {
            get { return isDone ? 1f : 0f; }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal AssetBundleRequest(Object loaded)
        {
            this.loaded = loaded;
        }

        public Object asset
        {
            get { return isDone ? loaded : null; }
        }
    }

    public class AssetBundleManifest : Object
    {
    }

    public class AssetBundle : Object
    {
        // The manifest bundle's manifest is asked for by this name.
        private const string ManifestAssetName = "AssetBundleManifest";

        // Any path: every bundle serves the same Resources.
        public static AssetBundle LoadFromFile(string path)
        {
            return new AssetBundle();
        }

        // An asset of the bundle is the Resources asset at its name; a manifest is made fresh.
        public AssetBundleRequest LoadAssetAsync(string name, System.Type type)
        {
            Object asset;
            if (type == typeof(AssetBundleManifest) && name == ManifestAssetName)
            {
                asset = new AssetBundleManifest();
            }
            else
            {
                asset = Resources.Load(name);
                if (asset != null && !type.IsInstanceOfType(asset)) asset = null;
            }
            return new AssetBundleRequest(asset);
        }
    }
}
