/*
 * Cycles through a list of strings shown in a text child on a twelve-frame button image. It steps
 * to the previous or next entry on keys, gamepad buttons, arrow events, clicks on its two end
 * zones, or horizontal drags across its middle. Every step wraps around through setIndex, updates
 * the label and raises an action event carrying the configured action string. Input handlers only
 * set the press, drag and focus flags, and update reads those flags each frame to choose the
 * image. The control counts as enabled only while it holds at least two entries.
 */
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using System.Collections.Generic;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	public class SelectAnim : ImageAnim, InputListener {
		/// <summary>
		/// The label child starts empty at offset 0,0 and is recoloured later by setEnabled and
		/// setTintColor. The control registers itself as its own input listener.
		/// </summary>
		public SelectAnim(string name, string file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center) : base(name, loadTexture(file, w), x, y, 1, 12, align) {
			textAnim = new TextAnim("TextAnim", 0, 0, null, font, fontSize);
			tintColor = AnimObject.ENABLED_TEXT_COLOR;
			addChild(textAnim);
			addInputListener(this);
			setFocusable(true);
		}

		public SelectAnim(string name, string file, int x, int y, int w, AnimObject.Align align) : this(name, file, x, y, w, null, 24, align) {
		}

		private static Texture2D loadTexture(string file, int w) {
			// A null file falls back to the DEFAULT_SELECT resource. A positive w widens the
			// texture to that width, while zero or less keeps it as loaded.
			Texture2D texture = file != null ? (Texture2D) Resources.Load(file) : (Texture2D) Resources.Load(DEFAULT_SELECT);
			return w > 0 ? Texturer.expandTexture(texture, w, 0) : texture;
		}

		/// <summary>
		/// With one entry or none there is nothing to step to, so the control reports itself
		/// disabled even when the base is enabled.
		/// </summary>
		public override bool isEnabled() {
			return data != null && data.Count > 1 && base.isEnabled();
		}

		public string getAction() {
			return action;
		}

		public Mode getMode() {
			return mode;
		}

		public int getIndex() {
			return index;
		}

		public string getSelection() {
			// Returns null when there is no data or when the index lies past the end of the list.
			return data != null && index < data.Count ? data[index] : null;
		}

		public List<string> getData() {
			return data;
		}

		public override void setEnabled(bool enabled) {
			base.setEnabled(enabled);
			// isEnabled also depends on data, so the label greys out when fewer than two entries
			// are set, not only when the control is disabled.
			textAnim.setTintColor(isEnabled() ? tintColor : AnimObject.DISABLED_TEXT_COLOR);
		}

		public override void setOpacity(float opacity) {
			base.setOpacity(opacity);
			textAnim.setOpacity(opacity);
		}

		public override void setTintColor(Color tintColor) {
			// The colour is stored even while disabled so that setEnabled can restore it later.
			this.tintColor = tintColor;
			textAnim.setTintColor(isEnabled() ? tintColor : AnimObject.DISABLED_TEXT_COLOR);
		}

		public void setAction(string action) {
			this.action = action;
		}

		public void setMode(Mode mode) {
			this.mode = mode;
		}

		public void setIndex(int index) {
			// Wraps the index into range: with 3 entries, -1 becomes 3 + (-1 % 3) = 2 and 4
			// becomes 1. On null or empty data the label is cleared and the stored index is left
			// unchanged.
			if (data != null && data.Count > 0) {
				int size = data.Count;
				if (index < 0) {
					this.index = size + index % size;
				} else {
					this.index = index % size;
				}
				textAnim.setText(getSelection());
			} else {
				textAnim.setText(null);
			}
		}

		public void setData(List<string> data, int index = 0) {
			this.data = data;
			setIndex(index);
		}

		public override void update() {
			// The image is mode times six plus a look: 0 disabled, 1 idle, 2 focused, 3 left
			// pressed, 4 right pressed, 5 dragging, so PlusMinus mode uses images 6 to 11. The
			// checks run in priority order with drag first, and the image is set only when it
			// differs.
			int look = (int) mode * 6;
			int lookIndex = imageIndex - look;
			if (isEnabled()) {
				if (dragSelect) {
					if (lookIndex != 5) {
						setImageIndex(5 + look);
					}
				} else if (rightPressed) {
					if (lookIndex != 4) {
						setImageIndex(4 + look);
					}
				} else if (leftPressed) {
					if (lookIndex != 3) {
						setImageIndex(3 + look);
					}
				} else if (focusGained) {
					if (lookIndex != 2) {
						setImageIndex(2 + look);
					}
				} else if (lookIndex != 1) {
					setImageIndex(1 + look);
				}
			} else if (lookIndex != 0) {
				setImageIndex(0 + look);
			}
		}

		public void handleInputEvent(InputEvent e) {
			switch (e.getID()) {
			case InputEvent.KEY_PRESSED:
			case InputEvent.KEY_HELD_DOWN:
				if (isEnabled()) {
					KeyCode code = e.getKey().keyCode;
					// Keypad minus and plus always step. The left arrow, right arrow and keypad 4
					// and 6 step only outside PlusMinus mode.
					if (code == KeyCode.KeypadMinus || (mode != Mode.PlusMinus && (code == KeyCode.Keypad4 || code == KeyCode.LeftArrow))) {
						setIndex(index - 1);
						processInputEvent(InputEvent.ACTION_EVENT, action);
					} else if (code == KeyCode.KeypadPlus || (mode != Mode.PlusMinus && (code == KeyCode.Keypad6 || code == KeyCode.RightArrow))) {
						setIndex(index + 1);
						processInputEvent(InputEvent.ACTION_EVENT, action);
					} else if (code == KeyCode.Escape) {
						processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_ESCAPE);
					} else if (code == KeyCode.Tab) {
						if (AnimObject.gfx.shiftPressed()) {
							processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
						} else {
							processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
						}
					} else if (AnimObject.gfx.getGamepadType() == GamepadType.Custom) {
						if (code == Gamepad.getKeyCode(Gamepad.B)) {
							processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_ESCAPE);
						} else if (code == Gamepad.getKeyCode(Gamepad.Y)) {
							processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
						} else if (code == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER)) {
							processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
						}
					}
				}
				break;
			case InputEvent.MOUSE_PRESSED:
				if (e.getButton() == InputEvent.LEFT_BUTTON) {
					// Zones are measured from the control's height h: the leftmost h pixels are
					// the previous button, the rightmost h pixels are the next button, and the
					// span between them starts a drag. A press only marks the zone; the step
					// happens on release or hold.
					int x = e.getX(), y = e.getY(), h = bounds.h;
					if (y >= 0 && y < h) {
						if (x >= 0 && x < h) {
							leftPressed = true;
						} else if (x >= bounds.w - h && x < bounds.w) {
							rightPressed = true;
						} else if (x > h && x < bounds.w - h) {
							dragSelect = true;
							mpx = x;
						}
					}
				}
				break;
			case InputEvent.MOUSE_RELEASED:
				if (e.getButton() == InputEvent.LEFT_BUTTON) {
					handleMouseRelease(e.getX(), e.getY());
					// Flags are cleared after handleMouseRelease so that it can still see which
					// end zone was pressed.
					dragSelect = leftPressed = rightPressed = false;
				}
				break;
			case InputEvent.MOUSE_HELD_DOWN:
				if (e.getButton() == InputEvent.LEFT_BUTTON) {
					// Holding the button repeats the release check without clearing the flags, so
					// a held end zone keeps stepping.
					handleMouseRelease(e.getX(), e.getY());
				}
				break;
			case InputEvent.MOUSE_MOVED:
				if (isEnabled() && dragSelect) {
					// A drag steps once each time the pointer moves more than 5 pixels from the
					// last step position. For example, pressing at x=100 and moving to 106 steps
					// forward and sets mpx to 106.
					if (e.getX() < mpx - 5) {
						mpx = e.getX();
						setIndex(index - 1);
						processInputEvent(InputEvent.ACTION_EVENT, action);
					} else if (e.getX() > mpx + 5) {
						mpx = e.getX();
						setIndex(index + 1);
						processInputEvent(InputEvent.ACTION_EVENT, action);
					}
				}
				break;
			case InputEvent.ARROW_PRESSED:
			case InputEvent.ARROW_HELD_DOWN:
				// Up and down traverse focus even when the control is disabled, while left and
				// right step only when it is enabled.
				if (e.getButton() == InputEvent.ARROW_UP) {
					processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
				} else if (e.getButton() == InputEvent.ARROW_DOWN) {
					processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
				} else if (e.getButton() == InputEvent.ARROW_LEFT && isEnabled()) {
					setIndex(index - 1);
					processInputEvent(InputEvent.ACTION_EVENT, action);
				} else if (e.getButton() == InputEvent.ARROW_RIGHT && isEnabled()) {
					setIndex(index + 1);
					processInputEvent(InputEvent.ACTION_EVENT, action);
				}
				break;
			case InputEvent.FOCUS_GAINED:
				focusGained = true;
				break;
			case InputEvent.FOCUS_LOST:
				dragSelect = leftPressed = rightPressed = focusGained = false;
				break;
			}
		}

		private void handleMouseRelease(int x, int y) {
			// Steps only if the release lands in the same end zone where the press was recorded,
			// and never at the end of a drag.
			if (isEnabled() && !dragSelect) {
				int h = bounds.h;
				if (y >= 0 && y < h) {
					if (x >= 0 && x < h) {
						if (leftPressed) {
							setIndex(index - 1);
							processInputEvent(InputEvent.ACTION_EVENT, action);
						}
					} else if (x >= bounds.w - h && x < bounds.w) {
						if (rightPressed) {
							setIndex(index + 1);
							processInputEvent(InputEvent.ACTION_EVENT, action);
						}
					}
				}
			}
		}

		private string action;
		private TextAnim textAnim;
		private Color tintColor;
		private Mode mode;
		private int index;
		private List<string> data;
		/// <summary>
		/// Pointer x at the last drag step, used as the reference for the 5-pixel threshold.
		/// </summary>
		private int mpx;
		private bool dragSelect;
		private bool leftPressed;
		private bool rightPressed;

		public enum Mode {
			Default, PlusMinus
		}
	}
}
