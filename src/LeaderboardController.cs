/*
 * Drives the leaderboard screen. Init stretches the frame sprites to the screen width, fills in
 * the player's best score and name, and starts an asynchronous HighScore download whose callback
 * builds the ranked rows. Rows and gap delimiters are instantiated under one parent and tracked in
 * user_score_items, so ReleaseLeaderboardList can destroy them before a reload or on Release.
 * Status text fades in, holds and fades out under the message_animating flag. MovingWindowGroup
 * slides the window off screen, runs a callback while it is hidden, then bounces it back. Init
 * must run before Release or LoadLeaderboard, since it creates the row list.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardController : BaseController
{
    public static LeaderboardController Instance;

    /// <summary>
    /// Anchored y positions of window_group: 10 is its resting place, and 650 is the off-screen
    /// height MovingWindowGroup slides it up to.
    /// </summary>
    const float window_group_screen_position = 10.0f;
    const float window_group_out_screen_position = 650.0f;
    /// <summary>
    /// Sprite frames whose x scale Init sets so each spans the screen width minus 2.5 world units.
    /// </summary>
    public Transform[] frames;


    [Header( "Leaderboard Items" )]
    public GameObject user_score_prefab;
    public GameObject delimiter_prefab;
    public RectTransform user_score_parent;
    public GameObject loading_animation;
    public RectTransform window_group;

    [Header( "Player Best Score Items" )]
    public InputField player_name_field;
    public Text player_score_text;
    public Text message_text;
    
    [Header( "Scene Items" )]
    public GameObject leaderboard_page;
    public GameObject player_score_page;
    public GameObject leaderboard_bookmark;
    public GameObject player_score_bookmark;
    public GameObject post_score_bookmark;
    

    

    

    [Header("Audio")]
    public AudioSource source;
    public AudioClip music;
    public AudioClip moving_up_sound;

    /// <summary>
    /// True from ShowMessage until its fade-out finishes; SetupMessage uses it to cancel a running
    /// fade before showing new text.
    /// </summary>
    bool message_animating;
    /// <summary>
    /// Every row and delimiter that CreateLeaderboard instantiates, kept so they can be destroyed
    /// together.
    /// </summary>
    List<GameObject> user_score_items;


    /// <summary>
    /// Set while the window slide runs; it blocks a second MovingWindowGroup call and tells Release
    /// that a tween needs killing.
    /// </summary>
    bool window_group_animating = false;


    /// <summary>
    /// Both values come from the pages' active state, which EnableScorePage keeps opposite to each
    /// other.
    /// </summary>
    public bool IsLeaderboardEnabled { get { return leaderboard_page.activeSelf; } }
    public bool IsPlayerScoreEnabled { get { return player_score_page.activeSelf; } }


    void Awake()
    {
        Instance = this;
    }

    public override void Init()
    {
        for ( int i = 0; i < frames.Length; i++ )
        {
            var transform = frames[i];
            // The sprite's pixel width times 0.01 gives its width in world units, so 500 px gives
            // 5.
            float normal_width = transform.GetComponent<SpriteRenderer>().sprite.rect.width * 0.01f;
            // With a screen 12.5 units wide and that 5-unit sprite, ratio is (12.5 - 2.5) / 5 = 2,
            // and only x is stretched.
            float ratio = ( GetScreen.width - 2.5f ) / normal_width;
            transform.localScale = new Vector3( ratio, 1.0f, 1.0f );
        }

        // Reset here because a slide killed in Release never reaches the OnComplete that clears
        // the flag.
        window_group_animating = false;
        window_group.anchoredPosition = Vector3.up * window_group_screen_position;

        // Must exist before LoadLeaderboard below, which releases the list first.
        user_score_items = new List<GameObject>();

        // Kills any fade left from a previous visit and hides the status text by zeroing its
        // alpha.
        StopMessageAnimating();

        player_score_text.text = PlaygroundController.Instance.BestScoreInt.ToString();
        player_name_field.text = PlaygroundController.Instance.PlayerName;
        // Opens on the player's score page; the leaderboard page stays hidden until switched to.
        SwitchToPlayerScore();

        // The download is asynchronous; rows appear when its callback runs CreateLeaderboard.
        LoadLeaderboard();

        AudioController.PlayMusic(source, music, true);
    }

    public override void Release()
    {
        ReleaseLeaderboardList();

        if (window_group_animating)
        {
            // Kills the tween without completing it, so the slide's OnComplete callbacks,
            // including the caller's callback, do not run.
            window_group.DOKill(false);
        }
    }

    void ReleaseLeaderboardList()
    {
        for (int i = 0; i < user_score_items.Count; i++)
        {
            // Each entry is a scene object made by CreateLeaderboard; clearing the list afterward
            // keeps it from holding destroyed references.
            Destroy(user_score_items[i]);
        }
        user_score_items.Clear();
    }
    
    public void CreateLeaderboard()
    {
        float item_height = 54.0f;
        float width = 14.0f;
        // One 54-unit slot per entry plus one for the trailing delimiter, and the loop below adds
        // a slot for each rank gap. Ranks 1, 2, 3, 10 give 5 * 54 = 270, plus 54 for the gap from
        // 3 to 10, so 324.
        float total_height = (HighScore.leaderboard.Count + 1) * item_height;
        Debug.Log( "Height LeaderBoard  = " + total_height );

        for (int i = 0; i < HighScore.leaderboard.Count; i++)
        {
            if( i > 0 )
            {
                // A jump of more than one rank between neighbours means entries were skipped,
                // which is shown by a delimiter row.
                if( HighScore.leaderboard[i].rank - HighScore.leaderboard[i-1].rank > 1 )
                {
                    total_height += item_height;
                }
            }
        }

        // Sizes the content, 14 wide, to hold exactly the slots counted above.
        user_score_parent.sizeDelta = new Vector2(width, total_height);
        // Puts the content's top edge at y = 200 in its parent: for 324, -162 + 200 = 38, and 38 +
        // 162 = 200.
        user_score_parent.localPosition = new Vector2(0.0f, -total_height * 0.5f + 200);
       
        // The y of the first row's centre, half a row below the top edge: 162 - 27 = 135.
        float yPos = total_height * 0.5f - item_height * 0.5f;
        // Rows go top down, and each placement moves yPos down one slot, so a gap's delimiter sits
        // just above the row after it. In the example, ranks 1, 2, 3 land at 135, 81, 27, the
        // delimiter at -27 and rank 10 at -81.
        for (int i = 0; i < HighScore.leaderboard.Count; i++)
        {
            if ( i > 0 )
            {
                if ( (HighScore.leaderboard[i].rank - HighScore.leaderboard[i-1].rank) > 1)
                {
                    GameObject item = Instantiate(delimiter_prefab);
                    RectTransform item_rect = item.GetComponent<RectTransform>();
                    item_rect.SetParent(user_score_parent, false);
                    item_rect.localPosition = new Vector3(0.0f, yPos);
                    yPos -= item_height;
                    user_score_items.Add(item);
                }
            }


            GameObject obj = Instantiate(user_score_prefab);
            LeaderboardUserScore us = obj.GetComponent<LeaderboardUserScore>();
            // The row shows this entry's rank, name and score.
            us.Init( HighScore.leaderboard[i] );
            RectTransform objRectTransform = obj.GetComponent<RectTransform>();
            objRectTransform.SetParent(user_score_parent, false);
            objRectTransform.localPosition = new Vector3(0.0f, yPos);
            yPos -= item_height;
            user_score_items.Add(obj);
            Debug.Log("Position y = " + yPos);
        }
        // This last delimiter fills the extra slot reserved by the +1 in total_height, at -135 in
        // the example.
        GameObject point = Instantiate(delimiter_prefab);
        RectTransform pointRT = point.GetComponent<RectTransform>();
        pointRT.SetParent(user_score_parent, false);
        pointRT.localPosition = new Vector3(0.0f,  yPos);
        yPos -= item_height;
        user_score_items.Add(point);
        Debug.Log("dtransform " + pointRT.localPosition);
        Debug.Log("ScoreTable Count " + HighScore.leaderboard.Count);
    }

    #region Messages

    public void StopMessageAnimating()
    {
        // Both fades of ShowMessage target the text, so DOKill catches whichever stage is running.
        // With false their OnComplete callbacks do not run, so the flag is cleared here instead.
        message_text.DOKill(false);

        Color col = message_text.color;
        col.a = 0;
        message_text.color = col;

        message_animating = false;
    }

    public void ShowMessage()
    {
        float time = 0.5f;

        message_animating = true;
        // Fades in over 0.5 s, holds 2 s, fades out over 0.5 s, then clears message_animating. The
        // fade-out is created only once the fade-in completes.
        message_text.DOFade(1.0f, time).SetEase(Ease.InQuad).OnComplete(() =>
        {

            message_text.DOFade(0.0f, time).SetDelay(2.0f).SetEase(Ease.OutQuad).OnComplete(() =>
            {

                message_animating = false;

            });

        });
    }

    public void SetupMessage(string message)
    {
        // A message still on screen is cut off and made invisible, so the new text fades in from
        // zero alpha.
        if (message_animating)
        {
            StopMessageAnimating();
        }

        message_text.text = message;
        ShowMessage();
    }

    public void MessageNotEnoughChars()
    {
        SetupMessage("Name must have at least 3 chars.");
    }
    public void MessageScorePosted()
    {
        SetupMessage("Your best score posted to leaderboard." );
    }
    public void MessageScorePostedError()
    {
        SetupMessage("Cant access to server.\n Check your internet connection or try later.");
    }
    public void MessageZeroPoints()
    {
        SetupMessage("You have to get more than 0 points to post it to leaderboard." );
    }

    #endregion

    #region Switch Page

    

    public void SwitchToLeaderboard()
    {
        EnableScorePage(false);
    }
    void EnableScorePage( bool scores_active)
    {
        // Each page's bookmark is shown only while the other page is active, so the visible
        // bookmark points away from the current page; post_score_bookmark appears only with the
        // player score page.
        leaderboard_page.SetActive(!scores_active);
        leaderboard_bookmark.SetActive(scores_active);

        player_score_page.SetActive(scores_active);
        player_score_bookmark.SetActive(!scores_active);

        post_score_bookmark.SetActive(scores_active);
    }
    public void SwitchToPlayerScore()
    {
        EnableScorePage(true);
    }

    #endregion

    public void MovingWindowGroup(TweenCallback callback)
    {
        // Calls made during a slide are dropped, and their callbacks never run.
        if (window_group_animating)
            return;

        window_group_animating = true;

        AudioController.PlaySound(moving_up_sound);

        // Slides up off screen in 0.75 s, runs the callback while the window is out of view, then
        // bounces back to its resting place in 1 s. The sound plays at the start of each leg.
        window_group.DOAnchorPos(Vector2.up * window_group_out_screen_position, 0.75f).SetEase(Ease.OutQuad).OnComplete(() => 
        {
            
            callback();

            AudioController.PlaySound(moving_up_sound);

            window_group.DOAnchorPos(Vector2.up * window_group_screen_position, 1.0f).SetEase(Ease.OutBounce).OnComplete(() =>
            {

                // Cleared only after the return leg, so new calls stay blocked through both legs.
                window_group_animating = false;

            });
        });

        
    }

    

    

    public void PostScoreWithoutName() {
    }

    public void PostScore()
    {
        string name = player_name_field.text.Trim();
        // Length is counted after Trim, so surrounding spaces do not count toward the 3-char
        // minimum.
        if (name.Length < 3)
        {
            MessageNotEnoughChars();
        }
        else
        {
            if (PlaygroundController.Instance.BestScoreInt > 0)
            {
                // The post runs as a coroutine and is not awaited, and the name is stored right
                // after starting it whatever the outcome. "Player" is the key MenuController.Init
                // reads back.
                StartCoroutine(HighScore.PostScore(name, PlaygroundController.Instance.BestScoreInt, true));
                PlaygroundController.Instance.PlayerName = name;
                PlayerPrefs.SetString("Player", name);
            }
            else
            {
                MessageZeroPoints();
            }
        }
    }

    public void LoadLeaderboard()
    {
        // Old rows are destroyed before the download starts, so the list stays empty until the
        // callback rebuilds it.
        ReleaseLeaderboardList();


        StartCoroutine(HighScore.GetLeaderboard(delegate ()
        {
            CreateLeaderboard();
        }));
    }
}
