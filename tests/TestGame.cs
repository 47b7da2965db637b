using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: test classes must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene from saved PlayerPrefs, as a new start of the game would.</summary>
static class TestGame
{
	/// <summary>With this seed a touch of HitTouch seconds hits the first can and one of MissTouch misses it.</summary>
	public const int Seed = 1;
	public const float HitTouch = 0.55f, MissTouch = 1.0f;

	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "hippo-test-" + Path.GetRandomFileName());
	}

	/// <summary>New PlayerPrefs saved with a best score and, when given, a player name.</summary>
	public static string SavedPrefs(int best, string player = null)
	{
		string prefs = NewPrefs();
		PlayerPrefs.FilePath = prefs;
		PlayerPrefs.SetInt("BestScore", best);
		if (player != null)
			PlayerPrefs.SetString("Player", player);
		PlayerPrefs.Save();
		return prefs;
	}

	/// <summary>The server stand-in of the current start.</summary>
	public static ServerStandIn Server;

	/// <summary>Moves the process's local time zone so that the local hour is the given one.</summary>
	public static void AtLocalHour(int hour)
	{
		int offset = (hour - System.DateTime.UtcNow.Hour + 36) % 24 - 12;
		System.Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + System.Math.Abs(offset));
		System.TimeZoneInfo.ClearCachedData();
		Assert.Equal(hour, System.DateTime.Now.Hour);
	}

	/// <summary>Starts the given server stand-in, or one without a location, and loads the scene at the given local hour.</summary>
	public static GameScene Start(string prefsPath = null, ServerStandIn server = null, int localHour = 13)
	{
		Debug.Enabled = false;
		AtLocalHour(localHour);
		Server?.Stop();
		Server = server ?? new ServerStandIn();
		Server.Start();
		return GameScene.Load(prefsPath ?? NewPrefs());
	}

	/// <summary>Boots past the splash to the menu.</summary>
	public static GameScene ToMenu(string prefsPath = null)
	{
		GameScene scene = Start(prefsPath);
		Engine.Run(2.2f);
		Assert.Equal(GameManager.Scenes.Menu, scene.Game.gSceneName);
		return scene;
	}

	/// <summary>Boots to the menu, presses Play and waits for the play screen, with the random seed set first.</summary>
	public static GameScene ToPlayground(string prefsPath = null, int localHour = 13, ServerStandIn server = null)
	{
		Random.InitState(Seed);
		GameScene scene = Start(prefsPath, server, localHour);
		Engine.Run(3);
		Assert.True(scene.Click("play"));
		Engine.Run(2);
		Assert.Equal(GameManager.Scenes.Playground, scene.Game.gSceneName);
		return scene;
	}

	/// <summary>Plays to the play screen and misses with every ball of the level.</summary>
	public static GameScene ToWinScreen()
	{
		GameScene scene = ToPlayground();
		for (int balls = scene.Playground.BallsInt; balls > 0; balls--)
		{
			scene.Touch(MissTouch);
			Engine.Run(balls > 1 ? 6 : 4);
		}
		Assert.Equal(0, scene.Playground.ScoreInt);
		Assert.Equal(0, scene.Playground.WinScreen.transform.localPosition.y, 2);
		return scene;
	}

	/// <summary>Runs frames until the condition holds, failing after the given seconds.</summary>
	public static void RunUntil(System.Func<bool> condition, float seconds = 5)
	{
		for (int frame = 0; !condition(); frame++)
		{
			Assert.True(frame * Engine.FrameTime < seconds, "timed out");
			Engine.Frame(Engine.FrameTime);
		}
	}
}
