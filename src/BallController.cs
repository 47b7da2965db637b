/*
 * Runs one thrown ball through a shot and keeps the round's state in the shared PlayerController
 * singleton. Initialize parks the ball, kinematic, at the player's ball position with its fire
 * effect hidden. Collisions record whether a "Banka" was hit and whether a "Board" was touched.
 * While the game is not paused and a shot is in flight, Update ends the round when the ball
 * stalls, flies past the target or hits a Banka. EndRound sets Reloading so that it runs only
 * once. RemoveBall then fades and destroys the ball and asks the player for a new target or a new
 * shot.
 */
using UnityEngine;
using DG.Tweening;

public class BallController : MonoBehaviour {

	/// <summary>
	/// Seconds the ball has spent with both velocity components below 1. It goes back to zero as
	/// soon as either component reaches 1.
	/// </summary>
	private float velocityTimer = 0f;
	public Rigidbody2D BallRB;

	private Transform CurrentTargetPos;

	/// <summary>
	/// Set on the first Banka contact. After that, later collisions are ignored and Update ends the
	/// round on the next frame.
	/// </summary>
	private bool Collided ;
	private bool ChangeLayer;
	private bool CollidedWithObstcl = false;
	public GameObject Fire;
	public ParticleSystem BallFire;
	public SpriteRenderer BallSR;
	public bool PickedCoin = false;

	// Use this for initialization
	public void Initialize () {
		// Initialize must run before Update or the collision handlers, because it caches the
		// components they use. It also registers the rigidbody with PlayerController.
		Fire = transform.FindChild ("Fire").gameObject;
		BallFire = Fire.GetComponent<ParticleSystem> ();
		BallRB = GetComponent<Rigidbody2D> ();
		BallSR = GetComponent<SpriteRenderer> ();

		PlayerController.Instance.CurrentBallRB = BallRB;
		CurrentTargetPos = PlayerController.Instance.CurrentTarget.transform;

		transform.position = PlayerController.Instance.BallPosition;
		BallRB.velocity = Vector3.zero;
		BallRB.angularVelocity = 0f;
		// Kinematic, so gravity and collisions do not move the ball away from BallPosition.
		BallRB.isKinematic = true;
		BallFire.GetComponent<Renderer> ().sortingLayerName = "Player";
		BallFire.GetComponent<Renderer> ().sortingOrder = 2;
		BallFire.Stop ();
		Fire.SetActive (false);
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if (coll.gameObject != null) 
		{
			if (!Collided) {
				if (coll.gameObject.tag.Equals ("Banka")) {
					Collided = true;
				}

				// Only the first Board contact counts. RemoveBall later reads this flag to decide
				// on an explosion and on whether the streak resets.
				if (coll.gameObject.tag.Equals ("Board") && !CollidedWithObstcl) {
					CollidedWithObstcl = true;
					if (PlayerController.Instance.FireBall) {
						InstantExplode ();
					}
				}
			}
		}
	}

	void InstantExplode(){
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		
	}

	/// <summary>
	/// Called by BonusRingScrpt when the ball leaves a ring. It uses sorting order 0, where
	/// Initialize used 2.
	/// </summary>
	public void LightFire(){
		BallFire.GetComponent<Renderer> ().sortingLayerName = "Player";
		BallFire.GetComponent<Renderer> ().sortingOrder = 0;
		Fire.SetActive(true);
		BallFire.Play ();
	}

	void RemoveBall(float time2move = 0.5f){
		BallFire.Stop ();
		Fire.SetActive (false);

		PlayerController.Instance.CurrentBall = null;

		// The explosion fires halfway through the fade. For example, a fade time of 0.2 gives a
		// 0.1 second delay.
		if (PlayerController.Instance.FireBall && CollidedWithObstcl) {
			DOVirtual.DelayedCall (time2move * 0.5f, () =>  {
				PlayerController.Instance.MakeBoom( transform.position);
			});
		}
		// When the fade ends: a Banka hit with no Board touch adds one to ClearHit. A Banka hit
		// after a Board touch clears FireBall and ClearHit. A miss reloads a new shot instead.
		BallSR.DOFade (0f, time2move).OnComplete (delegate {
			if (PlayerController.Instance.HittedBanka) {
				if (!CollidedWithObstcl) {
					PlayerController.Instance.ClearHit++;
				} else {
					PlayerController.Instance.FireBall = false;
					PlayerController.Instance.ClearHit = 0;
				}
				PlayerController.Instance.ReloadNewTarget ();
			} else {
				PlayerController.Instance.ReloadNewShoot (true);
			}
			Destroy (this.gameObject);

		} );
	}

	public void EndRound(float time = 0.5f){
		// Several checks can fire in the same Update, but only the first passes this guard. Its
		// fade time (0.1, 0.2 or 0.3) is the one used.
		if (!PlayerController.Instance.Reloading) {
			PlayerController.Instance.Reloading = true;
			velocityTimer = 0;
			RemoveBall(time);
		}
	}

	void CheckLayer(){
		if (!ChangeLayer) {
			// Moves the ball to layer 0 once it is more than 0.5 units right of the target's local
			// x. This happens at most once per ball.
			if (gameObject.transform.position.x  > PlayerController.Instance.GetCurrentTargetLocalX() +0.5f) {
				ChangeLayer = true;
				gameObject.layer = 0;
			}
		}
	}

	bool CheckVelocityZero(){
		// At 60 fps, about 61 slow frames in a row push the timer past 1 second.
		if (BallRB.velocity.y < 1f) {
			if (BallRB.velocity.x < 1f) {
				velocityTimer += Time.deltaTime;
			} else {
				velocityTimer = 0;
			}
		} else {
			velocityTimer = 0;
		}

		if (velocityTimer > 1f) {
			print ("EndRound =============== CheckVelocityZero = true");
			return true;
		}
		return false;
	}

	bool CheckOutPosition(){
		Vector3 ballPosition = transform.position;
		Vector3 TargetPosition = PlayerController.Instance.GetCurrentTargetPos();

		// The ball is out if it is past the target's x and more than 2 above it, or more than 2
		// right of it at any height. With the target at (5,0): (6,3) is out, (6,1) is not, and
		// (7.5,1) is.
		if (ballPosition.x > TargetPosition.x && ballPosition.y > TargetPosition.y +2f) {
			return true;
		} else if (ballPosition.x > TargetPosition.x + 2f) { 
			print ("EndRound =============== CheckOutPosition = true");
			return true;
		}
		return false;
	}

	bool CheckOutWasHit(){
		if (Collided) {
			return true;
		}

		return false;
	}

	void Update () {
		if (!PlaygroundController.Instance.PausePressed) {
			// The checks run only after PlayerController reports Hitted and while no reload is in
			// progress.
			if (!PlayerController.Instance.Reloading && PlayerController.Instance.Hitted) {
				CheckLayer ();
				if (CheckVelocityZero ()) {
					EndRound (0.1f);
				}

				if (CheckOutPosition ()) {
					EndRound (0.2f);
				}

				if (CheckOutWasHit ()) {
					EndRound (0.3f);
				}
			}
		}
	}
}
