// Stand-in for NGUI's UIButton and UIButtonOffset: marker components the tutorial switches on and off.
using UnityEngine;

public class UIButton : MonoBehaviour
{
}

public class UIButtonOffset : MonoBehaviour
{
}
