/*
 * Displays a monster portrait sprite with an optional role icon, an attribute widget and overlay
 * labels. Wild and offering mobs use a separate portrait sprite and get no role icon. The overlay
 * is either text (one or two lines) or a number, never both at once.
 */
using UnityEngine;
using Core;

public class MonsterPortraitWidget : MonoBehaviour
{
    public UISprite portrait;
    public UISprite wildMobPortrait;
    public UISprite role;
    public UILabel labelNumber;
    public UILabel labelText;
    public UILabel labelText2;
	public GameObject LeaderMark;
    public MonsterAttrTypeInfoWidget AttrInfoWidget;

    public void SetLeaderMark(bool val)
    {
        if (LeaderMark != null)
        {
            LeaderMark.SetActive(val);
        }
    }

    /// <summary>
    /// A raceType of -1 marks an empty slot. It shows the wild-mob sprite looked up with -1 and
    /// hides the attribute widget.
    /// </summary>
    public void Set(int raceType, int roleType = -1)
    {
        if (raceType == -1)
        {
            SetWildMobPortrait(-1);

            if (AttrInfoWidget != null) {
                AttrInfoWidget.gameObject.SetActive(false);
            }
            return;
        }

        // Wild and offering mobs use the second sprite and skip the role icon. All other races get
        // a portrait plus a role icon.
        if (WildMobUtil.IsWildMob(raceType) || WildMobUtil.IsOfferingMob(raceType)) {
            SetWildMobPortrait(raceType);
        } else {
            SetPortrait(raceType);
            SetRole(roleType);
        }

        if (AttrInfoWidget != null) {
            AttrInfoWidget.gameObject.SetActive(true);
            AttrInfoWidget.Set(raceType, roleType);
        }
    }

    public void HideTextAndNumber()
    {
        labelText.gameObject.SetActive(false);
        labelText2.gameObject.SetActive(false);
        labelNumber.gameObject.SetActive(false);
    }

    public void SetText(string val, Color color)
    {
        SetText(val, color, string.Empty, Color.white);
    }

    /// <summary>
    /// Showing text hides the number. The upper label appears only when valUp is non-empty, and the
    /// one-text overload passes an empty string to hide it.
    /// </summary>
    public void SetText(string valDown, Color colorDown, string valUp, Color colorUp)
    {
        labelText.gameObject.SetActive(true);
        labelText.text = valDown;
        labelText.color = colorDown;

        if (!string.IsNullOrEmpty(valUp))
        {
            labelText2.gameObject.SetActive(true);
            labelText2.text = valUp;
            labelText2.color = colorUp;
        }
        else
        {
            labelText2.gameObject.SetActive(false);
        }

        labelNumber.gameObject.SetActive(false);
    }

    public void SetNumber(int val, Color color)
    {
        labelNumber.gameObject.SetActive(true);
        labelNumber.text = val.ToString();
        labelNumber.color = color;

        labelText.gameObject.SetActive(false);
        labelText2.gameObject.SetActive(false);
    }

    private void SetPortrait(int raceType)
    {
        portrait.gameObject.SetActive(true);
        if (wildMobPortrait != null)
        {
            wildMobPortrait.gameObject.SetActive(false);
        }


        PortraitInfo portraitInfo = PortraitInfoDB.Instance.Find(raceType);
        // An unknown race falls back to a default icon name.
        portrait.spriteName = (portraitInfo != null) ? portraitInfo.spriteName : "MercIcon_None";   
    }

    private void SetWildMobPortrait(int raceType)
    {

        // Each portrait method needs its own sprite assigned and treats the other sprite as
        // optional.
        wildMobPortrait.gameObject.SetActive(true);
        if (portrait != null)
        {
            portrait.gameObject.SetActive(false);
        }

        PortraitInfo portraitInfo = PortraitInfoDB.Instance.Find(raceType);
        wildMobPortrait.spriteName = (portraitInfo != null) ? portraitInfo.spriteName : "MonIcon_None";
    }

	private void SetRole(int roleType)
	{
        if (role == null) {
            return;
        }
        role.gameObject.SetActive(true);
		
        // Some roles share icons: SwordMan and Thief use the assassin icon, and StickMan uses the
        // defender icon. Unlisted roles keep the previous sprite but still make the icon visible.
        switch ((MonsterRoleType)roleType)
        {
        case MonsterRoleType.Assassin   : role.spriteName = "Icon_Assassin"; break;
        case MonsterRoleType.SwordMan:   role.spriteName = "Icon_Assassin"; break;
        case MonsterRoleType.Thief:   role.spriteName = "Icon_Assassin"; break;
        case MonsterRoleType.Fighter    : role.spriteName = "Icon_Fighter"; break;
        case MonsterRoleType.Defender   : role.spriteName = "Icon_Defender"; break;
        case MonsterRoleType.StickMan:   role.spriteName = "Icon_Defender"; break;
        case MonsterRoleType.Warrior    : role.spriteName = "Icon_Warrior";  break;
        case MonsterRoleType.Sniper     : role.spriteName = "Icon_Sniper";  break;
        case MonsterRoleType.Archer     : role.spriteName = "Icon_Archer";  break;
        case MonsterRoleType.Bard       : role.spriteName = "Icon_Bard";    break;
        case MonsterRoleType.Healer     : role.spriteName = "Icon_Healer";  break;
        case MonsterRoleType.Wizard     : role.spriteName = "Icon_Wizard";  break;
        }
	}
}
