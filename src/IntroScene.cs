using UnityEngine;

/// <summary>
/// The first screen of an account with no team (LoginScene.GuiEnterTeam comes here): the starting
/// members are chosen, then the team of that type is named, then back to the login, which now finds
/// the new team to enter.
/// </summary>
public class IntroScene : MonoBehaviour
{
	public SelectStartMemberWidget selectStartMemberWidget;
	public CreateTeamNameWidget createTeamNameWidget;

	void Start()
	{
		selectStartMemberWidget.Show(delegate(int type, Core.MonsterTeamInfo teamInfo) {
			createTeamNameWidget.Show(type, delegate(string teamName) {
				SceneLoader.Instance.Load(SceneType.Login);
			});
		});
	}
}
