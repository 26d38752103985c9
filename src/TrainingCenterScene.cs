using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

/// <summary>
/// The training center: shows the menu TrainingCenterSceneParams names (strengthen, evolution,
/// remodel, transcend, or the blacksmith and skill-learn screens) for the main monster, the avatar
/// when none is picked. SelectMenu switches menus by name; BackToPrev leaves.
/// </summary>
public class TrainingCenterScene : MonoBehaviour
{
	private static TrainingCenterScene _instance;

	public static TrainingCenterScene Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TrainingCenterScene)) as TrainingCenterScene;
			}
			return _instance;
		}
	}

	public MonsterStrengthenWidget Strengthen;
	public MonsterEvolutionWidget Evolution;
	public MonsterRemodelWidget Remodel;
	public MonsterTranscendWidget Transcend;
	public BlackSmithScene BlackSmith;
	public SkillLearnScene SkillLearn;
	public BattlePowerUpWidget BattlePowerUpWidget;

	private mgMonsterTeamIterator _teamIterator;

	/// <summary>
	/// The team's monsters, standing on the main monster.
	/// </summary>
	public mgMonsterTeamIterator TeamIterator
	{
		get { return _teamIterator; }
	}

	void Start()
	{
		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		MonsterInfo main = param.GetSelectedMonster(SelectTrainingMonsterType.MainMonster);
		if (main == null)
		{
			main = Session.Instance.teamInfo.getAvatar();
			param.SelectMonster(SelectTrainingMonsterType.MainMonster, main);
		}
		_teamIterator = Session.Instance.teamInfo.getIterator();
		_teamIterator.Seek(main);

		BattlePowerUpWidget.gameObject.SetActive(false);
		ShowMenu(param.MenuType);

		// Back from MercSelect with offerings picked: the menu that asked for them trains with them.
		MercSelectSceneParam merc = SceneParam.Instance<MercSelectSceneParam>();
		if (merc.selection.Count > 0 && merc.mainMonster == main)
		{
			List<MonsterInfo> costs = merc.selection;
			merc.selection = new List<MonsterInfo>();
			if (merc.selectType == MercSelectSceneParam.SelectType.Strengthen) Strengthen.StartCoroutine(Strengthen.AutoStrengthen(costs));
			else if (merc.selectType == MercSelectSceneParam.SelectType.Evolution) Evolution.StartCoroutine(Evolution.AutoEvolution(costs));
			else Transcend.StartCoroutine(Transcend.AutoTranscend(costs));
		}
	}

	/// <summary>
	/// Turns the menu of that type on and the others off.
	/// </summary>
	public void ShowMenu(TrainingCenterMenuType type)
	{
		TrainingCenterMenuContextBase[] menus = { Strengthen, Evolution, Remodel, Transcend };
		for (int i = 0; i < menus.Length; i++)
		{
			menus[i].gameObject.SetActive(i == (int)type);
		}
		if (type < TrainingCenterMenuType.Reborn)
		{
			menus[(int)type].Invalidate();
		}
		ShowScene(BlackSmith, type == TrainingCenterMenuType.BlackSmith);
		ShowScene(SkillLearn, type == TrainingCenterMenuType.SkillLearn);
	}

	private static void ShowScene(UnifiedSceneBase scene, bool show)
	{
		if (show)
		{
			scene.Load();
		}
		else if (scene.gameObject.activeSelf)
		{
			scene.Close();
		}
	}

	/// <summary>
	/// Puts a training result over the center; the current menu shows the monster as it is now.
	/// </summary>
	public void ShowResult(MonsterTrainingResultWidgetBase result)
	{
		UIUtil.AttachToCamera(result.gameObject);
		result.Show();
		ShowMenu(SceneParam.Instance<TrainingCenterSceneParams>().MenuType);
	}

	/// <summary>
	/// A window that blocks input while a run of training requests goes on: the title, and the
	/// step message that buildStepMsg writes (called with step 0 of 0 here).
	/// </summary>
	public static GameObject CreateProgressWindow(string title, Action<GameObject, int, int> buildStepMsg)
	{
		GameObject go = ProgressWindow.ShowExclusive(string.Empty);
		WindowParts.AddLabel(go, "Label_Title", title);
		if (buildStepMsg != null)
		{
			buildStepMsg(go, 0, 0);
		}
		return go;
	}

	void SelectMenu(string menuName)
	{
		TrainingCenterMenuType type = (TrainingCenterMenuType)Enum.Parse(typeof(TrainingCenterMenuType), menuName);
		SceneParam.Instance<TrainingCenterSceneParams>().MenuType = type;
		ShowMenu(type);
	}

	void BackToPrev()
	{
		SceneLoader.Instance.BackToPrev();
	}
}
