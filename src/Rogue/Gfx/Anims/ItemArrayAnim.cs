/*
 * Draws an item grid of hrzTiles by vrtTiles cells, each 66 pixels square, and lets the player
 * select, rearrange and drag items in it. The grid's contents live in an ItemArray, and each
 * item's cell is its temp location; every method that changes the array goes through ItemArray and
 * then calls updateItemAnims to rebuild the ItemAnim children and redraw the cursor. Keys reach
 * moveCursor and nudgeItem, and the mouse reaches handleInputEvent, which starts drags. drop,
 * cancelDrag and finishDrag then either rearrange items inside this grid or pass them between the
 * inventory and loot windows, as the inventory window's current mode decides. State is shared with
 * other windows through Singletons.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Gfx.Anims.DnD;
using Jaldalin.Utils;
using Rogue.Gfx.Windows;
using Rogue.Logic;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using System;
using System.Collections.Generic;

namespace Rogue.Gfx.Anims
{
  public class ItemArrayAnim : LayerAnim, DragAndDropSource, DragAndDropTarget
  {
    /// <summary>
    /// Cell size in pixels, used both ways: cell index times 66 gives a pixel offset, and a pixel
    /// offset minus the one-pixel border, divided by 66, gives a cell index.
    /// </summary>
    public const int TILE_WIDTH = 66;
    public const int TILE_HEIGHT = 66;

    /// <summary>
    /// One cursor image per select texture; setCursorLocation shows only the one that matches the
    /// size of the item under the cursor.
    /// </summary>
    private ImageAnim[] cursorAnims;
    /// <summary>
    /// One anim per cell. updateItemAnims shows only the anims at each item's top-left index, y *
    /// hrzTiles + x; the rest stay empty.
    /// </summary>
    private ItemAnim[] itemAnims;

    private int hrzTiles;
    private int vrtTiles;

    private ItemArray itemArray;
    /// <summary>
    /// Cell coordinates of the cursor. They can point at any cell an item covers, not only its
    /// top-left, so getItem() looks the item up by index rather than by anchor.
    /// </summary>
    private Location cursor;


    public ItemArrayAnim(String name, int x, int y, int hrzTiles, int vrtTiles, AnimObject.Align align)
        : base(name, x, y, hrzTiles * TILE_WIDTH, vrtTiles * TILE_HEIGHT, align)
    {
      // Image index 0 is visible at the start, so a fresh grid shows the single-cell cursor.
      this.cursorAnims = new ImageAnim[ImageDefines.ITEM_SELECT_TEXTURES.Length];
      for (int i = 0; i < cursorAnims.Length; i++)
      {
        int width = (i == 1 || i == 2 || i == 5) ? 2 : 1;
        int height = (i == 1 || i == 2 || i == 5) ? 1 : 2;
        cursorAnims[i] = new ImageAnim("Cursor" + i, ImageDefines.ITEM_SELECT_TEXTURES[i], 0, 0, width, height, AnimObject.Align.TopLeft);
        cursorAnims[i].setVisible(i == 0);
        addChild(cursorAnims[i]);
      }

      // The number of anims equals the number of cells, so an anim exists for every top-left cell
      // an item can have.
      this.itemAnims = new ItemAnim[hrzTiles * vrtTiles];
      for (int i = 0; i < itemAnims.Length; i++)
      {
        itemAnims[i] = new ItemAnim("ItemAnim" + i, 2 + (i % hrzTiles) * TILE_WIDTH, 2 + (i / vrtTiles) * TILE_HEIGHT, AnimObject.Align.TopLeft);
        itemAnims[i].setVisible(false);
        addChild(itemAnims[i]);
      }

      this.hrzTiles = hrzTiles;
      this.vrtTiles = vrtTiles;

      this.itemArray = new ItemArray(hrzTiles, vrtTiles);
      this.cursor = new Location(0, 0);
    }

    /// <summary>
    /// Clears every anim first, so items removed or moved since the last call leave nothing behind.
    /// Then each remaining item is put on the anim at its top-left cell. For example, with 6
    /// columns, an item at (2,1) uses anim 1 * 6 + 2 = 8. Pass false to keep the cursor as it is,
    /// as cross-window transfers do for the inventory.
    /// </summary>
    public void updateItemAnims(bool updateCursor = true)
    {
      for (int i = 0; i < itemAnims.Length; i++)
      {
        itemAnims[i].setItem(null);
      }

      ItemArray itemArray = this.itemArray;
      for (int i = 0; i < itemArray.getItemCount(); i++)
      {
        Item ip = itemArray.getItem(i);
        if (ip != null)
        {
          int x = ip.getTempX();
          int y = ip.getTempY();
          int ax = 1 + x * TILE_WIDTH + ip.getWidth();
          int ay = 1 + y * TILE_HEIGHT + ip.getHeight();
          int idx = y * hrzTiles + x;
          itemAnims[idx].setPosition(ax, ay);
          itemAnims[idx].setItem(ip);
        }
      }

      if (updateCursor)
      {
        // While the inventory window has an equipment slot selected (any slot but Undefined), the
        // grid cursor is not redrawn, so the slot selection is kept.
        if (getParent() == Singletons.inventoryWindow)
        {
          if (Singletons.inventoryWindow.getSlot() == EquipmentSlot.Undefined)
          {
            setCursorLocation(this.cursor.x, this.cursor.y);
          }
        }
        else
        {
          setCursorLocation(this.cursor.x, this.cursor.y);
        }
      }
    }

    public int getItemCount()
    {
      return this.itemArray.getItemCount();
    }

    /// <summary>
    /// Returns the item covering the cursor cell: the cell is turned into an item index first, then
    /// the index into the item.
    /// </summary>
    public Item getItem()
    {
      return this.itemArray.getItem(this.itemArray.getItemIndex(cursor.x, cursor.y));
    }

    public Item getItem(int index)
    {
      return this.itemArray.getItem(index);
    }

    public Item getItem(int x, int y)
    {
      return this.itemArray.getItem(x, y);
    }

    /// <summary>
    /// Scans the rectangle row by row, left to right, and returns the first item found, or null if
    /// every cell is empty. nudgeItem uses it to probe the one-cell strip an item would move into.
    /// </summary>
    public Item getItem(int x, int y, int w, int h)
    {
      for (int i = 0; i < h; i++)
      {
        for (int j = 0; j < w; j++)
        {
          Item ip = this.itemArray.getItem(x + j, y + i);
          if (ip != null)
          {
            return ip;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Same scan, but cells held by itemToIgnore count as empty. During a drag the moved item can
    /// overlap its own old cells, so this finds only the other items it would hit.
    /// </summary>
    public Item getItemIgnoringItem(int x, int y, int w, int h, Item itemToIgnore)
    {
      for (int i = 0; i < h; i++)
      {
        for (int j = 0; j < w; j++)
        {
          Item ip = this.itemArray.getItem(x + j, y + i);
          if (ip != null && ip != itemToIgnore)
          {
            return ip;
          }
        }
      }
      return null;
    }

    public int getItemIndex(int x, int y)
    {
      return this.itemArray.getItemIndex(x, y);
    }

    public int getItemIndex()
    {
      return this.itemArray.getItemIndex(cursor.x, cursor.y);
    }

    public ItemArray getItemArray()
    {
      return this.itemArray;
    }

    public Location getVacantLocation(Item item)
    {
      return this.itemArray.getVacantLocation(item);
    }

    public bool isVacantLocation(int x, int y, int width, int height)
    {
      return this.itemArray.isVacantLocation(x, y, width, height);
    }

    public Location getVacantLocationIgnoringItem(Item item, Item itemToIgnore)
    {
      return this.itemArray.getVacantLocationIgnoringItem(item, itemToIgnore);
    }

    public bool isVacantLocationIgnoringItem(int x, int y, int width, int height, Item itemToIgnore)
    {
      return this.itemArray.isVacantLocationIgnoringItem(x, y, width, height, itemToIgnore);
    }

    public int getCursorX()
    {
      return cursor.x;
    }

    public int getCursorY()
    {
      return cursor.y;
    }

    public bool contains(Item item)
    {
      return itemArray.contains(item);
    }

    /// <summary>
    /// Swaps in another array, for example a different container's contents, and always redraws,
    /// even when the same array is passed again.
    /// </summary>
    public void setItemArray(ItemArray itemArray)
    {
      if (itemArray != this.itemArray)
      {
        this.itemArray = itemArray;
      }
      updateItemAnims(true);
    }

    public void setCursorX(int x)
    {
      setCursorLocation(x, this.cursor.y);
    }

    public void setCursorY(int y)
    {
      setCursorLocation(this.cursor.x, y);
    }

    /// <summary>
    /// Each axis is checked on its own, and an out-of-range value is ignored rather than clamped.
    /// Moving left from x = 0 passes -1, so cursor.x stays 0 while y may still change.
    /// </summary>
    public void setCursorLocation(int x, int y)
    {
      if (x >= 0 && x < this.hrzTiles)
      {
        this.cursor.x = x;
      }

      if (y >= 0 && y < this.vrtTiles)
      {
        this.cursor.y = y;
      }

      for (int i = 0; i < cursorAnims.Length; i++)
      {
        cursorAnims[i].setVisible(false);
      }

      Item item = getItem();
      if (item != null)
      {
        // Picks the cursor frame from the item's size: width 1 with height 1, 2 or 3 gives 0, 1 or
        // 2, and width 2 gives 3, 4 or 5. The frame is drawn at the item's top-left cell so it
        // outlines the whole item.
        int i = 0;
        if (item.getWidth() == 2)
        {
          i = (item.getHeight() == 3) ? 5 : ((item.getHeight() == 2) ? 4 : 3);
        }
        else
        {
          i = (item.getHeight() == 3) ? 2 : ((item.getHeight() == 2) ? 1 : 0);
        }
        cursorAnims[i].setPosition(item.getTempX() * TILE_WIDTH, item.getTempY() * TILE_HEIGHT);
        cursorAnims[i].setImageIndex(0, 0, 0);
        cursorAnims[i].setVisible(true);
      }
      else
      {
        // On an empty cell, frame 0 is shown with image index 1 rather than 0, so the empty-cell
        // cursor looks different from the item outline.
        this.cursorAnims[0].setPosition(this.cursor.x * TILE_WIDTH, this.cursor.y * TILE_HEIGHT);
        this.cursorAnims[0].setImageIndex(1, 0, 0);
        this.cursorAnims[0].setVisible(true);
      }

      // The loot tip follows the cursor only while the parent window is fully opaque, so a window
      // that is fading in or out does not change the tip.
      if (getParent().getOpacity() == 1)
      {
        Singletons.lootTipWindow.setItem(item);
      }
    }

    public void hideCursor()
    {
      for (int i = 0; i < cursorAnims.Length; i++)
      {
        cursorAnims[i].setVisible(false);
      }
    }

    public void addItem(Item item)
    {
      itemArray.addItem(item);
      updateItemAnims(true);
    }

    public void addItem(Item item, bool relocate)
    {
      itemArray.addItem(item, relocate);
      updateItemAnims(true);
    }

    public Item setItem(Item item, int x, int y)
    {
      Item rejected = itemArray.setItem(item, x, y);
      updateItemAnims(true);
      return rejected;
    }

    /// <summary>
    /// The grid is refreshed and the loot tip updated only when something was actually removed. The
    /// tip then shows whatever now sits under the cursor, which may be null.
    /// </summary>
    public Item removeItem(int item)
    {
      Item removed = itemArray.removeItem(item);
      if (removed != null)
      {
        updateItemAnims(true);
        Singletons.lootTipWindow.setItem(getItem());
      }
      return removed;
    }

    public bool removeItem(Item item)
    {
      if (itemArray.removeItem(item))
      {
        updateItemAnims(true);
        Singletons.lootTipWindow.setItem(getItem());
        return true;
      }
      else
      {
        return false;
      }
    }

    public void removeAllItems()
    {
      itemArray.removeAllItems();
      updateItemAnims(true);
    }

    /// <summary>
    /// Passes lostItems straight through to ItemArray.sortItems and returns its result unchanged;
    /// the grid is redrawn either way.
    /// </summary>
    public bool sortItems(List<Item> lostItems=null)
    {
      bool sorting = itemArray.sortItems(lostItems);
      updateItemAnims(true);
      return sorting;
    }

    public bool stackItem(Item item)
    {
      bool result = itemArray.stackItem(item);
      updateItemAnims(true);
      return result;
    }

    /// <summary>
    /// Moves an item one cell in the direction given by the signs of dx and dy; their size does not
    /// matter. For each direction it probes only the cells the item would newly enter. A free strip
    /// moves the item. A blocking neighbour is then stacked with, swapped with or shifted past.
    /// Afterwards the grid is redrawn, the cursor is put on the item's top-left and the loot sound
    /// plays.
    /// </summary>
    public void nudgeItem(Item item, int dx, int dy)
    {
      if (item != null)
      {
        if (dx != 0 || dy != 0)
        {
          int x = item.getTempX();
          int y = item.getTempY();
          int w = item.getWidth();
          int h = item.getHeight();
          Item newNei = null;

          if (dx == 0)
          {
            if (dy < 0)
            {
              // The edge test for each direction uses the item's far side (y + h, x + w) when
              // moving down or right, so multi-cell items cannot leave the grid.
              if (y > 0)
              {
                newNei = getItem(x, y - 1, w, 1);
                if (newNei == null)
                {
                  item.setTempLocation(x, y - 1);
                }
              }
            }
            else
            {
              if (y + h < vrtTiles)
              {
                newNei = getItem(x, y + h, w, 1);
                if (newNei == null)
                {
                  item.setTempLocation(x, y + 1);
                }
              }
            }
          }
          else if (dy == 0)
          {
            if (dx < 0)
            {
              if (x > 0)
              {
                newNei = getItem(x - 1, y, 1, h);
                if (newNei == null)
                {
                  item.setTempLocation(x - 1, y);
                }
              }
            }
            else
            {
              if (x + w < hrzTiles)
              {
                newNei = getItem(x + w, y, 1, h);
                if (newNei == null)
                {
                  item.setTempLocation(x + 1, y);
                }
              }
            }
          }
          else if (dx < 0 && dy < 0)
          {
            if (x > 0 && y > 0)
            {
              // When the item is one cell thick, the shifted rectangle covers exactly the cells it
              // would newly enter; for example, a 1x2 item moving up-left probes column x - 1,
              // rows y - 1 to y. Larger items probe an L of the new top row and left column. No
              // neighbour is recorded then, so a blocked diagonal move does nothing.
              if (w == 1 || h == 1)
              {
                newNei = getItem(x - 1, y - 1, w, h);
                if (newNei == null)
                {
                  item.setTempLocation(x - 1, y - 1);
                }
              }
              else if (getItem(x - 1, y - 1, w, 1) == null && getItem(x - 1, y - 1, 1, h) == null)
              {
                item.setTempLocation(x - 1, y - 1);
              }
            }
          }
          else if (dx > 0 && dy < 0)
          {
            if (x + w < hrzTiles && y > 0)
            {
              if (w == 1 || h == 1)
              {
                newNei = getItem(x + 1, y - 1, w, h);
                if (newNei == null)
                {
                  item.setTempLocation(x + 1, y - 1);
                }
              }
              else if (getItem(x + 1, y - 1, w, 1) == null && getItem(x + w, y - 1, 1, h) == null)
              {
                item.setTempLocation(x + 1, y - 1);
              }
            }
          }
          else if (dx < 0 && dy > 0)
          {
            if (x > 0 && y + h < vrtTiles)
            {
              if (w == 1 || h == 1)
              {
                newNei = getItem(x - 1, y + 1, w, h);
                if (newNei == null)
                {
                  item.setTempLocation(x - 1, y + 1);
                }
              }
              else if (getItem(x - 1, y + h, w, 1) == null && getItem(x - 1, y + 1, 1, h) == null)
              {
                item.setTempLocation(x - 1, y + 1);
              }
            }
          }
          else if (dx > 0 && dy > 0)
          {
            if (x + w < hrzTiles && y + h < vrtTiles)
            {
              if (w == 1 || h == 1)
              {
                newNei = getItem(x + 1, y + 1, w, h);
                if (newNei == null)
                {
                  item.setTempLocation(x + 1, y + 1);
                }
              }
              else if (getItem(x + 1, y + h, w, 1) == null && getItem(x + w, y + 1, 1, h) == null)
              {
                item.setTempLocation(x + 1, y + 1);
              }
            }
          }

          // newNei is set only by a one-thick probe that found an occupant, so the steps below
          // always have a concrete item to stack with or swap with.
          if (newNei != null)
          {
            if (item is Stackable && newNei is Stackable && ((Stackable)item).stacksWith((Stackable)newNei))
            {
              Stackable stackable = (Stackable)item;
              Stackable nei = (Stackable)newNei;

              // Two cases. If the whole stack fits into the neighbour, it is merged and the moved
              // item removed. Otherwise the neighbour is topped up to full: with stack size 20, a
              // neighbour of 15 and a mover of 10, diff is 5, the mover keeps 5 and the neighbour
              // becomes 20. Each case returns early so the swap logic below does not run.
              if (nei.getItemCount() < nei.getStackSize())
              {
                if (stackable.getItemCount() + nei.getItemCount() <= nei.getStackSize())
                {
                  nei.setItemCount(nei.getItemCount() + stackable.getItemCount());
                  stackable.setItemCount(0);

                  SoundDefines.playLootSound(item);
                  removeItem(item);
                  Singletons.lootTipWindow.setItem(null);
                  return;
                }
                else
                {
                  int diff = nei.getStackSize() - nei.getItemCount();

                  if (diff > 0)
                  {
                    stackable.setItemCount(stackable.getItemCount() - diff);
                    nei.setItemCount(nei.getStackSize());

                    SoundDefines.playLootSound(item);
                    updateItemAnims();
                    Singletons.lootTipWindow.refresh();
                    return;
                  }
                }
              }
            }

            int neiX = newNei.getTempX();
            int neiY = newNei.getTempY();

            // Items of the same size simply trade top-left cells.
            if (newNei.getWidth() == w && newNei.getHeight() == h)
            {
              newNei.setTempLocation(x, y);
              item.setTempLocation(neiX, neiY);
            }
            else
            {
              // A vertical move past a neighbour in the same column with the same width takes the
              // neighbour's place. Moving a 1x1 at (0,3) up past a 1x2 at (0,1) gives item (0,1)
              // and neighbour (0,2). Moving a 1x1 at (0,0) down past that 1x2 gives neighbour
              // (0,0) and item (0,2).
              if (dx == 0 && dy != 0)
              {
                if (newNei.getTempX() == x && newNei.getWidth() == w)
                {
                  if (y > newNei.getTempY())
                  {
                    item.setTempLocation(newNei.getTempX(), newNei.getTempY());
                    newNei.setTempLocation(newNei.getTempX(), newNei.getTempY() + h);
                  }
                  else
                  {
                    newNei.setTempLocation(x, y);
                    item.setTempLocation(x, y + newNei.getHeight());
                  }
                }
              }
              else if (dx != 0 && dy == 0)
              {
                // The horizontal case is the same with the axes swapped; it needs the neighbour in
                // the same row with the same height.
                if (newNei.getTempY() == y && newNei.getHeight() == h)
                {
                  if (x > newNei.getTempX())
                  {
                    item.setTempLocation(newNei.getTempX(), newNei.getTempY());
                    newNei.setTempLocation(newNei.getTempX() + w, newNei.getTempY());
                  }
                  else
                  {
                    newNei.setTempLocation(x, y);
                    item.setTempLocation(x + newNei.getWidth(), y);
                  }
                }
              }
            }
          }

          updateItemAnims();
          setCursorLocation(item.getTempX(), item.getTempY());

          SoundDefines.playLootSound(item);
        }
      }
    }

    /// <summary>
    /// With Ctrl held in Fetch mode, the arrow keys move the selected item instead of the cursor.
    /// </summary>
    public void moveCursor(int dx, int dy)
    {
      if (AnimObject.gfx.ctrlPressed() && Singletons.inventoryWindow.getMode() == InventoryMode.Fetch)
      {
        nudgeItem(getItem(), dx, dy);
        return;
      }

      Item item = getItem();
      bool topRow = (cursor.y == 0);

      // The cursor also counts as on the top row when it sits in a lower cell of an item anchored
      // at row 0. For example, an item with tempY 0 and height 3 with the cursor at y 2 gives 2 -
      // 2 = 0.
      if (!topRow && item != null && item.getTempY() == 0)
      {
        topRow = (cursor.y - (item.getHeight() - 1) <= 0);
      }

      // Moving up from the inventory's top row hands focus to an equipment slot above the grid:
      // Ring_1, Boots or Ring_2, chosen by the item's or cursor's column and the horizontal
      // direction. The grid cursor is hidden so only the slot selection shows. Cases that match no
      // branch fall through to a normal move.
      if (getParent() == Singletons.inventoryWindow && topRow && dy < 0)
      {
        if (item != null && item.getWidth() == 2)
        {
          if (item.getTempX() == 0 && dx > 0)
          {
            Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_1);
            hideCursor();
            return;
          }
          else if (item.getTempX() == 5 && dx < 0)
          {
            Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_2);
            hideCursor();
            return;
          }
          else if (item.getTempX() == 1)
          {
            if (dx == 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_1);
              hideCursor();
              return;
            }
            else if (dx > 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Boots);
              hideCursor();
              return;
            }
          }
          else if (item.getTempX() == 2)
          {
            if (dx < 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_1);
              hideCursor();
              return;
            }
            else if (dx >= 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Boots);
              hideCursor();
              return;
            }
          }
          else if (item.getTempX() == 3)
          {
            if (dx <= 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Boots);
              hideCursor();
              return;
            }
            else if (dx > 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_2);
              hideCursor();
              return;
            }
          }
          else if (item.getTempX() == 4)
          {
            if (dx < 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Boots);
              hideCursor();
              return;
            }
            else if (dx == 0)
            {
              Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_2);
              hideCursor();
              return;
            }
          }
        }
        else
        {
          // && binds tighter than ||, so this reads as (x 1 and not moving left) or (x 2 and
          // moving left). Column 0 matches no branch here and moves normally.
          if (cursor.x == 1 && dx >= 0 || cursor.x == 2 && dx < 0)
          {
            Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_1);
            hideCursor();
            return;
          }
          else if (cursor.x == 5 && dx <= 0 || cursor.x == 4 && dx > 0)
          {
            Singletons.inventoryWindow.setSlot(EquipmentSlot.Ring_2);
            hideCursor();
            return;
          }
          else if (cursor.x >= 2 && cursor.x <= 4)
          {
            Singletons.inventoryWindow.setSlot(EquipmentSlot.Boots);
            hideCursor();
            return;
          }
        }
      }

      if (item != null)
      {
        // The step starts from the item's far edge when moving right or down. For example, a
        // width-2 item at x 1 moving right gives newX = 1 + 1 + 1 = 3, the first column past it.
        int newX = item.getTempX() + dx;
        int newY = item.getTempY() + dy;
        if (dx > 0) newX += (item.getWidth() - 1);
        if (dy > 0) newY += (item.getHeight() - 1);

        if (dx != 0 && dy != 0)
        {
          setCursorLocation(newX, newY);
        }
        else if (dx != 0 && dy == 0)
        {
          // Along the item's rows in the new column, it looks for the first occupied cell (a
          // non-negative index) so the cursor lands on an item where it can. If none is found, it
          // uses the item's top row.
          for (int i = 0; i < item.getHeight(); i++)
          {
            if (getItemIndex(newX, newY + i) >= 0)
            {
              setCursorLocation(newX, newY + i);
              return;
            }
          }
          setCursorLocation(newX, newY);
        }
        else if (dx == 0 && dy != 0)
        {
          for (int i = 0; i < item.getWidth(); i++)
          {
            if (getItemIndex(newX + i, newY) >= 0)
            {
              setCursorLocation(newX + i, newY);
              return;
            }
          }
          setCursorLocation(newX, newY);
        }
      }
      else
      {
        // From an empty cell the cursor moves by the raw delta; setCursorLocation drops any
        // coordinate that leaves the grid.
        setCursorLocation(cursor.x + dx, cursor.y + dy);
      }
    }

    /// <summary>
    /// Returns each distinct item touching the rectangle once; the Contains check skips the repeat
    /// cells of multi-cell items. It returns null both when the rectangle leaves the grid and when
    /// it is empty, so callers treat null as "nothing to move".
    /// </summary>
    protected List<Item> getItemsAt(int x, int y, int w, int h)
    {
      if (x < 0 || y < 0 || x + w > hrzTiles || y + h > vrtTiles)
      {
        return null;
      }

      List<Item> ret = new List<Item>();
      for (int i = y; i < y + h; i++)
      {
        for (int j = x; j < x + w; j++)
        {
          Item item = getItem(j, i);
          if (item != null && !ret.Contains(item))
          {
            ret.Add(item);
          }
        }
      }
      if (ret.Count > 0)
      {
        return ret;
      }
      else
      {
        return null;
      }
    }

    protected List<Item> getItemsAtIgnoringItem(int x, int y, int w, int h, Item itemToIgnore)
    {
      if (x < 0 || y < 0 || x + w > hrzTiles || y + h > vrtTiles)
      {
        return null;
      }

      List<Item> ret = new List<Item>();
      for (int i = y; i < y + h; i++)
      {
        for (int j = x; j < x + w; j++)
        {
          Item item = getItem(j, i);
          if (item != null && item != itemToIgnore && !ret.Contains(item))
          {
            ret.Add(item);
          }
        }
      }
      if (ret.Count > 0)
      {
        return ret;
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// True only when every listed item lies wholly inside the rectangle; a null list gives false.
    /// drop relies on this so it never moves an item that is only partly covered.
    /// </summary>
    protected bool itemsAreInside(List<Item> itemArray, int x, int y, int w, int h)
    {
      if (itemArray != null)
      {
        for (int i = 0; i < itemArray.Count; i++)
        {
          Item ip = itemArray[i];
          if (ip.getTempX() < x || ip.getTempX() + ip.getWidth() > x + w || ip.getTempY() < y || ip.getTempY() + ip.getHeight() > y + h)
          {
            return false;
          }
        }

        return true;
      }
      else
      {
        return false;
      }
    }

    protected int getWidthOfContainedItems(List<Item> itemArray)
    {
      return getWidthOfContainedItems(itemArray, hrzTiles);
    }

    /// <summary>
    /// Lowers left to the leftmost item's column, then returns the widest extent from there. For
    /// example, with left = 2 and 1-wide items at x 2 and x 3, the result is 2.
    /// </summary>
    protected int getWidthOfContainedItems(List<Item> itemArray, int left)
    {
      int w = 0;

      if (itemArray != null)
      {
        for (int i = 0; i < itemArray.Count; i++)
        {
          Item ip = itemArray[i];

          if (ip.getTempX() < left)
          {
            left = ip.getTempX();
          }

          if ((ip.getTempX() - left) + ip.getWidth() > w) w = (ip.getTempX() - left) + ip.getWidth();
        }
      }

      return w;
    }

    protected int getHeightOfContainedItems(List<Item> itemArray)
    {
      return getHeightOfContainedItems(itemArray, vrtTiles);
    }

    protected int getHeightOfContainedItems(List<Item> itemArray, int top)
    {
      int h = 0;

      if (itemArray != null)
      {
        for (int i = 0; i < itemArray.Count; i++)
        {
          Item ip = itemArray[i];

          if (ip.getTempY() < top)
          {
            top = ip.getTempY();
          }
          if ((ip.getTempY() - top) + ip.getHeight() > h) h = (ip.getTempY() - top) + ip.getHeight();
        }
      }

      return h;
    }

    /// <summary>
    /// Turns the dragged anim's screen position into this grid's local pixels, then probes the
    /// middle of the item's top-left cell: a quarter of the width for 2-wide items, and a sixth or
    /// a quarter of the height for 3- or 2-tall items. For example, local x 140 with anim width 132
    /// gives cx 173 and column (173 - 1) / 66 = 2.
    /// </summary>
    private Location getDragAndDropLocation(DragAndDropData data)
    {
      Item item = ((ItemAnim)data.anim).getItem();
      int x = data.anim.getScreenX() - getScreenX();
      int y = data.anim.getScreenY() - getScreenY();
      int cx = ((item.getWidth() == 2) ? x + (data.anim.getWidth() / 4) : x + (data.anim.getWidth() / 2));
      int cy = ((item.getHeight() == 3) ? y + (data.anim.getHeight() / 6) : (item.getHeight() == 2) ? y + (data.anim.getHeight() / 4) : y + (data.anim.getHeight() / 2));
      // Integer division truncates toward zero, so probe points up to 65 pixels left of or above
      // the grid still map to cell 0.
      int ax = (cx - 1) / TILE_WIDTH;
      int ay = (cy - 1) / TILE_HEIGHT;

      if (ax >= 0 && ax < hrzTiles && ay >= 0 && ay < vrtTiles)
      {
        return new Location(ax, ay);
      }
      else
      {
        // (-1,-1) marks a drop outside the grid; drop checks for negative values before using the
        // location.
        return new Location(-1, -1);
      }
    }

    /// <summary>
    /// Runs when a drag from this grid is not accepted by a target. Focus goes back to the game
    /// screen and the hidden grid anim for the dragged item is found. For an inventory item
    /// released on nothing or on the loot grid, the inventory mode decides whether it is dropped,
    /// sold, stored or donated. If the action fails, or no action applies, the anim is shown again.
    /// </summary>
    public void cancelDrag(DragAndDropData data)
    {
      Debugger.debug("ItemArrayAnim.cancelDrag (src=" + data.source + ", trg=" + data.target + ")");
      if (data.anim is ItemAnim)
      {
        if (Singletons.gameScreen.isVisible())
        {
          AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
        }

        ItemAnim itemAnim = findItemAnim(((ItemAnim)data.anim).getItem());
        bool trg_is_lootide = (data.target is ItemArrayAnim && ((ItemArrayAnim)data.target).getName().CompareTo("LootWindow") == 0);

        if (data.source == this && (data.target == null || trg_is_lootide) && getParent() == Singletons.inventoryWindow)
        {
          if (Singletons.inventoryWindow.getMode() == InventoryMode.Equip || Singletons.inventoryWindow.getMode() == InventoryMode.Drop)
          {
            Singletons.inventoryWindow.dropItem(itemAnim.getItem());
          }
          else if (Singletons.inventoryWindow.getMode() == InventoryMode.Sell)
          {
            bool sold = Singletons.inventoryWindow.sellItem(itemAnim.getItem());
            if (!sold)
            {
              itemAnim.setVisible(true);
            }
          }
          else if (Singletons.inventoryWindow.getMode() == InventoryMode.Store)
          {
            bool stored = Singletons.inventoryWindow.storeItem(itemAnim.getItem());
            if (!stored)
            {
              itemAnim.setVisible(true);
            }
          }
          else if (Singletons.inventoryWindow.getMode() == InventoryMode.Repair)
          {
            bool donated = Singletons.inventoryWindow.donateItem(itemAnim.getItem());
            if (!donated)
            {
              itemAnim.setVisible(true);
            }
          }
          else
          {
            itemAnim.setVisible(true);
          }
        }
        else if (itemAnim != null)
        {
          itemAnim.setVisible(true);
        }
      }
    }

    public void finishDrag(DragAndDropData data)
    {
      Debugger.debug("ItemArrayAnim.finishDrag (src=" + data.source + ", trg=" + data.target + ")");
      // Despite its name, this is true whenever the target is anything other than this grid. Only
      // then is the item removed here, because the target has taken it; a drop back onto this grid
      // has already rearranged it in place.
      bool trg_is_not_lootide = (data.target != this);

      if (data.anim is ItemAnim && trg_is_not_lootide)
      {
        removeItem(((ItemAnim)data.anim).getItem());
      }
    }

    /// <summary>
    /// Handles a drop onto this grid. A drag within the grid either counts as a click, when nothing
    /// moved, or rearranges items. A drag from another window moves an item in by unequip, buy,
    /// craft, fetch, loot or stash, chosen by the source and the inventory mode. It returns false
    /// when nothing matched.
    /// </summary>
    public bool drop(DragAndDropData data)
    {
      Debugger.debug("ItemArrayAnim.drop (src=" + data.source + ", trg=" + data.target + ")");
      if (data.anim is ItemAnim)
      {
        if (Singletons.gameScreen.isVisible())
        {
          AnimObject.gfx.requestFocus(Singletons.gameScreen.getFocusTarget(false));
        }

        if (data.source == this)
        {
          ItemAnim itemAnim = findItemAnim(((ItemAnim)data.anim).getItem());
          if (itemAnim != null)
          {
            Item item = ((ItemAnim)data.anim).getItem();

            // The drag copy ended exactly where the hidden grid anim sits, so the press and
            // release are treated as a click and confirm the selection in whichever window holds
            // this grid.
            if (itemAnim.getScreenX() == data.anim.getScreenX() && itemAnim.getScreenY() == data.anim.getScreenY())
            {
              if (getParent() == Singletons.inventoryWindow)
              {
                Singletons.inventoryWindow.handleEnterButton();
              }
              else if (getParent() == Singletons.lootWindow)
              {
                Singletons.lootWindow.handleEnterButton(true);
              }
            }
            else
            {
              Location loc = getDragAndDropLocation(data);

              if (loc.x >= 0 && loc.y >= 0)
              {
                if (loc.x != item.getTempX() || loc.y != item.getTempY())
                {
                  // Cells covered by the item itself count as free, so it can shift over part of
                  // its own old area.
                  if (isVacantLocationIgnoringItem(loc.x, loc.y, item.getWidth(), item.getHeight(), item))
                  {
                    item.setTempLocation(loc.x, loc.y);
                    SoundDefines.playLootSound(item);
                    updateItemAnims(true);
                    return false;
                  }
                  else
                  {
                    Item newNei = getItemIgnoringItem(loc.x, loc.y, item.getWidth(), item.getHeight(), item);
                    if (newNei != null)
                    {
                      // Merges into or tops up a compatible stack under the drop cell, as in
                      // nudgeItem; here the neighbour's stacksWith decides.
                      if (item is Stackable && newNei is Stackable && ((Stackable)newNei).stacksWith((Stackable)item))
                      {
                        Stackable stackable = (Stackable)item;
                        Stackable nei = (Stackable)newNei;

                        if (nei.getItemCount() < nei.getStackSize())
                        {
                          if (stackable.getItemCount() + nei.getItemCount() <= nei.getStackSize())
                          {
                            nei.setItemCount(nei.getItemCount() + stackable.getItemCount());
                            stackable.setItemCount(0);

                            SoundDefines.playLootSound(item);
                            removeItem(((ItemAnim)data.anim).getItem());
                            return true;
                          }
                          else
                          {
                            int diff = nei.getStackSize() - nei.getItemCount();

                            if (diff > 0)
                            {
                              stackable.setItemCount(stackable.getItemCount() - diff);
                              nei.setItemCount(nei.getStackSize());

                              SoundDefines.playLootSound(item);
                              updateItemAnims();
                              return false;
                            }
                          }
                        }
                      }

                      int w = item.getWidth();
                      int h = item.getHeight();

                      List<Item> itemArray = getItemsAt(loc.x, loc.y, w, h);
                      // Block swap: every item under the target area must lie wholly inside it and
                      // together span no more than the dragged item's size. The target must not
                      // overlap the old position on at least one axis. Then those items shift by
                      // the offset into the vacated area. For example, a 1x2 at (0,0) dropped at
                      // (1,0) moves two 1x1s at (1,0) and (1,1) to (0,0) and (0,1).
                      if (itemArray != null && itemsAreInside(itemArray, loc.x, loc.y, w, h))
                      {
                        if (getWidthOfContainedItems(itemArray, loc.x) <= w && getHeightOfContainedItems(itemArray, loc.y) <= h)
                        {
                          if (Math.Abs(loc.x - item.getTempX()) >= w || Math.Abs(loc.y - item.getTempY()) >= h)
                          {
                            int diffX = item.getTempX() - loc.x;
                            int diffY = item.getTempY() - loc.y;
                            for (int i = 0; i < itemArray.Count; i++)
                            {
                              Item nei = itemArray[i];
                              nei.setTempLocation(nei.getTempX() + diffX, nei.getTempY() + diffY);
                            }

                            item.setTempLocation(loc.x, loc.y);
                            SoundDefines.playLootSound(item);
                            updateItemAnims(true);
                            return true;
                          }
                        }
                      }
                      else
                      {
                        // When no block swap applies, a drop exactly one cell away along one axis
                        // falls back to nudgeItem, which swaps or shifts the items.
                        if (Math.Abs(loc.x - item.getTempX()) == 1 && loc.y == item.getTempY())
                        {
                          nudgeItem(item, loc.x - item.getTempX(), 0);
                          return true;
                        }
                        else if (loc.x == item.getTempX() && Math.Abs(loc.y - item.getTempY()) == 1)
                        {
                          nudgeItem(item, 0, loc.y - item.getTempY());
                          return true;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        else
        {
          Item item = ((ItemAnim)data.anim).getItem();
          Location loc = getDragAndDropLocation(data);
          // Items from another window land only on a fully vacant area of the item's size at the
          // drop cell.
          if (isVacantLocation(loc.x, loc.y, item.getWidth(), item.getHeight()))
          {
            if (data.source == Singletons.inventoryWindow)
            {
              // An item dragged from the inventory window itself (an equipped item) onto the
              // Backpack grid is unequipped into the drop cell. On success it costs a turn.
              if (data.target == this && getName().CompareTo("Backpack") == 0 && Singletons.inventoryWindow.isEquippableMode() && Singletons.inventoryWindow.canBeEquippedInTown(item))
              {
                item.setTempLocation(loc.x, loc.y);
                if (Actions.unequipItem(Singletons.player, item, true, true))
                {
                  Singletons.lootTipWindow.setItem(getItem());
                  updateItemAnims(true);
                  GameLogic.skipTurn();
                  return true;
                }
              }
            }
            else if (data.source is ItemArrayAnim && ((ItemArrayAnim)data.source).getName().CompareTo("LootWindow") == 0)
            {
              if (Singletons.inventoryWindow.getMode() == InventoryMode.Buy)
              {
                return dragAndBuyItem(item, loc);
              }
              else if (Singletons.inventoryWindow.getMode() == InventoryMode.Craft)
              {
                return dragAndCraftItem(item, loc);
              }
              else if (Singletons.inventoryWindow.getMode() == InventoryMode.Fetch)
              {
                return dragAndFetchItem(item, loc);
              }
              else if (Singletons.inventoryWindow.isEquippableMode() || getParent() == Singletons.lootWindow)
              {
                return dragAndLootItem(item, loc);
              }
            }
            else if (data.source is ItemArrayAnim && ((ItemArrayAnim)data.source).getName().CompareTo("Backpack") == 0 && Singletons.inventoryWindow.getMode() == InventoryMode.Stash)
            {
              return dragAndStashItem(item, loc);
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Loots onto the drop cell from the loot window's location, or from the player's own tile when
    /// the loot window gives none. On success both windows are redrawn and a turn passes.
    /// </summary>
    private bool dragAndLootItem(Item item, Location dndLocation)
    {
      Location loc = Singletons.lootWindow.getLootLocation();
      if (loc == null)
      {
        loc = new Location(Singletons.player.getX(), Singletons.player.getY());
      }

      if (Actions.dragAndLootItem(Singletons.player, item, loc, dndLocation.x, dndLocation.y, true))
      {
        Singletons.inventoryWindow.updateItemAnims(false);
        Singletons.lootWindow.updateItemAnims();
        GameLogic.skipTurn();
        return true;
      }

      return false;
    }

    private bool dragAndBuyItem(Item item, Location dndLocation)
    {
      if (item != null && dndLocation != null)
      {
        ItemArray fromArray = Singletons.lootWindow.getItemArray();
        ItemArray toArray = Singletons.player.getItemArray();

        if (fromArray != null && toArray != null)
        {
          int cost = item.getTradeCost();

          // Gold is taken first, and the item moves only if the player could pay the trade cost.
          // If not, a message is printed and both arrays stay as they were.
          if (toArray.removeGoldCoins(cost))
          {
            Statistics.inc(Statistic.GOLD_SPENT, cost);
            SoundDefines.playSound(Sound.UseCoins);

            fromArray.removeItem(item);

            // A bought item is marked non-tradable and identified before it is placed at the drop
            // cell.
            item.setTradable(false);
            Actions.identifyItem(Singletons.player, item);
            toArray.setItem(item, dndLocation.x, dndLocation.y);

            Localization.printYouBuyString(item, cost);
            Singletons.townWindow.updateStatusTexts();
            Singletons.inventoryWindow.updateItemAnims(false);
            Singletons.lootWindow.updateItemAnims();
            return true;
          }
          else
          {
            Localization.printYouCantAffordString(item);
          }
        }
      }

      return false;
    }

    private bool dragAndCraftItem(Item item, Location dndLocation)
    {
      if (item != null && dndLocation != null)
      {
        ItemArray toArray = Singletons.player.getItemArray();
        // The dragged item stays in the loot window; a new item from craftItem goes into the
        // player's array at the drop cell. When craftItem returns null, nothing changes.
        Item craftedItem = Achievements.craftItem(item);

        if (craftedItem != null)
        {
          Singletons.combatLog.println(Localization.getString(StrCat.LootWindow, "You ask the artisans to craft you %s.", item.getPrefixedName(false)), false);
          toArray.setItem(craftedItem, dndLocation.x, dndLocation.y);

          Singletons.townWindow.updateStatusTexts();
          Singletons.townWindow.getTradeWindow().updateStoredItems();
          updateItemAnims(true);
          Singletons.inventoryWindow.updateItemAnims(false);
          return false;
        }
      }

      return false;
    }

    /// <summary>
    /// Moves the item from the loot window's array to the player's at the drop cell, with no cost,
    /// and redraws both windows.
    /// </summary>
    private bool dragAndFetchItem(Item item, Location dndLocation)
    {
      if (item != null && dndLocation != null)
      {
        ItemArray fromArray = Singletons.lootWindow.getItemArray();
        ItemArray toArray = Singletons.player.getItemArray();

        if (fromArray != null && toArray != null)
        {
          fromArray.removeItem(item);
          toArray.setItem(item, dndLocation.x, dndLocation.y);

          Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You fetch %s.", item.getPrefixedName(false)), false);
          Singletons.inventoryWindow.updateItemAnims(false);
          Singletons.lootWindow.updateItemAnims();

          SoundDefines.playLootSound(item);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// The reverse of fetching: moves the item from the player's array into the loot window's
    /// array, then checks collections against the array that received it.
    /// </summary>
    private bool dragAndStashItem(Item item, Location dndLocation)
    {
      if (item != null && dndLocation != null)
      {
        ItemArray fromArray = Singletons.player.getItemArray();
        ItemArray toArray = Singletons.lootWindow.getItemArray();

        if (fromArray != null && toArray != null)
        {
          fromArray.removeItem(item);
          toArray.setItem(item, dndLocation.x, dndLocation.y);

          Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You stash %s.", item.getPrefixedName(false)), false);
          Singletons.inventoryWindow.updateItemAnims(false);
          Singletons.lootWindow.updateItemAnims();

          SoundDefines.playLootSound(item);

          Achievements.checkCollections(toArray);

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Linear scan for the anim that shows the given item; it returns null for a null item or for
    /// an item with no anim shown.
    /// </summary>
    private ItemAnim findItemAnim(Item item)
    {
      if (item != null)
      {
        for (int i = 0; i < itemAnims.Length; i++)
        {
          if (itemAnims[i].getItem() == item)
          {
            return itemAnims[i];
          }
        }
      }

      return null;
    }

    public void handleInputEvent(InputEvent e)
    {
      int x = e.getX() - getX();
      int y = e.getY() - getY();
      // The cursor follows the mouse only inside the grid's inner area, one pixel in from the left
      // and top and two in from the right and bottom, and not while the enchant window is open.
      if (x >= 1 && x < getWidth() - 2 && y >= 1 && y < getHeight() - 2 && !Singletons.enchantWindow.isShown())
      {
        setCursorLocation((x - 1) / TILE_WIDTH, (y - 1) / TILE_HEIGHT);
      }

      if (e.getID() == InputEvent.MOUSE_PRESSED)
      {
        // A left press on a visible item in an equippable mode, or in the loot window, starts a
        // drag. The item is copied onto the shared drag anim at the same screen spot with the grab
        // offset kept, and the grid anim is hidden until a drop or cancel decides what to show.
        if (((Singletons.inventoryWindow.isEquippableMode() || (getParent() == Singletons.lootWindow)) && e.getButton() == InputEvent.LEFT_BUTTON))
        {
          ItemAnim itemAnim = findItemAnim(getItem());
          if (itemAnim != null && itemAnim.isVisible())
          {
            Singletons.dndItem.setItem(itemAnim.getItem());
            Singletons.dndItem.setPosition(itemAnim.getScreenX(), itemAnim.getScreenY());
            Singletons.dndLayer.drag(this, Singletons.dndItem, x - itemAnim.getX(), y - itemAnim.getY());
            itemAnim.setVisible(false);
          }
        }
      }
      else if (e.getID() == InputEvent.MOUSE_RELEASED)
      {
        if (getParent() == Singletons.inventoryWindow)
        {
          if (e.getButton() == InputEvent.LEFT_BUTTON)
          {
            // In Select and BindRing modes, releasing the left button confirms the item under the
            // cursor, just as the Enter key does.
            if (Singletons.inventoryWindow.getMode() == InventoryMode.Select  || Singletons.inventoryWindow.getMode() == InventoryMode.BindRing)
            {
              Singletons.inventoryWindow.handleEnterButton();
            }
          }
          if (e.getButton() == InputEvent.RIGHT_BUTTON && !Singletons.townWindow.isShown() && (int)Singletons.inventoryWindow.getMode() < 5)
          {
            Singletons.inventoryWindow.rightButtonThrow();
          }
        }
      }
    }
  }
}
