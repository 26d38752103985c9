/*
 * Tweens the first child TweenColor's color to zero alpha over fadeOutTime seconds.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
    public float fadeOutTime = 1.0f;

    public void Out()
    {
        TweenColor comp = gameObject.GetComponentInChildren<TweenColor>();
        TweenColor.Begin(comp.gameObject, fadeOutTime, new Color(255, 255, 255, 0));
    }
}
