using System;
using System.Linq;
using System.Threading;
using Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class AdventureJobTests
	{

		/// <summary>
		/// From the camp to the first stage's first level on the world map, and into its battle.
		/// </summary>
		static void EnterFirstLevel(GameRun run, Action inCamp = null)
		{
			run.EnterCampWithNewTeam("Heroes");
			if (inCamp != null) inCamp();
			run.Send("BattleModeSelectWindow", "MoveToWorldMap");
			Assert.True(run.TickUntil(() => GameRun.Active("Point_1")), "no world map");
			run.Send("Point_1", "OnClick");
			LevelSelectWidget levelSelect = UnityEngine.Object.FindObjectOfType<LevelSelectWidget>();
			// The label holds the power of stage 1, level 0 only once the level select has loaded
			// that level, so this is the wait for it.
			Assert.True(run.TickUntil(() => levelSelect.enemyTeamInfo.labelBattlePower.text == StagePower().ToString()), "no level selected");
			run.Send("LevelSelectWidget", "StartBattle");
			Assert.True(Play(() => Ready(SceneType.Battle) && BattleScene.Instance.world != null), "no battle");
		}

		static int StagePower()
		{
			int numMonsters;
			// Stage 1, level 0 is the level that Point_1 opens first in these tests.
			return BalanceManager.getStageTable().getBattlePower(1, 0, out numMonsters);
		}

		static AdventureBattleSceneParam Param { get { return (AdventureBattleSceneParam)BattleScene.Instance.param; } }

		static void PlayWave(GameRun run, int waveIdx)
		{
			// Each wave waits in the battle scene, not yet started, until StartBattle is sent.
			Assert.True(Play(() => Ready(SceneType.Battle) && Param.WaveIdx == waveIdx && !BattleScene.Instance.world.isStarted), "no wave " + waveIdx);
			run.Send("BattleScene", "StartBattle");
			if (GameRun.Active("MessageWindow")) run.Send("MessageWindow", "OnYes"); // a helper level asked for none
			Assert.True(Play(() => BattleScene.Instance.world.isStarted), "wave " + waveIdx + " did not start");
		}

		/// <summary>
		/// The level played through its two waves to the report, and back on the world map with the
		/// first stage's levels shown.
		/// </summary>
		static void ClearLevel(GameRun run)
		{
			PlayWave(run, 0);
			PlayWave(run, 1);
			Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");
			run.Send("BattleReportScene", "MoveNext");
			run.Send("BattleReportScene", "Back");
			Assert.True(Play(() => Ready(SceneType.WorldMap)), "no way back to the world map");
			run.Send("Point_1", "OnClick");
			Assert.True(run.TickUntil(() => GameRun.Active("Level_2")), "no levels");
		}

		/// <summary>
		/// The level picked on the shown level select, started and cleared as above.
		/// </summary>
		static void ClearLevel(GameRun run, string level)
		{
			run.Send(level, "OnClick");
			run.Send("LevelSelectWidget", "StartBattle");
			ClearLevel(run);
		}

		static JToken Ask(GameRun run, string request, string userId, string teamName, JObject data)
		{
			return run.server.Game.Dispatch(request, new JObject { ["userId"] = userId, ["teamName"] = teamName, ["data"] = data });
		}

		[Fact]
		public void AStagePlayedFromTheCampGivesItsRewardAndSpendsEnergy()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				MonsterTeamScheme team = Session.Instance.teamInfo;
				// These are taken before the first wave, so the asserts below compare the amounts
				// gained or spent by this one battle.
				int gold = team.gold, exp = team.exp, level = team.level, energy = team.curEnergy;
				LevelInfo info = BalanceManager.getStageTable().findLevel(1, 0);

				PlayWave(run, 0);
				// Paused, the simulation holds its tick; sped up, it goes on at 1.5 times.
				run.Send("BattleScene", "Pause");
				int tick = BattleScene.Instance.accumTick;
				// The condition never holds, so this plays out the whole limit it is given while
				// the battle stays paused.
				Play(() => false, 30);
				Assert.Equal(tick, BattleScene.Instance.accumTick);
				run.Send("BattleScene", "ChangeToFastMode");
				Assert.Equal(1.5f, BattleScene.Instance.timeScale);
				PlayWave(run, 1);
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");

				Assert.Equal(energy - info.decEnergyAmount, team.curEnergy);
				Assert.Equal(gold + info.reward.gold, team.gold);
				// This is checked first: a level-up would keep team.exp from being the plain sum,
				// and the failure should name that rather than a wrong reward.
				Assert.True(exp + info.reward.teamExp < BalanceManager.getTeamParameter().calcMaxExp(level), "the reward levels the team up");
				Assert.Equal(exp + info.reward.teamExp, team.exp);
				Assert.True(team.isClearedLevel(1, 0));
				// The report counts its numbers up, so the gold text is waited for rather than
				// read at once.
				Assert.True(run.TickUntil(() => ShowsText("+" + info.reward.gold)), "the report shows no gold");

				// Retried from the monster rewards, the level's next report starts again at its reward.
				run.Send("BattleReportScene", "MoveNext");
				run.Send("BattleReportScene", "Retry");
				PlayWave(run, 0);
				PlayWave(run, 1);
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report of the retry");
				Assert.True(run.TickUntil(() => GameRun.Active("rewardWidget")), "the retry's report skips its reward");
				Assert.True(run.TickUntil(() => ShowsText(team.exp + "/" + BalanceManager.getTeamParameter().calcMaxExp(team.level))), "the retry's report shows the first battle's exp");

				run.Send("BattleReportScene", "MoveNext");
				run.Send("BattleReportScene", "Back");
				Assert.True(Play(() => Ready(SceneType.WorldMap)), "no way back to the world map");
			}
		}

		[Fact]
		public void APickedHelperFightsAndItsOwnerIsSentHonor()
		{
			using (GameRun run = new GameRun())
			{
				// This is a second account and team made straight on the server, so the helper
				// offered has an owner other than the player's team. Its userId is kept to read
				// that owner's mail.
				string userId = (string)Ask(run, "CreateAccount", "", "", new JObject { ["uniUserId"] = "Helpers", ["deviceId"] = "Helpers" })["userId"];
				Ask(run, "CreateTeam", userId, "", new JObject { ["teamName"] = "Helpers", ["teamType"] = 1 });
				EnterFirstLevel(run);
				// ClearLevel ends on the level select with Level_2 shown, which the clicks below
				// need.
				ClearLevel(run);
				// The stage's second level takes a monster helper.
				run.Send("Level_2", "OnClick");
				run.Send("LevelSelectWidget", "StartBattle");
				Assert.True(Play(() => Ready(SceneType.Battle) && BattleScene.Instance.world != null), "no battle");
				run.Send("BattlePlayer", "SelectHelper");
				Assert.True(run.TickUntil(() => GameRun.Active("HelperPrefab(Clone)")), "no helper offered");
				run.Send("HelperPrefab(Clone)", "OnClick");
				Assert.True(run.TickUntil(() => Param.monsterHelperList.Count == 1), "no helper picked");

				PlayWave(run, 0);
				// Only a combatant from the other team, marked as a helper and having fought,
				// counts.
				Assert.True(Play(() => BattleScene.Instance.world.combatants.Values.Any(c => c.isHelper && c.proxy.teamName == "Helpers" && c.proxy.didCombat())), "the helper does not fight");
				// This is asked as the helper's team, so these are the owner's mails and not the
				// player's.
				JArray mails = (JArray)Ask(run, "GetMailList", userId, "Helpers", new JObject())["mailList"];
				Assert.Contains(mails, m => (string)m["sender"] == "Heroes" && (int)m["honorPoint"] == BalanceManager.getStageTable().helperGiftGiveAdventurerHonorPoint);
			}
		}

		[Fact]
		public void AClearCardOfTheLoginGiftClearsAClearedStageForItsReward()
		{
			using (GameRun run = new GameRun())
			{
				// With startDate 0 and endDate long.MaxValue, the event is open whatever time the
				// run's clock reads.
				run.server.Game.ServiceEvents.Add(new JObject { ["_id"] = "cards", ["eventType"] = 5, ["startDate"] = 0, ["endDate"] = long.MaxValue, ["data"] = new JObject { ["clearCard"] = 1 } });
				// This runs in the camp before the world map is opened, where the daily reward
				// shows.
				EnterFirstLevel(run, () => {
					// The login gift's card comes as the newest gift mail, taken in the mail box.
					Assert.True(run.TickUntil(() => GameRun.Active("DailyRewardWindow")), "no daily reward");
					run.Send("DailyRewardWindow", "Ok");
					Assert.True(run.TickUntil(() => Session.Instance.teamInfo.mailList.Exists(m => m.clearCard == 1)), "no clear card sent");
					run.Send("btnMail", "OnClick");
					Assert.True(run.TickUntil(() => GameRun.Active("mailItemPrefab(Clone)")), "no mail listed");
					run.Send("mailItemPrefab(Clone)", "Read");
					run.Send("MailWindow", "Accept");
					Assert.True(run.TickUntil(() => Session.Instance.teamInfo.clearCard == 1), "no clear card taken");
					run.Send("MailScene", "BackToPrev");
					Assert.True(run.TickUntil(() => Ready(SceneType.Camp)), "no camp");
					// This reopens the battle mode select, which EnterFirstLevel sends
					// MoveToWorldMap to next.
					run.Send("MainScene", "ShowBattleModeSelectWindow");
				});
				ClearLevel(run);
				// Both levels of stage 1 are cleared; the card then clears the last one,
				// findLevel(1, 1), again.
				ClearLevel(run, "Level_2");

				MonsterTeamScheme team = Session.Instance.teamInfo;
				int gold = team.gold;
				LevelInfo last = BalanceManager.getStageTable().findLevel(1, 1);
				run.Send("LevelSelectWidget", "ChangeToClearCardMode");
				run.Send("LevelSelectWidget", "UseClearCard1");
				run.Send("MessageWindow", "OnYes");
				Assert.True(run.TickUntil(() => Ready(SceneType.BattleReport) && ShowsText("+" + last.reward.gold)), "no clear card reward");
				// The single card is spent by the one use.
				Assert.Equal(0, team.clearCard);
				Assert.Equal(gold + last.reward.gold, team.gold);
			}
		}

		/// <summary>
		/// Two wins of the first level bring the team to level 2, which unlocks the victory guide; a
		/// defeat in the next level then goes to a report without reward, and back on the map the
		/// guide holds the level select back until it is closed.
		/// </summary>
		[Fact]
		public void ADefeatGoesToAReportWithoutRewardAndFromTeamLevel2ToTheVictoryGuide()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				ClearLevel(run);
				// Two wins of the same level are what bring the team to level 2, as asserted next.
				ClearLevel(run, "Level_1");
				Assert.Equal(2, Session.Instance.teamInfo.level);

				// One monster of the team goes into the battle, against waves meant for three.
				TeamTacticsInfo tactics = Session.Instance.teamInfo.getMainTactics();
				while (tactics.getCombatantNo() > 1) tactics.personal.RemoveAt(0);
				run.Send("Level_2", "OnClick");
				run.Send("LevelSelectWidget", "StartBattle");
				// The values are taken after the start is sent and before any wave, so a defeat
				// must leave them as they are.
				int gold = Session.Instance.teamInfo.gold, exp = Session.Instance.teamInfo.exp;
				PlayWave(run, 0);
				// The lone monster may fall in the first wave or only in the second, so either end
				// is waited for.
				Assert.True(Play(() => BattlePlayer.Instance.DefeatMenu.activeSelf || Param.WaveIdx == 1 && !BattleScene.Instance.world.isStarted), "no end of wave 1");
				// The second wave is only started when the first was survived.
				if (!BattlePlayer.Instance.DefeatMenu.activeSelf) PlayWave(run, 1);
				Assert.True(Play(() => BattlePlayer.Instance.DefeatMenu.activeSelf), "no defeat");
				run.Send("BattlePlayer", "GoToReport");
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");
				Assert.Equal(gold, Session.Instance.teamInfo.gold);
				Assert.Equal(exp, Session.Instance.teamInfo.exp);
				Assert.False(Session.Instance.teamInfo.isClearedLevel(1, 1));
				// A report of a defeat shows the "nothing" object in place of a reward.
				Assert.True(GameRun.Active("nothing"));

				run.Send("BattleReportScene", "MoveNext");
				run.Send("BattleReportScene", "Back");
				Assert.True(Play(() => Ready(SceneType.WorldMap) && GameRun.Active("guideToTheVictory")), "no guide");
				// The whole limit is played while the guide is open, to show that the level select
				// does not come up behind it.
				Play(() => false, 60);
				Assert.False(GameRun.Active("Level_1"));
				// The box is ticked before closing, as Close is where the day's choice is expected
				// to be saved.
				run.Send("chkDontShowToday", "OnClick");
				run.Send("guideToTheVictory", "Close");
				Assert.True(run.TickUntil(() => GameRun.Active("Level_1")), "no level select");
				Assert.False(GameRun.Active("guideToTheVictory"));
				Assert.True(LocalSaveData.DontShowGuideToTheVictoryToday);
			}
		}

		/// <summary>
		/// The first stage's two levels cleared unlock the second costume, which the team info's
		/// costume tab puts on; the worn one and a locked one each say why they can't be.
		/// </summary>
		[Fact]
		public void ClearingTheFirstStageUnlocksACostumeThatTheTeamInfoPutsOn()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				ClearLevel(run);
				ClearLevel(run, "Level_2");
				run.Send("WorldMapScene", "OnClickBackButton");
				Assert.True(run.TickUntil(() => Ready(SceneType.Camp)), "no camp");
				run.Send("btnTeamInfo", "OnClick");
				Assert.True(run.TickUntil(() => Ready(SceneType.TeamInfo) && GameObject.Find("MenuOverview").GetComponent<UICheckbox>().isChecked), "no team info");
				run.Send("MenuCostume", "OnClick");
				Assert.True(GameRun.Active("Costume") && !GameRun.Active("Overview"));

				// Sorted by Type, the index is the costume type. 0 is worn at the start, 1 is
				// unlocked by the stage, and 2 is still locked.
				CostumeListItemWidget[] items = UnityEngine.Object.FindObjectsOfType<CostumeListItemWidget>().OrderBy(i => i.Type).ToArray();
				items[0].SendMessage("OnClick");
				// ShowsText is given the text's key, not a translation.
				Assert.True(ShowsText("code.costumelistwidget.cs.2"), "the worn costume is not refused");
				items[2].SendMessage("OnClick");
				Assert.True(ShowsText("code.costumelistwidget.cs.3"), "a locked costume is not refused");
				items[1].SendMessage("OnClick");
				// An unlocked costume not being worn shows the action button, not the one without
				// an action.
				Assert.False(GameRun.Active("ButtonNoAction"));
				run.Send("ButtonAction", "OnClick");
				Assert.Equal(1, LocalSaveData.CostumeType);
				Assert.True(items[1].WearingMark.activeSelf && !items[0].WearingMark.activeSelf);
				Assert.True(run.TickUntil(() => ShowsText("CostumeSpeech_1")), "no speech");
			}
		}

		[Fact]
		public void TheAreaListMovesToAPickedAreaAndCloses()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				run.Send("BattleModeSelectWindow", "MoveToWorldMap");
				Assert.True(run.TickUntil(() => GameRun.Active("Point_1")), "no world map");
				run.Send("WorldMapScene", "ShowAreaList");
				// The area list names its entries by index, so one entry shown and no second means
				// a single area.
				Assert.True(GameRun.Active("[0]") && !GameRun.Active("[1]"), "the list is not the one normal area");
				run.Send("[0]", "OnClick");
				Assert.False(GameRun.Active("areaListWidget"));
				Assert.Equal(1, WorldMapScene.Instance.CurrentArea.AreaId);
			}
		}

		[Fact]
		public void WithTooLittleEnergyTheServerRefusesTheStart()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				// The energy goes on other starts of the same level, as the server counts them.
				JObject start = new JObject { ["userId"] = Session.Instance.UserId, ["teamName"] = Session.Instance.TeamName, ["data"] = new JObject { ["stageId"] = 1, ["levelIdx"] = 0 } };
				// i runs from 0 to curEnergy inclusive, one start more than the energy shown, so
				// some start is expected to throw.
				Assert.ThrowsAny<Exception>(() => { for (int i = 0; i <= Session.Instance.teamInfo.curEnergy; i++) run.server.Game.Dispatch("StartAdventureBattle", start); });
				// This ends the started battle on the server, so the client's own start below is
				// judged by the server anew.
				run.server.Game.Dispatch("LeaveAdventureBattle", start);

				run.Send("BattleScene", "StartBattle");
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no refusal");
				Assert.True(ShowsText("Msg_SpecifiedError_NotEnoughEnergy"), "the refusal is not the energy's");
				Assert.False(BattleScene.Instance.world.isStarted);
				// A refused start keeps the client in the battle scene, not started.
				Assert.Equal(SceneType.Battle, SceneLoader.Instance.CurrentSceneType);
			}
		}

		[Fact]
		public void LeavingBeforeTheStartSpendsNothing()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				int energy = Session.Instance.teamInfo.curEnergy, gold = Session.Instance.teamInfo.gold;
				// The exit is confirmed before any wave starts, so neither energy nor gold may
				// change.
				run.Send("BattlePlayer", "Exit");
				run.Send("MessageWindow", "OnYes");
				Assert.True(Play(() => Ready(SceneType.WorldMap)), "no way back to the world map");
				Assert.Equal(energy, Session.Instance.teamInfo.curEnergy);
				Assert.Equal(gold, Session.Instance.teamInfo.gold);
			}
		}

		[Fact]
		public void AnAchievementOfAWonLevelIsClaimedFromItsNoticeForItsReward()
		{
			using (GameRun run = new GameRun())
			{
				EnterFirstLevel(run);
				PlayWave(run, 0);
				PlayWave(run, 1);
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");
				run.Send("BattleReportScene", "MoveNext");
				run.Send("BattleReportScene", "Back");
				// The notice comes up on the way back from the report, after the achievement of
				// the won level.
				Assert.True(run.TickUntil(() => ShowsText("Msg_NotifyWaitForCompleteAchievement")), "no notice of the achievement");
				run.Send("Dialog_Prefab", "Yes");
				// The achievement's entry is named by its id, the same 40001 looked up for the
				// reward below.
				Assert.True(run.TickUntil(() => Active("40001")), "no achievement list");
				int gold = Session.Instance.teamInfo.gold;
				run.Send("40001", "OnClick");
				Assert.True(run.TickUntil(() => ShowsText("AchievementCategoryType_Completed")), "the achievement is not claimed");
				Assert.Equal(gold + BalanceManager.getAchievementTable().find(40001).reward.gold, Session.Instance.teamInfo.gold);
			}
		}
	}
}
