/*
 * Turns a monster's skill into localized description text marked with color tags such as [b5ac8c],
 * closed by [-] tags. Each public build method resolves a SkillResult from the balance skill
 * table. It then threads one StringBuilder through private section writers: string_Condition for
 * requirements, string_ApplyTarget for targets, string_Launch for trigger and timing, and
 * string_SkillOps for effects. Every writer appends to the builder it is given and returns that
 * same builder, so the order of calls is the order of sections. buildStats combines in one text
 * the sections that the static and dynamic variants write separately.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Core;

public static class SkillDescTool
{
	/// <summary>
	/// Looks the name up under the key SkillName_ plus the type number; type 12, for example, reads
	/// SkillName_12.
	/// </summary>
	public static string buildName(int type)
	{
		string str = StringResourceManager.localize("SkillName_"+type.ToString());
		return str;
	}

	/// <summary>
	/// True only when every bit of compare is also set in mark: mark 7 with compare 3 gives true,
	/// with compare 8 false. A compare of -1 therefore matches only a mark of -1, and a compare of
	/// 0 always matches.
	/// </summary>
	private static bool checkTypeAsAnd(int mark, int compare)
	{
		return (mark & compare) == compare;
	}

	/// <summary>
	/// Writes the requirement, target and trigger sections. Only the grade requirement is shown,
	/// but race and role requirements still help choose the condition color. A level of -1 means
	/// the monster's own slot level for this skill, or 1 if it has no such slot. Returns an empty
	/// string when the table gives no result.
	/// </summary>
	public static string buildStaticStats(int type, MonsterInfo monsterInfo, int level = -1)
	{
		SkillSlotInfo info = monsterInfo.getSkill(type);
		SkillResult entity = (level == -1) ? BalanceManager.getSkillTable().getResult(type, ((info != null) ? info.level : 1), monsterInfo) : BalanceManager.getSkillTable().getResult(type, level, monsterInfo);
		if (entity == null)
		{
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		builder = string_Condition(builder, true, false, false, entity.header.reqGrade, entity.header.reqRaceType, entity.header.reqRoleType, monsterInfo.grade, monsterInfo.raceType, monsterInfo.roleType);
		builder = string_ApplyTarget(builder, entity.header.applyTargetType, entity.header.applyLimitMagicAttrType, entity.header.applyLimitRoleType, entity.header.applyLimitRaceType, entity.header.applyToFriend, entity.header.maxNumTargets);
		builder = string_Launch(builder, entity.header.skillMarkType, entity.header.triggerType, entity.header.triggerSubInfo, entity.header.preActionDelay, entity.header.postMovePenaltyTime, entity.header.maxUseCount, entity.header.useChance);
		// Sections end with line breaks, so the trailing ones are cut and the text ends on its
		// last line.
		return builder.ToString().TrimEnd(new char[]
		{
			'\n',
			'\r'
		});
	}

	/// <summary>
	/// Writes only effect lines, then a second target-and-effect block from the sub lists when a
	/// sub-header exists. includeKeepTime is passed on to string_SkillOps and decides whether
	/// duration lines appear. Level -1 and a missing result are handled as in buildStaticStats.
	/// </summary>
	public static string buildDyanmicStats(int type, MonsterInfo monsterInfo, int level = -1, bool includeKeepTime = true)
	{
		SkillSlotInfo info = monsterInfo.getSkill(type);
		SkillResult entity = (level == -1) ? BalanceManager.getSkillTable().getResult(type, ((info != null) ? info.level : 1), monsterInfo) : BalanceManager.getSkillTable().getResult(type, level, monsterInfo);
		if (entity == null)
		{
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		builder = string_SkillOps(monsterInfo, includeKeepTime, builder, entity, entity.selfDamageOp, entity.damageOp, entity.blessOp, entity.healOp, entity.buffOp, entity.debuffOp, entity.curseOp, entity.warpOp);
		// Only subHeader[0] supplies the secondary target line; other entries are not read here.
		if (entity.subHeader.Count > 0)
		{
			// A blank line and a closing tag separate the main block from the sub block.
			builder.AppendLine();
			builder.Append("[-]");
			builder = string_ApplyTarget(builder, entity.subHeader[0].applyTargetType, entity.subHeader[0].applyLimitMagicAttrType, entity.subHeader[0].applyLimitRoleType, entity.subHeader[0].applyLimitRaceType, entity.subHeader[0].applyToFriend, entity.subHeader[0].maxNumTargets);
			builder = string_SkillOps(monsterInfo, includeKeepTime, builder, entity, entity.subSelfDamageOp, entity.subDamageOp, entity.subBlessOp, entity.subHealOp, entity.subBuffOp, entity.subDebuffOp, entity.subCurseOp, entity.subWarpOp);
		}
		return builder.ToString().TrimEnd(new char[]
		{
			'\n',
			'\r'
		});
	}

	/// <summary>
	/// Writes every section in one text: target and trigger, then main effects with durations, then
	/// the sub block if there is one.
	/// </summary>
	public static string buildStats(int type, MonsterInfo monsterInfo, int level = -1)
	{
		SkillSlotInfo info = monsterInfo.getSkill(type);
		SkillResult entity = (level == -1) ? BalanceManager.getSkillTable().getResult(type, ((info != null) ? info.level : 1), monsterInfo) : BalanceManager.getSkillTable().getResult(type, level, monsterInfo);
		if (entity == null)
		{
			return string.Empty;
		}
		StringBuilder builder = new StringBuilder();
		// All three show flags are false, so string_Condition appends nothing in this call.
		builder = string_Condition(builder, false, false, false, entity.header.reqGrade, entity.header.reqRaceType, entity.header.reqRoleType, monsterInfo.grade, monsterInfo.raceType, monsterInfo.roleType);
		builder = string_ApplyTarget(builder, entity.header.applyTargetType, entity.header.applyLimitMagicAttrType, entity.header.applyLimitRoleType, entity.header.applyLimitRaceType, entity.header.applyToFriend, entity.header.maxNumTargets);
		builder = string_Launch(builder, entity.header.skillMarkType, entity.header.triggerType, entity.header.triggerSubInfo, entity.header.preActionDelay, entity.header.postMovePenaltyTime, entity.header.maxUseCount, entity.header.useChance);
		builder.AppendLine();
		builder.Append("[-]");
		builder = string_SkillOps(monsterInfo, true, builder, entity, entity.selfDamageOp, entity.damageOp, entity.blessOp, entity.healOp, entity.buffOp, entity.debuffOp, entity.curseOp, entity.warpOp);
		if (entity.subHeader.Count > 0)
		{
			builder.AppendLine();
			builder.Append("[-]");
			builder = string_ApplyTarget(builder, entity.subHeader[0].applyTargetType, entity.subHeader[0].applyLimitMagicAttrType, entity.subHeader[0].applyLimitRoleType, entity.subHeader[0].applyLimitRaceType, entity.subHeader[0].applyToFriend, entity.subHeader[0].maxNumTargets);
			builder = string_SkillOps(monsterInfo, true, builder, entity, entity.subSelfDamageOp, entity.subDamageOp, entity.subBlessOp, entity.subHealOp, entity.subBuffOp, entity.subDebuffOp, entity.subCurseOp, entity.subWarpOp);
		}
		return builder.ToString().TrimEnd(new char[]
		{
			'\n',
			'\r'
		});
	}

	/// <summary>
	/// Appends one localized requirement line, or nothing when no shown requirement is set. The
	/// format key grows with each shown part, so grade and race together give MonsterReqGradeRace
	/// with two arguments. The argument count always equals the number of parts named in the key.
	/// With at most three parts, the switch covers every nonempty case.
	/// </summary>
	private static StringBuilder string_Condition(StringBuilder builder, bool showReqGrade, bool showReqRace, bool showReqRole ,int reqGrade, int reqRaceType, int reqRoleType, int grade, int raceType, int roleType)
	{
		// Grade counts only from 1 up, race only when it is not -1, and role only when it is
		// neither 9999 nor -1.
		String keyForm = "MonsterReq";
		List<string> conditionStrings = new List<string>();
		
		// 레벨 조건
		if (showReqGrade && reqGrade >= 1)
		{
			conditionStrings.Add(MonsterDescTool.BuildGradeName(reqGrade));
			keyForm += "Grade";
		}	
		
		// 종족 조건
		if (showReqRace && reqRaceType != -1)
		{
			conditionStrings.Add(MonsterDescTool.BuildRaceName(reqRaceType, false));
			keyForm += "Race";
		}
		
		// 역할 조건
		if (showReqRole && reqRoleType != 9999 && reqRoleType != -1)
		{
			conditionStrings.Add(MonsterDescTool.BuildRoleName(reqRoleType));
			keyForm += "Role";
		}
		
		if (conditionStrings.Count > 0)
		{
			// The color checks all three requirements against the monster, shown or not. It stays
			// [b5ac8c] only when race and role are compatible and grade reaches reqGrade; reqGrade
			// 3 on a grade 2 monster turns the line red.
			bool isNeedHighlight = MonsterRaceTypeUtil.isCompatible(raceType, reqRaceType) && MonsterRoleTypeUtil.isCompatible((MonsterRoleType)roleType, (MonsterRoleType)reqRoleType) && grade >= reqGrade;
			builder.Append(isNeedHighlight ? "[b5ac8c]" : "[ff0000]");
			switch (conditionStrings.Count)
			{
				case 1:
					builder.Append(string.Format(StringResourceManager.localize(keyForm), conditionStrings[0]));
					break;
				case 2:
					builder.Append(string.Format(StringResourceManager.localize(keyForm), conditionStrings[0], conditionStrings[1]));
					break;
				case 3:
					builder.Append(string.Format(StringResourceManager.localize(keyForm), conditionStrings[0], conditionStrings[1], conditionStrings[2]));
					break;
			}
			builder.Append("[-]");
			// Two line breaks leave an empty line between the requirement and the target section.
			builder.AppendLine();
			builder.AppendLine();
		}
		
		return builder;
	}
	
	/// <summary>
	/// Appends one target line: a phrase chosen by applyTargetType, then a label for each magic
	/// attribute bit set in applyLimitMagicAttrType, then optional race and role limits in
	/// parentheses, then a line break.
	/// </summary>
	private static StringBuilder string_ApplyTarget(StringBuilder builder, int applyTargetType, int applyLimitMagicAttrType, int applyLimitRoleType, int applyLimitRaceType, bool applyToFriend, int maxNumTargets)
	{
		builder.Append("[b5ac8c]");
		string name = Localizer.LT("code.skilldesctool.cs.1");
		// The name slot holds one of two localized words, switched by applyToFriend; type 6 uses
		// no name at all.
		if (applyToFriend)
		{
			name = Localizer.LT("code.skilldesctool.cs.2");
		}
		switch (applyTargetType)
		{
			case 6 :
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.3"));
				break;
			case 8 :
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.4"), name);
				break;
			case 0 :
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.5"), name);
				break;
			case 2 :
			case 3 :
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.6"), name);
				break;
			case 4 :
			case 5 :
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.7"), name);
				break;
			default :
				// Any other type states a target count when maxNumTargets is above 0; a value of 3
				// fills the second slot with 3.
				if (maxNumTargets > 0)
				{
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.8"), name, maxNumTargets);
				}
				else
				{
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.9"), name);
				}
				break;
		}
		// -1 means no limit and skips all labels. Otherwise each of the six bits adds its own
		// label, so a value with two of them set shows both. These are the same bits
		// string_SkillOps reads from the monster's attribute.
		if (applyLimitMagicAttrType != -1)
		{
			if ((applyLimitMagicAttrType & 128) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.10"));
			}
			if ((applyLimitMagicAttrType & 2) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.11"));
			}
			if ((applyLimitMagicAttrType & 1024) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.12"));
			}
			if ((applyLimitMagicAttrType & 16) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.13"));
			}
			if ((applyLimitMagicAttrType & 8192) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.14"));
			}
			if ((applyLimitMagicAttrType & 65536) != 0)
			{
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.15"));
			}
		}
		// -1 means no race limit and 9999 no role limit; other values are localized under
		// RaceGroup_ and RoleGroup_ keys.
		if (applyLimitRaceType != -1)
		{
			builder.AppendFormat("({0})", StringResourceManager.localize("RaceGroup_" + applyLimitRaceType));
		}
		if (applyLimitRoleType != 9999)
		{
			builder.AppendFormat("({0})", StringResourceManager.localize("RoleGroup_" + applyLimitRoleType));
		}
		builder.AppendLine();
		return builder;
	}
	
	/// <summary>
	/// Appends trigger and timing lines unless bit 1 of skillMarkType is set, in which case it
	/// writes nothing. Trigger types other than 0, 1, 2, 3, 20, 21 and 22 also write nothing.
	/// </summary>
	private static StringBuilder string_Launch(StringBuilder builder, int skillMarkType, int triggerType, int triggerSubInfo, int preActionDelay, int postMovePenaltyTime, int maxUseCount, int useChance)
	{
		if ((skillMarkType & 1) == 0)
		{
			switch (triggerType)
			{
				case 0 :
					// Delay and penalty are in milliseconds and are split into whole seconds and a
					// remainder. 1500 + 250 = 1750 gives 1 and 750, while 1050 gives 1 and 50,
					// which is padded to 050 below.
					int seconds = (preActionDelay + postMovePenaltyTime) / 1000;
					int milliseconds = (preActionDelay + postMovePenaltyTime) - (seconds * 1000);
					string str = milliseconds.ToString();
					if (milliseconds < 100)
					{
						str = string.Format("0{0}", milliseconds);
					}
					// A positive maxUseCount adds a line with the chance and the use limit before
					// the time line.
					if (maxUseCount > 0)
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.16"), useChance, maxUseCount);
						builder.AppendLine();
					}
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.17"), seconds, str);
					builder.AppendLine();
					break;
				case 20 :
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.18"), useChance);
					builder.AppendLine();
					break;
				case 22 :
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.19"), useChance);
					builder.AppendLine();
					break;
				case 21 :
					// The first mask whose bits are all set picks the text, so broad masks are
					// tried before single bits. For example, 12 (bits 8 and 4) fails 63, 60, 3 and
					// 4032 and is caught by 8. A value matching none, such as 0, leaves only the
					// line break.
					if (checkTypeAsAnd(triggerSubInfo, -1))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.20"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 63))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.21"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 60))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.22"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 3))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.23"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 4032))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.24"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 8))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.25"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 16))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.26"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 4))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.27"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 32))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.28"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 1))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.29"), useChance, maxUseCount);
					}
					else if (checkTypeAsAnd(triggerSubInfo, 2))
					{
						builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.30"), useChance, maxUseCount);
					}
					builder.AppendLine();
					break;
				case 2 :
					// Types 2 and 1 put triggerSubInfo in the first slot and the chance in the
					// second.
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.31"), triggerSubInfo, useChance);
					builder.AppendLine();
					break;
				case 1 :
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.32"), triggerSubInfo, useChance);
					builder.AppendLine();
					break;
				case 3 :
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.66"), useChance, maxUseCount);
					builder.AppendLine();
					break;
			}
		}
		return builder;
	}
	
	/// <summary>
	/// Appends effect lines in a fixed order: warp, self damage, damage, heal, bless, buff, debuff,
	/// curse. Null or empty lists add nothing. Duration lines read only the first entry of the
	/// buff, debuff or curse list, and are written only when includeKeepTime is true.
	/// </summary>
	private static StringBuilder string_SkillOps(MonsterInfo info, bool includeKeepTime, StringBuilder builder, SkillResult skillInfo, List<SkillSelfDamageOpResult> selfDamageOp, List<SkillDamageOpResult> damageOp, List<SkillBlessOpResult> blessOp, List<SkillHealOpResult> healOp, List<SkillBuffOpResult> buffOp, List<SkillDebuffOpResult> debuffOp, List<SkillCurseOpResult> curseOp, List<SkillWarpOpResult> warpOp)
	{
		if (warpOp != null && (warpOp.Count > 0))
		{
			foreach (SkillWarpOpResult ignored in warpOp)
			{
				// Every warp entry adds a line, but only warpType 0 has text; other types add an
				// empty line.
				if (ignored.warpType == 0)
				{
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.33"));
				}
				builder.AppendLine();
			}
		}
		if (selfDamageOp != null && (selfDamageOp.Count > 0))
		{
			foreach (SkillSelfDamageOpResult ignored2 in selfDamageOp)
			{
				// A positive damage is shown as a number; zero or less uses a fixed text.
				if (ignored2.damage > 0)
				{
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.34"), ignored2.damage);
				}
				else
				{
					builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.35"));
				}
				builder.AppendLine();
			}
		}
		if (damageOp != null && (damageOp.Count > 0))
		{
			foreach (SkillDamageOpResult ignored3 in damageOp)
			{
				int damageType = ignored3.damageType;
				// Only the first magic attribute bit that matches, in this order, is added to the
				// damage type. The bits Fire to Dark then select the second label below.
				if (checkTypeAsAnd(info.getMagicAttrType(), 2))
				{
					damageType |= DamageType.Fire;
				}
				else if (checkTypeAsAnd(info.getMagicAttrType(), 16))
				{
					damageType |= DamageType.Ice;
				}
				else if (checkTypeAsAnd(info.getMagicAttrType(), 128))
				{
					damageType |= DamageType.Lightning;
				}
				else if (checkTypeAsAnd(info.getMagicAttrType(), 1024))
				{
					damageType |= DamageType.Poison;
				}
				else if (checkTypeAsAnd(info.getMagicAttrType(), 8192))
				{
					damageType |= DamageType.Holy;
				}
				else if (checkTypeAsAnd(info.getMagicAttrType(), 65536))
				{
					damageType |= DamageType.Dark;
				}
				string str = string.Empty;
				// The physical bits take priority over the attribute bits. A type with neither
				// leaves the label empty, and the line shows only the damage.
				if ((damageType & DamageType.Physical) != 0)
				{
					str = Localizer.LT("code.skilldesctool.cs.64");
				}
				else if ((damageType & 0xfc0) != 0)
				{
					str = Localizer.LT("code.skilldesctool.cs.65");
				}
				// A damage of 120 of a physical type, for example, prints the first label and 120
				// in green.
				builder.AppendFormat("[00ff8a]{0} {1}[-]", str, ignored3.damage);
				builder.AppendLine();
			}
		}
		if (healOp != null && (healOp.Count > 0))
		{
			foreach (SkillHealOpResult ignored4 in healOp)
			{
				string str2 = Localizer.LT("code.skilldesctool.cs.49");
				// amountType 2 adds a percent sign to the amount; any other type shows the plain
				// number.
				builder.AppendFormat((ignored4.amountType == 2) ? "[00ff8a]{0} +{1}%[-]" : "[00ff8a]{0} +{1}[-]", str2, ignored4.amount);
				builder.AppendLine();
			}
		}
		if (blessOp != null && (blessOp.Count > 0))
		{
			// Bless entries are grouped by success chance, so each chance writes one line listing
			// its state names. Chances 50, 50 and 100 give a line for 50 with two names joined by
			// a comma and a line for 100 with one name.
			Dictionary<int, List<SkillBlessOpResult>> dictionary = new Dictionary<int, List<SkillBlessOpResult>>();
			foreach (SkillBlessOpResult ignored5 in blessOp)
			{
				if (!dictionary.ContainsKey(ignored5.successChance))
				{
					dictionary.Add(ignored5.successChance, new List<SkillBlessOpResult>());
				}
				dictionary[ignored5.successChance].Add(ignored5);
			}
			foreach (KeyValuePair<int, List<SkillBlessOpResult>> pair in dictionary)
			{
				int successRate = pair.Key;
				List<SkillBlessOpResult> list3 = pair.Value;
				StringBuilder ignored6 = new StringBuilder();
				foreach (SkillBlessOpResult entity in list3)
				{
					string str3 = MonsterDescTool.BuildMonsterStateName(entity.abnormalStateType);
					if (ignored6.Length > 0)
					{
						ignored6.Append(", ");
					}
					ignored6.Append(str3);
				}
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.50"), successRate, ignored6.ToString());
				builder.AppendLine();
			}
			dictionary.Clear();
		}
		if (buffOp != null && (buffOp.Count > 0))
		{
			foreach (SkillBuffOpResult ignored7 in buffOp)
			{
				string str4 = StringResourceManager.localize("Ability_" + ignored7.abilityType);
				// A flat value is shown only for amountType 1 on an ability that
				// MonsterAbilityTypeUtil marks as non-percent; everything else is shown as a
				// percentage.
				if ((ignored7.amountType == 1) && MonsterAbilityTypeUtil.isNonPercentAbility(ignored7.abilityType))
				{
					// Ability 0 is shown as the HP it adds: HP for the monster's RaceEquip stamina
					// plus the amount, minus HP for that stamina alone. The number therefore
					// depends on this monster's current stats.
					if (ignored7.abilityType == 0)
					{
						MonsterHexagonAbilities abilities = info.calcHexagonAbilities(MonsterInfoApplyAndCalcType.RaceEquip);
						int num2 = BalanceManager.getBattleParameter().calcHpForStamina(abilities.stamina);
						int num3 = BalanceManager.getBattleParameter().calcHpForStamina(abilities.stamina + ignored7.amount);
						builder.AppendFormat("[00ff8a]{0} +{1}[-]", StringResourceManager.localize("Label_HP"), num3 - num2);
					}
					else
					{
						builder.AppendFormat("[00ff8a]{0} +{1}[-]", str4, ignored7.amount);
					}
				}
				else
				{
					builder.AppendFormat("[00ff8a]{0} +{1}%[-]", str4, ignored7.amount);
				}
				builder.AppendLine();
			}
			// When the skill also has debuffs, the debuff block writes the duration instead, so
			// buffs and debuffs share one duration line.
			if (includeKeepTime && ((debuffOp == null) || (debuffOp.Count <= 0)))
			{
				builder.Append("[b5ac8c]");
				// keepType 0 holds milliseconds shown as seconds, so 2500 becomes 2.5; types 1 and
				// 2 show keepTime as stored. A keepTime of -1 uses the same text in all three. Any
				// other keep type leaves the tagged line empty.
				switch (buffOp[0].keepType)
				{
					case 0:
						if (buffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.52"), buffOp[0].keepTime / 1000f);
						}
						break;
					case 2:
						if (buffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.54"), buffOp[0].keepTime);
						}
						break;
					case 1:
						if (buffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.56"), buffOp[0].keepTime);
						}
						break;
				}
				builder.Append("[-]");
				builder.AppendLine();
			}
		}
		if (debuffOp != null && (debuffOp.Count > 0))
		{
			foreach (SkillDebuffOpResult ignored8 in debuffOp)
			{
				string str5 = StringResourceManager.localize("Ability_" + ignored8.abilityType);
				// Debuff lines follow the same rules as buff lines, but without the plus sign
				// before the amount.
				if ((ignored8.amountType == 1) && MonsterAbilityTypeUtil.isNonPercentAbility(ignored8.abilityType))
				{
					if (ignored8.abilityType == 0)
					{
						MonsterHexagonAbilities abilities2 = info.calcHexagonAbilities(MonsterInfoApplyAndCalcType.RaceEquip);
						int num4 = BalanceManager.getBattleParameter().calcHpForStamina(abilities2.stamina);
						int num5 = BalanceManager.getBattleParameter().calcHpForStamina(abilities2.stamina + ignored8.amount);
						builder.AppendFormat("[00ff8a]{0} {1}[-]", StringResourceManager.localize("Label_HP"), num5 - num4);
					}
					else
					{
						builder.AppendFormat("[00ff8a]{0} {1}[-]", str5, ignored8.amount);
					}
				}
				else
				{
					builder.AppendFormat("[00ff8a]{0} {1}%[-]", str5, ignored8.amount);
				}
				builder.AppendLine();
			}
			if (includeKeepTime)
			{
				builder.Append("[b5ac8c]");
				// Same keep-time rules as the buff block, read from the first debuff.
				switch (debuffOp[0].keepType)
				{
					case 0:
						if (debuffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.52"), debuffOp[0].keepTime / 1000f);
						}
						break;
					case 2:
						if (debuffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.54"), debuffOp[0].keepTime);
						}
						break;
					case 1:
						if (debuffOp[0].keepTime == -1)
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.51"));
						}
						else
						{
							builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.56"), debuffOp[0].keepTime);
						}
						break;
				}
				builder.Append("[-]");
				builder.AppendLine();
			}
		}
		if (curseOp != null && (curseOp.Count > 0))
		{
			foreach (SkillCurseOpResult ignored9 in curseOp)
			{
				string str6 = StringResourceManager.localize("MonsterState_" + ignored9.abnormalStateType);
				// State 256 has two variants chosen by bits of the skill's mark type. Bit 1024
				// wins when both 1024 and 2048 are set, and with neither the plain name stays.
				if (ignored9.abnormalStateType == 256)
				{
					if ((skillInfo.header.skillMarkType & 1024) > 0)
					{
						str6 = StringResourceManager.localize("MonsterState_256_A");
					}
					else if ((skillInfo.header.skillMarkType & 2048) > 0)
					{
						str6 = StringResourceManager.localize("MonsterState_256_B");
					}
				}
				builder.AppendFormat("[00ff8a]{0}[-]", str6);
				builder.AppendLine();
			}
			if (includeKeepTime)
			{
				builder.Append("[b5ac8c]");
				// The first curse supplies the chance and the duration, its milliseconds divided
				// into seconds.
				builder.AppendFormat(Localizer.LT("code.skilldesctool.cs.63"), curseOp[0].successChance, curseOp[0].keepTime / 1000f);
				builder.Append("[-]");
				builder.AppendLine();
			}
		}
		return builder;
	}
	
	/// <summary>
	/// chance is in tenths. From 10 up, integer division shows only whole units, so 455 shows 45;
	/// below 10 one decimal is shown, so 7 shows 0.7. The color tier comes from the raw value: 900
	/// and up is index 4, 700 index 3, 500 index 2, 300 index 1, and anything lower 0.
	/// </summary>
	public static string BuildSuccessChanceMsg(int chance)
	{
		string format = StringResourceManager.localize("SkillLearnSuccessChance");
		string str2 = string.Empty;
		if ((chance / 10) > 0)
		{
			str2 = string.Format("{0}", chance / 10);
		}
		else
		{
			str2 = string.Format("0.{0}", chance % 10);
		}
		string str3 = string.Format(format, str2);
		int colorIndex = -1;
		if (chance >= 900)
		{
			colorIndex = 4;
		}
		else if (chance >= 700)
		{
			colorIndex = 3;
		}
		else if (chance >= 500)
		{
			colorIndex = 2;
		}
		else if (chance >= 300)
		{
			colorIndex = 1;
		}
		else
		{
			colorIndex = 0;
		}
		// The tier color from ColorPack is written as a hex color tag in front of the text.
		return string.Format("[{0}]{1}", ColorPack.ColorToHex(ColorPack.Instance.GetColorByIndex(colorIndex)), str3);
	}
}
