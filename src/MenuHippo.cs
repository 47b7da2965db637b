/*
 * Animates the menu hippo with a Spine skeleton and holds the GetScreen helpers. Init snaps the
 * hippo beside the ball and loops "idle". Run moves it up to the ball while playing "RunKick"
 * once, and the skeleton's "Kick" event calls MenuController.BallFlight. GetScreen converts
 * between screen and world points through the camera named "GUI Camera", or Camera.main if none
 * has that name, and derives the visible world edges and size from the screen corners.
 */
using UnityEngine;
using DG.Tweening;

public class MenuHippo : MonoBehaviour
{

    SkeletonAnimation BuddyAnimator;
    float BallHalf;
    public AudioClip KickSound;

    public void Init()
    {
        // Half the ball's width, used to line the hippo's y up with the ball and to stop its run
        // one ball width short.
        BallHalf = MenuController.Instance.BallRender.bounds.size.x * 0.5f;
        BuddyAnimator = gameObject.GetComponent<SkeletonAnimation>();
        // Animation events reach HandleEvent through this subscription. MenuController.Init calls
        // this Init, so Instance and the ball renderer must already be set.
        BuddyAnimator.state.Event += HandleEvent;
        // A zero duration makes the move take effect at once.
        gameObject.transform.DOMove(new Vector3(
                                    MenuController.Instance.BallPosition.x - 5,
                                    MenuController.Instance.BallPosition.y - BallHalf,
                                    MenuController.Instance.BallPosition.z), 0f); 
        BuddyAnimator.state.SetAnimation(0, "idle", true);
    }

    void HandleEvent(Spine.AnimationState state, int trackIndex, Spine.Event evnt)
    {
        // Only "Kick" acts; other event names are ignored.
        switch (evnt.Data.Name)
        {
            case "Kick":
                MenuController.Instance.BallFlight();
                break;
        }
    }

    public void Run()
    {
        gameObject.transform.DOMove(new Vector3(
                                    MenuController.Instance.BallPosition.x - BallHalf * 2,
                                    MenuController.Instance.BallPosition.y - BallHalf,
                                    MenuController.Instance.BallPosition.z), 0.5f).SetEase(Ease.Linear);
        // Speeds the skeleton to 1.7 times normal for the run-and-kick, which plays once without
        // looping.
        BuddyAnimator.timeScale = 1.7f;
        BuddyAnimator.state.SetAnimation(0, "RunKick", false);
    }

    public float GetTimeScale(){
        return BuddyAnimator.timeScale;
    }
	
	public void SetTimeScale(float param){ 
		  BuddyAnimator.timeScale = param;
		}
	
	public void SetIdelAnim(bool imediatly = true)
{
  	// SetAnimation replaces track 0 at once, while AddAnimation queues idle after the current
  	// animation with no extra delay.
  	if (imediatly)
  	{
  		BuddyAnimator.state.SetAnimation(0, "idle", true);
  	}
  	else
  	{
  		BuddyAnimator.state.AddAnimation(0, "idle", true, 0);
  	}
}
  
}

 public static class GetScreen
 {
   static string cameraName = "GUI Camera";
   public static Vector3 ScreenToWorldPoint(Vector3 point)
   {
     Camera cam = Camera.main;
     // The loop keeps the last camera with that name; Camera.main is used only when none matches.
     for(int i = 0; i < Camera.allCamerasCount; i++)
     {
       if(Camera.allCameras[i].name == cameraName)
       {
         cam = Camera.allCameras[i];
       }
     }
     return  cam.ScreenToWorldPoint(point);
   }
  
   public static Vector2 WorldToScreenPoint(Vector3 point)
   {
     Camera cam = Camera.main;
     for(int i = 0; i < Camera.allCamerasCount; i++)
     {
       if(Camera.allCameras[i].name == cameraName)
       {
         cam = Camera.allCameras[i];
       }
     }
     return  (Vector2)cam.WorldToScreenPoint(point);
   }
  
   public static float left {get{return ScreenToWorldPoint(new Vector3(0,0,0)).x;}}
   public static float right {get{return ScreenToWorldPoint(new Vector3(Screen.width, Screen.height,0)).x;}}
   public static float bottom {get{return ScreenToWorldPoint(new Vector3(0,0,0)).y;}}
   public static float top {get{return ScreenToWorldPoint(new Vector3(Screen.width, Screen.height,0)).y;}}
   /// <summary>
   /// Each read rescans the cameras and converts two screen corners, giving the visible width in
   /// world units.
   /// </summary>
   public static float width {get{return right - left;}}
   public static float height {get{return top - bottom;}}
 }
