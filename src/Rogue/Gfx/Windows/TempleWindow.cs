/*
 * Lists the player's removable afflictions for one of two shrines, one priced row per affliction,
 * and charges gold either for a single row or for every row at once. show rebuilds every row from
 * the player's equipped items and current effects and sums their prices into totalCost.
 * removeEffect maps a clicked row index back to its item or effect by repeating show's filters in
 * the same order, so the two methods must stay in step. Any paid removal calls show again so rows,
 * prices and the total match the new state. handleInputEvent moves focus between the visible rows
 * and the donate button and routes activations to the two removal methods.
 */
using System;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

using Rogue.Gfx.Anims;

namespace Rogue.Gfx.Windows
{
    /// <summary>
    /// The temple of the town, where donations are accepted to remove nasty effects.
    /// </summary>
    public class TempleWindow : ServiceWindow, InputListener
    {
        /// <summary>
        /// Number of row slots; show fills at most this many rows, and matching afflictions beyond
        /// them get no row and are not counted in totalCost.
        /// </summary>
        private const int BUTTONS = 7;

        /// <summary>
        /// Shrine picked by the last show call; removeEffect and removeEffects read it to choose
        /// which filter to apply.
        /// </summary>
        private ServiceType type;
        /// <summary>
        /// Bound item shown in each row, or null; a non-null entry marks the row as an item removal
        /// rather than an effect removal in removeEffect.
        /// </summary>
        private ItemAnim[] items;
        private ImageAnim[] icons;
        private TextAnim[] names;
        private ButtonAnim[] buttons;
        private ButtonAnim donateButton;
        /// <summary>
        /// Sum of all listed row prices from the last show call; zero means nothing is listed, and
        /// removeEffects then refuses the donation.
        /// </summary>
        private int totalCost;

        /// <summary>
        /// Creates a new shrine window that is not visible by default.
        /// </summary>
        public TempleWindow()
            : base("TempleWindow", 280, 0, 480, 620)
        {
            // All four arrays are indexed by row, and row i's item, icon and name are children of
            // buttons[i], positioned by offsets relative to it.
            items = new ItemAnim[BUTTONS];
            icons = new ImageAnim[BUTTONS];
            names = new TextAnim[BUTTONS];
            buttons = new ButtonAnim[BUTTONS];

            for (int i = 0; i < BUTTONS; i++) {
                // Rows are stacked 50 pixels apart from y 164, so row 3 sits at 164 + 3 * 50 =
                // 314.
                buttons[i] = new ButtonAnim("EffectButton" + i, null, 20, 164 + i * 50, 100, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
                buttons[i].addInputListener(this);
                buttons[i].setEnabled(true);
                addChild(buttons[i]);

                // The item and the icon share the same offset because a row shows either a bound
                // item or an effect icon, never both.
                items[i] = new ItemAnim("BoundItem" + i, -342, 0, AnimObject.Align.Left);
                items[i].setScale(0.7f);
                buttons[i].addChild(items[i]);

                icons[i] = new ImageAnim("EffectIcon" + i, ImageDefines.EFFECT_ICONS, -342, 6, 10, 10, AnimObject.Align.Left);
                icons[i].setScale(0.9f);
                buttons[i].addChild(icons[i]);

                names[i] = new TextAnim("EffectName" + i, -276, 0, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Left);
                buttons[i].addChild(names[i]);
            }

            // Anchored to the bottom edge; it exists even when no row is visible, which is why it
            // serves as the focus target.
            donateButton = new ButtonAnim("DonateButton", null, 0, 16, 240, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Bottom);
            donateButton.addInputListener(this);
            donateButton.setEnabled(true);
            addChild(donateButton);
        }

        /// <summary>
        /// Returns the AnimObject that wants to request focus when this window is shown.
        /// </summary>
        public override AnimObject getFocusTarget()
        {
            // Returning the donate button gives a valid target even when the player has nothing to
            // remove.
            return donateButton;
        }

        /// <summary>
        /// Shows the window.
        /// </summary>
        public override void show(ServiceType type)
        {
            /* Close all possibly open windows. */
            if (Singletons.inventoryWindow.isShown()) {
                // Only the inventory and loot windows are hidden here; the shrine lists equipment
                // and effects itself.
                Singletons.inventoryWindow.hide();
            }
            if (Singletons.lootWindow.isShown()) {
                Singletons.lootWindow.hide();
            }

            // Stored before the rows are built so a later removeEffect or removeEffects call
            // applies the same filter.
            this.type = type;
            setVisible(true);

            for (int i = 0; i < BUTTONS; i++) {
                // Every row is cleared and hidden first, so rows from an earlier call never linger
                // and removeEffect only sees this call's bound items.
                items[i].setItem(null);
                items[i].setVisible(false);
                icons[i].setVisible(false);
                buttons[i].setVisible(false);
            }

            Effects playerEffects = Singletons.player.getEffects();
            int playerEffectCount = playerEffects.getEffectCount();

            // j is the next free row and advances only when a row is filled, so rows are packed
            // from 0 with no gaps; the traversal code relies on this.
            int j = 0; /* index */
            totalCost = 0;

            switch (type) {
                case ServiceType.NibarShrine:
                    setDescription(Localization.getString(StrCat.GUIDesc, Localization.NIBAR_SHRINE));

                    // Slot order is amulet, left ring, right ring, then effects; removeEffect's
                    // offset count assumes every item row comes before any effect row.
                    Amulet amulet = (Amulet)Singletons.player.getEquippedItem(Equipment.AMULET);

                    /* Only bound amulets can be removed here. */
                    if (amulet != null && (amulet.getEffect() & 134758466L) > 0) {
                        // A row is filled only when the amulet's effect bits share at least one
                        // bit with the mask tested above.
                        items[j].setItem(amulet);
                        items[j].setVisible(true);
                        names[j].setText(Localization.getString(StrCat.GUITown, "Destroy bound amulet"));
                        // Item removal is a flat price from getItemRemoveCost: 50 gold for any
                        // item.
                        buttons[j].setText(Localization.getString(StrCat.GUITown, "%dg", getItemRemoveCost(amulet)));
                        buttons[j].setVisible(true);
                        totalCost += getItemRemoveCost(amulet);
                        j++;
                    }

                    // Both ring slots use the same mask and are checked left before right, fixing
                    // their row order.
                    Ring leftRing = (Ring)Singletons.player.getEquippedItem(Equipment.RING_1);

                    /* Only bound rings can be removed here. */
                    if (leftRing != null && (leftRing.getEffect() & 6301696L) > 0) {
                        items[j].setItem(leftRing);
                        items[j].setVisible(true);
                        names[j].setText(Localization.getString(StrCat.GUITown, "Destroy bound ring"));
                        buttons[j].setText(Localization.getString(StrCat.GUITown, "%dg", getItemRemoveCost(leftRing)));
                        buttons[j].setVisible(true);
                        totalCost += getItemRemoveCost(leftRing);
                        j++;
                    }

                    Ring rightRing = (Ring)Singletons.player.getEquippedItem(Equipment.RING_2);

                    /* Only bound rings can be removed here. */
                    if (rightRing != null && (rightRing.getEffect() & 6301696L) > 0) {
                        items[j].setItem(rightRing);
                        items[j].setVisible(true);
                        names[j].setText(Localization.getString(StrCat.GUITown, "Destroy bound ring"));
                        buttons[j].setText(Localization.getString(StrCat.GUITown, "%dg", getItemRemoveCost(rightRing)));
                        buttons[j].setVisible(true);
                        totalCost += getItemRemoveCost(rightRing);
                        j++;
                    }

                    // The loop stops when rows run out; j already includes the item rows, so with
                    // three bound items only four effect rows remain.
                    for (int k = 0; k < playerEffectCount && j < BUTTONS; k++) {
                        Effect effect = playerEffects.getEffect(k);

                        /* Only curse and magic effects can be removed here. */
                        if (effect.isCurseEffect() || effect.isMagicEffect()) {
                            // The icon frame is chosen by the effect type.
                            icons[j].setImageIndex(effect.getType(), 0, 0);
                            icons[j].setVisible(true);
                            names[j].setText(effect.getLocalizedName());
                            // The price shown here and the amount added to totalCost both come
                            // from getEffectRemoveCost, so the row labels add up to the donate
                            // total.
                            buttons[j].setText(Localization.getString(StrCat.GUITown, "%dg", getEffectRemoveCost(effect)));
                            buttons[j].setVisible(true);
                            totalCost += getEffectRemoveCost(effect);
                            j++;
                        }
                    }

                    break;
                case ServiceType.FubarShrine:
                    // This shrine lists no items, so effect rows start at row 0 and a row index
                    // equals the effect's position among the matching effects.
                    setDescription(Localization.getString(StrCat.GUIDesc, Localization.FUBAR_SHRINE));

                    for (int k = 0; k < playerEffectCount && j < BUTTONS; k++) {
                        Effect effect = playerEffects.getEffect(k);

                        /* Only disease, poison and damage effects can be removed here. */
                        if (effect.isDiseaseEffect() || effect.isPoisonEffect() || effect.isDamageEffect()) {
                            icons[j].setImageIndex(effect.getType(), 0, 0);
                            icons[j].setVisible(true);
                            names[j].setText(effect.getLocalizedName());
                            buttons[j].setText(Localization.getString(StrCat.GUITown, "%dg", getEffectRemoveCost(effect)));
                            buttons[j].setVisible(true);
                            totalCost += getEffectRemoveCost(effect);
                            j++;
                        }
                    }

                    break;
            }

            // For example, a bound amulet at 50g plus a curse at 24g makes the label read "Donate
            // 74g".
            donateButton.setText(Localization.getString(StrCat.GUITown, "Donate %dg", totalCost));

            /* Request focus. */
            AnimObject.gfx.requestFocus(donateButton);
        }

        /// <summary>
        /// Handles an input event.
        /// </summary>
        public override void handleInputEvent(InputEvent e)
        {
            // An action event with text is a focus traversal command; one without text is an
            // activation of its source.
            if (e.getID() == InputEvent.ACTION_EVENT) {
                string cmd = e.getText();

                if (cmd != null) {
                    if (cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0) {
                        // Forward from the donate button goes to the first row; with no rows the
                        // event is passed to the town window and focus moves to the game screen.
                        if (e.getSource() == donateButton)
                        {
                            if (buttons[0].isVisible()) {
                                AnimObject.gfx.requestFocus(buttons[0]);
                            }
                            else {
                                ((TownWindow)getParent()).handleInputEvent(e);
                                AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                            }
                        }
                        else if (e.getSource() is ButtonAnim)
                        {
                            // Because rows are packed, the first hidden row marks the end of the
                            // list, and forward focus wraps back to the donate button there.
                            for (int i = 0; i < BUTTONS; i++) {
                                if (e.getSource() == buttons[i]) {
                                    if (i + 1 < BUTTONS && buttons[i + 1].isVisible()) {
                                        AnimObject.gfx.requestFocus(buttons[i + 1]);
                                    }
                                    else {
                                        AnimObject.gfx.requestFocus(donateButton);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0) {
                        if (e.getSource() == donateButton) {
                            if (buttons[0].isVisible()) {
                                // Backward from the donate button scans from the last slot down to
                                // find the last visible row.
                                for (int i = BUTTONS - 1; i >= 0; i--) {
                                    if (buttons[i].isVisible()) {
                                        AnimObject.gfx.requestFocus(buttons[i]);
                                        break;
                                    }
                                }
                            }
                            else {
                                ((TownWindow)getParent()).handleInputEvent(e);
                                AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                            }
                        }
                        else if (e.getSource() is ButtonAnim) {
                            for (int i = BUTTONS - 1; i >= 0; i--) {
                                if (e.getSource() == buttons[i]) {
                                    // Backward from row 0 has no earlier row and returns to the
                                    // donate button.
                                    if (i - 1 >= 0 && buttons[i - 1].isVisible()) {
                                        AnimObject.gfx.requestFocus(buttons[i - 1]);
                                    }
                                    else {
                                        AnimObject.gfx.requestFocus(donateButton);
                                    }
                                    break;
                                }
                            }
                        }
                    }
                    else if (cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0) {
                        ((TownWindow)getParent()).handleInputEvent(e);
                        // Escape is passed to the town window, then focus moves to the game
                        // screen.
                        AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
                    }
                }
                else {
                    // Activating the donate button pays for every row; activating a row pays only
                    // for that row's index.
                    if (e.getSource() == donateButton) {
                        removeEffects();
                    }
                    else {
                        for (int i = 0; i < BUTTONS; i++) {
                            if (e.getSource() == buttons[i]) {
                                removeEffect(i);
                                break;
                            }
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED) {
                if (Singletons.player != null) {
                    // North and south keys are turned into backward and forward traversal events
                    // with the same source, but only when at least one row exists.
                    switch (KeyConfig.getKey(e.getKey().keyCode)) {
                        case KeyConfig.Key.Move_N:
                            if (buttons[0].isVisible()) {
                                handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                            }
                            break;
                        case KeyConfig.Key.Move_S:
                            if (buttons[0].isVisible()) {
                                handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                            }
                            break;
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_RELEASED && e.getButton() == InputEvent.LEFT_BUTTON) {
                /* Close button. */
                if (e.getX() >= 370 && e.getY() >= -620 && e.getY() < 60) {
                    // A left button release inside this region closes the window through the town
                    // window, then focus returns to the town window's target.
                    Singletons.townWindow.hideCurrentWindow();
                    AnimObject.gfx.requestFocus(Singletons.townWindow.getFocusTarget());
                }
            }
            else if (e.getID() == InputEvent.FOCUS_LOST) {
                /* Lost because another window gained it? */
                if (AnimObject.gfx.getFocusRequester() == null || AnimObject.gfx.getFocusRequester() == Singletons.gameScreen.getFocusTarget(true)) {
                    /* Keep focus. */
                    AnimObject.gfx.cancelFocusRequest();
                }
            }
        }

        /// <summary>
        /// Returns the removal cost of the item.
        /// </summary>
        private int getItemRemoveCost(Item item)
        {
            /* Always the same. */
            return item != null ? 50 : 0;
        }

        /// <summary>
        /// Returns the removal cost of the effect.
        /// </summary>
        private int getEffectRemoveCost(Effect effect)
        {
            // A null effect is free.
            if (effect == null) {
                return 0;
            }

            /* Base cost depends on the kind of effect. */
            int baseCost = 10;
            // Checks run in this order, so an effect that is both a curse and a disease costs 20;
            // a magic effect matching none of the checks stays at 10.
            if (effect.isCurseEffect()) {
                baseCost = 20;
            }
            else if (effect.isDiseaseEffect()) {
                baseCost = 16;
            }
            else if (effect.isPoisonEffect()) {
                baseCost = 12;
            }
            else if (effect.isDamageEffect()) {
                baseCost = 8;
            }

            /* Stronger effects cost more. */
            double multiplier = 1.0;
            // Power levels outside 1 to 5 leave the multiplier at 1.0.
            switch (effect.getPowerLevel()) {
                case 1:
                    multiplier = 1.2;
                    break;
                case 2:
                    multiplier = 1.6;
                    break;
                case 3:
                    multiplier = 2.2;
                    break;
                case 4:
                    multiplier = 3.0;
                    break;
                case 5:
                    multiplier = 4.0;
                    break;
            }

            /* Longer effects cost more. */
            int duration = effect.getDuration();
            // Duration bands: under 30 scales by 0.6, 30 to 59 is unchanged, 60 to 119 by 1.2, 120
            // to 239 by 1.6, and 240 or more by 2.0.
            if (duration < 30) {
                multiplier *= 0.6;
            }
            else if (duration >= 60) {
                if (duration < 120) {
                    multiplier *= 1.2;
                }
                else if (duration < 240) {
                    multiplier *= 1.6;
                }
                else {
                    multiplier *= 2.0;
                }
            }

            // The cast truncates toward zero: a curse of power 3 lasting 100 gives 20 * 2.2 * 1.2
            // = 52.8, so 52 gold; a damage effect of power 1 lasting 10 gives 8 * 1.2 * 0.6 =
            // 5.76, so 5 gold.
            return (int)(baseCost * multiplier);
        }

        /// <summary>
        /// Removes the actual effect.
        /// </summary>
        private void removeEffect(int index)
        {
            /* Remove bound item. */
            if (items[index].getItem() != null) {
                // Item rows are checked first; an item row is always removable at its flat price
                // regardless of shrine type.
                Item item = items[index].getItem();
                int cost = getItemRemoveCost(item);

                /* Remove coins and perform action. */
                if (Singletons.player.getItemArray().removeGoldCoins(cost)) {
                    updateGoldSpent(cost);
                    Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You donate %d gold coins and %s is removed.", cost, item.getLowerCaseName()));
                    Singletons.player.removeItem(item);
                    // show rebuilds the rows, so the removed row disappears and later rows move
                    // up; focus is then asked for the same index, which now holds the next row if
                    // one exists.
                    show(type);

                    /* Keep focus. */
                    if (buttons[index].isVisible()) {
                        AnimObject.gfx.requestFocus(buttons[index]);
                    }
                }
                else {
                    Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't afford to donate %d gold coins.", cost));
                    SoundDefines.playSound(Sound.CantUse);
                }
            }
            /* Remove effect. */
            else if (type == ServiceType.NibarShrine) {
                // Counts the item rows before the clicked row; show places all item rows first, so
                // index minus offset is the effect's position among the listed effects.
                int offset = 0;

                /* Find out the offset. */
                for (int i = 0; i < index; i++) {
                    if (items[i].getItem() != null) {
                        offset++;
                    }
                }

                Effects playerEffects = Singletons.player.getEffects();
                int playerEffectCount = playerEffects.getEffectCount();

                /* Look up the effect between curse and magic effects. */
                for (int i = 0, j = 0; i < playerEffectCount && j < BUTTONS; i++) {
                    Effect effect = playerEffects.getEffect(i);

                    if (effect.isCurseEffect() || effect.isMagicEffect()) {
                        /* Right one? */
                        if (j == index - offset) {
                            int cost = getEffectRemoveCost(effect);

                            /* Remove coins and perform action. */
                            if (Singletons.player.getItemArray().removeGoldCoins(cost)) {
                                updateGoldSpent(cost);
                                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You donate %d gold coins and %s is removed.", cost, effect.getLocalizedName().ToLower()));
                                playerEffects.removeEffect(effect);
                                show(type);

                                /* Keep focus. */
                                if (buttons[index].isVisible()) {
                                    AnimObject.gfx.requestFocus(buttons[index]);
                                }
                            }
                            else {
                                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't afford to donate %d gold coins.", cost));
                                SoundDefines.playSound(Sound.CantUse);
                            }
                            break;
                        }
                        else {
                            j++;
                        }
                    }
                }
            }
            else if (type == ServiceType.FubarShrine) {
                Effects playerEffects = Singletons.player.getEffects();
                int playerEffectCount = playerEffects.getEffectCount();

                /* Look up the effect between disease, poison and damage effects. */
                for (int i = 0, j = 0; i < playerEffectCount && j < BUTTONS; i++) {
                    Effect effect = playerEffects.getEffect(i);

                    if (effect.isDiseaseEffect() || effect.isPoisonEffect() || effect.isDamageEffect()) {
                        /* Right one? */
                        if (j == index) {
                            int cost = getEffectRemoveCost(effect);

                            /* Remove coins and perform action. */
                            if (Singletons.player.getItemArray().removeGoldCoins(cost)) {
                                updateGoldSpent(cost);
                                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You donate %d gold coins and %s is removed.", cost, effect.getLocalizedName().ToLower()));
                                playerEffects.removeEffect(effect);
                                show(type);

                                /* Keep focus. */
                                if (buttons[index].isVisible()) {
                                    AnimObject.gfx.requestFocus(buttons[index]);
                                }
                            }
                            else {
                                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't afford to donate %d gold coins.", cost));
                                SoundDefines.playSound(Sound.CantUse);
                            }
                            break;
                        }
                        else {
                            j++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the actual effects.
        /// </summary>
        private void removeEffects()
        {
            /* No need to remove anything? */
            if (totalCost == 0) {
                // Covers both an empty list and a list whose prices all truncate to zero.
                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't donate when there's nothing wrong with you."));
                SoundDefines.playSound(Sound.CantUse);
                return;
            }

            /* Remove coins and perform actions. */
            if (Singletons.player.getItemArray().removeGoldCoins(totalCost)) {
                updateGoldSpent(totalCost);

                if (type == ServiceType.NibarShrine) {
                    // Every listed bound item is removed, since totalCost included each of them.
                    for (int i = 0; i < BUTTONS; i++) {
                        if (items[i].getItem() != null) {
                            Singletons.player.removeItem(items[i].getItem());
                        }
                    }

                    Effects playerEffects = Singletons.player.getEffects();

                    /* Must iterate reversely, because the list changes at the same time. */
                    for (int i = playerEffects.getEffectCount() - 1; i >= 0; i--) {
                        Effect effect = playerEffects.getEffect(i);

                        if (effect.isCurseEffect() || effect.isMagicEffect()) {
                            // This loop removes every matching effect on the player, not only
                            // those that had a row.
                            playerEffects.removeEffect(effect);
                        }
                    }

                    Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "Shrine of Nibar thanks you and all curse and magic effects are removed."));
                }
                else if (type == ServiceType.FubarShrine) {
                    Effects playerEffects = Singletons.player.getEffects();

                    /* Must iterate reversely, because the list changes at the same time. */
                    for (int i = playerEffects.getEffectCount() - 1; i >= 0; i--) {
                        Effect effect = playerEffects.getEffect(i);

                        if (effect.isDiseaseEffect() || effect.isPoisonEffect() || effect.isDamageEffect()) {
                            playerEffects.removeEffect(effect);
                        }
                    }

                    Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "Shrine of Fubar thanks you and all poison and disease effects are removed."));
                }

                // Rebuilding the rows after payment leaves only what this shrine does not remove,
                // so the total drops to zero.
                show(type);
            }
            else {
                Singletons.combatLog.println(Localization.getString(StrCat.GUILogs, "You can't afford to donate %d gold coins.", totalCost));
                SoundDefines.playSound(Sound.CantUse);
            }
        }
    }
}
