/*
 * Keeps the raid's chosen helper teams in _helperInfos and mirrors them into the UI list and the
 * battle param's monsterHelperList. Invalidate rebuilds both and then reloads the world.
 * CallHelper and ChangeHelper hide this widget and open the helper picker, passing IsFiltered so
 * that already chosen teams are filtered. The picker's callback merges the result by team name
 * through AddHelperInfo and then calls Invalidate.
 */
using UnityEngine;
using Core;
using System.Collections.Generic;

public class RaidHelperListWidget : MonoBehaviour
{
	public GameObject HelperPrefab;
	public UIGrid HelperList;
	public GameObject[] HelperCallWidgets;
	public GameObject HelpMsg;

	RaidHelperListItemWidget	_selectedWidget	= null;
	List<RaidHelperListItemWidget>	_helperWidgets	= new List<RaidHelperListItemWidget>();
	List<MonsterHelperInfo>			_helperInfos	= new List<MonsterHelperInfo>();

	////////////////////////////////////////////////////////////////////////////////////
	public void	Invalidate()
	{
		RaidBattleSceneParam param = SceneParam.Instance<RaidBattleSceneParam>();
		if (!param)
			return;

		UnityHelper.DestroyAllChilds(HelperList.gameObject);
		_helperWidgets.Clear();

		HelperList.repositionNow = true;
		// All call buttons are re-enabled here; the loop below hides the call widget of each
		// filled slot.
		System.Array.ForEach(HelperCallWidgets, obj => obj.GetComponent<UIButtonMessage>().enabled = true);

		// The list is cleared and refilled in _helperInfos order, so the predicate below sees only
		// helpers placed earlier in this pass.
		BattleScene.Instance.param.monsterHelperList.Clear();

		MonsterTeamScheme myTeam = Session.Instance.teamInfo.makeForBattle(60, true);
		for (int i=0; i<_helperInfos.Count; i++) {
			MonsterHelperInfo info = _helperInfos[i];
			// The predicate rejects any cell held by a helper placed earlier in this pass. The
			// chosen cell is written back into info by ref.
			TeamTacticsUtil.findEmptyPos(myTeam.tactics, ref info.Tactics.posx, ref info.Tactics.posy, (x, y) => {
				foreach (MonsterHelperInfo helper in BattleScene.Instance.param.monsterHelperList)
					if (helper.Tactics.posx == x && helper.Tactics.posy == y)
						return	false;
				return true;
			});
			
			BattleScene.Instance.param.monsterHelperList.Add(info);
			
			GameObject obj = (GameObject)NGUITools.AddChild(HelperList.gameObject, HelperPrefab);
			RaidHelperListItemWidget widget = obj.GetComponent<RaidHelperListItemWidget>();
			// The index i is the slot that ChangeHelper uses to reactivate HelperCallWidgets.
			widget.Set(i, info);
			UIUtil.BindButtonMessage(obj, gameObject, "ChangeHelper");

			if (_helperWidgets.Count < HelperCallWidgets.Length)
				HelperCallWidgets[_helperWidgets.Count].SetActive(false);
			
			_helperWidgets.Add(widget);
		}
		
		BattleScene.Instance.world.reloadWorld();

		HelpMsg.SetActive((_helperInfos.Count < param.RaidInfo.maxNumHelperTeams));
	}

	////////////////////////////////////////////////////////////////////////////////////
	void	ChangeHelper(GameObject obj)
	{
		RaidBattleSceneParam param = SceneParam.Instance<RaidBattleSceneParam>();
		if (!param)
			return;

		RaidHelperListItemWidget widget = (obj == null) ? null : obj.GetComponent<RaidHelperListItemWidget>();

		// Clicking the selected item again only clears the selection. A null click with nothing
		// selected does the same.
		if (_selectedWidget == widget)
		{
			_selectedWidget = null;
			return;
		}

		_selectedWidget = widget;

		if (_selectedWidget != null)
		{
			HelperCallWidgets[_selectedWidget.Index].SetActive(true);
		}

		// The picker opens only before the battle starts. After that, a click only reactivates the
		// slot's call widget.
		if (_selectedWidget != null && !param.isStarted)
		{
			gameObject.SetActive(false);
			BattlePlayer.Instance.SelectRaidHelper((monsterHelperList) => {
				gameObject.SetActive(true);

				// If the picker returned helpers, the entry of the replaced team is dropped.
				// Invalidate runs in either case.
				if (AddHelperInfo(monsterHelperList))
				{
					MonsterHelperInfo info = _helperInfos.Find(val => {
						if (val.MonsterInfo.teamName == _selectedWidget.TeamName)
							return true;
						return false;
					});

					if (info != null)
						_helperInfos.Remove(info);
				}
				
				Invalidate();
			}, IsFiltered);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////
	void	CallHelper(GameObject obj)
	{
		RaidBattleSceneParam param = SceneParam.Instance<RaidBattleSceneParam>();
		if (!param)
			return;

		if (param.isStarted)
			return;

		if (_helperInfos.Count >= param.RaidInfo.maxNumHelperTeams)
			return;
		
		gameObject.SetActive(false);
		BattlePlayer.Instance.SelectRaidHelper((monsterHelperList) => {
			gameObject.SetActive(true);

			AddHelperInfo(monsterHelperList);
			Invalidate();
		}, IsFiltered);
	}

	////////////////////////////////////////////////////////////////////////////////////
	bool	AddHelperInfo(List<MonsterHelperInfo> monsterHelperList)
	{
		if (monsterHelperList == null)
			return false;
		
		int addCount = 0;
		// A helper whose team name is already chosen replaces the old entry, which moves to the
		// end. The result is true for any non-empty list.
		monsterHelperList.ForEach(helperInfo => {
			var oldInfo = _helperInfos.Find(val => {
				if (val.MonsterInfo.teamName == helperInfo.MonsterInfo.teamName)
					return true;
				return false;
			});

			if (oldInfo != null)
				_helperInfos.Remove(oldInfo);

			_helperInfos.Add(helperInfo);
			++addCount;
		});

		return addCount > 0;
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	bool	IsFiltered(HelperInfo helperInfo)
	{
		MonsterHelperInfo info = _helperInfos.Find(val => {
			if (helperInfo.teamName == val.MonsterInfo.teamName)
				return true;
			return false;
		});

		if (info != null)
			return true;
		
		return false;
	}
}
