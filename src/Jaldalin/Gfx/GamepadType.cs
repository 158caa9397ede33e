/*
 * Lists gamepad types; Undefined is 0, the enum's default value.
 */
namespace Jaldalin.Gfx {
	//=================
	// Gamepad Constants
	//=================

	public enum GamepadType {
		Undefined,Calibrate,Custom
	}
}
