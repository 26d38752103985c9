/// <summary>
/// The first page a ManualImageWidget shows (its ImageType, an index into its Images).
/// </summary>
public static class ManualImageType
{
	public const int Main = 0;
	public const int Honyaku = 1;
}
