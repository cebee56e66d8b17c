using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The on-screen stick; it sets the "Horizontal" and "Vertical" axes while it is moved.
/// </summary>
public class VJoystick : MonoBehaviour {
	/// <summary>
	/// Puts the stick back to the centre, so both axes read 0 until it is moved again.
	/// </summary>
	public void Reset()
	{
		CrossPlatformInputManager.SetAxis ("Horizontal", 0);
		CrossPlatformInputManager.SetAxis ("Vertical", 0);
	}
}
