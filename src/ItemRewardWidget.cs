/*
 * Shows the reward item in an item widget, or a nothing placeholder when there is none.
 */
using UnityEngine;

public class ItemRewardWidget : MonoBehaviour {

  public GameObject nothing;
  public GameObject info;
  public SelectDescWidget selectDesc;
  public ItemWidget itemWidget;
  private Core.ItemSchema _item;

  public void Set(Core.ItemSchema item) {
    if (item != null) {
      // Keeps a clone. Passing null leaves any earlier clone in place, so that item stays shown.
      this._item = item.Clone() as Core.ItemSchema;
    }

    if (this._item != null) {
      this.itemWidget.SetItem(this._item);
      this.nothing.SetActive(false);
      this.info.SetActive(true);
    } else {
      this.itemWidget.Clear();
      this.nothing.SetActive(true);
      this.info.SetActive(false);
    }
  }

  private void ToggleDesc(bool show) {
    // No description is shown when there is no item or when itemType is -1.
    if (this._item == null || this._item.itemType == -1) {
      return;
    }
    if (show) {
      this.selectDesc.Select(ItemDescTool.BuildName(this._item.itemType, this._item.itemLevel, true),
          ItemDescTool.BuildDesc(this._item.randSeed, this._item.itemType, this._item.itemLevel, false));
    } else {
      this.selectDesc.Unselect();
    }
  }
}
