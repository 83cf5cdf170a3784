// Stand-in for SimpleJSON's JSONObject: keyed children in file order, Keys, Remove and compact JSON text.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONObject : JSONNode
	{
		private OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

		/// <summary>
		/// A missing key reads as a JSON null (== null).
		/// </summary>
		public override JSONNode this[string _key]
		{
			get
			{
				JSONNode _node;
				return m_Dict.TryGetValue(_key, out _node) ? _node : new JSONNull();
			}
		}

		/// <summary>
		/// The keys as string nodes (their Value is the key).
		/// </summary>
		public List<JSONNode> Keys
		{
			get
			{
				List<JSONNode> _keys = new List<JSONNode>(m_Dict.Count);
				foreach (string _key in m_Dict.Keys)
					_keys.Add(new JSONString(_key));
				return _keys;
			}
		}

		internal void Set(string _key, JSONNode _node)
		{
			m_Dict[_key] = _node;
		}

		public override JSONNode Remove(string _key)
		{
			JSONNode _node;
			if (m_Dict.Remove(_key, out _node) == false)
				return null;
			return _node;
		}

		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			return m_Dict.GetEnumerator();
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			_sb.Append('{');
			bool _first = true;
			foreach (KeyValuePair<string, JSONNode> _pair in m_Dict)
			{
				if (_first == false)
					_sb.Append(',');
				_first = false;
				WriteString(_sb, _pair.Key);
				_sb.Append(':');
				_pair.Value.WriteTo(_sb);
			}
			_sb.Append('}');
		}
	}
}
