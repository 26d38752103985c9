using System.Collections.Generic;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class LoginJobTests
	{
		[Fact]
		public void ANewAccountNamesItsTeamAndEntersTheCamp()
		{
			using (GameRun run = new GameRun())
			{
				// The first sign-in has no team yet, so entering the team leads to the start
				// member choice.
				run.LoginToEntryScreen();
				run.Send("LoginScene", "GuiEnterTeam");
				Assert.True(run.TickUntil(() => GameRun.Active("selectStartMemberWidget")), "no start member choice");

				// Confirming with no members picked is refused with a notice, and the choice stays.
				run.Send("selectStartMemberWidget", "Confirm");
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no notice");
				run.Send("Notice_Button", "OnClick");
				// Closing the notice only closes it. The name screen must not follow.
				Assert.False(GameRun.Active("createTeamNameWidget"));
				run.Send("StartMember1", "OnClick");
				run.Send("selectStartMemberWidget", "Confirm");
				Assert.True(GameRun.Active("createTeamNameWidget"), "no team name screen");

				// An empty name is refused with a notice, and the name screen stays.
				run.Send("createTeamNameWidget", "CreateTeam");
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no notice");
				run.Send("Notice_Button", "OnClick");
				Assert.False(NoticeWindow.instance.IsActive);
				Assert.Equal(SceneType.Intro, SceneLoader.Instance.CurrentSceneType);

				run.Send("inputTeamName", "OnInput", "Heroes");
				run.Send("createTeamNameWidget", "CreateTeam");
				// Creating the team returns to the login, so the client signs in again to enter
				// the camp.
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Login), "no way back to the login");

				run.LoginToEntryScreen();
				run.Send("LoginScene", "GuiEnterTeam");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no camp");
				Assert.Equal("Heroes", Session.Instance.teamInfo._id);
				// The picked members' type: the team has its initial races.
				Assert.Equal(new HashSet<int>(Core.BalanceManager.getTeamParameter().getInitialMonsterRaces(1)), new HashSet<int>(Session.Instance.teamInfo.monsters.ConvertAll(m => m.raceType)));
				Assert.True(run.TickUntil(() => ShowsText(Session.Instance.teamInfo.gold.ToString())), "the camp shows no gold");
			}
		}

		[Fact]
		public void AServerNotOkShowsItsMessageAndGoesNoFurther()
		{
			using (GameRun run = new GameRun())
			{
				Assert.True(run.TickUntil(() => GameRun.Active("serverWidgetPrefab(Clone)")), "no server list");
				GameServerInfo local = ServerList.Instance.GetServerInfo("Local");
				// The status and message are changed in the client's list before the server is
				// selected, so the selection sees them.
				local.status = "maintenance";
				local.message = "Back soon";
				run.Send("LoginScene", "GuiSelectServer", "Local");
				Assert.True(run.TickUntil(() => ShowsText("Back soon")), "no message");
				// No account creation window: the login stopped before any account was made.
				Assert.Null(CreateAccountLimitNoticeWindow.Instance);
			}
		}

		[Fact]
		public void ANewerServerVersionStopsTheLoginWithANotice()
		{
			using (GameRun run = new GameRun())
			{
				// One above the client's version makes the server newer than the client.
				run.server.Game.ServerVersion = Core.CoreVersion.version + 1;
				Assert.True(run.TickUntil(() => GameRun.Active("serverWidgetPrefab(Clone)")), "no server list");
				run.Send("LoginScene", "GuiSelectServer", "Local");
				Assert.True(run.TickUntil(() => ShowsText("Msg_SpecifiedError_InvalidVersion")), "no notice");
				Assert.Null(CreateAccountLimitNoticeWindow.Instance);
			}
		}
	}
}
