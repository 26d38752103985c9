/*
 * Turns an item type and level into display strings for the UI. BuildName gives a name that may
 * carry a colour tag, and BuildDesc gives a multi-line description. Both ask the balance item
 * table for an ItemInfo and return an empty string when it yields null. BuildDesc totals buff and
 * debuff amounts per ability in dictionaries keyed by AbilityKey, then prints one line per key.
 * For blueprints it calls BuildName and itself once per craftable result. Text comes from
 * localized keys, and colour is written as markup of the form [hex]text[-].
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class ItemDescTool
{
	/// <summary>
	/// Group types take their name from the ItemGroupName_ key. Blueprint groups of grade G4, G3 or
	/// G2 get the matching ColorPack colour when hasColor is set, and every other grade falls
	/// through to the plain name. Non-group types build an ItemInfo with seed -1 only to read its
	/// grade. For example, a material of grade 2 with hasColor true comes back as its ItemHeadName_
	/// text wrapped in the tag for GetItemColor(2).
	/// </summary>
	public static string BuildName(int itemType, int itemLevel, bool hasColor = true)
	{
		string result;
		if (Core.ItemTypeUtil.isGroup(itemType))
		{
			string text = StringResourceManager.localize("ItemGroupName_" + itemType, false);
			if (hasColor && Core.ItemTypeUtil.isBlueprintGroup(itemType))
			{
				Core.ItemGradeType blueprintGroupGrade = Core.ItemTypeUtil.getBlueprintGroupGrade(itemType);
				if (blueprintGroupGrade == Core.ItemGradeType.G4)
				{
					string color = UIUtil.ColorToHex(ColorPack.Instance.legendItem);
					return string.Format("[{0}]{1}[-]", color, text);
				}
				if (blueprintGroupGrade == Core.ItemGradeType.G3)
				{
					string color = UIUtil.ColorToHex(ColorPack.Instance.rareItem);
					return string.Format("[{0}]{1}[-]", color, text);
				}
				if (blueprintGroupGrade == Core.ItemGradeType.G2)
				{
					string color = UIUtil.ColorToHex(ColorPack.Instance.magicItem);
					return string.Format("[{0}]{1}[-]", color, text);
				}
			}
			result = text;
		}
		else
		{
			Core.ItemInfo itemInfo = Core.BalanceManager.getItemTable().createItemInfo(-1, itemType, itemLevel);
			if (itemInfo == null)
			{
				result = string.Empty;
			}
			else
			{
				int grade = itemInfo.grade;
				// Only materials and treasures use the grade colour, and hasColor false yields the
				// bare localized name.
				if (Core.ItemTypeUtil.isMaterial(itemType) || Core.ItemTypeUtil.isTreasure(itemType))
				{
					string name = StringResourceManager.localize("ItemHeadName_" + itemType, false);
					string color = UIUtil.ColorToHex(ColorPack.Instance.GetItemColor(grade));
					if (hasColor)
					{
						result = string.Format("[{0}]{1}[-]", color, name);
					}
					else
					{
						result = string.Format("{0}", name);
					}
				}
				else
				{
					string name = StringResourceManager.localize("ItemHeadName_" + itemType, false);
					// Other items show level plus name through a localized format, with no colour
					// tag.
					result = string.Format(Localizer.LT("code.itemdesctool.cs.10"), itemLevel, name);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Describes a recipe's result item by delegating to BuildDesc with seed -1 and the result's
	/// type and level; the builder only copies that string.
	/// </summary>
	public static string BuildDesc(Core.CraftInfo craftInfo)
	{
		string str = ItemDescTool.BuildDesc(-1, craftInfo.resultItemType, craftInfo.resultItemLevel, false);
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(str);
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Dictionary key for the totals. As a struct with default value equality, two ops merge only
	/// when ability type, role limit and race limit all match. The defaults 9999 and -1 are the
	/// values BuildBuffLimitDesc reads as no role limit and no race limit.
	/// </summary>
	private struct AbilityKey
	{
		public AbilityKey(int type, int limitRoleType = 9999, int limitRaceType = -1)
		{
			this.Type = type;
			this.LimitRoleType = limitRoleType;
			this.LimitRaceType = limitRaceType;
		}

		public int Type;

		public int LimitRoleType;

		public int LimitRaceType;
	}

	/// <summary>
	/// Running total for one key: Min and Max start at zero, and each op adds its amountBase to
	/// both.
	/// </summary>
	private class MinMaxValue
	{
		public MinMaxValue()
		{
		}

		public int Min;

		public int Max;
	}

	/// <summary>
	/// Builds the suffix that names the role and race a buff is restricted to. With both limits
	/// set, it passes the race name and then the role name to one format. With only one limit set,
	/// it passes that single name to the shared second format. With neither set, it returns an
	/// empty string, so unrestricted buffs get no suffix.
	/// </summary>
	private static string BuildBuffLimitDesc(ItemDescTool.AbilityKey key){
		int limitRoleType = key.LimitRoleType;
		int limitRaceType = key.LimitRaceType;
		string result;
		if (limitRoleType != 9999 && limitRaceType != -1)
		{
			result = string.Format(Localizer.LT("code.itemdesctool.cs.1"), MonsterDescTool.BuildRaceName(limitRaceType, true), MonsterDescTool.BuildRoleName(limitRoleType));
		}
		else
		{
			if (limitRoleType != 9999)
			{
				result = string.Format(Localizer.LT("code.itemdesctool.cs.2"), MonsterDescTool.BuildRoleName(limitRoleType));
			}
			else
			{
				if (limitRaceType != -1)
				{
					result = string.Format(Localizer.LT("code.itemdesctool.cs.2"), MonsterDescTool.BuildRaceName(limitRaceType, true));
				}
				else
				{
					result = string.Empty;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// randSeed goes straight to createItemInfo, and the callers in this file pass -1.
	/// omitAdditionalDesc only affects blueprints: it drops the leading header line and the blank
	/// line before the first crafted result. The final TrimEnd strips the line breaks that
	/// AppendLine leaves after the last entry, so a listed kind with no buff or debuff ops yields
	/// an empty string.
	/// </summary>
	public static string BuildDesc(int randSeed, int itemType, int itemLevel, bool omitAdditionalDesc = false)
	{
		string result;
		if (Core.ItemTypeUtil.isBlueprintGroup(itemType))
		{
			result = Localizer.LT("code.itemdesctool.cs.8");
		}
		else
		{
			Core.ItemInfo itemInfo = Core.BalanceManager.getItemTable().createItemInfo(randSeed, itemType, itemLevel);
			if (itemInfo == null)
			{
				result = string.Empty;
			}
			else
			{
				StringBuilder stringBuilder = new StringBuilder();
				int kindType = itemInfo.kindType;
				// kindType 4 goes to the blueprint and single-text branch below, 5 appends one
				// fixed text, and every other kind lists its ability ops.
				if (kindType != 4)
				{
					if (kindType != 5)
					{
						Dictionary<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> dictionary = new Dictionary<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue>();
						Dictionary<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> dictionary2 = new Dictionary<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue>();
						// Flat amounts (amountType 1 on an ability that isNonPercentAbility
						// accepts) collect in dictionary and print without a percent sign; every
						// other op goes to dictionary2 and prints with one. Example: two
						// unrestricted ops on ability 3 with amountBase 5 and 7 share one key and
						// print once as +12.
						foreach (Core.ItemBuffOpInfo itemBuffOpInfo in itemInfo.buffOp)
						{
							ItemDescTool.AbilityKey key = new ItemDescTool.AbilityKey(itemBuffOpInfo.abilityType, itemBuffOpInfo.limitRoleType, itemBuffOpInfo.limitRaceType);
							if (itemBuffOpInfo.amountType == 1 && Core.MonsterAbilityTypeUtil.isNonPercentAbility(itemBuffOpInfo.abilityType))
							{
								if (dictionary.ContainsKey(key))
								{
									ItemDescTool.MinMaxValue minMaxValue = dictionary[key];
									minMaxValue.Min += itemBuffOpInfo.amountBase;
									minMaxValue.Max += itemBuffOpInfo.amountBase;
								}
								else
								{
									ItemDescTool.MinMaxValue minMaxValue2 = new ItemDescTool.MinMaxValue();
									minMaxValue2.Min += itemBuffOpInfo.amountBase;
									minMaxValue2.Max += itemBuffOpInfo.amountBase;
									dictionary.Add(key, minMaxValue2);
								}
							}
							else
							{
								if (dictionary2.ContainsKey(key))
								{
									ItemDescTool.MinMaxValue minMaxValue3 = dictionary2[key];
									minMaxValue3.Min += itemBuffOpInfo.amountBase;
									minMaxValue3.Max += itemBuffOpInfo.amountBase;
								}
								else
								{
									ItemDescTool.MinMaxValue minMaxValue4 = new ItemDescTool.MinMaxValue();
									minMaxValue4.Min += itemBuffOpInfo.amountBase;
									minMaxValue4.Max += itemBuffOpInfo.amountBase;
									dictionary2.Add(key, minMaxValue4);
								}
							}
						}
						// Each key gives one buff line inside a fixed colour tag: the localized
						// Ability_ name, then a plus-signed amount (or a Min-Max range when they
						// differ), then the limit suffix.
						foreach (KeyValuePair<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> keyValuePair in dictionary)
						{
							if (keyValuePair.Value.Min != keyValuePair.Value.Max)
							{
								stringBuilder.AppendFormat("[00ff8a]{0} +{1}-{2}{3}[-]", new object[]
								{
									StringResourceManager.localize("Ability_" + keyValuePair.Key.Type, false),
									keyValuePair.Value.Min,
									keyValuePair.Value.Max,
									ItemDescTool.BuildBuffLimitDesc(keyValuePair.Key)
								});
							}
							else
							{
								stringBuilder.AppendFormat("[00ff8a]{0} +{1}{2}[-]", StringResourceManager.localize("Ability_" + keyValuePair.Key.Type, false), keyValuePair.Value.Min, ItemDescTool.BuildBuffLimitDesc(keyValuePair.Key));
							}
							stringBuilder.AppendLine();
						}
						foreach (KeyValuePair<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> keyValuePair2 in dictionary2)
						{
							if (keyValuePair2.Value.Min != keyValuePair2.Value.Max)
							{
								stringBuilder.AppendFormat("[00ff8a]{0} +{1}-{2}%{3}[-]", new object[]
								{
									StringResourceManager.localize("Ability_" + keyValuePair2.Key.Type, false),
									keyValuePair2.Value.Min,
									keyValuePair2.Value.Max,
									ItemDescTool.BuildBuffLimitDesc(keyValuePair2.Key)
								});
							}
							else
							{
								stringBuilder.AppendFormat("[00ff8a]{0} +{1}%{2}[-]", StringResourceManager.localize("Ability_" + keyValuePair2.Key.Type, false), keyValuePair2.Value.Min, ItemDescTool.BuildBuffLimitDesc(keyValuePair2.Key));
							}
							stringBuilder.AppendLine();
						}
						// Both dictionaries are emptied and reused for the debuffs, so buff totals
						// never mix into debuff totals.
						dictionary.Clear();
						dictionary2.Clear();
						foreach (Core.ItemDebuffOpInfo itemDebuffOpInfo in itemInfo.debuffOp)
						{
							// Debuff keys always use the no-limit defaults, so debuffs of one
							// ability merge regardless of target and print with no limit suffix.
							ItemDescTool.AbilityKey key2 = new ItemDescTool.AbilityKey(itemDebuffOpInfo.abilityType, 9999, -1);
							if (itemDebuffOpInfo.amountType == 1 && Core.MonsterAbilityTypeUtil.isNonPercentAbility(itemDebuffOpInfo.abilityType))
							{
								if (dictionary.ContainsKey(key2))
								{
									ItemDescTool.MinMaxValue minMaxValue5 = dictionary[key2];
									minMaxValue5.Min += itemDebuffOpInfo.amountBase;
									minMaxValue5.Max += itemDebuffOpInfo.amountBase;
								}
								else
								{
									ItemDescTool.MinMaxValue minMaxValue6 = new ItemDescTool.MinMaxValue();
									minMaxValue6.Min += itemDebuffOpInfo.amountBase;
									minMaxValue6.Max += itemDebuffOpInfo.amountBase;
									dictionary.Add(key2, minMaxValue6);
								}
							}
							else
							{
								if (dictionary2.ContainsKey(key2))
								{
									ItemDescTool.MinMaxValue minMaxValue7 = dictionary2[key2];
									minMaxValue7.Min += itemDebuffOpInfo.amountBase;
									minMaxValue7.Max += itemDebuffOpInfo.amountBase;
								}
								else
								{
									ItemDescTool.MinMaxValue minMaxValue8 = new ItemDescTool.MinMaxValue();
									minMaxValue8.Min += itemDebuffOpInfo.amountBase;
									minMaxValue8.Max += itemDebuffOpInfo.amountBase;
									dictionary2.Add(key2, minMaxValue8);
								}
							}
						}
						// Debuff lines use a different fixed colour tag and add no plus sign, so
						// any sign comes from the stored amount itself.
						foreach (KeyValuePair<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> keyValuePair3 in dictionary)
						{
							if (keyValuePair3.Value.Min != keyValuePair3.Value.Max)
							{
								stringBuilder.AppendFormat("[ff008a]{0} {1}-{2}[-]", new object[]
								{
									StringResourceManager.localize("Ability_" + keyValuePair3.Key.Type, false),
									keyValuePair3.Value.Min,
									keyValuePair3.Value.Max
								});
							}
							else
							{
								stringBuilder.AppendFormat("[ff008a]{0} {1}[-]", StringResourceManager.localize("Ability_" + keyValuePair3.Key.Type, false), keyValuePair3.Value.Min);
							}
							stringBuilder.AppendLine();
						}
						foreach (KeyValuePair<ItemDescTool.AbilityKey, ItemDescTool.MinMaxValue> keyValuePair4 in dictionary2)
						{
							if (keyValuePair4.Value.Min != keyValuePair4.Value.Max)
							{
								stringBuilder.AppendFormat("[ff008a]{0} {1}-{2}%[-]", new object[]
								{
									StringResourceManager.localize("Ability_" + keyValuePair4.Key.Type, false),
									keyValuePair4.Value.Min,
									keyValuePair4.Value.Max
								});
							}
							else
							{
								stringBuilder.AppendFormat("[ff008a]{0} {1}%[-]", StringResourceManager.localize("Ability_" + keyValuePair4.Key.Type, false), keyValuePair4.Value.Min);
							}
							stringBuilder.AppendLine();
						}
					}
					else
					{
						stringBuilder.Append(Localizer.LT("code.itemdesctool.cs.4"));
					}
				}
				else
				{
					bool isBlueprint = Core.ItemTypeUtil.isBlueprint(itemType);
					if (isBlueprint)
					{
						if (!omitAdditionalDesc)
						{
							stringBuilder.Append(Localizer.LT("code.itemdesctool.cs.5"));
							stringBuilder.AppendLine();
						}
						// Each craftable result gets its uncoloured name in literal square
						// brackets around a fixed colour tag, followed by its full description
						// from a recursive BuildDesc call. The num check puts a blank line before
						// every entry except the first when the header is omitted. With
						// omitAdditionalDesc true and two results, only the second is preceded by
						// a blank line.
						List<Core.CraftInfo> getCraftableInfosWithItemType = CraftItemUtil.GetCraftableInfosWithItemType(itemType);
						if (getCraftableInfosWithItemType.Count > 0)
						{
							int num = 0;
							foreach (Core.CraftInfo craftInfo in getCraftableInfosWithItemType)
							{
								if (num >= 1 || !omitAdditionalDesc)
								{
									stringBuilder.AppendLine();
								}
								stringBuilder.Append("[[FFFFFF]");
								stringBuilder.Append(ItemDescTool.BuildName(craftInfo.resultItemType, craftInfo.resultItemLevel, false));
								stringBuilder.Append("[-]]");
								stringBuilder.AppendLine();
								stringBuilder.Append(ItemDescTool.BuildDesc(-1, craftInfo.resultItemType, craftInfo.resultItemLevel, false));
								stringBuilder.AppendLine();
								num++;
							}
						}
					}
					else
					{
						// Non-blueprint items of kind 4 get one fixed text, chosen by whether the
						// type is a skill stone.
						if (Core.ItemTypeUtil.isSkillStone(itemType))
						{
							stringBuilder.Append(Localizer.LT("code.itemdesctool.cs.9"));
						}
						else
						{
							stringBuilder.Append(Localizer.LT("code.itemdesctool.cs.6"));
						}
					}
				}
				result = stringBuilder.ToString().TrimEnd(new char[]
				{
					'\n',
					'\r'
				});
			}
		}
		return result;
	}
}
