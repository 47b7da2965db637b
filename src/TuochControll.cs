using UnityEngine;

/// <summary>
/// The play area: holding a touch gains the kick angle, releasing it lets the buddy kick.
/// </summary>
public class TuochControll : InputBase {

	public override bool OnTouchDown(Vector2 point)
	{
		PlayerController player = PlayerController.Instance;
		if (!player.Initialized || player.Hitted)
			return false;

		player.Touched = true;
		player.AngleGianing = true;
		return true;
	}

	public override bool OnTouchUp(Vector2 point)
	{
		PlayerController player = PlayerController.Instance;
		if (!player.AngleGianing)
			return false;

		player.AngleGianing = false;
		player.Touched = false;
		player.EnableKick = true;
		return true;
	}
}
