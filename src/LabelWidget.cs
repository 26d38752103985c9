/*
 * Thin wrapper that shows or hides its own GameObject and sets the text of one label.
 */
using UnityEngine;

public class LabelWidget : MonoBehaviour
{
    public UILabel Context;

    public void SetActive(bool val)
    {
        gameObject.SetActive(val);
    }

    public void Set(string str)
    {
        Context.text = str;
    }
}
