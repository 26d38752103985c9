/*
 * Drives one monster in the camp. Create builds its Appearance model and parents it under a new
 * object named after the monster. A wander loop runs while the object is enabled: it picks a
 * random point near the start that CampManager allows, walks there at one unit per second, then
 * idles 5 to 9 seconds. Setting State to Wait pauses the loop. ChangeToBarrel hides the model
 * behind a barrel, opens it with an effect, can play a victory animation, and then restarts
 * wandering.
 */
using UnityEngine;
using System.Collections;

public class Villager : MonoBehaviour
{
	public enum AIState
	{
        Wander, // 무작정 움직이는 상태
        Wait,   // 제자리에서 가만히 있는 쌍태.
	}

	Appearance _appearance;

	/// <summary>
	/// Returns null when no Appearance can be created for the info.
	/// </summary>
	public static Villager Create(Core.MonsterInfo info, Vector3 pos)
	{
        Appearance appearance = Appearance.Create(info);
        if (!appearance)
		{
			return null;
		}
		
		var agent = new GameObject(MonsterDescTool.getName(info)).AddComponent<Villager>();
		agent.Init(info, pos, appearance);

		return agent;
	}

    public AIState State { get; set; }
    public Core.MonsterInfo MonsterInfo { get; private set; }
	public Transform CachedTransform { get; private set; }
    public Appearance Appearance { get { return _appearance; } }

    void Init(Core.MonsterInfo info, Vector3 pos, Appearance appearance)
	{
		_appearance = appearance;
        _appearance.transform.parent = this.transform;
        _appearance.transform.localPosition = Vector3.zero;
		MonsterInfo = info;

        CachedTransform = transform;
		CachedTransform.position = pos;

		// Applies the global model scale multiplier on top of the object's current scale.
		CachedTransform.localScale = CachedTransform.localScale * ModelInfoDB.Instance.GlobalScaleMultiplier;

		gameObject.AddComponent<AudioSource>();
	}

	/// <summary>
	/// Disabling the object stops its coroutines, so each enable starts a new wander loop.
	/// </summary>
	void OnEnable()
	{
		Think();
	}

	/// <summary>
	/// Sets Wait first so the wander loop stops moving the villager. The whole sequence takes about
	/// 5 seconds (2 with the barrel, 2 with the effect, 1 pause), or 6 with the victory animation,
	/// and only then sets Wander.
	/// </summary>
	public IEnumerator ChangeToBarrel(bool playVictory = false)
	{
		State = AIState.Wait;

		// A. 드럼통을 불러오자.
		_appearance.gameObject.SetActive(false);

		var barrel = ResourceManager.LoadByPath("Ui/MonsterBarrel/MonsterBarrel_01_Prefab") as GameObject;
		barrel.transform.parent = CachedTransform;
		barrel.transform.localPosition = Vector3.zero;
		barrel.transform.localRotation = _appearance.transform.localRotation;
		barrel.transform.localScale = barrel.transform.localScale * 0.7f;

		yield return new WaitForSeconds(2f);

        // C. 드럼통 까는 이펙트 올리고
		var effect = ResourceManager.LoadByPath("Effect/Battle/MonsterBarrel/Effect_OpenBarrel_01_Prefab") as GameObject;
		effect.transform.parent = CachedTransform;
		effect.transform.localPosition = Vector3.zero;

        // B. 드럼통 제거
        Destroy(barrel);

		_appearance.gameObject.SetActive(true);

        // D. 몬스터는 승리 애니메이션
		if (playVictory)
		{
			// 승리 사운드 플레이
			MonsterSoundPack.Instance.PlayVoice(_appearance.RaceType, 0.5f, false);

			_appearance.ChangeAnimationState(AnimationStateType.Win, true);

			yield return new WaitForSeconds(1f);

			// The idle transition is started only while the object is active, because coroutines
			// cannot start on an inactive object.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(_appearance.TransitionToIdle());
			}
		}

		// D. 2초 정도 지난 다음에
		yield return new WaitForSeconds(2f);

        // E. 이펙트 제거
        Destroy(effect);

		// F. 불편할 수 있으니 1초 쯤 기다린 다음에,
		yield return new WaitForSeconds(1f);

		// E. 다시 움직이기 시작한다.
		State = AIState.Wander;
    }

	void Think()
	{
		StartCoroutine(Advance());
	}

	/// <summary>
	/// The first yield matters. AddComponent runs OnEnable before Init has set CachedTransform, so
	/// waiting one frame lets Init finish first.
	/// </summary>
	IEnumerator Advance()
	{
		yield return null;

        // startPos is captured once, so every destination stays within 2 units on x and z of where
        // the villager began.
        Vector3 startPos = CachedTransform.position;
        Vector3 destPos = Vector3.zero;
		Vector3 dir = Vector3.zero;
		Vector3 nextPos = Vector3.zero;

		while (true)
		{
            if (State == AIState.Wait)
			{
				yield return null;
				continue;
			}

            // 1. 목적지를 찾는다. 현제 거리를 감안해서 이동거리 안에 목적지가 들어가도록 한다.
			while (true)
			{
				// A point that CampManager rejects from the current position is retried on the
				// next frame.
				destPos.x = startPos.x + Random.Range(-2f, 2f);
				destPos.y = 0f;
				destPos.z = startPos.z + Random.Range(-2f, 2f);

				if (CampManager.Instance.CanMove(CachedTransform.position, destPos))
				{
					break;
				}

				yield return null;
			}

			// 2. 이동한다.
			while (State == AIState.Wander)
			{
				dir.x = destPos.x - CachedTransform.position.x;
				dir.z = destPos.z - CachedTransform.position.z;

				// Arrival means within 0.5 units in the XZ plane. nextPos.y stays 0, so the
				// villager is held on the ground plane.
				if (dir.magnitude < 0.5f)
				{
					break;
				}

				dir.Normalize();
				// Speed is 1 unit per second. For example, at 60 frames per second it moves about
				// 0.017 units each frame.
				nextPos.x = CachedTransform.position.x + dir.x * 1f * Time.deltaTime;
				nextPos.z = CachedTransform.position.z + dir.z * 1f * Time.deltaTime;
				CachedTransform.position = nextPos;

				_appearance.Look(destPos);
				_appearance.ChangeAnimationState(AnimationStateType.Move, true);

				yield return null;
			}
			
            
			// 3. 랜덤한 시간 휴식
			if (_appearance.CurAnimationState == AnimationStateType.Move)
			{
                // The integer Range excludes its upper bound, so the rest lasts 5 to 9 seconds.
                int idleTime = Random.Range(5, 10);
                StartCoroutine(_appearance.TransitionToIdle());
                yield return new WaitForSeconds(idleTime);
			}
		}
	}
}
