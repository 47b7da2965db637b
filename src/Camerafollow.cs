/*
 * Follows the target only vertically, easing its y toward the target's each physics step while x
 * and z stay put.
 */
using UnityEngine;

public class Camerafollow : MonoBehaviour {

	public GameObject FollowTargetOBJ;
	public float FollowSpeed;

	void Start () {
	}
		
	void Update () {
	}

	void FixedUpdate()
	{
		Vector3 next_pos = Vector3.Lerp(transform.position, FollowTargetOBJ.transform.position, FollowSpeed * Time.deltaTime);
		transform.position = new Vector3(transform.position.x, next_pos.y, transform.position.z);
	}
}
