// The start: does Unity's part for the game's scripts. It loads the first level (Login) through the
// game's own SceneLoader, runs PlayerLoop.Tick about 30 times a second, and reads commands:
//   send OBJECT METHOD [ARG]  SendMessage to the active object of that name, or carrying a component
//                             of that class (what a button wired to that handler would do); an
//                             OBJECT with spaces is written in double quotes, and OBJECT#N is the
//                             Nth such object, in the order that screen prints them
//   wait SECONDS              lets the game run that long before the next command
//   screen                    prints the path and text of every active UILabel and every active window
//   quit
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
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
				Match send = Regex.Match(command.Trim(), "^send\\s+(?:\"([^\"]*)\"|(\\S+?))(?:#(\\d+))?\\s+(\\S+)(?:\\s+(.*))?$");
				if (!send.Success)
				{
					Console.WriteLine("usage: send OBJECT METHOD [ARG]");
					return true;
				}
				string name = send.Groups[1].Success ? send.Groups[1].Value : send.Groups[2].Value;
				GameObject target = FindTarget(name, send.Groups[3].Success ? int.Parse(send.Groups[3].Value) : 1);
				if (target == null)
					Console.WriteLine("no active object " + name);
				else if (send.Groups[5].Success)
					target.SendMessage(send.Groups[4].Value, send.Groups[5].Value, SendMessageOptions.RequireReceiver);
				else
					target.SendMessage(send.Groups[4].Value, SendMessageOptions.RequireReceiver);
				return true;
			default:
				Console.WriteLine("commands: send OBJECT METHOD [ARG], wait SECONDS, screen, quit");
				return true;
		}
	}

	// The nth active object of that name, else the nth active object carrying a component of that class.
	static GameObject FindTarget(string name, int n)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject named in UnityEngine.Object.FindObjectsOfType<GameObject>())
			if (named.name == name) found.Add(named);
		if (found.Count == 0)
			foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
				if (behaviour.GetType().Name == name) found.Add(behaviour.gameObject);
		return n >= 1 && n <= found.Count ? found[n - 1] : null;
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
