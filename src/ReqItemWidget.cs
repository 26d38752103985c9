/*
 * Shows one item requirement row with the item's icon and name. Set shows owned/needed counts plus
 * a met or unmet state, while SetAsSalvage shows only an amount and hides both state objects. Both
 * methods store the item type, so MarkStage can open the item context window. An item type of -1
 * stores the values but leaves the display as it was.
 */
using UnityEngine;

public class ReqItemWidget : MonoBehaviour {
	public UILabel labelName;
	public UILabel labelAmount;
	public ItemIconWidget icon;
	
	private int _itemType;
	private int _neededAmount;
	
	/// <summary>
	/// State[0] is shown when the team lacks the amount, and State[1] when it has it.
	/// </summary>
	public GameObject[] State = new GameObject[2];
	
	public void Set(int itemType, int neededAmount)
	{
		_itemType = itemType;
		_neededAmount = neededAmount;
		
		if(itemType != -1) {
			// For example, owning 3 with 5 needed shows "3/5" and turns on State[0].
			int my = (int)Session.Instance.teamInfo.countItem(itemType);
			
			icon.Set(itemType);
			labelName.text = ItemDescTool.BuildName(itemType, 1, true);
			labelAmount.text = my.ToString() + "/" + neededAmount.ToString();
			
			if(State[0] != null) {
				State[0].SetActive(!Session.Instance.teamInfo.hasItem(itemType, neededAmount));
			}
			
			if(State[1] != null) {
				State[1].SetActive(Session.Instance.teamInfo.hasItem(itemType, neededAmount));
			}
		}
	}

	public void SetAsSalvage(int itemType, int amount, bool showSign = true)
	{
		_itemType = itemType;
		_neededAmount = amount;
		
		if(itemType != -1) {
			int my = (int)Session.Instance.teamInfo.countItem(itemType);
			
			icon.Set(itemType);
			labelName.text = ItemDescTool.BuildName(itemType, 1, true);
			// With showSign, an amount of 4 reads "+4"; without it, the label reads "4".
			if(showSign)
				labelAmount.text = "+" + amount.ToString();
			else
				labelAmount.text = amount.ToString();
			
			if(State[0] != null) {
				State[0].SetActive(false);
			}
			
			if(State[1] != null) {
				State[1].SetActive(false);
			}
		}
	}
	
	public void MarkStage()
	{
		// When SceneLoader reports a Tactics or Battle scene in its previous scenes, an error
		// notice is shown and the context window is not opened.
		if(SceneLoader.Instance.CheckPrevScenes(SceneType.Tactics))
		{
			NoticeWindow.Show(Localizer.LT("code.reqitemwidget.cs.1"), 
				NoticeWindow.NoticeType.Error);
			return;
		}
		else if(SceneLoader.Instance.CheckPrevScenes(SceneType.Battle))
		{
			NoticeWindow.Show(Localizer.LT("code.reqitemwidget.cs.2"), 
				NoticeWindow.NoticeType.Error);
			return;
		}
		
		ItemContextWindow.Show(_itemType);
	}
}
