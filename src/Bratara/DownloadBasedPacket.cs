/*
 * Base for queued download jobs. It holds the target path and an optional progress listener, and
 * leaves the download coroutine to subclasses. Subclasses call Execute's callback when they finish
 * and report progress through InvokeProgress.
 */
using System.Collections.Generic;

namespace Bratara
{
	public abstract class DownloadBasedPacket
	{
		private OnProgresCallback m_ProgressCallback = null;

		private string 			m_sPath = string.Empty;

		public abstract System.Collections.IEnumerator Execute (System.Action _callback);

		public delegate void OnProgresCallback (float _per);

		protected DownloadBasedPacket ()
		{
		}

		public virtual void DisposePacket ()
		{
			m_ProgressCallback = null;
		}

		public void SetProgressCallback (OnProgresCallback _callback)
		{
			m_ProgressCallback = _callback;
		}

		public void SetPath (string _path)
		{
			m_sPath = _path;
		}

		/// <summary>
		/// Does nothing while no listener is set, including after DisposePacket has cleared it.
		/// </summary>
		protected void InvokeProgress (float _progress)
		{
			if (m_ProgressCallback == null)
			{
				return;
			}

			m_ProgressCallback (_progress);
		}

		public string GetPath ()
		{
			return m_sPath;
		}
	}
}
