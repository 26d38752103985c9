using UnityEngine;
using System.Collections;

/// <summary>
/// 커튼 이펙트를 재생합니다
/// </summary>
public class Curtain : MonoBehaviour
{
    public GameObject Effect;
    public float CloseDuration = 0.3f;
    public float OpenDuration = 0.5f;

    public static Curtain Create()
    {
        GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Curtain");
        UIUtil.AttachToCamera(go);

        Curtain cp = go.GetComponent<Curtain>();
        cp.gameObject.SetActive(false);

        return cp;
    }

    /// <summary>
    /// 커튼 이펙트를 닫은 직후 다시 열어줍니다, 닫기 전에 closeDelay 동안 기다립니다
    /// </summary>
    /// <param name='closeDelay'>
    /// 커튼을 닫기 전 대기 시간
    /// </param>
    public void CloseAndOpen(OpenCurtainCallback callback, float closeDelay = 0f)
    {
        gameObject.SetActive(true);
        StartCoroutine(CloseAndOpen_(callback, closeDelay));
    }

    IEnumerator CloseAndOpen_(OpenCurtainCallback callback, float closeDelay)
    {
        // During the delay the effect stays hidden so nothing is drawn before the close animation
        // starts.
        if (closeDelay > 0f)
        {
            Effect.SetActive(false);
            yield return new WaitForSeconds(closeDelay);
        }

        Effect.SetActive(true);
        animation.Play("Loading_Close");

        yield return new WaitForSeconds(CloseDuration);

        animation.Play("Loading_Open");

        // The callback runs as the open animation starts, which is where the scene behind the
        // curtain is swapped.
        if (callback != null)
        {
            callback();
        }

        yield return new WaitForSeconds(OpenDuration);

        // CloseAndOpen is one-shot; the curtain object is destroyed once it has opened.
        Destroy(gameObject);
    }

    /// <summary>
    /// 커튼을 엽니다
    /// </summary>
    public void Open(OpenCurtainCallback callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(Open_Internal(0.3f, callback));
    }

    IEnumerator Open_Internal(float delay, OpenCurtainCallback callback)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        animation.Play("Loading_Open");

        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// 커튼을 닫습니다, 커튼이 닫히면 callback을 호출합니다, 커튼은 닫힌 상태로 유지됩니다
    /// </summary>
    /// <param name='callback'>
    /// 커튼을 모두 닫은 후 호출됩니다
    /// </param>
    public void Close(CloseCurtainCallback callback)
    {
        gameObject.SetActive(true);
        StartCoroutine(Close_Internal(callback));
    }

    IEnumerator Close_Internal(CloseCurtainCallback callback)
    {
        Effect.SetActive(true);
        animation.Play("Loading_Close");

        // The callback fires after a fixed 0.4 s, not after CloseDuration, and the curtain stays
        // closed and alive.
        yield return new WaitForSeconds(0.4f);

        if (callback != null)
        {
            callback();
        }
    }
}
