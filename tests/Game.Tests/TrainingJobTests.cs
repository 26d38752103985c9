using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class TrainingJobTests
	{
		[Fact]
		public void AMonsterIsStrengthenedWithAnOfferingPickedAtMercSelect()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Trainers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				MonsterInfo cost = FreeGotcha(run);
				// Both costs are read before the offering, because it consumes the cost monster
				// and changes the team's gold.
				int gold = team.gold - BalanceManager.getMonsterParameter().calcStrengthenCostGold(main.grade, main.level, cost.grade, cost.level);
				Reward.RewardInfo expected = new Reward.RewardInfo();
				// The expected result is built from the avatar's values before the strengthen, and
				// the asserts below compare it with the values after.
				Reward.createStrengthenResultInfo(team, main._id, main.grade, main.level, main.maxLevel, main.exp, cost.grade, cost.raceType, cost.level, 0, ref expected);

				PickOffering(run, "Strengthen", cost);
				run.Send("MessageWindow", "OnYes");

				Assert.True(run.TickUntil(() => GameRun.Active("MonsterStrengthenResultWidget")), "no result");
				Assert.Null(team.findMonster(cost._id));
				Assert.Equal(gold, team.gold);
				Assert.Equal(expected.monsterExps[0].newLevel, main.level);
				Assert.Equal(expected.monsterExps[0].newExp, main.exp);
			}
		}

		[Fact]
		public void AnOfferingRaisesTheEvolutionExpForItsGold()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Evolvers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				MonsterInfo cost = FreeGotcha(run);
				MonsterParameter param = BalanceManager.getMonsterParameter();
				int gold = team.gold - param.getEvolutionCost(main.grade, cost.grade);
				int exp = param.getEvolutionExp(main.grade, cost.grade, cost.raceType);
				// The gain must be nonzero for the evolutionExp check to show anything, and small
				// enough that the grade is expected to stay the same.
				Assert.InRange(exp, 1, 99);
				int grade = main.grade;

				PickOffering(run, "Evolution", cost);
				run.Send("MessageWindow", "OnYes");

				Assert.True(run.TickUntil(() => GameRun.Active("MonsterTrainingResultWidget")), "no result");
				Assert.Null(team.findMonster(cost._id));
				Assert.Equal(gold, team.gold);
				Assert.Equal(exp, main.evolutionExp);
				Assert.Equal(grade, main.grade);
			}
		}

		[Fact]
		public void TooLittleGoldForTheOfferingsSendsNoStrengthen()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Paupers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				MonsterInfo cost = FreeGotcha(run);
				// One gold short of the price, so the notice must appear and no confirmation
				// window may open.
				team.gold = BalanceManager.getMonsterParameter().calcStrengthenCostGold(main.grade, main.level, cost.grade, cost.level) - 1;

				PickOffering(run, "Strengthen", cost);
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no notice");
				Assert.False(GameRun.Active("MessageWindow"));
				Assert.Same(cost, team.findMonster(cost._id));
				// A new team's avatar is expected to still be at level 1 when no strengthen has
				// been sent.
				Assert.Equal(1, main.level);
			}
		}

		[Fact]
		public void ARemodelTakesItsGoldAndPointsAndRaisesTheLevel()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Remodelers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				MonsterParameter param = BalanceManager.getMonsterParameter();
				// Prices for remodel level 0, the level a new avatar is expected to start from
				// before reaching 1.
				int gold = team.gold - param.calcRemodelGoldPrice(0);
				int points = team.curRemodelPoint - param.calcRemodelPoint(0);

				OpenTrainingMenu(run, "Remodel");
				run.Send("MonsterRemodelWidget", "DoRemodel");
				run.Send("MessageWindow", "OnYes");
				Assert.True(run.TickUntil(() => main.remodelLevel == 1), "no remodel");
				Assert.Equal(gold, team.gold);
				Assert.Equal(points, team.curRemodelPoint);
				// Battle power is read only after the remodel, so the shown text must reflect the
				// new level.
				Assert.True(run.TickUntil(() => ShowsText(main.getBattlePower().ToString())), "the new battle power is not shown");
			}
		}

		/// <summary>
		/// From the camp to the blacksmith, where the first craft is picked and asked for.
		/// </summary>
		static void CraftFirst(GameRun run)
		{
			run.Send("MainScene", "MoveToBlackSmith");
			Assert.True(run.TickUntil(() => GameRun.Active("ItemWidget(Clone)")), "no craft list");
			FirstDirectCraft().SendMessage("OnClick");
			run.Send("CraftItemListWidget", "Craft");
			run.Send("MessageWindow", "OnYes");
		}

		/// <summary>
		/// The first craft of the list that is one step, not an auto craft of a whole sequence.
		/// </summary>
		static CraftItemWidget FirstDirectCraft()
		{
			foreach (CraftItemWidget widget in Object.FindObjectsOfType<CraftItemWidget>())
				if (!widget.craftInfo.isAuto) return widget;
			// Null when every listed craft is an auto craft, so callers then fail on the null.
			return null;
		}

		/// <summary>
		/// At the blacksmith the first craft's materials are bought and the item crafted and equipped;
		/// gold: the team's gold before the craft.
		/// </summary>
		static CraftInfo CraftFirstItem(GameRun run, out int gold)
		{
			run.Send("MainScene", "MoveToBlackSmith");
			Assert.True(run.TickUntil(() => GameRun.Active("ItemWidget(Clone)")), "no craft list");
			CraftInfo craft = FirstDirectCraft().craftInfo;
			foreach (Tuple2 cost in craft.costItems)
			{
				ItemBuyWindow.Buy(cost.x, 1, cost.y, null);
				run.Send("ItemBuyWindow", "Ok");
				// Each purchase waits until the buy window is gone, so the next Buy does not meet
				// an open one.
				Assert.True(run.TickUntil(() => ItemBuyWindow.Instance == null), "no material bought");
			}

			run.Send("TrainingCenterScene", "BackToPrev");
			Assert.True(run.TickUntil(() => Object.FindObjectOfType<MainScene>() != null), "no camp");
			// Gold is read after the materials are bought, so the difference the test checks is
			// the craft's own gold.
			gold = Session.Instance.teamInfo.gold;
			CraftFirst(run);
			return craft;
		}

		[Fact]
		public void AWeaponIsCraftedFromBoughtMaterialsAndEquipped()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Forgers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				int gold;
				CraftInfo craft = CraftFirstItem(run, out gold);
				Assert.True(run.TickUntil(() => main.equipWeapon.itemType == craft.resultItemType), "no weapon crafted");
				Assert.Equal(craft.resultItemLevel, main.equipWeapon.itemLevel);
				Assert.Equal(gold - craft.costGold, team.gold);
				foreach (Tuple2 cost in craft.costItems)
					Assert.Equal(0, team.countItem(cost.x));

				// The next grade's weapon is offered as one auto craft of the steps still to go.
				ItemTable items = BalanceManager.getItemTable();
				// An auto craft costs the sum of the gold of the single crafts it chains.
				int autoGold = items.findCraft(craft.resultItemType, 2).costGold + items.findCraft(1011, 1).costGold;
				Assert.True(run.TickUntil(() => Object.FindObjectsOfType<CraftItemWidget>().Any(w => w.craftInfo.isAuto && w.craftInfo.resultItemType == 1011 && w.craftInfo.costGold == autoGold)), "no auto craft");
			}
		}

		[Fact]
		public void ASalvagedWeaponGivesBackItsMaterialsAndGold()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Salvagers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				int gold;
				CraftInfo craft = CraftFirstItem(run, out gold);
				Assert.True(run.TickUntil(() => main.equipWeapon.itemType == craft.resultItemType), "no weapon crafted");
				CraftInfo back = BalanceManager.getItemTable().salvageCraftedItem(craft.resultItemType, craft.resultItemLevel);
				// Gold is read again after the craft, so only the salvage refund is counted.
				gold = team.gold;

				run.Send("ItemWidget(Clone)", "OnClick");
				run.Send("CraftItemListWidget", "Salvage");
				run.Send("ItemSalvageWindow", "Ok");
				run.Send("MessageWindow", "OnYes");
				// An itemType of -1 marks the weapon slot as emptied by the salvage.
				Assert.True(run.TickUntil(() => main.equipWeapon.itemType == -1), "no salvage");
				Assert.Equal(gold + back.costGold, team.gold);
				foreach (Tuple2 item in back.costItems)
					Assert.Equal(item.y, team.countItem(item.x));
			}
		}

		[Fact]
		public void ACraftWithoutItsMaterialsIsRefusedAtTheBlackSmith()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Smiths");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				MonsterInfo main = team.getAvatar();
				int gold = team.gold;
				int weapon = main.equipWeapon.itemType;

				CraftFirst(run);
				Assert.True(run.TickUntil(() => ShowsText("code.bagscene.cs.1")), "no notice");
				// Waits half a second more, so a late craft reply would still show in the gold or
				// weapon checks.
				run.TickUntil(() => false, 0.5f);
				Assert.Equal(gold, team.gold);
				Assert.Equal(weapon, main.equipWeapon.itemType);
			}
		}

		/// <summary>
		/// A new team's monsters all stand in its colosseum tactics, which MercSelect refuses as
		/// offerings: the day's free gotcha at the pub brings one that is not.
		/// </summary>
		static MonsterInfo FreeGotcha(GameRun run)
		{
			MonsterTeamScheme team = Session.Instance.teamInfo;
			int monsters = team.monsters.Count;
			run.Send("btnPub", "OnClick");
			Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
			run.Send("PubScene", "DoGotchaByFree");
			Assert.True(run.TickUntil(() => GameRun.Active("SlotLeft")), "no gotcha");
			run.Send("SlotLeft", "Select");
			Assert.True(run.TickUntil(() => team.monsters.Count == monsters + 1), "no gotcha");
			run.Send("btnPub", "OnClick");
			Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
			run.Send("btnCamp", "OnClick");
			Assert.True(run.TickUntil(() => GameRun.Ready(SceneType.Camp)), "no camp");
			// The gotcha appends the new monster, so it sits at the old count's index.
			return team.monsters[monsters];
		}

		static void OpenTrainingMenu(GameRun run, string menu)
		{
			run.Send("MainScene", "MoveToTrainingCenter");
			Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.TrainingCenter), "no training center");
			run.Send("TrainingCenterScene", "SelectMenu", menu);
		}

		/// <summary>
		/// From the camp to the menu's offering list, where the monster is picked and offered.
		/// </summary>
		static void PickOffering(GameRun run, string menu, MonsterInfo cost)
		{
			OpenTrainingMenu(run, menu);
			// The widget name is built from the menu, so menu must name an existing
			// Monster…Widget.
			run.Send("Monster" + menu + "Widget", "SelectOfferingMonster");
			// Entries of the offering list are named by monster _id.
			Assert.True(run.TickUntil(() => GameRun.Active(cost._id)), "no offering list");
			run.Send(cost._id, "OnClick");
			run.Send("listWidget", "DoIt");
		}
	}
}
