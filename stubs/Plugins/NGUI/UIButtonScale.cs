// Stand-in for NGUI's UIButtonScale: scales a button while it is hovered or pressed. Nothing is
// hovered or pressed here (input is inert), so it changes nothing.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
}
