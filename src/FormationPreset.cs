/*
 * Builds automatic team formations. TeamData rates every team monster for tanking, dealing and
 * healing, keeping one list per role sorted by rating for physical and magical variants. A preset
 * is an ordered list of six role slots. applyPreset fills each slot with the best unused monster
 * for that role, falling back to a tank. makeTeamPreset then gives each result a grid cell: the
 * row comes from its role and the column from its rank among monsters of that role. The rated
 * lists are built once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using UnityEngine;

public class FormationPreset
{
    //----------------------------------
    public enum PresetType
    {
        /// <summary>
        /// Values 0 to 2 index the presets array in the order the constructor builds it.
        /// </summary>
        None = -1,
        Offensive = 0,
        Neutral,
        Defensive,
    }

    public enum Role
    {
        /// <summary>
        /// These values index TeamData's lists, the rating functions in Order and the row table in
        /// getPresetPosition; Max is only a loop bound.
        /// </summary>
        Tanking = 0,
        Dealing,
        Healing,
        Max
    }

    public enum SpecificPresetType
    {
        None = -1,
        Physical = 0,
        Magical
    }

    /// <summary>
    /// One chosen monster with the role it fills and its grid cell; posx and posy stay 0 until
    /// makeTeamPreset sets them.
    /// </summary>
    public class Result
    {
        public MonsterInfo monster;
        public Role role;
        public int posx;
        public int posy;
    }

    //----------------------------------
	private class Preset
    {
        /// <summary>
        /// Role slots in fill order; earlier slots get first pick of the monsters.
        /// </summary>
        public List<Role> entities = new List<Role>();

        public Preset()
        {
        }

        public void Add(Role role)
        {
            entities.Add(role);
        }
    }

    //----------------------------------
    private class TeamData
    {
        // role별로 만들어 둠
        List<MonsterInfo>[] physicalList = new List<MonsterInfo>[3];
        /// <summary>
        /// Indexes 0 to 2 match Role; each list is sorted by rating from highest to lowest and
        /// leaves out monsters rated below zero.
        /// </summary>
        List<MonsterInfo>[] magicalList = new List<MonsterInfo>[3];
        //----
	    public TeamData(MonsterTeamInfo teamInfo)
	    {
            // applyAndCalcAll runs on every monster before any rating is taken.
            teamInfo.monsters.ForEach( (m) => { m.applyAndCalcAll(null, true, true, true, true, true); } );

            physicalList[0] = Order(Role.Tanking, SpecificPresetType.Physical, teamInfo.monsters);
            physicalList[1] = Order(Role.Dealing, SpecificPresetType.Physical, teamInfo.monsters);
            physicalList[2] = Order(Role.Healing, SpecificPresetType.Physical, teamInfo.monsters);

            magicalList[0] = Order(Role.Tanking, SpecificPresetType.Magical, teamInfo.monsters);
            magicalList[1] = Order(Role.Dealing, SpecificPresetType.Magical, teamInfo.monsters);
            // getHealing ignores the physical or magical choice, so the magical healing list
            // reuses the physical one.
            magicalList[2] = physicalList[2];
        }

        //----
        float getTanking(MonsterInfo monster, SpecificPresetType specific)
        {
            // Offering monsters score -1 in every role and so appear in no list.
            if (monster.isOffering())
                return -1;
            
            int healAbility = monster.getAbility(MonsterAbilityType.Heal);

            // Healers score 0, so they stay in the tank list but rank below every monster with a
            // positive score.
            if (healAbility > 0)
                return 0;

            int rate = 0;

            if (specific == SpecificPresetType.Physical)
            {
                rate = monster.getAbility(MonsterAbilityType.Defense);
            }
            else
            {
                rate = monster.getAbility(MonsterAbilityType.Intelligence);
            }

            // Battle type 0 or 1 adds 10000, which outweighs any defense or intelligence below
            // 10000; for example, defense 300 becomes 10300.
            if (monster.getBattleType() == 1 || monster.getBattleType() == 0)
                    rate += 10000;
            
            return rate;
        }
        
        //----
        float getDealing(MonsterInfo monster, SpecificPresetType specific)
        {
            if (monster.isOffering())
                return -1;

            // Rated by attack power from the battle parameters, using the magical variant when
            // specific is Magical.
            return (float)BalanceManager.getBattleParameter().calcMonsterAttackPower(monster, specific == SpecificPresetType.Magical);
        }

        //----
        float getHealing(MonsterInfo monster, SpecificPresetType specific)
        {
            if (monster.isOffering())
                return -1;

            int healAbility = monster.getAbility(MonsterAbilityType.Heal);

            // Only monsters with a positive heal ability qualify.
            if (healAbility <= 0)
                return -1;

            return healAbility;
        }

        //----
        List<MonsterInfo> Order(Role role, SpecificPresetType specific, List<MonsterInfo> list)
        {
            Func<MonsterInfo, SpecificPresetType, float>[] getRole = 
            {
                getTanking,
                getDealing,
                getHealing 
            };

            // The role's integer value selects the rating function, so the array order must match
            // the Role enum.
            Func<MonsterInfo, SpecificPresetType, float> rateFunc = getRole[(int)role];

            // Compares rhs against lhs, which sorts from highest rating to lowest.
            Comparison<MonsterInfo> c = (lhs, rhs) =>
                {
                    float new_lhs_rate = rateFunc(lhs, specific);
                    return rateFunc(rhs, specific).CompareTo(new_lhs_rate);
                };

            List<MonsterInfo> orderList = new List<MonsterInfo>(list);

            // Works on a copy of the list; negative ratings are removed before sorting, leaving
            // only candidates for this role.
            orderList.RemoveAll((m) => { return rateFunc(m, specific) < 0; });
            orderList.Sort(c);

            return orderList;
        }

        //----
        public MonsterInfo Pop(Role order, SpecificPresetType specificType, List<Result> results)
        {
            // Returns the highest-rated monster for the role that is not already in results,
            // matched by _id, or null when the list is empty or every monster is taken.
            List<MonsterInfo> tmpList = SpecificPresetType.Physical == specificType ? physicalList[(int)order] : magicalList[(int)order];

            if (tmpList.Count == 0)
                return null;


            foreach (MonsterInfo monster in tmpList)
            {
                if (!results.Exists((c) => { return c.monster._id == monster._id; }))
                    return monster;
            }

            return null;
        }

        //----
    }
    //----------------------------------
    Preset[] presets;
    TeamData teamData;

    public FormationPreset(MonsterTeamInfo teamInfo)
	{
        teamData = new TeamData(teamInfo);

        Preset offensive = new Preset();
        offensive.Add(Role.Healing);
        offensive.Add(Role.Tanking);
        offensive.Add(Role.Dealing);
        offensive.Add(Role.Dealing);
        offensive.Add(Role.Dealing);
        offensive.Add(Role.Dealing);

        Preset neutral = new Preset();
        neutral.Add(Role.Healing);
        neutral.Add(Role.Tanking);
        neutral.Add(Role.Tanking);
        neutral.Add(Role.Dealing);
        neutral.Add(Role.Dealing);
        neutral.Add(Role.Dealing);

        Preset defensive = new Preset();
        defensive.Add(Role.Healing);
        defensive.Add(Role.Healing);
        defensive.Add(Role.Tanking);
        defensive.Add(Role.Tanking);
        defensive.Add(Role.Dealing);
        defensive.Add(Role.Dealing);

        presets = new []    { offensive, neutral, defensive };
    }

    //-------------------------------------
    Preset getPreset(PresetType presetType)
    {
        return presets[(int)presetType];
    }

    //-------------------------------------
    List<Result> applyPreset(Preset preset, TeamData teamData, SpecificPresetType attackType, SpecificPresetType defenseType)
    {
        List<Result> result = new List<Result>();

        foreach (Role order in preset.entities)
        {
            Role resultRole = order;
            // Tanking slots use the defense type; other slots use the attack type.
            SpecificPresetType chosenSpecific = resultRole == Role.Tanking ? defenseType : attackType;
            MonsterInfo monster = teamData.Pop(resultRole, chosenSpecific, result);

            // An unfilled slot falls back to the best unused tank. If none remains, the slot is
            // dropped, so fewer than six results can come back.
            if (monster == null)
            {
                resultRole = Role.Tanking;
                chosenSpecific = resultRole == Role.Tanking ? defenseType : attackType;
                monster = teamData.Pop(resultRole, chosenSpecific, result);
            }

            if (monster == null)
                continue;

            result.Add(new Result { monster = monster, role = resultRole });
        }

        return result;
    }

    //-------------------------------------
    public List<Result> makeTeamPreset(PresetType presetType, SpecificPresetType attackType, SpecificPresetType defenseType)
    {
        Preset p = getPreset(presetType);

        List<Result> resultList = applyPreset(p, teamData, attackType, defenseType);

        // Within each role, results keep their fill order, and the n-th one gets column
        // pairs[total-1][n]. For example, three dealers get columns 1, 3 and 5 on row 3.
        for (Role role = Role.Tanking; role < Role.Max; ++role)
        {
            int total = resultList.Count((c) => { return c.role == role; });

            int index = 0;
            foreach (Result r in resultList)
            {
                if (r.role != role)
                    continue;

                Tuple2 pos = getPresetPosition(role, index++, total);
                r.posx = pos.x;
                r.posy = pos.y;
            }
        }

        return resultList;
    }

    //-------------------------------------
    private Tuple2 getPresetPosition(Role role, int index, int total)
    {
        // Out-of-range input logs an error and returns cell (0,0).
        if (total > 6 || index >= total)
        {
            Debug.LogError("Invalid index or total " + index + " " + total);
            return new Tuple2(0,0);
        }

        // Role picks the row: tanks 5, dealers 3, healers 1. Total and index pick a column from
        // the symmetric layouts below.
        int[] row     = { 5, 3, 1 }; // 셀 위치
        int[][] pairs = {
                            new [] { 3 },                   // total == 1
                            new [] { 2, 4 },                // total == 2
                            new [] { 1, 3, 5 },             // total == 3
                            new [] { 1, 2, 4, 5 },          // total == 4
                            new [] { 1, 2, 3, 4, 5 },       // total == 5
                            new [] { 0, 1, 2, 4, 5, 6 },    // total == 6
                        };

        return new Tuple2(row[(int)role], pairs[total - 1][index]);
    }

    //-------------------------------------
}
