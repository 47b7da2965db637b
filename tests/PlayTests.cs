/*
 * Plays rounds on the play screen that TestGame reaches with a fixed random seed, so a touch of
 * HitTouch seconds hits the first can and one of MissTouch misses it. Input is a held mouse or a
 * timed touch, time advances through Engine frames, and the tests read controller fields, physics
 * bodies, transforms and UI text. Some tests first set controller fields (coins, streak, targets
 * per boss) or place coins and rings where the ball starts. One reads a private ActiveSprite field
 * through reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests
{
	[Fact]
	public void PlayMakesTheHippoKickTheBallIntoThePlayScreen()
	{
		GameScene scene = TestGame.ToMenu(TestGame.SavedPrefs(4));

		Assert.True(scene.Click("play"));
		// Play starts the hippo's RunKick at once; the ball gains rightward speed within a second,
		// and the scene switches between 0.45 and 0.55 s after that.
		Assert.Equal("RunKick", scene.Menu.Hippo.GetComponent<SkeletonAnimation>().state.GetCurrent(0).Animation.Name);
		TestGame.RunUntil(() => scene.Menu.BallRB.velocity.x > 0, 1);
		Engine.Run(0.45f);
		Assert.Equal(GameManager.Scenes.Menu, scene.Game.gSceneName);
		Engine.Run(0.1f);

		PlaygroundController playground = scene.Playground;
		Assert.Equal(GameManager.Scenes.Playground, scene.Game.gSceneName);
		// A fresh level has 5 balls, a score of 0 and the saved best of 4; the wind text is
		// WindForce rounded to 2 places.
		Assert.Equal("5", playground.BallsTxt.text);
		Assert.Equal("0", playground.ScoreTxt.text);
		Assert.Equal("4", playground.BestScoreTxt.text);
		Assert.Equal(Math.Round(scene.Player.WindForce, 2).ToString(), playground.WindForceTxt.text);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void HoldingFillsTheGaugeBackAndForthAndTheReleaseKicksWithTheAngleAndWind()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;

		// Holding the mouse fills the angle gauge. After a second the angle is between 55 and 65,
		// and the fill shows angle/90, so 60° gives about 0.667.
		Input.SetMouse(true, GameScene.PlayArea);
		Engine.Run(1);
		Assert.InRange(player.AngleArrow, 55, 65);
		Assert.Equal(player.AngleArrow / 90, player.AngleImg.fillAmount, 3);
		Assert.True(player.GainSource.isPlaying);
		Assert.Same(player.GainSound, player.GainSource.clip);

		// Over the next 60 frames the angle peaks near 90 and comes back down to 55–65, so the
		// gauge swings back and forth.
		float highest = 0;
		for (int i = 0; i < 60; i++)
		{
			Engine.Frame(Engine.FrameTime);
			highest = Math.Max(highest, player.AngleArrow);
		}
		Assert.InRange(highest, 89, 92);
		Assert.InRange(player.AngleArrow, 55, 65);

		Input.SetMouse(false, GameScene.PlayArea);
		var buddy = player.BuddySkeleton.GetComponent<SkeletonAnimation>();
		// After release the buddy starts RunKick within 0.1 s, and the angle read then is used as
		// the kick angle.
		TestGame.RunUntil(() => buddy.state.GetCurrent(0).Animation.Name == "RunKick", 0.1f);
		float angle = player.AngleArrow;
		Assert.False(player.GainSource.isPlaying);

		TestGame.RunUntil(() => !player.CurrentBallRB.isKinematic, 1.5f);
		// Kick speed falls linearly with angle: at 60° it is PlayerForce · (1 − 60/90) =
		// PlayerForce/3, times the fixed step.
		Assert.Equal(player.PlayerForce * (1 - angle / 90) * Time.fixedDeltaTime, player.CurrentBallRB.velocity.x, 3);
		Assert.InRange(player.CurrentBallRB.angularVelocity, -800, -300);

		// After the hit, wind adds WindForce · fixedDeltaTime to vx on each physics step. 0.2 s is
		// taken as 10 steps, and the range allows one step either way.
		TestGame.RunUntil(() => player.Hitted, 0.5f);
		float vx = player.CurrentBallRB.velocity.x;
		Engine.Run(0.2f);
		float step = player.WindForce * Time.fixedDeltaTime;
		Assert.InRange(player.CurrentBallRB.velocity.x - vx, step * 10 - Math.Abs(step) - 1e-3f, step * 10 + Math.Abs(step) + 1e-3f);
	}

	[Fact]
	public void HitScoresSmashesTheCanAndSlidesInANewTarget()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;
		// The can, the parallax tiles and the cloud and wind values are captured before the hit so
		// they can be compared after the level advances.
		GameObject old = player.CurrentTarget;
		float oldX = old.transform.position.x;
		var can = old.transform.Find("Board").Find("Banka").GetComponent<SpriteRenderer>();
		ParalaxPlan[] plans = CameraController.Instance.Paralax.ParalaxPlans;
		Transform firstTile = plans[1].BacksT[0];
		Transform[] decorations = firstTile.Cast<Transform>().ToArray();
		// No slot takes its fixed prefab, so the recycled tile is decorated from the random list.
		((ParalaxPlanDecorated)plans[1]).DecFixedChance = 1;
		// ActiveSprite is non-public and is read through reflection.
		FieldInfo activeSprite = typeof(ParalaxPlan).GetField("ActiveSprite", BindingFlags.NonPublic | BindingFlags.Instance);
		float clouds = scene.Weather.Clouds.transform.position.x;
		string wind = scene.Playground.WindForceTxt.text;

		// The seeded hit scores 1, swaps the can to the smashed sprite and shows the "+ 1" popup.
		scene.Touch(TestGame.HitTouch);
		TestGame.RunUntil(() => scene.Playground.ScoreInt == 1);
		Assert.Same(player.BankaSmash, can.sprite);
		Engine.Run(0.1f);
		Assert.Equal("+ 1", scene.Playground.ScoreAdderTxt.text);
		Assert.True(GameScene.Visible(scene.Playground.ScoreAdderTxt));

		int spriteChanges = 0;
		// Each frame in which plan 1's ActiveSprite value changes is counted; over 180 frames
		// there may be at most 20 changes.
		for (int frame = 0; frame < 180; frame++)
		{
			object sprite = activeSprite.GetValue(plans[1]);
			Engine.Frame(Engine.FrameTime);
			if (!sprite.Equals(activeSprite.GetValue(plans[1])))
				spriteChanges++;
		}
		Assert.InRange(spriteChanges, 0, 20);
		// The camera pans two screen widths. The old target moves left by that amount, the back
		// layer by pan · secondPlanParalax and the clouds by pan · Paralax; for example, a right
		// edge of 5 gives a pan of 10.
		float pan = 2 * GetScreen.right;
		Assert.NotSame(old, player.CurrentTarget);
		Assert.InRange(player.CurrentTarget.transform.position.x, 0, GetScreen.right);
		Assert.Equal(oldX - pan, old.transform.position.x, 1);
		Assert.Equal(-pan * plans[0].secondPlanParalax, plans[0].BackgroundGroup.position.x, 1);
		Assert.Equal(clouds - pan * scene.Weather.Clouds.Paralax, scene.Weather.Clouds.transform.position.x, 1);
		// The first tile is recycled to the right, its old decorations are destroyed, and new ones
		// are added.
		Assert.True(firstTile.localPosition.x > 0);
		Assert.All(decorations, d => Assert.True(d == null));
		Assert.NotEmpty(firstTile.Cast<Transform>());
		// A new wind is rolled and only the flag for its sign shows: blue for positive, red for
		// negative, and neither for zero.
		Assert.NotEqual(wind, scene.Playground.WindForceTxt.text);
		Assert.Equal(player.WindForce > 0, player.BlueFlag.activeSelf);
		Assert.Equal(player.WindForce < 0, player.RedFlag.activeSelf);
		// The ball and the buddy are reset for the next kick, and a hit keeps the ball count at 5.
		Assert.Equal(player.BallPosition, player.CurrentBall.transform.position);
		Assert.False(player.Hitted);
		Assert.Equal(GetScreen.left + 1, player.BuddySkeleton.transform.position.x, 2);
		Assert.Equal(5, scene.Playground.BallsInt);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void MissCostsABallAndLowersTheStick()
	{
		GameScene scene = TestGame.ToPlayground();
		GameObject target = scene.Player.CurrentTarget;
		Transform stick = target.transform.Find("Stick");
		float height = stick.localScale.y;

		scene.Touch(TestGame.MissTouch);
		Engine.Run(4);

		Assert.Same(target, scene.Player.CurrentTarget);
		Assert.Equal("4", scene.Playground.BallsTxt.text);
		Assert.Equal("Try again! ! !", scene.Playground.MessageTxt.text);
		Assert.True(GameScene.Visible(scene.Playground.MessageTxt));
		// A miss keeps the target, costs a ball, shows "Try again" and shrinks the stick to 2/3 of
		// its height, for example from 1.5 to 1.
		Assert.Equal(height * 2 / 3, stick.localScale.y, 3);
		Assert.Equal(scene.Player.BallPosition, scene.Player.CurrentBall.transform.position);
	}

	[Fact]
	public void MissingTheLastBallSlidesInTheWinScreen()
	{
		GameScene scene = TestGame.ToWinScreen();
		PlaygroundController playground = scene.Playground;

		Assert.Equal(0, playground.BallsInt);
		Assert.True(playground.FadeWinScreen.gameObject.activeSelf);
		Assert.Equal(0, playground.WinScreen.transform.localPosition.y, 2);
		Assert.Equal("0", playground.WinScoreTxt.text);
		Assert.True(GameScene.Visible(playground.WinScoreTxt));
		// WinSound is a collection of clips: one of them plays, the music stops, and the rate-me
		// prompt is shown once.
		Assert.Contains(playground.PlaygroundSoundsSource.clip, playground.WinSound);
		Assert.True(playground.PlaygroundSoundsSource.isPlaying);
		Assert.False(playground.PlaygroundMusicSource.isPlaying);
		Assert.Equal(1, RateMePlugin.RateMeModule.Instance.ShownCount);
	}

	[Fact]
	public void PassingTheBestScoreIsARecordKeptForTheNextStart()
	{
		// A new prefs file has no best score, so the first point is a record; starting again from
		// the same file shows that it was saved.
		string prefs = TestGame.NewPrefs();
		GameScene scene = TestGame.ToPlayground(prefs);

		scene.Touch(TestGame.HitTouch);
		TestGame.RunUntil(() => scene.Playground.ScoreInt == 1);
		Assert.Equal("New Record!!!", scene.Playground.FeaverTxt.text);
		Assert.Equal("1", scene.Playground.BestScoreTxt.text);

		scene = TestGame.ToPlayground(prefs);
		Assert.Equal("1", scene.Playground.BestScoreTxt.text);
	}

	[Fact]
	public void CoinsFillTheBarAndTradeForABall()
	{
		GameScene scene = TestGame.ToPlayground();
		PlaygroundController playground = scene.Playground;
		// One coin short of a ball: the hit's coin completes the bar and adds a ball at once, and
		// within 2.5 s the coins reset to 0 and the ball bar is full.
		playground.CoinsInt = playground.Coins4Ball - 1;

		scene.Touch(TestGame.HitTouch);
		TestGame.RunUntil(() => playground.CoinsInt == playground.Coins4Ball);
		Assert.Equal(playground.BallsInt, scene.Player.BallsPerLevel + 1);

		Engine.Run(2.5f);
		Assert.Equal(0, playground.CoinsInt);
		Assert.Equal("0", playground.CoinsTxt.text);
		Assert.Equal(1, playground.BallsFillImg.fillAmount, 3);
		Assert.Equal((scene.Player.BallsPerLevel + 1).ToString(), playground.BallsTxt.text);
	}

	[Fact]
	public void ACoinTakenWhileCoinsTradeForABallIsKeptAndGivesNoSecondBall()
	{
		GameScene scene = TestGame.ToPlayground();
		PlaygroundController playground = scene.Playground;
		playground.CoinsInt = playground.Coins4Ball - 1;
		// Two coins where the ball starts, taken at once, then the target's coin in flight.
		for (int i = 0; i < 2; i++)
			Object.Instantiate(scene.Player.TargetPrefab.transform.Find("coin").gameObject, scene.Player.BallPosition, Quaternion.identity);

		// The two coins taken together reach Coins4Ball + 1. The trade takes Coins4Ball and adds
		// one ball, and the leftover coin plus the target's coin show as 2.
		scene.Touch(TestGame.HitTouch);
		Engine.Run(5);
		Assert.Equal(scene.Player.BallsPerLevel + 1, playground.BallsInt);
		Assert.Equal("2", playground.CoinsTxt.text);
	}

	[Fact]
	public void RingsGiveABallATripleScoreAndFire()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;
		// A green and a gold ring are placed where the ball starts, so the kicked ball passes
		// through both.
		foreach (BonusRingScrpt.Type type in new[] { BonusRingScrpt.Type.Green, BonusRingScrpt.Type.Gold })
			Object.Instantiate(player.RingsPool[(int)type], player.BallPosition, Quaternion.identity);

		scene.Touch(TestGame.HitTouch);
		TestGame.RunUntil(() => !player.CurrentBallRB.isKinematic, 1.5f);
		Engine.Frame(Engine.FrameTime);
		// One frame after the ball is freed, green has added a ball and gold has set the
		// multiplier to 3. Fire follows, and the hit then scores 3.
		Assert.Equal(player.BallsPerLevel + 1, scene.Playground.BallsInt);
		Assert.Equal(3, scene.Playground.ScoreMultiply);
		Assert.True(player.PassedRing);

		TestGame.RunUntil(() => player.CurrentBall.GetComponent<BallController>().Fire.activeSelf, 1);
		Assert.True(player.CurrentBall.GetComponent<BallController>().BallFire.isPlaying);

		TestGame.RunUntil(() => scene.Playground.ScoreInt > 0);
		Assert.Equal(3, scene.Playground.ScoreInt);
		Assert.Equal("+ 3", scene.Playground.ScoreAdderTxt.text);
	}

	[Fact]
	public void ALongCleanStreakCanGrantAFireBall()
	{
		// A saved best score keeps the record message, which would drop the fire ball's message, off.
		GameScene scene = TestGame.ToPlayground(TestGame.SavedPrefs(100));
		PlayerController player = scene.Player;
		player.ClearHit = 29;
		// The flight does not depend on the random state from here on; this seed's 30% roll grants the fire ball.
		UnityEngine.Random.InitState(4);

		scene.Touch(TestGame.HitTouch);
		Engine.Run(4);

		Assert.True(player.FireBall);
		// The fire ball's message is one of ClearHitTexts.
		Assert.Contains(scene.Playground.FeaverTxt.text, player.ClearHitTexts);
		Assert.True(player.CurrentBall.GetComponent<BallController>().Fire.activeSelf);
	}

	[Fact]
	public void EveryTargetsPerBossPointMovesTheNextTarget()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;
		// With TargetsPerBoss set to 2, the target after the first hit is a moving one whose stick
		// height changes within a second.
		player.TargetsPerBoss = 2;

		scene.Touch(TestGame.HitTouch);
		Engine.Run(4);

		var gates = player.CurrentTarget.GetComponent<GatesScr>();
		Assert.True(gates.MoovingTarget);
		Transform stick = player.CurrentTarget.transform.Find("Stick");
		float height = stick.localScale.y;
		Engine.Run(1);
		Assert.NotEqual(height, stick.localScale.y);
	}

	[Fact]
	public void PausingATargetHoldsItsCanOnlyOnceItHasArrived()
	{
		GameScene scene = TestGame.ToPlayground();
		PlayerController player = scene.Player;
		GameObject first = player.CurrentTarget;
		// Looks the can up on whichever target is current, because the target changes during the
		// test.
		Rigidbody2D Can() => player.CurrentTarget.transform.Find("Board").Find("Banka").GetComponent<Rigidbody2D>();
		// The first target is already in place, so pausing it freezes the can and unpausing frees
		// it.
		first.GetComponent<GatesScr>().PauseTarget(true);
		Assert.True(Can().isKinematic);
		first.GetComponent<GatesScr>().PauseTarget(false);
		Assert.False(Can().isKinematic);

		scene.Touch(TestGame.HitTouch);
		TestGame.RunUntil(() => player.CurrentTarget != first);
		Engine.Frame(Engine.FrameTime);
		// A pause and unpause while the new target is still arriving must not free its can, which
		// stays kinematic.
		player.CurrentTarget.GetComponent<GatesScr>().PauseTarget(true);
		player.CurrentTarget.GetComponent<GatesScr>().PauseTarget(false);
		Assert.True(Can().isKinematic);
	}

	[Fact]
	public void EveryCanSpriteCanBePicked()
	{
		GameScene scene = TestGame.ToPlayground();
		var gates = scene.Player.CurrentTarget.GetComponent<GatesScr>();
		var can = scene.Player.CurrentTarget.transform.Find("Board").Find("Banka").GetComponent<SpriteRenderer>();

		var seen = new System.Collections.Generic.HashSet<Sprite>();
		// Collects the can sprites from 60 picks. Sorted by name, the set must equal the Can
		// sprites of CanSprites in their listed order, so every one appears and nothing else does.
		for (int i = 0; i < 60; i++)
		{
			gates.ChangeSprite();
			seen.Add(can.sprite);
		}
		Assert.Equal(scene.Player.CanSprites.Select(c => c.Can), seen.OrderBy(s => s.name));
	}
}
