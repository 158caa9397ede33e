using System.Collections.Generic;
using System.IO;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using UnityEngine;
using Xunit;

namespace Jaldalin.Tests {

  public class GfxTests : AnimListener, InputListener, TimerListener {
    /// <summary>
    /// Anim and timer events are kept only by id; input events are kept whole so their text, source
    /// and stick forces can be checked.
    /// </summary>
    private readonly List<int> animEvents = new List<int>();
    private readonly List<InputEvent> inputEvents = new List<InputEvent>();
    private readonly List<int> timerEvents = new List<int>();

    public void handleAnimEvent(AnimEvent e) {
      animEvents.Add(e.getID());
    }

    public void handleInputEvent(InputEvent e) {
      inputEvents.Add(e);
    }

    public void handleTimerEvent(TimerEvent e) {
      timerEvents.Add(e.getID());
    }

    [Fact]
    public void MutatorMovesItsAnimToTheEndPositionOverFrames() {
      LayerAnim root = Stage.root();
      LayerAnim box = new LayerAnim("Box", 0, 0, 10, 10);
      root.addChild(box);
      box.addAnimListener(this);
      Mutator mover = new Mutator(box);
      mover.addMutation(new Mutation(100, new Position(0, 0), new Position(50, -20)));
      mover.start();
      // At 20 ms a frame, three frames are 60 ms of the 100, so x = 50 * 0.6 = 30 and y = -20 *
      // 0.6 = -12.
      Stage.frames(3);
      Assert.Equal(30, box.getX());
      Assert.Equal(-12, box.getY());
      // Six frames make 120 ms, past the end. The box sits on the end position, the mutator has
      // stopped, and only the start and end events were sent.
      Stage.frames(3);
      Assert.Equal(50, box.getX());
      Assert.Equal(-20, box.getY());
      Assert.False(mover.isRunning());
      Assert.Equal(new List<int> { AnimEvent.ANIM_STARTED, AnimEvent.ANIM_ENDED }, animEvents);
    }

    [Fact]
    public void TimerTicksThenStopsThroughSequencerFrames() {
      Stage.root();
      Timer timer = new Timer(this, 100, 2);
      Stage.get().addTimer(timer);
      // Five frames are 100 ms: the timer has started and ticked once. By 200 ms it has stopped,
      // and ten more frames add no event.
      Stage.frames(5);
      Assert.Equal(new List<int> { TimerEvent.TIMER_STARTED, TimerEvent.TIMER_TICKED }, timerEvents);
      Stage.frames(5);
      Assert.Equal(new List<int> { TimerEvent.TIMER_STARTED, TimerEvent.TIMER_TICKED, TimerEvent.TIMER_STOPPED }, timerEvents);
      Stage.frames(10);
      Assert.Equal(3, timerEvents.Count);
    }

    [Fact]
    public void MouseClickOnAButtonFiresItsAction() {
      LayerAnim root = Stage.root();
      ButtonAnim button = new ButtonAnim("OkButton", "jaldalin/images/interface/defaultButton", 0, 0, 0, AnimObject.Align.Center);
      button.setAction("ok");
      button.setEnabled(true);
      button.addInputListener(this);
      root.addChild(button);
      // The pointer on the button's centre, the screen's middle (origin bottom left).
      Input.setMouse(960f, 540f);
      // Press and release fall in separate frames. The press frame must find the button under the
      // pointer, and the action event is looked for only after the release frame.
      Input.press(KeyCode.Mouse0);
      Stage.frames(1);
      Assert.Same(button, Stage.get().getMouseOver());
      Input.release(KeyCode.Mouse0);
      Stage.frames(1);
      InputEvent action = inputEvents.Find(e => e.getID() == InputEvent.ACTION_EVENT);
      Assert.NotNull(action);
      Assert.Equal("ok", action.getText());
      Assert.Same(button, action.getSource());
    }

    [Fact]
    public void OneSpaceTapTogglesTheFocusedCheckBoxOnce() {
      LayerAnim root = Stage.root();
      CheckBoxAnim box = new CheckBoxAnim("Box", "jaldalin/images/interface/defaultButton", 0, 0, 0, AnimObject.Align.Center);
      box.setEnabled(true);
      root.addChild(box);
      Stage.get().requestFocus(box);
      // The tap spans two frames, yet the box must end checked, so it is toggled once and not once
      // per frame.
      Input.press(KeyCode.Space);
      Stage.frames(1);
      Input.release(KeyCode.Space);
      Stage.frames(1);
      Assert.True(box.isChecked());
    }

    [Fact]
    public void EllipticMoveBendsOffTheLineAndEndsOnTarget() {
      LayerAnim root = Stage.root();
      LayerAnim box = new LayerAnim("Box", 0, 0, 10, 10);
      root.addChild(box);
      Mutator mover = new Mutator(box);
      // A jump up and to the right turns clockwise: it leaves upward and arrives level.
      mover.addMutation(new Mutation(100, new Position(0, 0), new Position(40, -20), Mutation.Movement.Elliptic));
      mover.start();
      // After 40 ms the straight line would be at (16, -8).
      Stage.frames(2);
      Assert.True(box.getX() < 16 && box.getY() < -8, "left of and above the straight line: " + box.getX() + "," + box.getY());
      Stage.frames(4);
      Assert.Equal(new Position(40, -20), box.getPosition());
    }

    [Fact]
    public void CalibratedStickReachesTheFocusOwnerAsGamepadInput() {
      // The directory ends with a slash because BASE_PATH is joined to file names by plain
      // concatenation, as dir + "gamepad.xml" below does.
      string dir = Path.Combine(Path.GetTempPath(), "jaldalin-tests-pad-" + System.Environment.ProcessId) + "/";
      Directory.CreateDirectory(dir);
      // The file as the Calibrator writes it: 24 inputs; the left stick's north and south on
      // Axis2 (north seen at -1), button A on joystick button 0.
      string xml = "<gamepad type=\"Custom\">";
      for (int i = 0; i < 24; i++) {
        string axis = (i == 8 || i == 10) ? " axis=\"Axis2\" inv=\"False\"" : "";
        // Every input but A gets key 0; a key is written as the KeyCode's integer value.
        int key = i == Gamepad.A ? (int) KeyCode.Joystick1Button0 : 0;
        xml += "<input" + axis + " key=\"" + key + "\"/>";
      }
      File.WriteAllText(dir + "gamepad.xml", xml + "</gamepad>");
      string basePath = FileManager.BASE_PATH;
      FileManager.BASE_PATH = dir;
      try {
        Gamepad.initialize();
        Assert.Equal(KeyCode.Joystick1Button0, Gamepad.getKeyCode(Gamepad.A));
        LayerAnim root = Stage.root();
        LayerAnim box = new LayerAnim("Box", 0, 0, 10, 10);
        root.addChild(box);
        box.setFocusable(true);
        box.addInputListener(this);
        Stage.get().requestFocus(box);
        Stage.get().setGamepadType(GamepadType.Custom);
        Input.setAxis("Axis2", -1f);
        // Axis2 is held at -1 for ten frames. The event must name the left stick with force 0
        // across and -100 up and down, the full -1 scaled to 100.
        Stage.frames(10);
        InputEvent stick = inputEvents.Find(e => e.getID() == InputEvent.GAMEPAD_INPUT);
        Assert.NotNull(stick);
        Assert.Equal(InputEvent.LEFT_STICK, stick.getButton());
        Assert.Equal(0, stick.getStickForceX());
        Assert.Equal(-100, stick.getStickForceY());
      } finally {
        // Restores the pad type, the base path and the gamepad settings read from it, even when an
        // assertion failed, so later tests see the defaults.
        Stage.get().setGamepadType(GamepadType.Undefined);
        FileManager.BASE_PATH = basePath;
        Gamepad.initialize();
      }
    }

    [Fact]
    public void MultiRectAnimSpansAllItsRectsAndKeepsOneImageEach() {
      LayerAnim root = Stage.root();
      List<AnimRect> rects = new List<AnimRect>();
      // Two rows of two 60 px cells, given by their top-left corners with y growing upward.
      for (int i = 0; i < 4; i++) {
        // i % 2 picks the column (x 0 or 60) and i / 2 the row (y 60 or 0), so the four cells span
        // 120 by 120.
        rects.Add(new AnimRect((i % 2) * 60, 60 - (i / 2) * 60, 60, 60));
      }
      MultiRectAnim icons = new MultiRectAnim("Icons", "jaldalin/images/interface/defaultButton", 0, 0, rects, 1, 4);
      root.addChild(icons);
      Assert.Equal(120, icons.getWidth());
      Assert.Equal(120, icons.getHeight());
      icons.setImageIndexes(new int[] { 3, 2, 1, 0 }, true);
      // Index 9 leaves rect 1 at the 2 set above, as the assertion expects.
      icons.setImageIndex(1, 9, true);
      Assert.Equal(2, icons.getImageIndex(1));
      Assert.Equal(0, icons.getImageIndex(3));
    }
  }
}
