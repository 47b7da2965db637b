/*
 * Fetches an approximate latitude and longitude from a JSON IP-lookup request, retrying until a
 * reply reports success, and then asks WeatherController to update the weather.
 */
using UnityEngine;
using System.Collections;

public class LocationManager : MonoBehaviour {

	public static LocationManager Instance;

	[System.Serializable]
	public struct LocationData{
		public string lat;
		public string lon;
	}

	private LocationData IP_Location;

	public LocationData GetLocation(){
		// lat and lon stay null until a request succeeds, and they are kept as strings.
		return IP_Location;
	}

	public int CurrentEffort;
	public int MaxEffots = 5;
	private float effort_delay = 2;
	private float last_effort_time;
    public bool Actual_data;

    private void Awake()
    {
        Instance = this;

		CurrentEffort = 0;
		Actual_data = false;
		last_effort_time = Time.time;

        // The first request starts here, and Update handles the retries.
        GetLocationData();

		last_effort_time = Time.time;
    }

	void Update(){

		// Retries run while CurrentEffort is at most MaxEffots, so with 5 there are up to six
		// requests in all. The 2 s delay counts from the start of the last request, not from its
		// end.
		if (!Actual_data && CurrentEffort <= MaxEffots && Time.time - last_effort_time > effort_delay) {
			GetLocationData ();
		}
	}

	public void GetLocationData(){

		CurrentEffort++;
        StartCoroutine(IP_location());
    }

	private IEnumerator IP_location()
    {
		last_effort_time = Time.time;

		WWW www = new WWW ("http://www.ip-api.com/json");

		yield return www;

		// Only a reply whose status is "success" counts; a transport error or a "fail" status
		// leaves the location and the weather as they were, and Update retries.
		if (string.IsNullOrEmpty (www.error) && RecoverLocation (www.text)) {
			Actual_data = true;

			//upadte weather
			WeatherController.Instance.UpdateWeather ();
		}
    }

	private bool RecoverLocation(string www){

		// This returns true only when status is "success", and only then are lat and lon stored.
		var dict = SimpleJSON.JSON.Parse(www);

		if (dict ["status"].Value.Equals ("success")) {
			
			IP_Location.lat = dict ["lat"].Value;
			IP_Location.lon = dict ["lon"].Value;
			return true;

		} else if (dict ["status"].Value.Equals ("fail")) {
		}
		return false;
	}
}
