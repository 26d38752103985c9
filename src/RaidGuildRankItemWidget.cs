/*
 * One row of the raid guild ranking: rank, guild name, total points and repulse count. The guild
 * name uses a different localized format when it equals the player's joined guild. Select and
 * Unselect toggle a highlight object.
 */
using Core;
using UnityEngine;

public class RaidGuildRankItemWidget : MonoBehaviour
{
    public UILabel labelRank;
    public UILabel labelGuildName;
    public UILabel labelTotalPoint;
    public UILabel labelRepulsed;

    public GameObject selectObject;

    private RaidGuildRankInfo _info;

    /// <summary>
    /// Reads _info, so Set must have been called first.
    /// </summary>
    public bool IsMyRecord
    {
        get
        {
            return this._info.guildName == Session.Instance.teamInfo.joinGuildName;
        }
    }

    public string GuildName
    {
        get { return this._info.guildName; }
    }

    public void Set( RaidGuildRankInfo info, int repulseCount, bool isSelected )
    {
        this._info = info;
        this.labelRank.text = info.rank.ToString();
        if ( info.guildName == Session.Instance.teamInfo.joinGuildName )
        {
            this.labelGuildName.text = string.Format( Localizer.LT("code.raidguildrankitemwidget.cs.1"), info.guildName );
        }
        else
        {
            this.labelGuildName.text = string.Format( Localizer.LT("code.raidguildrankitemwidget.cs.2"), info.guildName );
        }
        this.labelTotalPoint.text = info.totalPoint.ToString();
        // Zero repulses shows "-" instead of a formatted count.
        if ( repulseCount == 0 )
            this.labelRepulsed.text = "-";
        else
            this.labelRepulsed.text = string.Format( Localizer.LT("code.raidguildrankitemwidget.cs.3"), repulseCount );
    }

    public void Select()
    {
        this.selectObject.SetActive( true );
    }

    public void Unselect()
    {
        this.selectObject.SetActive( false );
    }

}
