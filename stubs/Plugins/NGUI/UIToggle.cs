// Stand-in for NGUI's UIToggle: its on/off value as state.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	[SerializeField] private bool mIsActive = false;

	public bool value
	{
		get { return mIsActive; }
		set { mIsActive = value; }
	}

	public void Set(bool _state)
	{
		mIsActive = _state;
	}
}
