using System.Collections.Generic;

namespace Core
{
	public class MonsterRouletteInfo
	{
		public class UnitInfo
		{
			public int chance;
			public int grade;
			public int raceType;
			public int roleType;
			public int battleType;
			public List<int> raceGroupTypes;
			
			public UnitInfo ()
			{
				this.chance = 0;
				this.grade = -1;
				this.raceType = -1;
				this.roleType = -1;
				this.battleType = -1;

				this.raceGroupTypes = new List<int>();
			}
		}
		
		public int price; // 1回につき何円使用するか
		public readonly List<UnitInfo>	units;
		
		public MonsterRouletteInfo ()
		{
			this.price = 0;
			
			this.units = new List<UnitInfo>();
		}
		
		/// <summary>
		/// A null raceGroupTypes keeps the empty list; a given list is stored by reference.
		/// </summary>
		public void addUnit(int chance, MonsterGradeType grade, int raceType = -1, int roleType = -1, int battleType = -1, List<int> raceGroupTypes = null)
		{
			UnitInfo unitInfo = new UnitInfo ();
			unitInfo.chance = chance;
			unitInfo.grade = (int)grade;
			unitInfo.raceType = raceType;
			unitInfo.roleType = roleType;
			unitInfo.battleType = battleType;

			if (raceGroupTypes != null) {
				unitInfo.raceGroupTypes = raceGroupTypes;
			}

			this.units.Add (unitInfo);
		}
	}
	
	public class MonsterEvolutionInfoPerGrade
	{
		/// <summary>
		/// 価格
		/// </summary>
		public List<int>	price;
		
		/// <summary>
		/// エサとして与えた場合に取得できる経験値
		/// </summary>
		public List<int>	exp;
		
		/// <summary>
		/// 合成キャラが所属しているグループ用の経験値 (与えた場合に取得できる経験値)
		/// </summary>
		public List<int>	expForEvolutionMob;

		public MonsterEvolutionInfoPerGrade ()
		{
			this.price = new List<int>();
			this.exp = new List<int>();
			this.expForEvolutionMob = new List<int>();
		}
		
		/// <summary>
		/// Keeps the three lists in step, one index per entry.
		/// </summary>
		public void Add(int _price, int _exp, int _expForEvolutionMob)
		{
			this.price.Add(_price);
			this.exp.Add(_exp);
			this.expForEvolutionMob.Add(_expForEvolutionMob);
		}
	}
	
	public class MonsterEvolutionInfo
	{
		public readonly List<MonsterEvolutionInfoPerGrade> table;
		
		public MonsterEvolutionInfo ()
		{
			this.table = new List<MonsterEvolutionInfoPerGrade>();
		}
	}

	public class MonsterMixInfo
	{
		public int reqLevel;
		public int reqStrengthenLevel;
		public readonly Dictionary<string, int>	goldPricePerGrade;

		public MonsterMixInfo ()
		{
			this.goldPricePerGrade = new Dictionary<string, int>();
		}
		
		public void setGoldPrice(int grade, int price)
		{
			// Keys are grade strings; Set and Get are extension methods not shown here.
			this.goldPricePerGrade.Set(Serialize.toSerializeKey(grade), price);
		}
		
		public int getGoldPrice(int grade)
		{
			return this.goldPricePerGrade.Get(Serialize.toSerializeKey(grade));
		}
	}
	
	public class MonsterRebornInfo
	{
		public int reqLevel;
		public int reqStrengthenLevel;
		public int reqGrade;
		public int crystalPrice;
	}

	public class MonsterStrengthenInfo
	{
		/// <summary>
		/// パラメータ強化価格
		/// </summary>
		public readonly List<int>	priceInitials;
		public readonly List<int>	priceFactors;
		public readonly List<int>	priceIncPerLevels;
		
		/// <summary>
		/// 与えることによって与えられる経験値
		/// </summary>
		public readonly List<int>	expInitials;
		public readonly List<int>	expFactors;
		public readonly List<int>	expIncPerLevels;
		
		/// <summary>
		/// 強化合成対象の場合、確保している経験値グループに与えられる経験値
		/// </summary>
		public readonly List<int>	expForStrengthenMobInitials;
		public readonly List<int>	expForStrengthenMobFactors;
		public readonly List<int>	expForStrengthenMobIncPerLevels;
	
		public MonsterStrengthenInfo ()
		{
			this.priceInitials = new List<int>();
			this.priceFactors = new List<int>();
			this.priceIncPerLevels = new List<int>();
			
			this.expInitials = new List<int>();
			this.expFactors = new List<int>();
			this.expIncPerLevels = new List<int>();
			
			this.expForStrengthenMobInitials = new List<int>();
			this.expForStrengthenMobFactors = new List<int>();
			this.expForStrengthenMobIncPerLevels = new List<int>();
		}
	}

	/// <summary>
	/// 種族情報
	/// </summary>
	public class MonsterRaceInfo
	{
		public int		type;
		public int		grade;
		
		public int		battleType;
		public int		roleType;
		public int		moveSpeed;

		public int		magicAttrType;
		public int		specialAttrType;
		
		//追加リーダースキル、ふれあい用の効果値
		public readonly Dictionary<string, int> bonusAbilityMap;

		/// <summary>
		/// ダメージツェール選択仕様見直しにより作成。0 は旧方式。1以降は新しい定義方式となる。
		/// </summary>
		public int		damageType;

		/// <summary>
		/// 10 = 固定、 100 = 1% という計算方法を取る。 ※ 0にしておいた場合は利用されないので注意！
		/// 0 を指定されていた場合は全ダメージ 500% にしているが、 SuperParameter の スキルダメージ100% はこの値によって増減しないので注意！
		/// </summary>
		public int		fixedMaxHp;

		public int		raceChanceForMix;
		
		public int		raceChanceForGotcha;
		
		public readonly List<Tuple2>	skillList;
		
		public bool		collectable;
		
		public int		costWeight;
		
		public bool		isProp;
		
		public bool		isOffering;
		
		public MonsterRaceInfo ()
		{
			type = 0;
			grade = 0;
			battleType = 0;
			roleType = 0;
			moveSpeed = 0;

			magicAttrType = 0;
			specialAttrType = 0;

			bonusAbilityMap = new Dictionary<string, int> ();

			// 0 selects the older damage method.
			this.damageType = 0; // old
			this.fixedMaxHp = 0;

			this.raceChanceForMix = 0;
			
			this.raceChanceForGotcha = 0;
			
			this.skillList = new List<Tuple2> ();
			
			this.collectable = true;
			this.costWeight = 100;
			this.isProp = false;
			this.isOffering = false;
		}

		public void addBonusAbility(MonsterAbilityType abilityType, int value)
		{
			bonusAbilityMap.Add (Serialize.toSerializeKey(abilityType), value);
		}

		public int getBonusAbility(int abilityType)
		{
			if (bonusAbilityMap.ContainsKey (Serialize.toSerializeKey(abilityType))) {
				return bonusAbilityMap [Serialize.toSerializeKey(abilityType)];
			}
			else {
				return 0;
			}
		}

		public void addSkill (MonsterSkillType skillType, int skillLevel)
		{
			this.skillList.Add (new Tuple2 ((int)skillType, skillLevel));
		}
	}
	
	/// <summary>
	/// 種別情報
	/// </summary>
	public class MonsterGradeInfo
	{
		public int cost;
		public int baseAbilityVal;
		
		public int sellGoldPrice;
		public int sellGoldPriceWeightPerLevel;
		
		public int maxNumExSkills;
		public int maxNumExSkillsForWildMob;

		public MonsterGradeInfo ()
		{
		}
	}
	
	public class MonsterTranscendCostInfo
	{
		public int maxLevel;
		
		public int costGold;
		public int costMobGrade;
		public int costMobCount;
	}
	
	public class MonsterTranscendInfo
	{
		public List<MonsterTranscendCostInfo>	costTable;
		public int			reqGrade;
		
		public MonsterTranscendInfo ()
		{
			costTable = new List<MonsterTranscendCostInfo>();
			reqGrade = 0;
		}
	}
	
	public class MonsterRemodelInfo
	{
		public int remodelAbilityVal;
		
		public readonly Dictionary<string, int>	monsterRemodelPrice;
		public readonly Dictionary<string, int>	monsterRemodelPoint;
		public readonly Dictionary<string, int>	monsterMaxRemodelLevelPerGrade;
		
		public MonsterRemodelInfo ()
		{
			monsterRemodelPrice = new Dictionary<string, int>();
			monsterRemodelPoint = new Dictionary<string, int>();
			monsterMaxRemodelLevelPerGrade = new Dictionary<string, int>();
		}
		
		public void setGoldPrice(int remodelLevel, int price)
		{
			this.monsterRemodelPrice.Set(Serialize.toSerializeKey(remodelLevel), price);
		}
		
		public int getGoldPrice(int remodelLevel)
		{
			return this.monsterRemodelPrice.Get(Serialize.toSerializeKey(remodelLevel));
		}
		
		public void setRemodelPoint(int remodelLevel, int point)
		{
			this.monsterRemodelPoint.Set(Serialize.toSerializeKey(remodelLevel), point);
		}
		
		public int getRemodelPoint(int remodelLevel)
		{
			return this.monsterRemodelPoint.Get(Serialize.toSerializeKey(remodelLevel));
		}
		
		public void setMaxRemodelLevelPerGrade(int grade, int maxLevel)
		{
			this.monsterMaxRemodelLevelPerGrade.Set(Serialize.toSerializeKey(grade), maxLevel);
		}
		
		public int getMaxRemodelLevelPerGrade(int grade)
		{
			return this.monsterMaxRemodelLevelPerGrade.Get(Serialize.toSerializeKey(grade));
		}
	}

	public class MonsterSetBuffInfo
	{
		public int					groupType;
		public int					attribute;
		public readonly List<int>	raceTypes;
		
		public int					reqCount; // 条件満たすために何匹要るか
		public readonly List<MonsterSetBuffOp>	buffOp;

		public MonsterSetBuffInfo ()
		{
			raceTypes = new List<int>();
			reqCount = 0;
			buffOp = new List<MonsterSetBuffOp>();
		}

		public int getReqCount()
		{
			return this.reqCount;
		}
		
		/// <summary>
		/// Checks run in order: a nonzero attribute bitmask wins, then the explicit race list, then
		/// group membership.
		/// </summary>
		private bool canApplyMonster (MonsterInfo monsterInfo)
		{
			if (this.attribute != 0) {
				// ここでの attribute は 言わずもがな 可変長長属性なので、引き当てる精霊が、属性かどうかを判定するようにしないと動かない
				return (monsterInfo.getMagicAttrType() & this.attribute) > 0;
			}

			if (raceTypes.Count > 0) {
				// 指定されている種族ID一覧に含まれていれば OK
				return raceTypes.Exists(c => c == monsterInfo.raceType);
			}

			return MonsterRaceTypeUtil.checkIsInGroup(monsterInfo.raceType, this.groupType);
		}

		/// <summary>
		/// Team members not found in teamInfo.monsters are skipped. With a race list, each race
		/// counts once; without one, every matching monster counts, duplicates included.
		/// </summary>
		public bool canApplay(MonsterTeamInfo teamInfo)
		{
			bool isAttrCheck = (this.raceTypes.Count == 0);

			List<int> raceTypes = new List<int> (teamInfo.tactics.personal.Count);
			foreach (MonsterTacticsInfo monster in teamInfo.tactics.personal) {
				MonsterInfo info = teamInfo.monsters.Find (m => m._id == monster.monsterUid);
				if (info == null) {
					continue;
				}

				if (!this.canApplyMonster(info)) {
					continue;
				}
				
				if (isAttrCheck) {
					// 属性チェック一発OKの場合は数を増やす
					raceTypes.Add (info.raceType);
					continue;
				}

				// 種族チェック場合はかぶりのための存在チェックをします
				if (raceTypes.Exists(c => c == info.raceType) == false) {
					raceTypes.Add (info.raceType);
				}
			}

			return (raceTypes.Count >= reqCount);
		}
	}
	
	public class MonsterSetBuffOp
	{
		public int abilityType;
		public int amountType;
		public int amountBase;
		
		public int limitRoleType;
		public int limitRaceType;

		public MonsterSetBuffOp ()
		{
			this.abilityType = -1;
			this.amountType = 0; // Absolute
			this.amountBase = 0;

			this.limitRoleType = 9999;
			this.limitRaceType = -1;
		}

		/// <summary>
		/// Ignores degree; set buffs do not grow with level.
		/// </summary>
		public int getAmount(int degree)
		{
			return this.amountBase;
		}
	}
}
