/*
 * Shows a help popup whose label holds four localized paragraphs separated by blank lines. The
 * static Instance is set once the text is filled in and cleared in Close.
 */
using System.Text;
using UnityEngine;

public class ChatHelpWindow : MonoBehaviour
{
    private static ChatHelpWindow instance;
    public UILabel labelMsg;
    
    public static ChatHelpWindow Instance
    {
        get { return ChatHelpWindow.instance; }
    }
    
    /// <summary>
    /// Returns the window so the caller can keep a reference to it.
    /// </summary>
    public static ChatHelpWindow Show() 
    {
        GameObject windowObject = ResourceManager.LoadByPath ("Ui/_Prefab/PopUpWindow/ChatHelpWindow_Prefab");
        ChatHelpWindow window = windowObject.GetComponent ("ChatHelpWindow") as ChatHelpWindow;
        UIUtil.AttachToCamera (windowObject);
        windowObject.transform.localPosition = Vector3.zero;
        windowObject.transform.localScale = Vector3.one;
        window.ShowWindow ();
        return window;
    }

    private void ShowWindow()
    {
        // Each paragraph is followed by an empty line, so the text ends with a blank line.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine(Localizer.LT("code.chathelpwindow.cs.1"));
        sb.AppendLine();
        sb.AppendLine(Localizer.LT("code.chathelpwindow.cs.2"));
        sb.AppendLine();
        sb.AppendLine(Localizer.LT("code.chathelpwindow.cs.3"));
        sb.AppendLine();
        sb.AppendLine(Localizer.LT("code.chathelpwindow.cs.4"));
        sb.AppendLine();

        labelMsg.text = sb.ToString();

        ChatHelpWindow.instance = this;
    }
    
    public void Close()
    {
        ChatHelpWindow.instance = null;
        DestroyObject(gameObject);
    }
}
