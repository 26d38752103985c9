using System.Collections.Generic;
using JsonFx;

namespace Core
{
	/// <summary>
	/// 装備・素材アイテム分類コード表(テーブル)
	/// </summary>
	public class ItemTable : BalanceData
	{
		/// <summary>
		/// 装備・素材アイテム情報リスト
		/// </summary>
		public readonly Dictionary<string, ItemInfo>	itemMap;
		public readonly Dictionary<string, CraftInfo>	craftInfoMap;
		public readonly Dictionary<string, BuyItemInfo>	buyItemInfoMap;
		public int		salvageCostReturnRate;
		
		public ItemGotcha.RouletteInfo	blueprintWeaponRouletteInfo;
		public ItemGotcha.RouletteInfo	blueprintArmorRouletteInfo;
		public ItemGotcha.RouletteInfo	blueprintAccRouletteInfo;

		public ItemTable ()
		{
			itemMap = new Dictionary<string, ItemInfo>();
			craftInfoMap = new Dictionary<string, CraftInfo>();
			buyItemInfoMap = new Dictionary<string, BuyItemInfo>();
			this.blueprintAccRouletteInfo = new ItemGotcha.RouletteInfo ();
			this.blueprintArmorRouletteInfo = new ItemGotcha.RouletteInfo ();
			this.blueprintWeaponRouletteInfo = new ItemGotcha.RouletteInfo ();
		}
		
		public void addItem(ItemType headType, ItemInfo info)
		{
			info.itemType = (int)headType;
			// Dictionary.Add throws on a duplicate item type. The stored info's itemType is
			// overwritten with headType.
			itemMap.Add (Serialize.toSerializeKey(headType), info);
		}
		
		/// <summary>
		/// Builds a per-level item from the base entry. The result keeps its own copy of the base's
		/// sellPrice and requirements. Materials and treasures return without any buffs. Buff and
		/// debuff amounts are worked out at itemLevel; entries of 0 or less are dropped, and the
		/// kept ones carry only the ability, the amount type and the worked amount, with no growth
		/// fields.
		/// </summary>
		public ItemInfo createItemInfo (int randSeed, int itemType, int itemLevel)
		{
			if (itemMap.ContainsKey (Serialize.toSerializeKey(itemType)) == false) {
				return null;
			}
			
			ItemInfo itemBase = itemMap [Serialize.toSerializeKey(itemType)];
			ItemInfo info = new ItemInfo ();

			info.kindType = itemBase.kindType;
			info.iconType = itemBase.iconType;
			info.grade = itemBase.grade;

			info.sellPrice = itemBase.getSellPrice();

			info.reqLevel = itemBase.getReqLevel ();
			info.reqRaceType = itemBase.reqRaceType;
			info.reqRoleType = itemBase.reqRoleType;

			info.shuffleBuffOpOrder = itemBase.shuffleBuffOpOrder;
			info.numSelBuffOps = itemBase.numSelBuffOps;

			if (ItemTypeUtil.isMaterial(itemType) || ItemTypeUtil.isTreasure (itemType)) {
				return info;
			}

			for (int n = 0; n < itemBase.buffOp.Count; n++) {
				int amount;
		
				amount = itemBase.buffOp [n].getAmount (itemLevel);
				if (amount <= 0) {
					continue;
				}
				
				
				ItemBuffOpInfo dst = new ItemBuffOpInfo ();

				dst.abilityType = itemBase.buffOp [n].abilityType;
				dst.amountType = itemBase.buffOp [n].amountType;
				dst.amountBase = amount;

				info.buffOp.Add (dst);
			}

			for (int n = 0; n < itemBase.debuffOp.Count; n++) {
				int amount;
		
				amount = itemBase.debuffOp [n].getAmount (itemLevel);
				if (amount <= 0) {
					continue;
				}
				
				ItemDebuffOpInfo dst = new ItemDebuffOpInfo ();
				
				dst.abilityType = itemBase.debuffOp [n].abilityType;
				dst.amountType = itemBase.debuffOp [n].amountType;
				dst.amountBase = amount;
				
				info.debuffOp.Add (dst);
			}

			return info;
		}

		/// <summary>
		/// Returns kindType 1, 2 or 3 when the item can be equipped, else -1, including for an
		/// unknown item or a kind outside 1-3.
		/// </summary>
		public int canEquipItem (int itemType, int level, int raceType, int roleType)
		{
			ItemInfo item = findItem (itemType);
			if (item == null) {
				return -1;
			}

			if (level < item.getReqLevel()) {
				return -1;
			}

			if (item.reqRaceType != -1 && raceType != item.reqRaceType) {
				return -1;
			}

			if (item.reqRoleType != -1 && !MonsterRoleTypeUtil.isCompatible((MonsterRoleType)roleType, (MonsterRoleType)item.reqRoleType)) {
				return -1;
			}

			if (item.kindType == 1) {
				return 1;
			}

			if (item.kindType == 2) {
				return 2;
			}

			if (item.kindType == 3) {
				return 3;
			}

			return -1;
		}
	
		public int getItemSellPrice(int itemType)
		{
			ItemInfo item = findItem(itemType);
			if (item == null) {
				// An unknown item sells for 1, not 0.
				return 1;
			}

			int price = item.getSellPrice();
			
			return price;
		}

		
		/// <summary>
		/// 装備・素材アイテム情報を検索し取得する
		/// </summary>
		/// <returns>The item.</returns>
		/// <param name="itemHeadType">Item head type.</param>
		public ItemInfo findItem (int itemHeadType)
		{
			if (itemMap.ContainsKey (Serialize.toSerializeKey(itemHeadType))) {
				return itemMap [Serialize.toSerializeKey(itemHeadType)];
			}
			return null;
		}


		public void addCraft(int resultItemType, int resultItemLevel, CraftInfo info)
		{
			// Key is type << 8 | level, so the level must stay within 0-255 or it runs into the
			// type bits. Type 3, level 2 gives 770.
			int idx = resultItemType << 8;
			idx |= resultItemLevel;
			
			// The first entry for a key wins; later duplicates are ignored.
			if (craftInfoMap.ContainsKey (Serialize.toSerializeKey(idx)) == false) {
				craftInfoMap.Add (Serialize.toSerializeKey(idx), info);
			}
		}
		
		public CraftInfo findCraft(int resultItemType, int resultItemLevel)
		{
			int idx = resultItemType << 8;
			idx |= resultItemLevel;
			
			if (craftInfoMap.ContainsKey (Serialize.toSerializeKey(idx))) {
				return craftInfoMap [Serialize.toSerializeKey(idx)];
			}
			else {
				return null;
			}
		}

		/// <summary>
		/// Iterates dictionary values, so which match is "first" follows the map's enumeration
		/// order. It returns a craft that needs no owned equipment.
		/// </summary>
		public CraftInfo findFirstCraft(int raceType, int roleType, int itemKindType)
		{
			foreach (CraftInfo info in this.craftInfoMap.Values) {
				if (info.getResultItemInfo().kindType != itemKindType) {
					continue;
				}

				if (!info.getResultItemInfo().canEquip(raceType, roleType)) {
					continue;
				}
				
				int resultItemType = info.resultItemType;
				int resultItemLevel = info.resultItemLevel;
				int equipItemType = -1; // first:empty
				int equipItemLevel = -1;
				
				if (!canCraftFromEquipment(-1, resultItemType, resultItemLevel, equipItemType, equipItemLevel)) {
					continue;
				}
				
				return info;
			}
			return null;
		}
		
		/// <summary>
		/// equipItemType -1 means nothing is equipped: only grade 1, level 1 results are allowed.
		/// Otherwise it allows either the same item one level up from a non-final level, or a grade
		/// one higher at level 1 from a final-level item. monsterGrade -1 skips the grade check;
		/// otherwise a monster may be at most one grade below the item.
		/// </summary>
		public bool canCraftFromEquipment(int monsterGrade, int resultItemType, int resultItemLevel, int equipItemType, int equipItemLevel)
		{
			CraftInfo resultCraft = findCraft (resultItemType, resultItemLevel);
			if (resultCraft == null) {
				// No Core.Craft. Can't craft.
				return false;
			}
			ItemInfo resultItem = findItem (resultItemType);
			if (resultItem == null) {
				return false;
			}
						
			if (monsterGrade != -1) {
				if (monsterGrade < (resultItem.grade - 1)) {
					return false;
				}
			}
			
			if (equipItemType == -1) {
				// 元となる装備を持っていない場合でも、最初の形態のものや、それより下のランクの装備であれば、材料さえ集まれば作成できる
				
				if (resultItem.grade != 1) {
					return false;
				}

				if (resultItemLevel > 1) {
					return false;
				}

				return true;
			}

			CraftInfo equipCraft = findCraft (equipItemType, equipItemLevel);
			if (equipCraft == null) {
				// cannnot find equip item craft info.
				return false;
			}

			ItemInfo equipItem = findItem (equipItemType);
			if (equipItem == null) {
				return false;
			}

			if (resultItem.kindType != equipItem.kindType) {
				// 現在持っている装備と作成しようとしている装備が別の種別なので作れない
				return false;
			}
			
			if (resultItemType == equipItemType) {
				// 上位LVへの装備の変更
				if (equipCraft.isLastLevel) {
					// 現在持っている装備がそのランクの最終形態なので作れない
					return false;
				}
				// 装備強化が出来るかどうかは、装備する予定のキャラのPlayingLVにも依存するが、
				// 素材が集めれば強化可能として処理
				if (resultItemLevel <= equipItemLevel) {
					// 強化ではない。
					return false;
				}
				if ((resultItemLevel - equipItemLevel) > 1) {
					// 飛び級で直接強化するのは不可
					return false;
				}
				
				return true;
			}
			
			if ((resultItem.grade - equipItem.grade) == 1) {
				// 上位ランクの装備への変更
				// レベルは下がる必要あり
				if (equipCraft.isLastLevel == false) {
					// 現在持っている装備がそのランクの最終形態ではないので上位装備は作れない
					return false;
				}
				
				if (resultItemLevel > 1) {
					return false;
				}
				
				return true;
			}
			
			// それ以外は全部だめ
			return false;
		}

		/// <summary>
		/// Walks back down the craft chain to total the gold and materials spent. Each level is
		/// stepped down to 1, then the walk moves to the final-level craft of the same kind one
		/// grade lower, until grade 1. Gold is scaled by salvageCostReturnRate percent; items are
		/// returned in full. Returns null when any step of the chain is missing.
		/// </summary>
		public CraftInfo salvageCraftedItem(int itemType, int itemLevel)
		{
			ItemInfo itemInfo = findItem(itemType);
			if (itemInfo == null) {
				return null;
			}
			
			int kindType = itemInfo.kindType;
			
			int funcItemType = itemType;
			int funcItemLevel = itemLevel;
			
			int totalGold = 0;
			List<Tuple2> totalItemList = new List<Tuple2>();
			
			while (true) {
				CraftInfo funcCraftInfo = findCraft (funcItemType, funcItemLevel);
				if (funcCraftInfo == null) {
					return null;
				}
				totalGold += funcCraftInfo.costGold;
				for (int n = 0; n < funcCraftInfo.costItems.Count; n++) {
					bool found = false;
					for (int m = 0; m < totalItemList.Count; m++) {
						if (totalItemList[m].x == funcCraftInfo.costItems[n].x) {
							// Clone before adding, so the craft table's own Tuple2 entries are
							// never changed. A first occurrence is added by reference, and a later
							// merge replaces it with a copy.
							Tuple2 tmp = totalItemList[m].Clone() as Tuple2;
							tmp.y += funcCraftInfo.costItems[n].y;
							totalItemList[m] = tmp;
							found = true;
							break;
						}
					}
					if (!found) {
					totalItemList.Add(funcCraftInfo.costItems[n]);
					}
				}
				
				if (funcItemLevel > 1) {
					funcItemLevel--;
				}
				else {
					ItemInfo funcItemInfo = findItem(funcItemType);
					if (funcItemInfo == null) {
						return null;// error
					}
					
					int funcItemGrade = funcItemInfo.grade;
					
					if (funcItemGrade == 1) {
						break;
					}
					else {
						// Any grade above 3 jumps straight to 3 rather than to grade - 1.
						if (funcItemGrade > 3) {
							funcItemGrade = 3;
						}
						else {
							funcItemGrade--;
						}
						
						bool found = false;
						foreach (CraftInfo lastLvCraft in craftInfoMap.Values) {
							if (lastLvCraft.isLastLevel == false) {
								continue;
							}
							
							ItemInfo lastLvItem = findItem(lastLvCraft.resultItemType);
							if (lastLvItem == null) {
								return null;
							}
							if (lastLvItem.kindType != kindType) {
								continue;
							}
							if (lastLvItem.grade != funcItemGrade) {
								continue;
							}
							
							funcItemType = lastLvCraft.resultItemType;
							funcItemLevel = lastLvCraft.resultItemLevel;
							found = true;
							break;
						}
						if (!found) {
							return null;
						}
					}
				}
			}
					
			CraftInfo salvageInfo = new CraftInfo ();
			salvageInfo.resultItemType = itemType;
			salvageInfo.resultItemLevel = itemLevel;
			// Integer division: 250 gold at 50 gives 125, and 3 at 50 gives 1.
			salvageInfo.costGold = (totalGold * this.salvageCostReturnRate) / 100;
			salvageInfo.costItems = totalItemList;
			
			
			return salvageInfo;
		}

		/// <summary>
		/// 装備を追加する
		/// </summary>
		/// <param name="itemType">Item type.</param>
		/// <param name="itemLevel">Item level.</param>
		/// <param name="costGold">Cost gold.</param>
		/// <param name="costCrystal">Cost crystal.</param>
		public void addBuyItemInfo (int itemType, int itemLevel, int costGold, int costCrystal)
		{
			// Same type << 8 | level key as crafts. Add throws on a duplicate entry.
			int idx = itemType << 8;
			idx |= itemLevel;

			BuyItemInfo info = new BuyItemInfo();
			info.itemType = itemType;
			info.itemLevel = itemLevel;
			info.costGold = costGold;
			info.costCrystal = costCrystal;

			this.buyItemInfoMap.Add(Serialize.toSerializeKey(idx), info);
		}

		/// <summary>
		/// BuyItem用情報を検索し取得する
		/// </summary>
		/// <returns>The item.</returns>
		public BuyItemInfo findBuyItemInfo (int itemType, int itemLevel)
		{
			int idx = itemType << 8;
			idx |= itemLevel;

			if (buyItemInfoMap.ContainsKey (Serialize.toSerializeKey(idx))) {
				return this.buyItemInfoMap [Serialize.toSerializeKey(idx)];
			}
			return null;
		}
	}
}
