/*
 * Shows a window with wrapped text at the top and one button at the bottom. The window height
 * comes from the font's line height and the requested line count, and it is computed before the
 * base window is built. The dialog listens to its own button and re-raises that button's action
 * events as its own, passing on the event's text. Making it visible gives the button focus.
 * Enabling and tint changes reach both children, and the text is greyed out while the dialog is
 * disabled.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims {

public class DialogAnim : WindowAnim, InputListener
{
  public static int HRZ_MARGIN = 36;
  public static int TOP_MARGIN = 12;
  public static int BUTTON_MARGIN = 14;
  public static int BUTTON_HEIGHT = 40;
  public static float LINE_SPACING = 0.9f;

  public DialogAnim (string name, string file, int w, int lines, AnimObject.Align align)
    : this(name, file, w, lines, null, 26, align) {}

  public DialogAnim (string name, string file, int w, int lines, Font font = null,
                     int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center)
    : base(name, file ?? DEFAULT_WINDOW, 0, 0, w, getHeight(font, fontSize, lines), align)
  {
    // Text wraps inside the width minus a margin on each side, so w = 400 gives a wrap width of
    // 328.
    this.wrapWidth = w - 2 * HRZ_MARGIN;

    textAnim = new TextAnim(
      "TextAnim", 0, TOP_MARGIN, null, font, fontSize, AnimObject.Align.Top);
    textAnim.setLineSpacing(LINE_SPACING);
    // The colour is kept so that setEnabled and setTintColor can put it back once the dialog is
    // enabled again.
    tintColor = AnimObject.ENABLED_TEXT_COLOR;
    addChild(textAnim);

    buttonAnim = new ButtonAnim(
      "ButtonAnim", null, 0, BUTTON_MARGIN, 240, font, 26, AnimObject.Align.Bottom);
    buttonAnim.addInputListener(this);
    buttonAnim.setText("Okay");
    addChild(buttonAnim);
  }

  static int getHeight (Font font, int fontSize, int lines)
  {
    int lineHeight = TextAnim.getLineHeight(font ?? DEFAULT_SANS_FONT, fontSize);
    // The height is two top margins, the button margin, the button height and one full line, plus
    // a spaced line for each extra line. With a line height of 30 and 3 lines: 24 + 14 + 40 + 30 +
    // 2 × 27 = 162.
    return 2 * TOP_MARGIN + BUTTON_MARGIN + BUTTON_HEIGHT +
      lineHeight + (lines- 1) * (int) (lineHeight * LINE_SPACING);
  }

  public string getAction ()
  {
    return buttonAnim.getAction();
  }

  public string getText ()
  {
    return textAnim.getText();
  }

  public string getButtonText ()
  {
    return buttonAnim.getText();
  }

  public void setAction (string action)
  {
    buttonAnim.setAction(action);
  }

  public override void setVisible (bool visible)
  {
    base.setVisible(visible);

    if (visible) {
      gfx.requestFocus(buttonAnim);
    }
  }

  public override void setEnabled (bool enabled)
  {
    base.setEnabled(enabled);

    buttonAnim.setEnabled(enabled);
    textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
  }

  public override void setTintColor (Color tintColor)
  {
    this.tintColor = tintColor;
    textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
  }

  public void setText (string text)
  {
    textAnim.setText(text, wrapWidth);
  }

  public void setButtonText (string text)
  {
    buttonAnim.setText(text);
  }

  public override void handleInputEvent (InputEvent e)
  {
    // Only action events from our own button are forwarded, and other events are dropped.
    if (e.getSource() == buttonAnim) {
      if (e.getID() == InputEvent.ACTION_EVENT) {
        processInputEvent(InputEvent.ACTION_EVENT, e.getText());
      }
    }
  }

  public static DialogAnim defaultDialog = null;

  // internal bits
  int wrapWidth;
  TextAnim textAnim;
  ButtonAnim buttonAnim;
  Color tintColor;
}
}
