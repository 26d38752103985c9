using UnityEngine;
using Core;

/// <summary>
/// The recipe behind an entry of the blacksmith's craft list.
/// </summary>
public class CraftItemWidget : MonoBehaviour
{
	public CraftInfo craftInfo { get; private set; }

	public void Set(CraftInfo info)
	{
		craftInfo = info;
	}
}
