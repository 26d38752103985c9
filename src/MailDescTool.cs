/*
 * Produces the sender, title and body text shown for a MailSchema. BuildTitle and BuildMessage
 * first match special title strings and then fall back to mailType. For gift mails, both walk the
 * reward fields in the same fixed order and describe only the first one set. Item and monster
 * rewards are named through BuildItemGiftName and BuildMonsterGiftName. Guild-purchase bodies come
 * from BuildGuildPurchaseMessage, which also reads the session team's active boosts. Any case with
 * nothing to describe returns an empty string.
 */
using System;
using System.Text;

public static class MailDescTool
{
	/// <summary>
	/// Grades are shown one higher than stored, so monsterGrade 2 displays as 3. When neither race
	/// nor role is set, only the grade is shown, and shortName chooses between two formats.
	/// Otherwise a known race overrides the mail's role and replaces a grade of -1 with the race's
	/// grade, while offering mobs get a fixed text instead. If the race is unknown and the grade is
	/// -1, the shown grade is 0.
	/// </summary>
	public static string BuildMonsterGiftName(MailSchema mail, bool shortName = false)
	{
		string result;
		if (mail.monsterRaceType == -1 && mail.monsterRoleType == -1)
		{
			if (shortName)
			{
				result = string.Format(Localizer.LT("code.maildesctool.cs.1"), mail.monsterGrade + 1);
			}
			else
			{
				result = string.Format(Localizer.LT("code.maildesctool.cs.2"), mail.monsterGrade + 1);
			}
		}
		else
		{
			int grade = mail.monsterGrade;
			int roleType = mail.monsterRoleType;
			if (mail.monsterRaceType != -1)
			{
				Core.MonsterRaceInfo monsterRaceInfo = Core.BalanceManager.getMonsterParameter().findRaceInfo(mail.monsterRaceType);
				if (monsterRaceInfo != null)
				{
					roleType = monsterRaceInfo.roleType;
					if (grade == -1)
					{
						grade = monsterRaceInfo.grade;
					}
				}
			}
			if (mail.monsterRaceType != -1 && Core.WildMobUtil.IsOfferingMob(mail.monsterRaceType))
			{
				result = Localizer.LT("code.mgmonsterinfo.cs.1");
			}
			else
			{
				result = string.Format(Localizer.LT("code.maildesctool.cs.3"), grade + 1, MonsterDescTool.BuildRoleName(roleType));
			}
		}
		return result;
	}

	/// <summary>
	/// Passes level 0 and no colour, so materials and treasures show their plain name and other
	/// items put level 0 into the level format.
	/// </summary>
	public static string BuildItemGiftName(MailSchema mail)
	{
		return ItemDescTool.BuildName(mail.itemType, 0, false);
	}

	/// <summary>
	/// A non-empty title wins over mailType: known markers map to localized titles, and any other
	/// title is shown as written. Before formatting, the dummy sender name is swapped for its
	/// visual name, just as BuildSender does.
	/// </summary>
	public static string BuildTitle(MailSchema mail)
	{
		if (!string.IsNullOrEmpty(mail.title))
		{
			string text = mail.sender;
			if (FriendSchema.dummyName == text)
			{
				text = FriendSchema.dummyVisualName;
			}
			switch (mail.title)
			{
			case "GiftFromRecommendAchievement":
				return string.Format(Localizer.LT("code.maildesctool.cs.68"), new object[0]);
			case "GiftFromMentor":
				return string.Format(Localizer.LT("code.maildesctool.cs.4"), text);
			case "GiftFromMentee":
				return string.Format(Localizer.LT("code.maildesctool.cs.5"), text);
			case "$GuildPurchase":
				return string.Format(Localizer.LT("code.maildesctool.cs.46"), new object[0]);
			case "$DroppedOutFromGuild":
				return string.Format(Localizer.LT("code.maildesctool.cs.61"), mail.guildName);
			case "$IapRecover":
				return string.Format(Localizer.LT("code.maildesctool.cs.63"), new object[0]);
			case "$MonthCardReward":
				// message must hold an integer, which is shown one higher; int.Parse throws
				// otherwise.
				return string.Format(Localizer.LT("code.maildesctool.cs.65"), (int.Parse(mail.message) + 1).ToString());
			case "$ColosseumReward":
			{
				// message is expected as two comma-separated fields. The first is milliseconds
				// that TimeUtil converts to a date, whose month and day are shown; the second is
				// an integer. A missing or non-numeric field makes this throw.
				string[] array = mail.message.Split(new char[]
				{
					','
				});
				long milliseconds = long.Parse(array[0]);
				DateTime dateTime = TimeUtil.ConvertToDateTime(milliseconds);
				int month = dateTime.Month;
				int day = dateTime.Day;
				int arg = int.Parse(array[1]);
				return string.Format(Localizer.LT("code.maildesctool.cs.67"), month, day, arg);
			}
			default:
				return mail.title;
			}
		}
		// Gift titles test the reward fields in a fixed order and describe only the first one set,
		// so a mail with both gold and crystal is titled by its gold. Boost durations are
		// multiplied by 3,600,000 to turn hours into milliseconds, so fastGold 2 becomes
		// 7,200,000. A gift with none of these set breaks out to the empty string, as do mail
		// types with no case.
		switch ((MailType)mail.mailType)
		{
		case MailType.Normal:
			return "일반 편지";
		case MailType.Gift:
		{
			if (mail.gold > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.6"), mail.gold);
			}
			if (mail.crystal > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.7"), mail.crystal);
			}
			if (mail.honorPoint > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.8"), mail.honorPoint);
			}
			if (mail.energy > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.9"), mail.energy);
			}
			if (mail.ticket > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.10"), mail.ticket);
			}
			if (mail.clearCard > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.69"), mail.clearCard);
			}
			if (mail.fastPlay > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.11"), mail.fastPlay);
			}
			if (mail.fastGold > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.12"), Util.GetMultiplierString(mail.fastGoldRate), TimeUtil.GetRemainTimeString(mail.fastGold * 60 * 60 * 1000, true));
			}
			if (mail.fastMExp > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.13"), Util.GetMultiplierString(mail.fastMExpRate), TimeUtil.GetRemainTimeString(mail.fastMExp * 60 * 60 * 1000, true));
			}
			if (mail.fastMDrop > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.14"), Util.GetMultiplierString(mail.fastMDropRate), TimeUtil.GetRemainTimeString(mail.fastMDrop * 60 * 60 * 1000, true));
			}
			if (mail.itemType != -1)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.15"), MailDescTool.BuildItemGiftName(mail));
			}
			if (mail.monsterGrade != -1 || mail.monsterRaceType != -1)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.15"), MailDescTool.BuildMonsterGiftName(mail, false));
			}
			if (mail.monsterGotchaGradeMin >= 0 && mail.monsterGotchaGradeMax >= 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.17"), mail.monsterGotchaGradeMin + 1, mail.monsterGotchaGradeMax + 1);
			}
			break;
		}
		case MailType.RequestFriend:
			return string.Format(Localizer.LT("code.maildesctool.cs.18"), mail.sender);
		case MailType.RequestMentor:
			return string.Format(Localizer.LT("code.maildesctool.cs.20"), mail.sender);
		case MailType.Message:
			return string.Format(Localizer.LT("code.maildesctool.cs.21"), mail.sender);
		case MailType.MentorSystemEvent:
			return Localizer.LT("code.maildesctool.cs.22");
		case MailType.InviteToGuild:
			return string.Format(Localizer.LT("code.maildesctool.cs.23"), mail.guildName);
		}
		return string.Empty;
	}

	/// <summary>
	/// Shows the dummy account under its visual name and every other sender unchanged.
	/// </summary>
	public static string BuildSender(MailSchema mail)
	{
		string result;
		if (mail.sender == FriendSchema.dummyName)
		{
			result = FriendSchema.dummyVisualName;
		}
		else
		{
			result = mail.sender;
		}
		return result;
	}

	/// <summary>
	/// Body for $GuildPurchase mails: a header naming the sender, then one line for the first
	/// purchased reward, checked in the order gold, energy, gotcha grade range, then the three
	/// boost kinds.
	/// </summary>
	private static string BuildGuildPurchaseMessage(MailSchema mail)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.47"), mail.sender);
		stringBuilder.AppendLine();
		stringBuilder.AppendLine();
		stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.48"), new object[0]);
		stringBuilder.AppendLine();
		// boostComparison stays -999 unless the team already has an unexpired boost of the same
		// kind, so -999 means there is nothing to compare against.
		bool isBoost = false;
		int boostRate = 0;
		int boostType = 0;
		int boostComparison = -999;
		if (mail.gold > 0)
		{
			stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.49"), mail.gold);
		}
		else
		{
			if (mail.energy > 0)
			{
				stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.50"), mail.energy);
			}
			else
			{
				if (mail.monsterGotchaGradeMin >= 0 && mail.monsterGotchaGradeMax >= 0)
				{
					stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.51"), mail.monsterGotchaGradeMin + 1, mail.monsterGotchaGradeMax + 1);
				}
				else
				{
					if (mail.fastGold > 0)
					{
						stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.52"), Util.GetMultiplierString(mail.fastGoldRate), TimeUtil.GetRemainTimeString(mail.fastGold * 60 * 60 * 1000, true));
						isBoost = true;
						boostRate = mail.fastGoldRate;
						boostType = mail.fastGoldType;
						// The comparison runs only while the server tick is before the team's
						// expiry time; the team's current rate and type go first and the mail's
						// second.
						if (TimeUtil.GetCurrentServerTick() < Session.Instance.teamInfo.fastGoldExpireTime)
						{
							boostComparison = FastItemTypeFlag.compareFastItem(Session.Instance.teamInfo.fastGoldRate, Session.Instance.teamInfo.fastGoldType, boostRate, boostType);
						}
					}
					else
					{
						if (mail.fastMExp > 0)
						{
							stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.53"), Util.GetMultiplierString(mail.fastMExpRate), TimeUtil.GetRemainTimeString(mail.fastMExp * 60 * 60 * 1000, true));
							isBoost = true;
							boostRate = mail.fastMExpRate;
							boostType = mail.fastMExpType;
							if (TimeUtil.GetCurrentServerTick() < Session.Instance.teamInfo.fastMExpExpireTime)
							{
								boostComparison = FastItemTypeFlag.compareFastItem(Session.Instance.teamInfo.fastMExpRate, Session.Instance.teamInfo.fastMExpType, boostRate, boostType);
							}
						}
						else
						{
							if (mail.fastMDrop > 0)
							{
								stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.54"), Util.GetMultiplierString(mail.fastMDropRate), TimeUtil.GetRemainTimeString(mail.fastMDrop * 60 * 60 * 1000, true));
								isBoost = true;
								boostRate = mail.fastMDropRate;
								boostType = mail.fastMDropType;
								if (TimeUtil.GetCurrentServerTick() < Session.Instance.teamInfo.fastMDropExpireTime)
								{
									boostComparison = FastItemTypeFlag.compareFastItem(Session.Instance.teamInfo.fastMDropRate, Session.Instance.teamInfo.fastMDropType, boostRate, boostType);
								}
							}
						}
					}
				}
			}
		}
		stringBuilder.AppendLine();
		// Boost mails get an extra section listing the boost's types, followed by notes inside a
		// colour tag that [-] closes at the end. A comparison of -1 or 1 adds a shared note plus
		// one note specific to that value. A comparison of 0 adds its own note, and -999 adds
		// none. The final note is always added.
		if (isBoost)
		{
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.55"), new object[0]);
			stringBuilder.AppendLine();
			// boostType carries the boost's type flags, which are listed comma-separated.
			stringBuilder.Append(FastItemTypeFlag.CommaSeperatedString(boostType, false));
			stringBuilder.AppendLine();
			stringBuilder.AppendLine();
			stringBuilder.Append("[FF0000]");
			if (boostComparison != -999 && boostComparison != 0)
			{
				stringBuilder.Append(Localizer.LT("code.maildesctool.cs.56"));
				stringBuilder.AppendLine();
				if (boostComparison == -1)
				{
					stringBuilder.Append(Localizer.LT("code.maildesctool.cs.57"));
					stringBuilder.AppendLine();
				}
				else
				{
					if (boostComparison == 1)
					{
						stringBuilder.Append(Localizer.LT("code.maildesctool.cs.58"));
						stringBuilder.AppendLine();
					}
				}
			}
			else
			{
				if (boostComparison == 0)
				{
					stringBuilder.Append(Localizer.LT("code.maildesctool.cs.59"));
					stringBuilder.AppendLine();
				}
			}
			stringBuilder.AppendLine(Localizer.LT("code.maildesctool.cs.60"));
			stringBuilder.AppendLine();
			stringBuilder.Append("[-]");
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Title markers decide the body first. The achievement marker's message is parsed as an
	/// achievement id, so it must be an integer. For $ColosseumReward the stored message is
	/// discarded, so the body falls back to the mailType text. Any other non-empty message is
	/// returned unchanged.
	/// </summary>
	public static string BuildMessage(MailSchema mail)
	{
		string message = mail.message;
		switch (mail.title)
		{
		case "GiftFromRecommendAchievement":
		{
			int achievementId = int.Parse(mail.message);
			return AchievementDescTool.BuildName(achievementId);
		}
		case "GiftFromMentor":
			return string.Format(Localizer.LT("code.maildesctool.cs.24"), mail.message);
		case "GiftFromMentee":
			return string.Format(Localizer.LT("code.maildesctool.cs.25"), mail.message);
		case "$GuildPurchase":
			return MailDescTool.BuildGuildPurchaseMessage(mail);
		case "$DroppedOutFromGuild":
			return string.Format(Localizer.LT("code.maildesctool.cs.62"), mail.guildName);
		case "$IapRecover":
			return string.Format(Localizer.LT("code.maildesctool.cs.64"), new object[0]);
		case "$MonthCardReward":
			return string.Format(Localizer.LT("code.maildesctool.cs.66"), new object[0]);
		case "$ColosseumReward":
			message = null;
			break;
		}
		if (!string.IsNullOrEmpty(message))
		{
			return message;
		}
		// Reached only with an empty message. The gift branch mirrors BuildTitle's order with body
		// formats, and its item line also passes itemNum. Message mails have no case here, so with
		// an empty message they yield an empty string.
		switch ((MailType)mail.mailType)
		{
		case MailType.Normal:
			return Localizer.LT("code.maildesctool.cs.26");
		case MailType.Gift:
		{
			if (mail.gold > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.27"), mail.gold);
			}
			if (mail.crystal > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.28"), mail.crystal);
			}
			if (mail.honorPoint > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.29"), mail.honorPoint);
			}
			if (mail.energy > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.30"), mail.energy);
			}
			if (mail.ticket > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.31"), mail.ticket);
			}
			if (mail.clearCard > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.70"), mail.clearCard);
			}
			if (mail.fastPlay > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.32"), mail.fastPlay);
			}
			if (mail.fastGold > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.33"), Util.GetMultiplierString(mail.fastGoldRate), TimeUtil.GetRemainTimeString(mail.fastGold * 60 * 60 * 1000, true));
			}
			if (mail.fastMExp > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.34"), Util.GetMultiplierString(mail.fastMExpRate), TimeUtil.GetRemainTimeString(mail.fastMExp * 60 * 60 * 1000, true));
			}
			if (mail.fastMDrop > 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.35"), Util.GetMultiplierString(mail.fastMDropRate), TimeUtil.GetRemainTimeString(mail.fastMDrop * 60 * 60 * 1000, true));
			}
			if (mail.itemType != -1)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.36"), MailDescTool.BuildItemGiftName(mail), mail.itemNum);
			}
			if (mail.monsterGrade != -1 || mail.monsterRaceType != -1)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.37"), MailDescTool.BuildMonsterGiftName(mail, false));
			}
			if (mail.monsterGotchaGradeMin >= 0 && mail.monsterGotchaGradeMax >= 0)
			{
				return string.Format(Localizer.LT("code.maildesctool.cs.38"), mail.monsterGotchaGradeMin + 1, mail.monsterGotchaGradeMax + 1);
			}
			break;
		}
		case MailType.RequestFriend:
			return string.Format(Localizer.LT("code.maildesctool.cs.39"), mail.sender);
		case MailType.RequestMentor:
			return string.Format(Localizer.LT("code.maildesctool.cs.40"), mail.sender);
		case MailType.MentorSystemEvent:
		{
			// eventType 1, 2 and 3 each pick a format filled with the sender; any other value
			// breaks out to the empty string.
			if (mail.eventType == 1)
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.AppendFormat(Localizer.LT("code.maildesctool.cs.42"), mail.sender);
				return stringBuilder.ToString();
			}
			if (mail.eventType == 2)
			{
				StringBuilder stringBuilder2 = new StringBuilder();
				stringBuilder2.AppendFormat(Localizer.LT("code.maildesctool.cs.43"), mail.sender);
				return stringBuilder2.ToString();
			}
			if (mail.eventType == 3)
			{
				StringBuilder stringBuilder3 = new StringBuilder();
				stringBuilder3.AppendFormat(Localizer.LT("code.maildesctool.cs.44"), mail.sender);
				return stringBuilder3.ToString();
			}
			break;
		}
		case MailType.InviteToGuild:
			return string.Format(Localizer.LT("code.maildesctool.cs.45"), mail.guildName);
		}
		return string.Empty;
	}
}
