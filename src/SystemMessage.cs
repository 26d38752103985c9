/*
 * Shows a short toast message. Show loads the prefab and attaches it to the camera. A coroutine
 * then slides it 50 units down over duration, fades it out over one second and destroys it.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 위에서 아래로 깔리는 가이드성 간단한 메시지.
/// </summary>
public class SystemMessage : MonoBehaviour
{
    public UILabel LabelMsg;

    public static void Show(string msg, float duration = 3f)
    {
        GameObject prefab = ResourceManager.LoadByPath("Ui/_Prefab/PopUpWindow/SystemMessage_Prefab");
        UIUtil.AttachToCamera(prefab);

        SystemMessage window = prefab.GetComponent<SystemMessage>();
        window.Show_Internal(msg, duration);
    }

    void Show_Internal(string msg, float duration)
    {
        LabelMsg.text = msg;

        StartCoroutine(Hide(duration));
    }

    System.Collections.IEnumerator Hide(float duration)
    {
        // The slide and the wait share duration, so the fade starts when the slide ends. The total
        // lifetime is duration plus one second, 4 seconds by default.
        TweenPosition.Begin(gameObject, duration, transform.localPosition + new Vector3(0f, -50f, 0f));
        yield return new WaitForSeconds(duration);

        TweenAlpha.Begin(gameObject, 1f, 0f, -1f, -1f);
        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }
}
