/*
 * Runs the battle screen's interface around a BattleWorld. Reset hooks the world's start,
 * wave-clear, clear and defeat callbacks to this component, then prepares the menus, music,
 * ambient sound and an optional camera tour of the enemy team. When the tour ends, or a tap in
 * Update skips it, the prepare menu slides in, warnings are set and lines preview each friendly
 * combatant's first target. OnStart swaps the prepare menu for the game menu, and the other
 * callbacks play effects, music and the continue menu. Most methods read _world, which Reset sets,
 * and the guide coroutines poll _completeGuide so that a tap can end their waits early.
 */
using Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePlayer : MonoBehaviour
{

		private const float EnergyAndTicketUseTime = (float)2f;
		/// <summary>
		/// Cached scene instance, filled lazily by Instance.
		/// </summary>
		private static BattlePlayer _instance;
		public GameObject DefeatMenu;
		public LabelWidget ExitButton;
		public LabelWidget ShowFirstTargetingButton;
		public GameObject BossAppearEffect;
		public GameObject ClearEffect;
		public GameObject VictoryEffect;
		public GameObject DefeatEffect;
		public GameObject StartEffect;
		public BattleGameMenuWidget GameMenu;
		public BattlePrepareMenuWidget PrepareMenu;
		public HelperCallWidget HelperCallWidget;
		public GameObject BtnContinue;
		public GameObject BtnNoContinue;
		public UILabel LabelCurrentCrystal;
		public UILabel LabelContinueCost;
		public UILabel LabelRemainedContinueNum;
		public GameObject UseEnergyHolder;
		public GameObject UseEnergyPrefab;
		public GameObject UseTicketHolder;
		public GameObject UseTicketPrefab;
		public LeaderSkillWidget[] LeaderSkillWidget;
		public BattleTweenController tweenControl;
		public GameObject[] subMenus;
		public GameObject[] subMenusToHideAfter1stWave;
		public UILabel[] LabelBattlePower;
		public GameObject[] hideObjectsWhenRaidBattle;
		public RaidHelperListWidget RaidHelperList;
		public SurvivalMagicAttrInfoWidget SurvivalMagicAttrInfo;
		public GameObject RaidHelperHelpMsg;
		public RaidStateWidget RaidStateWidget;
		public SoundGroup Sounds;
		public LookHelperTeamConfiguration LookHelperTeamConfig;
		public float HelperBarrelEffectDuration = (float)1f;
		public GameObject SkipGuideText;
		/// <summary>
		/// Set only by Reset when it is given a non-null world; a later Reset with null keeps the
		/// previous world and its callbacks. Nearly every method dereferences it, so Reset must
		/// have received a world at least once.
		/// </summary>
		private BattleWorld _world;
		/// <summary>
		/// Becomes true once the enemy guide tour has finished or been skipped. GuideEnemy and
		/// ShowSpecialTag check it on every frame they wait, and it decides whether Reset draws the
		/// targeting lines at once.
		/// </summary>
		private bool _completeGuide;
		/// <summary>
		/// Bumped each time SelectHelper starts a helper-team camera look. Each LookHelperTeam
		/// keeps its own copy and stops touching the camera once a newer look has changed this
		/// value.
		/// </summary>
		private int _lookHelperId;

		public BattlePlayer()
		{
		}

		/// <summary>
		/// Returns the cached instance or searches the scene with FindObjectOfType. When none
		/// exists it returns null and searches again on the next call.
		/// </summary>
		public static BattlePlayer Instance
		{
				get
				{
						if (BattlePlayer._instance != null) {
								return BattlePlayer._instance;
						}
						BattlePlayer._instance = (BattlePlayer)UnityEngine.Object.FindObjectOfType(typeof(BattlePlayer));
						return BattlePlayer._instance;
				}
		}

		/// <summary>
		/// Re-arms the screen for the current wave. The battle param's isStarted flag separates the
		/// first preparation from a restart between waves. guideDelay is used only when the enemy
		/// guide tour runs.
		/// </summary>
		public void Reset(BattleWorld world, float guideDelay = 0f)
		{
				BattleScene.Instance.Unselect();
				// The exit button shows only while the battle has not started.
				this.ExitButton.gameObject.SetActive(!BattleScene.Instance.param.isStarted);
				if (world != null) {
						this._world = world;
						this._world.OnStart = new BattleWorld.DelegateStart(this.OnStart);
						this._world.OnClearWave = new BattleWorld.DelegateCompleteWave(this.OnClearWave);
						this._world.OnClear = new BattleWorld.DelegateClear(this.OnClear);
						this._world.OnDefeat = new BattleWorld.DelegateDefeat(this.OnDefeat);
				}
				this.VictoryEffect.SetActive(false);
				this.ClearEffect.SetActive(false);
				this.DefeatEffect.SetActive(false);
				this.DefeatMenu.SetActive(false);
				this.BossAppearEffect.SetActive(false);
				if (BattleScene.Instance.param.battleType == BattleType.Raid) {
						this.RaidStateWidget.Show();
						Array.ForEach<GameObject>(this.hideObjectsWhenRaidBattle, (GameObject val) =>
						{
								val.SetActive(false);
						}
						);
				}
				// A raid that has already started only reopens the prepare menu, hides every sub
				// menu and refreshes the leader and power labels. It skips music, helper info and
				// the guide, and leaves _completeGuide at its previous value.
				if (BattleScene.Instance.param.isStarted && BattleScene.Instance.param.battleType == BattleType.Raid) {
						this.PrepareMenu.Init();
						this.tweenControl.gameMenu.SetActiveTargets(false);
						this.tweenControl.prepareMenu.SetActiveTargets(true);
						this.tweenControl.prepareMenu.Forward(true, null);
						Array.ForEach<GameObject>(this.subMenus, (GameObject val) =>
						{
								val.SetActive(false);
						}
						);
						this.InvalidateLeaderSkillInfo();
						this.InvalidateBattlePower();
				} else {
						this.PrepareMenu.Init();
						this.tweenControl.gameMenu.SetActiveTargets(false);
						this.tweenControl.prepareMenu.SetActiveTargets(true);
						this.tweenControl.prepareMenu.Forward(true, null);
						this.SetHelperInfo();
						this.SetEnergyInfo();
						this.SetWaveInfo();
						// After the first wave, the sub menus listed for that case stay hidden.
						if (BattleScene.Instance.param.isStarted) {
								Array.ForEach<GameObject>(this.subMenusToHideAfter1stWave, (GameObject val) =>
								{
										val.SetActive(false);
								}
								);
						}
						SoundPlayer.Instance.PlayMusic(this.Sounds.PrepareMusic, true, (float)0f);
						switch (BattleScene.Instance.param.stageType) {
						case BattleStageType.Desert:
								SoundPlayer.Instance.PlayAmbient("Sound/Amb/Map_desert");
								break;
						case BattleStageType.Forest:
								SoundPlayer.Instance.PlayAmbient("Sound/Amb/Map_forest");
								break;
						case BattleStageType.IceLand:
								SoundPlayer.Instance.PlayAmbient("Sound/Amb/Map_ice");
								break;
						case BattleStageType.Volcano:
								SoundPlayer.Instance.PlayAmbient("Sound/Amb/Map_lava");
								break;
						case BattleStageType.SpecialDungeon:
								SoundPlayer.Instance.PlayAmbient("Sound/Amb/Map_dungeon");
								break;
						}
						this.InvalidateLeaderSkillInfo();
						this.InvalidateBattlePower();
						// Raids always skip the enemy tour.
						if (BattleScene.Instance.param.battleType == BattleType.Raid) {
								BattleScene.Instance.param.skipGuideEnemy = true;
						}
						// The skip hint is visible and faded in only while the tour is still
						// pending; Update acts only while this object is active.
						this._completeGuide = BattleScene.Instance.param.skipGuideEnemy;
						this.SkipGuideText.SetActive(!this._completeGuide);
						if (!this._completeGuide) {
								TweenAlpha.Begin(this.SkipGuideText, 0.5f, 1f, 0f, -1f);
						}
						// The tour runs once per battle param. skipGuideEnemy is set before the
						// coroutine starts, so every later Reset takes the else branch. Touching
						// combatants stays off until the tour ends or is skipped.
						if (!BattleScene.Instance.param.skipGuideEnemy) {
								BattleCamera.Instance.EnableTouchCombatant = false;
								BattleScene.Instance.param.skipGuideEnemy = true;
								this.tweenControl.prepareMenu.SetActiveTargets(false);
								base.StartCoroutine(this.GuideEnemy(guideDelay));
						} else {
								BattleCamera.Instance.EnableTouchCombatant = true;
								BattleCamera.Instance.EnableCinematicRotate = false;
								BattleCamera.Instance.EnableCinematicWobble = false;
								BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.Manual;
								base.StartCoroutine(this.ShowSpecialTag(1));
								this.SetWarning();
								GameEventManager.Instance.CheckAndRun();
						}
						BattleCamera.Instance.LoadCameraModeConfig();
						// The survival magic attribute panel shows only when a
						// SurvivalBattleSceneParam instance is available.
						if (BattleScene.Instance.param.battleType == BattleType.Survival) {
								SurvivalBattleSceneParam param = SceneParam.Instance<SurvivalBattleSceneParam>();
								if (param != null) {
										this.SurvivalMagicAttrInfo.Show(param.MagicAttrType);
								}
						}
				}
				// When the tour is still pending, the lines are drawn later by GuideEnemy or by
				// the skip in Update.
				this.InvalidateShowFirstTargetingLineButton();
				if (this._completeGuide) {
						this.ShowFirstTargetingLines();
				}
		}

		/// <summary>
		/// The label names the action the button will take, so it reads "OFF" while the lines are
		/// enabled.
		/// </summary>
		private void InvalidateShowFirstTargetingLineButton()
		{
				this.ShowFirstTargetingButton.Set(LocalSaveData.ShowFirstTargetingLine ? "OFF" : "ON");
		}

		/// <summary>
		/// Flips and stores the saved setting. Turning it on redraws the lines, and turning it off
		/// clears the renderer.
		/// </summary>
		private void ToggleShowFirstTargetingLine()
		{
				bool showFirstTargetingLine = LocalSaveData.ShowFirstTargetingLine;
				showFirstTargetingLine = !showFirstTargetingLine;
				LocalSaveData.ShowFirstTargetingLine = showFirstTargetingLine;
				this.InvalidateShowFirstTargetingLineButton();
				if (showFirstTargetingLine) {
						this.ShowFirstTargetingLines();
				} else {
						BattleInfoRenderer.Instance.Clear();
				}
		}

		/// <summary>
		/// Builds the living friendly team (own tactics members, then helpers) and the living enemy
		/// team, then asks Sandbox.getTargetingInfo for a map from attacker uid to target uid. It
		/// draws one line for each pair whose two combatants exist in _world. It returns without
		/// clearing old lines when the setting is off, no param is found or no friendly tactics
		/// resolve.
		/// </summary>
		private void ShowFirstTargetingLines()
		{
				int o;
				Combatant fromCombatant;
				Combatant toCombatant;
				if (!LocalSaveData.ShowFirstTargetingLine) {
						return;
				}
				BattleSceneParam battleSceneParam = SceneParam.Find<BattleSceneParam>();
				if (battleSceneParam == null) {
						return;
				}
				MonsterTeamInfo friendTeam = new MonsterTeamInfo();
				friendTeam.tactics = new TeamTacticsInfo();
				TeamTacticsInfo friendTactics = null;
				// After the start, tactics come from the live world's team 0. Before it, they come
				// from a session tactics slot chosen by battle type. Any other battle type leaves
				// this null, so nothing is drawn.
				if (battleSceneParam.isStarted) {
						friendTactics = battleSceneParam.worldProxy.getTeam(0).getTeamInfo().tactics;
				} else if (battleSceneParam.battleType == BattleType.Adventure) {
						friendTactics = Session.Instance.teamInfo.getTactics(Session.Instance.teamInfo.mainTacticsUid);
				} else if (battleSceneParam.battleType == BattleType.Colosseum) {
						friendTactics = Session.Instance.teamInfo.getTactics(99);
				} else if (battleSceneParam.battleType == BattleType.Survival) {
						friendTactics = Session.Instance.teamInfo.getTactics(50);
				} else if (battleSceneParam.battleType == BattleType.Raid) {
						friendTactics = Session.Instance.teamInfo.getTactics(60);
				}
				if (friendTactics == null) {
						return;
				}
				// Members not found in the session, or already dead, are left out. The tactics
				// list and the monster list are appended in step so that their entries stay
				// paired.
				using(List<MonsterTacticsInfo>.Enumerator enumerator = friendTactics.personal.GetEnumerator()) {
						while (enumerator.MoveNext()) {
								MonsterTacticsInfo monsterTactics = enumerator.Current;
								MonsterInfo monster = Session.Instance.teamInfo.findMonster(monsterTactics.monsterUid);
								if (monster == null) {
								} else {
										if (BattleSceneParam.isDead(monster._id)) {
												continue;
										}
										friendTeam.tactics.personal.Add(monsterTactics);
										friendTeam.monsters.Add(Session.Instance.teamInfo.findMonster(monsterTactics.monsterUid));
								}
						}
				}
				// Helpers are appended after the player's own monsters, with the same death check.
				using(List<MonsterHelperInfo>.Enumerator enumerator2 = battleSceneParam.monsterHelperList.GetEnumerator()) {
						while (enumerator2.MoveNext()) {
								MonsterHelperInfo monsterHelper = enumerator2.Current;
								MonsterInfo monster2 = monsterHelper.MonsterInfo;
								if (monster2 == null) {
								} else {
										if (BattleSceneParam.isDead(monster2._id)) {
												continue;
										}
										friendTeam.tactics.personal.Add(monsterHelper.Tactics);
										friendTeam.monsters.Add(monsterHelper.MonsterInfo);
								}
						}
				}
				// The last team proxy with teamFlag 1 is used. If there is none, the enemy team
				// stays empty.
				Sandbox.TeamProxy enemyTeamBattle = BattleScene.Instance.world.teamProxies.FindLast((Sandbox.TeamProxy t) => (t.teamFlag == 1));
				MonsterTeamInfo enemyTeam = new MonsterTeamInfo();
				enemyTeam.tactics = new TeamTacticsInfo();
				if (enemyTeamBattle != null) {
						using(List<MonsterTacticsInfo>.Enumerator enumerator3 = enemyTeamBattle.getTeamInfo().tactics.personal.GetEnumerator()) {
								while (enumerator3.MoveNext()) {
										MonsterTacticsInfo monsterTactics2 = enumerator3.Current;
										MonsterInfo monster3 = enemyTeamBattle.getTeamInfo().findMonster(monsterTactics2.monsterUid);
										if (monster3 == null) {
										} else {
												if (BattleSceneParam.isDead(monster3._id)) {
														continue;
												}
												enemyTeam.tactics.personal.Add(monsterTactics2);
												enemyTeam.monsters.Add(enemyTeamBattle.getTeamInfo().findMonster(monsterTactics2.monsterUid));
										}
								}
						}
				}
				Dictionary<string, string> targetPairs = Sandbox.getTargetingInfo((int)battleSceneParam.battleType, battleSceneParam.seed, 40, 16, 7, friendTeam, enemyTeam);
				// The renderer is cleared as soon as targeting info has been requested, so a null
				// result leaves no lines at all.
				BattleInfoRenderer.Instance.Clear();
				if (targetPairs == null) {
						return;
				}
				using(Dictionary<string, string>.KeyCollection.Enumerator enumerator4 = targetPairs.Keys.GetEnumerator()) {
						while (enumerator4.MoveNext()) {
								string monsterUid = enumerator4.Current;
								fromCombatant = this._world.FindCombatantByUid(monsterUid);
								toCombatant = this._world.FindCombatantByUid(targetPairs[monsterUid]);
								if (fromCombatant == null || toCombatant == null) {
								} else {
										MonsterTacticsInfo tactic = null;
										// Non-helpers look up their tactics in the friendly
										// tactics. A helper without helper info has its pair
										// skipped.
										if (!fromCombatant.isHelper) {
												tactic = friendTactics.find(monsterUid);
										} else {
												MonsterHelperInfo monsterHelperInfo = battleSceneParam.getMonsterHelperInfo(monsterUid);
												if (monsterHelperInfo == null) {
														continue;
												}
												tactic = monsterHelperInfo.Tactics;
										}
										// attackPriorityStep picks the line style o and the extra
										// duration w: steps 0–1 give 3 and 0 s, step 2 gives 4 and
										// 0.5 s, steps 3–4 give 5 and 1 s. Any other value keeps
										// the defaults 3 and 0.
										o = 3;
										float w = 0f;
										switch (tactic.attackPriorityStep) {
										case 0:
										case 1:
												o = 3;
												w = 0f;
												break;
										case 2:
												o = 4;
												w = 0.5f;
												break;
										case 3:
										case 4:
												o = 5;
												w = 1f;
												break;
										}
										// Adds up to 0.05 s of random spread. For example, step 3
										// yields 0.5 + 0.00–0.05 + 1 = 1.50–1.55 s.
										float duration = 0.5f + UnityEngine.Random.value * 0.05f + w;
										BattleInfoRenderer.Instance.CreateTargetingLine(fromCombatant, toCombatant, o, duration);
								}
						}
				}
		}

		/// <summary>
		/// Each team's teamFlag indexes LeaderSkillWidget, so the array needs an entry for every
		/// flag present. Each team's leader, if any, gets the Leader tag.
		/// </summary>
		private void InvalidateLeaderSkillInfo()
		{
				for (int i = 0; i < this._world.battleTeams.Count; i++) {
						BattleTeam team = this._world.battleTeams[i];
						this.LeaderSkillWidget[team.proxy.teamFlag].Set(team);
						Combatant combatant = team.getLeader();
						if (combatant != null) {
								combatant.combatantHud.ShowSpecialTag(CombatantHud.SpecialTagType.Leader);
						}
				}
		}

		private void InvalidateBattlePower()
		{
				// Team 0 and team 1 are queried with different second arguments, passed through as
				// they stand.
				this.LabelBattlePower[0].text = this._world.getBattlePower(0, false).ToString();
				this.LabelBattlePower[1].text = this._world.getBattlePower(1, true).ToString();
		}

		/// <summary>
		/// Called by the world when the fight begins, through the delegate wired in Reset.
		/// </summary>
		private void OnStart()
		{
				BattleInfoRenderer.Instance.Clear();
				// The boss alert plays only before the start of a boss stage's last wave.
				if (!BattleScene.Instance.param.isStarted && BattleScene.Instance.param.isBossStage && BattleScene.Instance.param.curWave == BattleScene.Instance.param.maxWave) {
						SoundPlayer.Instance.PlaySfx(this.Sounds.BossAlert, false, 0, (float)0f);
						this.BossAppearEffect.SetActive(true);
				}
				// Hides the special tags on every combatant that has a HUD, then hands the camera
				// back to its automatic cinematic mode.
				base.StopCoroutine("ShowSpecialTag");
				foreach(Combatant monster in  this._world.combatants.Values) {
						if (!(monster.combatantHud != null)) {
						} else {
								monster.combatantHud.HideSpecialTag(false);
						}
				}
				BattleCamera.Instance.EnableCinematicRotate = true;
				BattleCamera.Instance.EnableCinematicWobble = true;
				BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.None;
				BattleCamera.Instance.Filter = null;
				SoundPlayer.Instance.StopAmbient();
				// Input stays blocked until the prepare menu's reverse tween finishes. Its
				// callback then shows the game menu and unblocks.
				UIBlocker.Block();
				this.tweenControl.prepareMenu.Reverse(true, delegate {
						this.tweenControl.prepareMenu.SetActiveTargets(false);
						this.PrepareMenu.OnHidden();
						this.GameMenu.InvalidateFastModeState();
						this.tweenControl.gameMenu.SetActiveTargets(true);
						this.tweenControl.gameMenu.Forward(true, null);
						UIBlocker.Unblock();
						return;
				});
				base.StartCoroutine(UIUtil.Hide(this.ExitButton.gameObject, (float)-600f, 1.5f, null));
				this.PrepareMenu.HideWarning();
				this.RaidHelperHelpMsg.SetActive(false);
				// The ready, fight and incoming sounds play on every wave except a boss stage's
				// last. The fight and incoming sounds are delayed by 1.5 s.
				if (!BattleScene.Instance.param.isBossStage || BattleScene.Instance.param.curWave != BattleScene.Instance.param.maxWave) {
						this.StartEffect.SetActive(true);
						SoundPlayer.Instance.PlaySfx(this.Sounds.Ready[UnityEngine.Random.Range(0, this.Sounds.Ready.Length)], false, 0, (float)0f);
						SoundPlayer.Instance.PlaySfx(this.Sounds.Fight[UnityEngine.Random.Range(0, this.Sounds.Fight.Length)], false, 0, 1.5f);
						SoundPlayer.Instance.PlaySfx(this.Sounds.Incoming, false, 0, 1.5f);
				}
				// The prepare music fades out and PlayMusic picks the battle track.
				SoundPlayer.Instance.FadeOutMusic(0.5f);
				this.PlayMusic();
		}

		private void OnContinue()
		{
		}

		/// <summary>
		/// In survival, the wave clear goes to the survival HUD when one exists. Other modes show
		/// the victory effect.
		/// </summary>
		private void OnClearWave()
		{
				if (BattleScene.Instance.param.battleType == BattleType.Survival) {
						if ((!(BattleHud_Survival.Instance != null))) {
						} else {
								BattleHud_Survival.Instance.OnClearWave();
						}
				} else {
						this.VictoryEffect.SetActive(true);
				}
		}

		private void OnClear()
		{
				this.ClearEffect.SetActive(true);
				SoundPlayer.Instance.PlaySfx(this.Sounds.Clear[UnityEngine.Random.Range(0, this.Sounds.Clear.Length)], false, 0, (float)0f);
				SoundPlayer.Instance.PlayMusic(this.Sounds.ClearMusic, false, (float)0f);
		}

		/// <summary>
		/// Defeat music and the grayscale fade always play. The defeat menu and its crystal labels
		/// appear only when the battle can be continued.
		/// </summary>
		private void OnDefeat()
		{
				SoundPlayer.Instance.PlayMusic(this.Sounds.DefeatMusic, false, (float)0f);
				if (BattleScene.Instance.param.isContinuable) {
						this.tweenControl.gameMenu.Reverse(true, delegate {
								this.tweenControl.gameMenu.SetActiveTargets(false);
								return;
						});
						this.DefeatEffect.SetActive(true);
						this.DefeatMenu.SetActive(true);
						this.LabelCurrentCrystal.text = string.Format("{0}", Session.Instance.teamInfo.crystal);
						this.LabelContinueCost.text = string.Format("-{0}", BattleScene.Instance.param.continueReqCrystal);
						// The continue button appears only in adventure battles with continues
						// left. For example, with a maximum of 3 and ContinuedNum 1 the label
						// shows 2 of 3. With ContinuedNum 3 the result is 0, so only the
						// no-continue button shows.
						AdventureBattleSceneParam adventureBattleSceneParam = SceneParam.Find<AdventureBattleSceneParam>();
						if (adventureBattleSceneParam != null) {
								int maxContinueCount = BalanceManager.getBattleParameter().maxContinueNum;
								int continueRemains = maxContinueCount - adventureBattleSceneParam.ContinuedNum;
								if (continueRemains > 0) {
										this.BtnContinue.SetActive(true);
										this.BtnNoContinue.SetActive(false);
										this.LabelRemainedContinueNum.text = string.Format(Localizer.LT("code.battleplayer.cs.4"), continueRemains, maxContinueCount);
								} else {
										this.BtnContinue.SetActive(false);
										this.BtnNoContinue.SetActive(true);
								}
						} else {
								this.BtnContinue.SetActive(false);
								this.BtnNoContinue.SetActive(true);
						}
				}
				BattleCamera.Instance.ToggleGrayscale(true, (float)1f, (float)1f);
		}

		public void OnPause()
		{
		}

		public void OnResume()
		{
		}

		/// <summary>
		/// Waits one frame, plus the optional delay. It then points the cinematic camera at
		/// teamFlag 1 combatants, holds for 0.2 s and tags them one by one, then returns the camera
		/// to manual and reopens the prepare menu. Each wait ends early once _completeGuide is set,
		/// but the remaining steps still run.
		/// </summary>
		private IEnumerator GuideEnemy(float delay)
		{
				yield return null;
				if (delay > 0) {
						yield return new WaitForSeconds(delay);
				}
				BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.Cinematic;
				BattleCamera.Instance.Filter = delegate(Combatant val) {
						if (val.teamFlag != 1) {
								return false;
						}
						return true;
				}
				;
				float elapsedTime = (float)0f;
				while (elapsedTime < 0.2f && !this._completeGuide) {
						elapsedTime += Time.deltaTime;
						yield return null;
				}
				if (!this._completeGuide) {
						yield return base.StartCoroutine(this.ShowSpecialTag(1));
				}
				// Camera interpolation is slowed to 0.3 while the camera moves back, and restored
				// to 1 after the final 1.5 s wait.
				BattleCamera.Instance.InterpolationRatio = 0.3f;
				BattleCamera.Instance.Filter = null;
				BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.Manual;
				if (!this._completeGuide) {
						// Random.Range(0, 100) yields 0–99, so the condition holds for 51 of the
						// 100 values.
						if (UnityEngine.Random.Range(0, 100) <= 50) {
								int idx = UnityEngine.Random.Range(0, this.Sounds.ReadyForBattle.Length);
								SoundPlayer.Instance.PlaySfx(this.Sounds.ReadyForBattle[idx], false, 1, (float)0f);
						}
						UISoundPack.Instance.PlaySound(UISoundType.ChangeCamera, false, 0, (float)0f);
						yield return new WaitForSeconds(1f);
				}
				this.tweenControl.prepareMenu.SetActiveTargets(true);
				this.tweenControl.prepareMenu.Forward(true, null);
				this.SetWarning();
				GameEventManager.Instance.CheckAndRun();
				// If the tour ran to its end, this marks it complete, re-enables touch, fades the
				// hint and draws the lines. After a skip, Update has already done these steps.
				if (!this._completeGuide) {
						this._completeGuide = true;
						BattleCamera.Instance.EnableTouchCombatant = true;
						TweenAlpha.Begin(this.SkipGuideText, 0.5f, 0f, 1f, -1f);
						this.ShowFirstTargetingLines();
				}
				yield return new WaitForSeconds(1.5f);
				BattleCamera.Instance.InterpolationRatio = 1f;
		}

		/// <summary>
		/// Collects the bosses and the taunt-type combatants of one team, and tags each one with
		/// Boss before Taunt before Strong. While the tour runs, each tagged combatant plays its
		/// win pose, a sound and a voice for up to 0.5 s. A final pause of 1 s follows, or 1.5 s
		/// when nothing was tagged.
		/// </summary>
		private IEnumerator ShowSpecialTag(int teamFlag)
		{
				int i;
				List<Combatant> strongMonsters = new List<Combatant>();
				List<Combatant> bossMonsters = new List<Combatant>();
				List<Combatant> tauntMonsters = new List<Combatant>();
				for (int j = 0; j < this._world.battleTeams.Count; j++) {
						BattleTeam team = this._world.battleTeams[j];
						if (team.proxy.teamFlag != teamFlag) {
								continue;
						}
						Combatant boss = team.getBoss();
						if (boss != null) {
								bossMonsters.Add(boss);
						}
						foreach(Combatant combatant in  team.combatants) {
								if (combatant.didDead) {
								} else {
										MonsterInfo monster = combatant.monsterInfo;
										List<SkillSlotInfo> defaultSkillList = monster.getDefaultSkillList();
												foreach(SkillSlotInfo skill in  defaultSkillList) {
														SkillInfo skillInfo = BalanceManager.getSkillTable().getInfo(skill.skillType);
														// A living combatant counts as taunt when any of its
														// default skills has mark bit 512, 1024 or 2048 set.
														if ((skillInfo.header.skillMarkType & 512) != 0 || (skillInfo.header.skillMarkType & 1024) != 0 || (skillInfo.header.skillMarkType & 2048) != 0) {
																tauntMonsters.Add(combatant);
														}
												}
								}
						}
				}
				// Bosses are queued before taunt combatants, so the tour visits bosses first.
				i = 0;
				while (i < bossMonsters.Count) {
						strongMonsters.Add(bossMonsters[i]);
						i++;
				}
				i = 0;
				while (i < tauntMonsters.Count) {
						strongMonsters.Add(tauntMonsters[i]);
						i++;
				}
				i = 0;
				while (i < strongMonsters.Count) {
						Combatant monster = strongMonsters[i];
						bool isBoss = false;
										foreach(Combatant boss2 in  bossMonsters) {
												if (boss2 == monster) {
														isBoss = true;
												}
										}
						bool isTaunt = false;
										foreach(Combatant taunt in  tauntMonsters) {
												if (taunt == monster) {
														isTaunt = true;
												}
										}
						if (isBoss) {
								monster.combatantHud.ShowSpecialTag(CombatantHud.SpecialTagType.Boss);
						} else if (isTaunt) {
								monster.combatantHud.ShowSpecialTag(CombatantHud.SpecialTagType.Taunt);
						} else {
								monster.combatantHud.ShowSpecialTag(CombatantHud.SpecialTagType.Strong);
						}
						if (!this._completeGuide) {
								monster.appearance.ChangeAnimationState(AnimationStateType.Win, true);
								SoundPlayer.Instance.PlaySfx(this.Sounds.Guide, monster.audio, (float)0f);
								BattleSoundTable.Instance.PlayRandomVoice(monster.monsterInfo.raceType, monster.audio);
								float elapsed = (float)0f;
								while (elapsed < 0.5f && !this._completeGuide) {
										elapsed += Time.deltaTime;
										yield return null;
								}
								// The return to idle runs as a separate coroutine and is not
								// awaited.
								base.StartCoroutine(monster.appearance.TransitionToIdle());
						}
						i++;
				}
				if (!this._completeGuide) {
						float delay = (float)0f;
						if (strongMonsters.Count == 0) {
								delay += 0.5f;
						}
						delay += 1f;
						float elapsed2 = (float)0f;
						while (elapsed2 < delay && !this._completeGuide) {
								elapsed2 += Time.deltaTime;
								yield return null;
						}
				}
		}

		/// <summary>
		/// Works only before the start and only in raid coop mode. The prepare menu, exit button
		/// and HUD are hidden while the helper widget is open. On close they return, the callback
		/// gets the helper list or null, and the lines are redrawn.
		/// </summary>
		public void SelectRaidHelper(CallRaidHelperCallback callback, DelegateHelperFilter filter)
		{
				if (BattleScene.Instance.param.isStarted) {
						NoticeWindow.Show(Localizer.LT("code.battleplayer.cs.2"), NoticeWindow.NoticeType.Error);
						return;
				}
				CoopModeType coopMode = BattleScene.Instance.param.coopMode;
				if (coopMode != CoopModeType.WithRaidHelper) {
						return;
				}
				this.tweenControl.prepareMenu.SetActiveTargets(false);
				this.ExitButton.gameObject.SetActive(false);
				HUDRoot.Instance.SetActive(false);
				this.HelperCallWidget.gameObject.SetActive(true);
				this.HelperCallWidget.Init(BattleHelperType.Raid, delegate(HelperCallWidget.CallbackResult result) {
						this.tweenControl.prepareMenu.SetActiveTargets(true);
						this.ExitButton.gameObject.SetActive(true);
						HUDRoot.Instance.SetActive(true);
						BattleInfoRenderer.Instance.Clear();
						if (result != null) {
								callback(result.MonsterHelperList);
						} else {
								callback(null);
						}
						this.ShowFirstTargetingLines();
						return;
				}, filter);
		}

		/// <summary>
		/// Maps the coop mode to a helper type; Monster is the default and raid mode returns here.
		/// A result is stored in the scene param and marked new, then the world is reloaded. If any
		/// team helpers came back, the camera looks at them.
		/// </summary>
		private void SelectHelper()
		{
				if (BattleScene.Instance.param.isStarted) {
						NoticeWindow.Show(Localizer.LT("code.battleplayer.cs.2"), NoticeWindow.NoticeType.Error);
						return;
				}
				BattleHelperType helperType = BattleHelperType.Monster;
				switch (BattleScene.Instance.param.coopMode) {
				case CoopModeType.WithMonsterHelper:
						helperType = BattleHelperType.Monster;
						break;
				case CoopModeType.WithTeamHelper:
						helperType = BattleHelperType.Team;
						break;
				case CoopModeType.WithRaidHelper:
						return;
				}
				this.tweenControl.prepareMenu.SetActiveTargets(false);
				this.ExitButton.gameObject.SetActive(false);
				HUDRoot.Instance.SetActive(false);
				this.HelperCallWidget.gameObject.SetActive(true);
				this.HelperCallWidget.Init(helperType, delegate(HelperCallWidget.CallbackResult result) {
						this.tweenControl.prepareMenu.SetActiveTargets(true);
						this.ExitButton.gameObject.SetActive(true);
						HUDRoot.Instance.SetActive(true);
						BattleInfoRenderer.Instance.Clear();
						if (result != null) {
								BattleSceneParam param = SceneParam.Find<BattleSceneParam>();
								param.helperInfo = result.HelperInfo;
								param.helperInfo.isNew = true;
								param.monsterHelperList = result.MonsterHelperList;
								param.teamHelperList = result.TeamHelperList;
								this.SetHelperInfo();
								BattleScene.Instance.world.reloadWorld();
								if (param.teamHelperList.Count > 0) {
										// The prefix increment stores the new id before it is
										// passed, so any earlier look sees a mismatch.
										base.StartCoroutine(this.LookHelperTeam(param.helperInfo.teamName, ++this._lookHelperId));
								}
								this.InvalidateBattlePower();
						}
						this.ShowFirstTargetingLines();
						return;
				}, null);
		}

		/// <summary>
		/// Zooms the cinematic camera onto combatants whose monster has the given team name. After
		/// HoldDuration the camera returns to manual, and after BackDuration the interpolation is
		/// restored. Each stage is abandoned if a newer look has started.
		/// </summary>
		private IEnumerator LookHelperTeam(string teamName, int lookHelperId)
		{
				BattleCamera.Instance.InterpolationRatio = this.LookHelperTeamConfig.InterpolationRatio;
				BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.Cinematic;
				BattleCamera.Instance.CinematicCameraDistRatio = this.LookHelperTeamConfig.CameraDistRatio;
				BattleCamera.Instance.CinematicCameraHeightRatio = this.LookHelperTeamConfig.CameraHeightRatio;
				BattleCamera.Instance.Filter = delegate(Combatant val) {
						if (val.monsterInfo.teamName != teamName) {
								return false;
						}
						return true;
				}
				;
				yield return new WaitForSeconds(this.LookHelperTeamConfig.HoldDuration);
				if (lookHelperId != this._lookHelperId) {
						yield break;
				}
				BattleCamera.Instance.CinematicCameraDistRatio = 1f;
				BattleCamera.Instance.CinematicCameraHeightRatio = 1f;
				BattleCamera.Instance.Filter = null;
				BattleCamera.Instance.OverrideMode = BattleCamera.CameraModeType.Manual;
				yield return new WaitForSeconds(this.LookHelperTeamConfig.BackDuration);
				if (lookHelperId != this._lookHelperId) {
						yield break;
				}
				BattleCamera.Instance.InterpolationRatio = 1f;
		}

		/// <summary>
		/// Marks the warning currently shown as seen so that it is skipped later. Mid-battle it
		/// opens member shifting. Otherwise it destroys the battle param's handle and picks the
		/// edit mode by battle type. The shifted-member list is cleared before the tactics scene
		/// loads.
		/// </summary>
		public void EditTactics()
		{
				switch (this.PrepareMenu.CurWarningType) {
				case BattlePrepareMenuWidget.WarningType.AddMoreMonsterOnTactics:
						BattleScene.Instance.param.skipAddMoreMonsterOnTacticsWarning = true;
						break;
				case BattlePrepareMenuWidget.WarningType.ChangeTactics:
						BattleScene.Instance.param.skipChangeTacticsWarning = true;
						break;
				}
				TacticsSceneParam param = SceneParam.Instance<TacticsSceneParam>();
				if (BattleScene.Instance.param.isStarted) {
						param.EditMode = TacticsEditModeType.ShiftMember;
				} else {
						BattleScene.Instance.param.destroyHandle();
						switch (BattleScene.Instance.param.battleType) {
						case BattleType.Colosseum:
								param.EditMode = TacticsEditModeType.Colosseum;
								break;
						case BattleType.Survival:
								param.EditMode = TacticsEditModeType.Survival;
								break;
						case BattleType.Raid:
								param.EditMode = TacticsEditModeType.Raid;
								break;
						default:
								param.EditMode = TacticsEditModeType.Main;
								break;
						}
				}
				BattleScene.Instance.param.shiftedMonsterUids.Clear();
				SceneLoader.Instance.Load(SceneType.Tactics, (SceneLoader.ScenePreloadCallback)null);
		}

		private void SetHelperInfo()
		{
				BattleSceneParam param = BattleScene.Instance.param;
				MonsterInfo helperMonster = null;
				// Uses the first monster helper, or else the first monster of the first team
				// helper. The latter needs that team's monster list to be non-empty. With neither,
				// the helper info is cleared.
				if (param.monsterHelperList.Count > 0) {
						helperMonster = param.monsterHelperList[0].MonsterInfo;
				} else if (param.teamHelperList.Count > 0) {
						helperMonster = param.teamHelperList[0].monsters[0];
				}
				if (helperMonster != null) {
						this.PrepareMenu.SetHelperInfo(param.helperInfo, helperMonster);
				} else {
						this.PrepareMenu.SetHelperInfo(null, null);
				}
		}

		private void SetEnergyInfo()
		{
				this.PrepareMenu.InvalidateEnergyInfo();
		}

		private void SetWaveInfo()
		{
				this.PrepareMenu.InvalidateWaveInfo();
		}

		/// <summary>
		/// Picks the tactics and the member cap by battle type; survival and raid caps come from
		/// the stage table. Before the start on wave 1, fewer members than the cap shows
		/// AddMoreMonsterOnTactics. For example, 3 members against a cap of 5 shows it.
		/// </summary>
		private void SetWarning()
		{
				TeamTacticsInfo tactics = null;
				int maxMonNum = BalanceManager.getTeamParameter().maxNumMonstersInTactics;
				switch (BattleScene.Instance.param.battleType) {
				case BattleType.Colosseum:
						tactics = Session.Instance.teamInfo.getTactics(99);
						break;
				case BattleType.Survival:
						tactics = Session.Instance.teamInfo.getTactics(50);
						maxMonNum = BalanceManager.getStageTable().survivalInfo.maxNumMonstersInTactics;
						break;
				case BattleType.Raid:
						tactics = Session.Instance.teamInfo.getTactics(60);
						maxMonNum = BalanceManager.getStageTable().raidCommonInfo.maxNumMonstersInTactics;
						break;
				case BattleType.Adventure:
						if (!BattleScene.Instance.param.isStarted) {
								tactics = Session.Instance.teamInfo.getTactics(Session.Instance.teamInfo.mainTacticsUid);
						} else {
								tactics = Session.Instance.teamInfo.tactics;
						}
						break;
				}
				if (tactics == null) {
						return;
				}
				int tacticsMonsterCount = tactics.getCombatantNo();
				if (!BattleScene.Instance.param.isStarted && BattleScene.Instance.param.curWave == 1 && tacticsMonsterCount < maxMonNum) {
						this.PrepareMenu.ShowWarning(BattlePrepareMenuWidget.WarningType.AddMoreMonsterOnTactics);
				} else if (BattleScene.Instance.param.isStarted && BattleScene.Instance.param.curWave == 2 && Session.Instance.teamInfo.calcRemainedMemberChangeNum(tactics) >= Session.Instance.teamInfo.maxMemberChangeNum) {
						bool needWarning = false;
												foreach(MonsterInfo monInfo in  Session.Instance.teamInfo.monsters) {
														if (tactics.find(monInfo._id) == null) {
														} else {
																Sandbox.MonsterProxy monProxy = SceneParam.Find<BattleSceneParam>().worldProxy.findMonster(monInfo._id);
																if (monProxy == null) {
																		return;
																}
																if (monProxy.getCurHp() < monInfo.getMaxHp()) {
																		needWarning = true;
																		break;
																}
														}
												}
						if (!needWarning) {
								this.PrepareMenu.HideWarning();
						} else {
								this.PrepareMenu.ShowWarning(BattlePrepareMenuWidget.WarningType.ChangeTactics);
						}
				} else {
						this.PrepareMenu.HideWarning();
				}
		}

		/// <summary>
		/// Colosseum, raid and world boss fights pick a random boss track, and survival picks a
		/// survival track. Other types use a boss track only on a boss stage's last wave, and a
		/// normal track otherwise.
		/// </summary>
		public void PlayMusic()
		{
				switch (BattleScene.Instance.param.battleType) {
				case BattleType.Colosseum:
				case BattleType.Raid:
				case BattleType.WorldBoss: {
						int curMusicIdx = UnityEngine.Random.Range(0, this.Sounds.BossStageMusic.Length);
						SoundPlayer.Instance.PlayMusic(this.Sounds.BossStageMusic[curMusicIdx], true, (float)0f);
						break;
				}
				case BattleType.Survival: {
						int curMusicIdx2 = UnityEngine.Random.Range(0, this.Sounds.SurvivalMusic.Length);
						SoundPlayer.Instance.PlayMusic(this.Sounds.SurvivalMusic[curMusicIdx2], true, (float)0f);
						break;
				}
				default:
						if (BattleScene.Instance.param.isBossStage && BattleScene.Instance.param.curWave == BattleScene.Instance.param.maxWave) {
								int curMusicIdx3 = UnityEngine.Random.Range(0, this.Sounds.BossStageMusic.Length);
								SoundPlayer.Instance.PlayMusic(this.Sounds.BossStageMusic[curMusicIdx3], true, (float)0f);
						} else {
								int curMusicIdx4 = UnityEngine.Random.Range(0, this.Sounds.NormalStageMusic.Length);
								SoundPlayer.Instance.PlayMusic(this.Sounds.NormalStageMusic[curMusicIdx4], true, (float)0f);
						}
						break;
				}
		}

		/// <summary>
		/// Must run as a coroutine. Input is blocked for 2 s while a "-amt" widget shows and the
		/// energy display refreshes. Two seconds are also added to the battle stopwatch before the
		/// widget is destroyed.
		/// </summary>
		public IEnumerator UseEnergy(int amt)
		{
				UIBlocker.Block();
				GameObject widget = NGUITools.AddChild(this.UseEnergyHolder, this.UseEnergyPrefab);
				widget.GetComponent<UseEnergyWidget>().labelAmt.text = string.Format("-{0}", amt);
				this.PrepareMenu.InvalidateEnergyInfo();
				BattleScene.Instance.param.stopWatch.addTime((float)2f);
				yield return new WaitForSeconds((float)2f);
				UnityEngine.Object.Destroy(widget);
				UIBlocker.Unblock();
		}

		/// <summary>
		/// Same sequence as UseEnergy on the ticket holder. It reads UseEnergyWidget from the
		/// ticket prefab, so that prefab must carry the component.
		/// </summary>
		public IEnumerator UseTicket(int amt)
		{
				UIBlocker.Block();
				GameObject widget = NGUITools.AddChild(this.UseTicketHolder, this.UseTicketPrefab);
				widget.GetComponent<UseEnergyWidget>().labelAmt.text = string.Format("-{0}", amt);
				this.PrepareMenu.InvalidateEnergyInfo();
				BattleScene.Instance.param.stopWatch.addTime((float)2f);
				yield return new WaitForSeconds((float)2f);
				UnityEngine.Object.Destroy(widget);
				UIBlocker.Unblock();
		}

		private void Continue()
		{
				this._world.handler.Continue();
				this.OnContinue();
		}

		public void GoToReport()
		{
				this._world.handler.MoveToReport((float)0f);
		}

		public void Exit()
		{
				// Only a result equal to 0 destroys the battle param, if one is found, and returns
				// to the previous scene. Any other result just closes the window.
				MessageWindow.Show(Localizer.LT("code.battleplayer.cs.1"), delegate(MessageWindowResultType result) {
						if (result == 0) {
								BattleSceneParam battleSceneParam = SceneParam.Find<BattleSceneParam>();
								if (battleSceneParam != null) {
										battleSceneParam.Destroy();
								}
								SceneLoader.Instance.BackToPrev(SceneType.Unknown);
						}
						return;
				});
		}

		/// <summary>
		/// Acts only while the skip hint is active. Pressing the primary mouse button or a touch
		/// while the tour is pending marks it complete, fades the hint and draws the lines. Touch
		/// is restored 0.5 s later, and the running tour coroutines see the flag and cut their
		/// waits short.
		/// </summary>
		private void Update()
		{
				if (!this.SkipGuideText.activeSelf) {
						return;
				}
				if (Input.GetMouseButton(0) && !this._completeGuide) {
						this._completeGuide = true;
						TweenAlpha.Begin(this.SkipGuideText, 0.5f, 0f, 1f, -1f);
						base.StartCoroutine(this.RecoverEnableTouchState());
						this.ShowFirstTargetingLines();
				}
		}

		private IEnumerator RecoverEnableTouchState()
		{
				yield return new WaitForSeconds(0.5f);
				BattleCamera.Instance.EnableTouchCombatant = true;
				yield break;
		}

		/// <summary>
		/// Clips set in the inspector. Arrays read by Random.Range index must be non-empty, because
		/// an empty array makes index 0 out of range.
		/// </summary>
		[Serializable]
		public class SoundGroup
		{
				public AudioClip Guide;
				public AudioClip BossAlert;
				public AudioClip ClearMusic;
				public AudioClip DefeatMusic;
				public AudioClip PrepareMusic;
				public AudioClip[] NormalStageMusic;
				public AudioClip[] BossStageMusic;
				public AudioClip[] SurvivalMusic;
				public AudioClip[] Ready;
				public AudioClip[] ReadyForBattle;
				public AudioClip[] Fight;
				public AudioClip[] Clear;
				public AudioClip Incoming;

				public SoundGroup()
				{
				}
		}

		/// <summary>
		/// Camera settings used by LookHelperTeam. The distance and height ratios apply during the
		/// hold, and both are reset to 1 afterwards.
		/// </summary>
		[Serializable]
		public class LookHelperTeamConfiguration
		{
				public float InterpolationRatio = (float)0.3f;
				public float CameraDistRatio = (float)1.5f;
				public float CameraHeightRatio = (float)1.5f;
				public float HoldDuration = (float)2f;
				public float BackDuration = (float)1f;

				public LookHelperTeamConfiguration()
				{
				}
		}

		/// <summary>
		/// Receives the raid helper list chosen in SelectRaidHelper, or null when the widget closed
		/// without a result.
		/// </summary>
		public delegate void CallRaidHelperCallback(List<MonsterHelperInfo> MonsterHelperList);
}
