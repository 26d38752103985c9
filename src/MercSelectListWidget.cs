/*
 * Lets the player pick material monsters from the team to strengthen, evolve or transcend a main
 * monster, with the mode taken from the scene parameter's selectType. Init copies the team list,
 * binds the shared _context to the one active panel, filters out monsters that can't be material,
 * and sorts, which pages the list. Each pick or unpick in Select updates _selection, and then
 * InvalidateSelectionIdx refreshes the item badges, recomputes cached results and redraws exp,
 * level, count and price. DoIt checks gold, asks for confirmation, removes materials from
 * formations when needed, then stores the selection in the parameter and returns to the previous
 * scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class MercSelectListWidget : PageControl
{
	/// <summary>
	/// Inspector-bound widgets of the evolution panel, which shows grade images instead of level
	/// labels.
	/// </summary>
	[Serializable]
	public class EvolutionDesc
	{
		public GameObject root;
		public UILabel labelCurExp;
		public UILabel labelGainExp;
		public UISlider sliderCurExp;
		public UISlider sliderNewExp;
		public GameObject gradeCur;
		public GameObject gradeNew;
		public UILabel labelCount;
		public UILabel labelPrice;
		public GameObject buttonAction;
		public GameObject buttonNoAction;
		public MonsterInfoWidget mainMonsterInfo;
	}
	/// <summary>
	/// Widgets of the strengthen panel, which shows the current and the predicted level.
	/// </summary>
	[Serializable]
	public class StrengthenDesc
	{
		public GameObject root;
		public UILabel labelCurExp;
		public UILabel labelGainExp;
		public UISlider sliderCurExp;
		public UISlider sliderNewExp;
		public UILabel labelCurLevel;
		public UILabel labelNewLevel;
		public UILabel labelCount;
		public UILabel labelPrice;
		public GameObject buttonAction;
		public GameObject buttonNoAction;
		public MonsterInfoWidget mainMonsterInfo;
	}
	/// <summary>
	/// Widgets of the transcend panel; its level labels show the max level before and after.
	/// </summary>
	[Serializable]
	public class TranscendDesc
	{
		public GameObject root;
		public UILabel labelCurExp;
		public UILabel labelGainExp;
		public UISlider sliderCurExp;
		public UISlider sliderNewExp;
		public UILabel labelCurMaxLevel;
		public UILabel labelNewMaxLevel;
		public UILabel labelCount;
		public UILabel labelPrice;
		public GameObject buttonAction;
		public GameObject buttonNoAction;
		public MonsterInfoWidget mainMonsterInfo;
	}
	
	public EvolutionDesc evolutionDesc;
	public StrengthenDesc strengthenDesc;
	public TranscendDesc trenscendDesc;
	public GameObject itemPrefab;
	public GameObject sortSelectWindow;
	
	/// <summary>
	/// Because -1 matches no sort type, the first SortItems call of any type sorts in forward
	/// order.
	/// </summary>
	int currentSortType = -1; // -1 = none
	/// <summary>
	/// Flips when the same sort type is requested twice in a row.
	/// </summary>
	bool isReverseSort = false;
	/// <summary>
	/// Position in _selection of the most recently picked monster that has skills or equipment; the
	/// confirmation callback reads it later to drop that pick if the player declines.
	/// </summary>
	int upgradeMosterIdx = -1;
	
	/// <summary>
	/// Candidate materials: a filtered and sorted copy of the team list, indexed directly by page
	/// items.
	/// </summary>
	List<Core.MonsterInfo> _monsters;
	/// <summary>
	/// Picked materials in pick order; a monster's position here is the index passed to its list
	/// item.
	/// </summary>
	List<Core.MonsterInfo> _selection;
	MercSelectSceneParam _param;
	
	/// <summary>
	/// Init copies the active panel's widgets here so the redraw code writes to a single set.
	/// Widgets the panel lacks stay null and are skipped: strengthen has no grade objects, and
	/// evolution has no level labels.
	/// </summary>
	class CurrentDescContext
	{
		public UILabel labelCurExp;
		public UILabel labelGainExp;
		public UISlider sliderCurExp;
		public UISlider sliderNewExp;
		public UILabel labelCurLevel;
		public UILabel labelNewLevel;
		public GameObject curGrade;
		public GameObject newGrade;
		public UILabel labelCount;
		public UILabel labelPrice;
		public GameObject buttonAction;
		public GameObject buttonNoAction;
	}
	CurrentDescContext _context = new CurrentDescContext();
	
	/// <summary>
	/// Results of CacheResultInfo for the current selection: predicted level, exp, exp gained and
	/// gold cost. Transcend mode never writes them.
	/// </summary>
	int _cachedNewLevel;
	int _cachedNewExp;
	int _cachedIncExp;
	int _cachedTotalPrice;
	
	/// <summary>
	/// Must run before any selection or paging; MercSelectScene calls it after loading.
	/// </summary>
	public void Init()
	{
		currentSortType = -1;
	    
		_param = SceneParam.Instance<MercSelectSceneParam>();
		
		// The list is copied, so filtering and sorting never reorder or shrink the session's team
		// list.
		_monsters = new List<Core.MonsterInfo>(Session.Instance.teamInfo.monsters);
		_selection = new List<Core.MonsterInfo>();
		
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			strengthenDesc.root.SetActive(true);
			strengthenDesc.buttonAction.SetActive(false);
			strengthenDesc.buttonNoAction.SetActive(false);
			strengthenDesc.mainMonsterInfo.Set(_param.mainMonster, false); // false for tooltip	
			
			evolutionDesc.root.SetActive(false);
			evolutionDesc.buttonAction.SetActive(false);
			evolutionDesc.buttonNoAction.SetActive(false);
			
			trenscendDesc.root.SetActive(false);
			trenscendDesc.buttonAction.SetActive(false);
			trenscendDesc.buttonNoAction.SetActive(false);
			
			_context.labelCurExp = strengthenDesc.labelCurExp;
			_context.labelGainExp = strengthenDesc.labelGainExp;
			_context.sliderCurExp = strengthenDesc.sliderCurExp;
			_context.sliderNewExp = strengthenDesc.sliderNewExp;
			_context.labelCurLevel = strengthenDesc.labelCurLevel;
			_context.labelNewLevel = strengthenDesc.labelNewLevel;
			_context.labelCount = strengthenDesc.labelCount;
			_context.labelPrice = strengthenDesc.labelPrice;
			_context.buttonAction = strengthenDesc.buttonAction;
			_context.buttonNoAction = strengthenDesc.buttonNoAction;
		}
		else if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			strengthenDesc.root.SetActive(false);
			strengthenDesc.buttonAction.SetActive(false);
			strengthenDesc.buttonNoAction.SetActive(false);
			
			evolutionDesc.root.SetActive(true);
			evolutionDesc.buttonAction.SetActive(false);
			evolutionDesc.buttonNoAction.SetActive(false);
			evolutionDesc.mainMonsterInfo.Set(_param.mainMonster, false); // false for tooltip
			
			trenscendDesc.root.SetActive(false);
			trenscendDesc.buttonAction.SetActive(false);
			trenscendDesc.buttonNoAction.SetActive(false);
			
			_context.labelCurExp = evolutionDesc.labelCurExp;
			_context.labelGainExp = evolutionDesc.labelGainExp;
			_context.sliderCurExp = evolutionDesc.sliderCurExp;
			_context.sliderNewExp = evolutionDesc.sliderNewExp;
			_context.curGrade = evolutionDesc.gradeCur;
			_context.newGrade = evolutionDesc.gradeNew;
			_context.labelCount = evolutionDesc.labelCount;
			_context.labelPrice = evolutionDesc.labelPrice;
			_context.buttonAction = evolutionDesc.buttonAction;
			_context.buttonNoAction = evolutionDesc.buttonNoAction;
		}
		else if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			strengthenDesc.root.SetActive(false);
			strengthenDesc.buttonAction.SetActive(false);
			strengthenDesc.buttonNoAction.SetActive(false);
			
			evolutionDesc.root.SetActive(false);
			evolutionDesc.buttonAction.SetActive(false);
			evolutionDesc.buttonNoAction.SetActive(false);
			
			trenscendDesc.root.SetActive(true);
			trenscendDesc.buttonAction.SetActive(false);
			trenscendDesc.buttonNoAction.SetActive(false);
			trenscendDesc.mainMonsterInfo.Set(_param.mainMonster, false); // false for tooltip
			
			_context.labelCurExp = trenscendDesc.labelCurExp;
			_context.labelGainExp = trenscendDesc.labelGainExp;
			_context.sliderCurExp = trenscendDesc.sliderCurExp;
			_context.sliderNewExp = trenscendDesc.sliderNewExp;
			_context.labelCurLevel = trenscendDesc.labelCurMaxLevel;
			_context.labelNewLevel = trenscendDesc.labelNewMaxLevel;
			_context.labelCount = trenscendDesc.labelCount;
			_context.labelPrice = trenscendDesc.labelPrice;
			_context.buttonAction = trenscendDesc.buttonAction;
			_context.buttonNoAction = trenscendDesc.buttonNoAction;
		}
		
		// Filtering runs first so that sorting and paging cover only valid materials. With
		// currentSortType at -1, SortByGrade sorts forward and refreshes the page.
		FilterByMercSelectType();
		SortByGrade();
	}
	
	/// <summary>
	/// Returns the monster's position in _selection, or -1 when it isn't picked or Init hasn't run.
	/// </summary>
	int GetSelectionIdx(Core.MonsterInfo monster)
	{
		if( _selection == null )
			return -1;
		return _selection.IndexOf( monster );
	}
	
	/// <summary>
	/// The base class calls this for each page slot. itemIndex indexes _monsters directly, so the
	/// sort order is the display order.
	/// </summary>
	protected override GameObject CreatePageItem(int listIndex, int itemIndex)
	{
		Core.MonsterInfo monster = _monsters[ itemIndex ];
		
		GameObject obj = Instantiate( itemPrefab ) as GameObject;
		// The object name is the monster id, the same id that ShowAndGetNameByRaceType returns.
		obj.name = monster._id;
		MercSelectListItemWidget comp = obj.GetComponent<MercSelectListItemWidget>();
		comp.Set( monster, GetSelectionIdx(monster) );		

		return obj;
	}
	
	/// <summary>
	/// Toggles a clicked list item: it is removed if already picked, otherwise added after the
	/// checks below. Each failed check shows an error notice and leaves the selection unchanged.
	/// </summary>
	void Select(GameObject obj)
	{
		if( obj == null )
			return;
	 
		MercSelectListItemWidget comp = obj.GetComponent<MercSelectListItemWidget>();
		if( comp == null )
			return;
		
		// 현재 선택목록에 없으면 추가
		if( GetSelectionIdx(comp.Monster) == -1 ) {
			// 선택 최대치 넘어 버려다

			if( _selection.Count >= GetMaxSelectionCount() ) {
				NoticeWindow.Show( Localizer.LT("code.mercselectlistwidget.cs.1"), NoticeWindow.NoticeType.Error );
				return;
			}
			
			if( comp.Monster.isLocked ) {
				NoticeWindow.Show( Localizer.LT("code.mercselectlistwidget.cs.2"), NoticeWindow.NoticeType.Error );	
				return;
			}
			
			if( Session.Instance.teamInfo.isInColosseumTactics(comp.Monster._id) ) {
				NoticeWindow.Show( Localizer.LT("code.mercselectlistwidget.cs.3"), NoticeWindow.NoticeType.Error );
				return;
			}
			
			if (Session.Instance.teamInfo.avatar.monsterUid == comp.Monster._id)
			{
				NoticeWindow.Show( Localizer.LT("code.mercselectlistwidget.cs.4"), NoticeWindow.NoticeType.Error );
				return;
			}
		
			_selection.Add(comp.Monster);

			// Counts skills plus the levels of equipped items, where itemType -1 means an empty
			// slot. For example, 2 skills and a level 3 weapon give 5, which triggers the warning
			// dialog.
			int upgradeCount = comp.Monster.exSkills.Count +
				(comp.Monster.equipAcc.itemType > -1 ? comp.Monster.equipAcc.itemLevel : 0) +
				(comp.Monster.equipArmor.itemType > -1 ? comp.Monster.equipArmor.itemLevel : 0) +
				(comp.Monster.equipWeapon.itemType > -1 ? comp.Monster.equipWeapon.itemLevel : 0);

			if( upgradeCount > 0 ){

				// Kept in a field because the dialog answers later and the callback reads it then.
				upgradeMosterIdx = GetSelectionIdx(comp.Monster);
				
				// Any answer other than OK removes the monster again and redraws, so it isn't used
				// as material.
				MessageWindowCallback messageWindowCallback1 = delegate(MessageWindowResultType result) {
					if (result != MessageWindowResultType.OK) {
						// 몬스터를 다시 선택할 수 있도록 해준다.
						if (upgradeMosterIdx > -1) {
							_selection.RemoveAt(upgradeMosterIdx);
							InvalidateSelectionIdx();
						}
					}
				};
								
				MessageWindow.Show(Localizer.LT("code.mercselectlistwidget.cs.9"), messageWindowCallback1);
			}
		}
		else
		{
			// 있으면 뺌
			_selection.Remove(comp.Monster);	
		}
		
		// This also runs right after the dialog opens, so the pick shows while the player decides.
		InvalidateSelectionIdx();
	}
	
	/// <summary>
	/// Redraws everything after a change: it pushes each item's index, recomputes cached results,
	/// then fills the panel. With nothing picked, the gain is 0 in every mode and the new-exp
	/// slider is hidden.
	/// </summary>
	void InvalidateSelectionIdx()
	{	
		// Without the includeInactive flag, only active item objects are found and updated.
		MercSelectListItemWidget[] items = GetComponentsInChildren<MercSelectListItemWidget>();
		if( items == null )
			return;
		
		foreach(MercSelectListItemWidget each in items ) {
			int selectionIdx = GetSelectionIdx(each.Monster);
			each.SetSelectionIdx( selectionIdx );
		}
		
		// Must come before the reads below, which depend on the cached values and on the max
		// count.
		CacheResultInfo();
		
		if( _selection.Count > 0 ) {
			_context.buttonAction.SetActive(true);
			_context.buttonNoAction.SetActive(false);
		}
		else {
			_context.buttonAction.SetActive(false);
			_context.buttonNoAction.SetActive(true);
		}
		
		int curExp = GetCurrentExp();
		int gainExp = GetGainExp();		
		int maxExp = GetMaxExp();
		
		_context.labelCurExp.text = string.Format("{0}/{1}", curExp, maxExp );
		_context.labelGainExp.text = string.Format("+{0}", gainExp);
		// Fraction of the bar; for example, 30 of 100 exp gives 0.3.
		_context.sliderCurExp.sliderValue = (float)curExp/(float)maxExp;
		
		if( gainExp > 0 ) {
			_context.sliderNewExp.gameObject.SetActive(true);
			// The second bar shows exp after the gain; for example, 30 plus 50 of 100 gives 0.8.
			_context.sliderNewExp.sliderValue = (float)(curExp+gainExp)/(float)maxExp;	
		}
		else {
			_context.sliderNewExp.gameObject.SetActive(false);
		}
		
		if( _context.labelCurLevel != null )
			_context.labelCurLevel.text = string.Format("LV.{0}",GetCurrentValue());
			
		if( _context.labelNewLevel != null )
			_context.labelNewLevel.text = string.Format("LV.{0}",GetNewValue());
		
		if( _context.curGrade != null )
			MonsterDescTool.SetGrade( GetCurrentValue(), _context.curGrade );
		
		if( _context.newGrade != null )
			MonsterDescTool.SetGrade( GetNewValue(), _context.newGrade );
		
		// Shows picked over allowed, for example "2/5".
		_context.labelCount.text = string.Format("{0}/{1}", _selection.Count, GetMaxSelectionCount() );
		_context.labelPrice.text = string.Format("-{0}", CalculatePrice());
	}
	

	/// <summary>
	/// Rebuilds pages at 6 items each, the page size that ShowAndGetNameByRaceType divides by, then
	/// redraws selection state and the panel.
	/// </summary>
	void RefreshPage()
	{
		RefreshPage( _monsters.Count, 6, true );
		InvalidateSelectionIdx();
	}
	
	/// <summary>
	/// Predicts the result of using the whole selection. Strengthen feeds each material through the
	/// reward calculation in order, carrying level and exp forward, so each material starts from
	/// where the earlier ones left the main monster. Evolution simply sums exp and cost per
	/// material. Transcend leaves the caches untouched.
	/// </summary>
	void CacheResultInfo()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			int totalLevel = _param.mainMonster.level;
			int nextExp = _param.mainMonster.exp;

			int gainExp = 0;
			int totalPrice = 0;
			
			for( int i=0; i<_selection.Count; ++i) {
				Core.Reward.RewardInfo rewardInfo = new Core.Reward.RewardInfo();
				Core.Reward.createStrengthenResultInfo(
						null, // 워렌차트 점수 계산 안함.
						string.Empty,
						_param.mainMonster.grade,
						totalLevel,
						_param.mainMonster.maxLevel,
						nextExp,
						_selection[i].grade,
						_selection[i].raceType,
						_selection[i].level,
						0, // success count
						ref rewardInfo );
				
				// Gold is computed from the main monster's current level, not from the
				// carried-forward level.
				int gold = Core.BalanceManager.getMonsterParameter().calcStrengthenCostGold(
						_param.mainMonster.grade,
						_param.mainMonster.level,
						_selection[i].grade,
						_selection[i].level);
				
				// The first exp entry supplies the new level and exp that the next material starts
				// from.
				Core.Reward.ExpInfo expInfo = rewardInfo.monsterExps[0];

				totalLevel = expInfo.newLevel;
				nextExp = expInfo.newExp;
				gainExp += expInfo.gainExp;
				totalPrice += gold;
			}
			
			_cachedNewLevel = totalLevel;
			_cachedNewExp = nextExp;
			_cachedIncExp = gainExp;
			_cachedTotalPrice = totalPrice;
		}
		else if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			// Starts from the existing evolution exp. For example, 40 plus two materials worth 30
			// each caches 100, which then caps further picks.
			int totalEvolExp = _param.mainMonster.evolutionExp;
			int totalGainExp = 0;
			int totalPrice = 0;
			
			foreach(var each in _selection ) {
				int price = Core.BalanceManager.getMonsterParameter().getEvolutionCost(
					_param.mainMonster.grade, 
					each.grade );
				
				int evolExp = Core.BalanceManager.getMonsterParameter().getEvolutionExp(
					_param.mainMonster.grade, 
					each.grade,
					each.raceType);
				
				totalEvolExp += evolExp;
				totalGainExp += evolExp;
				totalPrice += price;
			}
			
			_cachedNewExp = totalEvolExp;
			_cachedIncExp = totalGainExp;
			_cachedTotalPrice = totalPrice;
		}
	}
	
	/// <summary>
	/// Once the goal is reached, returning the current count blocks further picks without dropping
	/// any. Transcend allows exactly the missing count: costMobCount 5 with transcendExp 2 allows
	/// 3. Any other mode allows 0.
	/// </summary>
	int GetMaxSelectionCount()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			if( _cachedNewLevel == _param.mainMonster.maxLevel ) {
				return _selection.Count;
			}
			return 5;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			// 100 matches GetMaxExp for evolution, which is a full bar.
			if( _cachedNewExp >= 100 ) {
				return _selection.Count;
			}
			return 5;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo info = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			return info.costMobCount - _param.mainMonster.transcendExp;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Strengthen and evolution read the cached sum. Transcend charges a flat gold amount per
	/// material, so 3 materials at 1000 each cost 3000.
	/// </summary>
	int CalculatePrice()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return _cachedTotalPrice;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return _cachedTotalPrice;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo info = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			return (_selection.Count) * info.costGold;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Value shown before the operation: level, grade or max level, depending on the mode.
	/// </summary>
	int GetCurrentValue()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return _param.mainMonster.level;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return _param.mainMonster.grade;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			return _param.mainMonster.maxLevel;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Value shown after the operation. Evolution always shows grade + 1, and transcend shows the
	/// next max level only when the selection completes the required count.
	/// </summary>
	int GetNewValue()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return _cachedNewLevel;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return _param.mainMonster.grade + 1;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo info = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			int newTranscendExp = _param.mainMonster.transcendExp + _selection.Count;

			if( newTranscendExp >= info.costMobCount )
				return info.maxLevel;
			
			return _param.mainMonster.maxLevel;
		}
		
		return 0;
	}
	
	int GetCurrentExp()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return _param.mainMonster.exp;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return _param.mainMonster.evolutionExp;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo info = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			// Transcend progress is a percentage of the required materials, for example 2 of 5
			// gives 40, out of GetMaxExp's 100. The float casts avoid integer division to 0.
			return (int)(((float)_param.mainMonster.transcendExp/(float)info.costMobCount)*100);
		}
		
		return 0;
	}
	
	int GetGainExp()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return _cachedIncExp;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return _cachedIncExp;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo info = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			// Uses the same percentage as the current progress, so 1 new material of 5 adds 20.
			return (int)(((float)_selection.Count/(float)info.costMobCount)*100);
		}
		
		return 0;
	}
	
	int GetMaxExp()
	{
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			return Core.BalanceManager.getMonsterParameter().calcMaxExp( _param.mainMonster.level );
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			return 100;
		}
		if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			return 100;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Removes monsters that can't be material. The main monster itself is always removed. Then, by
	/// mode: strengthening drops evolution-type mobs; evolution drops monsters giving no evolution
	/// exp and strengthen-type mobs; transcending drops offerings, other races and any grade other
	/// than the required one.
	/// </summary>
	void FilterByMercSelectType()
	{
		// 몬스터 자신은 재료에서 제외
		_monsters.RemoveAll( delegate(Core.MonsterInfo mon) {
			return _param.mainMonster._id == mon._id;
		});
		
		
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen ) {
			_monsters.RemoveAll( delegate(Core.MonsterInfo mon) {
				return Core.WildMobUtil.IsEvolutionMob( mon.raceType );
			});
		}
		else if( _param.selectType == MercSelectSceneParam.SelectType.Evolution ) {
			_monsters.RemoveAll( delegate(Core.MonsterInfo mon) {
				int newExp = Core.BalanceManager.getMonsterParameter().getEvolutionExp(_param.mainMonster.grade, mon.grade, mon.raceType);
				if (newExp <= 0)
					return true;

				if (Core.WildMobUtil.IsStrengthenMob(mon.raceType))
					return true;
				
				return false;
			});
		}
		else if( _param.selectType == MercSelectSceneParam.SelectType.Transcend ) {
			Core.MonsterTranscendCostInfo transInfo = Core.BalanceManager.getMonsterParameter().getTranscendCostInfo( _param.mainMonster.maxLevel );
			
			_monsters.RemoveAll( delegate(Core.MonsterInfo mon) {
				return mon.isOffering()                                 ||
                       _param.mainMonster.raceType != mon.raceType      ||
					   transInfo.costMobGrade      != mon.grade;
			});
		}
	}

	void SortByGrade()
	{
		// Each comparator returns b minus a, so the forward order puts the highest value first.
		SortItems(delegate(Core.MonsterInfo a, Core.MonsterInfo b){
			return (int)(((int)(b.grade))-((int)(a.grade)));
		}, 0);
	}
	
	void SortByLevel()
	{
		SortItems(delegate(Core.MonsterInfo a, Core.MonsterInfo b){
			return (int)(((int)(b.level))-((int)(a.level)));
		}, 1);
	}
	
	void SortByBattlePower()
	{
		SortItems(delegate(Core.MonsterInfo a, Core.MonsterInfo b){
			return (int)(((int)(b.getBattlePower()))-((int)(a.getBattlePower())));
		}, 2);
	}
	
	void SortByMagicAttr()
	{
		SortItems(delegate(Core.MonsterInfo a, Core.MonsterInfo b){
			return (int)(((int)(b.getMagicAttrType()))-((int)(a.getMagicAttrType())));
		}, 3);
	}

	/// <summary>
	/// Requesting the same sort type twice in a row flips the order, while a new type resets it to
	/// forward. Every call ends with a page refresh.
	/// </summary>
	void SortItems(Comparison<Core.MonsterInfo> comp, int sortType) {
	
		if (sortType != currentSortType) // 새로운 소팅 타입이 들어오면
		{
			currentSortType = sortType;
			isReverseSort = false; // 리버스 팔래그 초기화
		}
		else // 재소팅 요청이 오면
		{
			isReverseSort = !isReverseSort;
		}

		if (!isReverseSort)
		{
			_monsters.Sort (
				delegate(Core.MonsterInfo a, Core.MonsterInfo b) {
				return comp(a, b);
			});
		}
		else
		{
			_monsters.Sort (
				delegate(Core.MonsterInfo a, Core.MonsterInfo b) {
				// Swapping the arguments reverses the order without needing a second comparator.
				return comp(b, a);
			});
		}
		
		RefreshPage();
	}

	void ShowSortSelectWindow()
	{
		sortSelectWindow.SetActive(true);
	}

	void HideSortSelectWindow()
	{
		sortSelectWindow.SetActive(false);
	}

	/// <summary>
	/// Collects each formation that holds at least one picked monster, listing each formation once.
	/// </summary>
	List<Core.TeamTacticsInfo> CollectChangeTacticsList()
	{
		List<Core.TeamTacticsInfo> result = new List<Core.TeamTacticsInfo>();

		foreach (Core.MonsterInfo info in _selection) // 재료몬스터 루프
		{
			// This check skips the formation loop for monsters that belong to no formation.
			if (Session.Instance.teamInfo.isInTactics(info._id)) // 재료몬스터가 진형에 속했는지 조사
			{
				foreach (Core.TeamTacticsInfo tacticsInfo in Session.Instance.teamInfo.tacticsList) // 진형 루프
				{
					if (tacticsInfo.find(info._id) != null)
					{
						if (result.Contains(tacticsInfo) == false)
						{
							result.Add(tacticsInfo); // 해당정보 추가
						}
					}
				}

			}
		}

		return result;
	}

	/// <summary>
	/// Final action: it checks gold against CalculatePrice and asks for confirmation with a
	/// mode-specific message. On OK it hands _selection to the scene parameter and goes back to the
	/// previous scene.
	/// </summary>
	void DoIt()
	{
		int price = CalculatePrice();
		if( Session.Instance.teamInfo.gold < price ) {
            GameClient.Instance.ForceHandleSpecifiedError("NotEnoughGold", string.Empty);
			return;			
		}
		
		string msg = string.Empty;
		
		if( _param.selectType == MercSelectSceneParam.SelectType.Strengthen )
			msg = Localizer.LT("code.mercselectlistwidget.cs.5");
		else if( _param.selectType == MercSelectSceneParam.SelectType.Evolution )
			msg = Localizer.LT("code.mercselectlistwidget.cs.6");
		else if( _param.selectType == MercSelectSceneParam.SelectType.Transcend )
			msg = Localizer.LT("code.mercselectlistwidget.cs.7"); 
		
		// -------- 선택한 몬스터중에 진형에 추가되어있었는지 조사	
		List<Core.TeamTacticsInfo> changeTacticsList = CollectChangeTacticsList();

		if (changeTacticsList.Count > 0)
		{
			// When materials sit in formations, the message gains a second paragraph. On OK, the
			// materials are first removed from those formations and the changed list is sent
			// through GameClient, and the selection is stored and the scene left only on an OK
			// response.
			msg += "\n\n";
			msg += Localizer.LT("code.mercselectlistwidget.cs.8");
			MessageWindow.Show(
			                   msg,
			                   delegate ( MessageWindowResultType result ) {
				if ( result == MessageWindowResultType.OK ) {
					// 실제 제거 수행
					for(int i = 0 ; i < changeTacticsList.Count ; i++)
					{
						Core.TeamTacticsInfo tacticsInfo = changeTacticsList[i];
						
						foreach(Core.MonsterInfo info in _selection)
						{
							// Every picked id is removed from each affected formation, not only
							// the ids that formation holds.
							tacticsInfo.remove(info._id);	
						}
					}

					GameClient.Instance.ChangeTeamTacticsList(changeTacticsList, delegate (ResponseType type, JsonData data) {
						// On failure the selection is not stored and the scene stays open.
						if (type != ResponseType.OK) {
							// 제거 실패 
							return false;
						}

						_param.selection = _selection;
						SceneLoader.Instance.BackToPrev();

						// 진행
						return true;
					});
				}
			});
		}
		else
		{
			MessageWindow.Show(
			                   msg,
			                   delegate ( MessageWindowResultType result ) {
				if ( result == MessageWindowResultType.OK ) {
					_param.selection = _selection;
					SceneLoader.Instance.BackToPrev();
				}
			});
		}
	}
	
	/// <summary>
	/// Finds the first candidate of the given race, moves to its page (6 per page, so index 13 goes
	/// to page 2) and returns its id, which is also the item object's name. Returns null if no
	/// candidate matches.
	/// </summary>
	public string ShowAndGetNameByRaceType( int raceType )
	{
		int index = _monsters.FindIndex( delegate ( Core.MonsterInfo m ) {
			return m.raceType == raceType;
		} );
		
		if( index == -1 )
			return null;
		
		MovePage( index / 6 );
		
		return _monsters[index]._id;
	}
}
