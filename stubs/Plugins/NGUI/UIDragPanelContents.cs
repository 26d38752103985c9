// Stand-in for NGUI's UIDragPanelContents: marks an item whose drags scroll draggablePanel. Drags
// are inert here; it holds the panel.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
	public UIDraggablePanel draggablePanel;
}
