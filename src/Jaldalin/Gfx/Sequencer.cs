/*
 * Drives a tree of AnimObject nodes inside Unity. Each frame, Update advances a millisecond clock
 * and fires due timers. It then turns keyboard, mouse, wheel and gamepad state into InputEvents
 * for the hovered or focused node, runs mutators and update() on every visible node, and hands one
 * queued socket event to its listener. Focus, hover, held-key and audio state sit in fields shared
 * by Update and the public focus, timer, key and sound methods. Awake creates the lists and the
 * sixteen AudioSources, so it must run before any timer, key or audio call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Jaldalin.Net;

namespace Jaldalin.Gfx {
  public class Sequencer : MonoBehaviour {

    /// <summary>
    /// Whole milliseconds since the first Update, truncated from exactTime; read by timers, click
    /// detection, key repeat and mutators.
    /// </summary>
    private static long currentTime;
    /// <summary>
    /// The same clock with the fractions of a millisecond that each frame's delta carries.
    /// </summary>
    private static double exactTime;

    /// <summary>
    /// Key and mouse-button repeat starts at this interval in milliseconds; it is also the upper
    /// bound of the two tick-delay sliders below.
    /// </summary>
    private const int TYPE_DELAY = 480;
    /// <summary>
    /// Minimum gap in milliseconds between repeated ARROW_HELD_DOWN events from the gamepad d-pad
    /// axes.
    /// </summary>
    private const int ARROW_DELAY = 240;
    /// <summary>
    /// Minimum gap in milliseconds between repeated trigger events and between analog stick
    /// reports.
    /// </summary>
    private const int STICK_DELAY = 120;

    /// <summary>
    /// Screens narrower than defaultWidth, shorter than defaultHeight or taller than maximumHeight
    /// switch to the scaled path: a RenderAnim in setRoot, scaled mouse coordinates and the render
    /// camera for hit tests.
    /// </summary>
    public int defaultWidth = 1920;
    public int defaultHeight = 1080;
    public int maximumHeight = 1440;

    [Range(0f, 1f)]
    public float normalVolume = 0.2f;

    [Range(1, 10)]
    public int maxSoundClips = 3;

    /// <summary>
    /// Base repeat interval for held mouse buttons on targets that use tick delay; getTickDelay
    /// shortens it with distance.
    /// </summary>
    [Range(50, TYPE_DELAY)]
    public int mouseTickDelay = TYPE_DELAY;

    [Range(0, 120)]
    public int minTickRadius = 32;

    /// <summary>
    /// Distance in pixels at which getTickDelay reaches its shortest interval; larger distances are
    /// capped here.
    /// </summary>
    [Range(120, TYPE_DELAY)]
    public int maxTickRadius = TYPE_DELAY;

    public Camera mainCamera;
    public Camera renderCamera;

    /// <summary>
    /// Top of the node tree; null disables the per-frame tree update and hit testing.
    /// </summary>
    private AnimObject root;
    private AnimObject mouseOver;
    private AnimObject focusOwner;

    /// <summary>
    /// Last mouse position sent in MOUSE_MOVED, in top-left-origin coordinates, used to tell
    /// whether the mouse moved.
    /// </summary>
    private Position mousePosition;

    /// <summary>
    /// Registered keys seen going down and not yet seen going up; drives release and repeat events.
    /// </summary>
    private List<InputKey> pressed;

    /// <summary>
    /// Gamepad trigger and d-pad edge state, so a press is reported once and a release once, with
    /// repeats in between.
    /// </summary>
    private bool leftTriggerPressed;
    private bool rightTriggerPressed;
    private bool upArrowPressed;
    private bool downArrowPressed;
    private bool leftArrowPressed;
    private bool rightArrowPressed;

    /// <summary>
    /// Set on each frame to 2 for a left press within 160 ms of the previous one, 1 for another
    /// press, and 0 on frames with no press.
    /// </summary>
    private int leftClicks;
    private long clickTime;
    /// <summary>
    /// Time of the last key press or repeat; a held key repeats once currentTime exceeds inputTime
    /// + typeDelay.
    /// </summary>
    private long inputTime;
    private long triggerTime;
    private long arrowTime;
    private long stickTime;
    /// <summary>
    /// Current repeat interval in milliseconds, reset to TYPE_DELAY on every press and release and
    /// shortened while keys are held.
    /// </summary>
    private int typeDelay;

    /// <summary>
    /// Timers that are running; each is ticked by Update against currentTime.
    /// </summary>
    private List<Timer> timers;
    /// <summary>
    /// Registry of named keys that Update watches; only keys listed here produce press, repeat and
    /// release events.
    /// </summary>
    private List<InputKey> inputKeys;

    private const int AUDIO_CHANNELS = 16;

    /// <summary>
    /// Index 0 is the looping music channel; indexes 1 to 15 play sound effects.
    /// </summary>
    private AudioSource[] channels;

    private EventQueue eventQueue;

    private GamepadType gamepadType;
    private Calibrator calibrator;

    /// <summary>
    /// Node asking for focus, non-null only while requestFocus sends FOCUS_LOST to the current
    /// owner.
    /// </summary>
    private AnimObject focusRequester;
    /// <summary>
    /// Set by cancelFocusRequest during FOCUS_LOST to keep focus where it is; cleared by
    /// requestFocus after each request.
    /// </summary>
    private bool cancelFocusTransfer;

    /// <summary>
    /// Dumps the node tree in pre-order, one node per line, indented two spaces per depth with the
    /// root at one level. The walk treats each level's siblings as a ring: a level ends when
    /// getNext() returns the first sibling, kept in last. The stack is a List&lt;object&gt; because
    /// it mixes ints and nodes. Inserting at index 0 makes stack[0] the top.
    /// </summary>
    public override string ToString() {
      if(root != null) {
        StringBuilder buffer = new StringBuilder();
        List<object> stack = new List<object>();
        AnimObject current, last;
        int indent;
        current = root;
        last = current;
        buffer.Append("Sequencer list:\n");
        indent = 1;
        while(current != null) {
          for(int i = 0; i < indent; i++) {
            buffer.Append("  ");
          }
          buffer.Append(current + "\n");
          // Before descending, the next sibling, the current level's first sibling and the indent
          // are pushed, to resume this level once the children are done.
          if(current.getNext() != last) {
            if(current.getChild() != null) {
              stack.Insert(0, current.getNext());
              stack.Insert(0, last);
              stack.Insert(0, indent);
              current = current.getChild();
              last = current;
              indent++;
            } else {
              current = current.getNext();
            }
          } else if(current.getChild() != null) {
            current = current.getChild();
            last = current;
            indent++;
          } else {
            // An empty stack means every level has been walked. Otherwise the three values pushed
            // before descending are popped in reverse order.
            if(stack.Count <= 0) {
              break;
            } else {
              indent = (int) stack[0];
              stack.RemoveAt(0);
              last = (AnimObject) stack[0];
              stack.RemoveAt(0);
              current = (AnimObject) stack[0];
              stack.RemoveAt(0);
            }
          }
        }
        return buffer.ToString();
      }
      return "Sequencer list:\n";
    }

    public static long getCurrentTime() {
      return Sequencer.currentTime;
    }

    public Camera getMainCamera() {
      return mainCamera;
    }

    public Camera getRenderCamera() {
      return renderCamera;
    }

    public AnimObject getRoot() {
      return root;
    }

    public AnimObject getMouseOver() {
      return mouseOver;
    }

    public AnimObject getFocusOwner() {
      return focusOwner;
    }

    /// <summary>
    /// Converts pixels to world units through getPixelsPerUnit. With 108 pixels per unit, 216
    /// pixels give 2.0 units.
    /// </summary>
    public float getUnits(int pixels) {
      return ((float) pixels) / getPixelsPerUnit();
    }

    public int getPixels(float units) {
      return (int) (units * getPixelsPerUnit());
    }

    /// <summary>
    /// An orthographic camera shows 2 × orthographicSize units vertically. A 1080-pixel-high screen
    /// and size 5 give 1080 / 10 = 108, truncated to an int.
    /// </summary>
    public int getPixelsPerUnit() {
      return (int) (Screen.height / (mainCamera.orthographicSize * 2d));
    }

    public EventQueue getEventQueue() {
      return eventQueue;
    }

    public bool altPressed() {
      return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
    }

    /// <summary>
    /// Unlike InputEvent.ctrlPressed set in Update, this also reports the right gamepad trigger as
    /// Ctrl.
    /// </summary>
    public bool ctrlPressed() {
      return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) || rightTriggerPressed;
    }

    /// <summary>
    /// Also reports the left gamepad trigger as Shift, which the keyboard-only
    /// InputEvent.shiftPressed does not.
    /// </summary>
    public bool shiftPressed() {
      return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) || leftTriggerPressed;
    }

    /// <summary>
    /// Nonzero only in the frame of a left mouse press, since Update resets leftClicks to 0 on
    /// every other frame.
    /// </summary>
    public int clickCount() {
      return leftClicks;
    }

    /// <summary>
    /// Parents the node's GameObject under this Sequencer and then recomputes its local position
    /// for the new parent. On the scaled screen path, each call adds a fresh RenderAnim child to
    /// the new root. Passing null clears the tree.
    /// </summary>
    public void setRoot(AnimObject anim) {
      if(anim != null) {
        anim.getGameObject().transform.parent = gameObject.transform;
        anim.updateLocalPosition();
      }
      root = anim;
      if(anim != null && (Screen.width < defaultWidth || Screen.height < defaultHeight || Screen.height > maximumHeight)) {
        Anims.RenderAnim renderRoot = new Anims.RenderAnim("RenderAnim");
        anim.addChild(renderRoot);
      }
    }

    public void setMouseCursor(Texture2D texture, Vector2 hotSpot) {
      Cursor.SetCursor(texture, hotSpot, CursorMode.Auto);
    }

    /// <summary>
    /// Sends FOCUS_LOST to the current owner while focusRequester holds the requesting node, so the
    /// owner can look at it and call cancelFocusRequest. If cancelled, the old owner keeps focus
    /// and receives FOCUS_GAINED straight after FOCUS_LOST. Passing null removes focus with no
    /// FOCUS_GAINED.
    /// </summary>
    public void requestFocus(AnimObject anim) {
      if(anim != focusOwner) {
        focusRequester = anim;
        if(focusOwner != null) {
          focusOwner.processInputEvent(InputEvent.FOCUS_LOST);
        }
        if(cancelFocusTransfer == false) {
          focusOwner = anim;
        }
        focusRequester = null;
        cancelFocusTransfer = false;
        if(focusOwner != null) {
          focusOwner.processInputEvent(InputEvent.FOCUS_GAINED);
        }
      }
    }

    public AnimObject getFocusRequester() {
      return focusRequester;
    }

    public void cancelFocusRequest() {
      cancelFocusTransfer = true;
    }

    /// <summary>
    /// Duplicates and null are ignored. The start time is stamped with the current clock before
    /// TIMER_STARTED is sent.
    /// </summary>
    public void addTimer(Timer timer) {
      if(timer != null && !timers.Contains(timer)) {
        timers.Add(timer);
        timer.setStartTime(currentTime);
        timer.processTimerEvent(TimerEvent.TIMER_STARTED);
      }
    }

    /// <summary>
    /// Sends TIMER_STOPPED only if the timer was actually registered.
    /// </summary>
    public void removeTimer(Timer timer) {
      if(timer != null && timers.Contains(timer)) {
        timers.Remove(timer);
        timer.processTimerEvent(TimerEvent.TIMER_STOPPED);
      }
    }

    /// <summary>
    /// Names are unique under string.CompareTo, a culture-sensitive comparison. A second
    /// registration under an existing name is ignored even with another KeyCode, so the first
    /// mapping wins.
    /// </summary>
    public void addInputKey(string name, KeyCode keyCode) {
      if(name != null) {
        for(int i = 0, count = inputKeys.Count; i < count; i++) {
          if(name.CompareTo(inputKeys[i].name) == 0) {
            return;
          }
        }
        inputKeys.Add(new InputKey(name, keyCode));
      }
    }

    /// <summary>
    /// Removes only the first entry with a matching name. Keys already in pressed stay there until
    /// released.
    /// </summary>
    public void removeInputKey(string name) {
      if(name != null) {
        for(int i = 0, count = inputKeys.Count; i < count; i++) {
          if(name.CompareTo(inputKeys[i].name) == 0) {
            inputKeys.RemoveAt(i);
            return;
          }
        }
      }
    }

    /// <summary>
    /// Counts only the effect channels 1 to 15, so music on channel 0 never counts against
    /// maxSoundClips.
    /// </summary>
    private int getPlayingClipCount(AudioClip clip) {
      if(clip != null) {
        int numClips = 0;
        for(int i = 1; i < channels.Length; i++) {
          if(channels[i].clip == clip && channels[i].isPlaying) {
            numClips++;
          }
        }
        return numClips;
      }
      return 0;
    }

    /// <summary>
    /// Plays the clip on the first idle effect channel, unless maxSoundClips copies are already
    /// playing. If all fifteen effect channels are busy, the sound is dropped. delay is in
    /// milliseconds, so 250 becomes PlayDelayed(0.25).
    /// </summary>
    public void playSound(AudioClip clip, int delay = 0) {
      if(clip != null) {
        if(getPlayingClipCount(clip) < maxSoundClips) {
          for(int i = 1; i < channels.Length; i++) {
            if(!channels[i].isPlaying) {
              channels[i].clip = clip;
              if(delay > 0) {
                channels[i].PlayDelayed(delay / 1000f);
              } else {
                channels[i].Play();
              }
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Does nothing while music is playing; stop the current clip first to switch tracks.
    /// </summary>
    public void playMusic(AudioClip clip) {
      if(clip != null && !channels[0].isPlaying) {
        channels[0].clip = clip;
        channels[0].Play();
      }
    }

    /// <summary>
    /// Stops every channel, effect channels included, whose clip is this one.
    /// </summary>
    public void stopMusic(AudioClip clip) {
      if(clip != null) {
        for(int i = 0; i < channels.Length; i++) {
          if(channels[i].clip == clip) {
            channels[i].Stop();
          }
        }
      }
    }

    /// <summary>
    /// Clamps to 0–1 and scales by normalVolume. With the default 0.2, an input of 0.5 gives 0.1
    /// and an input of 3 gives 0.2.
    /// </summary>
    public void setMusicVolume(float volume) {
      if(volume < 0f) {
        volume = 0f;
      }
      if(volume > 1f) {
        volume = 1f;
      }
      volume *= normalVolume;
      channels[0].volume = volume;
    }

    /// <summary>
    /// Same clamping and scaling as setMusicVolume, applied to all fifteen effect channels.
    /// </summary>
    public void setSoundVolume(float volume) {
      if(volume < 0f) {
        volume = 0f;
      }
      if(volume > 1f) {
        volume = 1f;
      }
      volume *= normalVolume;
      for(int i = 1; i < channels.Length; i++) {
        channels[i].volume = volume;
      }
    }

    public void setGamepadType(GamepadType type) {
      gamepadType = type;
    }

    public GamepadType getGamepadType() {
      return gamepadType;
    }

    public void calibrateGamepad(AnimObject focusTarget, string[] infoTexts) {
      calibrator.show(this, focusTarget, infoTexts);
    }

    private void Awake() {
      // The first Sequencer to wake becomes the shared AnimObject.gfx; later ones leave it
      // unchanged.
      if(AnimObject.gfx == null) {
        AnimObject.gfx = this;
      }
      pressed = new List<InputKey>();
      typeDelay = TYPE_DELAY;
      timers = new List<Timer>();
      inputKeys = new List<InputKey>();
      // The order of registration is the order in which keys pressed in the same frame are
      // dispatched by Update.
      addInputKey("LeftButton", KeyCode.Mouse0);
      addInputKey("RightButton", KeyCode.Mouse1);
      addInputKey("MiddleButton", KeyCode.Mouse2);
      addInputKey("XButton1", KeyCode.Mouse3);
      addInputKey("XButton2", KeyCode.Mouse4);
      addInputKey("Backspace", KeyCode.Backspace);
      addInputKey("Delete", KeyCode.Delete);
      addInputKey("Tab", KeyCode.Tab);
      addInputKey("Clear", KeyCode.Clear);
      addInputKey("Return", KeyCode.Return);
      addInputKey("Pause", KeyCode.Pause);
      addInputKey("Escape", KeyCode.Escape);
      addInputKey("Space", KeyCode.Space);
      addInputKey("Keypad0", KeyCode.Keypad0);
      addInputKey("Keypad1", KeyCode.Keypad1);
      addInputKey("Keypad2", KeyCode.Keypad2);
      addInputKey("Keypad3", KeyCode.Keypad3);
      addInputKey("Keypad4", KeyCode.Keypad4);
      addInputKey("Keypad5", KeyCode.Keypad5);
      addInputKey("Keypad6", KeyCode.Keypad6);
      addInputKey("Keypad7", KeyCode.Keypad7);
      addInputKey("Keypad8", KeyCode.Keypad8);
      addInputKey("Keypad9", KeyCode.Keypad9);
      addInputKey("KeypadPeriod", KeyCode.KeypadPeriod);
      addInputKey("KeypadDivide", KeyCode.KeypadDivide);
      addInputKey("KeypadMultiply", KeyCode.KeypadMultiply);
      addInputKey("KeypadMinus", KeyCode.KeypadMinus);
      addInputKey("KeypadPlus", KeyCode.KeypadPlus);
      addInputKey("KeypadEnter", KeyCode.KeypadEnter);
      addInputKey("KeypadEquals", KeyCode.KeypadEquals);
      addInputKey("UpArrow", KeyCode.UpArrow);
      addInputKey("DownArrow", KeyCode.DownArrow);
      addInputKey("RightArrow", KeyCode.RightArrow);
      addInputKey("LeftArrow", KeyCode.LeftArrow);
      addInputKey("Insert", KeyCode.Insert);
      addInputKey("Home", KeyCode.Home);
      addInputKey("End", KeyCode.End);
      addInputKey("PageUp", KeyCode.PageUp);
      addInputKey("PageDown", KeyCode.PageDown);
      addInputKey("F1", KeyCode.F1);
      addInputKey("F2", KeyCode.F2);
      addInputKey("F3", KeyCode.F3);
      addInputKey("F4", KeyCode.F4);
      addInputKey("F5", KeyCode.F5);
      addInputKey("F6", KeyCode.F6);
      addInputKey("F7", KeyCode.F7);
      addInputKey("F8", KeyCode.F8);
      addInputKey("F9", KeyCode.F9);
      addInputKey("F10", KeyCode.F10);
      addInputKey("F11", KeyCode.F11);
      addInputKey("F12", KeyCode.F12);
      addInputKey("F13", KeyCode.F13);
      addInputKey("F14", KeyCode.F14);
      addInputKey("F15", KeyCode.F15);
      addInputKey("Alpha0", KeyCode.Alpha0);
      addInputKey("Alpha1", KeyCode.Alpha1);
      addInputKey("Alpha2", KeyCode.Alpha2);
      addInputKey("Alpha3", KeyCode.Alpha3);
      addInputKey("Alpha4", KeyCode.Alpha4);
      addInputKey("Alpha5", KeyCode.Alpha5);
      addInputKey("Alpha6", KeyCode.Alpha6);
      addInputKey("Alpha7", KeyCode.Alpha7);
      addInputKey("Alpha8", KeyCode.Alpha8);
      addInputKey("Alpha9", KeyCode.Alpha9);
      addInputKey("Exclaim", KeyCode.Exclaim);
      addInputKey("DoubleQuote", KeyCode.DoubleQuote);
      addInputKey("Hash", KeyCode.Hash);
      addInputKey("Dollar", KeyCode.Dollar);
      addInputKey("Ampersand", KeyCode.Ampersand);
      addInputKey("Quote", KeyCode.Quote);
      addInputKey("LeftParen", KeyCode.LeftParen);
      addInputKey("RightParen", KeyCode.RightParen);
      addInputKey("Asterisk", KeyCode.Asterisk);
      addInputKey("Plus", KeyCode.Plus);
      addInputKey("Comma", KeyCode.Comma);
      addInputKey("Minus", KeyCode.Minus);
      addInputKey("Period", KeyCode.Period);
      addInputKey("Slash", KeyCode.Slash);
      addInputKey("Colon", KeyCode.Colon);
      addInputKey("Semicolon", KeyCode.Semicolon);
      addInputKey("Less", KeyCode.Less);
      addInputKey("Equals", KeyCode.Equals);
      addInputKey("Greater", KeyCode.Greater);
      addInputKey("Question", KeyCode.Question);
      addInputKey("At", KeyCode.At);
      addInputKey("LeftBracket", KeyCode.LeftBracket);
      addInputKey("Backslash", KeyCode.Backslash);
      addInputKey("RightBracket", KeyCode.RightBracket);
      addInputKey("Caret", KeyCode.Caret);
      addInputKey("Underscore", KeyCode.Underscore);
      addInputKey("BackQuote", KeyCode.BackQuote);
      addInputKey("A", KeyCode.A);
      addInputKey("B", KeyCode.B);
      addInputKey("C", KeyCode.C);
      addInputKey("D", KeyCode.D);
      addInputKey("E", KeyCode.E);
      addInputKey("F", KeyCode.F);
      addInputKey("G", KeyCode.G);
      addInputKey("H", KeyCode.H);
      addInputKey("I", KeyCode.I);
      addInputKey("J", KeyCode.J);
      addInputKey("K", KeyCode.K);
      addInputKey("L", KeyCode.L);
      addInputKey("M", KeyCode.M);
      addInputKey("N", KeyCode.N);
      addInputKey("O", KeyCode.O);
      addInputKey("P", KeyCode.P);
      addInputKey("Q", KeyCode.Q);
      addInputKey("R", KeyCode.R);
      addInputKey("S", KeyCode.S);
      addInputKey("T", KeyCode.T);
      addInputKey("U", KeyCode.U);
      addInputKey("V", KeyCode.V);
      addInputKey("W", KeyCode.W);
      addInputKey("X", KeyCode.X);
      addInputKey("Y", KeyCode.Y);
      addInputKey("Z", KeyCode.Z);
      addInputKey("Numlock", KeyCode.Numlock);
      addInputKey("CapsLock", KeyCode.CapsLock);
      addInputKey("ScrollLock", KeyCode.ScrollLock);
      addInputKey("RightShift", KeyCode.RightShift);
      addInputKey("LeftShift", KeyCode.LeftShift);
      addInputKey("RightControl", KeyCode.RightControl);
      addInputKey("LeftControl", KeyCode.LeftControl);
      addInputKey("RightAlt", KeyCode.RightAlt);
      addInputKey("LeftAlt", KeyCode.LeftAlt);
      addInputKey("LeftCommand", KeyCode.LeftCommand);
      addInputKey("LeftApple", KeyCode.LeftApple);
      addInputKey("LeftWindows", KeyCode.LeftWindows);
      addInputKey("RightCommand", KeyCode.RightCommand);
      addInputKey("RightApple", KeyCode.RightApple);
      addInputKey("RightWindows", KeyCode.RightWindows);
      addInputKey("AltGr", KeyCode.AltGr);
      addInputKey("Help", KeyCode.Help);
      addInputKey("Print", KeyCode.Print);
      addInputKey("SysReq", KeyCode.SysReq);
      addInputKey("Break", KeyCode.Break);
      addInputKey("Menu", KeyCode.Menu);
      // The names run 0–9 for buttons of the first joystick and 10–19 for buttons of the second.
      addInputKey("Joystick 0", KeyCode.Joystick1Button0);
      addInputKey("Joystick 1", KeyCode.Joystick1Button1);
      addInputKey("Joystick 2", KeyCode.Joystick1Button2);
      addInputKey("Joystick 3", KeyCode.Joystick1Button3);
      addInputKey("Joystick 4", KeyCode.Joystick1Button4);
      addInputKey("Joystick 5", KeyCode.Joystick1Button5);
      addInputKey("Joystick 6", KeyCode.Joystick1Button6);
      addInputKey("Joystick 7", KeyCode.Joystick1Button7);
      addInputKey("Joystick 8", KeyCode.Joystick1Button8);
      addInputKey("Joystick 9", KeyCode.Joystick1Button9);
      addInputKey("Joystick 10", KeyCode.Joystick2Button0);
      addInputKey("Joystick 11", KeyCode.Joystick2Button1);
      addInputKey("Joystick 12", KeyCode.Joystick2Button2);
      addInputKey("Joystick 13", KeyCode.Joystick2Button3);
      addInputKey("Joystick 14", KeyCode.Joystick2Button4);
      addInputKey("Joystick 15", KeyCode.Joystick2Button5);
      addInputKey("Joystick 16", KeyCode.Joystick2Button6);
      addInputKey("Joystick 17", KeyCode.Joystick2Button7);
      addInputKey("Joystick 18", KeyCode.Joystick2Button8);
      addInputKey("Joystick 19", KeyCode.Joystick2Button9);
      // Volumes are set only after all sixteen AudioSources exist, because both setters index into
      // channels.
      channels = new AudioSource[AUDIO_CHANNELS];
      for(int i = 0; i < channels.Length; i++) {
        channels[i] = gameObject.AddComponent<AudioSource>();
      }
      channels[0].loop = true;
      setMusicVolume(1f);
      setSoundVolume(1f);
      eventQueue = new EventQueue();
      calibrator = new Calibrator();
    }

    private void Update() {
      AnimObject anim;
      int mouseX;
      int mouseY;
      // With frames of 16.667 ms, three frames give exactTime 50.001 and currentTime 50;
      // truncating each delta instead would give 48.
      exactTime += Time.deltaTime * 1000f;
      currentTime = (long) exactTime;
      if(timers != null && timers.Count > 0) {
        // Walks backwards so RemoveAt does not shift timers that are still to be visited.
        for(int i = timers.Count - 1; i >= 0; i--) {
          Timer current = timers[i];
          if(currentTime >= current.getStopTime()) {
            // A timer that has reached its stop time loses one tick. Reaching exactly zero removes
            // it with TIMER_STOPPED; otherwise it restarts from now with TIMER_TICKED.
            current.setTicks(current.getTicks() - 1);
            if(current.getTicks() == 0) {
              timers.RemoveAt(i);
              current.processTimerEvent(TimerEvent.TIMER_STOPPED);
            } else {
              current.setStartTime(currentTime);
              current.processTimerEvent(TimerEvent.TIMER_TICKED);
            }
          }
        }
      }
      // These flags reflect keyboard modifiers only; the trigger-aware versions are the
      // ctrlPressed and shiftPressed methods.
      if(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)) {
        InputEvent.altPressed = true;
      } else {
        InputEvent.altPressed = false;
      }
      if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) {
        InputEvent.ctrlPressed = true;
      } else {
        InputEvent.ctrlPressed = false;
      }
      if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
        InputEvent.shiftPressed = true;
      } else {
        InputEvent.shiftPressed = false;
      }
      if(Input.GetKeyDown(KeyCode.Mouse0)) {
        // Two left presses with at most 160 ms between them count as a double click. A third quick
        // press counts as 2 again, since clickTime moves on every press.
        if(currentTime - clickTime <= 160) {
          leftClicks = 2;
        } else {
          leftClicks = 1;
        }
        clickTime = currentTime;
      } else {
        leftClicks = 0;
      }
      anim = getMouseOverAnimObject();
      // Any left or right press moves focus to the hovered node if it is focusable, and clears
      // focus otherwise.
      if(Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1)) {
        if(anim != null && anim.isFocusable()) {
          requestFocus(anim);
        } else {
          requestFocus(null);
        }
      }
      mouseX = (int) Input.mousePosition.x;
      // Flips Unity's bottom-left mouse origin to top-left: on a 1080-pixel screen, y = 1080
      // becomes 0 and y = 0 becomes 1080.
      mouseY = -((int) Input.mousePosition.y - Screen.height);
      if(Screen.width < defaultWidth || Screen.height < defaultHeight || Screen.height > maximumHeight) {
        // On the scaled path, coordinates map to the AnimObject screen size: with a width of 1920
        // and a 1280-pixel screen, x = 640 becomes 960.
        mouseX = (int) (mouseX * (((float) AnimObject.screenWidth) / Screen.width));
        mouseY = (int) (mouseY * (((float) AnimObject.screenHeight) / Screen.height));
      }
      // Movement events fire when the position changes or the hovered node changes. The focus
      // owner gets MOUSE_MOVED even when not hovered. The hovered node gets MOUSE_MOVED before the
      // old node's MOUSE_EXITED and its own MOUSE_ENTERED.
      if(mousePosition.x != mouseX || mousePosition.y != mouseY || anim != mouseOver) {
        mousePosition.x = mouseX;
        mousePosition.y = mouseY;
        if(focusOwner != null && focusOwner != anim) {
          focusOwner.processInputEvent(InputEvent.MOUSE_MOVED, 0, mouseX, mouseY);
        }
        if(anim != null) {
          anim.processInputEvent(InputEvent.MOUSE_MOVED, 0, mouseX, mouseY);
          if(anim != mouseOver) {
            if(mouseOver != null) {
              mouseOver.processInputEvent(InputEvent.MOUSE_EXITED, 0, mouseX, mouseY);
            }
            anim.processInputEvent(InputEvent.MOUSE_ENTERED, 0, mouseX, mouseY);
          }
        } else if(mouseOver != null) {
          mouseOver.processInputEvent(InputEvent.MOUSE_EXITED, 0, mouseX, mouseY);
        }
      }
      mouseOver = anim;
      // Button, key and gamepad input is dispatched only when there is a focus owner or a
      // clickable hovered node. The hovered clickable node is preferred as target; key events
      // always go to the focus owner.
      if(focusOwner != null || (anim != null && anim.isClickable())) {
        AnimObject target = (anim != null && anim.isClickable()) ? anim : focusOwner;
        // Releases are handled first, backwards so RemoveAt is safe. getMouseButton() returning 0
        // marks a keyboard key.
        for(int i = pressed.Count - 1; i >= 0; i--) {
          if(Input.GetKeyUp(pressed[i].keyCode)) {
            int button = pressed[i].getMouseButton();
            if(button != 0) {
              target.processInputEvent(InputEvent.MOUSE_RELEASED, button, mouseX, mouseY);
            } else {
              if(focusOwner != null) {
                focusOwner.processInputEvent(InputEvent.KEY_RELEASED, pressed[i]);
              }
            }
            typeDelay = TYPE_DELAY;
            pressed.RemoveAt(i);
          }
        }
        // Repeats: typeDelay halves on each repeat while above 30, so 480 → 240 → 120 → 60 → 30
        // and then stays at 30. Held mouse buttons on tick-delay targets take getTickDelay
        // instead.
        if(Input.anyKey && currentTime > inputTime + typeDelay) {
          inputTime = currentTime;
          for(int i = 0, count = pressed.Count; i < count; i++) {
            if(Input.GetKey(pressed[i].keyCode)) {
              int button = pressed[i].getMouseButton();
              if(button != 0) {
                if(target.usesTickDelay()) {
                  typeDelay = getTickDelay(target, mouseX, mouseY);
                } else if(typeDelay > 30) {
                  typeDelay /= 2;
                }
                target.processInputEvent(InputEvent.MOUSE_HELD_DOWN, button, mouseX, mouseY);
              } else if(focusOwner != null) {
                if(typeDelay > 30) {
                  typeDelay /= 2;
                }
                focusOwner.processInputEvent(InputEvent.KEY_HELD_DOWN, pressed[i]);
              }
            }
          }
        }
        // New presses are handled after repeats, so a key pressed this frame first repeats after
        // TYPE_DELAY or its tick delay.
        if(Input.anyKeyDown) {
          for(int i = 0; i < inputKeys.Count; i++) {
            if(Input.GetKeyDown(inputKeys[i].keyCode)) {
              pressed.Add(inputKeys[i]);
              inputTime = currentTime;
              typeDelay = TYPE_DELAY;
              int button = inputKeys[i].getMouseButton();
              if(button != 0) {
                target.processInputEvent(InputEvent.MOUSE_PRESSED, button, mouseX, mouseY);
                if(target.usesTickDelay()) {
                  typeDelay = getTickDelay(target, mouseX, mouseY);
                }
              } else {
                if(focusOwner != null) {
                  focusOwner.processInputEvent(InputEvent.KEY_PRESSED, inputKeys[i]);
                }
              }
            }
          }
        }
        // Reads the Input Manager axis named MouseWheel. A wheel step is reported as MOUSE_PRESSED
        // with WHEEL_UP or WHEEL_DOWN and no matching release.
        float delta = Input.GetAxis("MouseWheel");
        if(delta > 0) {
          target.processInputEvent(InputEvent.MOUSE_PRESSED, InputEvent.WHEEL_UP, mouseX, mouseY);
        } else if(delta < 0) {
          target.processInputEvent(InputEvent.MOUSE_PRESSED, InputEvent.WHEEL_DOWN, mouseX, mouseY);
        }
        // In Calibrate mode, the calibrator takes the gamepad. In Custom mode, the axes below
        // become InputEvents; other types get no gamepad handling here.
        if(gamepadType == GamepadType.Calibrate) {
          calibrator.processGamepadInput();
        } else if(gamepadType == GamepadType.Custom) {
          // A positive trigger axis sends TRIGGER_PRESSED once, then TRIGGER_HELD_DOWN at most
          // every STICK_DELAY. It also sends GAMEPAD_INPUT every frame with the axis in
          // hundredths, so 0.75 becomes 75. Both triggers share triggerTime.
          float axis = Gamepad.getAxis((int) GamepadAxis.TriggerL);
          if(axis > 0) {
            if(!leftTriggerPressed) {
              triggerTime = currentTime;
              leftTriggerPressed = true;
              target.processInputEvent(InputEvent.TRIGGER_PRESSED, InputEvent.LEFT_TRIGGER, mouseX, mouseY);
            } else if(currentTime > triggerTime + STICK_DELAY) {
              triggerTime = currentTime;
              target.processInputEvent(InputEvent.TRIGGER_HELD_DOWN, InputEvent.LEFT_TRIGGER, mouseX, mouseY);
            }
            target.processInputEvent(InputEvent.GAMEPAD_INPUT, InputEvent.LEFT_TRIGGER, (int) (axis * 100), 0);
          } else if(leftTriggerPressed) {
            leftTriggerPressed = false;
            target.processInputEvent(InputEvent.TRIGGER_RELEASED, InputEvent.LEFT_TRIGGER, mouseX, mouseY);
          }
          axis = Gamepad.getAxis((int) GamepadAxis.TriggerR);
          if(axis > 0) {
            if(!rightTriggerPressed) {
              triggerTime = currentTime;
              rightTriggerPressed = true;
              target.processInputEvent(InputEvent.TRIGGER_PRESSED, InputEvent.RIGHT_TRIGGER, mouseX, mouseY);
            } else if(currentTime > triggerTime + STICK_DELAY) {
              triggerTime = currentTime;
              target.processInputEvent(InputEvent.TRIGGER_HELD_DOWN, InputEvent.RIGHT_TRIGGER, mouseX, mouseY);
            }
            target.processInputEvent(InputEvent.GAMEPAD_INPUT, InputEvent.RIGHT_TRIGGER, (int) (axis * 100), 0);
          } else if(rightTriggerPressed) {
            rightTriggerPressed = false;
            target.processInputEvent(InputEvent.TRIGGER_RELEASED, InputEvent.RIGHT_TRIGGER, mouseX, mouseY);
          }
          // Negative X is left and positive is right. Releases are sent only once the axis returns
          // to exactly 0. Both d-pad axes share arrowTime for repeats at ARROW_DELAY.
          axis = Gamepad.getAxis((int) GamepadAxis.ArrowX);
          if(axis < 0) {
            if(!leftArrowPressed) {
              arrowTime = currentTime;
              leftArrowPressed = true;
              target.processInputEvent(InputEvent.ARROW_PRESSED, InputEvent.ARROW_LEFT, mouseX, mouseY);
            } else if(currentTime > arrowTime + ARROW_DELAY) {
              arrowTime = currentTime;
              target.processInputEvent(InputEvent.ARROW_HELD_DOWN, InputEvent.ARROW_LEFT, mouseX, mouseY);
            }
          } else if(axis > 0) {
            if(!rightArrowPressed) {
              arrowTime = currentTime;
              rightArrowPressed = true;
              target.processInputEvent(InputEvent.ARROW_PRESSED, InputEvent.ARROW_RIGHT, mouseX, mouseY);
            } else if(currentTime > arrowTime + ARROW_DELAY) {
              arrowTime = currentTime;
              target.processInputEvent(InputEvent.ARROW_HELD_DOWN, InputEvent.ARROW_RIGHT, mouseX, mouseY);
            }
          } else {
            if(leftArrowPressed) {
              leftArrowPressed = false;
              target.processInputEvent(InputEvent.ARROW_RELEASED, InputEvent.ARROW_LEFT, mouseX, mouseY);
            }
            if(rightArrowPressed) {
              rightArrowPressed = false;
              target.processInputEvent(InputEvent.ARROW_RELEASED, InputEvent.ARROW_RIGHT, mouseX, mouseY);
            }
          }
          // Negative Y counts as up and positive as down.
          axis = Gamepad.getAxis((int) GamepadAxis.ArrowY);
          if(axis < 0) {
            if(!upArrowPressed) {
              arrowTime = currentTime;
              upArrowPressed = true;
              target.processInputEvent(InputEvent.ARROW_PRESSED, InputEvent.ARROW_UP, mouseX, mouseY);
            } else if(currentTime > arrowTime + ARROW_DELAY) {
              arrowTime = currentTime;
              target.processInputEvent(InputEvent.ARROW_HELD_DOWN, InputEvent.ARROW_UP, mouseX, mouseY);
            }
          } else if(axis > 0) {
            if(!downArrowPressed) {
              arrowTime = currentTime;
              downArrowPressed = true;
              target.processInputEvent(InputEvent.ARROW_PRESSED, InputEvent.ARROW_DOWN, mouseX, mouseY);
            } else if(currentTime > arrowTime + ARROW_DELAY) {
              arrowTime = currentTime;
              target.processInputEvent(InputEvent.ARROW_HELD_DOWN, InputEvent.ARROW_DOWN, mouseX, mouseY);
            }
          } else {
            if(upArrowPressed) {
              upArrowPressed = false;
              target.processInputEvent(InputEvent.ARROW_RELEASED, InputEvent.ARROW_UP, mouseX, mouseY);
            }
            if(downArrowPressed) {
              downArrowPressed = false;
              target.processInputEvent(InputEvent.ARROW_RELEASED, InputEvent.ARROW_DOWN, mouseX, mouseY);
            }
          }
          // Stick positions are reported in hundredths at most every STICK_DELAY. Both sticks
          // share stickTime, so a frame that reports the left stick holds off the right one.
          float axisX = Gamepad.getAxis((int) GamepadAxis.LeftStickX);
          float axisY = Gamepad.getAxis((int) GamepadAxis.LeftStickY);
          if(axisX != 0 || axisY != 0) {
            if(currentTime > stickTime + STICK_DELAY) {
              stickTime = currentTime;
              target.processInputEvent(InputEvent.GAMEPAD_INPUT, InputEvent.LEFT_STICK, (int) (axisX * 100), (int) (axisY * 100));
            }
          }
          axisX = Gamepad.getAxis((int) GamepadAxis.RightStickX);
          axisY = Gamepad.getAxis((int) GamepadAxis.RightStickY);
          if(axisX != 0 || axisY != 0) {
            if(currentTime > stickTime + STICK_DELAY) {
              stickTime = currentTime;
              target.processInputEvent(InputEvent.GAMEPAD_INPUT, InputEvent.RIGHT_STICK, (int) (axisX * 100), (int) (axisY * 100));
            }
          }
        }
      }
      if(focusOwner != null) {
        // Only the last character typed this frame is delivered; earlier ones in the same frame
        // are dropped.
        String input = Input.inputString;
        if(input != null && input.Length > 0) {
          focusOwner.processInputEvent(InputEvent.TEXT_TYPED, input[input.Length - 1].ToString());
        }
      }
      // Same ring-of-siblings pre-order walk as ToString. Invisible nodes are neither updated nor
      // descended into, and running mutators are advanced before the node's own update().
      if(root != null) {
        List<AnimObject> stack = new List<AnimObject>();
        AnimObject current = root;
        AnimObject last = current;
        while(current != null) {
          if(current.isVisible()) {
            for(int i = 0; i < current.getMutatorCount(); i++) {
              Mutator mutator = current.getMutator(i);
              if(mutator != null && mutator.isRunning()) {
                mutator.update(currentTime);
              }
            }
            current.update();
          }
          if(current.getNext() != last) {
            if(current.getChild() != null && current.isVisible()) {
              stack.Insert(0, current.getNext());
              stack.Insert(0, last);
              current = current.getChild();
              last = current;
            } else {
              current = current.getNext();
            }
          } else if(current.getChild() != null && current.isVisible()) {
            current = current.getChild();
            last = current;
          } else {
            if(stack.Count <= 0) {
              break;
            } else {
              last = stack[0];
              stack.RemoveAt(0);
              current = stack[0];
              stack.RemoveAt(0);
            }
          }
        }
      }
      // At most one socket event is handled per frame. Events without a source or listener are
      // discarded.
      if(eventQueue != null) {
        SocketEvent evt = eventQueue.dequeue();
        if(evt != null && evt.getSource() != null) {
          SocketListener listener = evt.getSource().getListener();
          if(listener != null) {
            listener.handleSocketEvent(evt);
          }
        }
      }
    }

    /// <summary>
    /// Raycasts from the mouse and returns the first node, in pre-order, whose GameObject owns the
    /// hit collider. On the scaled path, it uses the scaled position and renderCamera. Children of
    /// invisible nodes are not searched, and null is returned when nothing matches or root is null.
    /// </summary>
    private AnimObject getMouseOverAnimObject() {
      Camera camera;
      Vector3 position;
      RaycastHit hit;
      camera = mainCamera;
      position = Input.mousePosition;
      if(Screen.width < defaultWidth || Screen.height < defaultHeight || Screen.height > maximumHeight) {
        int x = (int) (position.x * (((float) AnimObject.screenWidth) / Screen.width));
        int y = (int) (position.y * (((float) AnimObject.screenHeight) / Screen.height));
        position = new Vector3(x, y, position.z);
        camera = renderCamera;
      }
      if(Physics.Raycast(camera.ScreenPointToRay(position), out hit) && root != null && hit.collider != null) {
        GameObject go = hit.collider.transform.gameObject;
        if(go != null) {
          List<AnimObject> stack = new List<AnimObject>();
          AnimObject current = root;
          AnimObject last = current;
          while(current != null) {
            if(current.getGameObject() == go) {
              return current;
            }
            if(current.getNext() != last) {
              if(current.getChild() != null && current.isVisible()) {
                stack.Insert(0, current.getNext());
                stack.Insert(0, last);
                current = current.getChild();
                last = current;
              } else {
                current = current.getNext();
              }
            } else if(current.getChild() != null && current.isVisible()) {
              current = current.getChild();
              last = current;
            } else {
              if(stack.Count <= 0) {
                break;
              } else {
                last = stack[0];
                stack.RemoveAt(0);
                current = stack[0];
                stack.RemoveAt(0);
              }
            }
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Measures the offset of (mx, my) from (width/2, height/2). With the defaults, offsets within
    /// 32 on both axes give 480 / 4 = 120 ms. Otherwise the distance is capped at maxTickRadius,
    /// and the delay falls linearly from mouseTickDelay down to a quarter of it. A distance of 200
    /// gives 480 − 200 = 280; 480 or more gives 0, raised to 120.
    /// </summary>
    private int getTickDelay(AnimObject anim, int mx, int my) {
      int dx = Math.Abs(mx - anim.getWidth() / 2);
      int dy = Math.Abs(my - anim.getHeight() / 2);
      if(dx <= minTickRadius && dy <= minTickRadius) {
        return mouseTickDelay / 4;
      }
      int t = (int) System.Math.Sqrt(dx * dx + dy * dy);
      t = t > maxTickRadius ? maxTickRadius : t;
      double m = ((double) mouseTickDelay) / maxTickRadius;
      int d = (int) (mouseTickDelay - (m * t));
      if(d < mouseTickDelay / 4) {
        return mouseTickDelay / 4;
      }
      return d;
    }

  }

}
