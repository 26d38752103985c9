/// <summary>
/// The bits of a race's magicAttrType by the attribute names of the collection filter.
/// </summary>
public enum MagicAttrEnumType
{
	KIND_FLAG_FIRE = 2,
	KIND_FLAG_WATER = 16,
	KIND_FLAG_THUNDER = 128,
	KIND_FLAG_EARTH = 1024,
	KIND_FLAG_LIGHT = 8192,
	KIND_FLAG_WIND = 65536
}
