namespace Core
{
	/// <summary>
	/// Steps through a team's monsters in list order, wrapping around at either end. Monsters for
	/// which Filter returns true are skipped.
	/// </summary>
	public class mgMonsterTeamIterator
	{
		public delegate bool FilterType(MonsterInfo info);

		public FilterType Filter;

		private readonly MonsterTeamInfo _team;
		private int _index;
		private MonsterInfo _current;

		public mgMonsterTeamIterator(MonsterTeamInfo team)
		{
			_team = team;
			_index = 0;
			_current = null;
			Invalidate();
		}

		private bool isSkipped(MonsterInfo info)
		{
			return Filter != null && Filter(info);
		}

		public void Seek(MonsterInfo info)
		{
			if (info != null)
			{
				Seek(info._id);
			}
		}

		public void Seek(string uid)
		{
			int idx = _team.monsters.FindIndex(m => m._id == uid);
			if (idx >= 0)
			{
				_index = idx;
				_current = _team.monsters[idx];
			}
		}

		/// <summary>
		/// The monster the iterator stands on, or null when the team has none left.
		/// </summary>
		public MonsterInfo Current()
		{
			return _current;
		}

		/// <summary>
		/// Re-reads the team after monsters were removed: stays on the current monster if it is
		/// still there, else on the one now at its place.
		/// </summary>
		public void Invalidate()
		{
			int count = _team.monsters.Count;
			if (count == 0)
			{
				_index = 0;
				_current = null;
				return;
			}
			int idx = _current != null ? _team.monsters.IndexOf(_current) : -1;
			_index = idx >= 0 ? idx : System.Math.Min(_index, count - 1);
			_current = _team.monsters[_index];
		}

		private MonsterInfo move(int step)
		{
			int count = _team.monsters.Count;
			for (int i = 1; i <= count; i++)
			{
				int idx = ((_index + step * i) % count + count) % count;
				MonsterInfo info = _team.monsters[idx];
				if (!isSkipped(info))
				{
					_index = idx;
					_current = info;
					return info;
				}
			}
			return null;
		}

		public MonsterInfo MoveNext()
		{
			return move(1);
		}

		public MonsterInfo MovePrev()
		{
			return move(-1);
		}
	}
}
