using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class NoticeOptionJobTests
	{
		static JObject Event(string id, int eventType, JObject data, long endDate = long.MaxValue)
		{
			// Start 0 and the default end long.MaxValue keep an event current unless an end is
			// given.
			return new JObject { ["_id"] = id, ["eventType"] = eventType, ["startDate"] = 0, ["endDate"] = endDate, ["data"] = data };
		}

		[Fact]
		public void TheServersNoticesShowInOrderOnTheEntryScreen()
		{
			using (GameRun run = new GameRun())
			{
				// Added out of order, so the entry screen must sort them by eventOrder.
				run.server.Game.ServiceEvents.Add(Event("late", 1, new JObject { ["eventMessage"] = "Second", ["eventOrder"] = 2 }));
				run.server.Game.ServiceEvents.Add(Event("early", 1, new JObject { ["eventMessage"] = "First", ["eventOrder"] = 1 }));
				run.server.Game.ServiceEvents.Add(Event("empty", 1, new JObject { ["eventMessage"] = "", ["eventOrder"] = 0 }));
				// An end of 1 puts this event's end in the past.
				run.server.Game.ServiceEvents.Add(Event("over", 1, new JObject { ["eventMessage"] = "Over", ["eventOrder"] = 0 }, 1));
				run.server.Game.ServiceEvents.Add(Event("image", 2, new JObject { ["eventMessage"] = "Image" }));
				run.LoginToEntryScreen();
				// Notices appear by eventOrder, lowest first, joined by a blank line.
				Assert.True(run.TickUntil(() => ShowsText("First\n\nSecond")), "no notices");

				run.Send("LoginScene", "GuiPopUpAnnouncement");
				Assert.True(run.TickUntil(() => GameRun.Active("AnnouncementWindow")), "no announcement window");
			}
		}

		[Fact]
		public void TheLoginGiftIsGrantedOnceADay()
		{
			using (GameRun run = new GameRun())
			{
				// The gift holds 30 crystal, which the mail must carry.
				run.server.Game.ServiceEvents.Add(Event("gift", 5, new JObject { ["reward"] = new JObject { ["crystal"] = 30 } }));
				run.EnterCampWithNewTeam("Gifted");
				Assert.True(run.TickUntil(() => GameRun.Active("DailyRewardWindow")), "no daily reward");
				run.Send("DailyRewardWindow", "Ok");
				Assert.True(run.TickUntil(() => Session.Instance.teamInfo.mailList.Exists(m => m.title == "LoginGift")), "no login gift");
				Assert.Equal(30, Session.Instance.teamInfo.mailList.Find(m => m.title == "LoginGift").crystal);
				// Once the gift is taken, the client does not ask for it again.
				Assert.False(GameClient.Instance.ShouldParticipateLoginGiftEvent());
			}
		}

		[Fact]
		public void ADailyQuestWaitingForItsRewardIsNotifiedOnceInTheCamp()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Questers");
				Assert.True(run.TickUntil(() => GameRun.Active("DailyRewardWindow")), "no daily reward");
				// The quest is marked before the reward window closes, so the camp's check after
				// it finds the quest waiting.
				Session.Instance.teamInfo.dailyQuest[0].result = Core.AchievementResultType.WaitForComplete;
				run.Send("DailyRewardWindow", "Ok");
				Assert.True(run.TickUntil(() => DialogWidget.IsVisible), "no notice of the daily quest");

				// Answered once, it is not asked again.
				DialogWidget.Close();
				// A second check after the dialog is closed must not open it again.
				AchievementNotifer.Instance.Check();
				// Half a second with a condition never true gives any dialog time to appear.
				run.TickUntil(() => false, 0.5f);
				Assert.False(DialogWidget.IsVisible);
			}
		}

		[Fact]
		public void APasswordChangeIsConfirmedAndTakesEffect()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Keyed");
				// Read from the server, since the window needs the current password.
				string oldPassword = Password(run);
				OpenPasswordWindow(run);
				run.Send("inputOldPw", "OnInput", oldPassword);
				run.Send("inputNewPw", "OnInput", "newpass42");
				run.Send("ChangePasswordWindow", "Ok");
				Assert.True(run.TickUntil(() => GameRun.Active("AccountConfirmWindow")), "no confirmation");
				run.Send("AccountConfirmWindow", "Ok");
				Assert.True(run.TickUntil(() => ShowsText("code.changepasswordwindow.cs.2")), "no success notice");
				// The new password must reach both the local save and the server.
				Assert.Equal("newpass42", LocalSaveData.UserPassword);
				Assert.Equal("newpass42", Password(run));
				Assert.Null(ChangePasswordWindow.Instance);
			}
		}

		[Fact]
		public void AnEmptyOrInvalidFieldOrAWrongOldPasswordIsRefused()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Locked");
				string oldPassword = Password(run);
				ChangePasswordWindow window = OpenPasswordWindow(run);

				// An empty new password or one not of 6 to 12 letters or digits: no request.
				foreach (string[] pair in new[] { new[] { oldPassword, "" }, new[] { "", "newpass42" }, new[] { oldPassword, "new pass" } })
				{
					// The fields are set directly, with no input events.
					window.labelOldPw.text = pair[0];
					window.labelNewPw.text = pair[1];
					run.Send("ChangePasswordWindow", "Ok");
					// The check is local and immediate, so there is no wait, and no confirmation
					// follows.
					Assert.True(ShowsText("code.changepasswordwindow.cs.1"));
					Assert.False(GameRun.Active("AccountConfirmWindow"));
					run.Send("Notice_Button", "OnClick");
					Assert.False(NoticeWindow.instance.IsActive);
				}

				// A wrong old password is refused by the server; the window stays.
				window.labelOldPw.text = "wrong1234";
				window.labelNewPw.text = "newpass42";
				run.Send("ChangePasswordWindow", "Ok");
				// The confirmation is answered, so the request reaches the server, which refuses
				// it.
				run.Send("AccountConfirmWindow", "Ok");
				Assert.True(run.TickUntil(() => ShowsText("code.changepasswordwindow.cs.3")), "no wrong password notice");
				Assert.Equal(oldPassword, Password(run));
				Assert.NotNull(ChangePasswordWindow.Instance);
			}
		}

		[Fact]
		public void LogoutReturnsToTheLoginSceneAndAClearedCacheMakesANewAccount()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Leaving");
				run.Send("Session", "Logout");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Login), "no login scene");
				Assert.Null(Session.Instance.teamInfo);
				// After the logout the client again offers the login gift.
				Assert.True(GameClient.Instance.ShouldParticipateLoginGiftEvent());
				run.LoginToEntryScreen();
				// The entry screen shows the cached account's team.
				Assert.True(ShowsText("Leaving"), "not the same account");

				// With the account cache cleared, the next login makes a new account.
				run.Send("LoginScene", "GuiClearAccountCache");
				Assert.True(run.TickUntil(() => GameRun.Active("serverWidgetPrefab(Clone)")), "no server list");
				run.Send("LoginScene", "GuiSelectServer", "Local");
				// The account creation window shows that a new account is being made.
				Assert.True(run.TickUntil(() => CreateAccountLimitNoticeWindow.Instance != null), "no new account");
			}
		}

		// The account's password as the server keeps it.
		static string Password(GameRun run)
		{
			string password = null;
			// The callback returns true. password stays null until the reply, which the wait
			// relies on.
			GameClient.Instance.GetAccountIdPwByTeamName(Session.Instance.teamInfo._id, (type, data) => { password = (string)data["password"]; return true; });
			Assert.True(run.TickUntil(() => password != null), "no password");
			return password;
		}

		static ChangePasswordWindow OpenPasswordWindow(GameRun run)
		{
			// Both are direct messages, so the window must exist at once, without a wait.
			run.Send("btnOption", "ShowOptionWindow");
			run.Send("OptionWindow", "ChangePassword");
			Assert.NotNull(ChangePasswordWindow.Instance);
			return ChangePasswordWindow.Instance;
		}
	}
}
