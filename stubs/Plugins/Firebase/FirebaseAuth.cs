// Stand-in for Firebase Auth: anonymous sign-in makes a new random uid, a provider sign-in a uid fixed by its token.
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Auth
{
	public sealed class Credential
	{
		internal readonly string m_sProviderToken;

		internal Credential(string _provider, string _token)
		{
			m_sProviderToken = _provider + ":" + _token;
		}
	}

	public static class FacebookAuthProvider
	{
		public static Credential GetCredential(string _accessToken)
		{
			return new Credential("facebook.com", _accessToken);
		}
	}

	public static class TwitterAuthProvider
	{
		public static Credential GetCredential(string _token, string _secret)
		{
			return new Credential("twitter.com", _token + ":" + _secret);
		}
	}

	public static class GoogleAuthProvider
	{
		public static Credential GetCredential(string _idToken, string _accessToken)
		{
			return new Credential("google.com", _idToken);
		}
	}

	public sealed class FirebaseUser
	{
		private readonly string m_sUserId;

		internal FirebaseUser(string _userId)
		{
			m_sUserId = _userId;
		}

		public string UserId
		{
			get { return m_sUserId; }
		}
	}

	public sealed class FirebaseAuth
	{
		private static readonly FirebaseAuth s_Instance = new FirebaseAuth();

		public static FirebaseAuth DefaultInstance
		{
			get { return s_Instance; }
		}

		public Task<FirebaseUser> SignInAnonymouslyAsync()
		{
			string uid = Convert.ToHexString(RandomNumberGenerator.GetBytes(14)).ToLowerInvariant();
			Debug.Log("[auth] signed in anonymously as " + uid);
			return Task.FromResult(new FirebaseUser(uid));
		}

		/// <summary>
		/// Any token is accepted, and the uid is a hash of the provider and token, so a new token
		/// for the same account gives a new uid; Firebase checks the token and keeps one uid per
		/// account.
		/// </summary>
		public Task<FirebaseUser> SignInWithCredentialAsync(Credential _credential)
		{
			byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(_credential.m_sProviderToken));
			string uid = Convert.ToHexString(hash, 0, 14).ToLowerInvariant();
			Debug.Log("[auth] signed in with a credential as " + uid);
			return Task.FromResult(new FirebaseUser(uid));
		}

		public void SignOut()
		{
			Debug.Log("[auth] signed out");
		}
	}
}
