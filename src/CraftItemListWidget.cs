/*
 * Builds and drives the blacksmith crafting list for one item-kind slot of the selected main
 * monster. Invalidate gathers every recipe that fits the slot and the monster, splits them into
 * direct crafts from the current equipment and multi-step auto entries, prices the materials that
 * must be bought, sorts them and rebuilds the page. CreatePageItem turns entries into pooled
 * widgets, and Select sets the buttons, state panels and description for the chosen entry. Craft
 * asks for confirmation, runs PreCheck, then sends the craft to the server and copies the answer
 * into the session, the equipped item and the scene. Invalidate must set _monsterInfo and
 * _itemKindType before the other methods use them.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using LitJson;

public class CraftItemListWidget : PageControl {
    public GameObject StateNormal;
    public GameObject StateMaxLevel;
    public GameObject ButtonAction;
    public GameObject ButtonAuto;
    public GameObject ButtonNoAction;
    public GameObject ButtonSalvage;
    public GameObject ButtonNoSalvage;
    public GameObject ItemReqRoot;
    public GameObject ReqMoreGrade;
    public UILabel LabelReqMoreGrade;
    public UILabel LabelReqPremiumGold;
    public UILabel LabelReqPremiumCrystal;
    public UILabel LabelReqGold;

    public CraftItemDescWidget DescWidget;
    public ItemWidget WeaponWidget;
    public ItemWidget ArmorWidget;
    public ItemWidget AccWidget;

    MonsterInfo _monsterInfo;
    ItemKindType _itemKindType;
    /// <summary>
    /// Entries shown on the pages, in display order; CreatePageItem indexes it directly, and it
    /// holds both recipes from the item table and the combined auto entries built in Invalidate.
    /// </summary>
    List<CraftInfo> _craftInfoList = new List<CraftInfo>();
    /// <summary>
    /// Widget of the entry the player picked; null means the current equipment is shown instead of
    /// a craft result.
    /// </summary>
    CraftItemWidget _selectedItem = null;

    void OnEnable () {
        // Rebuilds each time the widget becomes active, so the list matches the scene parameters
        // at that moment.
        Invalidate();
    }

    public void Invalidate() {
        // Without training-center scene parameters or a selected main monster the method returns
        // early, and the previous list and selection stay as they were.
        TrainingCenterSceneParams param = SceneParam.Find<TrainingCenterSceneParams>();
        if (param == null) {
            return;
        }

        MonsterInfo info = param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
        if (info == null)
            return;

        _itemKindType = SceneParam.Instance<BlackSmithSceneParam>().itemKindType;

        _monsterInfo = info;

        // Info for the equipped item is built only when the slot holds a real item; an itemType of
        // -1 marks an empty slot and gives null here.
        ItemSchema currentItem = _monsterInfo.getEquipItem(_itemKindType);
        ItemInfo currentItemInfo = (currentItem != null && currentItem.itemType != -1)
            ? BalanceManager.getItemTable().createItemInfo( -1, currentItem.itemType, currentItem.itemLevel )
            : null;
        
        _craftInfoList.Clear();
        List<CraftInfo> buildableCraftInfoList = new List<CraftInfo>();
        // Every recipe of the slot's kind whose result the monster's race and role may equip
        // counts as buildable; of those, only the ones canCraftFromEquipment allows from the
        // current item go straight into the list. With no equipment schema, the current type and
        // level are passed as -1.
        foreach (CraftInfo craftInfo in BalanceManager.getItemTable().craftInfoMap.Values) {
            if (craftInfo.getResultItemInfo().kindType != (int)_itemKindType)
                continue;

            if (! craftInfo.getResultItemInfo().canEquip(_monsterInfo.raceType, _monsterInfo.roleType))
                continue;

            buildableCraftInfoList.Add(craftInfo);

            int resultItemType = craftInfo.resultItemType;
            int resultItemLevel = craftInfo.resultItemLevel;

            int currentItemType = -1;
            int currentItemLevel = -1;
            if (currentItem != null) {
                currentItemType = currentItem.itemType;
                currentItemLevel = currentItem.itemLevel;
            }
            if (! BalanceManager.getItemTable().canCraftFromEquipment(-1, resultItemType, resultItemLevel, currentItemType, currentItemLevel ))
                continue;

            _craftInfoList.Add(craftInfo);    // can craft
        }

        // remove all items that can not build sequence
        buildableCraftInfoList = CraftItemUtil.SubtractCraftSequence(buildableCraftInfoList, _craftInfoList);
        
        // get crafted sequence
        List<CraftInfo> currentEquipSequence = null;
        // After the subtraction, the buildable list keeps only recipes that cannot be crafted in
        // one step; the current item's own chain is built here so auto entries can skip the steps
        // it has already passed.
        if (currentItem != null && currentItem.itemType != -1)
            currentEquipSequence = CraftItemUtil.BuildCraftSequence(currentItem.itemType, currentItem.itemLevel);
        
        // salvage info for current
        CraftInfo salvageInfo = null;
        // Salvage info is read once here and reused for every auto entry that has to salvage the
        // current item first.
        if (currentItem != null && currentItem.itemType != -1)
            salvageInfo = BalanceManager.getItemTable().salvageCraftedItem(currentItem.itemType, currentItem.itemLevel);

        // auto items
        foreach (CraftInfo info2 in buildableCraftInfoList) {
            // craft sequence
            List<CraftInfo> craftSequence = CraftItemUtil.BuildCraftSequence(info2.resultItemType, info2.resultItemLevel);
            
            // Salvaging is needed only when the equipped item's grade is above 3 and its type
            // differs from the target's; e.g. an equipped grade-4 item of type 7 aimed at type 9
            // gives true, while a grade-2 item, or any item of type 9, gives false.
            bool isAutoSalvage = currentItemInfo != null && currentItemInfo.grade > 3 && currentItemInfo.itemType != info2.resultItemType;
            
            if (isAutoSalvage) {

                // all-in-gold (and need salvage)
                CraftInfo combineInfo = CraftItemUtil.CalculateTotalCost( salvageInfo, craftSequence );
                // The combined entry keeps the salvage and the full chain and is flagged auto,
                // which makes Craft hand it to AutoCraft instead of a direct craft.
                combineInfo.salvageInfo = salvageInfo;
                combineInfo.sequence = craftSequence;
                combineInfo.isAuto = true;

                _craftInfoList.Add(combineInfo);
            } else {
                // remove similar sequence
                List<CraftInfo> reqCraftSequence = (currentEquipSequence != null)
                    ? CraftItemUtil.SubtractCraftSequence( craftSequence, currentEquipSequence )
                    : craftSequence;
                // An item that the current one has already passed leaves nothing to craft.
                if (reqCraftSequence.Count == 0)
                    continue;

                // all-in-gold
                CraftInfo combineInfo2 = CraftItemUtil.CalculateTotalCost( null, reqCraftSequence );
                // Only the steps left after removing the current item's chain are priced and
                // stored as this entry's sequence.
                combineInfo2.sequence = reqCraftSequence;
                combineInfo2.isAuto = true;
                _craftInfoList.Add( combineInfo2 );
            }
        }

        // calc premium cost
        foreach (var info3 in _craftInfoList) {
            // Every entry, direct or auto, gets its premium figures through the out parameters:
            // the materials to buy, their gold and crystal price, and whether all of them can be
            // bought.
            info3.premiumCostItems = CraftItemUtil.GetMaterialsToBuy(info3, out info3.premiumCostGold, out info3.premiumCostCrystal, out info3.premiumCanBuyAllItem);
        }

        // sort
        _craftInfoList.Sort( (CraftInfo a, CraftInfo b) => {
            // Entries producing the equipped item's type sort first. Example: equipped type 10, a
            // is type 10 grade 5 and b is type 20 grade 2, so a goes before b.
            if (currentItemInfo != null) {
                if (currentItemInfo.itemType == a.resultItemType && currentItemInfo.itemType != b.resultItemType)
                    return -1;
                if (currentItemInfo.itemType != a.resultItemType && currentItemInfo.itemType == b.resultItemType)
                    return 1;
            }

            // Grades are recomputed on each comparison by building an ItemInfo for each side at
            // its result level; results of grade 3 or less then sort before higher grades.
            int gradeA = BalanceManager.getItemTable().createItemInfo( -1, a.resultItemType, a.resultItemLevel ).grade;
            int gradeB = BalanceManager.getItemTable().createItemInfo( -1, b.resultItemType, b.resultItemLevel ).grade;

            // weapon first
            if (gradeA <= 3 && gradeB > 3)
                return -1;
            if (gradeA > 3 && gradeB <= 3)
                return 1;

            // weapon
            if (gradeA <= 3) {
                // Grade 3 or below: lower grade first, then lower level; e.g. both grade 2 at
                // levels 3 and 1 give 3 - 1 = 2, so the level-1 entry goes first.
                if (gradeA < gradeB)
                    return -1;
                else if (gradeA > gradeB)
                    return 1;
                else
                    return a.resultItemLevel - b.resultItemLevel;
            }

            // armor
            // normal first
            bool aHasBlueprint = CraftItemUtil.CheckHasBlueprint(a.resultItemType, a.resultItemLevel);
            // Above grade 3: entries whose blueprint the player has come first, then higher grade
            // first, then lower level.
            bool bHasBlueprint = CraftItemUtil.CheckHasBlueprint(b.resultItemType, b.resultItemLevel);

            if (aHasBlueprint && !bHasBlueprint)
                return -1;

            if (!aHasBlueprint && bHasBlueprint)
                return 1;

            // higher grade first
            if (gradeA < gradeB)
                return 1;
            else if (gradeA > gradeB)
                return -1;
            else
                return a.resultItemLevel - b.resultItemLevel;
        });

        // Selection and paging are reset because old widgets and page positions no longer match
        // the rebuilt list.
        _selectedItem = null;
        _currentPage = 0;
        RefreshPage(_craftInfoList.Count, 5, true);

        // If no entry got selected while the page was rebuilt, Select(null) shows the current
        // equipment and the default button state.
        if (_selectedItem == null)
            Select(null);
    }

    /// <summary>
    /// Applies the chosen list widget, or none, to the action buttons, state panels, requirement
    /// labels and description; obj counts as a selection only if it carries a CraftItemWidget.
    /// </summary>
    private void Select(GameObject obj) {
        _selectedItem = null;
        if ( obj != null && obj.GetComponent<CraftItemWidget>() ) {
            _selectedItem = obj.GetComponent<CraftItemWidget>();
        }

        ItemSchema currentEquip = _monsterInfo.getEquipItem(_itemKindType);
        if (currentEquip != null) {
            // Nothing selected: only the NoAction button shows and the description shows the
            // equipped item alone.
            if (_selectedItem == null) {
                ButtonAction.SetActive(false);
                ButtonAuto.SetActive(false);
                ButtonNoAction.SetActive(true);

                DescWidget.Unselect();
                DescWidget.Select(currentEquip);

                StateMaxLevel.SetActive(false);
                StateNormal.SetActive(true);

                ItemReqRoot.SetActive(true);
                ReqMoreGrade.SetActive(false);
            } else {
                // whichBtn picks the button set at the end: 0 shows NoAction, 1 shows Action, 2
                // shows Auto.
                int whichBtn = -1;
                CraftInfo info = _selectedItem.craftInfo;

                // A missing blueprint blocks the craft. Auto entries and entries that need bought
                // materials are actionable only if every material can be bought; all other entries
                // are plain crafts.
                if (!CraftItemUtil.CheckHasBlueprint(info.resultItemType, info.resultItemLevel)) {
                    // NoBlueprint
                    whichBtn = 0;
                }
                else if ( info.isAuto || info.premiumCostItems.Count > 0 ) {
                    if ( info.premiumCanBuyAllItem ) {
                        // can use premium to buy
                        whichBtn = 1;

                        // A positive gold cost is shown as a deduction and a negative one as a
                        // gain, e.g. costGold -50 shows +50.
                        if (_selectedItem.craftInfo.costGold > 0)
                            LabelReqGold.text = string.Format("-{0}", info.costGold);
                        else if (_selectedItem.craftInfo.costGold < 0)
                            LabelReqGold.text = string.Format("+{0}", -info.costGold);
                        else
                            LabelReqGold.text = "0";
                    }
                    else {
                        // craft is not executable
                        whichBtn = 0;
                    }
                }
                else {
                    // normal craft
                    whichBtn = 1;

                    if (_selectedItem.craftInfo.costGold > 0)
                        LabelReqGold.text = string.Format("-{0}", info.costGold);
                    else if (_selectedItem.craftInfo.costGold < 0)
                        LabelReqGold.text = string.Format("+{0}", -info.costGold);
                    else
                        LabelReqGold.text = "0";
                }

                // The description compares the equipped item with the selected craft result.
                DescWidget.Select(currentEquip, info);

                ItemInfo item = BalanceManager.getItemTable().createItemInfo( -1, info.resultItemType, info.resultItemLevel );
                // The monster may take results up to one grade above its own: a grade-5 result
                // needs monster grade 4, since 3 < 5 - 1 blocks it. A blocked entry shows the
                // required grade, greys its widget and forces the NoAction button.
                if (_monsterInfo.grade < item.grade - 1) {
                    ItemReqRoot.SetActive(false);
                    ReqMoreGrade.SetActive(true);

                    _selectedItem.GetComponent<ItemWidget>().SetAsDisable();
                    string lbl = string.Format(Localizer.LT("code.craftitemlistwidget.cs.8"), item.grade);
                    LabelReqMoreGrade.text = lbl;
                    whichBtn = 0;
                }
                else {
                    _selectedItem.GetComponent<ItemWidget>().SetAsEnable();
                    ItemReqRoot.SetActive(true);
                    ReqMoreGrade.SetActive(false);
                }

                switch (whichBtn) {
                case 0:
                    ButtonAction.SetActive(false);
                    ButtonAuto.SetActive(false);
                    ButtonNoAction.SetActive(true);
                    break;
                case 1:
                    ButtonAction.SetActive(true);
                    ButtonAuto.SetActive(false);
                    ButtonNoAction.SetActive(false);
                    break;
                case 2:
                    ButtonAction.SetActive(false);
                    ButtonAuto.SetActive(true);
                    ButtonNoAction.SetActive(false);
                    break;
                }
            }

            if (currentEquip.itemType != -1) {
                ButtonSalvage.SetActive(false);
                ButtonNoSalvage.SetActive(false);
            } else {
                ButtonSalvage.SetActive(false);
                ButtonNoSalvage.SetActive(false);
            }

            // An empty list means nothing is left to craft for this slot, which is shown as the
            // max-level state.
            if (_craftInfoList.Count <= 0) {
                StateMaxLevel.SetActive(true);
                StateNormal.SetActive(false);
            } else {
                StateMaxLevel.SetActive(false);
                StateNormal.SetActive(true);
            }
        }
        else { // no equipment
            // No equipment schema for the slot: only NoAction is shown among the action and
            // salvage buttons, and the description is cleared.
            StateNormal.SetActive(true);
            StateMaxLevel.SetActive(false);

            ButtonAction.SetActive(false);
            ButtonAuto.SetActive(false);
            ButtonNoAction.SetActive(true);

            ButtonSalvage.SetActive(false);
            ButtonNoSalvage.SetActive(false);

            DescWidget.Unselect();
        }
    }

    /// <summary>
    /// itemIndex is the position in _craftInfoList; the pooled ItemWidget object gets the entry and
    /// its result item, and looks disabled when the blueprint is missing. A null from the pool
    /// gives null.
    /// </summary>
    protected override GameObject CreatePageItem(int listIndex, int itemIndex) {
        GameObject go = GlobalPrefabPool.Instance.Get("ItemWidget");
        if (go == null)
            return null;

        CraftInfo info = _craftInfoList[itemIndex];

        go.GetComponent<CraftItemWidget>().Set(info);
        go.GetComponent<ItemWidget>().SetItem( 0, info.resultItemType, info.resultItemLevel, 1 );

        if (! CraftItemUtil.CheckHasBlueprint(info.resultItemType, info.resultItemLevel)) {
            go.GetComponent<ItemWidget>().SetAsDisable();
        }
        else {
            go.GetComponent<ItemWidget>().SetAsEnable();
        }
        return go;
    }

    /// <summary>
    /// Salvages the equipped item of this slot: it needs a selection and a real equipped item,
    /// shows the salvage window, and on that window's confirm asks again before calling the server.
    /// </summary>
    private void Salvage() {
        if (_selectedItem == null)
            return;

        ItemSchema currentEquip = _monsterInfo.getEquipItem(_itemKindType);
        if (currentEquip.itemType == -1)
            return;

        int type = currentEquip.itemType;
        int level = currentEquip.itemLevel;
        CraftInfo info = BalanceManager.getItemTable().salvageCraftedItem(type, level);
        if (info == null)
            return;

        ItemSalvageWindow window = null;
        window = ItemSalvageWindow.Show(info, delegate() {
            string str = string.Format(Localizer.LT("code.craftitemlistwidget.cs.1"), ItemDescTool.BuildName(type, level, false));

            MessageWindow.Show(str, delegate(MessageWindowResultType result) {
                if (result == MessageWindowResultType.OK) {
                    // Battle power is captured before the request so After can compare it once the
                    // response has been applied.
                    BlackSmithScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);

                    GameClient.Instance.SalvageCraftedItem(_monsterInfo._id, currentEquip.itemUid, false, delegate(ResponseType responseType, JsonData data) {
                        if (responseType == ResponseType.OK) {
                            UISoundPack.Instance.PlaySound(UISoundType.SkillDelete);

                            // On success the session gold, the returned items, the emptied slot
                            // and the monster's stats are updated before the scene refreshes and
                            // the window closes; the callback returns true only for an OK
                            // response.
                            int newGold = (int) data["newGold"];
                            Session.Instance.teamInfo.gold = newGold;
                            InfoBar.Refresh();

                            // add items
                            List<ItemSchema> addedItems = Serialize.deserializeListFromJson<ItemSchema>(data["addedItems"].ToJson(false));
                            Session.Instance.applyItemRewards(addedItems);

                            // clear
                            currentEquip.clear();
                            _monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);

                            BlackSmithScene.Instance.Invalidate();
                            BlackSmithScene.Instance.BattlePowerUpWidget.After(false);

                            window.Close();

                            return true;
                        }

                        return false;
                    });
                }
            });
        });
    }

    /// <summary>
    /// Returns true, if can craft
    /// </summary>
    private bool PreCheck() {
        // With no selection there is nothing to check and true is returned. Each failing check
        // raises a named error or message and returns false at once, so later checks are skipped.
        if (_selectedItem == null)
            return true;

        CraftInfo info = _selectedItem.craftInfo;

        bool isOfflineMode = Session.Instance.OfflineMode;
        isOfflineMode = false;
        if (!isOfflineMode) {
            // check gold
            int costGold = info.costGold + info.premiumCostGold;
            if (Session.Instance.teamInfo.gold < costGold) {
                GameClient.Instance.ForceHandleSpecifiedError("NotEnoughGold", string.Empty);
                return false;
            }

            // check crystal
            int costCrystal = info.premiumCostCrystal;
            if (Session.Instance.teamInfo.crystal < costCrystal) {
                GameClient.Instance.ForceHandleSpecifiedError("NotEnoughCrystal", string.Empty);
                return false;
            }

            // check materials can buy
            if ( info.premiumCostItems.Count > 0 ) {
                // If the materials cannot be bought, the player is offered the buy-bag screen.
                if (! MatShopManager.Instance.CanBuyMaterials(info.premiumCostItems, false, true) ) {
                    string str = Localizer.LT("code.craftitemlistwidget.cs.9");
                    MessageWindow.Show(str, delegate(MessageWindowResultType result) {
                        if (result == MessageWindowResultType.OK) {
                            BagScene.ShowBuyBag();
                        }
                    });
                    return false;
                }
            }

            // check items
            foreach (Tuple2 costItem in info.costItems) {
                // Owned count plus any purchases of the same item must meet the need, e.g. need 5,
                // own 3 and buying 2 passes.
                int numItem = Session.Instance.teamInfo.countItem( costItem.x );
                int addNum = 0;
                info.premiumCostItems.ForEach( delegate(Tuple2 addItem) {
                    if (addItem.x == costItem.x)
                        addNum += addItem.y;
                });

                if (numItem + addNum < costItem.y) {
                    GameClient.Instance.ForceHandleSpecifiedError("NotEnoughItem", string.Empty);
                    return false;
                }
            }

            // check bag has space
            int addItemNums = 0;
            // Net items added: positive purchase counts minus every consumed cost item; e.g.
            // buying 4 and consuming 3 gives 1, so the bag must fit its current count plus 1. A
            // net of zero or less skips the check.
            info.premiumCostItems.ForEach( delegate(Tuple2 item) {
                if (item.y > 0)
                    addItemNums += item.y;
            });
            if (info.costItems != null) {
                info.costItems.ForEach( delegate(Tuple2 item) {
                    addItemNums -= item.y;
                });
            }

            if (addItemNums > 0) {
                int maxNumItems = Session.Instance.teamInfo.getMaxNumItems();
                int currentNumItems = Session.Instance.teamInfo.countAllNumItems() + addItemNums;
                if (currentNumItems > maxNumItems) {
                    GameClient.Instance.ForceHandleSpecifiedError("InventoryIsFull", null);
                    return false;
                }
            }

            // check team skill
            int curLevel = Session.Instance.teamInfo.getTeamSkillLevel(info.reqTeamSkill.x);
            // reqTeamSkill holds the skill id in x and the required level in y.
            if (info.reqTeamSkill.y > curLevel) {
                GameClient.Instance.ForceHandleSpecifiedError("NotEnoughTeamUpgradeSkill", info.reqTeamSkill.x.ToString() );
                return false;
            }
        }

        return true;
    }

    private void Craft() {
        if ( _selectedItem == null)
            return;

        // Auto entries and entries needing bought materials go to AutoCraft; only plain crafts
        // reach the server call below.
        if ( _selectedItem.craftInfo.isAuto || _selectedItem.craftInfo.premiumCostItems.Count > 0) {
            AutoCraft();
            return;
        }

        // current item
        ItemSchema currentEquip = _monsterInfo.getEquipItem(_itemKindType);
        // Baseline for the level-up effect: an empty slot counts as level 0 and grade 1, and grade
        // is read at level 1 of the item type.
        int currentEquipLevel = 0;
        int currentEquipGrade = 1;
        if (currentEquip.itemType != -1) {
            currentEquipLevel = currentEquip.itemLevel;
            currentEquipGrade = BalanceManager.getItemTable().createItemInfo( -1, currentEquip.itemType, 1 ).grade;
        }
        
        string lbl = string.Format(Localizer.LT("code.craftitemlistwidget.cs.3"),
                                   ItemDescTool.BuildName(_selectedItem.craftInfo.resultItemType, _selectedItem.craftInfo.resultItemLevel, true));
        MessageWindow.Show(lbl, delegate(MessageWindowResultType result) {
            if (result != MessageWindowResultType.OK)
                return;

            // PreCheck runs only after the player confirms, against the session state at that
            // moment.
            if (!PreCheck())
                return;

            BlackSmithScene.Instance.BattlePowerUpWidget.Before(_monsterInfo);
            GameClient.Instance.CraftAndEquipItem(_monsterInfo._id, _selectedItem.craftInfo.resultItemType, _selectedItem.craftInfo.resultItemLevel,
                                                  false, delegate(ResponseType responseType, JsonData response) {
                                                      if (responseType != ResponseType.OK)
                                                          return false;

                                                      UISoundPack.Instance.PlaySound(UISoundType.ItemUpgrade);

                                                      JsonData removedItems = response["removedItems"];
                                                      int newGold = (int) response["newGold"];

                                                      Logger.Log("cost: " + (Session.Instance.teamInfo.gold - newGold));
                                                      Session.Instance.teamInfo.gold = newGold;
                                                      InfoBar.Refresh();

                                                      // Each removed item with zero left is dropped from
                                                      // the team; otherwise its stored count is set to the
                                                      // server's value.
                                                      for (int i = 0; i < removedItems.Count; i++) {
                                                          ItemSchema item = Serialize.deserializeFromJson<ItemSchema>(removedItems[i].ToJson(false));

                                                          if (item.numItems == 0) {
                                                              Session.Instance.teamInfo.removeItem(item.itemUid);
                                                          } else {
                                                              ItemSchema item2 = Session.Instance.teamInfo.findItem(item.itemUid);
                                                              item2.numItems = item.numItems;
                                                          }
                                                      }

                                                      ItemSchema newItem = Serialize.deserializeFromJson<ItemSchema>(response["equipItem"].ToJson(false));
                                                      // The new item's fields are copied into the object
                                                      // returned by getEquipItem, so the monster's slot
                                                      // describes the crafted item before stats are
                                                      // recalculated.
                                                      currentEquip.itemUid = newItem.itemUid;
                                                      currentEquip.itemType = newItem.itemType;
                                                      currentEquip.itemLevel = newItem.itemLevel;
                                                      currentEquip.randSeed = newItem.randSeed;

                                                      _monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);

                                                      int currentEquipLevel2 = newItem.itemLevel;
                                                      int currentEquipGrade2 = BalanceManager.getItemTable().createItemInfo( -1, newItem.itemType, 1 ).grade;

                                                      BlackSmithScene.Instance.Invalidate();
                                                      BlackSmithScene.Instance.BattlePowerUpWidget.After(false);

                                                      // Effect deltas compare new and old: going from
                                                      // level 2 grade 1 to level 1 grade 2 gives -1 and
                                                      // +1.
                                                      PlayLevelUpEffect(_itemKindType, currentEquipLevel2 - currentEquipLevel, currentEquipGrade2 - currentEquipGrade);
                                                      
                                                      // A reward is applied only when the response carries
                                                      // rewardInfo.
                                                      Reward.RewardInfo rewardInfo = (response.Contains("rewardInfo"))
                                                          ? Serialize.deserializeFromJson<Reward.RewardInfo>(response["rewardInfo"].ToJson(false))
                                                              : null;
                                                      if (rewardInfo != null)
                                                          Session.Instance.applyBattleReward(rewardInfo);
                                                      
                                                      return true;
                                                  });
        });
    }
    
    /// <summary>
    /// Auto crafts only show a message whose OK opens the buy-bag screen; nothing is sent to the
    /// server here.
    /// </summary>
    private void AutoCraft() {
        if (_selectedItem == null)
            return;

        MessageWindow.Show(Localizer.LT("code.craftitemlistwidget.cs.10"), delegate(MessageWindowResultType result) {
            if (result == MessageWindowResultType.OK) {
                BagScene.ShowBuyBag();
            }
        });
    }

    /// <summary>
    /// Formats the current and total step counts into the given progress window's text.
    /// </summary>
    private void BuildAutoCraftStepMsg(GameObject prog, int curStep, int maxStep) {
        string str = string.Format(Localizer.LT("code.craftitemlistwidget.cs.7"), curStep, maxStep);
        ProgressWindow.SetMessage(prog, str);
    }

    /// <summary>
    /// Refreshes the gold display, the monster's stats and the scene after an auto craft, and plays
    /// only the flash on the slot's widget.
    /// </summary>
    private void DoneAutoCraft() {
        UISoundPack.Instance.PlaySound(UISoundType.ItemUpgrade);

        InfoBar.Refresh();
        _monsterInfo.applyAndCalcAll(MonsterInfoApplyAndCalcType.All);

        BlackSmithScene.Instance.Invalidate();
        BlackSmithScene.Instance.BattlePowerUpWidget.After(false);

        PlayLevelUpEffect(_itemKindType, 0, 0, true);
    }

    /// <summary>
    /// Weapon, armor and accessory each map to their own widget, and any other kind plays nothing;
    /// flashOnly skips the level-up animation.
    /// </summary>
    void PlayLevelUpEffect(ItemKindType type, int degreeDelta, int gradeDelta, bool flashOnly = false) {
        if (type == ItemKindType.Weapon) {
            WeaponWidget.PlayFlashEffect(0f);
            if (!flashOnly)
                WeaponWidget.PlayLevelUpEffect(degreeDelta, gradeDelta, 0f);
        }
        else if (type == ItemKindType.Armor) {
            ArmorWidget.PlayFlashEffect(0f);
            if (!flashOnly)
                ArmorWidget.PlayLevelUpEffect(degreeDelta, gradeDelta, 0f);
        }
        else if (type == ItemKindType.Accessory) {
            AccWidget.PlayFlashEffect(0f);
            if (!flashOnly)
                AccWidget.PlayLevelUpEffect(degreeDelta, gradeDelta, 0f);
        }
    }
}
