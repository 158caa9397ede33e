/*
 * Shows a pop-up bar of seven hotkey icons for one of two triggers and keeps track of which hotkey
 * each trigger has selected. show selects hotkey group 0 or 1 for the left or right trigger,
 * refreshes the icons and scales the bar up. hide scales it back down, but only for the trigger
 * that opened it. selectHotkey stores the choice in leftHotkey or rightHotkey and updates the name
 * text and highlight, and getHotkey, getTalent and getSpell read that stored choice for the
 * current trigger. Clicks on the icons and HOTKEY_CHANGED player events arrive through listeners;
 * enterGame registers the player listener and exitGame removes it.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Knowledge;

namespace Rogue.Gfx.Windows
{
    public class TriggerBarAnim : ImageAnim, CreatureListener, InputListener
    {
        /// <summary>
        /// Top-left position of each of the seven icons, one row per slot. The highlight is drawn
        /// 14 up and to the left of the selected icon's position.
        /// </summary>
        private static int[,] ICON_COORDS = new int[,]
		{
			{ 66, 382 },
			{ 4, 224 },
			{ 66, 66 },
			{ 224, 4 },
			{ 382, 66 },
			{ 444, 224 },
			{ 382, 382 }
		};

        private TextAnim spellName;
        private ImageAnim iconHilite;
        private IconAnim[] hotkeyIcons;
        private Mutator mutator;
        private bool shown;
        /// <summary>
        /// Which trigger the bar is serving. Every getter and selectHotkey use it to choose between
        /// leftHotkey and rightHotkey.
        /// </summary>
        private bool rightTrigger;
        /// <summary>
        /// Selected slot for each trigger. exitGame sets 7, one past the last slot, which
        /// selectHotkey shows as no highlight and no name.
        /// </summary>
        private int leftHotkey;
        private int rightHotkey;

        public TriggerBarAnim()
            : base("TriggerBar", "rogue/images/interface/triggerBar", 0, 0, AnimObject.Align.Center)
        {
            setZOffset(1f);
            // The bar starts at scale 0, so it stays unseen until show grows it.
            setScale(0f);
            spellName = new TextAnim("SpellName", 0, 0, null, FontDefines.DEFAULT_FONT, 42, AnimObject.Align.Center);
            spellName.setTintColor(ColorDefines.INFOTEXT);
            // This text is replaced by selectHotkey or cleared by exitGame.
            spellName.setText("Dispel Magic", 0);
            addChild(spellName);
            iconHilite = new ImageAnim("IconHilite", "rogue/images/interface/triggerHilite", 52, 368, AnimObject.Align.TopLeft);
            addChild(iconHilite);
            hotkeyIcons = new IconAnim[7];
            for (int slot = 0; slot < hotkeyIcons.Length; slot++)
            {
                hotkeyIcons[slot] = new IconAnim("HotkeyIcon" + slot, "rogue/images/interface/spellIcons", ICON_COORDS[slot, 0], ICON_COORDS[slot, 1], 8, 12, AnimObject.Align.TopLeft);
                hotkeyIcons[slot].setImageIndex(1, 0, 0);
                hotkeyIcons[slot].addInputListener(this);
                hotkeyIcons[slot].setEnabled(true);
                addChild(hotkeyIcons[slot]);
            }
            mutator = new Mutator(this);
        }

        public void enterGame()
        {
            Singletons.player.addCreatureListener(this);
        }

        public void exitGame()
        {
            // The null test lets exitGame run when no player is set.
            if (Singletons.player != null)
            {
                Singletons.player.removeCreatureListener(this);
            }
            spellName.setText(null, 0);
            for (int slot = 0; slot < hotkeyIcons.Length; slot++)
            {
                hotkeyIcons[slot].setImageIndex(0, 0, 0);
            }
            iconHilite.setVisible(false);
            rightTrigger = false;
            leftHotkey = 7;
            rightHotkey = 7;
        }

        public bool isShown()
        {
            return shown;
        }

        /// <summary>
        /// Returns the selection for the trigger the bar last served; getTalent and getSpell look
        /// that slot up in KeyConfig.
        /// </summary>
        public int getHotkey()
        {
            if (!rightTrigger)
            {
                return leftHotkey;
            }
            return rightHotkey;
        }

        public long getTalent()
        {
            if (!rightTrigger)
            {
                return KeyConfig.getHotkeyTalent(leftHotkey);
            }
            return KeyConfig.getHotkeyTalent(rightHotkey);
        }

        public long getSpell()
        {
            if (!rightTrigger)
            {
                return KeyConfig.getHotkeySpell(leftHotkey);
            }
            return KeyConfig.getHotkeySpell(rightHotkey);
        }

        public void show(bool rightTrigger)
        {
            if (!shown)
            {
                this.rightTrigger = rightTrigger;
                // Group 1 belongs to the right trigger and group 0 to the left. rightTrigger is
                // stored first, so any refresh caused by the group change uses the right
                // selection. When the group is already correct, updateEntries refreshes the icons
                // directly.
                int hotkeyGroup = (rightTrigger ? 1 : 0);
                if (KeyConfig.getHotkeyGroup() != hotkeyGroup)
                {
                    KeyConfig.setHotkeyGroup(hotkeyGroup);
                }
                else
                {
                    updateEntries();
                }
                shown = true;
                mutator.stop();
                mutator.clearMutations();
                // The scale grows from its current value, so showing during a half-finished shrink
                // carries on from where that shrink stopped.
                mutator.addMutation(new Mutation(150L, new Scale(getScaleX(), getScaleY()), new Scale(1f, 1f)));
                mutator.start();
                SoundDefines.playSound(Sound.ShowWindow);
            }
        }

        public void hide(bool rightTrigger)
        {
            // Releasing the other trigger leaves the bar open.
            if (shown && this.rightTrigger == rightTrigger)
            {
                shown = false;
                mutator.stop();
                mutator.clearMutations();
                mutator.addMutation(new Mutation(150L, new Scale(getScaleX(), getScaleY()), new Scale(0f, 0f)));
                mutator.start();
                SoundDefines.playSound(Sound.HideWindow);
            }
        }

        private void updateEntries()
        {
            for (int slot = 0; slot < hotkeyIcons.Length; slot++)
            {
                long talent = KeyConfig.getHotkeyTalent(slot);
                long spell = KeyConfig.getHotkeySpell(slot);
                // A talent takes priority over a spell in the same slot. Talents and spells use
                // separate image index ranges built from getBit, and index 0 marks an empty slot.
                if (talent > 0L)
                {
                    hotkeyIcons[slot].setImageIndex(Jaldalin.Utils.BitDefines.getBit(talent) + 1, 0, 0);
                }
                else if (spell > 0L)
                {
                    hotkeyIcons[slot].setImageIndex(Jaldalin.Utils.BitDefines.getBit(spell) + 32, 0, 0);
                }
                else
                {
                    hotkeyIcons[slot].setImageIndex(0, 0, 0);
                }
            }
            // Re-applies the current trigger's selection so the name and highlight match the
            // refreshed icons.
            selectHotkey(rightTrigger ? rightHotkey : leftHotkey);
        }

        public void selectHotkey(int index)
        {
            if (rightTrigger)
            {
                rightHotkey = index;
            }
            else
            {
                leftHotkey = index;
            }
            // An out-of-range index, such as 7 from exitGame, is still stored, but it hides the
            // highlight and clears the name.
            if (index >= 0 && index < hotkeyIcons.Length)
            {
                long talent = KeyConfig.getHotkeyTalent(index);
                long spell = KeyConfig.getHotkeySpell(index);
                if (talent > 0L)
                {
                    spellName.setText(Rogue.Logic.Knowledge.Talents.getLocalizedName(talent), 0);
                }
                else if (spell > 0L)
                {
                    spellName.setText(Rogue.Logic.Knowledge.Spells.getLocalizedName(spell), 0);
                }
                else
                {
                    spellName.setText(null, 0);
                }
                iconHilite.setPosition(ICON_COORDS[index, 0] - 14, ICON_COORDS[index, 1] - 14);
                iconHilite.setVisible(true);
            }
            else
            {
                iconHilite.setVisible(false);
                spellName.setText(null, 0);
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            int id = e.getID();
            if (id == InputEvent.ACTION_EVENT)
            {
                // Clicking an icon selects it, passes the slot to the spellbook window and hands
                // focus back to the game screen.
                for (int slot = 0; slot < hotkeyIcons.Length; slot++)
                {
                    if (e.getSource() == hotkeyIcons[slot])
                    {
                        selectHotkey(slot);
                        Singletons.spellbookWindow.handleHotkeyButton(slot, false);
                        AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                        break;
                    }
                }
            }
        }

        public void handleCreatureEvent(CreatureEvent e)
        {
            int id = e.getID();
            if (id == CreatureEvent.HOTKEY_CHANGED)
            {
                // The group in KeyConfig decides the trigger here, so a group change made
                // elsewhere switches the bar to that trigger's selection.
                rightTrigger = (KeyConfig.getHotkeyGroup() == 1);
                updateEntries();
            }
        }
    }
}
