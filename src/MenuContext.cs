using UnityEngine;

/// <summary>
/// What a side menu entry shows: choosing the entry (SideMenuWidget.Select) turns its context on
/// and the contexts of the other entries under the same parent off.
/// </summary>
public class MenuContext : MonoBehaviour
{
	public GameObject context;

	public void ChangeContext()
	{
		if (transform.parent != null)
		{
			foreach (MenuContext other in transform.parent.GetComponentsInChildren<MenuContext>(true))
			{
				if (other != this && other.context != null)
				{
					other.context.SetActive(false);
				}
			}
		}
		if (context != null)
		{
			context.SetActive(true);
		}
	}
}
