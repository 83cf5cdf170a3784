// Stand-in for SimpleJSON's leaf nodes: JSONString, JSONNumber (kept as its source text), JSONBool and JSONNull.
using System.Text;

namespace SimpleJSON
{
	public class JSONString : JSONNode
	{
		private string m_sData;

		public JSONString(string _data)
		{
			m_sData = _data;
		}

		public override string Value
		{
			get { return m_sData; }
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			WriteString(_sb, m_sData);
		}
	}

	public class JSONNumber : JSONNode
	{
		private string m_sText;

		public JSONNumber(string _text)
		{
			m_sText = _text;
		}

		public override string Value
		{
			// Returns the number's source text as written, e.g. "1.50", where SimpleJSON keeps a
			// double and gives "1.5".
			get { return m_sText; }
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			_sb.Append(m_sText);
		}
	}

	public class JSONBool : JSONNode
	{
		private bool m_bData;

		public JSONBool(bool _data)
		{
			m_bData = _data;
		}

		public override string Value
		{
			get { return m_bData ? "true" : "false"; }
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			_sb.Append(Value);
		}
	}

	public class JSONNull : JSONNode
	{
		public override string Value
		{
			get { return "null"; }
		}

		public override bool IsNull
		{
			get { return true; }
		}

		internal override void WriteTo(StringBuilder _sb)
		{
			_sb.Append("null");
		}
	}
}
