/*
 * Drop-down text console that slides into view and keeps a command history the arrow keys can step
 * through. It also works as a prompt for naming a legendary weapon. show() stores the optional
 * rune and weapon, picks the mode, and starts a linear slide down to SHOW_Y. hide() starts a slide
 * back above the top edge. handleAnimEvent takes focus when a slide ends at SHOW_Y and makes the
 * console invisible when a slide ends off screen. handleInputEvent first handles Enter and the
 * history keys, then passes the event to the base input anim, and only then reacts to action and
 * focus-lost events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

using Rogue.Logic;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Gfx.Anims
{
    public class ConsoleAnim : InputAnim, AnimListener, InputListener
    {
        // CLASS DATA MEMBERS

        private const int SHOW_Y = 200;

        // INSTANCE DATA MEMBERS

        private TextAnim legendary;
        /// <summary>
        /// Texts that addHistoryEntry refuses to record, filled through addOmittedCommand; null
        /// commands are ignored.
        /// </summary>
        private List<String> omitted;
        private List<String> history;
        /// <summary>
        /// Cursor into history. A value equal to history.Count means one step past the newest
        /// entry, which is where show() and a non-legendary Enter leave it.
        /// </summary>
        private int entry;
        private Rune rune;
        private Weapon weapon;
        /// <summary>
        /// Drives the slide in and out; handleAnimEvent reacts only to end events coming from this
        /// mutator.
        /// </summary>
        private Mutator mover;

        // CONSTRUCTORS

        public ConsoleAnim()
            : base("ConsoleAnim", null, 0, 0, 960, FontDefines.DEFAULT_FONT, 26, Align.Bottom)
        {
            // The console starts hidden and stays so until show() is called; the z offset sets how
            // it stacks against other anims.
            setFocusable(true);
            setEnabled(true);
            setZOffset(1.2f);
            setVisible(false);
            omitted = new List<String>();
            history = new List<String>();
            // The legendary prompt is a child placed 26 pixels above the console's top-left corner
            // and is only visible in weapon-naming mode.
            legendary = new TextAnim("LegendaryText", 16, -26, null, FontDefines.DEFAULT_FONT,
                     20, Align.TopLeft);
            legendary.setTextColors(ColorDefines.TEXT_COLORS);
            legendary.setText("$6" + Localization.getString(StrCat.ConsoleAnim,
                     "Type the name of your legendary weapon or press %s to cancel:", "$7[ESCAPE]$6"), 0);
            legendary.setVisible(false);
            addChild(legendary);
            mover = new Mutator(this);
            // Listening to its own anim events is what routes the mover's end event into
            // handleAnimEvent.
            addAnimListener(this);
        }

        // INHERITED METHODS

        //METHOD:
        public Rune getRune()
        {
            return rune;
        }

        //METHOD:
        public Weapon getWeapon()
        {
            return weapon;
        }

        //METHOD:
        public void addOmittedCommand(String command)
        {
            if (command != null)
            {
                omitted.Add(command);
            }
        }

        public void addHistoryEntry(String entry)
        {
            // Null, empty and omitted texts are skipped. Duplicates are not checked, so the same
            // command can appear in history more than once.
            if (entry != null && entry.Length > 0 && !omitted.Contains(entry))
            {
                history.Add(entry);
            }
        }

        public void show(Rune rune = null, Weapon weapon = null)
        {
            this.rune = rune;
            this.weapon = weapon;
            // Naming mode needs both a rune and a weapon. Otherwise the prompt is hidden and the
            // input text is cleared; in naming mode the previous text is kept.
            if (rune != null && weapon != null)
            {
                legendary.setVisible(true);
            }
            else
            {
                legendary.setVisible(false);
                setText(null);
            }
            // Stopping and clearing first lets a show that interrupts a running hide start from
            // the current position instead of queueing behind it.
            mover.stop();
            mover.clearMutations();
            mover.addMutation(new Mutation(150, new Position(getX(), getY()), new Position(getX(), SHOW_Y),
                     Mutation.Movement.Linear));
            mover.start();
            setVisible(true);
            SoundDefines.playDefaultFocusSound();
            // Puts the history cursor past the newest entry, so the first Up shows the most recent
            // command.
            entry = history.Count;
        }

        //METHOD:
        public void hide()
        {
            mover.stop();
            mover.clearMutations();
            mover.addMutation(new Mutation(150, new Position(getX(), getY()), new Position(getX(), -getHeight()),
                     Mutation.Movement.Linear));
            mover.start();
            // The game screen's focus target gets focus only when nothing else has a focus request
            // pending.
            if (gfx.getFocusRequester() == null)
            {
                gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
            }
        }

        //METHOD:
        public void handleAnimEvent(AnimEvent e)
        {
            if (e.getID() == AnimEvent.ANIM_ENDED && e.getMutator() == mover)
            {
                // The end position tells which slide finished: SHOW_Y means the show slide,
                // -getHeight() means the hide slide.
                if (getY() == SHOW_Y)
                {
                    gfx.requestFocus(this);
                }
                else if (getY() == -getHeight())
                {
                    setVisible(false);
                }
            }
        }

        //METHOD:
        public void handleInputEvent(InputEvent e)
        {
            int id = e.getID();
            if (id == InputEvent.KEY_PRESSED || id == InputEvent.KEY_HELD_DOWN)
            {
                if (isEnabled())
                {
                    KeyCode k = e.getKey().keyCode;
                    if (k == KeyCode.Return || k == KeyCode.KeypadEnter)
                    {
                        // In naming mode Enter names the weapon instead of recording history.
                        if (legendary.isVisible())
                        {
                            String s = getText();
                            if (s != null) s = s.Trim();
                            // A blank or whitespace-only name logs a message and plays the
                            // can't-use sound. The early return also skips base handling for this
                            // key.
                            if (s == null || s.Length == 0)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ConsoleAnim,
                                         "You can't give a blank name to your weapon."), false);
                                SoundDefines.playSound(Sound.CantUse, null, null);
                                return;
                            }
                            // Receives the trimmed name together with the rune and weapon stored
                            // by show().
                            Enchants.handleRuneOfTheImp(rune, weapon, s);
                        }
                        else
                        {
                            addHistoryEntry(getText());
                            entry = history.Count;
                        }
                    }
                    else if (k == KeyCode.UpArrow || k == KeyCode.Keypad8)
                    {
                        // Up moves toward older entries. With 3 entries and entry 3, entry becomes
                        // 2 and history[2], the newest, is shown. At 0 nothing happens.
                        if (entry > 0 && entry <= history.Count)
                        {
                            String s = history[--entry];
                            setText(s);
                            setCaretIndex(s.Length);
                        }
                    }
                    else if (k == KeyCode.DownArrow || k == KeyCode.Keypad2)
                    {
                        // Down moves toward newer entries. Going from 2 to 3 with 3 entries
                        // reaches Count and clears the text. At Count nothing happens.
                        if (entry >= 0 && entry < history.Count)
                        {
                            if (++entry == history.Count)
                            {
                                setText(null);
                            }
                            else
                            {
                                String s = history[entry];
                                setText(s);
                                setCaretIndex(s.Length);
                            }
                        }
                    }
                }
            }
            // The base class handles every event, including the keys above. The ID is read again
            // so the checks below see the event as the base class left it.
            base.handleInputEvent(e);
            id = e.getID();
            if (id == InputEvent.ACTION_EVENT)
            {
                String s = e.getText();
                if (s != null)
                {
                    // Any focus-traverse action, forward, backward or escape, closes the console.
                    if (s.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0
                             || s.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0 || s.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
                    {
                        hide();
                    }
                }
                else
                {
                    // An action event without text is passed to the client as a GUI broadcast.
                    Singletons.client.handleGUIEvent(GUIEvent.Broadcast);
                }
            }
            else if (id == InputEvent.FOCUS_LOST)
            {
                // Losing focus also slides the console away.
                hide();
            }
        }
    }
}
