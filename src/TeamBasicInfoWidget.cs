/*
 * Shows the team summary (name, level, member count, battle power and experience) plus 3D viewers
 * for the main team's members and a selectable avatar. Each enable refreshes the labels but
 * reloads models only when something changed. The member list is compared item by item with the
 * last team shown, and the avatar with the last avatar shown. Destroy cleans up every viewer and
 * sets _destroyed, so the next enable reloads everything regardless of those checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core;

public class TeamBasicInfoWidget : MonoBehaviour
{
    public UILabel LabelTeamName;
    public UILabel LabelTeamLevel;
    public UILabel LabelMemberCount;
    public UILabel LabelBattlePower;
    public UILabel LabelExp;
    public UISlider ExpSlider;

    public ModelViewer[] MemberViewer;
    public UILabel LabelAvatarName;
    public UILabel LabelAvatarLevel;
    public UILabel LabelAvatarRole;
    public UILabel LabelAvatarBattleType;
    public ModelViewer AvatarViewer;
    public GameObject AvatarGrade;
    public MonsterAttrTypeInfoWidget AvatarAttrInfoWidget;

    private mgMonsterTeamIterator _teamIterator = null;
    private List<MonsterInfo> _lastMainTeam = null;
    private MonsterInfo _lastAvatar = null;
    private bool _init = false;
    public MonsterInfo LastSelectAvatar { get; private set; }
    private bool _destroyed = false;

    void Awake()
    {
        foreach (var m in MemberViewer) m.gameObject.SetActive(false);
        AvatarViewer.gameObject.SetActive(false);
    }

    void Start()
    {
        foreach (var m in MemberViewer) m.gameObject.SetActive(true);
        AvatarViewer.gameObject.SetActive(true);
    }

    public void Destroy()
    {
        _destroyed = true;

        foreach (var m in MemberViewer)
        {
            m.Cleanup();
        }

        AvatarViewer.Cleanup();
    }

    /// <summary>
    /// Runs once. The team name and the starting LastSelectAvatar are set here, so later enables
    /// keep whatever avatar the player last picked.
    /// </summary>
    void Init()
    {
        if (_init)
        {
            return;
        }

        _init = true;

        _teamIterator = Session.Instance.teamInfo.getIterator();
        LabelTeamName.text = TeamDescTool.BuildTeamName(Session.Instance.TeamName);
        LastSelectAvatar = Session.Instance.teamInfo.findMonster(Session.Instance.teamInfo.avatar.monsterUid);
    }

    void OnEnable()
    {
        Init();
        // The iterator is reset to the saved avatar on every enable, so prev and next step from
        // that avatar even when LastSelectAvatar differs.
        _teamIterator.Seek(Session.Instance.teamInfo.avatar.monsterUid);

        LabelTeamLevel.text = Session.Instance.teamInfo.level.ToString();
        LabelMemberCount.text = Session.Instance.teamInfo.monsters.Count.ToString();

        // At max level the bar is full and shows MAX instead of exp over max exp.
        if (BalanceManager.getTeamParameter().maxLevel == Session.Instance.teamInfo.level)
        {
            LabelExp.text = "MAX";
            ExpSlider.sliderValue = 1f;
        }
        else
        {
            LabelExp.text = string.Format("{0}/{1}", Session.Instance.teamInfo.exp, Session.Instance.teamInfo.getMaxExp());
            ExpSlider.sliderValue = Session.Instance.teamInfo.getExpRatio();
        }

        LabelBattlePower.text = Session.Instance.teamInfo.getBattlePower(Session.Instance.teamInfo.getMainTactics()).ToString();

        // Both invalidations read _destroyed, so it is cleared only after they run.
        InvalidateAvatar();
        InvalidateMemberList();
        _destroyed = false;
    }

    /// <summary>
    /// count caps the monsters at the number of viewers, and viewers beyond count are cleaned up.
    /// Example: a last team of A, B, C and a new team of A, C, B have equal counts but differ at
    /// index 1, so every viewer reloads.
    /// </summary>
    void InvalidateMemberList()
    {
        bool update = _destroyed;

        List<MonsterInfo> mainTeamMonsters = Session.Instance.teamInfo.makeMainTeam(true).monsters;
        int count = Mathf.Clamp(mainTeamMonsters.Count, 0, MemberViewer.Length);

        if (!update)
        {
            if(_lastMainTeam == null || _lastMainTeam.Count != mainTeamMonsters.Count)
            {
                update = true;
            }
            else
            {
                for (int i = 0; i < _lastMainTeam.Count; ++i)
                {
                    if (_lastMainTeam[i] != mainTeamMonsters[i])
                    {
                        update = true;
                        break;
                    }
                }
            }
        }

        _lastMainTeam = mainTeamMonsters;

        if (update)
        {
            for (int i = 0; i < count; ++i)
            {
                MemberViewer[i].LoadByRaceType(mainTeamMonsters[i].raceType, mainTeamMonsters[i].grade);
            }

            for (int i = count; i < MemberViewer.Length; ++i)
            {
                MemberViewer[i].Cleanup();
            }
        }
    }

    /// <summary>
    /// Reloads when the selection differs from the last avatar shown or nothing has been shown yet.
    /// _lastAvatar is recorded only after loading.
    /// </summary>
    void InvalidateAvatar()
    {
        bool update = _destroyed;

        if (!update)
        {
            if(LastSelectAvatar != _lastAvatar || _lastAvatar == null)
            {
                update = true;
            }
        }

        if (update)
        {
            LabelAvatarName.text = MonsterDescTool.BuildNameWithStrengthenLevel(LastSelectAvatar);
            LabelAvatarLevel.text = string.Format("LV.{0}", LastSelectAvatar.level);
            LabelAvatarRole.text = MonsterDescTool.BuildRoleName(LastSelectAvatar.roleType);
            LabelAvatarBattleType.text = MonsterDescTool.BuildBattleTypeNameWithRaceType(LastSelectAvatar.raceType);
            AvatarAttrInfoWidget.Set(LastSelectAvatar.raceType, LastSelectAvatar.roleType);
            MonsterDescTool.SetGrade(LastSelectAvatar.grade, AvatarGrade);

            AvatarViewer.Load(LastSelectAvatar);
            _lastAvatar = LastSelectAvatar;
        }
    }

    /// <summary>
    /// Stores whatever the iterator returns as the new selection and redraws the avatar.
    /// </summary>
    void ChangeAvatarPrev()
    {
        var avatar = _teamIterator.MovePrev();
        LastSelectAvatar = avatar;
        InvalidateAvatar();
    }

    void ChangeAvatarNext()
    {
        var avatar = _teamIterator.MoveNext();
        LastSelectAvatar = avatar;
        InvalidateAvatar();
    }

    /// <summary>
    /// Every frame, each member viewer is told to play the Move animation.
    /// </summary>
    void Update()
    {
        foreach (var m in MemberViewer) m.PlayAnimation(AnimationStateType.Move);
    }
}
