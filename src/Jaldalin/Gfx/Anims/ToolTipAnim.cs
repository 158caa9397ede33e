using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
  /// <summary>
  /// The ToolTipAnim widget is used to display information about a widget.
  /// <para>
  /// The background color can be adjusted in the data file, or the image can be changed with <see cref="AnimObject.setImage"/>.
  /// Similarly the text color can be changed with <see cref="TextAnim.setTintColor"/> or the font
  /// can be changed with <c>TextAnim.setFont</c> through the TextAnim component.
  /// </para>
  /// </summary>
  public class ToolTipAnim : WindowAnim
  {
    // Layout variables.
    public static int HRZ_MARGIN      = 12;
    public static int VRT_MARGIN      = 8;
    public static int WRAP_WIDTH      = 120;

    /// <summary>
    /// The default tool tip.
    /// </summary>
    public static ToolTipAnim defaultToolTip;

    /// <summary>
    /// The preferred wrap width for the tool tip.
    /// </summary>
    private int wrapWidth;

    /// <summary>
    /// The text.
    /// </summary>
    private TextAnim textAnim;

    /// <summary>
    /// Constructs the ToolTipAnim component using the given data file.
    /// The file argument is the name of the data file holding the tool tip frame and backdrop images. If
    /// null is passed, a default tool tip data file will be used. If specified, the image files
    /// must exist in the same directory.
    /// <para>
    /// The wrap width specifies the desired width of the tool tip box which is bounded for display by the
    /// WRAP_WIDTH variable for a minimum width tool tip box. So if the text area is 80 wide, the actual tool
    /// tip box width may be 120, which does not include the optional image frame around the tool tip box which
    /// would increase the box width.
    /// </para>
    /// <para>
    /// Note that the size of the text area determines the size of the area the text can occupy. The text itself
    /// will be wrapped onto additional lines if it exceeds the width of the text area, or if \n linefeed
    /// characters are encountered in the text.
    /// </para>
    /// </summary>
    /// <param name="name">The named string identifier.</param>
    /// <param name="file">The data file name or null for the default.</param>
    /// <param name="wrapWidth">The preferred wrap width for the text line(s).</param>
    /// <param name="font">The font or null for the default.</param>
    /// <param name="fontSize">The font size.</param>
    /// <param name="align">The alignment.</param>
    public ToolTipAnim(string name, string file, int wrapWidth, Font font = null,
      int fontSize = 16, AnimObject.Align align = Align.Center)
      : base(name, file != null ? file : DEFAULT_TOOL_TIP, 0, 0, wrapWidth + 2 * HRZ_MARGIN, 64, align)
    {
      // The stored wrap width never falls below WRAP_WIDTH. The initial box width in the base call
      // uses the raw argument, and setText resizes it later.
      this.wrapWidth = wrapWidth < WRAP_WIDTH ? WRAP_WIDTH : wrapWidth;
      textAnim = new TextAnim("TextAnim", HRZ_MARGIN, VRT_MARGIN, null, font, fontSize, Align.TopLeft);
      addChild(textAnim);
    } // ToolTipAnim

    /// <summary>
    /// Returns the text.
    /// </summary>
    /// <returns>The text, or null if none.</returns>
    public string getText()
    {
      return textAnim.getText();
    } // getText

    /// <summary>
    /// Sets the color to <i>target</i> for the animation. This is sometimes used for fade effects. The
    /// component will internally interpolate the color over time to reach the designated value.
    /// </summary>
    /// <param name="tintColor">The tint color.</param>
    public override void setTintColor(Color tintColor)
    {
      textAnim.setTintColor(tintColor);
    } // setTintColor

    /// <summary>
    /// Sets the text using the current setting for wrap width and tint color.
    /// </summary>
    /// <param name="text">The text. Use <c>\n</c> nextline to force a text break creating an empty line of text.</param>
    /// <param name="wrapWidth">If specified, the new wrap width for the text, or 0 to keep the current width.</param>
    public void setText(string text, int wrapWidth = 0)
    {
      // Any wrap width below WRAP_WIDTH, including the default 0, falls back to the stored width.
      textAnim.setText(text, wrapWidth < WRAP_WIDTH ? this.wrapWidth : wrapWidth);
      // The box is resized to fit the wrapped text plus the margins on each side.
      setSize(textAnim.getWidth() + 2 * HRZ_MARGIN, textAnim.getHeight() + 2 * VRT_MARGIN);
      // The text is placed at the margin offsets again after the resize.
      textAnim.setPosition(HRZ_MARGIN, VRT_MARGIN);
    } // setText
  } // ToolTipAnim
} // Jaldalin.Gfx.Anims
