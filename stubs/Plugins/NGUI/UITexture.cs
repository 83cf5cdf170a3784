// Stand-in for NGUI's UITexture: the texture it shows; MakePixelPerfect takes the texture's size.
using UnityEngine;

public class UITexture : UIWidget
{
	[SerializeField] private Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	/// <summary>
	/// The widget takes the texture's size, rounded up to even numbers as NGUI does.
	/// </summary>
	public override void MakePixelPerfect()
	{
		if (mTexture == null)
			return;

		int _width = mTexture.width;
		int _height = mTexture.height;
		if ((_width & 1) == 1)
			++_width;
		if ((_height & 1) == 1)
			++_height;
		SetDimensions(_width, _height);
	}
}
