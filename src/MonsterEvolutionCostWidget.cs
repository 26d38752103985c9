/*
 * Thin wrapper that forwards Invalidate to its cost monster widget and exposes the offering that
 * widget accepted.
 */
using Core;
using UnityEngine;

public class MonsterEvolutionCostWidget : MonoBehaviour
{
	public MonsterEvolutionCostMonsterWidget CostMonster;

	public MonsterInfo CostMonsterInfo
	{
		get { return CostMonster.MonsterInfo; }
	}

	public void Invalidate()
	{
		CostMonster.Invalidate();
	}
}
