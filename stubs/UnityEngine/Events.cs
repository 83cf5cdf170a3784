// Stand-in for Unity's UnityEvent: persistent calls made by prefabs (method by name on a target object).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		private readonly List<KeyValuePair<GameObject, string>> m_Calls = new List<KeyValuePair<GameObject, string>>();

		internal void AddPersistentCall(GameObject _target, string _methodName)
		{
			m_Calls.Add(new KeyValuePair<GameObject, string>(_target, _methodName));
		}

		internal void InvokeCalls()
		{
			foreach (KeyValuePair<GameObject, string> call in m_Calls.ToArray())
			{
				if (call.Key != null)
					Messages.SendToObject(call.Key, call.Value);
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void Invoke()
		{
			InvokeCalls();
		}
	}
}
