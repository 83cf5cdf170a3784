using System.Collections.Generic;
using UnityEngine;
using Bratara;

/// <summary>
/// The string table: texts by index. It is read from Resources, since texts are needed before the
/// bundles are loaded.
/// </summary>
public sealed class TextManager : SingletonGameObject<TextManager>
{
	private Dictionary<int, string> m_DicText = new Dictionary<int, string>();

	private TextManager() { }

	public override void DisposeObject()
	{
		m_DicText.Clear();
	}

	/// <summary>
	/// Reads the TextAsset "_path/_name", a JSON array of STRING_DATA rows.
	/// </summary>
	public void LoadTextFile(string _path, string _name)
	{
		m_DicText.Clear();

		TextAsset textAsset = SingletonGameObject<ResourceManager>.Instance.LoadResource<TextAsset>(_path + "/" + _name);
		SimpleJSON.JSONArray jsonArray = SimpleJSON.JSON.Parse(textAsset.text).AsArray;
		for (int i = 0, max = jsonArray.Count; i < max; ++i)
		{
			STRING_DATA data = JsonUtility.FromJson<STRING_DATA>(jsonArray[i].ToString());
			m_DicText[data.INDEX] = data.STRING;
		}
	}

	/// <summary>
	/// An unknown index (0 included) gives an empty string.
	/// </summary>
	public string GetText(int _index)
	{
		string text;
		if (m_DicText.TryGetValue(_index, out text))
		{
			return text;
		}
		return string.Empty;
	}

	/// <summary>
	/// string.Format of the text; generic so that an int[] passes its elements, not itself.
	/// </summary>
	public string GetTextFormat<T>(int _index, params T[] _args)
	{
		object[] args = new object[_args.Length];
		for (int i = 0; i < _args.Length; ++i)
		{
			args[i] = _args[i];
		}
		return string.Format(GetText(_index), args);
	}

	/// <summary>
	/// A text picked at random from _from to _to, both included.
	/// </summary>
	public string GetRandomText(int _from, int _to)
	{
		return GetText(Random.Range(_from, _to + 1));
	}

	/// <summary>
	/// The text in NGUI color markup, e.g. "[000000]text[-]".
	/// </summary>
	public string GetTextWithColor(int _index, string _hex)
	{
		return "[" + _hex + "]" + GetText(_index) + "[-]";
	}
}
