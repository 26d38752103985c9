/*
 * Lets the player pick a starting member. Show stores the callback and fills only the first widget
 * with team type 1. Select turns on the comment of the clicked widget only. Confirm unloads every
 * widget, passes the chosen type and team info to the callback, and hides the window. Confirm with
 * no selection shows an error and keeps the window open.
 */
using UnityEngine;

public class SelectStartMemberWidget : MonoBehaviour
{
	public delegate void SelectMemberCallbackType(int type, Core.MonsterTeamInfo teamInfo);
	
	public StartMemberWidget[] MemberWidget;
	
	StartMemberWidget _selectedMember;
	SelectMemberCallbackType _callback;
	
	public void Show(SelectMemberCallbackType callback)
	{
		gameObject.SetActive(true);
		_callback = callback;
		
		Set(1, Core.Sandbox.generateInitialTeam(1), MemberWidget[0]);
	}
	
	void Set(int type, Core.MonsterTeamInfo info, StartMemberWidget widget)
	{
		widget.Set(type, info);
	}
	
	void Select(GameObject obj)
	{
		_selectedMember = obj.GetComponent<StartMemberWidget>();
		for(int i = 0; i < MemberWidget.Length; i++)
		{
			if(MemberWidget[i] == _selectedMember)
			{
				MemberWidget[i].Comment.SetActive(true);
			}
			else
			{
				MemberWidget[i].Comment.SetActive(false);
			}
		}
	}
	
	void Confirm()
	{
		if(_selectedMember == null)
		{
			NoticeWindow.Show(Localizer.LT("code.selectstartmemberwidget.cs.1"), NoticeWindow.NoticeType.Error);
			return;
		}
		
		for(int i = 0; i < MemberWidget.Length; i++)
		{
			// Each widget is unloaded before the callback runs, so the callback receives values
			// read from the selected widget after its Unload.
			MemberWidget[i].Unload();
		}
		
		_callback(_selectedMember.Type, _selectedMember.TeamInfo);
		
		gameObject.SetActive(false);
	}
}
