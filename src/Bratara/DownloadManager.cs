/*
 * Runs queued download packets one at a time from Update, in the order they were added. The
 * running packet stays at the queue head until its Execute calls ResultDownload, which removes and
 * disposes it and frees the slot for the next frame. The connected listener hears true at each
 * start, and false once the queue empties or the manager is disposed.
 */
using System.Collections.Generic;

namespace Bratara
{
	public sealed class DownloadManager : SingletonGameObject<DownloadManager>
	{
		private Queue<DownloadBasedPacket> m_Queue = new Queue<DownloadBasedPacket> ();

		private OnConnected m_Connected;

		private bool 		m_bDownloading;

		private float 		m_fExecuteTime;

		public delegate void OnConnected (bool _connected);

		private DownloadManager ()
		{
		}

		public override void DisposeObject ()
		{
			ExecuteConnectedCallback (false);
			m_Connected = null;
			m_Queue.Clear ();

			Destroy (CacheGameObject);
		}

		private void Update ()
		{
			if (m_bDownloading || m_Queue.Count == 0)
			{
				return;
			}

			m_bDownloading = true;
			m_fExecuteTime = UnityEngine.Time.realtimeSinceStartup;
			ExecuteConnectedCallback (true);

			DownloadBasedPacket win = m_Queue.Peek ();
			StartCoroutine (win.Execute (ResultDownload));
		}

		public void SetOnConnected (OnConnected _callback)
		{
			m_Connected = _callback;
		}

		public void AddPacket (DownloadBasedPacket _packet)
		{
			m_Queue.Enqueue (_packet);
		}

		private void ResultDownload ()
		{
			// The head is the finished packet, because only one packet runs at a time.
			DownloadBasedPacket win = m_Queue.Dequeue ();
			win.DisposePacket ();
			win = null;

			if (m_Queue.Count == 0)
			{
				ExecuteConnectedCallback (false);
			}

			m_bDownloading = false;
		}

		private void ExecuteConnectedCallback (bool _connected)
		{
			if (m_Connected == null)
			{
				return;
			}

			m_Connected (_connected);
		}
	}
}
