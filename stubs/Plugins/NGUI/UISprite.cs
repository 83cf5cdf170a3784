// Stand-in for NGUI's UISprite: atlas and sprite name as state; without art MakePixelPerfect keeps the size.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] private string mSpriteName = "";

	private UIAtlas mAtlas;

	protected UISpriteData mSprite;

	/// <summary>
	/// As in NGUI, a new atlas on a sprite with no name yet picks the atlas's first sprite.
	/// </summary>
	public UIAtlas atlas
	{
		get { return mAtlas; }
		set
		{
			if (mAtlas == value)
				return;

			mAtlas = value;
			mSprite = null;
			if (string.IsNullOrEmpty(mSpriteName) && mAtlas != null && mAtlas.spriteNames.Count > 0)
				mSpriteName = mAtlas.spriteNames[0];
		}
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			string _name = value ?? "";
			if (mSpriteName == _name)
				return;

			mSpriteName = _name;
			mSprite = null;
		}
	}
}
