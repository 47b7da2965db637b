/*
 * Drives the game through TestGame and Engine to check WeatherController, with a ServerStandIn
 * supplying coordinates and a weather id. Each test advances the engine by fixed time and then
 * reads back conditions, light intensity, sky and cloud colours, the active sun or moon, and which
 * particle effects play. StartWithWeather, WatchLight and Drift wrap the shared setup and sampling
 * loops.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class WeatherTests
{
	static GameScene StartWithWeather(int weatherId)
	{
		// Seeding Unity's random state before the start lets random values drawn while the scene
		// starts repeat from run to run.
		UnityEngine.Random.InitState(TestGame.Seed);
		GameScene scene = TestGame.Start(null, new ServerStandIn("51.5", "-0.12", weatherId));
		Engine.Run(0.5f);
		return scene;
	}

	static ParticleSystem Effect(WeatherController weather, WeatherConditionsData.WeatherEffectsNames name)
	{
		// The enum's integer value indexes WeatherEffects, so the enum order must match the array
		// order.
		return weather.WeatherEffects[(int)name];
	}

	/// <summary>Runs the given number of 0.05 s steps; returns the lowest sun light and the highest one since it.</summary>
	static (float lowest, float recovered) WatchLight(WeatherController weather, int steps)
	{
		float lowest = weather.GeneralLight.intensity, recovered = 0;
		for (int i = 0; i < steps; i++)
		{
			Engine.Run(0.05f);
			float now = weather.GeneralLight.intensity;
			// A new low resets recovered to 0, so it keeps only the highest value seen after the
			// last low. For example, intensities 1, 0.8, 0.9, 0.7, 0.95 give lowest 0.7 and
			// recovered 0.95, and the 0.9 is dropped when 0.7 arrives.
			recovered = now < lowest ? 0 : Math.Max(recovered, now);
			lowest = Math.Min(lowest, now);
		}
		return (lowest, recovered);
	}

	[Fact]
	public void ThunderstormAtTheLocationDarkensEverythingAndStartsRainAndThunder()
	{
		GameScene scene = TestGame.ToPlayground(null, 13, new ServerStandIn("51.5", "-0.12", 211));
		WeatherController weather = scene.Weather;
		var day = WeatherConditionsData.LightAndColValues["Day"];

		Assert.Equal("51.5", LocationManager.Instance.GetLocation().lat);
		Assert.Equal(WeatherController.WeatherConditions.Thunderstorm, weather.Conditions);
		// The expected light is the Day entry's sun intensity times 0.6 and then 0.8, while the
		// sky's green is scaled by 0.6 only.
		Assert.Equal(day.SunIntensity * 0.6f * 0.8f, weather.GeneralLight.intensity, 4);
		Assert.Equal(day.SkyColor.g * 0.6f, weather.Sky.color.g, 4);
		Assert.False(weather.Sun.activeSelf);
		Assert.False(weather.Moon.activeSelf);
		foreach (Transform cloud in weather.Clouds.transform)
		{
			Assert.Equal(70 / 255f, cloud.GetComponent<SpriteRenderer>().color.g, 4);
			Assert.InRange(cloud.localScale.x, 1.4f, 1.8f);
		}
		Assert.True(weather.Thunder.GetComponent<Animator>().enabled);
		Assert.True(Effect(weather, WeatherConditionsData.WeatherEffectsNames.HeavyRain).isPlaying);
		Assert.False(Effect(weather, WeatherConditionsData.WeatherEffectsNames.Snow).isPlaying);

		// No cloud shadows: only thunder flashes, which brighten, change the light.
		float light = weather.GeneralLight.intensity;
		// 600 steps of 0.05 s watch 30 s of play, and a lowest value equal to the starting light
		// means nothing dimmed it.
		Assert.Equal(light, WatchLight(weather, 600).lowest, 4);
	}

	[Fact]
	public void SnowStartsTheSnowEffectAndClearWeatherShowsTheSunByDay()
	{
		WeatherController weather = StartWithWeather(601).Weather;
		Assert.True(Effect(weather, WeatherConditionsData.WeatherEffectsNames.Snow).isPlaying);
		Assert.False(Effect(weather, WeatherConditionsData.WeatherEffectsNames.HeavyRain).isPlaying);
		Assert.False(weather.Thunder.GetComponent<Animator>().enabled);

		weather = StartWithWeather(800).Weather;
		Assert.True(weather.Sun.activeSelf);
		Assert.False(weather.Moon.activeSelf);
		Assert.All(weather.WeatherEffects, effect => Assert.False(effect.isPlaying));
	}

	[Fact]
	public void AFailedLocationIsAskedForEveryTwoSecondsUpToItsLimitAndLeavesTheWeather()
	{
		GameScene scene = TestGame.Start();
		LocationManager location = LocationManager.Instance;
		float light = scene.Weather.GeneralLight.intensity;

		// One attempt after 1 s and two after 2.5 s fit a two-second interval; after 22.5 s the
		// count has stopped at MaxEffots + 1.
		Engine.Run(1);
		Assert.Equal(1, location.CurrentEffort);
		Engine.Run(1.5f);
		Assert.Equal(2, location.CurrentEffort);
		Engine.Run(20);
		Assert.Equal(location.MaxEffots + 1, location.CurrentEffort);
		Assert.False(location.Actual_data);
		// With no location, the light and conditions must stay as they were at start.
		Assert.Equal(light, scene.Weather.GeneralLight.intensity);
		Assert.Equal(WeatherController.WeatherConditions.Clear, scene.Weather.Conditions);
	}

	[Fact]
	public void NightShowsTheMoonWithCricketsAndDayTheSunWithCloudShadows()
	{
		GameScene scene = TestGame.ToPlayground(null, 23);
		WeatherController weather = scene.Weather;
		Assert.Equal(WeatherController.TimePeriod.Night, weather.Period);
		Assert.True(weather.Moon.activeSelf);
		Assert.False(weather.Sun.activeSelf);
		Assert.True(weather.Crickets.isPlaying);
		// At night the light must equal GetSunIntensity() with no further scaling.
		Assert.Equal(WeatherConditionsData.GetSunIntensity(), weather.GeneralLight.intensity);

		scene = TestGame.ToPlayground();
		weather = scene.Weather;
		Assert.Equal(WeatherController.TimePeriod.Day, weather.Period);
		Assert.True(weather.Sun.activeSelf);
		Assert.False(weather.Moon.activeSelf);
		Assert.False(weather.Crickets.isPlaying);

		float light = weather.GeneralLight.intensity;
		(float lowest, float recovered) = WatchLight(weather, 500);
		// 500 steps cover 25 s: a cloud shadow must dim the light to between 84% and 90%, and the
		// light must then climb back to at least 95%.
		Assert.InRange(lowest, light * 0.84f, light * 0.9f);
		Assert.InRange(recovered, light * 0.95f, light);
	}

	[Fact]
	public void CloudsDriftLeftAndAreRecycledPastTheLeftEdge()
	{
		GameScene scene = TestGame.ToPlayground();
		Transform[] clouds = scene.Weather.Clouds.transform.Cast<Transform>().ToArray();
		float[] start = clouds.Select(c => c.position.x).ToArray();

		Engine.Run(1);
		// Start minus current x is positive for leftward motion, and over 1 s each cloud must move
		// between 0.09 and 1.01 units.
		Assert.All(clouds.Select((c, i) => start[i] - c.position.x), drift => Assert.InRange(drift, 0.09f, 1.01f));

		// The cloud is placed 0.1 beyond the left limit (screen left minus left_margin), and 0.1 s
		// later it must reappear near the right limit, within 0.2.
		clouds[0].position = new Vector3(GetScreen.left - scene.Weather.Clouds.left_margin - 0.1f, 3, 0);
		Engine.Run(0.1f);
		Assert.True(clouds[0].position.x > GetScreen.right + scene.Weather.Clouds.right_margin - 0.2f);
	}

	[Fact]
	public void ThunderFlashesTheLightAndPlaysABolt()
	{
		GameScene scene = StartWithWeather(211);
		WeatherController weather = scene.Weather;
		float light = weather.GeneralLight.intensity, lowest = light, highest = light;
		bool bolt = false;
		// The loop waits up to 3600 frames and stops on the first frame in which any bolt plays.
		for (int i = 0; i < 3600 && !bolt; i++)
		{
			Engine.Frame(Engine.FrameTime);
			bolt = weather.Thunder.Thunderbolts.Any(b => b.isPlaying);
		}
		Assert.True(bolt);
		for (int i = 0; i < 30; i++)
		{
			Engine.Frame(Engine.FrameTime);
			highest = Math.Max(highest, weather.GeneralLight.intensity);
		}
		// Within 30 frames of the bolt the light must peak near 0.5 and then return to its
		// starting value.
		Assert.Equal(0.5f, highest, 2);
		Assert.Equal(light, weather.GeneralLight.intensity, 3);
	}

	[Fact]
	public void LevitatingCloudsDriftAroundTheirStartFurtherInTheMenuThanInPlay()
	{
		GameScene scene = TestGame.ToMenu();
		var menu = scene.Menu.self.transform.Find("Levitating Cloud 1").GetComponent<CloudLevitateScr>();
		Assert.InRange(Drift(menu), 0.01f, 2);
		Assert.InRange(menu.divForse, 400, 499);

		scene = TestGame.ToPlayground();
		var play = scene.Playground.self.transform.Find("Levitating Cloud 1").GetComponent<CloudLevitateScr>();
		Assert.InRange(Drift(play), 0.001f, 1);
		Assert.InRange(play.divForse, 1000, 1299);
	}

	/// <summary>The largest distance from its start over ten seconds.</summary>
	static float Drift(CloudLevitateScr cloud)
	{
		// Local position is measured, so movement of the parent does not count as drift.
		Vector3 start = cloud.transform.localPosition;
		float largest = 0;
		// 100 steps of 0.1 s give the ten seconds.
		for (int i = 0; i < 100; i++)
		{
			Engine.Run(0.1f);
			largest = Math.Max(largest, (cloud.transform.localPosition - start).magnitude);
		}
		return largest;
	}
}
