/*
 * Hands out increasing ints from one shared static counter; the first gen call returns 1.
 */
namespace Core
{
public static class Uid
{
	private static int _seed = 0;
	public static int gen()
	{
		_seed++;
		return _seed;
	}
}

}
