/*
 * Input handler whose OnTouchDown returns true for every touch point.
 */
using UnityEngine;

public class FadeScr : InputBase {
	public override bool OnTouchDown(Vector2 point)
    {
		return true;
	}
}
