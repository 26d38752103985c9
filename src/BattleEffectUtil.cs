using UnityEngine;
using Core;
using KeyType = BattleResource.KeyType;

/// <summary>
/// Places the battle's pooled effects: marks on a combatant (heal, cure, buff, debuff, states) and
/// the explosions of skills, chosen by the skill's damage element and whether it is magic.
/// </summary>
public static class BattleEffectUtil
{
	public enum AttachPosition
	{
		BodyCenter,
		Head,
		Foot,
	}

	public static Vector3 GetAttachPosition(Combatant target, AttachPosition attach)
	{
		Vector3 pos = target.cachedTransform.position;
		switch (attach)
		{
		case AttachPosition.BodyCenter:
			return target.centerPos;
		case AttachPosition.Head:
			return pos + new Vector3(0f, target.headTopOffset, 0f);
		default:
			return pos;
		}
	}

	/// <summary>
	/// A pooled effect at pos; null when it cannot be made.
	/// </summary>
	public static GameObject Spawn(KeyType key, Vector3 pos)
	{
		GameObject obj = BattleResourcePool.Instance.getAvailableInstance(key);
		if (obj == null)
			return null;
		obj.transform.position = pos;
		return obj;
	}

	/// <summary>
	/// A pooled effect that moves with the combatant until it is given back (states last until
	/// removed).
	/// </summary>
	public static GameObject Attach(KeyType key, Combatant target, AttachPosition attach, Vector3 offset)
	{
		GameObject obj = Spawn(key, GetAttachPosition(target, attach) + offset);
		if (obj == null)
			return null;
		PoolingEffect pooling = obj.GetComponent<PoolingEffect>();
		if (pooling != null)
			pooling.Hold();
		obj.transform.parent = target.cachedTransform;
		return obj;
	}

	public static void SpawnHealEffect(Combatant target)
	{
		Spawn(KeyType.HealEffect, GetAttachPosition(target, AttachPosition.Foot));
	}

	public static void SpawnCureEffect(Combatant target)
	{
		Spawn(KeyType.CureEffect, GetAttachPosition(target, AttachPosition.Foot));
	}

	public static void SpawnBuffEffect(Combatant target)
	{
		Spawn(KeyType.BuffEffect, GetAttachPosition(target, AttachPosition.Foot));
	}

	public static void SpawnDebuffEffect(Combatant target)
	{
		Spawn(KeyType.DebuffEffect, GetAttachPosition(target, AttachPosition.Foot));
	}

	/// <summary>
	/// The explosion where a single-target skill lands.
	/// </summary>
	public static void ShowSingleExplosionEffect(SkillInfo skillInfo, int damageType, Vector3 pos)
	{
		int element = GetElement(damageType);
		KeyType key;
		if (element < 0)
			key = KeyType.Phys_NormalExplosionEffect;
		else if (IsMagic(skillInfo))
			key = KeyType.Magic_FireExplosionEffect + element;
		else
			key = KeyType.Phys_FireExplosionEffect + element;
		Spawn(key, pos + BattleConstant.ExplosionEffectOffset);
	}

	/// <summary>
	/// The effect over the area of an area skill, turned along dir: a circle, or a long or wide box
	/// by the skill's area; a suicide skill has its own.
	/// </summary>
	public static void ShowZoneExplosionEffect(SkillInfo skillInfo, int damageType, Vector3 pos, Vector3 dir)
	{
		KeyType key;
		if (MonsterSkillTypeUtil.isSuicideSkill(skillInfo.type))
		{
			key = KeyType.Suicide_HandZoneCircleEffect;
		}
		else
		{
			int shape;
			switch ((MonsterSkillApplyTargetType)skillInfo.header.applyTargetType)
			{
			case MonsterSkillApplyTargetType.MultiTargetInBoxOfDest:
			case MonsterSkillApplyTargetType.MultiTargetInBoxOfSelf:
				shape = skillInfo.header.applyAreaWidth > skillInfo.header.applyAreaHeight ? 1 : 0;
				break;
			default:
				shape = 2;
				break;
			}
			int element = GetElement(damageType);
			// Zone keys come in Long, Wide, Circle triples: Phys_Normal, the six Phys elements, then
			// the six Magic elements.
			int group = element < 0 ? 0 : (IsMagic(skillInfo) ? 7 + element : 1 + element);
			key = KeyType.Phys_NormalZoneLongEffect + group * 3 + shape;
		}

		GameObject obj = Spawn(key, pos + BattleConstant.ExplosionEffectOffset);
		dir.y = 0f;
		if (obj != null && dir.sqrMagnitude > 0f)
			obj.transform.rotation = Quaternion.LookRotation(dir);
	}

	static bool IsMagic(SkillInfo skillInfo)
	{
		return skillInfo != null && (skillInfo.header.skillMarkType & MonsterSkillMarkType.Magic) != 0;
	}

	/// <summary>
	/// The element of a damage type in the effects' order (Fire, Ice, Poison, Lightning, Holy,
	/// Dark), or -1 for plain damage.
	/// </summary>
	static int GetElement(int damageType)
	{
		if ((damageType & DamageType.Fire) != 0) return 0;
		if ((damageType & DamageType.Ice) != 0) return 1;
		if ((damageType & DamageType.Poison) != 0) return 2;
		if ((damageType & DamageType.Lightning) != 0) return 3;
		if ((damageType & DamageType.Holy) != 0) return 4;
		if ((damageType & DamageType.Dark) != 0) return 5;
		return -1;
	}
}
