/*
 * Shows two monsters of the current team side by side, each with its own iterator over the team.
 * The left side starts at the monster from the scene parameters, or the first team monster. The
 * right side starts at the monster after it. Each move refreshes only the moved side and then
 * lines up the skill slots. A move steps once more when it lands on the monster shown on the other
 * side.
 */
using System;
using Core;
using UnityEngine;

public class MonsterCompareScene : UnifiedSceneBase
{
    /// <summary>
    /// Holds the five widgets for one side. Refresh loads the model and passes the same MonsterInfo
    /// to each widget.
    /// </summary>
    [Serializable]
	public class WidgetGroup
	{
		public MonsterInfoWidget	infoWidget;
		public ModelViewer			viewer;
		public MonsterDetailInfoWidget	detailInfo;
		public ItemEquipWidget		itemEquip;
		public SkillEquipWidget		skillEquip;

		public void	Refresh(MonsterInfo info)
		{
			this.viewer.Load(info);
			this.infoWidget.Set(info);
			this.detailInfo.Refresh(info);
			this.itemEquip.Refresh(info);
			this.skillEquip.Refresh(info);
		}
	}

	public WidgetGroup	leftSideWidget;
	public WidgetGroup	rightSideWidget;

	private MonsterInfo	_leftSideMonsterInfo;
	private MonsterInfo	_rightSideMonsterInfo;
	private mgMonsterTeamIterator	_leftIterator;
	private mgMonsterTeamIterator	_rightIterator;

	public override SceneType	SceneType { get { return global::SceneType.MonsterCompare; } }
	
	protected override void	OnPreLoad()
	{
	}

	protected override void	OnPostLoad()
	{
		_leftIterator = Session.Instance.teamInfo.getIterator();
		_rightIterator = Session.Instance.teamInfo.getIterator();

		string mUid = SceneParam.Instance<MonsterCompareSceneParams>().monsterUid;

		if (string.IsNullOrEmpty(mUid))
		{
			// With no monster uid in the parameters, the first monster of the team is shown on the
			// left.
			mUid = Session.Instance.teamInfo.monsters[0]._id;
		}

		_leftSideMonsterInfo = Session.Instance.teamInfo.findMonster(mUid);
		_leftIterator.Seek(_leftSideMonsterInfo);
		_rightIterator.Seek(_leftSideMonsterInfo);
		// If MoveNext yields null, the right side shows the same monster as the left.
		_rightSideMonsterInfo = _rightIterator.MoveNext() ?? _leftSideMonsterInfo;
		leftSideWidget.Refresh(_leftSideMonsterInfo);
		rightSideWidget.Refresh(_rightSideMonsterInfo);
		MatchSkillSlotCount();
	}
	
	/// <summary>
	/// Releases both model viewers and both stat graphs.
	/// </summary>
	protected override void OnClose()
	{
		leftSideWidget.viewer.Cleanup();
		rightSideWidget.viewer.Cleanup();
		leftSideWidget.detailInfo.statGraph.Cleanup();
		rightSideWidget.detailInfo.statGraph.Cleanup();
	}

	private void	MovePrev_LeftSide()
	{
		_leftSideMonsterInfo = _leftIterator.MovePrev();
		// Steps one more time when the new monster matches the one on the right side.
		if (_leftSideMonsterInfo == _rightSideMonsterInfo) _leftSideMonsterInfo = _leftIterator.MovePrev();
		leftSideWidget.Refresh(_leftSideMonsterInfo);
		MatchSkillSlotCount();
	}

	private void	MoveNext_LeftSide()
	{
		_leftSideMonsterInfo = _leftIterator.MoveNext();
		if (_leftSideMonsterInfo == _rightSideMonsterInfo) _leftSideMonsterInfo = _leftIterator.MoveNext();
		leftSideWidget.Refresh(_leftSideMonsterInfo);
		MatchSkillSlotCount();
	}
	
	private void	MovePrev_RightSide()
	{
		_rightSideMonsterInfo = _rightIterator.MovePrev();
		if (_leftSideMonsterInfo == _rightSideMonsterInfo) _rightSideMonsterInfo = _rightIterator.MovePrev();
		rightSideWidget.Refresh(_rightSideMonsterInfo);
		MatchSkillSlotCount();
	}

	private void	MoveNext_RightSide()
	{
		_rightSideMonsterInfo = _rightIterator.MoveNext();
		if (_leftSideMonsterInfo == _rightSideMonsterInfo) _rightSideMonsterInfo = _rightIterator.MoveNext();
		rightSideWidget.Refresh(_rightSideMonsterInfo);
		MatchSkillSlotCount();
	}

	/// <summary>
	/// Called after every refresh so the left skill widget is matched against the right one.
	/// </summary>
	private void	MatchSkillSlotCount()
	{
		leftSideWidget.skillEquip.MatchSkillEquipWidget(rightSideWidget.skillEquip);
	}
}
