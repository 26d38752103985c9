/*
 * Shows a server's name and online state; null info shows a localized placeholder name and the
 * offline mark.
 */
using UnityEngine;

public class ServerWidget : MonoBehaviour
{
	public UILabel labelName;
	public GameObject markOnline;
	public GameObject markOffline;
	
	GameServerInfo _serverInfo;
	
	public GameServerInfo ServerInfo { get { return _serverInfo; } }
	
	public void Set(GameServerInfo info)
	{
		_serverInfo = info;
		
		if(_serverInfo != null)
		{
			labelName.text = _serverInfo.serverName;
		}
		else
		{
			labelName.text = Localizer.LT("code.serverwidget.cs.1");
		}
		
		// A server counts as online only when its status string is exactly "ok"; anything else,
		// including null info, shows the offline mark.
		if(_serverInfo != null && _serverInfo.status == "ok")
		{
			markOnline.SetActive(true);
			markOffline.SetActive(false);
		}
		else
		{
			markOnline.SetActive(false);
			markOffline.SetActive(true);
		}
	}
}
