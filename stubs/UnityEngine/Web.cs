// Stand-in for Unity's WWW and WWWForm: real HTTP (or file reads) on the thread pool, finished from the loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable, IWebPoll
	{
		private readonly Task<WebResult>	m_Task;
		private WebResult					m_Result;

		public WWW(string _url) : this(_url, null, null, null)
		{
		}

		public WWW(string _url, WWWForm _form) : this(_url, null, _form, null)
		{
		}

		public WWW(string _url, byte[] _postData, Dictionary<string, string> _headers) : this(_url, _postData, null, _headers)
		{
		}

		private WWW(string _url, byte[] _postData, WWWForm _form, Dictionary<string, string> _headers)
		{
			HttpContent content = null;
			if (_form != null)
				content = new FormUrlEncodedContent(_form.m_Fields);
			else if (_postData != null)
				content = new ByteArrayContent(_postData);
			m_Task = Web.Fetch(_url, content, _headers, false);
			Player.Track(this);
		}

		bool IWebPoll.Poll()
		{
			if (!m_Task.IsCompleted)
				return false;
			m_Result = m_Task.Result;
			return true;
		}

		public bool isDone
		{
			get { return m_Result != null; }
		}

		public float progress
		{
			get { return m_Result != null ? 1f : 0f; }
		}

		public string error
		{
			get { return m_Result != null ? m_Result.m_sError : null; }
		}

		public string text
		{
			get { return m_Result != null ? Web.Text(m_Result.m_Data) : string.Empty; }
		}

		public byte[] bytes
		{
			get { return m_Result != null ? m_Result.m_Data : new byte[0]; }
		}

		public override bool keepWaiting
		{
			get { return m_Result == null; }
		}

		public void Dispose()
		{
		}

		// Form encoding: spaces become '+'.
		public static string EscapeURL(string _s)
		{
			return WebUtility.UrlEncode(_s);
		}
	}

	/// <summary>
	/// Holds string fields only; Unity's WWWForm also has AddBinaryData and exposes headers and
	/// data.
	/// </summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string _fieldName, string _value)
		{
			m_Fields.Add(new KeyValuePair<string, string>(_fieldName, _value));
		}
	}

	internal interface IWebPoll
	{
		// Called from the loop each frame; true once the request is finished and published.
		bool Poll();
	}

	internal sealed class WebResult
	{
		internal byte[]	m_Data	=	new byte[0];
		internal long	m_nCode;
		internal string	m_sError;
	}

	internal static class Web
	{
		private static readonly HttpClient s_Client = new HttpClient();

		// GAME_SERVER takes every http(s) URL whose host ends in ".example", keeping path and query.
		internal static string Resolve(string _url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(_url, UriKind.Absolute, out Uri uri))
				return _url;
			if ((uri.Scheme != "http" && uri.Scheme != "https") || !uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
				return _url;
			return server.TrimEnd('/') + uri.PathAndQuery;
		}

		// http(s) URLs, file:// URLs and plain paths. Runs on the thread pool.
		internal static Task<WebResult> Fetch(string _url, HttpContent _content, Dictionary<string, string> _headers, bool _requestStyleError)
		{
			string url = Resolve(_url);
			return Task.Run(async () =>
			{
				WebResult result = new WebResult();
				try
				{
					if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					{
						HttpRequestMessage request = new HttpRequestMessage(_content != null ? HttpMethod.Post : HttpMethod.Get, url);
						request.Content = _content;
						if (_headers != null)
						{
							foreach (KeyValuePair<string, string> header in _headers)
								request.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
						using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
						{
							result.m_Data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
							result.m_nCode = (int)response.StatusCode;
							if (result.m_nCode >= 400)
								result.m_sError = (_requestStyleError ? "HTTP/1.1 " : string.Empty) + result.m_nCode + " " + response.ReasonPhrase;
						}
					}
					else
					{
						string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
						result.m_Data = File.ReadAllBytes(path);
						result.m_nCode = 200;
					}
				}
				catch (Exception e)
				{
					result.m_Data = new byte[0];
					result.m_sError = "Cannot connect to destination host (" + e.Message + ")";
				}
				return result;
			});
		}

		// UTF-8 without a byte order mark.
		internal static string Text(byte[] _data)
		{
			if (_data == null)
				return string.Empty;
			int skip = _data.Length >= 3 && _data[0] == 0xEF && _data[1] == 0xBB && _data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(_data, skip, _data.Length - skip);
		}
	}
}
