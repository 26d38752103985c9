using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;

/// <summary>
/// An area of the world map and the stage points on it. The points are the WorldMapPointWidgets
/// under the area; an area laid out with none gets one point per stage of the stage table. The
/// last point is the one that counts for clearing the area.
/// </summary>
public class WorldMapWidget : MonoBehaviour
{
	/// <summary>
	/// Also an index (WorldMapScene keeps the last area of each type).
	/// </summary>
	public enum AreaType
	{
		Normal = 0,
		Dungeon = 1,
	}

	public int areaId = 1;
	public AreaType type = AreaType.Normal;
	public bool isEventArea;
	public bool isSpecialArea;

	private readonly List<WorldMapPointWidget> _points = new List<WorldMapPointWidget>();
	private bool _showing;

	public int AreaId { get { return areaId; } }
	public AreaType Type { get { return type; } }
	public bool IsEventArea { get { return isEventArea; } }
	public bool IsSpecialArea { get { return isSpecialArea; } }
	public List<WorldMapPointWidget> Points { get { return _points; } }

	/// <summary>
	/// The points whose stages clear the area; null when the area has no point.
	/// </summary>
	public WorldMapPointWidget[] lastPoints { get; private set; }

	public void Init()
	{
		_points.Clear();
		_points.AddRange(GetComponentsInChildren<WorldMapPointWidget>(true));
		if (_points.Count == 0)
		{
			foreach (StageInfo stage in BalanceManager.getStageTable().stageMap.Values)
			{
				GameObject go = new GameObject("Point_" + stage.stageId);
				NGUITools.AddChildInstance(gameObject, go);
				WorldMapPointWidget point = go.AddComponent<WorldMapPointWidget>();
				point.stageId = stage.stageId;
				_points.Add(point);
			}
		}
		foreach (WorldMapPointWidget point in _points)
		{
			point.AreaId = areaId;
		}
		lastPoints = _points.Count > 0 ? new WorldMapPointWidget[] { _points[_points.Count - 1] } : null;
	}

	public WorldMapPointWidget FindPointByStageId(int stageId)
	{
		return _points.Find(p => p.StageId == stageId);
	}

	/// <summary>
	/// Plays the unlock effect of each point whose stage waits in WorldMapSceneParam's unlock
	/// events, taking the stage off that list.
	/// </summary>
	public IEnumerator CheckAndShowStageUnlockEffects()
	{
		WorldMapSceneParam param = SceneParam.Find<WorldMapSceneParam>();
		if (param == null)
		{
			yield break;
		}
		foreach (WorldMapPointWidget point in _points.ToArray())
		{
			if (param.StageUnlockEvents.Remove(point.StageId))
			{
				yield return point.PlayUnlockEffect();
			}
		}
	}

	/// <summary>
	/// Centres the area on the point.
	/// </summary>
	public void MoveTo(WorldMapPointWidget point, bool anim)
	{
		Vector3 pos = point.transform.localPosition;
		transform.localPosition = new Vector3(-pos.x, -pos.y, transform.localPosition.z);
	}

	/// <summary>
	/// Turns the area on with its points up to date; the coroutine lasts the move and show time
	/// unless CancelShow ends it.
	/// </summary>
	public IEnumerator Show(float moveDuration, float showDuration)
	{
		_showing = true;
		gameObject.SetActive(true);
		foreach (WorldMapPointWidget point in _points)
		{
			point.Invalidate();
		}
		float elapsed = 0f;
		while (_showing && elapsed < moveDuration + showDuration)
		{
			yield return null;
			elapsed += Time.deltaTime;
		}
		_showing = false;
	}

	public void CancelShow()
	{
		_showing = false;
	}

	public IEnumerator Hide(float duration)
	{
		if (duration > 0f)
		{
			yield return new WaitForSeconds(duration);
		}
		gameObject.SetActive(false);
	}
}
