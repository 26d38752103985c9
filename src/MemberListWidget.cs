/*
 * Lists the team's monsters that have no entry in the current tactics, twelve icons per page, so
 * they can be placed on the formation grid. load stores the team and tactics and rebuilds
 * everything. Invalidate either rebuilds from scratch or refreshes the current page and plays a
 * put animation on the last moved monster. Icons are recycled: MovePage parks every attached icon
 * under a pool root and pops pooled icons back for the members on the page. It takes new prefabs
 * from the global pool only when the local pool runs out, then hides whatever stays pooled.
 */
using UnityEngine;
using Core;
using System.Collections.Generic;

public class MemberListWidget : TacticsListWidgetBase
{
	public UIGrid List;
	public UILabel LabelPageNo;

	private const int MaxIconPerPage = 12;

	public int curPage { get; private set; }

	public int totalPage { get; private set; }

	MonsterTeamInfo _teamInfo = null;
	TeamTacticsInfo _tactics = null;

	GameObject _iconPoolRoot = null;
	List<FormationGridIcon> _iconPool = new List<FormationGridIcon>();

	public void load(MonsterTeamInfo teamScheme, TeamTacticsInfo tactics)
	{
		this._teamInfo = teamScheme;
		this._tactics = tactics;

		Invalidate(true);
	}

	/// <summary>
	/// With all set to true, every icon goes back to the global prefab pool before the page is
	/// rebuilt. Otherwise the page is rebuilt from the local icon pool, and the only extra work is
	/// the put animation.
	/// </summary>
	public override void Invalidate(bool all = false)
	{
		if (all == true)
		{
			Clear();

			totalPage = UIUtil.CalcTotalPage(getMembers().Count, MaxIconPerPage);

			MovePage(curPage);
		}
		else //- Refresh
		{
			totalPage = UIUtil.CalcTotalPage(getMembers().Count, MaxIconPerPage);

			MovePage(curPage);

			//- Animation 용
			foreach (FormationGridIcon icon in AttachedIcons)
			{
				if (TacticsScene.Instance.formationGrid.IsLastMovedMonster(icon.monsterInfo) == true)
				{
					icon.PlayPutAnimation();
				}
			}
		}
	}

	/// <summary>
	/// Stepping back from page 0 wraps to totalPage, and MoveNextPage wraps from past totalPage to
	/// 0, so page indexes run from 0 to totalPage inclusive.
	/// </summary>
	void MovePrevPage()
	{
		curPage--;

		if (curPage < 0)
		{
			curPage = totalPage;
		}

		MovePage(curPage);
	}

	void MoveNextPage()
	{
		curPage++;

		if (curPage > totalPage)
		{
			curPage = 0;
		}

		MovePage(curPage);
	}

	/// <summary>
	/// Example: with 20 members and pageNo 1, startIndex is 12 and endIndex 24 is cut to 20, so
	/// icons are made for members 12 to 19. The label then reads 2 over totalPage + 1.
	/// </summary>
	public void MovePage(int pageNo)
	{
		if (totalPage == 0)
		{
			pageNo = 0;
		}
		else
		{
			pageNo = Mathf.Clamp(pageNo, 0, totalPage);
		}

		// Pooling must come before CreateIcon so that the previous page's icons can be reused.
		// Pooled icons stay in AttachedIcons; only their parent changes.
		PoolAllIcons();

		curPage = pageNo;
		LabelPageNo.text = (curPage + 1) + "/" + (totalPage + 1);

		int startIndex = curPage * MaxIconPerPage;
		int endIndex = startIndex + MaxIconPerPage;

		List<MonsterInfo> members = getMembers();

		if (endIndex > members.Count)
		{
			endIndex = members.Count;
		}

		for (int index = startIndex; index < endIndex; ++index)
		{
			CreateIcon(members[index]);
		}

        HideRemainedIcons();

		List.repositionNow = true;
	}


	/// <summary>
	/// Reuses the most recently pooled icon when there is one. Otherwise it takes a prefab instance
	/// and attaches it, and OnAttachIcon then parents it under List.
	/// </summary>
	FormationGridIcon CreateIcon(MonsterInfo monsterInfo)
	{
        FormationGridIcon icon = PopPooledIcon();

        if (icon == null)
        {
            GameObject gridItem = GlobalPrefabPool.Instance.Get("FormationIcon_Prefab");

            //- Root의 Layout 속성에 의해 각 Icon들의 위치가 조정됨.
            icon = gridItem.GetComponent<FormationGridIcon>();
            icon.Init(monsterInfo);

            AttachIcon(icon);
        }
        else
        {
            icon.Init(monsterInfo);
        }

		return icon;
	}

	/// <summary>
	/// Skips monsters that have no race info, are flagged isOffering, or already have an entry in
	/// the tactics. The rest are split into original members, new members and others. Each group is
	/// sorted by the grid's current info type, and the groups are joined in that order.
	/// </summary>
	List<MonsterInfo> getMembers()
	{
		List<MonsterInfo> all = new List<MonsterInfo>();
		List<MonsterInfo> defaultMembers = new List<MonsterInfo>();
		List<MonsterInfo> guestMembers = new List<MonsterInfo>();

		//- 팀 몬스터  목록을 작성.
		if (_teamInfo != null)
		{
			foreach (MonsterInfo m in _teamInfo.monsters)
			{
				MonsterRaceInfo monsterRaceInfo = BalanceManager.getMonsterParameter().findRaceInfo(m.raceType);

				if (monsterRaceInfo == null || monsterRaceInfo.isOffering == true)
				{
					continue;
				}

				MonsterTacticsInfo monsterTacticsInfo = _tactics.find(m._id);

				if (monsterTacticsInfo == null)
				{
					if (TacticsScene.Instance.formationGrid.IsOriginalMember(m))
					{
						defaultMembers.Add(m);
					}
					else if (TacticsScene.Instance.formationGrid.IsNewMember(m))
					{
						guestMembers.Add(m);
					}
					else
					{
						all.Add(m);
					}
				}
			}
		}

		//- 정렬
        TacticsScene.Instance.formationGrid.SortMonsterListByCurrentInfoType(defaultMembers);
        TacticsScene.Instance.formationGrid.SortMonsterListByCurrentInfoType(guestMembers);
        TacticsScene.Instance.formationGrid.SortMonsterListByCurrentInfoType(all);

		//- 리스트에 표시될 순서를 맞춤.
		defaultMembers.AddRange(guestMembers);
		defaultMembers.AddRange(all);

		return defaultMembers;
	}

	/// <summary>
	/// Searches only children of List, which are the icons on the current page. It returns the
	/// first icon with the given role, the first icon of any role when role is None, or null.
	/// </summary>
	public FormationGridIcon findIconByRole(MonsterRoleType role)
	{
		foreach (Transform child in List.transform)
		{
			FormationGridIcon icon = child.GetComponent<FormationGridIcon>();

			if (icon == null)
			{
				continue;
			}

            if (role == MonsterRoleType.None)
            {
                return icon;
            }

            if ((int)icon.monsterInfo.roleType == (int)role)
            {
                return icon;
            }
		}

		return null;
	}

    /// <summary>
    /// Same search by battle type, where MaxCount matches any icon.
    /// </summary>
    public FormationGridIcon findIconByBattleType(MonsterBattleType battleType)
    {
        foreach (Transform child in List.transform)
        {
            FormationGridIcon icon = child.GetComponent<FormationGridIcon>();

            if (icon == null)
            {
                continue;
            }

            if (battleType == MonsterBattleType.MaxCount)
            {
                return icon;
            }

            if ((int)icon.monsterInfo.getBattleType() == (int)battleType)
            {
                return icon;
            }
        }

        return null;
    }

    /// <summary>
    /// Creates the pool root lazily as a child of this widget. The Contains check keeps an icon
    /// from being pooled twice.
    /// </summary>
    public void PoolAllIcons()
    {
        if (_iconPoolRoot == null)
        {
            _iconPoolRoot = new GameObject("IconPoolRoot");
            _iconPoolRoot.transform.parent = this.transform;
            _iconPoolRoot.transform.localPosition = Vector3.zero;
            _iconPoolRoot.transform.localScale = Vector3.one;
            _iconPoolRoot.SetActive(true);
        }

        foreach (var icon in AttachedIcons)
        {
            if (_iconPool.Contains(icon) == false)
            {
                _iconPool.Add(icon);
                icon.transform.parent = _iconPoolRoot.transform;
            }
        }
    }

    public void HideRemainedIcons()
    {
        foreach (var icon in _iconPool)
        {
            icon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the icon from the end of the pool, moves it back under List and resets its animation
    /// before activating it again.
    /// </summary>
    public FormationGridIcon PopPooledIcon()
    {
        if (_iconPool.Count == 0)
        {
            return null;
        }

        var icon = _iconPool[_iconPool.Count - 1];
        _iconPool.Remove(icon);

        icon.transform.parent = List.transform;
        icon.ResetAnimation();

        if (icon.gameObject.activeSelf == false)
        {
            icon.gameObject.SetActive(true);
        }
        
        return icon;
    }

	/// <summary>
	/// Copies AttachedIcons first because DetachIcon removes entries from that list during the
	/// loop. Each icon returns to the global prefab pool, and the local pool is emptied.
	/// </summary>
	public void Clear()
	{
		List<FormationGridIcon> clearBuf = new List<FormationGridIcon>(AttachedIcons);

		foreach (var icon in clearBuf)
		{
			DetachIcon(icon);

			GlobalPrefabPool.Instance.Pool(icon.gameObject);
		}

        _iconPool.Clear();
    }

	public void UpdateInfo(FormationInfoType type)
	{
        foreach (FormationGridIcon icon in AttachedIcons)
		{
			icon.UpdateInfo(type);
		}
	}

	/// <summary>
	/// Runs once for each newly attached icon and places it under List with unit scale at z -200.
	/// </summary>
	protected override void OnAttachIcon(FormationGridIcon icon, Cell cell)
	{
		//- Root의 Layout 속성에 의해 Root에 부모가 설정된 시점에 위치가 조정됨.
		icon.transform.parent = List.transform;
		icon.transform.localScale = Vector3.one;
		icon.transform.localPosition = new Vector3(0.0f, 0.0f, -200.0f);
		
		icon.ResetAnimation();

		//- 도우미일 경우 환경설정 전환시 File에서 데이터를 읽어 구성 시 테이터가 없을 수 있음. 
		if (icon.isHelper == false)
		{
			// Attaching a non-helper icon removes that monster's entry from the grid's tactics
			// info.
			TacticsScene.Instance.formationGrid.teamTacticsInfo.remove(icon.monsterInfo._id);
		}

		icon.InvalidateWaveInfos();
    }

    /// <summary>
    /// Also removes the icon from the local pool, so pooling never hands out a detached icon, and
    /// clears its parent.
    /// </summary>
    protected override void OnDetachIcon(FormationGridIcon icon)
    {
        _iconPool.Remove(icon);
        icon.transform.parent = null;
    }
}
