/*
 * Scene component that holds inspector-set placement for status-state effects, plus font and
 * animation settings for floating damage, heal and evade text. Awake publishes the component
 * through a static instance and OnDestroy clears it, so the static getters read whichever
 * component woke last. While no instance exists, each state-effect getter builds a fresh default
 * at BodyCenter with zero offset instead of failing.
 */
using UnityEngine;
using System;
using Core;

public class BattleEffectConfig : MonoBehaviour
{
	/// <summary>
	/// Where an effect attaches on the combatant, and how far it is shifted from that point.
	/// </summary>
	[Serializable]
	public class StateEffect
	{
        public BattleEffectUtil.AttachPosition attachPosition;
		public Vector3 offset;
	}

	[Serializable]
	public class StateEffects
	{
		public StateEffect blind;
		public StateEffect fear;
		public StateEffect frozen;
		public StateEffect silence;
		public StateEffect poisoning;
		public StateEffect tactician;
		public StateEffect newType;
		public StateEffect stun;
		public StateEffect anger;
		public StateEffect fallback;
		public StateEffect others;
	}

	/// <summary>
	/// Damage text is split by hit kind (normal, critical, weak, strong, poisoning); each kind has
	/// a font for shields, friends and enemies plus one shared animation.
	/// </summary>
	[Serializable]
	public class DamageTextEffects
	{
		public HUDTextEx.EntryFontConfig normShieldDmgFont;
		public HUDTextEx.EntryFontConfig normFriendDmgFont;
		public HUDTextEx.EntryFontConfig normEnemyDmgFont;
		public HUDTextEx.EntryAnimationConfig normDmgAnim;
		
		public HUDTextEx.EntryFontConfig critShieldDmgFont;
		public HUDTextEx.EntryFontConfig critFriendDmgFont;
		public HUDTextEx.EntryFontConfig critEnemyDmgFont;
		public HUDTextEx.EntryAnimationConfig critDmgAnim;
		
		public HUDTextEx.EntryFontConfig weakShieldDmgFont;
		public HUDTextEx.EntryFontConfig weakFriendDmgFont;
		public HUDTextEx.EntryFontConfig weakEnemyDmgFont;
		public HUDTextEx.EntryAnimationConfig weakDmgAnim;
	
		public HUDTextEx.EntryFontConfig strongShieldDmgFont;
		public HUDTextEx.EntryFontConfig strongFriendDmgFont;
		public HUDTextEx.EntryFontConfig strongEnemyDmgFont;
		public HUDTextEx.EntryAnimationConfig strongDmgAnim;

        public HUDTextEx.EntryFontConfig poisoningShieldDmgFont;
        public HUDTextEx.EntryFontConfig poisoningFriendDmgFont;
        public HUDTextEx.EntryFontConfig poisoningEnemyDmgFont;
        public HUDTextEx.EntryAnimationConfig poisoningDmgAnim;

		public HUDTextEx.EntryFontConfig healFont;
		public HUDTextEx.EntryAnimationConfig healAnim;

		public HUDTextEx.EntryFontConfig evadeFont;
		public HUDTextEx.EntryAnimationConfig evadeAnim;
	}
	
	public StateEffects stateEffects;
	public DamageTextEffects damageTextEffects;
	/// <summary>
	/// Set by Awake and reset to null by OnDestroy; destroying any instance clears it, even one
	/// that a later Awake had already replaced.
	/// </summary>
	public static BattleEffectConfig instance = null;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Returns a new object on every call, so a caller that edits it changes no shared config.
    /// </summary>
    private static StateEffect CreateDefaultStateEffectConfig()
    {
        return new StateEffect()
        {
            attachPosition = BattleEffectUtil.AttachPosition.BodyCenter,
            offset = Vector3.zero,
        };
    }

	/// <summary>
	/// Maps a state id to its configured entry. ANGER returns the newType entry, not anger, and any
	/// unlisted id returns others; fallback is reached only through GetFallbackEffectConfig.
	/// </summary>
	public static StateEffect GetStateEffectConfig(int stateType)
	{
        if (instance == null)
            return CreateDefaultStateEffectConfig();

        switch (stateType)
		{
			case (int)MonsterSkillStateType.BLIND: return instance.stateEffects.blind;
			case (int)MonsterSkillStateType.STUN: return instance.stateEffects.stun;
			case (int)MonsterSkillStateType.FEAR: return instance.stateEffects.fear;
			case (int)MonsterSkillStateType.SILENCE: return instance.stateEffects.silence;
			case (int)MonsterSkillStateType.FROZEN: return instance.stateEffects.frozen;
			case (int)MonsterSkillStateType.POISONING: return instance.stateEffects.poisoning;
			case (int)MonsterSkillStateType.TACTICIAN: return instance.stateEffects.tactician;
			case (int)MonsterSkillStateType.ANGER: return instance.stateEffects.newType;
			default: return instance.stateEffects.others;
		}
	}

    public static StateEffect GetAngerEffectConfig()
    {
        if (instance == null)
            return CreateDefaultStateEffectConfig();

        return instance.stateEffects.anger;
    }

    public static StateEffect GetFallbackEffectConfig()
    {
        if (instance == null)
            return CreateDefaultStateEffectConfig();

        return instance.stateEffects.fallback;
    }
}
