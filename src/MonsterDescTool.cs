/*
 * Turns monster data into display strings and sets grade-star widgets. Most name helpers build a
 * resource key from a prefix plus a number or enum name and localize it. Helpers that need race
 * data look it up through BalanceManager and return an empty string for an unknown race. Both
 * SetGrade overloads end in SetOver6Grade. GetProperty and getMaxAbility resolve stats by a
 * case-insensitive name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Core;
using UnityEngine;

public static class MonsterDescTool
{
	public static string BuildNameWithLevel(MonsterInfo info)
	{
		// The strengthen level shows as a suffix only when it is above zero: level 10 with
		// strengthen 3 gives "LV.10 <race name> [d2ff00]+3", where the bracketed hex colors the
		// suffix.
		return (info.strengthenLevel > 0) ? string.Format("LV.{0} {1} [d2ff00]+{2}", info.level, info.getName(), info.strengthenLevel) : string.Format("LV.{0} {1}", info.level, info.getName());
	}

	public static string BuildNameWithStrengthenLevel(MonsterInfo info)
	{
		return MonsterDescTool.BuildNameWithStrengthenLevel(info.raceType, info.strengthenLevel);
	}

	public static string BuildNameWithStrengthenLevel(int raceType, int strengthenLevel)
	{
		return (strengthenLevel <= 0) ? string.Format("{0}", MonsterDescTool.BuildRaceName(raceType, false)) : string.Format("{0} [d2ff00]+{1}", MonsterDescTool.BuildRaceName(raceType, false), strengthenLevel);
	}

	public static string BuildGradeName(int gradeType)
	{
		return StringResourceManager.localize("MonsterGrade_" + gradeType, false);
	}

	public static string BuildRaceName(int raceType, bool useGroupNameIfGroupType = false)
	{
		// The group key is used only when the caller asks for it and the race is a group type.
		if (useGroupNameIfGroupType && MonsterRaceTypeUtil.isGroupType(raceType))
		{
			return StringResourceManager.localize("RaceGroup_" + raceType, false);
		}
		return StringResourceManager.localize("MonsterRace_" + raceType, false);
	}

	public static string BuildRoleName(int roleType)
	{
		// The key uses the enum member name; a value with no MonsterRoleType member becomes its
		// digits.
		return StringResourceManager.localize("MonsterRole_" + ((MonsterRoleType)roleType).ToString(), false);
	}

	public static string BuildBattleTypeNameWithRaceType(int raceType)
	{
		MonsterRaceInfo monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		// An unknown race returns an empty string instead of a battle-type lookup.
		if (monsterRaceInfo == null)
		{
			return string.Empty;
		}
		return MonsterDescTool.BuildBattleTypeName(monsterRaceInfo.battleType);
	}

	public static string BuildBattleTypeName(int battleType)
	{
		return StringResourceManager.localize("MonsterBattleType_" + ((MonsterBattleType)battleType).ToString(), false);
	}

	public static string BuildMonsterStateName(int state)
	{
		return StringResourceManager.localize("MonsterState_" + state, false);
	}

	public static void SetGrade(MonsterInfo monsterInfo, GameObject gradeStar, bool useHazardLevel = false)
	{
		gradeStar.SetActive(true);
		bool flag = true;
		if (useHazardLevel && WildMobUtil.IsWildMob(monsterInfo.raceType))
		{
			flag = false;
		}
		// flag is false only when useHazardLevel is true, so this branch runs exactly when
		// useHazardLevel is true, whether the monster is a wild mob or not.
		if (!flag || useHazardLevel)
		{
			// gradeStar needs children named "1" to "5": a missing one makes Find return null, and
			// the .gameObject access then throws.
			for (int i = 0; i < 5; i++)
			{
				string text = string.Format("{0}", i + 1);
				gradeStar.transform.Find(text).gameObject.SetActive(false);
			}
			GameObject gameObject = UnityHelper.FindChild(gradeStar, "WildMonsterGrade");
			if (gameObject == null)
			{
				// Without a WildMonsterGrade child, the stars stay hidden and Star_Over6 is left
				// untouched.
				return;
			}
			gameObject.SetActive(true);
			// grade is zero-based, so grade 4 displays as "5".
			gameObject.transform.Find("Label_Grade").GetComponent<UILabel>().text = (monsterInfo.grade + 1).ToString();
			MonsterDescTool.SetOver6Grade(monsterInfo.grade, gradeStar);
		}
		else
		{
			Transform transform = gradeStar.transform.Find("WildMonsterGrade");
			if (transform != null)
			{
				transform.gameObject.SetActive(false);
			}
			MonsterDescTool.SetGrade(monsterInfo.grade, gradeStar);
		}
	}

	/// <summary>
	/// Activates only the direct child whose numeric name equals grade + 1, so grade 2 leaves child
	/// "3" showing. Every other child, numeric or not, is hidden, and SetOver6Grade then sets
	/// Star_Over6.
	/// </summary>
	public static void SetGrade(int grade, GameObject gradeStar)
	{
		int childCount = gradeStar.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = gradeStar.transform.GetChild(i);
			if (child != null)
			{
				int num = 0;
				if (int.TryParse(child.name, out num))
				{
					child.gameObject.SetActive(num == grade + 1);
				}
				else
				{
					child.gameObject.SetActive(false);
				}
			}
		}
		MonsterDescTool.SetOver6Grade(grade, gradeStar);
	}

	/// <summary>
	/// Star_Over6 is shown from grade 5 up (grade + 1 &gt;= 6) and labeled grade + 1. A missing
	/// Star_Over6 only logs a warning.
	/// </summary>
	private static void SetOver6Grade(int grade, GameObject gradeStar)
	{
		GameObject gameObject = UnityHelper.FindChild(gradeStar, "Star_Over6");
		if (gameObject == null)
		{
			UnityEngine.Debug.LogWarning("Star_Over6 is not exist");
			return;
		}
		if (grade + 1 >= 6)
		{
			gameObject.SetActive(true);
			UILabel uilabel = gameObject.GetComponentInChildren<UILabel>();
			// Falls back to a named child when no UILabel is found under Star_Over6.
			if (uilabel == null)
			{
				uilabel = UnityHelper.FindChild(gameObject, "*Label_StarNumber").GetComponent<UILabel>();
			}
			if (uilabel != null)
			{
				uilabel.text = (grade + 1).ToString();
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	public static string BuildRaceBonus(MonsterInfo info)
	{
		MonsterRaceInfo monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(info.raceType);
		if (monsterRaceInfo == null)
		{
			return string.Empty;
		}
		List<string> list = new List<string>();
		// Keys are ability ids stored as strings and parsed with Convert.ToInt32. An entry is
		// listed only if the monster's current value for that ability is above zero.
		foreach (KeyValuePair<string, int> keyValuePair in monsterRaceInfo.bonusAbilityMap)
		{
			int num = Convert.ToInt32(keyValuePair.Key);
			int value = keyValuePair.Value;
			if (info.getAbilityById(num) > 0)
			{
				// Ability 0 is shown as added HP: HP for pure stamina plus the bonus, minus HP for
				// pure stamina. For example, HP values of 500 and 560 give "+60" followed by the
				// localized HP label.
				if (num == 0)
				{
					MonsterHexagonAbilities monsterHexagonAbilities = info.calcHexagonAbilities(MonsterInfoApplyAndCalcType.Pure);
					int num2 = BalanceManager.getBattleParameter().calcHpForStamina(monsterHexagonAbilities.stamina);
					int num3 = BalanceManager.getBattleParameter().calcHpForStamina(monsterHexagonAbilities.stamina + value);
					list.Add(string.Format("[EAFF00]+{0} {1}", num3 - num2, StringResourceManager.localize("Label_HP", false)));
				}
				else
				{
					list.Add(string.Format("[EAFF00]+{0} {1}", value, StringResourceManager.localize("Ability_" + num.ToString(), false)));
				}
			}
		}
		// When nothing is listed, one gray localized line is returned instead of an empty string.
		if (list.Count == 0)
		{
			return "[" + ColorPack.ColorToHex(Color.gray) + "]" + Localizer.LT("code.monsterdesctool.cs.1");
		}
		string text = string.Empty;
		int num4 = 0;
		// "\n" goes only between entries, so the TrimEnd below strips only newlines that end the
		// last localized label.
		foreach (string str in list)
		{
			text += str;
			if (num4 < list.Count - 1)
			{
				text += "\n";
			}
			num4++;
		}
		return text.TrimEnd(new char[]
		{
			'\n'
		});
	}

	public static void SetExp(MonsterInfo monsterInfo, UILabel label, UISlider gauge)
	{
		MonsterDescTool.SetExp(monsterInfo.level, monsterInfo.maxLevel, monsterInfo.exp, label, gauge);
	}

	/// <summary>
	/// At maxLevel the label reads MAX with a full gauge. Otherwise, 30 exp against a
	/// calcMaxExp(level) of 120 shows "30/120" and a gauge of 0.25.
	/// </summary>
	public static void SetExp(int level, int maxLevel, int curExp, UILabel label, UISlider gauge)
	{
		if (level == maxLevel)
		{
			label.text = "MAX";
			gauge.sliderValue = 1f;
		}
		else
		{
			int num = BalanceManager.getMonsterParameter().calcMaxExp(level);
			label.text = curExp.ToString() + "/" + num.ToString();
			gauge.sliderValue = (float)curExp / (float)num;
		}
	}

	/// <summary>
	/// Trims and lowercases name, which must not be null, and returns the matching value as object,
	/// or null for a name not listed. "curhp" and "maxhp" both return getMaxHp, and "racetype" and
	/// "roletype" return localized text.
	/// </summary>
	public static object GetProperty(this MonsterInfo info, string name)
	{
		string text = name.ToLower();
		text = text.Trim();
		if (text != null)
		{
			if (text == "_id")
			{
				return info._id;
			}
			if (text == "grade")
			{
				return info.grade;
			}
			if (text == "roletype")
			{
				return info.getLocallizeRoleType();
			}
			if (text == "racetype")
			{
				return MonsterDescTool.BuildRaceName(info.raceType, false);
			}
			if (text == "level")
			{
				return info.level;
			}
			if (text == "curhp")
			{
				return info.getMaxHp();
			}
			if (text == "stamina")
			{
				return info.getAbility(MonsterAbilityType.BaseAbilityStart);
			}
			if (text == "defense")
			{
				return info.getAbility(MonsterAbilityType.Defense);
			}
			if (text == "agility")
			{
				return info.getAbility(MonsterAbilityType.Agility);
			}
			if (text == "meleeatk")
			{
				return info.getAbility(MonsterAbilityType.BattleAbilityStart);
			}
			if (text == "rangeatk")
			{
				return info.getAbility(MonsterAbilityType.RangeAtk);
			}
			if (text == "magicatk")
			{
				return info.getAbility(MonsterAbilityType.MagicAtk);
			}
			if (text == "heal")
			{
				return info.getAbility(MonsterAbilityType.Heal);
			}
			if (text == "intelligence")
			{
				return info.getAbility(MonsterAbilityType.Intelligence);
			}
			if (text == "exp")
			{
				return info.exp;
			}
			if (text == "battlepower")
			{
				return info.getBattlePower();
			}
			if (text == "price")
			{
				return info.getPrice();
			}
			if (text == "perception")
			{
				return info.getAbility(MonsterAbilityType.Perception);
			}
			if (text == "maxhp")
			{
				return info.getMaxHp();
			}
			if (text == "maxlevel")
			{
				return info.maxLevel;
			}
			if (text == "power")
			{
				return info.getPower();
			}
			if (text == "remodellevel")
			{
				return info.remodelLevel;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns caps for the same names: fixed numbers for battlepower, curhp, maxhp and cost, the
	/// monster's maxLevel for level, the transcend cap for maxlevel, and 400 for any other name.
	/// </summary>
	public static int getMaxAbility(this MonsterInfo info, string name)
	{
		string text = name.ToLower();
		text = text.Trim();
		if (text != null)
		{
			if (text == "battlepower")
			{
				return 9999;
			}
			if (text == "curhp")
			{
				return 1000;
			}
			if (text == "maxhp")
			{
				return 1000;
			}
			if (text == "cost")
			{
				return 14;
			}
			if (text == "level")
			{
				return info.maxLevel;
			}
			if (text == "maxlevel")
			{
				return BalanceManager.getMonsterParameter().getMaxTranscendLevel();
			}
		}
		return 400;
	}

	public static string BuildMagicAttrName(MonsterInfo info)
	{
		MonsterRaceInfo monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(info.raceType);
		if (monsterRaceInfo != null)
		{
			return MonsterDescTool.BuildMagicAttrName(monsterRaceInfo.magicAttrType);
		}
		return string.Empty;
	}

	/// <summary>
	/// The first set bit in the order 128, 2, 1024, 16, 8192, 65536 picks the name; no match falls
	/// back to the last key.
	/// </summary>
	public static string BuildMagicAttrName(int magicAttrType)
	{
		if ((magicAttrType & 128) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.2");
		}
		if ((magicAttrType & 2) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.3");
		}
		if ((magicAttrType & 1024) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.4");
		}
		if ((magicAttrType & 16) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.5");
		}
		if ((magicAttrType & 8192) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.6");
		}
		if ((magicAttrType & 65536) != 0)
		{
			return Localizer.LT("code.monsterdesctool.cs.7");
		}
		return Localizer.LT("code.monsterdesctool.cs.8");
	}

	/// <summary>
	/// -1 gives the all icon. Otherwise the first set flag in the order 65536, 2, 8192, 16, 128,
	/// 1024 wins, an order unlike BuildMagicAttrName's, and no match gives an empty string.
	/// </summary>
	public static string GetMagicAttrIconName(int magicAttrType)
	{
		if (magicAttrType == -1)
		{
			return "Icon_Material_All";
		}
		if (Global.isFlagSet(magicAttrType, 65536))
		{
			return "Icon_Material_Dark";
		}
		if (Global.isFlagSet(magicAttrType, 2))
		{
			return "Icon_Material_Fire";
		}
		if (Global.isFlagSet(magicAttrType, 8192))
		{
			return "Icon_Material_Holy";
		}
		if (Global.isFlagSet(magicAttrType, 16))
		{
			return "Icon_Material_Ice";
		}
		if (Global.isFlagSet(magicAttrType, 128))
		{
			return "Icon_Material_Lightning";
		}
		if (Global.isFlagSet(magicAttrType, 1024))
		{
			return "Icon_Material_Poison";
		}
		return string.Empty;
	}

	public static string getName(this MonsterInfo info)
	{
		return MonsterDescTool.BuildRaceName(info.raceType, false);
	}

	public static string getName(int raceType)
	{
		return MonsterDescTool.BuildRaceName(raceType, false);
	}

	public static string getLocallizeRoleType(this MonsterInfo info)
	{
		return MonsterDescTool.getLocallizeRoleType(info.raceType, info.roleType);
	}

	/// <summary>
	/// Offering mobs are checked first (strengthen, then evolution, then a general label), then
	/// wild mobs. Only other races reach BuildRoleName with roleType, which defaults to -1.
	/// </summary>
	public static string getLocallizeRoleType(int raceType, int roleType = -1)
	{
		if (WildMobUtil.IsOfferingMob(raceType))
		{
			if (WildMobUtil.IsStrengthenMob(raceType))
			{
				return Localizer.LT("code.monsterdesctool.cs.9");
			}
			if (WildMobUtil.IsEvolutionMob(raceType))
			{
				return Localizer.LT("code.monsterdesctool.cs.10");
			}
			return Localizer.LT("code.mgmonsterinfo.cs.1");
		}
		else
		{
			if (WildMobUtil.IsWildMob(raceType))
			{
				return Localizer.LT("code.mgmonsterinfo.cs.2");
			}
			return MonsterDescTool.BuildRoleName(roleType);
		}
	}
}
