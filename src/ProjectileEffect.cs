using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Event = Core.Event;

/// <summary>
/// A flying missile (arrow, bullet, magic bolt). Fire sends it from the invoker; on arrival the
/// hits it carries land on their targets and it goes back to the pool. TimeScale is the battle's.
/// </summary>
public class ProjectileEffect : MonoBehaviour
{
	public static float TimeScale = 1f;

	public float speed = 15f;	// world units a second

	/// <summary>
	/// A magic bolt: flies to targetPos and delivers every frame gathered for the skill, with the
	/// element's explosion.
	/// </summary>
	public void Fire(BattleWorld world, Combatant invoker, Vector3 targetPos, List<Event> frames, int damageType, SkillInfo skillInfo)
	{
		Begin(invoker);
		StartCoroutine(Fly(world, invoker, null, targetPos, new List<Event>(frames), damageType, skillInfo, true));
	}

	/// <summary>
	/// A missile at the target of one frame, which it delivers on arrival.
	/// </summary>
	public void Fire(BattleWorld world, Combatant invoker, Event evt, int damageType, SkillInfo skillInfo)
	{
		Begin(invoker);
		Combatant target = world.FindCombatant(evt.target);
		Vector3 targetPos = target != null ? target.centerPos : invoker.centerPos;
		StartCoroutine(Fly(world, invoker, target, targetPos, new List<Event> { evt }, damageType, skillInfo, false));
	}

	void Begin(Combatant invoker)
	{
		PoolingEffect pooling = GetComponent<PoolingEffect>();
		if (pooling != null)
			pooling.Hold();
		transform.position = invoker.centerPos;
	}

	IEnumerator Fly(BattleWorld world, Combatant invoker, Combatant target, Vector3 targetPos, List<Event> frames, int damageType, SkillInfo skillInfo, bool explode)
	{
		while (true)
		{
			// A missile follows its target while the target is there.
			if (target != null)
				targetPos = target.centerPos;

			Vector3 pos = transform.position;
			Vector3 delta = targetPos - pos;
			float step = speed * Time.deltaTime * TimeScale;
			if (delta.magnitude <= step)
				break;
			transform.position = pos + delta.normalized * step;
			transform.LookAt(targetPos);
			yield return null;
		}
		transform.position = targetPos;

		foreach (Event evt in frames)
		{
			Combatant hitTarget = world != null ? world.FindCombatant(evt.target) : null;
			if (hitTarget != null && hitTarget.gameObject.activeInHierarchy)
				hitTarget.StartCoroutine(hitTarget.hit(0f, invoker, evt));
		}
		if (explode && skillInfo != null)
			BattleEffectUtil.ShowSingleExplosionEffect(skillInfo, damageType, targetPos);

		PoolingEffect.Release(gameObject);
	}
}
