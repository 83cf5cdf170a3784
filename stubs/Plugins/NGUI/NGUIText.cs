// Stand-in for NGUI's NGUIText: only StripSymbols, the BBCode removal that label sizes are measured after.
using System.Text;

public static class NGUIText
{
	/// <summary>
	/// Removes NGUI's BBCode: [rrggbb], [rrggbbaa], [aa], [-], [b] [i] [u] [s] [c] [sub] [sup] and
	/// their closing tags, [url=...] and [/url].
	/// </summary>
	public static string StripSymbols(string _text)
	{
		if (string.IsNullOrEmpty(_text))
			return _text;

		StringBuilder _sb = new StringBuilder(_text.Length);
		int i = 0;
		while (i < _text.Length)
		{
			if (_text[i] == '[')
			{
				int _length = SymbolLength(_text, i);
				if (_length > 0)
				{
					i += _length;
					continue;
				}
			}
			_sb.Append(_text[i]);
			++i;
		}
		return _sb.ToString();
	}

	private static int SymbolLength(string _text, int _start)
	{
		int _end = _text.IndexOf(']', _start);
		if (_end < 0)
			return 0;

		string _inner = _text.Substring(_start + 1, _end - _start - 1);
		switch (_inner)
		{
			case "-":
			case "b": case "/b":
			case "i": case "/i":
			case "u": case "/u":
			case "s": case "/s":
			case "c": case "/c":
			case "sub": case "/sub":
			case "sup": case "/sup":
			case "/url":
				return _inner.Length + 2;
		}

		if (_inner.StartsWith("url="))
			return _inner.Length + 2;

		if ((_inner.Length == 2 || _inner.Length == 6 || _inner.Length == 8) && IsHex(_inner))
			return _inner.Length + 2;

		return 0;
	}

	private static bool IsHex(string _text)
	{
		foreach (char _c in _text)
		{
			bool _hex = (_c >= '0' && _c <= '9') || (_c >= 'a' && _c <= 'f') || (_c >= 'A' && _c <= 'F');
			if (_hex == false)
				return false;
		}
		return true;
	}
}
