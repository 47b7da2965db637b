// The game's scene, built in code as a Unity scene would hold it: every object the scripts
// expect, with the fields the editor would set. Sprites, clips and animations are blank
// placeholders for the missing art. Tests build the same scene.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Spine;
using Object = UnityEngine.Object;

/// <summary>
/// Build fills the public fields and the Buttons list once; after that, Show, Click, Touch and Type
/// read those fields and drive the game the way a player would.
/// </summary>
public class GameScene
{
	/// <summary>The scene's buttons by name: the object that must be on screen and what a press does.</summary>
	public readonly List<(string name, GameObject button, Action press)> Buttons = new List<(string, GameObject, Action)>();

	/// <summary>
	/// Build sets these controller fields, and Show, Touch and Type read them. Show uses Game,
	/// Weather and Player, and Type uses Leaderboard.
	/// </summary>
	public GameManager Game;
	public MenuController Menu;
	public PlaygroundController Playground;
	public PlayerController Player;
	public LeaderboardController Leaderboard;
	public WeatherController Weather;
	public SettingsPanel Settings;
	/// <summary>
	/// AudioSwitch returns these toggles. Flipping isOn fires the AudioToggle listener wired to
	/// them.
	/// </summary>
	public Toggle MusicToggle, SoundsToggle;
	public GameObject PurchaseButton;

	/// <summary>A screen point on the play area.</summary>
	public static Vector3 PlayArea { get { return new Vector3(Screen.width * 0.6f, Screen.height * 0.5f, 0); } }

	/// <summary>Clears the engine, reads the saved PlayerPrefs, builds the scene with messages held, then lets it load.</summary>
	public static GameScene Load(string prefsPath)
	{
		// Order matters here. The engine is reset and the prefs path set before Build, so the new
		// objects and saved values belong to this load. LoadScene runs only after Build has wired
		// every field. GameManager.Start reads Layouts, which Build assigns last.
		Engine.Reset();
		PlayerPrefs.FilePath = prefsPath;
		var scene = new GameScene();
		scene.Build();
		Engine.LoadScene();
		return scene;
	}

	/// <summary>
	/// The sprite is blank. Only its name and size in pixels are set.
	/// </summary>
	static Sprite Blank(string name, float width, float height)
	{
		return Sprite.Create(name, width, height);
	}

	static AudioClip Clip(string name, float seconds)
	{
		// The clip is mono at 44100 samples a second, and the sample count is truncated. For
		// example, 0.3 s gives (int)13230 = 13230 samples.
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	static List<AudioClip> Clips(string name, int count, float seconds)
	{
		// Numbering starts at 1. For example, Clips("win", 2, 3) gives "win1" and "win2", each 3
		// seconds long.
		return Enumerable.Range(1, count).Select(i => Clip(name + i, seconds)).ToList();
	}

	static GameObject Obj(string name, Transform parent, float x = 0, float y = 0, params Type[] components)
	{
		// SetParent is called with worldPositionStays false, and the position is set after
		// parenting. This makes (x, y) local to the parent. With no parent the object stays at the
		// root, where local and world coordinates agree.
		var go = new GameObject(name, components);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static SpriteRenderer Draw(GameObject go, float width, float height)
	{
		// The sprite takes the object's name, and the renderer is returned so callers can set its
		// colour.
		var sr = go.AddComponent<SpriteRenderer>();
		sr.sprite = Blank(go.name, width, height);
		return sr;
	}

	/// <summary>UI lives on canvases scaled 0.01, so canvas units are hundredths of world units.</summary>
	static Transform Canvas(Transform parent, string name = "Canvas")
	{
		// Canvas units are hundredths of world units. For example, a label at (750, 420) sits 7.5
		// and 4.2 world units from the canvas origin.
		Transform canvas = Obj(name, parent, 0, 0, typeof(RectTransform)).transform;
		canvas.localScale = Vector3.one * 0.01f;
		return canvas;
	}

	static Text Label(string name, Transform parent, float x, float y, string text = "", float alpha = 1, bool outline = false)
	{
		var go = Obj(name, parent, x, y, typeof(RectTransform));
		var label = go.AddComponent<Text>();
		label.text = text;
		label.color = new Color(1, 1, 1, alpha);
		// The outline shares the text's alpha. A label that starts hidden at alpha 0 therefore
		// hides its outline too.
		if (outline) go.AddComponent<Outline>().effectColor = new Color(0, 0, 0, alpha);
		return label;
	}

	static Image Picture(string name, Transform parent, float x, float y, float fill = 1)
	{
		var image = Obj(name, parent, x, y, typeof(RectTransform)).AddComponent<Image>();
		// Pictures made with a fill of 0, such as the wind and angle images, start fully empty.
		image.fillAmount = fill;
		return image;
	}

	static ParticleSystem Particles(string name, Transform parent, float x = 0, float y = 0)
	{
		return Obj(name, parent, x, y).AddComponent<ParticleSystem>();
	}

	static SkeletonAnimation Skeleton(GameObject go, float kickTime)
	{
		var skeleton = go.AddComponent<SkeletonAnimation>();
		// All four animations are added to the skeleton's data asset. Only RunKick carries an
		// event.
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("idle", 1f));
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("Run", 0.6f));
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("WalkBackwords", 0.8f));
		// The Kick event fires at kickTime and the clip lasts 0.3 s longer. The menu hippo's 0.85
		// gives a 1.15 s clip, and the buddy's 1.16 gives 1.46 s.
		skeleton.skeletonDataAsset.animations.Add(new Spine.Animation("RunKick", kickTime + 0.3f, new EventTime("Kick", kickTime)));
		return skeleton;
	}

	void Button(string name, Transform parent, Action press)
	{
		// The object is named name plus " Button" and sits at the parent's origin. Click finds the
		// entry by the bare name and presses it only while the object is shown.
		Buttons.Add((name, Obj(name + " Button", parent, 0, 0, typeof(RectTransform)), press));
	}

	static T Layout<T>(string name, Transform parent) where T : BaseController
	{
		// The holder carries the controller and is never deactivated here. GameManager switches
		// layouts by toggling only the self child made below, so the controller's own object stays
		// active.
		var holder = Obj(name, parent);
		T layout = holder.AddComponent<T>();
		layout.self = Obj(name + " Layout", holder.transform);
		return layout;
	}

	void Build()
	{
		// Build order is forced by the references between objects. Weather comes first because the
		// playground camera reuses its clouds. Settings comes before the menu, whose settings
		// button binds Settings.OpenSettingsPannel as a delegate while building.
		Game = Obj("GameManager", null).AddComponent<GameManager>();
		Obj("InputManager", null).AddComponent<InputManager>();

		// At z -10 with an orthographic size of 5, this camera views a span 10 world units high.
		var guiCamera = Obj("GUI Camera", null).AddComponent<Camera>();
		guiCamera.transform.position = new Vector3(0, 0, -10);
		guiCamera.orthographicSize = 5;

		Obj("LocationManager", null).AddComponent<LocationManager>();
		Obj("Billing", null).AddComponent<BillingManager>();

		var weather = BuildWeather(guiCamera);
		BuildSettings();

		var splash = Layout<SplashController>("Splash", null);
		Draw(Obj("Logo", splash.self.transform), 400, 400);

		Menu = BuildMenu();
		Playground = BuildPlayground(weather);
		Leaderboard = BuildLeaderboard();

		// The order must follow the Scenes enum (Splash, Menu, Playground, Leaderboard), because
		// LayoutTransition indexes Layouts by (int)scene.
		Game.Layouts = new BaseController[] { splash, Menu, Playground, Leaderboard };
	}

	/// <summary>
	/// The clouds controller is returned so that the playground's ParalaxBackground moves the same
	/// clouds the weather holds.
	/// </summary>
	CloudsControler BuildWeather(Camera guiCamera)
	{
		Weather = Obj("Weather", null).AddComponent<WeatherController>();
		Transform w = Weather.transform;
		Weather.GeneralLight = Obj("Sun Light", w).AddComponent<Light>();
		Weather.ForegroundLight = Obj("Foreground Light", w).AddComponent<Light>();
		Weather.TrafficLights = Obj("Traffic Lights", w).AddComponent<Light>();
		Weather.Sky = Draw(Obj("Sky", w, 0, 0), 1920, 1080);
		// The sun and the moon share one position, at 5 and 3.5 world units.
		Weather.Sun = Obj("Sun", w, 5, 3.5f);
		Draw(Weather.Sun, 100, 100);
		Weather.Moon = Obj("Moon", w, 5, 3.5f);
		Draw(Weather.Moon, 80, 80);
		Weather.Crickets = Obj("Crickets", w).AddComponent<AudioSource>();
		Weather.Crickets.clip = Clip("crickets", 5);

		// Four particle systems, kept in this order.
		Weather.WeatherEffects = new[] {
			Particles("Fog", w), Particles("Light Rain", w), Particles("Heavy Rain", w), Particles("Snow", w)
		};

		var thunder = Obj("Thunder", w, 0, 3);
		Weather.Thunder = thunder.AddComponent<ThunderController>();
		Weather.Thunder.Thunderbolts = new[] { Particles("Bolt 1", thunder.transform), Particles("Bolt 2", thunder.transform) };
		// The Animator starts disabled. Its 3 s clip calls SpawnThunder by name at 1 s, so the
		// string must match a method on this object's scripts.
		var flashes = thunder.AddComponent<Animator>();
		flashes.enabled = false;
		flashes.clip = new AnimationClip { name = "thunder", length = 3 };
		flashes.clip.events.Add(new AnimationEvent { time = 1, functionName = "SpawnThunder" });

		// The cloud prefab has no parent. It is registered with Engine.Prefab rather than placed
		// in the layout.
		var cloudPrefab = new GameObject("Cloud");
		Draw(cloudPrefab, 300, 150);
		cloudPrefab.AddComponent<Rigidbody2D>().isKinematic = true;
		Engine.Prefab(cloudPrefab);

		var cloudsObj = Obj("Clouds", w);
		var clouds = cloudsObj.AddComponent<CloudsControler>();
		clouds.Cam = guiCamera;
		clouds.ActionCamera = guiCamera.transform;
		clouds.GeneralLight = Weather.GeneralLight;
		clouds.ParentObj = cloudsObj.transform;
		clouds.CloudPrefabs = new[] { cloudPrefab };
		// ParalaxBackground.Init takes the largest of this 0.5 and every plan's factor. With plans
		// of 0.3, 0.8 and 1, MaxParalax comes to 1.
		clouds.CloudsCount = 6;
		clouds.Paralax = 0.5f;
		Weather.Clouds = clouds;
		return clouds;
	}

	void BuildSettings()
	{
		var settingsObj = Obj("Settings", null);
		Transform canvas = Canvas(settingsObj.transform);
		Settings = settingsObj.AddComponent<SettingsPanel>();

		var blocker = Obj("Blocker", canvas, 0, 0, typeof(RectTransform));
		var canvasBlocker = blocker.AddComponent<CanvasBlocker>();
		blocker.AddComponent<TouchBlocker>();
		Settings.blocker = blocker;
		// A press hands the blocker a fresh event, as a tap on it would.
		Buttons.Add(("blocker", blocker, () => canvasBlocker.Action(new UnityEngine.EventSystems.BaseEventData())));

		var panel = Obj("Settings Panel", canvas, 0, 0, typeof(RectTransform));
		// The panel is a RectTransform because AddComponent was given typeof(RectTransform).
		Settings.pannel = (RectTransform)panel.transform;
		Label("Settings Title", panel.transform, 0, 150, "Settings");
		// The music switch sits 50 canvas units above the panel centre and the sounds switch 50
		// below. Both are registered as lowercase button names, "music" and "sounds".
		MusicToggle = AudioSwitch("Music", panel.transform, 50, AudioToggle.Toggles.Music);
		SoundsToggle = AudioSwitch("Sounds", panel.transform, -50, AudioToggle.Toggles.Sounds);
	}

	Toggle AudioSwitch(string name, Transform parent, float y, AudioToggle.Toggles type)
	{
		var go = Obj(name, parent, 0, y, typeof(RectTransform));
		var toggle = go.AddComponent<Toggle>();
		var audioToggle = go.AddComponent<AudioToggle>();
		audioToggle.ToggleType = type;
		// The listener is added before any press. Flipping isOn in the registered action then
		// raises onValueChanged, which reaches AudioToggle.Action with the new value.
		toggle.onValueChanged.AddListener(audioToggle.Action);
		Buttons.Add((name.ToLowerInvariant(), go, () => toggle.isOn = !toggle.isOn));
		return toggle;
	}

	MenuController BuildMenu()
	{
		var menu = Layout<MenuController>("Menu", null);
		Transform self = menu.self.transform;

		// The menu's audio source sits on self, so it is deactivated together with the menu
		// layout.
		menu.MenuSource = menu.self.AddComponent<AudioSource>();
		menu.Zastavka = Clip("intro", 4);
		menu.MainTheme = Clip("main theme", 30);

		Ground("Menu Ground", self);

		// The ball is placed at BallPosition, so the controller's stored start position and the
		// ball's real start agree.
		menu.BallPosition = new Vector3(-2, -3.69f, 0);
		menu.Ball = Obj("Menu Ball", self, menu.BallPosition.x, menu.BallPosition.y);
		menu.BallRender = Draw(menu.Ball, 60, 60);
		menu.BallRB = menu.Ball.AddComponent<Rigidbody2D>();
		// Radius 0.3 matches the ball prefab's collider.
		menu.Ball.AddComponent<CircleCollider2D>().radius = 0.3f;

		menu.Hippo = Obj("Menu Hippo", self, -7, -4);
		Skeleton(menu.Hippo, 0.85f);
		menu.HippoScr = menu.Hippo.AddComponent<MenuHippo>();
		menu.HippoScr.KickSound = Clip("kick", 0.3f);

		LevitatingClouds(self);

		Transform canvas = Canvas(self);
		Button("play", canvas, menu.ButtonPlay);
		// GameManager.Instance is read at press time, inside the lambda. At build time it is still
		// unset, because Awake runs only after LoadScene.
		Button("leaderboard", canvas, () => GameManager.Instance.LayoutTransition(GameManager.Scenes.Leaderboard));
		// This delegate is bound now, so Settings must already exist.
		Button("settings", canvas, Settings.OpenSettingsPannel);

		// PurchaseButton is kept as a field as well as registered under "remove-ads".
		PurchaseButton = Obj("Remove Ads", canvas, 0, -300, typeof(RectTransform));
		var purchase = PurchaseButton.AddComponent<PurchaseButton>();
		Buttons.Add(("remove-ads", PurchaseButton, purchase.Action));
		return menu;
	}

	PlaygroundController BuildPlayground(CloudsControler clouds)
	{
		var playground = Layout<PlaygroundController>("Playground", null);
		Transform self = playground.self.transform;

		playground.PlaygroundSoundsSource = playground.self.AddComponent<AudioSource>();
		playground.PlaygroundMusicSource = playground.self.AddComponent<AudioSource>();
		playground.MusicFon = Clip("playground music", 30);
		playground.CoinShower = Clip("coin shower", 1);
		playground.WinSound = Clips("win", 2, 3);
		playground.Whistle = Clips("whistle", 2, 0.5f);
		// Coins4Ball is set to 5.
		playground.Coins4Ball = 5;
		playground.ScoreColors = new List<Color> { Color.white, Color.red };
		playground.GolgBallColor = new Color(1, 0.85f, 0);

		// The player is built before the labels, because the wind and angle pictures below are
		// assigned to Player.
		Player = BuildPlayer(playground, self);
		LevitatingClouds(self);
		// BuildCamera reads Player.TargetParrent, so it must run after BuildPlayer.
		BuildCamera(self, clouds);

		Transform canvas = Canvas(self);
		playground.BallsTxt = Label("Balls", canvas, -750, 420);
		playground.ScoreTxt = Label("Score", canvas, 0, 420);
		playground.CoinsTxt = Label("Coins", canvas, -550, 420);
		playground.BestScoreTxt = Label("Best Score", canvas, 750, 420);
		playground.WindForceTxt = Label("Wind", canvas, 0, 330);
		// Labels built with alpha 0 start hidden. Visible treats alpha below 0.01 as not shown.
		playground.MessageTxt = Label("Message", canvas, 0, 100, "", 0, true);
		playground.FeaverTxt = Label("Bonus Message", canvas, 0, 200, "", 0);
		playground.GoalTxt = Label("Goal", canvas, 0, 0, "", 0);
		playground.ScoreAdderTxt = Label("Score Adder", canvas, 250, 420, "", 0, true);
		playground.WindGroup = (RectTransform)Obj("Wind Group", canvas, 0, 280, typeof(RectTransform)).transform;
		Player.WindImgLeft = Picture("Wind Left", playground.WindGroup, -100, 0, 0).gameObject;
		Player.WindImgRight = Picture("Wind Right", playground.WindGroup, 100, 0, 0).gameObject;
		playground.CoinsBuffer = (RectTransform)Obj("Coins Buffer", canvas, -550, 360, typeof(RectTransform)).transform;
		playground.BallImg = Picture("Ball Icon", canvas, -800, 420);
		// The ball icon is scaled to 0.6.
		playground.BallImg.transform.localScale = Vector3.one * 0.6f;
		playground.BallsFillImg = Picture("Balls Fill", canvas, -650, 360, 0);
		Player.AngleImg = Picture("Angle", canvas, 0, 0, 0);
		playground.CoinsRain = Particles("Coins Rain", self, 0, 5);
		playground.BallsRain = Particles("Balls Rain", self, 0, 5);
		playground.BallShoot = Obj("Ball Shoot", canvas, -700, -300, typeof(RectTransform));

		playground.HugeScore = Obj("Huge Score", self, 0, 0);
		playground.HugeScore.AddComponent<HugeScoreScr>();
		// The huge score text sits on its own canvas under HugeScore. Scaling that object to zero
		// therefore hides the text through lossyScale in Shown.
		playground.ScoreHugeTxt = Label("Huge Score Text", Canvas(playground.HugeScore.transform), 0, 0);

		// "pause" shows the pause panel and "resume" hides it. Both call ShowPause.
		Button("pause", canvas, () => playground.ShowPause(true));

		// The anchor is 1050 canvas units, or 10.5 world units, left of the canvas origin. The
		// resume button counts as pressable only once Shown finds it within GetScreen's bounds.
		var pauseAnchor = Obj("Pause Anchor", canvas, -1050, 0, typeof(RectTransform));
		playground.PauseBuffer = Obj("Pause Panel", pauseAnchor.transform, 0, 0, typeof(RectTransform));
		Label("Paused", playground.PauseBuffer.transform, 0, 100, "Paused");
		Button("resume", playground.PauseBuffer.transform, () => playground.ShowPause(false));
		// The pause fade is a full-screen black sprite, fully transparent and inactive at first.
		playground.PauseFade = Obj("Pause Fade", self, 0, 0);
		Draw(playground.PauseFade, 1920, 1080).color = new Color(0, 0, 0, 0);
		playground.PauseFade.AddComponent<FadeScr>();
		playground.PauseFade.SetActive(false);

		// The win fade is a second transparent black overlay, also inactive at first.
		var fade = Obj("Win Fade", self, 0, 0);
		playground.FadeWinScreen = Draw(fade, 1920, 1080);
		playground.FadeWinScreen.color = new Color(0, 0, 0, 0);
		fade.AddComponent<FadeScr>();
		fade.SetActive(false);

		// The win screen starts 12 units above the layout's origin. Its buttons pass Click's check
		// only while Shown places them inside GetScreen's bounds.
		playground.WinScreen = Obj("Win Screen", self, 0, 12);
		Transform winCanvas = Canvas(playground.WinScreen.transform);
		Label("Win Title", winCanvas, 0, 150, "Well done!");
		playground.WinScoreTxt = Label("Win Score", winCanvas, 0, 50);
		Button("continue", winCanvas, playground.HideWinScreen);
		Button("restart", winCanvas, () => GameManager.Instance.LayoutTransition(GameManager.Scenes.Playground));
		// "menu" is registered again on the leaderboard. Click presses the first entry with that
		// name that is shown, and both entries do the same thing.
		Button("menu", winCanvas, () => GameManager.Instance.LayoutTransition(GameManager.Scenes.Menu));
		return playground;
	}

	PlayerController BuildPlayer(PlaygroundController playground, Transform self)
	{
		var player = Obj("Player", self).AddComponent<PlayerController>();
		// These are the player's tuning values.
		player.BallsPerLevel = 5;
		player.TargetsPerBoss = 5;
		player.GainSpeed = 60;
		player.PlayerForce = 750;
		player.Time4Reload = 1;
		player.HitsForFeaver = 3;
		player.ClearHitTexts = new List<string> { "Fire ball!", "On fire!" };

		player.GainSound = Clip("gain", 1.5f);
		player.BallHit = Clips("ball hit", 2, 0.3f);
		player.CanHit = Clips("can hit", 2, 0.4f);
		player.PopavSnd = Clips("popav", 2, 0.6f);
		player.CoinsSound = Clips("coin", 2, 0.3f);
		player.Footsteps = Clip("footsteps", 1);
		// The player uses two audio sources, so can sounds and the gain sound can play at once.
		player.BankaSource = player.gameObject.AddComponent<AudioSource>();
		player.GainSource = player.gameObject.AddComponent<AudioSource>();

		// The three can sprite pairs are named "can 1" to "can 3" and "can crashed 1" to "can
		// crashed 3". BankaSmash reuses the first crashed sprite.
		player.CanSprites = Enumerable.Range(1, 3).Select(i => new PlayerController.CanSprite {
			Can = Blank("can " + i, 40, 60), CanCrashed = Blank("can crashed " + i, 40, 50) }).ToArray();
		player.BankaSmash = player.CanSprites[0].CanCrashed;

		// One ring prefab is made for each BonusRingScrpt.Type value, in the enum's declared
		// order.
		foreach (BonusRingScrpt.Type type in Enum.GetValues(typeof(BonusRingScrpt.Type)))
			player.RingsPool.Add(RingPrefab(type));
		player.BallPrefab = BallPrefab();
		player.TargetPrefab = TargetPrefab();

		Ground("Ground", self);
		// The walls at x = -12 and 12 are tagged "Wall" and use trigger colliders.
		foreach (float x in new[] { -12f, 12f })
		{
			var wall = Obj("Wall", self, x, 0);
			wall.tag = "Wall";
			Draw(wall, 100, 1080);
			wall.AddComponent<PolygonCollider2D>().isTrigger = true;
		}

		// The play layer is a ParalaxPlan with factor 1 and empty tile arrays. Targets are
		// parented to it, so they move with this plan.
		var playLayer = Obj("Play Layer", self);
		var playPlan = playLayer.AddComponent<ParalaxPlan>();
		playPlan.secondPlanParalax = 1;
		playPlan.BackgroundGroup = playLayer.transform;
		playPlan.BacksT = new Transform[0];
		playPlan.BacksSR = new SpriteRenderer[0];
		playPlan.Sprites = new Sprite[0];
		player.TargetParrent = playLayer.transform;

		// Both flags start inactive, with a transparent sprite.
		player.RedFlag = Flag("Red Flag", self, -6);
		player.BlueFlag = Flag("Blue Flag", self, -5.5f);
		player.KickButton = Obj("Kick Button", self);
		player.ArrowTransform = Obj("Arrow", self).transform;
		player.Boom = Particles("Boom", self);

		// The buddy's skeleton kicks at 1.16 s into RunKick.
		var buddy = Obj("Buddy", self, -8, -3.6f);
		Skeleton(buddy, 1.16f);
		player.BuddySkeleton = buddy.AddComponent<BuddyAnim>();
		player.BuddySkeleton.KickSound = Clip("kick", 0.3f);

		// TuochControll sits on its own object under the playground layout.
		Obj("Play Area", self).AddComponent<TuochControll>();
		return player;
	}

	static void LevitatingClouds(Transform parent)
	{
		// The three clouds land at x -5, 0 and 5, and at y 2.5, 3 and 3.5.
		for (int i = 0; i < 3; i++)
		{
			var cloud = Obj("Levitating Cloud " + (i + 1), parent, -5 + i * 5, 2.5f + i * 0.5f);
			Draw(cloud, 300, 150);
			cloud.AddComponent<CloudLevitateScr>();
		}
	}

	/// <summary>The ground's top is one unit above the bottom of the screen.</summary>
	static void Ground(string name, Transform parent)
	{
		// Both the menu and the playground call this, so each gets its own ground tagged "Ground"
		// with a solid, non-trigger collider.
		var ground = Obj(name, parent, 0, -4.5f);
		ground.tag = "Ground";
		Draw(ground, 1920, 100);
		ground.AddComponent<PolygonCollider2D>();
	}

	static GameObject Flag(string name, Transform parent, float x)
	{
		// Each flag sits at y -3.5, and its Animator holds a 1 s "wave" clip.
		var flag = Obj(name, parent, x, -3.5f);
		Draw(flag, 40, 30).color = new Color(1, 1, 1, 0);
		flag.AddComponent<Animator>().clip = new AnimationClip { name = "wave", length = 1 };
		flag.SetActive(false);
		return flag;
	}

	static GameObject BallPrefab()
	{
		var ball = new GameObject("Ball");
		ball.tag = "Ball";
		// The ball prefab's sprite starts transparent. Its collider radius of 0.3 matches the menu
		// ball.
		Draw(ball, 60, 60).color = new Color(1, 1, 1, 0);
		ball.AddComponent<Rigidbody2D>();
		ball.AddComponent<CircleCollider2D>().radius = 0.3f;
		ball.AddComponent<BallController>();
		// The fire particles are a child of the ball, so they follow it.
		Obj("Fire", ball.transform).AddComponent<ParticleSystem>();
		Engine.Prefab(ball);
		return ball;
	}

	static GameObject RingPrefab(BonusRingScrpt.Type type)
	{
		// The name comes from the enum value, such as the value's name followed by " Ring".
		var ring = new GameObject(type + " Ring");
		Draw(ring, 80, 80);
		// The ring's collider is a trigger of radius 0.4.
		var area = ring.AddComponent<CircleCollider2D>();
		area.radius = 0.4f;
		area.isTrigger = true;
		ring.AddComponent<BonusRingScrpt>().type = type;
		Engine.Prefab(ring);
		return ring;
	}

	static GameObject TargetPrefab()
	{
		var target = new GameObject("Target");
		// GatesScr receives the board, can and coin colliders, which are built as children below.
		var gates = target.AddComponent<GatesScr>();
		Draw(Obj("Stick", target.transform), 20, 200);
		Draw(Obj("Shadow", target.transform), 60, 20);

		var board = Obj("Board", target.transform);
		board.tag = "Board";
		Draw(board, 80, 10);
		gates.BoardColl = board.AddComponent<PolygonCollider2D>();

		// The can is a child of the board. It carries a kinematic body and BankaScr.
		var banka = Obj("Banka", board.transform);
		banka.tag = "Banka";
		Draw(banka, 40, 60);
		gates.BankaColl = banka.AddComponent<PolygonCollider2D>();
		banka.AddComponent<Rigidbody2D>().isKinematic = true;
		banka.AddComponent<BankaScr>();

		var coin = Obj("coin", target.transform);
		Draw(coin, 40, 40);
		gates.CoinColl = coin.AddComponent<CircleCollider2D>();
		gates.CoinColl.radius = 0.2f;
		gates.CoinColl.isTrigger = true;
		// The coin's collider is a trigger of radius 0.2, and its Animator holds a 1 s "spin"
		// clip.
		coin.AddComponent<Animator>().clip = new AnimationClip { name = "spin", length = 1 };
		coin.AddComponent<CoinScr>();

		// The target prefab is left inactive before it is registered.
		target.SetActive(false);
		Engine.Prefab(target);
		return target;
	}

	void BuildCamera(Transform self, CloudsControler clouds)
	{
		var camObj = Obj("Main Camera", self, 0, 0);
		camObj.tag = "MainCamera";
		// The world position is set after parenting, so the camera ends at z -10 whatever the
		// parent's placement.
		camObj.transform.position = new Vector3(0, 0, -10);
		var cam = camObj.AddComponent<Camera>();
		cam.orthographicSize = 5;
		var controller = camObj.AddComponent<CameraController>();
		controller.Cam = cam;
		// With the maximum and minimum size both 5, the camera's size cannot vary.
		controller.CamMaxSize = 5;
		controller.CamMinSize = 5;
		controller.Paralax = camObj.AddComponent<ParalaxBackground>();
		controller.Paralax.Clouds = clouds;

		// The three decoration prefabs are made once and shared by both background plans.
		var decorationPrefabs = new[] { "Bush", "Tree", "House" }.Select(name =>
		{
			var prefab = new GameObject(name);
			Draw(prefab, 120, 120);
			Engine.Prefab(prefab);
			return prefab;
		}).ToArray();

		var plans = new List<ParalaxPlan>();
		// The near plan moves at 0.8 and the far one at 0.3. The play layer, added last, moves at
		// 1.
		float[] factors = { 0.3f, 0.8f };
		for (int p = 0; p < factors.Length; p++)
		{
			var planObj = Obj("Background " + (p + 1), self, 0, 0);
			var plan = planObj.AddComponent<ParalaxPlanDecorated>();
			plan.secondPlanParalax = factors[p];
			plan.y_max_shift = 0.5f;
			plan.BackgroundGroup = planObj.transform;
			// ToArray runs the lambda at once, while p still holds this iteration's value. The
			// names come out as "background 1.1" through "background 2.3".
			plan.Sprites = Enumerable.Range(1, 3).Select(i => Blank("background " + (p + 1) + "." + i, 600, 540)).ToArray();
			// Each plan gets four tiles, each with its own transform and renderer.
			plan.BacksT = new Transform[4];
			plan.BacksSR = new SpriteRenderer[4];
			for (int i = 0; i < 4; i++)
			{
				var tile = Obj("Tile " + (i + 1), planObj.transform);
				plan.BacksT[i] = tile.transform;
				plan.BacksSR[i] = Draw(tile, 600, 540);
			}
			var positions = new[] { new Vector2(-2, -1), new Vector2(0, -1), new Vector2(2, -1) };
			// Each of the three sprites gets the same three decoration positions, spaced 2 units
			// apart at y -1.
			plan.BackgroundDecPos = plan.Sprites.Select(s => new ParalaxPlanDecorated.BackDecorPos(positions)).ToList();
			// For each sprite index and each position index, any of the three decorations may be
			// used.
			plan.DecPrefabFixed = Enumerable.Range(0, plan.Sprites.Length).Select(s => new ParalaxPlanDecorated.BackDecorFixed(s,
				Enumerable.Range(0, positions.Length).Select(pos => new ParalaxPlanDecorated.BackDecorFixedPos(pos, decorationPrefabs)).ToArray())).ToArray();
			plan.DecPrefab = decorationPrefabs;
			// DecFixedChance is 0 and emptyDecorationChance is 0.2.
			plan.DecFixedChance = 0;
			plan.emptyDecorationChance = 0.2f;
			plans.Add(plan);
		}
		// The play layer's plan is appended last, after both decorated plans.
		plans.Add(Player.TargetParrent.GetComponent<ParalaxPlan>());
		controller.Paralax.ParalaxPlans = plans.ToArray();
	}

	LeaderboardController BuildLeaderboard()
	{
		var board = Layout<LeaderboardController>("Leaderboard", null);
		Transform self = board.self.transform;
		board.source = board.self.AddComponent<AudioSource>();
		board.music = Clip("leaderboard music", 30);
		board.moving_up_sound = Clip("moving up", 0.5f);

		// The two frames sit at y -3 and 3 and are returned as transforms.
		board.frames = new[] { -3f, 3f }.Select(y =>
		{
			var frame = Obj("Frame", self, 0, y);
			Draw(frame, 400, 60);
			return frame.transform;
		}).ToArray();

		Transform canvas = Canvas(self);
		// The window group sits 10 canvas units, or 0.1 world units, above the canvas centre. Both
		// pages are its children.
		board.window_group = (RectTransform)Obj("Window Group", canvas, 0, 10, typeof(RectTransform)).transform;
		board.leaderboard_page = Obj("Leaderboard Page", board.window_group);
		board.player_score_page = Obj("Player Score Page", board.window_group);
		board.user_score_parent = (RectTransform)Obj("Rows", board.leaderboard_page.transform, 0, 0, typeof(RectTransform)).transform;
		board.loading_animation = Obj("Loading", board.leaderboard_page.transform);

		var nameField = Obj("Name Field", board.player_score_page.transform, 0, 100, typeof(RectTransform));
		board.player_name_field = nameField.AddComponent<InputField>();
		Label("Best Score Title", board.player_score_page.transform, 0, 0, "Best score");
		board.player_score_text = Label("Player Score", board.player_score_page.transform, 0, -60);
		// The message label starts hidden at alpha 0.
		board.message_text = Label("Leaderboard Message", canvas, 0, -380, "", 0);

		board.leaderboard_bookmark = Obj("Leaderboard Bookmark", canvas, -300, 400, typeof(RectTransform));
		board.player_score_bookmark = Obj("Player Score Bookmark", canvas, 300, 400, typeof(RectTransform));
		board.post_score_bookmark = Obj("Post Score Bookmark", canvas, 0, -300, typeof(RectTransform));
		// Both bookmarks pass their switch method to MovingWindowGroup, rather than switching
		// pages directly.
		Buttons.Add(("to-leaderboard", board.leaderboard_bookmark, () => board.MovingWindowGroup(board.SwitchToLeaderboard)));
		Buttons.Add(("to-score", board.player_score_bookmark, () => board.MovingWindowGroup(board.SwitchToPlayerScore)));
		Buttons.Add(("post", board.post_score_bookmark, board.PostScore));
		Button("menu", canvas, () => GameManager.Instance.LayoutTransition(GameManager.Scenes.Menu));

		// The row and delimiter prefabs are registered with Engine.Prefab and are not parented to
		// the layout.
		board.user_score_prefab = RowPrefab();
		var delimiter = new GameObject("Delimiter", typeof(RectTransform));
		Label("Dots", delimiter.transform, 0, 0, "...");
		Engine.Prefab(delimiter);
		board.delimiter_prefab = delimiter;
		return board;
	}

	static GameObject RowPrefab()
	{
		// Rank, name and score are laid out across the row at x -400, 0 and 400.
		var row = new GameObject("Row", typeof(RectTransform));
		var score = row.AddComponent<LeaderboardUserScore>();
		score.rank_text = Label("Rank", row.transform, -400, 0);
		score.name_text = Label("Name", row.transform, 0, 0);
		score.score_text = Label("Score", row.transform, 400, 0);
		Engine.Prefab(row);
		return row;
	}

	/// <summary>A Text shows when it is opaque enough and its object is shown.</summary>
	public static bool Visible(Text text)
	{
		// An alpha below 0.01 counts as hidden, even when the object is shown.
		return text.color.a >= 0.01f && Shown(text.gameObject);
	}

	/// <summary>Active, not scaled away and on screen.</summary>
	static bool Shown(GameObject go)
	{
		// lossyScale includes every parent, so a child of an object scaled to zero also counts as
		// hidden. The bounds check is inclusive.
		Vector3 scale = go.transform.lossyScale;
		Vector3 p = go.transform.position;
		return go.activeInHierarchy && Math.Abs(scale.x) >= 1e-4f && Math.Abs(scale.y) >= 1e-4f
			&& p.x >= GetScreen.left && p.x <= GetScreen.right && p.y >= GetScreen.bottom && p.y <= GetScreen.top;
	}

	/// <summary>The current layout, the weather, the current target's place, then every visible Text and input field as name: text.</summary>
	public IEnumerable<string> Show()
	{
		yield return "Layout: " + Game.gSceneName;
		yield return "Weather: " + Weather.Conditions + ", " + Weather.Period + ", sun light " + Weather.GeneralLight.intensity.ToString("0.00");
		// The target line appears only on the playground and only while a target exists.
		if (Game.gSceneName == GameManager.Scenes.Playground && Player.CurrentTarget != null)
			yield return "Target: " + Player.CurrentTarget.transform.position;
		foreach (Text text in Engine.FindAll<Text>())
			if (Visible(text)) yield return text.name + ": " + text.text.Replace("\n", " ");
		foreach (InputField field in Engine.FindAll<InputField>())
			if (Shown(field.gameObject)) yield return field.name + ": " + field.text;
	}

	/// <summary>Presses a button if it is shown; false when it is not.</summary>
	public bool Click(string name)
	{
		// Entries are checked in the order they were registered. The first entry with the name
		// that is shown is pressed, and others with the same name are skipped.
		foreach (var button in Buttons)
		{
			if (button.name != name || !Shown(button.button)) continue;
			button.press();
			return true;
		}
		return false;
	}

	/// <summary>Presses the play area, holds it for the given seconds, releases it.</summary>
	public void Touch(float seconds)
	{
		// The press and the release use the same play-area point.
		Input.SetMouse(true, PlayArea);
		Engine.Run(seconds);
		Input.SetMouse(false, PlayArea);
		// The extra frame lets Update see the release, since InputManager checks GetMouseButtonUp
		// only there.
		Engine.Frame(Engine.FrameTime);
	}

	public void Type(string text)
	{
		// The text is set directly, so the field's edit events do not run.
		Leaderboard.player_name_field.text = text;
	}
}
