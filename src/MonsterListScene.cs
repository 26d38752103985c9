/*
 * Shows the team's monster table and saves its sort and selection in MonsterListSceneParam.
 * OnPreLoad detaches the table callbacks, loads the table, reapplies the saved sort and selection,
 * and only then attaches the callbacks again. This way restoring the table does not write back
 * into the parameters.
 */
using UnityEngine;

using Core;

public class MonsterListScene : UnifiedSceneBase
{
	/// <summary>
	/// Searches with FindObjectOfType on every access; nothing is cached.
	/// </summary>
	public static MonsterListScene Instance
	{
		get
		{
			MonsterListScene scene = (MonsterListScene)FindObjectOfType(typeof(MonsterListScene));
			return scene;
		}
	}

	public override SceneType	SceneType { get { return global::SceneType.MonsterList; } }

    public MonsterTable monsterTable;
	private MonsterListSceneParam	param = null;

	protected override void	OnPreLoad()
    {
		this.param = SceneParam.Instance<MonsterListSceneParam>();
		
        monsterTable.OnSelected = null;
        monsterTable.OnSorted = null;
        
		monsterTable.Load();

		// iterate to last param
		if (!string.IsNullOrEmpty(this.param.sortedProperty))
		{
			// A saved sort property takes priority; otherwise the table is sorted with an empty
			// property.
			monsterTable.SortByOrder(this.param.sortedProperty, this.param.sortedOrder);
		}
		else
		{
			monsterTable.Sort(string.Empty);
		}

		if (this.param.selectedMonster != null)
		{
			monsterTable.SelectMonster(this.param.selectedMonster);
		}
		else
		{
			// With no saved selection, the table opens at page 0.
			monsterTable.MovePage(0, true);
		}
		
		monsterTable.OnSelected = new MonsterTableChangeDelegate(OnMonsterTableSelected);
		monsterTable.OnSorted = new MonsterTableChangeDelegate(OnMonsterTableSorted);
	}

	protected override void	OnPostLoad()
	{
		GameEventManager.Instance.CheckAndRun();
	}
	
	protected override	void	OnClose()
	{
	}

	private void	OnMonsterTableSelected()
	{
		this.param.selectedMonster = this.monsterTable.GetSelectedMonsterInfo();
	}

	private void	OnMonsterTableSorted()
	{
		this.param.sortedProperty = this.monsterTable.CurrentSortProperty;
		this.param.sortedOrder = this.monsterTable.CurrentSortOrder;
	}

	/// <summary>
	/// Creates fresh TeamInfo parameters that open the upgrade menu with the Managing team skill
	/// selected, then loads TeamInfo.
	/// </summary>
	private void	UpgradeManagingSkill()
	{
		TeamInfoSceneParam	param = SceneParam.NewInstance<TeamInfoSceneParam>();
		param.DefaultMenuType = TeamInfoScene.MenuType.Upgrade;
		param.InitialTeamSkillSelection = TeamSkillType.Managing;
		SceneLoader.Instance.Load(SceneType.TeamInfo);
	}
	
	public void	BackToPrev()
	{
		// Destroys the parameter object before going back, so the saved sort and selection are
		// dropped.
		Destroy(this.param.gameObject);
		SceneLoader.Instance.BackToPrev(SceneType.Unknown);
	}
}
