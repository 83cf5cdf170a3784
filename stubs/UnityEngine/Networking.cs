// Stand-in for Unity's UnityWebRequest for asset bundles: downloads (or reads) a bundle, using and filling the bundle cache.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable, IWebPoll
	{
		private readonly string					m_sUrl;
		private readonly CachedAssetBundle		m_Cache;
		private Task<WebResult>					m_Task;
		private UnityWebRequestAsyncOperation	m_Operation;
		private string							m_sError;
		internal AssetBundle					m_Bundle;

		internal UnityWebRequest(string _url, CachedAssetBundle _cache)
		{
			m_sUrl = _url;
			m_Cache = _cache;
		}

		public string error
		{
			get { return m_sError; }
		}

		// A cached version is read from the cache; otherwise the bundle is fetched and, with a
		// non-zero hash, stored in the cache.
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			m_Operation = new UnityWebRequestAsyncOperation(this);
			string cacheFile = Caching.FilePath(m_Cache);
			bool useCache = !m_Cache.Hash.IsZero;
			if (useCache && File.Exists(cacheFile))
			{
				m_Task = Task.Run(() => new WebResult { m_Data = File.ReadAllBytes(cacheFile), m_nCode = 200 });
			}
			else
			{
				Task<WebResult> fetch = Web.Fetch(m_sUrl, null, null, true);
				m_Task = !useCache ? fetch : fetch.ContinueWith(_t =>
				{
					WebResult result = _t.Result;
					if (result.m_sError == null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, result.m_Data);
					}
					return result;
				}, TaskScheduler.Default);
			}
			Player.Track(this);
			return m_Operation;
		}

		bool IWebPoll.Poll()
		{
			if (!m_Task.IsCompleted)
				return false;
			WebResult result = m_Task.IsFaulted ? new WebResult { m_sError = m_Task.Exception.InnerException.Message } : m_Task.Result;
			m_sError = result.m_sError;
			if (m_sError == null)
			{
				try
				{
					m_Bundle = AssetBundle.FromBytes(m_Cache.Name, result.m_Data);
				}
				catch (Exception)
				{
					m_sError = "Failed to decompress data for the AssetBundle '" + m_Cache.Name + "'.";
				}
			}
			m_Operation.m_fProgress = 1f;
			m_Operation.m_bDone = true;
			return true;
		}

		/// <summary>
		/// Frees nothing here, while Unity's Dispose releases the request's native resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		private readonly UnityWebRequest m_Request;

		internal UnityWebRequestAsyncOperation(UnityWebRequest _request)
		{
			m_Request = _request;
		}

		public UnityWebRequest webRequest
		{
			get { return m_Request; }
		}
	}

	public static class UnityWebRequestAssetBundle
	{
		/// <summary>
		/// Both GetAssetBundle overloads ignore _crc here, so a bundle is never checked, while
		/// Unity fails the request when a non-zero CRC does not match.
		/// </summary>
		public static UnityWebRequest GetAssetBundle(string _uri, CachedAssetBundle _cachedAssetBundle, uint _crc)
		{
			return new UnityWebRequest(_uri, _cachedAssetBundle);
		}

		// The cache name is the file name of the URL.
		public static UnityWebRequest GetAssetBundle(string _uri, Hash128 _hash, uint _crc)
		{
			string path = Uri.TryCreate(_uri, UriKind.Absolute, out Uri uri) && !uri.IsFile ? uri.AbsolutePath : _uri;
			return new UnityWebRequest(_uri, new CachedAssetBundle(Path.GetFileName(path), _hash));
		}
	}

	public sealed class DownloadHandlerAssetBundle
	{
		private DownloadHandlerAssetBundle()
		{
		}

		public static AssetBundle GetContent(UnityWebRequest _www)
		{
			return _www.m_Bundle;
		}
	}
}
