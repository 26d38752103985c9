/*
 * Keeps the list of formation icons that a tactics list owns and links each icon back to its list.
 * AttachIcon and DetachIcon ignore duplicates and icons they do not hold, and they update the
 * icon's ParentTacticsList. They then call the virtual hooks that subclasses override to reparent
 * or pool the icon. Invalidate is likewise left for subclasses to fill in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TacticsListWidgetBase : MonoBehaviour
{
    private List<FormationGridIcon> _icons = new List<FormationGridIcon>();
    public List<FormationGridIcon> AttachedIcons
    {
        get { return _icons; }
    }

    public void AttachIcon(FormationGridIcon icon, Cell cell=null)
    {
        if (_icons.Contains(icon))
        {
            return;
        }

        _icons.Add(icon);
        icon.ParentTacticsList = this;

        OnAttachIcon(icon, cell);
    }

    public void DetachIcon(FormationGridIcon icon)
    {
        if (_icons.Contains(icon) == false)
        {
            return;
        }

        _icons.Remove(icon);
        icon.ParentTacticsList = null;

        OnDetachIcon(icon);
    }

    public bool ContainsIcon(FormationGridIcon icon)
    {
        return _icons.Contains(icon);
    }

    /// <summary>
    /// Compares by reference and returns the first icon holding that exact MonsterInfo object, or
    /// null.
    /// </summary>
    public FormationGridIcon FindIcon(Core.MonsterInfo monsterInfo)
    {
        foreach(var icon in _icons)
        {
            if(icon.monsterInfo == monsterInfo)
            {
                return icon;
            }
        }

        return null;
    }

    protected virtual void OnAttachIcon(FormationGridIcon icon, Cell cell)
    {
    }

    protected virtual void OnDetachIcon(FormationGridIcon icon)
    {
    }

    public virtual void Invalidate(bool all = false)
    {
    }
}
