using Core;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class MonsterTacticsJobTests
	{
		[Fact]
		public void InfoShowsTheMonstersComputedStats()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Keepers");
				run.Send("btnMonsterInfo", "OnClick");
				MonsterInfo avatar = Session.Instance.teamInfo.getAvatar();
				Assert.True(run.TickUntil(() => ShowsText("LV." + avatar.level + "/" + avatar.maxLevel)
					&& ShowsText(avatar.getBattlePower().ToString()) && ShowsText(avatar.getMaxHp().ToString())), "no stats");
				// Its race sets a strong bit of the magic mask, so a label shows the strong text.
				Assert.True(ShowsText(Localizer.LT("code.incompatiblerelationinfowidget.cs.2")), "no resistance");

				// The next monster becomes the avatar.
				run.Send("MonsterInfoScene", "MoveNext");
				string uid = ShownUid();
				Assert.NotEqual(avatar._id, uid);
				run.Send("MonsterInfoScene", "SetAvatar");
				Assert.True(run.TickUntil(() => Session.Instance.teamInfo.avatar.monsterUid == uid), "no new avatar");
				Assert.True(GameRun.Active("teamLeaderMark"));
				run.Send("MonsterInfoScene", "Compare");
				Assert.True(run.TickUntil(() => Ready(SceneType.MonsterCompare)), "no comparison");
				run.Send("btnBack", "OnClick");
				Assert.True(run.TickUntil(() => Ready(SceneType.MonsterInfo)), "no way back to the info");
			}
		}

		[Fact]
		public void ASaleChangesTheTeamAndGoldButNotOfAColosseumMemberNorALockedMonster()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Sellers");
				bool drawn = false;
				GameClient.Instance.GotchaMonster(5, (type, response) => drawn = type == ResponseType.OK);
				Assert.True(run.TickUntil(() => drawn), "no free monster");
				EnterTeamAgain(run);
				var team = Session.Instance.teamInfo;
				MonsterInfo monster = team.monsters.Find(m => !team.isInTactics(m._id));
				int count = team.monsters.Count;
				int gold = team.gold;

				// The avatar stands in the colosseum formation: the sale is refused with a notice.
				run.Send("btnMonsterInfo", "OnClick");
				Assert.True(run.TickUntil(() => ShownUid() == team.avatar.monsterUid), "no info");
				run.Send("MonsterInfoScene", "Sell");
				Assert.True(run.TickUntil(() => ShowsText("code.monsterinfoscene.cs.5")), "no notice");
				Assert.False(MessageWindowOpen());
				run.Send("Notice_Button", "OnClick");

				for (int i = 0; i < count && ShownUid() != monster._id; i++) run.Send("MonsterInfoScene", "MoveNext");
				run.Send("MonsterInfoScene", "LockMonster");
				Assert.True(run.TickUntil(() => monster.isLocked), "not locked");
				Sell(run);
				run.TickUntil(() => false, 1f);
				Assert.Equal(count, team.monsters.Count);
				Assert.Equal(gold, team.gold);

				run.Send("MonsterInfoScene", "LockMonster");
				Assert.True(run.TickUntil(() => !monster.isLocked), "not unlocked");
				Sell(run);
				Assert.True(run.TickUntil(() => team.monsters.Count == count - 1), "not sold");
				Assert.Null(team.findMonster(monster._id));
				Assert.Equal(gold + monster.getPrice(), team.gold);
			}
		}

		[Fact]
		public void ASavedFormationComesBackInTheNextEnterTeam()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Tacticians");
				run.Send("btnTactics", "OnClick");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Tactics), "no tactics");
				FormationGrid grid = TacticsScene.Instance.formationGrid;
				MonsterTacticsInfo member = grid.teamTacticsInfo.personal.Find(t => !t.isLeader);
				string uid = member.monsterUid;
				int aggression = member.aggressionStep, priority = member.attackPriorityStep;
				// What a drag of the icon to the cell (1, 0) does.
				grid.teamTacticsInfo.change(uid, 1, 0);
				grid.IsDirty = true;

				// Its panel: the sliders, as opened, keep its steps; it becomes the leader.
				foreach (FormationGridIcon icon in UnityEngine.Object.FindObjectsOfType<FormationGridIcon>())
					if (icon.monsterInfo._id == uid) icon.SendMessage("BeginEditTactics");
				run.Send("personalTacticsRight", "OnSliderChange_AggressionStep");
				run.Send("personalTacticsRight", "OnSliderChange_AttackPriority");
				run.Send("personalTacticsRight", "SetLeader");

				run.Send("TacticsScene", "BackToPrev");
				Assert.True(run.TickUntil(() => UnityEngine.Object.FindObjectOfType<EditTacticsConfirmWindow>() != null), "no confirmation");
				run.Send("EditTacticsConfirmWindow", "Save");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no way back");

				EnterTeamAgain(run);
				MonsterTacticsInfo placed = Session.Instance.teamInfo.tactics.find(uid);
				Assert.Equal(1, placed.posx);
				Assert.Equal(0, placed.posy);
				Assert.True(placed.isLeader);
				Assert.Single(Session.Instance.teamInfo.tactics.personal.FindAll(t => t.isLeader));
				Assert.Equal(aggression, placed.aggressionStep);
				Assert.Equal(priority, placed.attackPriorityStep);
			}
		}

		[Fact]
		public void TheCollectionFiltersByRoleAndRefusesAFilterThatLeavesNothing()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Collectors");
				run.Send("btnMonsterCollection", "OnClick");
				int all = 0;
				int[] ofRole = new int[8];
				foreach (MonsterRaceInfo race in BalanceManager.getMonsterParameter().raceInfoMap.Values)
				{
					if (!race.collectable || race.isOffering) continue;
					all++;
					ofRole[race.battleType]++;
				}
				int some = System.Array.FindIndex(ofRole, n => n > 0), none = System.Array.IndexOf(ofRole, 0);
				// Twenty a page: the page label counts from 1 to the pages there are.
				Assert.True(run.TickUntil(() => LabelText("LabelPageNo") == "1/" + ((all + 19) / 20) && LabelText("LabelCollectCount").EndsWith("/" + all)), "no collection");

				run.Send("role" + some, "Apply");
				string role = MonsterDescTool.BuildBattleTypeName(some);
				Assert.Equal(role, LabelText("LabelRoleFilter"));
				Assert.EndsWith("/" + ofRole[some], LabelText("LabelCollectCount"));

				// A role no collectable race has is refused with a notice; the filter stays.
				run.Send("role" + none, "Apply");
				Assert.True(run.TickUntil(() => ShowsText("code.monstercollectionlistwidget.cs.18")), "no notice");
				Assert.Equal(role, LabelText("LabelRoleFilter"));
				Assert.EndsWith("/" + ofRole[some], LabelText("LabelCollectCount"));
				run.Send("btnBack", "OnClick");
				Assert.True(run.TickUntil(() => Ready(SceneType.Camp)), "no way back to the camp");
			}
		}

		static void EnterTeamAgain(GameRun run)
		{
			SceneLoader.Instance.Load(SceneType.Login);
			run.LoginToEntryScreen();
			run.Send("LoginScene", "GuiEnterTeam");
			Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no camp");
		}

		static string ShownUid()
		{
			return SceneParam.Instance<MonsterInfoSceneParams>().MonsterUid;
		}

		static void Sell(GameRun run)
		{
			run.Send("MonsterInfoScene", "Sell");
			for (int i = 0; i < 2; i++)
			{
				Assert.True(run.TickUntil(MessageWindowOpen), "no confirmation");
				run.Send("Button_Yes", "OnClick");
			}
		}

		static bool MessageWindowOpen()
		{
			return UnityEngine.Object.FindObjectOfType<MessageWindow>() != null;
		}

		static string LabelText(string name)
		{
			UnityEngine.GameObject label = UnityEngine.GameObject.Find(name);
			return label == null ? "" : label.GetComponent<UILabel>().text;
		}
	}
}
