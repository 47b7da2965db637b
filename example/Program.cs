// The console host: does Unity's part for the game's scripts. It builds the scene, runs frames
// at a fixed frame time and reads typed commands from standard input (see README).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		// The seed must be an integer, or int.Parse throws.
		string seed = Option(args, "--seed");
		if (seed != null) UnityEngine.Random.InitState(int.Parse(seed));
		// --location takes two comma-separated parts, and --weather defaults to 800.
		string[] location = Option(args, "--location")?.Split(',');
		string weather = Option(args, "--weather");
		var server = new ServerStandIn(location?[0], location?[1], weather == null ? 800 : int.Parse(weather));
		server.Start();

		// The prefs file sits next to the executable.
		GameScene scene = GameScene.Load(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));

		string line;
		// Commands are read until standard input ends.
		while ((line = Console.ReadLine()) != null)
		{
			// Only the first space splits the line. For example, "type Ann Lee" gives the command
			// "type" and the argument "Ann Lee".
			string[] words = line.Trim().Split(' ', 2);
			string argument = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "":
					break;
				case "wait":
					// InvariantCulture keeps "0.5" parsing the same under every locale.
					Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "touch":
					scene.Touch(float.Parse(argument, CultureInfo.InvariantCulture));
					break;
				case "click":
					if (!scene.Click(argument)) Console.WriteLine("No button '" + argument + "' on screen.");
					break;
				case "type":
					scene.Type(argument);
					break;
				case "show":
					Show(scene);
					break;
				default:
					Console.WriteLine("Commands: wait S, touch S, click NAME, type TEXT, show.");
					break;
			}
		}

		// After input ends, the state is printed once more, the prefs are saved and the server is
		// stopped.
		Show(scene);
		PlayerPrefs.Save();
		server.Stop();
	}

	static string Option(string[] args, string name)
	{
		int at = Array.IndexOf(args, name);
		// The value is the word after the flag. A flag given last, or not given at all, yields
		// null.
		return at >= 0 && at + 1 < args.Length ? args[at + 1] : null;
	}

	static void Show(GameScene scene)
	{
		foreach (string line in scene.Show()) Console.WriteLine(line);
	}
}
