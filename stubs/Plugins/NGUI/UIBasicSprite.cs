// Stand-in for NGUI's UIBasicSprite: fill amount and the simple-quad Fill that sprite subclasses call.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	[SerializeField] protected float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Adds one quad over the widget's rect (NGUI's Simple type); the inner (border) rect is not used.
	/// </summary>
	protected void Fill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols, Rect outer, Rect inner)
	{
		Vector2 _offset = NGUIMath.GetPivotOffset(mPivot);
		float _x0 = -_offset.x * mWidth;
		float _y0 = -_offset.y * mHeight;
		float _x1 = _x0 + mWidth;
		float _y1 = _y0 + mHeight;

		verts.Add(new Vector3(_x0, _y0));
		verts.Add(new Vector3(_x0, _y1));
		verts.Add(new Vector3(_x1, _y1));
		verts.Add(new Vector3(_x1, _y0));

		uvs.Add(new Vector2(outer.x, outer.y));
		uvs.Add(new Vector2(outer.x, outer.y + outer.height));
		uvs.Add(new Vector2(outer.x + outer.width, outer.y + outer.height));
		uvs.Add(new Vector2(outer.x + outer.width, outer.y));

		for (int i = 0; i < 4; ++i)
			cols.Add(mColor);
	}
}
