/*
 * Shows or hides the empty-opponent placeholder; showing enables only the barrel, hiding clears
 * both.
 */
using UnityEngine;

public class ColosseumNoOpponentWidget : MonoBehaviour
{
	public GameObject barrel;
	public GameObject plate;

	public void Show()
	{
		gameObject.SetActive(true);
		barrel.SetActive(true);
		plate.SetActive(false);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		barrel.SetActive(false);
		plate.SetActive(false);
	}
}
