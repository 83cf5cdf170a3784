// Stand-in plumbing for Firebase Database listeners: a hidden object that polls each listened path every 0.5 s of game time.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Database
{
	/// <summary>
	/// Lives on a GameObject of its own, so its requests and events run in the frame loop and
	/// Player.Reset ends every listener with it. ValueChanged is raised with the first value read
	/// and on each change; ChildRemoved for each child key that disappears after the first read.
	/// </summary>
	public sealed class DatabaseListener : MonoBehaviour
	{
		private sealed class Watch
		{
			public string m_sPath;
			public Delegate m_Handler;
			public Task<DatabaseResponse> m_Request;
			public bool m_bRead;
			public string m_sRawJson;
			public Dictionary<string, string> m_DicChildren;
		}

		private const float kPOLL_TIME = 0.5f;

		private static DatabaseListener s_Instance;

		private List<Watch> m_ListWatch = new List<Watch>();

		private float m_fTime;

		internal static void Add(string _path, Delegate _handler)
		{
			if (s_Instance == null)
			{
				s_Instance = new GameObject("FirebaseDatabaseListener").AddComponent<DatabaseListener>();
			}
			Watch watch = new Watch();
			watch.m_sPath = _path;
			watch.m_Handler = _handler;
			s_Instance.m_ListWatch.Add(watch);
			s_Instance.Poll(watch);
		}

		internal static void Remove(string _path, Delegate _handler)
		{
			if (s_Instance == null)
			{
				return;
			}
			s_Instance.m_ListWatch.RemoveAll(watch => watch.m_sPath == _path && watch.m_Handler.Equals(_handler));
		}

		private void Update()
		{
			m_fTime += Time.deltaTime;
			bool poll = m_fTime >= kPOLL_TIME;
			if (poll)
			{
				m_fTime = 0.0f;
			}

			// Handlers may add or remove listeners, so this walks a copy.
			Watch[] watches = m_ListWatch.ToArray();
			for (int i = 0; i < watches.Length; ++i)
			{
				Watch watch = watches[i];
				if (watch.m_Request != null && watch.m_Request.IsCompleted)
				{
					Task<DatabaseResponse> request = watch.m_Request;
					watch.m_Request = null;
					if (request.IsCompletedSuccessfully && m_ListWatch.Contains(watch))
					{
						Receive(watch, DatabaseServer.ToRawJson(request.Result.m_sBody));
					}
				}
				if (poll && watch.m_Request == null)
				{
					Poll(watch);
				}
			}
		}

		private void Poll(Watch _watch)
		{
			_watch.m_Request = Task.Run(() => DatabaseServer.Send(HttpMethod.Get, _watch.m_sPath, null, null));
		}

		private void Receive(Watch _watch, string _rawJson)
		{
			bool first = _watch.m_bRead == false;
			_watch.m_bRead = true;

			EventHandler<ValueChangedEventArgs> valueChanged = _watch.m_Handler as EventHandler<ValueChangedEventArgs>;
			if (valueChanged != null)
			{
				if (first || _watch.m_sRawJson != _rawJson)
				{
					_watch.m_sRawJson = _rawJson;
					valueChanged(null, new ValueChangedEventArgs(new DataSnapshot(_rawJson)));
				}
				return;
			}

			EventHandler<ChildChangedEventArgs> childRemoved = (EventHandler<ChildChangedEventArgs>)_watch.m_Handler;
			Dictionary<string, string> children = DatabaseServer.ToChildren(_rawJson);
			if (first == false)
			{
				foreach (KeyValuePair<string, string> child in _watch.m_DicChildren)
				{
					if (children.ContainsKey(child.Key) == false)
					{
						childRemoved(null, new ChildChangedEventArgs(new DataSnapshot(child.Value)));
					}
				}
			}
			_watch.m_DicChildren = children;
		}
	}
}
