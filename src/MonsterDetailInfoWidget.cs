/*
 * Fills a monster detail panel from a Core.MonsterInfo. It sets the header labels, exp bar, grade,
 * stat graph, attribute and relation widgets, and then every label under statRoot whose name
 * starts with "Info_". For each such label, the rest of the name is lowercased and looked up as a
 * property on the monster and on its Naked variant from distributeAbilities. A positive difference
 * is shown as a bonus, and the label is coloured by stat kind. Most widget references are
 * null-checked, but labelRating, statGraph and statRoot must be assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterDetailInfoWidget : MonoBehaviour
{
    public UILabel labelName;
    public GameObject rating;
    public MonsterStatGraph statGraph;
    public UILabel labelRole;
    public UILabel labellevel;
    public UISlider sliderExp;
    public UILabel labelExp;
    public UILabel labelRating;
    public MonsterAttrTypeInfoWidget AttrInfoWidget;
    public UILabel labelRaceBonus;
    public GameObject statRoot;
    public IncompatibleRelationInfoWidget incompatibleRelationWidget;

    public UILabel labelRemovelLV;

    private Core.MonsterInfo _monsterInfo;

    public void Refresh( Core.MonsterInfo info )
    {
        _monsterInfo = info;

        if ( labelName != null ) labelName.text = MonsterDescTool.BuildNameWithStrengthenLevel( _monsterInfo );
        if ( labellevel != null ) labellevel.text = string.Format( "LV.{0}/{1}", _monsterInfo.level, _monsterInfo.maxLevel );
        if ( labelRole != null ) labelRole.text = MonsterDescTool.getLocallizeRoleType( _monsterInfo );
        labelRating.text = _monsterInfo.getBattlePower().ToString();

        if ( labelExp != null && sliderExp != null )
            MonsterDescTool.SetExp( _monsterInfo, labelExp, sliderExp );

        statGraph.Load( _monsterInfo );

        if ( rating != null )
            MonsterDescTool.SetGrade( _monsterInfo.grade, rating );

        if ( AttrInfoWidget != null )
            AttrInfoWidget.Set( _monsterInfo.raceType, _monsterInfo.roleType );

        if ( incompatibleRelationWidget != null )
            incompatibleRelationWidget.Set( _monsterInfo );

        if ( labelRaceBonus != null )
            labelRaceBonus.text = MonsterDescTool.BuildRaceBonus( _monsterInfo );

        // The Naked variant is computed once, before the label loop, and is the baseline that each
        // stat below is compared against.
        Core.MonsterInfo m_nakedInfo = _monsterInfo.distributeAbilities( Core.MonsterInfoApplyAndCalcType.Naked );

        if( labelRemovelLV != null)
            labelRemovelLV.text = string.Format(Localizer.LT("code.monsterdetailinfowidget.cs.1"), _monsterInfo.remodelLevel);


        // Passing true includes inactive children, so stat labels get filled even while part of
        // the panel is hidden.
        UILabel[] statLabels = statRoot.GetComponentsInChildren<UILabel>( true );
        foreach ( UILabel label in statLabels )
        {
            if ( !label.name.StartsWith( "Info_" ) )
                continue;

            String strPropName = label.name;


            // Strips the prefix and lowercases the rest to form the property key, e.g.
            // "Info_MaxHp" becomes "MaxHp" and then "maxhp".
            int index = strPropName.IndexOf( "Info_" );
            strPropName = strPropName.Remove( index, "Info_".Length );

            strPropName = strPropName.ToLower();

            object obj = MonsterDescTool.GetProperty( _monsterInfo, strPropName );
            if ( obj == null )
                continue;

            // Values go through ToString before conversion, so a property only works here if its
            // text parses as an integer.
            int val = Convert.ToInt32( obj.ToString() );
            int nakedVal = val;

            // Battle power is never compared with the Naked variant; nakedVal stays equal to val,
            // so its diff is always 0 and no bonus is shown.
            if ( !strPropName.Equals( "battlepower" ) )
            {
                object nakedObj = MonsterDescTool.GetProperty( m_nakedInfo, strPropName );
                if ( nakedObj != null )
                    nakedVal = Convert.ToInt32( nakedObj.ToString() );
            }

            // Only a positive gain is annotated, e.g. val 120 and naked 100 give "120 (+20)"; a
            // zero or negative diff shows the plain value.
            int diff = val - nakedVal;
            if ( diff > 0 )
                label.text = string.Format( "{0} (+{1})", val, diff );
            else
                label.text = obj.ToString();

            switch ( strPropName )
            {
                case "curhp":
                case "maxhp":
                    // Both current and max HP labels are coloured from max HP, not from their own
                    // values.
                    label.color = ColorPack.Instance.GetHpColor( _monsterInfo.getMaxHp() );
                    break;
                case "battlepower":
                    label.color = ColorPack.Instance.GetBattlePowerColor( _monsterInfo.getBattlePower() );
                    break;
                default:
                    // Other stats are coloured by how the value compares with the monster's max
                    // for that stat, keeping the label's current colour as a fallback.
                    label.color = UIUtil.GetGradeColor( obj, MonsterDescTool.getMaxAbility( _monsterInfo, strPropName ), label.color );
                    break;

            }
        }
    }
}
