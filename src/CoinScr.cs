/*
 * Collectible coin: the first trigger contact with a Ball-tagged collider plays the Hit animation,
 * raises the static CoinTaken event, then reparents the coin and tweens it up toward the screen
 * top before fading and destroying it.
 */
using UnityEngine;
using DG.Tweening;

public class CoinScr : MonoBehaviour {

	public Animator		CoinAnim;
	
	public delegate void CallBack(CoinScr coin);
	public static event CallBack CoinTaken;
	
	bool Colided;
	float animspeed = 1.0f;
	
	void Start()
	{
		CoinAnim = gameObject.GetComponent<Animator>();
	}

	public void Pause()
	{
		animspeed = CoinAnim.speed;
		CoinAnim.speed = 0;
	}

	public void UnPause()
	{
		animspeed = 1;
		CoinAnim.speed = animspeed;
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.tag.Equals("Ball") && !Colided)
		{
			// Set at once so repeated contacts during the fly-away animation are ignored.
			Colided = true;
			float animDur = Random.Range(0.2f, 0.4f);
			CoinAnim.SetTrigger("Hit");
			if (CoinTaken != null)
				CoinTaken(this);
			
			transform.parent = PlayerController.Instance.TargetParrent;
			transform.DOScale(Vector3.one, animDur).SetEase(Ease.InQuint);
			transform.DOMoveY(GetScreen.top - 2, animDur).SetEase(Ease.InQuint).OnComplete(() =>
			{
				gameObject.GetComponent<SpriteRenderer>().DOFade(0, 0.2f).OnComplete(() =>
				{
					Destroy (gameObject);
				});
			});
		}
	}
}
