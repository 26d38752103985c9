/*
 * Wraps a pooled monster model. The static Create overloads resolve a race to its role, take a
 * model from ModelPool, attach or reuse this component and run Init. Init caches the Animator and
 * Transform, loads ModelInfo, attaches weapon parts to named bones and measures Height. Animation
 * runs through one integer Animator parameter, and each state change bumps a counter so that a
 * delayed return to Idle is cancelled when a newer state arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

public class Appearance : MonoBehaviour
{
	/// <summary>
	/// Animator integer parameter that ChangeAnimationState, ForceTransition and TransitionToIdle
	/// all write the AnimationStateType value into.
	/// </summary>
	private const string ParamAnimState = "state";

	public delegate void OnStartAnimationCallback(string param);

	public ModelInfo ModelInfo { get; private set; }
	public Transform CachedTransform { get; private set; }
	public Animator CachedAnimator { get; private set; }

	/// <summary>
	/// Set once by Init from the skinned mesh bounds, or 0.5 when the model has no skinned mesh.
	/// </summary>
	public float Height { get; private set; }

	private AnimationStateType _animationState = AnimationStateType.Idle;
	/// <summary>
	/// Generation counter bumped on every state change; a pending TransitionToIdle compares its
	/// captured copy against it to know whether it is stale.
	/// </summary>
	private int _curAnimStateId;
	/// <summary>
	/// Weapon objects attached under this model's bones, removed by Destroy; null when Init
	/// returned early or equipping was skipped.
	/// </summary>
	private List<GameObject> _equipItems;

	public AnimationStateType CurAnimationState { get { return _animationState; } }

	public int RaceType { get; set; }

	private MonsterRoleType _roleType;
	public MonsterRoleType RoleType { get { return _roleType; } }

	private int _grade;

	public OnStartAnimationCallback StartAnimationCallback;

	public static Appearance Create(MonsterInfo info)
	{
		var obj = Create(info.raceType, info.roleType, info.grade);
		return obj;
	}

	public static Appearance Create(AvatarSchema avatar)
	{
		var obj = Create(avatar.raceType, avatar.roleType, avatar.grade);
		return obj;
	}

	/// <summary>
	/// Takes the role from the race table and returns null for an unknown race instead of taking a
	/// model from the pool.
	/// </summary>
	public static Appearance Create(int raceType, int grade = 0)
	{
		var raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		if (raceInfo != null)
		{
			return Create(raceType, raceInfo.roleType, grade);
		}
		return null;
	}

	/// <summary>
	/// The roleType argument only selects the pooled model; Init takes the stored role from the
	/// race table. A model that already carries an Appearance is reused, and Init runs again on
	/// each call.
	/// </summary>
	public static Appearance Create(int raceType, int roleType, int grade)
	{
		var obj = ModelPool.Instance.Get(raceType, roleType);
		var comp = obj.GetComponent<Appearance>();
		if (comp == null)
		{
			comp = obj.AddComponent<Appearance>();
		}
		comp.Init(raceType, grade);
		return comp;
	}

	private void Init(int raceType, int grade)
	{
		var raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(raceType);
		// An unknown race leaves every cached property unset, so later uses of CachedTransform or
		// CachedAnimator find them null.
		if (raceInfo == null)
		{
			return;
		}

		RaceType = raceType;
		CachedAnimator = GetComponent<Animator>();
		CachedTransform = transform;
		_roleType = (MonsterRoleType)raceInfo.roleType;
		_grade = grade;

		// An empty ModelInfo stands in for a race with no entry, so the Animation check below has
		// an object to read.
		ModelInfo = ModelInfoDB.Instance.Find(raceType) ?? new ModelInfo();

		// 월드보스의 경우 Avatar 프리팹에 다른 몬스터가 추가되어있지 않기 때문에 Weapon_A_Attach 이 없다.
		if (WildMobUtil.IsWildMob(raceType))
		{
			if (ModelInfo.Animation != MonsterRoleType.None)
				_equipItems = EquipWeapon();
		}
		else
			_equipItems = EquipWeapon();

		var mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh != null)
		{
			// Example: bounds extents.y of 1.2 on a model scaled 1.5 gives Height 1.8.
			Height = mesh.bounds.extents.y * CachedTransform.localScale.y;
		}
		else
		{
			Height = 0.5f;
		}
	}

	/// <summary>
	/// Releases only the equipment objects; the model itself stays, and a second call finds the
	/// list empty.
	/// </summary>
	public void Destroy()
	{
		if (_equipItems != null)
		{
			foreach (var parts in _equipItems)
			{
				Destroy(parts);
			}
			_equipItems.Clear();
		}
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	public void SetRotation(Quaternion rot)
	{
		CachedTransform.rotation = rot;
	}

	public void Look(Vector3 pos)
	{
		// Copying the model's own height into the target keeps the turn around the vertical axis,
		// so the model never tilts.
		pos.y = CachedTransform.position.y;

		if (WildMobUtil.IsWorldBoss(RaceType))
		{
			StartCoroutine(CoLook(pos, 0.25f));
		}
		else
		{
			CachedTransform.LookAt(pos);
		}
	}

	IEnumerator CoLook(Vector3 pos, float duration)
	{
		var dir = (pos - CachedTransform.position);
		var from = CachedTransform.rotation;
		var to = Quaternion.LookRotation(dir);

		float elapsed = 0;
		// Time advances by the battle's time scale; Slerp clamps its factor to 1, so the step
		// where elapsed passes 0.25 lands on the target rotation.
		while (elapsed <= duration)
		{
			elapsed += Time.deltaTime * BattleScene.Instance.timeScale;
			var next = Quaternion.Slerp(from, to, elapsed / duration);
			CachedTransform.rotation = next;
			yield return null;
		}
	}

	public void ChangeAnimationState(AnimationStateType type, bool transitionToIdle = true)
	{
		// Requests on a hidden model or one without an Animator are dropped without touching the
		// stored state or the counter.
		if (gameObject.activeSelf == false)
		{
			return;
		}

		if (CachedAnimator == null)
		{
			return;
		}

		CachedAnimator.SetInteger(ParamAnimState, (int)type);
		_animationState = type;
		_curAnimStateId++;

		// Transition back to the idle state after the 'type' state is finished.
		if (transitionToIdle)
		{
			// Die, Win, Cast and Fail keep their state; any other state is scheduled to fall back
			// to Idle.
			switch (_animationState)
			{
			case AnimationStateType.Die:
			case AnimationStateType.Win:
			case AnimationStateType.Cast:
			case AnimationStateType.Fail:
				break;
			default:
				StartCoroutine(TransitionToIdle());
				break;
			}
		}
	}

	// Play on the 'state' animation layer. (forced transition without cross fading)
	public void ForceTransition(AnimationStateType state)
	{
		if (gameObject.activeSelf == false)
		{
			return;
		}
		// Play finds the Animator state by the enum name, so the controller needs a state with
		// that name. No return to Idle is scheduled.
		CachedAnimator.Play(state.ToString());
		CachedAnimator.SetInteger(ParamAnimState, (int)state);
		_animationState = state;
		_curAnimStateId++;
	}

	public IEnumerator TransitionToIdle()
	{
		int stateId = _curAnimStateId;

		// Example: Move bumps the counter to 7 and this run holds 7; if another state arrives
		// within the 0.2 seconds the counter becomes 8, so this run ends and the newer call
		// decides.
		if (_animationState == AnimationStateType.Move)
		{
			yield return new WaitForSeconds(0.2f);
		}
		else
		{
			yield return null;
		}

		bool shouldTransition = stateId == _curAnimStateId;
		if (!shouldTransition)
		{
			yield break;
		}
		CachedAnimator.SetInteger(ParamAnimState, (int)AnimationStateType.Idle);
		_animationState = AnimationStateType.Idle;
	}

	private List<GameObject> EquipWeapon()
	{
		var result = new List<GameObject>();

		var itemModel = ItemModelInfoDB.Instance.Find(_roleType, _grade);
		if (itemModel == null)
		{
			return result;
		}

		// Both parts default to a 90 degree roll about Z; archers hold part A unrotated, assassins
		// and fighters turn part B the other way.
		var rot = Quaternion.Euler(0, 0, 90);
		var rotB = Quaternion.Euler(0, 0, 90);
		switch (_roleType)
		{
		case MonsterRoleType.Archer:
			rot = Quaternion.Euler(0, 0, 0);
			break;
		case MonsterRoleType.Assassin:
		case MonsterRoleType.Fighter:
			rotB = Quaternion.Euler(0, 0, -90);
			break;
		}

		// An empty path means the role has no item in that slot; items that fail to attach are
		// left out of the result.
		if (itemModel.PartA != string.Empty)
		{
			var equipedA = EquipItem(gameObject, 0, itemModel.PartA, rot);
			if (equipedA != null)
			{
				result.Add(equipedA);
			}
		}
		if (itemModel.PartB != string.Empty)
		{
			var equipedB = EquipItem(gameObject, 1, itemModel.PartB, rotB);
			if (equipedB != null)
			{
				result.Add(equipedB);
			}
		}
		return result;
	}

	private static GameObject EquipItem(GameObject body, int equipPos, string path, Quaternion rot)
	{
		var boneName = string.Empty;
		switch (equipPos)
		{
		case 0:
			boneName = "Weapon_A_Attach";
			break;
		case 1:
			boneName = "Weapon_B_Attach";
			break;
		case 2:
			boneName = "ArmorHat_Attach";
			break;
		}

		var bone = UnityHelper.FindChild(body, boneName);
		if (bone == null)
		{
			Debug.Log("cannot find bone");
			return null;
		}

		var newItem = ResourceManager.LoadByPath(path);
		if (newItem == null)
		{
			Debug.Log("cannot load item");
			return null;
		}

		// After parenting, local rotation, scale and position are reset so the item sits at the
		// bone's origin with only the given roll.
		newItem.transform.parent = bone.transform;
		newItem.transform.localRotation = rot;
		newItem.transform.localScale = Vector3.one;
		newItem.transform.localPosition = Vector3.zero;
		return newItem;
	}

	public static void SetScale(Appearance target, float scale)
	{
		// Only the X scale is read, so uniform scale is assumed. Example: going from 2 to 3 gives
		// diff 1.5, the factor handed to the shadow.
		var diff = scale / target.transform.localScale.x;
		target.transform.localScale = new Vector3(scale, scale, scale);

		// Shadow 가 있다면 업데이트 :(
		var shadow = target.GetComponent<Shadow>();
		if (shadow != null)
		{
			shadow.RecalculateSize(diff);
		}
	}

	/// <summary>
	/// Relays the string to StartAnimationCallback when one is set; otherwise the call does
	/// nothing.
	/// </summary>
	void OnStartAnimation(string param)
	{
		if (StartAnimationCallback != null)
		{
			StartAnimationCallback(param);
		}
	}
}
