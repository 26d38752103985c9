using System;
using System.Reflection;
using Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class ModesJobTests
	{
		static bool BattleShown()
		{
			// Ready alone is not enough: the battle world must exist and be active before
			// StartBattle is sent.
			return Ready(SceneType.Battle) && BattleScene.Instance.world != null && BattleScene.Instance.world.gameObject.activeInHierarchy;
		}

		/// <summary>
		/// From the camp a fight with the world boss, to its report; the damage dealt.
		/// </summary>
		static int FightWorldBoss(GameRun run)
		{
			run.Send("BattleModeSelectWindow", "MoveToWorldBoss");
			Assert.True(run.TickUntil(() => WorldBossScene.Instance != null && WorldBossScene.Instance.Info != null), "no world boss");
			run.Send("mainWidget", "Battle");
			Assert.True(Play(BattleShown), "no battle");
			run.Send("BattleScene", "StartBattle");
			Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");
			// The boss report's score is the damage dealt.
			return SceneParam.Find<BattleReportSceneParams>().worldBossReport.resultInfo.score;
		}

		[Fact]
		public void AWorldBossBattleAddsDamageToTheRank()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				int honor = Session.Instance.teamInfo.honorPoint;
				int damage = FightWorldBoss(run);

				Assert.True(damage > 0, "no damage to the boss");
				JObject ask = new JObject { ["bossUid"] = SceneParam.Find<WorldBossBattleSceneParam>().WorldBossUid, ["limitCount"] = 7 };
				JToken mine = run.server.Game.Dispatch("GetMyWorldBossRankList", new JObject { ["userId"] = Session.Instance.UserId, ["teamName"] = "Heroes", ["data"] = ask });
				Assert.Equal(damage, (int)mine["myScore"]);
				// The only team in the round, so first place.
				Assert.Equal(1, (int)mine["myRankNo"]);
				Assert.Equal(honor + BalanceManager.getStageTable().worldBossHonorPoint, Session.Instance.teamInfo.honorPoint);
				Assert.True(run.TickUntil(() => ShowsText("+" + damage)), "the report shows no damage");
			}
		}

		[Fact]
		public void AWaitingWorldBossShowsItsCountdownAndNoBattle()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				// The server's round has run past its emerging and reward times.
				run.server.Game.Dispatch("GetWorldBossInfo", new JObject { ["userId"] = Session.Instance.UserId, ["teamName"] = "Heroes", ["data"] = new JObject() });
				// _worldBoss is not public, so reflection reads it off the server's Game. A
				// renamed field or a changed type makes this throw.
				GameServer.Round round = (GameServer.Round)typeof(GameServer.Game).GetField("_worldBoss", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.server.Game);
				// Moving the start back by the open and reward times puts now past both. For
				// example, with 60 and 30, the start moves back 90.
				round.start -= round.openTime + round.rewardTime;

				run.Send("BattleModeSelectWindow", "MoveToWorldBoss");
				Assert.True(run.TickUntil(() => WorldBossScene.Instance != null && WorldBossScene.Instance.Info != null), "no world boss");
				Assert.Equal(WorldBossState.Waiting, WorldBossScene.Instance.Info.state);
				Assert.True(WorldBossScene.Instance.waitingStateWidget.gameObject.activeSelf, "no countdown");
				Assert.False(WorldBossScene.Instance.mainWidget.gameObject.activeSelf, "the boss's battle is offered");
			}
		}

		[Fact]
		public void AReplayReachesTheRecordedResult()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				int damage = FightWorldBoss(run);
				BattleSceneParam param = SceneParam.Find<BattleSceneParam>();
				// The recorded length of the first replay, in ticks.
				int ticks = param.replayDatas[0].maxTick;

				run.Send("BattleReportScene", "Replay");
				// >= so an overrun also ends the wait, and the equality check below then fails on
				// it.
				Assert.True(Play(() => BattleShown() && BattleScene.Instance.world.accumTick >= ticks), "the replay does not reach the end");
				Assert.Equal(ticks, BattleScene.Instance.world.accumTick);
				// The replay fills the report again and must give the live fight's score.
				Assert.Equal(damage, param.worldProxy.getWorldBossBattleReport().resultInfo.score);

				run.Send("BattleReplayer", "ExitReplay");
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no way back to the report");
			}
		}
	}
}
