/*
 * Runs the in-level HUD and session state: the score with its multiplier and saved best, the ball
 * count, coins that turn into bonus balls, and the pause, win and message overlays, all animated
 * with DOTween. Init resets the counters and then initialises the camera, player and weather
 * controllers in that order. Process advances the player and weather only while not paused, and
 * Release snaps every overlay back and kills all tweens. Coins arrive through the
 * CoinScr.CoinTaken event while the component is enabled. Several bool flags make a second call
 * during a running animation be dropped until that tween's callback clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;

public class PlaygroundController : BaseController
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance; the methods here also read their own
    /// counters through it.
    /// </summary>
    public static PlaygroundController Instance;

    public Text BallsTxt, ScoreTxt, ScoreHugeTxt, CoinsTxt, WinScoreTxt, BestScoreTxt, MessageTxt, FeaverTxt, GoalTxt, ScoreAdderTxt, WindForceTxt;

    [HideInInspector]
    public int BallsInt = 0, ScoreInt = 0, CoinsInt = 0, BestScoreInt = 0, ScoreMultiply;

    public SpriteRenderer FadeWinScreen;

    public List<AudioClip> WinSound = new List<AudioClip>();
    public string PlayerName;

    public RectTransform CoinsBuffer;
    public GameObject WinScreen;
    public GameObject PauseBuffer, PauseFade;
    public List<AudioClip> Whistle = new List<AudioClip>();
    public List<Tween> Tweens;
    public AudioSource PlaygroundSoundsSource;
    public AudioSource PlaygroundMusicSource;
    public AudioClip MusicFon, CoinShower;

    public GameObject BallShoot, HugeScore;
    public bool PausePressed;

    public Image BallImg, BallsFillImg;
    public ParticleSystem CoinsRain;
    public ParticleSystem BallsRain;

    /// <summary>
    /// Coins needed for one bonus ball; AddCoin compares CoinsInt against it and divides by it for
    /// the fill fraction.
    /// </summary>
    public int Coins4Ball;
    private float coinsTimer = 0;
    private bool coinBufferHide;

    public List<Color> ScoreColors = new List<Color>();

    public Color GolgBallColor;

    public RectTransform WindGroup;

    /// <summary>
    /// ShowGoal places the goal text at 50 times this vector in anchored UI units; the z component
    /// is dropped.
    /// </summary>
    public Vector3 TargetPos;

    /// <summary>
    /// True while the score-adder animation runs; ScoreAdder ignores calls until the final move
    /// tween clears it.
    /// </summary>
    bool adderonScreen;
    /// <summary>
    /// True while a bonus message is shown; ShowBonusMessage drops new messages until the tween
    /// completes.
    /// </summary>
    bool showingMessage;
    /// <summary>
    /// True while the pause panel slides in or out; ShowPause ignores every call meanwhile.
    /// </summary>
    bool pauseInProgress;
    /// <summary>
    /// True from AnimateBonusBall until its count-down finishes; AddCoin neither grants a ball nor
    /// starts another animation meanwhile.
    /// </summary>
    bool bonusBallInProgress;


    /// <summary>
    /// Only ScoreUp sets this and nothing in this class clears it, so "New Record!!!" shows at most
    /// once per instance.
    /// </summary>
    bool record;

	void Awake ()
    {
		Instance = this;
	}

    /// <summary>
    /// AddCoin is subscribed while enabled, and OnDisable removes the same handler, so a disabled
    /// controller receives no coins.
    /// </summary>
    private void OnEnable()
    {
        CoinScr.CoinTaken += AddCoin;
    }

    private void OnDisable()
    {
        CoinScr.CoinTaken -= AddCoin;
    }

    /// <summary>
    /// Reads the best score from PlayerPrefs, defaulting to 0 when none is saved, and writes every
    /// counter to its text before the sub-controllers start.
    /// </summary>
    public override void Init()
    {

        ScoreInt = 0;
        ScoreMultiply = 1;
        CoinsInt = 0;
        BallsInt = 0;

        Tweens = new List<Tween>();

        HugeScore.SetActive(false);

        // BallsPerLevel is read from PlayerController before PlayerController.Init runs below, so
        // the player controller must already exist when this runs.
        BallsInt = PlayerController.Instance.BallsPerLevel;

        BallsTxt.text = BallsInt.ToString();
        ScoreTxt.text = ScoreInt.ToString();
        CoinsTxt.text = CoinsInt.ToString();
        WindForceTxt.text = PlayerController.Instance.WindForce.ToString();

        BestScoreInt = PlayerPrefs.GetInt("BestScore", 0);
        BestScoreTxt.text = BestScoreInt.ToString();

        // The sub-controllers are initialised only after this controller's counters and texts are
        // set.
        CameraController.Instance.Init();
        PlayerController.Instance.Init();
        WeatherController.Instance.Init();

        AudioController.PlayMusic(PlaygroundMusicSource, MusicFon, true);
    }

    /// <summary>
    /// Adds score times ScoreMultiply; with score 5 and multiplier 2, ScoreInt grows by 10 and the
    /// adder shows "+ 10".
    /// </summary>
    public void ScoreUp(int score)
    {
        ScoreInt += score * ScoreMultiply;

        ScoreAdder((score * ScoreMultiply).ToString());

        ScoreTxt.text = ScoreInt.ToString();
        ScoreHugeTxt.text = ScoreInt.ToString();

        // Resetting to unit scale before each punch keeps repeated hits from compounding the
        // scale; the punch strength is picked between 0.8 and 1.2.
        if (HugeScore.activeInHierarchy)
        {

            HugeScore.transform.localScale = Vector3.one;
            var horiInt = UnityEngine.Random.Range(0.8f, 1.2f);
            HugeScore.transform.DOPunchScale(Vector3.one * horiInt, 0.5f, 1, 0.5f);
            
        }

        // The best score is written to PlayerPrefs and saved on every score that beats it, not
        // only when the level ends.
        if(ScoreInt > BestScoreInt)
        {
           
            BestScoreInt = ScoreInt;
            BestScoreTxt.text = BestScoreInt.ToString();

            if (!record)
            {
                record = true;
                ShowBonusMessage("New Record!!!");
            }
                
                

            PlayerPrefs.SetInt("BestScore", BestScoreInt);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Called when the bonus-ball count-down ends: shows the already incremented BallsInt, shakes
    /// its text by a random angle from -90 to 89 degrees, returns the ball icon to 0.6 scale and
    /// stops the ball particles.
    /// </summary>
    public void PlusBallEffect()
    {
        var rotTime = 1f;

        BallsTxt.text = Instance.BallsInt.ToString();

        BallsTxt.gameObject.GetComponent<RectTransform>().DOPunchRotation(new Vector3(0,0,UnityEngine.Random.Range(-90,90)),rotTime,10);

        BallImg.DOColor(Color.white, rotTime);
        BallImg.gameObject.GetComponent<RectTransform>().DOScale(Vector3.one * 0.6f, rotTime).SetEase(Ease.InOutBounce);

        BallsRain.Stop();
    }

    /// <summary>
    /// Handler for CoinScr.CoinTaken; counts the coin, plays a sound and updates the fill bar
    /// toward the next bonus ball.
    /// </summary>
    private void AddCoin(CoinScr coin)
    {
        CoinsInt++;
        
        // A ball is granted as soon as the coin count reaches Coins4Ball; the coin counter itself
        // is reduced later by the AnimateBonusBall tween, and coins taken meanwhile grant none.
        if(CoinsInt >= Coins4Ball && !bonusBallInProgress)
        {
            BallsInt++;
        }

        CoinsTxt.text = CoinsInt.ToString();

        // The coin's object is handed to PlayerController.RealeseItems.
        PlayerController.Instance.RealeseItems.Add(coin.gameObject);

        // Integer Random.Range excludes its upper bound, so any index of a non-empty CoinsSound
        // list can be picked.
        var rndInt = UnityEngine.Random.Range(0, PlayerController.Instance.CoinsSound.Count);

        AudioController.PlaySound(PlayerController.Instance.CoinsSound[rndInt], Vector3.zero);

        

        // Same test as the increment above; bonusBallInProgress is still false here, so the extra
        // ball and its animation always start together.
        if (CoinsInt >= Coins4Ball && !bonusBallInProgress)
        {

            AnimateBonusBall();

        }
        else
        {

            coinsTimer = 0;
            coinBufferHide = false;

        }

        // With 7 coins and Coins4Ball 10 the bar fills to 0.7; above the threshold the fraction
        // exceeds 1 until the count-down lowers CoinsInt.
        var fillPrecent = (float)CoinsInt/Coins4Ball;

        BallsFillImg.DOFillAmount(fillPrecent,0.5f);
    }

    public void MinusBall()
    {
        BallsInt--;

        BallsTxt.text = Instance.BallsInt.ToString();
    }


    #region Messages
    /// <summary>
    /// Shows mess on FeaverTxt unless a bonus message is already up; a blocked message is dropped,
    /// not queued, and in both modes the text fades out over 0.3 s when the timing tween completes.
    /// </summary>
    public void ShowBonusMessage(string mess,float time = 2, bool PunchScale = true)
    {
        if (!showingMessage)
        {
            showingMessage = true;

            var messageObj = FeaverTxt.gameObject.GetComponent<RectTransform>();

            FeaverTxt.DOFade(1, 0.3f);

            FeaverTxt.text = mess;

            messageObj.localScale = Vector3.one;
            messageObj.rotation = Quaternion.Euler(Vector3.zero);

            // Integer Random.Range gives a tilt from -25 to 24 degrees.
            var vertInt = UnityEngine.Random.Range(-25, 25);

            if (PunchScale)
            {

                messageObj.DOPunchRotation(new Vector3(messageObj.transform.rotation.eulerAngles.x, messageObj.transform.rotation.eulerAngles.y, vertInt),
                    1, 3, 0.5f);


                // This punch lasts the full time seconds, and its completion, not the shorter
                // rotation, ends the message.
                messageObj.DOPunchScale(Vector3.one * 1.5f, time, 2, 0f).OnComplete(() =>
                {
                    showingMessage = false;
                    FeaverTxt.DOFade(0, 0.3f);

                }); ;

            }
            else
            {
                // Without punch, this fade to full alpha acts as a timer of time seconds before
                // the fade-out.
                FeaverTxt.DOFade(1, time).OnComplete(() =>
                {
                    showingMessage = false;

                    FeaverTxt.DOFade(0, 0.3f);
                });
            }
        }
    }

    /// <summary>
    /// Unlike ShowBonusMessage there is no guard: a new call replaces the text and starts its
    /// tweens on top of any still running.
    /// </summary>
    public void ShowStatusMessage(string mess, float time = 2, bool PunchScale = true)
    {


        MessageTxt.DOFade(1, 0.3f);

        MessageTxt.text = mess;

        RectTransform MessageObj = MessageTxt.gameObject.GetComponent<RectTransform>();
        MessageObj.GetComponent<Outline>().DOFade(1, 0.3f);

        MessageObj.localScale = Vector3.one;
        MessageObj.rotation = Quaternion.Euler(Vector3.zero);

        var vertInt = UnityEngine.Random.Range(-15, 15);

        if (PunchScale)
        {
            MessageObj.DOPunchRotation(new Vector3(MessageObj.transform.rotation.eulerAngles.x, MessageObj.transform.rotation.eulerAngles.y, vertInt),
                1, 2, 0.5f);

            MessageObj.DOPunchScale(Vector3.one * 1.5f, time, 2, 0f).OnComplete(() =>
            {
                MessageTxt.DOFade(0, 0.3f);
                MessageObj.GetComponent<Outline>().DOFade(0, 0.3f);
            }); ;
        }
        else
        {
            MessageTxt.DOFade(1, time).OnComplete(() =>
            {
                MessageTxt.DOFade(0, 0.3f);
            });
        }


    }

    #endregion

    /// <summary>
    /// Started by AddCoin at the threshold: plays the coin shower, grows the ball icon to full
    /// scale and counts coins down over two seconds before PlusBallEffect.
    /// </summary>
    private void AnimateBonusBall()
    {
        var time = 2f;

        bonusBallInProgress = true;

        AudioController.PlaySound(CoinShower, Vector3.zero);

        CoinsRain.gameObject.SetActive(true);
        CoinsRain.GetComponent<Renderer>().sortingOrder = 3;
        CoinsRain.GetComponent<Renderer>().sortingLayerName = "Default";
        CoinsRain.Play();
        BallsRain.Play();

        BallImg.gameObject.GetComponent<RectTransform>().DOScale(Vector3.one, time).SetEase(Ease.InOutBounce);

        // Counts Coins4Ball down off the current total, so coins above Coins4Ball, and coins taken
        // meanwhile, carry over; 12 coins with Coins4Ball 10 ends at 2.
        int coinsLeft = Coins4Ball;
        // Each fixed-update step subtracts the drop in the truncated value, so exactly Coins4Ball
        // coins leave in total: from 10, steps at 7.6, 3.2 and 0 subtract 3, 4 and 3.
        DOVirtual.Float(Coins4Ball, 0, time, X =>
        {
            CoinsInt -= coinsLeft - (int)X;
            coinsLeft = (int)X;

            CoinsTxt.text = CoinsInt.ToString();

        }).SetUpdate(UpdateType.Fixed).OnComplete(() =>
        {
            // Clearing the flag here lets the next threshold start another bonus ball.
            bonusBallInProgress = false;
            coinsTimer = 0;
            coinBufferHide = false;
            CoinsRain.Stop();

            CoinsRain.gameObject.SetActive(false);

            PlusBallEffect();
        });
    }

    /// <summary>
    /// Shows "+ mess" 250 units right of the score text, then slides it back onto the score while
    /// shrinking and fading it and punching the score; calls while it runs are dropped, so quick
    /// successive scores show only the first.
    /// </summary>
    public void ScoreAdder(string mess)
    {
        if (!adderonScreen)
        {
            float time = 0.9f;

            adderonScreen = true;

            ScoreAdderTxt.DOFade(1, 0f);
            ScoreAdderTxt.gameObject.GetComponent<Outline>().DOFade(1, 0f);

            ScoreAdderTxt.text ="+ "+mess;

            RectTransform MessageObj = ScoreAdderTxt.gameObject.GetComponent<RectTransform>();
            RectTransform ScoreIntObj = ScoreTxt.gameObject.GetComponent<RectTransform>();

            MessageObj.localScale = Vector3.one;
            MessageObj.rotation = Quaternion.Euler(Vector3.zero);

            var prewPos = ScoreTxt.gameObject.GetComponent<RectTransform>().anchoredPosition;

            var dx = 250;

            // Zero-duration scale and move tweens snap the text into its start pose; their
            // callbacks then start the visible animation.
            MessageObj.DOScale(Vector3.one * 2, 0).OnComplete(() =>
            {
                MessageObj.DOAnchorPos(new Vector2(prewPos.x + dx, prewPos.y), 0, false).OnComplete(() =>
                {
                      ScoreIntObj.DOPunchScale(Vector3.one * 1.5f, time * 0.5f, 4, 0.5f);
                      MessageObj.gameObject.GetComponent<Outline>().DOFade(0f, time);
                      ScoreAdderTxt.DOFade(0f, time);

                    // The return lasts 0.3 s longer than the fade, and only its completion frees
                    // adderonScreen for the next score.
                    MessageObj.DOAnchorPos(new Vector2(prewPos.x , prewPos.y), time + 0.3f, false).OnComplete(() =>
                    {
                        adderonScreen = false;

                    });

                });

                MessageObj.DOScale(Vector3.one * 0.5f, time);
            });


            var rotInt = UnityEngine.Random.Range(-20, 20);

            MessageObj.DOPunchRotation(Vector3.forward*rotInt,time,10,1);
        }
    }

    /// <summary>
    /// No guard: pops the goal text in from zero scale, punches it, then fades and shrinks it away
    /// over 0.3 s.
    /// </summary>
    public void ShowGoal(string mess)
    {

        GoalTxt.DOFade(1, 0.3f);

        GoalTxt.text = mess;

        RectTransform MessageObj = GoalTxt.gameObject.GetComponent<RectTransform>();

        MessageObj.localScale = Vector3.zero;
        MessageObj.rotation = Quaternion.Euler(Vector3.zero);

        // Assigning the Vector3 to anchoredPosition keeps only x and y.
        MessageObj.anchoredPosition = TargetPos * 50;

        var vertInt = UnityEngine.Random.Range(-25, 25);

        MessageObj.DOScale(1f, 0.3f).SetEase(Ease.OutSine).OnComplete(() => 
        {
            MessageObj.DOPunchRotation(new Vector3(MessageObj.transform.rotation.eulerAngles.x, MessageObj.transform.rotation.eulerAngles.y, vertInt),
              0.5f, 1, 0f);

            MessageObj.DOPunchScale(Vector3.one * 1.3f, 0.7f, 1, 0f).OnComplete(() =>
            {
                GoalTxt.DOFade(0, 0.3f);
                MessageObj.DOScale(0, 0.3f).SetEase(Ease.OutSine);
            });

        });
    }


    #region WinScreen
    /// <summary>
    /// Shows the rate dialogue, dims the screen to half alpha, drops the win panel to local y 0 and
    /// swaps the music for a random win sound.
    /// </summary>
    public void ShowWinScreen()
    {

        RateMePlugin.RateMeModule.Instance.ShowDialogue(true,false);

        FadeWinScreen.gameObject.SetActive(true);

        WinScoreTxt.text = ScoreInt.ToString();
        FadeWinScreen.DOFade(0.5f, 1f);

        WinScreen.transform.DOLocalMoveY(0, 1f).SetEase(Ease.OutBounce);

        // WinSound must hold at least one clip, since the chosen index is used directly.
        var soundInt = UnityEngine.Random.Range(0, WinSound.Count);
        AudioController.StopMusic(PlaygroundMusicSource);
        AudioController.PlayStream(PlaygroundSoundsSource,WinSound[soundInt],false);

    }

    /// <summary>
    /// Reverses ShowWinScreen: the fade object is deactivated only after its alpha reaches 0, and
    /// the panel rises back to local y 12.
    /// </summary>
    public void HideWinScreen()
    {
        
        WinScoreTxt.text = ScoreInt.ToString();
        FadeWinScreen.DOFade(0, 1f).OnComplete(() => 
        {
             FadeWinScreen.gameObject.SetActive(false);
           
        });
        WinScreen.transform.DOLocalMoveY(12, 1f).SetEase(Ease.InBounce);

        AudioController.PlayMusic(PlaygroundMusicSource,MusicFon,true);
        AudioController.StopStream(PlaygroundSoundsSource);
        
    }
    #endregion


    /// <summary>
    /// param true opens the pause and false closes it; each acts only from the opposite state and
    /// while no slide is running. SetUpdate(true) makes the tweens ignore time scale, so they still
    /// play while the game is paused.
    /// </summary>
    public void ShowPause(bool param)
    {

        if (!pauseInProgress)
        {
            if (param)
            {
                
                if (!PausePressed)
                {
                    // Opening pauses the game and the player at once, before the panel slides in.
                    GameManager.Instance.Pause(true);

                    pauseInProgress = true;
                    PausePressed = param;
                    PlayerController.Instance.PausePlayer(param);

                    PauseFade.SetActive(true);

                    PauseFade.GetComponent<SpriteRenderer>().DOFade(0.5f, 0.2f).SetUpdate(true);
                    // Only the panel slide clears pauseInProgress; the fade finishes at the same
                    // moment.
                    PauseBuffer.transform.DOLocalMoveX(300, 0.2f).SetUpdate(true).OnComplete(() =>
                    {

                        pauseInProgress = false;

                    }); 
                }

            }
            else
            {
                if (PausePressed)
                {
                    

                    PauseFade.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).SetUpdate(true).OnComplete(() =>
                    {
                        PauseFade.SetActive(false);
                    });
                    // Closing resumes the player and the game only after the panel has slid back
                    // to local x 0.
                    PauseBuffer.transform.DOLocalMoveX(0, 0.2f).SetUpdate(true).OnComplete(() =>
                    {
                        PlayerController.Instance.PausePlayer(param);
                        
                        PausePressed = false;

                        GameManager.Instance.Pause(false);

                        pauseInProgress = false;

                        PlayerController.Instance.WasHitted = false;


                    });
                }

            }

        }
    }



    /// <summary>
    /// Resets the level's score, player, camera, particles, overlays, text alphas and scales, and
    /// every guard flag.
    /// </summary>
    public override void Release()
    {
        // Only ScoreInt is zeroed here; the ball and coin counters are reset by Init.
        Instance.ScoreInt = 0;
        PlayerController.Instance.Release();
        CameraController.Instance.Release();

        CoinsRain.Stop();
        BallsRain.Stop();

        BallsFillImg.fillAmount = 0;

        PauseBuffer.transform.localPosition = Vector3.zero;
        Color tCol = PauseFade.GetComponent<SpriteRenderer>().color;
        tCol.a = 0;
        PauseFade.GetComponent<SpriteRenderer>().color = tCol;
        PauseFade.SetActive(false);

        WinScreen.transform.position = Vector3.up * 12;
        tCol = FadeWinScreen.GetComponent<SpriteRenderer>().color;
        tCol.a = 0;
        FadeWinScreen.GetComponent<SpriteRenderer>().color = tCol;
        FadeWinScreen.gameObject.SetActive(false);

        PausePressed = false;
        pauseInProgress = false;
        showingMessage = false;
        adderonScreen = false;
        bonusBallInProgress = false;

        tCol = MessageTxt.GetComponent<Text>().color;
        tCol.a = 0;
        MessageTxt.GetComponent<Text>().color = tCol;

        tCol = GoalTxt.GetComponent<Text>().color;
        tCol.a = 0;
        GoalTxt.GetComponent<Text>().color = tCol;

        tCol = ScoreAdderTxt.GetComponent<Text>().color;
        tCol.a = 0;
        ScoreAdderTxt.GetComponent<Text>().color = tCol;

        MessageTxt.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        GoalTxt.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        ScoreAdderTxt.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;

        coinsTimer = 0;
        coinBufferHide = true;

        BallsTxt.gameObject.GetComponent<RectTransform>().rotation = Quaternion.Euler(new Vector3(0,0,0));
        BallImg.gameObject.GetComponent<RectTransform>().localScale = Vector3.one * 0.6f;

        BallsRain.Stop();

        // Kills all tweens, so callbacks still pending never run; the flags they would clear are
        // cleared above.
        DOTween.KillAll(false);

        // Run after KillAll so this zero-duration tween is not killed and the ball icon ends
        // white.
        BallImg.DOColor(Color.white, 0f);
    }

    /// <summary>
    /// Per-tick entry point; while paused neither the player nor the weather advances.
    /// </summary>
    public override void Process()
    {
        if (!PausePressed)
        {
            PlayerController.Instance.Process();
            WeatherController.Instance.Process();

           

        }
    }
}
