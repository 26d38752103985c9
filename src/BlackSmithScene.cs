/*
 * Defines a scene param that carries an item kind, and the blacksmith scene, which shows one main
 * monster's equipment, craftable items and info, and lets the player step through the team. The
 * selected monster is kept in TrainingCenterSceneParams, not in this scene. Invalidate reads it,
 * falls back to the team avatar, rebuilds the team iterator positioned on that monster and
 * refreshes every widget. The previous and next moves write the new monster back to the params
 * before calling Invalidate, and SelectMonster hands off to the selection scene.
 */
using UnityEngine;
using Core;


//==============================================================================
//    BlackSmith SceneParam
//==============================================================================
public class BlackSmithSceneParam : SceneParam
{
    /// <summary>
    /// Defaults to Weapon when no other kind is set.
    /// </summary>
    public ItemKindType itemKindType = ItemKindType.Weapon;
}


//==============================================================================
//    BlackSmith Scene
//==============================================================================
public class BlackSmithScene : UnifiedSceneBase
{
    //==========================================================================
    // Override functions
    public override SceneType SceneType { get { return SceneType.BlackSmith; } }


    //==========================================================================
    static BlackSmithScene _instance = null;
    /// <summary>
    /// Caches the first successful FindObjectOfType result. While no scene object exists, every
    /// access searches again and returns null.
    /// </summary>
    public static BlackSmithScene Instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType(typeof(BlackSmithScene))
                    as BlackSmithScene;
            return _instance;
        }
    }


    //==========================================================================
    // UnityEngine Framework Callbacks
    public void OnPreLoadIndirect() { OnPreLoad(); }
    protected override void OnPreLoad()
    {
        // 필요한 경우 여기서 미리 에셋을 로드한다.
    }

    //--------------------------------------------------------------------------
    public void OnPostLoadIndirect() { OnPostLoad(); }
    protected override void OnPostLoad()
    {
        // Invalidate runs before CheckAndRun, so the iterator and widgets are already set up when
        // game events are checked.
        Invalidate();

        GameEventManager.Instance.CheckAndRun();
    }

    //--------------------------------------------------------------------------
    public void OnCloseIndirect() { OnClose(); }
    protected override void OnClose()
    {
        // Releases the model viewer owned by the monster info widget when the scene closes.
        MonsterInfoWidget.modelViewer.Cleanup();
    }

    //==========================================================================
    public CurrentEquipInfoWidget EquipInfoWidget;
    public MonsterInfoWidget MonsterInfoWidget;
    public CraftItemListWidget CraftItemListWidget;
    public BattlePowerUpWidget BattlePowerUpWidget;
    /// <summary>
    /// Null until the first Invalidate. MovePrevMonster and MoveNextMonster depend on a load having
    /// happened first.
    /// </summary>
    mgMonsterTeamIterator _teamIterator;
    //==========================================================================
    public void Invalidate()
    {
        // monster iterator 초기화. 대장장이 씬으로 넘어왔을 때, 
        // 이전의 선택된 monster가 초기화되면 그 정보는 SceneParam에 보관되어있음.
        // 그 정보를 가지고 monster iterator도 초기화.
        var sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        // When no main monster is selected, the avatar is chosen and written back, so later reads
        // of the params agree with what is shown.
        MonsterInfo mainMonsterInfo = sceneParam.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
        if (mainMonsterInfo == null) {
            mainMonsterInfo = Session.Instance.teamInfo.getAvatar();
            sceneParam.SelectMonster(SelectTrainingMonsterType.MainMonster, mainMonsterInfo);
        }
        // A fresh iterator is created on every refresh, so any earlier position or filter is
        // dropped.
        _teamIterator = Session.Instance.teamInfo.getIterator();

        // The filter returns true for monsters whose race info is missing or marked isOffering,
        // and false for all others.
        _teamIterator.Filter = delegate(MonsterInfo info) {
            var race = BalanceManager.getMonsterParameter().findRaceInfo(info.raceType);
            if (race == null || race.isOffering) {
                return true;
            }
            return false;
        };
        // Positions the iterator on the main monster, so the next prev or next step moves relative
        // to it.
        _teamIterator.Seek(mainMonsterInfo);

        CraftItemListWidget.Invalidate();
        EquipInfoWidget.Invalidate();
        MonsterInfoWidget.Set(mainMonsterInfo);
        // The battle power up popup is hidden on every refresh.
        BattlePowerUpWidget.gameObject.SetActive(false);
    }

    //--------------------------------------------------------------------------
    void MovePrevMonster()
    {
        // Steps back, stores the result as the main monster and runs a full Invalidate. That
        // rebuilds the iterator and seeks it to the same monster.
        MonsterInfo info = _teamIterator.MovePrev();
        var sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        sceneParam.SelectMonster(SelectTrainingMonsterType.MainMonster, info);
        Invalidate();
    }

    //--------------------------------------------------------------------------
    void MoveNextMonster()
    {
        // Mirror of MovePrevMonster using MoveNext.
        MonsterInfo info = _teamIterator.MoveNext();
        var sceneParam = SceneParam.Instance<TrainingCenterSceneParams>();
        sceneParam.SelectMonster(SelectTrainingMonsterType.MainMonster, info);
        Invalidate();
    }

    //--------------------------------------------------------------------------
    void SelectMonster()
    {
        var param = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
        // Marks the main-monster slot, which Invalidate reads, as the one to pick, then loads the
        // selection scene.
        param.SelectType = SelectTrainingMonsterType.MainMonster;

        SceneLoader.Instance.Load(SceneType.SelectTrainingMonster);
    }
}
