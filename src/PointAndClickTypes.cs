/// <summary>
/// Enums for gotcha events, achievement and mail tabs, costumes, attack kinds, stage themes, sync
/// direction, reward rarity and skill areas. In the tab and costume enums, Max equals the number of
/// members before it.
/// </summary>
public enum GotchaEventType
{
	NormalMonsterGotcha = 1,
	SpecialMonsterGotcha = 2
}

public enum AchievementCategoryType
{
	InProgress,
	WaitForComplete,
	Completed,
	DailyQuest,
	Max
}

public enum MailCategoryType
{
	General,
	Gift,
	Etc,
	Max
}

public enum CostumeType
{
	Costume01,
	Costume02,
	Costume03,
	Costume04,
	Costume05,
	Max
}
public enum AttackType
{
	Normal = 1,
	Bow = 2,
	Gun = 3,
	Magic = 4
}

public enum BattleStageType
{
	Desert,
	Forest,
	Volcano,
	IceLand,
	Ancient,
	Club,
	SpecialDungeon,
	SpecialDungeon2,
	Prison,
	Colosseum,
	Survival,
	WorldBoss,
	Cave
}
public enum SyncDirection
{
	Vertical,
	Horizontal,
}

public enum AcquiredRewardType
{
	None,
	Normal,
	Rare
}

public enum SkillAreaType
{
	None,
	BoxLong_S,
	BoxWide_S,
	Circle_S
}
