using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Requests that pick their RequestType from their arguments; they go out through GameClient.
/// </summary>
public class APIRequest
{
	private static APIRequest _instance;
	public static APIRequest Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new APIRequest();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Trains the main monster with the cost monsters: strengthen, mix, or with neither flag
	/// evolution. useItemType names an item used with it, 0 for none.
	/// </summary>
	public void MonsterTraining(string monsterUid, List<string> costMonsterUids, bool strengthen, int useItemType, bool mix, GameRequestCallback callback)
	{
		JsonData data = GameClient.Obj();
		data["monsterUid"] = monsterUid;
		data["costMonsterUids"] = GameClient.Strings(costMonsterUids);
		data["useItemType"] = useItemType;
		RequestType type = strengthen ? RequestType.StrengthenMonster : (mix ? RequestType.MixMonster : RequestType.EvolutionMonster);
		GameClient.Instance.Send(type, data, callback);
	}
}
