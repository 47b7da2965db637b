/*
 * Fills one leaderboard row's three text fields from a UserScore, with the rank followed by a
 * period, so rank 4 shows as "4.".
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUserScore : MonoBehaviour
{

    public Text rank_text;
    public Text name_text;
    public Text score_text;

    public void Init(UserScore user_score)
    {
        rank_text.text = user_score.rank.ToString() + ".";
        name_text.text = user_score.name;
        score_text.text = user_score.score.ToString();
    }

}
