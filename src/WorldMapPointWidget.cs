using UnityEngine;
using System.Collections;
using Core;

/// <summary>
/// A stage on a world map area: its marks (locked, cleared, marked for the player, selected) and
/// the model standing on it. A click picks the stage and opens its level select, at the level last
/// chosen for it or the first.
/// </summary>
public class WorldMapPointWidget : MonoBehaviour
{
	public int stageId;
	public GameObject model;
	public GameObject selectedMark;
	public GameObject lockedMark;
	public GameObject clearedMark;
	public GameObject markedMark;
	public GameObject unlockEffect;
	public float unlockEffectDuration = 1.0f;

	/// <summary>
	/// The area holding the point; set by the area.
	/// </summary>
	public int AreaId { get; set; }

	public int StageId
	{
		get { return stageId; }
	}

	public void Invalidate()
	{
		MonsterTeamScheme team = Session.Instance.teamInfo;
		WorldMapSceneParam param = SceneParam.Find<WorldMapSceneParam>();
		SetActive(lockedMark, !team.canEnterLevel(stageId, 0));
		SetActive(clearedMark, team.isClearedStage(stageId));
		SetActive(markedMark, param != null && param.MarkedStageIds.Contains(stageId));
	}

	public void Select()
	{
		SetActive(selectedMark, true);
	}

	public void Unselect()
	{
		SetActive(selectedMark, false);
	}

	public void ShowModel()
	{
		SetActive(model, true);
	}

	public void HideModel()
	{
		SetActive(model, false);
	}

	public IEnumerator PlayUnlockEffect()
	{
		SetActive(unlockEffect, true);
		yield return new WaitForSeconds(unlockEffectDuration);
		SetActive(unlockEffect, false);
		Invalidate();
	}

	void OnClick()
	{
		if (!Session.Instance.teamInfo.canEnterLevel(stageId, 0))
		{
			return;
		}
		LocalSaveData.WorldMapCursorData cursor = LocalSaveData.WorldMapCursor;
		if (cursor.StageId != stageId || cursor.LevelIdx == -1)
		{
			cursor.StageId = stageId;
			cursor.LevelIdx = 0;
			LocalSaveData.SaveWorldMapCursor();
		}
		WorldMapScene.Instance.Select(this);
	}

	private static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}
