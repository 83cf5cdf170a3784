/*
 * Sends a WWW request to the set path carrying the form fields added with AddParameter, which
 * makes it a POST. It passes the error and response text to the result callback, with an empty
 * text when an error appears before completion.
 */
using System.Collections;
using UnityEngine;

namespace Bratara
{
	public sealed class DownloadTextPacket : DownloadBasedPacket
	{
		private OnResultCallback m_ResultCallback;

		private WWWForm 		m_Form = new WWWForm ();

		public delegate void OnResultCallback (string _error, string _text);

		public DownloadTextPacket (OnResultCallback _callback)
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
			using (WWW www = new WWW (GetPath (), m_Form)){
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

		/// <summary>
		/// Fields must be added before Execute, since the form is read only when the WWW request is
		/// created.
		/// </summary>
		public void AddParameter (string _key, string _value)
		{
			m_Form.AddField (_key, _value);
		}
	}
}
