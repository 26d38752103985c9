using Core;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	/// <summary>
	/// Recruiting and shops from the camp: the pub's gotcha, the cash store and the material shop.
	/// A new team has 50 crystal and no honor points.
	/// </summary>
	public class ShopJobTests
	{
		[Fact]
		public void ACrystalDrawAddsTheMonsterForItsPriceUntilTheCrystalRunsOutAndThePubBuysItBack()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Drawers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				int monsters = team.monsters.Count;
				int price = BalanceManager.getMonsterParameter().crystalRangeRouletteInfo.price;
				// Enough crystal for one draw but not two, so the second barrel is refused.
				Assert.True(team.crystal >= price && team.crystal < 2 * price);
				int crystal = team.crystal;

				run.Send("btnPub", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
				run.Send("PubScene", "DoGotchaByCrystal");
				Assert.True(run.TickUntil(() => GameRun.Active("SlotLeft")), "no gotcha");
				run.Send("SlotLeft", "Select");
				Assert.True(run.TickUntil(() => team.monsters.Count == monsters + 1), "no monster drawn");
				// The drawn monster is added at the end of the list, at the old count.
				Assert.True(run.TickUntil(() => ShowsText(MonsterDescTool.getName(team.monsters[monsters]))), "the slot shows no monster");
				Assert.Equal(crystal - price, team.crystal);

				// Too little crystal for the next barrel: the server's refusal shows, nothing is drawn.
				run.Send("SlotCenter", "Select");
				Assert.True(run.TickUntil(() => ShowsText("Msg_SpecifiedError_NotEnoughCrystal")), "no refusal");
				// A refused draw changes neither the monsters nor the crystal.
				Assert.Equal(monsters + 1, team.monsters.Count);
				Assert.Equal(crystal - price, team.crystal);

				// The drawn monster is sold at the pub for its price.
				MonsterInfo drawn = team.monsters[monsters];
				int gold = team.gold;
				// The pub is opened again to sell from its first view.
				run.Send("btnPub", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
				run.Send("PubScene", "SelectSell");
				// Rows follow list positions, so the drawn monster's row is the old count.
				run.Send("Row" + monsters, "OnClick");
				run.Send("PubScene", "OnSelect");
				Assert.True(ShowsText(drawn.getPrice().ToString()), "no sell price");
				run.Send("PubScene", "Sell");
				run.Send("MessageWindow", "OnYes");
				Assert.True(run.TickUntil(() => team.findMonster(drawn._id) == null), "not sold");
				Assert.Equal(gold + drawn.getPrice(), team.gold);
			}
		}

		[Fact]
		public void TheHonorPointAndTenMonsterDrawsAreRefusedWithoutTheirPrice()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Honorless");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				int monsters = team.monsters.Count;
				run.Send("btnPub", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
				run.Send("PubScene", "DoGotchaByHonorPoint");
				Assert.True(run.TickUntil(() => GameRun.Active("SlotLeft")), "no gotcha");
				run.Send("SlotLeft", "Select");
				Assert.True(run.TickUntil(() => ShowsText("Msg_SpecifiedError_NotEnoughHonorPoint")), "no refusal");
				Assert.Equal(monsters, team.monsters.Count);
				// A new team has no honor points, so the honor draw is refused.
				Assert.Equal(0, team.honorPoint);

				// Ten draws cost ten times the crystal price: more than a new team has.
				int crystal = team.crystal;
				// The notice is closed before the pub opens again.
				run.Send("Notice_Button", "OnClick");
				run.Send("btnPub", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("PubScene(Clone)")), "no pub");
				// The ten-draw info must be loaded before DoGotcha10 is sent.
				Assert.True(run.TickUntil(() => GameRun.Active("FixedGradeRoot")), "no ten-draw info");
				run.Send("PubScene", "DoGotcha10");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Gotcha10), "no ten draws");
				run.Send("Gotcha10SlotWidget", "Select");
				Assert.True(run.TickUntil(() => ShowsText("Msg_SpecifiedError_NotEnoughCrystal")), "no ten-draw refusal");
				Assert.Equal(monsters, team.monsters.Count);
				Assert.Equal(crystal, team.crystal);
			}
		}

		[Fact]
		public void GoldBoughtWithCrystalInTheCashStore()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Buyers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				int gold = team.gold, crystal = team.crystal;
				OpenCashStore(run);
				run.Send("item_gold_10000", "Buy");
				run.Send("MessageWindow", "OnYes");
				Assert.True(run.TickUntil(() => ShowsText("code.cashstoreitemwidget.cs.25")), "no notice");
				// The item gives 10000 gold for 10 crystal.
				Assert.Equal(gold + 10000, team.gold);
				Assert.Equal(crystal - 10, team.crystal);
				// The info bar must show the new gold, not the old.
				Assert.True(ShowsText(team.gold.ToString()), "the info bar shows the old gold");
			}
		}

		[Fact]
		public void TheMaterialShopRefreshTakesItsPrice()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Crafters");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				int crystal = team.crystal;
				int price = BalanceManager.getTeamParameter().matShopRefreshPrice;
				run.Send("btnBag", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("BagListWidget")), "no bag");
				run.Send("BagListWidget", "Select_Buy");
				// The shop list must arrive before a refresh can be asked for.
				Assert.True(run.TickUntil(() => MatShopManager.Instance.MatShopSalesTable.Count > 0), "no shop list");
				run.Send("BagListWidget", "RefreshShop");
				run.Send("MessageWindow", "OnYes");
				Assert.True(run.TickUntil(() => team.crystal == crystal - price), "no refresh");
				// The price is shown as a loss; for example, a price of 5 shows "-5".
				Assert.True(ShowsText("-" + price), "no refresh price");
			}
		}

		static void OpenCashStore(GameRun run)
		{
			run.Send("btnCashStore", "OnClick");
			Assert.True(run.TickUntil(() => CashStoreWindow.ActiveWindow != null), "no cash store");
		}
	}
}
