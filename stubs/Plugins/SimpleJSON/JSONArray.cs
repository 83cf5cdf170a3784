// Stand-in for SimpleJSON's JSONArray: indexed children, Count, index-keyed enumeration and compact JSON text.
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public class JSONArray : JSONNode
	{
		private List<JSONNode> m_List = new List<JSONNode>();

		/// <summary>
		/// An index out of range reads as a JSON null (== null).
		/// </summary>
		public JSONNode this[int _index]
		{
			get
			{
				if (_index < 0 || _index >= m_List.Count)
					return new JSONNull();
				return m_List[_index];
			}
		}

		public int Count
		{
			get { return m_List.Count; }
		}

		internal void Add(JSONNode _node)
		{
			m_List.Add(_node);
		}

		public override IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
		{
			for (int i = 0; i < m_List.Count; ++i)
				yield return new KeyValuePair<string, JSONNode>(i.ToString(), m_List[i]);
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			_sb.Append('[');
			for (int i = 0; i < m_List.Count; ++i)
			{
				if (i > 0)
					_sb.Append(',');
				m_List[i].WriteTo(_sb);
			}
			_sb.Append(']');
		}
	}
}
