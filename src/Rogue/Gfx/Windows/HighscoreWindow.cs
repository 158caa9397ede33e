/*
 * Shows the highscore list in a focusable 800 by 732 window that drops in from above and fades
 * out. The constructor builds a four-step linear mover that slides the window down from above the
 * screen and settles it with small bounces, plus a blender that fades opacity from 1 to 0 over 300
 * ms. setOpacity is overridden to pass the value down to the children. show closes the manual and
 * achievement windows and refreshes the lines, then replays the drop and asks the client to load
 * highscores only if the window was hidden or fading. hide just starts the fade, and
 * handleAnimEvent makes the window invisible once the fade reaches zero.
 */
using System.Collections.Generic;

using Jaldalin.Gfx;

using Rogue.Gfx.Anims;
using Jaldalin.Gfx.Anims;

using UnityEngine;

namespace Rogue.Gfx.Windows {
	// Implements a window for highscores.
	//
	public class HighscoreWindow : WindowAnim, AnimListener, InputListener {
		private const int LINES = 16;
		private ImageAnim windowTitle;
		private HighscoreAnim highscores;
		private Mutator mover;    // Mutator for moving animation.
		private Mutator blender;  // Mutator for opacity blender.

		// Constructs the window.
		//
		public HighscoreWindow(int x, int y) : base("HighscoreWindow", null, x, y, 800, 732, AnimObject.Align.Center) {
			setFocusable(true);
			setZOffset(1.0f);

			windowTitle = new ImageAnim("WindowTitle", ImageDefines.getScreenTitles(), 0, 40, 1, 10, AnimObject.Align.Top);
			windowTitle.setImageIndex(5, 0, 0);
			addChild(windowTitle);

			highscores = new HighscoreAnim(36, 139, AnimObject.Align.TopLeft);
			highscores.setFocusable(false);
			highscores.addInputListener(this);
			highscores.setEnabled(true);
			addChild(highscores);

			mover = new Mutator(this);
			// The drop lasts 500 ms in all: it runs from off-screen to y + 16 in 300 ms, then to y
			// - 8, y + 4 and finally y.
			mover.addMutation(new Mutation(300L, new Position(x, -screenHeight), new Position(x, y + 16), Mutation.Movement.Linear));
			mover.addMutation(new Mutation(100L, new Position(x, y + 16), new Position(x, y - 8), Mutation.Movement.Linear));
			mover.addMutation(new Mutation(50L, new Position(x, y - 8), new Position(x, y + 4), Mutation.Movement.Linear));
			mover.addMutation(new Mutation(50L, new Position(x, y + 4), new Position(x, y), Mutation.Movement.Linear));

			blender = new Mutator(this);
			blender.addMutation(new Mutation(300L, 1.0f, 0.0f));

			addInputListener(this);
			addAnimListener(this);
		}

		// Updates the content.
		//
		public void updateHighscores() {
			highscores.updateLines(true);
		}

		// Sets the opacity.
		//
		public override void setOpacity(float opacity) {
			base.setOpacity(opacity);
			// Every child returned by listChildren(true) gets the same opacity, so the title and
			// list fade together with the frame.
			List<AnimObject> children = listChildren(true);
			for (int i = 0; i < children.Count; i++) {
				children[i].setOpacity(opacity);
			}
		}

		// Shows the window.
		//
		public void show() {
			if (Singletons.manualWindow.isVisible()) {
				Singletons.manualWindow.hide();
			}
			if (Singletons.achievementWindow.isVisible()) {
				Singletons.achievementWindow.hide();
			}
			highscores.updateLines(true);
			// When the window is fully shown, only the lines are refreshed; opacity below 1
			// catches a fade in progress, which blender.stop halts before opacity is reset.
			if (!isVisible() || getOpacity() < 1.0f) {
				mover.stop();
				mover.start();
				blender.stop();
				setOpacity(1.0f);
				setVisible(true);
				gfx.requestFocus(this);
				SoundDefines.playSound(Sound.ShowWindow, null, null);
				Singletons.client.handleGUIEvent(GUIEvent.LoadHighscores);
			}
		}

		// Hides the window.
		//
		public void hide() {
			// Visibility is not changed here; it drops when the fade ends, and callers move focus
			// themselves before calling hide.
			blender.start();
			SoundDefines.playSound(Sound.HideWindow, null, null);
		}

		// Handles an animation event.
		//
		public void handleAnimEvent(AnimEvent e) {
			// Checking the mutator skips the end of the drop-in animation, which also raises
			// ANIM_ENDED.
			if (e.getID() == AnimEvent.ANIM_ENDED && e.getMutator() == blender && getOpacity() == 0.0f) {
				setVisible(false);
			}
		}

		// Handles the given input event.
		//
		public override void handleInputEvent(InputEvent e) {
			switch (e.getID()) {
			case InputEvent.KEY_PRESSED:
			case InputEvent.KEY_HELD_DOWN:
				KeyCode key = e.getKey().keyCode;
				if (ScrollBarAnim.isScrollKey(key)) {
					highscores.handleInputEvent(e);
				} else if (key == KeyCode.Escape) {
					gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					hide();
				} else if (gfx.getGamepadType() == GamepadType.Custom && key == Gamepad.getKeyCode(Gamepad.B)) {
					gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					hide();
				}
				break;
			case InputEvent.MOUSE_PRESSED:
				if (e.getButton() == InputEvent.WHEEL_UP || e.getButton() == InputEvent.WHEEL_DOWN) {
					highscores.handleInputEvent(e);
				}
				break;
			case InputEvent.GAMEPAD_INPUT:
				if (e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK) {
				 highscores.handleInputEvent(e);
				}
				break;
			case InputEvent.ARROW_PRESSED:
			case InputEvent.ARROW_HELD_DOWN:
				highscores.handleInputEvent(e);
				break;
			case InputEvent.FOCUS_GAINED:
				// Focus that lands on the list is sent back to the window, so the window's own
				// handler keeps receiving input.
				if (e.getSource() == highscores) {
					gfx.requestFocus(this);
				}
				break;
			}
		}
	}
}
