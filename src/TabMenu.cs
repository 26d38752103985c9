/*
 * Switches tabs: activating syncs this object's checkbox and shows Target while deactivating every
 * other direct child of Root.
 */
using UnityEngine;

public class TabMenu : MonoBehaviour
{
    public GameObject Target;
    public GameObject Root;

    public void OnActivate(bool activate)
    {
        UICheckbox chk = GetComponent<UICheckbox>();
        if (chk)
        {
            chk.isChecked = activate;
        }

        // Deactivation only unchecks the box; Target is left as it is until another tab activates.
        if (activate)
        {
            Target.SetActive(true);
            foreach (Transform child in Root.transform)
            {
                if (child.gameObject != Target)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
