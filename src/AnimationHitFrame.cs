/*
 * Reads one JSON entry into a per-animator record of attack and skill hit times, turning integer
 * frame counts into seconds.
 */
using UnityEngine;
using LitJson;

[System.Serializable]
public class AnimationHitFrame
{
	public string Animator;
	public float Attack;
	public float Skill;
	
	public static AnimationHitFrame Create(JsonData json)
	{
		// Both frame counts are divided by 30, so a count of 15 becomes 0.5.
		AnimationHitFrame info = new AnimationHitFrame()
		{
			Animator = (string)json["Animator"],
			Attack = ((int)json["Attack"]) / 30f,
			Skill = ((int)json["Skill"]) / 30f,
		};
		return info;
	}
}
