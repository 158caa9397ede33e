/*
 * A bottom-anchored panel lists the items at one location: a creature's merchandise, a browsable
 * tile's contents, ground items, or the existing town stock. It grows and shrinks through a scale
 * mutation of duration 150 and becomes invisible only when a shrink ends at scale zero. The
 * inventory window's mode drives it: the mode picks the title, whether the panel is dimmed, and
 * whether Enter buys, crafts, fetches or loots the selected item. After each transfer, both this
 * grid and the inventory grid rebuild their item displays.
 */
using System.Collections.Generic;
using UnityEngine;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Anims;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Gfx.Windows;

public class LootWindow : ImageAnim, AnimListener, InputListener {
    private TextAnim titleText;
    private ItemArrayAnim itemArrayAnim;
    /// <summary>
    /// Null means the panel shows the items under the player's own square. The value is also passed
    /// on to Actions.lootItem.
    /// </summary>
    private Location lootLocation;
    /// <summary>
    /// Runs the show/hide scale animation. handleEnterButton ignores Enter while it is running.
    /// </summary>
    private Jaldalin.Gfx.Mutator scaler;
    /// <summary>
    /// Logical open state. hide clears it at once, even though the window stays visible until the
    /// shrink animation finishes.
    /// </summary>
    private bool shown;

    public LootWindow()
      : base("LootWindow", "rogue/images/interface/lootWindow", 0, AnimObject.screenHeight >= 1200 ? 191 : 71, AnimObject.Align.Bottom) {
        this.setClickable(true);
        this.setVisible(false);
        this.setZOffset(1.2f);
        // Starting at scale zero lets the first show grow the panel from nothing.
        this.setScale(0.0f);
        this.titleText = new TextAnim("TitleText", 24, 10, null, FontDefines.DEFAULT_FONT, 32, AnimObject.Align.TopLeft);
        this.titleText.setTintColor(ColorDefines.ORANGE);
        this.addChild(this.titleText);
        // The grid is 12 by 3 cells at offset (25,56), the same size as the ItemArray(12, 3) built
        // in updateItemAnims.
        this.itemArrayAnim = new ItemArrayAnim("LootWindow", 25, 56, 12, 3, AnimObject.Align.TopLeft);
        this.addChild(this.itemArrayAnim);
        this.scaler = new Jaldalin.Gfx.Mutator(this);
        this.addInputListener(this);
        this.addAnimListener(this);
    }

    public bool isShown() => this.shown;

    public Item getItem() => this.itemArrayAnim.getItem();

    public bool contains(Item item) => this.itemArrayAnim.contains(item);

    public ItemArray getItemArray() => this.itemArrayAnim.getItemArray();

    public Location getLootLocation() => this.lootLocation;

    /// <summary>
    /// Each child returned by listChildren(true) gets the same opacity, so the title and the item
    /// cells fade along with the frame.
    /// </summary>
    public override void setOpacity(float opacity) {
        base.setOpacity(opacity);
        List<AnimObject> animObjectList = this.listChildren(true);
        for (int index = 0; index < animObjectList.Count; ++index)
            animObjectList[index].setOpacity(opacity);
    }

    public void setItemArray(ItemArray itemArray) => this.itemArrayAnim.setItemArray(itemArray);

    /// <summary>
    /// Sell, Store and Stash are the inventory-side counterparts of Buy, Craft and Fetch. In those
    /// modes the title stays the same, but the panel is dimmed to 0.4. handleInputEvent switches
    /// the mode back when the mouse enters the panel.
    /// </summary>
    public void updateTitle() {
        switch (Singletons.inventoryWindow.getMode()) {
            case InventoryMode.Buy:
            case InventoryMode.Sell:
                this.titleText.setText(Localization.getString(StrCat.LootWindow, "Buy:"), 0);
                break;
            case InventoryMode.Craft:
            case InventoryMode.Store:
                this.titleText.setText(Localization.getString(StrCat.LootWindow, "Craft:"), 0);
                break;
            case InventoryMode.Fetch:
            case InventoryMode.Stash:
                this.titleText.setText(Localization.getString(StrCat.LootWindow, "Fetch:"), 0);
                break;
            default:
                this.titleText.setText(Localization.getString(StrCat.LootWindow, "Loot:"), 0);
                break;
        }
        if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell || Singletons.inventoryWindow.getMode() == InventoryMode.Store || Singletons.inventoryWindow.getMode() == InventoryMode.Stash)
            this.setOpacity(0.4f);
        else
            this.setOpacity(1f);
    }

    public void show(Location lootLocation) {
        this.shown = true;
        this.lootLocation = lootLocation;
        // The panel only animates when it is not already at full scale. The animation starts from
        // the current scale, so a shrink still in progress turns into a grow.
        if (this.getScaleX() < 1.0) {
            this.scaler.stop();
            this.scaler.clearMutations();
            this.scaler.addMutation(new Mutation(150L, new Scale(this.getScaleX(), this.getScaleY()), new Scale(1f, 1f)));
            this.scaler.start();
        }
        this.updateTitle();
        this.updateItemAnims();
        this.setVisible(true);
        // The cursor returns to the top-left cell every time the panel is shown.
        this.itemArrayAnim.setCursorLocation(0, 0);
        SoundDefines.playSound(Sound.ShowWindow, null, null);
        // The loot tip window is shown only if it is not already up.
        if (Singletons.lootTipWindow.isShown())
            return;
        Singletons.lootTipWindow.show();
    }

    /// <summary>
    /// Does nothing when already hidden. The panel stays visible while it shrinks, and
    /// handleAnimEvent hides it once the scale reaches zero.
    /// </summary>
    public void hide() {
        if (!this.shown)
            return;
        this.shown = false;
        this.scaler.stop();
        this.scaler.clearMutations();
        this.scaler.addMutation(new Mutation(150L, new Scale(this.getScaleX(), this.getScaleY()), new Scale(0.0f, 0.0f)));
        this.scaler.start();
        this.setVisible(true);
        SoundDefines.playSound(Sound.HideWindow, null, null);
        // If the inventory is still open, the tip window switches to the inventory's selected
        // item. Otherwise the tip window closes.
        if (Singletons.inventoryWindow.isShown())
            Singletons.lootTipWindow.setItem(Singletons.inventoryWindow.getItem());
        else
            Singletons.lootTipWindow.hide();
    }

    /// <summary>
    /// In town, the existing array is only redrawn. Elsewhere a new array is built from one of
    /// these sources, in order of preference: a merchant at lootLocation, a browsable tile with
    /// items, ground items at lootLocation, or ground items under the player when lootLocation is
    /// null.
    /// </summary>
    public void updateItemAnims() {
        if (Singletons.townWindow.isShown()) {
            this.itemArrayAnim.updateItemAnims(true);
        }
        else {
            ItemArray itemArray = null;
            if (this.lootLocation != null) {
                Creature creature = Singletons.area.getCreature(this.lootLocation.x, this.lootLocation.y);
                if (creature != null && creature.getMerchandise() != null) {
                    itemArray = creature.getMerchandise();
                    // Standing on a merchant calls toggleShown with Buy, unless the inventory is
                    // already in Sell mode.
                    if (Singletons.inventoryWindow.getMode() != InventoryMode.Sell)
                        Singletons.inventoryWindow.toggleShown(InventoryMode.Buy);
                }
                else {
                    itemArray = new ItemArray(12, 3);
                    Tile tile = Singletons.area.getTile(this.lootLocation.x, this.lootLocation.y);
                    if (tile != null && tile is Browsable && ((Browsable) tile).getItemCount() > 0) {
                        List<Item> items = ((Browsable) tile).getItems();
                        // Items are added last to first. Once index drops below Count-6, the array
                        // is sorted after each add. For example, with 10 items, indices 9 to 4 are
                        // added without sorting, and each of indices 3 to 0 triggers a sort.
                        for (int index = items.Count - 1; index >= 0; --index) {
                            itemArray.addItem(items[index]);
                            if (index < items.Count - 6)
                                itemArray.sortItems();
                        }
                    }
                    else {
                        List<Item> items = Singletons.area.getItems(this.lootLocation.x, this.lootLocation.y);
                        for (int index = items.Count - 1; index >= 0; --index) {
                            itemArray.addItem(items[index]);
                            if (index < items.Count - 6)
                                itemArray.sortItems();
                        }
                    }
                }
            }
            else {
                if (Singletons.player != null) {
                    itemArray = new ItemArray(12, 3);
                    List<Item> items = Singletons.area.getItems(Singletons.player.getX(), Singletons.player.getY());
                    // Here items are added first to last. Sorting after each add starts at index
                    // 6, the seventh item, the same threshold as the reverse loops above.
                    for (int index = 0; index < items.Count; ++index) {
                        itemArray.addItem(items[index]);
                        if (index > 5)
                            itemArray.sortItems();
                    }
                }
            }
            // A final sort puts the whole array in order before it becomes the displayed one.
            itemArray.sortItems();
            this.itemArrayAnim.setItemArray(itemArray);
        }
    }

    /// <summary>
    /// After an item leaves an empty cell under the cursor, this tries one column left, then one
    /// row up (using the row read before the left move), then item 0. The cursor then snaps to that
    /// item's stored cell from getTempX/getTempY.
    /// </summary>
    private void nudgeCursorLeftOrUp() {
        Item item = this.itemArrayAnim.getItem();
        if (item == null && this.itemArrayAnim.getItemCount() > 0) {
            int cursorX = this.itemArrayAnim.getCursorX();
            int cursorY = this.itemArrayAnim.getCursorY();
            if (cursorX > 0) {
                this.itemArrayAnim.moveCursor(-1, 0);
                item = this.itemArrayAnim.getItem();
            }
            if (item == null && cursorY > 0) {
                this.itemArrayAnim.moveCursor(0, -1);
                item = this.itemArrayAnim.getItem();
            }
            if (item == null)
                item = this.itemArrayAnim.getItem(0);
            if (item == null)
                return;
            this.itemArrayAnim.setCursorLocation(item.getTempX(), item.getTempY());
        }
    }

    public bool sortItems(List<Item> lostItems = null) => this.itemArrayAnim.sortItems(lostItems);

    public void moveCursor(int dx, int dy) => this.itemArrayAnim.moveCursor(dx, dy);

    /// <summary>
    /// Only an animation that ends at scale zero, meaning a completed hide, makes the panel
    /// invisible. A finished grow leaves it visible.
    /// </summary>
    public void handleAnimEvent(AnimEvent e) {
        if (e.getID() != AnimEvent.ANIM_ENDED || this.getScaleX() != 0.0)
            return;
        this.setVisible(false);
    }

    /// <summary>
    /// Ignored while scaling or when no item is under the cursor. Sell, Store, Stash and every
    /// other non-matching mode fall to the default case, which loots.
    /// </summary>
    public void handleEnterButton(bool mouseClick) {
        if (this.scaler.isRunning())
            return;
        Item item = this.getItem();
        if (item == null)
            return;
        switch (Singletons.inventoryWindow.getMode()) {
            case InventoryMode.Buy:
                this.buyItem(item);
                break;
            case InventoryMode.Craft:
                this.craftItem(item);
                break;
            case InventoryMode.Fetch:
                this.fetchItem(item);
                break;
            default:
                this.lootItem(item, mouseClick);
                break;
        }
    }

    public void handleInputEvent(InputEvent e) {
        if (Singletons.dialogueWindow.isVisible())
            return;
        int x = e.getX();
        int y = e.getY();
        // Only events inside the grid rectangle reach the item grid: x from 25 to 818 and y from
        // 56 to 255.
        if (x >= 25 && x < 819 && y >= 56 && y < 256)
            this.itemArrayAnim.handleInputEvent(e);
        if (e.getID() == InputEvent.MOUSE_RELEASED) {
            if (!Singletons.gameScreen.isVisible())
                return;
            // Releasing the mouse hands focus back to the game screen's focus target, but only
            // while the game screen is visible.
            AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
        }
        else {
            if (e.getID() != InputEvent.MOUSE_ENTERED)
                return;
            // When the mouse enters the panel, an inventory-side mode switches to its loot-side
            // counterpart: Sell to Buy, Store to Craft, Stash to Fetch.
            if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell)
                Singletons.inventoryWindow.setMode(InventoryMode.Buy);
            else if (Singletons.inventoryWindow.getMode() == InventoryMode.Store)
                Singletons.inventoryWindow.setMode(InventoryMode.Craft);
            else if (Singletons.inventoryWindow.getMode() == InventoryMode.Stash)
                Singletons.inventoryWindow.setMode(InventoryMode.Fetch);
        }
    }

    private void lootItem(Item item, bool mouseClick) {
        // If Actions.lootItem reports failure, nothing else happens. On success, both grids
        // rebuild, keyboard looting moves the cursor off the emptied cell, and a turn is skipped.
        if (!Actions.lootItem(Singletons.player, item, this.lootLocation, true))
            return;
        Singletons.inventoryWindow.updateItemAnims(false);
        this.updateItemAnims();
        if (!mouseClick)
            this.nudgeCursorLeftOrUp();
        GameLogic.skipTurn();
        // A location-based panel closes once it is empty. The view of the player's own square
        // (null location) stays open.
        if (this.lootLocation != null && this.itemArrayAnim.getItemCount() == 0)
            this.hide();
        // Tutorials are checked in order: equip first, then throw (only for a thrown weapon), then
        // drop. The first one not yet completed closes the panel and is shown.
        if (!Achievements.isCompleted(Tutorial.EQUIP_BUTTON)) {
            this.hide();
            Singletons.dialogueWindow.showTutorial(Tutorial.EQUIP_BUTTON);
        }
        else if (!Achievements.isCompleted(Tutorial.THROW_BUTTON) && item is Weapon && ((Weapon) item).isThrown()) {
            this.hide();
            Singletons.dialogueWindow.showTutorial(Tutorial.THROW_BUTTON);
        }
        else {
            if (Achievements.isCompleted(Tutorial.DROP_BUTTON))
                return;
            this.hide();
            Singletons.dialogueWindow.showTutorial(Tutorial.DROP_BUTTON);
        }
    }

    private void buyItem(Item item) {
        if (item == null)
            return;
        ItemArray itemArray = this.itemArrayAnim.getItemArray();
        ItemArray playerInventory = Singletons.player.getItemArray();
        // Space is checked before gold, and coins are taken only once a free cell exists, so a buy
        // with no room costs nothing.
        int tradeCost = item.getTradeCost();
        Location vacantLocation = playerInventory.getVacantLocation(item);
        if (vacantLocation != null) {
            if (playerInventory.removeGoldCoins(tradeCost)) {
                Statistics.inc(Statistic.GOLD_SPENT, tradeCost);
                SoundDefines.playSound(Sound.UseCoins, null, null);
                itemArray.removeItem(item);
                // A bought item becomes non-tradable and is identified before it is placed in the
                // inventory.
                item.setTradable(false);
                Actions.identifyItem(Singletons.player, item);
                playerInventory.setItem(item, vacantLocation.x, vacantLocation.y);
                Localization.printYouBuyString(item, tradeCost);
                Singletons.townWindow.updateStatusTexts();
            }
            else
                Localization.printYouCantAffordString(item);
        }
        else
            Localization.printDontHaveSpaceString(item);
        // Both grids refresh whether or not the purchase went through.
        this.updateItemAnims();
        Singletons.inventoryWindow.updateItemAnims(false);
    }

    private void craftItem(Item item) {
        if (item == null)
            return;
        ItemArray playerInventory = Singletons.player.getItemArray();
        Location vacantLocation = playerInventory.getVacantLocation(item);
        if (vacantLocation != null) {
            // Achievements.craftItem returns the made item or null. On null, nothing is logged and
            // neither grid refreshes. The recipe item stays in this grid, and only the result goes
            // into the inventory.
            Item craftedItem = Achievements.craftItem(item);
            if (craftedItem != null) {
                Singletons.combatLog.println(Localization.getString(StrCat.LootWindow, "You ask the artisans to craft you %s.", item.getPrefixedName(false)), false);
                playerInventory.setItem(craftedItem, vacantLocation.x, vacantLocation.y);
                Singletons.townWindow.updateStatusTexts();
                Singletons.townWindow.getTradeWindow().updateStoredItems();
                this.updateItemAnims();
                Singletons.inventoryWindow.updateItemAnims(false);
            }
        }
        else
            Localization.printDontHaveSpaceString(item);
    }

    private void fetchItem(Item item) {
        if (item == null)
            return;
        ItemArray itemArray = this.itemArrayAnim.getItemArray();
        ItemArray playerInventory = Singletons.player.getItemArray();
        Location vacantLocation = playerInventory.getVacantLocation(item);
        // Fetching moves the item itself from this grid into the first vacant inventory cell,
        // without any charge.
        if (vacantLocation != null) {
            itemArray.removeItem(item);
            playerInventory.setItem(item, vacantLocation.x, vacantLocation.y);
            Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You fetch %s.", item.getPrefixedName(false)), false);
            Singletons.townWindow.updateStatusTexts();
            SoundDefines.playLootSound(item);
        }
        else
            Localization.printDontHaveSpaceString(item);
        this.updateItemAnims();
        Singletons.inventoryWindow.updateItemAnims(false);
    }
}
