// Stand-in for NGUI's UIDragScrollView: a marker component with no behaviour.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
