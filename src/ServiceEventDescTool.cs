/*
 * Formats event stage bonuses for display. BonusValueToString renders a rate, BuildStageBonusText
 * joins the positive bonuses, and BuildStageBonusTextForBoard prefixes a stage or area name.
 */
using System.Runtime.CompilerServices;
using Core;
using UnityEngine;

public class ServiceEventDescTool
{
	/// <summary>
	/// bonusValue counts hundredths. Below 100 it prints as 1/(100 / value) with integer division,
	/// so 50 gives "1/2" and 30 gives "1/3". 250 gives "2.5", 200 gives "2", and 275 gives "2.7"
	/// because the second decimal is dropped. Zero would divide by zero; BuildStageBonusText passes
	/// only positive values.
	/// </summary>
	public static string BonusValueToString(int bonusValue)
	{
		if (bonusValue < 100)
		{
			return string.Format("1/{0}", 100 / bonusValue);
		}
		int num = bonusValue / 100;
		int num2 = bonusValue % 100;
		if (num2 == 0)
		{
			return string.Format("{0}", num);
		}
		return string.Format("{0}.{1}", num, num2 / 10);
	}

	public static string BuildStageBonusText(ServiceEventScheduleSchema eventInfo, string sep)
	{
		// Bonuses are appended in a fixed order, with sep placed only between bonuses that are
		// present; if no bonus is positive, an empty string is returned.
		string text = string.Empty;
		if (eventInfo.data.stageBonusGold > 0)
		{
			text += string.Format(Localizer.LT("code.serviceeventdesctool.cs.1"), ServiceEventDescTool.BonusValueToString(eventInfo.data.stageBonusGold));
		}
		if (eventInfo.data.stageBonusTeamExp > 0)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += sep;
			}
			text += string.Format(Localizer.LT("code.serviceeventdesctool.cs.2"), ServiceEventDescTool.BonusValueToString(eventInfo.data.stageBonusTeamExp));
		}
		if (eventInfo.data.stageBonusMonsterExp > 0)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += sep;
			}
			text += string.Format(Localizer.LT("code.serviceeventdesctool.cs.3"), ServiceEventDescTool.BonusValueToString(eventInfo.data.stageBonusMonsterExp));
		}
		if (eventInfo.data.stageBonusItemDrop > 0)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += sep;
			}
			text += string.Format(Localizer.LT("code.serviceeventdesctool.cs.4"), ServiceEventDescTool.BonusValueToString(eventInfo.data.stageBonusItemDrop));
		}
		if (eventInfo.data.stageBonusMonsterDrop > 0)
		{
			if (!string.IsNullOrEmpty(text))
			{
				text += sep;
			}
			text += string.Format(Localizer.LT("code.serviceeventdesctool.cs.5"), ServiceEventDescTool.BonusValueToString(eventInfo.data.stageBonusMonsterDrop));
		}
		return text;
	}

	public static string BuildStageBonusTextForBoard(ServiceEventScheduleSchema eventInfo, int stageId)
	{
		// Area-level ids use the area-name key through ToAreaID; both paths share the same format
		// string and the ", " separator.
		if (!StageID.IsForAreaID(stageId))
		{
			string text = StringResourceManager.localize("StageName_" + stageId, false);
			string str = ServiceEventDescTool.BuildStageBonusText(eventInfo, ", ");
			return string.Format(Localizer.LT("code.serviceeventdesctool.cs.6"), text, str);
		}
		string text2 = StringResourceManager.localize("AreaName_" + StageID.ToAreaID(stageId), false);
		string str2 = ServiceEventDescTool.BuildStageBonusText(eventInfo, ", ");
		return string.Format(Localizer.LT("code.serviceeventdesctool.cs.6"), text2, str2);
	}
}
