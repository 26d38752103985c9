/*
 * Wraps one Core.Sandbox.TeamProxy on the scene side and owns the Combatant objects created for
 * its monsters. enter walks the proxy's monsters, and enterMonster creates a combatant for each
 * living one the world does not already hold. It either spawns the combatant at once during battle
 * or chooses a barrel entrance beforehand. Morale is a sum of hit points: the maximum over max HP,
 * computed once, and the current value over each combatant's displayed HP.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using static Core.Sandbox;

public class BattleTeam : MonoBehaviour
{
	public const int Enemy = 1;
	private Core.Sandbox.TeamProxy _proxy;
	private readonly List<Combatant> _combatants = new List<Combatant> ();

	/// <summary>
	/// -1 means not yet computed. The first getMaxMorale call fixes the sum, so combatants added
	/// later do not change it.
	/// </summary>
	private int _maxMorale = -1;

	public string teamName {
		get {
			return proxy.teamName;
		}
	}

	public int teamFlag {
		get {
			return _proxy.teamFlag;
		}
	}

	public Core.Sandbox.TeamProxy proxy {
		get {
			return _proxy;
		}
		set {
			_proxy = value;
		}
	}

	public List<Combatant> combatants {
		get {
			return _combatants;
		}
	}
	
	public int getMaxMorale ()
	{
		if (_maxMorale != -1)
			return _maxMorale;
		
		_maxMorale = 0;
		
		foreach (var c in _combatants) {
			_maxMorale += c.proxy.getMaxHp ();
		}
		return _maxMorale;
	}

	public int getCurrentMorale ()
	{
		int curMorale = 0;
		foreach (var c in _combatants) {
			// Uses the displayed Appear value of each combatant's HP, truncated to int.
			curMorale += (int)c.combatantHp.Appear;
		}

		return curMorale;
	}

	public Combatant findCombatant (string uid)
	{
		foreach (var combatant in _combatants) {
			if (combatant.monsterInfo._id == uid) {
				return combatant;
			}
		}
		
		return null;
	}

	public int enter (bool inBattle = false)
	{
		int countEnter = 0;
		for (int i = 0; i < _proxy.getMonsterNo(); ++i) {
			MonsterProxy p = _proxy.getMonster(i);
			
			if (!enterMonster (p, inBattle))
				continue;
			
			countEnter++;
		}

		// Once the helper's team has entered before battle, the helper is no longer new, so a
		// later entry skips its barrel entrance.
		if (!inBattle && BattleScene.Instance.param.helperInfo != null
		&& BattleScene.Instance.param.helperInfo.teamName == _proxy.getTeamInfo()._id) {
			BattleScene.Instance.param.helperInfo.isNew = false;
		}

		return countEnter;
	}

	public bool enterMonster (MonsterProxy monster, bool inBattle)
	{
		// Dead or zero-HP monsters and monsters already in the world are skipped and do not count
		// as entered.
		if (monster.isDead () || monster.getCurHp() <= 0)
			return false;

		var combatant = BattleScene.Instance.world.FindCombatant (monster.uid);
		if (combatant)
			return false;

		var isHelper = this.isHelper(monster);

		combatant = Combatant.Create (_proxy.teamFlag, monster, isHelper);
		combatant.cachedTransform.parent = transform;
		_combatants.Add (combatant);
		
		if (inBattle) {
			if(monster.isDisappeared ())
				combatant.disappear(true);
			else
				combatant.spawn (0.0f);
		}
		else {
			if(monster.isDisappeared ())
				combatant.disappear(false);

			var scene = BattleScene.Instance.param;

			// When positions are not restored, a barrel entrance plays for a new helper outside
			// replay, for a shifted monster, or for a team-0 monster without combat in a started
			// non-replay battle. A helper without the new flag enters with no effect.
			if (!scene.restoreCombatantPosition)
			{
				if(isHelper && scene.helperInfo != null)
				{
					if (!scene.replayMode && scene.helperInfo.isNew)
					{
						BattleScene.Instance.StartCoroutine (combatant.startFromBarrel (BattlePlayer.Instance.HelperBarrelEffectDuration));
					}
				}
				else if (scene.isShiftedMonster (monster.uid))
				{
					BattleScene.Instance.StartCoroutine (combatant.startFromBarrel (BattlePlayer.Instance.HelperBarrelEffectDuration));
				}
				// 전장외 시뮬에서는 실행되지 .않는다.
				else if (scene.isStarted && _proxy.teamFlag == 0 && !combatant.proxy.didCombat () && !scene.replayMode)
				{
					BattleScene.Instance.StartCoroutine (combatant.startFromBarrel (BattlePlayer.Instance.HelperBarrelEffectDuration));
				}
			}
		}
	
		return true;
	}

	public Combatant getLeader ()
	{
		MonsterProxy leader = _proxy.getLeader ();
		if (leader == null)
			return null;

		return BattleScene.Instance.world.FindCombatant (leader.uid);
	}

	public Combatant getBoss()
	{
		MonsterProxy boss = _proxy.getBoss();
		if (boss == null)
			return null;
		
		return BattleScene.Instance.world.FindCombatant (boss.uid);
	}

	public bool getLeaderSkillInfo (ref int skillType, ref int skillLevel)
	{
		Tuple2 leaderSkillInfo = _proxy.getLeaderSkill ();
		if (leaderSkillInfo == null) {
			return false;
		}

		skillType = leaderSkillInfo.x;
		skillLevel = leaderSkillInfo.y;
		return true;
	}
	
	private bool isHelper(MonsterProxy monster)
	{
		// A monster counts as a helper when it names a team other than this one, or when the whole
		// team proxy is marked as a helper.
		return (!string.IsNullOrEmpty(monster.teamName) && this._proxy.teamName != monster.teamName) || _proxy.isHelper;
	}
}
