using System.Collections.Generic;

namespace Core
{
	/// <summary>
	/// The enemies that have hurt or hindered a monster, with how much. The highest live entry is
	/// the one the monster holds a grudge against; everyone on the list when it dies shares the
	/// kill as an assist.
	/// </summary>
	public class AggroList
	{
		private readonly List<Monster> _mobs = new List<Monster>();
		private readonly List<int> _amounts = new List<int>();

		public void add(Monster mob, int amount)
		{
			if (mob == null)
			{
				return;
			}
			int idx = _mobs.IndexOf(mob);
			if (idx < 0)
			{
				_mobs.Add(mob);
				_amounts.Add(amount);
			}
			else
			{
				_amounts[idx] += amount;
			}
		}

		public void removeAll()
		{
			_mobs.Clear();
			_amounts.Clear();
		}

		/// <summary>
		/// The living, targetable entry with the most aggro, leaving out except. On a tie the earlier
		/// entry wins. Null when there is none.
		/// </summary>
		public Monster getHighestAggroMob(Monster except = null)
		{
			Monster best = null;
			int bestAmount = int.MinValue;
			for (int i = 0; i < _mobs.Count; i++)
			{
				Monster mob = _mobs[i];
				if (mob == except || mob.isDead() || mob.isInvalidTarget())
				{
					continue;
				}
				if (_amounts[i] > bestAmount)
				{
					best = mob;
					bestAmount = _amounts[i];
				}
			}
			return best;
		}

		public List<Monster> getMobs()
		{
			return new List<Monster>(_mobs);
		}
	}
}
