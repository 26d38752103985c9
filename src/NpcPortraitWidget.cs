/*
 * Drives an NPC portrait. On enable, a Roan portrait loads its costume texture. ChangeExpression
 * turns on the expression sprite whose name matches and can play its emotion sound. A coroutine
 * cycles the eye-blink frames. Each change raises _expressionChangeId, and each blink coroutine
 * keeps the id it started with and stops once the counter moves past it, so only the newest change
 * can keep blinking.
 */
using UnityEngine;
using System.Collections;

public class NpcPortraitWidget : MonoBehaviour
{
	[System.Serializable]
	public class ExpressionGroup
	{
		public GameObject Sprite;
	}
	
	[System.Serializable]
	public class EyeBlinkConfig
	{
		public GameObject Root;
		public UISprite Sprite;
		public Vector2 Frequency;
		public float Duration;
		public string[] Frames;
	}
	
	public NpcPortraitType NpcType;
	public UITexture CostumeTexture;
	public ExpressionGroup[] Expression;
	public EyeBlinkConfig EyeBlink;
	
	/// <summary>
	/// Only ever incremented; the exact value has no meaning beyond being compared with the id a
	/// coroutine captured.
	/// </summary>
	int _expressionChangeId;
	
	void OnEnable()
	{
		if(NpcType == NpcPortraitType.Roan)
		{
			// The saved costume is used only while team info is loaded; otherwise costume 0 is
			// shown.
			if(Session.Instance.teamInfo != null)
			{
				ChangeCostume(LocalSaveData.CostumeType);
			}
			else
			{
				ChangeCostume(0);
			}
		}
	}
	
	public void ChangeExpression(string expression, bool playEmotionSound = true)
	{
		// This flag is set when a sprite matches, but the blink coroutine starts only when it
		// stays false, that is, when no expression sprite has the given name.
		bool shouldBlink = false;
		foreach(var exp in Expression)
		{
			if(exp.Sprite.name == expression)
			{
				shouldBlink = true;
				exp.Sprite.SetActive(true);
				
				// The sound plays once for each matching sprite; the check below covers the
				// no-match case, so the sound is still requested once when nothing matched.
				if(playEmotionSound)
					RoanSoundPack.Instance.PlayEmotion(expression);
			}
			else
			{
				exp.Sprite.SetActive(false);
			}
		}
		
		if(!shouldBlink && playEmotionSound)
			RoanSoundPack.Instance.PlayEmotion(expression);
			
		// The counter is raised before a new coroutine starts, so any older coroutine sees a
		// different id and exits at its next check.
		_expressionChangeId++;
		
		if(EyeBlink.Root != null)
		{
			if(!shouldBlink)
			{
				EyeBlink.Root.SetActive(false);
				StartCoroutine(ProcessEyeBlink(_expressionChangeId));
			}
			else
			{
				EyeBlink.Root.SetActive(false);
			}
		}
	}
	
	IEnumerator ProcessEyeBlink(int changeId)
	{
		if(EyeBlink.Frames.Length == 0)
			yield break;
		
		// There is a one-second pause before the first blink; a change during it ends this
		// coroutine before the blink root is shown.
		yield return new WaitForSeconds(1.0f);
		
		if(_expressionChangeId != changeId)
			yield break;
		
		EyeBlink.Root.SetActive(true);
		
		// For example, a Duration of 0.3 with 3 frames gives 0.1 seconds per frame; the
		// empty-array check above rules out dividing by zero.
		float interval = EyeBlink.Duration / (float)EyeBlink.Frames.Length;
		
		while(_expressionChangeId == changeId)
		{
			int i;
			for(i = 0; i < EyeBlink.Frames.Length; i++)
			{
				if(_expressionChangeId != changeId)
					yield break;
				
				// A frame with an empty name hides the eye sprite for that step instead of setting
				// a sprite name.
				if(EyeBlink.Frames[i].Length == 0)
					EyeBlink.Sprite.gameObject.SetActive(false);
				else
				{
					EyeBlink.Sprite.gameObject.SetActive(true);
					EyeBlink.Sprite.spriteName = EyeBlink.Frames[i];
				}
				
				yield return new WaitForSeconds(interval);
			}
			
			// The wait between blink cycles is a random float between Frequency.x and Frequency.y.
			// For example, (2, 5) waits somewhere from 2 to 5 seconds.
			float delay = Random.Range(EyeBlink.Frequency.x, EyeBlink.Frequency.y);
			yield return new WaitForSeconds(delay);
		}
	}
	
	public void ChangeCostume(int costumeType)
	{
		if(NpcType != NpcPortraitType.Roan)
			return;
			
		string path = string.Empty;
		// Costume types 0 to 5 each pick one texture path; any other value leaves the path empty.
		switch(costumeType)
		{
			case 0:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos01";
				break;
			case 1:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos02";
				break;
			case 2:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos03";
				break;
			case 3:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos04";
				break;
			case 4:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos05";
				break;
			case 5:
				path = "Ui/UI_Source/Texture/Roan/Operator_Roan_Cos06";
				break;
		}
		
		// The loaded asset is copied with Instantiate, and the texture is replaced only when the
		// copy is a Texture.
		Texture tex = Object.Instantiate(Resources.Load(path)) as Texture;
		if(tex != null)
		{
			CostumeTexture.mainTexture = tex;
		}
	}
}
