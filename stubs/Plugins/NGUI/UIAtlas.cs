// Stand-in for NGUI's UIAtlas: a component listing its sprite names; GetSprite answers from that list.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	private Dictionary<string, UISpriteData> m_DicSprite = new Dictionary<string, UISpriteData>();

	/// <summary>
	/// The sprite of that name, or null when the atlas has none.
	/// </summary>
	public UISpriteData GetSprite(string _name)
	{
		if (string.IsNullOrEmpty(_name) || spriteNames.Contains(_name) == false)
			return null;

		UISpriteData _sprite;
		if (m_DicSprite.TryGetValue(_name, out _sprite) == false)
		{
			_sprite = new UISpriteData();
			_sprite.name = _name;
			m_DicSprite.Add(_name, _sprite);
		}
		return _sprite;
	}
}
