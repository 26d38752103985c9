// Part of the game server stand-in (stubs/GameServer): the chatting server. It speaks what
// src/TcpClient.cs and src/ChatClient.cs send: each packet is a 4-byte length (machine byte order,
// as BitConverter writes it on both sides; the header included) and then UTF-8 JSON. A client
// names itself with setAuth and is put in a public channel; chatToPublic and brag go to the users
// of that channel, chatToGuild to those of its guild channel, whisper to the one user named.
// Answers carry "type" as a ChatType name, "sender", "msg", "target" and "time" (server ticks).
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public class ChatServer
	{
		public const int MaxUsersPerChannel = 100;
		public const int MaxChannelNo = 999;
		private const int MaxPacket = 2048;
		private const int MaxMsgLength = 300;

		private class User
		{
			public System.Net.Sockets.TcpClient socket;
			public NetworkStream stream;
			public string name;
			public int channel = -1;
			public string guild;
		}

		private readonly object _lock = new object();
		private readonly List<User> _users = new List<User>();
		private TcpListener _listener;
		private int _port;

		public ChatServer(int port)
		{
			_port = port;
		}

		public int Port { get { return _port; } }

		public void Start()
		{
			_listener = new TcpListener(IPAddress.Loopback, _port);
			_listener.Start();
			_port = ((IPEndPoint)_listener.LocalEndpoint).Port;
			Thread thread = new Thread(Accept) { IsBackground = true, Name = "chat accept" };
			thread.Start();
		}

		public void Stop()
		{
			try { _listener.Stop(); } catch (Exception) { }
			lock (_lock)
			{
				foreach (User user in _users)
				{
					try { user.socket.Close(); } catch (Exception) { }
				}
				_users.Clear();
			}
		}

		private void Accept()
		{
			while (true)
			{
				System.Net.Sockets.TcpClient socket;
				try
				{
					socket = _listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				User user = new User { socket = socket, stream = socket.GetStream() };
				lock (_lock)
				{
					_users.Add(user);
				}
				Thread thread = new Thread(() => Read(user)) { IsBackground = true, Name = "chat user" };
				thread.Start();
			}
		}

		private void Read(User user)
		{
			byte[] header = new byte[4];
			try
			{
				while (ReadFully(user.stream, header, 4))
				{
					int length = BitConverter.ToInt32(header, 0);
					if (length < 4 || length > 64 * 1024)
					{
						break;
					}
					byte[] body = new byte[length - 4];
					if (!ReadFully(user.stream, body, body.Length))
					{
						break;
					}
					JObject packet;
					try
					{
						packet = JObject.Parse(Encoding.UTF8.GetString(body));
					}
					catch (Exception)
					{
						continue;
					}
					lock (_lock)
					{
						Handle(user, packet);
					}
				}
			}
			catch (Exception)
			{
			}
			lock (_lock)
			{
				Leave(user);
				_users.Remove(user);
			}
			try { user.socket.Close(); } catch (Exception) { }
		}

		private static bool ReadFully(NetworkStream stream, byte[] buffer, int count)
		{
			int read = 0;
			while (read < count)
			{
				int n = stream.Read(buffer, read, count - read);
				if (n <= 0)
				{
					return false;
				}
				read += n;
			}
			return true;
		}

		private void Handle(User user, JObject packet)
		{
			string type = ((string)packet["type"] ?? string.Empty).ToLowerInvariant();
			string msg = (string)packet["msg"] ?? string.Empty;
			if (msg.Length > MaxMsgLength)
			{
				msg = msg.Substring(0, MaxMsgLength);
			}
			if (type == "setauth")
			{
				string name = (string)packet["name"] ?? string.Empty;
				if (name.Length == 0)
				{
					Send(user, Message("Error", string.Empty, "ChatError_NoName"));
					return;
				}
				Leave(user);
				user.name = name;
				Join(user, FreeChannel());
				return;
			}
			if (user.name == null)
			{
				Send(user, Message("Error", string.Empty, "ChatError_NotAuthorized"));
				return;
			}
			switch (type)
			{
			case "chattopublic":
			case "brag":
				foreach (User other in InChannel(user.channel))
				{
					Send(other, Message(type == "brag" ? "Brag" : "ChatToPublic", user.name, msg));
				}
				break;
			case "chattoguild":
				if (string.IsNullOrEmpty(user.guild))
				{
					Send(user, Message("Error", user.name, "ChatError_NoGuild"));
					break;
				}
				foreach (User other in InGuild(user.guild))
				{
					Send(other, Message("ChatToGuild", user.name, msg));
				}
				break;
			case "whisper":
			{
				string target = (string)packet["target"] ?? string.Empty;
				User to = _users.Find(u => u.name == target);
				if (to == null)
				{
					Send(user, Message("Error", user.name, "ChatError_NoUser"));
					break;
				}
				JObject whisper = Message("Whisper", user.name, msg);
				whisper["target"] = target;
				Send(to, whisper);
				if (to != user)
				{
					Send(user, whisper);
				}
				break;
			}
			case "getusercount":
				Send(user, Message("GetUserCount", user.name, _users.FindAll(u => u.name != null).Count.ToString()));
				break;
			case "changepublicchannel":
			{
				int channel = packet["channelId"] != null && packet["channelId"].Type == JTokenType.Integer ? (int)packet["channelId"] : -1;
				if (channel < 1 || channel > MaxChannelNo || (channel != user.channel && InChannel(channel).Count >= MaxUsersPerChannel))
				{
					Send(user, Message("Error", user.name, "ChatError_ChannelFull"));
					break;
				}
				LeaveChannel(user);
				Join(user, channel);
				break;
			}
			case "enterguildchannel":
			{
				string guild = (string)packet["guildName"] ?? string.Empty;
				LeaveGuild(user);
				user.guild = guild.Length > 0 ? guild : null;
				JObject enter = Message("EnterGuildChannel", user.name, guild);
				List<User> members = user.guild != null ? InGuild(user.guild) : new List<User>();
				enter["curUser"] = Math.Max(1, members.Count);
				enter["maxUser"] = MaxUsersPerChannel;
				foreach (User other in members)
				{
					Send(other, enter);
				}
				if (user.guild == null)
				{
					Send(user, enter);
				}
				break;
			}
			case "leaveguildchannel":
				LeaveGuild(user);
				Send(user, Message("LeaveGuildChannel", user.name, string.Empty));
				break;
			default:
				Send(user, Message("Error", user.name, "ChatError_UnknownType"));
				break;
			}
		}

		private static JObject Message(string type, string sender, string msg)
		{
			return new JObject { ["type"] = type, ["sender"] = sender ?? string.Empty, ["msg"] = msg ?? string.Empty, ["time"] = Game.Now() };
		}

		private List<User> InChannel(int channel)
		{
			return _users.FindAll(u => u.name != null && u.channel == channel);
		}

		private List<User> InGuild(string guild)
		{
			return _users.FindAll(u => u.name != null && u.guild == guild);
		}

		private int FreeChannel()
		{
			for (int channel = 1; channel < MaxChannelNo; channel++)
			{
				if (InChannel(channel).Count < MaxUsersPerChannel)
				{
					return channel;
				}
			}
			return MaxChannelNo;
		}

		/// <summary>
		/// Puts the user in the channel; everyone there, the user too, hears of it (the user's own
		/// EnterUser message carries the channel number).
		/// </summary>
		private void Join(User user, int channel)
		{
			user.channel = channel;
			List<User> members = InChannel(channel);
			JObject enter = Message("EnterUser", user.name, channel.ToString());
			enter["curUser"] = members.Count;
			enter["maxUser"] = MaxUsersPerChannel;
			foreach (User other in members)
			{
				Send(other, enter);
			}
		}

		private void LeaveChannel(User user)
		{
			if (user.name == null || user.channel < 0)
			{
				return;
			}
			int channel = user.channel;
			user.channel = -1;
			foreach (User other in InChannel(channel))
			{
				Send(other, Message("LeaveUser", user.name, channel.ToString()));
			}
		}

		private void LeaveGuild(User user)
		{
			string guild = user.guild;
			user.guild = null;
			if (user.name == null || guild == null)
			{
				return;
			}
			foreach (User other in InGuild(guild))
			{
				Send(other, Message("LeaveGuildChannel", user.name, guild));
			}
		}

		private void Leave(User user)
		{
			LeaveChannel(user);
			LeaveGuild(user);
		}

		private static void Send(User user, JObject message)
		{
			byte[] json = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None));
			if (json.Length + 4 > MaxPacket)
			{
				return;
			}
			byte[] packet = new byte[json.Length + 4];
			Buffer.BlockCopy(BitConverter.GetBytes(packet.Length), 0, packet, 0, 4);
			Buffer.BlockCopy(json, 0, packet, 4, json.Length);
			try
			{
				user.stream.Write(packet, 0, packet.Length);
			}
			catch (Exception)
			{
				// The reader of that user sees it gone.
			}
		}
	}
}
