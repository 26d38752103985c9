/*
 * Fills an item description panel in one of three states. It can show a craft preview (current
 * stats, next stats, an arrow and a list of required cost items), only the current stats, or hide
 * all four sections. Each Select toggles the parents of those sections, flags the grid to
 * reposition and writes the labels. It then starts a coroutine that waits one frame before
 * clamping the draggable panel within its bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;

public class CraftItemDescWidget : MonoBehaviour
{
    public GameObject ReqItemPrefab;
    public UIGrid Grid;
    public UILabel LabelCurrentStat;
    public UILabel LabelNextStat;
    public GameObject Arrow;
    public UIGrid ReqItemList;

    public void Select(ItemSchema curItem, CraftInfo craftInfo)
    {
        LabelCurrentStat.transform.parent.gameObject.SetActive(true);
        LabelNextStat.transform.parent.gameObject.SetActive(true);
        Arrow.SetActive(true);
        ReqItemList.transform.parent.gameObject.SetActive(true);

        Grid.repositionNow = true;

        // An itemType of -1 marks an empty current slot and shows localized text instead of a
        // description.
        LabelCurrentStat.text = curItem.itemType == -1 
            ? Localizer.LT("code.craftitemdescwidget.cs.1") 
            : string.Format("{0}\n\n", ItemDescTool.BuildDesc(curItem.randSeed, curItem.itemType, curItem.itemLevel, false));
        LabelNextStat.text = string.Format("{0}\n\n", ItemDescTool.BuildDesc(craftInfo));

        // Old rows are destroyed before new ones are added, so repeated selections do not pile up
        // rows.
        UnityHelper.DestroyAllChilds(ReqItemList.gameObject);
        ReqItemList.repositionNow = true;
        // Sorting a copy leaves the order of craftInfo.costItems untouched.
        var costItems = new List<Tuple2>(craftInfo.costItems);
        CraftItemUtil.SortCraftInfoCostItems(costItems);
        foreach (Tuple2 costItem in costItems)
        {
            // Entries with a zero or negative amount get no row.
            if (costItem.y <= 0)
                continue;

            GameObject go = NGUITools.AddChild(ReqItemList.gameObject, ReqItemPrefab);
            ReqItemWidget widget = go.GetComponent<ReqItemWidget>();
            widget.Set(costItem.x, costItem.y);
        }

        StartCoroutine(RestrictWithinBounds());
    }

    public void Select(ItemSchema curItem)
    {
        // An itemType of -1 switches to the hidden state instead of describing an item.
        if (curItem.itemType == -1)
        {
            ChangeToNotSelectState();
            return;
        }

        UIDraggablePanel panel = GetComponent<UIDraggablePanel>();
        // Scrolls to the top only when a draggable panel sits on this same object.
        if (panel != null)
            panel.verticalScrollBar.scrollValue = 0.0f;

        LabelCurrentStat.transform.parent.gameObject.SetActive(true);
        LabelNextStat.transform.parent.gameObject.SetActive(false);
        Arrow.SetActive(false);
        ReqItemList.transform.parent.gameObject.SetActive(false);

        Grid.repositionNow = true;

        LabelCurrentStat.text = string.Format("{0}\n", ItemDescTool.BuildDesc(curItem.randSeed, curItem.itemType, curItem.itemLevel, false));

        // The coroutine is started only while the object is active in the hierarchy, since Unity
        // cannot run coroutines on inactive objects.
        if (gameObject.activeInHierarchy)
            StartCoroutine(RestrictWithinBounds());
    }

    System.Collections.IEnumerator RestrictWithinBounds()
    {
        // The one-frame wait lets the grid, flagged with repositionNow, lay out before the bounds
        // are clamped.
        yield return null;
        UIDraggablePanel draggablePanel = gameObject.GetComponentInChildren<UIDraggablePanel>();
        if (draggablePanel != null)
            draggablePanel.RestrictWithinBounds(false);
    }

    public void Unselect()
    {
        ChangeToNotSelectState();
    }

    void ChangeToNotSelectState()
    {
        // Only the sections are hidden. Their label texts stay as they were.
        LabelCurrentStat.transform.parent.gameObject.SetActive(false);
        LabelNextStat.transform.parent.gameObject.SetActive(false);
        Arrow.SetActive(false);
        ReqItemList.transform.parent.gameObject.SetActive(false);
    }
}
