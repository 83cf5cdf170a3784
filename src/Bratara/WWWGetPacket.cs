/*
 * Sends a WWW request with no body, carrying the headers added through AddHeader, to the set path,
 * and reports progress each frame. It passes the error and response text to the result callback,
 * or an empty text when an error appears before completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	public sealed class WWWGetPacket : DownloadBasedPacket
	{
		private OnResultCallback m_ResultCallback;

		private Dictionary<string, string> m_DicOfHeader = new Dictionary<string, string> ();

		public delegate void OnResultCallback (string _error, string _text);

		public WWWGetPacket (OnResultCallback _callback)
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
			using (WWW www = new WWW (GetPath (), (byte[]) null, m_DicOfHeader))
			{
				while (true){
					if (www.isDone){
						InvokeProgress (www.progress);
						if (m_ResultCallback != null){
							m_ResultCallback (www.error, www.text);
						}
						break;
					}

					if (!string.IsNullOrEmpty (www.error))
					{
						if (m_ResultCallback != null){
							m_ResultCallback (www.error, string.Empty);
						}
						break;
					}

					InvokeProgress (www.progress);
					yield return null;
				}
			}

			_callback ();
		}

		public void AddHeader (string _key, string _value)
		{
			// Dictionary.Add throws on a repeated key, and headers must be added before Execute
			// builds the request.
			m_DicOfHeader.Add (_key, _value);
		}
	}
}
