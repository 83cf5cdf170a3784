// Stand-in for NGUI's UIScrollView: never scrolls, so resetting its position has nothing to do.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}
