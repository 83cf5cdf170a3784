// Stand-in for NGUI's UIWidget: colour, alpha, size and pivot held as state; no geometry, so no draw call.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Math.Max(2, value); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Math.Max(2, value); }
	}

	/// <summary>
	/// As in NGUI, a new pivot moves the transform so the widget stays where it was.
	/// </summary>
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value)
				return;

			Vector2 _before = NGUIMath.GetPivotOffset(mPivot);
			Vector2 _after = NGUIMath.GetPivotOffset(value);
			mPivot = value;

			Transform _trans = cachedTransform;
			Vector3 _pos = _trans.localPosition;
			Vector3 _scale = _trans.localScale;
			_pos.x += (_after.x - _before.x) * width * _scale.x;
			_pos.y += (_after.y - _before.y) * height * _scale.y;
			_trans.localPosition = _pos;
		}
	}

	/// <summary>
	/// Nothing is drawn, so no widget ever has a draw call.
	/// </summary>
	public UIDrawCall drawCall
	{
		get { return null; }
	}

	public virtual Texture mainTexture
	{
		get { return null; }
		set { throw new NotImplementedException(GetType() + " has no mainTexture setter"); }
	}

	public void SetDimensions(int _width, int _height)
	{
		width = _width;
		height = _height;
	}

	/// <summary>
	/// Widgets without art keep their size.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	public virtual void OnFill(List<Vector3> verts, List<Vector2> uvs, List<Color> cols)
	{
	}
}
