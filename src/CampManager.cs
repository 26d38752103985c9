using UnityEngine;
using System.Collections.Generic;
using Core;

/// <summary>
/// The camp: the monsters of a team's current tactics walk about as villagers, placed by their
/// tactics cells. It is kept across scenes and hidden while another scene is shown.
/// </summary>
public class CampManager : MonoBehaviour
{
	private const float CellSpacing = 2f;
	private const float CampHalfSize = 8f;

	private static CampManager _instance;
	public static CampManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (CampManager)FindObjectOfType(typeof(CampManager));
				if (_instance == null)
				{
					_instance = new GameObject("CampManager").AddComponent<CampManager>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Removes the camp (logout).
	/// </summary>
	public static void Destroy()
	{
		if (_instance != null)
		{
			_instance.DestroyAllVillager();
			Object.Destroy(_instance.gameObject);
		}
		_instance = null;
	}

	private readonly List<Villager> _villagers = new List<Villager>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void LoadMyTeam()
	{
		Show();
		LoadTeamInfo(Session.Instance.teamInfo, false);
	}

	/// <summary>
	/// Puts the team's tactics members in the camp; the villagers of another load go first.
	/// </summary>
	public void LoadTeamInfo(MonsterTeamScheme team, bool tacticsChanged)
	{
		DestroyAllVillager();
		if (team == null || team.tactics == null)
			return;

		foreach (MonsterTacticsInfo tactics in team.tactics.personal)
		{
			MonsterInfo info = team.findMonster(tactics.monsterUid);
			if (info == null)
				continue;
			Vector3 pos = new Vector3((tactics.posx - 3) * CellSpacing, 0f, (tactics.posy - 3) * CellSpacing);
			Villager villager = Villager.Create(info, pos);
			if (villager == null)
				continue;
			villager.transform.parent = transform;
			_villagers.Add(villager);
		}
	}

	public void DestroyAllVillager()
	{
		foreach (Villager villager in _villagers)
		{
			if (villager == null)
				continue;
			Appearance appearance = villager.Appearance;
			if (appearance != null)
			{
				appearance.Destroy();
				ModelPool.Instance.Pool(appearance.gameObject);
			}
			Object.Destroy(villager.gameObject);
		}
		_villagers.Clear();
	}

	public void Unload()
	{
		DestroyAllVillager();
	}

	/// <summary>
	/// A villager may walk to a point inside the camp.
	/// </summary>
	public bool CanMove(Vector3 from, Vector3 to)
	{
		return Mathf.Abs(to.x) <= CampHalfSize && Mathf.Abs(to.z) <= CampHalfSize;
	}
}
