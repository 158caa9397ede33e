using System;
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
  /// <summary>
  /// The TextAreaAnim widget is used to display multiple lines of text, with <c>\n</c> linefeed characters
  /// indicating text breaks within the text area. If <c>\r</c> carriage return characters appear anywhere in
  /// the text, they will be stripped out before the text is displayed. <c>\n</c> characters will only have
  /// an effect within the text area if the text needs to be vertically scrolled and will cause one additional
  /// empty line of text to appear. <c>\r</c> characters will have no effect on the text area. All other
  /// non-printable characters will be rendered in the text area as white spaces using the text area font.
  /// If any single line of text is too long to be displayed within the width of the text area, it will be
  /// <i>wrapped</i> onto the next line at the nearest white space break, without regard to <c>\n</c>
  /// characters.
  /// <para>
  /// When there are more lines of text to display than can fit within the text area, a ScrollBarAnim widget
  /// will be made <i>visible</i> along the right edge of the text area, above the optional frame and or
  /// backdrop, which can be used to scroll vertically through the rest of the text. The ScrollBarAnim may
  /// be manipulated by the user through its optional customized UI controls, or through the keyboard -
  /// the UpArrow, PageUp, DownArrow, PageDown, Home and End keys, when the widget has the current focus
  /// through explicit keyboard navigation. (To navigate focus in the UI using only the keyboard, use the
  /// Tab and Shift-Tab keys to forward and backard cycle, and the arrow keys to navigate in all four
  /// directions.)
  /// </para>
  /// </summary>
  public class TextAreaAnim : WindowAnim, InputListener
  {
    // Layout variables.
    public static int TOP_MARGIN       = 12;
    public static int LEFT_MARGIN      = 18;
    public static int RIGHT_MARGIN     = 12;
    public static int BOTTOM_MARGIN    = 12;
    public static int BAR_MARGIN       = 8;
    public static int BAR_WIDTH        = 40;
    public static float LINE_SPACING   = 0.9f;

    /// <summary>
    /// The string of text lines to display.
    /// </summary>
    private string text;

    /// <summary>
    /// The default font for the text.
    /// </summary>
    private Font font;

    /// <summary>
    /// The font size for the text.
    /// </summary>
    private int fontSize;

    private int wrapWidth;

    /// <summary>
    /// The tint color for the text lines.
    /// </summary>
    private Color tintColor;

    /// <summary>
    /// The individual line widgets for display.
    /// </summary>
    private TextAnim[] lines;

    /// <summary>
    /// The scrollbar when enabled.
    /// </summary>
    private ScrollBarAnim scrollBar;

    /// <summary>
    /// Constructs the TextAreaAnim component.
    /// The file argument is the name of the data file holding the text area frame and backdrop images. If
    /// null is passed, a default <c>TextArea.xml</c> data file will be used. If specified, the image files
    /// must exist in the same directory.
    /// <para>
    /// The point (<c>x</c>, <c>y</c>) coordinates and <c>w</c> and <c>h</c> dimensions are relative to the
    /// origin of the parent container, and specify where in the parent the widget's <i>local</i> origin
    /// and dimensions should in accordance to the specified alignment.
    /// </para>
    /// <para>
    /// Note that the height of the text area is absolute and is generally calulated according to the
    /// preferred height of a single line of text for the specified font and optional font size. The
    /// height can not be changed by the layout process.
    /// </para>
    /// </summary>
    /// <param name="name">The named string identifier.</param>
    /// <param name="file">The data file name or null for the default.</param>
    /// <param name="x">The x position relative to the origin of the parent container.</param>
    /// <param name="y">The y position relative to the origin of the parent container.</param>
    /// <param name="w">The widget width using the effective gui units.</param>
    /// <param name="lines">The line count.</param>
    /// <param name="align">The alignment relative to (x, y).</param>
    public TextAreaAnim(string name, string file, int x, int y, int w, int lines,
      AnimObject.Align align)
      : this(name, file, x, y, w, lines, null, 26, align)
    {
    } // TextAreaAnim

    /// <summary>
    /// Constructs the TextAreaAnim component using the given font and font size.
    /// The file argument is the name of the data file holding the text area frame and backdrop images. If
    /// null is passed, a default <c>TextArea.xml</c> data file will be used. If specified, the image files
    /// must exist in the same directory.
    /// <para>
    /// The point (<c>x</c>, <c>y</c>) coordinates and <c>w</c> and <c>h</c> dimensions are relative to the
    /// origin of the parent container, and specify where in the parent the widget's <i>local</i> origin
    /// and dimensions should in accordance to the specified alignment.
    /// </para>
    /// <para>
    /// Note that the height of the text area is absolute and is generally calulated according to the
    /// preferred height of a single line of text for the specified font and optional font size. The
    /// height can not be changed by the layout process.
    /// </para>
    /// </summary>
    /// <param name="name">The named string identifier.</param>
    /// <param name="file">The data file name or null for the default.</param>
    /// <param name="x">The x position relative to the origin of the parent container.</param>
    /// <param name="y">The y position relative to the origin of the parent container.</param>
    /// <param name="w">The widget width using the effective gui units.</param>
    /// <param name="lines">The line count.</param>
    /// <param name="align">The alignment relative to (x, y).</param>
    public TextAreaAnim(string name, string file, int x, int y, int w, int lines, Font font = null,
      int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center)
      : base(name, file != null ? file : AnimObject.DEFAULT_TEXT_AREA,
        x, y, w, getHeight(font, fontSize, lines), align)
    {
      this.font = font != null ? font : DEFAULT_SANS_FONT;
      this.fontSize = fontSize;
      // Width left for wrapped text once both margins and the scroll bar column are reserved, so
      // text never runs under the bar even when the bar is hidden. With w = 300 this gives 300 -
      // (18 + 8 + 40 + 12) = 222.
      wrapWidth = w - (LEFT_MARGIN + BAR_MARGIN + BAR_WIDTH + RIGHT_MARGIN);
      tintColor = ENABLED_TEXT_COLOR;
      // The scroll bar spans the inner height between the top and bottom margins and is anchored
      // to the top right, RIGHT_MARGIN in from the edge. It is built once here and reused for
      // every setText call.
      scrollBar = new ScrollBarAnim("ScrollBar", null, RIGHT_MARGIN, TOP_MARGIN,
        this.bounds.h - (TOP_MARGIN + BOTTOM_MARGIN), ScrollBarAnim.Axis.Vertical, Align.TopRight);
      scrollBar.addInputListener(this);
      // The view range equals the requested line count, so the bar is only shown when the wrapped
      // text has more lines than this.
      scrollBar.setViewRange(lines);
      scrollBar.setVisible(false);
      addChild(scrollBar);
      addInputListener(this);
      setFocusable(true);
    } // TextAreaAnim

    /// <summary>
    /// Return the height for the text area.
    /// </summary>
    /// <param name="font">The font to determine the height.</param>
    /// <param name="fontSize">The font size to determine the height.</param>
    /// <param name="lines">The line count.</param>
    /// <returns>The height is pixels.</returns>
    private static int getHeight(Font font, int fontSize, int lines)
    {
      // Same fallback font as the constructor, because this runs before the font field is set.
      int h = TextAnim.getLineHeight(font != null ? font : DEFAULT_SANS_FONT, fontSize);
      // The first line takes its full height and every later line adds only the spaced height.
      // With h = 30 and 4 lines: 12 + 12 + 30 + 3 * 27 = 135.
      return TOP_MARGIN + BOTTOM_MARGIN + h + (lines - 1) * (int) (h * LINE_SPACING);
    } // getHeight

    /// <summary>
    /// Returns the text.
    /// </summary>
    /// <returns>The text, or null if none.</returns>
    public string getText()
    {
      return text;
    } // getText

    /// <summary>
    /// Returns true if the scrollbar is visible.
    /// </summary>
    /// <returns>True if visible.</returns>
    public bool isScrollBarVisible()
    {
      return scrollBar.isVisible();
    } // isScrollBarVisible

    /// <summary>
    /// Sets whether the animation is enabled or disabled.
    /// A disabled animation is not be rendered in the scene, but is still alive in the animation system.
    /// Thus your application can optionally remain in control of its state without destroying it.
    /// </summary>
    /// <param name='enabled'>True if the animation is to be enabled, false otherwise.</param>
    public override void setEnabled(bool enabled)
    {
      base.setEnabled(enabled);
      scrollBar.setEnabled(enabled);
    } // setEnabled

    /// <summary>
    /// Sets the tint color alpha <i>target</i> for the animation. This is sometimes used for fade effects.
    /// The component will internally interpolate the color alpha over time to reach the designated value.
    /// </summary>
    /// <param name='opacity'>The opacity fraction in the range [0-1].</param>
    public override void setOpacity(float opacity)
    {
      base.setOpacity(opacity);

      // Line widgets exist only after text has been set, and setOpacity may run before the
      // constructor has finished assigning fields.
      if (lines != null)
      {
        for (int i = 0; i < lines.Length; i++)
        {
          lines[i].setOpacity(opacity);
        }
      }
      if (scrollBar != null)
      {
        scrollBar.setOpacity(opacity);
      }
    } // setOpacity

    /// <summary>
    /// Sets the text using the current setting for wrap width and tint color.
    /// </summary>
    /// <param name='text'>The text. Use <c>\n</c> nextline to force a text break creating an empty line of text.</param>
    public void setText(string text)
    {
      this.text = text;
      if (lines != null)
      {
        // This walk relies on the line widgets being the siblings chained ahead of the scroll bar,
        // so it stops at the scroll bar and destroys everything before it. Children added by other
        // means would be destroyed as well.
        AnimObject line = lines[0], nextLine = null;
        while (line != scrollBar)
        {
          nextLine = line.getNext();
          line.destroy();
          line = nextLine;
        }
        lines = null;
        // The scroll bar becomes the only child again by making its sibling links point back to
        // itself.
        scrollBar.setNext(scrollBar);
        scrollBar.setPrev(scrollBar);
        scrollBar.setVisible(false);
      }
      if (text != null)
      {
        // A null wrapped result leaves the area with no lines at all. An empty string still yields
        // one line after the split.
        string wrapped = TextAnim.getWrappedText(text, font, fontSize, wrapWidth);
        if (wrapped != null)
        {
          string[] items = wrapped.Split('\n');
          if (items != null)
          {
            lines = new TextAnim[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
              lines[i] = new TextAnim("TextAnim", LEFT_MARGIN, 0, items[i],
                font, fontSize, Align.TopLeft);
              lines[i].setTintColor(tintColor);
              // Line opacity follows the alpha of the stored tint color, not the widget's own
              // opacity.
              lines[i].setOpacity(tintColor.a);
              addChild(lines[i]);
            }
            // The line count is set before the first line is reassigned, so the previous scroll
            // position is clamped to the new text length.
            if (lines.Length > scrollBar.getViewRange())
            {
              scrollBar.setVisible(true);
              scrollBar.setLineCount(lines.Length);
              // Reapplying the current first line forces the range check against the new line
              // count.
              scrollBar.setFirstLine(scrollBar.getFirstLine()); // enforce bound check
            }
            updateLines();
          }
        }
      }
    } // setText

    /// <summary>
    /// Sets the color to <i>target</i> for the animation. This is sometimes used for fade effects. The
    /// component will internally interpolate the color over time to reach the designated value.
    /// </summary>
    /// <param name='tintColor'>The tint color.</param>
    public override void setTintColor(Color tintColor)
    {
      this.tintColor = tintColor;

      if (lines != null)
      {
        for (int i = 0; i < lines.Length; i++)
        {
          lines[i].setTintColor(tintColor);
        }
      }
    } // setTintColor

    private void updateLines()
    {
      if (lines != null)
      {
        // This is the spacing between the tops of consecutive lines and must match the spacing
        // used in getHeight, or the last line will not fit in the area.
        int h = (int) (TextAnim.getLineHeight(font, fontSize) * LINE_SPACING);
        if (scrollBar.isVisible())
        {
          // Lines outside the first..last window are hidden rather than moved. The visible ones
          // are placed from the top margin downward, starting at the first visible line.
          int first = scrollBar.getFirstLine(), last = scrollBar.getLastLine();
          for (int i = 0; i < first && i < lines.Length; i++)
          {
            lines[i].setVisible(false);
          }
          for (int i = first; i <= last && i < lines.Length; i++)
          {
            int dy = i > first ? (i - first) * h : 0;
            lines[i].setY(TOP_MARGIN + dy);
            lines[i].setVisible(true);
          }
          for (int i = last + 1; i < lines.Length; i++)
          {
            lines[i].setVisible(false);
          }
        }
        else
        {
          // When every line fits, the scroll position is reset so that later text starts
          // unscrolled.
          scrollBar.setFirstLine(0);
          for (int i = 0; i < lines.Length; i++)
          {
            int dy = i > 0 ? i * h : 0;
            lines[i].setY(TOP_MARGIN + dy);
            lines[i].setVisible(true);
          }
        }
      }
    } // updateLines

    /// <summary>
    /// Handle input events for the text area, including events from the scrollbar.
    /// </summary>
    /// <param name='e'>The event.</param>
    public override void handleInputEvent(InputEvent e)
    {
      switch (e.getID())
      {
        // Mouse button up events are handled here together with key up, and the key code is read
        // from the event either way.
        case InputEvent.KEY_HELD_DOWN:
        case InputEvent.KEY_PRESSED:
          if (isEnabled())
          {
            KeyCode key = e.getKey().keyCode;
            // Scroll keys are consumed even while the bar is hidden, so they never reach the focus
            // handling below.
            if (ScrollBarAnim.isScrollKey(key))
            {
              if (scrollBar.isVisible())
              {
                scrollBar.handleInputEvent(e);
              }
              break;
            }
            if (key == KeyCode.Escape)
            {
              processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
              break;
            }
            if (key == KeyCode.Tab)
            {
              if (gfx.shiftPressed())
              {
                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
              }
              else
              {
                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
              }
              break;
            }
            // The gamepad focus mappings apply only to the Custom gamepad type.
            if (gfx.getGamepadType() == GamepadType.Custom)
            {
              if (key == Gamepad.getKeyCode(Gamepad.B))
              {
                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
                break;
              }
              if (key == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER))
              {
                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
                break;
              }
              if (key == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER))
              {
                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
                break;
              }
            }
          }
          break;
        case InputEvent.MOUSE_PRESSED:
          if (e.getButton() == InputEvent.WHEEL_UP || e.getButton() == InputEvent.WHEEL_DOWN)
          {
            if (scrollBar.isVisible())
            {
              scrollBar.handleInputEvent(e);
              break;
            }
          }
          break;
        case InputEvent.GAMEPAD_INPUT:
          if (e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK)
          {
            if (scrollBar.isVisible())
            {
              scrollBar.handleInputEvent(e);
              break;
            }
          }
          break;
        case InputEvent.ARROW_PRESSED:
        case InputEvent.ARROW_HELD_DOWN:
          if (scrollBar.isVisible())
          {
            scrollBar.handleInputEvent(e);
            break;
          }
          break;
        // The scroll bar reports a click after it changes position, and this widget lays its lines
        // out again to match.
        case InputEvent.BAR_SCROLLED:
          if (e.getSource() == scrollBar)
          {
            updateLines();
          }
          break;
      }
    } // handleInputEvent
  } // TextAreaAnim
} // Jaldalin.Gfx.Anims
