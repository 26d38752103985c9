using UnityEngine;
using LitJson;
using Core;

/// <summary>
/// The Upgrade menu of the team info scene: the team's skills with their levels (a click on one
/// selects it), and the selected skill's name, level, description and what its next level costs in
/// gold and crystal. Upgrade raises it (UpgradeTeamSkill: skillType -> newGold, newCrystal,
/// newLevel) and shows the level-up popup. The skill selected first is TeamInfoSceneParam's.
/// </summary>
public class TeamSkillUpgradeWidget : MonoBehaviour
{
	public UIGrid grid;
	public GameObject itemPrefab;
	public UILabel labelName;
	public UILabel labelLevel;
	public UILabel labelDesc;
	public UILabel labelGold;
	public UILabel labelCrystal;
	public TeamSkillLevelUpPopup levelUpPopup;

	private TeamSkillType _selected = TeamSkillType.Managing;

	void OnEnable()
	{
		TeamInfoSceneParam param = SceneParam.Find<TeamInfoSceneParam>();
		if (param != null && param.InitialTeamSkillSelection != TeamSkillType.None)
		{
			_selected = param.InitialTeamSkillSelection;
		}
		Invalidate();
	}

	void Invalidate()
	{
		MonsterTeamScheme team = Session.Instance.teamInfo;
		TeamParameter param = BalanceManager.getTeamParameter();
		UnityHelper.DestroyAllChilds(grid.gameObject);
		foreach (TeamSkillInfo info in param.teamSkillMap.Values)
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, itemPrefab);
			obj.name = ((TeamSkillType)info.skillType).ToString();
			obj.GetComponent<UILabel>().text = string.Format("{0} LV.{1}", TeamDescTool.BuildSkillName((TeamSkillType)info.skillType), team.getTeamSkillLevel(info.skillType));
			UIUtil.BindButtonMessage(obj, gameObject, "Select");
		}
		grid.repositionNow = true;

		int level = team.getTeamSkillLevel((int)_selected);
		labelName.text = TeamDescTool.BuildSkillName(_selected);
		labelLevel.text = string.Format("LV.{0}", level);
		labelDesc.text = TeamDescTool.BuildSkillDesc(_selected, Value(_selected, level), Value(_selected, level + 1));
		labelGold.text = param.getTeamSkillUpgradeGold((int)_selected, level + 1).ToString();
		labelCrystal.text = param.getTeamSkillUpgradeCrystal((int)_selected, level + 1).ToString();
	}

	/// <summary>
	/// What the skill gives at a level: the monster or bag limit, or for a craft skill the level.
	/// </summary>
	static int Value(TeamSkillType type, int level)
	{
		switch (type)
		{
		case TeamSkillType.Managing:
			return BalanceManager.getTeamParameter().calcMaxNumMonsters(level);
		case TeamSkillType.Storage:
			return BalanceManager.getTeamParameter().calcMaxNumItems(level);
		}
		return level;
	}

	void Select(GameObject item)
	{
		_selected = (TeamSkillType)System.Enum.Parse(typeof(TeamSkillType), item.name);
		Invalidate();
	}

	void Upgrade()
	{
		TeamSkillType type = _selected;
		JsonData data = new JsonData();
		data["skillType"] = (int)type;
		GameClient.Instance.Send(RequestType.UpgradeTeamSkill, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			MonsterTeamScheme team = Session.Instance.teamInfo;
			team.gold = (int)response["newGold"];
			team.crystal = (int)response["newCrystal"];
			TeamSkillSchema skill = team.findSkill((int)type);
			skill.level = (int)response["newLevel"];
			InfoBar.Refresh();
			Invalidate();
			levelUpPopup.Show(skill);
			return true;
		});
	}
}
