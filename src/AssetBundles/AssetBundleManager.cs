using UnityEngine;
using System.Collections.Generic;

namespace AssetBundles
{
	/// <summary>
	/// Keeps the loaded bundles and the manifest, and updates the running load operations once a
	/// frame until each says it needs no more updates.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		static Dictionary<string, AssetBundle> m_LoadedAssetBundles = new Dictionary<string, AssetBundle>();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		/// <summary>
		/// Loads the manifest bundle and starts reading its manifest.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize(string manifestBundleName)
		{
			if (FindObjectOfType<AssetBundleManager>() == null)
			{
				GameObject go = new GameObject("AssetBundleManager");
				go.AddComponent<AssetBundleManager>();
				DontDestroyOnLoad(go);
			}

			LoadAssetBundle(manifestBundleName);
			AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
			m_InProgressOperations.Add(operation);
			return operation;
		}

		public static void LoadAssetBundle(string assetBundleName)
		{
			if (!m_LoadedAssetBundles.ContainsKey(assetBundleName))
				m_LoadedAssetBundles[assetBundleName] = AssetBundle.LoadFromFile(assetBundleName);
		}

		public static AssetBundle GetLoadedAssetBundle(string assetBundleName)
		{
			AssetBundle bundle;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		void Update()
		{
			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update())
					m_InProgressOperations.RemoveAt(i);
				else
					i++;
			}
		}
	}
}
