/*
 * Runs one target: a stick of random height topped by a board holding a can (Banka), with a coin
 * above and a shadow. Init finds the children, keeps the can kinematic with colliders off and lays
 * the parts out through SetUp. The arrival methods later switch physics and colliders on, and
 * moving mode makes the stick bob. Each frame Update removes the target once it scrolls past the
 * left edge and animates moving targets unless paused or the can was hit.
 */
using UnityEngine;
using Spine;
using DG.Tweening;

public class GatesScr : MonoBehaviour
{

	private bool Destroyed = false;

	private GameObject Stick;
	private GameObject Board;
	private GameObject Shadow;
	private GameObject Banka;
	private GameObject Flag;
	private GameObject Coin;

	private Vector2 BankaVelocity = Vector2.zero;
	private float BankaAngularVelocity;
	private bool BankaPaused = false;

	private float NewScale;

	public bool MoovingTarget = false;
	private float MoovingSpeed = 0.25f;
	private float CurrentScale;
	private int Znak = -1;

	public PolygonCollider2D BankaColl;
	public PolygonCollider2D BoardColl;
	public CircleCollider2D CoinColl;


	public void Init ()
	{
		Stick = gameObject.transform.FindChild ("Stick").gameObject;
		Shadow = gameObject.transform.FindChild ("Shadow").gameObject;

		Board = gameObject.transform.FindChild ("Board").gameObject;
		Banka = Board.transform.FindChild ("Banka").gameObject;


		Coin = gameObject.transform.FindChild ("coin").gameObject;

		Banka.GetComponent<Rigidbody2D> ().isKinematic = true;

		TurnColliders (false);

		SetUp ();
	}

	public void PauseTarget (bool param)
	{

		if (Coin != null) {
			print ("Pause target " + param);
			if (param)
				Coin.GetComponent<CoinScr> ().Pause ();
			else
				Coin.GetComponent<CoinScr> ().UnPause ();
		}

		if (Banka != null) {
			if (param) {
				// Only a dynamic can is frozen, saving and zeroing its velocities; BankaPaused
				// tells resume to restore them, so a can still kinematic before arrival is left
				// alone.
				if (!Banka.GetComponent<Rigidbody2D> ().isKinematic) {
					BankaPaused = true;
					BankaAngularVelocity = Banka.GetComponent<Rigidbody2D> ().angularVelocity;
					BankaVelocity = Banka.GetComponent<Rigidbody2D> ().velocity;

					Banka.GetComponent<Rigidbody2D> ().angularVelocity = 0;
					Banka.GetComponent<Rigidbody2D> ().velocity = Vector2.zero;				
					Banka.GetComponent<Rigidbody2D> ().isKinematic = true;
				}
			} else if (BankaPaused) {
				BankaPaused = false;
				Banka.GetComponent<Rigidbody2D> ().angularVelocity = BankaAngularVelocity;
				Banka.GetComponent<Rigidbody2D> ().velocity = BankaVelocity;
				Banka.GetComponent<Rigidbody2D> ().isKinematic = false;
			}
		}
	}

	public void ChangeSprite ()
	{
		// Random.Range on ints excludes the upper bound, so every CanSprites entry can be picked.
		int rnd = Random.Range (0, PlayerController.Instance.CanSprites.Length);
		Banka.GetComponent<SpriteRenderer> ().sprite = PlayerController.Instance.CanSprites [rnd].Can;
		PlayerController.Instance.BankaSmash = PlayerController.Instance.CanSprites [rnd].CanCrashed;
	}

	public void SetUp ()
	{
		// Every TargetsPerBoss-th target, counter 0 included, gets a scale of at least 0.7 instead
		// of 0.3.
		if (PlayerController.Instance.TargetCounter % PlayerController.Instance.TargetsPerBoss == 0) {
			NewScale = Random.Range (0.7f, 1.5f);
		} else {
			NewScale = Random.Range (0.3f, 1.5f);
		}
		CurrentScale = NewScale;
		Shadow.transform.localPosition = Vector3.forward / 2;

		Stick.transform.localPosition = Vector3.zero;
		Stick.transform.localScale = new Vector3 (1, NewScale, 1);

		// Board height is the prefab's stick sprite bounds height times the scale, divided by this
		// object's y scale for local units, e.g. 2 × 1.2 / 0.8 = 3.0; the coin then sits 1.25 can
		// heights plus 1.25 coin heights above it.
		float StickBoundsY = PlayerController.Instance.TargetPrefab.transform.FindChild ("Stick").gameObject.GetComponent<SpriteRenderer> ().bounds.size.y * NewScale / transform.localScale.y; 

		Board.transform.localPosition = new Vector3 (0, StickBoundsY, -0.1f);

		Banka.transform.localPosition = new Vector3 (0, Banka.GetComponent<SpriteRenderer> ().bounds.size.y * 0.75f, -0.2f);
		Coin.transform.localPosition = new Vector3 (0, StickBoundsY + Banka.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f + Coin.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f, -0.2f);
	}

	public void SetUpEasy ()
	{
		// Each call shrinks the scale to two thirds, e.g. 1.2 to 0.8, compounding on repeats; the
		// parts tween there over 0.7 seconds.
		NewScale = NewScale * 2 / 3;
		CurrentScale = NewScale;
		Stick.transform.DOScaleY (NewScale, 0.7f);
		float StickBoundsY = PlayerController.Instance.TargetPrefab.transform.FindChild ("Stick").gameObject.GetComponent<SpriteRenderer> ().bounds.size.y * NewScale / transform.localScale.y; 
		Board.transform.DOLocalMoveY (StickBoundsY, 0.7f);
		if (Coin != null) {
			Coin.transform.DOLocalMoveY (StickBoundsY + Banka.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f + Coin.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f, 0.7f);
		}
	}

	public void SetUpEasyMooving ()
	{
		if (MoovingSpeed > 0.0001f) {
			// Halves the speed per call until it is at or below 0.0001, e.g. 0.25 to 0.125.
			MoovingSpeed = MoovingSpeed * 0.5f;
		}
	}

	public void SetOnArriveSettings ()
	{
		TurnColliders (true);
		PlaygroundController.Instance.TargetPos = Banka.transform.position;
		Banka.GetComponent<Rigidbody2D> ().isKinematic = false;
	}


	public void SetOnArriveMoovingSettings (float coef)
	{
		TurnColliders (true);
		PlaygroundController.Instance.TargetPos = Banka.transform.position;

		Banka.GetComponent<Rigidbody2D> ().isKinematic = false;

		SpriteRenderer boardColor = Board.GetComponent<SpriteRenderer> ();
		// Each yoyo loop is a 2-second leg toward red or back, so 12 board loops last 24 seconds
		// and 16 stick loops last 32, both ending on the starting color.
		boardColor.DOColor (Color.red, 2).SetLoops (12, LoopType.Yoyo).SetEase (Ease.Linear);

		SpriteRenderer stickColor = Stick.GetComponent<SpriteRenderer> ();
		stickColor.DOColor (Color.red, 2).SetLoops (16, LoopType.Yoyo).SetEase (Ease.Linear);

		MoovingTarget = true;
		// Speed becomes speed × coef × 0.25, capped at 1, e.g. 0.25 with coef 4 stays 0.25;
		// earlier SetUpEasyMooving halvings carry into it.
		MoovingSpeed = MoovingSpeed * coef * 0.25f;
		if (MoovingSpeed > 1)
			MoovingSpeed = 1;
	}

	private void TurnColliders (bool param)
	{
		BankaColl.enabled = param;
		BoardColl.enabled = param;
		CoinColl.enabled = param;
	}

	void HandleEvent (Spine.AnimationState state, int trackIndex, Spine.Event evnt)
	{
		switch (evnt.Data.Name) {
		case "Kick":
			PlayerController.Instance.ActualKick ();
			break;
		}
	}

	void CheckOut ()
	{
		if (transform.position.x < GetScreen.left - 10 && !Destroyed) {
			// The flag stops later frames from starting a second fade during the 0.4-second fade;
			// the target leaves PlayerController's Targets list before it is destroyed.
			Destroyed = true;
			if (Banka != null) {
				Banka.GetComponent<SpriteRenderer> ().DOFade (0, 0.4f).OnComplete (() => {
					PlayerController.Instance.Targets.Remove (gameObject);
					Destroy (gameObject);
					print ("Banka Destroyed");
				});
			} else {
				PlayerController.Instance.Targets.Remove (gameObject);
				Destroy (gameObject);		
			}
		} 
	}

	void MoveTarget ()
	{
		// CurrentScale moves at MoovingSpeed per second and bounces between a third of NewScale
		// and NewScale, e.g. 0.4 to 1.2, one sweep taking 3.2 seconds at speed 0.25; Znak flips
		// only after a bound is passed.
		float minScale = NewScale * 1 / 3;
		float maxScale = NewScale;
		CurrentScale = CurrentScale + Time.deltaTime * Znak * MoovingSpeed;

		Vector3 StartStickScale = Stick.transform.localScale;
		// Lerping by Time.deltaTime moves the stick only a small step toward CurrentScale each
		// frame, so the visible height lags behind it.
		Stick.transform.localScale = Vector3.Lerp (StartStickScale, new Vector3 (StartStickScale.x, CurrentScale, StartStickScale.z), Time.deltaTime);

		float StickBoundsY = PlayerController.Instance.TargetPrefab.transform.FindChild ("Stick").gameObject.GetComponent<SpriteRenderer> ().bounds.size.y * CurrentScale / transform.localScale.y; 
		Vector3 StartBoardPos = Board.transform.localPosition;
		Board.transform.localPosition = Vector3.Lerp (StartBoardPos, new Vector3 (StartBoardPos.x, StickBoundsY, StartBoardPos.z), Time.deltaTime);


		if (Coin != null && Banka != null) {
			Vector3 StartCoinPos = Coin.transform.localPosition;
			Coin.transform.localPosition = Vector3.Lerp (StartCoinPos, new Vector3 (StartBoardPos.x, StickBoundsY + Banka.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f + Coin.GetComponent<SpriteRenderer> ().bounds.size.y * 1.25f, StartBoardPos.z), Time.deltaTime);
		}

		if (CurrentScale < minScale)
			Znak = 1;
		if (CurrentScale > maxScale)
			Znak = -1;
	}

	// Update is called once per frame
	void Update ()
	{
		CheckOut ();

		// CheckOut runs even while paused, so off-screen targets are still removed.
		if (!PlaygroundController.Instance.PausePressed && MoovingTarget && !PlayerController.Instance.HittedBanka)
			MoveTarget ();
	}
}
