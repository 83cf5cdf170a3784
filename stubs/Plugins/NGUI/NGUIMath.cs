// Stand-in for NGUI's NGUIMath: pixel rect to UV rect, and the pivot offsets widgets use.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>
	/// A pixel rect in a texture of that size as UVs (y counted from the bottom).
	/// </summary>
	public static Rect ConvertToTexCoords(Rect _rect, int _width, int _height)
	{
		if (_width == 0 || _height == 0)
			return _rect;

		return new Rect(_rect.x / _width, 1f - (_rect.y + _rect.height) / _height, _rect.width / _width, _rect.height / _height);
	}

	/// <summary>
	/// Where the pivot sits in the widget, (0,0) bottom-left to (1,1) top-right.
	/// </summary>
	public static Vector2 GetPivotOffset(UIWidget.Pivot _pivot)
	{
		float _x = 0.5f;
		float _y = 0.5f;
		switch (_pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Left: case UIWidget.Pivot.BottomLeft:
				_x = 0f;
				break;
			case UIWidget.Pivot.TopRight: case UIWidget.Pivot.Right: case UIWidget.Pivot.BottomRight:
				_x = 1f;
				break;
		}
		switch (_pivot)
		{
			case UIWidget.Pivot.TopLeft: case UIWidget.Pivot.Top: case UIWidget.Pivot.TopRight:
				_y = 1f;
				break;
			case UIWidget.Pivot.BottomLeft: case UIWidget.Pivot.Bottom: case UIWidget.Pivot.BottomRight:
				_y = 0f;
				break;
		}
		return new Vector2(_x, _y);
	}
}
