// Stand-in for NGUI's UITweener: a tween jumps to its end state on its first Update and then stops.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;

	protected void Update()
	{
		OnUpdate(true);
		enabled = false;
	}

	public void ResetToBeginning()
	{
		OnUpdate(false);
	}

	/// <summary>
	/// Applies the start (false) or end (true) value.
	/// </summary>
	protected abstract void OnUpdate(bool _end);
}
