using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns presses and releases of mouse button 0 into world points and offers them to the enabled
/// listeners, the most recently enabled first, until one takes it.
/// </summary>
public class InputManager : MonoBehaviour
{
	public static InputManager Instance;

	private List<InputBase> listeners = new List<InputBase>();
	private bool locked;

	void Awake()
	{
		Instance = this;
	}

	public void LockListener(bool param)
	{
		locked = param;
	}

	public void AddListener(InputBase listener)
	{
		listeners.Remove(listener);
		listeners.Add(listener);
	}

	public void RemoveListener(InputBase listener)
	{
		listeners.Remove(listener);
	}

	void Update()
	{
		if (locked)
			return;

		bool down = Input.GetMouseButtonDown(0);
		bool up = Input.GetMouseButtonUp(0);
		if (!down && !up)
			return;

		Vector2 point = GetScreen.ScreenToWorldPoint(Input.mousePosition);
		for (int i = listeners.Count - 1; i >= 0; i--)
		{
			if (down ? listeners[i].OnTouchDown(point) : listeners[i].OnTouchUp(point))
				break;
		}
	}
}
