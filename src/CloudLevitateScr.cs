/*
 * Makes an object drift in a small loop by adding sine and cosine offsets to its local position
 * each frame, scaled down by a random divisor picked once.
 */
using UnityEngine;

public class CloudLevitateScr : MonoBehaviour {

	public float time;
	public Vector2 factor1;
	public Vector2 factor2;
	public int divForse;

	void Start () {
		factor1 = new Vector2(Random.Range(0.0f, 2.0f), Random.Range(0.1f, 0.8f));
		factor2 = new Vector2(Random.Range(0.1f, 2.0f), Random.Range(0.0f, 2.0f));
		if (GameManager.Instance.gSceneName == GameManager.Scenes.Menu)
		{
			// A smaller divisor in the menu makes the drift about two to three times larger there.
			divForse = Random.Range(400,500);
		}
		else {
			divForse = Random.Range(1000,1300);
		}
	}

	void Update () {
		if (GameManager.Instance.gPaused)
			return;
		time += Time.deltaTime;
		float x = Mathf.Sin(time) * factor1.x + Mathf.Sin(time) * factor1.y;
		float y = Mathf.Cos(time) * factor2.x + Mathf.Cos(time) * factor2.y;
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x + x / divForse, gameObject.transform.localPosition.y + y / divForse, gameObject.transform.localPosition.z);
	}
}
