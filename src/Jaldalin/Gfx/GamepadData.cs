/*
 * Holds one calibrated control: its axis name, whether the axis is inverted, and a button KeyCode.
 */
using UnityEngine;

namespace Jaldalin.Gfx {
	public class GamepadData {

		public string axis;
		public bool invert;
		public KeyCode keyCode;

		public GamepadData(string axis, bool invert, KeyCode keyCode) {
			this.axis = axis;
			this.invert = invert;
			this.keyCode = keyCode;
		}
	}

}
