/*
 * Fetches the bytes at the set path with Unity's WWW, reporting progress each frame. It passes the
 * error text and the bytes to the result callback before signalling completion.
 */
using System.Collections;
using UnityEngine;

namespace Bratara
{
	public sealed class DownloadFilePacket : DownloadBasedPacket
	{
		private OnResultCallback m_ResultCallback;

		public delegate void OnResultCallback (string _error, byte[] _buf);

		public DownloadFilePacket (OnResultCallback _callback)
		{
			m_ResultCallback = _callback;
		}

		public override void DisposePacket ()
		{
			base.DisposePacket ();

			m_ResultCallback = null;
		}

		public override IEnumerator Execute (System.Action _callback)
		{
			using (WWW www = new WWW (GetPath ()))
			{
				while (true)
				{
					// This is checked before the first yield, so a request that is already done
					// reports without waiting a frame; the error passed here may be null on
					// success.
					if (www.isDone)
					{
						InvokeProgress (www.progress);
						if (m_ResultCallback != null)
						{
							m_ResultCallback (www.error, www.bytes);
						}
						break;
					}

					if (!string.IsNullOrEmpty (www.error))
					{
						if (m_ResultCallback != null)
						{
							m_ResultCallback (www.error, null);
						}
						break;
					}

					InvokeProgress (www.progress);
					yield return null;
				}
			}

			_callback ();
		}
	}
}
