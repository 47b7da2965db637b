using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UserScore
{
	public int rank;
	public string name;
	public int score;

	public UserScore(int rank, string name, int score)
	{
		this.rank = rank;
		this.name = name;
		this.score = score;
	}
}

/// <summary>
/// The online leaderboard: reads the list around the player's name and posts best scores.
/// </summary>
public static class HighScore
{
	const string SERVER_URL = "http://leaderboard.example.com/";

	public static List<UserScore> leaderboard = new List<UserScore>();

	/// <summary>
	/// The top ranks and the rows around the player's name; the callback runs once the list is in.
	/// </summary>
	public static IEnumerator GetLeaderboard(System.Action callback)
	{
		WWW www = new WWW(SERVER_URL + "leaderboard?name=" + System.Uri.EscapeDataString(PlaygroundController.Instance.PlayerName));

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("GetLeaderboard error: " + www.error);
			yield break;
		}

		var rows = SimpleJSON.JSON.Parse(www.text)["scores"];
		leaderboard.Clear();
		for (int i = 0; i < rows.Count; i++)
			leaderboard.Add(new UserScore(rows[i]["rank"].AsInt, rows[i]["name"].Value, rows[i]["score"].AsInt));

		callback();
	}

	public static IEnumerator PostScore(string name, int score, bool reload)
	{
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("score", score);

		WWW www = new WWW(SERVER_URL + "score", form);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("PostScore error: " + www.error);
			LeaderboardController.Instance.MessageScorePostedError();
			yield break;
		}

		LeaderboardController.Instance.MessageScorePosted();
		if (reload)
			LeaderboardController.Instance.LoadLeaderboard();
	}
}
