/*
 * Builds the server picker from ServerList.Instance.List: one prefab instance per server, plus a
 * separate prevServer widget showing the last used server or else the first one. Each widget sends
 * SelectServer when clicked and shares serverRoot as its radio root, so one checkbox is checked
 * across the list and prevServer. Login passes the selected server's name to LoginScene.
 */
using UnityEngine;

public class ServerListWidget : MonoBehaviour
{
	public GameObject serverWidgetPrefab;
	public Transform serverRoot;
	public UIGrid serverLIst;
	public ServerWidget prevServer;
	
	ServerWidget _selected;
	
	public void Init()
	{
		UnityHelper.DestroyAllChilds(serverLIst.gameObject);
		
		foreach(GameServerInfo info in ServerList.Instance.List)
		{
			GameObject obj = NGUITools.AddChild(serverLIst.gameObject, serverWidgetPrefab);
			ServerWidget widget = obj.GetComponent<ServerWidget>();
			
			SetupWidget(widget, info);
		}
		
		GameServerInfo prevSelectedInfo = ServerList.Instance.GetServerInfo(LocalSaveData.LastServerName);
		// If the saved server name is not found, the first listed server is used; with an empty
		// list the value stays null.
		if(prevSelectedInfo == null && ServerList.Instance.List.Count > 0)
		{
			prevSelectedInfo = ServerList.Instance.List[0];
		}
		// prevServer is set up even with null info, but it is checked and selected only when a
		// server was found, so Login then shows an error.
		SetupWidget(prevServer, prevSelectedInfo);
		if(prevSelectedInfo != null)
		{
			// Both the starting and the current checked state are set on prevServer.
			prevServer.GetComponent<UICheckbox>().startsChecked = true;
			prevServer.GetComponent<UICheckbox>().isChecked = true;
			_selected = prevServer;
		}
		else
		{
			_selected = null;
		}
		
		serverLIst.repositionNow = true;
	}
	
	void SetupWidget(ServerWidget widget, GameServerInfo serverInfo)
	{
		GameObject obj = widget.gameObject;
		widget.Set(serverInfo);
		
		UIButtonMessage msg = obj.AddComponent<UIButtonMessage>();
		msg.target = gameObject;
		msg.functionName = "SelectServer";
		
		UICheckbox checkbox = obj.GetComponent<UICheckbox>();
		checkbox.radioButtonRoot = serverRoot;
		
		// Every set-up widget, prevServer included, is scaled to 0.8.
		obj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
	}
	
	void SelectServer(GameObject obj)
	{
		ServerWidget widget = obj.GetComponent<ServerWidget>();
		_selected = widget;
	}
	
	void Login()
	{
		if(_selected == null)
		{
			NoticeWindow.Show(Localizer.LT("code.serverlistwidget.cs.1"), NoticeWindow.NoticeType.Error);
			return;
		}
		
		LoginScene.Instance.GuiSelectServer(_selected.ServerInfo.serverName);
	}
}
