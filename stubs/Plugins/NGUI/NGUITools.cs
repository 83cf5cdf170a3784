// Stand-in for NGUI's NGUITools: AddChild, and UpdateWidgetCollider sizing a box collider to its widgets.
using UnityEngine;

public static class NGUITools
{
	public static GameObject AddChild(GameObject _parent, GameObject _prefab)
	{
		GameObject _go = Object.Instantiate<GameObject>(_prefab, _parent.transform);
		_go.name = _prefab.name;
		_go.layer = _parent.layer;

		Transform _trans = _go.transform;
		_trans.localPosition = Vector3.zero;
		_trans.localRotation = Quaternion.identity;
		_trans.localScale = Vector3.one;
		return _go;
	}

	/// <summary>
	/// Fits the collider to the widget on its object, or else to the widgets below it (enabled
	/// ones on active objects unless _considerInactive), in the collider object's local space.
	/// Rotation is not taken into account. No widgets give a zero size.
	/// </summary>
	public static void UpdateWidgetCollider(BoxCollider _box, bool _considerInactive = false)
	{
		if (_box == null)
			return;

		GameObject _go = _box.gameObject;
		Transform _root = _go.transform;
		UIWidget _own = _go.GetComponent<UIWidget>();
		UIWidget[] _widgets = _own != null ? new UIWidget[] { _own } : _go.GetComponentsInChildren<UIWidget>(_considerInactive);

		bool _found = false;
		Vector2 _min = Vector2.zero;
		Vector2 _max = Vector2.zero;
		foreach (UIWidget _widget in _widgets)
		{
			if (_widget != _own && _considerInactive == false && _widget.enabled == false)
				continue;

			Vector2 _offset = NGUIMath.GetPivotOffset(_widget.pivot);
			Vector2 _a = new Vector2(-_offset.x * _widget.width, -_offset.y * _widget.height);
			Vector2 _b = new Vector2(_a.x + _widget.width, _a.y + _widget.height);
			for (Transform t = _widget.transform; t != _root && t != null; t = t.parent)
			{
				_a = ToParent(t, _a);
				_b = ToParent(t, _b);
			}

			Vector2 _lo = new Vector2(Mathf.Min(_a.x, _b.x), Mathf.Min(_a.y, _b.y));
			Vector2 _hi = new Vector2(Mathf.Max(_a.x, _b.x), Mathf.Max(_a.y, _b.y));
			if (_found == false)
			{
				_min = _lo;
				_max = _hi;
				_found = true;
			}
			else
			{
				_min = new Vector2(Mathf.Min(_min.x, _lo.x), Mathf.Min(_min.y, _lo.y));
				_max = new Vector2(Mathf.Max(_max.x, _hi.x), Mathf.Max(_max.y, _hi.y));
			}
		}

		_box.center = new Vector3((_min.x + _max.x) * 0.5f, (_min.y + _max.y) * 0.5f, 0f);
		_box.size = new Vector3(_max.x - _min.x, _max.y - _min.y, 0f);
	}

	private static Vector2 ToParent(Transform _trans, Vector2 _point)
	{
		Vector3 _scale = _trans.localScale;
		Vector3 _pos = _trans.localPosition;
		return new Vector2(_point.x * _scale.x + _pos.x, _point.y * _scale.y + _pos.y);
	}
}
