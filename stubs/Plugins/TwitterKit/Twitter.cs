// Stand-in for Twitter Kit for Unity: the local player logs in at once and every tweet is posted as one "[twitter] " log line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TwitterKit.Unity
{
	public sealed class TwitterAuthToken
	{
		public string token;
		public string secret;
	}

	public sealed class TwitterSession
	{
		public long id;
		public string userName;
		public TwitterAuthToken authToken;
	}

	public sealed class ApiError
	{
		public string message;
	}

	public static class Twitter
	{
		private static TwitterSession s_Session;

		public static TwitterSession Session
		{
			get { return s_Session; }
		}

		public static void Init()
		{
			Debug.Log("[twitter] initialized");
		}

		public static void LogIn(Action<TwitterSession> _success, Action<ApiError> _failure)
		{
			if (s_Session == null)
			{
				s_Session = new TwitterSession();
				s_Session.id = 1;
				s_Session.userName = "local_player";
				s_Session.authToken = new TwitterAuthToken { token = "token-of-local_player", secret = "secret-of-local_player" };
			}
			Debug.Log("[twitter] logged in as @" + s_Session.userName);
			_success(s_Session);
		}

		public static void Compose(TwitterSession _session, string _imageUri, string _text, string[] _hashtags, Action<string> _success, Action<ApiError> _failure, Action _cancel)
		{
			Debug.Log("[twitter] @" + _session.userName + " tweeted \"" + _text + "\" #" + string.Join(" #", _hashtags) + " with " + _imageUri);
			_success(Guid.NewGuid().ToString("N"));
		}
	}

	/// <summary>
	/// Stand-in for the parts of Twitter's web API the game reaches: the game's page, which the
	/// local player follows by opening it, and that page's follower ids.
	/// </summary>
	public static class TwitterApi
	{
		private static readonly HashSet<string> s_SetFollowedPage = new HashSet<string>();

		public static void OpenPage(string _pageUrl)
		{
			Application.OpenURL(_pageUrl);
			s_SetFollowedPage.Add(_pageUrl);
		}

		/// <summary>
		/// Twitter's followers/ids answer with string ids: the session's own id once the page was opened.
		/// </summary>
		public static void FollowerIds(TwitterSession _session, string _pageUrl, Action<string, string> _callback)
		{
			if (_session == null)
			{
				_callback("not logged in", null);
				return;
			}
			string ids = s_SetFollowedPage.Contains(_pageUrl) ? "\"" + _session.id + "\"" : string.Empty;
			Debug.Log("[twitter] follower ids of " + _pageUrl + ": [" + ids + "]");
			_callback(string.Empty, "{\"ids\":[" + ids + "],\"next_cursor\":0,\"next_cursor_str\":\"0\",\"previous_cursor\":0,\"previous_cursor_str\":\"0\"}");
		}
	}
}
