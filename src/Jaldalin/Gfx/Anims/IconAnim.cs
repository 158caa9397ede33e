/*
 * Makes an image behave as a button. It listens to its own input, marks itself clickable, and
 * raises an action event with its stored action string. That happens only when a left press and
 * its release both fall inside its bounds while it is enabled. A press shrinks it to 95% scale,
 * and a release or mouse exit restores full size.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims {

public class IconAnim : ImageAnim, InputListener
{
  public IconAnim (string name, string file, int x, int y, AnimObject.Align align)
    : this(name, file, x, y, 1, 1, align) {}

  public IconAnim (string name, string file, int x, int y,
                   int hrzImages, int vrtImages, AnimObject.Align align)
    : base(name, file, x, y, hrzImages, vrtImages, align)
  {
    addInputListener(this);
    setClickable(true);
  }

  public string getAction ()
  {
    return this.action;
  }

  public void setAction (string action)
  {
    this.action = action;
  }

  public void handleInputEvent (InputEvent e)
  {
    switch (e.getID ()) {
    case InputEvent.MOUSE_PRESSED:
      if (e.getButton () == InputEvent.LEFT_BUTTON && bounds.isInside (e.getX (), e.getY ())) {
        mousePressed = true;
        setScale (0.95f);
      }
      break;

    case InputEvent.MOUSE_RELEASED:
      if (e.getButton () == InputEvent.LEFT_BUTTON) {
        // A release fires only when the press also began inside this icon. The pressed state is
        // cleared on every left release, even one outside the bounds.
        if (mousePressed && isEnabled () && bounds.isInside (e.getX (), e.getY ())) {
          processInputEvent (InputEvent.ACTION_EVENT, action);
        }
        mousePressed = false;
        setScale (1f);
      }
      break;

    case InputEvent.MOUSE_EXITED:
      mousePressed = false;
      setScale (1f);
      break;
    }
  }

  string action;
}
}
