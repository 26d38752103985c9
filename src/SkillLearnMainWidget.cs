/*
 * Drives a paged skill panel for the training center's main monster. It builds the monster's skill
 * slots, lets the user pick one, and shows whether that skill can be learned, upgraded or deleted,
 * with its gold and required-item costs. Invalidate reads the selected monster from the scene
 * params, fills _skillList, refreshes the page and restores the earlier selection through Select.
 * Select and SelectListItem share the two selection fields and the purchase totals from
 * CheckItemsToBuy, and they set the buttons from them. Learn, Upgrade and Delete ask for
 * confirmation, call the game client, and then apply the response to the session and the monster
 * before redrawing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using static Core.Reward;

public class SkillLearnMainWidget: PageControl {
	public GameObject DescCantUpgrade;
	public GameObject DescMaxUpgrade;
	public GameObject ButtonAction;
	public GameObject ButtonAuto;
	public GameObject ButtonNoAction;
	public GameObject ButtonDelete;
	public GameObject ButtonNoDelete;
	public UILabel LabelReqGold;
	public UILabel LabelReqAutoCrystal;
	public UILabel LabelReqAutoGold;
	public GameObject ReqItemPrefab;
	public GameObject ReqItemListRoot;
	public UIGrid ReqItemGrid;
	public GameObject ReqMoreGrade;
	public UILabel LabelReqMoreGrade;
	public SkillListWidget SkillList;
	public SkillDescWidget DescWidget;
	public UILabel LabelOwnSkillCount;

	/// <summary>
	/// Slot widget picked on the page. A SkillType of -1 marks an empty slot, where a new skill can
	/// be learned.
	/// </summary>
	private SkillItemWidget _selectedItem;
	/// <summary>
	/// Second selection, which supplies the target level for an upgrade or the skill type for a new
	/// learn. Select always clears it through SelectListItem(null).
	/// </summary>
	private SkillItemWidget _selectedListItem;
	/// <summary>
	/// Owned slots come first, followed by one placeholder per remaining ex slot (type -1, level
	/// -1). CreatePageItem indexes into this list by item index.
	/// </summary>
	private List<SkillSlotInfo> _skillList = new List<SkillSlotInfo>();
	private MonsterInfo _monsterInfo;
	
	/// <summary>
	/// Purchase state filled by CheckItemsToBuy and reset on every Select. Each itemsToBuy entry
	/// holds an item id in x and the missing count in y.
	/// </summary>
	private bool canBuyAllItems;
	private int totalGoldToBuyItems;
	private int totalCrystalToBuyItems;
	private List<Tuple2> itemsToBuy = new List<Tuple2>();
	
	/// <summary>
	/// Rebuilds the list and resets the page transform every time the panel becomes active.
	/// </summary>
	void OnEnable() {
		Invalidate(true);
	}

	/// <summary>
	/// For each default skill, the ex-skill entry of the same type replaces it, so a learned level
	/// wins over the default. The merged list is sorted, and the ex skills that are not defaults
	/// are appended after the sort in their own order. Example: defaults 5 (leader) and 3, ex
	/// skills 3 and 9 give [5 default, 3 ex, 9 ex].
	/// </summary>
	public static List<SkillSlotInfo> BuildSkillSlotInfoList(MonsterInfo monsterInfo) {
		List<SkillSlotInfo> skillList = new List<SkillSlotInfo>();
		int count = 0;
		
		List<SkillSlotInfo> defaultSkills = monsterInfo.getDefaultSkillList();
		List<SkillSlotInfo> exSkills = monsterInfo.getExSkillList();
		foreach(SkillSlotInfo defaultSkill in defaultSkills) {
			SkillSlotInfo foundSkill = null;
			foreach(SkillSlotInfo exSkill in exSkills) {
				if (exSkill.skillType == defaultSkill.skillType) {
					foundSkill = exSkill;
					break;
				}
			}
			if (foundSkill != null) {
				skillList.Add(foundSkill);
			} else {
				skillList.Add(defaultSkill);
			}
			
			count++;
		}
		
		// Order: skills with the OwnerBonus mark first, then leader skills, then ascending skill
		// type.
		skillList.Sort(delegate(SkillSlotInfo a, SkillSlotInfo b) {
			SkillInfo aSkillInfo = BalanceManager.getSkillTable().getInfo(a.skillType);
			SkillInfo bSkillInfo = BalanceManager.getSkillTable().getInfo(b.skillType);
			bool aHasOwnerBonus = ((aSkillInfo.header.skillMarkType & (int)SkillMarkType.OwnerBonus) != 0);
			bool bHasOwnerBonus = ((bSkillInfo.header.skillMarkType & (int)SkillMarkType.OwnerBonus) != 0);
			if (aHasOwnerBonus != bHasOwnerBonus) {
				if (aHasOwnerBonus)
					return -1;
				return 1;
			}
			else if (aSkillInfo.header.isLeaderSkill != bSkillInfo.header.isLeaderSkill) {
				if (aSkillInfo.header.isLeaderSkill)
					return -1;
				return 1;
			}
			else {
				return a.skillType - b.skillType;
			}
		});

		// exSkills에는 보유하고 있지만,
		// defaultSkill에는 없는 스킬.
		foreach(SkillSlotInfo exSkill in exSkills) {
			// Defaults were already merged above, so only extra learned skills are added here.
			if (monsterInfo.isDefaultSkill(exSkill.skillType))
				continue;
			skillList.Add(exSkill);
			count++;
		}
		
		return skillList;
	}
	
	/// <summary>
	/// Returns silently if there are no scene params or no selected main monster, which leaves the
	/// earlier state on screen.
	/// </summary>
	public void Invalidate(bool resetTransform) {
		TrainingCenterSceneParams sceneParam = SceneParam.Find<TrainingCenterSceneParams>();
		if (sceneParam == null)
			return;

		MonsterInfo monsterInfo = sceneParam.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
		if (monsterInfo == null)
			return;

		_monsterInfo = monsterInfo;

		// 선택된 스킬 타입을 기억
		int selectedSkillType = -1;
		if (_selectedListItem != null)
			selectedSkillType = _selectedListItem.SkillType;

		// The owned count is taken before the placeholders are added, so the label shows owned
		// versus total. For example, 4 owned and 2 remaining slots pass 4 and 6.
		_skillList = BuildSkillSlotInfoList(_monsterInfo);
		int ownSkillCount = _skillList.Count;
		for(int i = 0; i < _monsterInfo.getRemainExSkillSlot(); ++i) {
			_skillList.Add(new SkillSlotInfo() { skillType = -1, level = -1 });
		}

		int maxSkillCount = ownSkillCount + _monsterInfo.getRemainExSkillSlot();
		LabelOwnSkillCount.text = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.5"), ownSkillCount, maxSkillCount);

		RefreshPage(_skillList.Count, 99, resetTransform);

		// Refresh 이후에 다시 선택.
		if (selectedSkillType != -1) {
			bool isSelected = false;
			SkillItemWidget learnableSkillItem = null;
			
			// Searches the first list's slot widgets, including inactive ones. The previous type
			// is re-selected if it is still present; otherwise the first empty placeholder is
			// selected.
			SkillItemWidget[] items = ItemList[0].GetComponentsInChildren<SkillItemWidget>(true);
			foreach (SkillItemWidget t in items) {
				if (t.SkillType == selectedSkillType) {
					UICheckbox checkbox = t.GetComponent<UICheckbox>();
					if (checkbox != null)
						checkbox.isChecked = true;
					Select(t.gameObject);
					isSelected = true;
					break;
				} else if (t.SkillType == -1) {
					// learn 가능한 스킬이 여러개일 경우, 가장 앞에 있는
					// 스킬을 선택하도록 합니다.
					if (learnableSkillItem == null) {
						learnableSkillItem = t;
					}
				}
			}

			if (isSelected == false && learnableSkillItem != null) {
				UICheckbox checkbox = learnableSkillItem.GetComponent<UICheckbox>();
				if (checkbox != null)
					checkbox.isChecked = true;
				Select(learnableSkillItem.gameObject);
			}
		} else {
			// With no list selection and no slot selection, Select(null) applies the no-selection
			// button state.
			if (_selectedItem == null) {
				Select(null);
			}
		}
	}
	
	/// <summary>
	/// Purchase state is reset first so totals from a previous selection never affect the buttons.
	/// There are three paths: empty placeholder, owned skill, or nothing selected.
	/// </summary>
	private void Select(GameObject obj) {
		ResetItemsToBuy();
		_selectedItem = (obj == null) ? null : obj.GetComponent<SkillItemWidget>();
		if (_selectedItem != null) {
			// On a placeholder, SkillList is asked for learnable skills. If any exist, the panels
			// are hidden and the buttons are left for SelectListItem; otherwise only NoAction
			// stays visible.
			if (_selectedItem.SkillType == -1) {
				// 배울 스킬은
				SelectListItem(null);
				if (SkillList.ShowLearnableSkills()) {
					// 배울 스킬이 있으므로
					DescCantUpgrade.SetActive(false);
					DescMaxUpgrade.SetActive(false);
					ReqItemListRoot.SetActive(false);
					ReqMoreGrade.SetActive(false);
					return;
				} else {
					// 배울 스킬이 없음을 보여줌.
					DescCantUpgrade.SetActive(false);
					DescMaxUpgrade.SetActive(false);
					ReqItemListRoot.SetActive(false);
					ReqMoreGrade.SetActive(false);
					ButtonDelete.SetActive(false);
					ButtonNoDelete.SetActive(false);
					ButtonAction.SetActive(false);
					ButtonAuto.SetActive(false);
					ButtonNoAction.SetActive(true);
					DescWidget.Unselect();
					return;
				}
			} else {
				SelectListItem(null);
				// _selectedListItem is read below after ShowNextSkill. While it is still null, the
				// skill is treated as not upgradable.
				SkillList.ShowNextSkill(_selectedItem.SkillType, _selectedItem.SkillLevel);
				
				SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(_selectedItem.SkillType);
				bool cantUpgrade = false;
				bool isDefaultSkill = false;
				bool isMaxLevel = false;
				
				SkillSlotInfo skill = _monsterInfo.getSkill(_selectedItem.SkillType);
				// Not learnable by table blocks an upgrade. Otherwise, a current level at or above
				// the table's maxLevel marks it as maxed.
				if (!skillInfo.header.canLearn) {
					cantUpgrade = true;
				} else if (skill.level >= skillInfo.header.maxLevel) {
					isMaxLevel = true;
				}
				
				int learnGold = 0;
				SkillReqItemInfo skillReqItemInfo = null;
				if (!cantUpgrade && !isMaxLevel) {
					if (_selectedListItem == null) {
						cantUpgrade = true;
					} else {
						cantUpgrade = false;
						// Gold cost and required items are looked up with the list item's level as
						// the target level.
						learnGold = BalanceManager.getSkillTable().calcLearnGold(_selectedItem.SkillType, _selectedListItem.SkillLevel);
						skillReqItemInfo = BalanceManager.getSkillTable().getReqItemInfo(_selectedListItem.SkillLevel);
					}
				}
				
				if (_monsterInfo.isDefaultSkill(_selectedItem.SkillType)) {
					isDefaultSkill = true;
				}
				
				bool moreHighGrade = false;
				if (!isMaxLevel && !cantUpgrade) {
					// If the target level is above the cap for the monster's grade, the list item
					// is locked and a message is built from the target level and grade+2 instead
					// of the item list.
					int maxSkillLevel = BalanceManager.getSkillTable().getMaxSkillLevel(_monsterInfo.grade);
					if (_selectedListItem.SkillLevel > maxSkillLevel) {
						ReqItemListRoot.SetActive(false);
						ReqMoreGrade.SetActive(true);
						_selectedListItem.SetLock(true);
						string msg = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.6"), _selectedListItem.SkillLevel, _monsterInfo.grade+2);
						LabelReqMoreGrade.text = msg;
						moreHighGrade = true;
					} else {
						// Runs before the buttons are set below so that shortfalls and
						// purchasability are already known.
						CheckItemsToBuy();
						
						ReqMoreGrade.SetActive(false);
						if (skillReqItemInfo != null) {
							ReqItemListRoot.SetActive(true);
							// Clears the grid before adding one ReqItemWidget per required (item,
							// count) pair, then asks the grid to lay out again.
							UnityHelper.DestroyAllChilds(ReqItemGrid.gameObject);
							
							foreach(var reqItem in skillReqItemInfo.reqItems) {
								GameObject reqItemObject = NGUITools.AddChild(ReqItemGrid.gameObject, ReqItemPrefab);
								ReqItemWidget reqItemWidget = reqItemObject.GetComponent<ReqItemWidget>();
								reqItemWidget.Set(reqItem.x, reqItem.y);
							}
							
							ReqItemGrid.repositionNow = true;
						} else {
							ReqItemListRoot.SetActive(false);
						}
					}
				} else {
					ReqItemListRoot.SetActive(false);
					ReqMoreGrade.SetActive(false);
				}
				
				if (itemsToBuy.Count > 0) {
					LabelReqGold.text = string.Format("-{0}", learnGold);
				} else {
					LabelReqGold.text = string.Format("-{0}", learnGold);
				}
				
				// Action and NoAction are exact complements. Action needs no blocking flag and
				// either no missing items or all of them purchasable. Delete versus NoDelete
				// depends only on whether the skill is a default.
				ButtonAction.SetActive(!moreHighGrade && !cantUpgrade && !isMaxLevel && (itemsToBuy.Count == 0 || canBuyAllItems));
				ButtonAuto.SetActive(false);
				ButtonNoAction.SetActive(moreHighGrade || cantUpgrade || isMaxLevel || (itemsToBuy.Count > 0 && !canBuyAllItems));
				ButtonDelete.SetActive(!isDefaultSkill);
				ButtonNoDelete.SetActive(isDefaultSkill);
				// When upgradable, the description shows both the current and the next level.
				if (!cantUpgrade && !isMaxLevel) {
					DescWidget.Select(_monsterInfo, _selectedItem.SkillType, _selectedItem.SkillLevel, _selectedItem.SkillLevel+1);
				} else {
					DescWidget.Select(_monsterInfo, _selectedItem.SkillType, _selectedItem.SkillLevel);
				}
				
				if (isMaxLevel) {
					DescMaxUpgrade.SetActive(true);
					DescCantUpgrade.SetActive(false);
				} else if (cantUpgrade) {
					DescMaxUpgrade.SetActive(true);
					DescCantUpgrade.SetActive(false);
				} else {	
					DescMaxUpgrade.SetActive(false);
					DescCantUpgrade.SetActive(false);
				}
			}
		} else {
			// Nothing selected: every panel is hidden and only NoAction is shown.
			DescCantUpgrade.SetActive(false);
			DescMaxUpgrade.SetActive(false);
			ReqItemListRoot.SetActive(false);
			ReqMoreGrade.SetActive(false);
			ButtonDelete.SetActive(false);
			ButtonNoDelete.SetActive(false);
			ButtonAction.SetActive(false);
			ButtonAuto.SetActive(false);
			ButtonNoAction.SetActive(true);
		}
	}
	
	/// <summary>
	/// Reads _selectedItem.SkillType, so a non-null obj requires a slot to be selected already. The
	/// cost label is set from the list item's own type and level.
	/// </summary>
	private void SelectListItem(GameObject obj) {
		_selectedListItem = (obj == null) ? null : obj.GetComponent<SkillItemWidget>();
		if (_selectedListItem != null) {
			int learnGold = BalanceManager.getSkillTable().calcLearnGold(_selectedListItem.SkillType, _selectedListItem.SkillLevel);
			LabelReqGold.text = string.Format("-{0}", learnGold);
			
			// When learning into an empty slot, an active lock mark on the list item swaps Action
			// for NoAction. Delete buttons stay hidden in both cases.
			if (_selectedItem.SkillType == -1) {
				if (_selectedListItem.LockMark.activeSelf) {
					ButtonAction.SetActive(false);
					ButtonAuto.SetActive(false);
					ButtonNoAction.SetActive(true);
					ButtonDelete.SetActive(false);
					ButtonNoDelete.SetActive(false);
				} else {
					ButtonAction.SetActive(true);
					ButtonAuto.SetActive(false);
					ButtonNoAction.SetActive(false);
					ButtonDelete.SetActive(false);
					ButtonNoDelete.SetActive(false);	
				}
				DescWidget.Select(_monsterInfo, _selectedListItem.SkillType, _selectedListItem.SkillLevel);
			} else {
				DescWidget.Select(_monsterInfo, _selectedItem.SkillType, _selectedItem.SkillLevel, _selectedItem.SkillLevel+1);
			}
		} else {
			DescWidget.Unselect();
		}
	}
	
	/// <summary>
	/// Dispatches on the slot: a placeholder means learning a new skill, and anything else means
	/// upgrading it.
	/// </summary>
	private void Action() {
		if (_selectedItem == null)
			return;
		
		if (_selectedItem.SkillType == -1) {
			Learn();
		} else {
			Upgrade();
		}
	}
	
	private void Upgrade() {
		// Missing materials route to the purchase prompt, and no request is sent.
		if (itemsToBuy.Count > 0) {
			AutoUpgrade();
			return;
		}
		
		SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(_selectedListItem.SkillType);
		int learnSkillSuccessChance = BalanceManager.getSkillTable().getLearnSkillSuccessChance(_selectedListItem.SkillType, _selectedListItem.SkillLevel);
		
		string msg = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.1"), SkillDescTool.buildName(skillInfo.type));
		
		// Captured before the asynchronous call so the level-up effect can show the gained amount.
		int prevSkillLevel = _selectedItem.SkillLevel;
		MessageWindow.Show(msg, result => {
			if (result != MessageWindowResultType.Yes)
				return;
			
			SkillLearnScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);
			
			GameClient.Instance.LearnSkill(_monsterInfo._id, _selectedItem.SkillType, delegate(ResponseType responseType, LitJson.JsonData response) {
				// On a non-OK response, returns false without touching local state.
				if (responseType != ResponseType.OK) {
					return false;
				}
				
				int newGold = (int)response["newGold"];
				bool isSuccess = (bool)response["isSuccess"];
				LitJson.JsonData removedItems = response["removedItems"];
				
				// 너무 늦게 지우면 오프라인 모드일 경우 InfoBar가 Refresh되지 않는다.
				Session.Instance.teamInfo.gold = newGold;
				InfoBar.Refresh();
					
				// The server reports remaining counts. An entry at 0 removes the item from the
				// team, and any other value overwrites the held stack's count.
				for(int i = 0; i < removedItems.Count; ++i) {
					ItemSchema removedItemInfo = Serialize.deserializeFromJson<ItemSchema>(removedItems[i].ToJson(false, true));
					if (removedItemInfo.numItems == 0) {
						Session.Instance.teamInfo.removeItem(removedItemInfo.itemUid);
					} else {
						ItemSchema sessionItem = Session.Instance.teamInfo.findItem(removedItemInfo.itemUid);
						sessionItem.numItems = removedItemInfo.numItems;
					}
				}

				if (isSuccess == true) {
					UISoundPack.Instance.PlaySound(UISoundType.SkillUpgrade, false, 0, 0.0f);
					// Raises the level on the monster's own slot. A default skill upgraded for the
					// first time is then added to exSkills, so BuildSkillSlotInfoList picks this
					// entry over the default.
					SkillSlotInfo skill = _monsterInfo.getSkill(_selectedItem.SkillType);
					skill.level++;
					
					bool found = false;
					var exSkills = _monsterInfo.getExSkillList();
					foreach(var exSkill in exSkills) {
						if (exSkill.skillType == skill.skillType) {
							found = true;
						}
					}
					if (found == false) {
						_monsterInfo.exSkills.Add(skill);
					}
					// Stats are recalculated before the slot is redrawn. Select runs again so that
					// costs and buttons reflect the new level.
					_monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);

					_selectedItem.Set(skill.skillType, skill.level, false, _monsterInfo.isDefaultSkill(skill.skillType));
					Select(_selectedItem.gameObject);
					_selectedItem.PlayFlashEffect(0.0f);
					_selectedItem.PlayLevelUpEffect(skill.level - prevSkillLevel, 0.0f);
					
					// From level 6 on, a brag goes to chat with the team id, grade+1, race, skill
					// name and level.
					if (skill.level >= 6) {
						ChatClient.Instance.Brag(string.Format(Localizer.LT("code.skilllearnmainwidget.cs.2"), Session.Instance.teamInfo._id, _monsterInfo.grade + 1, MonsterDescTool.BuildRaceName(_monsterInfo.raceType), SkillDescTool.buildName(skill.skillType), skill.level));
					}
				} else {
					// On failure, gold and item changes above still apply; only the level stays
					// unchanged.
					UISoundPack.Instance.PlaySound(UISoundType.SkillUpgradeFail, false, 0, 0.0f);
					_selectedItem.PlayLevelUpEffect(0, 0.0f);
				}

				// Paired with the Before call made ahead of the request, so the widget can compare
				// battle power across the change.
				SkillLearnScene.Instance.BattlePowerUpWidget.After(true);

				// The reward block is optional and is applied only when the response contains it.
				RewardInfo rewards = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<RewardInfo>(response["rewardInfo"].ToJson(false, true)) : null;
				if (null != rewards) {
					Session.Instance.applyBattleReward(rewards);
				}

				return true;
			});
		});
	}
	
	/// <summary>
	/// After confirmation and an OK response, removes the ex skill, recalculates stats and rebuilds
	/// with Invalidate(false), which keeps the page position. A non-OK response changes nothing
	/// locally.
	/// </summary>
	private void Delete() {
		SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(_selectedItem.SkillType);
		
		string msg = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.3"), SkillDescTool.buildName(skillInfo.type));
		MessageWindow.Show(msg, result => {
			if (result != MessageWindowResultType.Yes)
				return;
			
			SkillLearnScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);
			
			GameClient.Instance.DeleteSkill(_monsterInfo._id, _selectedItem.SkillType, delegate(ResponseType responseType, LitJson.JsonData response) {
				if (responseType == ResponseType.OK) {
					UISoundPack.Instance.PlaySound(UISoundType.SkillDelete);
					_monsterInfo.deleteExSkill(_selectedItem.SkillType);
					_monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);
					
					Invalidate(false);
					SkillLearnScene.Instance.BattlePowerUpWidget.After(false);

					return true;
				}
				return false;
			});
		});
	}
	
	/// <summary>
	/// Needs a list item, whose skill type is sent to the server. The slot placeholder only decides
	/// that this path is taken.
	/// </summary>
	private void Learn() {
		if (_selectedListItem == null)
			return;
		
		SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(_selectedListItem.SkillType);
		
		string msg = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.4"), SkillDescTool.buildName(skillInfo.type));

		MessageWindow.Show(msg, result => {
			if (result != MessageWindowResultType.Yes)
				return;
			
			SkillLearnScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);
			
			GameClient.Instance.LearnSkill(_monsterInfo._id, _selectedListItem.SkillType, delegate(ResponseType responseType, LitJson.JsonData response) {
				if (responseType != ResponseType.OK) {
					return false;
				}
				
				int newGold = (int)response["newGold"];
				bool isSuccess = (bool)response["isSuccess"];
				LitJson.JsonData removedItems = response["removedItems"];
				
				// The cost is logged as the old gold minus the server's new gold, so it must run
				// before gold is overwritten.
				Logger.Log("cost: " + (Session.Instance.teamInfo.gold - newGold), null);
				Session.Instance.teamInfo.gold = newGold;
				InfoBar.Refresh();
				
				for(int i = 0; i < removedItems.Count; ++i) {
					ItemSchema removedItemInfo = Serialize.deserializeFromJson<ItemSchema>(removedItems[i].ToJson(false, true));
					if (removedItemInfo.numItems == 0) {
						Session.Instance.teamInfo.removeItem(removedItemInfo.itemUid);				
					} else {
						ItemSchema sessionItem = Session.Instance.teamInfo.findItem(removedItemInfo.itemUid);
						sessionItem.numItems = removedItemInfo.numItems;
					}
				}
				
				if (isSuccess == true) {
					UISoundPack.Instance.PlaySound(UISoundType.SkillUpgrade, false, 0, 0.0f);
					// A learned skill starts at level 1 as a new ex entry. Invalidate then
					// rebuilds the list so it takes a slot in place of a placeholder.
					SkillSlotInfo skill = new SkillSlotInfo() { 
						skillType = _selectedListItem.SkillType,
						level = 1
					};
					_monsterInfo.exSkills.Add(skill);
					_monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);
					Invalidate(false);
					// Effects play on whatever slot _selectedItem refers to once Invalidate has
					// re-selected.
					_selectedItem.PlayFlashEffect(0.0f);
					_selectedItem.PlayLevelUpEffect(1, 0.0f);
				} else {
					UISoundPack.Instance.PlaySound(UISoundType.SkillUpgradeFail, false, 0, 0.0f);
					_selectedItem.PlayLevelUpEffect(0, 0.0f);
				}

				SkillLearnScene.Instance.BattlePowerUpWidget.After(true);

				RewardInfo rewards = response.Contains("rewardInfo") ? Serialize.deserializeFromJson<RewardInfo>(response["rewardInfo"].ToJson(false, true)) : null;
				if (null != rewards) {
					Session.Instance.applyBattleReward(rewards);
				}

				return true;
			});
		});
	}
	
	/// <summary>
	/// Takes a pooled SkillItemWidget and names it "[index] type", the same format
	/// GetObjectNameOfLearnableSkill returns. Placeholders are set with type -1 and level -1.
	/// </summary>
	protected override GameObject CreatePageItem(int listIndex, int itemIndex) {
		SkillSlotInfo skillInfo = _skillList[itemIndex];
		
		GameObject obj = GlobalPrefabPool.Instance.Get("SkillItemWidget");
		obj.name = string.Format("[{0}] {1}", itemIndex, skillInfo.skillType);
		
		SkillItemWidget widget = obj.GetComponent<SkillItemWidget>();
		widget.Set(skillInfo.skillType, skillInfo.level, false, _monsterInfo.isDefaultSkill(skillInfo.skillType));
		
		return obj;
	}
	
	private void ResetItemsToBuy() {
		itemsToBuy.Clear();
		// Defaults to true, so an empty shortfall list never blocks the Action button.
		canBuyAllItems = true;
		totalGoldToBuyItems = 0;
		totalCrystalToBuyItems = 0;
	}
	
	/// <summary>
	/// Without a list item, the reset state stays. For each required item, the shortfall is added;
	/// for example, needing 5 and owning 2 adds 3.
	/// </summary>
	private void CheckItemsToBuy() {
		ResetItemsToBuy();
		if (_selectedListItem == null)
			return;
		
		if (_monsterInfo != null) {
			SkillReqItemInfo reqItemInfo = BalanceManager.getSkillTable().getReqItemInfo(_selectedListItem.SkillLevel);
			if (reqItemInfo != null) {
				foreach(var reqItem in reqItemInfo.reqItems) {
					int count = Session.Instance.teamInfo.countItem(reqItem.x);
					if (count < reqItem.y) {
						Tuple2 itemToBuy = new Tuple2();
						itemToBuy.x = reqItem.x;
						itemToBuy.y = reqItem.y - count;
						itemsToBuy.Add(itemToBuy);
					}
				}
				
				// Only when the shop can supply every shortfall are prices summed. Each sales
				// item's price goes to the gold or crystal total by its currency string; other
				// currencies add nothing.
				bool ret = MatShopManager.Instance.CanBuyMaterials(itemsToBuy);
				if (ret) {
					foreach(var itemToBuy in itemsToBuy) {
						MatShopSalesItem info = MatShopManager.Instance.FindSalesItem(itemToBuy.x);
						if (info != null) {
							if (info.currency == "gold") {
								totalGoldToBuyItems += info.price;
							} else if (info.currency == "crystal") {
								totalCrystalToBuyItems += info.price;
							}
						}
					}
					canBuyAllItems = true;
				} else {
					canBuyAllItems = false;
				}
			}
		}
	}

	/// <summary>
	/// Stops at the first failing check. Gold is compared with the learn cost, and crystal with the
	/// crystal purchase total. If materials still cannot be bought, the user is offered the bag
	/// purchase.
	/// </summary>
	private bool PreCheck() {
		bool offlineMode = Session.Instance.OfflineMode;
		offlineMode = false;
		
		if (offlineMode == false) {
			int learnGold = BalanceManager.getSkillTable().calcLearnGold(_selectedItem.SkillType, _selectedListItem.SkillLevel);
			if (Session.Instance.teamInfo.gold < learnGold) {
				GameClient.Instance.ForceHandleSpecifiedError("NotEnoughGold", string.Empty);
				return false;
			}
			
			int purchaseCrystal = totalCrystalToBuyItems;
			if (Session.Instance.teamInfo.crystal < purchaseCrystal) {
				GameClient.Instance.ForceHandleSpecifiedError("NotEnoughCrystal", string.Empty);
				return false;
			}
			
			if (itemsToBuy.Count > 0 && !MatShopManager.Instance.CanBuyMaterials(itemsToBuy, false, true)) {
				string msg = Localizer.LT("code.skilllearnmainwidget.cs.10");
				MessageWindow.Show(msg, result => {
					if (result == MessageWindowResultType.Yes)
					{
						BagScene.ShowBuyBag();
					}
				});
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Only shows a prompt that opens the bag purchase on Yes; no upgrade is sent from here.
	/// </summary>
	private void AutoUpgrade() {
		MessageWindow.Show(Localizer.LT("code.craftitemlistwidget.cs.10"), result => {
			if (result == MessageWindowResultType.Yes)
			{
				BagScene.ShowBuyBag();
			}
		});
	}

	/// <summary>
	/// Formats the current and maximum step into the progress window's message.
	/// </summary>
	private void BuildAutoUpgradeStepMsg(GameObject prog, int curStep, int maxStep) {
		string msg = string.Format(Localizer.LT("code.skilllearnmainwidget.cs.9"), curStep, maxStep);
		ProgressWindow.SetMessage(prog, msg);
	}

	private void DoneAutoUpgrade() {
	}

	IEnumerator DoAutoUpgrade() {
		yield break;
	}

	/// <summary>
	/// Returns the page-item name of the first filled slot that is neither a leader skill nor
	/// marked AutoUpgradeBlock. The name uses CreatePageItem's "[index] type" format so callers can
	/// find the object by name. Returns null when no slot qualifies.
	/// </summary>
	public string GetObjectNameOfLearnableSkill() {
		for(int i = 0; i < _skillList.Count; ++i) {
			SkillSlotInfo skillInfo = _skillList[i];
			if (skillInfo.skillType != -1) {
				// skill이 다 차있음.
				SkillInfo skill = BalanceManager.getSkillTable().getInfo(skillInfo.skillType);
				if (skill.header.isLeaderSkill) {
					// 리더 스킬은 자동 스킬업 대상에서 제외.
					continue;
				}

				if ((skill.header.skillMarkType & (int)SkillMarkType.AutoUpgradeBlock) != 0) {
					// 자동 스킬업 대상에서 제외.
					continue;
				}

				return string.Format("[{0}] {1}", i, skillInfo.skillType);
			}
		}

		return null;
	}
}
