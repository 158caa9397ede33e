/*
 * Shows the inn panel, whose single button charges a fixed price to restore the player and refresh
 * the town, marking the dungeon-reset event. After a successful rest, if carried plus stored gold
 * covers the traveler price, a Monster Hunt quest for a randomly chosen traveler is offered
 * through the shared quest window. Focus handling follows the reset panel but with one button:
 * traversal enters the quest window when it is shown, otherwise the event goes to the parent
 * TownWindow and focus returns to the game screen.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;

namespace Rogue.Gfx.Windows
{
	public class TavernWindow: ServiceWindow, InputListener
	{
		/// <summary>
		/// Rows are indexed by the Traveler value. Column 0 holds the indefinite name key and
		/// column 1 the definite one, and both are looked up through Localization. feastAndRest
		/// casts RNG.random(14) to Traveler and uses it as the row index, so the row count and that
		/// argument must stay in step.
		/// </summary>
		private static string[,] TRAVELERS =
		{
			{"a cave bear", "the cave bear"},
			{"a drake", "the drake"},
			{"a floater", "the floater"},
			{"a glutopod", "the glutopod"},
			{"an infernal", "the infernal"},
			{"a mamalob", "the mamalob"},
			{"a wraith", "the wraith"},
			{"a banshee", "the banshee"},
			{"an elemental", "the elemental"},
			{"an elemental", "the elemental"},
			{"an elemental", "the elemental"},
			{"an elemental", "the elemental"},
			{"a troll", "the troll"},
			{"a demonrat", "the demonrat"}
		};
		
		private ButtonAnim restButton;
		
		public TavernWindow(): base("TavernWindow", 280, 0, 560, 620)
		{
			setDescription(Localization.getString(StrCat.GUIDesc, Localization.FROSTMOURN_INN));
			
			restButton = new ButtonAnim("RestButton", null, 0, 16, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
			// The price in the label is formatted once, here, from getRestCost.
			restButton.setText(Localization.getString(StrCat.GUITown, "Feast and rest (%dg)", getRestCost()));
			restButton.addInputListener(this);
			restButton.setEnabled(true);
			addChild(restButton);
		}
		
		public override AnimObject getFocusTarget()
		{
			return restButton;
		}
		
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
			
			gfx.requestFocus(restButton);
		}
		
		public override void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT)
			{
				string actionCommand = e.getText();
				
				if (actionCommand != null) // AWT INPUT EVENT
				{
					if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
					{
						// With one button, forward and backward traversal both go to the quest
						// window when it is shown, or otherwise leave the panel.
						if (e.getSource() == restButton)
						{
							if (Singletons.questWindow.isVisible())
							{
								gfx.requestFocus(Singletons.questWindow.getForwardFocusTarget());
							}
							else
							{
								((TownWindow)getParent()).handleInputEvent(e);
								gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
							}
						}
					}
					else if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
					{
						if (e.getSource() == restButton)
						{
							if (Singletons.questWindow.isVisible())
							{
								gfx.requestFocus(Singletons.questWindow.getBackwardFocusTarget());
							}
							else
							{
								((TownWindow)getParent()).handleInputEvent(e);
								gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
							}
						}
					}
					else if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
					{
						((TownWindow)getParent()).handleInputEvent(e);
						gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
					}
				}
				else // ANIM MOUSE EVENT
				{
					if (e.getSource() == restButton)
					{
						// A mouse activation of the button is the only caller of feastAndRest.
						feastAndRest();
					}
				}
			}
			else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
			{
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
					// A left click is ignored when it falls in the left region (x below 930, and
					// x below 440 unless the quest window is visible) or outside the vertical
					// band. Any other left click closes the panel.
					if (((Singletons.questWindow.isVisible() || e.getX() < 440) && e.getX() < 930) || e.getY() < -620 || e.getY() >= 60)
					{
						return;
					}
					
					Singletons.townWindow.hideCurrentWindow();
					gfx.requestFocus(Singletons.townWindow.getFocusTarget());
				}
			}
			else if (e.getID() == InputEvent.FOCUS_LOST)
			{
				if (gfx.getFocusRequester() == null || gfx.getFocusRequester() == Singletons.gameScreen.getFocusTarget(true))
				{
					gfx.cancelFocusRequest();
				}
			}
		}
		
		private int getRestCost()
		{
			return 50;
		}
		
		/// <summary>
		/// Used both as the affordability threshold and as the price stored in the offered quest.
		/// </summary>
		private int getTravelerCost()
		{
			return 100;
		}
		
		private void feastAndRest()
		{
			int restCost = getRestCost();
			
			// When the coins cannot be removed, nothing about the player changes; only the log
			// message and the sound below run.
			if (Singletons.player.getItemArray().removeGoldCoins(restCost))
			{
				// Each paid rest raises the encounter modifier by one.
				Singletons.player.setEncounterModifier(Singletons.player.getEncounterModifier() + 1);
				Singletons.player.setHunger(1799);
				Singletons.player.setThirst(1799);
				// Adjusts health and energy by the gap to their maximum, so both end full. For
				// example, max health 80 and current health 35 gives an adjustment of +45.
				Singletons.player.adjustHealth(Singletons.player.getMaxHealth() - Singletons.player.getHealth(), null);
				Singletons.player.adjustEnergy(Singletons.player.getMaxEnergy() - Singletons.player.getEnergy());
				
				// The traveler is chosen before the affordability check, so it changes on every
				// paid rest even when no quest is offered.
				Singletons.setTraveler((Traveler)RNG.random(14));
				
				Singletons.createMerchandise();
				Singletons.player.setCompleted(Rogue.Logic.Creatures.Player.GameEvent.RESET_DUNGEON, true);
				
				Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You feast and rest in the inn as time passes by."));
				Singletons.townWindow.updateButtonStates();
				
				updateGoldSpent(restCost);
				
				// Checked after the rest cost has been deducted. For example, 140 carried and 0
				// stored leaves 90 after paying 50, which is below 100, so the quest window is
				// hidden instead.
				if ((Singletons.player.getItemArray().getCombinedGoldCoins() + Statistics.get(Statistic.GOLD_STORED)) >= getTravelerCost())
				{
					List<QuestData> quests = new List<QuestData>();
					string randomName = Localization.getString(StrCat.Travelers, TRAVELERS[(int)Singletons.getTraveler(), 0]);
					string randomNameDefinitive = Localization.getString(StrCat.Travelers, TRAVELERS[(int)Singletons.getTraveler(), 1]);
					// The quest icon is the traveler value cast directly, the quest ID is null,
					// and the entry carries the 100 gold price.
					QuestData quest = new QuestData(null, QuestType.Traveler, (QuestIcon)Singletons.getTraveler(), Localization.getString(StrCat.Quests, "Monster Hunt"), Localization.getString(StrCat.Quests, Localization.TRAVELER_DESC, randomName, randomNameDefinitive), Localization.getString(StrCat.Quests, "I got plenty of money!"), Localization.getString(StrCat.Quests, "Pay the price (%dg)", getTravelerCost()), Localization.getString(StrCat.Quests, Localization.SPAWN_TRAVELER, randomNameDefinitive), getTravelerCost(), Rogue.Logic.Creatures.Player.GameEvent.UNDEFINED);
					quests.Add(quest);
					
					// restButton is passed in both widget positions because this panel has no
					// second focusable control.
					Singletons.questWindow.show(quests, restButton, restButton, true);
				}
				else
				{
					Singletons.questWindow.setVisible(false);
				}
			}
			else
			{
				Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't afford to feast and rest in the inn."));
				SoundDefines.playSound(Sound.CantUse, null, null);
				return;
			}
		}
	}
}
