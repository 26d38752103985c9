using Newtonsoft.Json.Linq;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class FriendCampJobTests
	{
		/// <summary>
		/// Sends a request straight to the in-process server, without the client. The envelope
		/// holds the caller's user, its team and the request's own data.
		/// </summary>
		static JToken Ask(GameRun run, string request, string userId, string teamName, JObject data)
		{
			return run.server.Game.Dispatch(request, new JObject { ["userId"] = userId, ["teamName"] = teamName, ["data"] = data });
		}

		[Fact]
		public void AFriendsCampShowsTheirTeam()
		{
			using (GameRun run = new GameRun())
			{
				// A second account with its own team, so the colosseum holds a team other than the
				// player's. The user and team are empty because no account exists yet.
				string userId = (string)Ask(run, "CreateAccount", "", "", new JObject { ["uniUserId"] = "Friends", ["deviceId"] = "Friends" })["userId"];
				Ask(run, "CreateTeam", userId, "", new JObject { ["teamName"] = "Friends", ["teamType"] = 1 });
				run.EnterCampWithNewTeam("Heroes");
				string uid = (string)Ask(run, "GetColosseumInfo", userId, "Friends", new JObject())["colosseumUid"];
				Ask(run, "JoinColosseum", userId, "Friends", new JObject { ["colosseumUid"] = uid });
				Ask(run, "JoinColosseum", Session.Instance.UserId, "Heroes", new JObject { ["colosseumUid"] = uid });

				// The colosseum's rank list: a first tap on another team's row selects it, a second
				// asks to visit its camp.
				run.Send("BattleModeSelectWindow", "MoveToColosseum");
				Assert.True(run.TickUntil(() => GameRun.Active("1")), "no rank list");
				// The rank list's order is not fixed. The friend's row is whichever of "0" and "1"
				// names "Friends".
				string row = UnityEngine.GameObject.Find("0").GetComponent<ColosseumRankItemWidget>().TeamName == "Friends" ? "0" : "1";
				run.Send(row, "OnClick");
				Assert.False(GameRun.Active("MessageWindow"));
				run.Send(row, "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("MessageWindow")), "no question");
				run.Send("MessageWindow", "OnYes");
				FriendCampSceneParam param = SceneParam.Instance<FriendCampSceneParam>();
				// teamScheme comes with the server's reply, so the wait covers both it and the
				// scene.
				Assert.True(run.TickUntil(() => param.teamScheme != null && Ready(SceneType.FriendCamp)), "no friend's camp");
				Assert.Equal(TeamInfoTacticsType.Colosseum, param.TacticsType);
				Assert.Equal("Friends", param.teamScheme._id);
				Assert.True(run.TickUntil(() => ShowsText(TeamDescTool.BuildTeamName("Friends"))), "no team name shown");
				Assert.True(ShowsText(param.teamScheme.level.ToString()));

				// Colosseum steps on to Survival; the tactics are not shown for a team not my mentee.
				run.Send("FriendCampScene", "MoveNextTactics");
				Assert.Equal(TeamInfoTacticsType.Survival, param.TacticsType);
				Assert.True(run.TickUntil(() => ShowsText("code.friendcampscene.cs.3")), "no survival tactics");
				run.Send("FriendCampScene", "GoToTactics");
				Assert.True(run.TickUntil(() => ShowsText("code.friendcampscene.cs.6")), "no refusal");
				// Refused: the client stays in the friend's camp.
				Assert.Equal(SceneType.FriendCamp, SceneLoader.Instance.CurrentSceneType);
				run.Send("btnBack", "OnClick");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Colosseum && GameRun.Active("1")), "no way back to the colosseum");
			}
		}
	}
}
