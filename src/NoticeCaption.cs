using UnityEngine;

/// <summary>
/// A short message across the screen (NoticeCaptionManager): it stays for the duration asked plus
/// fadeTime to come in and fadeTime to go, then removes itself.
/// </summary>
public class NoticeCaption : MonoBehaviour
{
	public UILabel labelMessage;
	public float fadeTime = 0.3f;

	public float TotalDuration { get; private set; }

	public void Show(string msg, float duration)
	{
		labelMessage.text = msg;
		TotalDuration = duration + fadeTime * 2f;
		Destroy(gameObject, TotalDuration);
	}
}
