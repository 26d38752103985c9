using UnityEngine;

/// <summary>
/// The details of a store event on a product. Ok closes and runs the callback (the purchase goes
/// on); Close only closes.
/// </summary>
public class CashStoreEventInfoWindow : MonoBehaviour
{
	public UILabel labelMessage;

	private CashStoreEventInfoWindowCallback _callback;

	public static void Show(ServiceEventScheduleSchema eventInfo, CashStoreEventInfoWindowCallback callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Shop/CashStoreEventInfoWindow");
		UIUtil.AttachToCamera(go);
		CashStoreEventInfoWindow window = go.GetComponent<CashStoreEventInfoWindow>();
		window.labelMessage.text = eventInfo.data.eventMessage;
		window._callback = callback;
	}

	void Ok()
	{
		CashStoreEventInfoWindowCallback callback = _callback;
		Close();
		if (callback != null)
		{
			callback();
		}
	}

	void Close()
	{
		_callback = null;
		Destroy(gameObject);
	}
}
