/*
 * Click-to-open manual pages. ManualWidget passes clicks to ManualImageWidget, which steps from a
 * base image through the extra images and then closes. While a page is open the button's collider
 * is off, so any left mouse press, caught in LateUpdate, advances the pages instead.
 */
using UnityEngine;

public class ManualImageWidget : MonoBehaviour
{
    public GameObject[] Images;
    public GameObject[] ExImages;

    [HideInInspector]
    public int ImageType;

    /// <summary>
    /// Page counter: 0 on the base page, and page n shows ExImages[n-1].
    /// </summary>
    private int _step;

    public void Toggle()
    {
        if (!gameObject.activeSelf)
        {
            Show();
        }
        else
        {
            // With two extra images: opening shows Images[ImageType], the next two presses show
            // ExImages[0] and then ExImages[1], and the third press closes the manual.
            _step += 1;

            int exImageIndex = _step - 1;
            if (exImageIndex >= ExImages.Length)
            {
                Hide();
            }
            else
            {
                UISoundPack.Instance.PlaySound(UISoundType.ClickMain);
                if (Images != null)
                {
                    for (int i = 0; i < Images.Length; i++)
                    {
                        Images[i].SetActive(false);
                    }
                }
                for (int i = 0; i < ExImages.Length; i++)
                {
                    ExImages[i].SetActive(exImageIndex == i);
                }
            }
        }
    }

    private void Show()
    {
        _step = 0;
        gameObject.SetActive(true);
        if (Images != null)
        {
            for (int i = 0; i < Images.Length; i++)
            {
                // Only the entry at ImageType is shown; an out-of-range value shows no base image.
                Images[i].SetActive(ImageType == i);
            }
        }
        for (int i = 0; i < ExImages.Length; i++)
        {
            ExImages[i].SetActive(false);
        }
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}

public class ManualWidget : MonoBehaviour
{
    public delegate bool DelegateCanPopup();

    public ManualImageWidget Image;    
    /// <summary>
    /// Asked only when opening; returning false keeps the manual closed, and closing is never
    /// blocked.
    /// </summary>
    public DelegateCanPopup CanPopup = null;

    public void OnClick()
    {
        if (CanPopup != null)
        {
            if (!Image.gameObject.activeSelf && !CanPopup())
            {
                return;
            }
        }

        Image.Toggle();

        collider.enabled = !Image.gameObject.activeSelf;
    }

    void LateUpdate()
    {
        if (!Image.gameObject.activeSelf)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            Image.Toggle();

            collider.enabled = !Image.gameObject.activeSelf;
        }
    }
}
