using System;

namespace Core
{
	/// <summary>
	/// A shield on a boss (raids). While a shield has hp left, damage whose type shares a bit with
	/// damageType (0 means any damage) goes to the shield instead of the boss. The shields of a boss
	/// are tried in index order.
	/// </summary>
	public class MonsterShield : ICloneable
	{
		public int hp;
		public int damageType;
		public int regenDelay;		// time (ms) before a destroyed shield comes back, kept by the server

		private int _index;

		public MonsterShield()
		{
			hp = 0;
			damageType = 0;
			regenDelay = 0;
			_index = 0;
		}

		public object Clone()
		{
			MonsterShield result = new MonsterShield
			{
				hp = hp,
				damageType = damageType,
				regenDelay = regenDelay,
			};
			result._index = _index;
			return result;
		}

		public void setIndex(int idx)
		{
			_index = idx;
		}

		public int getIndex()
		{
			return _index;
		}

		public bool canBlock(int type)
		{
			if (hp <= 0)
			{
				return false;
			}
			return damageType == 0 || (damageType & type) != 0;
		}

		/// <summary>
		/// Takes as much of the damage as the shield has left and returns that amount.
		/// </summary>
		public int absorb(int damage)
		{
			int taken = Math.Min(hp, damage);
			hp -= taken;
			return taken;
		}
	}
}
