/*
 * Builds and shows a stage's reward preview on the world map. Show gathers every level's monster
 * and item rewards into a RewardSet, which drops invalid and repeated entries, records whether
 * high-grade rewards exist and sorts both lists by descending grade. LoadReward then fills two
 * grids with pooled prefabs. Clicking an item fills the description pane. Clicking a monster asks
 * for confirmation and opens the MonsterInfo scene, setting a WorldMapSceneParam flag that Show
 * and Close clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class RewardSet {
	public readonly List<Core.MonsterRouletteInfo.UnitInfo> monsterRewards;
	public readonly List<Core.ItemRewardInfo> itemRewards;
	public bool hasMoreThan4GradeItem;
	public bool hasMoreThan3GradeMonster;

	public RewardSet()
	{
		monsterRewards = new List<Core.MonsterRouletteInfo.UnitInfo>();
		itemRewards = new List<Core.ItemRewardInfo>();
	}

	/// <summary>
	/// Adds roulette units, skipping raceType -1 and any unit whose race, role and grade all equal
	/// one already held; of two units with race 5, role 1 and grade -1, only the first is kept. A
	/// grade of -1 falls back to the race's table grade before the check of 2 or more that sets
	/// hasMoreThan3GradeMonster.
	/// </summary>
	public void Append(Core.MonsterRouletteInfo roulette)
	{
		foreach (var unit in roulette.units) {
			if (unit.raceType == -1)
				continue;

			bool isDupe = false;
			foreach (var unitInfo in monsterRewards) {
				if (unitInfo.raceType == unit.raceType && unitInfo.roleType == unit.roleType && unitInfo.grade == unit.grade) {
					isDupe = true;
					break;
				}
			}

			if (!isDupe) {
				monsterRewards.Add(unit);
				Core.MonsterRaceInfo raceInfo = Core.BalanceManager.getMonsterParameter().findRaceInfo(unit.raceType);

				int grade = unit.grade;
				if (grade == -1)
					grade = raceInfo.grade;

				if (grade >= 2)
					hasMoreThan3GradeMonster = true;
			}
		}
	}

	/// <summary>
	/// Deduplicates by itemType alone. Group types are accepted as they are and set the flag when
	/// they are blueprint groups of grade 4 or more. Any other type is kept only if the item table
	/// can create an ItemInfo for it, and that info's grade then decides the flag.
	/// </summary>
	public void Append(IEnumerable<Core.ItemRewardInfo> itemList)
	{
		foreach (var item in itemList) {
			if (item.itemType == -1)
				continue;

			bool isDupe = false;
			foreach (var itemReward in itemRewards) {
				if (itemReward.itemType == item.itemType) {
					isDupe = true;
					break;
				}
			}

			if (!isDupe) {
				if (Core.ItemTypeUtil.isGroup(item.itemType)) {
					itemRewards.Add(item);

					if (Core.ItemTypeUtil.isBlueprintGroup(item.itemType) && (int)Core.ItemTypeUtil.getBlueprintGroupGrade(item.itemType) >= 4)
						hasMoreThan4GradeItem = true;
				}
				else {
					Core.ItemInfo info = Core.BalanceManager.getItemTable().createItemInfo(-1, item.itemType, 1);
					if (info != null) {
						itemRewards.Add(item);

						if (info.grade >= 4) {
							hasMoreThan4GradeItem = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Orders both lists from the highest grade down. Monsters compare by the race's table grade,
	/// not the per-unit grade that Append honours. Items take their grade from the item table, else
	/// from the blueprint group grade, else 0; on equal grades the larger itemType comes first.
	/// </summary>
	public void Sort()
	{
		monsterRewards.Sort((val1, val2) => {
			Core.MonsterRaceInfo raceInfo1 = Core.BalanceManager.getMonsterParameter().findRaceInfo(val1.raceType);
			Core.MonsterRaceInfo raceInfo2 = Core.BalanceManager.getMonsterParameter().findRaceInfo(val2.raceType);

			if (raceInfo1.grade > raceInfo2.grade)
				return -1;

			if (raceInfo1.grade < raceInfo2.grade)
				return 1;

			return 0;
		});

		itemRewards.Sort((val1, val2) => {
			int grade1 = 0;
			int grade2 = 0;

			Core.ItemInfo item1 = Core.BalanceManager.getItemTable().createItemInfo(-1, val1.itemType, 1);
			Core.ItemInfo item2 = Core.BalanceManager.getItemTable().createItemInfo(-1, val2.itemType, 1);

			if (item1 != null) {
				grade1 = item1.grade;
			}
			else if (Core.ItemTypeUtil.isBlueprintGroup(val1.itemType)) {
				grade1 = (int)Core.ItemTypeUtil.getBlueprintGroupGrade(val1.itemType);
			}

			if (item2 != null) {
				grade2 = item2.grade;
			}
			else if (Core.ItemTypeUtil.isBlueprintGroup(val2.itemType)) {
				grade2 = (int)Core.ItemTypeUtil.getBlueprintGroupGrade(val2.itemType);
			}

			if (grade1 > grade2)
				return -1;

			if (grade1 < grade2)
				return 1;

			if (val1.itemType > val2.itemType)
				return -1;

			return 1;
		});
	}
}

public class StageRewardInfoWidget : MonoBehaviour {
	public UILabel LabelTitle;
	public UIGrid ItemList;
	public UIGrid MonsterList;

	public ItemDescWidget itemDesc;

	[Serializable]
	public class ItemDescWidget {
		public UILabel labelName;
		public UILabel labelDesc;

		public void set(int itemType)
		{
			if (itemType != -1) {
				labelName.text = ItemDescTool.BuildName(itemType, 1, true);
				labelDesc.text = ItemDescTool.BuildDesc(-1, itemType, 1, false);
			}
			else {
				labelName.text = Localizer.LT("code.stagerewardinfowidget.cs.2");
				labelDesc.text = Localizer.LT("code.stagerewardinfowidget.cs.3");
			}
		}
	}

	public void Show(int stageId)
	{
		// Clears the flag StageReward_Monster sets to true before switching scenes; Close clears
		// it as well.
		SceneParam.Instance<WorldMapSceneParam>().ReserveOpenStageRewardInfoWIndow = false;

		if (DialogWidget.IsVisible)
			return;

		Core.StageInfo stage = Core.BalanceManager.getStageTable().findStage(stageId);
		if (stage == null)
			return;

		WorldMapScene.Instance.levelSelectWidget.gameObject.SetActive(false);
		gameObject.SetActive(true);

		// Returns entries left from a previously shown stage to the pool before new ones are
		// added.
		Unload();

		LabelTitle.text = string.Format(Localizer.LT("code.stagerewardinfowidget.cs.1"), AdventureDescTool.buildStageName(stageId));

		RewardSet rewardSet = new RewardSet();
		// Rewards from all levels of the stage are merged, so a reward offered by several levels
		// is listed once.
		foreach (Core.LevelInfo level in stage.levels) {
			rewardSet.Append(level.reward.monsters);
			rewardSet.Append(level.reward.items);
		}

		rewardSet.Sort();
		LoadReward(rewardSet);

		// The description pane starts on its default text until an item is picked.
		itemDesc.set(-1);
	}

	void LoadReward(RewardSet rewardSet)
	{
		UIDraggablePanel dragablePanel = ItemList.transform.parent.GetComponent<UIDraggablePanel>();

		foreach (var reward in rewardSet.monsterRewards) {
			GameObject obj = GlobalPrefabPool.Instance.Get("StageReward_Monster");
			obj.transform.parent = MonsterList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.GetComponent<UIDragPanelContents>().draggablePanel = dragablePanel;

			var widget = obj.GetComponent<StageReward_Monster>();
			widget.Set(reward.raceType, reward.roleType, reward.grade);
		}

		foreach (var reward in rewardSet.itemRewards) {
			GameObject obj = GlobalPrefabPool.Instance.Get("StageReward_Item");
			obj.transform.parent = ItemList.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.GetComponent<UIDragPanelContents>().draggablePanel = dragablePanel;
			// Rooting every item checkbox at ItemList makes them one radio group, so checking one
			// unchecks the others; each starts unchecked.
			obj.GetComponent<UICheckbox>().radioButtonRoot = ItemList.transform;
			obj.GetComponent<UICheckbox>().Set(false);

			var widget = obj.GetComponent<StageReward_Item>();
			widget.Set(reward.itemType);

			// Binds the item's click to this widget's SelectItem, which reads the itemType stored
			// by StageReward_Item.Set.
			UIUtil.BindButtonMessage(obj, gameObject, "SelectItem");
		}

		ItemList.Reposition();
		MonsterList.Reposition();

		StartCoroutine(ResetScrollBar());
	}

	IEnumerator ResetScrollBar()
	{
		// Defers the panel reset by one frame, so it runs after the Reposition calls made in
		// LoadReward.
		yield return null;
		UIDraggablePanel[] panels = GetComponentsInChildren<UIDraggablePanel>(true);

		foreach (UIDraggablePanel dragPanel in panels) {
			dragPanel.ResetPosition();
			dragPanel.RestrictWithinBounds(true);
		}
	}

	public void Close()
	{
		gameObject.SetActive(false);
		WorldMapScene.Instance.levelSelectWidget.gameObject.SetActive(true);
		Unload();

		SceneParam.Instance<WorldMapSceneParam>().ReserveOpenStageRewardInfoWIndow = false;
	}

	/// <summary>
	/// Pools every child of both grids and repositions the emptied grids; Show calls it before
	/// loading and Close calls it on exit.
	/// </summary>
	void Unload()
	{
		GlobalPrefabPool.Instance.PoolAllChildrens(ItemList.transform.gameObject);
		ItemList.Reposition();

		GlobalPrefabPool.Instance.PoolAllChildrens(MonsterList.transform.gameObject);
		MonsterList.Reposition();
	}

	void SelectItem(GameObject obj)
	{
		StageReward_Item widget = obj.GetComponent<StageReward_Item>();
		itemDesc.set(widget.itemType);
	}
}

public class StageReward_Item : MonoBehaviour {
	public UILabel LabelItemName;
	public ItemIconWidget IconWidget;

	public int itemType { get; private set; }

	public void Set(int type)
	{
		itemType = type;
		LabelItemName.text = ItemDescTool.BuildName(type, 1, true);
		IconWidget.Set(itemType);
	}
}

public class StageReward_Monster : MonoBehaviour {
	public MonsterPortraitWidget Portrait;
	public GameObject GradeStars;

	int _raceType;
	int _roleType;
	int _grade;

	public void Set(int raceType, int roleType, int grade)
	{
		_raceType = raceType;
		_roleType = roleType;
		_grade = grade;
		Portrait.Set(_raceType, _roleType);

		Core.MonsterRaceInfo raceInfo = Core.BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		// A grade of -1 shows the race's table grade instead, the same fallback RewardSet.Append
		// uses.
		MonsterDescTool.SetGrade((_grade != -1) ? _grade : raceInfo.grade, GradeStars);
	}

	void OnClick()
	{
		MessageWindow.Show(Localizer.LT("code.stagereward_monster.cs.1"), (result) => {
			if (result == MessageWindowResultType.YES) {
				// Sets the reserve flag that Show and Close clear, and hides the reward widget
				// before the scene changes.
				SceneParam.Instance<WorldMapSceneParam>().ReserveOpenStageRewardInfoWIndow = true;
				WorldMapScene.Instance.stageRewardInfoWidget.gameObject.SetActive(false);

				MonsterInfoSceneParams param = SceneParam.Instance<MonsterInfoSceneParams>();
				// Builds a monster of this race and role and applies the listed grade when it is
				// not -1. It then raises the monster to the maximum level for that grade and
				// recalculates it before MonsterInfo loads.
				param.MonsterInfo = Core.Sandbox.generateMonster(-1, _raceType, _roleType);

				if (_grade != -1) {
					param.MonsterInfo.grade = _grade;
				}

				param.MonsterInfo.level = Core.BalanceManager.getMonsterParameter().getMaxMonsterLevel(param.MonsterInfo.grade);
				param.MonsterInfo.applyAndCalcAll();

				SceneLoader.Instance.Load(SceneType.MonsterInfo);
			}
		});
	}
}
