/*
 * Opens and closes a settings panel by scaling it, toggling a blocker object with it and raising
 * OnSettingsShown on each change. Enabling starts it hidden without a tween, and a click on the
 * CanvasBlocker closes it.
 */
using DG.Tweening;
using UnityEngine;

public class SettingsPanel : MonoBehaviour
{
	public delegate void Callback(bool is_shown);

	public static event Callback OnSettingsShown;

	public RectTransform pannel;
	private bool pannel_shown = false;
	public GameObject blocker;

	public float anim_duration = 0.2f;
	public Ease easing = Ease.InCubic;
	
	public void OnEnable()
	{
		ShowPannel(false, false);
		CanvasBlocker.OnClick += OnBlockerClick;
	}

	public void OnDisable()
	{
		CanvasBlocker.OnClick -= OnBlockerClick;
	}

	private void OnBlockerClick()
	{
		ShowPannel(false, true);
	}

	private void ShowPannel(bool param, bool use_tween=true)
	{
		pannel_shown = param;

		if (use_tween)
		{
			// DOScale with a float scales all three axes, so 1 fully opens the panel and 0
			// collapses it.
			pannel.DOScale(pannel_shown ? 1 : 0, anim_duration).SetEase(easing);
		}
		else
		{
			pannel.localScale = Vector3.zero;
		}
		
		blocker.SetActive(pannel_shown);
		
		if (OnSettingsShown != null)
			OnSettingsShown(param);
	}

	public void OpenSettingsPannel()
	{
		ShowPannel(!pannel_shown, true);
	}
}
