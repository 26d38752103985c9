using UnityEngine;

/// <summary>
/// The first screen of an account with no team (LoginScene.GuiEnterTeam comes here): asks for the
/// team's name, then goes back to the login, which now finds the new team to enter.
/// </summary>
public class IntroScene : MonoBehaviour
{
	// The starting member set that SelectStartMemberWidget offers.
	private const int StartTeamType = 1;

	public CreateTeamNameWidget createTeamNameWidget;

	void Start()
	{
		createTeamNameWidget.Show(StartTeamType, delegate(string teamName) {
			SceneLoader.Instance.Load(SceneType.Login);
		});
	}
}
