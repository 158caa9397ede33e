/*
 * Runs the town screen: a column of service buttons, gold and encounter readouts, and a stash
 * icon, with a trade, guild, temple, tavern or reset window opened beside them. show() drops the
 * panel in with a bounce animation, switches music and background and marks the player as in town;
 * hide() fades it out and hands focus back to the game screen. At most one service window is open
 * at a time, tracked in currentWindow, and the buttons are dimmed around the active one.
 * handleInputEvent routes clicks, focus traversal, keys and gamepad input, either handling them
 * locally or forwarding them to the game screen, often depending on whether a service window or
 * the inventory window is open.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic.Creatures;

namespace Rogue.Gfx.Windows
{
    /// <summary>
    /// Listens to its own animations so it can hide itself once the fade-out ends, and to its
    /// children's input so button and icon actions land in handleInputEvent.
    /// </summary>
    public class TownWindow : WindowAnim, AnimListener, InputListener
    {
        /// <summary>
        /// Button that owns keyboard focus while no service window is open; showPlayerStash sets it
        /// to null, and getFocusTarget falls back to the first button when it is still null.
        /// </summary>
        private AnimObject focusOwner;
        /// <summary>
        /// Shows the player's encounter chance as "~N%", refreshed by updateStatusTexts.
        /// </summary>
        private TextAnim encounterText;
        private TextAnim goldCoinsText;
        /// <summary>
        /// Opens the player stash; it is only visible when THE_HOARD is set and the CRAFTALICIOUS
        /// heritage is completed, the same condition the keyboard and gamepad stash shortcuts
        /// check.
        /// </summary>
        private IconAnim stashIcon;
        /// <summary>
        /// One button per SERVICES entry, in the same order, so an index into this array is also an
        /// index into SERVICES.
        /// </summary>
        private ButtonAnim[] buttons;
        private ButtonAnim craftButton;
        private ButtonAnim resetButton;
        private ButtonAnim exitButton;
        /// <summary>
        /// The service window that is open now, or null; every path that opens a window sets it and
        /// every path that closes one resets it to null.
        /// </summary>
        private ServiceWindow currentWindow;
        private TradeWindow tradeWindow;
        private GuildWindow guildWindow;
        private TempleWindow templeWindow;
        private TavernWindow tavernWindow;
        private ResetWindow resetWindow;
        /// <summary>
        /// Drop-in animation played by show().
        /// </summary>
        private Mutator mover;
        /// <summary>
        /// Fade-out animation played by hide(); handleAnimEvent makes the window invisible when it
        /// finishes.
        /// </summary>
        private Mutator blender;
        /// <summary>
        /// Set by show() and cleared by hide(), reset() and exitGame(); it keeps the entry and exit
        /// effects (sound, log line, IS_IN_TOWN flag, function bar) from repeating when show or
        /// hide is called again.
        /// </summary>
        private bool shown;

        /// <summary>
        /// Builds a 268 by 620 centered panel that starts invisible; the readouts and stash icon
        /// sit at negative y, above the panel's top edge.
        /// </summary>
        public TownWindow(int x, int y) : base("TownWindow", null, x, y, 268, 620, AnimObject.Align.Center)
        {
            setVisible(false);
            setZOffset(1f);

            ImageAnim moneyIcon = new ImageAnim("StatusIcons", ImageDefines.STATUS_ICONS, 12, -80, 4, 1, AnimObject.Align.TopLeft);
            moneyIcon.setImageIndex(1, 0, 0);
            addChild(moneyIcon);

            encounterText = new TextAnim("EncounterText", 56, -80, "~3%", FontDefines.DEFAULT_FONT, 30, AnimObject.Align.TopLeft);
            encounterText.setTintColor(ColorDefines.GOLD);
            addChild(encounterText);

            goldCoinsText = new TextAnim("GoldCoinsText", 56, -44, "0", FontDefines.DEFAULT_FONT, 30, AnimObject.Align.TopLeft);
            goldCoinsText.setTintColor(ColorDefines.GOLD);
            addChild(goldCoinsText);

            stashIcon = new IconAnim("StashIcon", "rogue/images/interface/stashIcon", 0, -76, AnimObject.Align.TopRight);
            stashIcon.setVisible(false);
            stashIcon.addInputListener(this);
            stashIcon.setEnabled(true);
            addChild(stashIcon);

            // Each button's y is 14 + slot * 50, so slot 0 lands at 14, slot 4 at 214 and slot 6
            // at 314; the unused slots 5 and 9 leave gaps that split the column into groups.
            buttons = new ButtonAnim[SERVICES.Length];

            for (int i = 0; i < SERVICES.Length; i++)
            {
                buttons[i] = new ButtonAnim("Button" + i, null, 0, 14 + SERVICES[i].slot * 50, 240, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Top);
                // The title doubles as the lookup key for the localized GUITown text.
                buttons[i].setText(Localization.getString(StrCat.GUITown, SERVICES[i].title));
                buttons[i].addInputListener(this);
                buttons[i].setEnabled(true);
                addChild(buttons[i]);
            }

            // These fixed indices depend on the SERVICES order: 1 is LeosWorkshop, 8 is
            // ResetDungeon and 9 is EnterDungeon.
            craftButton = buttons[1];
            resetButton = buttons[8];
            exitButton = buttons[9];

            tradeWindow = new TradeWindow();
            addChild(tradeWindow);

            guildWindow = new GuildWindow();
            addChild(guildWindow);

            templeWindow = new TempleWindow();
            addChild(templeWindow);

            tavernWindow = new TavernWindow();
            addChild(tavernWindow);

            resetWindow = new ResetWindow();
            addChild(resetWindow);

            // The quest window is created here and published through Singletons; every path that
            // closes a service window also hides it.
            Singletons.questWindow = new QuestWindow();
            addChild(Singletons.questWindow);

            mover = new Mutator(this);
            // Four linear steps totalling 600 ms: fall from above the screen to 16 px past the
            // target, bounce up to 8 px above it, drop to 4 px below it, then settle at (x, y).
            mover.addMutation(new Mutation(400L, new Position(x, -screenHeight), new Position(x, y + 16), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(100L, new Position(x, y + 16), new Position(x, y - 8), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(x, y - 8), new Position(x, y + 4), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(x, y + 4), new Position(x, y), Mutation.Movement.Linear));

            blender = new Mutator(this);
            // A single 300 ms step from 1 to 0; handleAnimEvent treats it as the fade-out by
            // checking for zero opacity when it ends.
            blender.addMutation(new Mutation(300L, 1f, 0f));
            addAnimListener(this);
        }

        public bool isShown()
        {
            return this.shown;
        }

        /// <summary>
        /// While a service window is open, its own focus target wins; if it returns null,
        /// focusOwner is used instead, which can itself be null after the stash was opened. With no
        /// window open, the first button is the default.
        /// </summary>
        public AnimObject getFocusTarget()
        {
            if (currentWindow != null)
            {
                AnimObject anim = currentWindow.getFocusTarget();

                if (anim != null)
                {
                    return anim;
                }
            }
            else if (focusOwner == null)
            {
                focusOwner = buttons[0];
            }

            return focusOwner;
        }

        public TradeWindow getTradeWindow()
        {
            return tradeWindow;
        }

        public GuildWindow getGuildWindow()
        {
            return guildWindow;
        }

        public TempleWindow getTempleWindow()
        {
            return templeWindow;
        }

        public TavernWindow getTavernWindow()
        {
            return tavernWindow;
        }

        public ResetWindow getResetWindow()
        {
            return resetWindow;
        }

        /// <summary>
        /// Spreads the opacity to every object returned by listChildren(true), so a fade covers the
        /// whole panel. It also overwrites the dimming that showService applies to individual
        /// buttons, which show() relies on when it resets opacity to 1.
        /// </summary>
        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);

            List<AnimObject> list = listChildren(true);

            for (int i = 0; i < list.Count; i++)
            {
                (list[i]).setOpacity(opacity);
            }
        }

        /// <summary>
        /// The guarded block runs only on a real transition into town. The lines after it run on
        /// every call, so calling show() again restores full opacity, visibility, town music,
        /// background and focus without replaying the drop-in or the log line.
        /// </summary>
        public void show()
        {
            if (!shown)
            {
                shown = true;
                Singletons.player.setCompleted(Player.GameEvent.IS_IN_TOWN, true);
                updateButtonStates();
                updateStatusTexts();
                // Stopping before starting restarts the drop-in from above the screen even if a
                // previous run was still going.
                mover.stop();
                mover.start();
                SoundDefines.playSound(Sound.UseStairs);
                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You leave the dungeon and enter the town."), false);

                if (Singletons.functionBarAnim.isShown())
                {
                    Singletons.functionBarAnim.hide();
                }
            }

            setOpacity(1f);
            setVisible(true);
            SoundDefines.stopMusic();
            SoundDefines.playMusic(Music.LoginScreen);
            Singletons.client.setBackground(Background.LoginScreen);
            Singletons.areaAnim.setVisible(false);
            gfx.requestFocus(getFocusTarget());
            // Rechecked on every show, so the icon appears as soon as the heritage is completed.
            stashIcon.setVisible(Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false));
        }

        /// <summary>
        /// Calls made within 2000 ms of Singletons.entryTime are ignored entirely, and each
        /// accepted call moves entryTime forward. For example, with entryTime at 10000, a call at
        /// 11500 does nothing, and a call at 12500 proceeds and sets entryTime to 12500.
        /// </summary>
        public void hide(bool printLog)
        {
            if (Sequencer.getCurrentTime() > Singletons.entryTime + 2000L)
            {
                Singletons.entryTime = Sequencer.getCurrentTime();

                if (shown)
                {
                    shown = false;
                    Singletons.player.setCompleted(Player.GameEvent.IS_IN_TOWN, false);
                    blender.stop();
                    blender.start();
                    SoundDefines.playSound(Sound.UseStairs);

                    // Only a hide with printLog set logs the move into the dungeon and asks the
                    // client to save the hero; EnterDungeon and the Travel key both pass true.
                    if (printLog)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You leave the town and enter the dungeon."), false);
                        Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
                    }

                    if (!Singletons.functionBarAnim.isShown())
                    {
                        Singletons.functionBarAnim.show();
                    }
                }

                SoundDefines.stopMusic();
                SoundDefines.playMusic(Singletons.gameScreen.getCurrentMusic());
                Singletons.client.setBackground(Background.GameScreen);
                Singletons.areaAnim.setVisible(true);
                // Music, background, area visibility and focus are restored even when the town was
                // not shown, as long as the time gate passed.
                gfx.requestFocus(Singletons.gameScreen.getFocusTarget(true));
            }
        }

        /// <summary>
        /// Hides the panel at once, with no fade, sound or IS_IN_TOWN change, and clears shown so
        /// the next show() plays the full entry again.
        /// </summary>
        public void reset()
        {
            setVisible(false);
            shown = false;
        }

        /// <summary>
        /// Identical in effect to reset().
        /// </summary>
        public void exitGame()
        {
            setVisible(false);
            shown = false;
        }

        /// <summary>
        /// Crafting requires the CRAFTALICIOUS heritage, and resetting requires either a
        /// RESET_DUNGEON or a DUNGEON_CLEARED game event. If focus sat on the reset button and that
        /// button has just been disabled, any open window is closed and focus moves to the exit
        /// button, so focus never stays on a disabled control.
        /// </summary>
        public void updateButtonStates()
        {
            craftButton.setEnabled(Achievements.isCompleted(Heritage.CRAFTALICIOUS, false));
            resetButton.setEnabled(Singletons.player.isCompleted(Player.GameEvent.RESET_DUNGEON) || Singletons.player.isCompleted(Player.GameEvent.DUNGEON_CLEARED));

            if (focusOwner == resetButton && !resetButton.isEnabled())
            {
                hideCurrentWindow();
                gfx.requestFocus(focusOwner = exitButton);
            }
        }

        public void updateStatusTexts()
        {
            encounterText.setText("~" + Singletons.player.getEncounterChance() + "%");
            // The total shows carried gold plus stored gold; for example, 120 coins in the item
            // array and a GOLD_STORED value of 500 display as "620".
            goldCoinsText.setText("" + (Singletons.player.getItemArray().getCombinedGoldCoins() + Statistics.get(Statistic.GOLD_STORED)));
        }

        /// <summary>
        /// Opens the trade window in PlayerStash mode. If the trade window is already open it is
        /// simply switched to the stash; any other open window and the quest window are closed
        /// first. All buttons are dimmed with none highlighted, and focusOwner is cleared, so
        /// getFocusTarget depends on the trade window.
        /// </summary>
        private void showPlayerStash()
        {
            if (currentWindow != null && currentWindow != tradeWindow)
            {
                Singletons.questWindow.setVisible(false);
                currentWindow.setVisible(false);
                currentWindow = null;
            }

            focusOwner = null;
            tradeWindow.show(ServiceType.PlayerStash);
            currentWindow = tradeWindow;

            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].setOpacity(0.3f);
            }
        }

        /// <summary>
        /// Opens the service at this button index. The trade window stays open when switching
        /// between the two trade services at indices 0 and 1, because show() on it changes its
        /// mode; index 2 or higher closes whatever is open.
        /// </summary>
        private void showService(int index)
        {
            if (currentWindow != null)
            {
                if (currentWindow != tradeWindow || index > 1)
                {
                    Singletons.questWindow.setVisible(false);
                    currentWindow.setVisible(false);
                    currentWindow = null;
                }
            }

            focusOwner = buttons[index];

            switch (SERVICES[index].type)
            {
                case ServiceType.MarketSquare:
                    {
                        tradeWindow.show(ServiceType.MarketSquare);
                        currentWindow = tradeWindow;
                        break;
                    }
                case ServiceType.LeosWorkshop:
                    {
                        tradeWindow.show(ServiceType.LeosWorkshop);
                        currentWindow = tradeWindow;
                        break;
                    }
                case ServiceType.ArtisanGuild:
                    {
                        guildWindow.show(ServiceType.ArtisanGuild);
                        currentWindow = guildWindow;
                        break;
                    }
                case ServiceType.DivinerGuild:
                    {
                        guildWindow.show(ServiceType.DivinerGuild);
                        currentWindow = guildWindow;
                        break;
                    }
                case ServiceType.WizardGuild:
                    {
                        guildWindow.show(ServiceType.WizardGuild);
                        currentWindow = guildWindow;
                        break;
                    }
                case ServiceType.NibarShrine:
                    {
                        templeWindow.show(ServiceType.NibarShrine);
                        currentWindow = templeWindow;
                        break;
                    }
                case ServiceType.FubarShrine:
                    {
                        templeWindow.show(ServiceType.FubarShrine);
                        currentWindow = templeWindow;
                        break;
                    }
                case ServiceType.FrostmournInn:
                    {
                        tavernWindow.show(ServiceType.FrostmournInn);
                        currentWindow = tavernWindow;
                        break;
                    }
                case ServiceType.ResetDungeon:
                    {
                        resetWindow.show(ServiceType.ResetDungeon);
                        currentWindow = resetWindow;
                        break;
                    }
                // Entering the dungeon leaves currentWindow null, since any trade window was
                // closed above for index 9, so the block below restores all buttons to full
                // opacity. The inventory is closed first only if its mode lies strictly between
                // Undefined and Sell.
                case ServiceType.EnterDungeon:
                    {
                        if (Singletons.inventoryWindow.getMode() > InventoryMode.Undefined && Singletons.inventoryWindow.getMode() < InventoryMode.Sell)
                        {
                            Singletons.inventoryWindow.hide();
                        }

                        Rogue.Logic.GameLogic.enterDungeon();
                        hide(true);
                        break;
                    }
            }

            // While a window is open, the active button stays at full opacity and the rest drop to
            // 0.3.
            if (currentWindow != null)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].setOpacity(0.3f);
                }

                buttons[index].setOpacity(1f);
            }
            else
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].setOpacity(1f);
                }
            }
        }

        /// <summary>
        /// Closes the open service window and the quest window and restores every button to full
        /// opacity; it does nothing when no window is open. If the inventory is in SelectEnch mode
        /// at that moment, the departure is noted in the combat log.
        /// </summary>
        public void hideCurrentWindow()
        {
            if (currentWindow != null)
            {
                if (Singletons.inventoryWindow.getMode() == InventoryMode.SelectEnch)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You choose to leave and the Wizards' Guild thanks you for your donation."), false);
                }

                Singletons.questWindow.setVisible(false);
                currentWindow.setVisible(false);
                currentWindow = null;

                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].setOpacity(1f);
                }
            }
        }

        /// <summary>
        /// Ignores the mover's end and hides the panel only when the fade-out has finished at zero
        /// opacity, so a fade interrupted by a later show() does not hide the town.
        /// </summary>
        public void handleAnimEvent(AnimEvent e)
        {
            if (e.getID() == AnimEvent.ANIM_ENDED)
            {
                if (e.getMutator() == blender && getOpacity() == 0f)
                {
                    setVisible(false);
                }
            }
        }

        /// <summary>
        /// Action events with text are focus-traversal commands, action events without text are
        /// clicks on the stash icon or a button, and the remaining branches handle keys, mouse,
        /// gamepad sticks, triggers, arrows and focus loss. Forward, backward and escape first
        /// close an open service window, then an open inventory, and only then act on the buttons.
        /// </summary>
        public override void handleInputEvent(InputEvent e)
        {
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                string key = e.getText();

                if (key != null)
                {
                    if (key.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
                    {
                        if (currentWindow != null)
                        {
                            hideCurrentWindow();
                        }
                        else if (Singletons.inventoryWindow.isShown())
                        {
                            Singletons.inventoryWindow.hide();
                        }
                        else
                        {
                            // Forward traversal skips one disabled neighbour and wraps from the
                            // last button to the first. For example, from button 0 with the craft
                            // button at index 1 disabled, focus goes to button 2.
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                if (e.getSource() == buttons[i])
                                {
                                    if (i == buttons.Length - 1)
                                    {
                                        gfx.requestFocus(buttons[0]);
                                    }
                                    else if (!buttons[i + 1].isEnabled())
                                    {
                                        gfx.requestFocus(buttons[i + 2]);
                                    }
                                    else
                                    {
                                        gfx.requestFocus(buttons[i + 1]);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    else if (key.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
                    {
                        if (currentWindow != null)
                        {
                            hideCurrentWindow();
                        }
                        else if (Singletons.inventoryWindow.isShown())
                        {
                            Singletons.inventoryWindow.hide();
                        }
                        else
                        {
                            // Backward traversal mirrors forward: from button 0 it wraps to the
                            // last button, and from button 2 with button 1 disabled it goes to
                            // button 0.
                            for (int i = 0; i < buttons.Length; i++)
                            {
                                if (e.getSource() == buttons[i])
                                {
                                    if (i == 0)
                                    {
                                        gfx.requestFocus(buttons[buttons.Length - 1]);
                                    }
                                    else if (!buttons[i - 1].isEnabled())
                                    {
                                        gfx.requestFocus(buttons[i - 2]);
                                    }
                                    else
                                    {
                                        gfx.requestFocus(buttons[i - 1]);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                    else if (key.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
                    {
                        if (currentWindow != null)
                        {
                            hideCurrentWindow();
                        }
                        else if (Singletons.inventoryWindow.isShown())
                        {
                            Singletons.inventoryWindow.hide();
                        }
                        else
                        {
                            // Escape with nothing open in town asks the client for the main menu.
                            Singletons.client.handleGUIEvent(GUIEvent.MainMenu);
                        }
                    }
                }
                else if (e.getSource() == stashIcon)
                {
                    showPlayerStash();
                }
                else
                {
                    // Button clicks are ignored while the inventory is open without a service
                    // window.
                    if (currentWindow == null && Singletons.inventoryWindow.isShown())
                    {
                        return;
                    }

                    // Clicking the highlighted trade button, the one at full opacity, moves focus
                    // into the trade window instead of reopening it. After showPlayerStash every
                    // button is dimmed, so a click there switches to the market or workshop.
                    if (currentWindow == tradeWindow)
                    {
                        if ((e.getSource() == buttons[0] || e.getSource() == buttons[1]) && e.getSource().getOpacity() == 1f)
                        {
                            gfx.requestFocus(tradeWindow.getFocusTarget());
                            return;
                        }
                    }

                    for (int i = 0; i < buttons.Length; i++)
                    {
                        if (e.getSource() == buttons[i])
                        {
                            showService(i);
                            break;
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
            {
                UnityEngine.KeyCode keyCode = e.getKey().keyCode;
                KeyConfig.Key key = KeyConfig.getKey(keyCode);

                // F1 to F4 reach the game screen only when no service window is open.
                if (keyCode >= UnityEngine.KeyCode.F1 && keyCode <= UnityEngine.KeyCode.F4)
                {
                    if (currentWindow == null)
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                }
                
                // With a custom gamepad, the listed buttons are forwarded only while the inventory
                // is shown, start and select always go through, and gamepad key code 18 opens the
                // stash under the same condition as the stash icon.
                if (gfx.getGamepadType() == GamepadType.Custom)
                {
                    if (keyCode == Gamepad.getKeyCode(Gamepad.X) || keyCode == Gamepad.getKeyCode(Gamepad.A) || keyCode == Gamepad.getKeyCode(1) || keyCode == Gamepad.getKeyCode(Gamepad.LEFT_STICK) || keyCode == Gamepad.getKeyCode(Gamepad.RIGHT_STICK))
                    {
                        if (Singletons.inventoryWindow.isShown())
                        {
                            Singletons.gameScreen.handleInputEvent(e);
                        }
                    }
                    else if (keyCode == Gamepad.getKeyCode(Gamepad.START) || keyCode == Gamepad.getKeyCode(Gamepad.SELECT))
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                    else if (keyCode == Gamepad.getKeyCode(18) && Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false))
                    {
                        showPlayerStash();
                    }
                }

                // Keyboard actions resolved through KeyConfig. Pri_Use and Sec_Use go to the game
                // screen when no window is open or when the inventory is open.
                switch (key)
                {
                    case KeyConfig.Key.Pri_Use:
                    case KeyConfig.Key.Sec_Use:
                        {
                            if (currentWindow == null || Singletons.inventoryWindow.isShown())
                            {
                                Singletons.gameScreen.handleInputEvent(e);
                            }

                            break;
                        }
                    case KeyConfig.Key.Enter:
                    case KeyConfig.Key.Move_N:
                    case KeyConfig.Key.Move_S:
                    case KeyConfig.Key.Move_E:
                    case KeyConfig.Key.Move_W:
                    case KeyConfig.Key.Move_NE:
                    case KeyConfig.Key.Move_SE:
                    case KeyConfig.Key.Move_NW:
                    case KeyConfig.Key.Move_SW:
                    case KeyConfig.Key.Swap:
                    case KeyConfig.Key.Sort:
                        {
                            if (Singletons.inventoryWindow.isShown())
                            {
                                Singletons.gameScreen.handleInputEvent(e);
                            }
                            else if (currentWindow == null)
                            {
                                if (key == KeyConfig.Key.Move_N)
                                {
                                    handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                                }
                                else if (key == KeyConfig.Key.Move_S)
                                {
                                    handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                                }
                            }

                            break;
                        }
                    case KeyConfig.Key.Travel:
                        {
                            // Travel leaves town directly, logging and saving through hide(true),
                            // but only from the bare town screen and only if the player carries
                            // "Uberlyft's Lost Shoe".
                            if (currentWindow == null && !Singletons.inventoryWindow.isShown() && Singletons.player.getItemArray().contains("Uberlyft's Lost Shoe"))
                            {
                                hide(true);
                            }

                            break;
                        }
                    case KeyConfig.Key.Equip:
                    case KeyConfig.Key.Drop:
                    case KeyConfig.Key.Chat:
                        {
                            if (currentWindow == null)
                            {
                                Singletons.gameScreen.handleInputEvent(e);
                            }

                            break;
                        }
                    // Throw doubles as a stash shortcut, using the same unlock condition as the
                    // stash icon.
                    case KeyConfig.Key.Throw:
                        {
                            if (Singletons.THE_HOARD && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false))
                            {
                                showPlayerStash();
                            }

                            break;
                        }
                }
            }
            else if (e.getID() == InputEvent.KEY_RELEASED)
            {
                UnityEngine.KeyCode keyCode = e.getKey().keyCode;
                KeyConfig.Key key = KeyConfig.getKey(keyCode);

                if (gfx.getGamepadType() == GamepadType.Custom)
                {
                    if (keyCode == Gamepad.getKeyCode(1))
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                }

                if (key == KeyConfig.Key.Pri_Use || key == KeyConfig.Key.Sec_Use)
                {
                    if (currentWindow == null || Singletons.inventoryWindow.isShown())
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_PRESSED)
            {
                if (e.getSource() is ButtonAnim)
                {
                    // x is the click position in screen coordinates, found by adding the source's
                    // screen x to the event's local x.
                    int x = e.getSource().getScreenX() + e.getX();

                    if (currentWindow == null)
                    {
                        if (e.getButton() == InputEvent.LEFT_BUTTON)
                        {
                            if (Singletons.highscoreWindow.isVisible())
                            {
                                Singletons.highscoreWindow.hide();
                            }
                            else if (Singletons.achievementWindow.isVisible())
                            {
                                Singletons.achievementWindow.hide();
                            }
                            else if (x >= screenWidth / 2 + 720)
                            {
                                Singletons.inventoryWindow.toggleShown(InventoryMode.Equip);
                            }
                            else if (x >= (screenWidth - screenHeight) / 2 && Singletons.inventoryWindow.isShown())
                            {
                                Singletons.inventoryWindow.hide();
                            }
                        }
                        else if ((e.getButton() == InputEvent.WHEEL_UP || e.getButton() == InputEvent.WHEEL_DOWN) && x >= (screenWidth - screenHeight) / 2)
                        {
                            if (Singletons.inventoryWindow.isShown())
                            {
                                Singletons.inventoryWindow.hide();
                            }
                            else
                            {
                                Singletons.inventoryWindow.toggleShown(InventoryMode.Equip);
                            }
                        }
                    }
                    else if (currentWindow == guildWindow && e.getButton() == InputEvent.LEFT_BUTTON && e.getX() >= 755 && e.getX() < 1245 && (Singletons.inventoryWindow.getMode() == InventoryMode.Repair && e.getY() >= -170 && e.getY() < 500 || (Singletons.inventoryWindow.getMode() == InventoryMode.Identify && e.getY() >= -220 && e.getY() < 450 || (Singletons.inventoryWindow.getMode() == InventoryMode.Enchant && e.getY() >= -270 && e.getY() < 400 || Singletons.inventoryWindow.getMode() == InventoryMode.SelectEnch && e.getY() >= -270 && e.getY() < 265))))
                    {
                        hideCurrentWindow();
                        gfx.requestFocus(getFocusTarget());
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_RELEASED)
            {
                // Releasing the left button over a button while the inventory mode lies strictly
                // between Undefined and Sell opens that service. The release must land inside the
                // 240 by 40 button area; releases outside it are ignored.
                if (e.getButton() == InputEvent.LEFT_BUTTON && e.getSource() is ButtonAnim && Singletons.inventoryWindow.getMode() > InventoryMode.Undefined && Singletons.inventoryWindow.getMode() < InventoryMode.Sell)
                {
                    if (e.getX() >= 0 && e.getX() < 240 && e.getY() >= 0 && e.getY() < 40)
                    {
                        for (int i = 0; i < buttons.Length; i++)
                        {
                            if (e.getSource() == buttons[i])
                            {
                                showService(i);
                                return;
                            }
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.GAMEPAD_INPUT)
            {
                // Stick input is forwarded to the game screen only while the inventory is shown.
                if (Singletons.inventoryWindow.isShown())
                {
                    if (e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK)
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                }
            }
            else if (e.getID() == InputEvent.TRIGGER_PRESSED || e.getID() == InputEvent.TRIGGER_HELD_DOWN || e.getID() == InputEvent.TRIGGER_RELEASED)
            {
                // Trigger releases are always forwarded, so the game screen sees the end of a
                // trigger press even if the inventory closed while the trigger was held.
                if (Singletons.inventoryWindow.isShown() || e.getID() == InputEvent.TRIGGER_RELEASED)
                {
                    Singletons.gameScreen.handleInputEvent(e);
                }
            }
            else if (e.getID() == InputEvent.ARROW_PRESSED || e.getID() == InputEvent.ARROW_HELD_DOWN)
            {
                // Only the right arrow reaches the game screen, and only with no service window
                // open.
                if (currentWindow == null)
                {
                    if (e.getButton() == InputEvent.ARROW_RIGHT)
                    {
                        Singletons.gameScreen.handleInputEvent(e);
                    }
                }
            }
            else if (e.getID() == InputEvent.FOCUS_LOST)
            {
                // The pending focus request is cancelled in two cases: when nothing requested
                // focus and the mouse is over neither the enchant window nor the inventory window,
                // or when the town is shown and the game screen's own focus target asked for it.
                if (gfx.getFocusRequester() == null && gfx.getMouseOver() != Singletons.enchantWindow && gfx.getMouseOver() != Singletons.inventoryWindow || (shown && gfx.getFocusRequester() == Singletons.gameScreen.getFocusTarget(true)))
                {
                    gfx.cancelFocusRequest();
                }
            }
        }

        /// <summary>
        /// Array order fixes button indices, which the craft, reset and exit fields, the index &gt;
        /// 1 check in showService and the buttons[0] and buttons[1] test in handleInputEvent all
        /// rely on. Titles are localization keys, and slots set vertical placement.
        /// </summary>
        private static ServiceData[] SERVICES = new ServiceData[]
        {
             new ServiceData(ServiceType.MarketSquare,   "Trade items",      0),
             new ServiceData(ServiceType.LeosWorkshop,   "Craft items",      1),
             new ServiceData(ServiceType.ArtisanGuild,   "Repair items",     2),
             new ServiceData(ServiceType.DivinerGuild,   "Identify items",   3),
             new ServiceData(ServiceType.WizardGuild,    "Enchant items",    4),
             new ServiceData(ServiceType.NibarShrine,    "Dispel magics",    6),
             new ServiceData(ServiceType.FubarShrine,    "Cure illnesses",   7),
             new ServiceData(ServiceType.FrostmournInn,  "Rest in the inn",  8),
             new ServiceData(ServiceType.ResetDungeon,   "Reset dungeon",   10),
             new ServiceData(ServiceType.EnterDungeon,   "Enter dungeon",   11)
        };

        /// <summary>
        /// Immutable description of one town service: what it opens, its localization key and its
        /// row slot in the column.
        /// </summary>
        private struct ServiceData
        {
            public ServiceType type;
            public string title;
            public int slot;

            public ServiceData(ServiceType type, string title, int slot)
            {
                this.type = type;
                this.title = title;
                this.slot = slot;
            }
        }
    }
}
