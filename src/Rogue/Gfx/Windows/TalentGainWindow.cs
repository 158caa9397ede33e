/*
 * Presents a trainer's talent choices as a window that drops in with a bounce, lets the player
 * tick one talent and, on Accept, marks it known for Singletons.player. show(trainer) calls
 * setTrainer, which resets the five checkboxes and four connector images and then fills the rows
 * from a fixed table keyed by the trainer's subtype through initCheckBox. handleInputEvent
 * receives events from the checkboxes and buttons it registered with, and drives focus, the
 * description text and the remaining-points count. hide starts the opacity fade, and
 * handleAnimEvent makes the window invisible once the fade reaches zero.
 */
using System;
using System.Collections.Generic;
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Rogue.Logic;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Knowledge;
using UnityEngine;

namespace Rogue.Gfx.Windows
{
	public class TalentGainWindow : WindowAnim, AnimListener, InputListener
	{
		
		public TalentGainWindow(int x, int y):
			base(
				"TalentGainWindow",
				null,
				x,
				y,
				480,
				600,
				AnimObject.Align.Center)
		{
			setFocusable(true);
			setZOffset(0.7f);
			
			// Create window title
			TextAnim titleText = new TextAnim(
				"TitleText",
				0,
				30,
				Localization.getString(StrCat.TalentGainWindow, "Select talent to learn:"),
				FontDefines.DEFAULT_FONT,
				32,
				AnimObject.Align.Top);
			addChild(titleText);
			
			// Create 5 checkboxes
			checkBoxes = new CheckBoxAnim[5];
			for (int a = 0; a < checkBoxes.Length; ++a) {
				// Row a sits at y 90 + 45a, so row 4 is at 270. Each box reports to this window,
				// so its focus and check changes reach handleInputEvent.
				checkBoxes[a] = new CheckBoxAnim(
					"CheckBox" + a,
					null,
					CHECKBOX_X,
					90 + a * 45,
					300,
					FontDefines.DEFAULT_FONT,
					26,
					AnimObject.Align.TopLeft,
					true);
				checkBoxes[a].setTintColor(ColorDefines.ORANGE);
				checkBoxes[a].addInputListener(this);
				addChild(checkBoxes[a]);
			}
			
			// Create 4 connectors
			connectors = new ImageAnim[4];
			for (int a = 0; a < connectors.Length; ++a) {
				// Connector a sits at y 118 + 45a, between checkbox row a and row a+1, and is
				// shown only when initCheckBox indents row a+1 as a branch.
				connectors[a] = new ImageAnim(
					"Connector" + a,
					"rogue/images/interface/talentConnector",
					49,
					118 + a * 45,
					2, 1,
					AnimObject.Align.TopLeft);
				connectors[a].setVisible(false);
				addChild(connectors[a]);
			}
			
			// Create description window text
			description = new TextAnim(
				"Description",
				CHECKBOX_X,
				DESCRIPTION_Y,
				null, // Text
				FontDefines.DEFAULT_FONT,
				23,
				AnimObject.Align.TopLeft);
			description.setTintColor(ColorDefines.DESC);
			addChild(description);
			
			// Create talents remaining indicators
			TextAnim remLabel = new TextAnim(
				"RemainingLabel",
				120,
				80,
				Localization.getString(StrCat.TalentGainWindow, "Points remaining:"),
				FontDefines.DEFAULT_FONT,
				32,
				AnimObject.Align.BottomLeft);
			remLabel.setTintColor(ColorDefines.ORANGE);
			addChild(remLabel);
			// Placed at the same point as the label but with the opposite bottom alignment. The
			// number is rewritten by setTrainer and when a box is ticked.
			remainingText = new TextAnim(
				"RemainingText",
				120,
				80,
				"0",
				FontDefines.DEFAULT_FONT,
				32,
				AnimObject.Align.BottomRight);
			remainingText.setTintColor(ColorDefines.WHITE);
			addChild(remainingText);
			
			// Create buttons
			cancelButton = new ButtonAnim(
				"CancelButton",
				null,
				25,
				25,
				200,
				FontDefines.DEFAULT_FONT,
				26,
				AnimObject.Align.BottomLeft);
			cancelButton.addInputListener(this);
			cancelButton.setText(
				Localization.getString(StrCat.Buttons, "Cancel"));
			cancelButton.setEnabled(true);
			addChild(cancelButton);
			acceptButton = new ButtonAnim(
				"CancelButton",
				null,
				25,
				25,
				200,
				FontDefines.DEFAULT_FONT,
				26,
				AnimObject.Align.BottomRight);
			acceptButton.addInputListener(this);
			acceptButton.setText(
				Localization.getString(StrCat.Buttons, "Accept"));
			addChild(acceptButton);
			
			// Bouncing movement
			mover = new Mutator(this);
			// Slides from one screen height off to y+16, back to y-8, then to y+4 and finally to
			// y, taking 300, 100, 50 and 50 duration units in that order.
			mover.addMutation(new Mutation(
				300,
				new Position(x, -AnimObject.screenHeight),
				new Position(x, y + 16),
				Mutation.Movement.Linear));
			mover.addMutation(new Mutation(
				100,
				new Position(x, y + 16),
				new Position(x, y - 8),
				Mutation.Movement.Linear));
			mover.addMutation(new Mutation(
				50,
				new Position(x, y - 8),
				new Position(x, y + 4),
				Mutation.Movement.Linear));
			mover.addMutation(new Mutation(
				50,
				new Position(x, y + 4),
				new Position(x, y),
				Mutation.Movement.Linear));
			
			// Opacity change used as window fadeout effect
			blender = new Mutator(this);
			// Used only for hiding. handleAnimEvent turns the window invisible when this ends at
			// opacity 0.
			blender.addMutation(new Mutation(
				300,
				1f,
				0f));
				
			addAnimListener(this);
		}
		
		public Trainer getTrainer()
		{
			return trainer;
		}
		
		/// <summary>
		/// Pushes the same opacity onto every child returned by listChildren(true), so the blender
		/// fade dims the checkboxes, texts and buttons along with the frame.
		/// </summary>
		public override void setOpacity(float opacity)
		{
			base.setOpacity(opacity);
			List<AnimObject> children = listChildren(true);
			for (int a = 0; a < children.Count; ++a) {
				children[a].setOpacity(opacity);
			}
		}
		
		/// <summary>
		/// The table is rebuilt on every call. The entrance animation, sounds and initial focus
		/// only happen when the window is hidden or partly faded. Reopening during a fade stops
		/// blender and restores opacity 1, so the pending fade does not continue.
		/// </summary>
		public void show(Trainer trainer)
		{
			setTrainer(trainer);
			if (!isVisible() || getOpacity() < 1f) {
				mover.stop();
				mover.start();
				blender.stop();
				setOpacity(1f);
				setVisible(true);
				SoundDefines.playSound(Sound.ShowWindow, null, null);
				SoundDefines.playSound(Sound.StartGainTalent, null, null);
				
				// Focus goes to the first enabled row. If every row is known, locked or empty,
				// Cancel takes focus and the description is cleared.
				bool found = false;
				for (int a = 0; a < checkBoxes.Length; ++a) {
					if (checkBoxes[a].isEnabled()) {
						gfx.requestFocus(checkBoxes[a]);
						found = true;
						break;
					}
				}
				if (!found) {
					gfx.requestFocus(cancelButton);
					description.setText(null, 0);
				}
			}
		}
		
		/// <summary>
		/// Ignored while the fade is already running, so repeated cancel, escape or focus-loss
		/// events do not restart it. Accept is disabled at once so it cannot fire again during the
		/// fade.
		/// </summary>
		public void hide()
		{
			if (!blender.isRunning()) {
				acceptButton.setEnabled(false);
				blender.start();
				SoundDefines.playSound(Sound.HideWindow, null, null);
				gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
			}
		}
		
		/// <summary>
		/// Recovers a row's talent bit by matching the checkbox label against the localized name of
		/// each of the first Talents.ENTRIES bits in BitDefines.BITSL. Returns 0 for an index
		/// outside 0..4 or for a label with no match, and callers treat 0 as no talent.
		/// </summary>
		private long getTalent(int index)
		{
			if (index >= 0 && index < checkBoxes.Length) {
				string text = checkBoxes[index].getText();
				for (int a = 0; a < Talents.ENTRIES; ++a) {
					if (text.CompareTo(Talents.getLocalizedName(BitDefines.BITSL[a])) == 0) {
						return BitDefines.BITSL[a];
					}
				}
			}
			return 0;
		}
		
		private void updateDescription(int index)
		{
			long talent = getTalent(index);
			if (talent > 0) {
				description.setText(Talents.getDesc(talent), 400);
			} else {
				description.setText(null, 0);
			}
		}
		
		/// <summary>
		/// Hides, unticks and disables every row and hides all connectors before filling, so
		/// nothing from a previous trainer or a previous tick survives. Unticking a box also relies
		/// on this to restore the initial state. A null trainer or an unlisted subtype leaves every
		/// row hidden.
		/// </summary>
		private void setTrainer(Trainer trainer)
		{
			this.trainer = trainer;
			
			// Initialize checkboxes
			for (int a = 0; a < checkBoxes.Length; ++a) {
				checkBoxes[a].setVisible(false);
				checkBoxes[a].setChecked(false);
				checkBoxes[a].setEnabled(false);
			}
			for (int a = 0; a < connectors.Length; ++a) {
				connectors[a].setVisible(false);
			}
			
			if (trainer != null) {
				switch (trainer.getSubType()) {
					case Trainer.TRAINING_DUMMY: {
						// A negative connector value indents the row under the talent given as the
						// last argument, and that talent must be known before the row can be
						// enabled. Here Killing Blow and Sweeping Blow both need Crushing Blow.
						initCheckBox(0, Talents.BLADE_FLURRY, 0);
						initCheckBox(1, Talents.CRUSHING_BLOW, 0);
						initCheckBox(2, Talents.KILLING_BLOW, -1, Talents.CRUSHING_BLOW);
						initCheckBox(3, Talents.SWEEPING_BLOW, -2, Talents.CRUSHING_BLOW);
						initCheckBox(4, Talents.SHIELD_BASH, 0);
						description.setY(DESCRIPTION_Y);
					} break;
					case Trainer.ARCHERY_TARGET: {
						initCheckBox(0, Talents.AIMED_SHOT, 0);
						initCheckBox(1, Talents.MULTI_SHOT, -1, Talents.AIMED_SHOT);
						initCheckBox(2, Talents.QUICK_SHOT, -2, Talents.AIMED_SHOT);
						initCheckBox(3, Talents.STEADY_SHOT, 0);
						initCheckBox(4, Talents.DEADLY_THROW, 0);
						description.setY(DESCRIPTION_Y);
					} break;
					case Trainer.DARK_WELL: {
						initCheckBox(0, Talents.DARK_VISION, 0);
						initCheckBox(1, Talents.KEEN_EYE, 0);
						initCheckBox(2, Talents.SILENT_CAST, 0);
						initCheckBox(3, Talents.SIXTH_SENSE, 0);
						initCheckBox(4, Talents.STRONG_WILL, 0);
						description.setY(DESCRIPTION_Y);
					} break;
					case Trainer.MAGICAL_ALTAR: {
						initCheckBox(0, Talents.LITERACY_COMMON, 0);
						initCheckBox(1, Talents.LITERACY_CELESTIAL, -1, Talents.LITERACY_COMMON);
						initCheckBox(2, Talents.LITERACY_DRACONIC, -2, Talents.LITERACY_COMMON);
						initCheckBox(3, Talents.LITERACY_INFERNAL, -2, Talents.LITERACY_COMMON);
						initCheckBox(4, Talents.FOCUSED_CAST, 0);
						description.setY(DESCRIPTION_Y);
					} break;
					case Trainer.CAMP_FIRE: {
						initCheckBox(0, Talents.DUAL_WIELD, 0);
						initCheckBox(1, Talents.HEROIC_CHARGE, 0);
						initCheckBox(2, Talents.SILENT_MOVE, 0);
						initCheckBox(3, Talents.TRAP_MASTER, 0);
						// A talent of 0 hides the row. With one row unused, the description moves
						// up one row spacing: 324 - 45 = 279.
						initCheckBox(4, 0, -1);
						description.setY(279);
					} break;
					case Trainer.SPIRIT_TOTEM:	{
						initCheckBox(0, Talents.SHAPESHIFT_WOLF, 0);
						initCheckBox(1, Talents.SHAPESHIFT_BEAR, -1, Talents.SHAPESHIFT_WOLF);
						initCheckBox(2, Talents.BESTIAL_WRATH, -2, Talents.SHAPESHIFT_WOLF);
						initCheckBox(3, 0, -1);
						initCheckBox(4, 0, -1);
						// Two rows are unused, so the description moves up two spacings: 324 - 2 *
						// 45 = 234.
						description.setY(234);
					} break;
				}
			}
			
			// Update indicators
			remainingText.setText(
				"" +
				(Singletons.player.getTalentChoices() -
				Singletons.player.getNumberOfKnownTalents()),
				0);
			// Cancel is available after every rebuild, while Accept waits until a box is ticked.
			cancelButton.setEnabled(true);
			acceptButton.setEnabled(false);
		}
		
		private void initCheckBox(int index, long talent, int connector)
		{
			initCheckBox(index, talent, connector, 0);
		}
		
		/// <summary>
		/// A row with talent &gt; 0 is shown and labelled. A known talent is shown ticked but left
		/// disabled, so it cannot be unticked or accepted again. Row 0 ignores both connector and
		/// prereq.
		/// </summary>
		private void initCheckBox(
			int index,
			long talent,
			int connector,
			long prereq
		)
		{
			if (talent > 0) {
				checkBoxes[index].setVisible(true);
				checkBoxes[index].setText(
					Talents.getLocalizedName(talent), 8);
				if (index > 0) {
					if (connector == -1 || connector == -2) {
						// Maps -1 to image index 0 and -2 to image index 1, set on the connector
						// just above this row (index - 1).
						connector = -1 * connector - 1;
						checkBoxes[index].setX(INDENTED_X);
						connectors[index - 1].setImageIndex(connector, 0, 0);
						connectors[index - 1].setVisible(true);
					} else {
						checkBoxes[index].setX(CHECKBOX_X);
						connectors[index - 1].setVisible(false);
					}
					// An unknown talent is enabled only if it has no prerequisite or the player
					// knows that prerequisite. A locked row stays visible but disabled.
					if (Singletons.player.isTalentKnown(talent)) {
						checkBoxes[index].setChecked(true);
					} else if (prereq == 0 ||
								Singletons.player.isTalentKnown(prereq)) {
						checkBoxes[index].setEnabled(true);
					}
				} else {
					if (Singletons.player.isTalentKnown(talent)) {
						checkBoxes[index].setChecked(true);
					} else {
						checkBoxes[index].setEnabled(true);
					}
				}
			} else {
				checkBoxes[index].setVisible(false);
				checkBoxes[index].setEnabled(false);
				checkBoxes[index].setChecked(false);
				checkBoxes[index].setText(null, 8);
				if (index > 0) {
					connectors[index - 1].setVisible(false);
				}
			}
		}
		
		/// <summary>
		/// When mover ends, the closing sound of the entrance plays. When blender ends, the window
		/// is hidden only if opacity really is 0, so a window that show has reset to opacity 1
		/// stays visible.
		/// </summary>
		public void handleAnimEvent(AnimEvent e)
		{
			if (e.getID() == AnimEvent.ANIM_ENDED) {
				if (e.getMutator() == mover) {
					SoundDefines.playSound(Sound.StopGainTalent, null, null);
				} else if (
					e.getMutator() == blender &&
					getOpacity() == 0f
				) {
					setVisible(false);
				}
			}
		}
		
		/// <summary>
		/// Action events that carry a text key come from focus navigation. Action events without
		/// one are button presses.
		/// </summary>
		public override void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT) {
				string key = e.getText();
				if (key != null) {
					// Forward order runs down the enabled checkboxes, then to Cancel, then to
					// Accept if it is enabled, then back to the first enabled checkbox. Disabled
					// rows are skipped.
					if (key.CompareTo(
						AnimObject.FOCUS_TRAVERSE_FORWARD) == 0) {
						if (e.getSource() == cancelButton) {
							if (acceptButton.isEnabled()) {
								gfx.requestFocus(acceptButton);
							} else {
								for (int a = 0; a < checkBoxes.Length; ++a) {
									if (checkBoxes[a].isEnabled()) {
										gfx.requestFocus(checkBoxes[a]);
										break;
									}
								}
							}
						} else if (e.getSource() == acceptButton) {
							for (int a = 0; a < checkBoxes.Length; ++a) {
								if (checkBoxes[a].isEnabled()) {
									gfx.requestFocus(checkBoxes[a]);
									return;
								}
							}
							gfx.requestFocus(cancelButton);
						} else {
							int row = -1;
							for (int a = 0; a < checkBoxes.Length; ++a) {
								if (checkBoxes[a] == e.getSource()) {
									row = a;
									break;
								}
							}
							if (row >= 0 && row < checkBoxes.Length - 1) {
								for (int a = row + 1; a < checkBoxes.Length; ++a) {
									if (checkBoxes[a].isEnabled()) {
										gfx.requestFocus(checkBoxes[a]);
										return;
									}
								}
							}
							gfx.requestFocus(cancelButton);
						}
					} else if (key.CompareTo(
						AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0) {
						// Backward walks the same ring in reverse. Accept goes to Cancel, Cancel
						// goes to the last enabled checkbox, and the top enabled checkbox goes to
						// Accept, or to Cancel when Accept is disabled.
						if (e.getSource() == cancelButton) {
							for (int a = checkBoxes.Length - 1; a >= 0; --a) {
								if (checkBoxes[a].isEnabled()) {
									gfx.requestFocus(checkBoxes[a]);
									break;
								}
							}
						} else if (e.getSource() == acceptButton) {
							gfx.requestFocus(cancelButton);
						} else {
							int row = -1;
							for (int a = checkBoxes.Length - 1; a >= 0; --a) {
								if (checkBoxes[a] == e.getSource()) {
									row = a;
									break;
								}
							}
							if (row > 0 && row < checkBoxes.Length) {
								for (int a = row - 1; a >= 0; --a) {
									if (checkBoxes[a].isEnabled()) {
										gfx.requestFocus(checkBoxes[a]);
										return;
									}
								}
							}
							if (acceptButton.isEnabled()) {
								gfx.requestFocus(acceptButton);
							} else {
								gfx.requestFocus(cancelButton);
							}
						}
					} else if (key.CompareTo(
						AnimObject.FOCUS_TRAVERSE_CHECK) == 0) {
						// Ticking a row disables every other row, so only one talent can be
						// chosen, and shows one point fewer; for example, 3 choices with 1 known
						// shows 1. Unticking rebuilds the table through setTrainer, which
						// re-enables rows, restores the count and disables Accept.
						CheckBoxAnim chbox = e.getSource() as CheckBoxAnim;
						if (chbox != null) {
							if (chbox.isChecked()) {
								for (int a = 0; a < checkBoxes.Length; ++a) {
									if (checkBoxes[a] != chbox) {
										checkBoxes[a].setEnabled(false);
									}
								}
								remainingText.setText(
									"" +
									(Singletons.player.getTalentChoices() -
									Singletons.player.getNumberOfKnownTalents() -
									1),
									0);
								acceptButton.setEnabled(true);
							} else {
								setTrainer(trainer);
							}
						}
					} else if (key.CompareTo(
						AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0) {
						hide();
					}
				} else {
					if (e.getSource() == cancelButton) {
						hide();
					} else if (e.getSource() == acceptButton) {
						// At this point only the ticked row is still enabled, because ticking
						// disabled the others and known talents are never enabled, so this loop
						// finds the newly chosen talent.
						for (int a = 0; a < checkBoxes.Length; ++a) {
							if (
								checkBoxes[a].isEnabled() &&
								checkBoxes[a].isChecked()
							) {
								long talent = getTalent(a);
								if (talent > 0) {
									Singletons.player.setTalentKnown(talent, true);
									Singletons.combatLog.println(
										Localization.getString(
											StrCat.SpellLogs,
											"You have learned a new talent."),
										false);
									SoundDefines.playSound(
										Sound.TalentGained,
										null, null);
									// DARK_WELL stays untriggered, while every other subtype is
									// marked triggered after teaching.
									if (trainer.getSubType() != Trainer.DARK_WELL) { 
										trainer.setTriggered(true);
									}
									Singletons.areaAnim.repaint();
									break;
								}
							}
						}
						// Hides whether or not a talent was learned.
						hide();
					}
				}
			} else if (e.getID() == InputEvent.MOUSE_ENTERED) {
				// Hovering over an enabled checkbox requests focus for it, the same as keyboard
				// navigation does.
				if (
					e.getSource() is CheckBoxAnim &&
					(e.getSource()).isEnabled()
				) {
					gfx.requestFocus(e.getSource());
				}
			} else if (e.getID() == InputEvent.KEY_PRESSED) {
				// The north and south movement keys are replayed as backward and forward traversal
				// from the same source, so they follow the focus ring above.
				switch (KeyConfig.getKey(e.getKey().keyCode)) {
					case KeyConfig.Key.Move_N: {
						handleInputEvent(new InputEvent(
							InputEvent.ACTION_EVENT,
							e.getSource(),
							AnimObject.FOCUS_TRAVERSE_BACKWARD));
					} break;
					case KeyConfig.Key.Move_S: {
						handleInputEvent(new InputEvent(
							InputEvent.ACTION_EVENT,
							e.getSource(),
							AnimObject.FOCUS_TRAVERSE_FORWARD));
					} break;
				}
			} else if (e.getID() == InputEvent.FOCUS_GAINED) {
				// Only checkbox focus changes the description, so focus on a button leaves the
				// last description shown.
				for (int a = 0; a < checkBoxes.Length; ++a) {
					if (checkBoxes[a] == e.getSource()) {
						updateDescription(a);
						break;
					}
				}
			} else if (e.getID() == InputEvent.FOCUS_LOST) {
				// If the window itself is the pending focus target, the request is cancelled. If
				// focus is heading outside the window's children, the window hides. A move to any
				// child that is not a button clears the description.
				if (gfx.getFocusRequester() == this) {
					gfx.cancelFocusRequest();
				} else if (!isChild(gfx.getFocusRequester(), true)) {
					hide();
				} else if (
					!(gfx.getFocusRequester() is ButtonAnim)
				) {
					description.setText(null, 0);
				}
			}
		}
		
		/// <summary>
		/// The normal x and branch-indented x for rows, and the default description y below the
		/// fifth row.
		/// </summary>
		private const int CHECKBOX_X = 40;
		private const int INDENTED_X = 85;
		private const int DESCRIPTION_Y = 324;
		
		private CheckBoxAnim[] checkBoxes;
		private ImageAnim[] connectors;
		private TextAnim description;
		private TextAnim remainingText;
		private ButtonAnim cancelButton;
		private ButtonAnim acceptButton;
		
		/// <summary>
		/// Set by setTrainer and reused when a tick is undone and when Accept triggers the trainer.
		/// </summary>
		private Trainer trainer;
		
		private Mutator mover;
		private Mutator blender;
	}
}
