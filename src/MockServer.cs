/*
 * Supplies a singleton component that holds a prepared ColosseumStateInfo with fixed sample
 * values. The component stamps it with the current server tick when it is constructed.
 */
using UnityEngine;
using LitJson;

public class MockServer : MonoBehaviour
{
	private static MockServer _mInstance;
	
	/// <summary>
	/// Returns the cached instance, or else one found in the scene, or else a new GameObject
	/// carrying this component.
	/// </summary>
	public static MockServer Instance {
		get {
			if (_mInstance != null) {
				return _mInstance;
			}
			
			_mInstance = FindObjectOfType (typeof(MockServer)) as MockServer;
			if (_mInstance != null) {
				return _mInstance;
			}
			
			GameObject go = new GameObject ("MockServer");
			_mInstance = go.AddComponent<MockServer> ();
			return _mInstance;
		}
	}

	public ColosseumStateInfo ColosseumInfo;
	
	private MockServer ()
	{
		ColosseumInfo = new ColosseumStateInfo();
		ColosseumInfo.needToJoin = true;
		ColosseumInfo.state = 2;
		ColosseumInfo.lastStateUpdateTime = TimeUtil.GetCurrentServerTick();
		ColosseumInfo.winCount = 50;
		ColosseumInfo.loseCount = 25;
		ColosseumInfo.score = 13123;
		ColosseumInfo.colosseumUid = "1";
		ColosseumInfo.colosseumType = 1;
	}
}
