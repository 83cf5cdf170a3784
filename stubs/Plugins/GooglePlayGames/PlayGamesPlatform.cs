// Stand-in for Google Play Games: the local player signs in at once; the game's achievements are kept as reported.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
	public sealed class PlayGamesClientConfiguration
	{
		public sealed class Builder
		{
			public Builder RequestServerAuthCode(bool _forceRefresh)
			{
				return this;
			}

			public Builder RequestIdToken()
			{
				return this;
			}

			public Builder RequestEmail()
			{
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		/// <summary>
		/// One fixed placeholder for every player and session, unlike the signed token that Play
		/// Games issues.
		/// </summary>
		private const string kID_TOKEN = "id-token-of-local-player";

		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> _callback)
		{
			Authenticate(delegate (bool _success, string _message) { _callback(_success); });
		}

		/// <summary>
		/// Always succeeds and calls back before it returns; Play Games signs in asynchronously and
		/// can fail.
		/// </summary>
		public void Authenticate(Action<bool, string> _callback)
		{
			authenticated = true;
			Debug.Log("[playgames] signed in the local player");
			_callback(true, string.Empty);
		}

		public string GetIdToken()
		{
			return authenticated ? kID_TOKEN : null;
		}

		internal void SignOut()
		{
			authenticated = false;
		}
	}

	public sealed class PlayGamesAchievement : IAchievement
	{
		public string id { get; set; }
		public double percentCompleted { get; set; }

		public bool completed
		{
			get { return percentCompleted >= 100.0; }
		}
	}

	public sealed class PlayGamesPlatform : ISocialPlatform
	{
		private static readonly PlayGamesPlatform s_Instance = new PlayGamesPlatform();

		private readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();

		private readonly Dictionary<string, PlayGamesAchievement> m_DicAchievement = new Dictionary<string, PlayGamesAchievement>();

		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance
		{
			get { return s_Instance; }
		}

		public static void InitializeInstance(PlayGamesClientConfiguration _configuration)
		{ }

		public static PlayGamesPlatform Activate()
		{
			Social.Active = s_Instance;
			return s_Instance;
		}

		public ILocalUser localUser
		{
			get { return m_LocalUser; }
		}

		public string GetIdToken()
		{
			return m_LocalUser.GetIdToken();
		}

		public void SignOut()
		{
			m_LocalUser.SignOut();
			Debug.Log("[playgames] signed out");
		}

		public void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			PlayGamesAchievement achievement;
			if (m_DicAchievement.TryGetValue(_achievementID, out achievement) == false)
			{
				achievement = new PlayGamesAchievement { id = _achievementID };
				m_DicAchievement.Add(_achievementID, achievement);
			}
			achievement.percentCompleted = Math.Max(achievement.percentCompleted, _progress);
			Debug.Log("[playgames] achievement " + _achievementID + " " + _progress + "%");
			_callback(true);
		}

		// The achievements defined for the game are the ids of its achievement table.
		public void LoadAchievements(Action<IAchievement[]> _callback)
		{
			// Achievement ids come from the game's own table file under the editor's Assets
			// folder, not from Play Games, and progress lasts only while the process runs.
			JSONArray table = JSON.Parse(File.ReadAllText(Path.Combine(Application.dataPath, "Editor Default Resources/BundleResources/Scripts/ACHIEVEMENT.json"))).AsArray;
			for (int i = 0; i < table.Count; i++)
			{
				if (m_DicAchievement.ContainsKey(table[i]["CODE"].Value) == false)
					m_DicAchievement.Add(table[i]["CODE"].Value, new PlayGamesAchievement { id = table[i]["CODE"].Value });
			}
			_callback(new List<PlayGamesAchievement>(m_DicAchievement.Values).ToArray());
		}

		public void ShowAchievementsUI()
		{
			Debug.Log("[playgames] achievements screen shown");
		}
	}
}
