/*
 * Loads one asset bundle through UnityWebRequestAssetBundle, using GetPath with the hash and CRC,
 * which must be set before Execute runs. Execute waits for the cache, sends the request and polls
 * it each frame, passing progress on as it goes. It then hands the bundle to the result callback
 * given at construction. If the request fails, the result callback gets an error flag and a null
 * bundle, and then the completion action passed to Execute is invoked.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections;

namespace Bratara
{
	/// <summary>
	/// 에셋번들을 로드하고 메모리에 적재시키는 패킷
	/// </summary>
	public sealed class AssetBundleLoadPacket : DownloadBasedPacket
	{
		public delegate void OnResultCallback(bool _error, string _bundleName, AssetBundle _bundle);
		private OnResultCallback	m_ResultCallback	=	null;
		private string				m_sBundleName		=	string.Empty;
		/// <summary>
		/// A CRC of zero makes Unity skip the CRC check on the loaded bundle.
		/// </summary>
		private	uint				m_uCRC				=	0u;
		private	Hash128				m_Hash;
		/// <summary>
		/// When true, which is the default, the bundle and all objects loaded from it are unloaded
		/// right after the result callback returns, so the receiver must finish with it inside that
		/// callback.
		/// </summary>
		private bool				m_bAutoRelease		=	true;

		/// <summary>
		/// 생성자
		/// </summary>
		/// <param name="_bundleName"></param>
		/// <param name="_callback"></param>
		public AssetBundleLoadPacket(string _bundleName, OnResultCallback _callback)
		{
			m_sBundleName =	 _bundleName;
			m_ResultCallback = _callback;
		}

		/// <summary>
		/// 패킷제거
		/// </summary>
		public override void DisposePacket()
		{
			base.DisposePacket();

			m_ResultCallback = null;
		}

		/// <summary>
		/// 패킷실행
		/// </summary>
		/// <param name="_callback"></param>
		/// <returns></returns>
		public override IEnumerator Execute(Action _callback)
		{
			// Cached bundle requests need the cache system to be ready, so this yields one frame
			// at a time until it is.
			while(!Caching.ready)
				yield return null;

			bool m_bError = false;
			using(UnityWebRequest m_Request =	UnityWebRequestAssetBundle.GetAssetBundle(GetPath(), m_Hash, m_uCRC))
			{
				if (string.IsNullOrEmpty(m_Request.error))
				{
					var m_Async =	m_Request.SendWebRequest();
					while(true)
					{
						if(m_Async.isDone)
						{
							try
							{
								AssetBundle m_Bundle =	DownloadHandlerAssetBundle.GetContent(m_Request);
								if (m_Bundle != null)
								{
									m_ResultCallback.Invoke(false, m_sBundleName, m_Bundle);
									InvokeProgress(m_Async.progress);

									if(m_bAutoRelease)
										m_Bundle.Unload(true);
								}
								else
								{
									m_bError = true;
								}
							}
							catch(Exception)
							{
								m_bError = true;
							}
							break;
						}
						else
						{
							if(!string.IsNullOrEmpty(m_Async.webRequest.error))
							{
								m_bError = true;
								break;
							}
							InvokeProgress(m_Async.progress);
						}
						yield return null;
					}
				}
				else
				{
					m_bError = true;
				}
			}
			// Every failure branch only sets the flag, so the error report is made once, after the
			// request has been disposed.
			if(m_bError)
				m_ResultCallback.Invoke(true, m_sBundleName, null);

			_callback.Invoke();
		}


		#region Set Methods
		/// <summary>
		/// 에셋번들의 CRC를 설정한다.
		/// </summary>
		/// <param name="_crc"></param>
		public void SetCRC(uint _crc)
		{
			m_uCRC = _crc;
		}

		/// <summary>
		/// 에셋번들의 해시를 설정한다.
		/// </summary>
		/// <param name="_hash"></param>
		public void SetHash(Hash128 _hash)
		{
			m_Hash = _hash;
		}

		/// <summary>
		/// 에셋번들을 자동으로 없에준다.
		/// </summary>
		/// <param name="_enable">True = 사용 / False = 사용안함</param>
		public void SetBundleAutoRelease(bool _enable) { m_bAutoRelease = _enable; }

		#endregion
	}
}
