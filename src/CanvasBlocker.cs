/*
 * Static events let listeners react to this overlay: OnCanvasLocked on enable and disable, and
 * OnClick whenever Action receives a UI event, which SettingsPanel uses to close.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CanvasBlocker : MonoBehaviour
{
	public delegate void ActionCallback();
	public delegate void Callback(bool locked);

	public static event Callback OnCanvasLocked;

	public static event ActionCallback OnClick;

	void OnEnable()
	{
		// Enable reports the canvas locked, disable unlocked.
		if (OnCanvasLocked != null)
			OnCanvasLocked(true);
	}
	
	void OnDisable()
	{
		if (OnCanvasLocked != null)
			OnCanvasLocked(false);
	}

	public void Action(BaseEventData e)
	{
		if (OnClick != null)
			OnClick();
	}

}
