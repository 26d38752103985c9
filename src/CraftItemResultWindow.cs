/*
 * Shows a pooled popup attached to the camera that names, describes and pictures one item and
 * keeps the monster and a close callback; Close runs the callback first and then returns the
 * object to the pool.
 */
using UnityEngine;
using Core;

public class CraftItemResultWindow : MonoBehaviour {
    public delegate void CloseCallback();

    public UILabel labelName;
    public UILabel labelDesc;
    public ItemIconWidget iconWidget;

    MonsterInfo _monsterInfo;
    ItemSchema _item;
    CloseCallback _callback;

    public static void Show(ItemSchema item, MonsterInfo monsterInfo, CloseCallback callback) {
        GameObject go = GlobalPrefabPool.Instance.Get("CraftItemResultWindow");
        UIUtil.AttachToCamera(go);

        PopUpHelper helper = go.GetComponent<PopUpHelper>();
        if (helper != null)
            helper.Reposition();

        go.GetComponent<CraftItemResultWindow>().Set(item, monsterInfo, callback);
    }

    /// <summary>
    /// Name, description and icon all come from the item's type and level, and the description also
    /// uses its random seed.
    /// </summary>
    void Set(ItemSchema item, MonsterInfo monsterInfo, CloseCallback callback) {
        _item = item;
        _monsterInfo = monsterInfo;
        _callback = callback;

        ItemInfo info = BalanceManager.getItemTable().createItemInfo( -1, _item.itemType, _item.itemLevel );

        labelName.text = ItemDescTool.BuildName(_item.itemType, _item.itemLevel, true);
        labelDesc.text = ItemDescTool.BuildDesc(item.randSeed, _item.itemType, _item.itemLevel, false);
        iconWidget.Set(_item.itemType);
    }

    void Close() {
        if (_callback != null)
            _callback();

        GlobalPrefabPool.Instance.Pool(gameObject);
    }
}
