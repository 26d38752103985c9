/*
 * ShowOptionWindow is private, so it is reached by name through Unity messaging, and it opens the
 * option window.
 */
using UnityEngine;

public class OptionButton : MonoBehaviour
{
	void ShowOptionWindow()
	{
		OptionWindow.Show();
	}
}
