namespace com.mansion.util
{
	/// <summary>
	/// MT19937 pseudo random generator. The same seed always gives the same sequence on every
	/// platform, which the battle, reward and monster rolls rely on: client and server must draw
	/// the same numbers from the same seed.
	/// </summary>
	public class MersenneTwister
	{
		private const int N = 624;
		private const int M = 397;
		private const uint MatrixA = 0x9908b0dfU;
		private const uint UpperMask = 0x80000000U;
		private const uint LowerMask = 0x7fffffffU;

		private readonly uint[] _mt = new uint[N];
		private int _mti;

		public MersenneTwister(int seed)
		{
			_mt[0] = (uint)seed;
			for (_mti = 1; _mti < N; _mti++) {
				_mt[_mti] = 1812433253U * (_mt[_mti - 1] ^ (_mt[_mti - 1] >> 30)) + (uint)_mti;
			}
		}

		private uint genrand()
		{
			uint y;

			if (_mti >= N) {
				int kk;
				for (kk = 0; kk < N - M; kk++) {
					y = (_mt[kk] & UpperMask) | (_mt[kk + 1] & LowerMask);
					_mt[kk] = _mt[kk + M] ^ (y >> 1) ^ ((y & 1U) * MatrixA);
				}
				for (; kk < N - 1; kk++) {
					y = (_mt[kk] & UpperMask) | (_mt[kk + 1] & LowerMask);
					_mt[kk] = _mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) * MatrixA);
				}
				y = (_mt[N - 1] & UpperMask) | (_mt[0] & LowerMask);
				_mt[N - 1] = _mt[M - 1] ^ (y >> 1) ^ ((y & 1U) * MatrixA);

				_mti = 0;
			}

			y = _mt[_mti++];

			y ^= (y >> 11);
			y ^= (y << 7) & 0x9d2c5680U;
			y ^= (y << 15) & 0xefc60000U;
			y ^= (y >> 18);

			return y;
		}

		/// <summary>
		/// 0 to int.MaxValue, never negative, so callers may take it modulo a count.
		/// </summary>
		public int Next()
		{
			return (int)(genrand() >> 1);
		}

		/// <summary>
		/// minValue up to but not including maxValue: Next(1, 1000) gives 1 to 999. A range that
		/// is empty or reversed gives minValue.
		/// </summary>
		public int Next(int minValue, int maxValue)
		{
			if (maxValue <= minValue) {
				return minValue;
			}

			long range = (long)maxValue - minValue;
			return (int)(minValue + (long)(NextDouble() * range));
		}

		/// <summary>
		/// 0 inclusive to 1 exclusive, with 32 bits of precision.
		/// </summary>
		private double NextDouble()
		{
			return genrand() * (1.0 / 4294967296.0);
		}

		/// <summary>
		/// 0 to 1; includeOne makes 1 itself a possible result, otherwise it stays below 1.
		/// </summary>
		public float NextFloat(bool includeOne)
		{
			uint bits = genrand();
			if (includeOne && bits == uint.MaxValue) {
				return 1f;
			}

			float value = (float)(bits * (1.0 / 4294967296.0));
			// Rounding to float can reach 1 from just below it; only the draw above may give 1.
			return value < 1f ? value : 0.99999994f;
		}
	}
}
