/*
 * A formation-grid icon for one monster. Init binds it to a MonsterInfo and the grid's personal
 * tactics, then UpdateInfo draws the grade star, badges and a label that follows the grid's
 * current info type; Update redraws it whenever that type changes. Touch input flows through
 * OnPress and Update: a press that moves past a small distance becomes a position drag handed to
 * the grid through BeginPositionEdit and EndPositionEdit. A plain tap either starts tactics
 * editing or, on an icon that already has focus, opens the monster info screen. AttachToCell and
 * DetachFromCell keep the icon and its Cell pointing at each other.
 */
using Core;
using static Core.Sandbox;
using UnityEngine;

public class FormationGridIcon : MonoBehaviour
{
	//===============================================================================
    public TacticsListWidgetBase ParentTacticsList
    {
        get { return _parentTacticsList; }
        set { _parentTacticsList = value; }
    }
    /// <summary>
    /// Drag state of the icon: None while idle or only pressed, Position once BeginPositionEdit has
    /// made the icon follow the pointer.
    /// </summary>
    public enum EditModeType
    {
        None,
        Position,
    }

    private TacticsListWidgetBase _parentTacticsList;
    public MonsterPortraitWidget    Portrait;
    public GameObject               GradeStar;
    public GameObject               HelperMark;
    public GameObject               AttrMark;
    public GameObject               Focus;
    public GameObject               Disabled;

    public GameObject               WaveWasEntry;
    public GameObject               WaveNewMember;
    /// <summary>
    /// World-space lift added to the pointer position while dragging, so the icon is drawn slightly
    /// above the touch point.
    /// </summary>
    readonly Vector3                _iconDrawOffsetWhenTouch = new Vector3(0, 0.05f, 0);

    //===============================================================================
    public Cell             cell { get; set; }
    public MonsterInfo      monsterInfo { get; private set; }
    /// <summary>
    /// Init and the start of each drag set this to false; AttachToCell sets it to true, so it shows
    /// whether the icon was placed in a cell since then.
    /// </summary>
    public bool             cellChanged { private get; set; }
    //===============================================================================
    FormationInfoType       _infoType;
    bool                    _pressed;
    float                   _pressedTime;
    /// <summary>
    /// World point under the pointer when the press began; Update measures the drag distance from
    /// it.
    /// </summary>
    Vector3                 _pressStartPosition;
    EditModeType            _editMode         = EditModeType.None;
    Vector3                 _originalScale;
    /// <summary>
    /// This monster's personal tactics from the grid. When null, isLeader is false and the Tactics
    /// label cannot be shown.
    /// </summary>
    MonsterTacticsInfo      _tactics;

    //===============================================================================
    public bool isHelper
    {
        get
        {
            // Matches by monster _id against the battle scene's helper list, and returns false
            // when there is no BattleSceneParam.
            BattleSceneParam param = SceneParam.Find<BattleSceneParam>();
            if (param == null)
                return false;

            foreach (MonsterHelperInfo helperInfo in param.monsterHelperList)
            {
                if (helperInfo.MonsterInfo._id == monsterInfo._id)
                    return true;
            }

            return false;
        }
    }

    //===============================================================================
    public bool isLeader
    {
        get
        {
            if (_tactics == null)
                return false;

            return _tactics.isLeader;
        }
    }

    //===============================================================================
    public void Init(MonsterInfo info)
    {
        // monsterInfo and _tactics must be set before UpdateInfo and isHelper run below, because
        // both read them.
        monsterInfo                     = info;
        _tactics                        = TacticsScene.Instance.formationGrid.GetPersonalTactics(monsterInfo._id);
        cellChanged                     = false;
        // The pop, put and reset animations all scale relative to this value.
        _originalScale                  = Vector3.one;

        _pressed                        = false;
        _editMode                       = EditModeType.None;

        Portrait.Set(monsterInfo.raceType, monsterInfo.roleType);
        UpdateInfo(TacticsScene.Instance.formationGrid.InfoType);

        HelperMark.SetActive(isHelper);
        Focus.SetActive(false);

        // The disabled overlay is used only while shifting members, where it marks monsters that
        // BattleSceneParam reports as dead; in any other edit mode it is hidden.
        if (TacticsScene.Instance.formationGrid.EditMode == TacticsEditModeType.ShiftMember)
        {
            if (BattleSceneParam.isDead(monsterInfo._id))
                Disabled.SetActive(true);
            else
                Disabled.SetActive(false);
        }
        else
        {
            Disabled.SetActive(false);
        }

        AttrMark.SetActive(true);
        InvalidateWaveInfos();
    }

    //===============================================================================
    public void InvalidateWaveInfos()
    {
        // Shows at most one wave marker. There is none when the grid is not tracking member
        // changes. The was-entry marker goes to an original member, and that test runs first, so
        // it wins if both would pass. The new-member marker goes to a new member. Otherwise
        // neither is shown.
        if (!TacticsScene.Instance.formationGrid.ShouldCheckRemainedMemberChangeNum())
        {
            WaveWasEntry.SetActive(false);
            WaveNewMember.SetActive(false);
            return;
        }

        if (TacticsScene.Instance.formationGrid.IsOriginalMember(monsterInfo))
        {
            WaveWasEntry.SetActive(true);
            WaveNewMember.SetActive(false);
            return;
        }
        else if (TacticsScene.Instance.formationGrid.IsNewMember(monsterInfo))
        {
            WaveWasEntry.SetActive(false);
            WaveNewMember.SetActive(true);
            return;
        }

        WaveWasEntry.SetActive(false);
        WaveNewMember.SetActive(false);
    }

    //===============================================================================
    public static int GetLeaderIncMaxHpRate(TeamTacticsInfo tactics)
    {
        // Returns the percent added to max HP by the leader's skill 16280. It is 0 when the team
        // has no leader or the leader lacks that skill. If several buff entries match, the last
        // one's amount is used. Callers apply it as max + max * rate / 100.
        MonsterInfo leaderMonster = tactics.findLeader(Session.Instance.teamInfo);
        int inc = 0;
        if (leaderMonster != null)
        {
            SkillSlotInfo skillSlotInfo = leaderMonster.getSkill(16280); // 지휘관 계열 패시브 스킬 번호 하드코딩
            if (skillSlotInfo != null)
            {
				SkillResult skillResult	= BalanceManager.getSkillTable().getResult(16280, skillSlotInfo.level, leaderMonster); 
			    foreach (SkillBuffOpResult item in skillResult.buffOp)
                {
                    if (item.abilityType == 36) // BattleAbilityType.IncMaxHp
                        inc = item.amount;
				}
            }
        }
        
        return inc;
    }

    //===============================================================================
    public void UpdateInfo(FormationInfoType newInfoType)
    {
        // Stores the type and redraws the leader mark, grade star and label for it.
        _infoType = newInfoType;

        // Tactics needs personal tactics, so without them the Level view is shown instead.
        if (_infoType == FormationInfoType.Tactics && _tactics == null)
        {
            _infoType = FormationInfoType.Level;
        }

        // 데이터 정보 설정 라벨
        Portrait.SetLeaderMark(isLeader);
        if (GradeStar != null)
        {
            // The star appears only in Level mode. Team 0 always gets it; the other team gets it
            // only in a Colosseum battle. In every other case it is hidden.
            if (_infoType == FormationInfoType.Level)
            {
                if (TacticsScene.Instance.formationGrid.TeamShown == 0) // 아군 일 때만 강화 정보를 보여준다
                {
                    if (false == GradeStar.activeSelf)
                        GradeStar.SetActive(true);

                    MonsterDescTool.SetGrade(monsterInfo.grade, GradeStar);
                }
                else
                {
                    BattleSceneParam param = SceneParam.Find<BattleSceneParam>();
                    if (param != null && param.battleType == BattleType.Colosseum)
                    {
                        if (false == GradeStar.activeSelf)
                            GradeStar.SetActive(true);

                        MonsterDescTool.SetGrade(monsterInfo.grade, GradeStar);
                    }
                    else
                        GradeStar.SetActive(false);
                }
            }
            else
            {
                GradeStar.SetActive(false);
            }
        }

        switch (_infoType)
        {
            case FormationInfoType.BattlePower:
                // The number is coloured by ColorPack from the battle power measured against the
                // monster's maximum for "battlePower".
                Portrait.SetNumber(monsterInfo.getBattlePower(), ColorPack.Instance.GetColor(monsterInfo.getBattlePower(), MonsterDescTool.getMaxAbility(monsterInfo, "battlePower")));
                break;
            case FormationInfoType.Tactics:
                {
                    // Tactics text is shown only for team 0; the other team gets no label.
                    if (_tactics != null && TacticsScene.Instance.formationGrid.TeamShown == 0)
                    {
                        // Each step picks a localized string by key suffix. Step 0 is coloured
                        // blue, step 4 red, and any other step a light grey.
                        string textAtkPriority = StringResourceManager.localize(string.Format("MonsterTacticsAtkPriorityStep_{0}", _tactics.attackPriorityStep));
                        Color colorAtkPriority = new Color(0.9f, 0.9f, 0.9f);
                        if (_tactics.attackPriorityStep == 0)
                            colorAtkPriority = new Color(0f, 0.4f, 1.0f);
                        if (_tactics.attackPriorityStep == 4)
                            colorAtkPriority = Color.red;

                        string textAggression = StringResourceManager.localize(string.Format("MonsterTacticsAggressionStep_{0}", _tactics.aggressionStep));
                        Color colorAggression = new Color(0.9f, 0.9f, 0.9f);
                        if (_tactics.aggressionStep == 0)
                            colorAggression = new Color(0f, 0.4f, 1f);
                        if (_tactics.aggressionStep == 4)
                            colorAggression = Color.red;

                        Portrait.SetText(textAtkPriority, colorAtkPriority, textAggression, colorAggression);
                    }
                    else
                    {
                        Portrait.HideTextAndNumber();
                    }   
                }   
                break;
            case FormationInfoType.Hp:
                {
					// In ShiftMember mode the label shows an estimated current HP over the new max
					// HP, using the battle proxy's current and max HP. When the monster has no
					// proxy, the method returns here and the previous label stays.
					if (TacticsScene.Instance.formationGrid.EditMode == TacticsEditModeType.ShiftMember)
					{
						MonsterProxy proxy = SceneParam.Find<BattleSceneParam>().worldProxy.findMonster(monsterInfo._id);
						if (null == proxy)
							return;

                        TeamTacticsInfo newTactics = TacticsScene.Instance.formationGrid.teamTacticsInfo;
                        int incTmp = GetLeaderIncMaxHpRate(newTactics);

						// Max HP with the current leader's bonus: 1000 base with a rate of 20
						// gives 1000 + 20000 / 100 = 1200.
						int maxHp = monsterInfo.getMaxHp();
						maxHp += (maxHp * incTmp) / 100;

						int estimatedHp = 0;
						int proxyMaxHp = proxy.getMaxHp();
						int proxyCurrHp = proxy.getCurHp();

						// Current HP is scaled by the ratio of new max to proxy max, rounding up
						// when max grows and down when it shrinks. For example, a proxy at
						// 333/1000 with a new max of 1200 gives ceil(399.6) = 400.
						if (maxHp > proxyMaxHp)
						{
							estimatedHp = (int)Mathf.Ceil(((float)proxyCurrHp * (float)maxHp )/ (float)proxyMaxHp);
						}
						else if (maxHp < proxyMaxHp)
						{
							estimatedHp = (int)Mathf.Floor(((float)proxyCurrHp * (float)maxHp )/ (float)proxyMaxHp);
						}
						else
						{		
							estimatedHp = proxyCurrHp;
						}
                    
						// Keeps a living monster from showing 0 after rounding down.
						if (proxyCurrHp > 0 && estimatedHp <= 0)
						{
							estimatedHp = 1;
						}

						// An integer percentage picks the colour. 400 of 1200 gives 33, so red. Up
						// to 50 is red, up to 70 the blue hex colour, and anything above is white.
						int hpRate = (estimatedHp * 100) / maxHp;

                        Color baseColor = Color.white;
						if (hpRate <= 50) 
						{	
								baseColor = Color.red;
						}
						else if (hpRate <= 70) 
						{
								baseColor = ColorPack.HexToColor("00a8ff");
						}

						Portrait.SetText(string.Format("/{0}", maxHp), baseColor, string.Format("{0}", estimatedHp), baseColor);
					}
					else
					{
                        // Outside member shifting, only the bonus-adjusted max HP is shown.
                        TeamTacticsInfo newTactics = TacticsScene.Instance.formationGrid.teamTacticsInfo;
                        int incTmp = GetLeaderIncMaxHpRate(newTactics);
                        

                        int hpValue = monsterInfo.getMaxHp();
                        hpValue += (hpValue * incTmp) / 100;
                        Portrait.SetText(hpValue.ToString(), Color.red);
					}
                }
                
                break;
            case FormationInfoType.Level:
                {
                    Portrait.SetText(string.Format("LV.{0}", monsterInfo.level), Color.yellow);
                }   
                break;
            default:
                Portrait.HideTextAndNumber();
                break;
        }
    }

    //===============================================================================
    void Update()
    {
        // Redraws whenever the grid's info type has changed since the last draw.
        if (TacticsScene.Instance.formationGrid.InfoType != _infoType)
        {
            UpdateInfo(TacticsScene.Instance.formationGrid.InfoType);
        }

        if (_pressed)
        {
            // Pressed time builds up on every frame of a press; OnPress resets it.
            _pressedTime += Time.deltaTime;

            switch (_editMode)
            {
                case EditModeType.None:
                    {
                        // Compares the pointer's world position with the press start; moving more
                        // than 0.05 world units turns the press into a drag. If the grid locks
                        // position moves, BeginPositionEdit leaves the mode at None and the check
                        // runs again on the next frame.
                        Vector3 currentPosition = UICamera.mainCamera.ScreenToWorldPoint(AspectUtility.mousePosition);
                        float diffSquared = (_pressStartPosition - currentPosition).magnitude;

                        if (diffSquared > 0.05f)
                        {
                            BeginPositionEdit();
                        }
                    }
                    break;

                case EditModeType.Position:
                    // While dragging, the icon moves to the pointer every frame.
                    MovePosition();
                    break;
            }
        }
    }

    //===============================================================================
    void MovePosition()
    {
        transform.localPosition = Vector3.zero;
        transform.position      = UICamera.mainCamera.ScreenToWorldPoint(AspectUtility.mousePosition) + _iconDrawOffsetWhenTouch;
    }

    //===============================================================================
    void OnPress(bool isPressed)
    {
        // Presses are ignored when touch is disabled for this object, in the read-only edit mode,
        // or while team 1 is shown; no state below changes in those cases.
        if (!UITouch.IsEnabled(gameObject))
            return;

        TacticsSceneParam param = SceneParam.Instance<TacticsSceneParam>();
        if (param.EditMode == TacticsEditModeType.Readonly)
            return;

        if (TacticsScene.Instance.formationGrid.TeamShown == 1)
            return;

        _pressedTime    = 0f;
        _pressed        = isPressed;

        // Each personal tactics panel that exists is told about every press and release.
        if (TacticsScene.Instance.personalTacticsLeft != null)
            TacticsScene.Instance.personalTacticsLeft.OnFormationGridIconPressed(this, _pressed);
        if (TacticsScene.Instance.personalTacticsRight != null)
            TacticsScene.Instance.personalTacticsRight.OnFormationGridIconPressed(this, _pressed);

        if (isPressed)
        {
            // A press only records the start point; Update decides whether it becomes a drag.
            _pressStartPosition = UICamera.mainCamera.ScreenToWorldPoint(AspectUtility.mousePosition);
        }
        else
        {
            // On release, a drag is ended. Otherwise, a tap on the focused icon opens the monster
            // info unless an exclusive touch is active, and a tap on an unfocused icon asks the
            // grid to start tactics editing.
            if (_editMode == EditModeType.Position)
            {
                EndPositionEdit();
            }
            else
            {
                if (Focus.activeSelf)
                {
                    if (!UITouch.HasAnyExclusive())
                    {
                        GoToMonsterInfo();
                    }
                }
                else
                {
                    BeginEditTactics();
                    UISoundPack.Instance.PlaySound(UISoundType.HeroSelect);
                }
            }
        }
    }

    //===============================================================================
    void BeginPositionEdit()
    {
        // While the grid locks position moves, no drag starts and no state changes.
        if (TacticsScene.Instance.formationGrid.lockTacticsPositionMove)
        {
            return;
        }

        // cellChanged starts false for this drag and becomes true if AttachToCell is called before
        // it ends.
        cellChanged         = false;
        _editMode           = EditModeType.Position;

        PlayPopAnimation();
        TacticsScene.Instance.formationGrid.BeginPositionEdit(this);
        UISoundPack.Instance.PlaySound(UISoundType.FormationIconPick);
    }

    //===============================================================================
    void EndPositionEdit()
    {
        _editMode               = EditModeType.None;
        // The grid handles the drop first; only then is _tactics fetched again and the grid's info
        // redrawn.
        TacticsScene.Instance.formationGrid.EndPositionEdit(this);
        _tactics = TacticsScene.Instance.formationGrid.GetPersonalTactics(monsterInfo._id);
        TacticsScene.Instance.formationGrid.UpdateInfo();
    }

    //===============================================================================
    public void BeginEditTactics()
    {
        // Focus is shown only if the grid accepts this icon for editing. OnEndEditTactics clears
        // it and resets the drag state.
        if (TacticsScene.Instance.formationGrid.BeginEditTactics(this))
        {
            Focus.SetActive(true);
        }
    }

    //===============================================================================
    public void OnEndEditTactics()
    {
        Focus.SetActive(false);
        _editMode = EditModeType.None;
    }

    //===============================================================================
    public void PlayPopAnimation()
    {
        // Tweens to 1.5 times the original scale over 0.2 seconds when the icon is picked up.
        TweenScale.Begin(gameObject, 0.2f, _originalScale * 1.5f);
    }

    //===============================================================================
    public void PlayPutAnimation()
    {
        // Jumps to 1.2 times the original scale, then shrinks back over 0.2 seconds.
        transform.localScale    = _originalScale * 1.2f;
        TweenScale.Begin(gameObject, 0.2f, _originalScale);
    }

    //===============================================================================
    public void ResetAnimation()
    {
        // A zero-length tween sets the original scale at once.
        TweenScale.Begin(gameObject, 0f, _originalScale);
    }

    //===============================================================================
    public void AttachToCell(Cell newCell)
    {
        // Clears the old cell's reference first, so the old cell stops pointing at this icon
        // before the new link is made.
        if (cell != null)
            cell.Icon           = null;

        newCell.Icon            = this;
        cell                    = newCell;
        cellChanged             = true;
        // The icon snaps to the new cell's anchor point.
        transform.position      = new Vector3(cell.AnchorPos.x, cell.AnchorPos.y, cell.AnchorPos.z);
    }

    //===============================================================================
    public void DetachFromCell()
    {
        // Does nothing when the icon has no cell.
        if (cell != null)
        {
            cell.Icon           = null;
            cell                = null;
        }
    }

    //===============================================================================
    void GoToMonsterInfo()
    {
        PersonalTacticsWidget.GoToMonsterInfoWithMonsterInfo(monsterInfo);
    }
}
