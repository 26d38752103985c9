using Core;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BagJobTests
	{
		/// <summary>
		/// Opens the bag, buys the first shop item with gold and returns it. It expects an empty
		/// inventory beforehand, since it waits for exactly one item.
		/// </summary>
		private static ItemSchema BuyFirstShopItem(GameRun run)
		{
			MonsterTeamScheme team = Session.Instance.teamInfo;
			run.Send("btnBag", "OnClick");
			Assert.True(run.TickUntil(() => GameRun.Ready(SceneType.Bag)), "no bag");
			run.Send("BagListWidget", "Select_Buy");
			Assert.True(run.TickUntil(() => GameRun.Active("ItemWidget(Clone)")), "no shop items");
			run.Send("ItemWidget(Clone)", "OnClick");
			// The price is read before the purchase so that the gold left afterwards can be
			// predicted.
			MatShopSalesItem sale = MatShopManager.Instance.FindSalesItem(GameObject.Find("ItemWidget(Clone)").GetComponent<ItemWidget>().ItemType);
			// The gold check below only holds for an item sold for gold.
			Assert.Equal("gold", sale.currency);
			int gold = team.gold - sale.price;
			run.Send("BagListWidget", "BuyItem");
			run.Send("ItemBuyWindow", "Ok");
			Assert.True(run.TickUntil(() => team.countAllNumItems() == 1), "nothing bought");
			Assert.Equal(gold, team.gold);
			return team.inventory[0];
		}

		[Fact]
		public void AShopItemIsBoughtWithGoldAndSoldFromTheBag()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Peddlers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				ItemSchema item = BuyFirstShopItem(run);
				// The sell price is looked up before the sale, so the expected gold counts it once
				// on top of what the purchase left.
				int gold = team.gold + BalanceManager.getItemTable().getItemSellPrice(item.itemType);

				run.Send("BagListWidget", "Select_Sell");
				// Waits until the listed widget is the bought item, so the click below sells that
				// item and no other.
				Assert.True(run.TickUntil(() => GameRun.Active("ItemWidget(Clone)") && GameObject.Find("ItemWidget(Clone)").GetComponent<ItemWidget>().ItemUid == item.itemUid), "no bag items");
				run.Send("ItemWidget(Clone)", "OnClick");
				run.Send("BagListWidget", "SellItem");
				run.Send("ItemSellWindow", "Ok");

				Assert.True(run.TickUntil(() => team.gold == gold), "not sold");
				Assert.Equal(0, team.countAllNumItems());
				Assert.Null(team.findItem(item.itemUid));
			}
		}

		[Fact]
		public void ASoldOutShopItemOffersNoBuy()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Hoarders");
				BuyFirstShopItem(run);

				// The single purchase leaves the item sold out, so only the can't-buy button
				// shows.
				Assert.True(GameRun.Active("buttonCantBuy"));
				Assert.False(GameRun.Active("buttonBuyGold"));
			}
		}

		[Fact]
		public void ABlueprintIsBoughtWithGoldInTheShop()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Smiths");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				int gold = team.gold - BalanceManager.getItemTable().blueprintWeaponRouletteInfo.price;

				run.Send("btnCashStore", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("item_blueprint_weapon")), "no blueprint in the shop");
				run.Send("item_blueprint_weapon", "Buy");
				run.Send("MessageWindow", "OnYes");

				Assert.True(run.TickUntil(() => GameRun.Active("RewardWindow")), "no reward");
				Assert.Equal(gold, team.gold);
				// Single holds because a new team's inventory is empty before the blueprint
				// arrives.
				Assert.True(ItemTypeUtil.isBlueprint(Assert.Single(team.inventory).itemType));
			}
		}

		[Fact]
		public void TheBagIsUpgradedInTheTeamInfoAndAShortPurseIsRefused()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Packers");
				MonsterTeamScheme team = Session.Instance.teamInfo;
				TeamParameter param = BalanceManager.getTeamParameter();
				int storage = (int)TeamSkillType.Storage;
				// The upgrade takes a new team's storage skill to level 2, so its cost is that of
				// level 2.
				int gold = team.gold - param.getTeamSkillUpgradeGold(storage, 2);
				run.Send("btnBag", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Ready(SceneType.Bag)), "no bag");
				run.Send("BagListWidget", "UpgradeBag");
				Assert.True(run.TickUntil(() => GameRun.Ready(SceneType.TeamInfo) && GameRun.ShowsText("TeamSkillName_Storage")), "no storage upgrade");

				run.Send("TeamSkillUpgradeWidget", "Upgrade");
				Assert.True(run.TickUntil(() => team.getTeamSkillLevel(storage) == 2), "not upgraded");
				Assert.Equal(gold, team.gold);
				Assert.Equal(param.calcMaxNumItems(2), team.getMaxNumItems());
				// The next level costs more gold than the team has left, so the refusal must leave
				// the level at 2.
				run.Send("TeamSkillUpgradeWidget", "Upgrade");
				Assert.True(run.TickUntil(() => GameRun.ShowsText("Msg_SpecifiedError_NotEnoughGold")), "not refused");
				Assert.Equal(2, team.getTeamSkillLevel(storage));
			}
		}
	}
}
