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
		int seed = Array.IndexOf(args, "--seed");
		if (seed >= 0) UnityEngine.Random.InitState(int.Parse(args[seed + 1]));

		GameScene scene = GameScene.Load(Path.Combine(AppContext.BaseDirectory, "playerprefs.txt"));

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', 2);
			string argument = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "":
					break;
				case "wait":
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

		Show(scene);
		PlayerPrefs.Save();
	}

	static void Show(GameScene scene)
	{
		foreach (string line in scene.Show()) Console.WriteLine(line);
	}
}
