/// <summary>
/// The store's purchase-event images, shown before the store opens (see EventImageWindow).
/// </summary>
public class IapEventImageWindow : EventImageWindow
{
	protected override string CacheListFileName
	{
		get { return "iapeventimagelist"; }
	}

	public static IapEventImageWindow Show(ServiceEventScheduleSchema[] infos, IapEventImageWindowCallback callback)
	{
		IapEventImageWindow window = Open<IapEventImageWindow>("Ui/_Prefab/Shop/IapEventImageWindow", infos);
		window.SetOnClose(() => { if (callback != null) callback(); });
		return window;
	}
}
