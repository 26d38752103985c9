/*
 * Carries the main monster and the mode into material selection, and carries the chosen materials
 * back out.
 */
using System.Collections.Generic;

using Core;

public class MercSelectSceneParam: SceneParam
{
	public enum SelectType {
		Strengthen,
		Evolution,
		Transcend,
	}	
	
	public MonsterInfo mainMonster;
	public SelectType selectType = SelectType.Evolution;
	public List<MonsterInfo> selection = new List<MonsterInfo>();
}
