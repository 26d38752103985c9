/*
 * Shows a paged item list in one of two modes: selling material and treasure items from the team
 * inventory, or buying from the material shop's sales table. OnEnable picks the first mode from a
 * scene parameter. Select_Sell or Select_Buy then sets the category, and Invalidate rebuilds
 * _itemList and passes its count to RefreshPage, which calls CreatePageItem for each visible row.
 * Selecting a widget fills the description panel and switches the action buttons. Selling, buying,
 * unlocking a slot and refreshing the shop update session data in callbacks, then call Invalidate
 * or refresh a single widget. In Buy mode a coroutine updates the refresh countdown every second
 * and reloads the list once it runs out.
 */
using Core;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class BagListWidget : PageControl
{
	/// <summary>
	/// Sell lists the team's own items; Buy lists shop slots.
	/// </summary>
	public enum Category
	{
		Sell,
		Buy,
	}
	
	public GameObject			itemPrefab;
	public UILabel				labelCapacity;
	public UILabel				labelSellPrice;
	public UILabel				labelBuyGoldPrice;
	public UILabel				labelBuyCrystalPrice;
	public UILabel				labelRefreshPrice;
	public UILabel				labelRefreshRemainTime;
	public UILabel				labelUnlockSlotPrice;
	public GameObject			buttonSell;
	public GameObject			buttonBuyGold;
	public GameObject			buttonBuyCrystal;
	public GameObject			buttonNoBuy;
	public GameObject			buttonSelect;
	public GameObject			buttonRefresh;
	public GameObject			buttonUnlock;
	public GameObject			buttonCantBuy;
	public SelectDescWidget		selectDesc;
	public GameObject			exist;
	public GameObject			nothing;
	public UICheckbox[]			menus;
	
	/// <summary>
	/// Rows behind the pages, indexed by CreatePageItem, so it must be filled before RefreshPage
	/// runs. In Buy mode each row is a new ItemSchema built from a sales entry.
	/// </summary>
	private List<ItemSchema>	_itemList		= new List<ItemSchema>();
	/// <summary>
	/// Kind filter read only by LoadMyInventory.
	/// </summary>
	private List<ItemKindType>	_itemKindTypeList = new List<ItemKindType>();
	
	private ItemWidget      	_selectedItem	= null;
	private Category			_category;
	
	private List<MatShopSalesItem> _matShopSalesTable = new List<MatShopSalesItem>();
	private List<int> _matShopTimeTable = new List<int>();
	
	private void OnEnable()
	{
		// 초기 창이 무엇이 열릴건지에 따른 체크 상태 변경
		BagSceneParam param = SceneParam.Find<BagSceneParam>();
		// A missing scene parameter falls back to Sell.
		if (param == null || param.initialCategory == Category.Sell)
		{
			// Both startsChecked and isChecked are set on the two tabs so the menu shows the
			// chosen mode.
			menus[0].startsChecked = true;
			menus[0].isChecked = true;
			menus[1].startsChecked = false;
			menus[1].isChecked = false;
			
			Select_Sell();
		}
		else
		{
			menus[0].startsChecked = false;
			menus[0].isChecked = false;
			menus[1].startsChecked = true;
			menus[1].isChecked = true;
			
			Select_Buy();
		}
		
		// SceneParam의 정보를 처리했으면 비움 (리프레시 필요할 때 initialCategory 정보 사용하지 않도록).
		if (param != null)
			param.initialCategory = BagListWidget.Category.Sell;
		
		// Prices come from the team balance parameters and get a leading minus to show them as a
		// cost.
		labelRefreshPrice.text = string.Format("-{0}", BalanceManager.getTeamParameter().matShopRefreshPrice);
		labelUnlockSlotPrice.text = string.Format("-{0}", BalanceManager.getTeamParameter().matShopSlotPrice);
		
		UpdateCapacity();
		
		// Page changes go through OnMovePage so that any selection is cleared.
		OnMovePageCallback = new MovePageCallbakType(OnMovePage);
	}
	
	private void LoadMyInventory()
	{
		_itemList.Clear();

		// Sorts the session inventory in place. Blueprint-group items come first; otherwise lower
		// grade comes first, and pairs whose ItemInfo can't be built compare equal. Example: a
		// grade 3 blueprint against a grade 1 non-blueprint returns -1, so the blueprint goes
		// first.
		Session.Instance.teamInfo.inventory.Sort(delegate(ItemSchema a, ItemSchema b) {
			if (ItemTypeUtil.isBlueprintGroup(a.itemType) && ! ItemTypeUtil.isBlueprintGroup(b.itemType))
				return -1;
			else if (!ItemTypeUtil.isBlueprintGroup(a.itemType) && ItemTypeUtil.isBlueprintGroup(b.itemType))
				return 1;

			ItemInfo itemInfo1 = BalanceManager.getItemTable().createItemInfo(-1, a.itemType, a.itemLevel);
			ItemInfo itemInfo2 = BalanceManager.getItemTable().createItemInfo(-1, b.itemType, b.itemLevel);
			
			if (itemInfo1 != null && itemInfo2 != null)
			{
				if (itemInfo1.grade > itemInfo2.grade)
					return 1;
				else if (itemInfo1.grade < itemInfo2.grade)
					return -1;
			}
			return 0;
		});
		
		// Items with no ItemInfo are logged and skipped. An item is added once for each matching
		// entry in _itemKindTypeList, so a kind listed twice would add it twice.
		foreach (ItemSchema itemschema in Session.Instance.teamInfo.inventory)
		{
			ItemInfo itemInfo = BalanceManager.getItemTable().createItemInfo(-1, itemschema.itemType, itemschema.itemLevel);
			if (itemInfo == null)
			{
				Debug.Log("no item scheme: " + itemschema.itemType);
				continue;
			}
			
			foreach (ItemKindType itemKindType in _itemKindTypeList)
			{
                if (itemInfo.kindType != (int)itemKindType)
                    continue;

				_itemList.Add(itemschema);
			}
		}
		
		// Sell mode has no refresh countdown, so any running one is stopped.
		StopCoroutine("UpdateRemainTime");
	}
	
	private void LoadItemsToBuy()
	{
		_itemList.Clear();
		
		// Stops a countdown that may still be running before another is started below.
		StopCoroutine("UpdateRemainTime");
		
		// 아직 요청하지 않았으면 요청
		if (MatShopManager.Instance.ShouldRequestGetMaterialShopInfos() == true)
		{
			// While a request is pending, this pass leaves _itemList empty and Invalidate shows
			// the empty state. The callback calls Invalidate again once the manager has stored the
			// new sales table.
			MatShopManager.Instance.RequestGetMaterialShopInfos(() => {
				Invalidate();
				
				// 남은 시간 갱신 시작
				StartCoroutine("UpdateRemainTime");
			});
		}
		else
		{
			// Takes slotNum + 1 rows: the unlocked slots plus one more that CreatePageItem draws
			// as locked. Example: slotNum 3 gives indices 0 to 3, and index 3 is the lock. A
			// shorter table gives fewer rows.
			int slotNum = Session.Instance.teamInfo.GetCurMatShopSlotNum();
			for (int i = 0; i < MatShopManager.Instance.MatShopSalesTable.Count; i++)
			{
				// 모든 아이템을 보여주지 않음
				if (i >= slotNum + 1)
					break;
				
				MatShopSalesItem salesItem = MatShopManager.Instance.MatShopSalesTable[i];
				ItemSchema itemSchema = new ItemSchema();
				itemSchema.itemType = salesItem.itemType;
				// The sales entry's itemNum goes into itemLevel, which the widget then reports as
				// ItemLevel for descriptions and buying.
				itemSchema.itemLevel = salesItem.itemNum;
				itemSchema.numItems = 1;
				itemSchema.randSeed = -1;
					
				_itemList.Add(itemSchema);
			}
			
			// 남은 시간 갱신 시작
			StartCoroutine("UpdateRemainTime");
		}
	}
	
	/// <summary>
	/// Started and stopped by name so that StopCoroutine("UpdateRemainTime") can find it. It polls
	/// once a second. When the time is up, it closes any open buy window, calls Invalidate and
	/// ends.
	/// </summary>
	IEnumerator UpdateRemainTime()
	{
		while (true)
		{
			long remainTime = MatShopManager.Instance.GetRemainTimeToRefresh();
			if (remainTime < 0)
			{
				// 갱신되었으므로 상점 목록 창 닫기
				if (ItemBuyWindow.Instance != null)
					ItemBuyWindow.Instance.Close();
                
				// In Buy mode Invalidate goes back through LoadItemsToBuy, which may start a new
				// countdown.
				Invalidate();	// 목록 갱신
				yield break;
			}
			
			string remainTimeStr = string.Format(Localizer.LT("code.baglistwidget.cs.3"), TimeUtil.GetRemainTimeString(remainTime, true)); 
			labelRefreshRemainTime.text = remainTimeStr;
			
			yield return new WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Order matters: clear the description, reload _itemList for the category, switch between the
	/// list and the empty view, then Select(null) to put the buttons in their no-selection state.
	/// </summary>
	private void Invalidate()
	{
		// Select를 통해 버튼 상태 갱신
		selectDesc.Unselect();
		
		if (_category == Category.Sell)
		{
			LoadMyInventory();
		}
		else if (_category == Category.Buy)
		{
			LoadItemsToBuy();
		}
		else
		{
			// undefined
			_itemList.Clear();
		}
		
		if (_itemList.Count > 0)
		{
			exist.SetActive(true);
			nothing.SetActive(false);

			// Ten rows per page.
			RefreshPage(_itemList.Count, 10, true);
			Select(null);
		}
		else
		{
			exist.SetActive(false);
			nothing.SetActive(true);
			// Both branches reset the selection so the buttons are right even for an empty list.
			Select(null);
		}
	}
	
	private void Select_Sell()
	{
		_category = Category.Sell;
		
		_itemKindTypeList.Clear();
		_itemKindTypeList.Add(ItemKindType.Material);
		_itemKindTypeList.Add(ItemKindType.Treasure);
		
		Invalidate();
	}
	
	/// <summary>
	/// Uses the same kind filter as Sell, though LoadItemsToBuy never reads it.
	/// </summary>
	private void Select_Buy()
	{
		_category = Category.Buy;
		
		_itemKindTypeList.Clear();
		_itemKindTypeList.Add(ItemKindType.Material);
		_itemKindTypeList.Add(ItemKindType.Treasure);
		
		Invalidate();
	}

	/// <summary>
	/// Builds one row from the prefab and stores itemIndex on the widget, so later slot checks can
	/// compare it with the unlocked count. Example: with 3 unlocked slots, indices 0 to 2 show the
	/// item and its buyable count, and index 3 shows a lock.
	/// </summary>
	protected override GameObject CreatePageItem (int listIndex, int itemIndex)
	{
		ItemSchema itemschema = _itemList[itemIndex];
		GameObject obj = UnityEngine.Object.Instantiate(itemPrefab) as GameObject;
		ItemWidget widget = obj.GetComponent<ItemWidget>();

		widget.ItemWidgetIndex = itemIndex;
		
		if (_category == Category.Sell)
		{
			widget.SetItem(itemschema);
		}
		else if (_category == Category.Buy)
		{
			int	unlockedSlotNum	= Session.Instance.teamInfo.GetCurMatShopSlotNum();
			
			if (itemIndex >= unlockedSlotNum)
			{
				// 해금된 슬롯보다 큰 경우는 해금 여부 표시
				widget.Clear();
				widget.SetAsLock();
			}
			else
			{
				// 해금된 슬롯 내에 있으면 구매 가능 개수 표시하도록 함
				widget.SetItem(itemschema);
				InvalidatBuyableAmount(widget);
			}
		}
		
		return obj;
	}
	
	/// <summary>
	/// Leaving a page drops the selection, since its widget may no longer be shown.
	/// </summary>
	private void OnMovePage (int pageNo)
	{
		selectDesc.Unselect();
		Select(null);
	}
	
	// 선택한 아이템이 Buy 카테고리의 잠겨진 슬롯이면 해금 버튼을 활성화함.
	private void InvalidateButtonState (ItemWidget itemWidget)
	{
		// Picks one of four button sets: a locked slot; nothing selected or an unknown item; a
		// Sell item; a Buy item, chosen by currency and stock.
		int	unlockedSlotNum	= Session.Instance.teamInfo.GetCurMatShopSlotNum();
		
		// A locked slot offers only unlock and refresh.
		if (itemWidget != null && _category == Category.Buy && itemWidget.ItemWidgetIndex >= unlockedSlotNum)
		{
			// 미구매인 경우 해금 단계만 활성화된 상태로 처리
			buttonSell.SetActive(false);
			buttonBuyGold.SetActive(false);
			buttonBuyCrystal.SetActive(false);
			buttonSelect.SetActive(false);
			buttonUnlock.SetActive(true);
			buttonRefresh.SetActive(_category == Category.Buy);
			buttonCantBuy.SetActive(false);
			
			return;
		}
		
		ItemInfo itemInfo = itemWidget != null
			? BalanceManager.getItemTable().createItemInfo(-1, itemWidget.ItemType, itemWidget.ItemLevel)
			: null;
		
		// Reached with no selection or when the item table has no info for the type and level;
		// shows the select prompt.
		if (itemInfo == null)
		{
			buttonSell.SetActive(false);
			buttonBuyGold.SetActive(false);
			buttonBuyCrystal.SetActive(false);
			buttonSelect.SetActive(true);
			buttonUnlock.SetActive(false);
			buttonRefresh.SetActive(_category == Category.Buy);
			buttonCantBuy.SetActive(false);
		}
		else
		{
			if (_category == Category.Sell)
			{
				buttonSell.SetActive(true);
				buttonBuyGold.SetActive(false);
				buttonBuyCrystal.SetActive(false);
				buttonSelect.SetActive(false);
				buttonRefresh.SetActive(false);
				buttonUnlock.SetActive(false);
				buttonCantBuy.SetActive(false);
				labelSellPrice.text = itemInfo.sellPrice.ToString();
			}
			else if (_category == Category.Buy)
			{
				// FindSalesItem includes locked slots by default.
				MatShopSalesItem salesItem = MatShopManager.Instance.FindSalesItem(itemWidget.ItemType);
				if (salesItem != null)
				{
					int	itemBoughtNum	= Session.Instance.teamInfo.GetMatShopItemBoughtNum(itemWidget.ItemType);
					
					// Example: itemNum 5 with 5 bought gives 0 left, so the cant-buy button
					// replaces the buy button.
					bool	allBought	= salesItem.itemNum - itemBoughtNum <= 0;
					
					// The currency string picks the gold or crystal button. Any other value, like
					// a missing sales entry, falls back to the select prompt.
					if (salesItem.currency == "gold")
					{
						buttonSell.SetActive(false);
						buttonBuyGold.SetActive(!allBought);
						buttonBuyCrystal.SetActive(false);
						buttonSelect.SetActive(false);
						buttonCantBuy.SetActive(allBought);
						labelBuyGoldPrice.text = string.Format("{0}", salesItem.price);
					}
					else if (salesItem.currency == "crystal")
					{
						buttonSell.SetActive(false);
						buttonBuyGold.SetActive(false);
						buttonBuyCrystal.SetActive(!allBought);
						buttonSelect.SetActive(false);
						buttonCantBuy.SetActive(allBought);
						labelBuyCrystalPrice.text = string.Format("{0}", salesItem.price);
					}
					else
					{
						buttonSell.SetActive(false);
						buttonBuyGold.SetActive(false);
						buttonBuyCrystal.SetActive(false);
						buttonSelect.SetActive(true);
						buttonCantBuy.SetActive(false);
					}
				}
				else
				{
					buttonSell.SetActive(false);
					buttonBuyGold.SetActive(false);
					buttonBuyCrystal.SetActive(false);
					buttonSelect.SetActive(true);
					buttonCantBuy.SetActive(false);
				}
				
				// Refresh stays available for every Buy item.
				buttonRefresh.SetActive(true);
				buttonUnlock.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Shows the remaining stock against the total, for example itemNum 5 with 2 bought shows 3 of
	/// 5, and disables the widget at 0 or below. Does nothing if the type has no sales entry.
	/// </summary>
	private void InvalidatBuyableAmount (ItemWidget widget)
	{
		MatShopSalesItem	salesItem	= MatShopManager.Instance.FindSalesItem(widget.ItemType);
		if (salesItem != null)
		{
			int	itemBoughtNum	= Session.Instance.teamInfo.GetMatShopItemBoughtNum(widget.ItemType);
		
			widget.SetBuyableAmount(salesItem.itemNum - itemBoughtNum, salesItem.itemNum);
			
			if (salesItem.itemNum - itemBoughtNum <= 0)
				widget.SetAsDisable();
		}
	}
	
	/// <summary>
	/// Takes a row GameObject or null. Null only resets the buttons, because callers unselect the
	/// description first. A locked Buy slot gets the localized unlock text instead of an item
	/// description.
	/// </summary>
	private void Select(GameObject obj)
	{
		_selectedItem = obj == null ? null : obj.GetComponent<ItemWidget>();
		
		if (_selectedItem != null)
		{
			if (_category == Category.Sell)
			{
				selectDesc.Select(
					ItemDescTool.BuildName(_selectedItem.ItemType, _selectedItem.ItemLevel, true),
					ItemDescTool.BuildDesc(_selectedItem.RandSeed, _selectedItem.ItemType, _selectedItem.ItemLevel)
				);
			}
			else if (_category == Category.Buy)
			{
				int	unlockedSlotNum	= Session.Instance.teamInfo.GetCurMatShopSlotNum();
				
				if (_selectedItem.ItemWidgetIndex >= unlockedSlotNum)
				{
					// 미구매일때
					selectDesc.Select(Localizer.LT("code.baglistwidget.cs.4"), Localizer.LT("code.baglistwidget.cs.5"));
				}
				else
				{
					selectDesc.Select(
						ItemDescTool.BuildName(_selectedItem.ItemType, _selectedItem.ItemLevel, true),
						ItemDescTool.BuildDesc(_selectedItem.RandSeed, _selectedItem.ItemType, _selectedItem.ItemLevel)
					);
				}
			}
		}
		
		InvalidateButtonState(_selectedItem);
	}
	
	private void SellItem()
	{
		if (_category != Category.Sell)
			return;
		
		// Expects _selectedItem to be set. The item is looked up again by uid in the session
		// inventory.
		ItemSchema selectedItemSchema = Session.Instance.teamInfo.findItem(_selectedItem.ItemUid);
		if (selectedItemSchema == null)
			return;
		
		ItemSellWindow.Show(selectedItemSchema, () => {
			// Checks the same schema object the sell window was given. If its count reached 0 the
			// whole list is rebuilt; otherwise only this widget's amount changes.
			if (selectedItemSchema.numItems == 0)
				Invalidate();
			else
				_selectedItem.InvalidateAmount();
			
			UpdateCapacity();
		});
	}
	
	/// <summary>
	/// Buys one unit of the selected type and level. On success it refreshes capacity, this
	/// widget's stock and the buttons in place, without rebuilding the list.
	/// </summary>
	private void BuyItem()
	{
		if (_category != Category.Buy)
			return;
		
		// 구매 요청
		ItemBuyWindow.Buy(_selectedItem.ItemType, _selectedItem.ItemLevel, 1, () => {
			// refresh inventory capacity
			UpdateCapacity();
			// buyable amount를 하나 감소시킴
			InvalidatBuyableAmount(_selectedItem);
			// refresh button state
			InvalidateButtonState(_selectedItem);
			
			NoticeWindow.Show(Localizer.LT("code.baglistwidget.cs.2"), NoticeWindow.NoticeType.Info);
		});
	}
	
	private void UnlockSlot ()
	{
		if (_category != Category.Buy)
			return;
		
		// 다 문 열렸으면 더by 안함
		if (Session.Instance.teamInfo.matShopSlotNum >= BalanceManager.getTeamParameter().matShopMaxSlotNum)
			return;
		
		string	message	= Localizer.LT("code.baglistwidget.cs.7");
		
		MessageWindow.Show(message, (MessageWindowResultType result) => {
			if (result != MessageWindowResultType.YES)
				return;
			
			// On an OK reply it stores the crystal count returned by the server, refreshes the
			// info bar, adds one slot and rebuilds the list. The former locked row becomes buyable
			// and a new locked row follows it.
			GameClient.Instance.OpenMaterialShopSlot((ResponseType responseType, LitJson.JsonData data) => {
				if (responseType != ResponseType.OK)
					return false;
				
				int	newCrystal	= (int)data["newCrystal"];
				
				Session.Instance.teamInfo.crystal		= newCrystal;
				
				InfoBar.Refresh();
				
				int	curSlotNum	= Session.Instance.teamInfo.GetCurMatShopSlotNum();
				int	newSlotNum	= curSlotNum + 1;
				
				Session.Instance.teamInfo.matShopSlotNum	= newSlotNum;
				
				// 슬롯 해금 후 화면 갱신
				Invalidate();
				
				return true;
			});
		});
	}
	
	private void RefreshShop ()
	{
		if (_category != Category.Buy)
			return;
		
		string	message	= Localizer.LT("code.baglistwidget.cs.8");
		
		MessageWindow.Show(message, (MessageWindowResultType result) => {
			if (result != MessageWindowResultType.YES)
				return;
			
			// On an OK reply it stores the new crystal count, clears the team's shop info and
			// rebuilds the list.
			GameClient.Instance.RefreshMaterialShop((ResponseType responseType, LitJson.JsonData data) => {
				if (responseType != ResponseType.OK)
					return false;
				
				int	newCrystal	= (int)data["newCrystal"];
				
				Session.Instance.teamInfo.crystal		= newCrystal;
				
				InfoBar.Refresh();
				
				Session.Instance.teamInfo.ResetMatShopInfos();
				// 리프레시 후 화면 갱신
				Invalidate();
				
				return true;
			});
		});
	}
	
	private void UpdateCapacity()
	{
		// Shows the used and total inventory space, for example "37/50".
		labelCapacity.text = string.Format(
			"{0}/{1}", 
			Session.Instance.teamInfo.countAllNumItems(),
			Session.Instance.teamInfo.getMaxNumItems()
		);
	}
	
	private void UpgradeBag()
	{
		// 팀 정보 -> 업그레이드 화면에서 가방 업그레이드 하므로 바로 해당 화면으로 이동하도록 파라미터 설정
		TeamInfoSceneParam	param = SceneParam.NewInstance<TeamInfoSceneParam>();
		param.DefaultMenuType = TeamInfoScene.MenuType.Upgrade;
		param.InitialTeamSkillSelection = TeamSkillType.Storage;
		SceneLoader.Instance.Load(SceneType.TeamInfo);
	}
}
