/*
 * Plain data holders for a reward bundle: fixed currency and exp amounts, a list of item entries,
 * and a monster roulette. Each item entry carries a type, a count range and a chance.
 */
using System.Collections.Generic;

namespace Core
{
	public class ItemRewardInfo
	{
        public int itemType;
        public Tuple2 numItems;
        public int chance;
        
        public ItemRewardInfo()
		{
            itemType = 0;
            numItems = new Tuple2();
			chance = 0;
		}

        public ItemRewardInfo(int itemType, Tuple2 numItems, int chance)
        {
            this.itemType = itemType;
            this.numItems = numItems;
            this.chance = chance;
        }

	}
	
	public class RewardPresetInfo
    {
        public int monsterExp;
        public int teamExp;
        public int gold;
        public int crystal;
        public int costume;
        public int energy;
        public int honorpoint;
        public List<ItemRewardInfo> items;
        public bool giveAllItems;
        public MonsterRouletteInfo monsters;
		
		/// <summary>
		/// Allocates the item list and roulette so a default preset never holds null for either.
		/// </summary>
		public RewardPresetInfo()
		{
		    items = new List<ItemRewardInfo>();
			monsters = new MonsterRouletteInfo();
		}
   }
}
