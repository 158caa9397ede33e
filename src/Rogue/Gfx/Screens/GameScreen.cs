/*
 * Builds and runs the in-game screen. The constructor creates every in-game panel and window as a
 * child and stores most of them in Singletons, which is how other code reaches them. Showing or
 * hiding the screen starts or stops music and the dungeon view. enterGame and exitGame attach and
 * detach this object as a listener on the player and bracket a play session. handleInputEvent
 * receives keyboard, mouse, gamepad and trigger input, branches on GameLogic's state, and sends
 * each press to a handler that checks open windows and the player's condition before calling
 * GameLogic. Player events come back through handleCreatureEvent, which raises floating combat
 * text, refreshes status effects and opens the ability window.
 */
using Jaldalin.Gfx.Anims;
using Jaldalin.Gfx;
using Rogue.Gfx.Anims;
using Rogue.Gfx.Windows;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Rogue.Logic;
using static Rogue.Sound;
using System.Collections.Generic;
using UnityEngine;

namespace Rogue.Gfx.Screens
{
	/// <summary>
	/// Acts as a layer of child anims. It gets input through its screenShadow child, which
	/// registers this object as its listener. It gets player events only once enterGame has added
	/// it to the player's creature listeners.
	/// </summary>
	public class GameScreen : LayerAnim, InputListener, CreatureListener
	{
		/// <summary>
		/// Size of the fixed pool of floating combat texts. When every pooled text is visible,
		/// showCombatText drops the new text rather than growing the pool.
		/// </summary>
		public const int COMBAT_TEXT_ANIMS = 32;
		/// <summary>
		/// Full-screen image that takes focus and passes its input back to this screen.
		/// getFocusTarget returns it whenever neither the town window nor the ability window is
		/// shown.
		/// </summary>
		private ScreenAnim screenShadow;
		private CombatTextAnim[] combatTextAnims;
		/// <summary>
		/// Status effect display, refreshed from enterGame and from the player's effect, shape and
		/// level events.
		/// </summary>
		private EffectAnim statusEffects;
		/// <summary>
		/// The ability and talent gain windows are private rather than in Singletons. Other code
		/// reaches them only through showTrainer and the player event handler.
		/// </summary>
		private AbilityGainWindow abilityGainWindow;
		private TalentGainWindow talentGainWindow;
		/// <summary>
		/// Set when a mouse press closed a window. Held repeats of that press and its release then
		/// skip all map actions. Cleared at the start of every new MOUSE_PRESSED.
		/// </summary>
		private bool windowHidden;

		public GameScreen() : base("GameScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
		{
			// Runs the overridden setVisible before any child exists. Its null checks make that
			// work, but it still calls Singletons.areaAnim, which must already be set before this
			// screen is built.
			setVisible(false);

			// The town window is placed 60 pixels higher on screens at least 1200 pixels tall, and
			// at 0 otherwise.
			Singletons.townWindow = new TownWindow(-700, (screenHeight >= 1200 ? -60 : 0));
			addChild(Singletons.townWindow);

			screenShadow = new ScreenAnim("ScreenShadow", "rogue/images/interface/"+"screenShadow");
			// Input reaching the shadow image is passed to handleInputEvent. Being focusable is
			// what lets requestFocus land on it.
			screenShadow.addInputListener(this);
			screenShadow.setFocusable(true);
			screenShadow.setTickDelay(true);
			// Z offsets order these layered children: shadow at 0.35, map cursor at 0.4, combat
			// text layer at 1.0 and gamepad help at 1.5.
			screenShadow.setZOffset(+0.35f);
			addChild(screenShadow);

			Singletons.cursorAnim = new CursorAnim();
			Singletons.cursorAnim.setVisible(false);
			Singletons.cursorAnim.setZOffset(+0.4f);
			addChild(Singletons.cursorAnim);
			
			// Zero-sized layer aligned to the centre. Pooled combat texts are placed relative to
			// it, using the offsets from the player that showCombatText passes.
			LayerAnim combatTextLayer = new LayerAnim("CombatTextLayer", 0, 0, 0, 0, Align.Center);
			combatTextLayer.setZOffset(+1.0f);
			addChild(combatTextLayer);
			
			// All pooled texts start hidden, because showCombatText uses isVisible as its
			// free-slot test.
			combatTextAnims = new CombatTextAnim[COMBAT_TEXT_ANIMS];
			for (int i = 0; i < COMBAT_TEXT_ANIMS; i++)
			{
				combatTextAnims[i] = new CombatTextAnim("CombatTextAnim"+i);
				combatTextAnims[i].setVisible(false);
				combatTextLayer.addChild(combatTextAnims[i]);
			}
			
			statusEffects = new EffectAnim();
			addChild(statusEffects);

			Singletons.combatLog = new CombatLogAnim();
			addChild(Singletons.combatLog);

			Singletons.console = new ConsoleAnim();
			addChild(Singletons.console);
			
			Singletons.lootTipWindow = new LootTipWindow();
			addChild(Singletons.lootTipWindow);

			Singletons.spellbookWindow = new SpellbookWindow();
			addChild(Singletons.spellbookWindow);
			
			Singletons.lootWindow = new LootWindow();
			addChild(Singletons.lootWindow);
			
			Singletons.enchantWindow = new EnchantWindow();
			addChild(Singletons.enchantWindow);

			// The dialogue window starts hidden and is opened later, for tutorials among other
			// uses.
			Singletons.dialogueWindow = new DialogueWindow(0, 400 - 209, Align.Bottom);
			Singletons.dialogueWindow.setVisible(false);
			addChild(Singletons.dialogueWindow);

			Singletons.inventoryWindow = new InventoryWindow();
			addChild(Singletons.inventoryWindow);

			Singletons.healthBarAnim = new HealthBarAnim();
			addChild(Singletons.healthBarAnim);

			Singletons.triggerBarAnim = new TriggerBarAnim();
			addChild(Singletons.triggerBarAnim);

			Singletons.functionBarAnim = new FunctionBarAnim();
			addChild(Singletons.functionBarAnim);

			Singletons.statusBarAnim = new StatusBarAnim();
			addChild(Singletons.statusBarAnim);

			// The level-up text starts hidden. handleCreatureEvent shows it on LEVEL_GAINED and
			// hides it again if the player dies.
			Singletons.infoTextAnim = new InfoTextAnim(-240);
			Singletons.infoTextAnim.setVisible(false);
			addChild(Singletons.infoTextAnim);
			
			Singletons.highscoreWindow = new HighscoreWindow(0, 40);
			Singletons.highscoreWindow.setVisible(false);
			addChild(Singletons.highscoreWindow);

			Singletons.achievementWindow = new AchievementWindow(0, 40);
			Singletons.achievementWindow.setVisible(false);
			addChild(Singletons.achievementWindow);

			// Both gain windows start hidden. setVisible also hides them every time the screen's
			// visibility changes.
			abilityGainWindow = new AbilityGainWindow(0, 40);
			abilityGainWindow.setVisible(false);
			addChild(abilityGainWindow);
			
			talentGainWindow = new TalentGainWindow(0, 40);
			talentGainWindow.setVisible(false);
			addChild(talentGainWindow);

			Singletons.manualWindow = new ManualWindow(20, 0);
			Singletons.manualWindow.setVisible(false);
			addChild(Singletons.manualWindow);
			
			// The gamepad help picture has two variants, chosen once at construction from
			// Localization.isChinese.
			string gamepadInfoFile = Localization.isChinese() ? "rogue/images/interface/"+"gamepadInfo1" : "rogue/images/interface/"+"gamepadInfo0";
			Singletons.gamepadInfo = new ImageAnim("GamepadInfo", gamepadInfoFile, 0, 0, Align.Center);
			Singletons.gamepadInfo.setVisible(false);
			Singletons.gamepadInfo.setZOffset(1.5f);
			addChild(Singletons.gamepadInfo);
		}

		/// <summary>
		/// Chooses which child should hold focus: the town window's own target while that window is
		/// shown, else the ability window's target while it is shown, else the screen shadow. With
		/// ignoreLayers set, both windows are skipped and the shadow is returned.
		/// </summary>
		public AnimObject getFocusTarget(bool ignoreLayers = false)
		{
			if (!ignoreLayers)
			{
				if (Singletons.townWindow.isShown())
				{
					return Singletons.townWindow.getFocusTarget();
				}
				else if (abilityGainWindow.isShown())
				{
					return abilityGainWindow.getFocusTarget();
				}
			}
			
			return screenShadow;
		}

		/// <summary>
		/// Picks the music for the current state, in priority order. Completed FINAL_PHASE_4 wins
		/// everywhere. During an encounter or quest in an area, a living boss's track comes next,
		/// then action music. Every other case gets the normal screen music.
		/// </summary>
		public Music getCurrentMusic()
		{
			// This check comes before the area and encounter checks, so it outranks every boss
			// track, in town or in a dungeon.
			if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
			{
				return Music.HeroScreen;
			}
			else
			{
				if (Singletons.area != null)
				{
					// Boss tracks are checked in a fixed order, so the earlier check wins if two
					// bosses are alive at once. For example, Balthar spawned and not killed beats
					// a living Stealer.
					if (Singletons.player.isEncounterInProgress() || Singletons.player.isQuestInProgress())
					{
						if (Singletons.player.isCompleted(Player.GameEvent.BALTHAR_SPAWNED) && !Singletons.player.isCompleted(Player.GameEvent.BALTHAR_KILLED))
						{
							return Music.AxBalthar;
						}
						else if (Singletons.player.isCompleted(Player.GameEvent.STEALER_SPAWNED) && !Singletons.player.isCompleted(Player.GameEvent.STEALER_KILLED))
						{
							return Music.AxStealer;
						}
						else if (Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_SPAWNED) && !Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_KILLED) || Singletons.player.isCompleted(Player.GameEvent.SKALDIR_2_SPAWNED) && !Singletons.player.isCompleted(Player.GameEvent.SKALDIR_2_KILLED))
						{
							return Music.AxSkaldir;
						}
						else if (Singletons.player.isCompleted(Player.GameEvent.MARKSMAN_SPAWNED) && !Singletons.player.isCompleted(Player.GameEvent.MARKSMAN_FINISHED))
						{
							return Music.AxMarksman;
						}
						else
						{
							return Music.ActionMusic;
						}
					}
				}
				
				// Reached when there is no area, or when neither an encounter nor a quest is in
				// progress.
				return Music.GameScreen;
			}
		}

		public override void setEnabled(bool enabled)
		{

		}

		/// <summary>
		/// Besides the base visibility, this switches between town and dungeon presentation,
		/// handles music and focus, and closes the side windows on both showing and hiding.
		/// </summary>
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);

			if (visible)
			{
				setEnabled(true);

				// The ability window is reset on every showing, before the town check.
				abilityGainWindow.reset();

				// In town, only the town window is shown; area view, music and background are left
				// as they are. Outside town, the town window is reset and the area view, music
				// from getCurrentMusic and the game background are switched on.
				if (Singletons.player.isCompleted(Player.GameEvent.IS_IN_TOWN))
				{
					Singletons.townWindow.show();
				}
				else
				{
					Singletons.townWindow.reset();
					Singletons.areaAnim.setVisible(true);
					SoundDefines.playMusic(getCurrentMusic());
					Singletons.client.setBackground(Background.GameScreen);
				}
				
				// Focus is requested after the town window has been told to show, so
				// getFocusTarget sees its current state and can send focus into it.
				gfx.requestFocus(getFocusTarget());
			}
			else
			{
				// Hiding stops music and the area view without touching the town window.
				SoundDefines.stopMusic();
				Singletons.areaAnim.setVisible(false);
			}
			
			// These null checks cover the call from the constructor, when these windows may not
			// exist yet.
			if (Singletons.spellbookWindow != null)
			{
				Singletons.spellbookWindow.setVisible(visible);
				// The spellbook and inventory follow the screen's visibility, but hide() is always
				// called as well, so neither comes back open.
				Singletons.spellbookWindow.hide();
			}
			
			if (Singletons.inventoryWindow != null)
			{
				Singletons.inventoryWindow.setVisible(visible);
				Singletons.inventoryWindow.hide();
			}
			
			// The loot window is only closed, never made visible here.
			if (Singletons.lootWindow != null)
			{
				Singletons.lootWindow.hide();
			}
			
			if (Singletons.healthBarAnim != null)
			{
				Singletons.healthBarAnim.setVisible(visible);
			}
			
			if (Singletons.statusBarAnim != null)
			{
				Singletons.statusBarAnim.setVisible(visible);
			}
			
			// Both gain windows and the gamepad help are hidden whichever way visibility changes.
			// abilityGainWindow is still null during the constructor's call, so this check matters
			// there.
			if (abilityGainWindow != null)
			{
				abilityGainWindow.setVisible(false);
			}
			
			if (talentGainWindow != null)
			{
				talentGainWindow.setVisible(false);
			}

			if (Singletons.gamepadInfo != null)
			{
				Singletons.gamepadInfo.setVisible(false);
			}
		}

		/// <summary>
		/// Starts a play session. It registers for player events, restores the bars and windows,
		/// creates a starting area if the player has none, centres the view and shows a pending
		/// tutorial. It ends by putting GameLogic into WaitForInput, the only state in which
		/// handleInputEvent runs its full dispatch.
		/// </summary>
		public void enterGame()
		{
			Singletons.player.addCreatureListener(this);
			
			Singletons.spellbookWindow.enterGame();
			Singletons.triggerBarAnim.enterGame();
			
			// The inventory cursor goes back to 0,0, and the map cursor and combat log are
			// cleared, so nothing carries over from an earlier session.
			Singletons.inventoryWindow.setCursorLocation(0, 0);
			Singletons.cursorAnim.clearData(true);
		    Singletons.combatLog.clear();
			// Effects are refreshed once here; after this they refresh only on player events.
			statusEffects.updateEffects();

			// With no area yet, a small CellMap area is created and the player is placed at its up
			// entrance.
			if (Singletons.area == null)
			{
				Area area = MapUtils.createArea(MapType.CellMap, MapSize.Small, 2, true);
				Location location = area.getEntranceUp();
				Singletons.setArea(area, location, true);

				// The companion is added only on the first turn of a run, when the player has no
				// friends and isCanisWoofus holds. If getRandomAdjacentLocation returns null,
				// there is no companion.
				if (Statistics.get(Statistic.TURNS_PLAYED) == 0 && (Singletons.player.getFriendCount() == 0 && Singletons.player.isCanisWoofus()))
				{
					location = Singletons.area.getRandomAdjacentLocation(location.x, location.y, false);
					if (location != null)
					{
						Creature friend = new Beast("Woof");
						if (friend != null)
						{
							Singletons.area.addCreature(friend, location.x, location.y);
							// The beast is set to target the player and lists the player as a
							// friend.
							friend.setTarget(new Target(Singletons.player));
							friend.addFriend(Singletons.player);
							
							if (Achievements.isWoofsCollar())
							{
								// The collar is added straight to the player's item array rather
								// than onto the ground.
								Item collar = Item.createItem("Dog Collar", true);
								Singletons.player.getItemArray().addItem(collar);
							}
						}
					}
				}
			}

			Singletons.areaAnim.setCenterOnCreature(Singletons.player);
			Singletons.areaAnim.showPrefabs();
			// At most one tutorial is shown per entry: the first of the three not yet completed.
			// INTRODUCTION_2 waits until INTRODUCTION_1 is done, and so on.
			if (!Achievements.isCompleted(Tutorial.INTRODUCTION_1))
			{
				Singletons.dialogueWindow.showTutorial(Tutorial.INTRODUCTION_1);
			}
			else if (!Achievements.isCompleted(Tutorial.INTRODUCTION_2))
			{
				Singletons.dialogueWindow.showTutorial(Tutorial.INTRODUCTION_2);
			}
			else if (!Achievements.isCompleted(Tutorial.MOVE_BUTTONS))
			{
				Singletons.dialogueWindow.showTutorial(Tutorial.MOVE_BUTTONS);
			}
			
			// Set last, after the area, view and tutorials are ready, because handleInputEvent
			// only dispatches normal commands in this state.
			GameLogic.setGameState(GameState.WaitForInput);
		}

		/// <summary>
		/// Undoes enterGame. It clears the cursor, tells the spellbook, trigger bar and town window
		/// that the session is over, and hides prefabs. Removing the listener is guarded so this
		/// also runs when there is no player.
		/// </summary>
		public void exitGame()
		{
			Singletons.cursorAnim.clearData(true);
			Singletons.spellbookWindow.exitGame();
			Singletons.triggerBarAnim.exitGame();
			
			Singletons.townWindow.exitGame();
			Singletons.areaAnim.hidePrefabs();
			
			if (Singletons.player != null)
			{
				Singletons.player.removeCreatureListener(this);
			}
		}

		/// <summary>
		/// Opens the private talent window for a trainer. This is the only way other code can show
		/// it.
		/// </summary>
		public void showTrainer(Trainer trainer)
		{
			talentGainWindow.show(trainer);
		}
		
		/// <summary>
		/// Shows floating text over a map cell, but only if the area knows that cell and
		/// SoundDefines.isWithinHearRange accepts it. The text goes to the first hidden pooled
		/// anim, at an offset from the player: with the player at (10,10) and text at (12,9), the
		/// offset is (2,-1). If all 32 are visible, nothing is shown.
		/// </summary>
		public void showCombatText(string text, Color32 color, int x, int y, int time = 1000)
		{
			if (Singletons.area != null && Singletons.area.isKnown(x, y))
			{
				if (SoundDefines.isWithinHearRange(new Location(x, y)))
				{
                    for (int i = 0; i < COMBAT_TEXT_ANIMS; i++)
	                {
                        if (!combatTextAnims[i].isVisible())
		                {
                            combatTextAnims[i].show(text, color, x - Singletons.player.getX(), y - Singletons.player.getY(), time);
                            break;
                        }
                    }
				}
			}
		}
		
		/// <summary>
		/// Plays the given track, action music by default, until finishAction is called.
		/// </summary>
		public void startAction(Music actionMusic = Music.ActionMusic)
		{
			SoundDefines.playMusic(actionMusic);
		}
		
		/// <summary>
		/// Returns to whatever getCurrentMusic picks, so a boss track resumes if that boss is still
		/// alive.
		/// </summary>
		public void finishAction()
		{
			SoundDefines.playMusic(getCurrentMusic());
		}

		/// <summary>
		/// GameLogic.update is not called while the town window is visible, so game logic does not
		/// advance in town.
		/// </summary>
		public override void update()
		{
			if (!Singletons.townWindow.isVisible())
			{
				GameLogic.update();
			}
		}

		/// <summary>
		/// Escape closes one thing per press, in priority order: pending cursor or talent action,
		/// then spellbook, then inventory (which also takes the loot window with it), then loot
		/// window. With nothing open, it opens the main menu.
		/// </summary>
		private void handleEscapeButton()
		{
			// A visible cursor or any selected talent counts as a pending action. Cancelling it
			// also stops channeling, quick movement and quick shooting.
			if (Singletons.cursorAnim.isVisible() || GameLogic.getTalent() != 0)
			{
				GameLogic.setTalent(0);
				Singletons.player.setChanneler(null);
				Singletons.player.setQuickMoving(false);
				Singletons.player.setQuickShooting(false);
				// The cursor's talent is read before clearData, which is why the clear comes last.
				// Finishing a quick shot calls skipTurn; any other cancel only logs a message.
				if (Singletons.cursorAnim.getTalent() == Talents.QUICK_SHOT)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Quick shot finished."));
					GameLogic.skipTurn();
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
				}
				Singletons.cursorAnim.clearData(false);
			}
			else if (Singletons.spellbookWindow.isShown())
			{
				// Closing the spellbook while channeling also stops the channel and logs the
				// cancel.
				if (Singletons.player.isChanneling())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
					Singletons.player.setChanneler(null);
				}
				Singletons.spellbookWindow.hide();
			}
			else if (Singletons.inventoryWindow.isShown())
			{	
				// Select, DeadlyThrow and BindRing are modes in which closing the inventory
				// abandons an action, so they log a cancel; other modes close silently.
				if (Singletons.inventoryWindow.getMode() == InventoryMode.Select || Singletons.inventoryWindow.getMode() == InventoryMode.DeadlyThrow || Singletons.inventoryWindow.getMode() == InventoryMode.BindRing)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
				}
				Singletons.inventoryWindow.hide();
				if (Singletons.lootWindow.isShown())
				{
					Singletons.lootWindow.hide();
				}
			}
			else if (Singletons.lootWindow.isShown())
			{
				Singletons.lootWindow.hide();
			}
			else
			{
				Singletons.client.handleGUIEvent(GUIEvent.MainMenu);
			}
		}

		/// <summary>
		/// The button index comes from F1..F5 minus F1, or from the gamepad help arrows (0 to 3).
		/// Presses are ignored while the town window, spellbook, inventory or dialogue is open.
		/// Index 0 opens the manual, 1 the highscores, 2 and 3 achievements with false and true,
		/// and 3 is ignored while Alt is held.
		/// </summary>
		public void handleFunctionButton(int button)
		{
			if (!Singletons.townWindow.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown() && !Singletons.dialogueWindow.isShown())
			{
				switch (button)
				{
					case 0:
					{
						Singletons.manualWindow.show();
						break;
					}
					
					case 1:
					{
						Singletons.highscoreWindow.show();
						break;
					}
					
					case 2:
					{
						Singletons.achievementWindow.show(false);
						break;
					}
					
					case 3:
					{
						if (!gfx.altPressed())
						{
							Singletons.achievementWindow.show(true);
						}
						break;
					}
					
					case 4:
					{
						Main.Tester.handleTestEvent();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Tab switches a trade inventory between Buy and Sell. Otherwise it closes the loot
		/// window, or with nothing open switches the hotkey group.
		/// </summary>
		private void handleTabButton()
		{
			if (Singletons.inventoryWindow.isShown())
			{
				if (Singletons.inventoryWindow.getMode() == InventoryMode.Buy)
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Sell);
					// Switching to Sell puts the inventory's selected item in the tip, and
					// switching to Buy puts the loot window's item there, so the tip matches the
					// list now in front.
					Singletons.lootTipWindow.setItem(Singletons.inventoryWindow.getItem());
					SoundDefines.playDefaultFocusSound();
				}
				else if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell)
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Buy);
					Singletons.lootTipWindow.setItem(Singletons.lootWindow.getItem());
					SoundDefines.playDefaultFocusSound();
				}
			}
			else if (Singletons.lootWindow.isShown())
			{
				Singletons.lootWindow.hide();
			}
			else
			{
				KeyConfig.toggleHotkeyGroup();
				gfx.playSound(FOCUS_SOUND);
			}
		}

		/// <summary>
		/// The loot key works as hold to show: pressed opens, released closes. Nothing happens
		/// while the map cursor is visible or the inventory is in Buy or a later mode, which relies
		/// on the order of InventoryMode. The spellbook is closed on both press and release.
		/// </summary>
		private void handleLootButton(bool pressed)
		{
			if (!Singletons.cursorAnim.isVisible() && Singletons.inventoryWindow.getMode() < InventoryMode.Buy)
			{
				if (Singletons.spellbookWindow.isShown())
				{
					Singletons.spellbookWindow.hide();
				}
				
				if (pressed)
				{
					if (!Singletons.lootWindow.isShown())
					{
						// Blinded, confused, polymorphed and shapeshifted are checked in that
						// order, so only the first matching reason is logged.
						if (Singletons.player.isBlinded())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't loot while blinded."));
							SoundDefines.playSound(Sound.CantUse);
						}
						else if (Singletons.player.isConfused())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't loot while confused."));
							SoundDefines.playSound(Sound.CantUse);
						}
						else if (Singletons.player.isPolymorphed())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't loot while polymorphed."));
							SoundDefines.playSound(Sound.CantUse);
						}
						else if (Singletons.player.isShapeshifted())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't loot while shapeshifted."));
							SoundDefines.playSound(Sound.CantUse);
						}
						else
						{
							Singletons.lootWindow.show(null);
						}
					}
				}
				else
				{
					if (Singletons.lootWindow.isShown())
					{
						Singletons.lootWindow.hide();
					}
				}
			}
		}

		/// <summary>
		/// Shows the player's stats in the default tooltip, 240 wide. It sits left of the inventory
		/// with a 10 pixel gap and 155 pixels below its top. It stays until the Pri_Use key, right
		/// bumper or right trigger is released.
		/// </summary>
		private void handlePrimaryUseButton()
		{
			if (Singletons.inventoryWindow.isShown())
			{
				ToolTipAnim.defaultToolTip.setText(Singletons.player.getStatsString(), 240);
				ToolTipAnim.defaultToolTip.setVisible(true);
				ToolTipAnim.defaultToolTip.setPosition(Singletons.inventoryWindow.getScreenX()-ToolTipAnim.defaultToolTip.getWidth()-10, Singletons.inventoryWindow.getScreenY()+155);
			}
		}

		/// <summary>
		/// Combat history is shown while Sec_Use is held and hidden on its release, unless the
		/// spellbook or inventory is open.
		/// </summary>
		private void handleSecondaryUseButton()
		{
			if (!Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				Singletons.combatLog.showHistory();
			}
		}

		/// <summary>
		/// Enter goes to the first consumer in order: map cursor, spellbook, enchant window, loot
		/// window, inventory, then the game itself. The loot window and inventory take it only at
		/// opacity exactly 1; below that, the press falls through.
		/// </summary>
		private void handleEnterButton()
		{
			if (Singletons.cursorAnim.isVisible())
			{
				Singletons.cursorAnim.finishCursorAction();
			}
			else if (Singletons.spellbookWindow.isShown())
			{
				Singletons.spellbookWindow.handleEnterButton();
			}
			else if (Singletons.enchantWindow.isShown())
			{
				Singletons.enchantWindow.handleEnterButton();
			}
			else if (Singletons.lootWindow.isShown() && Singletons.lootWindow.getOpacity() == 1)
			{
				Singletons.lootWindow.handleEnterButton(false);
			}
			else if (Singletons.inventoryWindow.isShown() && Singletons.inventoryWindow.getOpacity() == 1)
			{
				Singletons.inventoryWindow.handleEnterButton();
			}
			else
			{
				// GameLogic.enter is throttled. It runs only if more than 2000 Sequencer time
				// units have passed since the last run, which is stored in Singletons.entryTime.
				// With entryTime 5000, a press at 6500 is ignored and one at 7001 runs.
				if (Sequencer.getCurrentTime() > Singletons.entryTime + 2000)
				{
					Singletons.entryTime = Sequencer.getCurrentTime();
					GameLogic.enter();
				}
			}
		}
		
		/// <summary>
		/// Sends one step dx,dy, each from -1 to 1, to the first consumer: map cursor, spellbook,
		/// enchant window, opaque loot window, opaque inventory. After those come item use with
		/// Ctrl or forceUse, log scrolling with Shift, and otherwise a move. The forceUse check
		/// comes after the windows, so an open window still takes the step.
		/// </summary>
		private void handleMoveButton(int dx, int dy, bool forceUse = false)
		{
			if (Singletons.cursorAnim.isVisible())
			{
				Singletons.cursorAnim.move(dx, dy);
			}
			else if (Singletons.spellbookWindow.isShown())
			{
				Singletons.spellbookWindow.moveCursor(dx, dy);
			}
			else if (Singletons.enchantWindow.isShown())
			{
				Singletons.enchantWindow.moveCursor(dx, dy);
			}
			else if (Singletons.lootWindow.isShown() && Singletons.lootWindow.getOpacity() == 1)
			{
				Singletons.lootWindow.moveCursor(dx, dy);
			}
			else if (Singletons.inventoryWindow.isShown() && Singletons.inventoryWindow.getOpacity() == 1)
			{
				Singletons.inventoryWindow.moveCursor(dx, dy);
			}
			else if (gfx.ctrlPressed() || forceUse)
			{
				GameLogic.use(dx, dy);
			}
			else if (gfx.shiftPressed())
			{
				if (dx == 0 && dy == -1)
				{
					Singletons.combatLog.handleKeyUp();
				}
				else if (dx == 0 && dy == 1)
				{
					Singletons.combatLog.handleKeyDown();
				}
				else if (dx == 1 && dy == -1)
				{
					Singletons.combatLog.handlePageUp();
				}
				else if (dx == 1 && dy == 1)
				{
					Singletons.combatLog.handlePageDown();
				}
				else if (dx == -1 && dy == -1)
				{
					Singletons.combatLog.handleHomeKey();
				}
				else if (dx == -1 && dy == 1)
				{
					Singletons.combatLog.handleEndKey();
				}
			}
			else
			{
				GameLogic.move(dx, dy);
			}
		}

		/// <summary>
		/// Resting is blocked while the cursor, spellbook or inventory is up. The Ctrl state is
		/// passed straight to GameLogic.rest.
		/// </summary>
		private void handleRestButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				GameLogic.rest(gfx.ctrlPressed());
			}
		}
		
		/// <summary>
		/// With the spellbook closed, the hotkey fires its assigned entry. With the spellbook open,
		/// it instead assigns the spellbook's current selection to that hotkey.
		/// </summary>
		public void handleHotkeyButton(int hotkey)
		{
			if (!Singletons.spellbookWindow.isShown())
			{
				Singletons.spellbookWindow.handleHotkeyButton(hotkey, false);
			}
			else
			{
				Singletons.spellbookWindow.setHotkey(hotkey);
			}
		}

		/// <summary>
		/// Jumping is two steps. After the checks pass, GameLogic moves to WaitForJump, and the
		/// WaitForJump branch of handleInputEvent then reads one direction or a cancel.
		/// </summary>
		private void handleJumpButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				// Snared and swimming are read through Actions; the rest are read from the player.
				// The first matching condition wins.
				if (Actions.isSnared(Singletons.player))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't jump while snared."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't jump while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't jump while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isLevitated())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't jump while levitated."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Actions.isSwimming(Singletons.player))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't jump while swimming."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.getEnergy() == 0 && !Singletons.player.hasLegendaryEffect(Weapon.LEAP_OF_FAITH))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You are too tired to jump at the moment."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Press %s, %s, %s, or %s, to jump at the selected direction.", "$7[Up]$0", "$7[Down]$0", "$7[Left]$0", "$7[Right]$0"));
					SoundDefines.playDefaultClickSound();
					GameLogic.setGameState(GameState.WaitForJump);
				}
			}
		}
		
		/// <summary>
		/// Switches weapon sets when the inventory is closed or in an equippable mode. In any other
		/// inventory mode nothing happens and nothing is logged.
		/// </summary>
		private void handleSwapButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't swap items while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't swap items while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't swap items while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't swap items while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (!Singletons.inventoryWindow.isShown() || Singletons.inventoryWindow.isEquippableMode())
				{
					Singletons.inventoryWindow.toggleWeaponSet();
				}
			}
		}
		
		/// <summary>
		/// With no cursor, toggles the inventory in Equip mode and closes the spellbook. With a
		/// Cast or Scroll cursor whose effect targets an item (TargetType.Select), it opens the
		/// inventory in Select mode and hides the cursor without clearing it, so the item is picked
		/// there. Other cursor types do nothing.
		/// </summary>
		private void handleEquipButton()
		{
			if (!Singletons.cursorAnim.isVisible())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't equip or use items while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't equip or use items while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't equip or use items while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't equip or use items while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Equip);
					if (Singletons.spellbookWindow.isShown())
					{
						Singletons.spellbookWindow.hide();
					}
				}
			}
			else if (Singletons.cursorAnim.getType() == CursorType.Cast)
			{
				if (Spells.getTargetType(Singletons.cursorAnim.getSpell()) == TargetType.Select)
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Select);
					Singletons.cursorAnim.setVisible(false);
				}
			}
			else if (Singletons.cursorAnim.getType() == CursorType.Scroll)
			{
				// The is-check guards the cast to Scroll, so a non-scroll item under a Scroll
				// cursor is ignored.
				if (Singletons.cursorAnim.getItem() is Scroll && Scrolls.getTargetType(((Scroll)Singletons.cursorAnim.getItem()).getEffect()) == TargetType.Select)
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Select);
					Singletons.cursorAnim.setVisible(false);
				}
			}
		}
		
		/// <summary>
		/// In Fetch mode, the loot window's stash is sorted, with no condition checks. Otherwise
		/// the player's inventory is sorted, but only in an equippable mode with no cursor or
		/// spellbook up.
		/// </summary>
		private void handleSortButton()
		{
			if (Singletons.inventoryWindow.getMode() == InventoryMode.Fetch)
			{
				if (Singletons.lootWindow.sortItems())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Stash box sorted successfully."));
					SoundDefines.playSound(Sound.LootItem, Singletons.player);
				}
			}
			else if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && Singletons.inventoryWindow.isEquippableMode())
			{
				// Filled by a failed sortItems. Every item left in it is then dropped on the
				// player's cell, each with a sound and a log line.
				List<Item> items = new List<Item>();

				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't sort items while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't sort items while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't sort items while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't sort items while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.inventoryWindow.sortItems(items))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Inventory sorted successfully."));
					SoundDefines.playSound(Sound.LootItem, Singletons.player);
				}
				else
				{
					// An empty list after a failed sort logs nothing at all.
					if (items.Count > 0)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Something went wrong while sorting the inventory."));

						if (Singletons.area != null)
						{
							int x = Singletons.player.getX();
							int y = Singletons.player.getY();
							
							for (int i = 0; i < items.Count; i++)
							{
								Item item = items[i];
								Singletons.area.addItem(item, x, y);
								SoundDefines.playSound(Sound.DropItem, Singletons.player);
								Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Your %s was dropped on the ground.", item.getLowerCaseName()));
							}
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You probably lost some item but it could've been cursed!."));
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Travel is refused for the same four conditions as looting. While GameLogic is in
		/// WaitForTravel, handleInputEvent takes Enter to finish the travel, and Escape or a right
		/// click to cancel it.
		/// </summary>
		private void handleTravelButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't travel while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't travel while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't travel while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't travel while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (!Singletons.lootWindow.isShown() && !Singletons.inventoryWindow.isShown())
				{
					GameLogic.travel();
				}
			}
		}

		/// <summary>
		/// Opens the targeting cursor for the current GameLogic talent. Enter, B on a Custom
		/// gamepad, or any mouse release then completes it through cursorAnim.finishCursorAction.
		/// </summary>
		private void handleAttackButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't make ranged attacks while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't make ranged attacks while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't make ranged attacks while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't make ranged attacks while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.cursorAnim.showAttackCursor(GameLogic.getTalent());
					SoundDefines.playDefaultClickSound();
				}
			}
		}

		/// <summary>
		/// Search is blocked only by blindness and confusion, not by polymorph or shapeshifting.
		/// </summary>
		private void handleSearchButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't search while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't search while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					GameLogic.search();
				}
			}
		}

		/// <summary>
		/// Drop mode opens only in modes before Buy. Opening it closes the spellbook.
		/// </summary>
		private void handleDropButton()
		{
			if (!Singletons.cursorAnim.isVisible())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't drop items while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't drop items while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't drop items while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't drop items while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.inventoryWindow.getMode() < InventoryMode.Buy)
				{
					Singletons.inventoryWindow.toggleShown(InventoryMode.Drop);
					if (Singletons.spellbookWindow.isShown())
					{
						Singletons.spellbookWindow.hide();
					}
				}
			}
		}

		private void handleThrowButton()
		{
			if (!Singletons.cursorAnim.isVisible())
			{	
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't throw items while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't throw items while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't throw items while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't throw items while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}

				else if (Singletons.inventoryWindow.getMode() < InventoryMode.Buy)
				{
					// If the pack holds a thrown weapon, the equipment slot is cleared and the
					// cursor starts on that weapon's stored position. Otherwise the inventory
					// keeps its last cursor place.
					Item armament = Singletons.player.getItemArray().getFirstThrownWeapon();
					if (armament != null && armament is Weapon && ((Weapon)armament).isThrown())
					{
						Singletons.inventoryWindow.setSlot(EquipmentSlot.Undefined);
						Singletons.inventoryWindow.setCursorLocation(armament.getTempX(), armament.getTempY());
					}
					Singletons.inventoryWindow.toggleShown(InventoryMode.Throw);
					if (Singletons.spellbookWindow.isShown())
					{
						Singletons.spellbookWindow.hide();
					}
				}
			}
		}

		/// <summary>
		/// Puts the map cursor in Focus mode for picking where friends go. Silence also blocks it,
		/// as does having no friends.
		/// </summary>
		private void handleFocusButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't order friends while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't order friends while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isSilenced())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't order friends while silenced."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.getFriendCount() == 0)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't order friends that you don't have."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.cursorAnim.setData(CursorType.Focus, 0, 0, 8, 0, 0, null);
					
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Select a target to send your friends at and press %s:", "$7[Enter]$0"));
					SoundDefines.playDefaultClickSound();
				}
			}
		}

		/// <summary>
		/// SILENT_CAST lets the player open the spellbook while polymorphed or silenced;
		/// shapeshifting still blocks it. The spellbook toggles only in inventory modes before Buy,
		/// and opening it closes the inventory.
		/// </summary>
		private void handleCastButton()
		{
			if (!Singletons.cursorAnim.isVisible())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or use talents while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or use talents while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isPolymorphed() && !Singletons.player.isTalentKnown(Talents.SILENT_CAST))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or use talents while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isShapeshifted())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or use talents while shapeshifted."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isSilenced() && !Singletons.player.isTalentKnown(Talents.SILENT_CAST))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or change hotkeys while silenced."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.inventoryWindow.getMode() < InventoryMode.Buy)
				{
					Singletons.spellbookWindow.toggleShown();
					if (Singletons.inventoryWindow.isShown())
					{
						Singletons.inventoryWindow.hide();
					}
				}
			}
		}

		/// <summary>
		/// Puts the map cursor in Look mode. Only blindness and confusion block it.
		/// </summary>
		private void handleLookButton()
		{
			if (!Singletons.cursorAnim.isVisible() && !Singletons.spellbookWindow.isShown() && !Singletons.inventoryWindow.isShown())
			{
				if (Singletons.player.isBlinded())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't look around while blinded."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (Singletons.player.isConfused())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't look around while confused."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.cursorAnim.setData(CursorType.Look, 0, 0, 8, 0, 0, null);
					
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Select a target to look at and press %s:", "$7[Enter]$0"));
					SoundDefines.playDefaultClickSound();
				}
			}
		}

		/// <summary>
		/// Ctrl with the chat key toggles the combat log. Otherwise the key opens the console,
		/// which is refused while silenced without SILENT_CAST, or closes it if it is already
		/// visible; closing has no silence check.
		/// </summary>
		private void handleChatButton()
		{
			if (gfx.ctrlPressed())
			{
			    Singletons.combatLog.handleToggleKey();
			}
			else if (!Singletons.console.isVisible())
			{
				if (Singletons.player.isSilenced() && !Singletons.player.isTalentKnown(Talents.SILENT_CAST))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't chat while silenced, duh!"));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					Singletons.console.show();
				}
			}
			else
			{
				Singletons.console.hide();
			}
		}

		/// <summary>
		/// Main input entry, reached through screenShadow. Everything is ignored while the default
		/// dialog is visible, focus events included. Without a player, only FOCUS_GAINED is
		/// handled. WaitForInput runs the full dispatch; WaitForJump and WaitForTravel accept only
		/// a direction or a confirm or cancel. States from WaitForAnim upward only interrupt full
		/// rests and animations.
		/// </summary>
		public void handleInputEvent(InputEvent e)
		{
			if (DialogAnim.defaultDialog.isVisible())
			{
				return;
			}

			if (Singletons.player != null)
			{
				// keyCode is the raw key and keyConfig its bound action. The jump and travel
				// branches below rewrite one or the other to map gamepad buttons onto Escape or
				// Enter.
				KeyCode keyCode = e.getKey().keyCode;
				KeyConfig.Key keyConfig = KeyConfig.getKey(e.getKey().keyCode);
				
				GameState gameState = GameLogic.getGameState();
				
				if (gameState == GameState.WaitForInput)
				{
					switch (e.getID())
					{
						// A held key is handled exactly like a fresh press each time KEY_HELD_DOWN
						// arrives.
						case InputEvent.KEY_PRESSED:
						case InputEvent.KEY_HELD_DOWN:
						{
							switch (keyCode)
							{
								case KeyCode.Escape:
								{
									handleEscapeButton();
									break;
								}
								
								case KeyCode.Tab:
								{
									handleTabButton();
									break;
								}
								
								case KeyCode.F1:
								case KeyCode.F2:
								case KeyCode.F3:
								case KeyCode.F4:
								case KeyCode.F5:
								{
									// F1 to F5 are consecutive in Unity's KeyCode, so subtracting
									// F1 gives buttons 0 to 4.
									handleFunctionButton(keyCode - KeyCode.F1);
									break;
								}
							}
							
							// Gamepad
							if (gfx.getGamepadType() == GamepadType.Custom)
							{
								if (keyCode == Gamepad.getKeyCode(Gamepad.A))
								{
									// A with an item selected in the inventory acts on that item
									// by mode: sell, store, donate for Repair, stash, and drop in
									// any other mode. With the trigger bar up and the spellbook
									// closed, it fires the trigger bar's hotkey with true.
									// Otherwise it opens the attack cursor.
									if (Singletons.inventoryWindow.isShown() && Singletons.inventoryWindow.getItem() != null)
									{
										if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell)
										{
											Singletons.inventoryWindow.sellItem(Singletons.inventoryWindow.getItem());
										}
										else if (Singletons.inventoryWindow.getMode() == InventoryMode.Store)
										{
											Singletons.inventoryWindow.storeItem(Singletons.inventoryWindow.getItem());
										}
										else if (Singletons.inventoryWindow.getMode() == InventoryMode.Repair)
										{
											Singletons.inventoryWindow.donateItem(Singletons.inventoryWindow.getItem());
										}
										else if (Singletons.inventoryWindow.getMode() == InventoryMode.Stash)
										{
											Singletons.inventoryWindow.stashItem(Singletons.inventoryWindow.getItem());
										}
										else
										{
											Singletons.inventoryWindow.dropItem(Singletons.inventoryWindow.getItem());
										}
									}
									else if (Singletons.triggerBarAnim.isShown() && !Singletons.spellbookWindow.isShown())
									{
										Singletons.spellbookWindow.handleHotkeyButton(Singletons.triggerBarAnim.getHotkey(), true);
									}
									else
									{
										handleAttackButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.B))
								{
									// B with the trigger bar up assigns the spellbook selection to
									// the trigger bar's hotkey if the spellbook is open, or fires
									// that hotkey with false if not. Without the trigger bar, B
									// acts as Enter.
									if (Singletons.triggerBarAnim.isShown())
									{
										if (Singletons.spellbookWindow.isShown())
										{
											Singletons.spellbookWindow.setHotkey(Singletons.triggerBarAnim.getHotkey());
										}
										else
										{
											Singletons.spellbookWindow.handleHotkeyButton(Singletons.triggerBarAnim.getHotkey(), false);
										}
									}
									else
									{
										handleEnterButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.X))
								{
									// X acts as Escape while any of these windows or the map
									// cursor is up. With nothing open and the trigger bar down, it
									// searches.
									if (Singletons.manualWindow.isVisible()
									  || Singletons.highscoreWindow.isVisible()
									  || Singletons.achievementWindow.isVisible()
									  || Singletons.spellbookWindow.isShown()
									  || Singletons.lootWindow.isShown()
									  || Singletons.inventoryWindow.isShown()
									  || Singletons.cursorAnim.isVisible()
									   )
									{
										handleEscapeButton();
									}
									else if (!Singletons.triggerBarAnim.isShown())
									{
										handleSearchButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.Y))
								{
									// Y throws the selected inventory item, or starts a jump when
									// no item is selected.
									if (Singletons.inventoryWindow.isShown() && Singletons.inventoryWindow.getItem() != null)
									{
										Singletons.inventoryWindow.throwItem(Singletons.inventoryWindow.getItem());
									}
									else
									{
										handleJumpButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.LEFT_STICK))
								{
									// Stick clicks switch Buy and Sell through handleTabButton
									// while the inventory is open. Otherwise the left click looks
									// around and the right click orders friends.
									if (Singletons.gameScreen.isVisible() && Singletons.inventoryWindow.isShown())
									{
										handleTabButton();
									}
									else
									{
										handleLookButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.RIGHT_STICK))
								{
									if (Singletons.gameScreen.isVisible() && Singletons.inventoryWindow.isShown())
									{
										handleTabButton();
									}
									else
									{
										handleFocusButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER))
								{
									// Holding a bumper shows the trigger bar, false for left and
									// true for right, after closing the loot window. The release
									// branch hides it again. With the inventory open, the left
									// bumper does nothing and the right shows the stats tooltip.
									if (!Singletons.inventoryWindow.isShown())
									{
										if (Singletons.lootWindow.isShown())
										{
											Singletons.lootWindow.hide();
										}
										Singletons.triggerBarAnim.show(false);
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER))
								{
									if (Singletons.inventoryWindow.isShown())
									{
										handlePrimaryUseButton();
									}
									else
									{
										if (Singletons.lootWindow.isShown())
										{
											Singletons.lootWindow.hide();
										}
										Singletons.triggerBarAnim.show(true);
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.START))
								{
									handleEscapeButton();
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.START))
								{
									if (Singletons.inventoryWindow.isShown())
									{
										handleSwapButton();
									}
									else
									{
										handleRestButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.SELECT))
								{
									if (Singletons.inventoryWindow.isShown())
									{
										handleSortButton();
									}
									else
									{
										handleTravelButton();
									}
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.SELECT))
								{
									Singletons.gamepadInfo.setVisible(!Singletons.gamepadInfo.isVisible());
								}
							}

							// Bound actions from KeyConfig. This runs after the raw-key and
							// gamepad checks for the same event.
							switch (keyConfig)
							{
								case KeyConfig.Key.Loot:			handleLootButton(true);					break;
								case KeyConfig.Key.Pri_Use:			handlePrimaryUseButton();				break;
								case KeyConfig.Key.Sec_Use:			handleSecondaryUseButton();				break;
								case KeyConfig.Key.Enter:			handleEnterButton();					break;
								case KeyConfig.Key.Move_N:			handleMoveButton(  0, -1);				break;
								case KeyConfig.Key.Move_S:			handleMoveButton(  0,  1);				break;
								case KeyConfig.Key.Move_E:			handleMoveButton(  1,  0);				break;
								case KeyConfig.Key.Move_W:			handleMoveButton( -1,  0);				break;
								case KeyConfig.Key.Move_NE:			handleMoveButton(  1, -1);				break;
								case KeyConfig.Key.Move_SE:			handleMoveButton(  1,  1);				break;
								case KeyConfig.Key.Move_NW:			handleMoveButton( -1, -1);				break;
								case KeyConfig.Key.Move_SW:			handleMoveButton( -1,  1);				break;
								case KeyConfig.Key.Rest:			handleRestButton();						break;
								case KeyConfig.Key.Hotkey_1:		handleHotkeyButton(0);					break;
								case KeyConfig.Key.Hotkey_2:		handleHotkeyButton(1);					break;
								case KeyConfig.Key.Hotkey_3:		handleHotkeyButton(2);					break;
								case KeyConfig.Key.Hotkey_4:		handleHotkeyButton(3);					break;
								case KeyConfig.Key.Hotkey_5:		handleHotkeyButton(4);					break;
								case KeyConfig.Key.Hotkey_6:		handleHotkeyButton(5);					break;
								case KeyConfig.Key.Hotkey_7:		handleHotkeyButton(6);					break;
								case KeyConfig.Key.Jump:			handleJumpButton();						break;
								case KeyConfig.Key.Swap:			handleSwapButton();						break;
								case KeyConfig.Key.Equip:			handleEquipButton();					break;
								case KeyConfig.Key.Sort:			handleSortButton();						break;
								case KeyConfig.Key.Travel:			handleTravelButton();					break;
								case KeyConfig.Key.Attack:			handleAttackButton();					break;
								case KeyConfig.Key.Search:			handleSearchButton();					break;
								case KeyConfig.Key.Drop:			handleDropButton();						break;
								case KeyConfig.Key.Throw:			handleThrowButton();					break;
								case KeyConfig.Key.Focus:			handleFocusButton();					break;
								case KeyConfig.Key.Cast:			handleCastButton();						break;
								case KeyConfig.Key.Look:			handleLookButton();						break;
								case KeyConfig.Key.Chat:			handleChatButton();						break;
							}
							break;
						}
						
						case InputEvent.KEY_RELEASED:
						{
							// Gamepad
							if (gfx.getGamepadType() == GamepadType.Custom)
							{
								if (keyCode == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER))
								{
									Singletons.triggerBarAnim.hide(false);
								}
								else if (keyCode == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER))
								{
									ToolTipAnim.defaultToolTip.setVisible(false);
									Singletons.triggerBarAnim.hide(true);
								}
							}

							// Only the hold-style actions react to release: loot closes, the stats
							// tooltip hides, and combat history hides.
							switch (keyConfig)
							{
								case KeyConfig.Key.Loot:			handleLootButton(false);				break;
								case KeyConfig.Key.Pri_Use:			ToolTipAnim.defaultToolTip.setVisible(false);	break;
								case KeyConfig.Key.Sec_Use:			Singletons.combatLog.hideHistory();		break;
							}
							break;
						}
						
						// Maps the pointer's offset from the screen centre to cursor steps of 64
						// pixels, rounding halves away from zero. For mdx 100: 100/64 is 1 and
						// 36/32 is 1, giving 2. For mdx -100: -1 and -36/32 is -1, giving -2. For
						// mdx 31: 0 and 0, giving 0.
						case InputEvent.MOUSE_MOVED:
						{
							if (Singletons.cursorAnim.isVisible())
							{
								int mdx = e.getX()-screenWidth/2;
								int mdy = e.getY()-screenHeight/2;
								
								int dx = mdx/64 + mdx%64/32;
								int dy = mdy/64 + mdy%64/32;
								Singletons.cursorAnim.setLocation(dx, dy);
							}
							break;
						}
						
						case InputEvent.MOUSE_PRESSED:
						case InputEvent.MOUSE_HELD_DOWN:
						{
							if (e.getID() == InputEvent.MOUSE_PRESSED)
							{
								windowHidden = false;
							}
							
							// Every open window the press closes sets windowHidden, so neither
							// held repeats of this press nor its release act on the map.
							if (Singletons.manualWindow.isVisible())
							{
								Singletons.manualWindow.hide();
								windowHidden = true;
							}
							if (Singletons.highscoreWindow.isVisible())
							{
								Singletons.highscoreWindow.hide();
								windowHidden = true;
							}
							if (Singletons.achievementWindow.isVisible())
							{
								Singletons.achievementWindow.hide();
								windowHidden = true;
							}
							if (Singletons.spellbookWindow.isShown())
							{
								handleEscapeButton();
								windowHidden = true;
							}
							if (Singletons.inventoryWindow.isShown())
							{
								handleEscapeButton();
								windowHidden = true;
							}
							if (Singletons.lootWindow.isShown())
							{
								handleEscapeButton();
								windowHidden = true;
							}
							
							if (!windowHidden)
							{
								if (e.getButton() == InputEvent.LEFT_BUTTON)
								{
									// Only clicks within 720 pixels of the centre column move or
									// rest on press. Clicks outside that band are handled on
									// release, as cast on the left and equip plus loot on the
									// right.
									if (!Singletons.cursorAnim.isVisible() && e.getX() >= screenWidth/2-720 && e.getX() <= screenWidth/2+720)
									{
										Location location = getMouseMoveLocation(e.getX()-screenWidth/2, e.getY()-screenHeight/2);
										// A click in the dead zone of getMouseMoveLocation gives
										// (0,0) and rests instead of moving.
										if (location.x != 0 || location.y != 0)
										{
											handleMoveButton(location.x, location.y);
										}
										else
										{
											handleRestButton();
										}
									}
								}
								else if (e.getButton() == InputEvent.RIGHT_BUTTON)
								{
									// A right click cancels a visible cursor. Otherwise it uses in
									// the clicked direction through forceUse, or sends Enter when
									// the click is in the dead zone.
									if (Singletons.cursorAnim.isVisible())
									{
										handleEscapeButton();
									}
									else
									{
										Location location = getMouseMoveLocation(e.getX()-screenWidth/2, e.getY()-screenHeight/2);
										if (location.x != 0 || location.y != 0)
										{
											handleMoveButton(location.x, location.y, true);
										}
										else
										{
											handleEnterButton();
										}
									}
								}
								else if (e.getButton() == InputEvent.X_BUTTON_2)
								{
									if (!KeyConfig.isLimitedMouse())
									{
										handleSearchButton();
									}
								}
								else if (e.getButton() == InputEvent.WHEEL_UP || e.getButton() == InputEvent.WHEEL_DOWN)
								{
									handleLootButton(!Singletons.inventoryWindow.isShown());
									handleEquipButton();
								}
							}
							break;
						}
						
						case InputEvent.MOUSE_RELEASED:
						{
							if (!windowHidden)
							{	
								// A visible cursor is completed on release of any button, which is
								// how a click picks the target for attack, look or focus.
								if (Singletons.cursorAnim.isVisible())
								{
									Singletons.cursorAnim.finishCursorAction();
								}
								else if (e.getButton() == InputEvent.X_BUTTON_1)
								{
									if (!KeyConfig.isLimitedMouse())
									{
										handleAttackButton();
									}
								}
								else if (e.getButton() == InputEvent.LEFT_BUTTON)
								{
									if (e.getX() < screenWidth/2-720)
									{
										handleCastButton();
									}
									else if (e.getX() > screenWidth/2+720)
									{
										// loot is read before handleEquipButton, because that call
										// toggles the inventory and would change the answer.
										bool loot = !Singletons.inventoryWindow.isShown();
										handleEquipButton();
										handleLootButton(loot);
									}
								}
							}
							break;
						}
						
						// When the pointer enters, focus goes back to the screen shadow unless one
						// of these windows or the console is visible, so input is not pulled away
						// from them.
						case InputEvent.MOUSE_ENTERED:
						{
							if (!Singletons.townWindow.isVisible()
							  && !Singletons.manualWindow.isVisible()
							  && !Singletons.highscoreWindow.isVisible()
							  && !Singletons.achievementWindow.isVisible()
							  && !abilityGainWindow.isVisible()
							  && !talentGainWindow.isVisible()
							  && !Singletons.dialogueWindow.isVisible()
							  && !Singletons.console.isVisible()
							   )
							{
								gfx.requestFocus(screenShadow);
							}
							break;
						}

						case InputEvent.GAMEPAD_INPUT:
						{
							if (e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK)
							{
								// Right stick input passes forceUse, so it uses in a direction
								// where the left stick would move.
								bool gamepad = (e.getButton() == InputEvent.RIGHT_STICK);
								// A straight direction needs one axis at magnitude 95 or more,
								// with the other strictly between -45 and 45. Otherwise a diagonal
								// needs the two magnitudes to sum to 120 or more. Input of -70,-70
								// fails every straight test, sums to 140 and goes northwest. Input
								// of 60,40 sums to 100 and does nothing.
								if (e.getStickForceX() <= -95 && e.getStickForceY() > -45 && e.getStickForceY() < 45)
								{
									if (Singletons.triggerBarAnim.isShown())
									{
										// With the trigger bar shown, the stick picks a hotkey
										// instead, numbered clockwise from southwest: 0 southwest,
										// 1 west, 2 northwest, 3 north, 4 northeast, 5 east, 6
										// southeast, 7 south.
										Singletons.triggerBarAnim.selectHotkey(1);
									}
									else
									{
										handleMoveButton(-1, 0, gamepad);
									}
								}
								else if (e.getStickForceX() >= 95 && e.getStickForceY() > -45 && e.getStickForceY() < 45)
								{
									if (Singletons.triggerBarAnim.isShown())
									{
										Singletons.triggerBarAnim.selectHotkey(5);
									}
									else
									{
										handleMoveButton(1, 0, gamepad);
									}
								}
								else if (e.getStickForceY() <= -95 && e.getStickForceX() > -45 && e.getStickForceX() < 45)
								{
									if (Singletons.triggerBarAnim.isShown())
									{
										Singletons.triggerBarAnim.selectHotkey(3);
									}
									else
									{
										handleMoveButton(0, -1, gamepad);
									}
								}
								else if (e.getStickForceY() >= 95 && e.getStickForceX() > -45 && e.getStickForceX() < 45)
								{
									if (Singletons.triggerBarAnim.isShown())
									{
										Singletons.triggerBarAnim.selectHotkey(7);
									}
									else
									{
										handleMoveButton(0, 1, gamepad);
									}
								}
								else if (Mathf.Abs(e.getStickForceX())+Mathf.Abs(e.getStickForceY()) >= 120)
								{
									if (e.getStickForceX() < 0 && e.getStickForceY() < 0)
									{
										if (Singletons.triggerBarAnim.isShown())
										{
											Singletons.triggerBarAnim.selectHotkey(2);
										}
										else
										{
											handleMoveButton(-1, -1, gamepad);
										}
									}
									else if (e.getStickForceX() > 0 && e.getStickForceY() < 0)
									{
										if (Singletons.triggerBarAnim.isShown())
										{
											Singletons.triggerBarAnim.selectHotkey(4);
										}
										else
										{
											handleMoveButton(1, -1, gamepad);
										}
									}
									else if (e.getStickForceX() < 0 && e.getStickForceY() > 0)
									{
										if (Singletons.triggerBarAnim.isShown())
										{
											Singletons.triggerBarAnim.selectHotkey(0);
										}
										else
										{
											handleMoveButton(-1, 1, gamepad);
										}
									}
									else if (e.getStickForceX() > 0 && e.getStickForceY() > 0)
									{
										if (Singletons.triggerBarAnim.isShown())
										{
											Singletons.triggerBarAnim.selectHotkey(6);
										}
										else
										{
											handleMoveButton(1, 1, gamepad);
										}
									}
								}
							}
							break;
						}
						
						// Analog triggers mirror the bumpers: left shows the trigger bar with
						// false, right with true. The right trigger shows the stats tooltip
						// instead while the inventory is open.
						case InputEvent.TRIGGER_PRESSED:
						case InputEvent.TRIGGER_HELD_DOWN:
						{
							if (e.getButton() == InputEvent.LEFT_TRIGGER)
							{
								if (!Singletons.inventoryWindow.isShown())
								{
									if (Singletons.lootWindow.isShown())
									{
										Singletons.lootWindow.hide();
									}
									Singletons.triggerBarAnim.show(false);
								}
							}
							else if (e.getButton() == InputEvent.RIGHT_TRIGGER)
							{
								if (Singletons.inventoryWindow.isShown())
								{
									handlePrimaryUseButton();
								}
								else
								{
									if (Singletons.lootWindow.isShown())
									{
										Singletons.lootWindow.hide();
									}
									Singletons.triggerBarAnim.show(true);
								}
							}
							break;
						}
						
						case InputEvent.TRIGGER_RELEASED:
						{
							// Releasing a trigger hides its side of the trigger bar. The right
							// release also hides the stats tooltip.
							if (e.getButton() == InputEvent.LEFT_TRIGGER)
							{
								Singletons.triggerBarAnim.hide(false);
							}
							else if (e.getButton() == InputEvent.RIGHT_TRIGGER)
							{
								ToolTipAnim.defaultToolTip.setVisible(false);
								Singletons.triggerBarAnim.hide(true);
							}
							break;
						}
						
						case InputEvent.ARROW_PRESSED:
						case InputEvent.ARROW_HELD_DOWN:
						{
							switch (e.getButton())
							{
								case InputEvent.ARROW_UP: 
								{
									// With both the spellbook and the trigger bar shown, arrows
									// move the spellbook cursor. With the gamepad help visible,
									// they close it and open function window 0 to 3. Otherwise up
									// is chat, down toggles loot, left casts and right equips.
									if (Singletons.spellbookWindow.isShown() && Singletons.triggerBarAnim.isShown())
									{
										handleMoveButton(0, -1);
									}
									else if (Singletons.gamepadInfo.isVisible())
									{
										Singletons.gamepadInfo.setVisible(false);
										handleFunctionButton(0);
									}
									else
									{
										handleChatButton();
									}
									break;
								}
								
								case InputEvent.ARROW_DOWN: 
								{
									if (Singletons.spellbookWindow.isShown() && Singletons.triggerBarAnim.isShown())
									{
										handleMoveButton(0, 1);
									}
									else if (Singletons.gamepadInfo.isVisible())
									{
										Singletons.gamepadInfo.setVisible(false);
										handleFunctionButton(1);
									}
									else
									{
										// Passes pressed when the loot window is closed and
										// released when it is open, so one tap opens and the next
										// closes.
										handleLootButton(!Singletons.lootWindow.isShown());
									}
									break;
								}
								
								case InputEvent.ARROW_LEFT: 
								{
									if (Singletons.spellbookWindow.isShown() && Singletons.triggerBarAnim.isShown())
									{
										handleMoveButton(-1, 0);
									}
									else if (Singletons.gamepadInfo.isVisible())
									{
										Singletons.gamepadInfo.setVisible(false);
										handleFunctionButton(2);
									}
									else
									{
										handleCastButton();
									}
									break;
								}
								
								case InputEvent.ARROW_RIGHT: 
								{
									if (Singletons.spellbookWindow.isShown() && Singletons.triggerBarAnim.isShown())
									{
										handleMoveButton(1, 0);
									}
									else if (Singletons.gamepadInfo.isVisible())
									{
										Singletons.gamepadInfo.setVisible(false);
										handleFunctionButton(3);
									}
									else
									{
										handleEquipButton();
									}
									break;
								}
							}
							break;
						}
					}
				}
				else if (gameState == GameState.WaitForJump)
				{
					if (e.getID() == InputEvent.KEY_PRESSED)
					{
						// On a Custom gamepad, X is turned into Escape so it cancels the jump.
						if (gfx.getGamepadType() == GamepadType.Custom && keyCode == Gamepad.getKeyCode(Gamepad.X))
						{
							keyCode = KeyCode.Escape;
						}

						if (keyCode == KeyCode.Escape)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
							GameLogic.setGameState(GameState.WaitForInput);
						}
						else if (keyConfig >= KeyConfig.Key.Move_N && keyConfig <= KeyConfig.Key.Move_W)
						{
							GameLogic.jumpAt((Direction)(keyConfig-KeyConfig.Key.Move_N));
						}
					}
					else if (e.getID() == InputEvent.MOUSE_PRESSED)
					{
						if (e.getButton() == InputEvent.LEFT_BUTTON)
						{
							// Only the four straight results of getMouseMoveLocation jump. A
							// diagonal or dead-zone click is ignored and the state stays
							// WaitForJump.
							Location location = getMouseMoveLocation(e.getX()-screenWidth/2, e.getY()-screenHeight/2);
							if (location.x == 0 && location.y == -1)
							{
								GameLogic.jumpAt(Direction.North);
							}
							else if (location.x == 0 && location.y == 1)
							{
								GameLogic.jumpAt(Direction.South);
							}
							else if (location.x == 1 && location.y == 0)
							{
								GameLogic.jumpAt(Direction.East);
							}
							else if (location.x == -1 && location.y == 0)
							{
								GameLogic.jumpAt(Direction.West);
							}
						}
						else if (e.getButton() == InputEvent.RIGHT_BUTTON)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
							GameLogic.setGameState(GameState.WaitForInput);
						}
					}
					else if (e.getID() == InputEvent.GAMEPAD_INPUT)
					{
						if (e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK)
						{
							// Vertical is tested first and there is no limit on the other axis, so
							// a stick past 95 on both axes jumps north or south.
							if (e.getStickForceY() <= -95)
							{
								GameLogic.jumpAt(Direction.North);
							}
							else if (e.getStickForceY() >= 95)
							{
								GameLogic.jumpAt(Direction.South);
							}
							else if (e.getStickForceX() >= 95)
							{
								GameLogic.jumpAt(Direction.East);
							}
							else if (e.getStickForceX() <= -95)
							{
								GameLogic.jumpAt(Direction.West);
							}
						}
					}
					else if (e.getID() == InputEvent.ARROW_PRESSED)
					{
						switch (e.getButton())
						{
							case InputEvent.ARROW_UP:    GameLogic.jumpAt(Direction.North);  break;
							case InputEvent.ARROW_DOWN:  GameLogic.jumpAt(Direction.South);  break;
							case InputEvent.ARROW_LEFT:  GameLogic.jumpAt(Direction.West);   break;
							case InputEvent.ARROW_RIGHT: GameLogic.jumpAt(Direction.East);   break;
						}
					}
				}
				else if (gameState == GameState.WaitForTravel)
				{
					if (e.getID() == InputEvent.KEY_PRESSED)
					{
						if (gfx.getGamepadType() == GamepadType.Custom)
						{
							if (keyCode == Gamepad.getKeyCode(Gamepad.B))
							{
								// On a Custom gamepad, B becomes Enter by rewriting keyConfig, and
								// X becomes Escape by rewriting keyCode.
								keyConfig = KeyConfig.Key.Enter;
							}
							else if (keyCode == Gamepad.getKeyCode(Gamepad.X))
							{
								keyCode = KeyCode.Escape;
							}
						}

						if (keyCode == KeyCode.Escape)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
							GameLogic.setGameState(GameState.WaitForInput);
						}
						else if (keyConfig == KeyConfig.Key.Enter)
						{
							GameLogic.finishTravel();
						}
					}
					else if (e.getID() == InputEvent.MOUSE_PRESSED)
					{
						if (e.getButton() == InputEvent.RIGHT_BUTTON)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "Action cancelled."));
							GameLogic.setGameState(GameState.WaitForInput);
						}
					}
				}
				
				// Relies on GameState ordering: every state from WaitForAnim upward is one
				// in which logic or animation is running.
				if (gameState >= GameState.WaitForAnim)
				{
					// A full rest is interrupted by any key press or release except the Pri_Use
					// and Rest bindings.
					if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_RELEASED)
					{
						if (GameLogic.fullRest && keyConfig != KeyConfig.Key.Pri_Use && keyConfig != KeyConfig.Key.Rest)
						{
							GameLogic.fullRest = false;
						}
					}
					
					if (e.getID() == InputEvent.KEY_PRESSED)
					{
						// Every key press asks the running animation to skip.
						GameLogic.skipAnim = true;
					}
				}
				
				// A Loot release in any state other than WaitForInput still closes the loot
				// window, so letting go of the key mid-animation does not leave it open.
				if (gameState != GameState.WaitForInput && e.getID() == InputEvent.KEY_RELEASED && keyConfig == KeyConfig.Key.Loot)
				{
					handleLootButton(false);
				}
			}
			
			// Focus arriving at the shadow is passed on while the town or ability window is
			// visible. This runs even without a player, but not while the default dialog is up.
			if (e.getID() == InputEvent.FOCUS_GAINED)
			{
				if (Singletons.townWindow.isVisible())
				{
					gfx.requestFocus(getFocusTarget());
				}
				else if (abilityGainWindow.isVisible())
				{
					gfx.requestFocus(getFocusTarget());
				}
			}
		}

		/// <summary>
		/// Turns a pointer offset from the screen centre into a unit step. The dead zone, |mdx| at
		/// most 24 with mdy from -56 to 32, gives (0,0) and reaches further up than down. Outside
		/// it, the angle is split into eight 45 degree sectors, read with 0 as north and angles
		/// rising clockwise. Angle 100 falls in 68 to 112 and gives (1,0); 340 gives (0,-1). An
		/// angle no range matches gives (0,0).
		/// </summary>
		private Location getMouseMoveLocation(int mdx, int mdy)
		{
			if ((Mathf.Abs(mdx) > 24 || mdy < -56 || mdy > 32))
			{
				int angle = Mutator.getAngle(0, 0, mdx, mdy);
				if (angle >= 360-22 || angle < 23)
				{
					return new Location(0, -1);
				}
				else if (angle >= 23 && angle < 45+23)
				{
					return new Location(1, -1);
				}
				else if (angle >= 45+23 && angle < 90+23)
				{
					return new Location(1, 0);
				}
				else if (angle >= 90+23 && angle < 135+23)
				{
					return new Location(1, 1);
				}
				else if (angle >= 135+23 && angle < 180+23)
				{
					return new Location(0, 1);
				}
				else if (angle >= 180+23 && angle < 225+23)
				{
					return new Location(-1, 1);
				}
				else if (angle >= 225+23 && angle < 270+23)
				{
					return new Location(-1, 0);
				}
				else if (angle >= 270+23 && angle < 315+23)
				{
					return new Location(-1, -1);
				}
			}
			return new Location(0, 0);
		}

		/// <summary>
		/// Reacts only to events whose source is the player; events about other creatures are
		/// ignored.
		/// </summary>
		public void handleCreatureEvent(CreatureEvent e)
		{
			if (e.getSource() == Singletons.player)
			{
				switch (e.getID())
				{
					case CreatureEvent.EFFECTS_CHANGED:
					{
						statusEffects.updateEffects();
						break;
					}

					case CreatureEvent.SHAPE_CHANGED:
					{
						statusEffects.updateEffects();
						// Closes the inventory and loot window when the new shape leaves the
						// player blinded, polymorphed, incapacitated or out of control.
						if (Singletons.player.isBlinded() || Singletons.player.isPolymorphed() || Singletons.player.isIncapacitated() || Singletons.player.isOutOfControl())
						{
							Singletons.inventoryWindow.hide();
							Singletons.lootWindow.hide();
						}
						break;
					}

					case CreatureEvent.HEALTH_MODIFIED:
					{
						// The difference from the old value is shown: old 22, new 30 gives green
						// +8 for 1500. Old 30, new 22 gives red -8 for 2500 plus blood. The
						// negative number already has its sign, hence the empty prefix. Equal
						// values take the green branch and show +0.
						if (Singletons.player.getHealth() >= e.getOldValue())
						{
							int normValue = Singletons.player.getHealth()-(int)e.getOldValue();
							showCombatText("+"+normValue, ColorDefines.GREEN, Singletons.player.getX(), Singletons.player.getY(), 1500);
						}
						else
						{
							int normValue = Singletons.player.getHealth()-(int)e.getOldValue();
							showCombatText(""+normValue, ColorDefines.RED, Singletons.player.getX(), Singletons.player.getY(), 2500);
							ParticleEffects.showBloodSpatter(Singletons.player.getX(), Singletons.player.getY());
						}
						// On death, the level-up text and the ability window are closed.
						if (Singletons.player.isDead())
						{
							if (Singletons.infoTextAnim.isVisible())
							{
								Singletons.infoTextAnim.setVisible(false);
							}
							if (abilityGainWindow.isVisible())
							{
								abilityGainWindow.setVisible(false);
							}
						}
						break;
					}

					case CreatureEvent.ENERGY_MODIFIED:
					{
						// Energy text appears only on a strict increase; losses show nothing.
						if (Singletons.player.getEnergy() > e.getOldValue())
						{
							int normValue = Singletons.player.getEnergy()-(int)e.getOldValue();
							showCombatText("+"+normValue, ColorDefines.BLUE, Singletons.player.getX(), Singletons.player.getY());
						}
						break;
					}

					case CreatureEvent.EXPERIENCE_GAINED:
					{
						// Experience text appears only for a positive gain.
						int normValue = Singletons.player.getExperience().getValue()-(int)e.getOldValue();
						if (normValue > 0)
						{
							showCombatText("+"+normValue, ColorDefines.ORANGE, Singletons.player.getX(), Singletons.player.getY());
						}
						break;
					}

					case CreatureEvent.LEVEL_GAINED:
					{
						statusEffects.updateEffects();
						Singletons.infoTextAnim.showLevelUp(Singletons.player.getLevel());

						// Opens the ability window when choices exceed the score minus 28. With a
						// score of 30, 3 choices gives 3 > 2 and opens it, while 2 choices does
						// not.
						if (Singletons.player.getAbilityChoices() > Singletons.player.getAbilityScore() - 28)
						{
							abilityGainWindow.show();
						}
						
						// The three run achievements are granted at exactly level 20, each unless
						// its failure event is completed.
						if (Singletons.player.getLevel() == 20)
						{
							if (!(Singletons.player.isCompleted(Player.GameEvent.STRANGE_TRIP_FAILED)))
							{
								Achievements.setCompleted(Heritage.ONE_STRANGE_TRIP, true, true);
							}
							if (!(Singletons.player.isCompleted(Player.GameEvent.PANDAMONIUM_FAILED)))
							{
								Achievements.setCompleted(Heritage.THE_PANDAMONIUM, true, true);
							}
							if (!(Singletons.player.isCompleted(Player.GameEvent.DARK_PASSENGER_FAILED)))
							{
								Achievements.setCompleted(Challenge.DARK_PASSENGER, true, true);
							}
						}
						// This check runs on every level gain from 10 up, so the achievement is
						// set again each time unless PEACEFUL_HIPPIE_FAILED is completed.
						if (Singletons.player.getLevel() >= 10 && !(Singletons.player.isCompleted(Player.GameEvent.PEACEFUL_HIPPIE_FAILED)))
						{
							Achievements.setCompleted(Challenge.PEACEFUL_HIPPIE, true, true);
						}
						// While shapeshifted, a SHAPE_CHANGED event with value 0 is handed to the
						// player's processCreatureEvent after the level change.
						if (Singletons.player.isShapeshifted())
						{
							Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.SHAPE_CHANGED, Singletons.player, 0L));
						}
						break;
					}

					case CreatureEvent.ABILITY_GAINED:
					{
						// A pending quick shot gets its attack cursor shown again after an ability
						// gain.
						if (GameLogic.getTalent() == Talents.QUICK_SHOT)
						{
							Singletons.cursorAnim.showAttackCursor(Talents.QUICK_SHOT);
						}
						
						// Same window test as on level gain, so gaining an ability can also open
						// the ability window.
						if (Singletons.player.getAbilityChoices() > Singletons.player.getAbilityScore() - 28)
						{
							abilityGainWindow.show();
						}
						break;
					}
					
					case CreatureEvent.FRIEND_GAINED:
					{
						showCombatText(Localization.getString(StrCat.CombatTexts, "Friend Gained"), ColorDefines.GREEN, Singletons.player.getX(), Singletons.player.getY(), 2500);
						// The first friend gained also shows the ORDER_BUTTON tutorial until that
						// tutorial is completed.
						if (!Achievements.isCompleted(Tutorial.ORDER_BUTTON))
						{
							Singletons.dialogueWindow.showTutorial(Tutorial.ORDER_BUTTON);
						}
						break;
					}
					
					case CreatureEvent.FRIEND_LOST:
					{
						showCombatText(Localization.getString(StrCat.CombatTexts, "Friend Lost"), ColorDefines.RED, Singletons.player.getX(), Singletons.player.getY(), 2500);
						break;
					}
					
					case CreatureEvent.STATUS_CHANGED:
					{
						// The old value picks which need changed: 0 for hunger, 1 for thirst.
						// Levels 1 and 5 show in orange, levels 0, 6 and 7 in red, and any other
						// level shows no text.
						if (e.getOldValue() == 0)
						{
							int hungerLevel = Singletons.player.getHungerLevel();
							switch (hungerLevel)
							{
								case 1:
								case 5:
								{
									showCombatText(Hunger.getLocalizedName(hungerLevel), ColorDefines.ORANGE, Singletons.player.getX(), Singletons.player.getY(), 2500);
									break;
								}
								
								case 0:
								case 6:
								case 7:
								{
									showCombatText(Hunger.getLocalizedName(hungerLevel), ColorDefines.RED, Singletons.player.getX(), Singletons.player.getY(), 2500);
									break;
								}
							}
						}
						else if (e.getOldValue() == 1)
						{
							int thirstLevel = Singletons.player.getThirstLevel();
							switch (thirstLevel)
							{
								case 1:
								case 5:
								{
									showCombatText(Thirst.getLocalizedName(thirstLevel), ColorDefines.ORANGE, Singletons.player.getX(), Singletons.player.getY(), 2500);
									break;
								}
								
								case 0:
								case 6:
								case 7:
								{
									showCombatText(Thirst.getLocalizedName(thirstLevel), ColorDefines.RED, Singletons.player.getX(), Singletons.player.getY(), 2500);
									break;
								}
							}
						}
						break;
					}
				}
			}
		}
	}
}
