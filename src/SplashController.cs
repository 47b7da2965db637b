/*
 * Splash screen controller: Init starts a coroutine that waits two seconds of scaled time, then
 * transitions the layout to the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashController : BaseController
{


    public static BaseController Instance;

   

    void Awake ()
    {
	
        Instance = this;
	}

    IEnumerator NextScene()
    {
        

        yield return new WaitForSeconds(2);
        GameManager.Instance.LayoutTransition(GameManager.Scenes.Menu);
    }

    public override void Init()
    {
        StartCoroutine(NextScene());

    }
   
}
