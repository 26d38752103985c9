/*
 * Lists collectable monster races as a paged grid and narrows it by battle type, magic attribute
 * and completed max-level achievement. Each filter setter first builds a trial list with the
 * proposed value; if that list is empty it shows an error and keeps the old value. Otherwise it
 * stores the value, and Invalidate rebuilds _raceInfoList, updates the collected-count and
 * percentage labels and refreshes the pages, whose items CreatePageItem instantiates. Selecting an
 * item feeds its MonsterInfo to the info, detail, skill and item panels.
 */
using Core;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterCollectionListWidget : PageControl
{
    public GameObject ItemPrefab;
    public MonsterInfoWidget MonsterInfo;
    public MonsterDetailInfoWidget MonsterDetailInfo;
    public SkillEquipWidget SkillEquip;
    public ItemEquipWidget ItemEquip;

    public UILabel LabelCollectCount;
    public UILabel LabelAchievementRate;

    public MonsterCollectionFilterWidget RoleFilter;
    public MonsterCollectionFilterWidget MagicAttrFilter;

    public UILabel LabelRoleFilter;
    public UILabel LabelAttrFilter;
    public UICheckbox ChkMastered;

    /// <summary>
    /// Set by the first Init; later Init calls only rebuild.
    /// </summary>
    private bool _init = false;
    /// <summary>
    /// Kept across Hide and Show so Show can select it again.
    /// </summary>
    private MonsterCollectionItemWidget _selectedItem;
    private bool _maxLevelAchievedFilter = false;

    private List<MonsterRaceInfo> _raceInfoList = new List<MonsterRaceInfo>();
    /// <summary>
    /// -1 means no filter; other values are cast to MonsterBattleType.
    /// </summary>
    private int _battleTypeFilter = -1;
    /// <summary>
    /// -1 means no filter; other values are checked against each race's magicAttrType.
    /// </summary>
    private int _magicAttrFilter = -1;
	
	/// <summary>
	/// On the first call it rebuilds, then resets both filters to -1 and clears the max-level flag.
	/// Later calls just rebuild with the stored filters.
	/// </summary>
	private void Init()
	{
		if (_init)
		{
			Invalidate(true);
			return;
		}
		
		_init = true;

		Invalidate(true);
		// Passing false skips a second rebuild; these calls still set both filter labels to their
		// "all" text.
		SetBattleTypeFilter(-1, false);
        SetMagicAttrFileter(-1, false);
        _maxLevelAchievedFilter = false;		
	}

    public void Show()
    {
        // Captured before Init so a selection made before hiding can be restored after the
        // rebuild.
        bool selectedItemIsNotNull = (_selectedItem != null);
		
        gameObject.SetActive(true);
		Init();

        if (selectedItemIsNotNull)
        {
            MonsterCollectionItemWidget item = _selectedItem;
            _selectedItem = null; // NOTE: MonsterInfo Panel 새로고침.
            // Select returns early when the item equals _selectedItem, which is why the field is
            // nulled first.
            Select(item.gameObject);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true when the race should be dropped, that is, when its battle type differs from the
    /// filter.
    /// </summary>
    private bool FilterByBattleType(MonsterBattleType filter, MonsterBattleType battleType)
    {
        MonsterBattleType currentFilter = (MonsterBattleType)this._battleTypeFilter;

        return (filter != battleType);
    }
	
	/// <summary>
	/// Walks every race in the balance table and skips those that are not collectable or are
	/// offerings. It then applies the max-level, battle type and magic attribute filters in that
	/// order. collectCount counts kept races that are collected, or every kept race when
	/// maxLevelAchievedFilter is on.
	/// </summary>
	private List<MonsterRaceInfo> BuildRaceInfoList(bool maxLevelAchievedFilter, int battleTypeFilter, int magicAttrFilter, out int collectCount)
	{
		List<MonsterRaceInfo> raceInfoList = new List<MonsterRaceInfo>();
		collectCount = 0;
		
		// NOTE: Collect되지 않은 몬스터들도 보여준다.
		foreach (MonsterRaceInfo monsterRace in BalanceManager.getMonsterParameter().raceInfoMap.Values)
		{
			if (!monsterRace.collectable)
			{
				continue;
			}
			
			if(monsterRace.isOffering)
			{
				continue;
			}
			
			if(maxLevelAchievedFilter)
			{
				AchievementInfo monsterMaxAchievement = BalanceManager.getAchievementTable().findMaxLevel(monsterRace.type);
				// Races with no max-level achievement pass this filter; only races whose
				// achievement exists and is incomplete are dropped.
				if (monsterMaxAchievement != null)
				{
					if (!Session.Instance.teamInfo.isCompletedAchievement(monsterMaxAchievement.id))
					{
						continue;
					}
				}
			}
			
			if (battleTypeFilter != -1) // NOTE: 근,원거리 역할 필터
			{
				if (FilterByBattleType((MonsterBattleType)battleTypeFilter, (MonsterBattleType)monsterRace.battleType))
				{
					continue;
				}
			}
			
			if (magicAttrFilter != -1) // NOTE: 매직 속성
			{
				// A false result from Core.Global.isFlagSet on the race's magicAttrType and the
				// filter drops the race.
				if (!Core.Global.isFlagSet(monsterRace.magicAttrType, magicAttrFilter))
				{
					continue;
				}
			}
			
			// With the max-level filter on, every kept race counts toward collectCount.
			if (Session.Instance.teamInfo.isCollectedMonster(monsterRace.type) || maxLevelAchievedFilter)
			{
				collectCount++;
			}
			
			raceInfoList.Add(monsterRace);
		}
		
		// NOTE: 필터링 할 경우 등급별로, 아니면 그룹 타입 및 등급별 순서대로 정렬
		if(battleTypeFilter != -1 || magicAttrFilter != -1)
		{
	        // List.Sort is not stable, so races of equal grade have no guaranteed order.
	        raceInfoList.Sort((a, b) =>
	        {
	            if (a.grade < b.grade) { return -1; }
	            else if (a.grade > b.grade) { return 1; }
	            return 0;
	        });
		}
		else
		{
	        raceInfoList.Sort((a, b) =>
	        {
				// Group type comes from MonsterRaceTypeUtil; grade only breaks ties within a
				// group.
				int aType = MonsterRaceTypeUtil.getGroupType(a.type);
				int bType = MonsterRaceTypeUtil.getGroupType(b.type);
				
	            if (aType < bType) { return -1; }
	            else if (aType > bType) { return 1; }
				
	            if (a.grade < b.grade) { return -1; }
	            else if (a.grade > b.grade) { return 1; }
	            return 0;
	        });
		}
		
		return raceInfoList;
	}
	
	/// <summary>
	/// Without rebuild it only re-pages the existing _raceInfoList. With rebuild it reruns
	/// BuildRaceInfoList on the stored filters and rewrites both labels.
	/// </summary>
	private void Invalidate(bool rebuild = false)
	{
		if(rebuild)
		{
			int collectCount = 0;
			_raceInfoList = BuildRaceInfoList(_maxLevelAchievedFilter, _battleTypeFilter, _magicAttrFilter, out collectCount);
            if (_raceInfoList.Count > 0)
            {
               LabelCollectCount.text = string.Format("{0}/{1}", collectCount, _raceInfoList.Count);
               // The percentage truncates: 7 collected of 30 gives 23.33, shown as "23%".
               LabelAchievementRate.text = string.Format("{0}%", (int)(((float)collectCount / (float)_raceInfoList.Count) * 100f));
            }
            else
            {
                // Avoids computing 0/0 when every race is filtered out.
                LabelCollectCount.text = string.Format("{0}/{1}", 0, 0);
                LabelAchievementRate.text = string.Format("0%");
            }
		}
		
		// Pages hold 20 items each.
		RefreshPage(_raceInfoList.Count, 20, true);
	}
	
	protected override GameObject CreatePageItem(int listIndex, int itemIndex)
	{
        // itemIndex indexes _raceInfoList; listIndex is not used here.
        MonsterRaceInfo raceInfo = _raceInfoList[itemIndex];
		
        GameObject prefabObject = Instantiate(ItemPrefab) as GameObject;
        if (prefabObject != null)
        {
            MonsterCollectionItemWidget item = prefabObject.GetComponent<MonsterCollectionItemWidget>();
            item.Set(raceInfo);
            return prefabObject;
        }		
		return null;
	}

    private void Select(GameObject obj)
    {
		// Selecting the same item again does nothing. An object without an item widget clears the
		// selection and leaves the panels as they are.
		MonsterCollectionItemWidget newSelected = obj.GetComponent<MonsterCollectionItemWidget>();
		if(_selectedItem == newSelected)
		{
			return;
		}
		
		_selectedItem = newSelected;
		if(_selectedItem == null)
		{
			return;
		}
		
        // MonsterInfo is cached on the item, so all four panels receive the same instance.
        MonsterInfo.Set(_selectedItem.MonsterInfo);
        MonsterDetailInfo.Refresh(_selectedItem.MonsterInfo);
        SkillEquip.Refresh(_selectedItem.MonsterInfo);
        ItemEquip.Refresh(_selectedItem.MonsterInfo);
        MonsterInfo.modelViewer.PlayAnimation(AnimationStateType.Attack, true);

        StartCoroutine(RestrictWithinBounds());
    }

    /// <summary>
    /// Waits one frame, then lets the detail panel's draggable area ease back within bounds after
    /// its content changed.
    /// </summary>
    IEnumerator RestrictWithinBounds()
    {
        yield return null;
        UIDraggablePanel draggablePanel = MonsterDetailInfo.GetComponentInChildren<UIDraggablePanel>();
        if (draggablePanel != null)
        {
            draggablePanel.RestrictWithinBounds(instant: false);
        }
    }

    private void ShowRoleFilterWidget()
    {
        RoleFilter.Show();
    }

    private void ShowMagicAttrFilterWidget()
    {
        MagicAttrFilter.Show();
    }

    /// <summary>
    /// Builds a trial list with the proposed battle type and the current other filters. If it is
    /// empty, it shows the error notice, re-syncs the role checkboxes to the stored filters and
    /// changes nothing. The label is set after the optional rebuild.
    /// </summary>
    public void SetBattleTypeFilter(int newFilter, bool invalidate = true)
    {
        int collectCount = 0;
        List<MonsterRaceInfo> newFilterList = BuildRaceInfoList(this._maxLevelAchievedFilter, newFilter, this._magicAttrFilter, out collectCount);
        if (newFilterList.Count <= 0)
        {
            NoticeWindow.Show(Localizer.LT("code.monstercollectionlistwidget.cs.18"), NoticeWindow.NoticeType.Error);
            RoleFilter.InvalidateCheckState(_battleTypeFilter, _magicAttrFilter);
            return;
        }

        this._battleTypeFilter = newFilter;
		
		if(invalidate)
		{
        	Invalidate(rebuild: true);
		}
       
	   if (_battleTypeFilter == -1)
       {
           LabelRoleFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.1"); //"역할 - 전체 -";
       }
       else
       {
           LabelRoleFilter.text = MonsterDescTool.BuildBattleTypeName(_battleTypeFilter);
       }
    }

    /// <summary>
    /// Follows the same trial-then-commit pattern as SetBattleTypeFilter, for the magic attribute.
    /// </summary>
    public void SetMagicAttrFileter(int magicAttrType, bool invalidate = true)
    {
        int collectCount = 0;
        List<MonsterRaceInfo> newFilterList = BuildRaceInfoList(this._maxLevelAchievedFilter, this._battleTypeFilter, magicAttrType, out collectCount);
        if (newFilterList.Count <= 0)
        {
            NoticeWindow.Show(Localizer.LT("code.monstercollectionlistwidget.cs.18"), NoticeWindow.NoticeType.Error);
            MagicAttrFilter.InvalidateCheckState(_battleTypeFilter, _magicAttrFilter);
            return;
        }

        this._magicAttrFilter = magicAttrType;

        if (invalidate)
		{
        	Invalidate(rebuild: true);
		}
		
        if (magicAttrType == -1)
        {
            LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.10"); //"속성 - 전체 -";
        }
        else
        {
            // The flag checks run in order and each match overwrites the label, so with several
            // bits set the last match wins, with light checked last.
            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_FIRE) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.11"); //"속성 - 화염 -";
            }

            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_EARTH) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.12"); //"속성 - 대지 -";
            }

            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_THUNDER) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.13"); //"속성 - 번개 -";
            }

            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_WIND) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.14"); //"속성 - 바람 -";
            }

            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_WATER) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.15"); //"속성 - 물 -";
            }

            if ((magicAttrType & (int)MagicAttrEnumType.KIND_FLAG_LIGHT) != 0)
            {
                LabelAttrFilter.text = Localizer.LT("code.monstercollectionlistwidget.cs.16"); //"속성 - 빛 -";
            }
        }
    }

    /// <summary>
    /// Only turning the filter on is checked for an empty result; then the checkbox is unchecked
    /// again and the flag stays off. Turning it off always rebuilds.
    /// </summary>
    public void ToggleMaxLevelAchieved(bool isChecked)
    {
        if (isChecked)
        {
            int collectCount = 0;
            List<MonsterRaceInfo> raceList = BuildRaceInfoList(true, this._battleTypeFilter, this._magicAttrFilter, out collectCount);
            if (raceList.Count <= 0)
            {
                ChkMastered.isChecked = false;
                NoticeWindow.Show(Localizer.LT("code.monstercollectionlistwidget.cs.17"), NoticeWindow.NoticeType.Error); //달성한 몬스터가 없습니다.
                return;
            }
        }
        this._maxLevelAchievedFilter = isChecked;

        Invalidate(rebuild: true);
    }
}
