/*
 * Returns a stage's index in searchMarkerOrder. A stage that is not listed returns 0 if its id is
 * below 100000, or else the id itself; for example, 100005 returns 100005.
 */
using UnityEngine;

public class SearchMarkerOrderWidget : MonoBehaviour {
	public int[] searchMarkerOrder;

    public int GetSerachMarkerOrder(int stageId)
    {
        for (int i = 0; i < this.searchMarkerOrder.Length; i++)
        {
            if (this.searchMarkerOrder[i] == stageId)
            {
                return i;
            }
        }

        if (stageId < 100000)
        {
            return 0;
        }
        else
        {
            return stageId;
        }
    }
}
