using UnityEngine;

/// <summary>
/// Adds nothing to InputBase.
/// </summary>
public class TuochControll : InputBase {
}
