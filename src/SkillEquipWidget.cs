/*
 * Shows a monster's skill slots and a description for the tapped one. Refresh resets every
 * SkillItemWidget to empty and fills slots in order from BuildSkillSlotInfoList. It then shows
 * either all slots or the filled ones plus some empty ones. Start wires each slot's button to
 * Select, which drives DescWidget. MatchSkillEquipWidget pads two widgets with blank placeholders
 * so both show the same number of rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillEquipWidget : MonoBehaviour
{
    /// <summary>
    /// SkillType value that marks an empty slot.
    /// </summary>
    private const int EMPTY_SLOT_TYPE = -1;

    public SelectDescWidget DescWidget;
    public UIGrid SkillListGrid;
    public SkillItemWidget[] SkillList;
    public GameObject[] BlankList;
    public UILabel LabelCapacity;
    public bool HideUnusedSlot = false;

    public UIGrid ItemEquipsToUnselect;

    private SkillItemWidget _selectedItem;
    private Core.MonsterInfo _monsterInfo;

    void Start()
    {
        foreach ( var skillItem in SkillList )
        {
            // Each slot button sends "Select" to this object, so every SkillList entry needs a
            // UIButtonMessage.
            UIButtonMessage btn = skillItem.GetComponent<UIButtonMessage>();
            btn.target = gameObject;
            btn.functionName = "Select";
        }
    }

    /// <summary>
    /// Clears checks and the description so the widget reopens with nothing selected.
    /// </summary>
    public void OnDisable()
    {
        UICheckbox[] cbList = GetComponentsInChildren<UICheckbox>( true );
        foreach ( var cb in cbList )
        {
            cb.isChecked = false;
        }

        DescWidget.Unselect();
    }

    public void Refresh( Core.MonsterInfo info )
    {
        _monsterInfo = info;

        DescWidget.Unselect();

        // Init Slots
        foreach ( var w in SkillList )
        {
            w.gameObject.SetActive( false );
            w.SetEmpty();
        }

        // Each skill fills the first empty slot, keeping list order; skills beyond the slot count
        // are dropped by Set.
        List<Core.SkillSlotInfo> slotInfos = SkillLearnMainWidget.BuildSkillSlotInfoList( _monsterInfo );
        foreach ( var slotInfo in slotInfos )
        {
            Set( slotInfo.skillType, slotInfo.level, _monsterInfo.isDefaultSkill( slotInfo.skillType ) );
        }

        LabelCapacity.text = String.Format( Localizer.LT("code.skillequipwidget.cs.1") );

        if ( HideUnusedSlot )
        {
            // Filled slots are already active from Set. Empty slots are activated in order while
            // counting down from getRemainExSkillSlot, e.g. 2 shows the first two empty slots.
            int remainDisplayCount = _monsterInfo.getRemainExSkillSlot();
            foreach ( var w in SkillList )
            {
                if ( w.SkillType == EMPTY_SLOT_TYPE )
                {
                    remainDisplayCount--;
                    w.gameObject.SetActive( true );
                }
                if ( remainDisplayCount <= 0 )
                    break;
            }
        }
        else
        {
            foreach ( var w in SkillList )
            {
                w.gameObject.SetActive( true );
            }
        }

        // init blank image
        for ( int i = 0 ; i < BlankList.Length ; i++ )
        {
            BlankList[ i ].SetActive( false );
        }

        // deselect skill item
        UICheckbox[] checks = GetComponentsInChildren<UICheckbox>( true );
        foreach ( UICheckbox c in checks )
        {
            c.isChecked = false;
        }
    }

    /// <summary>
    /// Fills the first empty slot; with none empty the call has no effect.
    /// </summary>
    private void Set( int skillType, int skillLevel, bool defaultSkill )
    {
        foreach ( var slot in SkillList )
        {
            if ( slot.SkillType == EMPTY_SLOT_TYPE )
            {
                slot.gameObject.SetActive( true );
                slot.Set( skillType, skillLevel, false, defaultSkill );
                return;
            }
        }
    }

    private void Select( GameObject item )
    {
        // Unchecks the item equip grid so only one selection shows across both grids.
        if ( ItemEquipsToUnselect != null )
        {
            UICheckbox[] cbList = ItemEquipsToUnselect.GetComponentsInChildren<UICheckbox>( true );
            foreach ( var cb in cbList )
            {
                cb.isChecked = false;
            }
        }

        // An unchecked click clears the selection and description; otherwise the clicked slot's
        // skill is described.
        if ( item.GetComponent<UICheckbox>() && item.GetComponent<UICheckbox>().isChecked == false )
        {
            _selectedItem = null;
            UpdateDesc( EMPTY_SLOT_TYPE );
        }
        else
        {
            _selectedItem = item.GetComponent<SkillItemWidget>();
            UpdateDesc( _selectedItem.SkillType );
        }
    }

    private void UpdateDesc( int skillType )
    {
        if ( skillType != EMPTY_SLOT_TYPE )
        {
            DescWidget.Select( SkillDescTool.buildName( skillType ), SkillDescTool.buildStats( skillType, this._monsterInfo ) );
        }
        else
        {
            DescWidget.Unselect();
        }
    }

    /// <summary>
    /// Counts active slots on both widgets and pads each to the larger count, e.g. 3 and 5 give
    /// this widget two blanks and the other none.
    /// </summary>
    public void MatchSkillEquipWidget( SkillEquipWidget dst )
    {
        int curSkillNum = 0;
        int dstSkillNum = 0;
        for ( int i = 0 ; i < SkillList.Length ; i++ )
        {
            if ( SkillList[ i ].gameObject.activeSelf )
            {
                curSkillNum++;
            }
        }
        for ( int i = 0 ; i < dst.SkillList.Length ; i++ )
        {
            if ( dst.SkillList[ i ].gameObject.activeSelf )
            {
                dstSkillNum++;
            }
        }
        int maxSkillNum = Mathf.Max( curSkillNum, dstSkillNum );

        SetBlank( maxSkillNum );
        dst.SetBlank( maxSkillNum );
    }

    /// <summary>
    /// Blanks needed equal skillNum minus this widget's active slots, e.g. 5 − 3 gives 2; any left
    /// over are hidden.
    /// </summary>
    private void SetBlank( int skillNum )
    {
        for ( int i = 0 ; i < SkillList.Length ; i++ )
        {
            if ( SkillList[ i ].gameObject.activeSelf )
            {
                skillNum--;
            }
        }

        for ( int i = 0 ; i < BlankList.Length ; i++ )
        {
            if ( skillNum <= 0 )
            {
                BlankList[ i ].SetActive( false );
            }
            else
            {
                BlankList[ i ].SetActive( true );
                skillNum--;
            }
        }

        if ( SkillListGrid != null )
        {
            // Repositions the grid so the newly shown or hidden blanks are laid out.
            SkillListGrid.repositionNow = true;
        }
    }
}
