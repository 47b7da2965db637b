/*
 * Keeps a fixed pool of cloud sprites drifting left across the view and recycles them. Awake
 * creates the pool and caches each cloud's transform, body and renderer. Init must then run once
 * to centre the parent, measure the half screen width, and scatter, speed up and tint every cloud.
 * Process is called from outside. It sends any cloud that has passed the left edge back beyond the
 * right edge with a fresh speed, colour and scale, and it runs the sunlight flicker while shadows
 * are on. The parent follows the action camera's height in FixedUpdate and is shifted for parallax
 * by MoveBackground.
 */
using Random = UnityEngine.Random;
using UnityEngine;
using DG.Tweening;

public class CloudsControler : MonoBehaviour {

	public Camera Cam;
	public Transform ActionCamera;

	public Light GeneralLight;

	public Transform ParentObj;
	public GameObject[] CloudPrefabs;
	public int CloudsCount;

	/// <summary>
	/// Parallel arrays of length CloudsCount: entry i of each array belongs to the same cloud.
	/// </summary>
	private Rigidbody2D[] Clouds_RigidB;
	private Transform[] Clouds_Transform;
	private SpriteRenderer[] Clouds_Renderer;

	private float LeftBound;
	private float ScreenHalfWidth;

	#region Clouds settings
	public Vector2 Offset;
	public float y_max_shift;

	//colors
	private float min_a = 0.7f;
	private float max_a = 0.9f;
	#endregion

	//shadow
	private float SunIntensity, SavedSunIntensity;
	private bool Shadow;
	private bool InTween;

	//paralax settings
	public float Paralax = 2f;

	//generation settings
	public float min_velocity = 0.1f;
	public float max_velocity = 1f;
	public float min_y = 2.5f;
	public float max_y = 7f;
	public float left_margin = 5f;
	public float right_margin = 5f;
	public float offset_range = 10f;

	private Vector2 CloudsScale;
	private Vector3 tmpV3;
	private Color CloudsColor, tmpCol;

	private Sequence SunSeq;

	/// <summary>
	/// With defaultPos true the clone goes to pos, which is the origin when omitted; otherwise it
	/// takes the prefab's own position. Either way z is set to this object's z, so all clouds share
	/// one depth.
	/// </summary>
	private GameObject CreateGameObject(GameObject obj, bool defaultPos = true, Vector3 pos = default(Vector3)){

		//set sprite's position
		if (!defaultPos)
			pos = obj.transform.position;
		pos.z = transform.position.z;

		GameObject product = Instantiate (obj, pos, Quaternion.identity) as GameObject; //Instantiate sprite


		product.transform.parent = ParentObj;


		return product;
	}

	void Awake(){

		Clouds_Transform = new Transform[CloudsCount];
		Clouds_RigidB = new Rigidbody2D[CloudsCount];
		Clouds_Renderer = new SpriteRenderer[CloudsCount];


		//make clouds
		for (int i = 0; i < CloudsCount; i++) {

			// Random.Range with ints excludes the upper bound, so every prefab index can be
			// picked. The prefab needs a Rigidbody2D and a SpriteRenderer for the two lookups
			// below.
			Clouds_Transform[i] = CreateGameObject (CloudPrefabs [Random.Range (0, CloudPrefabs.Length)]).transform;
			Clouds_RigidB [i] = Clouds_Transform[i].GetComponent<Rigidbody2D> ();
			Clouds_Renderer [i] = Clouds_Transform[i].GetComponent<SpriteRenderer> ();
		}
	}

	public void Init(){

		//set x 
		tmpV3 = transform.position;
		tmpV3.x = tmpV3.y = 0;
		transform.position = tmpV3;

		// Orthographic height times aspect gives the full width, which is then halved; for
		// example, size 5 at 16:9 gives about 8.89 units.
		ScreenHalfWidth = Cam.orthographicSize * 2 * Cam.aspect * .5f;


		RepositionCloud ();
		SetCloudSpeed ();

		// CloudsColor starts all-zero, so white always counts as a change here and the first
		// colour and scale are applied.
		SetCloudsParams (Color.white, Vector2.one, true);

		// This is read after the call above; CloudsShadow dims relative to this value.
		SunIntensity = GeneralLight.intensity;
	}



	public void SetCloudsParams(Color col, Vector2 scale, bool shadow, float transitionTime = 0){

		// Only a colour change applies the call; with the same colour, a new scale or shadow value
		// is ignored. A transitionTime above 0 tweens instead of snapping.
		if (CloudsColor != col) {

			CloudsColor = col;
			CloudsScale = scale;
			Shadow = shadow;

			tmpCol = CloudsColor;


			for (int i = 0; i < Clouds_Renderer.Length; i++) {

				ColorClouds (i, transitionTime);
				ScaleClouds (i, transitionTime);
			}
		}
	}

	private void SetPosY(){
		
		tmpV3 = transform.position;
		tmpV3.y = ActionCamera.position.y;
		transform.position = tmpV3;
	}

	void FixedUpdate(){

		//follow camera
		SetPosY ();
	}

	public void Process(){
		
		if (!PlaygroundController.Instance.PausePressed) {

			// This is the left edge minus a margin. For example, a camera at 0 with half width
			// 8.89 and left_margin 5 gives -13.89, so a cloud is recycled only once it is fully
			// out of view.
			LeftBound = ActionCamera.position.x - ScreenHalfWidth - left_margin;

			//check if cloud is out of left bound. If true -> reposition that cloud 
			for (int i = 0; i < Clouds_RigidB.Length; i++) {

				if (Clouds_Transform [i].position.x < LeftBound) {
					// These steps run in the same order as in Init; the new position lies beyond
					// the right edge.
					RepositionCloud (i);
					SetCloudSpeed (i);
					ColorClouds (i);
					ScaleClouds (i);
				}
			}

			//cloud shadows
			if (Shadow)
				CloudsShadow ();
		}
	}


	public void MoveBackground(Vector2 shift, Vector2 CamPos, float max_paralax){

		if (!PlaygroundController.Instance.PausePressed) {

			// For height, take Paralax 2, max_paralax 4, shift.y 0.5 and y_max_shift 2: this adds
			// 0.5×0.5×2 = 0.5 to CamPos.y plus Offset.y. SetPosY in FixedUpdate also writes y.
			var position = transform.position;

			//move clouds in same direction
			if (shift.x > 0) {
				// Only rightward shifts move the clouds, scaled by Paralax, and Offset.x is
				// subtracted on each such call.
				position.x -= shift.x * Paralax + Offset.x;
			}

			//shift up/down
			position.y = CamPos.y + Offset.y + (1 - Paralax / max_paralax) * (1 - shift.y) * y_max_shift;

			transform.position = position;
		}
	}
		
	private void CloudsShadow(){

		// InTween keeps one sequence at a time. OnComplete clears it so a later Process call
		// starts a new cycle: wait 3–9 s, dim to 85–90% of SunIntensity over 4–6 s, wait 2–4 s,
		// then return to 95–100%. For example, 0.8 dims to 0.68–0.72.
		if (!InTween) {

			InTween = true;

			SunSeq = DOTween.Sequence ();
			SunSeq.AppendInterval (Random.Range (3f, 9f));
			SunSeq.Append (GeneralLight
				.DOIntensity (Random.Range (SunIntensity * 0.85f, SunIntensity * 0.9f), Random.Range (4f, 6f))
				.SetEase (Ease.InOutQuad));

			SunSeq.AppendInterval (Random.Range (2f, 4f));

			SunSeq.Append (GeneralLight
				.DOIntensity (Random.Range (SunIntensity * 0.95f, SunIntensity), Random.Range (4f, 6f))
				.SetEase (Ease.InOutQuad));

			SunSeq.OnComplete (() => {
				InTween = false;
			});
		}
	}


	void ScaleClouds(int index, float transitionTime = 0){

		// Each cloud gets its own uniform size drawn between CloudsScale.x and CloudsScale.y.
		if (transitionTime > 0)
			Clouds_Transform[index].DOScale (Vector3.one * Random.Range (CloudsScale.x, CloudsScale.y), transitionTime);
		else 
			Clouds_Transform[index].localScale = Vector3.one * Random.Range (CloudsScale.x, CloudsScale.y);
	}



	private void RepositionCloud(int index = -1){

		// minX is inset by left_margin, while maxX extends beyond the right edge by right_margin.
		float minX = ActionCamera.position.x - ScreenHalfWidth + left_margin;
		float maxX = ActionCamera.position.x + ScreenHalfWidth + right_margin;

		if (index < 0) {

			// On a full reset the clouds spread from minX to maxX plus offset_range, so some are
			// visible at once.
			foreach (Transform C in Clouds_Transform) {

				tmpV3 = C.position;
				tmpV3.x = Random.Range (minX, maxX + offset_range);
				tmpV3.y = ActionCamera.position.y + Random.Range (min_y, max_y);
				C.position = tmpV3;
			}
		} else {

			tmpV3 = Clouds_Transform[index].position;
			// A single recycled cloud is placed just off the right edge; for example, maxX 13.89
			// with offset_range 10 gives x between 13.89 and 23.89.
			tmpV3.x = (maxX + Random.Range (0, offset_range));
			tmpV3.y = ActionCamera.position.y + Random.Range (min_y, max_y);
			Clouds_Transform[index].position = tmpV3;
		}
	}


	private void SetCloudSpeed(int index = -1){

		if (index < 0) {

			foreach (Rigidbody2D RB in Clouds_RigidB) {

				// This sets a leftward drift speed between min_velocity and max_velocity, and the
				// physics body then moves the cloud.
				RB.velocity = Vector3.left * Random.Range (min_velocity, max_velocity);
			}
		} else {

			Clouds_RigidB[index].velocity = Vector3.left * Random.Range (min_velocity, max_velocity);
		}
	}

	public void ColorClouds(int index, float transitionTime = 0){

		tmpCol = CloudsColor;
		// Each cloud gets its own alpha from 0.7 to 0.9 over the shared colour.
		tmpCol.a = Random.Range (min_a, max_a);

		if (transitionTime > 0)
			Clouds_Renderer [index].DOColor (tmpCol, transitionTime);
		else 
			Clouds_Renderer [index].color = tmpCol;
	}
}
