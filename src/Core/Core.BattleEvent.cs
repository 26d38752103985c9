namespace Core
{
	/// <summary>
	/// These are explicit wire-style numbers. New events should take the next unused number.
	/// </summary>
	public enum BattleEventType
	{
		Unknown = 0,
		Move = 1,				// move
		AddBattleFrame = 2,		// add frame
		LaunchSkill = 3,		// launch Skill
		ExecuteSkill = 4,		// execute skill
		CancelSkill = 5,		// cancelled Skill
		GameOver = 6,			// game over
		Die = 7,				// target dead
		StateAdd = 8,			// target has a state
		StateRemove = 9,		// target doesn't have a state
		Spawn = 10,				// target Spawn
		Despawn = 11,			// target Despawn
		WarpTeleport = 12,		// target Warp (Teleport)
		WarpPush = 13,			// target Warp (Push)
		WarpPull = 14,			// target Warp (Pull)
		Appear = 15,			// target Appear
		Disappear = 16,			// target Disappear
	}

	/// <summary>
	/// Single-bit flags that are combined with |. Membership is tested with (type &amp; group) !=
	/// 0.
	/// </summary>
	public static class DamageType
	{
		public const int None = 0;

		// physical type
		public const int Bow = 1;
		public const int Gun = 2;
		public const int Hand = 4;

		// additional physical type
		public const int Blade = 8;
		public const int Blunt = 16;
		public const int Spear = 32;

		// magic type
		public const int Fire = 64;
		public const int Ice = 128;
		public const int Lightning = 256;
		
		// unique type
		public const int Poison = 512;
		public const int Holy = 1024;		
		public const int Dark = 2048;

		// group
		public const int Magic = (Fire | Ice | Lightning | Holy | Dark);
		/// <summary>
		/// 1|2|4|8|16|32 = 63.
		/// </summary>
		public const int Physical = (Bow | Gun | Hand | Blade | Blunt | Spear);
		public const int PhysicalRange = (Bow | Gun);
		public const int PhysicalMelee = (Hand | Blade | Blunt | Spear);
		/// <summary>
		/// All is -1, which has every bit set, so it matches every flag.
		/// </summary>
		public const int All = -1;
	}

	public enum DamageEnumType
	{
		// physical type
		Bow = DamageType.Bow,
		Gun = DamageType.Gun,
		Hand = DamageType.Hand,

		// additional physical type
		Blade = DamageType.Blade,
		Blunt = DamageType.Blunt,
		Spear = DamageType.Spear,

		// magic type
		Fire = DamageType.Fire,
		Ice = DamageType.Ice,
		Lightning = DamageType.Lightning,

		// unique type
		Poison = DamageType.Poison,
		Holy = DamageType.Holy,
		Dark = DamageType.Dark,

		None = DamageType.None
	}
	
	public enum BattleType
	{
		Adventure = 0,
		Survival,
		Colosseum,
		Raid,
		WorldBoss,
		GameEvent,
		Test,
		TestAdventure,
		UseClearCard,
		None
	}
	
	/// <summary>
	/// The enum is nested so that it is written as EquipSlotType.Enum. The slots start at 1.
	/// </summary>
	public static class EquipSlotType
	{
		public enum Enum {
			EquipSlot_Weapon = 1,
			EquipSlot_Armor = 2,
			EquipSlot_Acc = 3
		}   
	}

	/// <summary>
	/// These are negative so that they cannot be confused with a non-negative progress count.
	/// </summary>
	public static class AchievementResultType
	{
		public const int WaitForComplete = -98;
		public const int Completed = -99;
	}

	/// <summary>
	/// Each group has a range of 100 values. A Begin/End pair marks the range, so a range test
	/// finds the group.
	/// </summary>
	public enum AchievementTaskType
	{
		None = 0,

		// 부동산 그룹
		ClearLevel = 1,				// 스토리 레벨 클리어하기
		KillMonster = 2,			// 몬스터 잡기
		WinPvE = 3,					// PvE 승리하기
		ClearStage = 4,				// 스테이지 클리어하기
		MonsterMaxLevel = 5,			// 특정 몬스터를 최고 레벨에 도달

		Recommending = 6,			// 친구를 추천하기
		BeRecommended = 7,			// 추천인 설정하기
		Invite = 8,					// 초대코드 입력하기

		// 사냥그룹
		Begin_HuntingGroup = 100,
		KillAnyMonster = 101,		// 몬스터 처치
		KillBossMonster = 102,		// 보스 몬스터 처치
		CollectAnyItem = 103,		// 아이템 얻기
		End_HuntingGroup = 199,

		// 대전그룹
		Begin_BattleGroup = 200,
		CallFriendHelper = 201,		// 친구 도움 요청하기
		CallAdventurerHelper = 202,	// 모험가 도움 요청하기
		FinishColosseum = 203,		// 콜로세움 도전하기
		FinishSurvival = 204,		// 서바이벌 도전하기
		FinishAdventure = 205,		// 모험 도전하기
		FinishDungeon = 206,		// 던전 도전하기
		End_BattleGroup = 299,

		// 발전그룹
		Begin_UpgradeGroup = 300,
		StrengthenMonster = 301,	// 몬스터 강화하기
		EvolutionMonster = 302,		// 몬스터 진화하기
		RemodelMonster = 303,		// 몬스터 개조하기
		LearnSkill = 304,			// 스킬 배우기
		LearnLeaderSkill = 305,		// 리더 스킬 배우기
		UpgradeEquipment = 306,		// 장비품 강화하기
		UpgradeWeapon = 307,		// 무기류 강화하기
		UpgradeArmor = 308,			// 갑옷류 강화하기
		UpgradeAccessory = 309,		// 악세서리 강화하기
		End_UpgradeGroup = 399,

		// 보물그룹
		Begin_StoreGroup = 400,
		HireMonsterByHonorPoint = 401,	// 명예 포인트로 몬스터 고용하기
		HireMonsterByCrystal = 402,		// 크리스탈로 몬스터 고용하기
		BuyEnergy = 403,				// 에너지 구매하기
		BuyMaterial = 404,				// 상인 아이템 구매하기
		End_StoreGroup = 499,

		// 일간퀘스트
		CompleteDailyQuestAll = 500,

		RecommenderGotLevel = 600,	// 추천한 사람이 레벨 얻기
		RecommenderGotVip = 601,	// 추천한 사람이 VIP 되기
	}
	/// <summary>
	/// Shows whether an amount is a flat point value or a percentage.
	/// </summary>
	public static class AmountType
	{
		public const int POINT = 1;
		public const int PERCENT = 2;
	}
}
