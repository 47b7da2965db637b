using UnityEngine;

/// <summary>
/// The start of the game: switches between the layouts, one BaseController per scene, pauses the
/// game and drives the current layout's Process every frame.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public enum Scenes { Splash, Menu, Playground, Leaderboard }

	public Scenes gSceneName;
	public bool gPaused;

	// Indexed by Scenes.
	public BaseController[] Layouts;

	BaseController current;

	void Awake()
	{
		Instance = this;
		AudioController.Init();
	}

	void Start()
	{
		foreach (BaseController layout in Layouts)
			layout.self.SetActive(false);

		BillingManager.Instance.MapSKU();
		LayoutTransition(Scenes.Splash);
	}

	public void LayoutTransition(Scenes scene)
	{
		if (current != null)
		{
			current.Release();
			current.self.SetActive(false);
		}

		gSceneName = scene;
		current = Layouts[(int)scene];
		current.self.SetActive(true);
		InputManager.Instance.LockListener(false);
		current.Init();
	}

	public void Pause(bool pause)
	{
		gPaused = pause;
		Time.timeScale = pause ? 0 : 1;
		AudioController.Pause(pause);
	}

	void Update()
	{
		if (current != null)
			current.Process();
	}
}
