/*
 * On Start, sets up an online session on the "Live" server under a team id ending in 0–999, then
 * opens chat.
 */
using UnityEngine;
using System;
public class MonitoringTool : MonoBehaviour
{
	private void Start()
	{
		var name = string.Format("옵저버 #{0}", UnityEngine.Random.Range(0, 1000));
		ChatClient.Instance.EnableChat = false;
		Session.CurrentServerName = "Live";
		Session.Instance.OfflineMode = false;
		Session.Instance.teamInfo = new MonsterTeamScheme();
		Session.Instance.teamInfo._id = name;
		
		ChatWindow.Show();
	}
}
