// Stand-in for NGUI's SpringPanel: the spring that eases a draggable panel to rest after a drag.
// Nothing is dragged here, so it never moves anything; only its enabled state is held.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
}
