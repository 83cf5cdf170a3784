// Stand-in for Firebase Analytics: each call writes one "[analytics] " line to the log.
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
	public sealed class Parameter
	{
		internal readonly string m_sText;

		public Parameter(string _name, string _value)
		{
			m_sText = _name + "=" + _value;
		}

		public Parameter(string _name, long _value)
		{
			m_sText = _name + "=" + _value;
		}
	}

	/// <summary>
	/// Calls only write to the Unity log; Firebase Analytics itself records the events and user id
	/// and uploads them.
	/// </summary>
	public static class FirebaseAnalytics
	{
		public static void SetUserId(string _userId)
		{
			Debug.Log("[analytics] user id " + _userId);
		}

		public static void LogEvent(string _name)
		{
			Debug.Log("[analytics] " + _name);
		}

		public static void LogEvent(string _name, string _parameterName, int _parameterValue)
		{
			Debug.Log("[analytics] " + _name + " " + _parameterName + "=" + _parameterValue);
		}

		public static void LogEvent(string _name, params Parameter[] _parameters)
		{
			StringBuilder builder = new StringBuilder("[analytics] ");
			builder.Append(_name);
			for (int i = 0; i < _parameters.Length; ++i)
			{
				builder.Append(' ');
				builder.Append(_parameters[i].m_sText);
			}
			Debug.Log(builder.ToString());
		}
	}
}
