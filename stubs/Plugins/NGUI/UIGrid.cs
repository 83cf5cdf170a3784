// Stand-in for NGUI's UIGrid: cell width as state; Reposition lays nothing out and leaves the children as they are.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	public void Reposition()
	{
	}
}
