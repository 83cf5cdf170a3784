// Stand-in for NGUI's UIPopupList: items and the selected value; a new value runs onChange with current set.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] private string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
				return;

			mSelectedItem = value;
			if (mSelectedItem == null)
				return;

			UIPopupList _old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = _old;
		}
	}

	public void Clear()
	{
		items.Clear();
	}
}
