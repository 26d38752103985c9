using System;
using System.Collections.Generic;
using JsonFx;

namespace Core
{
	/// <summary>
	/// Lazy singleton holding each loaded balance table. The instance getter is not guarded against
	/// concurrent first access.
	/// </summary>
	public class BalanceManager
	{
		private static BalanceManager			_instance;
		
		private bool							_loaded;
		
		private VersionInfo						_version;
		private MonsterParameter				_monsterParameter;
		private BattleParameter					_battleParameter;
		private SkillTable						_skillTable;
		private ItemTable						_itemTable;
		private TeamParameter					_teamParameter;
		private StageTable						_stageTable;
		private AchievementTable				_achievementTable;
		private DailyRewardTable				_dailyRewardTable;
		private UnlockTable						_unlockTable;

		private readonly List<BalanceDataSerializer> _serializers;

		private BalanceManager ()
		{
			_serializers = new List<BalanceDataSerializer>();

			// Each serializer's file name must be unique, or registerSerializer throws while the
			// constructor is running.
			this.registerSerializer(new VersionInfoSerializer());
			this.registerSerializer(new MonsterParameterSerializer());
			this.registerSerializer(new BattleParameterSerializer());
			this.registerSerializer(new SkillTableSerializer());
			this.registerSerializer(new ItemTableSerializer());
			this.registerSerializer(new TeamParameterSerializer());
			this.registerSerializer(new StageTableSerializer());
			this.registerSerializer(new AchievementSerializer());
			this.registerSerializer(new DailyRewardTableSerializer());
			this.registerSerializer(new UnlockTableSerializer());
		}
		
		public static BalanceManager instance {
			get {
				if (BalanceManager._instance == null) {
					BalanceManager._instance = new BalanceManager();
				}
				return BalanceManager._instance;
			}
		}
		
		public static bool isLoaded {
			get {
				return BalanceManager.instance._loaded;
			}
		}
		
		public static int version {
			get {
				// -1 until a full dictionary load has succeeded.
				if (BalanceManager.instance._loaded) {
					return BalanceManager.instance._version.version;
				}
				return -1;
			}
		}
		
		public static MonsterParameter getMonsterParameter ()
		{
			return BalanceManager.instance._monsterParameter;
		}

		public static BattleParameter getBattleParameter ()
		{
			return BalanceManager.instance._battleParameter;
		}

		public static SkillTable getSkillTable ()
		{
			return BalanceManager.instance._skillTable;
		}

		public static ItemTable getItemTable ()
		{
			return BalanceManager.instance._itemTable;
		}

		public static TeamParameter getTeamParameter ()
		{
			return BalanceManager.instance._teamParameter;
		}

		public static StageTable getStageTable ()
		{
			return BalanceManager.instance._stageTable;
		}

		public static AchievementTable getAchievementTable ()
		{
			return BalanceManager.instance._achievementTable;
		}
		
		public static DailyRewardTable getDailyRewardTable ()
		{
			return BalanceManager.instance._dailyRewardTable;
		}
		
		public static UnlockTable getUnlockTable()
		{
			return BalanceManager.instance._unlockTable;
		}
		
		
		/// <summary>
		/// Picks the slot by runtime type; data of an unlisted type is ignored silently.
		/// </summary>
		public void registerBalanceData(BalanceData data)
		{
			if (data is VersionInfo) {
				this._version = data as VersionInfo;
			}
			else if (data is MonsterParameter) {
				this._monsterParameter = data as MonsterParameter;
			}
			else if (data is BattleParameter) {
				this._battleParameter = data as BattleParameter;
			}
			else if (data is SkillTable) {
				this._skillTable = data as SkillTable;
			}
			else if (data is ItemTable) {
				this._itemTable = data as ItemTable;
			}
			else if (data is TeamParameter) {
				this._teamParameter = data as TeamParameter;
			}
			else if (data is StageTable) {
				this._stageTable = data as StageTable;
			}
			else if (data is AchievementTable) {
				this._achievementTable = data as AchievementTable;
			}
			else if (data is DailyRewardTable) {
				this._dailyRewardTable = data as DailyRewardTable;
			}
			else if (data is UnlockTable) {
				this._unlockTable = data as UnlockTable;
			}
		}

		private void registerSerializer(BalanceDataSerializer serializer)
		{
			foreach (BalanceDataSerializer ser in this._serializers) {
				if (ser.fileName == serializer.fileName) {
					throw new Exception("serializer register failed.");
				}
			}
			this._serializers.Add(serializer);
		}
		
		private BalanceDataSerializer findSerializer(string fileName)
		{
			foreach (BalanceDataSerializer ser in this._serializers) {
				// File names match case-insensitively here but case-sensitively in
				// registerSerializer.
				if (ser.fileName.ToLower() == fileName.ToLower()) {
					return ser;
				}
			}
			return null;
		}
		

		/// <summary>
		/// Stops at the first unknown file name and returns false; tables loaded before that point
		/// stay registered. Success requires every table, including ones from earlier calls.
		/// </summary>
		public bool load(Dictionary<string, string> dict)
		{
			this._loaded = false;

			foreach (KeyValuePair<string, string> kv in dict) {
				string fileName = kv.Key;
				string content = kv.Value;
				
				BalanceDataSerializer serializer = findSerializer(fileName);
				if (serializer == null) {
					return false;
				}
				
				BalanceData data = serializer.load (content);
				registerBalanceData (data);
			}
			
			if (this._version != null &&
			    this._monsterParameter != null &&
			    this._battleParameter != null &&
			    this._skillTable != null &&
			    this._itemTable != null &&
			    this._teamParameter != null &&
				this._stageTable != null &&
				this._achievementTable != null &&
				this._dailyRewardTable != null &&
				this._unlockTable != null) {
				this._loaded = true;
				return true;
			}
			
			return false;
		}

		
		/// <summary>
		/// Takes a path and matches by the name without its extension. It never sets _loaded, so
		/// isLoaded only becomes true through the dictionary overload.
		/// </summary>
		public bool load (string fileName, string content)
		{
			BalanceDataSerializer serializer = findSerializer(System.IO.Path.GetFileNameWithoutExtension(fileName));
			if (serializer != null)
			{
				BalanceData data = serializer.load (content);
				if (data != null)
				{
					registerBalanceData (data);
					return true;
				}
			}
			return false;
		}
		
		public List<string> getFileNames()
		{
			List<string> names = new List<string>();
			foreach (BalanceDataSerializer serializer in this._serializers) {
				names.Add(serializer.fileName);
			}
			return names;
		}
		
		public string getFileName(Type type)
		{
			foreach (BalanceDataSerializer serializer in this._serializers) {
				if (serializer.dataType == type) {
					return serializer.fileName;
				}
			}
			// Empty when no serializer handles the type.
			return string.Empty;
		}
		
	}
}
