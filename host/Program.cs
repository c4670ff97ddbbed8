// The start: does what the Unity player does for this game. It starts the server stand-in, loads scene 0
// and runs frames paced to real time, reading typed commands from standard input:
//   send <object> <method> [argument]   calls the method on that object's components, as a wired button would
//                                       (the object named so, or else one whose name ends so)
//   wait <seconds>                      lets frames run
//   show                                prints the active labels' text
//   pause <seconds>                     sends the app to the background for that long
//   seed <n>                            seeds the engine's Random from here on
//   quit
// Options: --port N, --data FOLDER, --seed N, --android, --obb FOLDER, --fb-cancel, --refuse PATH, --alert KEY PRIZE, --gold N, --min-version V.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		GameServer.Server server = GameHost.Start(args);
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(delegate() {
			string line;
			while ((line = Console.ReadLine()) != null) {
				commands.Add(line);
			}
			commands.Add("quit");
		}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double nextFrame = 0, waitUntil = 0;
		while (true) {
			Player.Frame();
			nextFrame += Player.FrameTime;
			double sleep = nextFrame - clock.Elapsed.TotalSeconds;
			if (sleep > 0) {
				Thread.Sleep(TimeSpan.FromSeconds(sleep));
			}
			string command;
			if (clock.Elapsed.TotalSeconds < waitUntil || !commands.TryTake(out command)) {
				continue;
			}
			// A name with spaces is given in quotes: send "002 - TournamentLine" JoinButtonPressed
			string[] quoted = command.Trim().Split('"');
			string[] words = quoted.Length == 3 ? new[] { quoted[0].Trim(), quoted[1] }.Concat(quoted[2].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries)).ToArray()
				: command.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) {
				continue;
			}
			Console.WriteLine("> " + command.Trim());
			switch (words[0]) {
			case "send":
				Send(words[1], words[2], words.Length > 3 ? words[3] : null);
				break;
			case "wait":
				waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
				break;
			case "show":
				foreach (UILabel label in Player.ActiveComponents<UILabel>()) {
					if (label.enabled && !string.IsNullOrEmpty(label.text)) {
						Console.WriteLine("  " + label.name + ": " + label.text.Replace("\n", "\\n"));
					}
				}
				break;
			case "seed":
				Player.RandomSeed = int.Parse(words[1]);
				break;
			case "pause":
				Player.Pause(true);
				Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
				Player.Pause(false);
				nextFrame = clock.Elapsed.TotalSeconds;
				break;
			case "quit":
				PlayerPrefs.Save(); // as the player does on quit
				server.Stop();
				return 0;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
			}
		}
	}

	/// <summary>
	/// Unity's SendMessage: the method of that name on each of the object's components. The object is
	/// the active one of that name, or else one whose name ends with it.
	/// </summary>
	public static void Send(string objectName, string method, string argument)
	{
		GameObject target = GameObject.Find(objectName);
		if (target == null) {
			// an object whose name ends with the text, e.g. "FireWolf(Clone)" for a lobby tile
			Transform named = Player.ActiveComponents<Transform>().Find(t => t.name.EndsWith(objectName));
			target = named == null ? null : named.gameObject;
		}
		if (target == null) {
			Console.WriteLine("no active object named " + objectName);
			return;
		}
		bool sent = false;
		foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>()) {
			MethodInfo m = Player.FindMethod(behaviour.GetType(), method, argument == null ? 0 : 1);
			if (m == null) {
				continue;
			}
			Type parameterType = argument == null ? null : m.GetParameters()[0].ParameterType;
			object[] values = argument == null ? new object[0] : new object[] {
				parameterType.IsEnum ? Enum.Parse(parameterType, argument) : Convert.ChangeType(argument, parameterType, System.Globalization.CultureInfo.InvariantCulture)
			};
			object result = null;
			try {
				result = m.Invoke(behaviour, values);
			} catch (TargetInvocationException e) {
				UnityEngine.Debug.LogError(e.InnerException); // as Unity logs a handler's exception and runs on
			}
			if (result is System.Collections.IEnumerator routine) {
				behaviour.StartCoroutine(routine);
			}
			sent = true;
		}
		if (!sent) {
			Console.WriteLine(objectName + " has no method " + method);
		}
	}
}
