/*
 * Checks the screens around play: pause and resume, the win screen's continue, restart and menu
 * buttons, the settings panel and its blocker, audio toggles saved to prefs, the remove-ads
 * purchase, input blocking, rockets, the huge score and a camera follower. Each test starts a new
 * game through TestGame and drives it with clicks by button name, touches and Engine frames, then
 * reads controller fields, audio sources and transforms.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests
{
	[Fact]
	public void PauseStopsTheGameUntilTheResumeSlideHasEnded()
	{
		GameScene scene = TestGame.ToPlayground();
		PlaygroundController playground = scene.Playground;
		PlayerController player = scene.Player;
		var buddy = player.BuddySkeleton.GetComponent<SkeletonAnimation>();
		Transform cloud = playground.self.transform.Find("Levitating Cloud 1");
		// Holding the mouse first keeps the gauge moving, so the freeze shows in the angle.
		Input.SetMouse(true, GameScene.PlayArea);
		Engine.Run(0.5f);
		Assert.True(player.AngleGianing);

		Assert.True(scene.Click("pause"));
		Engine.Run(0.15f);
		// Resume is pressed while the pause panel is still sliding in and has no effect: time
		// stays stopped, the panel reaches 300 and PausePressed stays set.
		Assert.True(scene.Click("resume"));
		Assert.Equal(0, Time.timeScale);
		Assert.True(GameManager.Instance.gPaused);
		Assert.False(playground.PlaygroundMusicSource.isPlaying);
		Assert.Equal(0, buddy.timeScale);
		float angle = player.AngleArrow;
		Vector3 cloudPlace = cloud.localPosition;
		Engine.Run(1);
		// With timeScale at 0, neither the angle nor the cloud moves for a whole second.
		Assert.Equal(angle, player.AngleArrow);
		Assert.Equal(cloudPlace, cloud.localPosition);
		Assert.Equal(300, playground.PauseBuffer.transform.localPosition.x, 1);
		Assert.True(playground.PausePressed);

		// The second resume slides the panel back. Time is still stopped at 0.1 s and running by
		// 0.25 s, when the music and the buddy's animation come back.
		Assert.True(scene.Click("resume"));
		Engine.Run(0.1f);
		Assert.Equal(0, Time.timeScale);
		Engine.Run(0.15f);
		Assert.Equal(1, Time.timeScale);
		Assert.False(playground.PausePressed);
		Assert.True(playground.PlaygroundMusicSource.isPlaying);
		Assert.Equal(1, buddy.timeScale);
		Assert.Equal(0, playground.PauseBuffer.transform.localPosition.x, 1);
		Engine.Run(0.2f);
		// The gauge continues from the angle where it stopped.
		Assert.True(player.AngleArrow > angle);
	}

	[Fact]
	public void ContinueHidesTheWinScreenAndBringsBackTheMusic()
	{
		GameScene scene = TestGame.ToWinScreen();
		PlaygroundController playground = scene.Playground;

		// Within 1.1 s the fade is off, the win screen is back at y 12, and the background music
		// plays again.
		Assert.True(scene.Click("continue"));
		Engine.Run(1.1f);

		Assert.False(playground.FadeWinScreen.gameObject.activeSelf);
		Assert.Equal(12, playground.WinScreen.transform.localPosition.y, 2);
		Assert.Same(playground.MusicFon, playground.PlaygroundMusicSource.clip);
		Assert.True(playground.PlaygroundMusicSource.isPlaying);
	}

	[Fact]
	public void RestartStartsAFreshLevel()
	{
		GameScene scene = TestGame.ToWinScreen();
		GameObject oldTarget = scene.Player.CurrentTarget;
		// Its score popup and record message are still showing when the level is released.
		scene.Playground.ScoreUp(1);

		// Restart has to tear down the old level: the old target is destroyed, and exactly one
		// target and one ball remain.
		Assert.True(scene.Click("restart"));
		Engine.Run(1);

		PlaygroundController playground = scene.Playground;
		Assert.Equal(GameManager.Scenes.Playground, scene.Game.gSceneName);
		Assert.Equal("0", playground.ScoreTxt.text);
		Assert.Equal(scene.Player.BallsPerLevel, playground.BallsInt);
		// Unity's == reports a destroyed object as null.
		Assert.True(oldTarget == null);
		Assert.Single(Engine.FindAll<GatesScr>());
		Assert.Single(Engine.FindAll<BallController>());
		Assert.False(playground.FadeWinScreen.gameObject.activeSelf);
		Assert.True(scene.Player.Initialized);
		Assert.Empty(Engine.Errors);

		// The score popup and the bonus message were still showing at release, and they work again
		// on the new level.
		playground.ScoreUp(1);
		Engine.Run(0.1f);
		Assert.True(GameScene.Visible(playground.ScoreAdderTxt));
		playground.ShowBonusMessage("Goal");
		Assert.Equal("Goal", playground.FeaverTxt.text);
	}

	[Fact]
	public void MenuFromTheWinScreenWherePlayWorksAgain()
	{
		GameScene scene = TestGame.ToWinScreen();

		Assert.True(scene.Click("menu"));
		Engine.Run(0.5f);
		Assert.Equal(GameManager.Scenes.Menu, scene.Game.gSceneName);
		Assert.True(scene.Click("play"));
		Engine.Run(1.5f);
		Assert.Equal(GameManager.Scenes.Playground, scene.Game.gSceneName);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SettingsOpenWithTheBlockerThatClosesThem()
	{
		GameScene scene = TestGame.ToMenu();
		// While settings are closed the music toggle cannot be clicked, so Click returns false.
		Assert.False(scene.Click("music"));
		bool? locked = null;
		// Records the last lock state CanvasBlocker sends; it is removed at the end because the
		// event is static.
		CanvasBlocker.Callback listener = value => locked = value;
		CanvasBlocker.OnCanvasLocked += listener;

		Assert.True(scene.Click("settings"));
		Engine.Run(0.3f);
		// After 0.3 s the panel is fully scaled up and the blocker is shown, and true has been
		// sent.
		Assert.Equal(Vector3.one, scene.Settings.pannel.localScale);
		Assert.True(scene.Settings.blocker.activeSelf);
		Assert.True(locked);

		// Clicking the blocker shrinks the panel to zero and sends false.
		Assert.True(scene.Click("blocker"));
		Engine.Run(0.3f);
		Assert.Equal(Vector3.zero, scene.Settings.pannel.localScale);
		Assert.False(scene.Settings.blocker.activeSelf);
		Assert.False(locked);
		CanvasBlocker.OnCanvasLocked -= listener;
	}

	[Fact]
	public void AudioTogglesSilenceTheirSourcesAndAreKeptForTheNextStart()
	{
		string prefs = TestGame.NewPrefs();
		// The finally turns music and sounds back on, so the muted state does not carry into later
		// tests.
		try
		{
			GameScene scene = TestGame.ToMenu(prefs);
			scene.Click("settings");
			Engine.Run(0.3f);

			// The toggle is on while music is muted: on sets the menu source to 0 and off back to
			// 1, and the third click leaves it muted.
			Assert.True(scene.Click("music"));
			Assert.True(scene.MusicToggle.isOn);
			Assert.Equal(0, scene.Menu.MenuSource.volume);
			Assert.True(scene.Click("music"));
			Assert.Equal(1, scene.Menu.MenuSource.volume);
			Assert.True(scene.Click("music"));
			Assert.True(scene.Click("sounds"));

			// A new start from the same prefs restores both toggles: the menu is muted, no
			// one-shot clip has played, and the play music is muted.
			scene = TestGame.ToMenu(prefs);
			Assert.True(scene.MusicToggle.isOn);
			Assert.True(scene.SoundsToggle.isOn);
			Assert.Equal(0, scene.Menu.MenuSource.volume);
			scene.Click("play");
			Engine.Run(1.5f);
			Assert.Null(AudioSource.LastClipAtPoint);
			Assert.Equal(0, scene.Playground.PlaygroundMusicSource.volume);
		}
		finally
		{
			AudioController.EnableMusic(true);
			AudioController.EnableSounds(true);
		}
	}

	[Fact]
	public void RemoveAdsInitialisesBillingThenOnlyAPaidPurchaseHidesTheButton()
	{
		string prefs = TestGame.NewPrefs();
		GameScene scene = TestGame.ToMenu(prefs);

		// The first click only initialises billing. The second attempts a purchase that does not
		// succeed, leaving ads and the button unchanged.
		Assert.True(scene.Click("remove-ads"));
		Assert.True(BillingManager.Instance.IsInitialized);
		Assert.True(scene.Click("remove-ads"));
		Assert.False(AdmobManager.Instance.isAdvertsDisabled);
		Assert.True(scene.PurchaseButton.activeSelf);

		OnePF.OpenIAB.NextPurchaseSucceeds = true;
		// With a successful purchase, ads are disabled and the button hides, and that state
		// survives a new start.
		Assert.True(scene.Click("remove-ads"));
		Assert.True(AdmobManager.Instance.isAdvertsDisabled);
		Assert.False(scene.PurchaseButton.activeSelf);

		scene = TestGame.ToMenu(prefs);
		Assert.False(scene.PurchaseButton.activeSelf);
	}

	[Fact]
	public void FadesAndBlockersKeepTouchesFromThePlayArea()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;

		// With the settings panel open, a touch on the play area does not enable the kick; the
		// same holds under the pause screen.
		scene.Settings.OpenSettingsPannel();
		scene.Touch(0.2f);
		Assert.False(player.EnableKick);
		scene.Click("blocker");

		scene.Click("pause");
		Engine.Run(0.3f);
		scene.Touch(0.2f);
		Assert.False(player.EnableKick);
		scene.Click("resume");
		Engine.Run(0.3f);

		// Once both are closed, the same touch starts the kick animation within a frame.
		scene.Touch(0.2f);
		Engine.Frame(Engine.FrameTime);
		Assert.Equal("RunKick", player.BuddySkeleton.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
	}

	[Fact]
	public void RocketExplodesWhenItSlowsDownOrTouchesAWall()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;
		// A wall tagged Wall at x 3, with a 20 by 400 sprite and a polygon collider.
		var wall = new GameObject("Solid Wall");
		wall.tag = "Wall";
		wall.transform.position = new Vector3(3, 0, 0);
		wall.AddComponent<SpriteRenderer>().sprite = Sprite.Create("wall", 20, 400);
		wall.AddComponent<PolygonCollider2D>();

		// A fast rocket to the right and a fast one to the left from x 6 explode at the wall near
		// x 3. The slow (0.5, 0.5) rocket explodes from slowing down, away from the wall.
		foreach (Vector2 velocity in new[] { new Vector2(10, 0), new Vector2(0.5f, 0.5f), new Vector2(-10, 0) })
		{
			// The kick button is hidden and Boom stopped first, so each rocket's explosion and
			// button restore are seen afresh.
			player.KickButton.SetActive(false);
			player.Boom.Stop();
			var rocket = new GameObject("Rocket");
			rocket.tag = "Rocket";
			rocket.transform.position = new Vector3(velocity.x < 0 ? 6 : 0, 0, 0);
			var body = rocket.AddComponent<Rigidbody2D>();
			body.gravityScale = 0;
			body.velocity = velocity;
			rocket.AddComponent<CircleCollider2D>().radius = 0.2f;
			rocket.AddComponent<Rocket>();

			TestGame.RunUntil(() => player.Boom.isPlaying, 1);
			Assert.Equal(rocket.transform.position.x, player.Boom.transform.position.x, 1);
			Assert.Equal(System.Math.Abs(velocity.x) > 1, System.Math.Abs(rocket.transform.position.x - 3) < 0.5f);
			Engine.Run(0.6f);
			Assert.True(player.KickButton.activeSelf);
			// Within 0.6 s the kick button is back and the rocket has been destroyed.
			Assert.True(rocket == null);
		}
	}

	[Fact]
	public void HugeScoreHidesOffScreenLeftAndCameraFollowsItsTargetsHeight()
	{
		GameScene scene = TestGame.ToPlayground();
		GameObject huge = scene.Playground.HugeScore;
		huge.SetActive(true);
		Engine.Run(0.1f);
		Assert.True(huge.activeSelf);
		// Moving the huge score just past −2 · GetScreen.right deactivates it within 0.1 s.
		huge.transform.position = new Vector3(GetScreen.right * -2 - 0.1f, 0, 0);
		Engine.Run(0.1f);
		Assert.False(huge.activeSelf);

		var target = new GameObject("Followed");
		target.transform.position = new Vector3(5, 3, 0);
		// A follower with speed 2 aimed at (5, 3) keeps x at 0 and climbs toward 3, ending between
		// 2 and 3 after a second.
		var follower = new GameObject("Follower").AddComponent<Camerafollow>();
		follower.FollowTargetOBJ = target;
		follower.FollowSpeed = 2;
		Engine.Run(1);
		Assert.Equal(0, follower.transform.position.x);
		Assert.InRange(follower.transform.position.y, 2, 3);
	}
}
