using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using Core;

/// <summary>
/// The monster list of the monster list, pub and training screens, and the per-monster record list
/// of the battle report: one row a monster under the grid, a page at a time. A row's button sends
/// OnRowClick with the row, which selects it. Filter keeps the monsters it checks; ExFilter leaves
/// out those it returns true for.
/// </summary>
public class MonsterTable : MonoBehaviour
{
	public UIGrid grid;
	public GameObject rowPrefab;
	public int rowsPerPage = 10;

	public MonsterTableChangeDelegate OnSelected;
	public MonsterTableChangeDelegate OnSorted;
	public MonsterTableFilter Filter;
	public Func<MonsterInfo, bool> ExFilter;

	private readonly List<MonsterInfo> _monsters = new List<MonsterInfo>();
	private readonly Dictionary<string, string> _recordTexts = new Dictionary<string, string>();
	private string _sortProperty = string.Empty;
	private int _sortOrder = -1;
	private int _selectedIndex = -1;
	private int _page = 0;

	public string CurrentSortProperty { get { return _sortProperty; } }
	public int CurrentSortOrder { get { return _sortOrder; } }
	public int SelectedIndex { get { return _selectedIndex; } }

	public void Init()
	{
		_monsters.Clear();
		_recordTexts.Clear();
		_selectedIndex = -1;
		_page = 0;
		Refresh();
	}

	/// <summary>
	/// The team's monsters that pass the filters.
	/// </summary>
	public void Load()
	{
		Init();
		foreach (MonsterInfo info in Session.Instance.teamInfo.monsters)
		{
			if ((Filter == null || Filter.Check(info)) && (ExFilter == null || !ExFilter(info)))
				_monsters.Add(info);
		}
		Refresh();
	}

	/// <summary>
	/// The monsters of one team of the battle, with what each did.
	/// </summary>
	public void LoadBattleHistory(int teamFlag, HistoryInfo history)
	{
		Init();
		BattleReportSceneParams param = SceneParam.Instance<BattleReportSceneParams>();
		foreach (PersonalRecordInfo person in history.personalRecords)
		{
			MonsterInfo info = param.findMonsterInfo(person.monsterUid);
			if (person.teamFlag != teamFlag || info == null)
				continue;
			_monsters.Add(info);
			_recordTexts[info._id] = string.Format("{0} {1} {2}", person.record.kill, person.record.damage, person.record.score);
		}
		Refresh();
	}

	/// <summary>
	/// Sorts by the MonsterInfo member of that name, the other way round when it is the current one;
	/// an empty name sorts by grade, then level, highest first.
	/// </summary>
	public void Sort(string property)
	{
		SortByOrder(property, property == _sortProperty ? -_sortOrder : -1);
	}

	public void SortByOrder(string property, int order)
	{
		MonsterInfo selected = GetSelectedMonsterInfo();
		_sortProperty = property ?? string.Empty;
		_sortOrder = order < 0 ? -1 : 1;
		_monsters.Sort((a, b) => _sortOrder * Compare(a, b));
		_selectedIndex = selected != null ? _monsters.IndexOf(selected) : -1;
		Refresh();
		if (OnSorted != null)
			OnSorted();
	}

	public void Resort()
	{
		SortByOrder(_sortProperty, _sortOrder);
	}

	private int Compare(MonsterInfo a, MonsterInfo b)
	{
		if (_sortProperty.Length == 0)
			return a.grade != b.grade ? a.grade.CompareTo(b.grade) : a.level.CompareTo(b.level);
		MemberInfo[] members = typeof(MonsterInfo).GetMember(_sortProperty, BindingFlags.Public | BindingFlags.Instance);
		if (members.Length == 0)
			return 0;
		PropertyInfo property = members[0] as PropertyInfo;
		FieldInfo field = members[0] as FieldInfo;
		object x = property != null ? property.GetValue(a, null) : field != null ? field.GetValue(a) : null;
		object y = property != null ? property.GetValue(b, null) : field != null ? field.GetValue(b) : null;
		return Comparer<object>.Default.Compare(x, y);
	}

	public void SelectMonster(MonsterInfo info)
	{
		int index = _monsters.FindIndex(m => m._id == info._id);
		if (index < 0)
		{
			MovePage(0, true);
			return;
		}
		MovePage(index / rowsPerPage, false);
		Select(index);
	}

	public bool IsSelected()
	{
		return _selectedIndex >= 0 && _selectedIndex < _monsters.Count;
	}

	public MonsterInfo GetSelectedMonsterInfo()
	{
		return IsSelected() ? _monsters[_selectedIndex] : null;
	}

	public string GetSelectedMonsterUid()
	{
		return IsSelected() ? _monsters[_selectedIndex]._id : null;
	}

	/// <summary>
	/// Takes the row out of the list (a sold monster); nothing is selected after.
	/// </summary>
	public void DestroyItem(int index)
	{
		if (index < 0 || index >= _monsters.Count)
			return;
		_monsters.RemoveAt(index);
		_selectedIndex = -1;
		if (_page > 0 && _page * rowsPerPage >= _monsters.Count)
			_page--;
		Refresh();
	}

	/// <summary>
	/// Shows the page; clearSelection also drops the selection.
	/// </summary>
	public void MovePage(int page, bool clearSelection)
	{
		_page = Mathf.Clamp(page, 0, Mathf.Max(0, (_monsters.Count - 1) / rowsPerPage));
		if (clearSelection)
			_selectedIndex = -1;
		Refresh();
	}

	void OnRowClick(GameObject row)
	{
		int index;
		if (int.TryParse(row.name.Substring("Row".Length), out index))
			Select(_page * rowsPerPage + index);
	}

	private void Select(int index)
	{
		if (index < 0 || index >= _monsters.Count)
			return;
		_selectedIndex = index;
		Refresh();
		if (OnSelected != null)
			OnSelected();
	}

	// One row a monster of the page, named Row0, Row1, ...; the selected one is marked with '>'.
	private void Refresh()
	{
		Transform parent = grid != null ? grid.transform : transform;
		for (int i = parent.childCount - 1; i >= 0; i--)
			Destroy(parent.GetChild(i).gameObject);
		for (int i = _page * rowsPerPage; i < Mathf.Min(_monsters.Count, (_page + 1) * rowsPerPage); i++)
		{
			GameObject row = NGUITools.AddChild(parent.gameObject, rowPrefab);
			row.name = "Row" + (i - _page * rowsPerPage);
			UIButtonMessage button = row.GetComponent<UIButtonMessage>() ?? row.AddComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnRowClick";
			UILabel label = row.GetComponent<UILabel>() ?? row.AddComponent<UILabel>();
			string record;
			label.text = (i == _selectedIndex ? "> " : "") + MonsterDescTool.BuildNameWithLevel(_monsters[i])
				+ (_recordTexts.TryGetValue(_monsters[i]._id, out record) ? " " + record : "");
		}
		if (grid != null)
			grid.Reposition();
	}
}
