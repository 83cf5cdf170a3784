/*
 * Loads assets from Resources, from asset bundles through H5BundleManager, and text from
 * StreamingAssets, and caches UIAtlas components by atlas name. The setters must run before bundle
 * loading: SetResourceLoadType(true) enables it, and the target and atlas directories prefix every
 * bundle path.
 */
namespace Bratara
{
	using System;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;


	public sealed class ResourceManager : SingletonGameObject<ResourceManager>
	{
		private Action<string> m_ResultLoadToString;
		private bool m_bBundle = false;
		private string m_sBundleTargetDirectory;
		private string m_sAtlasDirectory;
		private Dictionary<string, UIAtlas> m_DicUIAtlas = new Dictionary<string, UIAtlas>();


		private ResourceManager(){}

		public override void DisposeObject()
		{
			// Stops pending StreamingAssets loads before their callback is cleared, then destroys
			// the singleton's GameObject at once.
			this.StopAllCoroutines();
			this.DisposeUIAtlas();

			m_ResultLoadToString = null;
			DestroyImmediate(CacheGameObject);
		}

		public void SetBundleTargetDirectory(string _path)
		{
			this.m_sBundleTargetDirectory = _path;
		}

		public void SetBundleAtlasDirectory(string _path)
		{
			this.m_sAtlasDirectory = _path;
		}

		public void SetResourceLoadType(bool _bundle)
		{
			this.m_bBundle = _bundle;
		}

		/// <summary>
		/// Resources 폴더 load, return : T
		/// </summary>
		public T LoadResource<T>(string _path) where T : UnityEngine.Object
		{
			return Resources.Load<T>(_path);
		}

		/// <summary>
		/// Bundle 폴더 load, return : T
		/// </summary>
		public T LoadBundleResource<T>(string _bundleName, string _path) where T : UnityEngine.Object
		{
			// The target directory is joined without a separator, so it needs its own trailing
			// slash. The bundle name is lowercased, and outside bundle mode the result is always
			// null.
			if(this.m_bBundle)
			{
				string _directory = this.m_sBundleTargetDirectory + _path;
				return SingletonGameObject<H5BundleManager>.Instance.LoadBundleObject<T>(_bundleName.ToLower(), _directory);
			}

			return null;
		}

		public T LoadBundleResource<T>(Enum _bundleName, string _pathAndExtension) where T : UnityEngine.Object
		{
			return LoadBundleResource<T>(_bundleName.ToString(), _pathAndExtension);
		}

		/// <summary>
		/// StreamingAssets 폴더 load, return : Text	
		/// 위치 : Application.streamingAssetsPath
		/// </summary>
		public void LoadStreamingAssetsToString(string _path, Action<string> _callback)
		{
			if(_callback == null)
				return;

			// Only one callback is kept, so starting a second load before the first finishes sends
			// both results to the second callback.
			m_ResultLoadToString = _callback;
			StartCoroutine(LoadStreamingAssets(_path));
		}

		private IEnumerator LoadStreamingAssets(string _path)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(Application.streamingAssetsPath);
			sb.Append("/");
			sb.Append(_path);

			WWW www = new WWW("file://" + sb.ToString());

			while(!www.isDone)
				yield return null;

			string text = Encoding.UTF8.GetString(www.bytes);
			m_ResultLoadToString.Invoke(text);

			www.Dispose();
			sb.Clear();
		}

		/// <summary>
		/// Atlas Method
		/// </summary>
		public UIAtlas LoadUIAtlas(string _bundleName, string _atlasName)
		{
			UIAtlas _atlas;
			// The cache key is the atlas name alone, so the same name requested from two bundles
			// returns whichever was loaded first.
			if(this.m_DicUIAtlas.TryGetValue(_atlasName, out _atlas))
				return _atlas;

			StringBuilder _sb = new StringBuilder();
			_sb.Append(this.m_sAtlasDirectory);
			_sb.Append("/");
			_sb.Append(_atlasName);
			_sb.Append(".prefab");

			
			// E.g. an atlas directory of "UI/Atlas" and name "Main" give "UI/Atlas/Main.prefab",
			// which LoadBundleResource then prefixes with the target directory. A null result is
			// not cached, so a later call retries the load.
			GameObject _object = LoadBundleResource<GameObject>(_bundleName, _sb.ToString());
			if(_object == null)
				return null;

			_atlas = _object.GetComponent<UIAtlas>();
			this.m_DicUIAtlas.Add(_atlasName, _atlas);
			return _atlas;
		}


		public void DisposeUIAtlas()
		{
			// Only drops the cached references held in the dictionary.
			this.m_DicUIAtlas.Clear();
		}
	}
}
