using Xunit;

namespace Game.Tests
{
	public class LoginJobTests
	{
		[Fact]
		public void ANewAccountNamesItsTeamAndEntersTheCamp()
		{
			using (GameRun run = new GameRun())
			{
				run.LoginToEntryScreen();
				run.Send("LoginScene", "GuiEnterTeam");
				Assert.True(run.TickUntil(() => GameRun.Active("createTeamNameWidget")), "no team name screen");

				// An empty name is refused with a notice, and the name screen stays.
				run.Send("createTeamNameWidget", "CreateTeam");
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no notice");
				run.Send("Notice_Button", "OnClick");
				Assert.False(NoticeWindow.instance.IsActive);
				Assert.Equal(SceneType.Intro, SceneLoader.Instance.CurrentSceneType);

				run.Send("inputTeamName", "OnInput", "Heroes");
				run.Send("createTeamNameWidget", "CreateTeam");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Login), "no way back to the login");

				run.LoginToEntryScreen();
				run.Send("LoginScene", "GuiEnterTeam");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no camp");
				Assert.Equal("Heroes", Session.Instance.teamInfo._id);
				Assert.NotEmpty(Session.Instance.teamInfo.monsters);
			}
		}
	}
}
