/*
 * Filter entry that, when picked, sends its MagicAttrType as an int to the collection list's magic
 * attribute filter.
 */
using Core;
using UnityEngine;

public class MonsterCollectionMagicAttrFilterItem : MonsterCollectionFilterBase
{
    public MagicAttrEnumType MagicAttrType;

    public override void Apply()
    {
        MonsterCollectionScene.Instance.List.SetMagicAttrFileter((int)MagicAttrType);
    }
}
