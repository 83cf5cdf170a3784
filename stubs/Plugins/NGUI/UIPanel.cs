// Stand-in for NGUI's UIPanel: depth and alpha as state, and the enabled widgets it owns.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private int mDepth = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Math.Clamp(value, 0f, 1f); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>
	/// Enabled widgets on active objects whose nearest panel (this object or up) is this one.
	/// </summary>
	public List<UIWidget> widgets
	{
		get
		{
			List<UIWidget> _list = new List<UIWidget>();
			foreach (UIWidget _widget in gameObject.GetComponentsInChildren<UIWidget>(false))
			{
				if (_widget.enabled && FindPanel(_widget.transform) == this)
					_list.Add(_widget);
			}
			return _list;
		}
	}

	/// <summary>
	/// Nothing is drawn, so there is nothing to rebuild.
	/// </summary>
	public void Refresh()
	{
	}

	private static UIPanel FindPanel(Transform _trans)
	{
		for (Transform t = _trans; t != null; t = t.parent)
		{
			UIPanel _panel = t.GetComponent<UIPanel>();
			if (_panel != null)
				return _panel;
		}
		return null;
	}
}
