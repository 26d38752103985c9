using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.GameRun;

namespace Game.Tests
{
	public class SocialJobTests
	{
		[Fact]
		public void AGiftMailConfirmedAddsWhatItHolds()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				// The day's login reward comes as a gift mail.
				Assert.True(run.TickUntil(() => GameRun.Active("DailyRewardWindow")), "no daily reward");
				run.Send("DailyRewardWindow", "Ok");
				// The wait lets the window close and the gift mail be listed.
				Assert.True(run.TickUntil(() => !GameRun.Active("DailyRewardWindow")), "the reward was not taken");

				run.Send("btnMail", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("mailItemPrefab(Clone)")), "no mail listed");
				// Single throws unless the gift is the only mail.
				MailSchema mail = Session.Instance.teamInfo.mailList.Single();
				Assert.Equal((int)MailType.Gift, mail.mailType);
				Assert.True(mail.gold > 0);
				int gold = Session.Instance.teamInfo.gold;

				run.Send("mailItemPrefab(Clone)", "Read");
				Assert.True(GameRun.Active("rewardGold(Clone)"), "the mail shows no gold");
				run.Send("MailWindow", "Accept");
				Assert.True(run.TickUntil(() => GameRun.Active("RewardWindow")), "no reward shown");
				Assert.Equal(gold + mail.gold, (int)Session.Instance.teamInfo.gold);
				Assert.Empty(Session.Instance.teamInfo.mailList);
				Assert.False(GameRun.Active("mailItemPrefab(Clone)"));
			}
		}

		[Fact]
		public void AMessageAndAFriendRequestReachTheOtherAccountsMail()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Villains");
				// The first account's platform user, kept to sign in as it again.
				string villains = PlayerPrefs.GetString(PlatformUser);
				Session.Instance.Logout();
				// Clearing the prefs drops the platform user, so the next entry makes a second
				// account.
				PlayerPrefs.DeleteAll();
				run.EnterCampWithNewTeam("Heroes");

				run.Send("btnMail", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("mailList")), "no mail box");
				run.Send("MailScene", "WriteMessage");
				run.Send("inputReceiver", "OnInput", "Villains");
				run.Send("inputMessage", "OnInput", "see you");
				run.Send("MessageWriteWindow", "Send");
				Assert.True(run.TickUntil(() => !GameRun.Active("MessageWriteWindow")), "the message was not sent");
				// The friend screen's request (no such screen in the client), as the server gets it.
				for (int i = 0; i < 2; i++)
					run.server.Game.Dispatch("RequestFriend", new JObject {
						["userId"] = Session.Instance.UserId, ["teamName"] = "Heroes", ["data"] = new JObject { ["teamName"] = "Villains" } });

				// The other account: its platform user signs in again.
				PlayerPrefs.SetString(PlatformUser, villains);
				Session.Instance.Logout();
				run.LoginToEntryScreen();
				run.Send("LoginScene", "GuiEnterTeam");
				Assert.True(run.TickUntil(() => SceneLoader.Instance.CurrentSceneType == SceneType.Camp), "no camp");
				Assert.Equal("Villains", Session.Instance.teamInfo._id);

				run.Send("btnMail", "OnClick");
				Assert.True(run.TickUntil(() => GameRun.Active("mailItemPrefab(Clone)")), "no mail listed");
				run.Send("mailItemPrefab(Clone)", "Read");
				Assert.True(ShowsText("see you"), "no message");
				run.Send("MessageReadWindow", "Confirm");

				// Reading removes the message, leaving only the two requests.
				Assert.True(run.TickUntil(() => Session.Instance.teamInfo.mailList.Count == 2), "the message stays");
				// The requests are listed under this tab.
				run.Send("MailScene", "SelectEtc");
				// A short wait so the list is redrawn before the first row is read.
				run.TickUntil(() => false, 0.1f);
				// A declined request makes no friend; the accepted one does.
				run.Send("mailItemPrefab(Clone)", "Read");
				Assert.True(run.TickUntil(() => MailAddFriendWindow.Instance != null), "no request window");
				run.Send("MailAddFriendWindow", "Reject");
				// A rejected request is removed from the mail.
				Assert.True(run.TickUntil(() => Session.Instance.teamInfo.mailList.Count == 1), "the request stays");
				Assert.Empty(Session.Instance.teamInfo.friendList);
				run.TickUntil(() => false, 0.1f);
				run.Send("mailItemPrefab(Clone)", "Read");
				Assert.True(run.TickUntil(() => MailAddFriendWindow.Instance != null && MailAddFriendWindow.Instance.friendItemWidget.labelName.text == "Heroes"), "the request shows no sender");
				run.Send("MailAddFriendWindow", "Accept");
				Assert.True(run.TickUntil(() => NoticeWindow.instance.IsActive), "no notice");
				Assert.Contains(Session.Instance.teamInfo.friendList, f => f.name == "Heroes");
				Assert.Empty(Session.Instance.teamInfo.mailList);
			}
		}

		const string PlatformUser = "BrivoRix.LocalUserId";

		[Fact]
		public void ChatReachesTheOtherUsersOfTheChannelAndTheWhisperedOne()
		{
			using (GameRun run = new GameRun())
			{
				run.EnterCampWithNewTeam("Heroes");
				// PublicChannelId is negative until a public channel is joined.
				Assert.True(run.TickUntil(() => ChatClient.Instance.IsConnected() && ChatClient.Instance.PublicChannelId >= 0), "no chat");
				using (ChatUser other = new ChatUser(run.server.ChatPort, "Villains"))
				{
					run.Send("ChatWidget", "ToggleChatWindow");
					Assert.True(run.TickUntil(() => ChatWindow.Instance != null), "no chat window");

					// An empty message is not sent; the next one reaches the channel.
					run.Send("ChatWindow", "SendChat");
					run.Send("InputChat", "OnInput", "hello all");
					run.Send("ChatWindow", "SendChat");
					Assert.True(run.TickUntil(() => other.Got("chatToPublic", "hello all")), "the message did not arrive");
					// The empty send produced no packet with an empty message.
					Assert.False(other.Got("chatToPublic", ""));

					// A packet in the chat protocol's shape, as another client would send it.
					other.Send("{\"type\":\"chatToPublic\",\"sender\":\"Villains\",\"msg\":\"hi heroes\"}");
					Assert.True(run.TickUntil(() => ChatClient.Instance.ChatLogs.Any(l => l.Sender == "Villains" && l.Msg == "hi heroes")), "no message from the other user");

					// A whisper goes to its target.
					run.Send("ChatWindow", "SelectWhisperTab");
					// As many backspaces as the field holds clear it before the name is typed.
					run.Send("InputTarget", "OnInput", new string('\b', ChatWindow.Instance.InputTarget.text.Length) + "Villains");
					run.Send("ChatWindow", "ChangeTarget");
					run.Send("InputChat", "OnInput", "psst");
					run.Send("ChatWindow", "SendChat");
					Assert.True(run.TickUntil(() => other.Got("whisper", "psst")), "the whisper did not arrive");
				}
			}
		}

		/// <summary>
		/// Another user of the chatting server, on a socket of its own: each packet a 4-byte length
		/// (the header included) and UTF-8 JSON.
		/// </summary>
		sealed class ChatUser : IDisposable
		{
			readonly System.Net.Sockets.TcpClient _socket;
			readonly NetworkStream _stream;
			/// <summary>
			/// Filled by the reader thread and read by the test thread, so it is a concurrent
			/// queue.
			/// </summary>
			readonly ConcurrentQueue<string> _received = new ConcurrentQueue<string>();

			public ChatUser(int port, string name)
			{
				_socket = new System.Net.Sockets.TcpClient("127.0.0.1", port);
				_stream = _socket.GetStream();
				// A background thread does not keep the test process alive.
				new Thread(Read) { IsBackground = true }.Start();
				// Each user authenticates first; the auth key is sent empty.
				Send("{\"type\":\"setAuth\",\"name\":\"" + name + "\",\"authKey\":\"\"}");
			}

			public void Send(string json)
			{
				byte[] body = Encoding.UTF8.GetBytes(json);
				// The length counts the 4 header bytes, so a 10-byte body is sent with 14.
				// BitConverter uses the machine's byte order.
				_stream.Write(BitConverter.GetBytes(body.Length + 4), 0, 4);
				_stream.Write(body, 0, body.Length);
			}

			public bool Got(string type, string msg)
			{
				// A substring match on the raw JSON; only the type is matched without regard to
				// case.
				return _received.Any(p => p.Contains("\"type\":\"" + type + "\"", StringComparison.OrdinalIgnoreCase) && p.Contains("\"msg\":\"" + msg + "\""));
			}

			void Read()
			{
				try
				{
					byte[] header = new byte[4];
					while (ReadFully(header))
					{
						// The body's length is the header's value less 4; a header of 14 reads 10
						// bytes.
						byte[] body = new byte[BitConverter.ToInt32(header, 0) - 4];
						if (!ReadFully(body)) return;
						_received.Enqueue(Encoding.UTF8.GetString(body));
					}
				}
				catch (Exception) { }
			}

			bool ReadFully(byte[] buffer)
			{
				for (int read = 0, n; read < buffer.Length; read += n)
					if ((n = _stream.Read(buffer, read, buffer.Length - read)) <= 0) return false;
				return true;
			}

			public void Dispose()
			{
				// Closing the socket ends the reader thread's blocking read.
				_socket.Close();
			}
		}
	}
}
