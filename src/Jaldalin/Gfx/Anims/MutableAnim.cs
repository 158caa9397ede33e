namespace Jaldalin.Gfx.Anims {

/// <summary>
/// An image that changes itself: it fades through its own blender Mutator and spins by itself in
/// update. A trigger names the effect whose end finishes the whole animation: the spin stops
/// and the listeners get AnimEvent.TRIGGERED.
/// </summary>
public class MutableAnim : ImageAnim
{
  public enum Trigger {
    None, Blender
  }

  public MutableAnim (string name, string file, int x, int y, Align align = Align.Center)
    : this(name, file, x, y, 1, 1, align) {}

  public MutableAnim (string name, string file, int x, int y,
                      int hrzImages, int vrtImages, Align align = Align.Center)
    : base(name, file, x, y, hrzImages, vrtImages, align)
  {
    blender = new Mutator(this);
    trigger = Trigger.None;
  }

  public Mutator getBlender ()
  {
    return blender;
  }

  /// <summary>
  /// Fades from one opacity to another over time ms; loops as in Mutator.start(int).
  /// </summary>
  public void bloom (int time, float from, float to, int loops)
  {
    blender.stop();
    blender.clearMutations();
    blender.addMutation(new Mutation(time, from, to));
    blender.start(loops);
  }

  /// <summary>
  /// Turns from one angle to another (degrees, clockwise) over time ms, starting now.
  /// </summary>
  public void spin (int time, int fromAngle, int toAngle)
  {
    spinStart = Sequencer.getCurrentTime();
    spinTime = time;
    this.fromAngle = fromAngle;
    this.toAngle = toAngle;
    setAngle(fromAngle);
  }

  /// <summary>
  /// The animation finishes when the trigger's effect has ended count times.
  /// </summary>
  public void setTrigger (Trigger trigger, int count)
  {
    this.trigger = trigger;
    triggerCount = count;
  }

  public override void update ()
  {
    if (spinTime > 0) {
      long elapsed = Sequencer.getCurrentTime() - spinStart;
      if (elapsed >= spinTime) {
        setAngle(toAngle);
        spinTime = 0;
      } else {
        setAngle(fromAngle + (int) ((toAngle - fromAngle) * elapsed / spinTime));
      }
    }
    // The blender's end is seen as the change from running to stopped between two frames.
    if (trigger == Trigger.Blender && blenderRunning && !blender.isRunning()) {
      triggerCount--;
      if (triggerCount <= 0) {
        trigger = Trigger.None;
        spinTime = 0;
        processAnimEvent(AnimEvent.TRIGGERED, blender);
      }
    }
    blenderRunning = blender.isRunning();
  }

  protected Mutator blender;
  Trigger trigger;
  int triggerCount;
  bool blenderRunning;
  long spinStart;
  int spinTime;
  int fromAngle, toAngle;
}
}
