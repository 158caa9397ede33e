/*
 * Describes one input notification: an id from the constants below plus whichever payload its
 * constructor filled, a key, a button with two coordinates, or a text. The static modifier flags
 * are read live by every event, while muteSound is copied into each event when it is built. The x
 * and y fields double as trigger and stick force for gamepad events, and ToString chooses which
 * payload to print from the id range.
 */
namespace Jaldalin.Gfx {

	public class InputEvent {

		// INPUT EVENT CONSTANTS --------------------------------------------------------------------

		public const int KEY_PRESSED = 1;
		public const int KEY_RELEASED = 2;
		public const int KEY_HELD_DOWN = 3;

		public const int MOUSE_PRESSED = 4;
		public const int MOUSE_RELEASED = 5;
		public const int MOUSE_HELD_DOWN = 6;
		public const int MOUSE_ENTERED = 7;
		public const int MOUSE_EXITED = 8;
		public const int MOUSE_MOVED = 9;

		public const int GAMEPAD_INPUT = 10;

		public const int TRIGGER_PRESSED = 11;
		public const int TRIGGER_RELEASED = 12;
		public const int TRIGGER_HELD_DOWN = 13;

		public const int ARROW_PRESSED = 14;
		public const int ARROW_RELEASED = 15;
		public const int ARROW_HELD_DOWN = 16;

		public const int ACTION_EVENT = 17;
		public const int TEXT_TYPED = 18;
		public const int FOCUS_GAINED = 19;
		public const int FOCUS_LOST = 20;
		public const int TEXT_CHANGED = 21;
		public const int BAR_SCROLLED = 22;
		public const int TREE_ACCESSED = 23;
		public const int TREE_MODIFIED = 24;
		public const int MENU_TRIGGERED = 25;

		/// <summary>
		/// Button codes share the button field: 1 to 7 are mouse buttons and wheel steps, 8 to 15
		/// gamepad controls; BUTTONS is indexed by these values.
		/// </summary>
		public const int LEFT_BUTTON = 1;
		public const int RIGHT_BUTTON = 2;
		public const int MIDDLE_BUTTON = 3;
		public const int X_BUTTON_1 = 4;
		public const int X_BUTTON_2 = 5;
		public const int WHEEL_DOWN = 6;
		public const int WHEEL_UP = 7;

		public const int LEFT_TRIGGER = 8;
		public const int RIGHT_TRIGGER = 9;
		public const int LEFT_STICK = 10;
		public const int RIGHT_STICK = 11;
		public const int ARROW_UP = 12;
		public const int ARROW_DOWN = 13;
		public const int ARROW_LEFT = 14;
		public const int ARROW_RIGHT = 15;

		// INPUT EVENT PROPERTIES -------------------------------------------------------------------

		private static readonly string[] EVENTS = { "UNDEFINED", "KEY_PRESSED", "KEY_RELEASED", "KEY_HELD_DOWN", "MOUSE_PRESSED", "MOUSE_RELEASED", "MOUSE_HELD_DOWN", "MOUSE_ENTERED", "MOUSE_EXITED", "MOUSE_MOVED", "GAMEPAD_INPUT", "TRIGGER_PRESSED", "TRIGGER_RELEASED", "TRIGGER_HELD_DOWN", "ARROW_PRESSED", "ARROW_RELEASED", "ARROW_HELD_DOWN", "ACTION_EVENT", "TEXT_TYPED", "FOCUS_GAINED", "FOCUS_LOST", "TEXT_CHANGED", "BAR_SCROLLED", "TREE_ACCESSED", "TREE_MODIFIED", "MENU_TRIGGERED" };
		private static readonly string[] BUTTONS = { "UNDEFINED", "LEFT_BUTTON", "RIGHT_BUTTON", "MIDDLE_BUTTON", "X_BUTTON_1", "X_BUTTON_2", "WHEEL_DOWN", "WHEEL_UP", "LEFT_TRIGGER", "RIGHT_TRIGGER", "LEFT_STICK", "RIGHT_STICK", "ARROW_UP", "ARROW_DOWN", "ARROW_LEFT", "ARROW_RIGHT" };

		/// <summary>
		/// Copied into muted by each constructor, so changing it affects only events created
		/// afterwards.
		/// </summary>
		public static bool muteSound;
		/// <summary>
		/// Unlike muteSound these flags are not captured; the is...Pressed getters return the
		/// static value at the time of the call.
		/// </summary>
		public static bool altPressed;
		public static bool ctrlPressed;
		public static bool shiftPressed;

		private int id;
		private AnimObject src;
		private InputKey key;
		private int button;
		private int x;
		private int y;
		private string text;
		private bool muted;

		// INPUT EVENT CONSTRUCTORS -----------------------------------------------------------------

		public InputEvent(int id, AnimObject src) {
			// Each constructor fills only its own payload; the other fields keep their defaults of
			// null or 0.
			this.id = id;
			this.src = src;
			muted = muteSound;
		}

		public InputEvent(int id, AnimObject src, InputKey key) {
			this.id = id;
			this.src = src;
			this.key = key;
			muted = muteSound;
		}

		public InputEvent(int id, AnimObject src, int button, int x, int y) {
			this.id = id;
			this.src = src;
			this.button = button;
			this.x = x;
			this.y = y;
			muted = muteSound;
		}

		public InputEvent(int id, AnimObject src, string text) {
			this.id = id;
			this.src = src;
			this.text = text;
			muted = muteSound;
		}

		// INPUT EVENT INTERFACE METHODS ------------------------------------------------------------

		public override string ToString() {
			// Ids 1 to 3 print the key, 4 to 16 the button and coordinates, 17 and 18 the text,
			// and the rest only the source, so a new constant must also get an EVENTS entry at its
			// own index.
			if (id < MOUSE_PRESSED) {
				return "InputEvent (id=" + EVENTS[id] + ", src=" + src + ", key=" + key + ")";
			} else if (id < ACTION_EVENT) {
				return "InputEvent (id=" + EVENTS[id] + ", src=" + src + ", button=" + BUTTONS[button] + ", x=" + x + ", y=" + y + ")";
			} else if (id < FOCUS_GAINED) {
				return "InputEvent (id=" + EVENTS[id] + ", src=" + src + ", text=" + text + ")";
			}
			return "InputEvent (id=" + EVENTS[id] + ", src=" + src + ")";
		}

		public int getID() {
			return id;
		}

		public AnimObject getSource() {
			return src;
		}

		public InputKey getKey() {
			return key;
		}

		public char getKeyChar() {
			// Returns only the first character of text; an event built without text gives '\0'.
			if (text != null) {
				return text[0];
			}
			return '\0';
		}

		public int getButton() {
			return button;
		}

		public int getX() {
			return x;
		}

		public int getY() {
			return y;
		}

		public string getText() {
			return text;
		}

		public bool isSoundMuted() {
			return muted;
		}

		public bool isAltPressed() {
			return altPressed;
		}

		public bool isCtrlPressed() {
			return ctrlPressed;
		}

		public bool isShiftPressed() {
			return shiftPressed;
		}

		/// <summary>
		/// Trigger force reuses x, and the stick forces reuse x and y, which only the button
		/// constructor sets.
		/// </summary>
		public int getTriggerForce() {
			return x;
		}

		public int getStickForceX() {
			return x;
		}

		public int getStickForceY() {
			return y;
		}

		/// <summary>
		/// Overrides, for this event only, the value captured from muteSound at construction.
		/// </summary>
		public void setSoundMuted(bool muted) {
			this.muted = muted;
		}
	}

}
