/*
 * Each frame, deactivates its active game object once its x position drops below GetScreen.right
 * multiplied by -2.
 */
using UnityEngine;
using DG.Tweening;

public class HugeScoreScr : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {

        if (this.gameObject.activeInHierarchy)
        {
            if (this.transform.position.x <  GetScreen.right * -2)
            {
                this.gameObject.SetActive(false);
            }
        }
    }

    
 }
