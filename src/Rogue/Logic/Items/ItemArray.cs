/*
 * Keeps a rectangular grid inventory of width by height cells, where each item stores its own
 * top-left cell through its temp location and covers a rectangle of its width by height. No cell
 * map is kept: occupancy is worked out by testing every item's rectangle, so lookups by cell,
 * vacancy tests and placement searches all end up scanning the item list. Placement searches go
 * column by column when isVerticalSort() holds and row by row otherwise, and addItem, sortItems
 * and addGoldCoins all rely on that search. The array round-trips through XML, answers many type
 * queries, moves gold between coin stacks and the GOLD_STORED statistic, and can re-pack its items
 * by size.
 */
using System.Collections.Generic;
using UnityEngine;
using Jaldalin.XML;
using Jaldalin;
using Jaldalin.Utils;
using Rogue.Logic.Knowledge;
using Rogue.Logic.Dungeons;

namespace Rogue.Logic.Items
{
	
/**
 * This class holds several items.
 * It automatically arranges new items to make as much free space as possible.
 */
public class ItemArray : Extensible
{
	
    /// <summary>
    /// Grid size in cells; every placement test keeps an item's rectangle inside 0..width-1 and
    /// 0..height-1.
    /// </summary>
    private int width;
    private int height;
    
    /// <summary>
    /// Insertion order of this list is the internal order used by the index accessors, by the
    /// no-sort-order searches and by the XML output.
    /// </summary>
    private List<Item> items;
    /// <summary>
    /// Selected position in items; the setters and both removeItem overloads keep it a valid index,
    /// or 0 when there is none.
    /// </summary>
    private int itemIndex;
    
    /// <summary>
    /// Defaults to a 7x7 grid, the only size for which isVerticalSort() can return true.
    /// </summary>
    public ItemArray(int width = 7, int height = 7)
    {
        this.width = width;
        this.height = height;
        
        this.items = new List<Item>();
    }
    
    /// <summary>
    /// Deep copy: each item is replaced by its duplicate(), so moving or restacking items in the
    /// copy leaves the source untouched; itemIndex starts at 0 here.
    /// </summary>
    public ItemArray(ItemArray itemArray)
    {
        this.width = itemArray.width;
        this.height = itemArray.height;
        
        this.items = new List<Item>();
        for(int i = 0; i < itemArray.items.Count; i++)
        {
            this.items.Add(itemArray.items[i].duplicate());
        }
    }
    
    /// <summary>
    /// Width and height are only set if the node carries those attributes; otherwise they keep the
    /// int default 0.
    /// </summary>
    public ItemArray(XMLNode node)
    {
        this.items = new List<Item>();
        fromXMLNode(node);
    }
    
    public override string ToString()
    {
        // Gives the XML text of toXMLTree(), which makes it handy for logging the full contents.
        return toXMLTree().ToString();
    }
    
    public XMLTree toXMLTree()
    {
        // The root is an empty itemarray element holding the grid size; each item's tree is then
        // appended as a child in list order.
        XMLTree tree = new XMLTree("<itemarray"
                +XMLAttribute.toString("width", width)
                +XMLAttribute.toString("height", height)
                +"/>\n");
    
        for(int i = 0; i < items.Count; i++)
        {
            XMLTree node = items[i].toXMLTree();
            // Items whose toXMLTree() returns null are left out, so they are lost on a save and
            // reload.
            if(node != null)
                tree.getRoot().addChild(new XMLNode(node.getRoot()));
        }
    
        return tree;
    }
    
    /// <summary>
    /// Appends the items parsed from node to the current list without clearing it first, so calling
    /// it on a filled array adds to what is already there.
    /// </summary>
    public void fromXMLNode(XMLNode node)
    {
        if(node == null)
            return;
    
        // A missing attribute keeps the current size instead of failing.
        if(node.getAttribute("width") != null)
            width = node.getIntAttribute("width");
        if(node.getAttribute("height") != null)
            height = node.getIntAttribute("height");
    
        XMLNode child = node.getChild();
        int children = node.countChildren();
        // Walks the sibling chain countChildren() times; a child that createSubClass cannot turn
        // into an item is skipped, but the walk still moves on to the next sibling.
        for(int i = 0; i < children; i++)
        {
            Item item = Item.createSubClass(child, false);
            if(item != null)
                items.Add(item);
        
            child = child.getNext();
        }
    }
    
    /// <summary>
    /// Column-major ordering applies only when the key setting asks for it and the grid is exactly
    /// 7x7; any other size is always filled row by row.
    /// </summary>
    private bool isVerticalSort()
    {
        return KeyConfig.isVerticalSort()
            && width == 7 && height == 7;
    }
    
    public int getWidth()
    {
        return width;
    }
    
    public int getHeight()
    {
        return height;
    }
    
    /// <summary>
    /// Adds up the area of each item, for example a 2x3 item and two 1x1 items use 8 cells out of
    /// 49 in a 7x7 grid.
    /// </summary>
    public int getUsedSpace()
    {
        int space = 0;
        for(int i = 0; i < items.Count; i++)
            space += items[i].getWidth()*items[i].getHeight();
        return space;
    }
    
    public int getMaxSpace()
    {
        return width*height;
    }
    
    public int getItemCount()
    {
        return items.Count;
    }
    
    public Item getItem(int index)
    {
        // Out-of-range indices, negative ones included, give null instead of throwing.
        return ((index >= 0) && (index < items.Count))? items[index]: null;
    }
    
    /// <summary>
    /// Returns the first item in list order whose rectangle covers the cell; a 2x3 item at (1,0)
    /// covers x 1..2 and y 0..2, so (2,2) finds it but (3,2) does not.
    /// </summary>
    public Item getItem(int x, int y)
    {
        for(int i = 0; i < items.Count; i++)
        {
            Item item = items[i];
            if((x >= item.getTempX()) && (x < item.getTempX() + item.getWidth())
            && (y >= item.getTempY()) && (y < item.getTempY() + item.getHeight()))
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// Same rectangle test as getItem(x, y), but it returns the list index, or -1 for an empty
    /// cell.
    /// </summary>
    public int getItemIndex(int x, int y)
    {
        for(int i = 0; i < items.Count; i++)
        {
            Item item = items[i];
            if((x >= item.getTempX()) && (x < item.getTempX() + item.getWidth())
            && (y >= item.getTempY()) && (y < item.getTempY() + item.getHeight()))
                return i;
        }
        return -1;
    }
    
    public int getItemIndex()
    {
        return itemIndex;
    }
    
    /// <summary>
    /// Finds the first item whose name contains name as a substring. With useSortOrder the grid is
    /// read in the inventory window's order, so an item is met at the first of its cells in that
    /// scan; otherwise list order is used.
    /// </summary>
    public Item getFirstItem(string name, bool useSortOrder=false)
    {
        if(name == null)
            return null;
    
        if(useSortOrder)// use item order from inventory window
        {
            // inventory window content order
            if(KeyConfig.isVerticalSort())
            {
                for(int x = 0; x < width; x++)
                {
                    for(int y = 0; y < height; y++)
                    {
                        Item item = getItem(x, y);
                        if((item != null) && (item.getName().IndexOf(name) >= 0))
                            return item;
                    }
                }
            }
            else
            {
                for(int y = 0; y < height; y++)
                {
                    for(int x = 0; x < width; x++)
                    {
                        Item item = getItem(x, y);
                        if((item != null) && (item.getName().IndexOf(name) >= 0))
                            return item;
                    }
                }
            }
        }
        else // no item order from inventory window
        {
            // internal item order
            int count = items.Count;
            for(int i = 0; i < count; i++)
            {
                Item item = items[i];
                if(item.getName().IndexOf(name) >= 0)
                    return item;
            }
        }
    
        return null;
    }
    
    public Item getFirstItemByType(ItemType type)
    {
        for(int i = 0; i < items.Count; i++)
        {
            Item item = items[i];
            if(item.getType() == type)
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// Returns the first top-left cell where a width by height rectangle fits, scanning columns
    /// first or rows first as isVerticalSort() says. Sizes below 1 give null.
    /// </summary>
    public Location getVacantLocation(int width, int height)
    {
        if((width < 1) || (height < 1))
            return null;
    
        if(this.isVerticalSort())
        {
            // The upper bounds keep the rectangle inside the grid; in a 7x7 grid a 2x3 item tries
            // x 0..5 and y 0..4.
            for(int x = 0; x <= this.width-width; x++)
            {
                for(int y = 0; y <= this.height-height; y++)
                {
                    if(this.isVacantLocation(x, y, width, height))
                        return new Location(x, y);
                }
            }
        }
        else
        {
            for(int y = 0; y <= this.height-height; y++)
            {
                for(int x = 0; x <= this.width-width; x++)
                {
                    if(this.isVacantLocation(x, y, width, height))
                        return new Location(x, y);
                }
            }
        }
    
        return null;
    }
    
    public Location getVacantLocation(Item item)
    {
        return (item != null)? getVacantLocation(item.getWidth(), item.getHeight()) : null;
    }
    
    /// <summary>
    /// Same search as getVacantLocation, but each column or row is tried from the lowest row that
    /// still fits, moving upward, so items settle at the bottom of the grid.
    /// </summary>
    public Location getVacantBottomLocation(Item item)
    {
        if(item == null)
            return null;
        
        int itemWidth = item.getWidth();
        int itemHeight = item.getHeight();
    
        if(this.isVerticalSort())
        {
            for(int x = 0; x <= width-itemWidth; x++)
            {
                // For a 1x1 item in a 7-high grid, y runs 6, 5, ... 0 within each column.
                for(int y = height-itemHeight; y >= 0; y--)
                {
                    if(isVacantLocation(x, y, itemWidth, itemHeight))
                        return new Location(x, y);
                }
            }
        }
        else
        {
            for(int y = height-itemHeight; y >= 0; y--)
            {
                for(int x = 0; x <= width-itemWidth; x++)
                {
                    if(isVacantLocation(x, y, itemWidth, itemHeight))
                        return new Location(x, y);
                }
            }
        }
    
        return null;
    }
    
    /// <summary>
    /// Rejects any rectangle that leaves the grid, then tests every covered cell with getItem. The
    /// cost therefore grows with the area times the item count.
    /// </summary>
    public bool isVacantLocation(int x, int y, int width, int height)
    {
        // Bounds are exclusive on the far side: x + width may equal this.width, so a 2-wide item
        // may start at x = 5 in a 7-wide grid.
        if((x < 0) || (y < 0)
        || (x + width > this.width) || (y + height > this.height))
            return false;
    
        for(int rectY = y; rectY < y + height; rectY++)
        {
            for(int rectX = x; rectX < x + width; rectX++)
            {
                // An item that is already in the array blocks its own cells here, so checking a
                // new spot for it fails wherever the spot overlaps its current position.
                if(getItem(rectX, rectY) != null)
                    return false;
            }
        }
    
        return true;
    }
    
    /// <summary>
    /// Finds a spot for item while treating the cells of itemToIgnore as free, so a spot may
    /// overlap the ignored item. The scan order matches getVacantLocation, and a null itemToIgnore
    /// falls back to it.
    /// </summary>
    public Location getVacantLocationIgnoringItem(Item item, Item itemToIgnore)
    {
        if(item == null)
            return null;
    
        if(itemToIgnore == null)
            return getVacantLocation(item);
    
        int itemWidth = item.getWidth();
        int itemHeight = item.getHeight();
        
        if(this.isVerticalSort())
        {
            for(int x = 0; x <= width-itemWidth; x++)
            {
                for(int y = 0; y <= height-itemHeight; y++)
                {
                    if(isVacantLocationIgnoringItem(x, y, itemWidth, itemHeight, itemToIgnore))
                        return new Location(x, y);
                }
            }
        }
        else
        {
            for(int y = 0; y <= height-itemHeight; y++)
            {
                for(int x = 0; x <= width-itemWidth; x++)
                {
                    if(isVacantLocationIgnoringItem(x, y, itemWidth, itemHeight, itemToIgnore))
                        return new Location(x, y);
                }
            }
        }
    
        return null;
    }
    
    /// <summary>
    /// Same bounds and cell tests as isVacantLocation, except that cells held by itemToIgnore,
    /// matched by reference, count as empty.
    /// </summary>
    public bool isVacantLocationIgnoringItem(int x, int y, int width, int height, Item itemToIgnore)
    {
        if((x < 0) || (y < 0)
        || (x + width > this.width) || (y + height > this.height))
            return false;
    
        for(int rectY = y; rectY < y + height; rectY++)
        {
            for(int rectX = x; rectX < x + width; rectX++)
            {
                Item item = getItem(rectX, rectY);
                if((item != null) && !ReferenceEquals(item, itemToIgnore))
                    return false;
            }
        }
    
        return true;
    }
    
    /// <summary>
    /// Sums the counts of gold coin stacks held in this array only; gold kept in the GOLD_STORED
    /// statistic is not included.
    /// </summary>
    public int getCombinedGoldCoins()
    {
        int combinedGoldCoins = 0;
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Coin && ((Coin)item).isGoldCoin())
                combinedGoldCoins += ((Coin)item).getItemCount();
        }
        return combinedGoldCoins;
    }
    
    /// <summary>
    /// Matches by reference, so an equal but distinct item returns false.
    /// </summary>
    public bool contains(Item item)
    {
        if(item != null)
        {
            int count = items.Count;
            for(int i = 0; i < count; i++)
            {
                if(ReferenceEquals(items[i], item))
                    return true;
            }
        }
    
        return false;
    }
    
    /// <summary>
    /// Substring match on names; a null name gives false.
    /// </summary>
    public bool contains(string name)
    {
        if(name != null)
        {
            int count = items.Count;
            for(int i = 0; i < count; i++)
            {
                if(items[i].getName().IndexOf(name) >= 0)
                    return true;
            }
        }
    
        return false;
    }
    
    public bool containsMeleeWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee())
                return true;
        }
    
        return false;
    }
    
    public bool containsSmallMeleeWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isSmall())
                return true;
        }
    
        return false;
    }
    
    public bool containsMediumMeleeWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isMedium())
                return true;
        }
    
        return false;
    }
    
    public bool containsLargeMeleeWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isLarge())
                return true;
        }
    
        return false;
    }
    
    /// <summary>
    /// A ranged weapon counts only when ammunition of its kind is also in the array, arrows for
    /// bows and bolts for bolt users. A launcher held without ammunition gives false.
    /// </summary>
    public bool containsRangedWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isRanged())
            {
                if(((((Weapon)item).usesArrows() && containsArrows())
                || (((Weapon)item).usesBolts() && containsBolts())))
                    return true;
            }
        }
        return false;
    }
    
    public bool containsThrownWeapons()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isThrown())
                return true;
        }
    
        return false;
    }
    
    public bool containsArmours()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Armour) && ((Armour)item).isArmour())
                return true;
        }
    
        return false;
    }
    
    public bool containsHelmets()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Armour) && ((Armour)item).isHelmet())
                return true;
        }
    
        return false;
    }
    
    public bool containsSpaulders()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isSpaulders())
                return true;
        }
    
        return false;
    }
    
    public bool containsVambraces()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isVambraces())
                return true;
        }
    
        return false;
    }
    
    public bool containsGloves()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isGloves())
                return true;
        }
    
        return false;
    }
    
    public bool containsBoots()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isBoots())
                return true;
        }
    
        return false;
    }
    
    public bool containsShields()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Shield)
                return true;
        }
        return false;
    }
    
    public bool containsArrows()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Arrow) && ((Arrow)item).isArrow())
                return true;
        }
    
        return false;
    }
    
    public bool containsBolts()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Arrow) && ((Arrow)item).isBolt())
                return true;
        }
    
        return false;
    }
    
    public bool containsAmulets()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Amulet)
                return true;
        }
        return false;
    }
    
    public bool containsRings()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Ring)
                return true;
        }
        return false;
    }
    
    public bool containsScrolls()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Scroll)
                return true;
        }
        return false;
    }
    
    public bool containsPotions()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Potion)
                return true;
        }
        return false;
    }
    
    public bool containsWands()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            if(items[i] is Wand)
                return true;
        }
        return false;
    }
    
    /// <summary>
    /// A tome matches when it belongs to the requested school. A school value outside the six cases
    /// leaves matches true, so any tome is accepted.
    /// </summary>
    public bool containsTomes(SpellSchool school)
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Tome)
            {
                bool matches = true;
                switch(school)
                {
                    case SpellSchool.Celestial:
                        matches = ((Tome)item).isCelestial(); break;
                    case SpellSchool.Draconic:
                        matches = ((Tome)item).isDraconic(); break;
                    case SpellSchool.Infernal:
                        matches = ((Tome)item).isInfernal(); break;
                    case SpellSchool.Arcane:
                        matches = ((Tome)item).isArcane(); break;
                    case SpellSchool.Bestial:
                        matches = ((Tome)item).isBestial(); break;
                    case SpellSchool.Abyssal:
                        matches = ((Tome)item).isAbyssal(); break;
                }
                if(matches)
                    return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Counts food whose hunger regen value is not empty according to its isNull(); the thirst
    /// version below is the same test on getThirstRegen().
    /// </summary>
    public bool containsHungerRegenFood()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getHungerRegen().isNull())
                    return true;
            }
        }
        return false;
    }
    
    public bool containsThirstRegenFood()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getThirstRegen().isNull())
                    return true;
            }
        }
        return false;
    }
    
    public Item getFirstMeleeWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee())
                return item;
        }
        return null;
    }
    
    public Item getFirstSmallMeleeWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isSmall())
                return item;
        }
        return null;
    }
    
    public Item getFirstMediumMeleeWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isMedium())
                return item;
        }
        return null;
    }
    
    public Item getFirstLargeMeleeWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isMelee() && ((Weapon)item).isLarge())
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// Uses the same ammunition rule as containsRangedWeapons and returns the first launcher in
    /// list order that has matching ammunition present.
    /// </summary>
    public Item getFirstRangedWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isRanged())
            {
                if(((((Weapon)item).usesArrows() && containsArrows())
                || (((Weapon)item).usesBolts() && containsBolts())))
                    return item;
            }
        }
        return null;
    }
    
    public Item getFirstThrownWeapon()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isThrown())
                return item;
        }
        return null;
    }
    
    public Item getFirstArmour()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Armour) && ((Armour)item).isArmour())
                return item;
        }
        return null;
    }
    
    public Item getFirstHelmet()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Armour) && ((Armour)item).isHelmet())
                return item;
        }
        return null;
    }
    
    public Item getFirstSpaulders()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isSpaulders())
                return item;
        }
        return null;
    }
    
    public Item getFirstVambraces()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isVambraces())
                return item;
        }
        return null;
    }
    
    public Item getFirstBoots()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isBoots())
                return item;
        }
        return null;
    }
    
    public Item getFirstGloves()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Addon) && ((Addon)item).isGloves())
                return item;
        }
        return null;
    }
    
    public Item getFirstShield()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Shield)
                return item;
        }
        return null;
    }
    
    public Item getFirstArrows()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Arrow) && ((Arrow)item).isArrow())
                return item;
        }
        return null;
    }
    
    public Item getFirstBolts()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Arrow) && ((Arrow)item).isBolt())
                return item;
        }
        return null;
    }
    
    /// <summary>
    /// With ignoreCursed false any amulet is returned. With true, amulets whose getEffect() shares
    /// any bit with the fixed mask are skipped.
    /// </summary>
    public Item getFirstAmulet(bool ignoreCursed)
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Amulet)
            {
                if(!ignoreCursed || (((Amulet)item).getEffect() & 134758466L) == 0L)
                    return item;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Same filter as getFirstAmulet, but with its own mask for ring effects.
    /// </summary>
    public Item getFirstRing(bool ignoreCursed)
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Ring)
            {
                if(!ignoreCursed || (((Ring)item).getEffect() & 6301696L) == 0L)
                    return item;
            }
        }
        return null;
    }
    
    public Item getFirstHungerRegenFood()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getHungerRegen().isNull())
                    return item;
            }
        }
        return null;
    }
    
    public Item getFirstThirstRegenFood()
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getThirstRegen().isNull())
                    return item;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Looks only at charms whose name matches the fixed string exactly. depleted true asks for one
    /// whose sub data is 0, false asks for one whose sub data is above 0, and a negative sub data
    /// matches neither.
    /// </summary>
    public Item getMeisterCard(bool depleted)
    {
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Charm) && (item.getName().CompareTo("Black Meistercard") == 0))
            {
                if(depleted && item.getSubData() == 0
                || !depleted && item.getSubData() > 0)
                    return item;
            }
        }
        return null;
    }
    
    /// <summary>
    /// Returns null for an empty array; otherwise the index comes from RNG.random over the item
    /// count.
    /// </summary>
    public Item getRandomItem()
    {
        if(items.Count > 0)
            return items[RNG.random(items.Count)];
        else
            return null;
    }
    
    /// <summary>
    /// Gathers every item whose name contains name, then picks one of them with RNG.random; null or
    /// no match gives null.
    /// </summary>
    public Item getRandomItem(string name)
    {
        if(name != null)
        {
            List<Item> foundItems = new List<Item>();
            int count = items.Count;
            for(int i = 0; i < count; i++)
            {
                Item item = items[i];
                if(item.getName().IndexOf(name) >= 0)
                    foundItems.Add(item);
            }

            if(foundItems.Count > 0)
            {
                int index = RNG.random(foundItems.Count);
                return foundItems[index];
            }
        }
    
        return null;
    }
    
    public Item getRandomThrownWeapon()
    {
        List<Item> foundItems = new List<Item>();
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if((item is Weapon) && ((Weapon)item).isThrown())
                foundItems.Add(item);
        }
    
        if(foundItems.Count > 0)
        {
            int index = RNG.random(foundItems.Count);
            return foundItems[index];
        }

        return null;
    }
    
    public Item getRandomHungerRegenFood()
    {
        List<Item> foundItems = new List<Item>();
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getHungerRegen().isNull())
                    foundItems.Add(item);
            }
        }

        if(foundItems.Count > 0)
        {
            int index = RNG.random(foundItems.Count);
            return foundItems[index];
        }

        return null;
    }
    
    public Item getRandomThirstRegenFood()
    {
        List<Item> foundItems = new List<Item>();
        int count = items.Count;
        for(int i = 0; i < count; i++)
        {
            Item item = items[i];
            if(item is Food)
            {
                if(!((Food)item).getThirstRegen().isNull())
                    foundItems.Add(item);
            }
        }

        if(foundItems.Count > 0)
        {
            int index = RNG.random(foundItems.Count);
            return foundItems[index];
        }

        return null;
    }
    
    /// <summary>
    /// Counts distinct names among items of the given type, not the items themselves. Three items
    /// named A, A and B give 2. A property of 0 turns off the getProperty filter.
    /// </summary>
    public int countTypesOf(ItemType itemType, long property=0L)
    {
        List<string> names = new List<string>();
        for(int i = 0; i < items.Count; i++)
        {
            if(items[i].getType() == itemType)
            {
                if(property == 0L || items[i].getProperty(property))
                {
                    string name = items[i].getName();
                    if(!names.Contains(name))
                        names.Add(name);
                }
            }
        }
        return names.Count;
    }
    
    /// <summary>
    /// Out-of-range values reset the selection to 0 instead of being kept or clamped to the end.
    /// </summary>
    public void setItemIndex(int itemIndex)
    {
        if((itemIndex >= 0) && (itemIndex < items.Count))
            this.itemIndex = itemIndex;
        else
            this.itemIndex = 0;
    }
    
    /// <summary>
    /// Selects the index that holds this exact instance; a null or absent item leaves itemIndex
    /// unchanged.
    /// </summary>
    public void setItemIndex(Item item)
    {
        if(item != null)
        {
            for(int i = 0; i < items.Count; i++)
            {
                if(ReferenceEquals(items[i], item))
                {
                    itemIndex = i;
                    return;
                }
            }
        }
    }
    
    public void setAllItemsStatic()
    {
        for(int i = 0; i < items.Count; i++)
            items[i].setStatic(true);
    }
    
    /// <summary>
    /// Adds with relocation, so the item's stored position is ignored and the first vacant spot is
    /// used.
    /// </summary>
    public bool addItem(Item item)
    {
        return addItem(item, true);
    }
    
    /// <summary>
    /// Refuses null items and items the list already contains. With relocate false the item has to
    /// fit at its own stored temp position; with true it goes to the first vacant spot in scan
    /// order, and the call fails when none is left.
    /// </summary>
    public bool addItem(Item item, bool relocate)
    {
        if(item != null && !items.Contains(item))
        {
            if(!relocate)
            {
                if(isVacantLocation(item.getTempX(), item.getTempY(), item.getWidth(), item.getHeight()))
                {
                    // Sets the position to the value it already has; the temp location ends up the
                    // same either way.
                    item.setTempLocation(item.getTempX(), item.getTempY());
                    items.Add(item);
                    return true;
                }
                else
                    return false;
            }
            else
            {
                Location loc = getVacantLocation(item);
                if(loc != null)
                {
                    item.setTempLocation(loc.x, loc.y);
                    items.Add(item);
                    return true;
                }
            }
        }
    
        return false;
    }
    
    /// <summary>
    /// Places item with its top-left at (x, y) and adds it if it is not in the list yet. It returns
    /// null on success or for a null item, and returns the item itself when it does not fit, so the
    /// caller keeps hold of what could not be placed.
    /// </summary>
    public Item setItem(Item item, int x, int y)
    {
        if(item != null)
        {
            if(isVacantLocation(x, y, item.getWidth(), item.getHeight()))
            {
                item.setTempLocation(x, y);
                if(!items.Contains(item))
                    items.Add(item);
                return null;
            }
            else
                return item;
        }
    
        return null;
    }
    
    /// <summary>
    /// Removes by index and hands back the removed item. If the selection now points past the end
    /// it moves to the new last item, or to 0 when the list is empty.
    /// </summary>
    public Item removeItem(int index)
    {
        if((index >= 0) && (index < items.Count))
        {
            Item item = items[index];
            items.RemoveAt(index);
    
            // Only an itemIndex that has fallen off the end is adjusted; a selection after the
            // removed slot still points at the same position, which now holds the next item.
            if(itemIndex >= items.Count)
            {
                if(items.Count > 0)
                    itemIndex = items.Count-1;
                else
                    itemIndex = 0;
            }
    
            return item;
        }
    
        return null;
    }
    
    /// <summary>
    /// Same selection clamp as removeItem(int); returns false when the list does not contain the
    /// item.
    /// </summary>
    public bool removeItem(Item item)
    {
        if(items.Remove(item))
        {
            if(itemIndex >= items.Count)
            {
                if(items.Count > 0)
                    itemIndex = items.Count-1;
                else
                    itemIndex = 0;
            }
            return true;
        }
        else
            return false;
    }
    
    public void removeAllItems()
    {
        items.Clear();
    }
    
    /// <summary>
    /// Splits coins into full stacks of 50 plus one remainder stack, and checks free cells first,
    /// counting one cell per stack. For example 120 gives 2 full stacks and 20 left over and needs
    /// 3 free cells; 100 gives 2 stacks with nothing left over and needs 2. Zero or negative
    /// amounts add nothing and give false.
    /// </summary>
    public bool addGoldCoins(int coins)
    {
        if(coins > 0)
        {
            int goldPos = coins / 50;
            int goldMod = coins % 50;
            // Free space is measured in cells as total area minus the summed item areas, not as a
            // check that a spot for a new coin stack actually exists.
            int spaceInInventory = getMaxSpace() - getUsedSpace();
            
            if(goldMod != 0)
            {
                if(spaceInInventory >= goldPos + 1)
                {
                    Item item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(goldMod);
                    // The remainder first tries to merge into existing gold stacks. Whatever
                    // stackItem leaves over, with its count already reduced, is then placed as a
                    // new item.
                    if(!stackItem(item))
                        addItem(item);
                    
                    // Full 50-coin stacks are always added as separate items and are never
                    // stacked.
                    for(int j = 0; j < goldPos; j++)
                    {
                        item = Item.createItem("Gold Coin");
                        ((Coin)item).setItemCount(50);
                        addItem(item);
                    }
                    return true;
                }
            }
            else
            {
                if(spaceInInventory >= goldPos)
                {
                    for(int j = 0; j < goldPos; j++)
                    {
                        Item item = Item.createItem("Gold Coin");
                        ((Coin)item).setItemCount(50);
                        addItem(item);
                    }
                    return true;
                }
            }
        }
    
        return false;
    }
    
    /// <summary>
    /// Takes gold from the GOLD_STORED statistic first and only then from coin stacks in the array.
    /// For example, with 30 stored and 50 asked, the stored amount is set to 0 and the other 20 is
    /// taken from the array through a recursive call; if that fails the 30 is put back and false is
    /// returned.
    /// </summary>
    public bool removeGoldCoins(int coins)
    {
        if(Statistics.get(Statistic.GOLD_STORED) > 0)
        {
            int goldStored = Statistics.get(Statistic.GOLD_STORED);
            if(coins > goldStored)
            {
                Statistics.set(Statistic.GOLD_STORED, 0);
                // The recursion skips the statistic block because it was just set to 0, so it
                // works on the array alone.
                if(removeGoldCoins(coins-goldStored))
                    return true;
                else
                {
                    Statistics.set(Statistic.GOLD_STORED, goldStored);
                    return false;
                }
            }
            else
            {
                Statistics.set(Statistic.GOLD_STORED, goldStored-coins);
                return true;
            }
        }
    
        // Nothing is removed unless the array holds enough gold in total, so the loop below never
        // runs short.
        if(this.getCombinedGoldCoins() >= coins)
        {
            // Walks backward so that removing a stack does not shift the indices still to be
            // visited. A stack larger than the remaining amount is reduced and ends the loop;
            // smaller or equal stacks are removed whole and subtracted.
            for(int i = items.Count-1; i >= 0; i--)
            {
                Coin coin = items[i] as Coin;
                if(coin != null && coin.isGoldCoin())
                {
                    if(coin.isGoldCoin() && (coin.getItemCount() > coins))
                    {
                        coin.setItemCount(coin.getItemCount() - coins);
                        break;
                    }
                    else
                    {
                        coins -= coin.getItemCount();
                        items.Remove(coin);
                    }
                }
            }

            return true;
        }
        else
            return false;
    }
    
    public bool sortItems()
    {
        return sortItems(null);
    }
    
    /// <summary>
    /// Empties the array and places its items again largest first to pack them. It returns false if
    /// any item found no spot; such items are added to lostItems when given and are otherwise no
    /// longer in the array.
    /// </summary>
    public bool sortItems(List<Item> lostItems)
    {
        bool success = true;
        List<Item> itemsStorage = new List<Item>();
    
        int count = items.Count;
        int widthables = 0;
        int widthables2 = 0;
    
        // move content of all items to internal storage
        bool onlySingleThickItems = true;
            // If every item is one cell tall, the method returns true at once and nothing is moved
            // or repacked.
            for(int i = 0; i < count; i++)
            {
                if(items[i].getHeight() > 1)
                {
                    onlySingleThickItems = false;
                    break;
                }
            }
        if(onlySingleThickItems == true)
        {
            return true;
        }
        // Always takes index 0 so the whole list is moved into storage in its original order.
        for(int i = 0; i < count; i++)
        {
            Item item = items[0];
            items.RemoveAt(0);

            // widthables ends up as the total width of the two-wide items, for example 4 for two
            // such items.
            if(item.getWidth() == 2)
                widthables += item.getWidth();
            else if((item.getHeight() == 1) && (item.getWidth() == 2))
                widthables2 += 2;

            itemsStorage.Add(item);
        }
    
        // Group order depends on the scan direction: column-first grids place the two-wide groups
        // before the one-wide ones, while row-first grids go by height first. 2x3 items always go
        // first and 1x1 items last.
        if(this.isVerticalSort())
        {
            if(!addItemsWithSize(itemsStorage, 2, 3, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 2, 2, false, lostItems))
                success = false;
            // Two-wide one-high items are placed from the bottom up only when two-wide items were
            // present and the grid is 3 high; otherwise the normal top-first search is used.
            if(!addItemsWithSize(itemsStorage, 2, 1, (widthables > 0) && (this.height == 3), lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 1, 3, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 1, 2, false, lostItems))
                success = false;
            else
                widthables -= widthables2;
            if(!addItemsWithSize(itemsStorage, 1, 1, (widthables > 0) && (this.height == 3), lostItems))
                success = false;
        }
        else
        {
            if(!addItemsWithSize(itemsStorage, 2, 3, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 1, 3, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 2, 2, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 1, 2, false, lostItems))
                success = false;
            if(!addItemsWithSize(itemsStorage, 2, 1, (widthables > 0) && (this.height == 3), lostItems))
                success = false;
            else
                widthables -= widthables2;
            if(!addItemsWithSize(itemsStorage, 1, 1, (widthables > 0) && (this.height == 3), lostItems))
                success = false;
        }
    
        return success;
    }
    
    /// <summary>
    /// Moves every item of exactly width by height out of the storage list and into the grid, using
    /// the bottom-first or top-first search. The parameters hide the fields of the same names, so
    /// this.width and this.height here are still the grid size.
    /// </summary>
    private bool addItemsWithSize(List<Item> items, int width, int height, bool bottom, List<Item> lostItems)
    {
        bool success = true;
        int itemsRemoved = 0;
        
        int count = items.Count;
        // Removing an item shifts the later ones down, so i-- tries the same index again and
        // count-itemsRemoved follows the shrinking list. With [A 2x3, B 1x1, C 2x3] and size 2x3,
        // A and C are taken and B stays.
        for(int i = 0; i < count-itemsRemoved; i++)
        {
            Item item = items[i];
            if(item.getWidth() == width && item.getHeight() == height)
            {
                items.Remove(item);
                
                Location loc = null;
                if(bottom)
                    loc = getVacantBottomLocation(item);
                else
                    loc = getVacantLocation(item);
                // setItem cannot fail here because loc has just been found vacant for this item's
                // size.
                if(loc != null)
                    setItem(item, loc.x, loc.y);
                else
                {
                    if(lostItems != null)
                        lostItems.Add(item);
                    success = false;
                }
                
                itemsRemoved++;
                i--;
            }
        }
        
        return success;
    }
    
    /// <summary>
    /// Pours a stackable item into existing stacks with the same stack ID, in list order. If
    /// everything fits in one stack the incoming count becomes 0 and true is returned. Otherwise
    /// each matching stack is filled to its size and the incoming count is reduced; for example, 30
    /// added to 40 of 50 leaves 50 and 20, and the search goes on.
    /// </summary>
    public bool stackItem(Item item)
    {
        if(item is Stackable)
        {
            string stackID = item.getStackID();
            Stackable stackable = (Stackable)item;
            
            for(int i = 0; i < items.Count; i++)
            {
                Item existing = items[i];
                if((existing is Stackable) && (stackID.CompareTo(existing.getStackID()) == 0))
                {
                    Stackable existingStack = (Stackable)existing;
                    if((stackable.getItemCount() + existingStack.getItemCount()) <= existingStack.getStackSize())
                    {
                        existingStack.setItemCount(existingStack.getItemCount() + stackable.getItemCount());
                        stackable.setItemCount(0);
                
                        return true;
                    }
                    else
                    {
                        int spaceLeft = existingStack.getStackSize() - existingStack.getItemCount();
                        
                        // The incoming item keeps the rest, so a false return can still mean part
                        // of it was merged; callers should place the item with its reduced count
                        // rather than the original amount.
                        stackable.setItemCount(stackable.getItemCount()-spaceLeft);
                        existingStack.setItemCount(existingStack.getStackSize());
                    }
                }
            }
        }
        
        return false;
    }
    
}
}
