// Stand-in for NGUI's UISlider: its value (0 to 1) as state.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
