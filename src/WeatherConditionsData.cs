/*
 * Holds a lighting table for times of day and a modifier table for weather types, plus the entry
 * currently chosen from each. SetTimePeriod and SetWeatherConditions pick entries by the enum
 * value's name. The getters combine the two into sun and foreground intensity, sky and cloud
 * colour, cloud scale, thunder chance, effect and visibility flags. Until both setters have run,
 * the current entries are all-zero structs, so sun intensity reads 0 and every visibility check
 * returns false.
 */
using UnityEngine;
using System.Collections.Generic;

public static class WeatherConditionsData {

	public enum WeatherEffectsNames {
		Fog,
		LightRain,
		HeavyRain,
		Snow,
		None
	};

	/// <summary>
	/// Keys must match the WeatherController.TimePeriod names exactly. The positional arguments
	/// after the colour are traffic lights, sun, crickets and cloud shadows; for example, Twilight
	/// has lights 0.47, sun and crickets on, and no shadows.
	/// </summary>
	public static Dictionary <string, WeatherParams> LightAndColValues = new Dictionary<string, WeatherParams> (){
		{"EarlyInTheMorning",	new WeatherParams (0.65f, 0.8f, new Color32(255, 205, 200, 255), sun:true) },
		{"Morning",	new WeatherParams (0.8f, 0.8f, new Color32(255, 215, 215, 255), sun:true, clouds_shadow:true) },
		{"Day",	new WeatherParams (1, 0.8f, new Color32(255, 255, 255, 255), sun:true, clouds_shadow:true) },
		{"Evening",	new WeatherParams (0.6f, 0.8f, new Color32(245, 165, 180, 255), 0.1f, sun:true) },
		{"Twilight",	new WeatherParams (0.4f, 0.6f, new Color32(170, 100, 115, 255), 0.47f, true, true, false) },
		{"Night",	new WeatherParams (0.1f, 0.2f, new Color32(0, 35, 60, 255), 0.66f, false, true) }
	};

	/// <summary>
	/// Keys must match the WeatherController.WeatherConditions names. Skipped arguments take the
	/// constructor defaults, and Fog's empty scale and colour become (1,1) and white there.
	/// </summary>
	public static Dictionary <string, WeatherModificators> WeatherModificatorValues = new Dictionary<string, WeatherModificators> (){

		{ "Clear", new WeatherModificators (lights: true) },
		{ "Clouds", new WeatherModificators (S_dec: 0.9f, SkyChange: 0.05f, lights: true, cloudsScale: new Vector2 (1.1f, 1.4f)) },
		{ "Rain", new WeatherModificators (0.7f, 0.2f, 0.05f, false, new Vector2 (1.2f, 1.5f), new Color32 (90, 130, 145, 255), WeatherEffectsNames.LightRain) },
		{ "RainShower", new WeatherModificators (0.65f, 0.25f, 0.1f, false, new Vector2 (1.3f, 1.6f), new Color32 (70, 110, 145, 255), WeatherEffectsNames.HeavyRain) },
		{ "Thunderstorm", new WeatherModificators (0.6f, 0.4f, 0.15f, false, new Vector2 (1.4f, 1.8f), new Color32 (50, 70, 100, 255), WeatherEffectsNames.HeavyRain) },
		{ "Snow", new WeatherModificators (0.8f, 0.1f, 0f, true, new Vector2 (1.2f, 1.5f), new Color32 (240, 240, 240, 255), WeatherEffectsNames.Snow) },
		{ "Fog", new WeatherModificators (0.8f, 0.1f, 0f, true, new Vector2 (), new Color32 (), WeatherEffectsNames.Fog) },
	};

	public struct WeatherParams {
		public float SunIntensity;
		public float ForegroundIntensity;
		public float TrafficLights;
		public Color SkyColor;
		public bool Sun;
		public bool Krickets;
		public bool CloudsShadow;

		/// <summary>
		/// Flags that are left out default to false, and traffic lights default to 0.
		/// </summary>
		public WeatherParams (float S_int, float FgInt, Color sky, float TL = 0, bool sun = false, bool krickets = false, bool clouds_shadow = false){

			SunIntensity = S_int;
			ForegroundIntensity = FgInt;
			TrafficLights = TL;

			SkyColor = sky;

			Sun = sun;
			Krickets = krickets;
			CloudsShadow = clouds_shadow;
		}

	};

	public struct WeatherModificators {
		public float S_int_decrease;
		public float SkyColorChangePersent;
		public float thunder_chance;
		public bool sky_lights_visible;
		public Vector2 CloudsScale;
		public Color CloudsCol;
		public WeatherEffectsNames WeatherEffect;

		/// <summary>
		/// Every argument is optional, so callers can skip arguments by name.
		/// </summary>
		public WeatherModificators (float S_dec = 1f, float SkyChange = 0f, float thunder = 0f, bool lights = false,
			Vector2 cloudsScale = default(Vector2),
			Color cloudsCol = default(Color),
			WeatherEffectsNames W_effect = WeatherEffectsNames.None) {

			S_int_decrease = S_dec;
			SkyColorChangePersent = SkyChange;
			thunder_chance = thunder;
			sky_lights_visible = lights;
			// A zero scale or an all-zero colour is treated as unset and replaced by (1,1) or
			// white, so a real zero scale or transparent black cannot be stored.
			CloudsScale = cloudsScale == default(Vector2) ? Vector2.one : cloudsScale;
			CloudsCol = cloudsCol == default(Color) ? Color.white : cloudsCol;
			WeatherEffect = W_effect;
			
		}
	}

	private static WeatherParams w_params;
	private static WeatherModificators w_modificators;

	public static bool GetCloudsShadow(){
		// sky_lights_visible gates sun, moon, crickets and cloud shadows; the Rain, RainShower and
		// Thunderstorm entries hide all of them.
		return w_params.CloudsShadow && w_modificators.sky_lights_visible;
	}

	public static bool GetCrickets(){
		return w_params.Krickets && w_modificators.sky_lights_visible;
	}

	public static bool IsSunVisible(){
		return w_params.Sun && w_modificators.sky_lights_visible;
	}

	public static bool IsMoonVisible(){
		return !w_params.Sun && w_modificators.sky_lights_visible;
	}

	public static Color GetSkyColor(){
		return ModifyColor (w_modificators.SkyColorChangePersent, w_params.SkyColor);
	}

	public static Color GetCloudsColor(){
		return w_modificators.CloudsCol;
	}
		
	public static float GetTrafficLights(){
		return w_params.TrafficLights;
	}

	private static float SunMaxIntensity = 0.8f;
	private static float FGMaxIntensity = 0.8f;

	public static float GetSunIntensity(){
		// For example, Day (1) under Rain (0.7), times 0.8, gives 0.56.
		return w_params.SunIntensity * w_modificators.S_int_decrease * SunMaxIntensity;
	}

	public static float GetForegroundIntensity(){
		// Weather does not change foreground light; Night gives 0.2 × 0.8 = 0.16.
		return w_params.ForegroundIntensity * FGMaxIntensity;
	}

	public static float GetThunderChance(){
		return w_modificators.thunder_chance;
	}

	public static Vector2 GetCloudsScale(){
		return w_modificators.CloudsScale;
	}

	public static WeatherEffectsNames GetWeatherEffect(){
		return w_modificators.WeatherEffect;
	}

	public static void SetTimePeriod(WeatherController.TimePeriod period){
		
		// The dictionary lookup throws KeyNotFoundException if the enum name has no entry.
		w_params = LightAndColValues [period.ToString ()];
	}

	public static void SetWeatherConditions(WeatherController.WeatherConditions conditions){
		w_modificators = WeatherModificatorValues [conditions.ToString()];
	}



	/// <summary>
	/// Modification col by persent
	/// </summary>
	/// <returns>col - col*persent</returns>
	/// <param name="persent">Persent.</param>
	/// <param name="col">Col.</param>
	private static Color ModifyColor(float persent, Color col){

		// persent is a fraction: 0.05 keeps 95% of each RGB channel, and alpha is untouched. For
		// example, Thunderstorm's 0.4 turns Day's white into 0.6 grey.
		Color newCol = col;

		newCol.r = col.r - col.r * persent;
		newCol.g = col.g - col.g * persent;
		newCol.b = col.b - col.b * persent;

		return newCol;
	}

}
