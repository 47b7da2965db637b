/*
 * Runs the main menu. Init loads the saved best score and name into PlaygroundController, places
 * the hippo and plays the Zastavka clip, after which Process starts MainTheme on a loop.
 * ButtonPlay locks input and starts the hippo's run; the hippo's Kick animation event calls
 * BallFlight, which knocks the ball away and changes scene half a second later. Release puts the
 * ball, the hippo and the flags back for the next visit.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class MenuController : BaseController
{
    public static MenuController Instance;
    public AudioSource MenuSource;
    public AudioClip Zastavka;
    public AudioClip MainTheme;
    public bool SoundTrigger;

    public bool isHitting = false;
    public GameObject Hippo;
    public GameObject Ball;
    public Rigidbody2D BallRB;
    public SpriteRenderer BallRender;
    public Vector3 BallPosition;
    public MenuHippo HippoScr;
    public bool PlayPressed = false;
    // Use this for initialization
    void Awake () {
        Instance = this;
    }

    public override void Init()
    {

        // The defaults are 0 and "Player" when nothing has been saved.
        PlaygroundController.Instance.BestScoreInt = PlayerPrefs.GetInt("BestScore", 0);
        PlaygroundController.Instance.PlayerName = PlayerPrefs.GetString("Player", "Player");

        HippoScr.Init();

        AudioController.PlayMusic(MenuSource, Zastavka);
        // Tells Process to switch to MainTheme once the intro clip stops playing.
        SoundTrigger = true;

        ObtavelPushService.Instance.PSInit("icon_app", "New Message!", string.Empty); 
    }	

    #region Buttons
    public void ButtonPlay()
    {
        // PlayPressed is set by the first press and cleared in Release, so Play runs once per visit.
        if (!PlayPressed)
        {
            Debug.Log("ButtonPlay");
            PlayPressed = true;
            InputManager.Instance.LockListener(true);
            HippoScr.Run();
        }
    }
	#endregion

	public void BallFlight()
    {
        // Stops a second Kick event from launching the ball again and scheduling another
        // transition.
        if (!isHitting)
        {
            isHitting = true;
            // Random.Range with ints excludes the upper bound, so Hit is a valid index into a
            // non-empty list.
            int Hit = Random.Range(0, PlayerController.Instance.BallHit.Count);
            AudioController.PlaySound(PlayerController.Instance.BallHit[Hit]);
            BallRB.AddForce(new Vector2(20, 8), ForceMode2D.Impulse);
            BallRB.angularVelocity = -300;
            // The final true makes the 0.5 s delay ignore Time.timeScale.
            DOVirtual.DelayedCall(0.5f, () =>
            {
                GameManager.Instance.LayoutTransition(GameManager.Scenes.Playground);
            }, true);
        }
    }

    public override void Release()
    {
        Ball.transform.position = BallPosition;
        BallRB.velocity = Vector2.zero;
        BallRB.angularVelocity = 0;
        isHitting = false;
        PlayPressed = false;
        SoundTrigger = false;
        // Puts the hippo 5 units left of the ball and half the ball's height below its centre.
        Hippo.transform.position = new Vector3(
                                        Instance.BallPosition.x - 5f,
                                        Instance.BallPosition.y - Instance.BallRender.bounds.size.y * 0.5f,
                                        Instance.BallPosition.z);
    }

    public override void Process()
    {
        // Clearing the trigger makes this switch happen once; MainTheme then loops.
        if (SoundTrigger && !MenuSource.isPlaying)
        {
            SoundTrigger = false;
            AudioController.PlayMusic(MenuSource, MainTheme,true);
        }
    }
}
