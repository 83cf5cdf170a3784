// Stand-in for Unity's Social API: the active platform (a local one until an SDK activates its own).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new LocalPlatform();

		public static ILocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			Active.ReportProgress(_achievementID, _progress, _callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string _achievementID, double _progress, Action<bool> _callback);
		void ShowAchievementsUI();
	}

	/// <summary>
	/// Empty in this stub; Unity's IUserProfile declares members such as userName and id, which
	/// nothing here can read.
	/// </summary>
	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> _callback);
		void Authenticate(Action<bool, string> _callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	// The local user signs in at once, and reports succeed; each call logs.
	internal sealed class LocalPlatform : ISocialPlatform, ILocalUser
	{
		public bool authenticated { get; private set; }

		public ILocalUser localUser
		{
			get { return this; }
		}

		public void Authenticate(Action<bool> _callback)
		{
			Authenticate((_success, _message) => _callback(_success));
		}

		public void Authenticate(Action<bool, string> _callback)
		{
			Debug.Device("social authenticate");
			authenticated = true;
			_callback(true, string.Empty);
		}

		public void ReportProgress(string _achievementID, double _progress, Action<bool> _callback)
		{
			Debug.Device("social report progress " + _achievementID + " " + _progress);
			if (_callback != null)
				_callback(true);
		}

		public void ShowAchievementsUI()
		{
			Debug.Device("social achievements ui");
		}
	}
}
