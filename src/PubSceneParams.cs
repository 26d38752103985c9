/// <summary>
/// The pub's open menu and its sell list's sorting and selection, kept across visits.
/// </summary>
public class PubSceneParams : SceneParam
{
	public PubMenuType menuType = PubMenuType.Recruit;
	public Core.MonsterInfo selectedMonster;
	public string sortedProperty;
	public int sortedOrder;
}
