/*
 * Holds one chat message. Create turns a server JSON object into a ChatLog, and BuildMsg formats
 * it for display with bracketed color tags chosen by type and by whether IsMyMsg finds the current
 * team as sender. ChatClient stores these and drops any whose BuildMsg text is empty.
 */
using System;
using System.Text;
using LitJson;

[Serializable]
public class ChatLog
{
	public ChatType Type;
	public DateTime TimeStamp;
	public string Sender;
	public string Msg;
	public string Target;
	/// <summary>
	/// Raw JSON kept for fields read only while formatting, such as curUser on enter replies.
	/// </summary>
	private JsonData _data;

	public static ChatLog Create(JsonData json)
	{
		// Any failure, such as a missing type or a name that is no ChatType, yields null instead
		// of an exception; type names match ignoring case.
		try
		{
			ChatLog chatLog = new ChatLog
			{
				TimeStamp = DateTime.Now,
				_data = json,
				Type = (ChatType)((int)Enum.Parse(typeof(ChatType), (string)json["type"], true)),
				Msg = json.OptString("msg", string.Empty),
				Sender = json.OptString("sender", string.Empty),
				Target = json.OptString("target", string.Empty)
			};
			// A server time, when present, replaces the local receive time.
			if (json.Contains("time"))
			{
				long time = (long)json["time"];
				chatLog.TimeStamp = TimeUtil.ConvertToDateTime(time);
			}
			return chatLog;
		}
		catch
		{
		}
		return null;
	}

	public string BuildMsg(bool showTimeStamp = true, bool colored = true)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (showTimeStamp)
		{
			// Example: March 5 at 9:07 gives "[3-5 09:07] "; month and day are not padded.
			stringBuilder.AppendFormat("[{0}-{1} {2}:{3}] ", new object[]
			{
				this.TimeStamp.Month,
				this.TimeStamp.Day,
				this.TimeStamp.Hour.ToString("00"),
				this.TimeStamp.Minute.ToString("00")
			});
		}
		try
		{
			switch (this.Type)
			{
			case ChatType.ChatToPublic:
			{
				string color = "[FFFFFF]";
				if (this.IsMyMsg())
				{
					color = "[6ad0ff]";
				}
				stringBuilder.AppendFormat("{0}{1} : {2}[-]", color, this.Sender, this.Msg);
				break;
			}
			case ChatType.ChatToGuild:
			{
				string color = "[ae00ff]";
				if (this.IsMyMsg())
				{
					color = "[9c70ff]";
				}
				stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.1"), color, this.Sender, this.Msg);
				break;
			}
			case ChatType.Brag:
				stringBuilder.Append(this.Msg);
				break;
			case ChatType.EnterUser:
			{
				// Another user's entry builds an empty string, which callers treat as nothing to
				// show.
				if (this.IsMyMsg())
				{
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.2"), this.Msg);
					// A missing count field throws, and the catch below then returns an empty
					// string.
					int curUser = (int)this._data["curUser"];
					int maxUser = (int)this._data["maxUser"];
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.3"), curUser);
				}
				else
				{
					return string.Empty;
				}
				break;
			}
			case ChatType.EnterGuildChannel:
			{
				if (this.IsMyMsg())
				{
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.4"), this.Msg);
					int curUser = (int)this._data["curUser"];
					int maxUser = (int)this._data["maxUser"];
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.3"), curUser);
				}
				else
				{
					return string.Empty;
				}
				break;
			}
			case ChatType.System:
				stringBuilder.Append("[FFFF00]");
				stringBuilder.Append("<SYSTEM>");
				stringBuilder.Append("[-]");
				stringBuilder.Append("[FFFFFF] : ");
				stringBuilder.Append(this.Msg);
				stringBuilder.Append("[-]");
				break;
			case ChatType.Ban:
				stringBuilder.Append("[FFFF00]");
				stringBuilder.Append("<SYSTEM>");
				stringBuilder.Append("[-]");
				stringBuilder.Append("[FFFFFF] : ");
				stringBuilder.Append(Localizer.LT("code.chatlog.cs.9"));
				stringBuilder.Append("[-]");
				break;
			case ChatType.Unban:
				stringBuilder.Append("[FFFF00]");
				stringBuilder.Append("<SYSTEM>");
				stringBuilder.Append("[-]");
				stringBuilder.Append("[FFFFFF] : ");
				stringBuilder.Append(Localizer.LT("code.chatlog.cs.8"));
				stringBuilder.Append("[-]");
				break;
			case ChatType.Error:
				stringBuilder.Append("[FFFF00]");
				stringBuilder.Append(StringResourceManager.localize(this.Msg, false));
				stringBuilder.Append("[-]");
				break;
			case ChatType.Notice:
				// ChatClient asks for the uncolored form when it shows a notice as a popup.
				if (colored)
				{
					stringBuilder.Append("[FF00B4]");
				}
				stringBuilder.Append(this.Msg);
				if (colored)
				{
					stringBuilder.Append("[-]");
				}
				break;
			case ChatType.GetUserCount:
				stringBuilder.Append(this.Msg);
				break;
			case ChatType.Whisper:
			{
				string color = "[FFFFFF]";
				if (this.IsMyMsg())
				{
					color = "[6ad0ff]";
				}
				// Our own whisper names its target; a received one names its sender.
				if (this.IsMyMsg())
				{
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.6"), color, this.Target, this.Msg);
				}
				else
				{
					stringBuilder.AppendFormat(Localizer.LT("code.chatlog.cs.7"), color, this.Sender, this.Msg);
				}
				break;
			}
			// Types with no case here, such as LeaveGuildChannel, build no text.
			default:
				return string.Empty;
			}
			return stringBuilder.ToString();
		}
		catch
		{
		}
		return string.Empty;
	}

	public bool IsMyMsg()
	{
		// Plain string equality, so any message whose sender equals the current team name counts
		// as ours.
		return Session.Instance.TeamName == this.Sender;
	}
}
