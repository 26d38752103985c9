using System;

namespace Core
{
	/// <summary>
	/// A position or direction on the battle field, in world units.
	/// </summary>
	public struct Vec2
	{
		public float x;
		public float y;

		public Vec2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vec2 Zero
		{
			get { return new Vec2(0f, 0f); }
		}

		public static Vec2 operator -(Vec2 a, Vec2 b)
		{
			return new Vec2(a.x - b.x, a.y - b.y);
		}

		/// <summary>
		/// Straight-line distance between the two points.
		/// </summary>
		public float getDist(Vec2 other)
		{
			float dx = x - other.x;
			float dy = y - other.y;
			return (float)Math.Sqrt(dx * dx + dy * dy);
		}
	}
}
