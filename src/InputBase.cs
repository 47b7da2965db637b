using UnityEngine;

/// <summary>
/// A touch listener: registered with InputManager while enabled. Returning true from a handler
/// stops the touch from reaching listeners enabled before this one.
/// </summary>
public class InputBase : MonoBehaviour
{
	void OnEnable()
	{
		InputManager.Instance.AddListener(this);
	}

	void OnDisable()
	{
		InputManager.Instance.RemoveListener(this);
	}

	public virtual bool OnTouchDown(Vector2 point)
	{
		return false;
	}

	public virtual bool OnTouchUp(Vector2 point)
	{
		return false;
	}
}
