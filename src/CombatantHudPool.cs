using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps released combatant HUDs for reuse, so a battle does not build one per spawned monster.
/// </summary>
public class CombatantHudPool : MonoBehaviour
{
	private static CombatantHudPool _instance;
	public static CombatantHudPool Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (CombatantHudPool)FindObjectOfType(typeof(CombatantHudPool));
				if (_instance == null)
				{
					_instance = new GameObject("CombatantHudPool").AddComponent<CombatantHudPool>();
				}
			}
			return _instance;
		}
	}

	private readonly Stack<CombatantHud> _pool = new Stack<CombatantHud>();

	/// <summary>
	/// A pooled HUD, or a new one; null when the HUD prefab cannot be made.
	/// </summary>
	public CombatantHud Get()
	{
		while (_pool.Count > 0)
		{
			CombatantHud hud = _pool.Pop();
			if (hud != null)
			{
				hud.Activate();
				return hud;
			}
		}
		return CombatantHud.CreateWithGameObject();
	}

	public void Release(CombatantHud hud)
	{
		if (hud == null)
			return;
		hud.Reset();
		hud.gameObject.SetActive(false);
		hud.transform.parent = transform;
		_pool.Push(hud);
	}
}
