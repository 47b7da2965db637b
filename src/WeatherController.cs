using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sky, lights, sounds, clouds, thunder and precipitation from the local time of day and the
/// weather reported at the player's location.
/// </summary>
public class WeatherController : MonoBehaviour
{
	public static WeatherController Instance;

	public enum TimePeriod { EarlyInTheMorning, Morning, Day, Evening, Twilight, Night }

	public enum WeatherConditions { Clear, Clouds, Rain, RainShower, Thunderstorm, Snow, Fog }

	/// <summary>
	/// Passed as the weather service's application id.
	/// </summary>
	private const string API_KEY = "YOUR_OPENWEATHERMAP_API_KEY";
	private const string WEATHER_URL = "http://api.openweathermap.org/data/2.5/weather";

	public Light GeneralLight;
	public Light ForegroundLight;
	public Light TrafficLights;
	public SpriteRenderer Sky;
	public GameObject Sun;
	public GameObject Moon;
	public AudioSource Crickets;
	public CloudsControler Clouds;
	public ThunderController Thunder;

	// Indexed by WeatherConditionsData.WeatherEffectsNames; None has no effect.
	public ParticleSystem[] WeatherEffects;

	public TimePeriod Period;
	public WeatherConditions Conditions;

	private bool reported;

	void Awake()
	{
		Instance = this;
	}

	public void Init()
	{
		Period = GetTimePeriod(DateTime.Now.Hour);
		if (!reported)
			Conditions = WeatherConditions.Clear;

		Apply();
		// CloudsControler.Init keeps the weather's light as the base of the shadow dips but resets the
		// clouds to white, scale one, shadows on; SetCloudsParams ignores a call with the colour the
		// clouds have, so a cleared colour goes first and the weather's clouds after it.
		Clouds.Init();
		Clouds.SetCloudsParams(new Color(0, 0, 0, 0), Vector2.one, false);
		Clouds.SetCloudsParams(WeatherConditionsData.GetCloudsColor(), WeatherConditionsData.GetCloudsScale(), WeatherConditionsData.GetCloudsShadow());
	}

	public void UpdateWeather()
	{
		StartCoroutine(RequestWeather());
	}

	private IEnumerator RequestWeather()
	{
		LocationManager.LocationData location = LocationManager.Instance.GetLocation();
		WWW www = new WWW(WEATHER_URL + "?lat=" + location.lat + "&lon=" + location.lon + "&appid=" + API_KEY);

		yield return www;

		if (!string.IsNullOrEmpty(www.error))
		{
			Debug.Log("Weather error: " + www.error);
			yield break;
		}

		var weather = SimpleJSON.JSON.Parse(www.text)["weather"];
		if (weather.Count == 0)
			yield break;

		reported = true;
		Conditions = GetConditions(weather[0]["id"].AsInt);
		Period = GetTimePeriod(DateTime.Now.Hour);
		Apply();
	}

	public static TimePeriod GetTimePeriod(int hour)
	{
		if (hour >= 5 && hour < 7) return TimePeriod.EarlyInTheMorning;
		if (hour >= 7 && hour < 11) return TimePeriod.Morning;
		if (hour >= 11 && hour < 17) return TimePeriod.Day;
		if (hour >= 17 && hour < 20) return TimePeriod.Evening;
		if (hour >= 20 && hour < 22) return TimePeriod.Twilight;
		return TimePeriod.Night;
	}

	/// <summary>
	/// Condition codes of the weather service: 2xx thunderstorm, 3xx drizzle, 5xx rain (520 and up
	/// showers, 511 freezing), 6xx snow, 7xx fog and haze, 800 clear, 80x clouds.
	/// </summary>
	public static WeatherConditions GetConditions(int id)
	{
		if (id >= 200 && id < 300) return WeatherConditions.Thunderstorm;
		if (id >= 300 && id < 400) return WeatherConditions.Rain;
		if (id == 511) return WeatherConditions.Snow;
		if (id >= 520 && id < 600) return WeatherConditions.RainShower;
		if (id >= 500 && id < 600) return WeatherConditions.Rain;
		if (id >= 600 && id < 700) return WeatherConditions.Snow;
		if (id >= 700 && id < 800) return WeatherConditions.Fog;
		if (id > 800) return WeatherConditions.Clouds;
		return WeatherConditions.Clear;
	}

	private void Apply()
	{
		WeatherConditionsData.SetTimePeriod(Period);
		WeatherConditionsData.SetWeatherConditions(Conditions);

		GeneralLight.intensity = WeatherConditionsData.GetSunIntensity();
		ForegroundLight.intensity = WeatherConditionsData.GetForegroundIntensity();
		TrafficLights.intensity = WeatherConditionsData.GetTrafficLights();
		Sky.color = WeatherConditionsData.GetSkyColor();

		Sun.SetActive(WeatherConditionsData.IsSunVisible());
		Moon.SetActive(WeatherConditionsData.IsMoonVisible());

		if (WeatherConditionsData.GetCrickets())
			AudioController.PlayStream(Crickets, null, true);
		else
			AudioController.StopStream(Crickets);

		Clouds.SetCloudsParams(WeatherConditionsData.GetCloudsColor(), WeatherConditionsData.GetCloudsScale(), WeatherConditionsData.GetCloudsShadow());

		float thunderChance = WeatherConditionsData.GetThunderChance();
		Thunder.ActivateThunder(thunderChance > 0, thunderChance);

		WeatherConditionsData.WeatherEffectsNames effect = WeatherConditionsData.GetWeatherEffect();
		for (int i = 0; i < WeatherEffects.Length; i++)
		{
			if (i == (int)effect)
				WeatherEffects[i].Play();
			else
				WeatherEffects[i].Stop();
		}
	}

	public void Process()
	{
		Clouds.Process();
	}
}
