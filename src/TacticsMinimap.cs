/*
 * Draws a 14-by-7 battle minimap; Awake colors columns 0 to 6 with myColor and 7 to 13 with
 * enemyColor, and enemy positions are mirrored into the right half. Awake indexes the prebuilt
 * cell icons by the "x,y" in their names and gives each one hidden arrow and taunt children.
 * Invalidate collects the living members of both teams, gets a source-to-target map from
 * Sandbox.getTargetingInfo and shows icons for occupied cells. It then draws a colored line with
 * an arrow from each source to its target, bending the line around an occupied cell that
 * HasBlocked finds on the straight path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Core;

public class TacticsMinimap : MonoBehaviour {
	private const int SizeX = 14;
	private const int HalfX = 7;
	private const int SizeY = 7;

	public GameObject anchor;
	public GameObject arrowPrefab;
	public GameObject tauntPrefab;

	public float lineWidth;
	public float arrowScale;
	public float startDistance;
	public float endDistance;

	public float tauntScale;
	public Vector2 tauntOffset;

	public Color myColor;
	public Color enemyColor;

	public Color[] priorityColors = new Color[5];

	/// <summary>
	/// Row-major grids shared by GetIcon, OccupyPos and IsOccupied: cell (x, y) sits at index y *
	/// 14 + x, so (3, 2) is index 31.
	/// </summary>
	GameObject[] icons = new GameObject[SizeX * SizeY];
	bool[] occupationMap = new bool[SizeX * SizeY];
	List<GameObject> unusedIcons = new List<GameObject>();
	List<GameObject> usedIcons = new List<GameObject>();

	// https://www.opentk.com/doc/chapter/2/vectors/bezier#ControlPointsFormula
	public static Vector2 QuadBezier(Vector2 p0, Vector2 p1, Vector2 p2, float t)
	{
		return new Vector2() {
			x = (1 - t) * (1 - t) * p0.x + 2 * (1 - t) * t * p1.x + t * t * p2.x,
			y = (1 - t) * (1 - t) * p0.y + 2 * (1 - t) * t * p1.y + t * t * p2.y,
		};
	}

	GameObject GetIcon(int x, int y) {
		int index = y * SizeX + x;
		if(index < 0 || index >= SizeX * SizeY) {
			return null;
		}
		return icons[index];
	}

	void ClearOccupationMap() {
		for(var i = 0; i < SizeX * SizeY; i++) {
			occupationMap[i] = false;
		}
	}

	void OccupyPos(int x, int y) {
		occupationMap[y * SizeX + x] = true;
	}

	bool IsOccupied(int x, int y) {
		return occupationMap[y * SizeX + x];
	}

	/// <summary>
	/// Walks from cell a to cell b in quarter-cell steps, where step is 0.25 / length in the Lerp
	/// parameter. It rounds each sample to a cell and skips both end cells. At the first occupied
	/// cell it returns true with c at that point. The side is 1 when the cell's offset has a
	/// negative dot product with the perpendicular (normal.y, -normal.x), -1 when positive and 0
	/// when it lies on the line. For example, with a = (0,0) and b = (4,0) the step is 0.0625 and c
	/// = 0.25 samples (1,0); if (1,0) is occupied, dir is 0.
	/// </summary>
	bool HasBlocked(int ax, int ay, int bx, int by, out float outc, out int outdir) {
		var origin = new Vector2(ax, ay);
		var goal = new Vector2(bx, by);

		var diff = goal - origin;
		float len = diff.magnitude;
		float step = 0.25f / len;

		float c = 0;
		while(c < 1.0f) {
			c += step;

			var vec = Vector2.Lerp(origin, goal, c);
			int x = Mathf.RoundToInt(vec.x);
			int y = Mathf.RoundToInt(vec.y);

			if(ax == x && ay == y ||
					bx == x && by == y) {
				continue;
			}

			if(IsOccupied(x, y)) {
				var p = new Vector2(x, y) - origin;
				var normal = (goal - origin).normalized;
				Vector2 binormal = new Vector2(normal.y, -normal.x).normalized;
				var dot = Vector2.Dot(binormal, p);
				if(dot < 0) {
					outdir = 1;
				}
				else if(dot > 0) {
					outdir = -1;
				}
				else {
					outdir = 0;
				}

				outc = c;
				return true;
			}
		}

		outc = 0;
		outdir = 0;
		return false;
	}

	/// <summary>
	/// Children are named "x,y" with one-based numbers. x becomes x - 1 and y becomes 7 - y, so
	/// "1,7" lands at (0,0), index 0, and "14,1" lands at (13,6), index 97. int.Parse accepts the
	/// leading zeros.
	/// </summary>
	void Awake()
	{
		for (var i = 0; i < anchor.transform.childCount; i++)
		{
			var icon = anchor.transform.GetChild(i);

			var parts = icon.name.Split(',');
			var maybeLeadingZeroX = parts[0];
			var maybeLeadingZeroY = parts[1];

			var numberX = int.Parse(maybeLeadingZeroX) - 1;
			var numberY = 7 - int.Parse(maybeLeadingZeroY);

			icons[numberY * SizeX + numberX] = icon.gameObject;
			icon.GetComponentInChildren<UISprite>().color = numberX >= 7 ? enemyColor : this.myColor;

			var child = NGUITools.AddChild(icon.gameObject, arrowPrefab);
			child.name = "arrow";
			child.SetActive(false);

			var taunt = NGUITools.AddChild(icon.gameObject, tauntPrefab);
			taunt.name = "taunt";
			taunt.SetActive(false);
		}
	}

	public void Invalidate()
	{
		var battleParam = SceneParam.Find<BattleSceneParam>();

		// switch hack
		// 중간에 죽은 놈들이 있을수도 있기 때문에 임시 단위로 분류한 후 데이터를 구축합니다.
		MonsterTeamInfo myMonsterTeamInfo = new MonsterTeamInfo();
		myMonsterTeamInfo.tactics = new TeamTacticsInfo();
		foreach (MonsterTacticsInfo personalInfo in TacticsScene.Instance.formationGrid.teamTacticsInfo.personal) {
			MonsterInfo monsterInfo = Session.Instance.teamInfo.findMonster(personalInfo.monsterUid);
			if (monsterInfo == null)continue;
			if (BattleSceneParam.isDead(monsterInfo._id))continue;
			myMonsterTeamInfo.tactics.personal.Add(personalInfo);
			myMonsterTeamInfo.monsters.Add(Session.Instance.teamInfo.findMonster(personalInfo.monsterUid));
		}
		// Helper monsters join the player's temporary team, so their targeting is computed along
		// with it.
		foreach (MonsterHelperInfo helperInfo in battleParam.monsterHelperList) {
			MonsterInfo monsterInfo = helperInfo.MonsterInfo;
			if (monsterInfo == null)continue;
			if (BattleSceneParam.isDead(monsterInfo._id)) continue;
			myMonsterTeamInfo.tactics.personal.Add(helperInfo.Tactics);
			myMonsterTeamInfo.monsters.Add(helperInfo.MonsterInfo);
		}

		var enemyTeamInfo = TacticsScene.Instance.formationGrid.EnemyTeam;
		MonsterTeamInfo enemyMonsterTeamInfo = new MonsterTeamInfo();
		enemyMonsterTeamInfo.tactics = new TeamTacticsInfo();

		if (enemyTeamInfo != null) {
			foreach (MonsterTacticsInfo personalInfo in enemyTeamInfo.tactics.personal) {
				MonsterInfo monsterInfo = enemyTeamInfo.findMonster(personalInfo.monsterUid);
				if (monsterInfo == null)continue;
				if (BattleSceneParam.isDead(monsterInfo._id))continue;
				enemyMonsterTeamInfo.tactics.personal.Add(personalInfo);
				enemyMonsterTeamInfo.monsters.Add(enemyTeamInfo.findMonster(personalInfo.monsterUid));
			}
		}

		// The drawing loop reads keys as source monster ids and values as their target ids; a null
		// map draws no lines.
		Dictionary<string, string> targetInfo = Sandbox.getTargetingInfo(
			(int)battleParam.battleType,
			battleParam.seed,
			40,
			16,
			SizeY,
			myMonsterTeamInfo,
			enemyMonsterTeamInfo);

		// Every icon starts unused; cells found below move to usedIcons, and whatever remains is
		// hidden afterwards.
		unusedIcons.Clear();
		usedIcons.Clear();
        foreach (var icon in icons) {
            unusedIcons.Add(icon);
        }
		var tauntableIcons = new List<GameObject>();

		ClearOccupationMap();

		var idToIcon = new Dictionary<string, GameObject>();
		var cells = TacticsScene.Instance.formationGrid.CombatantList.Cells;
		foreach (Cell cell in cells) {
			if(cell.Icon == null) {
				continue;
			}
			
			var icon = GetIcon(cell.X, cell.Y);
			if(icon == null)
			{
				continue;
			}
			// Dead combatants get neither an icon nor an occupied cell, so lines can pass straight
			// over their places.
			if (BattleSceneParam.isDead(cell.Icon.monsterInfo._id)) {
				continue;
			}
			OccupyPos(cell.X, cell.Y);
			usedIcons.Add(icon);
			unusedIcons.Remove(icon);
			idToIcon.Add(cell.Icon.monsterInfo._id, icon);
		}

		var idToEnemyIcon = new Dictionary<string, GameObject>();
		if (enemyTeamInfo != null) {
            var enemyTeamTactics = enemyTeamInfo.tactics;
			foreach (MonsterTacticsInfo info in enemyTeamTactics.personal) {
				// Enemy columns are mirrored: posx 0 maps to column 13, and posx 6 maps to column
				// 7.
				var icon = GetIcon(SizeX - info.posx - 1, info.posy);
				if(icon == null) {
					continue;
				}
				if(BattleSceneParam.isDead(info.monsterUid)) {
					continue;
				}
				// The cell is marked occupied even when its id already has an icon, so it still
				// blocks straight lines.
				OccupyPos(SizeX - info.posx - 1, info.posy);
				if (!idToIcon.ContainsKey(info.monsterUid)) {
                    usedIcons.Add(icon);
                    unusedIcons.Remove(icon);
                    idToIcon.Add(info.monsterUid, icon);

					// 타운틀 아이콘 감지....그대여 체력을 아끼지 마오좌...좌
					if(enemyTeamInfo != null)
					{
						var enemyMonsterInfo = enemyTeamInfo.findMonster(info.monsterUid);
						var skillList = enemyMonsterInfo.getDefaultSkillList();
						foreach(var Skill in skillList) {
							var skillData = Core.BalanceManager.getSkillTable().getInfo(Skill.skillType);
							var markType = skillData.header.skillMarkType;
							// An icon gets a taunt marker when any of its default skills has a
							// mark type sharing a bit with this mask.
							var dfd = 512 | 3072;
		                    if ((markType & dfd) != 0)
							{
								tauntableIcons.Add(icon);
							}
						}
					}

                }
			}
		}

		// Lines and arrows are reset on every used icon so nothing from the previous Invalidate
		// remains; only sources with a target turn them back on below.
		foreach (var icon in usedIcons) {
			icon.SetActive(true);
			icon.GetComponent<LineRenderer>().enabled = false;
			icon.transform.FindChild("arrow").gameObject.SetActive(false);
			if(tauntableIcons.Contains(icon)) {
				var taunt = icon.transform.FindChild("taunt");
				taunt.gameObject.SetActive(true);
				taunt.localScale = new Vector3(this.tauntScale, this.tauntScale, this.tauntScale);
				taunt.localPosition = new Vector3(this.tauntOffset.x, this.tauntOffset.y, 0);
			}
			else {
				icon.transform.FindChild("taunt").gameObject.SetActive(false);
			}
		}
		foreach (var icon in unusedIcons) {
			icon.SetActive(false);
		}

		if (targetInfo != null) {
            foreach (string src in targetInfo.Keys) {
                GameObject srcObject = null;
                if (!idToIcon.TryGetValue(src, out srcObject)) continue;

                GameObject dstObject = null;
                if (!idToIcon.TryGetValue(targetInfo[src], out dstObject)) continue;

				var lineRenderer = srcObject.GetComponent<LineRenderer>();
				lineRenderer.enabled = true;
				lineRenderer.SetWidth(lineWidth, lineWidth);

				// The line color is priorityColors indexed by the source's attack priority step;
				// sources outside the player's temporary team stay white.
				var lineColor = Color.white;
				var srcTactics = myMonsterTeamInfo.tactics.find(src);
				if(srcTactics != null) {
					lineColor = priorityColors[srcTactics.attackPriorityStep];
				}
				lineRenderer.SetColors(lineColor, lineColor);

				var dstTactics = enemyMonsterTeamInfo.tactics.find(targetInfo[src]);

				var srcPos = srcObject.transform.position;
				var dstPos = dstObject.transform.position;
				var srcToDstDir = (dstPos - srcPos).normalized;
				var srcX = srcTactics.posx;
				var srcY = srcTactics.posy;
				// The target column is mirrored the same way as the enemy icons, so HasBlocked
				// works in minimap cells.
				var dstX = SizeX - dstTactics.posx - 1;
				var dstY = dstTactics.posy;

				float blockedC;
				int blockedDir;
				bool hasBlocked = HasBlocked(srcX, srcY, dstX, dstY, out blockedC, out blockedDir);

				if (!hasBlocked)
				{
					// Both ends are pulled in along the line by startDistance and endDistance, so
					// the line and arrow stop short of the icons.
					srcPos += srcToDstDir * startDistance;
					dstPos -= srcToDstDir * endDistance;

					lineRenderer.SetVertexCount(2);
					lineRenderer.SetPosition(0, srcPos);
					lineRenderer.SetPosition(1, dstPos);

					var arrow = srcObject.transform.FindChild("arrow");
					arrow.gameObject.SetActive(true);
					arrow.position = dstPos;
					// Vector3.Angle is unsigned (0 to 180), so the sign comes from whether the
					// target is higher. A target straight up gives 90, which is negated to -90,
					// and AngleAxis(-angle) then turns the arrow +90 about z.
					float angle = Vector3.Angle(Vector3.right, srcToDstDir);
					if(dstPos.y > srcPos.y) {
						angle = -angle;
					}
					var rot = Quaternion.AngleAxis(-angle, new Vector3(0, 0, 1));
					arrow.rotation = rot;
					arrow.localScale = new Vector3(arrowScale, arrowScale, arrowScale);
					arrow.GetComponent<UISprite>().color = lineColor;
				}
				else {
					// mp is taken at the blocked parameter along the world-space segment, and the
					// control point sits 0.1 units from it along the perpendicular.
					var mp = Vector3.Lerp(srcPos, dstPos, blockedC);
					var normal = Vector3.Cross(srcToDstDir, Vector3.forward);
					// The bend side follows HasBlocked's dir when it is nonzero. For a blocker
					// exactly on the line, the side flips when srcY < dstY, and on equal rows it
					// flips for even source columns, so curves from neighbouring columns bend
					// opposite ways.
					if(blockedDir != 0) {
						if(blockedDir < 0) {
							normal = -normal;
						}
					}
					else {
						if(srcY < dstY) {
							normal = -normal;
						}
						else if(srcY == dstY) {
							if(srcX % 2 == 0) {
								normal = -normal;
							}
						}
					}
					var cp = mp + normal * 0.1f;

					lineRenderer.SetVertexCount(16);
					var prevPos = srcPos;
					for(var i = 0; i < 16; i++) {
						float t = i / 15f;
						// The parameter is remapped from 0..1 to 2*startDistance .. 1 -
						// 2*endDistance to trim both ends; for example, 0.05 and 0.1 give t from
						// 0.1 to 0.8.
						t = Mathf.Lerp(startDistance * 2, 1 - endDistance * 2, t);
						var p = QuadBezier(srcPos, cp, dstPos, t);
						var vec = new Vector3(p.x, p.y, srcPos.z);
						lineRenderer.SetPosition(i, vec);

						// The last sample carries the arrow, aimed along the segment from sample
						// 14 to sample 15 with the same sign rule as the straight case.
						if(i == 15) {
							var arrow = srcObject.transform.FindChild("arrow");
						 	arrow.gameObject.SetActive(true);
						 	arrow.position = vec;
							float angle = Vector3.Angle(Vector3.right, (vec - prevPos).normalized);
							if(vec.y > prevPos.y) {
								angle = -angle;
							}
							var rot = Quaternion.AngleAxis(-angle, new Vector3(0, 0, 1));
							arrow.rotation = rot;
							arrow.localScale = new Vector3(arrowScale, arrowScale, arrowScale);
							arrow.GetComponent<UISprite>().color = lineColor;
						}
						prevPos = vec;
					}
				}
            }
		}
	}
}
