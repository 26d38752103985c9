using UnityEngine;
using LitJson;

/// <summary>
/// Writes a message to another team. Send sends it (SendMessage: receiver, message -> {}) and
/// closes on success; Close closes.
/// </summary>
public class MessageWriteWindow : MonoBehaviour
{
	public UIInput inputReceiver;
	public UIInput inputMessage;

	public static void Show()
	{
		GameObject go = ResourceManager.LoadByPath("Ui/_Prefab/Mail/MessageWriteWindow");
		UIUtil.AttachToCamera(go);
	}

	void Send()
	{
		string receiver = inputReceiver.text.Trim();
		if (receiver.Length == 0 || inputMessage.text.Length == 0)
		{
			return;
		}

		JsonData data = new JsonData();
		data["receiver"] = receiver;
		data["message"] = inputMessage.text;
		GameClient.Instance.Send(RequestType.SendMessage, data, delegate(ResponseType responseType, JsonData response) {
			if (responseType != ResponseType.OK)
			{
				return false;
			}
			Close();
			return true;
		});
	}

	void Close()
	{
		Destroy(gameObject);
	}
}
