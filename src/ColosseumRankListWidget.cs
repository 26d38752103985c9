/*
 * Rebuilds the ranking grid from a list, scrolls to the session team's row and handles taps on
 * rows.
 */
using System.Collections.Generic;

using UnityEngine;


public class ColosseumRankListWidget : MonoBehaviour
{
	public GameObject contentPrefab;
	public UIGrid gridContent;
	public UIScrollBar verticalScrollBar;

	private ColosseumRankItemWidget _selectedItem;

	public void Load(List<ColosseumRankInfo> rankList)
	{
		if (rankList.Count == 0)
		{
			gameObject.SetActive(false);
			return;
		}
		else
		{
			gameObject.SetActive(true);
		}

		UnityHelper.DestroyAllChilds(gridContent.gameObject);
		gridContent.repositionNow = true;

		float scrollValue = 0;
		for (int i = 0; i < rankList.Count; ++i)
		{
			ColosseumRankInfo item = rankList[i];
			GameObject obj = NGUITools.AddChild(gridContent.gameObject, contentPrefab);
			obj.name = i.ToString();

			ColosseumRankItemWidget widget = obj.GetComponent<ColosseumRankItemWidget>();
			widget.Set(item);
			UIUtil.BindButtonMessage(obj, gameObject, "Select");

			// When the own row is not first and the list has more than 6 entries, the scroll bar
			// is set to its share of the list: index 14 of 30 gives about 0.47.
			if (i > 0 && item.teamName == Session.Instance.TeamName && rankList.Count > 6)
			{
				scrollValue = ((float)i / (float)rankList.Count);
			}
		}

		UIDraggablePanel[] draggablePanel = GetComponentsInChildren<UIDraggablePanel>();
		if (draggablePanel != null)
		{
			for (int i = 0; i < draggablePanel.Length; ++i)
			{
				draggablePanel[i].ResetPosition();
			}
		}

		gridContent.Reposition();
		verticalScrollBar.scrollValue = scrollValue;

		// Clears any highlight, since the rows it could point to were just replaced.
		Select(null);
	}

	/// <summary>
	/// A first tap highlights a row. Tapping the highlighted row again, unless it is the session
	/// team's own, asks whether to open the friend camp scene for that team with colosseum tactics.
	/// A null argument only clears the highlight.
	/// </summary>
	void Select(GameObject obj)
	{
		// 자신의 정보이면 상세 정보 보기
		if (obj != null && _selectedItem != null && obj == _selectedItem.gameObject && !_selectedItem.IsMyRecord)
		{
			MessageWindow.Show(Localizer.LT("code.colosseumranklistwidget.cs.1"), delegate(MessageWindowResultType result)
			{
				if (result != MessageWindowResultType.Ok)
					return;
			
				// 연습방으로 이동
				FriendCampSceneParam friendCampParam = SceneParam.Instance<FriendCampSceneParam>();
				friendCampParam.TeamName = _selectedItem.TeamName;
				friendCampParam.TacticsType = TeamInfoTacticsType.Colosseum;
				SceneLoader.Instance.Load(SceneType.FriendCamp);
			});
			return;
		}

		if (_selectedItem != null)
		{
			_selectedItem.Unselect();
		}

		if (obj)
		{
			_selectedItem = obj.GetComponent<ColosseumRankItemWidget>();
		}
		else
		{
			_selectedItem = null;
		}

		if (_selectedItem != null)
		{
			_selectedItem.Select();
		}
	}
}
