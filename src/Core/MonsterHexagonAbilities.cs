namespace Core
{
	/// <summary>
	/// The six abilities of a monster's stat graph, corner 0 to 5: stamina, defense, agility,
	/// perception, power (the average attack) and intelligence.
	/// </summary>
	public class MonsterHexagonAbilities
	{
		public int stamina;
		public int defense;
		public int agility;
		public int perception;
		public int power;
		public int intelligence;

		/// <summary>
		/// The value at a corner of the graph; other indices give 0.
		/// </summary>
		public int getValue(int idx)
		{
			switch (idx) {
			case 0: return stamina;
			case 1: return defense;
			case 2: return agility;
			case 3: return perception;
			case 4: return power;
			case 5: return intelligence;
			}

			return 0;
		}
	}
}
