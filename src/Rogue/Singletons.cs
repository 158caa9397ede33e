/*
 * Keeps the game's shared state in static fields: the current area, king and player, the UI
 * windows and animations, one shuffled index mask per unidentified item category, the traveler,
 * eight shop stocks and five stash boxes. The masks, traveler, stocks and boxes are saved with
 * toXMLTree and restored with fromXMLNode; the other fields are set from outside. initialize, or
 * fromXMLNode which calls it, must run before any getMasked*Index call, and the stocks and boxes
 * must exist before their getters are used. setArea moves the player and friends between areas,
 * and resetDungeon and startQuest both build a new area and pass it through setArea. The rest
 * handles file I/O: XML stamped with a SecureHash checksum, and mod files under "mods/" that take
 * the place of the built-in Unity Resources under "rogue/".
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Jaldalin.Gfx.Anims;
using Jaldalin.Gfx.Anims.DnD;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Gfx.Anims;
using Rogue.Gfx.Screens;
using Rogue.Gfx.Windows;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue
{
    public static class Singletons {
        public static bool THE_HOARD = false;

        public static Main.Rogue client;

        public static Area area;
        public static King king;
        public static Player player;

        /// <summary>
        /// Each mask is a permutation of 0..n-1 made by createKnowledgeMask for one category.
        /// getMasked*Index maps an entry index to its position in the mask, so each unidentified
        /// entry gets a random but fixed slot for one game. The masks are saved as comma-separated
        /// attributes.
        /// </summary>
        private static int[] amuletMask;
        private static int[] ringMask;
        private static int[] wandMask;
        private static int[] scrollMask;
        private static int[] potionMask;
        private static int[] spellMask;

        /// <summary>
        /// Starts at Traveler.Entries on every initialize. It stays there until a save or
        /// setTraveler changes it, and it is saved as its integer value.
        /// </summary>
        private static Traveler traveler;

        /// <summary>
        /// merchandise holds eight shop stocks, indexed by (int)Merchant. stashBoxes holds five
        /// boxes, indexed by (int)StashBox. Both are null after initialize until createMerchandise
        /// or createStashBoxes runs, or until fromXMLNode loads them.
        /// </summary>
        private static ItemArray[] merchandise;
        private static ItemArray[] stashBoxes;

        public static GameScreen gameScreen;

        public static TownWindow townWindow;

        public static AreaAnim areaAnim;
        public static CursorAnim cursorAnim;
        public static CombatLogAnim combatLog;
        public static ConsoleAnim console;
        public static LootTipWindow lootTipWindow;
        public static SpellbookWindow spellbookWindow;
        public static LootWindow lootWindow;
        public static EnchantWindow enchantWindow;
        public static DialogueWindow dialogueWindow;
        public static InventoryWindow inventoryWindow;
        public static HealthBarAnim healthBarAnim;
        public static TriggerBarAnim triggerBarAnim;
        public static FunctionBarAnim functionBarAnim;
        public static StatusBarAnim statusBarAnim;
        public static InfoTextAnim infoTextAnim;
        public static QuestWindow questWindow;
        public static HighscoreWindow highscoreWindow;
        public static AchievementWindow achievementWindow;
        public static ManualWindow manualWindow;
        public static ImageAnim gamepadInfo;
        public static LoadIconAnim loadIconAnim;

        public static DragAndDropLayer dndLayer;
        public static ItemAnim dndItem;

        public static long entryTime;

        /// <summary>
        /// Each call draws new random masks, so the mapping of unknown items to slots changes
        /// unless a save overwrites it afterwards, as fromXMLNode does. area, king and player are
        /// cleared here, and so are the stocks and boxes; nothing rebuilds the stocks or boxes in
        /// this method.
        /// </summary>
        public static void initialize() {
            Debugger.debug("Singletons.initialize();");
            area = null;
            king = null;
            player = null;

            amuletMask = createKnowledgeMask(Amulets.ENTRIES);
            ringMask = createKnowledgeMask(Rings.ENTRIES);
            wandMask = createKnowledgeMask(Wands.ENTRIES);
            scrollMask = createKnowledgeMask(Scrolls.ENTRIES);
            potionMask = createKnowledgeMask(Potions.ENTRIES);
            spellMask = createKnowledgeMask(Spells.ENTRIES, 6);

            traveler = Traveler.Entries;

            merchandise = null;
            stashBoxes = null;
        }

        /// <summary>
        /// Saves the masks and traveler as root attributes. The stocks and boxes are saved as child
        /// nodes, with stocks first and boxes second, because fromXMLNode reads them by child
        /// position 0 and 1. If either is still null it is generated here, so saving a fresh state
        /// draws random shop stock.
        /// </summary>
        public static XMLTree toXMLTree() {
            XMLTree xmlTree = new XMLTree("<singletons\"/>\n");
            xmlTree.getRoot().addAttribute("amuletmask", ArrayUtils.arrayToString(amuletMask, ','));
            xmlTree.getRoot().addAttribute("ringmask", ArrayUtils.arrayToString(ringMask, ','));
            xmlTree.getRoot().addAttribute("wandmask", ArrayUtils.arrayToString(wandMask, ','));
            xmlTree.getRoot().addAttribute("scrollmask", ArrayUtils.arrayToString(scrollMask, ','));
            xmlTree.getRoot().addAttribute("potionmask", ArrayUtils.arrayToString(potionMask, ','));
            xmlTree.getRoot().addAttribute("spellmask", ArrayUtils.arrayToString(spellMask, ','));
            xmlTree.getRoot().addAttribute("traveler", ""+(int)traveler);

            // Lazy creation. Without it, a save made right after initialize would fail on
            // merchandise.Length.
            if (merchandise == null) {
                createMerchandise();
            }
            XMLNode merch = new XMLNode("merchandise");
            for (int index = 0; index < merchandise.Length; index++) {
                XMLNode itemarray = new XMLNode(merchandise[index].toXMLTree().getRoot());
                merch.addChild(itemarray);
            }
            xmlTree.getRoot().addChild(merch);

            if (stashBoxes == null) {
                createStashBoxes();
            }
            XMLNode boxes = new XMLNode("stashboxes");
            for (int index = 0; index < stashBoxes.Length; index++) {
                XMLNode itemarray = new XMLNode(stashBoxes[index].toXMLTree().getRoot());
                boxes.addChild(itemarray);
            }
            xmlTree.getRoot().addChild(boxes);

            return xmlTree;
        }

        /// <summary>
        /// Starts from initialize, so any mask missing from the node keeps a fresh random shuffle
        /// rather than an old value. A null node leaves the stocks and boxes null.
        /// </summary>
        public static void fromXMLNode(XMLNode node) {
            initialize();

            if (node != null) {
                if (node.getAttribute("amuletmask") != null) {
                    amuletMask = ArrayUtils.stringToArray(node.getAttribute("amuletmask"), ',');
                }
                if (node.getAttribute("ringmask") != null) {
                    ringMask = ArrayUtils.stringToArray(node.getAttribute("ringmask"), ',');
                }
                if (node.getAttribute("scrollmask") != null) {
                    scrollMask = ArrayUtils.stringToArray(node.getAttribute("scrollmask"), ',');
                }
                if (node.getAttribute("potionmask") != null) {
                    potionMask = ArrayUtils.stringToArray(node.getAttribute("potionmask"), ',');
                }
                if (node.getAttribute("spellmask") != null) {
                    spellMask = ArrayUtils.stringToArray(node.getAttribute("spellmask"), ',');
                }
                if (node.getAttribute("wandmask") != null) {
                    wandMask = ArrayUtils.stringToArray(node.getAttribute("wandmask"), ',');
                }
                if (node.getAttribute("traveler") != null) {
                    traveler = (Traveler) node.getIntAttribute("traveler");
                }

                // Found by position, not by name search: the first child must be named
                // "merchandise". If the name is wrong, or the node does not have exactly 8
                // children, new random stock is generated in place of a partial load.
                XMLNode merch = node.getChild(0);
                if (merch != null && merch.getName().CompareTo("merchandise") == 0) {
                    if (merch.countChildren() == 8) {
                        merchandise = new ItemArray[8];
                        // getChild() gives the first child, and getNext walks its siblings. The
                        // count check above ensures there are eight nodes to read.
                        XMLNode itemnode = merch.getChild();
                        int index = 0;
                        while (index < 8) {
                            merchandise[index] = new ItemArray(itemnode);
                            index++;
                            itemnode = itemnode.getNext();
                        }
                    } else {
                        createMerchandise();
                    }
                } else {
                    createMerchandise();
                }

                // Same scheme for the second child. A wrong name or a count other than 5 gives
                // five empty boxes, so any stored items in a malformed save are not restored.
                XMLNode boxes = node.getChild(1);
                if (boxes != null && boxes.getName().CompareTo("stashboxes") == 0) {
                    if (boxes.countChildren() == 5) {
                        stashBoxes = new ItemArray[5];
                        XMLNode itemnode = boxes.getChild();
                        int index = 0;
                        while (index < 5) {
                            stashBoxes[index] = new ItemArray(itemnode);
                            index++;
                            itemnode = itemnode.getNext();
                        }
                    } else {
                        createStashBoxes();
                    }
                } else {
                    createStashBoxes();
                }
            }
        }

        /// <summary>
        /// area is switched before anything else, even when location is null. In that case the
        /// player is only removed from the old area and is not placed anywhere.
        /// </summary>
        public static void setArea(Area newArea, Location location, bool saveHero) {
            Area oldArea = area;
            area = newArea;

            if (player != null) {
                if (oldArea != null) {
                    oldArea.removeCreature(player);
                }

                // The new area is made current and the player is placed before friends are
                // transferred and the view is centred. A save is requested only after the player
                // is in place.
                if (location != null) {
                    areaAnim.hidePrefabs();
                    newArea.addCreature(player, location.x, location.y);
                    // transferFriendsFrom reports failure with false. The move still goes ahead,
                    // and the player only gets a log line.
                    if (!newArea.transferFriendsFrom(oldArea, player)) {
                        combatLog.println(Localization.getString(StrCat.GUILogs, "Some of your friends may have gotten lost in the process."));
                    }
                    areaAnim.setCenterOnCreature(player);
                    areaAnim.showPrefabs();
                    if (saveHero) {
                        client.handleGUIEvent(GUIEvent.SaveHero);
                    }
                }
            }

            //Remove previously selected creature
            if (cursorAnim != null) {
                // Runs even when there is no player, so a selection never points into the area
                // that was left.
                cursorAnim.clearData(true);
            }
        }

        /// <summary>
        /// With no player, isNormal, isCasual and isHeroic all return false. A player that is
        /// neither casual nor heroic counts as normal.
        /// </summary>
        public static bool isNormal() {
            return player != null && !player.isCasual() && !player.isHeroic();
        }

        public static bool isCasual() {
            return player != null && player.isCasual();
        }

        public static bool isHeroic() {
            return player != null && player.isHeroic();
        }

        public static Traveler getTraveler() {
            return traveler;
        }

        public static void setTraveler(Traveler traveler) {
            Singletons.traveler = traveler;
        }

        /// <summary>
        /// Linear search for the position of an entry index in the amulet mask. It returns -1 if
        /// the value is absent. For example, with mask {2,0,1}, index 0 gives 1. The five methods
        /// after this one use the same scheme for their own masks.
        /// </summary>
        public static int getMaskedAmuletIndex(int index) {
            for (int i = 0; i < amuletMask.Length; i++) {
                if (amuletMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        public static int getMaskedRingIndex(int index) {
            for (int i = 0; i < ringMask.Length; i++) {
                if (ringMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        public static int getMaskedWandIndex(int index) {
            for (int i = 0; i < wandMask.Length; i++) {
                if (wandMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        public static int getMaskedScrollIndex(int index) {
            for (int i = 0; i < scrollMask.Length; i++) {
                if (scrollMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        public static int getMaskedPotionIndex(int index) {
            for (int i = 0; i < potionMask.Length; i++) {
                if (potionMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        public static int getMaskedSpellIndex(int index) {
            for (int i = 0; i < spellMask.Length; i++) {
                if (spellMask[i] == index) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Fills 0..size-1 and then swaps each slot i with a slot j = RNG.random(size - i) + i.
        /// Swapping keeps every value exactly once, so the result stays a permutation that
        /// getMasked*Index can invert.
        /// </summary>
        private static int[] createKnowledgeMask(int size) {
            int[] mask = new int[size];
            for (int i = 0; i < size; i++) {
                mask[i] = i;
            }
            for (int i = 0; i < size; i++) {
                int j = RNG.random(size - i) + i;
                int t = mask[i];
                mask[i] = mask[j];
                mask[j] = t;
            }
            return mask;
        }

        /// <summary>
        /// Shuffles each of the given number of equal sections on its own, so a value never leaves
        /// its section. sectionSize uses integer division, so any remainder stays in order at the
        /// end. For example, size 20 with 6 sections gives sectionSize 3: positions 0..17 are
        /// shuffled in groups of three, and positions 18 and 19 keep values 18 and 19.
        /// </summary>
        private static int[] createKnowledgeMask(int size, int sections) {
            int[] mask = new int[size];
            for (int i = 0; i < size; i++) {
                mask[i] = i;
            }
            for (int section = 0; section < sections; section++) {
                int sectionSize = size/sections;
                int sectionBase = section * sectionSize;
                for (int i = 0; i < sectionSize; i++) {
                    int j = RNG.random(sectionSize - i) + i;
                    int t = mask[i + sectionBase];
                    mask[i + sectionBase] = mask[j + sectionBase];
                    mask[j + sectionBase] = t;
                }
            }
            return mask;
        }

        /// <summary>
        /// Adds one Food Ration and one Water Flask at full use count. The tradable flag also sets
        /// whether they are identified, so untradable copies arrive unidentified.
        /// </summary>
        public static void createFoodStuffs(ItemArray itemArray, bool tradable = false) {
            Food food = (Food) Item.createItem("Food Ration", true);
            food.setUseCount(food.getMaxUseCount());
            itemArray.addItem(food);
            food.setIdentified(tradable);
            food.setTradable(tradable);
            food = (Food) Item.createItem("Water Flask", true);
            food.setUseCount(food.getMaxUseCount());
            itemArray.addItem(food);
            food.setIdentified(tradable);
            food.setTradable(tradable);
        }

        /// <summary>
        /// Rebuilds all eight stocks, each with new ItemArray(12, 3). Slot order is 0 weapons, 1
        /// clothing, 2 plate, 3 shields, 4 projectiles, 5 items, 6 magic and 7 food, and it must
        /// match the integer values of Merchant used by getMerchandise.
        /// </summary>
        public static void createMerchandise() {
            merchandise = new ItemArray[8];
            for (int i = 0; i < 8; i++) {
                merchandise[i] = new ItemArray(12, 3);
            }

            int index = 0;
            //Weapons
            int count = 2 + Dice.roll("D2");
            merchandise[index].removeAllItems();
            merchandise[index].addItem(Item.createMerchantWeapon(true));
            for (int i = 1; i < count; i++) {
                merchandise[index].addItem(Item.createMerchantWeapon(false));
            }
            merchandise[index].sortItems();

            index = 1;
            //Clothing
            count = 2 + Dice.roll("D2");
            merchandise[index].removeAllItems();
            merchandise[index].addItem(Item.createMerchantArmour(true));
            merchandise[index].addItem(Item.createMerchantHelmet(true));
            for (int i = 2; i < count; i++) {
                if (RNG.random(2) == 1) {
                    merchandise[index].addItem(Item.createMerchantArmour(false));
                } else {
                    merchandise[index].addItem(Item.createMerchantHelmet(false));
                }
            }
            merchandise[index].sortItems();

            index = 2;
            //Plate
            merchandise[index].removeAllItems();
            // Uses fixed coordinates rather than addItem, and this slot is not sorted afterwards.
            // Each of the four pieces is always placed with false at (0,0), (2,0), (4,0) and
            // (6,0). A true variant is placed at the matching (x,1) on a coin flip.
            merchandise[index].setItem(Item.createMerchantSpaulder(false), 0, 0);
            if (RNG.random(2) == 1) {
                merchandise[index].setItem(Item.createMerchantSpaulder(true), 0, 1);
            }
            merchandise[index].setItem(Item.createMerchantVambrace(false), 2, 0);
            if (RNG.random(2) == 1) {
                merchandise[index].setItem(Item.createMerchantVambrace(true), 2, 1);
            }
            merchandise[index].setItem(Item.createMerchantGauntlet(false), 4, 0);
            if (RNG.random(2) == 1) {
                merchandise[index].setItem(Item.createMerchantGauntlet(true), 4, 1);
            }
            merchandise[index].setItem(Item.createMerchantSabaton(false), 6, 0);
            if (RNG.random(2) == 1) {
                merchandise[index].setItem(Item.createMerchantSabaton(true), 6, 1);
            }

            index = 3;
            //Shields
            count = 1 + Dice.roll("D2");
            merchandise[index].removeAllItems();
            merchandise[index].addItem(Item.createMerchantShield(true));
            for (int i = 1; i < count; i++) {
                merchandise[index].addItem(Item.createMerchantShield(false));
            }
            merchandise[index].sortItems();

            index = 4;
            //Projectiles
            count = 3 + Dice.roll("D3");
            merchandise[index].removeAllItems();
            for (int i = 0; i < count; i++) {
                merchandise[index].addItem(Item.createMerchantArrow(false));
            }
            merchandise[index].sortItems();

            index = 5;
            //Items
            int amuletCount = 1 + Dice.roll("D2");
            int ringCount = 2 + Dice.roll("D3");
            merchandise[index].removeAllItems();
            for (int i = 0; i < amuletCount; i++) {
                merchandise[index].addItem(Item.createMerchantAmulet(false));
            }
            for (int i = 0; i < ringCount; i++) {
                merchandise[index].addItem(Item.createMerchantRing(false));
            }
            merchandise[index].sortItems();

            index = 6;
            //Magic
            int scrollCount = Dice.roll("D2");
            int potionCount = Dice.roll("D2");
            merchandise[index].removeAllItems();
            merchandise[index].addItem(Item.createMerchantTome(false));
            for (int i = 0; i < scrollCount; i++) {
                merchandise[index].addItem(Item.createMerchantScroll(false));
            }
            for (int i = 0; i < potionCount; i++) {
                merchandise[index].addItem(Item.createMerchantPotion(false));
            }
            merchandise[index].addItem(Item.createMerchantWand(false));
            merchandise[index].sortItems();

            index = 7;
            //Food
            merchandise[index].removeAllItems();
            // The basic ration and flask come first and are tradable. The random draws below skip
            // those two names so they are not duplicated.
            createFoodStuffs(merchandise[index], true);
            int foodCount = 3 + Dice.roll("D3");
            for (int i = 0; i < foodCount; i++) {
                Item item = Item.createRandomItem(ItemType.Food);
                if (item != null && item is Food) {
                    if (item.getName().CompareTo("Food Ration") == 0 || item.getName().CompareTo("Water Flask") == 0) {
                        // Decrementing i repeats this iteration, so a drawn ration or flask does
                        // not use up a slot. A null or non-Food draw, or a food with trade cost 0,
                        // does use one up, so the stock can end with fewer than foodCount extras.
                        i--;
                    }
                    else {
                        item.setCursed(false);
                        item.setDamaged(false);
                        item.setIdentified(true);
                        item.setTradable(true);
                        Food food = (Food) item;
                        food.setUseCount(food.getMaxUseCount());
                        if (item.getTradeCost() > 0) {
                            merchandise[index].addItem(food);
                        }
                    }
                }
            }
            merchandise[index].sortItems();
        }

        /// <summary>
        /// Reads the merchant from the town trade window, so townWindow must be set. The
        /// merchandise array must already exist.
        /// </summary>
        public static ItemArray getMerchandise() {
            return getMerchandise(townWindow.getTradeWindow().getMerchant());
        }

        public static ItemArray getMerchandise(Merchant merchant) {
            return merchandise[(int) merchant];
        }

        public static void createStashBoxes() {
            stashBoxes = new ItemArray[5];
            for (int i = 0; i < 5; i++) {
                stashBoxes[i] = new ItemArray(12, 3);
            }
        }

        /// <summary>
        /// Uses the box chosen in the town trade window. createStashBoxes or fromXMLNode must have
        /// run first.
        /// </summary>
        public static ItemArray getStashBox() {
            return getStashBox(townWindow.getTradeWindow().getStashBox());
        }

        public static ItemArray getStashBox(StashBox stashBox) {
            return stashBoxes[(int)stashBox];
        }

        /// <summary>
        /// Clears the enemy lists of the player and of each friend found in the old area before the
        /// move. Friends not found there are skipped. A new random area is then created and entered
        /// at its up entrance, with a save requested.
        /// </summary>
        public static void resetDungeon() {
            Area oldArea = area;
            int friendCount = player.getFriendCount();
            for (int i = 0; i < friendCount; i++) {
                Creature friend = oldArea.getCreature(player.getFriend(i));
                if (friend != null) {
                    friend.removeAllEnemies(oldArea);
                }
            }
            player.removeAllEnemies(oldArea);

            Area newArea = MapUtils.createArea(MapType.Random, MapSize.Random, 2, true);
            setArea(newArea, newArea.getEntranceUp(), true);

            // A companion dog is spawned only when the effect is active, the player does not carry
            // a Dog Collar that is a Tool, and the new area has no player dog yet.
            if (player.hasLegendaryEffect(Weapon.ZOMBIE_DOG)) {
                Item collar = player.getItemArray().getFirstItem("Dog Collar");
                if (collar == null || !(collar is Tool)) {
                    if (!newArea.playerDogExists()) {
                        newArea.spawnPlayerDog();
                    }
                }
            }

            // Both dungeon flags are cleared so the new area starts uncompleted.
            player.setCompleted(Player.GameEvent.DUNGEON_CLEARED, false);
            player.setCompleted(Player.GameEvent.RESET_DUNGEON, false);

            if (player.getEquipment().checkAgainstTheOddsChallenge()) {
                player.setCompleted(Player.GameEvent.AGAINST_THE_ODDS, true);
            }
            if (player.isCompleted(Player.GameEvent.THREE_ANGRY_POPS_MET)) {
                Achievements.setCompleted(Challenge.INDIVISIBLE_GREED, true, true);
            }

            // friendCount was read before the move, so this message reflects the friends the player
            // had then.
            if (friendCount > 0) {
                combatLog.println(Localization.getString(StrCat.GUILogs, "You tell your friends to head out to the new dungeon..."));
            } else {
                combatLog.println(Localization.getString(StrCat.GUILogs, "You prepare yourself for the new challenge ahead..."));
            }

            if (player.isEncounterInProgress()) {
                player.finishEncounter();
            }
            if (player.isQuestInProgress()) {
                player.finishQuest(true);
            }

            // Moves the statistic from 2 to 3 only when nothing is stored as gold and the
            // inventory is empty. Any other value is left unchanged.
            if (Statistics.get(Statistic.TRUMP_GOALS) == 2 && Statistics.get(Statistic.GOLD_STORED) == 0 && player.getItemArray().getItemCount() == 0) {
                Statistics.set(Statistic.TRUMP_GOALS, 3);
            }

            // The creature is placed only if the area yields a random location and the name
            // resolves to a creature. Otherwise the step is skipped without a message.
            if (player.hasThirdLegEffect(Rings.OUTCASTS)) {
                Location location = newArea.getRandomLocation();
                if (location != null) {
                    Creature thief = Creature.createNamedCreature("Loot hoarder");
                    if (thief != null) {
                        newArea.addCreature(thief, location.x, location.y);
                    }
                }
            }
        }

        /// <summary>
        /// Enemy lists are cleared before the area is built, so they stay cleared even if loading
        /// fails. A custom map file takes priority. Otherwise Traveler quests get the traveler's
        /// area, and every other quest gets a random area.
        /// </summary>
        public static void startQuest(QuestData questData) {
            Area oldArea = area;
            int friendCount = player.getFriendCount();
            for (int i = 0; i < friendCount; i++) {
                Creature friend = oldArea.getCreature(player.getFriend(i));
                if (friend != null) {
                    friend.removeAllEnemies(oldArea);
                }
            }
            player.removeAllEnemies(oldArea);

            Area newArea = null;
            if (questData.mapFile != null) {
                newArea = MapUtils.loadCustomArea(questData.mapFile, false, false);
            } else if (questData.type == QuestType.Traveler) {
                newArea = MapUtils.createTravelerArea(traveler);
            } else {
                newArea = MapUtils.createArea(MapType.Random, MapSize.Random, 2, false);
            }
            if (newArea != null) {
                // Falls back to the player spawn when the map has no up entrance. If neither
                // exists, the quest is not started, and the area and player stay as they were.
                Location startLocation = newArea.getEntranceUp() != null ? newArea.getEntranceUp() : newArea.getPlayerSpawn();
                if (startLocation != null) {
                    setArea(newArea, startLocation, true);

                    // Zero means no event, so only a nonzero gameEvent marks a completion.
                    if (questData.gameEvent != 0) {
                        player.setCompleted(questData.gameEvent, true);
                    }

                    if (questData.type == QuestType.MainQuest) {
                        player.setCompleted(Player.GameEvent.FINAL_PHASE_1, true);
                        king.setDialogue(new Dialogue("mainQuestPhase1"));

                        // Counted in newArea after setArea has transferred friends. Friends that
                        // did not make it across are not counted. Eight or more undead friends
                        // give the achievement.
                        int undeadCount = 0;
                        for (int i = 0; i < friendCount; i++) {
                            Creature friend = newArea.getCreature(player.getFriend(i));
                            if (friend != null && friend.isUndead()) {
                                undeadCount++;
                            }
                        }
                        if (undeadCount >= 8) {
                            Achievements.setCompleted(Challenge.UNDEAD_PARTY, true, true);
                        }
                    }

                    else if (questData.type == QuestType.Equalizer) {
                        Location location = newArea.getSpawnLocation(SpawnType.First);
                        if (location != null) {
                            // The spawn tile is cleared before the creature is placed. The
                            // Chronomancer gets its three items first and then has
                            // killInstantly(null) called on it.
                            newArea.removeAllTiles(location.x, location.y);
                            Creature chronomancer = Creature.createNamedCreature("Chronomancer");
                            if (chronomancer != null) {
                                chronomancer.getItemArray().addItem(Item.createItem("Equalizer"));
                                chronomancer.getItemArray().addItem(Item.createItem("Amulet of Wizardry", true));
                                chronomancer.getItemArray().addItem(Item.createItem("Tome of Arcane Missile", true));
                                newArea.addCreature(chronomancer, location.x, location.y);
                                chronomancer.killInstantly(null);
                            }
                        }
                    }

                    else if (questData.type == QuestType.SpiderCave) {
                        Location location = newArea.getSpawnLocation(SpawnType.First);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Potion of Floating", true), location.x, location.y);
                        }
                        location = newArea.getSpawnLocation(SpawnType.Second);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Tome of Fairy Flight", true), location.x, location.y);
                        }
                        location = newArea.getSpawnLocation(SpawnType.Third);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Fairy Jizzed Bull Horn", true), location.x, location.y);
                        }
                        // Twelve tries at a random creature that is added and then killed. A try
                        // with no location or no creature adds nothing, so there can be fewer than
                        // twelve.
                        for (int i = 0; i < 12; i++) {
                            location = newArea.getRandomLocation();
                            if (location != null) {
                                Creature corpse = Creature.createRandomCreature();
                                if (corpse != null) {
                                    newArea.addCreature(corpse, location.x, location.y);
                                    corpse.killInstantly(null);
                                }
                            }
                        }
                    }

                    else if (questData.type == QuestType.Worshippers) {
                        Location location = newArea.getSpawnLocation(SpawnType.First);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Black Soul Gem", true), location.x, location.y);
                        }
                        location = newArea.getSpawnLocation(SpawnType.Second);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Tome of Ritual Sacrifice", true), location.x, location.y);
                        }
                        location = newArea.getSpawnLocation(SpawnType.Third);
                        if (location != null) {
                            newArea.removeAllTiles(location.x, location.y);
                            newArea.addItem(Item.createItem("Engraved Pyramidion", true), location.x, location.y);
                        }
                        for (int i = 0; i < 12; i++) {
                            location = newArea.getRandomLocation();
                            if (location != null) {
                                Creature corpse = Creature.createRandomCreature();
                                if (corpse != null) {
                                    newArea.addCreature(corpse, location.x, location.y);
                                    corpse.killInstantly(null);
                                }
                            }
                        }
                    }

                    else if (questData.type == QuestType.Balthar) {
                        for (int i = 0; i < 3; i++) {
                            // Relies on SpawnType.First + i giving Second and Third for i = 1 and
                            // 2. Each spawn gets a librarian that is killed at once, and only the
                            // first spawn also gets the Grimoire.
                            Location location = newArea.getSpawnLocation(SpawnType.First + i);
                            if (location != null) {
                                newArea.removeAllTiles(location.x, location.y);
                                Creature librarian = Creature.createNamedCreature("Librarian");
                                if (librarian != null) {
                                    newArea.addCreature(librarian, location.x, location.y);
                                    librarian.killInstantly(null);
                                }
                                if (i == 0) {
                                    newArea.addItem(Item.createItem("Grimoire", true), location.x, location.y);
                                }
                            }
                        }
                    }

                    else if (questData.type == QuestType.Stealer) {
                        SoundDefines.playSound(Sound.FpsVoiceFight, null);
                    }

                    else if (questData.type == QuestType.Marksman) {
                        Item torquemada = Item.createItem("Torquemada", true);
                        torquemada.setBlessed(false);
                        player.getItemArray().addItem(torquemada);
                    }

                    // Only runs after a successful setArea. The completion flags are cleared after
                    // the quest-specific setup, and the town window is then closed.
                    infoTextAnim.showText(Localization.getString(StrCat.GUIPops, "You have entered"), questData.name);
                    player.setCompleted(Player.GameEvent.DUNGEON_CLEARED, false);
                    player.setCompleted(Player.GameEvent.RESET_DUNGEON, false);
                    townWindow.hide(false);
                } else {
                    // Both failure paths log the same message with questData.mapFile. That value
                    // may be null when the area was generated rather than loaded.
                    combatLog.println(Localization.getString(StrCat.GUILogs, "Failed to load map [%s]. Perhaps you should contact the developer...", new object[] {questData.mapFile}));
                }
            } else {
                combatLog.println(Localization.getString(StrCat.GUILogs, "Failed to load map [%s]. Perhaps you should contact the developer...", new object[] {questData.mapFile}));
            }
        }

        //I/O
        public static bool writeData(string file, XMLTree tree) {
            // The checksum is stamped into the tree before it is written, so the tree passed in is
            // changed. A null tree returns false without touching the file.
            return createChecksum(tree) && FileManager.writeFile(file, tree.ToString());
        }

        /// <summary>
        /// Returns null when the file cannot be read or the checksum does not match, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public static XMLTree readData(string file) {
            string data = FileManager.readFile(file);
            if (data != null) {
                XMLTree tree = new XMLTree(data);
                if (verifyChecksum(tree)) {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// Any old checksum is removed first so the hash covers the tree without it. This matches
        /// how verifyChecksum hashes the tree.
        /// </summary>
        public static bool createChecksum(XMLTree tree) {
            if (tree != null) {
                tree.getRoot().removeAttribute("checksum");
                string hash = SecureHash.createHash(tree.ToString());
                tree.getRoot().addAttribute("checksum", hash);
                return true;
            }
            return false;
        }

        public static bool verifyChecksum(XMLTree tree) {
            if (tree != null && tree.getRoot() != null) {
                // The stored value is taken out so the tree serializes as it did when it was
                // hashed. It is put back before the comparison, so the tree keeps its checksum
                // either way. A missing checksum fails.
                string hash = tree.getRoot().removeAttribute("checksum");
                if (hash != null) {
                    string test = SecureHash.createHash(tree.ToString());
                    tree.getRoot().addAttribute("checksum", hash);
                    if (hash.CompareTo(test) == 0) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static XMLTree readModableData(string file, string path) {
            string data = null;
            if (FileManager.directoryExists("mods/" + path)) {
                data = FileManager.readFile("mods/" + path + "/" + file + ".xml");
            }
            if (data == null) {
                TextAsset asset = Resources.Load("rogue/" + path + "/" + file) as TextAsset;
                if (asset != null) {
                    data = asset.text;
                }
            }
            if (data != null) {
                XMLTree tree = new XMLTree(data);
                if (verifyChecksum(tree)) {
                    return tree;
                }
            }
            return null;
        }

        public static bool exportModableData(string file, string path) {
            return exportModableData(file, file, path);
        }

        /// <summary>
        /// Creates the mod directory if needed. It then copies the built-in resource text unchanged
        /// to "mods/&lt;path&gt;/&lt;dstFile&gt;.xml", so its checksum still verifies. It returns
        /// false if the directory or the resource is missing.
        /// </summary>
        public static bool exportModableData(string srcFile, string dstFile, string path) {
            string dir = "mods/" + path;
            if (!FileManager.directoryExists(dir) && !FileManager.createDirectory(dir)) {
                return false;
            }

            TextAsset asset = Resources.Load("rogue/" + path + "/" + srcFile) as TextAsset;
            if (asset != null) {
                return FileManager.writeFile(dir + "/" + dstFile + ".xml", asset.text);
            }
            return false;
        }

        /// <summary>
        /// Reads the "fileManifest" resource as one name per line. Trim also removes a trailing
        /// '\r', and blank lines are skipped. Each name becomes a document element carrying the
        /// Document icon, and the method returns "" if there is no manifest.
        /// </summary>
        public static string listStaticAssets(string path, string indent = "") {
            TextAsset asset = Resources.Load("rogue/" + path + "/fileManifest") as TextAsset;
            if (asset != null) {
                string data = asset.text;
                if (data != null) {
                    StringBuilder builder = new StringBuilder();
                    string[] lines = data.Split('\n');
                    if (lines != null) {
                        for (int index = 0; index < lines.Length; index++) {
                            string fileName = lines[index].Trim();
                            if (fileName != null && fileName.Length > 0) {
                                builder.Append(indent + "<document name=\"" + fileName + "\" icon=\"Document\" selected=\"false\"/>\n");
                            }
                        }
                    }
                    return builder.ToString();
                }
            }

            return "";
        }

        public static string listCustomAssets(string path, string indent = "") {
            List<string> files = FileManager.listFiles("mods/" + path);
            if (files != null) {
                StringBuilder builder = new StringBuilder();
                // Iterates backwards so RemoveAt does not shift entries that have not been checked
                // yet.
                for (int index = files.Count-1; index >= 0; index--) {
                    if (!files[index].EndsWith(".xml")) {
                        files.RemoveAt(index);
                    }
                }
                for (int index = 0; index < files.Count; index++) {
                    string fileName = files[index].Trim();
                    // Length > 4 skips a bare ".xml". Substring then drops the four-character
                    // ".xml" extension, so "maze.xml" is listed as "maze", with no icon attribute.
                    if (fileName != null && fileName.Length > 4) {
                        builder.Append(indent + "<document name=\"" + fileName.Substring(0, fileName.Length - 4) + "\" selected=\"false\"/>\n");
                    }
                }
                return builder.ToString();
            }

            return "";
        }

        /// <summary>
        /// An existing file is kept unless overwrite is true. The tree is stamped with a checksum
        /// before writing so readModableData will accept it.
        /// </summary>
        public static bool createCustomAsset(string file, string path, XMLTree tree, bool overwrite = false) {
            string dir = "mods/" + path;
            if (!FileManager.directoryExists(dir) && !FileManager.createDirectory(dir)) {
                return false;
            }

            string fileName = dir + "/" + file + ".xml";
            if (overwrite || !FileManager.fileExists(fileName)) {
                if (tree != null && createChecksum(tree)) {
                    return FileManager.writeFile(fileName, tree.ToString());
                }
            }

            return false;
        }

        public static bool renameCustomAsset(string oldFile, string newFile, string path) {
            string oldFileName = "mods/" + path + "/" + oldFile + ".xml";
            string newFileName = "mods/" + path + "/" + newFile + ".xml";
            // Returns false without renaming when the source file does not exist.
            return FileManager.fileExists(oldFileName) && FileManager.renameFile(oldFileName, newFileName);
        }

        public static bool copyCustomAsset(string file, string copy, string path) {
            string inFileName = "mods/" + path + "/" + file + ".xml";
            string outFileName = "mods/" + path + "/" + copy + ".xml";
            // Checks only that the source exists. Any file already at the copy's name is written
            // over.
            return FileManager.fileExists(inFileName) && FileManager.writeFile(outFileName, FileManager.readFile(inFileName));
        }

        public static bool deleteCustomAsset(string file, string path) {
            string fileName = "mods/" + path + "/" + file + ".xml";
            return FileManager.fileExists(fileName) && FileManager.deleteFile(fileName);
        }

        /// <summary>
        /// Does not compare checksums. It reads the mod file and passes it to writeData, which
        /// replaces any checksum with a freshly computed one and writes the file back. Afterwards
        /// the file passes readModableData's check, and the method returns false only if the file
        /// can't be read or written.
        /// </summary>
        public static bool verifyCustomAsset(string file, string path) {
            string fileName = "mods/" + path + "/" + file + ".xml";
            string data = null;
            if (FileManager.directoryExists("mods/" + path)) {
                data = FileManager.readFile(fileName);
            }
            if (data != null) {
                XMLTree tree = new XMLTree(data);
                return writeData(fileName, tree);
            }
            return false;
        }
    }
}
