using UnityEngine;

/// <summary>
/// The team's VIP level and the VIP exp gathered; Close closes.
/// </summary>
public class VipInfoWindow : MonoBehaviour
{
	public UILabel labelLevel;
	public UILabel labelExp;

	public static void Show()
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Vip/VipInfoWindow");
		UIUtil.AttachToCamera(go);
		VipInfoWindow window = go.GetComponent<VipInfoWindow>();
		window.labelLevel.text = string.Format(Localizer.LT("code.viplevelwidget.cs.2"), Session.Instance.teamInfo.vipLevel);
		window.labelExp.text = Session.Instance.teamInfo.vipExp.ToString();
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
