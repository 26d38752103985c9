namespace Core
{
	/// <summary>
	/// The six attribute bits of a race's magicAttrType under the names the survival rotation
	/// uses. They are the same bits as MagicAttrType.
	/// </summary>
	public enum MonsterMagicAttrType
	{
		Fire = 2,
		Water = 16,
		Rock = 128,
		Ghost = 1024,
		Wind = 8192,
		Leaf = 65536
	}
}
