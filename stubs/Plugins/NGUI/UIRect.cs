// Stand-in for NGUI's UIRect: cached transform, left/right anchor offsets and the alpha every rect has.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	[System.Serializable]
	public class AnchorPoint
	{
		public int absolute = 0;
	}

	public AnchorPoint leftAnchor = new AnchorPoint();
	public AnchorPoint rightAnchor = new AnchorPoint();

	public Transform cachedTransform
	{
		get { return transform; }
	}

	public abstract float alpha { get; set; }

	/// <summary>
	/// Anchors follow no target here, so there is nothing to find again; the offsets stay.
	/// </summary>
	public void ResetAnchors()
	{
	}
}
