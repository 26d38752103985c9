using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// A run of the game as the Player hosts it, against the server stand-in on a free loopback
	/// port: a fresh engine, fresh PlayerPrefs, the login server pointed at the stand-in.
	/// </summary>
	public sealed class GameRun : IDisposable
	{
		public readonly GameServer.Server server;

		public GameRun()
		{
			PlayerLoop.Reset();
			Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.json"));
			PlayerPrefs.DeleteAll();
			server = new GameServer.Server(0, 0, null);
			// The server's draws, the battles' seeds among them, are the same in every run, and so are
			// the battles' outcomes.
			typeof(GameServer.Game).GetField("_random", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(server.Game, new System.Random(1));
			server.Start();
			ServerList.Instance.LoginServer.Port = server.Port;
			SceneLoader.Instance.Load(SceneType.Login);
		}

		/// <summary>
		/// Runs frames, at the Player's pace, until done says so; false when it has not within the
		/// time. Game time keeps step with the clock, as the game's own timeouts expect.
		/// </summary>
		public bool TickUntil(Func<bool> done, float seconds = 15f)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				if (clock.Elapsed.TotalSeconds > seconds) return false;
				PlayerLoop.Tick(1f / 30f);
				Thread.Sleep(33);
			}
			return true;
		}

		/// <summary>
		/// What a button wired to the handler does, as the Player's send: the message to the active
		/// object of that name, or carrying a component of that class.
		/// </summary>
		public void Send(string objectName, string method, string arg = null)
		{
			GameObject target = GameObject.Find(objectName);
			foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				if (target == null && behaviour.GetType().Name == objectName) target = behaviour.gameObject;
			Assert.True(target != null, "no active object " + objectName);
			if (arg == null) target.SendMessage(method, SendMessageOptions.RequireReceiver);
			else target.SendMessage(method, arg, SendMessageOptions.RequireReceiver);
		}

		public static bool Active(string objectName)
		{
			return GameObject.Find(objectName) != null;
		}

		/// <summary>
		/// Whether an active label shows exactly the text.
		/// </summary>
		public static bool ShowsText(string text)
		{
			foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
				if (label.text == text) return true;
			return false;
		}

		/// <summary>
		/// Frames as fast as they go: a battle plays its waves in game time.
		/// </summary>
		public static bool Play(Func<bool> done, int frames = 6000)
		{
			for (int i = 0; i < frames; i++)
			{
				if (done()) return true;
				PlayerLoop.Tick(1f / 30f);
				Thread.Sleep(1);
			}
			return done();
		}

		public static bool Ready(SceneType scene)
		{
			return SceneLoader.Instance.CurrentSceneType == scene && !UnifiedSceneManager.Instance.Switching;
		}

		/// <summary>
		/// Picks the server, agrees to the account notice and waits for the entry screen.
		/// </summary>
		public void LoginToEntryScreen()
		{
			Assert.True(TickUntil(() => Active("serverWidgetPrefab(Clone)")), "no server list");
			Send("LoginScene", "GuiSelectServer", "Local");
			Assert.True(TickUntil(() => EntryScreen() || CreateAccountLimitNoticeWindow.Instance != null), "no login");
			if (CreateAccountLimitNoticeWindow.Instance != null)
			{
				Send("chkAgree", "OnClick");
				Send("CreateAccountLimitNoticeWindow", "OnCheck");
				Send("CreateAccountLimitNoticeWindow", "OnOK");
				Assert.True(TickUntil(EntryScreen), "no entry screen");
			}
		}

		static bool EntryScreen()
		{
			return Active("loginSuccessUI") && !Active("serverListWidget");
		}

		/// <summary>
		/// A new account's way into the camp, as the login job goes: the starting members are
		/// picked and the team is named on the Intro level, then entered from the login's entry screen.
		/// </summary>
		public void EnterCampWithNewTeam(string teamName)
		{
			LoginToEntryScreen();
			Send("LoginScene", "GuiEnterTeam");
			Assert.True(TickUntil(() => Active("selectStartMemberWidget")), "no start member choice");
			Send("StartMember1", "OnClick");
			Send("selectStartMemberWidget", "Confirm");
			Assert.True(Active("createTeamNameWidget"), "no team name screen");
			Send("inputTeamName", "OnInput", teamName);
			Send("createTeamNameWidget", "CreateTeam");
			Assert.True(TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Login), "no way back to the login");
			LoginToEntryScreen();
			Send("LoginScene", "GuiEnterTeam");
			Assert.True(TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no camp");
		}

		public void Dispose()
		{
			server.Stop();
			PlayerLoop.Reset();
		}
	}
}
