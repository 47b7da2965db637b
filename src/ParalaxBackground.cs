using UnityEngine;

/// <summary>
/// Moves the background plans and the clouds while the camera pans to the next target. The play
/// layer (PlayerController.TargetParrent) is one of the plans, with factor 1 and no tiles.
/// </summary>
public class ParalaxBackground : MonoBehaviour
{
	public ParalaxPlan[] ParalaxPlans;
	public CloudsControler Clouds;

	private float MaxParalax;
	private float LastCamPosX;

	public void Init()
	{
		Camera cam = CameraController.Instance.Cam;

		MaxParalax = Clouds.Paralax;
		foreach (ParalaxPlan plan in ParalaxPlans)
			MaxParalax = Mathf.Max(MaxParalax, plan.secondPlanParalax);

		LastCamPosX = 0;
		foreach (ParalaxPlan plan in ParalaxPlans)
			plan.Init(cam.transform.position, cam.orthographicSize * cam.aspect);
	}

	/// <summary>
	/// Called while PlayerController.CamPosX pans from 0 to two screen widths; a fall means a new
	/// pan began at 0.
	/// </summary>
	public void MovePlans()
	{
		float camPosX = PlayerController.Instance.CamPosX;
		float rise = camPosX < LastCamPosX ? camPosX : camPosX - LastCamPosX;
		LastCamPosX = camPosX;

		MoveBackground(new Vector2(rise, 0));
	}

	public void Process()
	{
		MoveBackground(Vector2.zero);
	}

	private void MoveBackground(Vector2 shift)
	{
		Vector2 camPos = CameraController.Instance.Cam.transform.position;

		foreach (ParalaxPlan plan in ParalaxPlans)
			plan.MoveBackground(shift, camPos, MaxParalax);
		Clouds.MoveBackground(shift, camPos, MaxParalax);
	}
}
