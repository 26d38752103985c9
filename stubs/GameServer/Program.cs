// Part of the game server stand-in (stubs/GameServer): the console start.
//   dotnet run --project stubs/GameServer [-- --port N --chat-port M --resources DIR --events FILE]
// Ports default to those of src/Resources/Text/ServerConfig_Live; FILE is a JSON array of the
// service events to schedule (see Game.ServiceEvents); it runs until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = -1;
			int chatPort = -1;
			string resources = null;
			string events = null;
			for (int i = 0; i < args.Length; i++)
			{
				string arg = args[i];
				string value = i + 1 < args.Length ? args[i + 1] : null;
				if (arg == "--port" && int.TryParse(value, out port)) { i++; }
				else if (arg == "--chat-port" && int.TryParse(value, out chatPort)) { i++; }
				else if (arg == "--resources" && value != null) { resources = value; i++; }
				else if (arg == "--events" && value != null) { events = value; i++; }
				else
				{
					Console.Error.WriteLine("usage: GameServer [--port N] [--chat-port M] [--resources DIR] [--events FILE]");
					return 2;
				}
			}

			resources = resources ?? Server.FindResources();
			if (resources == null)
			{
				Console.Error.WriteLine("src/Resources not found; give it with --resources");
				return 1;
			}
			int defaultPort, defaultChatPort;
			Server.ReadConfigPorts(resources, out defaultPort, out defaultChatPort);

			Server server = new Server(port >= 0 ? port : defaultPort, chatPort >= 0 ? chatPort : defaultChatPort, resources);
			if (events != null)
			{
				foreach (Newtonsoft.Json.Linq.JToken e in Newtonsoft.Json.Linq.JArray.Parse(System.IO.File.ReadAllText(events)))
				{
					server.Game.ServiceEvents.Add((Newtonsoft.Json.Linq.JObject)e);
				}
			}
			server.Start();
			Console.WriteLine("Game server stand-in listening on http://127.0.0.1:{0}/ (chat on 127.0.0.1:{1})", server.Port, server.ChatPort);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
