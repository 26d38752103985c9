/*
 * Reads and sets an integer graphics quality level for the splitscreen code.
 */
using UnityEngine;

public interface IQualityHandler
{
	void SetQualityLevel(int level);
	int GetQualityLevel();
}
