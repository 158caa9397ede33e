/*
 * Shows a text string through a TextMesh and keeps its own pixel width and height, which getWidth
 * and getHeight return instead of the bounds. setText either wraps the text to a width or converts
 * '$'-marked colour runs into rich-text colour tags. It then measures the result with the static
 * helpers, which scale font metrics from the font's native size to the requested size. Colours set
 * through setTextColors take effect only on the next setText call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Jaldalin.Gfx.Anims {
	public class TextAnim : AnimObject {
		public TextAnim(string name, int x, int y, string text, Align align) : this(name, x, y, text, null, 26, align) {
		}

		public TextAnim(string name, int x, int y, string text, Font font = null, int fontSize = 26, Align align = Align.Center) : base(name) {
			if (font == null) {
				font = DEFAULT_SANS_FONT;
			}
			// Sizes are clamped to the MINIMUM_FONT_SIZE to MAXIMUM_FONT_SIZE range.
			if (fontSize < MINIMUM_FONT_SIZE) {
				fontSize = MINIMUM_FONT_SIZE;
			} else if (fontSize > MAXIMUM_FONT_SIZE) {
				fontSize = MAXIMUM_FONT_SIZE;
			}
			this.fontSize = fontSize;
			textMesh = gameObject.AddComponent<TextMesh>();
			textMesh.GetComponent<MeshRenderer>().material = font.material;
			// Character size scales the font's native size to the requested pixel size in world
			// units.
			float characterSize = gfx.getUnits(fontSize) / (font.fontSize / 10f);
			textMesh.characterSize = characterSize;
			textMesh.richText = false;
			textMesh.font = font;
			setText(text);
			setTextAlign(align);
			// Bounds start at zero size; the measured size is kept in width and height.
			setBounds(x, y, 0, 0, align);
		}

		public override void destroy() {
			UnityEngine.Object.Destroy(textMesh);
			base.destroy();
		}

		public override int getWidth() {
			return width;
		}

		public override int getHeight() {
			return height;
		}

		public string getText() {
			return text;
		}

		public Font getFont() {
			return textMesh.font;
		}

		public int getFontSize() {
			return fontSize;
		}

		public float getLineSpacing() {
			return textMesh.lineSpacing;
		}

		public Align getTextAlign() {
			return textAlign;
		}

		public Color32[] getTextColors() {
			return textColors;
		}

		public void setText(string text, int wrapWidth = 0) {
			this.text = text;
			if (wrapWidth > 0) {
				// Wrapped text skips colour markup, and its width is the wrap width rather than
				// the measured widest line.
				textMesh.text = getWrappedText(text, textMesh.font, fontSize, wrapWidth);
				width = wrapWidth;
				height = getTextHeight(textMesh.text, textMesh.font, fontSize, textMesh.lineSpacing);
			} else {
				textMesh.text = getColoredText(text, textMesh.font, fontSize, textColors);
				updateSize();
			}
		}

		public void setLineSpacing(float spacing) {
			// Values outside 0.5 to 2 are ignored.
			if (spacing >= 0.5f && spacing <= 2f) {
				textMesh.lineSpacing = spacing;
				updateSize();
			}
		}

		public void setTextAlign(Align textAlign) {
			this.textAlign = textAlign;
			switch (textAlign) {
			case Align.Center:
				textMesh.anchor = TextAnchor.MiddleCenter;
				textMesh.alignment = TextAlignment.Center;
				break;
			case Align.Top:
				textMesh.anchor = TextAnchor.UpperCenter;
				textMesh.alignment = TextAlignment.Center;
				break;
			case Align.Bottom:
				textMesh.anchor = TextAnchor.LowerCenter;
				textMesh.alignment = TextAlignment.Center;
				break;
			case Align.Left:
				textMesh.anchor = TextAnchor.MiddleLeft;
				textMesh.alignment = TextAlignment.Left;
				break;
			case Align.TopLeft:
				textMesh.anchor = TextAnchor.UpperLeft;
				textMesh.alignment = TextAlignment.Left;
				break;
			case Align.BottomLeft:
				textMesh.anchor = TextAnchor.LowerLeft;
				textMesh.alignment = TextAlignment.Left;
				break;
			case Align.Right:
				textMesh.anchor = TextAnchor.MiddleRight;
				textMesh.alignment = TextAlignment.Right;
				break;
			case Align.TopRight:
				textMesh.anchor = TextAnchor.UpperRight;
				textMesh.alignment = TextAlignment.Right;
				break;
			case Align.BottomRight:
				textMesh.anchor = TextAnchor.LowerRight;
				textMesh.alignment = TextAlignment.Right;
				break;
			}
		}

		public void setTextColors(Color32[] textColors) {
			// Turning rich text on makes the TextMesh read the colour tags that getColoredText
			// emits on the next setText.
			textMesh.richText = textColors != null;
			this.textColors = textColors;
		}

		private void updateSize() {
			string shown = textMesh.text;
			if (textMesh.richText && shown != null) {
				// Colour tags are stripped so that they do not count toward the width. Height uses
				// the tagged text, since tags add no lines.
				shown = Regex.Replace(shown, "</?color(=#[0-9A-Fa-f]{6})?>", "");
			}
			width = getTextWidth(shown, textMesh.font, fontSize);
			height = getTextHeight(textMesh.text, textMesh.font, fontSize, textMesh.lineSpacing);
		}

		public static int getTextWidth(string text, Font font, int fontSize) {
			if (text != null && font != null) {
				// Glyphs are requested first so that dynamic fonts have character info for every
				// character; characters still without info add nothing.
				font.RequestCharactersInTexture(text);
				string[] chunks = text.Split('\n');
				if (font != null && chunks != null) {
					int chWidth = 0, width = 0;
					for (int c = 0; c < chunks.Length; c++) {
						string chunk = chunks[c];
						for (int i = 0; i < chunk.Length; i++) {
							char ch = chunk[i];
							if (font.GetCharacterInfo(ch, out CharacterInfo charInfo)) {
								chWidth += charInfo.advance;
							}
						}
						if (chWidth > width) {
							width = chWidth;
						}
						chWidth = 0;
					}
					// The widest line's advance is scaled and floored: 120 font units at native
					// size 60 and requested size 30 gives 60.
					return Mathf.FloorToInt(width * (float) fontSize / font.fontSize);
				}
			}
			return 0;
		}

		public static int getTextHeight(string text, Font font, int fontSize, float lineSpacing) {
			if (text != null && font != null) {
				string[] chunks = text.Split('\n');
				if (font != null && chunks != null) {
					int chHeight = Mathf.CeilToInt(font.lineHeight * ((float) fontSize / font.fontSize));
					if (lineSpacing == 1f) {
						return chHeight * chunks.Length;
					} else {
						// The line count is one more than the number of newlines. With line height
						// 30, three lines and spacing 1.5, the result is 30 + round(2 * 30 * 1.5)
						// = 120.
						return chHeight + Mathf.RoundToInt((chunks.Length - 1) * chHeight * lineSpacing);
					}
				}
			}
			return 0;
		}

		public static string getColoredText(string text, Font font, int fontSize, Color32[] textColors) {
			if (text != null && font != null && textColors != null) {
				List<StringToken> tokens = new List<StringToken>();
				StringBuilder sb = null;
				// Index 0 is the default colour, so textColors needs at least one entry.
				Color32 color = textColors[0];
				for (int i = 0; i < text.Length; i++) {
					if (sb == null) {
						sb = new StringBuilder();
					}
					char c = text[i];
					if (c == '$') {
						// "$$" yields a literal dollar sign.
						if (text.Length > i + 1 && text[i + 1] == '$') {
							sb.Append('$');
							i++;
						} else {
							// Empty runs are dropped when a marker closes them.
							if (sb.Length > 0) {
								tokens.Add(new StringToken(sb.ToString(), color));
							}
							if (text.Length > i + 1) {
								// A digit after '$' selects that colour when it is within the
								// array. Any other character resets to colour 0, and the decrement
								// keeps that character as text. A '$' at the very end just closes
								// the current run.
								char command = text[i + 1], index = (char) (command - 48);
								if (command >= '0' && command <= '9' && index < textColors.Length) {
									color = textColors[index];
								} else {
									color = textColors[0];
									i--;
								}
							}
							sb = null;
							i++;
						}
					} else {
						sb.Append(c);
					}
				}
				if (sb != null) {
					tokens.Add(new StringToken(sb.ToString(), color));
				}
				sb = new StringBuilder();
				for (int i = 0; i < tokens.Count; i++) {
					// Each run becomes <color=#RRGGBB>text</color>. With colours white and red,
					// "A$1B" becomes a white A followed by a red B.
					sb.Append("<color=#" + tokens[i].color + ">" + tokens[i].text + "</color>");
				}
				return sb.ToString();
			} else {
				return text;
			}
		}

		public static string getWrappedText(string text, Font font, int fontSize, int wrapWidth) {
			if (text != null && font != null && wrapWidth > 0) {
				string[] chunks = text.Split('\n');
				if (chunks != null) {
					StringBuilder sb = new StringBuilder();
					for (int c = 0; c < chunks.Length; c++) {
						string[] words = chunks[c].Split(' ');
						if (words != null) {
							int length = 0;
							int spaceLength = getTextWidth(" ", font, fontSize);
							for (int i = 0; i < words.Length; i++) {
								int wordLength = getTextWidth(words[i], font, fontSize);
								if (i > 0) {
									wordLength += spaceLength;
								}
								// Wrapping is greedy: a word that would push the line past
								// wrapWidth starts a new line, whose length then counts that word
								// with its preceding space. With width 100, space 5 and words 60
								// and 50, the second word needs 115, so it wraps and the line
								// length becomes 55.
								if (length + wordLength > wrapWidth) {
									sb.Append('\n');
									length = 0;
								}
								// Every word is written with a trailing space, so wrapped lines
								// end in a space.
								sb.Append(words[i] + " ");
								length += wordLength;
							}
						}
						// Original newlines are kept between paragraphs.
						if (c < chunks.Length - 1) {
							sb.Append('\n');
						}
					}
					return sb.ToString();
				}
			}
			return text;
		}

		public static int getLineHeight(Font font, int fontSize) {
			if (font != null) {
				// This is the same per-line height that getTextHeight uses.
				return Mathf.CeilToInt(font.lineHeight * ((float) fontSize / font.fontSize));
			}
			return 0;
		}

		private struct StringToken {
			public StringToken(string text, Color32 color) {
				this.text = text;
				// The colour is stored as six uppercase hex digits without alpha.
				this.color = ColorUtility.ToHtmlStringRGB(color);
			}

			public string text;
			public string color;
		}

		private int width;
		private int height;
		private string text;
		private int fontSize;
		private Align textAlign;
		private Color32[] textColors;
		protected TextMesh textMesh;
	}
}
