// Part of the game server stand-in (stubs/GameServer): the HTTP side. Each request is a POST of
// JSON to http://127.0.0.1:<port>/<RequestType name> (the envelope that src/GameClient.cs
// describes); the answer is 200 with the JSON the client reads, or an error status: a body
// {"error": "<code>"} for a named error, else the plain status (400, 401, 404, 409, 503). A GET of
// an event image that the game lists is answered with a blank placeholder image (a 1x1 PNG).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	/// <summary>
	/// The stand-in for the login, game and chatting servers, on 127.0.0.1 only. A port of 0
	/// picks a free one; Port and ChatPort tell the ones in use once started.
	/// </summary>
	public class Server
	{
		private readonly string _resources;
		private readonly Game _game;
		private ChatServer _chat;
		private HttpListener _listener;
		private int _port;
		private int _chatPort;

		public Server(int port, int chatPort, string resourcesPath)
		{
			_port = port;
			_chatPort = chatPort;
			_resources = resourcesPath ?? FindResources();
			if (_resources == null)
			{
				throw new DirectoryNotFoundException("src/Resources (give its path)");
			}
			_game = new Game(_resources, this);
		}

		public int Port { get { return _port; } }
		public int ChatPort { get { return _chatPort; } }
		public string Url { get { return "http://127.0.0.1:" + _port + "/"; } }
		public Game Game { get { return _game; } }

		public void Start()
		{
			_chat = new ChatServer(_chatPort);
			_chat.Start();
			_chatPort = _chat.Port;

			// HttpListener cannot take port 0, so a free port is found first.
			for (int attempt = 0; ; attempt++)
			{
				int port = _port != 0 ? _port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (_port != 0 || attempt > 10)
					{
						_chat.Stop();
						throw;
					}
					continue;
				}
				_port = port;
				_listener = listener;
				break;
			}
			Task.Run(() => Listen(_listener));
		}

		public void Stop()
		{
			if (_listener != null)
			{
				try { _listener.Close(); } catch (Exception) { }
				_listener = null;
			}
			if (_chat != null)
			{
				_chat.Stop();
				_chat = null;
			}
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task Listen(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		private static readonly byte[] BlankImage = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=");

		private void Answer(HttpListenerContext context)
		{
			if (context.Request.HttpMethod == "GET" && _game.ListsEventImage(context.Request.Url.AbsolutePath))
			{
				Reply(context, 200, "image/png", BlankImage);
				return;
			}
			int status = 200;
			JToken answer;
			string name = context.Request.Url.AbsolutePath.Trim('/');
			try
			{
				if (context.Request.HttpMethod != "POST")
				{
					throw ApiError.NotFound("requests are POSTed");
				}
				string body;
				using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				JObject envelope;
				try
				{
					envelope = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
				}
				catch (JsonException)
				{
					throw ApiError.BadRequest("the body is not a JSON object");
				}
				answer = _game.Dispatch(name, envelope);
			}
			catch (ApiError e)
			{
				status = e.Status;
				answer = e.Body();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("{0} failed: {1}", name, e);
				status = 503;
				answer = new JObject { ["message"] = e.Message };
			}

			Reply(context, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)));
		}

		private static void Reply(HttpListenerContext context, int status, string contentType, byte[] bytes)
		{
			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.OutputStream.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		/// <summary>
		/// The Resources folder copied beside the program, or else src/Resources, looked for from
		/// the working directory and the program's directory up.
		/// </summary>
		public static string FindResources()
		{
			string beside = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (Directory.Exists(Path.Combine(beside, "BalanceData")))
			{
				return beside;
			}
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string path = Path.Combine(dir.FullName, "src", "Resources");
					if (Directory.Exists(Path.Combine(path, "BalanceData")))
					{
						return path;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The HTTP and chat ports that Text/ServerConfig_Live names (the login server's port and
		/// the first game server's chatting port).
		/// </summary>
		public static void ReadConfigPorts(string resources, out int port, out int chatPort)
		{
			port = 18080;
			chatPort = 18081;
			string path = Path.Combine(resources, "Text", "ServerConfig_Live.json");
			if (!File.Exists(path))
			{
				return;
			}
			JObject config = JObject.Parse(File.ReadAllText(path));
			port = (int?)config.SelectToken("loginServer.port") ?? port;
			chatPort = (int?)config.SelectToken("gameServerList[0].chattingPort") ?? chatPort;
		}
	}

	/// <summary>
	/// A refused request: the HTTP status and, for a named error, the code the client shows.
	/// </summary>
	public class ApiError : Exception
	{
		public readonly int Status;
		public readonly string Code;
		public readonly string Param;

		public ApiError(int status, string code, string message, string param = null) : base(message ?? code)
		{
			Status = status;
			Code = code;
			Param = param;
		}

		public JObject Body()
		{
			JObject body = new JObject();
			if (Code != null)
			{
				body["error"] = Code;
				if (Param != null)
				{
					body["param"] = Param;
				}
			}
			body["message"] = Message;
			return body;
		}

		public static ApiError BadRequest(string message) { return new ApiError(400, null, message); }
		public static ApiError NotAuthorized(string message) { return new ApiError(401, null, message); }
		public static ApiError NotFound(string message) { return new ApiError(404, null, message); }
		public static ApiError Conflict(string message) { return new ApiError(409, null, message); }
		public static ApiError Named(string code, string param = null) { return new ApiError(400, code, code, param); }
	}
}
