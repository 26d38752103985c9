using Core;
using UnityEngine;

/// <summary>
/// Filter entry that shows only the monsters of one battle type in the collection list.
/// </summary>
public class MonsterCollectionRoleFilterItem : MonsterCollectionFilterBase
{
    public MonsterBattleType BattleType;

    public override void Apply()
    {
        MonsterCollectionScene.Instance.List.SetBattleTypeFilter((int)BattleType);
    }
}
