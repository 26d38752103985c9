using UnityEngine;

/// <summary>
/// The battle's sounds: per damage type (MonsterSkillDmgAttrType) the cast, shot and explosion
/// sounds, the swish of a melee attack, the heal impact and the last-hit sting; monster voices come
/// from MonsterSoundPack. The clips are set on the table's prefab, Resources/BattleSoundTable (none
/// are bundled here).
/// </summary>
public class BattleSoundTable : MonoBehaviour
{
	public AudioClip[] skillCast = new AudioClip[0];
	public AudioClip[] projectileShot = new AudioClip[0];
	public AudioClip[] explosion = new AudioClip[0];
	public AudioClip swish;
	public AudioClip impactHeal;
	public AudioClip lastHit;

	private static BattleSoundTable _instance;
	public static BattleSoundTable Instance
	{
		get
		{
			if (_instance != null)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(BattleSoundTable)) as BattleSoundTable;
			if (_instance != null)
			{
				return _instance;
			}
			GameObject go = (GameObject)Instantiate(Resources.Load("BattleSoundTable"));
			_instance = go.GetComponent<BattleSoundTable>();
			return _instance;
		}
	}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Only makes sure the table exists before the battle needs it.
	/// </summary>
	public void DoNothing()
	{
	}

	public void PlaySkillVoice(Combatant invoker)
	{
		MonsterSoundPack.Instance.PlayVoice(invoker.monsterInfo.raceType, invoker.audio);
	}

	public void PlaySkillCastSound(Combatant invoker, int skillMarkType, int damageType)
	{
		Play(ByDamageType(skillCast, damageType), invoker.audio);
	}

	public void PlayProjectileShotSound(Combatant invoker, int damageType)
	{
		Play(ByDamageType(projectileShot, damageType), invoker.audio);
	}

	public void PlayExplosionSound(int damageType, Vector3 position)
	{
		Play(ByDamageType(explosion, damageType), null);
	}

	public void PlaySwishSound(Combatant invoker)
	{
		Play(swish, invoker.audio);
	}

	public void PlayImpactHeal(Combatant target)
	{
		Play(impactHeal, target.audio);
	}

	/// <summary>
	/// The race's voice on the source, looped when loop is set.
	/// </summary>
	public void PlayAttackVoice(int raceType, AudioSource source, bool loop)
	{
		MonsterSoundPack.Instance.PlayVoice(raceType, source, 0f, loop);
	}

	public void PlayRandomVoice(int raceType, AudioSource source)
	{
		if (source != null)
		{
			MonsterSoundPack.Instance.PlayVoice(raceType, source);
		}
		else
		{
			MonsterSoundPack.Instance.PlayVoice(raceType);
		}
	}

	public void PlayAppearVoice(int raceType)
	{
		MonsterSoundPack.Instance.PlayVoice(raceType);
	}

	private static AudioClip ByDamageType(AudioClip[] clips, int damageType)
	{
		return (damageType >= 0 && damageType < clips.Length) ? clips[damageType] : null;
	}

	private static void Play(AudioClip clip, AudioSource source)
	{
		if (clip != null)
		{
			SoundPlayer.Instance.PlaySfx(clip, source, 0f);
		}
	}
}
