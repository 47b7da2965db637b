/*
 * Mirrors the music or sound setting from AudioController in a UI Toggle, where on means muted;
 * OnEnable reads the setting and Action writes an inverted value back.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class AudioToggle : MonoBehaviour
{
	public enum Toggles
	{
		Music,	
		Sounds
	}

	public Toggles ToggleType;
	private Toggle toggle_cmp;

	void Awake()
	{
		toggle_cmp = GetComponent<Toggle>();
	}

	void OnEnable()
	{
		Init();
	}
	
	void Init()
	{
		bool on = false;

		switch(ToggleType)
		{
			case Toggles.Music:
				on = !AudioController.IsMusicEnabled();
				break;

			case Toggles.Sounds:
				on = !AudioController.IsSoundsEnabled();
				break;
		}

		// Listeners are detached while isOn is set so loading the state does not call Action and
		// re-save it.
		Toggle.ToggleEvent save_callbacks = toggle_cmp.onValueChanged;

		toggle_cmp.onValueChanged = new Toggle.ToggleEvent();
		toggle_cmp.isOn = on;
		toggle_cmp.onValueChanged = save_callbacks;
	}

	public void Action(bool param)
	{

		Debug.Log("Toggle action = " + ToggleType.ToString());
		switch(ToggleType)
		{
		case Toggles.Music:
			AudioController.EnableMusic(!param);
			break;
		
		case Toggles.Sounds:
			AudioController.EnableSounds(!param);
			break;
		}
	}
}
