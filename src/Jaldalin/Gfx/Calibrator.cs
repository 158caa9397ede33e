/*
 * Walks the user through mapping a gamepad one control at a time and saves the result as a custom
 * layout. show opens the default dialog and registers for its input. In handleInputEvent, an
 * action with no command text records which axes rest at -1 and starts the sequence. Each
 * processGamepadInput call then polls axes and joystick buttons through getGamepadData. On a hit
 * it stores the reading in data, shows the next prompt from infoTexts and advances mode. A last
 * action after the final control writes the file and hides; an escape action hides without saving.
 */
namespace Jaldalin.Gfx {

	using Jaldalin.Gfx.Anims;
	using Jaldalin.Utils;
	using Jaldalin.XML;
	using UnityEngine;

	public class Calibrator : InputListener {

		// CALIBRATOR PROPERTIES --------------------------------------------------------------------

		private const int INPUT_AXES = 16;

		/// <summary>
		/// Current step; the steps from LeftTrigger to OptionsMenu follow the enum order and map
		/// one to one onto data[0] to data[23].
		/// </summary>
		private CalibtrationMode mode;
		private Sequencer sequencer;
		private AnimObject focusTarget;
		private string[] infoTexts;
		/// <summary>
		/// One reading per step, filled in order; each step reads the previous slot to learn which
		/// axis and key to skip.
		/// </summary>
		private GamepadData[] data;
		/// <summary>
		/// Joystick 1 buttons 0 to 19, the only keys that getGamepadData scans.
		/// </summary>
		private KeyCode[] KEY_CODES = {
			KeyCode.Joystick1Button0, KeyCode.Joystick1Button1, KeyCode.Joystick1Button2,
			KeyCode.Joystick1Button3, KeyCode.Joystick1Button4, KeyCode.Joystick1Button5,
			KeyCode.Joystick1Button6, KeyCode.Joystick1Button7, KeyCode.Joystick1Button8,
			KeyCode.Joystick1Button9, KeyCode.Joystick1Button10, KeyCode.Joystick1Button11,
			KeyCode.Joystick1Button12, KeyCode.Joystick1Button13, KeyCode.Joystick1Button14,
			KeyCode.Joystick1Button15, KeyCode.Joystick1Button16, KeyCode.Joystick1Button17,
			KeyCode.Joystick1Button18, KeyCode.Joystick1Button19
		};
		/// <summary>
		/// Per axis, true when it read exactly -1 at the moment calibration was confirmed; such
		/// axes count as pressed once they rise above -1.
		/// </summary>
		private bool[] triggerAxes;
		/// <summary>
		/// An axis seen at the opposite extreme during a trigger step; every later step skips it
		/// until show clears it again.
		/// </summary>
		private string counterAxis;

		// CALIBRATOR CONSTRUCTOR -------------------------------------------------------------------

		public Calibrator() {
			mode = CalibtrationMode.Undefined;
		}

		// CALIBRATOR PUBLIC METHODS ----------------------------------------------------------------

		public void show(Sequencer sequencer, AnimObject focusTarget, string[] infoTexts) {
			// Without a default dialog the call does nothing and mode stays Undefined.
			if (DialogAnim.defaultDialog != null) {
				mode = CalibtrationMode.Calibrate;
				this.sequencer = sequencer;
				this.focusTarget = focusTarget;
				this.infoTexts = infoTexts;
				// 24 slots, one per step; infoTexts must hold at least 26 entries, since index 25
				// is shown here and indices 0 to 24 during the steps.
				data = new GamepadData[24];
				triggerAxes = new bool[Calibrator.INPUT_AXES];
				// Cleared so that an axis excluded in an earlier run is considered again.
				counterAxis = null;
				sequencer.setGamepadType(GamepadType.Calibrate);
				DialogAnim.defaultDialog.addInputListener(this);
				DialogAnim.defaultDialog.setText(infoTexts[25]);
				DialogAnim.defaultDialog.setVisible(true);
			}
		}

		public void hide() {
			// Relies on show having succeeded, because it uses the dialog and the sequencer stored
			// there; focus returns to the target passed to show.
			DialogAnim.defaultDialog.removeInputListener(this);
			DialogAnim.defaultDialog.setVisible(false);
			mode = CalibtrationMode.Undefined;
			sequencer.requestFocus(focusTarget);
			sequencer.setGamepadType(GamepadType.Custom);
		}

		// CALIBRATOR INTERFACE METHODS -------------------------------------------------------------

		public void processGamepadInput() {
			// Each call polls once; on no match mode is unchanged, so the same step retries on the
			// next call. Calibrate waits for handleInputEvent and Finished for the confirming
			// action, so neither polls here.
			if (mode != CalibtrationMode.Calibrate) {
				if (mode == CalibtrationMode.LeftTrigger) {
					// The first step has nothing to skip and runs in trigger mode, so a
					// non-trigger axis found at -1 becomes counterAxis instead of being accepted.
					GamepadData res = getGamepadData(1f, null, KeyCode.None, true);
					if (res != null) {
						data[0] = res;
						DialogAnim.defaultDialog.setText(infoTexts[1]);
						mode = CalibtrationMode.RightTrigger;
					}
				} else if (mode == CalibtrationMode.RightTrigger) {
					// Skipping the left trigger's axis and key stops a still-held left trigger
					// from being taken a second time.
					GamepadData res = getGamepadData(1f, data[0].axis, data[0].keyCode, true);
					if (res != null) {
						data[1] = res;
						DialogAnim.defaultDialog.setText(infoTexts[2]);
						mode = CalibtrationMode.LeftBumper;
					}
				} else if (mode == CalibtrationMode.LeftBumper) {
					// From here each step skips only the previous step's axis and key with trigger
					// mode off, so an axis reaching -limit is stored with invert true.
					GamepadData res = getGamepadData(1f, data[1].axis, data[1].keyCode);
					if (res != null) {
						data[2] = res;
						DialogAnim.defaultDialog.setText(infoTexts[3]);
						mode = CalibtrationMode.RightBumper;
					}
				} else if (mode == CalibtrationMode.RightBumper) {
					GamepadData res = getGamepadData(1f, data[2].axis, data[2].keyCode);
					if (res != null) {
						data[3] = res;
						DialogAnim.defaultDialog.setText(infoTexts[4]);
						mode = CalibtrationMode.ArrowPadNorth;
					}
				} else if (mode == CalibtrationMode.ArrowPadNorth) {
					// North and west are sought at -1, the other directions at +1; for example an
					// axis reading +1 while north is pressed is stored with invert true.
					GamepadData res = getGamepadData(-1f, data[3].axis, data[3].keyCode);
					if (res != null) {
						data[4] = res;
						DialogAnim.defaultDialog.setText(infoTexts[5]);
						mode = CalibtrationMode.ArrowPadEast;
					}
				} else if (mode == CalibtrationMode.ArrowPadEast) {
					GamepadData res = getGamepadData(1f, data[4].axis, data[4].keyCode);
					if (res != null) {
						data[5] = res;
						DialogAnim.defaultDialog.setText(infoTexts[6]);
						mode = CalibtrationMode.ArrowPadSouth;
					}
				} else if (mode == CalibtrationMode.ArrowPadSouth) {
					GamepadData res = getGamepadData(1f, data[5].axis, data[5].keyCode);
					if (res != null) {
						data[6] = res;
						DialogAnim.defaultDialog.setText(infoTexts[7]);
						mode = CalibtrationMode.ArrowPadWest;
					}
				} else if (mode == CalibtrationMode.ArrowPadWest) {
					GamepadData res = getGamepadData(-1f, data[6].axis, data[6].keyCode);
					if (res != null) {
						data[7] = res;
						DialogAnim.defaultDialog.setText(infoTexts[8]);
						mode = CalibtrationMode.LeftStickNorth;
					}
				} else if (mode == CalibtrationMode.LeftStickNorth) {
					GamepadData res = getGamepadData(-1f, data[7].axis, data[7].keyCode);
					if (res != null) {
						data[8] = res;
						DialogAnim.defaultDialog.setText(infoTexts[9]);
						mode = CalibtrationMode.LeftStickEast;
					}
				} else if (mode == CalibtrationMode.LeftStickEast) {
					GamepadData res = getGamepadData(1f, data[8].axis, data[8].keyCode);
					if (res != null) {
						data[9] = res;
						DialogAnim.defaultDialog.setText(infoTexts[10]);
						mode = CalibtrationMode.LeftStickSouth;
					}
				} else if (mode == CalibtrationMode.LeftStickSouth) {
					GamepadData res = getGamepadData(1f, data[9].axis, data[9].keyCode);
					if (res != null) {
						data[10] = res;
						DialogAnim.defaultDialog.setText(infoTexts[11]);
						mode = CalibtrationMode.LeftStickWest;
					}
				} else if (mode == CalibtrationMode.LeftStickWest) {
					GamepadData res = getGamepadData(-1f, data[10].axis, data[10].keyCode);
					if (res != null) {
						data[11] = res;
						DialogAnim.defaultDialog.setText(infoTexts[12]);
						mode = CalibtrationMode.LeftStickButton;
					}
				} else if (mode == CalibtrationMode.LeftStickButton) {
					// For button steps an axis at full deflection still wins; the button scan runs
					// only when no axis matched.
					GamepadData res = getGamepadData(1f, data[11].axis, data[11].keyCode);
					if (res != null) {
						data[12] = res;
						DialogAnim.defaultDialog.setText(infoTexts[13]);
						mode = CalibtrationMode.RightStickNorth;
					}
				} else if (mode == CalibtrationMode.RightStickNorth) {
					GamepadData res = getGamepadData(-1f, data[12].axis, data[12].keyCode);
					if (res != null) {
						data[13] = res;
						DialogAnim.defaultDialog.setText(infoTexts[14]);
						mode = CalibtrationMode.RightStickEast;
					}
				} else if (mode == CalibtrationMode.RightStickEast) {
					GamepadData res = getGamepadData(1f, data[13].axis, data[13].keyCode);
					if (res != null) {
						data[14] = res;
						DialogAnim.defaultDialog.setText(infoTexts[15]);
						mode = CalibtrationMode.RightStickSouth;
					}
				} else if (mode == CalibtrationMode.RightStickSouth) {
					GamepadData res = getGamepadData(1f, data[14].axis, data[14].keyCode);
					if (res != null) {
						data[15] = res;
						DialogAnim.defaultDialog.setText(infoTexts[16]);
						mode = CalibtrationMode.RightStickWest;
					}
				} else if (mode == CalibtrationMode.RightStickWest) {
					GamepadData res = getGamepadData(-1f, data[15].axis, data[15].keyCode);
					if (res != null) {
						data[16] = res;
						DialogAnim.defaultDialog.setText(infoTexts[17]);
						mode = CalibtrationMode.RightStickButton;
					}
				} else if (mode == CalibtrationMode.RightStickButton) {
					GamepadData res = getGamepadData(1f, data[16].axis, data[16].keyCode);
					if (res != null) {
						data[17] = res;
						DialogAnim.defaultDialog.setText(infoTexts[18]);
						mode = CalibtrationMode.ButtonPadNorth;
					}
				} else if (mode == CalibtrationMode.ButtonPadNorth) {
					GamepadData res = getGamepadData(1f, data[17].axis, data[17].keyCode);
					if (res != null) {
						data[18] = res;
						DialogAnim.defaultDialog.setText(infoTexts[19]);
						mode = CalibtrationMode.ButtonPadEast;
					}
				} else if (mode == CalibtrationMode.ButtonPadEast) {
					GamepadData res = getGamepadData(1f, data[18].axis, data[18].keyCode);
					if (res != null) {
						data[19] = res;
						DialogAnim.defaultDialog.setText(infoTexts[20]);
						mode = CalibtrationMode.ButtonPadSouth;
					}
				} else if (mode == CalibtrationMode.ButtonPadSouth) {
					GamepadData res = getGamepadData(1f, data[19].axis, data[19].keyCode);
					if (res != null) {
						data[20] = res;
						DialogAnim.defaultDialog.setText(infoTexts[21]);
						mode = CalibtrationMode.ButtonPadWest;
					}
				} else if (mode == CalibtrationMode.ButtonPadWest) {
					GamepadData res = getGamepadData(1f, data[20].axis, data[20].keyCode);
					if (res != null) {
						data[21] = res;
						DialogAnim.defaultDialog.setText(infoTexts[22]);
						mode = CalibtrationMode.GamepadInfo;
					}
				} else if (mode == CalibtrationMode.GamepadInfo) {
					GamepadData res = getGamepadData(1f, data[21].axis, data[21].keyCode);
					if (res != null) {
						data[22] = res;
						DialogAnim.defaultDialog.setText(infoTexts[23]);
						mode = CalibtrationMode.OptionsMenu;
					}
				} else if (mode == CalibtrationMode.OptionsMenu) {
					GamepadData res = getGamepadData(1f, data[22].axis, data[22].keyCode);
					if (res != null) {
						data[23] = res;
						DialogAnim.defaultDialog.setText(infoTexts[24]);
						// Finished only shows the last prompt; nothing is saved until the next
						// confirming action reaches handleInputEvent.
						mode = CalibtrationMode.Finished;
					}
				}
			}
		}

		// CALIBRATOR HELPER METHODS ----------------------------------------------------------------

		private GamepadData getGamepadData(float limit, string ignoreAxis, KeyCode ignoreKey, bool trigger = false) {
			// Scans Axis1 to Axis16 and then the joystick buttons, keeping the last match of each
			// and returning null when neither matched. limit is the exact value sought, +1 or -1;
			// ignoreAxis and ignoreKey are the previous step's result.
			string axis = null;
			bool invert = false;
			KeyCode keyCode = KeyCode.None;
			for (int i = 0; i < Calibrator.INPUT_AXES; i++) {
				string id = "Axis" + (i + 1);
				// An axis not marked as a trigger must hit limit exactly; one at -limit is taken
				// inverted, or in trigger mode is remembered as counterAxis and not returned.
				if (!triggerAxes[i]) {
					if ((ignoreAxis == null || id.CompareTo(ignoreAxis) != 0) && (counterAxis == null || id.CompareTo(counterAxis) != 0)) {
						if (Input.GetAxis(id) == limit) {
							axis = id;
						} else if (Input.GetAxis(id) == -limit) {
							if (trigger) {
								counterAxis = id;
							} else {
								axis = id;
								invert = true;
							}
						}
					}
				} else {
					// A trigger axis counts as soon as it leaves -1. On the first step any such
					// axis qualifies; on the right trigger step only one other than data[0]'s
					// axis, e.g. with Axis3 taken for the left trigger, Axis6 reading -0.4 is
					// accepted. On later steps trigger axes are not taken.
					if (Input.GetAxis(id) > -1f) {
						if (ignoreAxis == null && ignoreKey == KeyCode.None) {
							axis = id;
						} else if (data[0] != null && ignoreAxis == data[0].axis && ignoreKey == data[0].keyCode && id.CompareTo(ignoreAxis) != 0) {
							axis = id;
						}
					}
				}
			}
			// Buttons are scanned when no axis matched, and always in trigger mode, so a trigger
			// step can return both an axis and a key.
			if (axis == null || trigger) {
				for (int i = 0; i < KEY_CODES.Length; i++) {
					KeyCode key = KEY_CODES[i];
					if (key != ignoreKey) {
						// GetKeyDown reports only the frame a button goes down, so a held button
						// is not picked up again by the following step.
						if (Input.GetKeyDown(key)) {
							keyCode = key;
						}
					}
				}
			}
			// A result needs an axis or a button; invert can only be true together with an axis.
			if (axis != null || keyCode != KeyCode.None) {
				return new GamepadData(axis, invert, keyCode);
			}
			return null;
		}

		private void saveData() {
			// Writes 24 input nodes under a Custom gamepad root; nodes carry no control name, each
			// sits at the position of its step.
			XMLTree tree = new XMLTree("<gamepad type=\"Custom\"/>");
			for (int i = 0; i < 24; i++) {
				XMLNode node = new XMLNode("input");
				// axis and inv are written only for axis readings; key is always written as the
				// integer KeyCode, so a reading without a button stores KeyCode.None as its
				// integer value.
				if (data[i].axis != null) {
					node.addAttribute("axis", data[i].axis);
					node.addAttribute("inv", data[i].invert.ToString());
				}
				node.addAttribute("key", "" + (int)data[i].keyCode);
				tree.getRoot().addChild(node);
			}
			FileManager.writeFile("gamepad.xml", tree.ToString());
			Gamepad.initialize();
		}

		// CALIBRATOR INNER CLASSES -----------------------------------------------------------------

		private enum CalibtrationMode {
			Undefined,
			Calibrate,
			/// <summary>
			/// processGamepadInput advances from LeftTrigger to Finished in exactly this order, so
			/// reordering members changes which prompt and data slot each control gets.
			/// </summary>
			LeftTrigger,
			RightTrigger,
			LeftBumper,
			RightBumper,
			ArrowPadNorth,
			ArrowPadEast,
			ArrowPadSouth,
			ArrowPadWest,
			LeftStickNorth,
			LeftStickEast,
			LeftStickSouth,
			LeftStickWest,
			LeftStickButton,
			RightStickNorth,
			RightStickEast,
			RightStickSouth,
			RightStickWest,
			RightStickButton,
			ButtonPadNorth,
			ButtonPadEast,
			ButtonPadSouth,
			ButtonPadWest,
			GamepadInfo,
			OptionsMenu,
			Finished
		}

		// CALIBRATOR INTERFACE METHODS -------------------------------------------------------------

		public void handleInputEvent(InputEvent e) {
			// Only action events matter: one without command text confirms the current stage, and
			// FOCUS_TRAVERSE_ESCAPE cancels at any stage without saving.
			if (e.getID() == InputEvent.ACTION_EVENT) {
				string actionCmd = e.getText();
				if (actionCmd == null) {
					if (mode == CalibtrationMode.Calibrate) {
						// Axes sitting at -1 at this moment are marked as triggers, which changes
						// how getGamepadData judges them for the rest of the run.
						for (int i = 0; i < Calibrator.INPUT_AXES; i++) {
							if (Input.GetAxis("Axis" + (i + 1)) == -1f) {
								triggerAxes[i] = true;
							}
						}
						DialogAnim.defaultDialog.setText(infoTexts[0]);
						mode = CalibtrationMode.LeftTrigger;
					} else if (mode == CalibtrationMode.Finished) {
						saveData();
						hide();
					}
				} else if (actionCmd.CompareTo("FOCUS_TRAVERSE_ESCAPE") == 0) {
					hide();
				}
			}
		}
	}

}
