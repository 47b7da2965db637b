/*
 * Plays lightning while its animator is enabled. SpawnThunder rolls against the stored chance,
 * briefly flashes the shared light, and fires one, or sometimes two, particle bolts at random x
 * positions.
 */
using UnityEngine;
using DG.Tweening;

public class ThunderController : MonoBehaviour {

	public ParticleSystem[] Thunderbolts;

	private float ThunderChance;

	void Awake(){
	}

	public void ActivateThunder(bool param, float chance = 0.2f){
	
		GetComponent<Animator> ().enabled = param;
		// This value is used by SpawnThunder, with a default of 0.2.
		ThunderChance = chance;
	}

	public void SpawnThunder(){

		if (Random.value < ThunderChance) {

			int thunder_num = Random.Range (0, Thunderbolts.Length);

			Sequence ThunderSeq = DOTween.Sequence ();

			ThunderSeq.Append (WeatherController.Instance.GeneralLight.DOIntensity (0.5f, 0.1f));
			// The light returns to the intensity read when the sequence is built; two loops give
			// two 0.2 s flashes.
			ThunderSeq.Append (WeatherController.Instance.GeneralLight.DOIntensity (WeatherController.Instance.GeneralLight.intensity, 0.1f));
			ThunderSeq.SetLoops (2);

			InitThunder (thunder_num);

			// This is an independent second roll. With chance 0.2, a second bolt follows 10% of
			// strikes, which is 2% of calls. With only one bolt, that same bolt replays.
			if (Random.value < ThunderChance * 0.5f) {
				// The second bolt is the next one after the first, wrapping round.
				thunder_num = (thunder_num + 1) % Thunderbolts.Length;
				InitThunder (thunder_num);
			}
		}
	}

	private void InitThunder(int index){

		// x stays 2 units inside GetScreen.left and GetScreen.right.
		Thunderbolts [index].transform.localPosition = Vector3.right * Random.Range (GetScreen.left + 2f, GetScreen.right - 2f);
		Thunderbolts [index].Play ();
	}
}
