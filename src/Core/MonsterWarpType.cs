/*
 * Warp kinds as plain int codes rather than flags: teleport 0, push 1, pull 2.
 */
namespace Core
{
	public static class MonsterWarpType
	{
		public const int Teleport = 0;
		public const int Push = 1;
		public const int Pull = 2;
	}
}
