/// <summary>
/// Ways to draw monsters: honor points, several crystal tiers, or free.
/// </summary>
public enum GotchaType
{
	GotchaByHonorPoint,
	GotchaByCrystal,
	GotchaByCrystal3,
	GotchaByCrystal4,
	GotchaByCrystal5,
	GotchaByFree
}
