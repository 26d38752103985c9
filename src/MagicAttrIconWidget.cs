/*
 * Sets this object's UISprite to a magic attribute icon, from either a raw attribute type or a
 * monster's race entry. The sprite is fetched once and cached, and without a UISprite the call
 * does nothing.
 */
using UnityEngine;
using Core;

public class MagicAttrIconWidget : MonoBehaviour
{
    private UISprite _sprite;


    public void Set(MonsterInfo info)
    {
        MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(info.raceType);
        // A race missing from the balance table leaves the sprite unchanged.
        if (raceInfo != null)
        {
            Set(raceInfo.magicAttrType);
        }
    }

    public void Set(int magicAttrType)
    {
        if (_sprite == null)
        {
            _sprite = GetComponent<UISprite>();
        }

        if (_sprite == null)
        {
            return;
        }

        _sprite.spriteName = MonsterDescTool.GetMagicAttrIconName(magicAttrType);
    }
}
