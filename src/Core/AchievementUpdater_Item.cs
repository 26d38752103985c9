using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// Items were gained: counts them for collecting that item, or any item.
	/// </summary>
	public class AchievementUpdater_Item : AchievementUpdater
	{
		private readonly List<ItemSchema> _items;

		public AchievementUpdater_Item(List<ItemSchema> items)
		{
			_items = items;
		}

		protected override int getProgress(MonsterTeamInfo teamInfo, AchievementInfo info)
		{
			int count = 0;
			foreach (ItemSchema item in _items) {
				if (info.isTask(AchievementTaskType.CollectAnyItem, item.itemType)) {
					count += item.numItems;
				}
			}
			return count;
		}
	}
}
