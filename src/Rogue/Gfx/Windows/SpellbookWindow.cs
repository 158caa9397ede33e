/*
 * Shows a sliding spellbook panel that lists the player's known talents (tab 0) or known spells
 * (tabs 1 to 6), lets the player browse them with mouse or cursor keys, bind the focused entry to
 * a hotkey, and use or cast it. updateEntries rebuilds every row, icon, hotkey label and the
 * description from the player's knowledge and KeyConfig, and it runs whenever the tab, the row or
 * the player's creature state changes. The fields currentTab, currentIndex, selectedTalent and
 * selectedSpell hold the focus state shared by the list, the hotkey binder and the casting code.
 * Using a talent or casting a spell hides the window first, then either acts at once and skips the
 * turn or hands targeting to the cursor or the inventory window. Item-targeted casts are finished
 * later by castSpellOrItemAtItem. enterGame must run before the window reacts to the player, and
 * exitGame undoes it.
 */
using System.Collections.Generic;
using UnityEngine;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Rogue.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Gfx.Windows
{
	/// <summary>
	/// Listens to its own clicks and hotkey icon actions as InputListener, and to the player's
	/// learn, forget, level and energy changes as CreatureListener.
	/// </summary>
	public class SpellbookWindow : ImageAnim, InputListener, CreatureListener
	{
		/// <summary>
		/// Number of list rows; it is also the number of spell bit positions that each spell tab
		/// covers.
		/// </summary>
		const int ENTRIES = 10;
		/// <summary>
		/// One talent tab plus six spell tabs; the constructor also uses it as the number of hotkey
		/// icons.
		/// </summary>
		const int TABS = 7;
		
		const int TAB_X = 24; // start x for tab icons
		const int TAB_Y = 256;
		const int TAB_DX = 55; // delta x for tab icons
		/// <summary>
		/// Top of the first row highlight; each row sits TYPE_DY pixels lower, so row 2 is at 318 +
		/// 2 * 66 = 450.
		/// </summary>
		const int TYPE_X = 24;
		const int TYPE_Y = 318;
		const int TYPE_DY = 66;
		
		/// <summary>
		/// Offset added to the centred show position; HIDE_X keeps the panel off the left edge of
		/// the screen.
		/// </summary>
		const int SHOW_X = 5;
		const int HIDE_X = -432;
		
		TextAnim titleText;
		TextAnim description;
		/// <summary>
		/// Tab highlight strip; it is moved to TAB_X + tab * TAB_DX and its frame is set to the tab
		/// number.
		/// </summary>
		ImageAnim spellTabAnim;
		/// <summary>
		/// Row highlight with two frames, 0 for usable entries and 1 for passive talents.
		/// </summary>
		ImageAnim spellHiliteAnim;
		/// <summary>
		/// Per-row icons whose image index encodes the entry: talent bit + 1, or 32 + spell bit,
		/// with 0 for an empty row.
		/// </summary>
		MultiRectAnim spellIcons;
		/// <summary>
		/// Per-row hotkey labels; index 0 shows nothing, 2 * (slot + 1) marks a plain row and 2 *
		/// (slot + 1) + 1 marks the focused row.
		/// </summary>
		MultiRectAnim hotkeyTexts;
		IconAnim[] hotkeyIcons;
		TextAnim[] spellTexts;
		
		/// <summary>
		/// 0 selects talents, and 1 to 6 select a spell tab covering spell bits (tab - 1) * 10 to
		/// (tab - 1) * 10 + 9.
		/// </summary>
		int currentTab;
		/// <summary>
		/// Focused row, or -1 when the tab lists nothing.
		/// </summary>
		int currentIndex;
		long selectedSpell; // if set then current focus is on a spell
		long selectedTalent; // if set then current focus is on a talent
		/// <summary>
		/// True only while handleHotkeyButton runs handleEnterButton, so a hotkey's self-cast
		/// choice reaches the spell branch.
		/// </summary>
		bool hotkeySelfCast;
		/// <summary>
		/// Set when a binding changes while the window is shown, so hide() saves the key
		/// configuration once.
		/// </summary>
		bool hotkeysChanged;
		/// <summary>
		/// Drives the slide animation between the hidden and shown x positions.
		/// </summary>
		Mutator mutator;
		
		/// <summary>
		/// Tracks the logical state; it flips at once when show or hide starts, before the slide
		/// animation ends.
		/// </summary>
		bool shown;
		
		/// <summary>
		/// Starts at HIDE_X, so the window is off screen until show() slides it in; the starting y
		/// depends on the screen height.
		/// </summary>
		public SpellbookWindow() : base("Spellbook", "rogue/images/interface/spellbook", HIDE_X, 
			AnimObject.screenHeight >= 1440 ? 33 : AnimObject.screenHeight >= 1200 ? -93 : -33, Align.Left)
		{
			setClickable(true);
			setZOffset(1);
			titleText = new TextAnim("TitleText", 24, 10, Localization.getString(StrCat.SpellbookWindow, "Spellbook"), FontDefines.DEFAULT_FONT, 32, Align.TopLeft);
			titleText.setTintColor(ColorDefines.ORANGE);
			addChild(titleText);
			description = new TextAnim("Description", 40, 65, null, FontDefines.DEFAULT_FONT, 23, Align.TopLeft);
			description.setTintColor(ColorDefines.DESC);
			addChild(description);
			spellTabAnim = new ImageAnim("SpellSelect", "rogue/images/interface/spellTabs", 24, TAB_Y, 4, 2, Align.TopLeft);
			addChild(spellTabAnim);
			spellHiliteAnim = new ImageAnim("SpellHilite", "rogue/images/interface/spellTypes", 24, TYPE_Y, 1, 2, Align.TopLeft);
			spellHiliteAnim.setVisible(false);
			addChild(spellHiliteAnim);
			// No row is focused until updateEntries finds entries and clamps this to 0.
			currentIndex = -1;
			List<AnimRect> spellIconRects = new List<AnimRect>();
			for (int i = 0; i < ENTRIES; i++)
			{
				spellIconRects.Add(new AnimRect(0, 594 - i * TYPE_DY, 64, 64, Align.Center));
			}
			spellIcons = new MultiRectAnim("SpellIcons", "rogue/images/interface/spellIcons", 26, 320, spellIconRects, 8, 12, Align.TopLeft);
			addChild(spellIcons);
			List<AnimRect> hotkeyTextRects = new List<AnimRect>();
			for (int i = 0; i < ENTRIES; i++)
			{
				hotkeyTextRects.Add(new AnimRect(0, 594 - i * TYPE_DY, 48, 8, Align.Center));
			}
			hotkeyTexts = new MultiRectAnim("HotkeyTexts", "rogue/images/interface/hotkeys", 356, 373, hotkeyTextRects, 2, 8, Align.TopLeft);
			addChild(hotkeyTexts);
			hotkeyIcons = new IconAnim[TABS];
			for (int i = 0; i < hotkeyIcons.Length; i++)
			{
				// Hotkey icons are stacked 82 pixels apart, and each one reports clicks back as
				// ACTION_EVENT to handleInputEvent.
				hotkeyIcons[i] = new IconAnim("HotkeyIcon" + i, "rogue/images/interface/spellIcons", 445, 371 + i * 82, 8, 12, Align.TopLeft);
				hotkeyIcons[i].addInputListener(this);
				hotkeyIcons[i].setEnabled(true);
				addChild(hotkeyIcons[i]);
			}
			spellTexts = new TextAnim[ENTRIES];
			for (int i = 0; i < ENTRIES; i++)
			{
				spellTexts[i] = new TextAnim("SpellText" + i, 110, 332 + i * TYPE_DY, null, FontDefines.DEFAULT_FONT, 32, Align.TopLeft);
				spellTexts[i].setTintColor(ColorDefines.GREY_EDGE);
				spellTexts[i].setVisible(false);
				addChild(spellTexts[i]);
			}
			mutator = new Mutator(this);
			addInputListener(this);
		}
		
		/// <summary>
		/// Registers for player events and fills the list; Singletons.player must already exist,
		/// because this dereferences it without a null check.
		/// </summary>
		public void enterGame()
		{
			Singletons.player.addCreatureListener(this);
			updateEntries();
		}
		
		/// <summary>
		/// Unregisters from the player if one exists and resets tab, rows, icons and focus to the
		/// empty first-tab state, so the next game starts clean.
		/// </summary>
		public void exitGame()
		{
			if (Singletons.player != null) Singletons.player.removeCreatureListener(this);
			description.setText(null);
			spellTabAnim.setX(TAB_X);
			spellTabAnim.setImageIndex(0);
			spellHiliteAnim.setVisible(false);
			spellIcons.setImageIndexes(0, true);
			hotkeyTexts.setImageIndexes(0, true);
			for (int i = 0; i < hotkeyIcons.Length; i++) hotkeyIcons[i].setImageIndex(0);
			for (int i = 0; i < ENTRIES; i++) spellTexts[i].setText(null);
			currentTab = 0;
			currentIndex = -1;
			selectedSpell = 0;
			selectedTalent = 0;
		}
		
		public bool isShown()
		{
			return shown;
		}
		
		public long getSelectedTalent()
		{
			return selectedTalent;
		}
		
		public long getSelectedSpell()
		{
			return selectedSpell;
		}
		
		/// <summary>
		/// Binds the focused talent or spell to the given slot; pressing the slot that already
		/// holds the same selection unbinds it instead, so the same key toggles. Passive talents
		/// and an empty focus are ignored.
		/// </summary>
		public void setHotkey(int hotkey)
		{
			if (Talents.isPassiveTalent(selectedTalent) || (selectedTalent == 0 && selectedSpell == 0)) return;
			long hotkeyTalent = KeyConfig.getHotkeyTalent(hotkey);
			long hotkeySpell = KeyConfig.getHotkeySpell(hotkey);
			if (hotkeyTalent != selectedTalent || hotkeySpell != selectedSpell)
			{
				// Each pass clears whichever slot KeyConfig reports for the selection, so the
				// selection is removed from older slots before it is bound to the new one.
				for (int i = 0; i < hotkeyIcons.Length; i++)
				{
					int curHotkey = KeyConfig.getHotkey(selectedTalent, selectedSpell);
					if (curHotkey >= 0) KeyConfig.setHotkey(curHotkey, 0, 0, false);
				}
				KeyConfig.setHotkey(hotkey, selectedTalent, selectedSpell, false);
			}
			else
			{
				KeyConfig.setHotkey(hotkey, 0, 0, false);
			}
			// The key configuration is saved later, when the window hides, and only for changes
			// made while it was shown.
			if (shown) hotkeysChanged = true;
			gfx.playSound(CLICK_SOUND);
		}
		
		/// <summary>
		/// Takes the focused row as the selection, then replaces any slide in progress with a slide
		/// to the screen-centred x. With a 1920 pixel wide screen the target is 1920 / 2 - 960 + 5
		/// = 5.
		/// </summary>
		public void show()
		{
			if (!shown)
			{
				selectedTalent = getShownTalent();
				selectedSpell = getShownSpell();
				shown = true;
				mutator.stop();
				mutator.clearMutations();
				mutator.addMutation(new Mutation(150, getPosition(), new Position((screenWidth / 2 - 960) + SHOW_X, getY())));
				mutator.start();
				
				SoundDefines.playSound(Sound.ShowWindow);
				Singletons.dialogueWindow.showTutorial(Tutorial.BIND_HOTKEYS);
			}
		}
		
		/// <summary>
		/// Replaces any slide in progress with a slide back to HIDE_X, and saves the key
		/// configuration if bindings changed while shown.
		/// </summary>
		public void hide()
		{
			if (shown)
			{
				shown = false;
				mutator.stop();
				mutator.clearMutations();
				mutator.addMutation(new Mutation(150, getPosition(), new Position(HIDE_X, getY())));
				mutator.start();
				
				SoundDefines.playSound(Sound.HideWindow);
				if (hotkeysChanged)
				{
					hotkeysChanged = false;
					Singletons.client.handleGUIEvent(GUIEvent.SaveKeyConfig);
				}
			}
		}
		
		public void toggleShown()
		{
			if (shown) hide();
			else show();
		}
		
		/// <summary>
		/// Decodes the talent bit from the focused row's icon index (talent bit + 1); returns 0 off
		/// the talent tab, with no focus, or on a hidden row.
		/// </summary>
		public long getShownTalent()
		{
			return currentTab == 0 && currentIndex >= 0 && spellTexts[currentIndex].isVisible() ? BitDefines.BITSL[spellIcons.getImageIndex(currentIndex) - 1] : 0;
		}
		
		/// <summary>
		/// Same decoding for spell tabs: an icon index of 45 on tab 2 gives BITSL[13], which is
		/// spell bit (2 - 1) * 10 + 3.
		/// </summary>
		public long getShownSpell()
		{
			return currentTab > 0 && currentIndex >= 0 && spellTexts[currentIndex].isVisible() ? BitDefines.BITSL[spellIcons.getImageIndex(currentIndex) - 32] : 0;
		}
		
		/// <summary>
		/// Only purely horizontal or purely vertical moves act; a diagonal move only plays the
		/// focus sound. Tab changes past either end are ignored by setCurrentTab.
		/// </summary>
		public void moveCursor(int dx, int dy)
		{
			if (dx != 0 && dy == 0)
			{
				setCurrentTab(currentTab + dx);
			}
			else if (dx == 0 && dy != 0)
			{
				setCurrentIndex(currentIndex + dy);
			}
			gfx.playSound(FOCUS_SOUND);
		}
		
		/// <summary>
		/// Rebuilds the whole view for currentTab. It clamps the focus, fills rows with known
		/// entries in bit order, records the focused entry as the selection, blanks the unused
		/// rows, refreshes the hotkey icons and updates the description. The selection is cleared
		/// first, so only a row that actually matches currentIndex sets it again.
		/// </summary>
		void updateEntries()
		{
			int entryCount = getEntryCount();
			int[] indexes = new int[ENTRIES];
			int[] hotkeys = new int[ENTRIES];
			if (entryCount > 0)
			{
				// Clamps the focus into the list: moving up from row 0 gives -1 through
				// setCurrentIndex, which lands back on 0 here.
				if (currentIndex < 0) currentIndex = 0;
				else if (currentIndex >= entryCount) currentIndex = entryCount - 1;
				spellHiliteAnim.setVisible(true);
				spellHiliteAnim.setY(TYPE_Y + currentIndex * TYPE_DY);
			}
			else
			{
				spellHiliteAnim.setVisible(false);
				currentIndex = -1;
			}
			selectedTalent = 0;
			selectedSpell = 0;
			if (currentTab == 0)
			{
				// known counts filled rows, so visible rows stay contiguous even when some talent
				// bits are unknown; the list stops at ENTRIES rows.
				int known = 0;
				if (Singletons.player != null)
				{
					for (int i = 0; i < Talents.ENTRIES; i++)
					{
						if (known >= ENTRIES) break;
						long talent = BitDefines.BITSL[i];
						if (Singletons.player.isTalentKnown(talent))
						{
							spellTexts[known].setVisible(true);
							spellTexts[known].setText(Talents.getLocalizedName(talent));
							if (known == currentIndex)
							{
								if (Talents.isActiveTalent(talent))
								{
									spellTexts[known].setTintColor(ColorDefines.GREEN_EDGE);
									spellHiliteAnim.setImageIndex(0);
								}
								else
								{
									spellTexts[known].setTintColor(ColorDefines.RED_EDGE);
									spellHiliteAnim.setImageIndex(1);
								}
								// getHotkey returns -1 for no binding, so adding 1 makes 0 mean no
								// label. A talent in slot 2 gives 3, which becomes frame 7 on the
								// focused row and 6 otherwise.
								int hotkey = KeyConfig.getHotkey(talent, 0) + 1;
								if (hotkey > 0) hotkeys[known] = hotkey * 2 + 1;
								selectedTalent = talent;
							}
							else
							{
								spellTexts[known].setTintColor(ColorDefines.GREY_EDGE);
								int hotkey = KeyConfig.getHotkey(talent, 0) + 1;
								if (hotkey > 0) hotkeys[known] = hotkey * 2;
							}
							// Icon index is the talent bit plus 1, which getShownTalent reverses.
							indexes[known] = i + 1;
							known++;
						}
					}
				}
			}
			else
			{
				int known = 0;
				if (Singletons.player != null)
				{
					for (int i = 0; i < ENTRIES; i++)
					{
						// Spell tab t covers spell bits (t - 1) * 10 to (t - 1) * 10 + 9; for
						// example tab 3 covers bits 20 to 29.
						int index = (currentTab - 1) * ENTRIES + i;
						long spell = BitDefines.BITSL[index];
						if (Singletons.player.isSpellKnown(spell))
						{
							spellTexts[known].setVisible(true);
							spellTexts[known].setText(Spells.getLocalizedName(spell));
							if (known == currentIndex)
							{
								spellTexts[known].setTintColor(ColorDefines.GREEN_EDGE);
								spellHiliteAnim.setImageIndex(0);
								int hotkey = KeyConfig.getHotkey(0, spell) + 1;
								if (hotkey > 0) hotkeys[known] = hotkey * 2 + 1;
								selectedSpell = spell;
							}
							else
							{
								spellTexts[known].setTintColor(ColorDefines.GREY_EDGE);
								int hotkey = KeyConfig.getHotkey(0, spell) + 1;
								if (hotkey > 0) hotkeys[known] = hotkey * 2;
							}
							// Spell icons start at index 32, so the icon index is 32 plus the
							// spell bit, which getShownSpell reverses.
							indexes[known] = 32 + (currentTab - 1) * ENTRIES + i;
							known++;
						}
					}
				}
			}
			// Rows from the entry count onwards are hidden and get icon and label index 0;
			// getEntryCount uses the same scan as the loops above, so the counts match.
			for (int i = entryCount; i < ENTRIES; i++)
			{
				spellTexts[i].setVisible(false);
				indexes[i] = 0;
				hotkeys[i] = 0;
			}
			spellIcons.setImageIndexes(indexes, true);
			hotkeyTexts.setImageIndexes(hotkeys, true);
			// update hotkeys
			for (int i = 0; i < hotkeyIcons.Length; i++)
			{
				long hotkeyTalent = KeyConfig.getHotkeyTalent(i);
				long hotkeySpell = KeyConfig.getHotkeySpell(i);
				// Slot icons use the same +1 and +32 offsets as the list icons; a slot with
				// neither a talent nor a spell shows frame 0.
				if (hotkeyTalent > 0)
				{
					hotkeyIcons[i].setImageIndex(BitDefines.getBit(hotkeyTalent) + 1);
				}
				else if (hotkeySpell > 0)
				{
					hotkeyIcons[i].setImageIndex(BitDefines.getBit(hotkeySpell) + 32);
				}
				else
				{
					hotkeyIcons[i].setImageIndex(0);
				}
			}
			if (selectedTalent > 0)
			{
				// The description text is wrapped to a width of 352.
				description.setText(Talents.getDesc(selectedTalent), 352);
			}
			else if (selectedSpell > 0)
			{
				description.setText(Spells.getDesc(selectedSpell), 352);
			}
			else
			{
				description.setText(null);
			}
		}
		
		/// <summary>
		/// Counts the rows updateEntries would fill for the current tab, using the same limits: at
		/// most ENTRIES talents, or the known spells among the tab's ten spell bits. Returns 0 when
		/// there is no player.
		/// </summary>
		int getEntryCount()
		{
			if (currentTab == 0)
			{
				int known = 0;
				if (Singletons.player != null)
				{
					for (int i = 0; i < Talents.ENTRIES; i++)
					{
						if (known >= ENTRIES) break;
						if (Singletons.player.isTalentKnown(BitDefines.BITSL[i])) known++;
					}
				}
				return known;
			}
			else
			{
				int known = 0;
				if (Singletons.player != null)
				{
					for (int i = 0; i < ENTRIES; i++)
					{
						int index = (currentTab - 1) * ENTRIES + i;
						if (Singletons.player.isSpellKnown(BitDefines.BITSL[index])) known++;
					}
				}
				return known;
			}
		}
		
		/// <summary>
		/// Out-of-range tabs are ignored, so the tab never wraps around.
		/// </summary>
		void setCurrentTab(int index)
		{
			if (index >= 0 && index < TABS)
			{
				spellTabAnim.setX(TAB_X + index * TAB_DX);
				spellTabAnim.setImageIndex(index);
				currentTab = index;
				updateEntries();
			}
		}
		
		/// <summary>
		/// Maps the requested row into range: at or past the end it becomes the last row, below
		/// zero it becomes -1. Nothing is rebuilt when the focus does not change.
		/// </summary>
		void setCurrentIndex(int index)
		{
			int max = getEntryCount();
			int newIndex = index >= 0 && index < max ? index : index >= max ? max - 1 : -1; 
			if (newIndex != currentIndex)
			{
				currentIndex = newIndex;
				updateEntries();
			}
		}
		
		/// <summary>
		/// A talent takes priority. A spell is self-cast when Shift is held and the trigger bar is
		/// not shown, or when a hotkey asked for self-cast; otherwise casting starts targeting.
		/// </summary>
		public void handleEnterButton()
		{	
			if (selectedTalent > 0) useTalent(selectedTalent);
			else if (selectedSpell > 0)
			{	
				if ((gfx.shiftPressed() && !Singletons.triggerBarAnim.isShown()) || hotkeySelfCast) selfCastSpell(selectedSpell);
				else castSpell(selectedSpell);
			}
		}
		
		/// <summary>
		/// Runs a hotkey slot outside the town window. Blindness, confusion and polymorph without
		/// SILENT_CAST block it, and so does a bound entry the player no longer knows. Otherwise
		/// the window's selection is overwritten with the slot's entry and run through
		/// handleEnterButton. The selection stays changed until the next updateEntries.
		/// </summary>
		public void handleHotkeyButton(int hotkey, bool selfCast)
		{
			if (!Singletons.townWindow.isShown())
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
				else if (Singletons.player.isPolymorphed() && Singletons.player.isTalentKnown(Talents.SILENT_CAST) == false)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells or use talents while polymorphed."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else
				{
					long hotkeyTalent = KeyConfig.getHotkeyTalent(hotkey);
					long hotkeySpell = KeyConfig.getHotkeySpell(hotkey);
					if (hotkeyTalent > 0L)
					{
						if (Singletons.player.isTalentKnown(hotkeyTalent) == false)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use %s at the moment.", Talents.getName(hotkeyTalent)));
							SoundDefines.playSound(Sound.CantUse);
						}
						else
						{
							selectedTalent = hotkeyTalent;
							selectedSpell = 0;
							hotkeySelfCast = selfCast;
							handleEnterButton();
							// Reset right after use, so later Enter presses do not inherit the
							// hotkey's self-cast choice.
							hotkeySelfCast = false;
						}
					}
					else if (hotkeySpell > 0L)
					{
						// Silence blocks only spells, and SILENT_CAST lifts that block.
						if (Singletons.player.isSilenced() && Singletons.player.isTalentKnown(Talents.SILENT_CAST) == false)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't cast spells while silenced."));
							SoundDefines.playSound(Sound.CantUse);
						}
						else if (Singletons.player.isSpellKnown(hotkeySpell) == false)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast %s at the moment.", Spells.getName(hotkeySpell)));
							SoundDefines.playSound(Sound.CantUse);
						}
						else
						{
							selectedTalent = 0;
							selectedSpell = hotkeySpell;
							hotkeySelfCast = selfCast;
							handleEnterButton();
							hotkeySelfCast = false;
						}
					}
				}
			}
		}
		
		//
		// Events
		//
		
		public void handleInputEvent(InputEvent e)
		{
			// All mouse and action input is ignored while the default dialog or the dialogue
			// window is visible.
			if (Jaldalin.Gfx.Anims.DialogAnim.defaultDialog.isVisible() == false && Singletons.dialogueWindow.isVisible() == false)
			{
				int mx = e.getX();
				int my = e.getY();
				int eid = e.getID();
				switch (eid)
				{
					case InputEvent.MOUSE_PRESSED:
						if (e.getButton() == InputEvent.LEFT_BUTTON)
						{
							// The tab strip spans y 256 to 310, and tab i spans x 24 + 55 * i to
							// that value plus 54. For example x = 100 hits tab 1 (79 to 133).
							for (int i = 0; i < 7; i++)
							{
								if (my >= 256 && my <= 310)
								{
									int x1 = 24 + i * TAB_DX;
									int x2 = x1 + 54;
									if (mx >= x1 && mx <= x2)
									{
										setCurrentTab(i);
										break;
									}
								}
							}
						}
						break;
					case InputEvent.MOUSE_RELEASED:
						if (e.getButton() == InputEvent.LEFT_BUTTON)
						{
							// Row i spans y 320 + 66 * i to that value plus 64. Releasing over the
							// focused row activates it, and releasing over any other row does
							// nothing.
							if (mx >= 26 && mx <= 406)
							{
								for (int i = 0; i < ENTRIES; i++)
								{
									int y1 = 320 + i * TYPE_DY;
									int y2 = y1 + 64;
									if (my >= y1 && my <= y2 && i == currentIndex)
									{
										handleEnterButton();
									}
								}
							}
							// Every left release hands focus back to the game screen, whether or
							// not a row was hit.
							gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
							break;
						}
						break;
					case InputEvent.MOUSE_MOVED:
						if (mx >= 26 && mx <= 406)
						{
							for (int i = 0; i < ENTRIES; i++)
							{
								int y1 = 320 + i * TYPE_DY;
								int y2 = y1 + 64;
								if (my >= y1 && my <= y2)
								{
									// Hovering a row moves the focus to it; setCurrentIndex clamps
									// a row past the list end to the last entry.
									setCurrentIndex(i);
								}
							}
						}
						break;
					case InputEvent.ACTION_EVENT:
						for (int i = 0; i < hotkeyIcons.Length; i++)
						{
							// The clicked icon's position in hotkeyIcons is the hotkey slot, and
							// clicks never self-cast.
							if (e.getSource() == hotkeyIcons[i])
							{
								handleHotkeyButton(i, false);
								break;
							}
						}
						break;
				}
			}
		}
		
		/// <summary>
		/// Any change to known talents or spells, level or energy rebuilds the list, so row
		/// colours, hotkey labels and the description stay current.
		/// </summary>
		public void handleCreatureEvent(CreatureEvent e)
		{
			int eid = e.getID();
			switch (eid)
			{
				case CreatureEvent.TALENT_LEARNED:
				case CreatureEvent.TALENT_FORGOTTEN:
				case CreatureEvent.LEVEL_GAINED:
				case CreatureEvent.ENERGY_MODIFIED:
				case CreatureEvent.SPELL_LEARNED:
				case CreatureEvent.SPELL_FORGOTTEN:
					updateEntries();
					break;
			}
		}
		
		//
		// Casting and using talents
		//
		
		public bool useTalent(long talent)
		{
			// Hides the window first, whatever the outcome. It returns true only when the talent
			// acted or targeting started; every refusal prints a reason, plays the can't-use sound
			// and returns false.
			if (shown) hide();
			if (talent > 0L)
			{
				Rogue.Logic.Creatures.Creature player = Singletons.player;
				if (player.isBlinded() || player.isConfused() || player.isPolymorphed() || Actions.isSwimming(player))
				{
					if (player.isBlinded())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use talents while blinded."));
						SoundDefines.playSound(Sound.CantUse);
					}
					else if (player.isConfused())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use talents while confused."));
						SoundDefines.playSound(Sound.CantUse);
					}
					else if (player.isPolymorphed())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use talents while polymorphed."));
						SoundDefines.playSound(Sound.CantUse);
					}
					else if (Actions.isSwimming(player))
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use talents while swimming."));
						SoundDefines.playSound(Sound.CantUse);
					}
				}
				else if (Actions.isSnared(player) && (talent == Talents.SHAPESHIFT_WOLF || talent == Talents.SHAPESHIFT_BEAR))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't shapeshift while snared."));
					SoundDefines.playSound(Sound.CantUse);
				}
				else if (player.getEnergy() > 0)
				{
					int radius = Talents.getUseRadius(player, talent);
					bool success = false;
					// A radius above 1 means a ranged talent; each special case either refuses or
					// starts its own targeting, such as inventory selection, quick moving or the
					// charge cursor.
					if (radius > 1)
					{
						SoundDefines.playDefaultClickSound();
						if (talent == Talents.DEADLY_THROW)
						{
							if (Singletons.inventoryWindow.isDeadlyThrowPossible() == false)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use deadly throw without a thrown weapon."));
								SoundDefines.playSound(Sound.CantUse);
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a thrown weapon for deadly throw:"));
								Singletons.inventoryWindow.show(InventoryMode.DeadlyThrow);
								success = true;
							}
						}
						else if (talent == Talents.QUICK_SHOT)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Start quick shot by moving:"));
							player.setQuickMoving(true);
							GameLogic.setTalent(talent);
							success = true;
						}
						else if (talent == Talents.HEROIC_CHARGE)
						{
							if (Actions.isSnared(player))
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't charge while snared."));
								SoundDefines.playSound(Sound.CantUse);
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a target to charge at and press %s:", "$7[Enter]$0"));
								Singletons.cursorAnim.setData(CursorType.Charge, 0, 0, radius, 0, 0, null);
								success = true;
							}
						}
						else
						{
							Singletons.cursorAnim.showAttackCursor(talent);
							success = true;
						}
					}
					else if (radius == 1)
					{
						SoundDefines.playDefaultClickSound();
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a direction to use %s at:", Talents.getLowerCaseName(talent)));
						GameLogic.setTalent(talent);
						success = true;
					}
					else if (talent == Talents.SILENT_MOVE)
					{
						SoundDefines.playDefaultClickSound();
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a direction to move silently at:"));
						GameLogic.setTalent(talent);
						success = true;
					}
					else if (talent == Talents.SHAPESHIFT_WOLF || talent == Talents.SHAPESHIFT_BEAR)
					{
						Actions.shapeshift(player, talent);
						GameLogic.skipTurn();
						success = true;
					}
					else if (Talents.isActiveTalent(talent))
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use that talent at the moment."));
						switch (talent)
						{
							case Talents.BLADE_FLURRY:
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Requires AGI 8+ and either two small weapons or a single medium weapon."));
								break;
							case Talents.CRUSHING_BLOW:
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Requires STR 8+ and either a medium or large weapon."));
								break;
							case Talents.KILLING_BLOW:
							case Talents.SWEEPING_BLOW:
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Requires a medium or large weapon."));
								break;
							case Talents.SHIELD_BASH:
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Requires a melee weapon and a shield."));
								break;
						}
						SoundDefines.playSound(Sound.CantUse);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use passive talents."));
						SoundDefines.playSound(Sound.CantUse);
					}
					return success;
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You are too tired to use talents at the moment."));
					SoundDefines.playSound(Sound.CantUse);
				}
			}
			return false;
		}
		
		/// <summary>
		/// Starts casting a spell after the hide, the status check and the per-spell reagent check.
		/// Arcane spells that are not in the known list are cast through the equipped amulet, with
		/// a cursor radius of 8 and the amulet stored in the cursor data. Other spells use the
		/// player's cast radius and store the spell. Item-targeted casts open the inventory in
		/// Select mode, and castSpellOrItemAtItem finishes them.
		/// </summary>
		public void castSpell(long spell)
		{
			if (shown) hide();
			if (!canCastSpells(Spells.getSchool(spell)))
			{
				printCantCastSpell();
			}
			else if (canCastSpell(spell))
			{
				if (Spells.getSchool(spell) == SpellSchool.Arcane && !Singletons.player.getKnownSpells().contains(spell))
				{
					Item amulet = Singletons.player.getEquippedItem(Rogue.Logic.Creatures.Equipment.AMULET);
					if (amulet is Amulet)
					{
						if (Spells.getTargetType(spell) == TargetType.Cursor || Spells.getTargetType(spell) == TargetType.Select)
						{
							Singletons.cursorAnim.setData(CursorType.Amulet, 0, 0, 8, 0, 0, amulet);
							if (Spells.getTargetType(spell) == TargetType.Select)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a target or item to cast %s at and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a target to cast %s at and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
							}
							SoundDefines.playDefaultClickSound();
						}
						else if (Spells.getTargetType(spell) == TargetType.Self)
						{
							// The turn passes only when the action reports FinishAction.
							ActionState state = Actions.selfCastAmulet(Singletons.player, (Amulet)amulet);
							if (state == ActionState.FinishAction) GameLogic.skipTurn();
						}
						else if (Spells.getTargetType(spell) == TargetType.Item)
						{
							Singletons.cursorAnim.setData(CursorType.Amulet, 0, 0, 0, 0, 0, amulet);
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select an item to cast %s on and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
							Singletons.inventoryWindow.show(InventoryMode.Select);
							SoundDefines.playDefaultClickSound();
						}
					}
				}
				else
				{
					if (Spells.getTargetType(spell) == TargetType.Cursor || Spells.getTargetType(spell) == TargetType.Select)
					{
						Singletons.cursorAnim.setData(CursorType.Cast, 0, 0, Singletons.player.getCastRadius(), 0, spell, null);
						if (Spells.getTargetType(spell) == TargetType.Select)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a target or item to cast %s at and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select a target to cast %s at and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
						}
						SoundDefines.playDefaultClickSound();
					}
					else if (Spells.getTargetType(spell) == TargetType.Self)
					{
						selfCastSpell(spell);
					}
					else if (Spells.getTargetType(spell) == TargetType.Item)
					{
						Singletons.cursorAnim.setData(CursorType.Cast, 0, 0, 0, 0, spell, null);
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Select an item to cast %s on and press %s:", Spells.getLowerCaseName(spell), "$7[Enter]$0"));
						Singletons.inventoryWindow.show(InventoryMode.Select);
						SoundDefines.playDefaultClickSound();
					}
				}
			}
		}
		
		/// <summary>
		/// Completes an item-targeted action started earlier, using the item or spell stored in the
		/// cursor data. The stored object's type chooses the handler. Cursor data is cleared
		/// afterwards for any non-null target, even when the action was refused.
		/// </summary>
		public void castSpellOrItemAtItem(Item item)
		{
			if (shown) hide();
			if (item != null)
			{
				Item storedItem = Singletons.cursorAnim.getItem();
				long storedSpell = Singletons.cursorAnim.getSpell();
				if (storedItem is Scroll)
				{
					// A scroll cannot target itself; otherwise it is removed from the inventory
					// after use.
					if (storedItem != item)
					{
						Scroll scroll = (Scroll)storedItem;
						Scrolls.handleScrollHitOnItem(Singletons.player, scroll, item);
						Singletons.player.getItemArray().removeItem(scroll);
						GameLogic.skipTurn();
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast a scroll on itself, nice try though!"));
						SoundDefines.playSound(Sound.CantUse);
					}
				}
				else if (storedItem is Wand)
				{
					Wands.handleWandHitOnItem(Singletons.player, (Wand)storedItem, item);
					GameLogic.skipTurn();
				}
				else if (storedItem is Amulet)
				{
					Amulets.handleAmuletHitOnItem(Singletons.player, (Amulet)storedItem, item);
					GameLogic.skipTurn();
				}
				else if (storedItem is Rune)
				{
					Rune rune = (Rune)storedItem;
					if (rune.getEffect() == Rune.RUNE_OF_THE_IMP)
					{
						Weapon weapon = item is Weapon ? (Weapon)item : null;
						if (weapon != null && (weapon.isMelee() || weapon.isRanged()))
						{
							// A unique weapon already has a name; any other weapon opens the
							// console prefilled with a suggested name, caret placed after its 10
							// characters, for the player to type one.
							if (weapon.isUnique())
							{
								// we know the name of the weapon
								Enchants.handleRuneOfTheImp(rune, weapon, weapon.getName());
							}
							else
							{
								Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "Type the legendary name of your weapon or press %s to cancel.", "$7[Escape]$0"));
								Singletons.console.setText("Orangutang");
								Singletons.console.setCaretIndex(10);
								Singletons.console.show(rune, weapon);
							}
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use %s on items that are not wieldable weapons.", rune.getTheName(false)));
							SoundDefines.playSound(Sound.CantUse);
						}
					}
					else
					{
						if (Enchants.handleRuneUseOnItem(Singletons.player, rune, item))
						{
							// A blessed rune survives one successful use but loses its blessing;
							// an unblessed rune is consumed.
							if (rune.isBlessed())
							{
								Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s shines brightly for a moment.", rune.getTheName(true)));
								ParticleEffects.showRefillEffect(Singletons.player.getX(), Singletons.player.getY(), 0);
								rune.setBlessed(false);
							}
							else
							{
								// consume rune
								Singletons.player.getItemArray().removeItem(rune);
							}
							GameLogic.skipTurn();
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't use runes on items that are not blessed and double enchanted."));
							SoundDefines.playSound(Sound.CantUse);
						}
					}
				}
				else if (storedItem == null && storedSpell > 0L)
				{
					// A stored spell with no stored item casts on the item, and the turn passes
					// only if that call reports success.
					if (Actions.selfCastOnItem(Singletons.player, item, storedSpell)) GameLogic.skipTurn();
				}
				Singletons.cursorAnim.clearData();
			}
		}
		
		/// <summary>
		/// Casts at the player with the same gating as castSpell. An unknown arcane spell goes
		/// through the equipped amulet, and nothing happens if no amulet is worn.
		/// </summary>
		public void selfCastSpell(long spell)
		{
			if (shown) hide();
			if (!canCastSpells(Spells.getSchool(spell)))
			{
				printCantCastSpell();
			}
			else if (canCastSpell(spell))
			{
				if (Spells.getSchool(spell) == SpellSchool.Arcane && !Singletons.player.getKnownSpells().contains(spell))
				{
					Item amulet = Singletons.player.getEquippedItem(Rogue.Logic.Creatures.Equipment.AMULET);
					if (amulet is Amulet)
					{
						ActionState state = Actions.selfCastAmulet(Singletons.player, (Amulet)amulet);
						if (state == ActionState.FinishAction) GameLogic.skipTurn();
					}
				}
				else
				{
					ActionState state = Actions.selfCastSpell(Singletons.player, spell, true);
					if (state == ActionState.FinishAction) GameLogic.skipTurn();
				}
			}
		}
		
		/// <summary>
		/// Status check used before casting: blinded or confused players cannot cast. Shapeshifted
		/// players can cast only bestial spells, and polymorphed players need SILENT_CAST.
		/// </summary>
		bool canCastSpells(SpellSchool school)
		{
			Rogue.Logic.Creatures.Creature player = Singletons.player;
			return !player.isBlinded() && !player.isConfused() && (!player.isShapeshifted() || school == SpellSchool.Bestial) 
				&& (!player.isPolymorphed() || Singletons.player.isTalentKnown(Talents.SILENT_CAST));
		}
		
		/// <summary>
		/// Checks school equipment, then specific reagents, and prints the first failing reason.
		/// Arcane spells need an amulet that is not on cooldown, and the player must not be
		/// channelling. The bestial and abyssal schools and several individual spells need a named
		/// item in the inventory. A spell value of 0 passes the checks but still returns false.
		/// </summary>
		bool canCastSpell(long spell)
		{
			if (Spells.getSchool(spell) == SpellSchool.Arcane)
			{
				Amulet amulet = Singletons.player.getEquippedItem(Rogue.Logic.Creatures.Equipment.AMULET) as Amulet;
				if (amulet != null)
				{
					if (amulet.getCooldown() > 0)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "The spell is on a cooldown with %d turns remaining.", amulet.getCooldown()));
						SoundDefines.playSound(Sound.CantUse);
						return false;
					}
					if (Singletons.player.isChanneling())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't channel arcane spells through the wand."));
						SoundDefines.playSound(Sound.CantUse);
						// Refusing an arcane cast while channelling also ends the channel.
						Singletons.player.setChanneler(null);
						return false;
					}
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast arcane spells without an amulet."));
					SoundDefines.playSound(Sound.CantUse);
					return false;
				}
			}
			else if (Spells.getSchool(spell) == SpellSchool.Bestial)
			{
				if (!Singletons.player.getItemArray().contains("Fairy Jizzed Bull Horn"))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast bestial spells without a bull horn."));
					SoundDefines.playSound(Sound.CantUse);
					return false;
				}
			}
			else if (Spells.getSchool(spell) == SpellSchool.Abyssal)
			{
				if (!Singletons.player.getItemArray().contains("Engraved Pyramidion"))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast abyssal spells without a pyramidion."));
					SoundDefines.playSound(Sound.CantUse);
					return false;
				}
			}
			if (spell == Spells.RELEASE_SOUL && !Singletons.player.getItemArray().contains("Soul Gem"))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast release soul without a soul gem."));
				SoundDefines.playSound(Sound.CantUse);
				return false;
			}
			if (spell == Spells.SHROOM_GRENADE && !Singletons.player.getItemArray().contains("Blood Cap"))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast shroom grenade without a blood cap."));
				SoundDefines.playSound(Sound.CantUse);
				return false;
			}
			if (spell == Spells.ARMY_OF_THE_DEAD && !Singletons.player.getItemArray().contains("Soul Gem"))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast army of the dead without a soul gem."));
				SoundDefines.playSound(Sound.CantUse);
				return false;
			}
			if (spell == Spells.RITUAL_SACRIFICE && !Spells.canCastRitualSacrifice(Singletons.player, 0, 0, true))
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast ritual sacrifice without an amulet of sacrifice."));
				SoundDefines.playSound(Sound.CantUse);
				return false;
			}
			return spell > 0L;
		}
		
		/// <summary>
		/// Prints why canCastSpells refused, checking the conditions in the same order as that
		/// method.
		/// </summary>
		void printCantCastSpell()
		{
			if (Singletons.player.isBlinded())
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast spells while blinded."));
				SoundDefines.playSound(Sound.CantUse);
			}
			else if (Singletons.player.isConfused())
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast spells while confused."));
				SoundDefines.playSound(Sound.CantUse);
			}
			else if (Singletons.player.isPolymorphed())
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast spells while polymorphed."));
				SoundDefines.playSound(Sound.CantUse);
			}
			else if (Singletons.player.isShapeshifted())
			{
				Singletons.combatLog.println(Localization.getString(StrCat.SpellbookWindow, "You can't cast spells while shapeshifted."));
				SoundDefines.playSound(Sound.CantUse);
			}
		}
	}
}
