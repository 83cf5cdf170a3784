// Stand-in for SimpleJSON's JSONNode: a parsed JSON tree with the indexers, As* views, enumeration and JSON text the game uses.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		public virtual JSONNode this[string _key]
		{
			get { return new JSONNull(); }
		}

		/// <summary>
		/// Strings as they are, numbers as their text, bools as "true"/"false", null as "null",
		/// objects and arrays as "".
		/// </summary>
		public virtual string Value
		{
			get { return ""; }
		}

		public virtual bool IsNull
		{
			get { return false; }
		}

		public JSONArray AsArray
		{
			get { return this as JSONArray; }
		}

		public JSONObject AsObject
		{
			get { return this as JSONObject; }
		}

		public double AsDouble
		{
			get
			{
				double _value;
				double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out _value);
				return _value;
			}
		}

		/// <summary>
		/// Takes the child with that key out of an object and returns it; null when there is none.
		/// </summary>
		public virtual JSONNode Remove(string _key)
		{
			return null;
		}

		/// <summary>
		/// Key/value pairs of an object; for an array the keys are the indices ("0", "1", ...).
		/// </summary>
		public virtual IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			yield break;
		}

		public override string ToString()
		{
			StringBuilder _sb = new StringBuilder();
			WriteTo(_sb);
			return _sb.ToString();
		}

		internal abstract void WriteTo(StringBuilder _sb);

		public override bool Equals(object _obj)
		{
			return ReferenceEquals(this, _obj);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static implicit operator string(JSONNode _node)
		{
			return _node == null ? null : _node.Value;
		}

		// A JSON null (and a missing key, which reads as one) equals null.
		public static bool operator ==(JSONNode _a, object _b)
		{
			if (ReferenceEquals(_a, _b))
				return true;

			bool _aNull = _a is null || _a is JSONNull;
			bool _bNull = _b is null || _b is JSONNull;
			return _aNull && _bNull;
		}

		public static bool operator !=(JSONNode _a, object _b)
		{
			return !(_a == _b);
		}

		public static JSONNode Parse(string _json)
		{
			JsonDocumentOptions _options = new JsonDocumentOptions
			{
				AllowTrailingCommas = true,
				CommentHandling = JsonCommentHandling.Skip
			};

			using (JsonDocument _doc = JsonDocument.Parse(_json.TrimStart('\uFEFF'), _options))
			{
				return FromElement(_doc.RootElement);
			}
		}

		private static JSONNode FromElement(JsonElement _element)
		{
			switch (_element.ValueKind)
			{
				case JsonValueKind.Object:
					JSONObject _obj = new JSONObject();
					foreach (JsonProperty _property in _element.EnumerateObject())
						_obj.Set(_property.Name, FromElement(_property.Value));
					return _obj;
				case JsonValueKind.Array:
					JSONArray _array = new JSONArray();
					foreach (JsonElement _item in _element.EnumerateArray())
						_array.Add(FromElement(_item));
					return _array;
				case JsonValueKind.String:
					return new JSONString(_element.GetString());
				case JsonValueKind.Number:
					return new JSONNumber(_element.GetRawText());
				case JsonValueKind.True:
					return new JSONBool(true);
				case JsonValueKind.False:
					return new JSONBool(false);
				default:
					return new JSONNull();
			}
		}

		internal static void WriteString(StringBuilder _sb, string _text)
		{
			_sb.Append('"');
			foreach (char _c in _text)
			{
				switch (_c)
				{
					case '"': _sb.Append("\\\""); break;
					case '\\': _sb.Append("\\\\"); break;
					case '\n': _sb.Append("\\n"); break;
					case '\r': _sb.Append("\\r"); break;
					case '\t': _sb.Append("\\t"); break;
					case '\b': _sb.Append("\\b"); break;
					case '\f': _sb.Append("\\f"); break;
					default:
						if (_c < ' ')
							_sb.Append("\\u").Append(((int)_c).ToString("x4"));
						else
							_sb.Append(_c);
						break;
				}
			}
			_sb.Append('"');
		}
	}
}
