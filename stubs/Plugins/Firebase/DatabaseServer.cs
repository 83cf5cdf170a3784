// Stand-in plumbing for Firebase Database: REST calls to the server stand-in, and JSON to and from Firebase's value types.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Database
{
	internal sealed class DatabaseResponse
	{
		public int m_nStatus;
		public string m_sETag;
		public string m_sBody;
	}

	internal static class DatabaseServer
	{
		public const string kDATABASE_URL = "https://game-database.example/";

		private const int kPRECONDITION_FAILED = 412;

		private static readonly HttpClient s_Client = new HttpClient();

		/// <summary>
		/// Sends one request for the node at _path. A 412 answer (If-Match failed) is returned;
		/// any other failure throws, which faults the caller's task.
		/// </summary>
		public static async Task<DatabaseResponse> Send(HttpMethod _method, string _path, string _json, string _ifMatch)
		{
			HttpRequestMessage request = new HttpRequestMessage(_method, GetUrl(_path));
			if (_json != null)
			{
				request.Content = new StringContent(_json, Encoding.UTF8, "application/json");
			}
			if (_ifMatch != null)
			{
				request.Headers.TryAddWithoutValidation("If-Match", _ifMatch);
			}

			using (HttpResponseMessage response = await s_Client.SendAsync(request).ConfigureAwait(false))
			{
				DatabaseResponse result = new DatabaseResponse();
				result.m_nStatus = (int)response.StatusCode;
				result.m_sBody = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				IEnumerable<string> values;
				if (response.Headers.TryGetValues("ETag", out values))
				{
					result.m_sETag = string.Join(",", values);
				}
				if (response.IsSuccessStatusCode == false && result.m_nStatus != kPRECONDITION_FAILED)
				{
					throw new HttpRequestException(_method + " " + _path + ": " + result.m_nStatus + " " + result.m_sBody);
				}
				return result;
			}
		}

		/// <summary>
		/// "https://game-database.example/<path>.json", sent where the engine's GAME_SERVER rule says.
		/// </summary>
		private static string GetUrl(string _path)
		{
			string[] segments = _path.Split('/');
			for (int i = 0; i < segments.Length; ++i)
			{
				segments[i] = Uri.EscapeDataString(segments[i]);
			}
			return UnityEngine.Player.ResolveUrl(kDATABASE_URL + string.Join("/", segments) + ".json");
		}

		public static string ToJson(object _value)
		{
			return JsonSerializer.Serialize(_value);
		}

		/// <summary>
		/// Raw JSON of a node as Firebase gives it: null for a missing node.
		/// </summary>
		public static string ToRawJson(string _body)
		{
			string json = _body.Trim();
			return (json.Length == 0 || json == "null") ? null : json;
		}

		/// <summary>
		/// Firebase's value types: Dictionary<string, object>, List<object>, long, double, string, bool or null.
		/// </summary>
		public static object ToValue(string _rawJson)
		{
			if (_rawJson == null)
			{
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(_rawJson))
			{
				return ToValue(document.RootElement);
			}
		}

		private static object ToValue(JsonElement _element)
		{
			switch (_element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dic = new Dictionary<string, object>();
					foreach (JsonProperty property in _element.EnumerateObject())
					{
						dic[property.Name] = ToValue(property.Value);
					}
					return dic;

				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in _element.EnumerateArray())
					{
						list.Add(ToValue(item));
					}
					return list;

				case JsonValueKind.String:
					return _element.GetString();

				case JsonValueKind.Number:
					long number;
					if (_element.TryGetInt64(out number))
					{
						return number;
					}
					return _element.GetDouble();

				case JsonValueKind.True:
					return true;

				case JsonValueKind.False:
					return false;
			}
			return null;
		}

		/// <summary>
		/// Raw JSON of each child of an object node, by key; empty for anything else.
		/// </summary>
		public static Dictionary<string, string> ToChildren(string _rawJson)
		{
			Dictionary<string, string> children = new Dictionary<string, string>();
			if (_rawJson == null)
			{
				return children;
			}
			using (JsonDocument document = JsonDocument.Parse(_rawJson))
			{
				if (document.RootElement.ValueKind == JsonValueKind.Object)
				{
					foreach (JsonProperty property in document.RootElement.EnumerateObject())
					{
						children[property.Name] = property.Value.GetRawText();
					}
				}
			}
			return children;
		}
	}
}
