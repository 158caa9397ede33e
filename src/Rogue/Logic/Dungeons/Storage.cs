using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using System.Collections.Generic;

namespace Rogue.Logic.Dungeons
{
    // Encapsulates the logic and animations for every type of storage and loot container in the game.
    public class Storage : Tile, Usable, Browsable, Breakable, Crushable
    {
        // The different types of storage.
        public const int STORAGE_TYPES = 7;
        public const int BARREL = 0;
        public const int CASK = 1;
        public const int CRATE = 2;
        public const int CHEST = 3;
        public const int BOOKCASE = 4;
        public const int CUPBOARD = 5;
        public const int TABLE = 6;

        // Lockable and trappable storage can be locked or trapped when use is attempted.
        // Trappable storage will always be locked at the same time.
        private Damage damage;

        // The items which are stored, or an empty list.
        private List<Item> items;

        // Creates a new storage with a random subtype.
        public Storage() : this(RNG.random(STORAGE_TYPES))
        {
        } // public Storage()

        // Creates a new storage.
        // subtype - One of the storage type constants.
        // Contains between 1 and 3 items unless the full parameter is true.
        public Storage(int subtype, bool full = false)
            : base(TileType.Storage)
        {
            // The list exists before setSubType runs, so an empty storage is never null;
            // setSubType is the first step that fixes lock and trap state.
            items = new List<Item>();
            setBurnable(true);
            setSubType(subtype);

            // D3 gives 1 to 3 rolls; createItem can return null, so the stored count may end up
            // lower than the roll.
            int itemCount = full ? 3 : Dice.roll("D3");
            for (int i = 0; i < itemCount; i++)
            {
                Item item = createItem();
                if (item != null)
                    items.Add(item);
            } // for (int i = 0; i < itemCount; i++)
        } // constructor

        // Creates a duplicate.
        // storage - The storage to duplicate.
        public Storage(Storage storage) : base(storage)
        {
            // A duplicate copies the base tile state only; its contents are rolled again instead
            // of copied, so a copy may hold different items from the source.
            items = new List<Item>();
            int itemCount = Dice.roll("D3");
            for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
            {
                Item item = createItem();
                if (item != null)
                    items.Add(item);
            } // for (int itemIndex = 0; itemIndex < itemCount; itemIndex++)
        } // public Storage(Storage storage)

        // Creates a new storage from an XML node.
        public Storage(XMLNode node) : base(TileType.Storage)
        {
            // fromXMLNode runs after the base constructor; a null node leaves items as an empty
            // list instead of null.
            fromXMLNode(node);
        } // public Storage(XMLNode node)

        // Toggles between the types of available storage.
        public override void toggleSubType()
        {
            int subtype = getSubType() + 1;
            // Wraps from the last type back to BARREL, so toggling cycles through all 7 types.
            if (subtype == STORAGE_TYPES)
                subtype = BARREL;
            setSubType(subtype);

            // setSubType may roll a locked or trapped state at random; clearing it here means a
            // toggled storage is always open and untrapped.
            setLocked(false);
            setTrapped(false);
        } // public override void toggleSubType()

        // Returns a duplicate.
        public override Tile duplicate()
        {
            return new Storage(this);
        } // public override Tile duplicate()

        // Returns an image index which depends on the storage type, latest state and number of items remaining.
        public override int getImageIndex()
        {
            int subtype = getSubType();

            // Broken images use even offsets from 49: a broken CRATE (2) gives 53, a broken TABLE
            // (6) gives 61.
            if (isBroken())
                return 49 + subtype * 2;

            switch (subtype)
            {
                case BARREL:
                case CASK:
                case CRATE:
                case BOOKCASE:
                case TABLE:
                    // Open containers show a full image only with exactly 3 items; 4 or more, for
                    // example from added gold, uses the partly-emptied image.
                    if (items.Count == 3)
                        return 48 + subtype * 2;
                    else if (items.Count > 0)
                        return 80 + subtype * 2;
                    else
                        return 81 + subtype * 2;
                case CHEST:
                case CUPBOARD:
                    // Lockable types show the closed image while locked, whatever they hold; once
                    // unlocked they use the same partial and empty images as the other types.
                    if (isLocked())
                        return 48 + subtype * 2;
                    else if (items.Count > 0)
                        return 80 + subtype * 2;
                    else
                        return 81 + subtype * 2;
            } // switch (subtype)
            // Reached only when the subtype is outside 0 to 6.
            return 0;
        } // public override int getImageIndex()

        // Returns a message to be logged when a creature has entered this tile.
        public override string onEntry()
        {
            // Broken storage is only announced to a player who can see; anything else logs nothing
            // on entry.
            if (!Singletons.player.isBlinded() && isBroken())
                return Localization.getString(StrCat.TileLogs, "You see a broken %s here.",
                    new object[] { getLocalizedName().ToLower() });
            else
                return null;
        } // public override string onEntry()

        // Returns a description to be logged when a creature is looking at this tile.
        public override string onLook()
        {
            if (isBroken())
                return Localization.getString(StrCat.TileLogs, "You see a broken %s.",
                    new object[] { getLocalizedName().ToLower() });
            else if (items.Count == 0)
                return Localization.getString(StrCat.TileLogs, "You see an empty %s.",
                    new object[] { getLocalizedName().ToLower() });
            else
                return Localization.getString(StrCat.TileLogs, "You see %s.",
                    new object[] { getPrefixedName(false) });
        } // public override string onLook()

        // Exports this storage to an XML tree.
        public override XMLTree toXMLTree()
        {
            XMLTree tree = base.toXMLTree();

            // Each item is written as a child of the storage root, so fromXMLNode reads it back by
            // node name.
            for (int i = 0; i < items.Count; i++)
            {
                XMLTree itemTree = items[i].toXMLTree();
                XMLNode itemNode = itemTree.getRoot();
                tree.getRoot().addChild(new XMLNode(itemNode));
            } // for (int i = 0; i < items.Count; i++)

            // Damage is written only for trapped storage; the reader recreates it from the
            // "damage" child.
            if (damage != null)
            {
                XMLTree damageTree = damage.toXMLTree();
                XMLNode damageNode = damageTree.getRoot();
                tree.getRoot().addChild(new XMLNode(damageNode));
            } // if (damage != null)

            return tree;
        } // public override XMLTree toXMLTree()

        // Imports this storage from an XML node.
        public override void fromXMLNode(XMLNode node)
        {
            base.fromXMLNode(node);
            // base.fromXMLNode may call setSubType and roll a random lock or trap; items are reset
            // afterwards, and a saved "damage" child replaces any rolled damage.
            items = new List<Item>();

            if (node != null && node.getChild() != null)
            {
                XMLNode current = node.getChild();
                int children = node.countChildren();

                // Children are walked by count through getNext; unknown node names are skipped.
                for (int i = 0; i < children; i++)
                {
                    if (Item.isSubClass(current.getName()))
                        items.Add(Item.createSubClass(current));
                    else if (current.getName().CompareTo("damage") == 0)
                        damage = new Damage(current);

                    current = current.getNext();
                } // for (int i = 0; i < children; i++)
            } // if (node != null && node.getChild() != null)
        } // public override void fromXMLNode(XMLNode node)

        // Returns true if this tile cannot be entered, false otherwise.
        public override bool isImpassable()
        {
            // Intact storage blocks movement; once broken it can be walked over.
            return !isBroken();
        } // public override bool isImpassable()

        // Returns the item list.
        public List<Item> getItems()
        {
            return items;
        } // public List<Item> getItems()

        // Returns the number of items.
        public int getItemCount()
        {
            // Locked, unbroken storage reports 0 so its contents stay hidden; getItems still
            // returns the full list.
            if (isBroken() || !isLocked())
                return items.Count;
            return 0;
        } // public int getItemCount()

        // Maps each storage type to a logical storage with the appropriate image which describes
        // the physical storage as well as sets whether it is possible to lock or trap the storage.
        // Sets the name of the storage dependent on the specified subtype.
        // subtype - One of the storage type constants.
        public override void setSubType(int subtype)
        {
            base.setSubType(subtype);
            // All lock and trap state is cleared first, so only CHEST and CUPBOARD can end up
            // lockable or trapped.
            setLockable(false);
            setLocked(false);
            setTrapable(false);
            setTrapped(false);
            damage = null;

            switch (subtype)
            {
                case BARREL:
                    setName("barrel");
                    break;
                case CASK:
                    setName("cask");
                    break;
                case CRATE:
                    setName("crate");
                    break;
                case CHEST:
                    setLockable(true);
                    setTrapable(true);
                    // Chest: 90% locked; a locked chest is trapped 33% of the time (about 30%
                    // overall), taking D6 damage. A trap is only rolled on a locked chest.
                    if (RNG.random(100) < 90)
                    {
                        setLocked(true);

                        if (RNG.random(100) < 33)
                        {
                            setTrapped(true);
                            damage = new Damage("D6", Damage.PHYSICAL);
                        } // if (RNG.random(100) < 33)
                    } // if (RNG.random(100) < 90)
                    setName("chest");
                    break;
                case BOOKCASE:
                    setName("bookcase");
                    break;
                case CUPBOARD:
                    setLockable(true);
                    setTrapable(true);
                    // Cupboard: 50% locked; a locked cupboard is trapped 10% of the time (5%
                    // overall), taking D3 damage.
                    if (RNG.random(100) < 50)
                    {
                        setLocked(true);
                        if (RNG.random(100) < 10)
                        {
                            setTrapped(true);
                            damage = new Damage("D3", Damage.PHYSICAL);
                        } // if (RNG.random(100) < 10)
                    } // if (RNG.random(100) < 50)
                    setName("cupboard");
                    break;
                case TABLE:
                    setName("table");
                    break;
            } // switch (subtype)
        } // public override void setSubType(int subtype)

        // Adds an item to the storage.
        // item - The item to be added.
        // Returns true if the item was successfully added, false otherwise.
        public bool addItem(Item item)
        {
            // Duplicates are refused, so one item instance cannot be stored twice.
            if (!items.Contains(item))
            {
                items.Add(item);
                return true;
            } // if (!items.Contains(item))
            return false;
        } // public bool addItem(Item item)

        // Removes an item from the storage.
        // item - The item to be removed.
        // Returns true if the item was successfully removed, false otherwise.
        public bool removeItem(Item item)
        {
            if (items.Contains(item))
            {
                items.Remove(item);
                return true;
            } // if (items.Contains(item))
            return false;
        } // public bool removeItem(Item item)

        // Returns an item, with a generated item type weight depending on the storage type.
        private Item createItem()
        {
            // A single 0 to 99 roll drives both the schematic check and the per-type odds.
            int typeWeight = RNG.random(100);

            // Once the achievement is done, a schematic replaces the item on 98 or 99 (2%), or on
            // 95 to 99 (5%) for a chest.
            if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) &&
                (typeWeight >= 98 || (getSubType() == CHEST && typeWeight >= 95)))
            {
                return Item.createItem("Schematic", true);
            }

            switch (getSubType())
            {
                case BARREL:
                case CASK:
                    if (typeWeight < 10)
                        return Item.createRandomItem(ItemType.Food);
                    else
                        return Item.createRandomItem();
                case CRATE:
                    return Item.createRandomItem();
                case CHEST:
                    // Chest odds: 0 to 9 ring (10%), 10 to 14 amulet (5%), otherwise any item.
                    if (typeWeight < 10)
                        return Item.createRandomItem(ItemType.Ring);
                    else if (typeWeight < 15)
                        return Item.createRandomItem(ItemType.Amulet);
                    else
                        return Item.createRandomItem();
                case BOOKCASE:
                    if (typeWeight < 10)
                        return Item.createRandomItem(ItemType.Scroll);
                    else if (typeWeight < 15)
                        return Item.createRandomItem(ItemType.Tome);
                    else
                        return Item.createRandomItem();
                case CUPBOARD:
                    if (typeWeight < 10)
                        return Item.createRandomItem(ItemType.Tool);
                    else
                        return Item.createRandomItem();
                case TABLE:
                    if (typeWeight < 10)
                        return Item.createRandomItem(ItemType.Potion);
                    else
                        return Item.createRandomItem();
            } // switch (getSubType())
            // Reached only for an unknown subtype; the constructors skip the null.
            return null;
        } // private Item createItem()

        // Adds the specified amount of base golds as well as randomized gold coins to the storage.
        public void addGoldCoins(string expr)
        {
            Coin coin = (Coin)Item.createItem("Gold Coin");
            // One stack of RNG.random(50) coins is always added first, so the result can be 0
            // coins; each dice point then adds a full stack of 50. For example, a roll of 3 adds
            // 150 more coins.
            coin.setItemCount(RNG.random(50));
            items.Add(coin);

            int goldCoins = Dice.roll(expr);
            for (int i = 0; i < goldCoins; i++)
            {
                coin = (Coin)Item.createItem("Gold Coin");
                coin.setItemCount(50);
                items.Add(coin);
            } // for (int i = 0; i < goldCoins; i++)
        } // public void addGoldCoins(string expr)

        // Defines the use difficulty of this storage for the specified creature.
        // creature - The creature attempting to use this usable.
        // Returns the use difficulty.
        public int getUseDifficulty(Creature creature)
        {
            // Open storage is easy (2); chests are harder than cupboards once the lock has been
            // found (12 against 10); a broken one or a lock not yet tried gets 16.
            if (!isBroken())
            {
                if (isLocked())
                {
                    if (isTriggerable())
                    {
                        if (getSubType() == CHEST)
                            return 12;
                        else
                            return 10;
                    }
                    else // storage locked but not triggerable
                    {
                        return 16;
                    }
                }
                else // storage isn't locked
                {
                    return 2;
                }
            }
            else // storage is broken
            {
                return 16;
            }
        } // public int getUseDifficulty(Creature creature)

        // Sets the use difficulty of this storage.
        // The same values are always used for a storage.
        // difficulty - The use difficulty.
        public void setUseDifficulty(int difficulty)
        {
        } // public void setUseDifficulty(int difficulty)

        // Returns the use damage of this storage.
        // The same values are always used for a storage.
        // The damage which is done can be null.
        public Damage getUseDamage()
        {
            return damage;
        } // public Damage getUseDamage()

        // Returns a log when use has been performed with a critical success.
        public string onUseCriticalSuccess()
        {
            return onUseSuccess();
        } // public string onUseCriticalSuccess()

        // Returns a log when use has been performed with a success.
        // The tile has either been opened or unlocked.
        public string onUseSuccess()
        {
            // The first success on a lock already tried disarms the trap and unlocks it; later
            // successes just browse the contents.
            if (isTriggerable() && !isTriggered())
            {
                setTrapped(false);
                setTriggered(true);
                SoundDefines.playSound(Sound.PickLockSuccess);
                return Localization.getString(StrCat.TileLogs, Localization.PICK_LOCK_SUCCESS);
            }
            else
            {
                return Localization.getString(StrCat.TileLogs, Localization.BROWSE_THROUGH_CONTENTS,
                    new object[] { getTheName(false) });
            }
        } // public string onUseSuccess()

        // Returns a log when use has been performed with a failure.
        // Failure can be caused if the tile has already been opened or is broken.
        public string onUseFailure()
        {
            if (isBroken())
            {
                return Localization.getString(StrCat.TileLogs, Localization.CANT_USE_BROKEN_TILE,
                    new object[] { getLocalizedName().ToLower() });
            }
            // The first failed try only reveals the lock and makes it triggerable, so the next
            // attempt counts as picking it.
            if (isLocked() && !isTriggerable())
            {
                setTriggerable(true);
                SoundDefines.playSound(Sound.TryOpen);
                return Localization.getString(StrCat.TileLogs, Localization.CANT_OPEN_LOCKED_TILE,
                    new object[] { getTheName(false) });
            }
            else
            {
                SoundDefines.playSound(Sound.PickLockFailure);
                return Localization.getString(StrCat.TileLogs, Localization.PICK_LOCK_FAILURE,
                    new object[] { getTheName(false) });
            }
        } // public string onUseFailure()

        // Returns a log when use has been performed with a critical failure.
        // The tile has been opened and going through the contents resulted in a strong trap being sprung.
        public string onUseCriticalFailure()
        {
            SoundDefines.playSound(Sound.PickLockFailure);
            if (isTrapped())
                return Localization.getString(StrCat.TileLogs, Localization.PICK_LOCK_TRAP_SPRUNG,
                    new object[] { getTheName(false) });
            return Localization.getString(StrCat.TileLogs, Localization.PICK_LOCK_CRIT_FAILURE,
                new object[] { getTheName(false) });
        } // public string onUseCriticalFailure()

        // Returns a log detailing how the creature died when use was unsuccessful.
        public string onUseCauseOfDeath()
        {
            return Localization.getString(StrCat.CauseOfDeath, Localization.COD_PICK_STORAGE,
                new object[] { Localization.getPronounString(Pronoun.He), getLocalizedName() });
        } // public string onUseCauseOfDeath()

        // --------------------------------------------- Breakable -----------------------------------------------------

        // Returns the break difficulty of this storage.
        // The same values are always used for a storage.
        public int getBreakDifficulty()
        {
            // Kicking open storage needs 6; a locked chest needs 12, a locked cupboard 10, and
            // broken storage 16.
            if (!isBroken())
            {
                if (isLocked())
                {
                    if (getSubType() == CHEST)
                        return 12;
                    else
                        return 10;
                }
                else // storage isn't locked
                {
                    return 6;
                }
            }
            else // storage is broken
            {
                return 16;
            }
        } // public int getBreakDifficulty()

        // Sets the break difficulty of this storage.
        // The same values are always used for a storage.
        // difficulty - The break difficulty.
        public void setBreakDifficulty(int difficulty)
        {
        } // public void setBreakDifficulty(int difficulty)

        // Returns the break damage of this storage.
        // The same values are always used for a storage.
        // The damage which is done can be null.
        public Damage getBreakDamage()
        {
            return damage;
        } // public Damage getBreakDamage()

        // Returns a log when break has been performed with a success.
        // The tile has been broken.
        public string onBreakSuccess()
        {
            int subtype = getSubType();
            // Bookcases and tables tumble over; all other types crack open.
            if (subtype == BOOKCASE || subtype == TABLE)
            {
                SoundDefines.playSound(Sound.BreakGlass);
                return Localization.getString(StrCat.TileLogs, Localization.KICK_TUMBLES_TO_GROUND,
                    new object[] { getTheName(false) });
            }
            else
            {
                SoundDefines.playSound(Sound.BreakSolid);
                return Localization.getString(StrCat.TileLogs, Localization.KICK_CRACKS_WIDE_OPEN,
                    new object[] { getTheName(false) });
            }
        } // public string onBreakSuccess()

        // Returns a log when break has been performed with a failure.
        // Failure can be caused if the tile has already been broken.
        public string onBreakFailure()
        {
            return Localization.getString(StrCat.TileLogs, Localization.KICK_DOESNT_BUDGE,
                new object[] { getTheName(false) });
        } // public string onBreakFailure()

        // Returns a log when break has been performed with a critical failure.
        // The tile hasn't been broken and breaking the tile resulted in a strong trap being sprung.
        public string onBreakCriticalFailure()
        {
            if (isTrapped())
                return Localization.getString(StrCat.TileLogs, Localization.KICK_TRAP_SPRUNG,
                    new object[] { getTheName(false) });
            return Localization.getString(StrCat.TileLogs, Localization.KICK_DOESNT_BUDGE,
                new object[] { getTheName(false) });
        } // public string onBreakCriticalFailure()

        // Returns a log detailing how the creature died when break was unsuccessful.
        public string onBreakCauseOfDeath()
        {
            return Localization.getString(StrCat.CauseOfDeath, Localization.COD_BREAK_STORAGE,
                new object[] { Localization.getPronounString(Pronoun.He), getLocalizedName() });
        } // public string onBreakCauseOfDeath()

        // --------------------------------------------- Crushable -----------------------------------------------------

        // Called when this tile has been crushed by a boulder.
        // thePrefix - True if getTheName should be used (rather than getPrefixedName).
        public string onCrush(bool thePrefix)
        {
            // Storage that is already broken is not logged again on crush.
            if (!isBroken()) // don't log if storage is already broken
            {
                // Both branches use getPrefixedName; only the message key depends on thePrefix.
                if (thePrefix)
                    return Localization.getString(StrCat.TileLogs, Localization.THE_BOULDER_DESTROYS_ALL,
                        new object[] { getPrefixedName(false) });
                else
                    return Localization.getString(StrCat.TileLogs, Localization.A_BOULDER_DESTROYS_ALL,
                        new object[] { getPrefixedName(false) });
            }
            else
            {
                return null;
            }
        } // public string onCrush(bool thePrefix)

        // Returns true if this tile should turn into a broken floor tile when crushed, false otherwise.
        public bool breakOnCrush()
        {
            // A crushed storage becomes broken floor and is neither removed nor triggered.
            return true;
        } // public bool breakOnCrush()

        // Returns true if this tile should be removed when crushed, false otherwise.
        public bool removeOnCrush()
        {
            return false;
        } // public bool removeOnCrush()

        // Returns true if this tile should be triggered when crushed, false otherwise.
        public bool triggerOnCrush()
        {
            return false;
        } // public bool triggerOnCrush()

    } // public class Storage : Tile, Usable, Browsable, Breakable, Crushable
} // namespace Rogue.Logic.Dungeons
