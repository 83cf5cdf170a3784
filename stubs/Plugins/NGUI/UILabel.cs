// Stand-in for NGUI's UILabel: text (BBCode kept as set) and font size; the size follows the text like a ResizeFreely label.
using System;
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = "";
	[SerializeField] private int mFontSize = 16;

	/// <summary>
	/// Reads back exactly what was set (null reads as "").
	/// </summary>
	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int fontSize
	{
		get { return mFontSize; }
		set { mFontSize = Math.Clamp(value, 0, 256); }
	}

	/// <summary>
	/// Width of the widest line after BBCode is stripped: a wide (CJK, Hangul) character takes
	/// fontSize, any other half of it. No wrapping. At least 2.
	/// </summary>
	public override int width
	{
		get
		{
			float _widest = 0f;
			foreach (string _line in Lines())
			{
				float _advance = 0f;
				foreach (char _c in _line)
					_advance += _c >= '\u1100' ? mFontSize : mFontSize * 0.5f;
				_widest = Math.Max(_widest, _advance);
			}
			return Math.Max(2, (int)Math.Ceiling(_widest));
		}
		set { }
	}

	/// <summary>
	/// One fontSize per line. At least 2.
	/// </summary>
	public override int height
	{
		get { return Math.Max(2, Lines().Length * mFontSize); }
		set { }
	}

	private string[] Lines()
	{
		return NGUIText.StripSymbols(mText).Split('\n');
	}
}
