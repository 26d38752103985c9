// Part of the game server stand-in (stubs/GameServer): the cash store, the monster gotcha, the
// material shop, items and the blacksmith. Gotcha, blueprint, item and shop prices are those of the
// balance data; the cash store's list is the stand-in's own (the balance data has none). A
// purchase with real money is never paid here (the billing stand-in answers unpaid), so it is
// refused.
using System;
using System.Collections.Generic;
using System.Reflection;
using com.mansion.util;
using Core;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// CashStoreItemSchema's fields.
	/// </summary>
	public class Product
	{
		public string productId = string.Empty;
		public string productType = string.Empty;
		public int amount;
		public int bonus;
		public int duration;
		public float priceCash;
		public int eRatio;
		public int priceCrystal;
		public int priceGold;
		public int priceHonorPoint;
		public int rate;
		public int type;
		public int rouletteType;
	}

	/// <summary>
	/// MatShopSalesItem's fields: a lot of itemNum items for price in currency.
	/// </summary>
	public class MatShopSalesItem
	{
		public int itemType;
		public int itemNum;
		public string currency = string.Empty;
		public int price;
	}

	public partial class Game
	{
		private const long Hour = 3600000L;
		private const long Day = 24 * Hour;

		private List<Product> _products;

		private List<Product> Products()
		{
			if (_products == null)
			{
				ItemTable items = BalanceManager.getItemTable();
				_products = new List<Product> {
					new Product { productId = "crystal_100", productType = "crystal", amount = 100, priceCash = 0.99f, eRatio = 1 },
					new Product { productId = "crystal_550", productType = "crystal", amount = 500, bonus = 50, priceCash = 4.99f, eRatio = 1 },
					new Product { productId = "monthcard_30", productType = "monthcard", amount = 300, duration = 30, priceCash = 4.99f, eRatio = 1 },
					new Product { productId = "gold_10000", productType = "gold", amount = 10000, priceCrystal = 10 },
					new Product { productId = "gold_60000", productType = "gold", amount = 50000, bonus = 10000, priceCrystal = 50 },
					new Product { productId = "energy_10", productType = "energy", amount = 10, priceCrystal = 10 },
					new Product { productId = "fastplay_1", productType = "fastplay", amount = 1, priceCrystal = 20 },
					new Product { productId = "fastgold_2", productType = "fastgold", amount = 2, rate = 150, type = 1, priceCrystal = 20 },
					new Product { productId = "fastmexp_2", productType = "fastmexp", amount = 2, rate = 150, type = 1, priceCrystal = 20 },
					new Product { productId = "fastmdrop_2", productType = "fastmdrop", amount = 2, rate = 150, type = 1, priceCrystal = 20 },
					new Product { productId = "blueprint_weapon", productType = "blueprint", amount = 1, rouletteType = 0, priceGold = items.blueprintWeaponRouletteInfo.price },
					new Product { productId = "blueprint_armor", productType = "blueprint", amount = 1, rouletteType = 1, priceGold = items.blueprintArmorRouletteInfo.price },
					new Product { productId = "blueprint_acc", productType = "blueprint", amount = 1, rouletteType = 2, priceGold = items.blueprintAccRouletteInfo.price },
				};
			}
			return _products;
		}

		private Product ProductOf(Req req, string productType)
		{
			string id = req.Str("productId");
			Product product = Products().Find(p => p.productId == id);
			if (product == null || product.productType != productType)
			{
				throw ApiError.BadRequest("unknown " + productType + " product: " + id);
			}
			return product;
		}

		/// <summary>
		/// Pays a product's price in crystal, or in honor points when that is its price.
		/// </summary>
		private static void PayProduct(Team team, Product product)
		{
			if (product.priceHonorPoint > 0)
			{
				PayHonorPoint(team, product.priceHonorPoint);
			}
			else
			{
				PayCrystal(team, product.priceCrystal);
			}
		}

		#region Cash store
		[Request]
		private JToken GetCashStoreItemList(Req req)
		{
			TeamOf(req);
			return ToJson(Products());
		}

		[Request]
		private JToken GenerateOrderNumber(Req req)
		{
			Team team = TeamOf(req);
			string id = req.Str("productId");
			if (!Products().Exists(p => p.productId == id && p.priceCash > 0))
			{
				throw ApiError.BadRequest("not a cash product: " + id);
			}
			team.lastOrderNumber = "order-" + NewUid();
			return new JObject { ["orderNumber"] = team.lastOrderNumber };
		}

		/// <summary>
		/// The order was not paid: the billing stand-in never takes money.
		/// </summary>
		private JToken Unpaid(Req req)
		{
			Team team = TeamOf(req);
			string id = req.Str("productId");
			string orderNumber = req.Str("orderNumber");
			if (!Products().Exists(p => p.productId == id && p.priceCash > 0) || orderNumber != team.lastOrderNumber)
			{
				throw ApiError.BadRequest("unknown order: " + orderNumber);
			}
			throw ApiError.Named("NotPaidOrder");
		}

		[Request] private JToken BuyCrystalWithUniCash(Req req) { return Unpaid(req); }
		[Request] private JToken BuyMonthCardWithUniCash(Req req) { return Unpaid(req); }

		[Request]
		private JToken BuyGoldWithCrystal(Req req)
		{
			Team team = TeamOf(req);
			Product product = ProductOf(req, "gold");
			PayProduct(team, product);
			team.gold += product.amount + product.bonus;
			return new JObject { ["newGold"] = team.gold, ["newCrystal"] = team.crystal, ["newHonorPoint"] = team.honorPoint };
		}

		[Request]
		private JToken BuyEnergyWithCrystal(Req req)
		{
			Team team = TeamOf(req);
			Product product = ProductOf(req, "energy");
			PayProduct(team, product);
			team.curEnergy += product.amount + product.bonus;
			return new JObject {
				["newEnergy"] = team.curEnergy,
				["newLastUseEnergyTime"] = team.lastUseEnergyTime,
				["newCrystal"] = team.crystal,
				["newHonorPoint"] = team.honorPoint,
			};
		}

		/// <summary>
		/// Adds hours to a boost (FastPlay, FastGold, FastMExp or FastMDrop), from its current end
		/// or from now, with the rate and mode given (FastPlay has none), and puts the new values in
		/// the answer under the names the client reads (newFastGoldExpireTime, newFastGoldRate, ...).
		/// </summary>
		private static void Boost(Team team, string name, long hours, int rate, int type, JObject answer)
		{
			string field = "f" + name.Substring(1);
			FieldInfo expire = typeof(Team).GetField(field + "ExpireTime");
			long until = Math.Max((long)expire.GetValue(team), Now()) + hours * Hour;
			expire.SetValue(team, until);
			answer["new" + name + "ExpireTime"] = until;
			if (name != "FastPlay")
			{
				typeof(Team).GetField(field + "Rate").SetValue(team, rate);
				typeof(Team).GetField(field + "Type").SetValue(team, type);
				answer["new" + name + "Rate"] = rate;
				answer["new" + name + "Type"] = type;
			}
		}

		/// <summary>
		/// A boost product: days of fast play, hours of the others.
		/// </summary>
		private JToken BuyBoost(Req req, string productType, string name)
		{
			Team team = TeamOf(req);
			Product product = ProductOf(req, productType);
			PayProduct(team, product);
			JObject answer = new JObject { ["newCrystal"] = team.crystal, ["newHonorPoint"] = team.honorPoint };
			Boost(team, name, (product.amount + product.bonus) * (name == "FastPlay" ? 24 : 1), product.rate, product.type, answer);
			return answer;
		}

		[Request] private JToken BuyFastPlayWithCrystal(Req req) { return BuyBoost(req, "fastplay", "FastPlay"); }
		[Request] private JToken BuyFastGoldWithCrystal(Req req) { return BuyBoost(req, "fastgold", "FastGold"); }
		[Request] private JToken BuyFastMExpWithCrystal(Req req) { return BuyBoost(req, "fastmexp", "FastMExp"); }
		[Request] private JToken BuyFastMDropWithCrystal(Req req) { return BuyBoost(req, "fastmdrop", "FastMDrop"); }

		/// <summary>
		/// A blueprint drawn from the item table's blueprint roulette of the product's kind, for
		/// that roulette's price in gold.
		/// </summary>
		[Request]
		private JToken BuyBlueprintWithGold(Req req)
		{
			Team team = TeamOf(req);
			Product product = ProductOf(req, "blueprint");
			ItemTable table = BalanceManager.getItemTable();
			ItemGotcha.RouletteInfo roulette = product.rouletteType == 1 ? table.blueprintArmorRouletteInfo
				: product.rouletteType == 2 ? table.blueprintAccRouletteInfo : table.blueprintWeaponRouletteInfo;
			if (team.countAllItems() >= team.maxItems())
			{
				throw ApiError.Named("InventoryIsFull");
			}
			ItemSchema drawn = Reward.gotchaItem(roulette.items, 0, new MersenneTwister(NewSeed()));
			if (drawn == null)
			{
				throw ApiError.Named("NoItemDrawn");
			}
			PayGold(team, roulette.price);
			ItemSchema added = AddItem(team, drawn.itemType, drawn.itemLevel, drawn.numItems, drawn.randSeed);
			return new JObject { ["newGold"] = team.gold, ["addedItem"] = ToJson(added) };
		}
		#endregion

		#region Monster gotcha
		/// <summary>
		/// One monster from the roulette of the gotcha type, for its price in crystal (honor points
		/// for the honor gotcha; the free one once a day).
		/// </summary>
		[Request]
		private JToken GotchaMonster(Req req)
		{
			Team team = TeamOf(req);
			int gotchaType = req.Int("gotchaType");
			MonsterParameter param = BalanceManager.getMonsterParameter();
			MonsterRouletteInfo roulette;
			switch (gotchaType)
			{
			case 0: roulette = param.honorPointRangeRouletteInfo; break;
			case 1: roulette = param.crystalRangeRouletteInfo; break;
			case 2: roulette = param.crystal3StarRouletteInfo; break;
			case 3: roulette = param.crystal4StarRouletteInfo; break;
			case 4: roulette = param.crystal5StarRouletteInfo; break;
			case 5: roulette = param.freeRouletteInfo; break;
			default: throw ApiError.BadRequest("unknown gotcha type: " + gotchaType);
			}
			long now = Now();
			if (team.monsters.Count >= team.maxMonsters())
			{
				throw ApiError.Named("MonsterIsFull");
			}
			if (gotchaType == 5 && now - team.lastFreeGotchaTime < Day)
			{
				throw ApiError.Named("FreeGotchaNotReady");
			}
			MonsterInfo monster = new MonsterGenerator(NewSeed()).gotchaMonster(roulette, 0);
			if (monster == null)
			{
				throw ApiError.Named("NoMonsterDrawn");
			}
			if (gotchaType == 0)
			{
				PayHonorPoint(team, roulette.price);
			}
			else if (gotchaType == 5)
			{
				team.lastFreeGotchaTime = now;
			}
			else
			{
				PayCrystal(team, roulette.price);
			}
			monster._id = NewUid();
			team.addMonster(monster);
			return new JObject {
				["newCrystal"] = team.crystal,
				["newHonorPoint"] = team.honorPoint,
				["newLastFreeGotchaTime"] = team.lastFreeGotchaTime,
				["monster"] = ToJson(monster),
			};
		}

		/// <summary>
		/// The ten-monster gotcha draws from the crystal roulette, ten times its price.
		/// </summary>
		[Request]
		private JToken GetGotcha10Info(Req req)
		{
			TeamOf(req);
			return new JObject { ["lastRouletteInfo"] = ToJson(BalanceManager.getMonsterParameter().crystalRangeRouletteInfo) };
		}

		[Request]
		private JToken Gotcha10(Req req)
		{
			Team team = TeamOf(req);
			req.Obj("lastRouletteInfo");
			MonsterRouletteInfo roulette = BalanceManager.getMonsterParameter().crystalRangeRouletteInfo;
			if (team.monsters.Count + 10 > team.maxMonsters())
			{
				throw ApiError.Named("MonsterIsFull");
			}
			PayCrystal(team, roulette.price * 10);
			MonsterGenerator generator = new MonsterGenerator(NewSeed());
			JArray monsters = new JArray();
			for (int i = 0; i < 10; i++)
			{
				MonsterInfo monster = generator.gotchaMonster(roulette, 0);
				if (monster == null)
				{
					continue;
				}
				monster._id = NewUid();
				team.addMonster(monster);
				monsters.Add(ToJson(monster));
			}
			return new JObject { ["newCrystal"] = team.crystal, ["monsters"] = monsters };
		}
		#endregion

		#region Material shop and items
		/// <summary>
		/// The material shop sells the item table's buyable items, one at a time, at their gold
		/// (or else crystal) price, in turn in each of its matShopMaxSlotNum slots (the client shows
		/// the first slot past the team's unlocked ones as locked).
		/// </summary>
		private static List<MatShopSalesItem> SalesTable()
		{
			List<MatShopSalesItem> items = new List<MatShopSalesItem>();
			foreach (BuyItemInfo info in BalanceManager.getItemTable().buyItemInfoMap.Values)
			{
				items.Add(new MatShopSalesItem {
					itemType = info.itemType,
					itemNum = 1,
					currency = info.costGold > 0 ? "gold" : "crystal",
					price = info.costGold > 0 ? info.costGold : info.costCrystal,
				});
			}
			items.Sort((a, b) => a.itemType.CompareTo(b.itemType));
			List<MatShopSalesItem> sales = new List<MatShopSalesItem>();
			for (int i = 0; i < BalanceManager.getTeamParameter().matShopMaxSlotNum && items.Count > 0; i++)
			{
				sales.Add(items[i % items.Count]);
			}
			return sales;
		}

		private static MatShopSalesItem SaleOf(int itemType)
		{
			return SalesTable().Find(s => s.itemType == itemType);
		}

		/// <summary>
		/// The shop restocks once a day: what was bought since is forgotten.
		/// </summary>
		private static void Restock(Team team, long now)
		{
			if (now - team.matShopLastTime >= Day)
			{
				team.matShopInfos.Clear();
				team.matShopLastTime = now;
			}
		}

		[Request]
		private JToken GetMaterialShopInfos(Req req)
		{
			Team team = TeamOf(req);
			long now = Now();
			Restock(team, now);
			return new JObject {
				["newMatShopInfos"] = ToJson(team.matShopInfos),
				["newMatShopLastTime"] = team.matShopLastTime,
				["nextTime"] = team.matShopLastTime + Day,
				["matShopSalesTable"] = ToJson(SalesTable()),
				["matShopSlotNum"] = team.matShopSlotNum,
			};
		}

		[Request]
		private JToken RefreshMaterialShop(Req req)
		{
			Team team = TeamOf(req);
			PayCrystal(team, BalanceManager.getTeamParameter().matShopRefreshPrice);
			team.matShopInfos.Clear();
			team.matShopLastTime = Now();
			return new JObject { ["newCrystal"] = team.crystal, ["newMatShopLastTime"] = team.matShopLastTime };
		}

		[Request]
		private JToken OpenMaterialShopSlot(Req req)
		{
			Team team = TeamOf(req);
			TeamParameter param = BalanceManager.getTeamParameter();
			int slots = team.matShopSlotNum > 0 ? team.matShopSlotNum : param.matShopInitSlotNum;
			if (slots >= param.matShopMaxSlotNum)
			{
				throw ApiError.Named("MaxMatShopSlot");
			}
			PayCrystal(team, param.matShopSlotPrice);
			team.matShopSlotNum = slots + 1;
			return new JObject { ["newCrystal"] = team.crystal, ["newMatShopSlotNum"] = team.matShopSlotNum };
		}

		/// <summary>
		/// Buys count of an item at the item table's price (gold and crystal each times count).
		/// </summary>
		[Request]
		private JToken BuyItem(Req req)
		{
			Team team = TeamOf(req);
			int itemType = req.Int("itemType");
			int itemLevel = req.OptInt("itemLevel", 1);
			int count = req.Int("count");
			BuyItemInfo info = BalanceManager.getItemTable().findBuyItemInfo(itemType, itemLevel);
			if (info == null || count <= 0 || count > 999)
			{
				throw ApiError.BadRequest("not for sale: " + itemType);
			}
			if (team.countAllItems() + count > team.maxItems())
			{
				throw ApiError.Named("InventoryIsFull");
			}
			if (team.gold < info.costGold * count)
			{
				throw ApiError.Named("NotEnoughGold");
			}
			PayCrystal(team, info.costCrystal * count);
			team.gold -= info.costGold * count;
			ItemSchema added = AddItem(team, itemType, itemLevel, count, -1);
			Restock(team, Now());
			MatShopRecord bought = team.matShopInfos.Find(m => m.itemType == itemType);
			if (bought == null)
			{
				bought = new MatShopRecord { itemType = itemType };
				team.matShopInfos.Add(bought);
			}
			bought.itemBought += count;
			return new JObject { ["newGold"] = team.gold, ["newCrystal"] = team.crystal, ["addedItems"] = new JArray(ToJson(added)) };
		}

		[Request]
		private JToken SellItem(Req req)
		{
			Team team = TeamOf(req);
			string itemUid = req.Str("itemUid");
			int count = req.Int("count");
			ItemSchema item = team.inventory.Find(i => i.itemUid == itemUid);
			if (item == null || count <= 0 || count > item.numItems)
			{
				throw ApiError.BadRequest("no such items to sell: " + itemUid);
			}
			item.numItems -= count;
			if (item.numItems <= 0)
			{
				team.inventory.Remove(item);
			}
			team.gold += BalanceManager.getItemTable().getItemSellPrice(item.itemType) * count;
			return new JObject { ["newGold"] = team.gold };
		}
		#endregion

		#region Blacksmith
		private static ItemSchema EquipSlot(MonsterInfo monster, int kindType)
		{
			switch (kindType)
			{
			case (int)ItemKindType.Weapon: return monster.equipWeapon;
			case (int)ItemKindType.Armor: return monster.equipArmor;
			case (int)ItemKindType.Accessory: return monster.equipAcc;
			default: return null;
			}
		}

		/// <summary>
		/// Crafts the item the craft table makes from the slot's current one (or from nothing for
		/// a first item) and equips it: its gold and materials are paid, the old item is used up.
		/// </summary>
		[Request]
		private JToken CraftAndEquipItem(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo monster = Monster(team, req.Str("monsterUid"));
			int itemType = req.Int("itemType");
			int itemLevel = req.Int("itemLevel");
			req.OptBool("usePremium", false);
			ItemTable table = BalanceManager.getItemTable();
			CraftInfo craft = table.findCraft(itemType, itemLevel);
			ItemInfo result = table.findItem(itemType);
			ItemSchema slot = result != null ? EquipSlot(monster, result.kindType) : null;
			if (craft == null || slot == null)
			{
				throw ApiError.BadRequest(string.Format("nothing to craft: {0}/{1}", itemType, itemLevel));
			}
			if (!table.canCraftFromEquipment(monster.grade, itemType, itemLevel, slot.itemType, slot.itemLevel))
			{
				throw ApiError.Named("CannotCraft");
			}
			if (table.canEquipItem(itemType, monster.level, monster.raceType, monster.roleType) == -1)
			{
				throw ApiError.Named("CannotEquip");
			}
			if (craft.reqTeamSkill != null && craft.reqTeamSkill.x > 0 && team.teamSkillLevel(craft.reqTeamSkill.y) < craft.reqTeamSkill.x)
			{
				throw ApiError.Named("NotEnoughTeamUpgradeSkill", craft.reqTeamSkill.x.ToString());
			}
			foreach (Tuple2 cost in craft.costItems)
			{
				if (team.countItem(cost.x) < cost.y)
				{
					throw ApiError.Named("NotEnoughItem");
				}
			}
			PayGold(team, craft.costGold);
			JArray removed = new JArray();
			foreach (Tuple2 cost in craft.costItems)
			{
				foreach (ItemSchema item in TakeItems(team, cost.x, cost.y))
				{
					removed.Add(ToJson(item));
				}
			}
			slot.itemUid = NewUid();
			slot.itemType = itemType;
			slot.itemLevel = itemLevel;
			slot.numItems = 1;
			slot.randSeed = NewSeed();
			return new JObject { ["newGold"] = team.gold, ["removedItems"] = removed, ["equipItem"] = ToJson(slot) };
		}

		/// <summary>
		/// Takes an equipped crafted item apart: the craft chain's materials come back and the
		/// part of its gold that the item table returns.
		/// </summary>
		[Request]
		private JToken SalvageCraftedItem(Req req)
		{
			Team team = TeamOf(req);
			MonsterInfo monster = Monster(team, req.Str("monsterUid"));
			string itemUid = req.Str("itemUid");
			req.OptBool("usePremium", false);
			ItemSchema slot = null;
			foreach (ItemSchema equip in new[] { monster.equipWeapon, monster.equipArmor, monster.equipAcc })
			{
				if (equip != null && equip.itemType != -1 && equip.itemUid == itemUid)
				{
					slot = equip;
				}
			}
			if (slot == null)
			{
				throw ApiError.BadRequest("the monster has no such item: " + itemUid);
			}
			CraftInfo back = BalanceManager.getItemTable().salvageCraftedItem(slot.itemType, slot.itemLevel);
			if (back == null)
			{
				throw ApiError.Named("CannotSalvage");
			}
			JArray added = new JArray();
			foreach (Tuple2 item in back.costItems)
			{
				ItemSchema stack = AddItem(team, item.x, 1, item.y, -1);
				if (stack != null)
				{
					added.Add(ToJson(stack));
				}
			}
			team.gold += back.costGold;
			slot.clear();
			return new JObject { ["newGold"] = team.gold, ["addedItems"] = added };
		}
		#endregion
	}
}
