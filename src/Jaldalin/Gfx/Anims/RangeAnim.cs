using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	/// <summary>
	/// A number picker over a whole-number range, drawn from a strip of 6 frames like one mode of
	/// SelectAnim. The text child shows the value; every change is reported to the input
	/// listeners as an ACTION_EVENT with null text, and Tab/Escape as the usual focus actions.
	/// </summary>
	public class RangeAnim : ImageAnim, InputListener {
		public RangeAnim(string name, string file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center) : base(name, loadTexture(file, w), x, y, 1, 6, align) {
			textAnim = new TextAnim("TextAnim", 0, 0, null, font, fontSize);
			tintColor = AnimObject.ENABLED_TEXT_COLOR;
			addChild(textAnim);
			addInputListener(this);
			setFocusable(true);
			setRange(0, 0);
		}

		private static Texture2D loadTexture(string file, int w) {
			Texture2D texture = file != null ? (Texture2D) Resources.Load(file) : (Texture2D) Resources.Load(DEFAULT_RANGE);
			// A positive w stretches the texture to that width; zero or less keeps its own size.
			return w > 0 ? Texturer.expandTexture(texture, w, 0) : texture;
		}

		/// <summary>
		/// A range of one value has nothing to step through, so it cannot be adjusted even while
		/// enabled.
		/// </summary>
		public bool isAdjustable() {
			return minValue < maxValue && isEnabled();
		}

		public int getValue() {
			return value;
		}

		public int getMinValue() {
			return minValue;
		}

		public override void setEnabled(bool enabled) {
			base.setEnabled(enabled);
			textAnim.setTintColor(isEnabled() ? tintColor : AnimObject.DISABLED_TEXT_COLOR);
		}

		public override void setOpacity(float opacity) {
			base.setOpacity(opacity);
			textAnim.setOpacity(opacity);
		}

		public override void setTintColor(Color tintColor) {
			// Only the text is recoloured, and only while enabled, as in SelectAnim.
			this.tintColor = tintColor;
			textAnim.setTintColor(isEnabled() ? tintColor : AnimObject.DISABLED_TEXT_COLOR);
		}

		/// <summary>
		/// The current value is pulled into the new range, e.g. 9 becomes 7 for (5, 7).
		/// </summary>
		public void setRange(int minValue, int maxValue) {
			this.minValue = minValue;
			this.maxValue = maxValue;
			setValue(value);
		}

		/// <summary>
		/// Values outside the range are clamped to its nearest end.
		/// </summary>
		public void setValue(int value) {
			if (value > maxValue) {
				value = maxValue;
			}
			if (value < minValue) {
				value = minValue;
			}
			this.value = value;
			textAnim.setText("" + value);
		}

		/// <summary>
		/// Steps the value by delta and reports it only when it really changed, so pressing at an
		/// end of the range sends nothing.
		/// </summary>
		private void adjustValue(int delta) {
			if (isAdjustable()) {
				int oldValue = value;
				setValue(value + delta);
				if (value != oldValue) {
					processInputEvent(InputEvent.ACTION_EVENT, (string) null);
				}
			}
		}

		public override void update() {
			// Frames: 0 disabled, 1 idle, 2 focused, 3 left pressed, 4 right pressed, 5 dragged.
			if (isEnabled()) {
				if (dragValue) {
					if (imageIndex != 5) {
						setImageIndex(5);
					}
				} else if (rightPressed) {
					if (imageIndex != 4) {
						setImageIndex(4);
					}
				} else if (leftPressed) {
					if (imageIndex != 3) {
						setImageIndex(3);
					}
				} else if (focusGained) {
					if (imageIndex != 2) {
						setImageIndex(2);
					}
				} else if (imageIndex != 1) {
					setImageIndex(1);
				}
			} else if (imageIndex != 0) {
				setImageIndex(0);
			}
		}

		public void handleInputEvent(InputEvent e) {
			switch (e.getID()) {
			case InputEvent.KEY_PRESSED:
			case InputEvent.KEY_HELD_DOWN:
				if (isEnabled()) {
					KeyCode code = e.getKey().keyCode;
					if (code == KeyCode.KeypadMinus || code == KeyCode.Keypad4 || code == KeyCode.LeftArrow) {
						adjustValue(-1);
					} else if (code == KeyCode.KeypadPlus || code == KeyCode.Keypad6 || code == KeyCode.RightArrow) {
						adjustValue(1);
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
					// The arrow areas are squares of the widget's height at each end; the middle
					// strip starts a drag.
					int x = e.getX(), y = e.getY(), h = bounds.h;
					if (y >= 0 && y < h) {
						if (x >= 0 && x < h) {
							leftPressed = true;
						} else if (x >= bounds.w - h && x < bounds.w) {
							rightPressed = true;
						} else if (x > h && x < bounds.w - h) {
							dragValue = true;
							mpx = x;
						}
					}
				}
				break;
			case InputEvent.MOUSE_RELEASED:
				if (e.getButton() == InputEvent.LEFT_BUTTON) {
					handleMouseRelease(e.getX(), e.getY());
					dragValue = leftPressed = rightPressed = false;
				}
				break;
			case InputEvent.MOUSE_MOVED:
				if (isEnabled() && dragValue) {
					// Each move of more than 5 pixels from the drag start steps the value once.
					if (e.getX() < mpx - 5) {
						mpx = e.getX();
						adjustValue(-1);
					} else if (e.getX() > mpx + 5) {
						mpx = e.getX();
						adjustValue(1);
					}
				}
				break;
			case InputEvent.ARROW_PRESSED:
			case InputEvent.ARROW_HELD_DOWN:
				if (e.getButton() == InputEvent.ARROW_UP) {
					processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
				} else if (e.getButton() == InputEvent.ARROW_DOWN) {
					processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
				} else if (e.getButton() == InputEvent.ARROW_LEFT) {
					adjustValue(-1);
				} else if (e.getButton() == InputEvent.ARROW_RIGHT) {
					adjustValue(1);
				}
				break;
			case InputEvent.FOCUS_GAINED:
				focusGained = true;
				break;
			case InputEvent.FOCUS_LOST:
				dragValue = leftPressed = rightPressed = focusGained = false;
				break;
			}
		}

		private void handleMouseRelease(int x, int y) {
			// A release that ends a drag does not also step the value; a step needs the press and
			// the release in the same arrow area.
			if (!dragValue) {
				int h = bounds.h;
				if (y >= 0 && y < h) {
					if (x >= 0 && x < h && leftPressed) {
						adjustValue(-1);
					} else if (x >= bounds.w - h && x < bounds.w && rightPressed) {
						adjustValue(1);
					}
				}
			}
		}

		private TextAnim textAnim;
		private Color tintColor;
		private int value;
		private int minValue;
		private int maxValue;
		private int mpx;
		private bool dragValue;
		private bool leftPressed;
		private bool rightPressed;
	}
}
