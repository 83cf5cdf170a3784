/*
 * Downloads an asset bundle through Unity's cache, keyed by the bundle name and the set hash and
 * checked against the set CRC. It hands the bundle to the result callback, then reports progress
 * and, by default, unloads it. SetPath, SetHash and SetCRC must be called before Execute, because
 * their values are read when the request is built.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Bratara
{
	public sealed class DownloadBundlePacket : DownloadBasedPacket
	{
		private OnResultCallback m_ResultCallback;

		private string 			m_sBundleName;

		private uint 			m_uCRC;
		private Hash128 		m_Hash;

		private bool 			m_bAutoRelease = true;

		public delegate void OnResultCallback (bool _error, string _bundleName, AssetBundle _bundle);

		public DownloadBundlePacket (string _bundleName, OnResultCallback _callback)
		{
			m_sBundleName = _bundleName;
			m_ResultCallback = _callback;
		}

		public override void DisposePacket ()
		{
			base.DisposePacket ();

			m_ResultCallback = null;
		}

		public override IEnumerator Execute (System.Action _callback)
		{
			// The cache must be ready before a CachedAssetBundle request can be built, so this
			// polls once per frame.
			while (!Caching.ready)
			{
				yield return null;
			}

			CachedAssetBundle cacheBundle = new CachedAssetBundle (m_sBundleName, m_Hash);

			using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle (GetPath (), cacheBundle, m_uCRC))
			{
				UnityWebRequestAsyncOperation async = request.SendWebRequest ();

				while (true)
				{
					yield return null;

					if (async.isDone && string.IsNullOrEmpty (async.webRequest.error))
					{
						AssetBundle bundle = DownloadHandlerAssetBundle.GetContent (request);

						// The result callback is invoked without a null check, so it must be set
						// and the packet must not yet be disposed.
						m_ResultCallback (false, m_sBundleName, bundle);

						yield return SingletonObject<YieldManager>.Instance.GetYield (0.5f);

						InvokeProgress (async.progress * 1);

						yield return SingletonObject<YieldManager>.Instance.GetYield (0.5f);

						// Unload(true) also destroys every asset loaded from the bundle, so with
						// auto release on, objects the callback took from it are gone two waits
						// after it returns.
						if (m_bAutoRelease)
						{
							bundle.Unload (true);
						}

						yield return SingletonObject<YieldManager>.Instance.GetYield (0.5f);

						break;
					}

					if (!string.IsNullOrEmpty (async.webRequest.error))
					{
						m_ResultCallback (true, m_sBundleName, null);
						break;
					}

					InvokeProgress (async.progress * 1);
				}
			}

			_callback ();
		}

		public void SetCRC (uint _crc)
		{
			m_uCRC = _crc;
		}

		public void SetHash (Hash128 _hash)
		{
			m_Hash = _hash;
		}

		public void SetBundleAutoRelease (bool _enable)
		{
			m_bAutoRelease = _enable;
		}

		public string GetBundleName ()
		{
			return m_sBundleName;
		}
	}
}
