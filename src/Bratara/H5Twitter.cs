using System;
using TwitterKit.Unity;

namespace Bratara
{
	/// <summary>
	/// Twitter: sign-in, tweets with an image, and the follower check of the game's page.
	/// </summary>
	public sealed class H5Twitter : SingletonObject<H5Twitter>
	{
		private string m_sPageUrl;

		public void Initialization(string _pageUrl, string _accessToken, string _accessTokenSecret, string _apiKey, string _apiSecret, string _bundleId)
		{
			m_sPageUrl = _pageUrl;
		}

		public void Authenticate(Action<bool> _callback)
		{
			if (Twitter.Session != null)
			{
				_callback(true);
				return;
			}

			Twitter.LogIn(
				delegate (TwitterSession _session) { _callback(true); },
				delegate (ApiError _error) { _callback(false); });
		}

		public TwitterSession GetSession()
		{
			return Twitter.Session;
		}

		public string GetSessionID()
		{
			TwitterSession session = Twitter.Session;
			return (session != null) ? session.id.ToString() : string.Empty;
		}

		public void Tweet(string _imagePath, string _text, string[] _hashtags, Action<bool> _callback)
		{
			TwitterSession session = Twitter.Session;
			if (session == null)
			{
				_callback(false);
				return;
			}

			Twitter.Compose(session, _imagePath, _text, _hashtags,
				delegate (string _tweetId) { _callback(true); },
				delegate (ApiError _error) { _callback(false); },
				delegate () { _callback(false); });
		}

		/// <summary>
		/// Followers of the game's page, as Twitter's followers/ids JSON; a non-empty error means failure.
		/// </summary>
		public void FollowerIds(Action<string, string> _callback)
		{
			TwitterApi.FollowerIds(Twitter.Session, m_sPageUrl, _callback);
		}

		public void OpenURL() { TwitterApi.OpenPage(m_sPageUrl); }
	}
}
