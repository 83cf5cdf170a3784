// Stand-in for the Firebase Realtime Database: one JSON tree in a file, read and written REST-like by path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GameServer
{
	// The tree is stored as Firebase keeps it: objects only (arrays become index-keyed objects),
	// no nulls, no empty objects. Reads render it as Firebase does: children in key order, and an
	// object whose keys are all integers with the largest below twice their count becomes an array.
	public sealed class Database
	{
		private const string kNEW_USER = "NEW_USER";
		private static readonly Regex kINDEX = new Regex("^(0|[1-9][0-9]{0,17})$");
		private static readonly JsonSerializerOptions kCOMPACT = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private static readonly JsonSerializerOptions kINDENTED = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

		private readonly object m_Lock = new object();
		private readonly string m_File;
		private readonly JsonNode m_NewUser;
		private JsonObject m_Root;

		public Database(string _file, string _seedFile)
		{
			m_File = _file;
			var seed = JsonNode.Parse(File.ReadAllText(_seedFile)).AsObject();
			m_NewUser = seed[kNEW_USER].DeepClone();
			if (File.Exists(m_File))
			{
				m_Root = JsonNode.Parse(File.ReadAllText(m_File)).AsObject();
				return;
			}

			seed.Remove(kNEW_USER);
			m_Root = Store(seed) as JsonObject ?? new JsonObject();
			Save();
		}

		public Reply Handle(string _method, string _path, string _body, string _ifMatch)
		{
			var keys = Split(_path);
			lock (m_Lock)
			{
				if (_ifMatch != null && _ifMatch != ETag(Get(keys)))
					return Answer(412, keys);

				switch (_method)
				{
					case "GET":
						break;

					case "PUT":
						Set(keys, Parse(_body));
						Save();
						break;

					case "PATCH":
						foreach (var pair in Parse(_body).AsObject())
							Set(keys.Concat(Split(pair.Key)).ToList(), pair.Value);

						Save();
						break;

					case "DELETE":
						Set(keys, null);
						Save();
						break;

					default:
						return Reply.Text(405, "method not allowed");
				}

				return Answer(200, keys);
			}
		}

		// getAllUserData: the user's node, made from NEW_USER the first time. DT answers the last
		// sign-in before this one (0 for a new user), so mail sent since then is new; GET_ALL_DT
		// takes the same value, so a device that signed in before sees it change. DT then keeps now.
		public string GetUser(string _uuid)
		{
			var keys = new List<string> { "USERS", _uuid };
			lock (m_Lock)
			{
				if (Get(keys) == null)
					Set(keys, m_NewUser);

				var dt = new List<string> { "USERS", _uuid, "DT" };
				long last = Get(dt) is JsonValue value ? value.GetValue<long>() : 0;
				Set(new List<string> { "USERS", _uuid, "GET_ALL_DT" }, JsonValue.Create(last));
				string user = ToJson(Render(Get(keys)));
				Set(dt, JsonValue.Create(Program.Now()));
				Save();
				return user;
			}
		}

		private Reply Answer(int _status, List<string> _keys)
		{
			var value = Get(_keys);
			var reply = Reply.Json(_status, ToJson(Render(value)));
			reply.ETag = ETag(value);
			return reply;
		}

		private static List<string> Split(string _path)
		{
			return _path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
		}

		private static JsonNode Parse(string _body)
		{
			return string.IsNullOrWhiteSpace(_body) ? null : JsonNode.Parse(_body);
		}

		private static string ToJson(JsonNode _node)
		{
			return _node == null ? "null" : _node.ToJsonString(kCOMPACT);
		}

		private static string ETag(JsonNode _value)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(ToJson(Render(_value)))));
		}

		private void Save()
		{
			string temp = m_File + ".tmp";
			File.WriteAllText(temp, m_Root.ToJsonString(kINDENTED));
			File.Move(temp, m_File, true);
		}

		private JsonNode Get(List<string> _keys)
		{
			JsonNode node = m_Root;
			foreach (string key in _keys)
			{
				if (!(node is JsonObject obj) || !obj.TryGetPropertyValue(key, out node))
					return null;
			}

			return node;
		}

		// Writes a value at the path (null deletes) and drops parents left empty.
		private void Set(List<string> _keys, JsonNode _value)
		{
			var value = Store(_value);
			if (_keys.Count == 0)
			{
				m_Root = value as JsonObject ?? new JsonObject();
				return;
			}

			var node = m_Root;
			for (int i = 0; i < _keys.Count - 1; ++i)
			{
				if (!(node[_keys[i]] is JsonObject child))
				{
					if (value == null)
						return;

					child = new JsonObject();
					node[_keys[i]] = child;
				}

				node = child;
			}

			if (value == null)
				node.Remove(_keys[_keys.Count - 1]);
			else
				node[_keys[_keys.Count - 1]] = value;

			Prune(m_Root, _keys, 0);
		}

		private static void Prune(JsonObject _node, List<string> _keys, int _index)
		{
			if (_index >= _keys.Count - 1 || !(_node[_keys[_index]] is JsonObject child))
				return;

			Prune(child, _keys, _index + 1);
			if (child.Count == 0)
				_node.Remove(_keys[_index]);
		}

		// A written value in stored form; {".sv":"timestamp"} becomes now in ms.
		private static JsonNode Store(JsonNode _node)
		{
			if (_node is JsonObject obj)
			{
				if (obj.Count == 1 && obj[".sv"] is JsonValue sv && sv.TryGetValue(out string name) && name == "timestamp")
					return JsonValue.Create(Program.Now());

				var result = new JsonObject();
				foreach (var pair in obj)
				{
					var child = Store(pair.Value);
					if (child != null)
						result[pair.Key] = child;
				}

				return result.Count == 0 ? null : result;
			}

			if (_node is JsonArray array)
			{
				var result = new JsonObject();
				for (int i = 0; i < array.Count; ++i)
				{
					var child = Store(array[i]);
					if (child != null)
						result[i.ToString()] = child;
				}

				return result.Count == 0 ? null : result;
			}

			return _node?.DeepClone();
		}

		private static JsonNode Render(JsonNode _node)
		{
			if (!(_node is JsonObject obj))
				return _node?.DeepClone();

			if (obj.Count == 0)
				return null;

			var keys = obj.Select(_pair => _pair.Key).ToList();
			keys.Sort(CompareKeys);
			if (keys.All(_key => kINDEX.IsMatch(_key)))
			{
				long max = keys.Max(_key => long.Parse(_key));
				if (max < 2L * keys.Count)
				{
					var array = new JsonArray();
					for (long i = 0; i <= max; ++i)
						array.Add(obj.TryGetPropertyValue(i.ToString(), out var child) ? Render(child) : null);

					return array;
				}
			}

			var result = new JsonObject();
			foreach (string key in keys)
				result[key] = Render(obj[key]);

			return result;
		}

		// Firebase key order: integer keys first by value, then the rest by string.
		private static int CompareKeys(string _a, string _b)
		{
			bool a = kINDEX.IsMatch(_a);
			bool b = kINDEX.IsMatch(_b);
			if (a && b)
				return long.Parse(_a).CompareTo(long.Parse(_b));

			if (a != b)
				return a ? -1 : 1;

			return string.CompareOrdinal(_a, _b);
		}
	}
}
