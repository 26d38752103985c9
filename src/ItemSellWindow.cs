using UnityEngine;
using LitJson;
using Core;

/// <summary>
/// Sells some of a stack from the bag: Inc and Dec change how many (1 up to the stack), Ok sells
/// them (SellItem: itemUid, count -> newGold), closes and runs the callback; Close closes.
/// </summary>
public class ItemSellWindow : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelCount;
	public UILabel labelPrice;

	private ItemSchema _item;
	private int _count = 1;
	private System.Action _callback;

	public static void Show(ItemSchema item, System.Action callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Bag/ItemSellWindow");
		UIUtil.AttachToCamera(go);
		ItemSellWindow window = go.GetComponent<ItemSellWindow>();
		window._item = item;
		window._callback = callback;
		window.labelName.text = ItemDescTool.BuildName(item.itemType, item.itemLevel, true);
		window.SetCount(1);
	}

	private void SetCount(int count)
	{
		// The count stays between 1 and the stack size, and an empty stack still allows 1. With a
		// stack of 4, Inc from 4 stays at 4 and Dec from 1 stays at 1.
		_count = Mathf.Clamp(count, 1, Mathf.Max(1, _item.numItems));
		labelCount.text = _count.ToString();
		// The price shown is the unit sell price times the count.
		labelPrice.text = (BalanceManager.getItemTable().getItemSellPrice(_item.itemType) * _count).ToString();
	}

	void Inc()
	{
		SetCount(_count + 1);
	}

	void Dec()
	{
		SetCount(_count - 1);
	}

	void Ok()
	{
		JsonData data = new JsonData();
		data["itemUid"] = _item.itemUid;
		data["count"] = _count;
		GameClient.Instance.Send(RequestType.SellItem, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			Session.Instance.teamInfo.gold = (int)response["newGold"];
			// The stack shrinks locally. At zero or below it is set to 0 and removed from the
			// team's items.
			_item.numItems -= _count;
			if (_item.numItems <= 0)
			{
				_item.numItems = 0;
				Session.Instance.teamInfo.removeItem(_item.itemUid);
			}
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

	void Close()
	{
		_callback = null;
		Destroy(gameObject);
	}
}
