// Stand-in for NGUI's SpringPanel: only the target position, held as state.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public Vector3 target = Vector3.zero;
}
