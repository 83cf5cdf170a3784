using System.Text;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Bratara
{
	/// <summary>
	/// 에셋 번들 매니져
	/// </summary>
	public sealed class H5BundleManager : SingletonGameObject<H5BundleManager>
	{
		/// <summary>
		/// 결과 값 
		/// </summary>
		public	enum	kRESULT_TYPE
		{
			/// <summary>
			/// Results are decided by comparing each manifest bundle against the Unity cache.
			/// </summary>
			None		=	0,		//업데이트 할 번들이 없다.
			NeedToAll	=	1,		//모든 번들 업데이트를 해야 한다.
			NeedToPart	=	2,		//일부 번들 업데이트를 해야한다.
			Error		=	3		//에러
		};

		private	Queue<DownloadBundlePacket>		m_DownloadPacket			=	new Queue<DownloadBundlePacket>();
		private Queue<AssetBundleLoadPacket>	m_LoadPacket				=	new Queue<AssetBundleLoadPacket>();
		private	ASSET_BUNDLE_DATA				m_BundleData				=	null;
		/// <summary>
		/// Loaded bundles keyed by name. Each bundle stays loaded until DisposeBundle unloads it.
		/// </summary>
		private	Dictionary<string, AssetBundle>	m_DicBundle					=	new Dictionary<string, AssetBundle>();

		private	Action<kRESULT_TYPE>			m_ResultAction				=	null;
		private	int								m_nBundleVersion			=	0;
		private	string							m_sAmazonS3RootPath			=	string.Empty;
		private	string							m_sAmazonS3SubPath			=	string.Empty;

		/// <summary>
		/// 생성자
		/// </summary>
		private H5BundleManager(){}

		/// <summary>
		/// 객체해제
		/// </summary>
		public override void DisposeObject()
		{
			m_BundleData			=	null;
			m_ResultAction			=	null;

			// Packets are disposed first, then bundles are unloaded, then the object is destroyed.
			DisposePacket();
			DisposeBundle();
			DestroyImmediate(CacheGameObject);
		}

		/// <summary>
		/// 패킷 제거
		/// </summary>
		private	void	DisposePacket()
		{
			int m_nCount =	m_DownloadPacket.Count;
			for(int i=0; i<m_nCount; ++i)
			{
				DownloadBundlePacket	m_Packet	=	m_DownloadPacket.Dequeue();
				m_Packet.DisposePacket();
				m_Packet = null;
			}
			m_DownloadPacket.Clear();

			m_nCount =	m_LoadPacket.Count;
			for(int i=0; i<m_nCount; ++i)
			{
				AssetBundleLoadPacket	m_Packet	=	m_LoadPacket.Dequeue();
				m_Packet.DisposePacket();
				m_Packet = null;
			}
			m_LoadPacket.Clear();
		}

		/// <summary>
		/// 번들 제거
		/// </summary>
		private	void	DisposeBundle()
		{
			var e = m_DicBundle.GetEnumerator();
			while(e.MoveNext())
			{
				if(e.Current.Value == null)
					continue;
				e.Current.Value.Unload(true);
			}
			m_DicBundle.Clear();
		}

		#region AmazonS3 Methods
		/// <summary>
		/// AmazonS3 Path 설정
		/// </summary>
		/// <param name="_rootPath">루트경로</param>
		/// <param name="_subPath">최하위 경로</param>
		/// <param name="_bundleVersion">번들버전</param>
		public	void	InitAmazonS3(string _rootPath, string _subPath, int _bundleVersion)
		{
			m_sAmazonS3RootPath	=	_rootPath;
			m_sAmazonS3SubPath	=	_subPath;
			m_nBundleVersion =	_bundleVersion;
		}

		/// <summary>
		/// 결과 에러
		/// </summary>
		private	void	ResError()
		{
			// Clears the callback after reporting, so an error is reported only once.
			m_ResultAction.Invoke(kRESULT_TYPE.Error);
			m_ResultAction = null;
		}

		/// <summary>
		/// AmazonS3에 있는 매니페스트파일 리스트 요청
		/// </summary>
		/// <param name="_fileName">파일명</param>
		/// <param name="_callback"></param>
		public	void	ReqBundleDataWithAmazonS3(string _fileName, Action<kRESULT_TYPE> _callback)
		{
			m_ResultAction				=	_callback;

			var m_Packet				=	new DownloadFilePacket(ResBundleDataWidthAmazonS3);
			// The URL is root + sub path + file name, joined with no separator, so each part must
			// bring its own slashes.
			m_Packet.SetPath(m_sAmazonS3RootPath + m_sAmazonS3SubPath + _fileName);
			SingletonGameObject<DownloadManager>.Instance.AddPacket(m_Packet);
		}

		/// <summary>
		/// Amazon S3에서 매니페계스트 번들 다운로드 요청
		/// </summary>
		/// <param name="_uri"></param>
		private	void	ReqManifestWidthAmazonS3(string _uri)
		{
			// Writes the manifest URL to persistentDataPath/<version>/<manifest name>.
			CachingBundleInfo(m_nBundleVersion, m_BundleData.MANIFEST_NAME, _uri);		//매니페스트 경로 캐쉬에 넣기
			var	m_Packet			=	new DownloadBundlePacket(m_BundleData.MANIFEST_NAME, ResManifestWidthAmazonS3);
			m_Packet.SetPath(_uri);
			// The manifest is requested with the hash from the bundle list, so a changed hash
			// forces a new download.
			m_Packet.SetHash(Hash128.Parse(m_BundleData.HASH));
			// The manifest bundle is kept loaded so it can be read in ResManifestWidthAmazonS3,
			// which unloads it itself.
			m_Packet.SetBundleAutoRelease(false);
			SingletonGameObject<DownloadManager>.Instance.AddPacket(m_Packet);
		}

		/// <summary>
		/// AmazonS3에 있는 번들파일 리스트 요청 결과
		/// </summary>
		/// <param name="_error">에러 여부</param>
		/// <param name="_buf">파일 내용</param>
		private	void	ResBundleDataWidthAmazonS3(string _error, byte[] _buf)
		{
			if(string.IsNullOrEmpty(_error) == false)
			{
				ResError();
				return;
			}

			string m_sJson			=	Encoding.UTF8.GetString(_buf);
			m_BundleData			=	ASSET_BUNDLE_DATA.ParseTo(m_sJson);

			string m_sManifestPath	=	m_sAmazonS3RootPath + m_sAmazonS3SubPath + m_BundleData.MANIFEST_NAME;
			ReqManifestWidthAmazonS3(m_sManifestPath);
		}
		#endregion
		/// <summary>
		/// 매니페스트 파일 요청 결과
		/// </summary>
		/// <param name="_error"></param>
		/// <param name="_bundleName"></param>
		/// <param name="_bundle"></param>
		private	void	ResManifestWidthAmazonS3(bool _error, string _bundleName, AssetBundle _bundle)
		{
			if(_error)
			{
				ResError();
				return;
			}

			AssetBundleManifest m_Manifest	=	_bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
			string[] m_AssetList			=	m_Manifest.GetAllAssetBundles();
			int m_nCount					=	m_AssetList.Length;
			for(int i=0; i<m_nCount; ++i)
			{
				string m_sBundleName		=	m_AssetList[i];
				string m_sURL				=	m_sAmazonS3RootPath + m_sAmazonS3SubPath + m_sBundleName;
				Hash128 m_Hash				=	m_Manifest.GetAssetBundleHash(m_sBundleName);
				var m_CacheBundle			=	new CachedAssetBundle(m_sBundleName, m_Hash);
				// A bundle whose exact hash is already cached only needs loading. All others are
				// queued for download and show up in GetDownloadSize.
				if(Caching.IsVersionCached(m_CacheBundle) == true)				//이미 캐쉬에 파일이 들어 있다면
				{
					var m_Packet			=	new AssetBundleLoadPacket(m_sBundleName, ResBundleDownload);
					m_Packet.SetPath(m_sURL);
					m_Packet.SetHash(m_Hash);
					m_Packet.SetBundleAutoRelease(false);
					m_LoadPacket.Enqueue(m_Packet);
				}
				else						//캐쉬에 파일이 없다면
				{
					var m_Packet			=	new DownloadBundlePacket(m_sBundleName, ResBundleDownload);
					m_Packet.SetPath(m_sURL);
					m_Packet.SetHash(m_Hash);
					m_Packet.SetBundleAutoRelease(false);
					m_DownloadPacket.Enqueue(m_Packet);
				}
			}
			// Unloads the manifest bundle once every entry has been queued.
			_bundle.Unload(true);

			// NeedToAll means every bundle is missing from the cache. For example, 3 missing out
			// of 5 gives NeedToPart.
			if(m_DownloadPacket.Count == 0)
				m_ResultAction.Invoke(kRESULT_TYPE.None);
			else
				m_ResultAction.Invoke(m_DownloadPacket.Count == m_nCount ? kRESULT_TYPE.NeedToAll : kRESULT_TYPE.NeedToPart);
		}

		#region Callback Methods
		/// <summary>
		/// 번들 데이터 다운로드 결과
		/// </summary>
		/// <param name="_error">에러 여부</param>
		/// <param name="_bundleName">번들명</param>
		/// <param name="_bundle">번들</param>
		public	void	ResBundleDownload(bool _error, string _bundleName, AssetBundle _bundle)
		{
			if(_error)
			{
				// A failed bundle has every cached version removed, so the next check queues it
				// for download again. No result is reported to the caller.
				bool m_bSuccess =	Caching.ClearAllCachedVersions(_bundleName);
				Debug.LogError("[ H5BundleManager]::ResBundleDownload ] " + _bundleName + ", Clear Bundle = " + m_bSuccess);
				return;
			}
			// Add throws if the same bundle name is loaded twice.
			m_DicBundle.Add(_bundleName, _bundle);
		}
		#endregion

		/// <summary>
		/// 어셋 다운로드 요청(패킷 큐에 쌓여있는 전체)
		/// </summary>
		public void ReqBundleDownload(DownloadBasedPacket.OnProgresCallback _callback)
		{				
			// Drains the queue, so after this call GetDownloadPacketCount returns 0.
			int m_nCount =	m_DownloadPacket.Count;
			for(int i=0; i<m_nCount; ++i)
			{
				var m_Packet =	m_DownloadPacket.Dequeue();
				m_Packet.SetProgressCallback(_callback);
				SingletonGameObject<DownloadManager>.Instance.AddPacket(m_Packet);
			}
		}

		/// <summary>
		/// 다운로드 데이터 팩 개수
		/// </summary>
		/// <returns></returns>
		public	int		GetDownloadPacketCount(){	return m_DownloadPacket.Count;		}

		/// <summary>
		/// 어셋 로드 요청
		/// </summary>
		public void ReqBundleLoad(DownloadBasedPacket.OnProgresCallback _callback)
		{
			int m_nCount =	m_LoadPacket.Count;
			for(int i=0; i<m_nCount; ++i)
			{
				var m_Packet =	m_LoadPacket.Dequeue();
				m_Packet.SetProgressCallback(_callback);
				SingletonGameObject<DownloadManager>.Instance.AddPacket(m_Packet);
			}
		}

		/// <summary>
		/// 번들 로드 개수
		/// </summary>
		/// <returns></returns>
		public	int		GetLoadPacketCount(){ return m_LoadPacket.Count; }

		/// <summary>
		/// 다운로드 해야할 번들 크기
		/// 단위 : MB
		/// </summary>
		/// <returns></returns>
		public	double	GetDownloadSize()
		{
			double m_dSize			=	0;
			var m_Enum				=	m_DownloadPacket.GetEnumerator();
			while(m_Enum.MoveNext())
			{
				var m_sBundleName	=	m_Enum.Current.GetBundleName();

				double m_dBundleSize;
				if(m_BundleData.BUNDLE_SIZE.TryGetValue(m_sBundleName, out m_dBundleSize))
					m_dSize += m_dBundleSize;
			}
			// Converts bytes to MB. For example, 5,242,880 bytes gives 5.0. Bundles missing from
			// BUNDLE_SIZE count as 0.
			return m_dSize / (1024 * 1024);	//단위 : MB
		}

		/// <summary>
		/// 다운로드 해야할 번들 크기
		/// </summary>
		/// <returns></returns>
		public	string	GetDownloadSizeToString()	{	return string.Format("{0:f2}", GetDownloadSize() );	}

		/// <summary>
		/// 번들 오브젝트 로드
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="_bundleName"></param>
		/// <param name="_fileName"></param>
		/// <returns></returns>
		public	T	LoadBundleObject<T>(string _bundleName, string _fileName) where T : UnityEngine.Object
		{
			AssetBundle m_Bundle;
			// Returns null when the bundle is not loaded, or when the asset is missing from it.
			if(m_DicBundle.TryGetValue(_bundleName, out m_Bundle) == true)
				return m_Bundle.LoadAsset<T>(_fileName);
			return null;
		}

		#region Caching

		/// <summary>
		/// 캐슁된 번들정보 가져오기
		/// </summary>
		/// <param name="_ver">버전</param>
		/// <param name="_fileName">파일명</param>
		/// <returns></returns>
		private	string	GetCachingBundleInfo(int _ver, string _fileName)
		{
			var m_Builder	=	new StringBuilder();
			m_Builder.Append(Application.persistentDataPath);
			m_Builder.Append("/");
			m_Builder.Append(_ver);
			m_Builder.Append("/");
			m_Builder.Append(_fileName);
			if(File.Exists(m_Builder.ToString()) == false)
				return string.Empty;
			return File.ReadAllText(m_Builder.ToString());
		}

		/// <summary>
		/// 캐슁된 번들정보 제거
		/// </summary>
		/// <param name="_ver">버전</param>
		public	void	ClearCache(int _ver)
		{
			// Version 0 is never deleted.
			if(_ver == 0)
				return;

			var m_sPath =	Application.persistentDataPath + "/" + _ver;
			if(Directory.Exists(m_sPath))
				Directory.Delete(m_sPath, true);
		}

		/// <summary>
		/// 번들파일 내용 캐슁
		/// </summary>
		/// <param name="_ver">버전</param>
		/// <param name="_fileName">파일명</param>
		/// <param name="_content">컨텐츠 내용</param>
		private	void	CachingBundleInfo(int _ver, string _fileName, string _content)
		{
			var m_Builder	=	new StringBuilder();
			m_Builder.Append(Application.persistentDataPath);
			m_Builder.Append("/");
			m_Builder.Append(_ver);
			if(Directory.Exists(m_Builder.ToString()) == false)
				Directory.CreateDirectory(m_Builder.ToString());

			m_Builder.Append("/");
			m_Builder.Append(_fileName);
			File.WriteAllText(m_Builder.ToString(), _content);
		}
		#endregion
	}
}
