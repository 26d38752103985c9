/*
 * Scene that shows one monster's details, lets the player browse through the team, and offers
 * actions: training center menus, compare, sell, lock and set as avatar. OnPostLoad chooses the
 * monster from MonsterInfoSceneParams and decides on read-only marks. It then calls Set, which
 * aligns the team iterator, refreshes every widget and starts a delayed attack animation and
 * voice. Server actions go through GameClient, and local session state changes only in their OK
 * branches. Set writes the shown monster's uid back into the scene params, so a later reload of
 * this scene reopens the same monster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using LitJson;
using UnityEngine;

public class MonsterInfoScene : UnifiedSceneBase
{
    /// <summary>
    /// Filled lazily by Instance.
    /// </summary>
    private static MonsterInfoScene _instance;

    public MonsterInfoWidget monsterInfoWidget;
    public MonsterDetailInfoWidget detailInfoWidget;
    public SkillEquipWidget skillEquipWidget;
    public ItemEquipWidget itemEquipWidget;
    public GameObject[] hideWhenDeepSceneDepth;
    public GameObject ReadOnlyModeMark;
    public UICheckbox chkIsLocked;
    public UILabel labelLockState;

    // 999레벨 달성 했는지
    public GameObject maxLevelAchieved;

    private Core.MonsterInfo _monsterInfo;
    private mgMonsterTeamIterator _iterator;
    /// <summary>
    /// True only when the params handed over a MonsterInfo object directly rather than a uid.
    /// </summary>
    private Boolean _readOnlyMode = false;

    public override SceneType SceneType
    {
        get
        {
            return global::SceneType.MonsterInfo;
        }
    }

    /// <summary>
    /// The uid is stored before loading because OnPostLoad reads it from the same shared params
    /// instance.
    /// </summary>
    public static void Move( string monsterUid )
    {
        SceneParam.Instance<MonsterInfoSceneParams>().MonsterUid = monsterUid;
        SceneLoader.Instance.Load( global::SceneType.MonsterInfo, null );
    }

    public static MonsterInfoScene Instance
    {
        get
        {
            if ( _instance != null )
                return _instance;

            // If no scene object exists this stays null, and the next access searches again.
            _instance = (MonsterInfoScene)FindObjectOfType( typeof( MonsterInfoScene ) );

            return _instance;
        }
    }

    protected override void OnPreLoad()
    {
    }

    protected override void OnPostLoad()
    {
        _readOnlyMode = false;

        MonsterInfoSceneParams monsterInfoSceneParams = SceneParam.Instance<MonsterInfoSceneParams>();

        _iterator = Session.Instance.teamInfo.getIterator();
        Core.MonsterInfo monsterInfo = null;

        if ( monsterInfoSceneParams.MonsterInfo != null )
        {
            monsterInfo = monsterInfoSceneParams.MonsterInfo;
            // Cleared after use so a later load of this scene does not reuse the same object and
            // open read-only again.
            monsterInfoSceneParams.MonsterInfo = null;
            _readOnlyMode = true;
        }
        else if ( string.IsNullOrEmpty( monsterInfoSceneParams.MonsterUid ) )
        {
            monsterInfo = Session.Instance.teamInfo.getAvatar();
        }
        else
        {
            BattleSceneParam battleSceneParam = SceneParam.Find<BattleSceneParam>();
            // Helper monsters from a battle are looked up in the battle params instead of the
            // team.
            if ( battleSceneParam != null && battleSceneParam.isHelper( monsterInfoSceneParams.MonsterUid ) )
            {
                monsterInfo = battleSceneParam.getMonsterHelperInfo( monsterInfoSceneParams.MonsterUid ).MonsterInfo;
            }
            else
            {
                monsterInfo = Session.Instance.teamInfo.findMonster( monsterInfoSceneParams.MonsterUid );
            }
            // A uid that matches no monster falls back to the avatar.
            if ( monsterInfo == null )
                monsterInfo = Session.Instance.teamInfo.getAvatar();
        }

        // The read-only mark is shown both for a directly supplied monster and when the scene was
        // reached from a deeper scene.
        if ( _readOnlyMode || IsInDeepSceneDepth() )
        {
            ReadOnlyModeMark.SetActive( true );
        }
        else
        {
            ReadOnlyModeMark.SetActive( false );
        }

        // Each listed object is hidden in read-only or deep mode and shown otherwise.
        foreach ( GameObject hideObject in hideWhenDeepSceneDepth )
        {
            if ( _readOnlyMode || IsInDeepSceneDepth() )
            {
                if ( hideWhenDeepSceneDepth != null )
                {
                    hideObject.SetActive( false );
                    continue;
                }
            }

            hideObject.SetActive( true );
        }

        Set( monsterInfo );
    }

    protected override void OnClose()
    {
        // Hides the leader mark and releases the 3D model and stat graph so they do not persist
        // past this scene.
        monsterInfoWidget.teamLeaderMark.SetActive( false );
        monsterInfoWidget.modelViewer.Cleanup();
        detailInfoWidget.statGraph.Cleanup();
    }

    private bool IsInDeepSceneDepth()
    {
        // Reaching this scene from any of these scenes counts as deep. MonsterInfo is included, so
        // opening it from itself also counts.
        if ( SceneLoader.Instance.CheckPrevScenes( global::SceneType.BlackSmith ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.TrainingCenter ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.SkillLearn ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.BattleReport ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.MonsterInfo ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.Pub ) ||
            SceneLoader.Instance.CheckPrevScenes( global::SceneType.FriendCamp ) )
        {
            return true;
        }

        if ( SceneLoader.Instance.CheckPrevScenes( global::SceneType.Battle ) )
        {
            BattleSceneParam battleSceneParam = SceneParam.Find<BattleSceneParam>();
            // A previous Battle scene counts only when the battle has started.
            if ( battleSceneParam != null && battleSceneParam.isStarted == true )
            {
                return true;
            }
        }

        return false;
    }

    private void Set( Core.MonsterInfo info )
    {
        // With no monster to show, for example when the iterator yields none, the scene falls back
        // to Camp.
        if ( info == null )
        {
            SceneLoader.Instance.Load( global::SceneType.Camp, null );
            return;
        }

        _monsterInfo = info;
        // Keeps the iterator on the shown monster so MovePrev and MoveNext step from it.
        _iterator.Seek( _monsterInfo );
        Refresh();

        // `audio` is the component's AudioSource shortcut; one is added when missing so that Stop
        // and the later voice playback have a source.
        if ( audio == null ) {
            gameObject.AddComponent<AudioSource>();
        }
        // Stops any voice still playing from a previously shown monster.
        audio.Stop();
        StartCoroutine( PlayAttackAnimation( _monsterInfo ) );

        SceneParam.Instance<MonsterInfoSceneParams>().MonsterUid = _monsterInfo._id;

        if ( maxLevelAchieved != null )
        {
            // The max-level badge shows only when the monster's race has a max-level achievement
            // and the team has completed it.
            AchievementInfo info_app_up = BalanceManager.getAchievementTable().findMaxLevel( _monsterInfo.raceType );

            if ( info_app_up != null )
            {
                maxLevelAchieved.SetActive( Session.Instance.teamInfo.isCompletedAchievement( info_app_up.id ) );
            }
            else
            {
                maxLevelAchieved.SetActive( false );
            }
        }

        // Mirrors the lock state into the checkbox after every Set.
        chkIsLocked.isChecked = _monsterInfo.isLocked;
    }

    private void Refresh()
    {
        monsterInfoWidget.Set( _monsterInfo, false );
        if ( _monsterInfo.isLocked )
        {
            labelLockState.text = Localizer.LT("code.monsterinfoscene.cs.1");
        }
        else
        {
            labelLockState.text = Localizer.LT("code.monsterinfoscene.cs.2");
        }
        detailInfoWidget.Refresh( _monsterInfo );
        skillEquipWidget.Refresh( _monsterInfo );
        itemEquipWidget.Refresh( _monsterInfo );

        // Bounds are clamped one frame later, after the refreshed content has laid out.
        StartCoroutine( RestrictWithinBounds() );
    }

    private IEnumerator RestrictWithinBounds()
    {
        // Waits one frame so the panel's new content size is known before RestrictWithinBounds
        // runs.
        yield return null;

        UIDraggablePanel draggablePanel = detailInfoWidget.GetComponentInChildren<UIDraggablePanel>();
        if ( draggablePanel != null )
        {
            draggablePanel.RestrictWithinBounds( false );
        }
    }


    /// <summary>
    /// Waits 0.4 s before the attack animation, then 2.0 s more before the voice. After each wait
    /// it stops if the player has since switched monsters, so a coroutine from an earlier Set never
    /// acts on the new one.
    /// </summary>
    private IEnumerator PlayAttackAnimation( Core.MonsterInfo info )
    {
        yield return new WaitForSeconds( 0.4f );
        if ( info != _monsterInfo )
        {
            yield break;
        }

        monsterInfoWidget.modelViewer.PlayAnimation( AnimationStateType.Attack, true );

        yield return new WaitForSeconds( 2.0f );
        if ( info != _monsterInfo )
        {
            yield break;
        }

        MonsterSoundPack.Instance.PlayVoice( _monsterInfo.raceType, audio );
    }

    /// <summary>
    /// Steps the iterator and shows its result; a null result sends the player to Camp through Set.
    /// </summary>
    private void MovePrev()
    {
        Set( _iterator.MovePrev() );
    }

    private void MoveNext()
    {
        Set( _iterator.MoveNext() );
    }

    private void SelectEquipItem()
    {
        // Offering monsters are blocked from all three training center entries.
        if ( _monsterInfo.isOffering() )
        {
            NoticeWindow.Show( Localizer.LT("code.monsterinfoscene.cs.8"), NoticeWindow.NoticeType.Error );
            return;
        }

        // The three Select methods differ only in the menu type and the error text; each
        // preselects this monster as the main monster.
        TrainingCenterSceneParams sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        sceneParam.MenuType = TrainingCenterMenuType.BlackSmith;
        sceneParam.SelectMonster( SelectTrainingMonsterType.MainMonster, _monsterInfo );
        SceneLoader.Instance.Load( global::SceneType.TrainingCenter, null );
    }

    private void SelectLearnSkill()
    {
        if ( _monsterInfo.isOffering() )
        {
            NoticeWindow.Show( Localizer.LT("code.monsterinfoscene.cs.9"), NoticeWindow.NoticeType.Error );
            return;
        }

        TrainingCenterSceneParams sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        sceneParam.MenuType = TrainingCenterMenuType.SkillLearn;
        sceneParam.SelectMonster( SelectTrainingMonsterType.MainMonster, _monsterInfo );
        SceneLoader.Instance.Load( global::SceneType.TrainingCenter, null );
    }

    private void SelectTrainingCenter()
    {
        if ( _monsterInfo.isOffering() )
        {
            NoticeWindow.Show( Localizer.LT("code.monsterinfoscene.cs.10"), NoticeWindow.NoticeType.Error );
            return;
        }

        TrainingCenterSceneParams sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        sceneParam.MenuType = TrainingCenterMenuType.Remodel;
        sceneParam.SelectMonster( SelectTrainingMonsterType.MainMonster, _monsterInfo );
        SceneLoader.Instance.Load( global::SceneType.TrainingCenter, null );
    }

    private void SetAvatar()
    {
        // Stores the avatar returned by the server and redraws the info widget; it returns true
        // only on an OK response.
        GameRequestCallback onSuccess = delegate( ResponseType responseType, JsonData response )
        {
            if ( responseType != ResponseType.OK )
                return false;

            Session.Instance.teamInfo.avatar = Serialize.deserializeFromJson<AvatarSchema>( response[ "avatar" ] );
            monsterInfoWidget.Invalidate( false );

            return true;
        };

        GameClient.Instance.SetAvatar( _monsterInfo._id, onSuccess );
    }

    private void LockMonster()
    {
        // Requests the opposite of the current lock state.
        bool isLock = _monsterInfo.isLocked ? false : true;
        GameClient.Instance.LockMonster( _monsterInfo._id, isLock, delegate( ResponseType responseType, JsonData response )
        {
            if ( responseType != ResponseType.OK )
            {
                return false;
            }
            // The local flag changes only after the server confirms, and Refresh then updates the
            // lock label.
            _monsterInfo.isLocked = isLock;
            Refresh();
            return true;
        } );
    }

    private void Compare()
    {
        MonsterCompareSceneParams monsterCompareSceneParams =
                SceneParam.Instance<MonsterCompareSceneParams>();

        monsterCompareSceneParams.monsterUid = _monsterInfo._id;
        SceneLoader.Instance.Load( global::SceneType.MonsterCompare, null );
    }

    private void BackToPrev()
    {
        SceneLoader.Instance.Load( global::SceneType.Prev, null );
    }

    /// <summary>
    /// Run by CheckTactics once the monster is free of tactics, or after it has been removed from
    /// them.
    /// </summary>
    public delegate void CheckTacticsSuccssCallback();

    private void Sell()
    {
        // Selling needs a tactics check, a price confirmation and a second confirmation before the
        // server call.
        CheckTactics( delegate()
        {
            String str = String.Format( Localizer.LT("code.monsterinfoscene.cs.3"),
                MonsterDescTool.getName( _monsterInfo ),
                 Core.BalanceManager.getMonsterParameter().calcSellGoldPrice( _monsterInfo.grade, _monsterInfo.level )
            );

            MessageWindow.Show( str, delegate( MessageWindowResultType result )
            {
                if ( result == MessageWindowResultType.CLICKED_POSITIVE )
                {
                    MessageWindow.Show( Localizer.LT("code.monsterinfoscene.cs.4"), delegate( MessageWindowResultType result2 )
                    {
                        if ( result2 == MessageWindowResultType.CLICKED_POSITIVE )
                        {
                            GameClient.Instance.SellMonster( _monsterInfo._id, delegate( ResponseType responseType, JsonData response )
                            {
                                if ( responseType == ResponseType.OK )
                                {
                                    // Play sound & refresh UI
                                    UISoundPack.Instance.PlaySound( UISoundType.Sell );

                                    // On success the monster leaves the team and gold is replaced
                                    // with the server's newGold value.
                                    Session.Instance.teamInfo.removeMonster( _monsterInfo._id );
                                    int newGold = (int)response[ "newGold" ];
                                    Session.Instance.teamInfo.gold = newGold;
                                    InfoBar.Refresh();

                                    // The team changed, so the iterator is invalidated before its
                                    // current monster is shown; if none remains, Set moves to
                                    // Camp.
                                    _iterator.Invalidate();
                                    Set( _iterator.Current() );

                                    return true;
                                }

                                return false;
                            } );
                        }
                    } );
                }
            } );
        } );
    }

    private void CheckTactics( CheckTacticsSuccssCallback callback )
    {
        // A monster in colosseum tactics cannot continue at all; the callback is never run.
        if ( Session.Instance.teamInfo.isInColosseumTactics( _monsterInfo._id ) )
        {
            NoticeWindow.Show( Localizer.LT("code.monsterinfoscene.cs.5"), NoticeWindow.NoticeType.Error );
            return;
        }

        if ( Session.Instance.teamInfo.isInTactics( _monsterInfo._id ) )
        {
            // Collects every tactics list that contains this monster so all of them can be updated
            // in one request.
            List<TeamTacticsInfo> changeTacticsList = new List<TeamTacticsInfo>();

            foreach ( TeamTacticsInfo tacticsInfo in Session.Instance.teamInfo.tacticsList )
            {
                if ( tacticsInfo.find( _monsterInfo._id ) != null )
                {
                    changeTacticsList.Add( tacticsInfo );
                }
            }

            String str = String.Format( Localizer.LT("code.monsterinfoscene.cs.7"), MonsterDescTool.getName( _monsterInfo ) );

            MessageWindow.Show( str, delegate( MessageWindowResultType result )
            {
                if ( result == MessageWindowResultType.CLICKED_POSITIVE )
                {
                    // The monster is removed from the local lists before the request, and the
                    // callback runs only after an OK response.
                    for ( int i = 0 ; i < changeTacticsList.Count ; i++ )
                    {
                        TeamTacticsInfo tacticsInfo = changeTacticsList[ i ];
                        tacticsInfo.remove( _monsterInfo._id );
                    }

                    GameClient.Instance.ChangeTeamTacticsList( changeTacticsList,
                        delegate( ResponseType type, JsonData data )
                        {
                            if ( type != ResponseType.OK )
                                return false;

                            Refresh();
                            callback();
                            return true;
                        }
                    );
                }
            }, false );
        }
        else
        {
            // Not in any tactics, so the action proceeds at once.
            callback();
        }
    }
}
