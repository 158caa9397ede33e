// Stands in for the Unity engine (UnityEngine): keyboard, mouse and gamepad input. There is no
// device here: the host driver (stubs/UnityPlayer) or a test sets the state before each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine {

  /// <summary>The keys and buttons src/ names (joystick buttons in full runs).</summary>
  public enum KeyCode {
    None,
    Backspace, Tab, Clear, Return, Pause, Escape, Space,
    Exclaim, DoubleQuote, Hash, Dollar, Ampersand, Quote, LeftParen, RightParen, Asterisk, Plus,
    Comma, Minus, Period, Slash,
    Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    Colon, Semicolon, Less, Equals, Greater, Question, At,
    LeftBracket, Backslash, RightBracket, Caret, Underscore, BackQuote,
    A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete,
    Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
    UpArrow, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
    F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
    Numlock, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
    RightCommand, RightApple, LeftCommand, LeftApple, LeftWindows, RightWindows,
    AltGr, Help, Print, SysReq, Break, Menu,
    Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4,
    JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14,
    JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19,
    Joystick1Button0, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4,
    Joystick1Button5, Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9,
    Joystick1Button10, Joystick1Button11, Joystick1Button12, Joystick1Button13, Joystick1Button14,
    Joystick1Button15, Joystick1Button16, Joystick1Button17, Joystick1Button18, Joystick1Button19,
    Joystick2Button0, Joystick2Button1, Joystick2Button2, Joystick2Button3, Joystick2Button4,
    Joystick2Button5, Joystick2Button6, Joystick2Button7, Joystick2Button8, Joystick2Button9,
    Joystick2Button10, Joystick2Button11, Joystick2Button12, Joystick2Button13, Joystick2Button14,
    Joystick2Button15, Joystick2Button16, Joystick2Button17, Joystick2Button18, Joystick2Button19
  }

  public enum IMECompositionMode { Auto, On, Off }

  /// <summary>A key event, as the GUI layer hands it over.</summary>
  public class Event {
    public KeyCode keyCode { get; set; }
  }

  /// <summary>
  /// Input state of the current frame. The driver calls press/release/type/setAxis/setMouse before a
  /// frame; GetKeyDown and GetKeyUp answer true in the one frame after the change, and the typed text
  /// is cleared when the frame ends.
  /// </summary>
  public static class Input {
    private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
    private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
    private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    private static string typed = "";
    private static Vector3 mouse;

    public static bool GetKey(KeyCode key) {
      return held.Contains(key);
    }

    public static bool GetKeyDown(KeyCode key) {
      return down.Contains(key);
    }

    public static bool GetKeyUp(KeyCode key) {
      return up.Contains(key);
    }

    public static bool anyKey {
      get { return held.Count > 0; }
    }

    public static bool anyKeyDown {
      get { return down.Count > 0; }
    }

    /// <summary>Pointer in screen pixels, origin at the bottom left.</summary>
    public static Vector3 mousePosition {
      get { return mouse; }
    }

    /// <summary>The characters typed this frame.</summary>
    public static string inputString {
      get { return typed; }
    }

    /// <summary>0 for an axis nothing has moved.</summary>
    public static float GetAxis(string axisName) {
      return axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public static IMECompositionMode imeCompositionMode { get; set; }

    // ---- set by the host driver ----

    internal static void press(KeyCode key) {
      if (held.Add(key)) {
        down.Add(key);
      }
    }

    internal static void release(KeyCode key) {
      if (held.Remove(key)) {
        up.Add(key);
      }
    }

    internal static void type(string text) {
      typed += text;
    }

    internal static void setMouse(float x, float y) {
      mouse = new Vector3(x, y, 0f);
    }

    internal static void setAxis(string axisName, float value) {
      axes[axisName] = value;
    }

    /// <summary>Called after each frame's Update calls.</summary>
    internal static void endFrame() {
      down.Clear();
      up.Clear();
      typed = "";
    }

    /// <summary>No key held, nothing typed, axes at rest, the pointer at the origin.</summary>
    internal static void reset() {
      held.Clear();
      endFrame();
      axes.Clear();
      mouse = new Vector3(0f, 0f, 0f);
    }
  }
}
