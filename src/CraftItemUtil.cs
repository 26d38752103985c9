using System.Collections.Generic;
using Core;

/// <summary>
/// Works on the item table's crafts: the chain of crafts that makes an item, what a chain costs,
/// and what the team lacks for a craft.
/// </summary>
public static class CraftItemUtil
{
	/// <summary>
	/// The crafts that make the item from nothing, first craft first. The chain is walked down as
	/// ItemTable.salvageCraftedItem does (level by level, then to the last level of the same kind
	/// one grade lower, grades above 3 straight to 3); where it breaks off, the crafts found so far
	/// are the sequence.
	/// </summary>
	public static List<CraftInfo> BuildCraftSequence(int itemType, int itemLevel)
	{
		ItemTable table = BalanceManager.getItemTable();
		List<CraftInfo> sequence = new List<CraftInfo>();
		int type = itemType;
		int level = itemLevel;
		while (true)
		{
			CraftInfo craft = table.findCraft(type, level);
			if (craft == null)
				break;
			sequence.Insert(0, craft);

			if (level > 1)
			{
				level--;
				continue;
			}

			ItemInfo item = table.findItem(type);
			if (item == null || item.grade <= 1)
				break;

			int grade = item.grade > 3 ? 3 : item.grade - 1;
			CraftInfo lower = null;
			foreach (CraftInfo info in table.craftInfoMap.Values)
			{
				ItemInfo result = table.findItem(info.resultItemType);
				if (info.isLastLevel && result != null && result.kindType == item.kindType && result.grade == grade)
				{
					lower = info;
					break;
				}
			}
			if (lower == null)
				break;
			type = lower.resultItemType;
			level = lower.resultItemLevel;
		}
		return sequence;
	}

	/// <summary>
	/// The crafts of sequence that are not in done (the same result item and level), in order.
	/// </summary>
	public static List<CraftInfo> SubtractCraftSequence(List<CraftInfo> sequence, List<CraftInfo> done)
	{
		return sequence.FindAll(info => !done.Exists(d => d.resultItemType == info.resultItemType && d.resultItemLevel == info.resultItemLevel));
	}

	/// <summary>
	/// One craft that stands for the whole sequence: its result is the last craft's, its cost the
	/// sum of all, less what salvaging salvageInfo's item gives back (so the gold and the counts
	/// may come out below zero). salvageInfo may be null.
	/// </summary>
	public static CraftInfo CalculateTotalCost(CraftInfo salvageInfo, List<CraftInfo> sequence)
	{
		CraftInfo total = new CraftInfo();
		foreach (CraftInfo craft in sequence)
		{
			total.costGold += craft.costGold;
			foreach (Tuple2 cost in craft.costItems)
				AddCount(total.costItems, cost.x, cost.y);
			total.resultItemType = craft.resultItemType;
			total.resultItemLevel = craft.resultItemLevel;
			total.isLastLevel = craft.isLastLevel;
			total.reqTeamSkill = craft.reqTeamSkill;
		}

		if (salvageInfo != null)
		{
			total.costGold -= salvageInfo.costGold;
			foreach (Tuple2 item in salvageInfo.costItems)
				AddCount(total.costItems, item.x, -item.y);
		}
		return total;
	}

	private static void AddCount(List<Tuple2> items, int itemType, int count)
	{
		Tuple2 entry = items.Find(t => t.x == itemType);
		if (entry == null)
			items.Add(new Tuple2(itemType, count));
		else
			entry.y += count;
	}

	/// <summary>
	/// The materials of the craft the team lacks (blueprints aside: they are not sold), with what
	/// buying them in the material shop costs in gold and in crystal, and whether the shop has
	/// them all.
	/// </summary>
	public static List<Tuple2> GetMaterialsToBuy(CraftInfo info, out int costGold, out int costCrystal, out bool canBuyAll)
	{
		List<Tuple2> toBuy = new List<Tuple2>();
		costGold = 0;
		costCrystal = 0;
		foreach (Tuple2 cost in info.costItems)
		{
			if (ItemTypeUtil.isBlueprint(cost.x))
				continue;
			int lack = cost.y - Session.Instance.teamInfo.countItem(cost.x);
			if (lack > 0)
				toBuy.Add(new Tuple2(cost.x, lack));
		}

		canBuyAll = MatShopManager.Instance.CanBuyMaterials(toBuy);
		foreach (Tuple2 item in toBuy)
		{
			MatShopSalesItem sales = MatShopManager.Instance.FindSalesItem(item.x);
			if (sales == null)
				continue;
			if (sales.currency == "gold")
				costGold += sales.price * item.y;
			else if (sales.currency == "crystal")
				costCrystal += sales.price * item.y;
		}
		return toBuy;
	}

	/// <summary>
	/// Whether the team has the blueprints the craft of the item asks for (true when it asks for
	/// none; false when the item has no craft).
	/// </summary>
	public static bool CheckHasBlueprint(int itemType, int itemLevel)
	{
		CraftInfo craft = BalanceManager.getItemTable().findCraft(itemType, itemLevel);
		if (craft == null)
			return false;

		foreach (Tuple2 cost in craft.costItems)
		{
			if (ItemTypeUtil.isBlueprint(cost.x) && !Session.Instance.teamInfo.hasItem(cost.x, cost.y))
				return false;
		}
		return true;
	}

	/// <summary>
	/// The crafts that ask for the item (a blueprint) among their costs.
	/// </summary>
	public static List<CraftInfo> GetCraftableInfosWithItemType(int itemType)
	{
		List<CraftInfo> list = new List<CraftInfo>();
		foreach (CraftInfo craft in BalanceManager.getItemTable().craftInfoMap.Values)
		{
			if (craft.costItems.Exists(cost => cost.x == itemType))
				list.Add(craft);
		}
		return list;
	}

	/// <summary>
	/// Puts the blueprints first, then the other items by type.
	/// </summary>
	public static void SortCraftInfoCostItems(List<Tuple2> costItems)
	{
		costItems.Sort((a, b) =>
		{
			bool aBlueprint = ItemTypeUtil.isBlueprint(a.x);
			bool bBlueprint = ItemTypeUtil.isBlueprint(b.x);
			if (aBlueprint != bBlueprint)
				return aBlueprint ? -1 : 1;
			return a.x - b.x;
		});
	}
}
