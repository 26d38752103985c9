using UnityEngine;
using Core;

/// <summary>
/// Tells the player what was just received: one reward, named as a gift mail names it. Close closes
/// the window and runs the callback.
/// </summary>
public class RewardWindow : MonoBehaviour
{
	public delegate void CloseCallback();

	public UILabel labelReward;

	private CloseCallback _callback;

	public static void Show_Gold(int gold, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.6"), gold), callback);
	}

	public static void Show_Crystal(int crystal, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.7"), crystal), callback);
	}

	public static void Show_HonorPoint(int honorPoint, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.8"), honorPoint), callback);
	}

	public static void Show_Energy(int energy, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.9"), energy), callback);
	}

	public static void Show_Ticket(int ticket, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.10"), ticket), callback);
	}

	public static void Show_ClearCard(int clearCard, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.69"), clearCard), callback);
	}

	public static void Show_FastPlay(int fastPlay, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.11"), fastPlay), callback);
	}

	/// <summary>
	/// Boosts last the given hours at the given rate.
	/// </summary>
	public static void Show_FastGold(int hours, int rate, int type, CloseCallback callback)
	{
		Show(BuildBoost("code.maildesctool.cs.12", hours, rate), callback);
	}

	public static void Show_FastMExp(int hours, int rate, int type, CloseCallback callback)
	{
		Show(BuildBoost("code.maildesctool.cs.13", hours, rate), callback);
	}

	public static void Show_FastMDrop(int hours, int rate, int type, CloseCallback callback)
	{
		Show(BuildBoost("code.maildesctool.cs.14", hours, rate), callback);
	}

	public static void Show_Item(int itemType, int numItems, CloseCallback callback)
	{
		// Only the type is given, so the name is built with item level 0.
		string name = string.Format("{0} x{1}", ItemDescTool.BuildName(itemType, 0, true), numItems);
		// Items and monsters share one text key, and only the name put into it differs.
		Show(string.Format(Localizer.LT("code.maildesctool.cs.15"), name), callback);
	}

	public static void Show_Monster(MonsterInfo monster, CloseCallback callback)
	{
		Show(string.Format(Localizer.LT("code.maildesctool.cs.15"), MonsterDescTool.BuildNameWithLevel(monster)), callback);
	}

	private static string BuildBoost(string key, int hours, int rate)
	{
		// Hours become milliseconds for the time text, so 2 hours gives 2*60*60*1000 = 7,200,000.
		// The long math keeps large hour counts from overflowing int.
		return string.Format(Localizer.LT(key), Util.GetMultiplierString(rate), TimeUtil.GetRemainTimeString(hours * 60L * 60L * 1000L, true));
	}

	/// <summary>
	/// Each call loads a new window, and windows that are already open are not closed.
	/// </summary>
	private static void Show(string text, CloseCallback callback)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Reward/RewardWindow");
		UIUtil.AttachToCamera(go);
		RewardWindow window = go.GetComponent<RewardWindow>();
		window.labelReward.text = text;
		window._callback = callback;
		UISoundPack.Instance.PlaySound(UISoundType.Popup);
	}

	void Close()
	{
		// Unity destroys the object at the end of the frame, so the callback below still runs.
		Destroy(gameObject);
		// The callback is cleared before the call, so it runs only once.
		CloseCallback callback = _callback;
		_callback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
