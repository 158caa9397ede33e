/*
 * Shows a town panel where the player must tick a confirmation box before the dungeon-reset button
 * can be used. Ticking the box also gathers every side quest and main quest whose conditions
 * currently hold and hands them to the shared quest window. Keyboard focus moves between the
 * checkbox, the button, the quest window and the game screen. Move_N and Move_S keys become
 * backward and forward traversal events that are fed back into the same handler. Each call to show
 * clears the checkbox and disables the button, so a confirmation from an earlier visit never
 * carries over.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

namespace Rogue.Gfx.Windows
{
	public class ResetWindow: ServiceWindow, InputListener
	{
		/// <summary>
		/// The gate for the reset button and the first keyboard focus stop. Its checked state is
		/// the only thing that enables resetButton.
		/// </summary>
		private CheckBoxAnim confirmBox;
		/// <summary>
		/// Starts disabled and is enabled only while confirmBox is checked. A mouse activation of
		/// this button is the only path in this class that resets the dungeon.
		/// </summary>
		private ButtonAnim resetButton;
		
		public ResetWindow(): base("ResetWindow", 280, 0, 480, 620)
		{
			setDescription(Localization.getString(StrCat.GUIDesc, Localization.RESET_DUNGEON));
			
			confirmBox = new CheckBoxAnim("ConfirmBox", null, 0, 66, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom, false);
			confirmBox.setText(Localization.getString(StrCat.GUITown, "I'm fully prepared!"), 8);
			confirmBox.setTintColor(ColorDefines.ORANGE);
			// Registers this window as the listener, so the checkbox's toggles and traversal
			// commands arrive in handleInputEvent with confirmBox as their source.
			confirmBox.addInputListener(this);
			confirmBox.setEnabled(true);
			addChild(confirmBox);
			
			resetButton = new ButtonAnim("ResetButton", null, 0, 16, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
			resetButton.setText(Localization.getString(StrCat.GUITown, "Reset dungeon"));
			resetButton.addInputListener(this);
			resetButton.setEnabled(false);
			addChild(resetButton);
		}
		
		public override AnimObject getFocusTarget()
		{
			return confirmBox;
		}
		
		/// <summary>
		/// The service type argument is not used. Inventory and loot windows are closed first if
		/// they are open.
		/// </summary>
		public override void show(ServiceType type)
		{
			if (Singletons.inventoryWindow.isShown())
			{
				Singletons.inventoryWindow.hide();
			}
			
			if (Singletons.lootWindow.isShown())
			{
				Singletons.lootWindow.hide();
			}
			
			setVisible(true);
			
			// Resets the confirmation on every opening, so the reset always needs a fresh tick.
			confirmBox.setChecked(false);
			resetButton.setEnabled(false);
			
			gfx.requestFocus(confirmBox);
		}
		
		/// <summary>
		/// Dispatches on the event ID. Action events carry a traversal command as text, or null
		/// text for a mouse activation. Key presses are turned into traversal commands, left clicks
		/// may close the panel, and focus loss may cancel a pending focus request.
		/// </summary>
		public override void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT)
			{
				string actionCommand = e.getText();
				
				if (actionCommand != null) // AWT INPUT EVENT
				{
					// Moving forward from the checkbox goes to the button only when it is enabled.
					// Otherwise focus leaves the panel: the event goes to the parent, which is
					// cast to TownWindow and so must be one, and then focus moves to the game
					// screen.
					if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
					{
						if (e.getSource() == confirmBox)
						{
							if (resetButton.isEnabled())
							{
								gfx.requestFocus(resetButton);
							}
							else
							{
								((TownWindow)getParent()).handleInputEvent(e);
								gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
							}
						}
						else if (e.getSource() == resetButton)
						{
							// Moving forward from the button enters the quest window when it is
							// shown, otherwise focus wraps back to the checkbox.
							if (Singletons.questWindow.isVisible())
							{
								gfx.requestFocus(Singletons.questWindow.getForwardFocusTarget());
							}
							else
							{
								gfx.requestFocus(confirmBox);
							}
						}
					}
					else if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
					{
						// Moving backward from the checkbox prefers the quest window, then the
						// enabled button, and only then leaves the panel the same way forward
						// traversal does.
						if (e.getSource() == confirmBox)
						{
							if (Singletons.questWindow.isVisible())
							{
								gfx.requestFocus(Singletons.questWindow.getBackwardFocusTarget());
							}
							else if (resetButton.isEnabled())
							{
								gfx.requestFocus(resetButton);
							}
							else
							{
								((TownWindow)getParent()).handleInputEvent(e);
								gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
							}
						}
						else if (e.getSource() == resetButton)
						{
							gfx.requestFocus(confirmBox);
						}
					}
					else if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
					{
						((TownWindow)getParent()).handleInputEvent(e);
						// After the parent has handled the escape command, focus returns to the
						// game screen.
						gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					}
					else if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_CHECK) == 0 && e.getSource() == confirmBox)
					{
						// On a tick the button is enabled and the quest list is built. When the
						// list is empty, the quest window is left as it was. Unticking disables
						// the button and hides the quest window.
						if (confirmBox.isChecked())
						{
							resetButton.setEnabled(true);
							
							List<QuestData> availableQuests = getAvailableQuests();
							
							if (availableQuests.Count > 0)
							{
								// The list is passed together with the checkbox and the button,
								// the same widgets that traversal steps to before and after the
								// quest window.
								Singletons.questWindow.show(availableQuests, confirmBox, resetButton, false);
							}
						}
						else
						{
							resetButton.setEnabled(false);
							Singletons.questWindow.setVisible(false);
						}
					}
				}
				else // ANIM MOUSE EVENT
				{
					// Runs the reset, then refreshes the town window's button states so they
					// reflect the new dungeon.
					if (e.getSource() == resetButton)
					{
						Singletons.resetDungeon();
						Singletons.townWindow.updateButtonStates();
					}
				}
			}
			else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
			{
				// Key events are handled only while a player exists. The synthesized action event
				// keeps the original source, so the traversal branches above route it exactly like
				// a real traversal command. Keys other than Move_N and Move_S are ignored.
				if (Singletons.player != null)
				{
					switch (KeyConfig.getKey(e.getKey().keyCode))
					{
						case KeyConfig.Key.Move_N:
						{
							handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
							break;
						}
						case KeyConfig.Key.Move_S:
						{
							handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
							break;
						}
					}
				}
			}
			else if (e.getID() == InputEvent.MOUSE_PRESSED)
			{
				if (e.getButton() == InputEvent.LEFT_BUTTON)
				{
					// A left click is ignored when x is below 890 and either the quest window is
					// visible or x is below 400. For example, x = 500 closes the panel while the
					// quest window is hidden but is ignored while it is visible.
					if (e.getX() < 890 && (Singletons.questWindow.isVisible() || e.getX() < 400))
					{
						return;
					}
					
					// A click that passes the position test closes the current town panel and
					// gives focus back to the town window.
					Singletons.townWindow.hideCurrentWindow();
					gfx.requestFocus(Singletons.townWindow.getFocusTarget());
				}
			}
			else if (e.getID() == InputEvent.FOCUS_LOST)
			{
				// A pending focus request is cancelled when there is none, or when it targets the
				// game screen's focus target.
				if (gfx.getFocusRequester() == null || gfx.getFocusRequester() == Singletons.gameScreen.getFocusTarget(true))
				{
					gfx.cancelFocusRequest();
				}
			}
		}
		
		/// <summary>
		/// Builds the offer list in a fixed order with one independent availability check per
		/// quest, so it holds zero to ten entries. Each side quest records its own start or spawn
		/// event, and every entry has a cost of 0.
		/// </summary>
		private List<QuestData> getAvailableQuests()
		{
			List<QuestData> quests = new List<QuestData>();
			
			if (isArtificerQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestArtificer", QuestType.Artificer, QuestIcon.Artificer, Localization.getString(StrCat.Quests, "Bandits' Hideout"), Localization.getString(StrCat.Quests, Localization.ARTIFICER_DESC), Localization.getString(StrCat.Quests, "Consider him shaved!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_ARTIFICER), 0, Rogue.Logic.Creatures.Player.GameEvent.ARTIFICER_SPAWNED);
				quests.Add(quest);
			}
			
			if (isEqualizerQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestEqualizer", QuestType.Equalizer, QuestIcon.Equalizer, Localization.getString(StrCat.Quests, "Ancient Sewer"), Localization.getString(StrCat.Quests, Localization.EQUALIZER_DESC), Localization.getString(StrCat.Quests, "Yeah, yeah, I'm going!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_EQUALIZER), 0, Rogue.Logic.Creatures.Player.GameEvent.EQUALIZER_STARTED);
				quests.Add(quest);
			}
			
			if (isSpiderCaveQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestSpiderCave", QuestType.SpiderCave, QuestIcon.SpiderCave, Localization.getString(StrCat.Quests, "Spider Cave"), Localization.getString(StrCat.Quests, Localization.SPIDER_CAVE_DESC), Localization.getString(StrCat.Quests, "Itchy-bitchy die die!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_SPIDER_CAVE), 0, Rogue.Logic.Creatures.Player.GameEvent.SPIDER_CAVE_STARTED);
				quests.Add(quest);
			}
			
			if (isWorshippersQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestWorshippers", QuestType.Worshippers, QuestIcon.Worshippers, Localization.getString(StrCat.Quests, "Boarding School"), Localization.getString(StrCat.Quests, Localization.WORSHIPPERS_DESC), Localization.getString(StrCat.Quests, "I hope they have gold!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_WORSHIPPERS), 0, Rogue.Logic.Creatures.Player.GameEvent.WORSHIPPERS_STARTED);
				quests.Add(quest);
			}
			
			if (isBaltharQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestBalthar", QuestType.Balthar, QuestIcon.Balthar, Localization.getString(StrCat.Quests, "Ye Olde Books"), Localization.getString(StrCat.Quests, Localization.BALTHAR_DESC), Localization.getString(StrCat.Quests, "Do I have to baby sit?"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_BALTHAR), 0, Rogue.Logic.Creatures.Player.GameEvent.BALTHAR_SPAWNED);
				quests.Add(quest);
			}
			
			if (isStealerQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestStealer", QuestType.Stealer, QuestIcon.Stealer, Localization.getString(StrCat.Quests, "The Blood Bawl"), Localization.getString(StrCat.Quests, Localization.STEALER_DESC), Localization.getString(StrCat.Quests, "Early retirement, got it!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_STEALER), 0, Rogue.Logic.Creatures.Player.GameEvent.STEALER_SPAWNED);
				quests.Add(quest);
			}
			
			if (isMarksmanQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestMarksman", QuestType.Marksman, QuestIcon.Marksman, Localization.getString(StrCat.Quests, "Hangman's River"), Localization.getString(StrCat.Quests, Localization.MARKSMAN_DESC), Localization.getString(StrCat.Quests, "Going postal, gotcha!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_MARKSMAN), 0, Rogue.Logic.Creatures.Player.GameEvent.MARKSMAN_SPAWNED);
				quests.Add(quest);
			}
			
			if (isGurmurQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestGurmur", QuestType.Gurmur, QuestIcon.Gurmur, Localization.getString(StrCat.Quests, "Cultists' Lair"), Localization.getString(StrCat.Quests, Localization.GURMUR_DESC), Localization.getString(StrCat.Quests, "How hard can it be?!?"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_GURMUR), 0, Rogue.Logic.Creatures.Player.GameEvent.GURMUR_SPAWNED);
				quests.Add(quest);
			}
			
			if (isNabonQuestAvailable())
			{
				QuestData quest = new QuestData("sideQuestNabon", QuestType.Nabon, QuestIcon.Nabon, Localization.getString(StrCat.Quests, "Nabon's Castle"), Localization.getString(StrCat.Quests, Localization.NABON_DESC), Localization.getString(StrCat.Quests, "Heh, sure, I got this!"), Localization.getString(StrCat.Quests, "Accept the quest"), Localization.getString(StrCat.Quests, Localization.SPAWN_NABON), 0, Rogue.Logic.Creatures.Player.GameEvent.NABON_SPAWNED);
				quests.Add(quest);
			}
			
			if (isMainQuestAvailable())
			{
				// The ruler's gender picks the queen or king label. That label fills in the
				// description and the challenge button text. Unlike the side quests, this entry
				// carries the UNDEFINED event.
				string castleMaster = Singletons.king.isFemale() ? Localization.getString(StrCat.Quests, Localization.THE_QUEEN) : Localization.getString(StrCat.Quests, Localization.THE_KING);
				QuestData quest = new QuestData("mainQuestCastle", QuestType.MainQuest, QuestIcon.MainQuest, Localization.getString(StrCat.Quests, "Frostmourn Keep"), Localization.getString(StrCat.Quests, Localization.MAIN_QUEST_DESC, castleMaster), Localization.getString(StrCat.Quests, "I was born to do this!"), Localization.getString(StrCat.Quests, "Challenge %s", castleMaster), Localization.getString(StrCat.Quests, Localization.CHALLENGE_KING, Singletons.king.getLocalizedName()), 0, Rogue.Logic.Creatures.Player.GameEvent.UNDEFINED);
				quests.Add(quest);
			}
			
			return quests;
		}
		
		/// <summary>
		/// Offered from level 5 until it has been spawned or killed, and only while the
		/// CRAFTALICIOUS achievement is not completed. For example, a level 12 player without that
		/// achievement may see Artificer and Gurmur, but none of the quests that require the
		/// achievement.
		/// </summary>
		private bool isArtificerQuestAvailable()
		{
			return Singletons.player.getLevel() >= 5 && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.ARTIFICER_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.ARTIFICER_KILLED) && !Achievements.isCompleted(Heritage.CRAFTALICIOUS);
		}
		
		private bool isEqualizerQuestAvailable()
		{
			// Requires the achievement and common literacy plus at least one of celestial,
			// draconic or infernal literacy. It stays offered until the quest is started or
			// finished.
			if (Achievements.isCompleted(Heritage.CRAFTALICIOUS) && Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON) && (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_CELESTIAL) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_DRACONIC) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_INFERNAL)) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.EQUALIZER_STARTED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.EQUALIZER_FINISHED))
			{
				return true;
			}
			
			return false;
		}
		
		private bool isSpiderCaveQuestAvailable()
		{
			// Uses the same achievement and literacy gate as the Equalizer check, with the Spider
			// Cave start and finish events.
			if (Achievements.isCompleted(Heritage.CRAFTALICIOUS) && Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON) && (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_CELESTIAL) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_DRACONIC) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_INFERNAL)) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.SPIDER_CAVE_STARTED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.SPIDER_CAVE_FINISHED))
			{
				return true;
			}
			
			return false;
		}
		
		private bool isWorshippersQuestAvailable()
		{
			// Uses the same achievement and literacy gate again, with the Worshippers start and
			// finish events.
			if (Achievements.isCompleted(Heritage.CRAFTALICIOUS) && Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_COMMON) && (Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_CELESTIAL) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_DRACONIC) || Singletons.player.isTalentKnown(Rogue.Logic.Knowledge.Talents.LITERACY_INFERNAL)) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.WORSHIPPERS_STARTED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.WORSHIPPERS_FINISHED))
			{
				return true;
			}
			
			return false;
		}
		
		private bool isBaltharQuestAvailable()
		{
			// Needs the THE_HOARD flag, the achievement and at least level 10. It stops once
			// Balthar has been spawned or killed.
			return Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS) && Singletons.player.getLevel() >= 10 && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.BALTHAR_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.BALTHAR_KILLED);
		}
		
		private bool isStealerQuestAvailable()
		{
			// Same flag and achievement as Balthar, but level 20 or more, and both equipped slots
			// 7 and 8 must hold an item.
			return Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS) && Singletons.player.getLevel() >= 20 && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.STEALER_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.STEALER_KILLED) && Singletons.player.getEquippedItem(7) != null && Singletons.player.getEquippedItem(8) != null;
		}
		
		private bool isMarksmanQuestAvailable()
		{
			// Has no level requirement. It needs more talent choices than known talents, the
			// talent value shown not yet known, and a non-null result from getVacantLocation(2, 3)
			// on the player's item array.
			return Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.MARKSMAN_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.MARKSMAN_FINISHED) && Singletons.player.getTalentChoices() > Singletons.player.getNumberOfKnownTalents() && !Singletons.player.isTalentKnown(134217728L) && Singletons.player.getItemArray().getVacantLocation(2, 3) != null;
		}
		
		private bool isGurmurQuestAvailable()
		{
			// Needs level 10 or more and no achievement. It stops once Gurmur has been spawned or
			// killed.
			return Singletons.player.getLevel() >= 10 && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.GURMUR_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.GURMUR_KILLED);
		}
		
		private bool isNabonQuestAvailable()
		{
			return Singletons.player.getLevel() >= 20 && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.NABON_SPAWNED) && !Singletons.player.isCompleted(Rogue.Logic.Creatures.Player.GameEvent.NABON_KILLED);
		}
		
		private bool isMainQuestAvailable()
		{
			// Depends only on level. No completion event is checked, so from level 20 on it is
			// offered on every tick.
			return Singletons.player.getLevel() >= 20;
		}
	}
}
