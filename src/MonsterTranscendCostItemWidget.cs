/*
 * Passes an item type and amount on to its ReqItemWidget.
 */
using UnityEngine;

public class MonsterTranscendCostItemWidget : MonoBehaviour 
{
	public ReqItemWidget ReqItemWidget;

	public void Set(int itemType, int itemAmount)
	{
		ReqItemWidget.Set(itemType, itemAmount);
	}
}
