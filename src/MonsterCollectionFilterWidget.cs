/*
 * Drives a pop-up list of filter choices for the monster collection, either by role or by magic
 * attribute as Category selects. Picking a child runs its MonsterCollectionFilterBase subclass,
 * which pushes its own value into the scene's list. Reset passes -1 to the one list filter that
 * matches Category. InvalidateCheckState re-checks the child whose enum value equals the list's
 * stored filter, so the checkboxes can be brought back in line when the list rejects a choice.
 */
using Core;
using System.Collections.Generic;
using UnityEngine;

public abstract class MonsterCollectionFilterBase : MonoBehaviour
{
    /// <summary>
    /// Subclasses push their own filter value into the collection list when their entry is picked.
    /// </summary>
    public abstract void Apply();
}

public class MonsterCollectionFilterWidget : MonoBehaviour
{
    public enum FilterCategory
    {
        Role,
        MagicAttr
    }

    public FilterCategory Category;
    public UIGrid FilterList;
    public UICheckbox ResetFilterCheckBox;

    public void Show()
    {
        gameObject.SetActive(true);
    }
	
	public void Close()
	{
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Dispatches to whichever filter subclass sits on the picked object.
    /// </summary>
    private void Select(GameObject obj)
    {
        MonsterCollectionFilterBase filterBase = obj.GetComponent<MonsterCollectionFilterBase>();
        filterBase.Apply();
    }

    private void ResetFilter()
    {
        if (Category == FilterCategory.Role)
        {
            MonsterCollectionScene.Instance.List.SetBattleTypeFilter(-1);
        }
        else
        {
            MonsterCollectionScene.Instance.List.SetMagicAttrFileter(-1);
        }
    }

    /// <summary>
    /// Sets isChecked only on children whose enum value, cast to int, equals the argument for this
    /// widget's Category; the other argument is ignored, and non-matching children are left as they
    /// are.
    /// </summary>
    public void InvalidateCheckState(int battleTypeFilter, int magicAttrFilter)
    {
        if (Category == FilterCategory.Role)
        {
            MonsterCollectionRoleFilterItem[] roleFilters = FilterList.GetComponentsInChildren<MonsterCollectionRoleFilterItem>();
            foreach (MonsterCollectionRoleFilterItem roleFilter in roleFilters)
            {
                if ((int)roleFilter.BattleType == battleTypeFilter)
                {
                    roleFilter.GetComponent<UICheckbox>().isChecked = true;
                }
            }
        }
        else if (Category == FilterCategory.MagicAttr)
        {
            MonsterCollectionMagicAttrFilterItem[] attrFilters = FilterList.GetComponentsInChildren<MonsterCollectionMagicAttrFilterItem>();
            foreach (MonsterCollectionMagicAttrFilterItem attrFilter in attrFilters)
            {
                if ((int)attrFilter.MagicAttrType == magicAttrFilter)
                {
                    attrFilter.GetComponent<UICheckbox>().isChecked = true;
                }
            }
        }
    }
}
