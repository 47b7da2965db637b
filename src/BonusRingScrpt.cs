/*
 * A bonus ring that gives its reward on the first entry by a Ball or Rocket. It sets PassedRing;
 * Green adds a ball and refreshes the count text, and Gold sets the score multiplier to 3. Fire
 * and Blue give no reward here.
 */
using UnityEngine;

public class BonusRingScrpt : MonoBehaviour {

	/// <summary>
	/// Makes each ring's reward a one-time event.
	/// </summary>
	public bool Colided;
	public enum Type {Fire, Gold, Blue, Green} ;
	public Type type;
	
	void OnTriggerEnter2D (Collider2D other) {
		if (other.gameObject.tag == "Ball" || other.gameObject.tag == "Rocket") {
			if (!Colided) {
				Colided = true;
				PlayerController.Instance.PassedRing = true;
				switch (type) {
					case Type.Green:  
						PlaygroundController.Instance.BallsInt = PlaygroundController.Instance.BallsInt + 1;
						PlaygroundController.Instance.ShowStatusMessage ("  + 1 Ball ", 2f, true);
						PlaygroundController.Instance.BallsTxt.text = PlaygroundController.Instance.BallsInt.ToString();
						break;
					case Type.Gold :
						PlaygroundController.Instance.ScoreMultiply = 3;
						PlaygroundController.Instance.ShowStatusMessage (" X3 ", 2f, true);
						break;
				}
			}
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		// Any solid contact marks the ring as hit as an obstacle, whatever the other object's tag.
		PlayerController.Instance.HittedObstclRing = true;
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.gameObject.tag == "Ball") {
			// A Ball leaving the trigger lights the current ball's fire.
			PlayerController.Instance.CurrentBall.GetComponent<BallController> ().LightFire ();	
		}
	}
}
