namespace Core
{
	/// <summary>
	/// A cell on the tactics grid. -1/-1 marks a monster that is not placed.
	/// </summary>
	public struct GridPos
	{
		public int x;
		public int y;

		public GridPos(int x, int y)
		{
			this.x = x;
			this.y = y;
		}

		public static GridPos Zero
		{
			get { return new GridPos(0, 0); }
		}
	}
}
