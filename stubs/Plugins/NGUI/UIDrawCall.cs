// Stand-in for NGUI's UIDrawCall: only the render queue a widget's draw call would report.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public int renderQueue = 3000;
}
