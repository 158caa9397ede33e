/*
 * Shows a window that drops onto the screen and lets the player raise one of four ability scores
 * by one point, then writes that choice back to the player. show reads the scores from
 * Singletons.player and sets each RangeAnim field's range. A field's range is either its current
 * score alone or that score plus one. show then starts the drop animation. While the window is
 * open, handleInputEvent reacts to field changes: it pins the other fields once the point is
 * placed, turns the accept button on or off and moves focus among the fields. hide, reached
 * through the accept button, fades the window out, stores the raised field and raises an
 * ABILITY_GAINED creature event. Because show and hide both test the shared shown flag, a second
 * call to either does nothing until the other (or reset) has run.
 */
using System;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic;

namespace Rogue.Gfx.Windows
{
    /// <summary>
    /// Registers itself in the constructor as the listener for its own animations and for input
    /// from its fields and button, so all behaviour runs through handleAnimEvent and
    /// handleInputEvent.
    /// </summary>
    public class AbilityGainWindow : WindowAnim, AnimListener, InputListener
    {
        /// <summary>
        /// Each field's minimum holds the score the player had when show ran, and its maximum is
        /// either that minimum or one more. Later code reads getMinValue as the starting score and
        /// getValue as the chosen one.
        /// </summary>
        private RangeAnim strengthRange;
        private RangeAnim agilityRange;
        private RangeAnim staminaRange;
        private RangeAnim charismaRange;
        private ButtonAnim acceptButton;
        /// <summary>
        /// Plays the drop-in: the window holds above the screen, falls and then settles with a
        /// short bounce at the constructor's y.
        /// </summary>
        private Mutator mover;
        /// <summary>
        /// Fades the window's opacity from 1 to 0 once hide starts it.
        /// </summary>
        private Mutator blender;
        /// <summary>
        /// True between show and hide or reset; both show and hide test it, so neither does its
        /// work twice.
        /// </summary>
        private bool shown;

        public AbilityGainWindow(int x, int y)
            : base("AbilityGainWindow", null, x, y, 520, 400, AnimObject.Align.Center)
        {
            setFocusable(true);
            setZOffset(0.7f);
            TextAnim titleText = new TextAnim("TitleText", 0, 35, Localization.getString(StrCat.AbilityGainWindow, "Select ability to increase:"), FontDefines.DEFAULT_FONT, 32, AnimObject.Align.Top);
            addChild(titleText);
            // The four fields sit in two rows, at y 120 and 230. Strength and stamina use TopLeft
            // alignment and agility and charisma use TopRight, all with an x of 40.
            strengthRange = new RangeAnim("StrengthField", null, 40, 120, 200, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopLeft);
            // Each field sends its value changes and traversal commands to this window's
            // handleInputEvent.
            strengthRange.addInputListener(this);
            strengthRange.setEnabled(enabled: true);
            addChild(strengthRange);
            // Labels are children of their field, placed 30 above it, so they are positioned with
            // the field. The setOpacity override fades them with the window.
            TextAnim strengthLabel = new TextAnim("StrengthLabel", 0, -30, Localization.getString(StrCat.Abilities, "Strength"), FontDefines.DEFAULT_FONT, 24, AnimObject.Align.Top);
            strengthLabel.setTintColor(ColorDefines.ORANGE);
            strengthRange.addChild(strengthLabel);
            agilityRange = new RangeAnim("AgilityField", null, 40, 120, 200, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
            agilityRange.addInputListener(this);
            agilityRange.setEnabled(enabled: true);
            addChild(agilityRange);
            TextAnim agilityLabel = new TextAnim("AgilityLabel", 0, -30, Localization.getString(StrCat.Abilities, "Agility"), FontDefines.DEFAULT_FONT, 24, AnimObject.Align.Top);
            agilityLabel.setTintColor(ColorDefines.ORANGE);
            agilityRange.addChild(agilityLabel);
            staminaRange = new RangeAnim("StaminaField", null, 40, 230, 200, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopLeft);
            staminaRange.addInputListener(this);
            staminaRange.setEnabled(enabled: true);
            addChild(staminaRange);
            TextAnim staminaLabel = new TextAnim("StaminaLabel", 0, -30, Localization.getString(StrCat.Abilities, "Stamina"), FontDefines.DEFAULT_FONT, 24, AnimObject.Align.Top);
            staminaLabel.setTintColor(ColorDefines.ORANGE);
            staminaRange.addChild(staminaLabel);
            charismaRange = new RangeAnim("CharismaField", null, 40, 230, 200, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
            charismaRange.addInputListener(this);
            charismaRange.setEnabled(enabled: true);
            addChild(charismaRange);
            TextAnim charismaLabel = new TextAnim("CharismaLabel", 0, -30, Localization.getString(StrCat.Abilities, "Charisma"), FontDefines.DEFAULT_FONT, 24, AnimObject.Align.Top);
            charismaLabel.setTintColor(ColorDefines.ORANGE);
            charismaRange.addChild(charismaLabel);
            // The accept button sits 35 up from the bottom. show disables it, and handleInputEvent
            // enables it only once the point has been placed.
            acceptButton = new ButtonAnim("AcceptButton", null, 0, 35, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
            acceptButton.addInputListener(this);
            acceptButton.setText(Localization.getString(StrCat.Buttons, "Accept"));
            addChild(acceptButton);
            mover = new Mutator(this);
            // Positions are absolute. The window waits 900 at -screenHeight, falls to 16 below its
            // target in 300, then bounces to 8 above and 4 below before resting at y, for a total
            // duration of 1400.
            mover.addMutation(new Mutation(900L, new Position(x, -AnimObject.screenHeight), new Position(x, -AnimObject.screenHeight), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(300L, new Position(x, -AnimObject.screenHeight), new Position(x, y + 16), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(100L, new Position(x, y + 16), new Position(x, y - 8), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(x, y - 8), new Position(x, y + 4), Mutation.Movement.Linear));
            mover.addMutation(new Mutation(50L, new Position(x, y + 4), new Position(x, y), Mutation.Movement.Linear));
            blender = new Mutator(this);
            // Fades opacity from 1 to 0 over 300; handleAnimEvent hides the window when this ends
            // at 0.
            blender.addMutation(new Mutation(300L, 1f, 0f));
            // Without this registration, handleAnimEvent would not hear when mover or blender
            // ends.
            addAnimListener(this);
        }

        public bool isShown()
        {
            return shown;
        }

        /// <summary>
        /// The accept button wins once it is enabled, that is once the point is placed. Otherwise
        /// the first enabled field in strength, agility, stamina, charisma order is used, with the
        /// button as a last resort.
        /// </summary>
        public AnimObject getFocusTarget()
        {
            if (acceptButton.isEnabled())
            {
                return acceptButton;
            }
            if (strengthRange.isEnabled())
            {
                return strengthRange;
            }
            if (agilityRange.isEnabled())
            {
                return agilityRange;
            }
            if (staminaRange.isEnabled())
            {
                return staminaRange;
            }
            if (charismaRange.isEnabled())
            {
                return charismaRange;
            }
            return acceptButton;
        }

        /// <summary>
        /// Pushes the same opacity to every object listChildren(true) returns. The blender's fade
        /// of the window therefore also fades the title, fields, labels and button.
        /// </summary>
        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);
            foreach (var child in listChildren(true))
            {
                child.setOpacity(opacity);
            }
        }

        public void show()
        {
            if (!shown)
            {
                shown = true;
                int strength = Singletons.player.getStrength();
                int agility = Singletons.player.getAgility();
                int stamina = Singletons.player.getStamina();
                int charisma = Singletons.player.getCharisma();
                // lowest is the smallest of the four current scores, and each field's gap to it
                // decides whether that field may be raised.
                int lowest = strength;
                if (agility < lowest) lowest = agility;
                if (stamina < lowest) lowest = stamina;
                if (charisma < lowest) lowest = charisma;
                // A field may be raised when its score is at most 2 above the lowest, or at most 3
                // at level 20. Example: strength 8, agility 10, stamina 11 and charisma 11 give
                // lowest 8, so strength (gap 0) and agility (gap 2) get a maximum one higher,
                // while stamina (gap 3) stays fixed below level 20.
                if ((Singletons.player.getLevel() == 20 && strength - lowest <= 3) || strength - lowest <= 2)
                {
                    strengthRange.setRange(strength, strength + 1);
                }
                else
                {
                    strengthRange.setRange(strength, strength);
                }
                if ((Singletons.player.getLevel() == 20 && agility - lowest <= 3) || agility - lowest <= 2)
                {
                    agilityRange.setRange(agility, agility + 1);
                }
                else
                {
                    agilityRange.setRange(agility, agility);
                }
                if ((Singletons.player.getLevel() == 20 && stamina - lowest <= 3) || stamina - lowest <= 2)
                {
                    staminaRange.setRange(stamina, stamina + 1);
                }
                else
                {
                    staminaRange.setRange(stamina, stamina);
                }
                // Charisma has one more case: for a female player a gap of 3 is also allowed when
                // strength is the lowest score and agility and stamina are both above it. With the
                // scores in the example above, charisma 11 (gap 3) may then be raised at any
                // level.
                if ((Singletons.player.getLevel() == 20 && charisma - lowest <= 3) || charisma - lowest <= 2 || (Singletons.player.isFemale() && charisma - lowest <= 3 && strength == lowest && agility > lowest && stamina > lowest))
                {
                    charismaRange.setRange(charisma, charisma + 1);
                }
                else
                {
                    charismaRange.setRange(charisma, charisma);
                }
                // Every field starts at its current score, which is its minimum, so no point is
                // placed yet and the accept button is turned off below.
                strengthRange.setValue(strength);
                agilityRange.setValue(agility);
                staminaRange.setValue(stamina);
                charismaRange.setValue(charisma);
                acceptButton.setEnabled(enabled: false);
                // Stopping before starting restarts the drop from its first, off-screen mutation.
                // Stopping the blender keeps a fade from an earlier hide from running on, and
                // opacity goes back to full.
                mover.stop();
                mover.start();
                blender.stop();
                setOpacity(1f);
                setVisible(true);
                // Focus goes to the first adjustable field in strength, agility, stamina, charisma
                // order; if none is adjustable, no focus is requested here.
                if (strengthRange.isAdjustable())
                {
                    AnimObject.gfx.requestFocus(strengthRange);
                }
                else if(agilityRange.isAdjustable())
                {
                    AnimObject.gfx.requestFocus(agilityRange);
                }
                else if(staminaRange.isAdjustable())
                {
                    AnimObject.gfx.requestFocus(staminaRange);
                }
                else if(charismaRange.isAdjustable())
                {
                    AnimObject.gfx.requestFocus(charismaRange);
                }
                SoundDefines.playSound(Sound.StartGainAbility);
            }
        }

        public void hide()
        {
            if (shown)
            {
                shown = false;
                // The fade and the focus hand-back come before the save, so a window that the
                // ability event opens again stops the fade and keeps its own focus.
                blender.start();
                SoundDefines.playSound(Sound.HideWindow);
                AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                // A result of zero means the point has been placed, and only then is a score
                // stored. The else-if chain writes just the first field found at its minimum plus
                // one.
                if (countRemaining() == 0)
                {
                    if (strengthRange.getValue() == strengthRange.getMinValue() + 1)
                    {
                        Singletons.player.setStrength(strengthRange.getValue());
                    }
                    else if (agilityRange.getValue() == agilityRange.getMinValue() + 1)
                    {
                        Singletons.player.setAgility(agilityRange.getValue());
                    }
                    else if (staminaRange.getValue() == staminaRange.getMinValue() + 1)
                    {
                        Singletons.player.setStamina(staminaRange.getValue());
                    }
                    else if (charismaRange.getValue() == charismaRange.getMinValue() + 1)
                    {
                        Singletons.player.setCharisma(charismaRange.getValue());
                    }
                    // Raised after the new score is stored, so the event's handlers see the
                    // updated player.
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.ABILITY_GAINED, Singletons.player, 0L));
                }
                // Runs on every hide, whether or not a score was stored. A total above
                // getMaxAbilityScore, or a failed followsTheRuleOfThree, sends PlayerCheat to the
                // client.
                if ((Singletons.player.getAbilityScore() > Singletons.player.getMaxAbilityScore()) || (!Singletons.player.followsTheRuleOfThree()))
                {
                    Singletons.client.handleGUIEvent(GUIEvent.PlayerCheat);
                }
            }
        }

        /// <summary>
        /// Drops the window at once, with no fade, sound, stored score or event. It clears shown so
        /// the next show runs in full.
        /// </summary>
        public void reset()
        {
            setVisible(false);
            shown = false;
        }

        /// <summary>
        /// Points left to spend: one a window, as hide saves one raised field and the ability event
        /// opens the window again while choices remain. Scores 7, 7, 7, 7 leave 1; raising any
        /// field to 8 leaves 0.
        /// </summary>
        private int countRemaining()
        {
            return 1 + Singletons.player.getAbilityScore() - strengthRange.getValue() - agilityRange.getValue() - staminaRange.getValue() - charismaRange.getValue();
        }

        public void handleAnimEvent(AnimEvent e)
        {
            if (e.getID() == AnimEvent.ANIM_ENDED)
            {
                // The drop and bounce have finished, and that is when StopGainAbility plays.
                if (e.getMutator() == mover)
                {
                    SoundDefines.playSound(Sound.StopGainAbility);
                }
                else if (e.getMutator() == blender && getOpacity() == 0f)
                {
                    setVisible(false);
                }
            }
        }

        public override void handleInputEvent(InputEvent e)
        {
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                // Events with text carry a traversal command. Events without text are handled by
                // their source: the button hides the window and a field re-checks whether the
                // point is placed.
                if (e.getText() != null)
                {
                    string actionCommand = e.getText();
                    // Forward order is strength, agility, stamina, charisma and round again,
                    // skipping fields that are not adjustable. When no other field is adjustable,
                    // focus falls to the accept button if it is enabled. From the button, focus
                    // goes to the first adjustable field and otherwise stays where it is.
                    if (actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
                    {
                        if (e.getSource() == strengthRange)
                        {
                            if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == agilityRange)
                        {
                            if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == staminaRange)
                        {
                            if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == charismaRange)
                        {
                            if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == acceptButton)
                        {
                            if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                        }
                    }
                    else if(actionCommand.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
                    {
                        if (e.getSource() == strengthRange)
                        {
                            if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == agilityRange)
                        {
                            if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == staminaRange)
                        {
                            if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == charismaRange)
                        {
                            if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if (agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if (strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                            else if (acceptButton.isEnabled())
                            {
                                AnimObject.gfx.requestFocus(acceptButton);
                            }
                        }
                        else if (e.getSource() == acceptButton)
                        {
                            if (charismaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(charismaRange);
                            }
                            else if (staminaRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(staminaRange);
                            }
                            else if(agilityRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(agilityRange);
                            }
                            else if(strengthRange.isAdjustable())
                            {
                                AnimObject.gfx.requestFocus(strengthRange);
                            }
                        }
                    }
                }
                else if (e.getSource() == acceptButton)
                {
                    hide();
                }
                else if (e.getSource() == strengthRange || e.getSource() == agilityRange || e.getSource() == staminaRange || e.getSource() == charismaRange)
                {
                    // With the point placed, accept is enabled and the other three fields are
                    // pinned to their minimum, so no second ability can be raised. The checks run
                    // in strength, agility, stamina, charisma order and stop at the first field
                    // above its minimum. Example: raising strength from 8 to 9 pins agility,
                    // stamina and charisma to their starting scores.
                    if (countRemaining() == 0)
                    {
                        acceptButton.setEnabled(enabled: true);
                        if (strengthRange.getValue() > strengthRange.getMinValue())
                        {
                            agilityRange.setRange(agilityRange.getMinValue(), agilityRange.getMinValue());
                            staminaRange.setRange(staminaRange.getMinValue(), staminaRange.getMinValue());
                            charismaRange.setRange(charismaRange.getMinValue(), charismaRange.getMinValue());
                            return;
                        }
                        if (agilityRange.getValue() > agilityRange.getMinValue())
                        {
                            strengthRange.setRange(strengthRange.getMinValue(), strengthRange.getMinValue());
                            staminaRange.setRange(staminaRange.getMinValue(), staminaRange.getMinValue());
                            charismaRange.setRange(charismaRange.getMinValue(), charismaRange.getMinValue());
                            return;
                        }
                        if (staminaRange.getValue() > staminaRange.getMinValue())
                        {
                            strengthRange.setRange(strengthRange.getMinValue(), strengthRange.getMinValue());
                            agilityRange.setRange(agilityRange.getMinValue(), agilityRange.getMinValue());
                            charismaRange.setRange(charismaRange.getMinValue(), charismaRange.getMinValue());
                            return;
                        }
                        if (charismaRange.getValue() > charismaRange.getMinValue())
                        {
                            strengthRange.setRange(strengthRange.getMinValue(), strengthRange.getMinValue());
                            agilityRange.setRange(agilityRange.getMinValue(), agilityRange.getMinValue());
                            staminaRange.setRange(staminaRange.getMinValue(), staminaRange.getMinValue());
                            return;
                        }
                    }
                    else
                    {
                        // The point is not placed, for example because the raised field was
                        // lowered back. Accept is disabled again and every range is rebuilt from
                        // the minimums, using the same gap rules as show. This reopens the fields
                        // that the branch above had pinned.
                        acceptButton.setEnabled(enabled: false);
                        int lowest = strengthRange.getMinValue();
                        if (agilityRange.getMinValue() < lowest)
                        {
                            lowest = agilityRange.getMinValue();
                        }
                        if (staminaRange.getMinValue() < lowest)
                        {
                            lowest = staminaRange.getMinValue();
                        }
                        if (charismaRange.getMinValue() < lowest)
                        {
                            lowest = charismaRange.getMinValue();
                        }
                        if ((Singletons.player.getLevel() == 20 && strengthRange.getMinValue() - lowest <= 3) || strengthRange.getMinValue() - lowest <= 2)
                        {
                            strengthRange.setRange(strengthRange.getMinValue(), strengthRange.getMinValue() + 1);
                        }
                        else
                        {
                            strengthRange.setRange(strengthRange.getMinValue(), strengthRange.getMinValue());
                        }
                        if ((Singletons.player.getLevel() == 20 && agilityRange.getMinValue() - lowest <= 3) || agilityRange.getMinValue() - lowest <= 2)
                        {
                            agilityRange.setRange(agilityRange.getMinValue(), agilityRange.getMinValue() + 1);
                        }
                        else
                        {
                            agilityRange.setRange(agilityRange.getMinValue(), agilityRange.getMinValue());
                        }
                        if ((Singletons.player.getLevel() == 20 && staminaRange.getMinValue() - lowest <= 3) || staminaRange.getMinValue() - lowest <= 2)
                        {
                            staminaRange.setRange(staminaRange.getMinValue(), staminaRange.getMinValue() + 1);
                        }
                        else
                        {
                            staminaRange.setRange(staminaRange.getMinValue(), staminaRange.getMinValue());
                        }
                        // Same female charisma case as in show, judged on the starting scores held
                        // in the minimums.
                        if ((Singletons.player.getLevel() == 20 && charismaRange.getMinValue() - lowest <= 3) || charismaRange.getMinValue() - lowest <= 2 || (Singletons.player.isFemale() && charismaRange.getMinValue() - lowest <= 3 && strengthRange.getMinValue() == lowest && agilityRange.getMinValue() > lowest && staminaRange.getMinValue() > lowest))
                        {
                            charismaRange.setRange(charismaRange.getMinValue(), charismaRange.getMinValue() + 1);
                        }
                        else
                        {
                            charismaRange.setRange(charismaRange.getMinValue(), charismaRange.getMinValue());
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
            {
                switch (KeyConfig.getKey(e.getKey().keyCode))
                {
                    case KeyConfig.Key.Move_N:
                        handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                        break;
                    case KeyConfig.Key.Move_S:
                        handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                        break;
                }
            }
        }
    }
}
