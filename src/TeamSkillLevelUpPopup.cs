/*
 * Shows a team skill's localized name and new level and plays the upgrade sound. Music volume
 * drops to 0.1 for the length of that sound. Close only hides the popup.
 */
using UnityEngine;
using Core;

public class TeamSkillLevelUpPopup : MonoBehaviour 
{
    public UILabel labelName;
    public UILabel labelLevel;

	public void Show(TeamSkillSchema skill)
    {
        gameObject.SetActive(true);
        labelName.text = string.Format(Localizer.LT("code.teamskillleveluppopup.cs.1"), TeamDescTool.BuildSkillName((TeamSkillType)skill.skillType));
        labelLevel.text = string.Format("LEVEL.{0}", skill.level);
        UISoundPack.Instance.PlaySound(UISoundType.TeamUpgrade);
        SoundPlayer.Instance.SetMusicVolumeRate(0.1f, UISoundPack.Instance.GetLength(UISoundType.TeamUpgrade));
    }

    void Close()
    {
        gameObject.SetActive(false);
    }
}
