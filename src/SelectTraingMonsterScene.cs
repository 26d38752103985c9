/*
 * Lets the player pick a monster from a table and hands it back to the training center. OnPreLoad
 * applies the filter from SelectTrainingMonsterSceneParams, restores the last sort and selection
 * from the list parameter object, then hooks callbacks that keep that object and the button state
 * current. Picking and backing out both clear the filter, destroy the list parameter object and
 * return to the previous scene; only picking records the monster in TrainingCenterSceneParams
 * under the current select type.
 */
using System;
using UnityEngine;
using LitJson;
using Core;

public class SelectTraingMonsterScene : UnifiedSceneBase 
{
	//リストハンドルUI
	public MonsterTable monsterTable;

	//決定ボタン（選択されてるときに表示）
	public GameObject buttonSelect;

	//未選択ボタン（未選択状態で表示）
	public GameObject buttonNoAction;

	#region プロパティ
	public override SceneType SceneType
	{ 
		get { return global::SceneType.SelectTrainingMonster; }
	}
	#endregion

	#region インスタンスの取得
	public static SelectTraingMonsterScene Instance
	{
		get 
		{
			// Not cached: every access searches the scene again.
			SelectTraingMonsterScene scene = (SelectTraingMonsterScene)FindObjectOfType(typeof(SelectTraingMonsterScene));
			return scene;
		}
	}
	#endregion

	#region UnifiedSceneBase実装
	private SelectTrainingMonsterType _selectType;
	private SelectTrainingMonsterSceneParam_MonsterList monsterListParam;
	
	protected override void OnPreLoad()
	{
		monsterListParam = SceneParam.Instance<SelectTrainingMonsterSceneParam_MonsterList>();
		SelectTrainingMonsterSceneParams sceneParams = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		_selectType = sceneParams.SelectType;

		// モンスターテーブルをセットアップ
		monsterTable.OnSelected = null;
		// Callbacks are cleared while the table is loaded, sorted and reselected, so nothing
		// raised during that restore writes back to the saved list parameters or changes the
		// buttons; they are attached again once the restore is done.
		monsterTable.OnSorted = null;

		monsterTable.Filter = sceneParams.Filter;
		if (_selectType == SelectTrainingMonsterType.StrengthenOfferingMonster || _selectType == SelectTrainingMonsterType.EvolutionOfferingMonster)
		{
			//お供は、ステータスが外部から変更される生産系は出せない
			monsterTable.ExFilter = delegate(MonsterInfo info)
			{
				MonsterRaceInfo raceInfo = BalanceManager.getMonsterParameter().findRaceInfo(info.raceType);
				// For the two offering select types, the extra filter returns true when the race
				// is unknown or is marked as an offering, and false otherwise.
				if (raceInfo == null || raceInfo.isOffering)
				{
					return true;
				}
				return false;
			};
		}
		else
		{
			monsterTable.ExFilter = null;
		}
		monsterTable.Load();
		
		// 直前のソート状態を再現
		if (!string.IsNullOrEmpty(monsterListParam.sortedProperty))
		{
			monsterTable.SortByOrder(monsterListParam.sortedProperty, monsterListParam.sortedOrder);
		}
		else
		{
			// With no saved sort property the table is sorted by an empty string, and with no
			// saved selection it moves to the first page.
			monsterTable.Sort(string.Empty);
		}
		
		// 直前に選択したモンスターを再選択
		if (monsterListParam.selectedMonster != null)
		{
			monsterTable.SelectMonster(monsterListParam.selectedMonster);
		}
		else
		{
			monsterTable.MovePage(0, true);
		}
		
		// コールバックを再度設定
		monsterTable.OnSelected = OnMonsterTableSelected;
		monsterTable.OnSorted = OnMonsterTableSorted;
		
		InvalidateButtonState();
	}
	
	protected override void OnPostLoad()
	{
	}
	
	protected override void OnClose()
	{
	}

	#endregion

	#region テーブルコールバック

	private void OnMonsterTableSelected()
	{
		monsterListParam.selectedMonster = monsterTable.GetSelectedMonsterInfo();
		InvalidateButtonState();
	}
		
	private void OnMonsterTableSorted()
	{
		monsterListParam.sortedProperty = monsterTable.CurrentSortProperty;
		monsterListParam.sortedOrder = monsterTable.CurrentSortOrder;
	}
	#endregion
 	#region 選択ボタンを押したときのコールバック
	private void SelectMonster()
	{
		Core.MonsterInfo info = monsterTable.GetSelectedMonsterInfo();
		if (info == null) { return; }
		
		// フィルタやステート情報は初期化
		SelectTrainingMonsterSceneParams sceneParams = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		sceneParams.Filter = null;

		// Destroying the list parameter object throws away the sort and selection it held.
		Destroy (monsterListParam.gameObject);
		
		// 前のシーンに戻る
		// 選択したモンスターをパラメータに追加
		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		if(_selectType == SelectTrainingMonsterType.StrengthenOfferingMonster || _selectType == SelectTrainingMonsterType.EvolutionOfferingMonster)
		{
			// For the offering types, UnselectAllMonsters runs before the new pick is added.
			param.UnselectAllMonsters();
		}
		param.SelectMonster(_selectType,info);
		// 戻る先の情報を特に知らずに元のSceneかえる。
		SceneLoader.Instance.BackToPrev();
	}
	
	public void BackToTrainingCenter()
	{
		// Setting the field to null after the destroy lets a second call skip it.
		if (monsterListParam != null)
		{
			Destroy (monsterListParam.gameObject);
			monsterListParam = null;
		}
		
		// フィルタやステート情報は初期化
		SelectTrainingMonsterSceneParams sceneParams = SceneParam.Instance<SelectTrainingMonsterSceneParams>();
		sceneParams.Filter = null;

		// 前のシーンに戻る
		TrainingCenterSceneParams param = SceneParam.Instance<TrainingCenterSceneParams>();
		// 戻る先の情報を特に知らずに元のSceneかえる。
		SceneLoader.Instance.BackToPrev();
	}
	#endregion
	
	#region ボタンの状態更新
	private void InvalidateButtonState()
	{
		if (monsterTable.IsSelected())
		{
			// buttonSelect and buttonNoAction are always left in opposite states.
			this.buttonSelect.SetActive(true);
			this.buttonNoAction.SetActive(false);
		}
		else
		{
			this.buttonSelect.SetActive(false);
			this.buttonNoAction.SetActive(true);
		}
	}
	#endregion
}
