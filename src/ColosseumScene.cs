using UnityEngine;
using LitJson;
using Core;

/// <summary>
/// Loads the team's colosseum season from the server (GetColosseumInfo: - -> ColosseumStateInfo)
/// and shows the main panel for it; Refresh does it again after a change. BackToPrev leaves.
/// </summary>
public class ColosseumScene : MonoBehaviour
{
	private static ColosseumScene _instance;

	public ColosseumMainWidget mainWidget;

	public static ColosseumScene Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ColosseumScene)) as ColosseumScene;
			}
			return _instance;
		}
	}

	public ColosseumStateInfo Info { get; private set; }

	void Start()
	{
		Soundtrack.Resume(false);
		Refresh();
	}

	public void Refresh()
	{
		GameClient.Instance.Send(RequestType.GetColosseumInfo, null, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			Info = Serialize.deserializeFromJson<ColosseumStateInfo>(response);
			mainWidget.Show();
			return true;
		});
	}

	void BackToPrev()
	{
		SceneLoader.Instance.BackToPrev();
	}
}
