/*
 * Load operations are enumerators, so a coroutine can yield on one and resume each frame until it
 * finishes. Current is always null, and MoveNext reports true while IsDone is false. Subclasses
 * supply Update and IsDone. The simulation variant wraps an already loaded object and is done at
 * once. The manifest variant publishes the loaded manifest on AssetBundleManager when its request
 * completes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// A coroutine keeps waiting while this returns true. That is exactly while IsDone reports
		/// false.
		/// </summary>
		public bool MoveNext()
		{
			return !IsDone ();
		}

		public void Reset()
		{}

		abstract public bool Update();

		abstract public bool IsDone();
	}

	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		abstract public T GetAsset<T>() where T : UnityEngine.Object;
	}

	public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
	{
		UnityEngine.Object m_SimulatedObject;

		public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject)
		{
			m_SimulatedObject = simulatedObject;
		}

		/// <summary>
		/// Returns null when the wrapped object is not a T.
		/// </summary>
		public override T GetAsset<T>()
		{
			return m_SimulatedObject as T;
		}

		public override bool Update()
		{
			return false;
		}

		public override bool IsDone()
		{
			return true;
		}
	}

	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type) 
			: base(bundleName, assetName, type)
		{}

		/// <summary>
		/// Returns true while the request is still loading. Once the request is done it stores the
		/// manifest and returns false, so this step runs after every Update that finds the request
		/// finished.
		/// </summary>
		public override bool Update()
		{
			base.Update();
			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
				return true;
		}
	}
}
