/*
 * Boots the game from saved prefs with a best score and a player name. It checks that the splash
 * layout shows first, then that the menu takes over with that score and name loaded and its intro
 * clip playing.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void SplashLeadsToTheMenuWithSavedScoreAndIntroMusic()
	{
		GameScene scene = TestGame.Start(TestGame.SavedPrefs(7, "Ann"));
		Engine.Frame(Engine.FrameTime);
		Assert.Equal(GameManager.Scenes.Splash, scene.Game.gSceneName);
		Assert.True(scene.Game.Layouts[0].self.activeSelf);
		Assert.False(scene.Menu.self.activeSelf);

		// The splash is still showing after 1.8 s plus one frame, and 0.3 s later it has ended.
		Engine.Run(1.8f);
		Assert.Equal(GameManager.Scenes.Splash, scene.Game.gSceneName);

		Engine.Run(0.3f);
		Assert.Equal(GameManager.Scenes.Menu, scene.Game.gSceneName);
		Assert.True(scene.Menu.self.activeSelf);
		Assert.False(scene.Game.Layouts[0].self.activeSelf);
		Assert.Equal(7, scene.Playground.BestScoreInt);
		Assert.Equal("Ann", scene.Playground.PlayerName);
		Assert.True(scene.Menu.MenuSource.isPlaying);
		Assert.Equal(scene.Menu.Zastavka, scene.Menu.MenuSource.clip);
		Assert.Empty(Engine.Errors);
	}
}
