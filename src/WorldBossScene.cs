/*
 * Holds the latest world-boss state from the server in Info and chooses between the waiting widget
 * and the main widget. Start resumes the soundtrack and calls Refresh. Refresh swaps the widgets
 * only on the first response or when the state changes. Otherwise it just replaces Info, which the
 * widgets' timers re-read.
 */
using UnityEngine;
using LitJson;

public class WorldBossScene : MonoBehaviour {
	static WorldBossScene _instance;
	
	public WorldBossMainWidget mainWidget;
	public WorldBossWaitingStateWidget waitingStateWidget;
	
	public static WorldBossScene Instance {
		get {
			// The instance is looked up once and cached for later calls.
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(WorldBossScene)) as WorldBossScene;
			}
			
			return _instance;
		}
	}
	
	public WorldBossStateInfo Info {
		get;
		private set;
	}
	
	void Start() {
		Soundtrack.Resume(false);
		Refresh();
	}
	
	// 서버로 부터 정보를 불러와서 UI 에 설정
	// 모드가 변경되었을때에도 UI를 갱신한다.
	public void Refresh() {
		GameClient.Instance.GetWorldBossInfo(delegate(ResponseType responseType, JsonData response) {
			if(responseType == ResponseType.OK) {
				Debug.Log(response.ToJson());
				
				WorldBossStateInfo info = Serialize.deserializeFromJson<WorldBossStateInfo>(response);

				// init is true for the first response or a state change; only then are the widgets
				// switched.
				bool init = Info == null || Info.state != info.state;

				if(init) {
					Info = info;
					if(Info.state == WorldBossState.Waiting) {
						waitingStateWidget.Show();
						mainWidget.Hide();
					}
					else {
						mainWidget.Show();
						waitingStateWidget.Hide();
					}
				}
				else {
					// For the same state, Info is replaced without calling Show again, so the
					// running countdowns and the rank list are not restarted.
					Info = info;
				}
				
				return true;
			}
			else {
				return false;
			}
		});
	}
}
