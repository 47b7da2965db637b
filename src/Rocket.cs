/*
 * Removes a rocket once it has nearly stopped or first hits a Wall-tagged object: it shrinks, and
 * the player's shared explosion plays at its position. Half a second later, in real time
 * regardless of time scale, the kick button comes back, the camera returns to the player and the
 * rocket is destroyed. The destroing flag runs this sequence once, although Update calls Destroy
 * on every slow frame.
 */
using UnityEngine;
using DG.Tweening;

public class Rocket : MonoBehaviour
{
    private bool colided;

    bool destroing;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Both velocity components must be below 1 in size, whichever way the rocket moves.
        if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.x) < 1)
        {
            if (Mathf.Abs(GetComponent<Rigidbody2D>().velocity.y) < 1)
            {
                Destroy();
            }
        }
    }
  
    void OnCollisionEnter2D(Collision2D coll)
    {
        
        if(coll.gameObject.tag == "Wall" && !colided)
        {
            colided = true;
            Destroy();
        }
    }

    public void Destroy()
    {


        print("DestroyRocket");

        if (!destroing)
        {

            transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InOutBounce);

            PlayerController.Instance.Boom.transform.position = transform.position;
            PlayerController.Instance.Boom.gameObject.SetActive(true);
            PlayerController.Instance.Boom.Play();

            destroing = true;

            DOVirtual.DelayedCall(0.5f, () =>
            {

                PlayerController.Instance.KickButton.SetActive(true);

                CameraController.Instance.GetCamBackToPlayer();

                Destroy(gameObject);

            }, true);

        }

    }




}
