/*
 * Shows the areas of the current area type as a paged list. On each enable it keeps only the
 * selectable areas of WorldMapScene.CurrentAreaType, sorts them by ascending id, and passes the
 * count to PageControl, which calls CreatePageItem for each item. Choosing an item moves the map
 * to that area and hides the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldMapAreaListWidget : PageControl
{
	public GameObject listItemPrefab;
	public GameObject listItemPrefabSpecial;
    public GameObject listItemPrefabEvent;
	
	List<WorldMapWidget> _areas;
	
	public void OnEnable()
	{
		// update area list
		_areas = new List<WorldMapWidget>();
		foreach(var it in WorldMapScene.Instance.SelectableAreas)
		{
			if(it.Type == WorldMapScene.Instance.CurrentAreaType)
			{
				_areas.Add(it);
			}
		}
		
		// sort area list by id
		_areas.Sort(delegate(WorldMapWidget a, WorldMapWidget b) { return a.AreaId - b.AreaId; });
		
		// The list is rebuilt on every enable, so a change of CurrentAreaType between openings is
		// picked up.
		RefreshPage(_areas.Count, 5, true);
	}
	
	void Select(GameObject obj)
	{
		// The area comes from the chosen item's component, so every prefab used must carry
		// WorldMapAreaListItemWidget.
		int areaId = obj.GetComponent<WorldMapAreaListItemWidget>().Area.AreaId;
		WorldMapScene.Instance.MoveToArea(areaId);
		WorldMapScene.Instance.HideAreaList();
	}
	
	/// <summary>
	/// itemIndex indexes the sorted _areas list.
	/// </summary>
	protected override GameObject CreatePageItem(int listIndex, int itemIndex)
	{
		WorldMapWidget area = _areas[itemIndex];

        GameObject prefab = listItemPrefab;

        // The event prefab is checked before the special one, so an area flagged as both uses the
        // event prefab.
        if (area.IsEventArea)
        {
            prefab = listItemPrefabEvent;
        }
        else if(area.IsSpecialArea)
        {
            prefab = listItemPrefabSpecial;
        }

		GameObject obj = Instantiate(prefab) as GameObject;
		obj.GetComponent<WorldMapAreaListItemWidget>().Set(itemIndex, area);
		obj.name = string.Format("[{0}]", itemIndex);
		return obj;
	}
}
