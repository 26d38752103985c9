/// <summary>
/// Types for server traffic: the request kinds, the response statuses, chat message kinds, content
/// states and mail and event kinds. GameRequestCallback receives a request's response status and
/// its LitJson payload, and returns a bool.
/// </summary>
public delegate bool GameRequestCallback(ResponseType reponseType, LitJson.JsonData data);

/// <summary>
/// None is -1, so EnterUser is 0 and the members after it count up from there.
/// </summary>
public enum ChatType
{
	None = -1,
	EnterUser,
	LeaveUser,
	System,
	ChatToPublic,
	ChatToGuild,
	Brag,
	Error,
	Notice,
	Whisper,
	GetUserCount,
	EnterGuildChannel,
	LeaveGuildChannel,
	Ban,
	Unban
}

/// <summary>
/// Max comes after the eight menu entries, so its value of 8 equals their count. None comes after
/// Max.
/// </summary>
public enum TrainingCenterMenuType
{
	Strengthen,
	Evolution,
	Remodel,
	Transcend,
	Reborn,
	Mix,
	BlackSmith,
	SkillLearn,
	Max,
	None
}

public enum TeamInfoTacticsType
{
	Main,
	Colosseum,
	Survival,
	Raid,
	Max
}

public enum PubMenuType
{
	Recruit,
	Sell
}

/// <summary>
/// Colosseum, raid, world boss and survival states all start at 1, so the default value 0 has no
/// name.
/// </summary>
public enum ColosseumState
{
	Waiting = 1,
	Open,
	Reward
}

public enum RaidState
{
	Waiting = 1,
	Open,
	Reward
}

public enum WorldBossState
{
	Waiting = 1,
	Emerging,
	Reward,
	/// <summary>
	/// Completing is another name for Reward: both are 3 and compare equal.
	/// </summary>
	Completing = Reward
}

public enum SurvivalState
{
	Waiting = 1,
	Open,
	Reward
}

/// <summary>
/// Values are explicit, and 4 has no member; a 4 cast to MailType stays an unnamed value.
/// </summary>
public enum MailType
{
	Normal = 1,
	Gift = 2,
	RequestFriend = 3,
	RequestMentor = 5,
	Message = 6,
	MentorSystemEvent = 7,
	InviteToGuild = 8
}

/// <summary>
/// Explicit values with 6 and 7 unnamed, so those numbers don't map to any member.
/// </summary>
public enum ServiceEventType
{
	NoticeMessage = 1,
	EventImage = 2,
	StageEvent = 3,
	MonsterGotchaEvent = 4,
	LoginGiftEvent = 5,
	IapEvent = 8,
	EventArea = 9,
	ItemGotchaEvent = 10
}

/// <summary>
/// Values below 3000 reuse HTTP status numbers. Values of 3000 and above lie outside the HTTP
/// range.
/// </summary>
public enum ResponseType
{
	OK = 200,
	BadRequest = 400,
	NotAuthorized = 401,
	NotFound = 404,
	RequestTimeout = 408,
	Conflict = 409,
	ServerError = 503,
	SpecifiedError = 3000,
	ConnectError = 3001,
	RecvError = 3002,
	Unknown = 3003,
	Timeout = 3004,
}

/// <summary>
/// No is 0, so a DialogResult that was never set reads as No.
/// </summary>
public enum DialogResult
{
	No = 0,
	Yes = 1,
	Ignore = 2,
}

public enum BattleHelperType
{
	Monster = 0,
	Team = 1,
	/// <summary>
	/// Takes 2, following Team.
	/// </summary>
	Raid,
}

/// <summary>
/// Request numbers run contiguously from 1 to 171, with Unknown = 0 as the default. Because each
/// value is explicit, a new request needs its own unused number, and reordering members leaves
/// existing values unchanged.
/// </summary>
public enum RequestType
{
	Unknown = 0,
	LoginExchangeKey = 1,
	GetServerList = 2,
	GetServerStatus = 3,
	GetBalanceData = 4,
	CheckCreateAccountLimit = 5,
	CheckCreateAccountLimitInGame = 6,
	VerifyAccount = 7,
	CreateAccount = 8,
	DeleteAccount = 9,
	LoginAccount = 10,
	ChangeAccountPassword = 11,
	CreateTeam = 12,
	RemoveTeam = 13,
	EnterTeam = 14,
	ChangeScene = 15,
	GetAccountIdPwByTeamName = 16,
	DuplicateAccount = 17,
	GetAccountInfoWithUniAccount = 18,
	BindUniAccount = 19,
	GetTeamNamesForFacebookIds = 20,
	InviteFacebookFriend = 21,
	ChangeTeamTactics = 22,
	ChangeTeamTacticsList = 23,
	SelectMainTactics = 24,
	SelectColosseumTactics = 25,
	SetTacticsOpenLevel = 26,
	GetGotcha10Info = 27,
	Gotcha10 = 28,
	GotchaMonster = 29,
	SellMonster = 30,
	GetBattleRandSeed = 31,
	StartAdventureBattle = 32,
	EndAdventureBattle = 33,
	LeaveAdventureBattle = 34,
	ContinueBattle = 35,
	UseClearCard = 36,
	LearnSkill = 37,
	DeleteSkill = 38,
	EvolutionMonster = 39,
	StrengthenMonster = 40,
	MixMonster = 41,
	RebornMonster = 42,
	TranscendMonster = 43,
	CompleteAchievement = 44,
	CompleteDailyQuest = 45,
	RefreshDailyQuest = 46,
	JoinColosseum = 47,
	GetColosseumInfo = 48,
	GetColosseumReward = 49,
	GetMyColosseumRankList = 50,
	GetTopColosseumRankList = 51,
	GetColosseumOpponent = 52,
	StartColosseumBattle = 53,
	EndColosseumBattle = 54,
	SetAvatar = 55,
	GetRaidInfo = 56,
	GetMyRaidGuildRankList = 57,
	GetTopRaidGuildRankList = 58,
	GetRaidParticipantsRankList = 59,
	GetRaidHelperList = 60,
	StartRaidBattle = 61,
	EndRaidBattle = 62,
	GetRaidMemberReward = 63,
	GetRaidGuildReward = 64,
	GetFriendInfoList = 65,
	RequestFriend = 66,
	FindFriendInfo = 67,
	FindFriendsInfo = 68,
	RemoveFriend = 69,
	EquipItem = 70,
	DestroyEquipItem = 71,
	SellItem = 72,
	BuyItem = 73,
	UseItem = 74,
	CraftAndEquipItem = 75,
	SalvageCraftedItem = 76,
	GetMaterialShopInfos = 77,
	RefreshMaterialShop = 78,
	OpenMaterialShopSlot = 79,
	ConfirmMail = 80,
	GetMailCount = 81,
	GetMailList = 82,
	SendMessage = 83,
	RechargeEnergy = 84,
	RemodelMonster = 85,
	UpgradeTeamSkill = 86, 
	StartTask = 87,
	CancelTask = 88,
	CompleteTask = 89,
	ClearEvent = 90,
	GuildGetJoinGuildName = 91, 
	GuildCreate = 92, 
	GuildDestroy = 93, 
	GuildUnlockMark = 94, 
	GuildChangeMark = 95,
	GuildChangeNotice = 96, 
	GuildChangeJoinOption = 97,
	GuildChangeMemberRoleType = 98,
	GuildRequestJoin = 99, 
	GuildCancelRequestJoin = 100, 
	GuildAcceptJoin = 101,
	GuildRefuseJoin = 102,
	GuildDropOut = 103,
	GuildLeave = 104,
	GuildDepositGold = 105, 
	GuildUpgradeSkill = 106, 
	GuildInviteToGuild = 107, 
	GuildGetList = 108, 
	GuildGetMemberInfos = 109, 
	GuildGetMemberRequesterInfos = 110, 
	GuildGetGoldBoxInfo = 111, 
	GuildGetBasicInfo = 112, 
	GetMyGuildRankList = 113, 
	GetTopGuildRankList = 114, 
	GetWorldBossInfo = 115, 
	GetMyWorldBossRankList = 116, 
	GetTopWorldBossRankList = 117, 
	GetWorldBossReward = 118, 
	StartWorldBossBattle = 119, 
	EndWorldBossBattle = 120, 
	GetTeamInfoForBattle = 121,
	GetMonsterInfoForBattle = 122, 
	GetHelperList = 123, 
	GetHelpHonorPointReward = 124,
	GetDailyReward = 125,
	GetNoticeMessageList = 126,
	GetEventImageUrlList = 127,
	GetStageEventList = 128,
	GetIapEventList = 129,
	GetSpecialSalesList = 130,
	ParticipateLoginGiftEvent = 131,
	CheckIapEventLimit = 132,
	UseCoupon = 133,
	SetPushActive = 134,
	SetPhoneNumber = 135,
	GotchaEventMonster = 136,
	GotchaEventItem = 137,
	GetRecommendInfo = 138,
	GetTeamInfoByRecommendCode = 139,
	RecommendFriend = 140,
	CompleteGameEvent = 141,
	GetCashStoreItemList = 142,
	BuyEnergyWithCrystal = 143,
	BuyFastPlayWithCrystal = 144,
	BuyFastGoldWithCrystal = 145,
	BuyFastMExpWithCrystal = 146,
	BuyFastMDropWithCrystal = 147,
	BuyGoldWithCrystal = 148,
	BuyBlueprintWithGold = 149,
	BuyCrystalWithCash = 150,
	BuyMonthCardWithCash = 151,
	GenerateOrderNumber = 152,
	BuyCrystalWithUniCash = 153,
	BuyMonthCardWithUniCash = 154,
	GetGuildStoreItemList = 155,
	BuyProductWithGuildCoin = 156,
	GetSurvivalInfo = 157,
	StartSurvivalBattle = 158,
	EndSurvivalBattle = 159,
	GetSurvivalReward = 160,
	GetMySurvivalRankList = 161,
	GetTopSurvivalRankList = 162,
	GetRecommendMentorList = 163,
	GetMentorSystemInfo = 164,
	RequestMentoring = 165,
	DismissMentee = 166,
	ChangeMentor = 167,
	SetIntroduceMsg = 168,
	SetAcceptMentee = 169,
	SetRegisterRecommendMentorList = 170,
	LockMonster = 171
}
