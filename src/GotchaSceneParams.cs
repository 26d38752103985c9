/// <summary>
/// The kind of monster gotcha (a GotchaType value) the gotcha scene pulls.
/// </summary>
public class GotchaSceneParams : SceneParam
{
	public int GotchaType = 0;
}
