using System.Collections.Generic;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;
using Xunit;

namespace Jaldalin.Tests {

  public class GfxTests : AnimListener, InputListener, TimerListener {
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
      Stage.frames(3);
      Assert.Equal(30, box.getX());
      Assert.Equal(-12, box.getY());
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
  }
}
