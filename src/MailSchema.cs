using JsonFx.Json;

/// <summary>
/// A mail in the team's mailbox, as the server sends it. mailUid starts with its creation time (8
/// hex digits, in seconds). mailType is a MailType; a gift carries one reward, and the fields of
/// the others stay 0 (amounts) or -1 (item, monster and gotcha grade).
/// </summary>
public class MailSchema
{
	public string mailUid = string.Empty;
	public int mailType;
	public string sender = string.Empty;
	public string title = string.Empty;
	public string message = string.Empty;
	public string guildName = string.Empty;
	public int eventType;

	public int gold;
	public int crystal;
	public int honorPoint;
	public int energy;
	public int ticket;
	public int clearCard;
	public int fastPlay;
	// The boosts: hours, and the rate and mode flags (FastItemTypeFlag) of each.
	public int fastGold;
	public int fastGoldRate;
	public int fastGoldType;
	public int fastMExp;
	public int fastMExpRate;
	public int fastMExpType;
	public int fastMDrop;
	public int fastMDropRate;
	public int fastMDropType;

	public int itemType = -1;
	public int itemNum;
	public int monsterRaceType = -1;
	public int monsterRoleType = -1;
	public int monsterGrade = -1;
	public int monsterGotchaGradeMin = -1;
	public int monsterGotchaGradeMax = -1;

	/// <summary>
	/// The mailbox tab the mail shows in: gifts, the requests and invitations to answer, and the
	/// rest (letters and notices).
	/// </summary>
	[JsonIgnore]
	public MailCategoryType categoryType
	{
		get
		{
			switch ((MailType)mailType)
			{
			case MailType.Gift:
				return MailCategoryType.Gift;
			case MailType.RequestFriend:
			case MailType.RequestMentor:
			case MailType.InviteToGuild:
				return MailCategoryType.Etc;
			}
			return MailCategoryType.General;
		}
	}
}
