using System;

namespace Core
{
	/// <summary>
	/// A pair of ints. What x and y mean depends on the list that holds it: (skill type, level),
	/// (item type, count), (min, max), (level, weight), (rank, range kind) and so on.
	/// </summary>
	public class Tuple2 : ICloneable
	{
		public int x;
		public int y;

		public Tuple2()
		{
			x = 0;
			y = 0;
		}

		public Tuple2(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public object Clone()
		{
			return new Tuple2(x, y);
		}
	}
}
