/*
 * Reacts when a ball strikes this object. On the first Ball contact it becomes dynamic and is
 * knocked right with spin. It then swaps to the smashed sprite, is handed to PlayerController,
 * sets HittedBanka, scores a point and plays a sound. Touching Ground plays a hit sound and fades
 * the object out once before destroying it. Entering a Wall trigger destroys it at once while the
 * player is initialized and not reloading.
 */
using UnityEngine;
using DG.Tweening;

public class BankaScr : MonoBehaviour {

	private bool Colided =false;
	private bool Faded =false;

	void AddForce(){
		transform.parent = PlayerController.Instance.TargetParrent;
		GetComponent<Rigidbody2D> ().isKinematic = false;
		// Force (15,5) pushes it right and up. A negative angular velocity spins it clockwise.
		GetComponent<Rigidbody2D> ().AddForce (new Vector2 (15, 5));
		GetComponent<Rigidbody2D> ().angularVelocity = -300;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		
		if(!Colided && coll.gameObject.tag.Equals("Ball"))
		{
			Colided = true;
			AddForce ();
			gameObject.GetComponent<SpriteRenderer>().sprite = PlayerController.Instance.BankaSmash;
			transform.parent = PlayerController.Instance.TargetParrent;
			PlayerController.Instance.RealeseItems.Add (gameObject);
			PlayerController.Instance.HittedBanka = true;
			DOVirtual.DelayedCall (0.1f, () => {
				gameObject.layer = 0;
			});
			PlaygroundController.Instance.ScoreUp (1);
			// Random.Range(0,100) returns 0 to 99, so the goal message shows about 30% of the
			// time.
			int counter = Random.Range (0, 100);
			if (counter < 30) {
				PlaygroundController.Instance.ShowGoal(" Goal ! ! !");
			}
			int clipe = Random.Range (0, PlayerController.Instance.CanHit.Count);
			AudioController.PlayStream (PlayerController.Instance.BankaSource, PlayerController.Instance.PopavSnd [clipe], false);


			// A second clip is tried only when nothing is playing on BankaSource after the first.
			if (!PlayerController.Instance.BankaSource.isPlaying) {
				clipe = Random.Range (0, PlayerController.Instance.CanHit.Count);
				AudioController.PlayStream (PlayerController.Instance.BankaSource, PlayerController.Instance.CanHit [clipe], false);
			}
		}
		if (coll.gameObject.tag.Equals ("Ground")) {
			if (!PlayerController.Instance.BankaSource.isPlaying) {
				int clipe = Random.Range (0, PlayerController.Instance.CanHit.Count);
				AudioController.PlayStream (PlayerController.Instance.BankaSource, PlayerController.Instance.CanHit [clipe], false);
			}
			// Faded makes the fade and Destroy run once, even when the object touches the ground
			// repeatedly.
			if (!Faded) {
				Faded = true;
				gameObject.GetComponent<SpriteRenderer> ().DOFade (0, 0.5f).OnComplete (delegate {
					Destroy (gameObject);
				});
			}
		}
	}

	void OnTriggerEnter2D(Collider2D coll){

		if(coll.gameObject.tag.Equals("Wall") && PlayerController.Instance.Initialized && !PlayerController.Instance.Reloading)
		{
			Destroy (gameObject);
		}
	}
}
