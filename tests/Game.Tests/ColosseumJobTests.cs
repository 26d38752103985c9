using System;
using System.Threading;
using Core;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class ColosseumJobTests
	{

		/// <summary>
		/// Sends a request straight to the server's game, with no client in between, wrapped as
		/// userId, teamName and data.
		/// </summary>
		static JToken Ask(GameRun run, string request, string userId, string teamName, JObject data)
		{
			return run.server.Game.Dispatch(request, new JObject { ["userId"] = userId, ["teamName"] = teamName, ["data"] = data });
		}

		/// <summary>
		/// Another team, on the server only: the opponent the colosseum offers.
		/// </summary>
		static void AddRival(GameRun run, string name)
		{
			// Creating the account needs no user or team yet; the reply carries the new user id
			// that the team is made for.
			string userId = (string)Ask(run, "CreateAccount", "", "", new JObject { ["uniUserId"] = name, ["deviceId"] = name })["userId"];
			Ask(run, "CreateTeam", userId, "", new JObject { ["teamName"] = name, ["teamType"] = 1 });
		}

		/// <summary>
		/// From the camp into the colosseum, joined with the tactics the join sends the team to set.
		/// </summary>
		static void JoinColosseum(GameRun run)
		{
			run.Send("BattleModeSelectWindow", "MoveToColosseum");
			// Info stays null until the colosseum's state has come from the server.
			Assert.True(run.TickUntil(() => ColosseumScene.Instance != null && ColosseumScene.Instance.Info != null), "no colosseum");
			// A new team has not joined yet, so the join button is there.
			Assert.True(ColosseumScene.Instance.Info.needToJoin);
			run.Send("mainWidget", "Join");
			Assert.True(run.TickUntil(() => Ready(SceneType.Tactics)), "no tactics");
			// Saving the tactics leads back to the colosseum and finishes the join.
			run.Send("TacticsScene", "SaveAndBackToPrev");
			Assert.True(run.TickUntil(() => ColosseumScene.Instance != null && ColosseumScene.Instance.Info != null && !ColosseumScene.Instance.Info.needToJoin), "not joined");
		}

		[Fact]
		public void AColosseumBattleChangesScoreAndRank()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				AddRival(run, "Rivals");
				JoinColosseum(run);
				string uid = ColosseumScene.Instance.Info.colosseumUid;
				Assert.True(run.TickUntil(() => Session.Instance.teamInfo.lastColosseumRank == 1), "no rank of my team");

				run.Send("mainWidget", "SearchOpponent");
				Assert.True(run.TickUntil(() => GameRun.Active("[0]")), "no opponent offered");
				run.Send("[0]", "OnClick");
				run.Send("opponentCallWidget", "Confirm");
				// The rival is the only other team, so it is the opponent offered first.
				Assert.Equal("Rivals", SceneParam.Instance<ColosseumSceneParam>().SelectedOpponent.teamName);
				Assert.True(ColosseumScene.Instance.mainWidget.buttonBattle.activeSelf, "the picked opponent is not shown");
				// Tickets and honor are taken before the battle so that they can be compared after
				// it.
				int tickets = Session.Instance.teamInfo.curTicket, honor = Session.Instance.teamInfo.honorPoint;
				run.Send("mainWidget", "Battle");
				Assert.True(Play(() => Ready(SceneType.Battle) && BattleScene.Instance.world != null), "no battle");
				run.Send("BattleScene", "StartBattle");
				Assert.True(Play(() => Ready(SceneType.BattleReport)), "no report");

				ColosseumCommonInfo info = BalanceManager.getStageTable().colosseumCommonInfo;
				Assert.Equal(tickets - info.decTicketAmount, Session.Instance.teamInfo.curTicket);
				JToken mine = Ask(run, "GetMyColosseumRankList", Session.Instance.UserId, "Heroes", new JObject { ["colosseumUid"] = uid, ["limitCount"] = 7 });
				// The result is not fixed in advance, so a win is read from the honor points
				// having risen.
				bool won = Session.Instance.teamInfo.honorPoint > honor;
				// After a single battle the team's score is exactly one win's or one loss's
				// points.
				int score = won ? info.winPoint : info.lossPoint;
				foreach (JToken row in mine["rankList"])
					if ((string)row["teamName"] == "Heroes") Assert.Equal(score, (int)row["score"]);
				Assert.Equal(1, (int)mine["myRankNo"]);
				Assert.True(run.TickUntil(() => ShowsText("+" + score)), "the report shows no score");
			}
		}

		[Fact]
		public void AfterTheSeasonsEndTheColosseumRefusesBattle()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				AddRival(run, "Rivals");
				JoinColosseum(run);
				run.Send("mainWidget", "SearchOpponent");
				Assert.True(run.TickUntil(() => GameRun.Active("[0]")), "no opponent offered");
				run.Send("[0]", "OnClick");
				run.Send("opponentCallWidget", "Confirm");
				// The season's 24 hours have run out since its last state change.
				ColosseumScene.Instance.Info.lastStateUpdateTime = TimeUtil.GetCurrentServerTick() - 86400000L;
				int tickets = Session.Instance.teamInfo.curTicket;
				run.Send("mainWidget", "Battle");
				Assert.True(run.TickUntil(() => ShowsText("code.colosseummainwidget.cs.5")), "no refusal");
				// The scene must stay the colosseum for 90 ticks; a refused battle must not spend
				// a ticket.
				Assert.False(Play(() => SceneLoader.Instance.CurrentSceneType != SceneType.Colosseum, 90), "a battle after the season's end");
				Assert.Equal(tickets, Session.Instance.teamInfo.curTicket);
			}
		}
	}
}
