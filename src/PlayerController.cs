/*
 * Runs one kick-the-ball shot: it charges a launch angle, kicks the ball with a force split from
 * that angle, pushes it with random wind, and then reloads either a new target or a retry at the
 * same one. Init spawns the first target and ball. Process must be called every frame to charge
 * the angle, and FixedUpdate applies wind once Hitted is set after a kick. ReloadNewTarget and
 * ReloadNewShoot clear the shared per-shot flags after a camera tween or a delay and spawn a fresh
 * ball, while Release tears everything down. Score, ball count, messages and sounds go through
 * PlaygroundController.Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using R = RotaryHeart.Lib.SerializableDictionary;
using Spine;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;

public class PlayerController : MonoBehaviour
{
    //Instance
    public static PlayerController Instance;

    public GameObject BallPrefab;
    public GameObject CurrentBall;
    public GameObject TargetPrefab;
    public GameObject CurrentTarget;
    public GameObject PrewTarget;
    public List<WallScrpt> Obsticles = new List<WallScrpt>();

    public List<GameObject> RingsPool = new List<GameObject>();

    public GameObject KickButton;
    public GameObject RedFlag;
    public GameObject BlueFlag;

    public Rigidbody2D CurrentBallRB;
    public ParticleSystem BallFire;
    public ParticleSystem Boom;

    public Transform TargetParrent;
    public Transform ArrowTransform;

    public Vector3 AngleVector;
    public Vector3 BallPosition;
    public Vector2 ForceVector;

    public bool AngleGianing;
    public bool Hitted;
    public bool HittedBanka;
    public bool PassedRing;
    public bool HittedObstclGates;
    public bool HittedObstclRing;
    public bool Initialized;
    public bool Touched;
    public bool EnableKick;
    public bool Reloading;
    public bool RocketAngleGianing;
    public bool FireBall;
    public bool WasHitted;

    public Image AngleImg;

    public float AngleArrow;
    public float GainSpeed;
    public float RocketGainSpeed;
    public float WindForce;
    public float PlayerForce;

    public float CamPosX;

    public int ClearHit;
    public int BallsPerLevel;
    public int TargetCounter;
    public int TargetsPerBoss;

    public BuddyAnim BuddySkeleton;

    public Sprite BankaSmash;

    public AudioClip GainSound;
    public List<AudioClip> BallHit = new List<AudioClip>();
    public List<AudioClip> CanHit = new List<AudioClip>();
    public AudioClip Footsteps;
    public List<AudioClip> PopavSnd = new List<AudioClip>();
    public List<AudioClip> CoinsSound = new List<AudioClip>();
    public AudioSource BankaSource;
    public AudioSource GainSource;
    public List<GameObject> Targets = new List<GameObject>();

    public List<GameObject> Coins = new List<GameObject>();

    public List<GameObject> RealeseItems = new List<GameObject>();

    public List<string> ClearHitTexts = new List<string>();
    public float Time4Reload = 1f;
    public int HitsForFeaver = 3;

    private GatesScr CurrentTargetScr;

    private float AnimTimeScale = 1f;
    private Vector2 BallVelocity = Vector2.zero;
    private float BallAngularVelocity;

    private int Znak = 1;
    private float MaxWindForce = 5;

    [System.Serializable]
    public struct CanSprite
    {
        public Sprite Can;
        public Sprite CanCrashed;
    }

    public CanSprite[] CanSprites;

    //Wind Params
    public GameObject WindImgRight;
    public GameObject WindImgLeft;

    private void Awake()
    {
        // The most recent Awake wins; other scripts reach the player through this static field.
        Instance = this;
    }

    //Functions
    public void Init()
    {
        // The ball sits 4 units from the left screen edge and 1.7 units above the bottom.
        BallPosition = new Vector3(GetScreen.left + 4, GetScreen.bottom + 1.7f, 0);
        // The gauge is anchored under the ball: its y is the ball's y minus half the ball sprite's
        // height. Both coordinates are multiplied by 100 to give anchored UI units.
        AngleImg.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(BallPosition.x * 100, (BallPosition.y - BallPrefab.GetComponent<SpriteRenderer>().bounds.size.y * 0.5f) * 100);
        // Passing false puts the first target on screen and applies its arrival settings at once.
        SpawnATarget(false);
        SpawnABall();

        Boom.Stop();

        BuddySkeleton.Init();

        Initialized = true;

        SetWind();
    }

    public void SpawnABall()
    {
        if (CurrentBall != null)
        {
            GameObject OldBall = CurrentBall;
            CurrentBall = null;

            // A zero-length fade completes at once; its callback hides and destroys the old ball
            // after CurrentBall has already been cleared.
            OldBall.GetComponent<SpriteRenderer>().DOFade(0, 0f).OnComplete(() =>
            {
                OldBall.SetActive(false);
                Destroy(OldBall);
            });
        }
        CurrentBall = Instantiate(BallPrefab);
        CurrentBall.transform.parent = TargetParrent;
        CurrentBall.GetComponent<BallController>().Initialize();
        // In fireball mode the fire is lit only after the half-second fade-in ends.
        CurrentBall.GetComponent<SpriteRenderer>().DOFade(1, 0.5f).OnComplete(()=> {
            if (FireBall)
            {
                CurrentBall.GetComponent<BallController>().LightFire();
            }
        });
       
    }

    public void RemoveBall()
    {
        // The local copy lets the callback destroy this ball even if CurrentBall is replaced
        // during the fade. CurrentBall itself still points to the fading ball.
        GameObject FadedBall = CurrentBall;
        FadedBall.GetComponent<SpriteRenderer>().DOFade(0, 0.5f).OnComplete(()=> {
            print("Destroyed Ball");
            Destroy(FadedBall);
        });
    }

    /// <summary>
    /// Blocks a second force from repeat calls during the 0.1 s before Hitted is set.
    /// </summary>
    bool isHitting = false;
    public void ActualKick()
    {
        if (!isHitting)
        {
            isHitting = true;
            CurrentBallRB.isKinematic = false;
            CurrentBallRB.AddForce(GetForce());
            // The integer overload gives a spin between -800 and -301.
            CurrentBallRB.angularVelocity = UnityEngine.Random.Range(-800, -300);

            AngleImg.fillAmount = 0f;

            BuddySkeleton.SetIdelAnim(false);

            int rnd = UnityEngine.Random.Range(0, BallHit.Count);
            AudioController.PlaySound(BallHit[rnd]);
            DOVirtual.DelayedCall(0.1f, () =>
            {
                // Setting Hitted starts the wind force in FixedUpdate.
                Hitted = true;
                isHitting = false;
            });
        }
    }

    private void SpawnATarget(bool needMove = true)
    {
        TargetCounter++;

        float nonlimitedRight = GetScreen.right;
        float _screenOffset = 3f;

        // Example with the screen's right edge at 8: a point of 5 puts a first target at x 3. A
        // moved target goes to x 19, which is 2 * right further, matching the camera tween to 2 *
        // GetScreen.right in ReloadNewTarget. On screen, x therefore lies between 1 and right - 3.
        float _targetPoint = UnityEngine.Random.Range(_screenOffset, nonlimitedRight - 1);

        PrewTarget = CurrentTarget;
        CurrentTarget = Instantiate(TargetPrefab);

        if (needMove){
            CurrentTarget.transform.position = new Vector3(3 * nonlimitedRight - _targetPoint, GetScreen.bottom + 1.5f, 0);
            // Turns off the outgoing target's board collider before it scrolls away.
            PrewTarget.GetComponent<GatesScr>().BoardColl.enabled = false;
        }
        else{
            CurrentTarget.transform.position = new Vector3(nonlimitedRight - _targetPoint, GetScreen.bottom + 1.5f, 0);
        }
        CurrentTarget.transform.parent = TargetParrent;
        CurrentTargetScr = CurrentTarget.GetComponent<GatesScr>();
        CurrentTarget.SetActive(true);
        // The target is tracked in both lists, so Release can destroy it after CurrentTarget moves
        // on.
        Targets.Add(CurrentTarget);
        RealeseItems.Add(CurrentTarget);

        CurrentTargetScr.Init();
        CurrentTargetScr.ChangeSprite();

        // Moved targets get their arrival settings in ReloadNewTarget, once the camera tween ends.
        if (!needMove) CurrentTargetScr.SetOnArriveSettings();

    }
    public float GetCurrentTargetLocalX()
    {
        // Returns 0 when there is no target.
        float tmp = 0f;
        if (CurrentTarget != null)
        { tmp = CurrentTarget.transform.localPosition.x; }

        return tmp;

    }

    public Vector3 GetCurrentTargetPos()
    {
        // With no target the method logs and returns (100, 100, 100).
        Vector3 tmp = Vector3.one * 100f;
        if (CurrentTarget != null)
        {
            tmp = CurrentTarget.transform.position;
            return tmp;
        }
        print("Current Target = nuul");
        return tmp;
    }

    private Vector2 GetForce()
    {
        float forceX = PlayerForce;
        float forceY = PlayerForce;
        // The force is split linearly, not with sine and cosine. Example: PlayerForce 100 at
        // AngleArrow 30 gives (66.7, 33.3), and at 45 the length drops to about 70.7. Because
        // Process can overshoot 0 or 90 by one frame's step, the fraction can leave 0..1 slightly.
        float angle = AngleArrow / 90f;
        forceY = forceY * angle;
        forceX = forceX * (1 - angle);
        ForceVector = new Vector2(forceX, forceY);
        return ForceVector;
    }

    public void PausePlayer(bool param)
    {
        if (param)
        {
            // Saves the running rate so unpausing restores it.
            AnimTimeScale = BuddySkeleton.GetTimeScale();
            BuddySkeleton.SetTimeScale(0);
        }
        else
        {
            BuddySkeleton.SetTimeScale(AnimTimeScale);
        }
    }

    private void SetWind()
    {
        // Wind is uniform in -5..5, and currentForce scales it to -1..1 for the gauges. For
        // example, -2.5 fills the left gauge to 0.5 and empties the right one.
        WindForce = UnityEngine.Random.Range(-MaxWindForce, MaxWindForce);
        float currentForce = WindForce / MaxWindForce;


        if (currentForce < 0)
        {
            WindImgRight.GetComponent<Image>().DOFillAmount(0, 0.3f);
            WindImgLeft.GetComponent<Image>().DOFillAmount(Mathf.Abs(currentForce), 0.5f);
        }
        else
        {
            WindImgRight.GetComponent<Image>().DOFillAmount(Mathf.Abs(currentForce), 0.5f);
            WindImgLeft.GetComponent<Image>().DOFillAmount(0f, 0.3f);
        }

        // Positive wind shows the blue flag and negative wind the red one; exactly zero changes
        // neither. If the other flag is showing, it fades out first. The new flag then fades in,
        // and only after that are the animators swapped and the old flag hidden.
        if (WindForce > 0)
        {
            if (RedFlag.activeInHierarchy)
            {
                RedFlag.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).OnComplete(() =>
                {
                    BlueFlag.SetActive(true);

                    BlueFlag.GetComponent<SpriteRenderer>().DOFade(1, 0.3f).OnComplete(() =>
                    {
                        BlueFlag.GetComponent<Animator>().enabled = true;
                        RedFlag.GetComponent<Animator>().enabled = false;

                        RedFlag.SetActive(false);
                    });
                });

            }
            else
            {
                BlueFlag.SetActive(true);

                BlueFlag.GetComponent<SpriteRenderer>().DOFade(1, 0.3f).OnComplete(() =>
                {
                    BlueFlag.GetComponent<Animator>().enabled = true;

                });
            }
        }

        if (WindForce < 0)
        {
            if (BlueFlag.activeInHierarchy)
            {
                BlueFlag.GetComponent<SpriteRenderer>().DOFade(0, 0.3f).OnComplete(() =>
                {
                    RedFlag.SetActive(true);

                    RedFlag.GetComponent<SpriteRenderer>().DOFade(1, 0.3f).OnComplete(() =>
                    {
                        RedFlag.GetComponent<Animator>().enabled = true;
                        BlueFlag.GetComponent<Animator>().enabled = false;

                        BlueFlag.SetActive(false);
                    });
                });
            }
            else
            {
                RedFlag.SetActive(true);
                RedFlag.GetComponent<SpriteRenderer>().DOFade(1, 0.3f).OnComplete(() =>
                {
                    RedFlag.GetComponent<Animator>().enabled = true;
                });
            }
        }

        BlueFlag.GetComponent<Animator>().speed = 0.5f;
        RedFlag.GetComponent<Animator>().speed = 0.5f;

        // The label shows the wind rounded to two decimals.
        PlaygroundController.Instance.WindForceTxt.text = Math.Round(WindForce, 2).ToString();
    }

    public void ReloadNewTarget()
    {
        // With no balls left the game ends on the win screen instead of reloading.
        if (PlaygroundController.Instance.BallsInt <= 0)
        {
            PlaygroundController.Instance.ShowWinScreen();
        }
        else
        {
            int rndClearHit = UnityEngine.Random.Range(0, 100);
            // Range(0, 100) yields 0..99, so this is a 30% chance, and only once ClearHit has
            // reached 30. FireBall makes the next spawned ball light its fire.
            if (rndClearHit < 30 && ClearHit >= 30)
            {
                int rndClearHitTxt = UnityEngine.Random.Range(0, ClearHitTexts.Count);
                PlaygroundController.Instance.ShowBonusMessage(ClearHitTexts[rndClearHitTxt]);
                FireBall = true;
            }

            // The new target appears 2 * right further on; the camera tween below brings it into
            // view.
            SpawnATarget();

            BuddySkeleton.BackToPosition(Time4Reload);

            AudioController.PlayStream(PlaygroundController.Instance.PlaygroundSoundsSource, Footsteps, false);
            SetWind();
            // The tween runs on fixed updates with InOutSine over Time4Reload. Each step calls
            // MovePlans so the parallax follows CamPosX.
            DOVirtual.Float(
                CamPosX, 2 * GetScreen.right, Time4Reload, PosX =>
                {
                    CamPosX = PosX;
                    CameraController.Instance.Paralax.MovePlans();
                })
                .SetUpdate(UpdateType.Fixed)
                .SetEase(Ease.InOutSine).OnComplete(() =>
                {
                    // Clears the per-shot flags and score multiplier before the next ball is
                    // spawned.
                    CamPosX = 0;
                    AngleArrow = 0;
                    AngleImg.fillAmount = 0;
                    Hitted = false;
                    HittedObstclGates = false;
                    HittedObstclRing = false;
                    Reloading = false;
                    PassedRing = false;
                    HittedBanka = false;
                    PlaygroundController.Instance.ScoreMultiply = 1;

                    Boom.Stop();

                    SpawnABall();

                    int rndMessage = UnityEngine.Random.Range(0, 100);
                    if (rndMessage < 30) PlaygroundController.Instance.ShowStatusMessage("Hit the BALL! ! ! ");

                    // A moving target appears on every TargetsPerBoss-th score, so TargetsPerBoss
                    // must not be zero. Example: TargetsPerBoss 5 and ScoreInt 9 give 10 % 5 == 0
                    // and a peak of 2. The division is done on integers before the float
                    // conversion.
                    if ((PlaygroundController.Instance.ScoreInt + 1) % TargetsPerBoss == 0)
                    {
                        float tmpPeak = (PlaygroundController.Instance.ScoreInt + 1) / TargetsPerBoss;
                        CurrentTargetScr.SetOnArriveMoovingSettings(tmpPeak);
                    }
                    else CurrentTargetScr.SetOnArriveSettings();


                    // Setting Initialized again lets Process start the run once charging stops.
                    Initialized = true;
                    int rndSnd = UnityEngine.Random.Range(0, PlaygroundController.Instance.Whistle.Count);
                    AudioController.PlayStream(PlaygroundController.Instance.PlaygroundSoundsSource, PlaygroundController.Instance.Whistle[rndSnd], false);
                });
        }
            
    }

    public void ReloadNewShoot(bool MinusBall = true)
    {
        // Passing false retries without spending a ball.
        if (MinusBall)
        {
            PlaygroundController.Instance.MinusBall();
        }
        if (PlaygroundController.Instance.BallsInt <= 0)
        {
            PlaygroundController.Instance.ShowWinScreen();
        }
        else
        {
            // A miss ends fireball mode and resets the ClearHit count.
            FireBall = false;
            ClearHit = 0;

            BuddySkeleton.BackToSecondHit();
            // The same target is kept and made easier; the camera does not move.
            if (!CurrentTargetScr.MoovingTarget)
                CurrentTargetScr.SetUpEasy();
            else
                CurrentTargetScr.SetUpEasyMooving();

            // After 0.7 s it clears the per-shot flags, spawns a new ball and rolls new wind.
            DOVirtual.DelayedCall(0.7f, () =>
            {
                CamPosX = 0;
                AngleArrow = 0;
                Hitted = false;
                HittedObstclGates = false;
                HittedObstclRing = false;
                Reloading = false;
                PassedRing = false;
                PlaygroundController.Instance.ScoreMultiply = 1;
                HittedBanka = false;
                Boom.Stop();
                AngleImg.fillAmount = 0;
                SpawnABall();
                SetWind();

                Initialized = true;
                PlaygroundController.Instance.ShowStatusMessage("Try again! ! !");
                int rndSnd = UnityEngine.Random.Range(0, PlaygroundController.Instance.Whistle.Count);
                AudioController.PlayStream(PlaygroundController.Instance.PlaygroundSoundsSource, PlaygroundController.Instance.Whistle[rndSnd], false);
            });
        }

    }

    public void MakeBoom(Vector3 position)
    {
        // One particle system is reused, moved and replayed for each explosion.
        Boom.gameObject.transform.position = position;
        Boom.gameObject.SetActive(true);
        Boom.Play();
    }

    public void Release()
    {
        print("Release");
        CamPosX = 0;
        AngleArrow = 0;
        Hitted = false;
        HittedObstclGates = false;
        HittedObstclRing = false;
        Reloading = false;
        PassedRing = false;
        FireBall = false;
        ClearHit = 0;
        TargetCounter = 0;
        isHitting = false;
        WasHitted = false;

        PlaygroundController.Instance.ScoreMultiply = 1;
        HittedBanka = false;
        Boom.Stop();
        BuddySkeleton.SetTimeScale(1f);
        AngleImg.fillAmount = 0;

        RedFlag.GetComponent<Animator>().enabled = false;
        RedFlag.SetActive(false);
        BlueFlag.GetComponent<Animator>().enabled = false;
        BlueFlag.SetActive(false);

        if (CurrentBall != null) Destroy(CurrentBall);

        // CurrentTarget is also held in Targets and RealeseItems; the loops below skip null
        // entries.
        if (CurrentTarget != null)
        {
            print("Realese  Target Destroy");
            Destroy(CurrentTarget);
        }

        if (Targets.Count > 0)
        {
            for (int i = 0; i < Targets.Count; i++)
            {
                if (Targets[i] != null)
                    Destroy(Targets[i]);
            }
            Targets.Clear();
        }

        if (RealeseItems.Count > 0)
        {
            for (int i = 0; i < RealeseItems.Count; i++)
            {
                if (RealeseItems[i] != null)
                    Destroy(RealeseItems[i]);
            }
            RealeseItems.Clear();
        }
    }
    #region battman

    private void FixedUpdate()
    {
        if (Hitted)
        {

            // Wind is a constant sideways force applied on every physics step, from the kick until
            // a reload clears Hitted.
            if (CurrentBall != null) CurrentBallRB.AddForce(new Vector2(WindForce, 0f));
        }
    }

    //Update
    public void Process()
    {
        #region AngleBars
        if (AngleGianing)
        {

            // The gain sound restarts whenever it finishes while the angle is charging.
            if (!GainSource.isPlaying)
                AudioController.PlayStream(GainSource, GainSound, false);

            // The direction flips only after AngleArrow crosses 0 or 90, so it can overshoot by
            // one frame's step.
            if (AngleArrow > 90)
            {
                Znak = -1;
            }
            if (AngleArrow < 0)
            {
                Znak = 1;
            }

            // The angle moves at GainSpeed per second, and the gauge shows it as a fraction of 90.
            AngleArrow += Time.deltaTime * GainSpeed * Znak;
            float tmp = AngleArrow / 90;
            AngleImg.fillAmount = tmp;
        }
        else
        {
            // This runs once per shot: clearing Initialized and EnableKick stops repeats until a
            // reload sets Initialized again.
            if (Initialized && !Touched && EnableKick)
            {
                AudioController.StopStream(GainSource);
                Initialized = false;
                EnableKick = false;
                BuddySkeleton.Run();
            }
        }
        #endregion
    }
}
#endregion
