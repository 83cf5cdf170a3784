/*
 * Calls native iOS functions for third-party init, Google and Facebook sign-in and sign-out, and
 * Facebook image sharing, and receives their answers through public Res and ReceiveResult methods.
 * Google and Facebook sign-in share m_SignInCallback, so the latest request's callback receives
 * whichever token comes back.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using UnityEngine;

using Bratara;


public class iOSManager : SingletonGameObject<iOSManager>
{
	/// <summary>
	/// "__Internal" binds these declarations to functions linked statically into the app binary
	/// rather than to a separate library.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void NativeCallSignInWithGoogle();
	
	[DllImport("__Internal")]
	private static extern void NativeCallSignOutWithGoogle();
	
	[DllImport("__Internal")]
	private static extern void NativeCallInitThirdParty();
	
	[DllImport("__Internal")]
	private static extern void NativeCallSignInWithFacebook();
	
	[DllImport("__Internal")]
	private static extern void NativeCallSignOutWithFacebook();

	[DllImport("__Internal")]
	private static extern void NativeCallShareWithFacebook(byte[] _message, byte[] _buf, int _bufLen);
	
	
	
	private Action<string> m_SignInCallback;
	private Action<bool> m_ResultCallback;
	
	
	#region Override
	public override void DisposeObject() {}
	public override void Initialization() {}
	#endregion
	
	
	#region Google
	public void ReqInitThirdParty()
	{
		NativeCallInitThirdParty();
	}
	
	public void ReqSignInWithGoogle(Action<string> _callback)
	{
		this.m_SignInCallback = _callback;
		NativeCallSignInWithGoogle();
	}
	
	public void ReqSignOutWithGoogle()
	{
		NativeCallSignOutWithGoogle();
	}
	
	/// <summary>
	/// Invokes the callback stored by the latest sign-in request, Google or Facebook, with the
	/// returned token.
	/// </summary>
	public void ResSignInWithGoogle(string _token)
	{
		this.m_SignInCallback(_token);
	}
	#endregion
	
	
	#region Facebook
	public void ReqSignInWithFacebook(Action<string> _callback)
	{
		this.m_SignInCallback = _callback;
		NativeCallSignInWithFacebook();
	}
	
	public void ReqSignOutWithFacebook()
	{
		NativeCallSignOutWithFacebook();
	}
	
	public void ResSignInWithFacebook(string _token)
	{
		this.m_SignInCallback(_token);
	}
	#endregion
	
	
	#region Local Push
	public void RegistLocalPush(int _uid, string _title, string _content, long _addSec){}
	public void UnregistLocalPush(int _uid){}
	#endregion
	
	
	#region Facebook Share
	public void ReqShareWithFacebook(Action<bool> _resultCallback, string _message, string _hashTag, Texture2D _texture)
	{
		this.m_ResultCallback = _resultCallback;
		
		// The texture is sent as PNG bytes with their length, and the hash tag as UTF-8 bytes in
		// the message slot.
		byte[] _bytes = _texture.EncodeToPNG();
		NativeCallShareWithFacebook(Encoding.UTF8.GetBytes(_hashTag),
		                            _bytes, _bytes.Length);
	}
	
	public void ReceiveResult(string _error)
	{
		// A null or empty error string reports success; any other text reports failure.
		this.m_ResultCallback(string.IsNullOrEmpty(_error) ? true : false);
	}
	#endregion
}
