/*
 * Lets a guild master change the guild's join type and required join level in a popup. Show loads
 * the prefab, attaches it to the UI camera and stores it as the static instance, and Start fills
 * the input and checkboxes from the scene's current guild info. Confirm sends the chosen values to
 * the server. Only on an OK reply does it write them back into the guild info, close the window
 * and invoke onChangeGuildJoinOption.
 */
using UnityEngine;
using Core;

public class ChangeGuildJoinOptionWindow : MonoBehaviour 
{
	public delegate void Delegate_OnChangeGuildJoinOption(int joinType, int joinReqLevel);
	
	private static ChangeGuildJoinOptionWindow instance;
	
	public Delegate_OnChangeGuildJoinOption onChangeGuildJoinOption;
	
	public UIInput inputReqJoinLevel;
	public UICheckbox joinOption_Public;
	public UICheckbox joinOption_Private;

	public static ChangeGuildJoinOptionWindow Instance
	{
		get
		{
			return instance;
		}
	}
	
	public static ChangeGuildJoinOptionWindow Show()
	{
		GameObject obj = ResourceManager.LoadByPath("Ui/_Prefab/_Guild/ChangeGuildJoinOptionWindow");
		ChangeGuildJoinOptionWindow component = obj.GetComponent<ChangeGuildJoinOptionWindow>();
		UIUtil.AttachToCamera(obj);				
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		component.ShowWindow();
		
		return component;
	}
	
	private void ShowWindow()
	{
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{	
		this.inputReqJoinLevel.text = GuildScene.Instance.GuildInfo.joinReqLevel.ToString();	
		
		if(GuildScene.Instance.GuildInfo.joinType == (int)GuildJoinType.Public)
			this.joinOption_Public.isChecked = true;
		else
			this.joinOption_Private.isChecked = true;
	}
	
	private void Confirm()
	{
		if(GuildScene.Instance.GuildRoleType != GuildRoleType.Master)
		{
			NoticeWindow.Show(Localizer.LT("code.changeguildjoinoptionwindow.cs.1"), NoticeWindow.NoticeType.Error);
			return;
		}
		
		// Stays Waiting when neither checkbox is checked.
		int joinType = (int)GuildJoinType.Waiting;
		
		if(this.joinOption_Public.isChecked)
			joinType = (int)GuildJoinType.Public;
		else if(this.joinOption_Private.isChecked)
			joinType = (int)GuildJoinType.Private;
		
		// When the input text is not a valid integer, the conversion throws, the empty catch runs
		// and this current level is sent unchanged.
		int joinReqLevel = GuildScene.Instance.GuildInfo.joinReqLevel;
		
		try
		{
			joinReqLevel = System.Convert.ToInt32(inputReqJoinLevel.text);
		}
		catch
		{
		}
		
		
		// The callback captures these local values, so the guild info is updated with exactly what
		// was sent.
		GameRequestCallback callback = delegate(ResponseType responseType, LitJson.JsonData response)
		{
			if(responseType == ResponseType.OK)
			{
                GuildScene.Instance.GuildInfo.joinType = joinType;
				GuildScene.Instance.GuildInfo.joinReqLevel = joinReqLevel;
				this.Close();
				
				this.onChangeGuildJoinOption(joinType, joinReqLevel);
			
				return true;
			}
			
			return false;
		};
		
		GameClient.Instance.ChangeJoinOption(joinType, joinReqLevel, callback);
	}
	
	/// <summary>
	/// Normalizes the typed level: text that does not parse becomes 1, and the result is clamped to
	/// 1..maxLevel. With a maxLevel of 60, an entry of 75 becomes 60 and an entry of 0 becomes 1.
	/// </summary>
	private void ChangeLevel()
	{
		int number = 1;
		
		string level = inputReqJoinLevel.text;
		
		try
		{
			if(int.TryParse(level, out number) == false)
				number = 1;
		}
		catch
		{
			number = 1;
		}
		
		number = Mathf.Clamp(number, 1, BalanceManager.getTeamParameter().maxLevel);
		
		inputReqJoinLevel.text = number.ToString();
	}
	
	
	public void Close()
	{
		// Clearing the static reference before destroying keeps Instance from returning a
		// destroyed window.
		instance = null;
		GameObject.Destroy(this.gameObject);		
	}
}
