// The start: does Unity's part for the game's scripts. It loads the first level (Login) through the
// game's own SceneLoader, runs PlayerLoop.Tick about 30 times a second, and reads commands:
//   send OBJECT METHOD [ARG]  SendMessage to the active object of that name, or carrying a component
//                             of that class (what a button wired to that handler would do)
//   wait SECONDS              lets the game run that long before the next command
//   screen                    prints the path and text of every active UILabel and every active window
//   quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameSeconds = 1f / 30f;

	public static int Main(string[] args)
	{
		BlockingCollection<string> commands = new BlockingCollection<string>();
		Thread reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null) commands.Add(line);
			commands.CompleteAdding();
		});
		reader.IsBackground = true;
		reader.Start();

		SceneLoader.Instance.Load(SceneType.Login);

		Stopwatch clock = Stopwatch.StartNew();
		double nextFrame = 0;
		double waitUntil = 0;
		while (!PlayerLoop.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			if (now < nextFrame)
			{
				Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
				continue;
			}
			nextFrame += FrameSeconds;
			PlayerLoop.Tick(FrameSeconds);

			if (now < waitUntil) continue;
			string command;
			if (commands.TryTake(out command))
			{
				float seconds;
				if (!Run(command, out seconds)) break;
				waitUntil = clock.Elapsed.TotalSeconds + seconds;
			}
			else if (commands.IsCompleted)
			{
				break;
			}
		}
		return 0;
	}

	// Runs one command; false ends the program. seconds is how long to wait before the next one.
	static bool Run(string command, out float seconds)
	{
		seconds = 0f;
		string[] words = command.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0])
		{
			case "quit":
				return false;
			case "wait":
				if (words.Length < 2 || !float.TryParse(words[1], System.Globalization.NumberStyles.Float,
					System.Globalization.CultureInfo.InvariantCulture, out seconds))
					Console.WriteLine("usage: wait SECONDS");
				return true;
			case "screen":
				Console.Write(Screen());
				return true;
			case "send":
				if (words.Length < 3)
				{
					Console.WriteLine("usage: send OBJECT METHOD [ARG]");
					return true;
				}
				GameObject target = FindTarget(words[1]);
				if (target == null)
					Console.WriteLine("no active object " + words[1]);
				else if (words.Length > 3)
					target.SendMessage(words[2], words[3], SendMessageOptions.RequireReceiver);
				else
					target.SendMessage(words[2], SendMessageOptions.RequireReceiver);
				return true;
			default:
				Console.WriteLine("commands: send OBJECT METHOD [ARG], wait SECONDS, screen, quit");
				return true;
		}
	}

	// The active object of that name, else the first active object carrying a component of that class.
	static GameObject FindTarget(string name)
	{
		GameObject named = GameObject.Find(name);
		if (named != null) return named;
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (behaviour.GetType().Name == name) return behaviour.gameObject;
		return null;
	}

	static string Screen()
	{
		StringBuilder text = new StringBuilder();
		text.AppendLine("scene " + SceneLoader.Instance.CurrentSceneType);
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (behaviour.GetType().Name.EndsWith("Window"))
				text.AppendLine("window " + behaviour.GetType().Name + " " + PathOf(behaviour.transform));
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (!string.IsNullOrEmpty(label.text))
				text.AppendLine(PathOf(label.transform) + ": " + label.text.Replace("\n", "\\n"));
		return text.ToString();
	}

	static string PathOf(Transform transform)
	{
		return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
	}
}
