/*
 * An input handler whose OnTouchDown returns true for any point and does nothing else.
 */
using UnityEngine;

public class TouchBlocker : InputBase
{
	public override bool OnTouchDown(Vector2 point)
	{
		return true;
	}
}
