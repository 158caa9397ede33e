namespace Jaldalin.Gfx {

	using Jaldalin.Utils;
	using Jaldalin.XML;
	using UnityEngine;

	/// <summary>
	/// The player's own gamepad mapping, read from the gamepad.xml that the Calibrator writes. The
	/// button constants are the positions of the controls in that file, in the order the
	/// Calibrator asks for them.
	/// </summary>
	public static class Gamepad {

		// GAMEPAD CONSTANTS ------------------------------------------------------------------------

		public const int LEFT_BUMPER = 2;
		public const int RIGHT_BUMPER = 3;
		public const int DPAD_RIGHT = 5;
		public const int DPAD_LEFT = 7;
		public const int LEFT_STICK = 12;
		public const int RIGHT_STICK = 17;
		/// <summary>
		/// The button pad: Y north, B east, A south, X west.
		/// </summary>
		public const int Y = 18;
		public const int B = 19;
		public const int A = 20;
		public const int X = 21;
		/// <summary>
		/// The two centre buttons, asked for last (info, then options menu).
		/// </summary>
		public const int SELECT = 22;
		public const int START = 23;

		private const int CONTROLS = 24;

		// GAMEPAD PROPERTIES -----------------------------------------------------------------------

		/// <summary>
		/// One entry per control, null until initialize found a complete gamepad.xml.
		/// </summary>
		private static GamepadData[] data;

		// GAMEPAD INTERFACE METHODS ----------------------------------------------------------------

		/// <summary>
		/// Reads gamepad.xml from FileManager.BASE_PATH. Without the file, or with fewer than 24
		/// inputs, no control is mapped: getAxis answers 0 and getKeyCode KeyCode.None.
		/// </summary>
		public static void initialize() {
			data = null;
			XMLTree tree = new XMLTree(FileManager.readFile("gamepad.xml"));
			if (tree.getRoot() != null && tree.getRoot().countChildren() >= CONTROLS) {
				GamepadData[] controls = new GamepadData[CONTROLS];
				for (int i = 0; i < CONTROLS; i++) {
					XMLNode node = tree.getRoot().getChild(i);
					int key = node.getIntAttribute("key");
					controls[i] = new GamepadData(node.getAttribute("axis"), node.getBooleanAttribute("inv"), key > 0 ? (KeyCode) key : KeyCode.None);
				}
				data = controls;
			}
		}

		/// <summary>
		/// The key code mapped to a control (one of the constants above), KeyCode.None if there is
		/// none.
		/// </summary>
		public static KeyCode getKeyCode(int control) {
			if (data != null && control >= 0 && control < CONTROLS) {
				return data[control].keyCode;
			}
			return KeyCode.None;
		}

		/// <summary>
		/// Current value of a GamepadAxis. A direction mapped to a button counts as fully pressed.
		/// Directions are read in pairs (controls 4-7 for the arrows, 8-11 and 13-16 for the
		/// sticks, north-east-south-west): the positive one wins when both answer.
		/// </summary>
		public static float getAxis(int axis) {
			if (data == null) {
				return 0f;
			}
			switch ((GamepadAxis) axis) {
			case GamepadAxis.TriggerL:
				return getDirection(0, -1);
			case GamepadAxis.TriggerR:
				return getDirection(1, -1);
			case GamepadAxis.ArrowX:
				return getDirection(DPAD_RIGHT, DPAD_LEFT);
			case GamepadAxis.ArrowY:
				return getDirection(6, 4);
			case GamepadAxis.LeftStickX:
				return getDirection(9, 11);
			case GamepadAxis.LeftStickY:
				return getDirection(10, 8);
			case GamepadAxis.RightStickX:
				return getDirection(14, 16);
			case GamepadAxis.RightStickY:
				return getDirection(15, 13);
			}
			return 0f;
		}

		// GAMEPAD HELPER METHODS -------------------------------------------------------------------

		/// <summary>
		/// positive and negative are controls; negative -1 reads one direction only. A control's
		/// axis was calibrated at +1 (or -1 for north and west), and inv marks one seen the other
		/// way round, so the value is flipped back.
		/// </summary>
		private static float getDirection(int positive, int negative) {
			float value = getValue(data[positive]);
			if (Input.GetKey(data[positive].keyCode)) {
				value = 1f;
			}
			if (value > 0f || negative < 0) {
				return value;
			}
			value = getValue(data[negative]);
			if (Input.GetKey(data[negative].keyCode)) {
				value = -1f;
			}
			return value < 0f ? value : 0f;
		}

		private static float getValue(GamepadData control) {
			if (control.axis == null) {
				return 0f;
			}
			float value = Input.GetAxis(control.axis);
			return control.invert ? -value : value;
		}
	}

}
