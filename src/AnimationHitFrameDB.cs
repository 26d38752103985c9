/*
 * Holds one persistent table of hit-frame records, keyed by animator name and read from a JSON
 * text resource. Lookups fall back to a default record for unknown names. The Instance getter
 * reuses an instance found in the scene, and only an instance it creates itself has Load called on
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class AnimationHitFrameDB : MonoBehaviour
{
	private static AnimationHitFrameDB _instance = null;
	private AnimationHitFrame _defaultInfo = null;
	private Dictionary<string, AnimationHitFrame> _infos = new Dictionary<string, AnimationHitFrame>();
	
	public static AnimationHitFrameDB Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			
			// An instance found in the scene is returned without Load being called here, so its
			// table stays empty until something calls Load.
			_instance = GameObject.FindObjectOfType(typeof(AnimationHitFrameDB)) as AnimationHitFrameDB;
			if (_instance != null)
			{
				return _instance;
			}
			
			// AddComponent on a new, active object runs Awake at once, so the default record
			// already exists when Load runs.
			_instance = (new GameObject("AnimationHitFrameDB")).AddComponent(typeof(AnimationHitFrameDB)) as AnimationHitFrameDB;
			_instance.Load();
			return _instance;
		}
	}
	
	void Awake()
	{
		GameObject.DontDestroyOnLoad(gameObject);
		_defaultInfo = new AnimationHitFrame()
		{
            Attack = 0.1f,
            Skill = 0.5f,
		};
	}
	
	public void Load()
	{
		// Clearing first lets Load run again without duplicate-key errors from earlier entries.
		_infos.Clear();
		
		TextAsset txt = Resources.Load("Text/AnimationHitFrameDB", typeof(TextAsset)) as TextAsset;
		
		try
		{
			JsonData itemList = JsonMapper.ToObject(txt.text);
		
			for (int i = 0; i < itemList.Count; i++)
			{
				AnimationHitFrame info = AnimationHitFrame.Create(itemList[i]);
				// Add throws on a repeated animator name. The catch then keeps the entries added
				// before it and drops the rest of the list.
				_infos.Add(info.Animator, info);
			}
		}
		catch (System.Exception e)
		{
			Debug.Log(e.Message);
		}
	}
	
	public AnimationHitFrame Find(string animatorName)
	{
		// Unknown names get the one shared default record (0.1 and 0.5 seconds), so every caller
		// receives the same object.
		return _infos.ContainsKey(animatorName) ? _infos[animatorName] : _defaultInfo;
	}
}
