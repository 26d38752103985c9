using UnityEngine;
using LitJson;
using Core;

/// <summary>
/// The guild screen of the team's guild: loads the guild (GuildGetBasicInfo: guildName ->
/// guildInfo (GuildSchema), roleType (the team's GuildRoleType)). ChangeJoinOption opens the join
/// options window; BackToPrev leaves.
/// </summary>
public class GuildScene : MonoBehaviour
{
	private static GuildScene _instance;

	public static GuildScene Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GuildScene)) as GuildScene;
			}
			return _instance;
		}
	}

	public GuildSchema GuildInfo { get; private set; }

	public GuildRoleType GuildRoleType { get; private set; }

	void Start()
	{
		Refresh();
	}

	/// <summary>
	/// Loads the guild the team belongs to; a team without one has nothing to load.
	/// </summary>
	public void Refresh()
	{
		string guildName = Session.Instance.teamInfo.joinGuildName;
		if (string.IsNullOrEmpty(guildName))
		{
			return;
		}

		JsonData data = new JsonData();
		data["guildName"] = guildName;
		GameClient.Instance.Send(RequestType.GuildGetBasicInfo, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			GuildInfo = Serialize.deserializeFromJson<GuildSchema>(response["guildInfo"]);
			GuildRoleType = (GuildRoleType)(int)response["roleType"];
			return true;
		});
	}

	void ChangeJoinOption()
	{
		if (GuildInfo == null)
		{
			return;
		}
		ChangeGuildJoinOptionWindow window = ChangeGuildJoinOptionWindow.Show();
		window.onChangeGuildJoinOption = delegate(int joinType, int joinReqLevel) {};
	}

	void BackToPrev()
	{
		SceneLoader.Instance.BackToPrev();
	}
}
