using UnityEngine;
using System.Text;
using Core;

/// <summary>
/// Shows what salvaging the equipped item gives back (gold and materials). Ok runs the callback,
/// which asks and salvages and then closes the window; Close closes.
/// </summary>
public class ItemSalvageWindow : MonoBehaviour
{
	public UILabel labelGold;
	public UILabel labelItems;

	private System.Action _callback;

	public static ItemSalvageWindow Show(CraftInfo info, System.Action callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/BlackSmith/ItemSalvageWindow");
		UIUtil.AttachToCamera(go);
		ItemSalvageWindow window = go.GetComponent<ItemSalvageWindow>();
		window._callback = callback;

		// A salvage's costGold and costItems are what it gives back.
		window.labelGold.text = string.Format("+{0}", info.costGold);
		StringBuilder sb = new StringBuilder();
		foreach (Tuple2 item in info.costItems)
		{
			sb.AppendFormat("{0} +{1}\n", ItemDescTool.BuildName(item.x, 1, true), item.y);
		}
		window.labelItems.text = sb.ToString();
		return window;
	}

	void Ok()
	{
		if (_callback != null)
		{
			_callback();
		}
	}

	public void Close()
	{
		_callback = null;
		Destroy(gameObject);
	}
}
