using UnityEngine;

/// <summary>
/// A count mark on a button (new mails and the like): shown with the count, hidden at zero.
/// </summary>
public class BadgeWidget : MonoBehaviour
{
	public UILabel labelCount;

	public void Set(int count)
	{
		labelCount.text = count.ToString();
		gameObject.SetActive(count > 0);
	}
}
