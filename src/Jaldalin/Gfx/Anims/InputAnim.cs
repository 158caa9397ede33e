/*
 * A single-line text field drawn over an image background, with three children: a TextAnim showing
 * the text (masked when an echo char is set), a ColorAnim marking the selection, and a blinking
 * caret image. It listens to its own input events. Keys, clicks and drags move caretIndex and
 * selectionIndex, and typed or pasted characters go through typeCharacter into setText. setText
 * rejects text wider than the field, clamps the caret, clears the selection and raises
 * TEXT_CHANGED. updateCaretPosition then places the caret and highlight by measuring pixel widths
 * of the displayed string. Enter, Escape, Tab and some gamepad buttons raise ACTION_EVENT with the
 * action or a focus-traversal string instead of editing.
 */
using UnityEngine;
using System;
using Jaldalin.Utils;

namespace Jaldalin.Gfx.Anims
{
	public class InputAnim : ImageAnim, InputListener
	{
		/// <summary>
		/// Left padding in pixels for the text and caret. It is also subtracted twice from the
		/// field width for the size limit, and from the mouse x when hit-testing clicks.
		/// </summary>
		public static int TEXT_OFFSET = 16;
		
		/// <summary>
		/// The real, unmasked text. Null stands for empty, and several branches below test for it
		/// separately.
		/// </summary>
		private String text;
		
		private String action;
		
		/// <summary>
		/// When true, typeCharacter accepts only ASCII digits and letters.
		/// </summary>
		private bool limited;
		
		private bool clipboardEnabled;
		
		private Font font;
		
		private int fontSize;
		
		/// <summary>
		/// '\0' means no masking. Any character from space upward replaces every character of the
		/// displayed text.
		/// </summary>
		private char echoChar;
		
		/// <summary>
		/// Caret position between characters, from 0 to the text length.
		/// </summary>
		private int caretIndex;
		
		/// <summary>
		/// The other end of the selection, or -1 for none. The selected range lies between it and
		/// caretIndex in either order.
		/// </summary>
		private int selectionIndex;
		
		private TextAnim textAnim;
		
		private ColorAnim colorAnim;
		
		private ImageAnim caretAnim;
		
		public InputAnim(String name, String file, int x, int y, int w, AnimObject.Align align): this(name, file, x, y, w, null, 26, align)
		{
		}
		
		/// <summary>
		/// The background comes from loadTexture stretched to width w. The TextAnim is passed the
		/// font parameter as given, while this.font falls back to the default sans font for width
		/// measurement.
		/// </summary>
		public InputAnim(String name, String file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center): base(name, loadTexture(file, w), x, y, 1, 1, align)
		{
			this.font = font ?? AnimObject.DEFAULT_SANS_FONT;
			this.fontSize = fontSize;
			selectionIndex = -1;
			// text
			textAnim = new TextAnim("TextAnim", TEXT_OFFSET, 0, null, font, fontSize, AnimObject.Align.Left);
			addChild(textAnim);
			// color
			colorAnim = new ColorAnim("ColorAnim", AnimObject.SELECTED_TEXT_COLOR, AnimObject.Align.Left);
			colorAnim.setVisible(false);
			addChild(colorAnim);
			// caret
			caretAnim = new ImageAnim("Caret", AnimObject.DEFAULT_CARET, TEXT_OFFSET, 0, AnimObject.Align.TopLeft);
			caretAnim.setVisible(false);
			addChild(caretAnim);
			// Caret blink cycle: hold at 1 for 400, fade to 0.1 over 50, hold at 0.1 for 100, then
			// return to 1 over 50.
			Mutator caretBlender = new Mutator(caretAnim);
			caretBlender.addMutation(new Mutation(400, 1, 1));
			caretBlender.addMutation(new Mutation(50, 1, 0.1f));
			caretBlender.addMutation(new Mutation(100, 0.1f, 0.1f));
			caretBlender.addMutation(new Mutation(50, 0.1f, 1));
			caretBlender.start(-1);
			// input configuration
			addInputListener(this);
			setFocusable(true);
		}
		
		/// <summary>
		/// A null file loads DEFAULT_INPUT. A width of zero or less returns the texture as loaded;
		/// otherwise it is widened to w.
		/// </summary>
		private static Texture2D loadTexture(String file, int w)
		{
			Texture2D texture = (file != null) ? (Texture2D)UnityEngine.Resources.Load(file) : (Texture2D)UnityEngine.Resources.Load(DEFAULT_INPUT);
			if (w <= 0) {
				return texture;
			}
			return Texturer.expandTexture(texture, w, 0);
		}
		
		/// <summary>
		/// Returns true when every character is an ASCII digit or letter, and also for null or
		/// empty text. This is the same rule as the private isLimited(char).
		/// </summary>
		public static bool isLimitedText(String text)
		{
			if (text != null) {
				for (int i = 0; i < text.Length; i++) {
					if (text[i] >= '0' && text[i] <= '9') {
						continue;
					}
					if (text[i] >= 'a' && text[i] <= 'z') {
						continue;
					}
					if (text[i] >= 'A' && text[i] <= 'Z') {
						continue;
					}
					return false;
				}
			}
			return true;
		}
		
		public String getText()
		{
			return text;
		}

		public String getAction()
		{
			return action;
		}
		
		public bool isLimited()
		{
			return limited;
		}

		public bool isClipboardEnabled()
		{
			return clipboardEnabled;
		}
		
		public char getEchoChar()
		{
			return echoChar;
		}
		
		public int getCaretIndex()
		{
			return caretIndex;
		}
		
		public int getSelectionIndex()
		{
			return selectionIndex;
		}
		
		/// <summary>
		/// Reads the displayed string, so with an echo char set it returns echo characters. Returns
		/// null when there is no selection or the caret sits on the selection index. Example: caret
		/// 5 and selection 2 give Substring(2, 3).
		/// </summary>
		public String getSelectedText()
		{
			String innerText = textAnim.getText();
			if (innerText != null && selectionIndex >= 0) {
				if (caretIndex > selectionIndex) {
					return innerText.Substring(selectionIndex, caretIndex - selectionIndex);
				} else if (caretIndex < selectionIndex) {
					return innerText.Substring(caretIndex, selectionIndex - caretIndex);
				}
			}
			return null;
		}
		
		public void setText(String text)
		{
			setText(text, false);
		}
		
		/// <summary>
		/// If the displayed width exceeds the field width minus both paddings and the caret width,
		/// the whole call is ignored, leaving text, caret and selection untouched with no event.
		/// Example: a 200-wide field with a 2-wide caret allows 166 pixels. With typed set, the
		/// caret advances one place only after this check passes.
		/// </summary>
		private void setText(String text, bool typed)
		{
			if (text != null) {
				String innerText = "";
				// Masking produces one echo character per real character, so indices stay aligned
				// with the real text.
				if (echoChar >= ' ') {
					for (int i = 0; i < text.Length; i++) {
						innerText += echoChar;
					}
				} else {
					innerText = text;
				}
				int maxw = bounds.w - 2 * TEXT_OFFSET - caretAnim.getWidth();
				if (TextAnim.getTextWidth(innerText, font, fontSize) > maxw) {
					// text is too long
					return;
				}
				if (typed) {
					caretIndex++;
				}
				// The caret is clamped after any typed advance, so replacing with shorter text
				// never leaves it past the end.
				if (caretIndex > text.Length) {
					caretIndex = text.Length;
				}
				textAnim.setText(innerText, 0);
			} else {
				caretIndex = 0;
				textAnim.setText(null, 0);
			}
			// Reached for both null and non-null text: the selection is always cleared and
			// TEXT_CHANGED always raised.
			this.text = text;
			selectionIndex = -1;
			updateCaretPosition();
			processInputEvent(InputEvent.TEXT_CHANGED);
		}
		
		public void setAction(String action)
		{
			this.action = action;
		}
		
		public void setLimited(bool limited)
		{
			this.limited = limited;
		}
		
		public void setClipboardEnabled(bool clipboardEnabled)
		{
			this.clipboardEnabled = clipboardEnabled;
		}
		
		/// <summary>
		/// Characters below space turn masking off. The text is reapplied so the display changes,
		/// and that goes through the width check and raises TEXT_CHANGED.
		/// </summary>
		public void setEchoChar(char echoChar)
		{
			if (echoChar >= ' ') {
				this.echoChar = echoChar;
			} else {
				this.echoChar = '\0';
			}
			setText(text);
		}
		
		/// <summary>
		/// Indices outside 0 to the text length, or any index while text is null, are ignored
		/// without changing anything.
		/// </summary>
		public void setCaretIndex(int caretIndex)
		{
			if (text != null && caretIndex >= 0 && caretIndex <= text.Length) {
				this.caretIndex = caretIndex;
				updateCaretPosition();
			}
		}
		
		public void setSelectionIndex(int selectionIndex)
		{
			// Accepts 0 up to one less than the text length. Anything else, including null text,
			// clears the selection.
			if (text != null && selectionIndex >= 0 && selectionIndex < text.Length) {
				this.selectionIndex = selectionIndex;
			} else {
				this.selectionIndex = -1;
			}
			updateCaretPosition();
		}
		
		/// <summary>
		/// Builds the text without the selected range and passes it to setText, which clears the
		/// selection. When the caret is the right end it is first moved to the selection index,
		/// because setText only clamps. Example: "abcdef" with selection 1 and caret 4 gives "aef"
		/// with caret 1. Removing everything sets null text.
		/// </summary>
		private void deleteSelectedText()
		{
			if (text != null && selectionIndex >= 0) {
				if (caretIndex < selectionIndex) {
					if (caretIndex == 0) {
						if (selectionIndex == text.Length) {
							setText(null);
						} else {
							setText(text.Substring(selectionIndex));
						}
					} else {
						if (selectionIndex == text.Length) {
							setText(text.Substring(0, caretIndex));
						} else {
							setText(text.Substring(0, caretIndex) + text.Substring(selectionIndex));
						}
					}
				} else {
					if (selectionIndex == 0) {
						if (caretIndex == text.Length) {
							setText(null);
						} else {
							String remaining = text.Substring(caretIndex);
							// Must happen before setText, which would otherwise only clamp the
							// caret to the shorter length.
							caretIndex = 0;
							setText(remaining);
						}
					} else {
						if (caretIndex == text.Length) {
							setText(text.Substring(0, selectionIndex));
						} else {
							String remaining = text.Substring(0, selectionIndex) + text.Substring(caretIndex);
							caretIndex = selectionIndex;
							setText(remaining);
						}
					}
				}
			}
		}
		
		private bool isLimited(char chr)
		{
			if (chr >= '0' && chr <= '9' || chr >= 'a' && chr <= 'z' || chr >= 'A' && chr <= 'Z') {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Ignores control characters and disabled fields, and in limited mode anything but ASCII
		/// letters and digits. Any selection is deleted first. The character is then inserted at
		/// the caret and setText(…, true) moves the caret past it.
		/// </summary>
		private void typeCharacter(char chr)
		{
			if (isEnabled() && chr >= ' ') {
				if (!limited || isLimited(chr)) {
					if (selectionIndex >= 0) {
						deleteSelectedText();
					}
					if (text != null) {
						if (caretIndex == 0) {
							setText(chr + text, true);
						} else if (caretIndex == text.Length){
							setText(text + chr, true);
						} else {
							setText(text.Substring(0, caretIndex) + chr + text.Substring(caretIndex), true);
						}
					} else {
						setText(chr + "", true);
					}
				}
			}
		}
		
		/// <summary>
		/// The caret x is TEXT_OFFSET − 1 plus the width of the displayed text before the caret.
		/// Example: an offset of 16 and a prefix 40 wide give x 55. The highlight is as wide as the
		/// selected text and as tall as font.fontSize. It sits right of the caret when the
		/// selection lies ahead of it, and left of it otherwise.
		/// </summary>
		private void updateCaretPosition()
		{
			String innerText = textAnim.getText();
			int caretx = TEXT_OFFSET - 1;
			if (innerText != null && caretIndex > 0) {
				if (caretIndex == innerText.Length) {
					caretx += TextAnim.getTextWidth(innerText, font, fontSize);
				} else {
					caretx += TextAnim.getTextWidth(innerText.Substring(0, caretIndex), font, fontSize);
				}
			}
			caretAnim.setX(caretx);
			if (selectionIndex >= 0) {
				int colorw = TextAnim.getTextWidth(getSelectedText(), font, fontSize);
				colorAnim.setSize(colorw, font.fontSize);
				if (selectionIndex > caretIndex) {
					colorAnim.setPosition(caretAnim.getX() + caretAnim.getWidth() - 2, 0);
				} else {
					colorAnim.setPosition(caretAnim.getX() - colorw + 1, 0);
				}
				colorAnim.setVisible(true);
			}
			else{
				// With no selection the highlight is shrunk to zero and hidden.
				colorAnim.setSize(0, 0);
				colorAnim.setVisible(false);
			}
		}
		
		/// <summary>
		/// All keyboard handling requires the field to be enabled. Each branch ends with break, so
		/// a key is handled by at most one branch.
		/// </summary>
		public void handleInputEvent(InputEvent e)
		{
			switch (e.getID()) {
				case InputEvent.KEY_PRESSED:
					if (!isEnabled()) {
						break;
					}
					KeyCode key = e.getKey().keyCode;
					// Enter raises the field's action instead of inserting anything.
					if (key == KeyCode.Return || key == KeyCode.KeypadEnter) {
						processInputEvent(InputEvent.ACTION_EVENT, action);
						break;
					}
					// Escape drops the selection before asking for focus to leave.
					if (key == KeyCode.Escape) {
						selectionIndex = -1;
						updateCaretPosition();
						processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
						break;
					}
					if (key == KeyCode.Tab) {
						if (gfx.shiftPressed()) {
							processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
						}
						else{
							processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
						}
						break;
					}
					// Joystick button codes act only for the Custom gamepad type, and every one of
					// them stops here without editing. A maps to the action, B to escape, the
					// bumpers to focus traversal, and Y and the rest do nothing.
					if (key >= KeyCode.JoystickButton0 && key <= KeyCode.JoystickButton19) {
						if (gfx.getGamepadType() != GamepadType.Custom) {
							break;
						}
						if (key == Gamepad.getKeyCode(Gamepad.A)) {
							processInputEvent(InputEvent.ACTION_EVENT, action);
							break;
						}
						if (key == Gamepad.getKeyCode(Gamepad.B)) {
							processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
							break;
						}
						if (key == Gamepad.getKeyCode(Gamepad.Y)) {
							break;
						}
						else if (key == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER)) {
							processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
							break;
						}
						else if (key == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER)) {
							processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
							break;
						}
						else{
							break;
						}
					}
					if (key == KeyCode.LeftArrow) {
						// With Shift, the first press anchors the selection at the current caret
						// and later presses only move the caret, extending the range. Without
						// Shift the selection is dropped.
						if (e.isShiftPressed() && text != null) {
							if (selectionIndex == -1) {
								selectionIndex = caretIndex;
							}
						}
						else{
							selectionIndex = -1;
						}
						// Stops at 0.
						if (caretIndex > 0) {
							caretIndex--;
						}
						updateCaretPosition();
						break;
					}
					if (key == KeyCode.RightArrow) {
						if (e.isShiftPressed() && text != null) {
							if (selectionIndex == -1) {
								selectionIndex = caretIndex;
							}
						}
						else{
							selectionIndex = -1;
						}
						// Stops at the text length.
						if (text != null && caretIndex < text.Length) {
							caretIndex++;
						}
						updateCaretPosition();
						break;
					}
					if (key == KeyCode.Home) {
						if (e.isShiftPressed() && text != null) {
							if (selectionIndex == -1) {
								selectionIndex = caretIndex;
							}
						}
						else{
							selectionIndex = -1;
						}
						// Home and End follow the same Shift anchoring rule as the arrow keys.
						caretIndex = 0;
						updateCaretPosition();
						break;
					}
					if (key == KeyCode.End) {
						if (e.isShiftPressed() && text != null) {
							if (selectionIndex == -1) {
								selectionIndex = caretIndex;
							}
						}
						else{
							selectionIndex = -1;
						}
						if (text != null) {
							caretIndex = text.Length;
						}
						else{
							caretIndex = 0;
						}
						updateCaretPosition();
						break;
					}
					// Delete removes the character after the caret, or the selection when there is
					// one. With the caret at the end, no branch matches and the text is unchanged,
					// though the type sound still plays.
					if (key == KeyCode.Delete) {
						if (text == null) {
							break;
						}
						if (selectionIndex >= 0) {
							deleteSelectedText();
						}
						else if (caretIndex == 0) {
							// Deleting the only character sets null text rather than an empty
							// string.
							if (text.Length > 1) {
								setText(text.Substring(1));
							}
							else{
								setText(null);
							}
						}
						else if (caretIndex < text.Length - 1) {
							setText(text.Substring(0, caretIndex) + text.Substring(caretIndex + 1));
						}
						else if (caretIndex == text.Length - 1) {
							setText(text.Substring(0, text.Length - 1));
						}
						gfx.playSound(TYPE_SOUND, 0);
						break;
					}
					// Backspace removes the character before the caret, moving the caret back
					// first because setText only clamps it. Example: "abc" with caret 2 gives "ac"
					// with caret 1. At caret 0 nothing is removed.
					if (key == KeyCode.Backspace) {
						if (text == null) {
							break;
						}
						if (selectionIndex >= 0) {
							deleteSelectedText();
						}
						else if (caretIndex == text.Length) {
							if (text.Length > 1) {
								String remaining = text.Substring(0, text.Length - 1);
								caretIndex--;
								setText(remaining);
							}
							else{
								setText(null);
							}
						}
						else if (caretIndex > 1) {
							String remaining = text.Substring(0, caretIndex - 1) + text.Substring(caretIndex);
							caretIndex--;
							setText(remaining);
						}
						else if (caretIndex == 1) {
							if (text.Length > 1) {
								String remaining = text.Substring(caretIndex);
								caretIndex--;
								setText(remaining);
							}
							else{
								setText(null);
							}
						}
						gfx.playSound(TYPE_SOUND, 0);
						break;
					}
					// The remaining shortcuts act only with Ctrl held.
					if (!e.isCtrlPressed()) {
						break;
					}
					if (key == KeyCode.A) {
						if (text == null) {
							break;
						}
						selectionIndex = 0;
						caretIndex = text.Length;
						updateCaretPosition();
						
					}
					else if (key == KeyCode.X) {
						if (clipboardEnabled) {
							// Copies the displayed selection, so masked fields give echo
							// characters. With no selection the clipboard becomes null and nothing
							// is deleted.
							Clipboard.content = getSelectedText();
							deleteSelectedText();
						}
					}
					else if (key == KeyCode.C) {
						if (clipboardEnabled) {
							Clipboard.content = getSelectedText();
							selectionIndex = -1;
							updateCaretPosition();
						}
					}
					else if (key == KeyCode.V) {
						if (clipboardEnabled) {
							String content = Clipboard.content;
							if (content == null) {
								break;
							}
							// Pasting types one character at a time, so the limited filter and the
							// width check apply to each character. Characters that no longer fit
							// are dropped one by one.
							for (int i = 0; i < content.Length; i++) {
								typeCharacter(content[i]);
							}
						}
					}
					break;
				case InputEvent.MOUSE_PRESSED:
				{
					if (e.getButton() != InputEvent.LEFT_BUTTON || !bounds.isInside(e.getX(), e.getY())) {
						break;
					}
					// Clicks are hit-tested against prefix widths of the displayed text. Clicks
					// left of the text go to 0 and clicks right of it go to the end. Inside a
					// character spanning start to end, the left half puts the caret before it and
					// the right half after it. Example: a character spanning 40–50 gives i−1 for a
					// click at 44 and i for a click at 47.
					int pressx = e.getX() - TEXT_OFFSET;
					String innerText = textAnim.getText();
					if (innerText != null && innerText.Length > 0) {
						int textw = TextAnim.getTextWidth(innerText, font, fontSize);
						if (e.isShiftPressed()) {
							if (selectionIndex == -1) {
								selectionIndex = caretIndex;
							}
						}
						else{
							selectionIndex = -1;
						}
						if (pressx < 0) {
							caretIndex = 0;
						} else if (pressx > textw) {
							caretIndex = innerText.Length;
						} else {
							int start = 0;
							for (int i = 1; i <= innerText.Length; i++) {
								int end = TextAnim.getTextWidth(innerText.Substring(0, i), font, fontSize);
								if (pressx >= start && pressx <= start + (end - start) / 2) {
									caretIndex = i - 1;
									break;
								}
								if (pressx <= end) {
									caretIndex = i;
									break;
								}
								start = end;
							}
						}
						updateCaretPosition();
					}
					// Set even when the text is empty, so a later move with the button held is
					// treated as a drag.
					mousePressed = true;
					break;
				}
				case InputEvent.MOUSE_RELEASED:
					if (e.getButton() != InputEvent.LEFT_BUTTON) {
						break;
					}
					mousePressed = false;
					break;
				case InputEvent.MOUSE_MOVED:
				{
					// Movement counts only while the left button is held and the pointer is inside
					// the field. It works as drag selection: the first move anchors the selection
					// at the caret, then the caret follows the same hit test as a click.
					if (!mousePressed || !bounds.isInside(e.getX(), e.getY())) {
						break;
					}
					int dragx = e.getX() - TEXT_OFFSET;
					String innerText = textAnim.getText();
					int textw = TextAnim.getTextWidth(innerText, font, fontSize);
					if (selectionIndex == -1) {
						selectionIndex = caretIndex;
					}
					if (dragx < 0) {
						caretIndex = 0;
					} else if (dragx > textw) {
						caretIndex = (innerText != null) ? innerText.Length : 0;
					} else {
						int start = 0;
						for (int i = 1; i <= innerText.Length; i++) {
							int end = TextAnim.getTextWidth(innerText.Substring(0, i), font, fontSize);
							if (dragx >= start && dragx <= start + (end - start) / 2) {
								caretIndex = i - 1;
								break;
							}
							if (dragx <= end) {
								caretIndex = i;
								break;
							}
							start = end;
						}
					}
					updateCaretPosition();
					break;
				}
				case InputEvent.TEXT_TYPED:
				{
					// When several characters arrive in Input.inputString at once, each is typed
					// in turn and one sound plays.
					String inputString = Input.inputString;
					if (inputString != null && inputString.Length > 1) {
						for (int i = 0; i < inputString.Length; i++) {
							typeCharacter(inputString[i]);
						}
						gfx.playSound(TYPE_SOUND, 0);
					} else {
						char chr = e.getKeyChar();
						if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.MacOSX && chr >= '\uF700' && chr <= '\uF70F') {
							chr = '\b';
						}
						if (chr == '\b') {
							break;
						}
						typeCharacter(chr);
						gfx.playSound(TYPE_SOUND, 0);
					}
					break;
				}
				case InputEvent.ARROW_PRESSED:
				case InputEvent.ARROW_RELEASED:
					// ARROW_UP and ARROW_DOWN move focus backward and forward.
					if (e.getButton() == InputEvent.ARROW_UP) {
						processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
						break;
					}
					if (e.getButton() != InputEvent.ARROW_DOWN) {
						break;
					}
					processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
					break;
				case InputEvent.FOCUS_GAINED:
					// IME composition is on only while the field has focus. The caret is shown
					// only if the field is enabled.
					Input.imeCompositionMode = IMECompositionMode.On;
					if (isEnabled()) {
						caretAnim.setVisible(true);
					}
					focusGained = true;
					updateCaretPosition();
					break;
				case InputEvent.FOCUS_LOST:
					// Losing focus hides the caret and resets the drag state and the selection.
					Input.imeCompositionMode = IMECompositionMode.Off;
					caretAnim.setVisible(false);
					focusGained = false;
					mousePressed = false;
					selectionIndex = -1;
					updateCaretPosition();
					break;
			}
		}
	}
}
