using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Core;

/// <summary>
/// Where to get an item: the stages whose level rewards can drop it. MarkStage marks those the
/// team can enter on the world map and goes there; Close closes.
/// </summary>
public class ItemContextWindow : MonoBehaviour
{
	public UILabel labelName;
	public UILabel labelStages;

	private readonly List<int> _stageIds = new List<int>();

	public static void Show(int itemType)
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Bag/ItemContextWindow");
		UIUtil.AttachToCamera(go);
		ItemContextWindow window = go.GetComponent<ItemContextWindow>();
		window.labelName.text = ItemDescTool.BuildName(itemType, 1, true);

		StringBuilder sb = new StringBuilder();
		foreach (StageInfo stage in BalanceManager.getStageTable().stageMap.Values)
		{
			if (stage.levels.Exists(level => level.reward.items.Exists(item => item.itemType == itemType)))
			{
				window._stageIds.Add(stage.stageId);
				sb.AppendLine(AdventureDescTool.buildStageName(stage.stageId));
			}
		}
		window.labelStages.text = sb.ToString();
	}

	void MarkStage()
	{
		WorldMapSceneParam param = SceneParam.Instance<WorldMapSceneParam>();
		param.ClearMarkedStages();
		param.MarkedStageIds.AddRange(_stageIds.FindAll(stageId => Session.Instance.teamInfo.canEnterLevel(stageId, 0)));
		Close();
		SceneLoader.Instance.Load(SceneType.WorldMap);
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
