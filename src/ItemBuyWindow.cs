using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Core;

/// <summary>
/// Confirms buying from the material shop: the item, how many and the price. Ok buys (BuyItem:
/// itemType, itemLevel, count -> newGold, newCrystal, addedItems[ItemSchema]), closes and runs the
/// callback; Close closes. Instance is the one open.
/// </summary>
public class ItemBuyWindow : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelPrice;

	private int _itemType;
	private int _itemLevel;
	private int _count;
	private System.Action _callback;

	public static ItemBuyWindow Instance { get; private set; }

	public static void Buy(int itemType, int itemLevel, int count, System.Action callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Bag/ItemBuyWindow");
		UIUtil.AttachToCamera(go);
		ItemBuyWindow window = go.GetComponent<ItemBuyWindow>();
		window._itemType = itemType;
		window._itemLevel = itemLevel;
		window._count = count;
		window._callback = callback;
		window.labelName.text = string.Format("{0} x{1}", ItemDescTool.BuildName(itemType, itemLevel, true), count);
		MatShopSalesItem salesItem = MatShopManager.Instance.FindSalesItem(itemType);
		// The price is the unit price times the count, so 30 each for 5 items shows 150 and then
		// the currency. An item type that is not on sale shows no price.
		window.labelPrice.text = salesItem == null ? string.Empty : string.Format("{0} {1}", salesItem.price * count, salesItem.currency);
		// Instance points at the newest window, and an older window stays open without being
		// Instance.
		Instance = window;
	}

	void Ok()
	{
		JsonData data = new JsonData();
		data["itemType"] = _itemType;
		data["itemLevel"] = _itemLevel;
		data["count"] = _count;
		GameClient.Instance.Send(RequestType.BuyItem, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			// Gold and crystal are replaced with the server's totals rather than adjusted locally.
			Session.Instance.teamInfo.gold = (int)response["newGold"];
			Session.Instance.teamInfo.crystal = (int)response["newCrystal"];
			Session.Instance.applyItemRewards(Serialize.deserializeListFromJson<ItemSchema>(response["addedItems"]));
			Session.Instance.teamInfo.IncMatShopItemBoughtNum(_itemType, _count);
			InfoBar.Refresh();

			// The callback is taken before Close, because Close clears _callback.
			System.Action callback = _callback;
			Close();
			if (callback != null)
			{
				callback();
			}
			return true;
		});
	}

	public void Close()
	{
		// Instance is cleared only if it still points here, so closing an older window leaves a
		// newer one registered.
		if (Instance == this)
		{
			Instance = null;
		}
		_callback = null;
		Destroy(gameObject);
	}
}
