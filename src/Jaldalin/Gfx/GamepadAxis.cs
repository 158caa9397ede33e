namespace Jaldalin.Gfx {
	//=================
	// Gamepad Axes
	//=================

	public enum GamepadAxis {
		/// <summary>
		/// The axes Gamepad.getAxis reads from the calibrated controls. Triggers go from 0 to 1;
		/// the others from -1 (left, up) to 1 (right, down).
		/// </summary>
		TriggerL, TriggerR, ArrowX, ArrowY, LeftStickX, LeftStickY, RightStickX, RightStickY
	}
}
