/*
 * Holds the serializable records a battle reads and writes as JSON through LitJson, and the scene
 * component that owns a battle's lifetime. On load, BattleScene reads its BattleSceneParam, fixes
 * the session's tactics on a first entry and records which monsters the player moved in. Reset
 * then builds a fresh BattleWorld and hands it to the replayer or the player. After that the scene
 * handles combatant selection, pause, normal and fast speed, jumps within a replay, and waits
 * measured in battle time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Multiplay;
using Core;
using static Core.Sandbox;

[Serializable]
public class MonsterReward
{
	public int raceType;
	public string uid;

	public static MonsterReward Create (LitJson.JsonData json)
	{
		return new MonsterReward {
			raceType = (int)json["raceType"],
			uid = (string)json["uid"],
		};
	}

	/// <summary>
	/// Keeps the array order of the JSON list; an empty array gives an empty list.
	/// </summary>
	public static List<MonsterReward> CreateList (LitJson.JsonData json)
	{
		List<MonsterReward> ret = new List<MonsterReward> ();
		for (int i = 0; i < json.Count; ++i) {
			ret.Add (Create (json [i]));
		}
		return ret;
	}
}

[Serializable]
public class BattleResultInfo
{
	public int winTeamFlag;			// 이김 팀.
	public int accumTick;			// 걸린 시간.
	
	/// <summary>
	/// Writes the same two keys that Create reads, so the output parses back into an equal record.
	/// </summary>
	public LitJson.JsonData ToJson ()
	{
		LitJson.JsonData json = new LitJson.JsonData ();
		json ["winTeamFlag"] = winTeamFlag;
		json ["accumTick"] = accumTick;
		return json;
	}
	
	public static BattleResultInfo Create (LitJson.JsonData json)
	{
		BattleResultInfo ret = new BattleResultInfo {
			winTeamFlag = (int)json["winTeamFlag"],
			accumTick = (int)json["accumTick"]
		};
		return ret;
	}
}

[Serializable]
public class RaidStartInfo
{
	public int raidType;

	public int totalPoint;			// 원정군의 총 전투력.
	public int totalDamage;			// 원정군의 총 대미지.	
	public int shield1;				// 실드1.
	public int shield2;				// 실드2.
	public int shield3;				// 실드3.
	public int shield4;				// 실드4.
	public int shield5;				// 실드5.
	
	/// <summary>
	/// Maps a zero-based index onto the five shield fields, e.g. 2 returns shield3; any other index
	/// returns 0.
	/// </summary>
	public int GetShield (int idx)
	{
		if (idx == 0)
			return shield1;
		else if (idx == 1)
			return shield2;
		else if (idx == 2)
			return shield3;
		else if (idx == 3)
			return shield4;
		else if (idx == 4)
			return shield5;
		else
			return 0;
	}
	
	public string ToJsonStr ()
	{
		LitJson.JsonData json = new LitJson.JsonData ();
		json ["raidType"] = raidType;
		json ["totalPoint"] = totalPoint;
		json ["totalDamage"] = totalDamage;
		json ["shield1"] = shield1;
		json ["shield2"] = shield2;
		json ["shield3"] = shield3;
		json ["shield4"] = shield4;
		json ["shield5"] = shield5;
		return json.ToJson (false, true);
	}
}

[Serializable]
public class RaidResultInfo
{
	public int winTeamFlag;			// 이김 팀.
	public int accumTick;			// 걸린 시간.
	public int addPoint;			// 추가되는 원정군의 전투력.
	public int addDamage;			// 추가되는 원정군의 총 대미지.
	public int decShield1;			// 감소된 실드1.
	public int decShield2;			// 감소된 실드2.
	public int decShield3;			// 감소된 실드3.
	public int decShield4;			// 감소된 실드4.
	public int decShield5;			// 감소된 실드5.
	
	public static RaidResultInfo Create (LitJson.JsonData json)
	{
		RaidResultInfo ret = new RaidResultInfo {
			winTeamFlag = (int)json["winTeamFlag"],
			accumTick = (int)json["accumTick"],
			addPoint = (int)json["addPoint"],
			addDamage = (int)json["addDamage"],
			decShield1 = (int)json["decShield1"],
			decShield2 = (int)json["decShield2"],
			decShield3 = (int)json["decShield3"],
			decShield4 = (int)json["decShield4"],
			decShield5 = (int)json["decShield5"],
		};
		return ret;
	}
}

[Serializable]
public class ColosseumResultInfo
{
	public int score;			// 점수.
	public int accumTick;		// 걸린 시간.
	public int winTeamFlag;		// 이김 팀.
	
	public static ColosseumResultInfo Create (LitJson.JsonData json)
	{
		ColosseumResultInfo ret = new ColosseumResultInfo {
			score = (int)json["score"],
			accumTick = (int)json["accumTick"],
			winTeamFlag = (int)json["winTeamFlag"],
		};
		return ret;
	}
}

[Serializable]
public class SurvivalResultInfo
{
	public int score;			// 점수.
	public int accumTick;		// 걸린 시간.
	public int winTeamFlag;		// 이김 팀.
	
	public static SurvivalResultInfo Create (LitJson.JsonData json)
	{
		SurvivalResultInfo ret = new SurvivalResultInfo {
			score = (int)json["score"],
			accumTick = (int)json["accumTick"],
			winTeamFlag = (int)json["winTeamFlag"],
		};
		return ret;
	}
}

[Serializable]
public class WorldBossResultInfo
{
	public int score;			// 점수.
	public int accumTick;		// 걸린 시간.
	public int winTeamFlag;		// 이김 팀.
	
	public static WorldBossResultInfo Create (LitJson.JsonData json)
	{
		WorldBossResultInfo ret = new WorldBossResultInfo {
			score = (int)json["score"],
			accumTick = (int)json["accumTick"],
			winTeamFlag = (int)json["winTeamFlag"],
		};
		return ret;
	}
}

[Serializable]
public class CollisionGridInfo
{
	// 에디터에서만 사용하는 데이터. 클라이언트에서는 사용하지 않음.
	public int id; 
	public int x;
	public int y;
	
	public static CollisionGridInfo Create (LitJson.JsonData json)
	{
		CollisionGridInfo ret = new CollisionGridInfo {
			id = (int)json["id"],
			x = (int)json["x"],
			y= (int)json["y"],
		};
		return ret;
	}
}

[Serializable]
public class CollisionMapInfo
{
	public readonly List<CollisionGridInfo> grids = new List<CollisionGridInfo> ();

	/// <summary>
	/// Parses the whole JSON text and reads its "grids" array, adding one CollisionGridInfo per
	/// element in array order.
	/// </summary>
	public static CollisionMapInfo Load (string str)
	{
		LitJson.JsonData jsonData = LitJson.JsonMapper.ToObject (str);
		
		LitJson.JsonData gridListJson = jsonData ["grids"];
		CollisionMapInfo info = new CollisionMapInfo ();
		
		for (int i = 0; i < gridListJson.Count; ++i) {
			info.grids.Add (CollisionGridInfo.Create (gridListJson [i]));
		}
		
		return info;
	}
}

[Serializable]
public class WorldSize
{
	public int gridWidth;
	public int gridHeight;

	public static WorldSize Create (string str)
	{
		LitJson.JsonData json = LitJson.JsonMapper.ToObject (str);
		
		WorldSize info = new WorldSize {
			gridWidth = (int)json["gridWidth"],
			gridHeight = (int)json["gridHeight"],
		};
		
		return info;
	}
}

public class BattleScene : UnifiedSceneBase
{
	public BattleMonsterInfoWidget monsterInfoWidget;

	private static BattleScene _instance = null;
	/// <summary>
	/// Finds the scene's BattleScene once and caches it; stays null while none exists.
	/// </summary>
	public static BattleScene Instance {
		get {
			if (_instance != null) {
				return _instance;
			}
			
			_instance = (BattleScene) FindObjectOfType (typeof(BattleScene));
			return _instance;
		}
	}

	public BattleWorld world { get; private set; }
	public BattleSceneParam param { get; private set; }

	public float timeScale = 1.0f;
	public bool paused { get; set; }

	/// <summary>
	/// Null until a world has been created; otherwise the world's own dictionary.
	/// </summary>
	public Dictionary<String, Combatant> combatants {
		get {
			if (world != null) {
				return world.combatants;
			}
			return null;
		}
	}

	public bool fastMode {
		get {
			// The saved preference only counts when the battle allows fast mode and has fast play.
			// The setter writes LocalSaveData whatever those flags are.
			if (!param.canUseFastMode || !param.hasFastPlay) {
				return false;
			}
			return LocalSaveData.TurnedOnFastPlay;
		}
		set {
			LocalSaveData.TurnedOnFastPlay = value;
		}
	}

	public int accumTick {
		get {
			if (world != null) {
				return world.accumTick;
			}
			return 0;
		}
	}

	public override SceneType SceneType {
		get { return SceneType.Battle; }
	}
	
	protected override void OnPreLoad ()
	{
		this.param = SceneParam.Find<BattleSceneParam> ();
		// Only a battle not yet started picks tactics by its type; types without a case leave
		// teamTactics null and the session's tactics unchanged.
		if (!this.param.isStarted) {
			TeamTacticsInfo teamTactics = null;
			switch(this.param.battleType){
			case BattleType.Adventure:
				teamTactics = Session.Instance.teamInfo.getMainTactics();
				break;
			case BattleType.Colosseum:
				teamTactics = Session.Instance.teamInfo.getTactics(99);
				break;
			case BattleType.Survival:
				teamTactics = Session.Instance.teamInfo.getTactics(50);
				break;
			case BattleType.Raid:
				teamTactics = Session.Instance.teamInfo.getTactics(60);
				break;
			}
			//첫 전투 시작시 이 세션에서의 몬스터 순서를 결정한다.
			if (teamTactics != null) {
				Session.Instance.teamInfo.tactics = teamTactics;
			}
		}

		// Replays and test battles keep their param's redScheme; other battles rebuild the main
		// team from the session.
		if (!this.param.replayMode && this.param.battleType != BattleType.Test && this.param.battleType != BattleType.TestAdventure) {
			BattleReportSceneParams.clear();
			var team = Session.Instance.teamInfo.makeMainTeam(false);
			// Coming back from the Tactics scene, a monster in the new team's tactics but not in
			// the previous redScheme's tactics is recorded as shifted. With old tactics A, B and
			// new A, C, only C is recorded, and BattleTeam uses this to play its barrel entrance.
			if(SceneLoader.Instance.PrevSceneType == SceneType.Tactics && this.param.redScheme != null){
				for(int i=0; i<team.monsters.Count; i++){
					var monsterInfo = team.monsters[i];
					if(team.tactics.find(monsterInfo._id) != null){
						if(this.param.redScheme.tactics.find(monsterInfo._id) == null ){
							this.param.shiftedMonsterUids.Add(monsterInfo._id);
						}
					}
				}
			}
			// Replaced only after the comparison, which needs the previous scheme.
			this.param.redScheme = team;
		}
		
		Reset ();

		BattleSoundTable.Instance.DoNothing();
		
		// Outside replay mode the new world stays inactive until OnPostLoad turns it on.
		if(!this.param.replayMode){
			world.gameObject.SetActive(false);
		}
	}
	
	protected override void OnPostLoad ()
	{
		if(!this.param.replayMode){
			world.gameObject.SetActive(true);
		}
		
		if(world.handler != null)
			world.handler.OnEnterScene();

		GameEventManager.Instance.OnEnterScene (SceneType.Battle);
	}

	protected override void OnCurtainOpenAfter ()
	{
	}

	protected override void OnClose ()
	{
		if (BattleInfoRenderer.Instance != null) {
			BattleInfoRenderer.Instance.Clear();
		}

		if (world != null) {
			world.gameObject.SetActive(false);
		}		
	}

	public void Jump (int tick)
	{
		// world.jump handles the tick in place when it can. When it returns false, going back to
		// an earlier frame, the world is rebuilt from scratch and played forward to the tick.
		// Selection is cleared because its combatant belonged to the destroyed world.
		if (world.jump (tick))
			return;

		// jumping to prev frame.
		selectedCombatant = null;
		world.Destroy ();
		world = new GameObject ("BattleWorld").AddComponent<BattleWorld> ();
		world.transform.parent = transform;
		world.initialize ();
		world.jump (tick);
	}

	public void Reset ()
	{	
		selectedCombatant = null;
		
		// Any previous world is destroyed before the new one is parented under the scene and
		// initialized. In replay mode BattleReplayer.Reset then restarts the replay controls;
		// otherwise BattlePlayer starts from time 0.
		if (world) {
			world.Destroy ();
			world = null;
		}
		
		world = new GameObject ("BattleWorld").AddComponent<BattleWorld> ();
		world.transform.parent = transform;
		world.initialize ();
		if(param.replayMode){
			BattleReplayer.Instance.Reset();
		}
		else{
			BattlePlayer.Instance.Reset (world, 0.0f);
		}
		BattleResourcePool.Instance.reset();
	}

	public void SetTimeScale (float scale)
	{
		// Fans one scale out to the world and the static HUD, projectile and pooled effect timers:
		// 0 from Pause, 1 from normal mode, 1.5 from fast mode.
		this.timeScale = scale;
		this.world.SetTimeScale (scale);
		HUDText.TimeScale = scale;
		HUDTextEx.TimeScale = scale;
		ProjectileEffect.TimeScale = scale;

		PoolingEffect.ChangeTimeScale (scale);
	}

	public Combatant selectedCombatant { get; private set; }

	public void Select (Combatant combatant)
	{
		// Selecting the current combatant does nothing; otherwise the old one is unselected before
		// the new one is selected and shown in the info widget.
		if (combatant == selectedCombatant)
			return;
		
		if (selectedCombatant) {
			selectedCombatant.unselect ();
		}
		
		selectedCombatant = combatant;
		selectedCombatant.Select ();
	
		this.monsterInfoWidget.Show(combatant);
	}

	public void Unselect ()
	{
		// The widget and the camera touch target are reset even when nothing is selected.
		this.monsterInfoWidget.Hide();
		BattleCamera.Instance.ResetTouchingTarget();
		if (!selectedCombatant) {
			return;
		}
		
		selectedCombatant.unselect ();
		selectedCombatant = null;
	}

	void StartBattle ()
	{
		// Checks run in order: an already started world returns, then the event-area check, then
		// the helper confirmation; each one that stops the start returns early.
		if (world.isStarted)
			return;

		if(!param.isStarted && param.battleType == BattleType.Adventure){
			AdventureBattleSceneParam adventureBattleSceneParam = (AdventureBattleSceneParam)this.param;
			// For a first Adventure battle in an event area, the battle is refused with an error
			// when the area is closed or is open with no time left (remainedTime <= 0).
			if (adventureBattleSceneParam.IsEventArea) {
				string message = Localizer.LT("Error_Adventure_EventIsOver");
				StageEventManager.EventAreaReturnParam eventAreaReturnParam = StageEventManager.Instance.IsEventAreaOpened(adventureBattleSceneParam.AreaId);
				if (eventAreaReturnParam.isOpened) {
					if (eventAreaReturnParam.remainedTime <= 0L) {
						NoticeWindow.Show(message, NoticeWindow.NoticeType.Error);
						return;
					}
				}
				else {
					NoticeWindow.Show(message, NoticeWindow.NoticeType.Error);
					return;
				}
			}
		}

		if(param.coopMode == CoopModeType.WithMonsterHelper
			|| param.coopMode == CoopModeType.WithTeamHelper)
		{
			// In a helper coop mode, starting wave 1 without a helper team name asks for
			// confirmation first; the world starts only if the first button is chosen.
			if(!param.isStarted && param.curWave == 1
				&& (param.helperInfo == null || string.IsNullOrEmpty(param.helperInfo.teamName))
			)
			{
				string message = Localizer.LT("code.battlescene.cs.1");
				MessageWindow.Show(message, result =>
				{
					if (result == MessageWindowResultType.First)
					{
						world.StartBattle();
					}
				});
				return;				
			}
		}		
			
		world.StartBattle ();
	}
	
	public void UpdateFastMode ()
	{
		if (fastMode) {
			ChangeToFastMode();
		} else {
			ChangeToNormalMode();
		}
	}
	
	public void Pause ()
	{
		// Repeated calls are ignored. A time scale of 0 freezes the world and its effects, and the
		// camera fades to grayscale.
		if (paused)
			return;

		HUDText.Pause = true;
		HUDTextEx.Pause = true;
		paused = true;
		SetTimeScale (0f);

		BattleCamera.Instance.ToggleGrayscale (true, 1f, 0.6f);
	}
	
	public void ChangeToNormalMode ()
	{
		// Grayscale is only undone when coming out of a pause. Setting fastMode false also writes
		// false to the saved preference.
		if (paused) {
			BattleCamera.Instance.ToggleGrayscale (false, 0.5f);
		}
		
		HUDText.Pause = false;
		HUDTextEx.Pause = false;
		paused = false;
		fastMode = false;
		SetTimeScale (1.0f);
	}
	
	public void ChangeToFastMode ()
	{
		// Same as normal mode, but with fastMode set true and a scale of 1.5.
		if (paused) {
			BattleCamera.Instance.ToggleGrayscale (false, 0.5f);
		}
		HUDText.Pause = false;
		HUDTextEx.Pause = false;
		paused = false;
		fastMode = true;
		SetTimeScale (1.5f);
	}
	
	private void SelectEquipItem ()
	{
		// The param handle is destroyed before each TrainingCenter load; the item and skill
		// variants also preselect a menu.
		param.destroyHandle();
		
		TrainingCenterSceneParams scene = SceneParam.Instance<TrainingCenterSceneParams>();
		scene.MenuType = TrainingCenterMenuType.BlackSmith;
		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}

	private void SelectLearnSkill ()
	{
		param.destroyHandle();
		
		TrainingCenterSceneParams scene = SceneParam.Instance<TrainingCenterSceneParams>();
		scene.MenuType = TrainingCenterMenuType.SkillLearn;
		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}
	
	private void SelectTrainingCenter ()
	{
		param.destroyHandle();
		
		SceneLoader.Instance.Load(SceneType.TrainingCenter);
	}

	public IEnumerator Wait (float delay)
	{
		// Counts Time.deltaTime until it reaches delay divided by the scene timeScale, which is
		// re-read each frame. Delay 3 at scale 1.5 ends after 2 seconds of deltaTime; at scale 0
		// the target is infinite, so the wait never ends while paused.
		float elapsed = 0f;
		while (true) {
			elapsed += Time.deltaTime;
			var factor = 1.0f / timeScale;
			var delayedTime = delay * factor;
			if (elapsed >= delayedTime)
				break;
			yield return null;
		}
	}
}
