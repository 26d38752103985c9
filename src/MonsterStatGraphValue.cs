/*
 * Describes one chart axis: the hexagon corner Index, the label that shows the value, and the
 * property key read for it.
 */
using UnityEngine;

public class MonsterStatGraphValue : MonoBehaviour
{
	public int Index;
	public UILabel Label;
	public string PropertyName;
}
