/*
 * Controls the team info screen. The static Instance finds the scene object on first use and
 * caches it. After loading, the side menu opens the menu named by a TeamInfoSceneParam, or index 0
 * when there is none. BackToPrev removes that param. If the player picked a different avatar, it
 * sends the avatar to the server and goes back only after an OK reply has applied it; otherwise it
 * goes back at once.
 */
using UnityEngine;
using Core;
using LitJson;

public class TeamInfoScene : UnifiedSceneBase 
{
    public enum MenuType
    {
        Overview,
        Upgrade,
        Costume,
    }

    private static TeamInfoScene _instance;
    public static TeamInfoScene Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            _instance = FindObjectOfType(typeof(TeamInfoScene)) as TeamInfoScene;
            return _instance;
        }
    }

    public override SceneType SceneType
    {
        get { return SceneType.TeamInfo; }
    }
    
    public SideMenuWidget menu;
    public TeamBasicInfoWidget BasicInfoWidget;

    protected override void OnPreLoad()
    {
        
    }

    protected override void OnPostLoad()
    {
        var param = SceneParam.Find<TeamInfoSceneParam>();

        if (menu != null)
        {
            if (param != null)
            {
                menu.Select((int)param.DefaultMenuType);
            }
            else
            {
                menu.Select(0);
            }
        }
    }

    /// <summary>
    /// Hides the info widget before cleaning up its viewers. The cleanup also marks the widget to
    /// reload its models the next time it is enabled.
    /// </summary>
    protected override void OnClose()
    {
        BasicInfoWidget.gameObject.SetActive(false);
        BasicInfoWidget.Destroy();
    }

    public void BackToPrev()
    {
        if(SceneParam.Find<TeamInfoSceneParam>() != null)
        {
            Destroy(SceneParam.Find<TeamInfoSceneParam>().gameObject);
        }

        if (BasicInfoWidget.LastSelectAvatar != null && BasicInfoWidget.LastSelectAvatar._id != Session.Instance.teamInfo.avatar.monsterUid)
        {
            GameClient.Instance.SetAvatar(BasicInfoWidget.LastSelectAvatar._id, (responseType, response) =>
                {
                    // On a failed response the callback returns false and SceneLoader.BackToPrev
                    // is not called.
                    if (responseType != ResponseType.OK)
                    {
                        return false;
                    }

                    UISoundPack.Instance.PlaySound(UISoundType.SetTacticsLeader);
                    Session.Instance.teamInfo.avatar = Serialize.deserializeFromJson<AvatarSchema>(response["avatar"]);
                    SceneLoader.Instance.BackToPrev();
                    return true;
                });
        }
        else
        {
            SceneLoader.Instance.BackToPrev();
        }
    }
}
