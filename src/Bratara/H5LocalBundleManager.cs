using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

namespace Bratara
{
	/// <summary>
	/// 게임 시작시 로컬에 있는 번들파일들을 로드하기 위함
	/// </summary>
	public sealed class H5LocalBundleManager : SingletonGameObject<H5LocalBundleManager>
	{
		/// <summary>
		/// 결과 값 
		/// </summary>
		public	enum	kRESULT_TYPE
		{
			None		=	0,		//업데이트 할 번들이 없다.
			NeedToAll	=	1,		//모든 번들 업데이트를 해야 한다.
			NeedToPart	=	2,		//일부 번들 업데이트를 해야한다.
			Error		=	3		//에러
		};

		public delegate void OnProgresCallback(float _per);

		#region Variable Declaration
		private OnProgresCallback					m_ProgressCallback	=	null;
		private ASSET_BUNDLE_DATA					m_BundleData;
		private	List<LOCAL_BUNDLE_DATA>				m_ListOfDownloadData		=	new List<LOCAL_BUNDLE_DATA>();
		private	List<LOCAL_BUNDLE_DATA>				m_ListOfLoadData			=	new List<LOCAL_BUNDLE_DATA>();
		private	int									m_nBundleVersion			=	0;
		private	Action<kRESULT_TYPE>				m_ResultAction;
		#endregion

		/// <summary>
		/// 생성자
		/// </summary>
		private H5LocalBundleManager() { }

		/// <summary>
		/// 객체 해제
		/// </summary>
		public override void DisposeObject()
		{
			m_ListOfDownloadData.Clear();
			m_ListOfLoadData.Clear();
			m_ProgressCallback		=	null;
			m_ResultAction			=	null;
		}

		/// <summary>
		/// 초기화
		/// </summary>
		public	void	Initialization(int _bundleVersion)
		{
			m_nBundleVersion		=	_bundleVersion;
		}
		
		/// <summary>
		/// 번들 오브젝트 로드
		/// </summary>
		/// <param name="_fileName"></param>
		/// <param name="_callback"></param>
		public void LoadBundleData(string _fileName, Action<kRESULT_TYPE> _callback)
		{
			m_ResultAction =	_callback;
			// An empty or unreadable list file reports Error through the callback.
			StartCoroutine(LoadStreamingAssets(_fileName, _json =>
			{
				if(string.IsNullOrEmpty(_json))
				{
					_callback.Invoke(kRESULT_TYPE.Error);
					return;
				}

				m_BundleData	=	ASSET_BUNDLE_DATA.ParseTo(_json);
				StartCoroutine(LoadLocalFile(m_BundleData.MANIFEST_NAME, Hash128.Parse(m_BundleData.HASH), ResManifest));
			}));
		}

		/// <summary>
		/// 번들 오브젝트 로드
		/// </summary>
		/// <param name="_bundleName"></param>
		/// <param name="_hash"></param>
		/// <param name="_callback"></param>
		/// <returns></returns>
		private IEnumerator LoadLocalFile(string _bundleName, Hash128 _hash, Action<bool, string, AssetBundle> _callback)
		{
			string m_sPath	=	string.Empty;
			m_sPath			=	Application.streamingAssetsPath + "/";
			var m_Bundle	=	new CachedAssetBundle(_bundleName, _hash);
			// Passing a CRC of 0 skips the CRC check. A matching cached version is used before the
			// StreamingAssets file.
			using(UnityWebRequest m_Request = UnityWebRequestAssetBundle.GetAssetBundle(m_sPath + _bundleName, m_Bundle, 0))
			{
				var m_Async = m_Request.SendWebRequest();
				while (true)
				{
					if (m_Async.isDone)
					{
						var m_assetBundle =	DownloadHandlerAssetBundle.GetContent(m_Request);
						// A request that failed leaves no bundle; that is reported as an error.
						_callback.Invoke(m_assetBundle == null, _bundleName, m_assetBundle);
						InvokeProgress(m_Async.progress);
						break;
					}
					else
					{
						if(string.IsNullOrEmpty(m_Async.webRequest.error) == false)
						{
							_callback.Invoke(true, _bundleName, null);
							break;
						}

						InvokeProgress(m_Async.progress);
					}
					yield return null;
				}
			}
		}

		/// <summary>
		/// 메니페스트 로드 요청 결과
		/// </summary>
		/// <param name="_error"></param>
		/// <param name="_bundleName"></param>
		/// <param name="_bundle"></param>
		private void ResManifest(bool _error, string _bundleName, AssetBundle _bundle)
		{
			if (_error)
			{
				ResError();
				return;
			}

			AssetBundleManifest m_Manifest	=	_bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
			string[] m_AssetList			=	m_Manifest.GetAllAssetBundles();
			int m_nCount =	m_AssetList.Length;
			for (int i = 0; i < m_nCount; ++i)
			{
				string m_sBundleName		=	m_AssetList[i];
				Hash128 m_Hash				=	m_Manifest.GetAssetBundleHash(m_sBundleName);
				var m_CacheBundle			=	new CachedAssetBundle(m_sBundleName, m_Hash);
				// Uses the same hash-based cache check as H5BundleManager, so both report the same
				// result for a given cache state.
				if (Caching.IsVersionCached(m_CacheBundle))					//캐쉬에 파일이 들어 있다면
				{
					m_ListOfLoadData.Add( new LOCAL_BUNDLE_DATA(m_sBundleName, m_Hash) );
				}
				else														//캐쉬에 파일이 없다면
				{
					m_ListOfDownloadData.Add( new LOCAL_BUNDLE_DATA(m_sBundleName, m_Hash) );
				}
			}
			_bundle.Unload(true);

			// Same rule as the cloud path: NeedToAll only when every bundle is missing.
			if(m_ListOfDownloadData.Count == 0)
				m_ResultAction.Invoke(kRESULT_TYPE.None);
			else
				m_ResultAction.Invoke(m_ListOfDownloadData.Count == m_nCount ? kRESULT_TYPE.NeedToAll : kRESULT_TYPE.NeedToPart);
		}

		#region Load
		/// <summary>
		/// 로컬파일 로드
		/// </summary>
		/// <param name="_path">경로</param>
		/// <param name="_callback"></param>
		/// <returns></returns>
		private IEnumerator LoadStreamingAssets(string _path, Action<string> _callback)
		{
			string m_sPath	=	string.Empty;
			m_sPath			=	Application.streamingAssetsPath + "/" + _path;

			// Uses WWW so it can also read StreamingAssets on platforms where that folder lives
			// inside the app package. Errors are not checked, so a failed read yields an empty
			// string.
			WWW m_WWW		=	new WWW(m_sPath);
			while(!m_WWW.isDone)
				yield return	null;

			string m_sJson	=	System.Text.Encoding.UTF8.GetString(m_WWW.bytes);
			_callback.Invoke(m_sJson);
			m_WWW.Dispose();
		}
		#endregion

		#region Packet
		/// <summary>
		/// 다운로드 패킷 개수
		/// </summary>
		/// <returns></returns>
		public	int		GetDownloadPacketCount(){ return m_ListOfDownloadData.Count; }

		/// <summary>
		/// 번들 다운로드 요청
		/// </summary>
		/// <param name="_callback"></param>
		/// <returns></returns>
		public void ReqBundleDownload(OnProgresCallback _callback)
		{
			// Loads one bundle at a time; each completion starts the next, until the list is
			// empty.
			SetProgressCallback(_callback);
			if(m_ListOfDownloadData.Count == 0)
				return;

			LOCAL_BUNDLE_DATA m_Data	=	m_ListOfDownloadData[0];
			m_ListOfDownloadData.RemoveAt(0);
			StartCoroutine( LoadLocalFile(m_Data.NAME, m_Data.HASH, (_error, _bundleName, _bundle) =>
			{
				// Loaded bundles are stored in H5BundleManager, so LoadBundleObject finds them
				// there.
				SingletonGameObject<H5BundleManager>.Instance.ResBundleDownload(_error, _bundleName, _bundle);
				ReqBundleDownload(_callback);
			}));
		}

		/// <summary>
		/// 해당 이넘의 번들을 다운로드 요청
		/// </summary>
		/// <param name="_enum"></param>
		/// <param name="_callback"></param>
		public void ReqBundleDownload(Enum _enum, Action _callback)
		{
			if (m_ListOfDownloadData.Count == 0)
			{
				_callback();
				return;
			}

			LOCAL_BUNDLE_DATA m_Data =	m_ListOfDownloadData.Find((foundData) =>
            {
				// Matches the lowercased enum name, so bundle names must be lowercase.
				if (string.Equals(foundData.NAME, _enum.ToString().ToLower()))
					return true;
				return false;
			});
			// If that bundle is not pending, the callback still runs at once.
			if(m_Data == null)
            {
				_callback();
				return;
            }
            else
            {
				m_ListOfDownloadData.Remove(m_Data);	
			}
			StartCoroutine(LoadLocalFile(m_Data.NAME, m_Data.HASH, (_error, _bundleName, _bundle) =>
            {
				SingletonGameObject<H5BundleManager>.Instance.ResBundleDownload(_error, _bundleName, _bundle);
				_callback();
			}));
		}
		
		/// <summary>
		/// 번들 로드 요청
		/// </summary>
		/// <param name="_callback"></param>
		/// <returns></returns>
		public void ReqBundleLoad(OnProgresCallback _callback)
		{
			// Loads bundles one after another, the same way as the download chain.
			SetProgressCallback(_callback);
			if(m_ListOfLoadData.Count == 0)
				return;

			LOCAL_BUNDLE_DATA m_Data	=	m_ListOfLoadData[0];
			m_ListOfLoadData.RemoveAt(0);
			StartCoroutine( LoadLocalFile(m_Data.NAME, m_Data.HASH, (_error, _bundleName, _bundle) =>
			{
				SingletonGameObject<H5BundleManager>.Instance.ResBundleDownload(_error, _bundleName, _bundle);
				ReqBundleLoad(_callback);
			}));
		}

		/// <summary>
		/// 다운로드 해야할 번들 크기
		/// 단위 : MB
		/// </summary>
		/// <returns></returns>
		public	double	GetDownloadSize()
		{
			double m_dSize		=	0;
			int m_nCount		=	m_ListOfDownloadData.Count;
			var m_BundleData	=	m_ListOfDownloadData;
			for(int i=0; i<m_nCount; ++i)
			{
				var m_BundleInfo = m_BundleData[i];
				double m_dBundleSize;
				if(this.m_BundleData.BUNDLE_SIZE.TryGetValue(m_BundleInfo.NAME, out m_dBundleSize))
					m_dSize += m_dBundleSize;
			}
			// Converts bytes to MB; bundles missing from the size table count as 0.
			return m_dSize / (1024 * 1024);	//단위 : MB
		}

		/// <summary>
		/// 다운로드 해야할 번들 크기
		/// </summary>
		/// <returns></returns>
		public	string	GetDownloadSizeToString(){	return string.Format("{0:f2}", GetDownloadSize() );	}

		/// <summary>
		/// 로드 해야할 번들 개수
		/// </summary>
		/// <returns></returns>
		public	int		GetLoadCount()			{ return m_ListOfLoadData.Count;	}
		#endregion

		#region Action Methods

		/// <summary>
		/// 다운로드 처리 결과 요청
		/// </summary>
		/// <param name="_callback"></param>
		public	void	SetProgressCallback(OnProgresCallback _callback)
		{
			m_ProgressCallback	=	_callback;
		}

		/// <summary>
		/// 프로그래스 콜백
		/// </summary>
		/// <param name="_per"></param>
		private void InvokeProgress(float _per)
		{
			if(m_ProgressCallback != null)
				m_ProgressCallback(_per);
		}

		/// <summary>
		/// 다운로드 결과 에러
		/// </summary>
		private	void	ResError()
		{
			m_ResultAction.Invoke(kRESULT_TYPE.Error);
			m_ResultAction	=	null;
		}
		#endregion
	}
}
