/*
 * Opens the cash store on the configured tab when clicked, ignoring the close callback.
 */
using UnityEngine;

public class CashStoreWindowShow : MonoBehaviour
{
    public CashStoreWindow.ViewType viewType = CashStoreWindow.ViewType.Crystal;

    private void OnClick()
    {
        CashStoreWindow.Show(delegate () {
        }, viewType);
    }
}
