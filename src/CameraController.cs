/*
 * Singleton camera component: Awake publishes Instance, Init caches the Camera, records its
 * orthographic size, derives the left edge and starts the parallax background, and FixedUpdate
 * advances that background each physics step. Initialized and EnableZoom turn true only 0.2
 * seconds after Init, through a DOTween delayed call; Release and GetCamBackToPlayer clear them
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CameraController : MonoBehaviour {

	public static CameraController Instance;
	public float MoveSpeed;
	public float ZoomSpeed;
	public float FollowSpeed;
	
	public float CamMaxSize;
	public float CamMinSize;
	public float LeftCamEdge;
	public float RightCamEdge;

	float CamSize;
	float SizX;
	float Diff;
	float Vidstup;
	float VidstupY;
	float PrewDiff;
	float VidstupMax;
	float VidstupMaxY;
	
	public Camera Cam;
	Vector3 CamPos;
	GameObject FollowTargetOBJ;
	public bool ZoomIn;
	public bool ZoomOut;
	public bool EnableZoom;
	public bool CameraFollow;
	public bool Initialized;
	public ParalaxBackground Paralax;
	
	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		Cam = gameObject.GetComponent<Camera>();
		Vidstup = VidstupMax;
		CamSize = Cam.orthographicSize;
		CameraFollow = false;
		SizX = 3600;
		Diff = 0;
		// Left edge is minus half the view width (orthographicSize times aspect), scaled by 100
		// like GetPosition's values.
		LeftCamEdge = (-Cam.orthographicSize * Cam.aspect) * 100;
		DOVirtual.DelayedCall(0.2f, () => { 
			Initialized = true;
			EnableZoom = true;
		});
		Paralax.Init();
	}

	public void SetFollowTarget(GameObject obj)
	{
		FollowTargetOBJ = obj;
	}

	public void GetCamBackToPlayer()
	{
		print("GetCamBackToPlayer");
		EnableZoom = false;
	}

	Vector3 GetPosition()
	{
		float xPos = 0;
		float yPos = 0;

		xPos = GetScreen.left * 100 + (Cam.orthographicSize * Cam.aspect) * 100;
		yPos = GetScreen.bottom * 100 + Cam.orthographicSize * 100;
		CamPos = new Vector3(xPos, yPos, 0);
		
		return CamPos;
	}

	void FixedUpdate()
	{
		Paralax.Process();
	}

	public void Release()
	{
		Initialized = false;
	}
	
	void Update () {
	}
}
