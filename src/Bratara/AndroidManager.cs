/*
 * Bridges to Java methods on the current Android activity through AndroidJavaObject, and receives
 * their answers through public methods that take a string. The two permission checks and Facebook
 * sign-in share one callback field. Each request therefore replaces the previous request's
 * callback before its reply arrives.
 */
namespace Bratara
{
	using System;
	using UnityEngine;


	public sealed class AndroidManager : SingletonGameObject<AndroidManager>
	{
		private AndroidJavaObject m_JavaObject;
		private Action<bool> m_Action;
		private Action<string> m_ActionOfADID;

		
		public override void DisposeObject()
		{
			this.m_JavaObject = null;
		}

		/// <summary>
		/// Fetches UnityPlayer.currentActivity. If this throws, the exception is swallowed and
		/// m_JavaObject stays null, so the try-wrapped calls below fall into their catch blocks.
		/// </summary>
		public override void Initialization()
		{
			try
			{
				AndroidJavaClass _Player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				m_JavaObject = _Player.GetStatic<AndroidJavaObject>("currentActivity");
				_Player = null;
			}
			catch (Exception) {}
		}

		public void PlayVibrator(long _ms)
		{
			try
			{
				this.m_JavaObject.Call("PlayVibrator", _ms);
			}
			catch (Exception) {}
		}

		/// <summary>
		/// If the Java call throws, the callback is invoked at once with false; otherwise it waits
		/// in m_Action for OnMeTapsPermission.
		/// </summary>
		public void CheckMeTapsPermission(Action<bool> _callback)
		{
			try
			{
				this.m_Action = _callback;
				this.m_JavaObject.Call("checkMetapsPermission");
			}
			catch (Exception) { _callback(false); }
		}

		public void CheckAdPopCornPermission(Action<bool> _callback)
		{
			try
			{
				this.m_Action = _callback;
				this.m_JavaObject.Call("checkAdPopCornPermission");
			}
			catch (Exception) { _callback(false); }
		}

		public void AuthenticateFacebook(Action<bool> _callback)
		{
			try
			{
				this.m_Action = _callback;
				this.m_JavaObject.Call("SignInWithFacebook");
			}
			catch (Exception) { _callback(false); }
		}

		/// <summary>
		/// Only the exact, case-sensitive text "true" counts as granted; "True" or null gives
		/// false.
		/// </summary>
		public void OnMeTapsPermission(string _result)
		{
			this.m_Action(string.Equals(_result, "true") ? true : false);
		}

		public void OnAdPopCornPermission(string _result)
		{
			this.m_Action(string.Equals(_result, "true") ? true : false);
		}

		public void OnFacebookSignIn(string _success)
		{
		}

		/// <summary>
		/// Not wrapped in try, so a missing activity or a Java failure propagates to the caller.
		/// </summary>
		public void RegistLocalPush(int _uid, string _title, string _content, long _addSec)
		{
			this.m_JavaObject.Call("RegistLocalPush", _uid, _title, _content, _addSec);
		}

		public void UnregistLocalPush(int _uid)
		{
			this.m_JavaObject.Call("UnregistLocalPush", _uid);
		}
		
		public void SetADID(string _adid)
		{
			this.m_ActionOfADID(_adid);
		}
		
		public void ShowToast(string _text)
		{
			SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(_text);
		}
	}
}
