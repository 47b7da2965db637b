using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: test classes must not run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene from saved PlayerPrefs, as a new start of the game would.</summary>
static class TestGame
{
	public static string NewPrefs()
	{
		return Path.Combine(Path.GetTempPath(), "hippo-test-" + Path.GetRandomFileName());
	}

	public static GameScene Start(string prefsPath = null)
	{
		Debug.Enabled = false;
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
}
