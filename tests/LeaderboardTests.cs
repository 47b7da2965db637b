/*
 * Drives the leaderboard screen against the local server that TestGame starts. Other players'
 * scores are posted directly over HTTP, then the menu's leaderboard button is clicked. The tests
 * read the rendered list top to bottom, the post form's validation messages, a post made after the
 * server is stopped, and the bookmark tabs that slide the window and switch pages.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LeaderboardTests
{
	/// <summary>Another player's post, straight to the leaderboard server.</summary>
	static void Post(string name, int score)
	{
		var form = new WWWForm();
		form.AddField("name", name);
		form.AddField("score", score);
		// keepWaiting blocks for up to 15 seconds on the request, so false means the response or
		// failure has arrived; error stays empty on a 2xx status.
		var www = new WWW("http://leaderboard.example.com/score", form);
		Assert.False(www.keepWaiting);
		Assert.True(string.IsNullOrEmpty(www.error), www.error);
	}

	static GameScene ToLeaderboard(int best, string player = "Ann")
	{
		GameScene scene = TestGame.ToMenu(TestGame.SavedPrefs(best, player));
		string[] others = { "Pia", "Max", "Liv", "Tom", "Eva", "Kai", "Ida", "Leo" };
		for (int i = 0; i < others.Length; i++)
			Post(others[i], 100 - i * 10 - (i > 5 ? 30 : 0));
		// A best of 0 makes no post here, so the player has no row on the server.
		if (best > 0)
			Post(player, best);
		Assert.True(scene.Click("leaderboard"));
		return scene;
	}

	/// <summary>The list from the top: "rank. name score" rows and "..." delimiters.</summary>
	static string[] Rows(GameScene scene)
	{
		// Rows are ordered by height, highest first, so the array reads from the top; a child
		// without LeaderboardUserScore is shown as "...".
		return scene.Leaderboard.user_score_parent.Cast<Transform>()
			.OrderByDescending(t => t.localPosition.y)
			.Select(t => t.GetComponent<LeaderboardUserScore>() is LeaderboardUserScore row
				? row.rank_text.text + " " + row.name_text.text + " " + row.score_text.text : "...")
			.ToArray();
	}

	[Fact]
	public void OpensOnThePlayersPageThenListsTheTopAndTheRowsAroundThePlayerWithDelimiters()
	{
		GameScene scene = ToLeaderboard(45);
		LeaderboardController board = scene.Leaderboard;

		Assert.Equal(GameManager.Scenes.Leaderboard, scene.Game.gSceneName);
		Assert.True(board.IsPlayerScoreEnabled);
		Assert.Equal("45", board.player_score_text.text);
		Assert.Equal("Ann", board.player_name_field.text);

		Engine.Run(0.1f);
		// With 45 between 50 and 10 the player ranks 7th. The list shows ranks 1 to 3, a
		// delimiter, two rows on either side of the player, and a trailing delimiter.
		Assert.Equal(new[] { "1. Pia 100", "2. Max 90", "3. Liv 80", "...", "5. Eva 60", "6. Kai 50", "7. Ann 45", "8. Ida 10", "9. Leo 0", "..." }, Rows(scene));
	}

	[Fact]
	public void PostNeedsAThreeLetterNameAndPoints()
	{
		GameScene scene = ToLeaderboard(0);
		LeaderboardController board = scene.Leaderboard;

		// Surrounding spaces do not count, so this is a two-letter name and is rejected.
		scene.Type("  Al  ");
		Assert.True(scene.Click("post"));
		Engine.Run(0.6f);
		Assert.Equal("Name must have at least 3 chars.", board.message_text.text);
		Assert.True(GameScene.Visible(board.message_text));

		scene.Type("Alma");
		Assert.True(scene.Click("post"));
		Engine.Run(0.6f);
		Assert.Equal("You have to get more than 0 points to post it to leaderboard.", board.message_text.text);
		// The name is valid but a best of 0 is refused, and the saved name is not replaced.
		Assert.Equal("Ann", PlayerPrefs.GetString("Player"));
	}

	[Fact]
	public void PostingTheBestScoreSavesTheNameAndReloadsTheListWithTheNewRow()
	{
		GameScene scene = ToLeaderboard(75);
		Engine.Run(0.1f);
		// 75 ranks 4th after 100, 90 and 80, but it was posted under the saved name, so a row
		// under the new name only appears once the post reloads the list.
		Assert.DoesNotContain("4. Bob 75", Rows(scene));

		scene.Type(" Bob ");
		Assert.True(scene.Click("post"));
		Engine.Run(0.6f);
		Assert.Equal("Your best score posted to leaderboard.", scene.Leaderboard.message_text.text);
		Assert.Contains("4. Bob 75", Rows(scene));

		// The game quits, which saves the PlayerPrefs, and starts again.
		PlayerPrefs.Save();
		// Loading again from the same prefs file shows that the posted name was saved.
		scene = TestGame.ToMenu(PlayerPrefs.FilePath);
		Assert.Equal("Bob", scene.Playground.PlayerName);
	}

	[Fact]
	public void PostWithTheServerDownShowsTheConnectionError()
	{
		GameScene scene = ToLeaderboard(30);
		// The server is stopped after the list has loaded, so the post fails with a connection
		// error.
		TestGame.Server.Stop();

		Assert.True(scene.Click("post"));
		Engine.Run(0.6f);
		Assert.StartsWith("Cant access to server.", scene.Leaderboard.message_text.text);
	}

	[Fact]
	public void BookmarksSlideTheWindowUpSwitchPagesAndDropItBack()
	{
		GameScene scene = ToLeaderboard(30);
		LeaderboardController board = scene.Leaderboard;

		Assert.True(scene.Click("to-leaderboard"));
		Engine.Run(0.7f);
		// Partway through the slide the window is between 500 and 650 and still shows the player
		// page; the page switches a moment later.
		Assert.InRange(board.window_group.anchoredPosition.y, 500, 650);
		Assert.True(board.IsPlayerScoreEnabled);
		Engine.Run(0.1f);
		Assert.True(board.IsLeaderboardEnabled);
		Assert.True(scene.Click("to-score"));
		Engine.Run(1);
		// to-score slides the window back down to 10 within a second while the leaderboard page
		// stays; pressing it again 1.8 s later restores the player page.
		Assert.Equal(10, board.window_group.anchoredPosition.y, 1);
		Assert.True(board.IsLeaderboardEnabled);

		Assert.True(scene.Click("to-score"));
		Engine.Run(1.8f);
		Assert.True(board.IsPlayerScoreEnabled);

		Assert.True(scene.Click("menu"));
		Assert.Equal(GameManager.Scenes.Menu, scene.Game.gSceneName);
	}
}
