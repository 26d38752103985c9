/// <summary>
/// Which list the bag opens on; without a param it opens on Sell.
/// </summary>
public class BagSceneParam : SceneParam
{
	public BagListWidget.Category initialCategory = BagListWidget.Category.Sell;
}
