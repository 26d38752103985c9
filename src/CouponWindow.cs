using UnityEngine;
using LitJson;

/// <summary>
/// Takes a coupon code. Ok sends it (UseCoupon: couponCode -> sentMails?[MailSchema], the mails
/// that carry its gifts) and closes on success; Close closes. Closing runs the callback.
/// </summary>
public class CouponWindow : MonoBehaviour
{
	public UIInput inputCoupon;

	private CouponWindowCallback _callback;

	public static void Show(CouponWindowCallback callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Shop/CouponWindow");
		UIUtil.AttachToCamera(go);
		go.GetComponent<CouponWindow>()._callback = callback;
	}

	void Ok()
	{
		string code = inputCoupon.text.Trim();
		if (code.Length == 0)
		{
			return;
		}

		JsonData data = new JsonData();
		data["couponCode"] = code;
		GameClient.Instance.Send(RequestType.UseCoupon, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			if (response.Contains("sentMails"))
			{
				DailyRewardWindow.AddMails(response["sentMails"]);
			}
			Close();
			return true;
		});
	}

	void Close()
	{
		Destroy(gameObject);
		CouponWindowCallback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
