/*
 * A scroll bar with an arrow cell at each end, a track, and a child thumb whose length and
 * position show how lineCount, viewRange and firstLine relate. Key, wheel, gamepad stick and arrow
 * events, clicks and thumb drags all move firstLine through setFirstLine. That method clamps the
 * value and places the thumb; each scroll step then raises BAR_SCROLLED. A left mouse press only
 * arms a flag for the region hit; the scroll happens on release or on hold, and only while the
 * pointer stays in that region. update turns the flags and position into one of nine image
 * indices.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
	public class ScrollBarAnim: ImageAnim, InputListener
	{
		/// <summary>
		/// The thumb starts out BAR_WIDTH square and is later resized only along the scroll axis.
		/// </summary>
		public static int BAR_WIDTH = 32;

		public enum Axis { Horizontal, Vertical }

		private Axis axis;
		private int lineCount;
		private int viewRange;
		private int firstLine;
		private int mpxy;
		private bool barPressed;
		private bool upPressed;
		private bool downPressed;
		private bool pageUpPressed;
		private bool pageDownPressed;

		private WindowAnim scrollBar;

		/// <summary>
		/// The base image gets 9 cells across the axis and 1 along it; update chooses among indices
		/// 0 to 8.
		/// </summary>
		public ScrollBarAnim (string name, string file, int x, int y, int length, Axis axis = Axis.Vertical, Align align = Align.Center) :
			base (name, loadTexture (file, length, axis), x, y, axis == Axis.Horizontal ? 1 : 9, axis == Axis.Horizontal ? 9 : 1, align)
		{
			// The thumb is placed just past the first arrow cell, whose length equals the bar's
			// thickness. It stays hidden until the line counts exceed the view.
			if (axis == Axis.Horizontal)
				scrollBar = new WindowAnim ("ScrollBar", DEFAULT_SCROLLER, bounds.h, 0, BAR_WIDTH, BAR_WIDTH, Align.Left);
			else
				scrollBar = new WindowAnim ("ScrollBar", DEFAULT_SCROLLER, 0, bounds.w, BAR_WIDTH, BAR_WIDTH, Align.Top);

			scrollBar.setVisible (false);
			addChild (scrollBar);

			addInputListener (this);
			setFocusable (true);
			this.axis = axis;
		}

		/// <summary>
		/// A null file falls back to the default bar texture for the axis. A positive length
		/// stretches the texture only along that axis.
		/// </summary>
		private static Texture2D loadTexture (string file, int length, Axis axis)
		{
			if (axis == Axis.Horizontal) {
				Texture2D texture = file != null ? (Texture2D)Resources.Load (file) : (Texture2D)Resources.Load (DEFAULT_HRZ_BAR);
				return (length <= 0) ? texture : Texturer.expandTexture (texture, length, 0);
			} else {
				Texture2D texture = file != null ? (Texture2D)Resources.Load (file) : (Texture2D)Resources.Load (DEFAULT_VRT_BAR);
				return (length <= 0) ? texture : Texturer.expandTexture (texture, 0, length);
			}
		}

		public static bool isScrollKey (KeyCode keyCode)
		{
			return keyCode == KeyCode.UpArrow || keyCode == KeyCode.Keypad8 || keyCode == KeyCode.DownArrow || keyCode == KeyCode.Keypad2 ||
				keyCode == KeyCode.PageUp || keyCode == KeyCode.PageDown;
		}

		public Axis getAxis ()
		{
			return axis;
		}

		public int getLineCount ()
		{
			return lineCount;
		}

		public int getViewRange ()
		{
			return viewRange;
		}

		public int getFirstLine ()
		{
			return firstLine;
		}

		/// <summary>
		/// For example, firstLine 10 with viewRange 5 gives 14; when lineCount is below viewRange
		/// this can lie past the last line.
		/// </summary>
		public int getLastLine ()
		{
			return firstLine + viewRange - 1;
		}

		/// <summary>
		/// Negative counts become 0. setFirstLine then re-clamps the current position before the
		/// thumb is resized for the new ratio.
		/// </summary>
		public void setLineCount (int lineCount)
		{
			if (lineCount < 0)
				lineCount = 0;

			this.lineCount = lineCount;
			setFirstLine (firstLine);
			updateScrollBar (true);
		}

		public void setViewRange (int viewRange)
		{
			if (viewRange < 0)
				viewRange = 0;

			this.viewRange = viewRange;
			setFirstLine (firstLine);
			updateScrollBar (true);
		}

		/// <summary>
		/// The upper clamp runs first, so when viewRange exceeds lineCount the result ends at 0.
		/// With 20 lines and a view of 5, a request for 18 becomes 15.
		/// </summary>
		public void setFirstLine (int firstLine)
		{
			if (firstLine + viewRange > lineCount)
				firstLine = lineCount - viewRange;

			if (firstLine < 0)
				firstLine = 0;

			this.firstLine = firstLine;
			updateScrollBar ();
		}

		private void updateScrollBar (bool resize = false)
		{
			// When every line fits in the view there is nothing to scroll, so the thumb is hidden.
			if (viewRange >= lineCount) {
				scrollBar.setVisible (false);
			} else {
				// Worked example for a vertical bar 32 wide and 232 high: arrowLength 32 and
				// barRange 168; with 100 lines and a view of 25 the thumb length is 42, and
				// firstLine 50 puts it at 32 + 84 = 116.
				int arrowLength = (axis == Axis.Horizontal) ? bounds.h : bounds.w;
				int barRange = (axis == Axis.Horizontal) ? bounds.w - 2 * arrowLength : bounds.h - 2 * arrowLength;
				int barLength = (int)(((float)viewRange / lineCount) * barRange);
				int barOffset = arrowLength + (int)(((float)firstLine / lineCount) * barRange);

				if (axis == Axis.Horizontal) {
					if (resize)
						scrollBar.setSize (barLength, scrollBar.getHeight ());

					scrollBar.setX (barOffset);
				} else {
					if (resize)
						scrollBar.setSize (scrollBar.getWidth (), barLength);

					scrollBar.setY (barOffset);
				}

				scrollBar.setVisible (true);
			}
		}

		/// <summary>
		/// Uses the same mapping as updateScrollBar but for any line, so a drag can compare pointer
		/// travel with the thumb offsets of neighbouring lines.
		/// </summary>
		private int getFirstLineOffset (int firstLine)
		{
			int arrowLength = (axis == Axis.Horizontal) ? bounds.h : bounds.w;
			int barRange = (axis == Axis.Horizontal) ? bounds.w - 2 * arrowLength : bounds.h - 2 * arrowLength;
			return arrowLength + (int)(((float)firstLine / lineCount) * barRange);
		}

		/// <summary>
		/// Indices map as follows: 0 disabled, 1 idle, 2 up held, 3 down held, 4 thumb held. At the
		/// end: 5 idle, 6 held. At the start: 7 idle, 8 held. setImageIndex is called only when the
		/// index changes.
		/// </summary>
		public override void update ()
		{
			if (isEnabled ()) {
				if (barPressed) {
					if (firstLine == 0) {
						if (getImageIndex () != 8)
							setImageIndex (8);

					} else if (firstLine == lineCount - viewRange) {
						if (getImageIndex () != 6)
							setImageIndex (6);

					} else if (getImageIndex () != 4) {
						setImageIndex (4);
					}

				} else if (downPressed || pageDownPressed) {
					if (firstLine == 0) {
						if (getImageIndex () != 8)
							setImageIndex (8);

					} else if (imageIndex != 3) {
						setImageIndex (3);
					}

				} else if (upPressed || pageUpPressed) {
					if (firstLine == lineCount - viewRange) {
						if (getImageIndex () != 6)
							setImageIndex (6);

					} else if (imageIndex != 2) {
						setImageIndex (2);
					}

				} else if (firstLine == 0) {
					if (getImageIndex () != 7)
						setImageIndex (7);

				} else if (firstLine == lineCount - viewRange) {
					if (getImageIndex () != 5)
						setImageIndex (5);

				} else if (getImageIndex () != 1) {
					setImageIndex (1);
				}

			} else if (imageIndex != 0) {
				setImageIndex (0);
			}
		}

		public void handleInputEvent (InputEvent e)
		{
			switch (e.getID ()) {
			case InputEvent.KEY_PRESSED:
			case InputEvent.KEY_HELD_DOWN:
				// Key scrolling is ignored while the bar is disabled or hidden; page steps may
				// overshoot and are clamped by setFirstLine.
				if (isEnabled () && isVisible ()) {
					KeyCode keyCode = e.getKey ().keyCode;

					if (keyCode == KeyCode.Keypad8 || keyCode == KeyCode.UpArrow) {
						if (firstLine > 0) {
							setFirstLine (firstLine - 1);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (keyCode == KeyCode.Keypad2 || keyCode == KeyCode.DownArrow) {
						if (firstLine < lineCount - viewRange) {
							setFirstLine (firstLine + 1);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (keyCode == KeyCode.PageUp) {
						if (firstLine > 0) {
							setFirstLine (firstLine - viewRange);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (keyCode == KeyCode.PageDown) {
						if (firstLine < lineCount - viewRange) {
							setFirstLine (firstLine + viewRange);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					}
				}
				break;

			// Coordinates are local to the bar. The first arrow cell scrolls back and the last
			// scrolls forward; a track click before or after the thumb pages. A click on the thumb
			// starts a drag anchored at mpxy. Each flag is armed only if scrolling that way is
			// still possible.
			case InputEvent.MOUSE_PRESSED:
				if (e.getButton () == InputEvent.LEFT_BUTTON) {
					int x = e.getX ();
					int y = e.getY ();

					if (axis == Axis.Horizontal) {
						int length = bounds.h;
						if (y >= 0 && y < length) {
							if (x >= 0 && x < length) {
								if (firstLine > 0)
									upPressed = true;

							} else if (x >= bounds.w - length && x < bounds.w) {
								if (firstLine < lineCount - viewRange)
									downPressed = true;

							} else if (x < scrollBar.getX ()) {
								if (firstLine > 0)
									pageUpPressed = true;

							} else if (x > scrollBar.getX () + scrollBar.getWidth ()) {
								if (firstLine < lineCount - viewRange)
									pageDownPressed = true;

							} else if (x >= scrollBar.getX () && x < scrollBar.getX () + scrollBar.getWidth ()) {
								barPressed = true;
								mpxy = x;
							}
						}
					} else {
						int length = bounds.w;
						if (x >= 0 && x < length) {
							if (y >= 0 && y < length) {
								if (firstLine > 0)
									upPressed = true;

							} else if (y >= bounds.h - length && y < bounds.h) {
								if (firstLine < lineCount - viewRange)
									downPressed = true;

							} else if (y < scrollBar.getY ()) {
								if (firstLine > 0)
									pageUpPressed = true;

							} else if (y > scrollBar.getY () + scrollBar.getHeight ()) {
								if (firstLine < lineCount - viewRange)
									pageDownPressed = true;

							} else if (y >= scrollBar.getY () && y < scrollBar.getY () + scrollBar.getHeight ()) {
								barPressed = true;
								mpxy = y;
							}
						}
					}

				} else if (e.getButton () == InputEvent.WHEEL_UP) {
					if (firstLine > 0) {
						setFirstLine (firstLine - 1);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				} else if (e.getButton () == InputEvent.WHEEL_DOWN) {
					if (firstLine < lineCount - viewRange) {
						setFirstLine (firstLine + 1);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				}
				break;

			case InputEvent.MOUSE_RELEASED:
				// The release performs the armed scroll if the pointer is still over the same
				// region. The flags are then cleared, and focus goes back to the parent.
				if (e.getButton () == InputEvent.LEFT_BUTTON) {
					handleMouseRelease (e.getX (), e.getY ());

					barPressed = false;
					upPressed = false;
					downPressed = false;
					pageUpPressed = false;
					pageDownPressed = false;
					gfx.requestFocus (getParent ());
				}
				break;

			case InputEvent.MOUSE_HELD_DOWN:
				if (e.getButton () == InputEvent.LEFT_BUTTON) {
					// Each held event repeats the armed scroll. Once the limit is reached the
					// flags are cleared, so update stops showing a pressed state.
					handleMouseRelease (e.getX (), e.getY ());

					if (upPressed || pageUpPressed) {
						if (firstLine == 0)
							upPressed = pageUpPressed = false;
					}

					if ((downPressed || pageDownPressed) && firstLine == lineCount - viewRange)
						downPressed = pageDownPressed = false;
				}
				break;

			case InputEvent.MOUSE_MOVED:
				if (isEnabled () && barPressed) {
					int dxy = 0;
					int dpxy = 0;
					int pxy = (axis == Axis.Horizontal) ? e.getX () - mpxy : e.getY () - mpxy;
					int bar = (axis == Axis.Horizontal) ? scrollBar.getX () : scrollBar.getY ();

					if (pxy < 0) {
						for (int lineNo = firstLine - 1; lineNo >= 0; lineNo--) {
							int offset = getFirstLineOffset (lineNo);
							if (pxy <= offset - bar) {
								dpxy = pxy - (offset - bar);
								dxy--;
							}
						}
					} else if (pxy > 0) {
						for (int lineNo = firstLine + 1; lineNo <= lineCount - viewRange; lineNo++) {
							int offset = getFirstLineOffset (lineNo);
							if (pxy >= offset - bar) {
								dpxy = pxy - (offset - bar);
								dxy++;
							}
						}
					}

					if (dxy != 0) {
						mpxy = (axis == Axis.Horizontal) ? e.getX () - dpxy : e.getY () - dpxy;
						setFirstLine (firstLine + dxy);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				}
				break;

			case InputEvent.GAMEPAD_INPUT:
				// Stick input is forwarded to the thumb while it is visible. A horizontal push of
				// at least 95 pages and is checked first, so a diagonal pages; otherwise a
				// vertical push scrolls one line.
				if (e.getButton () == InputEvent.LEFT_STICK || e.getButton () == InputEvent.RIGHT_STICK) {
					if (scrollBar.isVisible ())
						scrollBar.handleInputEvent (e);

					if (e.getStickForceX () <= -95) {
						if (firstLine > 0) {
							setFirstLine (firstLine - viewRange);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (e.getStickForceX () >= 95) {
						if (firstLine < lineCount - viewRange) {
							setFirstLine (firstLine + viewRange);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (e.getStickForceY () <= -95) {
						if (firstLine > 0) {
							setFirstLine (firstLine - 1);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					} else if (e.getStickForceY () >= 95) {
						if (firstLine < lineCount - viewRange) {
							setFirstLine (firstLine + 1);
							processInputEvent (InputEvent.BAR_SCROLLED);
						}
					}
				}
				break;

			case InputEvent.ARROW_PRESSED:
			case InputEvent.ARROW_HELD_DOWN:
				// Arrow events ignore the bar's axis: up and down scroll one line, left and right
				// scroll a page.
				if (e.getButton () == InputEvent.ARROW_UP) {
					if (firstLine > 0) {
						setFirstLine (firstLine - 1);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				} else if (e.getButton () == InputEvent.ARROW_DOWN) {
					if (firstLine < lineCount - viewRange) {
						setFirstLine (firstLine + 1);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				} else if (e.getButton () == InputEvent.ARROW_LEFT) {
					if (firstLine > 0) {
						setFirstLine (firstLine - viewRange);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				} else if (e.getButton () == InputEvent.ARROW_RIGHT) {
					if (firstLine < lineCount - viewRange) {
						setFirstLine (firstLine + viewRange);
						processInputEvent (InputEvent.BAR_SCROLLED);
					}
				}
				break;

			case InputEvent.FOCUS_GAINED:
				focusGained = true;
				break;

			// Dropping every armed flag on focus loss keeps a later release or hold from
			// scrolling.
			case InputEvent.FOCUS_LOST:
				barPressed = false;
				upPressed = false;
				downPressed = false;
				pageUpPressed = false;
				pageDownPressed = false;
				focusGained = false;
				break;
			}
		}

		/// <summary>
		/// Repeats the press hit test and scrolls only when the matching flag is armed and the
		/// pointer is still in that region; a thumb hit does nothing here.
		/// </summary>
		private void handleMouseRelease (int x, int y)
		{
			if (isEnabled ()) {
				if (axis == Axis.Horizontal) {
					int length = bounds.h;
					if (y >= 0 && y < length) {
						if (x >= 0 && x < length) {
							if (upPressed && firstLine > 0) {
								setFirstLine (firstLine - 1);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (x >= bounds.w - length && x < bounds.w) {
							if (downPressed && firstLine < lineCount - viewRange) {
								setFirstLine (firstLine + 1);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (x < scrollBar.getX ()) {
							if (pageUpPressed && firstLine > 0) {
								setFirstLine (firstLine - viewRange);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (x > scrollBar.getX () + scrollBar.getWidth ()) {
							if (pageDownPressed && firstLine < lineCount - viewRange) {
								setFirstLine (firstLine + viewRange);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}
						}
					}
				} else {
					int length = bounds.w;
					if (x >= 0 && x < length) {
						if (y >= 0 && y < length) {
							if (upPressed && firstLine > 0) {
								setFirstLine (firstLine - 1);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (y >= bounds.h - length && y < bounds.h) {
							if (downPressed && firstLine < lineCount - viewRange) {
								setFirstLine (firstLine + 1);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (y < scrollBar.getY ()) {
							if (pageUpPressed && firstLine > 0) {
								setFirstLine (firstLine - viewRange);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}

						} else if (y > scrollBar.getY () + scrollBar.getHeight ()) {
							if (pageDownPressed && firstLine < lineCount - viewRange) {
								setFirstLine (firstLine + viewRange);
								processInputEvent (InputEvent.BAR_SCROLLED);
							}
						}
					}
				}
			}
		}
	}
}
