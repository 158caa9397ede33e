/*
 * Holds the player character's state on top of what Creature keeps: a built-in shirt and hood, a
 * title, a cause of death, seven sets of identified item and spell kinds, and a packed bitset of
 * game events that tracks encounters, quests and story progress. The first constructor builds a
 * new hero's starting kit from the HeroType, the chosen heritage rewards and account-wide
 * achievements. The XML constructor with fromXMLNode restores what toXMLTree writes, and the copy
 * constructor duplicates a live player. Encounter and quest methods read and flip pairs of
 * spawned/killed or started/finished flags through isCompleted and setCompleted. The set...Known
 * overrides and setCompleted unlock achievements as side effects, and loading writes
 * Singletons.player and Singletons.area unless ignoreSingletons is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures {

    /// <summary>
    /// Several members reach the static Singletons, Statistics, Achievements and KeyConfig objects.
    /// Creating a hero, learning, ending a turn or saving therefore changes global game state, not
    /// just this object.
    /// </summary>
    public class Player : Creature {

        /// <summary>
        /// Bits of the nine hero FOUND events, using each event's full enum value as the bit index.
        /// setCompleted compares this mask against gameEvents word 0. That holds only while every
        /// one of these events has a value below 60; at present they run from 43 (ARNOLD_FOUND) to
        /// 51 (SYLVIE_FOUND).
        /// </summary>
        public static long HERO_MASK = BitDefines.BITSL[(int)GameEvent.ARNOLD_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.BRUCE_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.DOLPH_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.JASON_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.JEANNE_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.LYMAN_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.NORRIS_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.RANDY_FOUND] |
                                       BitDefines.BITSL[(int)GameEvent.SYLVIE_FOUND];
        /// <summary>
        /// Same scheme for the nine unique KILLED events, whose values run from 26 (PRINCE_KILLED)
        /// to 42 (PALADIN_KILLED), so they also sit in word 0. Once all nine are set, setCompleted
        /// unlocks METICULOUS_ONE.
        /// </summary>
        public static long UNIQUE_KILL_MASK = BitDefines.BITSL[(int)GameEvent.PRINCE_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.ASSASSIN_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.BEARTAMER_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.ICE_QUEEN_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.ARCHMAGE_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.TRICKSTER_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.SWORDMASTER_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.RANGER_KILLED] |
                                              BitDefines.BITSL[(int)GameEvent.PALADIN_KILLED];
        /// <summary>
        /// The constructor and isNormal/isHeroic test NormalRogue and HeroicRogue by name; every
        /// other value counts as casual in isCasual. Entries follows the last type and equals the
        /// count. toXMLTree saves the numeric value as the herotype attribute, so reordering
        /// members changes what existing saves load as.
        /// </summary>
        public enum HeroType {
            NormalRogue,
            CasualWarrior,
            CasualArcher,
            CasualAssassin,
            CasualPaladin,
            CasualWizard,
            CasualWarlock,
            HeroicRogue,
            Entries
        }

        /// <summary>
        /// Returned by getRandomEncounter. Each named value matches one SPAWNED/KILLED pair in
        /// GameEvent, and RandomEncounter is the result once every one of those nine has spawned.
        /// </summary>
        public enum Encounter {
            RandomEncounter,
            PrinceAltren,
            MasterGifinGif,
            BeartamerGareth,
            IceQueenAltara,
            ArchmageGyffendal,
            RyanTheTrickster,
            SwordmasterLogar,
            RangerSatyrDae,
            DawidThePaladin
        }

        /// <summary>
        /// Each value is one flag in the gameEvents array: value e sits in word e / 60 at bit e %
        /// 60. Counting from UNDEFINED = 0, RANDOM_SPAWNED is 23 and UNDERTAKER_FAILED is 86, so
        /// LAST_EVENT is 87 and the array holds 87 / 60 + 1 = 2 words. For example,
        /// SKALDIR_2_KILLED (85) lands in word 1 at bit 25. Saves store only the words, so
        /// inserting a member shifts every later flag in existing saves.
        /// </summary>
        public enum GameEvent {
            /// <summary>
            /// Returned by getRandomUnfoundHero and getRandomUnspawnedHero when nothing is left.
            /// setCompleted also uses its value, 0, as the index of the first event word.
            /// </summary>
            UNDEFINED,
            IS_IN_TOWN,                 // I.
            RESET_DUNGEON,              // II.
            DUNGEON_CLEARED,            // III.
            FIRST_WISH,                 // IV.
            SECOND_WISH,                // V.
            THIRD_WISH,                 // VI.
            FINAL_PHASE_1,              // VII.
            FINAL_PHASE_2,              // VIII.
            FINAL_PHASE_3,              // IX.
            FINAL_PHASE_4,              // X.
            GAME_OVER,                  // XI.
            CRUEL,                      // XII.
            FAIR,                       // XIII.
            GENTLE,                     // XIV.
            VERDICT,                    // XVI.
            STRANGE_TRIP_FAILED,        // I.
            PANDAMONIUM_FAILED,         // II.
            THE_GHOSTBUSTER_FAILED,     // III.
            DARK_PASSENGER_FAILED,      // IV.
            PEACEFUL_HIPPIE_FAILED,     // V.
            AGAINST_THE_ODDS,           // VI.
            THE_BUBBLE_BOY,             // VII.
            /// <summary>
            /// Has no KILLED partner. isEncounterInProgress treats it as active on its own, and
            /// finishEncounter clears it.
            /// </summary>
            RANDOM_SPAWNED,             // 1.
            PRINCE_SPAWNED,             // 2.
            PRINCE_MORPHED,             // 3.
            PRINCE_KILLED,              // 4.
            ASSASSIN_SPAWNED,           // 5.
            ASSASSIN_KILLED,            // 6.
            BEARTAMER_SPAWNED,          // 7.
            BEARTAMER_KILLED,           // 8.
            ICE_QUEEN_SPAWNED,          // 9.
            ICE_QUEEN_KILLED,           // 10.
            ARCHMAGE_SPAWNED,           // 11.
            ARCHMAGE_KILLED,            // 12.
            TRICKSTER_SPAWNED,          // 13.
            TRICKSTER_KILLED,           // 14.
            SWORDMASTER_SPAWNED,        // 15.
            SWORDMASTER_KILLED,         // 16.
            RANGER_SPAWNED,             // 17.
            RANGER_KILLED,              // 18.
            PALADIN_SPAWNED,            // 19.
            PALADIN_KILLED,             // 20.
            /// <summary>
            /// getNumberOfHeroesFound loops over the numeric range ARNOLD_FOUND..SYLVIE_FOUND, so
            /// the nine FOUND members must stay contiguous.
            /// </summary>
            ARNOLD_FOUND,               // 21.
            BRUCE_FOUND,                // 22.
            DOLPH_FOUND,                // 23.
            JASON_FOUND,                // 24.
            JEANNE_FOUND,               // 25.
            LYMAN_FOUND,                // 26.
            NORRIS_FOUND,               // 27.
            RANDY_FOUND,                // 28.
            SYLVIE_FOUND,               // 29.
            ARNOLD_SPAWNED,             // 30.
            BRUCE_SPAWNED,              // 31.
            DOLPH_SPAWNED,              // 32.
            JASON_SPAWNED,              // 33.
            JEANNE_SPAWNED,             // 34.
            LYMAN_SPAWNED,              // 35.
            NORRIS_SPAWNED,             // 36.
            RANDY_SPAWNED,              // 37.
            SYLVIE_SPAWNED,             // 38.
            ARTIFICER_SPAWNED,          // 39.
            ARTIFICER_KILLED,           // 40.
            GURMUR_SPAWNED,             // 41.
            GURMUR_KILLED,              // 42.
            NABON_SPAWNED,              // 43.
            NABON_KILLED,               // 44.
            EQUALIZER_STARTED,          // 45.
            EQUALIZER_FINISHED,         // 46.
            SPIDER_CAVE_STARTED,        // 47.
            SPIDER_CAVE_FINISHED,       // 48.
            WORSHIPPERS_STARTED,        // 49.
            WORSHIPPERS_FINISHED,       // 50.
            THREE_ANGRY_POPS_MET,       // 51.
            BALTHAR_SPAWNED,            // 52.
            BALTHAR_KILLED,             // 53.
            ANXIETY_FAILED,             // 54.
            STEALER_SPAWNED,            // 55.
            STEALER_KILLED,             // 56.
            MARKSMAN_SPAWNED,           // 57.
            MARKSMAN_FINISHED,          // 58.
            SHROOMPION_FAILED,          // 59.
            SKALDIR_1_SPAWNED,          // 60.
            SKALDIR_1_KILLED,           // 61.
            SKALDIR_2_SPAWNED,          // 62.
            SKALDIR_2_KILLED,           // 63.
            UNDERTAKER_FAILED,          // 64
            /// <summary>
            /// Not an event; it only sizes gameEvents. While it stays below 120, the array keeps
            /// two words.
            /// </summary>
            LAST_EVENT
        }

        /// <summary>
        /// Built by createShirt, not by the item factory. It is typed Item but holds an Armour,
        /// which getShirt casts to. Only its enchant goes into a save.
        /// </summary>
        private Item shirt;
        /// <summary>
        /// Built by createHood and handled like shirt; the hood attribute holds its enchant.
        /// </summary>
        private Item hood;
        /// <summary>
        /// getLocalizedTitle uses it as a lookup key into the ChallengeTitles strings. toXMLTree
        /// saves it only when non-null.
        /// </summary>
        private string title;
        /// <summary>
        /// Loaded from the node's id attribute and copied by the copy constructor.
        /// </summary>
        private string playerid;
        /// <summary>
        /// Null while the hero is alive. setCauseOfDeath stores the text "null" as null. A non-null
        /// value stops toXMLTree from writing areas.
        /// </summary>
        private string causeOfDeath;
        private HeroType heroType;
        /// <summary>
        /// One bitset of identified kinds per item family, plus tomes. The set...Known methods
        /// write them and unlock a knowledge achievement when a fixed mask is fully set. Knowledge
        /// achievements at creation replace a whole set with that same mask.
        /// </summary>
        private Amulets knownAmulets;
        private Rings knownRings;
        private Wands knownWands;
        private Spells knownTomes;
        private Scrolls knownScrolls;
        private Potions knownPotions;
        private Enchants knownEnchants;
        /// <summary>
        /// Packed GameEvent flags; the GameEvent enum describes the word and bit layout. Every
        /// constructor fixes the length from LAST_EVENT.
        /// </summary>
        private long[] gameEvents;
        /// <summary>
        /// Encounter modifier that getEncounterChance adds to the curse count. setEncounterModifier
        /// clamps it to 0..5 and finishEncounter resets it to 0, while fromXMLNode assigns the
        /// saved number directly.
        /// </summary>
        private int feasts;
        /// <summary>
        /// Set from the CANIS_WOOFUS reward when a hero is created; otherwise only loading and
        /// copying change it.
        /// </summary>
        private bool woofus;
        /// <summary>
        /// Set only by the XML constructor. When true, loading leaves Singletons.player and
        /// Singletons.area as they were, so a save can be read without replacing the current player
        /// or area.
        /// </summary>
        private bool ignoreSingletons;

        /// <summary>
        /// Builds a new hero. Base gear depends on heroType. NormalRogue gear also depends on which
        /// heritage rewards are in itemRewards and on completed achievements, while the casual
        /// types get a fixed kit. HeroicRogue returns from inside the switch, so it skips
        /// everything after it: stored materials, reward potions, the shared food and water, and
        /// all achievement bonuses. itemRewards must be non-null for every type except HeroicRogue,
        /// since all other paths call Contains on it.
        /// </summary>
        public Player(string name, List<Heritage> itemRewards, HeroType heroType) : base(CreatureType.Player) {
            setName(name);
            // Both start unenchanted. fromXMLNode and the copy constructor replace them with their
            // own instances.
            shirt = createShirt(0);
            hood = createHood(0);
            this.heroType = heroType;

            setLightRadius(2);
            
            setProperties(1073742856L);

            knownAmulets = new Amulets();
            knownRings = new Rings();
            knownWands = new Wands();
            knownTomes = new Spells();
            knownScrolls = new Scrolls();
            knownPotions = new Potions();
            knownEnchants = new Enchants();
            // Two words for the current event list, all flags cleared.
            gameEvents = new long[(int)GameEvent.LAST_EVENT / 60 + 1];

            Item item = null;

            switch (heroType) {
                // HeroicRogue gets only a dagger, a full ration and a full flask before leaving
                // the constructor.
                case HeroType.HeroicRogue:
                    item = Item.createItem("Dagger", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    // The ration and flask are filled to their maximum use count before being
                    // packed.
                    item = Item.createItem("Food Ration", true);
                    ((Food)item).setUseCount(((Food)item).getMaxUseCount());
                    getItemArray().addItem(item);
                    item.setIdentified(true);
                    item = Item.createItem("Water Flask", true);
                    ((Food)item).setUseCount(((Food)item).getMaxUseCount());
                    getItemArray().addItem(item);
                    item.setIdentified(true);
                // This is a return rather than a break, so none of the shared setup below the
                // switch runs for this type.
                return;

                case HeroType.NormalRogue:
                    // Each heritage check is independent, and later ones react to what earlier
                    // ones equipped. With SWORD_AND_BUCKLER the sword takes the primary main hand,
                    // so a wizard staff and the dagger then go to the pack.
                    if (itemRewards.Contains(Heritage.SWORD_AND_BUCKLER)) {
                        item = Item.createItem("Sword", true);
                        getEquipment().setItem(Equipment.PRI_MH, item);
                        item.setIdentified(true);
                        item = Item.createItem("Buckler", true);
                        getEquipment().setItem(Equipment.PRI_OH, item);
                        item.setIdentified(true);
                    } if (itemRewards.Contains(Heritage.WIZARD_STAFF)) {
                        // RNG.random(5) picks the numbered staff variant by name. The staff is
                        // equipped, and its imbued spell registered with KeyConfig, only when
                        // nothing already holds the main hand.
                        item = Item.createItem("Wizard Staff " + RNG.random(5), true);
                        item.setIdentified(true);
                        if (getMainHandItem() == null) {
                            getEquipment().setItem(Equipment.PRI_MH, item);
                            KeyConfig.setHotkey(0, 0, item.getImbuedSpell(), true);
                        } else {
                            getItemArray().addItem(item);
                        }
                    } if (itemRewards.Contains(Heritage.BOW_AND_ARROWS)) {
                        // The bow and a full stack of arrows fill the secondary main-hand and
                        // offhand slots, leaving the primary pair for melee.
                        item = Item.createItem("Bow", true);
                        getEquipment().setItem(Equipment.SEC_MH, item);
                        item.setIdentified(true);
                        item = Item.createItem("Arrow");
                        getEquipment().setItem(Equipment.SEC_OH, item);
                        ((Arrow)item).setItemCount(((Arrow)item).getStackSize());
                    } if (itemRewards.Contains(Heritage.THROWING_KNIVES)) {
                        // Three knives, each created, packed and identified as a separate item.
                        for (int i = 0; i < 3; i++) {
                            item = Item.createItem("Throwing Knife", true);
                            getItemArray().addItem(item);
                            item.setIdentified(true);
                        }
                    } if (getMainHandItem() == null) {
                        item = Item.createItem("Dagger", true);
                        getEquipment().setItem(Equipment.PRI_MH, item);
                        item.setIdentified(true);
                    } else {
                        item = Item.createItem("Dagger", true);
                        getItemArray().addItem(item);
                        item.setIdentified(true);
                    } if (itemRewards.Contains(Heritage.LEATHER_ARMOUR_SET)) {
                        item = Item.createItem("Leather Helm", true);
                        getEquipment().setItem(Equipment.HELMET, item);
                        item.setIdentified(true);
                        item = Item.createItem("Leather Armour", true);
                        getEquipment().setItem(Equipment.ARMOUR, item);
                        item.setIdentified(true);
                        if (Achievements.isCompleted(Heritage.SPAULDER_COLLECTOR)) {
                            item = Item.createItem("Leather Spaulders", true);
                            getEquipment().setItem(Equipment.SPAULDERS, item);
                            item.setIdentified(true);
                        } if (Achievements.isCompleted(Heritage.VAMBRACE_COLLECTOR)) {
                            item = Item.createItem("Leather Vambraces", true);
                            getEquipment().setItem(Equipment.VAMBRACES, item);
                            item.setIdentified(true);
                        } if (Achievements.isCompleted(Heritage.GLOVE_COLLECTOR)) {
                            item = Item.createItem("Leather Gloves", true);
                            getEquipment().setItem(Equipment.GLOVES, item);
                            item.setIdentified(true);
                        } if (Achievements.isCompleted(Heritage.BOOT_COLLECTOR)) {
                            item = Item.createItem("Leather Boots", true);
                            getEquipment().setItem(Equipment.BOOTS, item);
                            item.setIdentified(true);
                        }
                    } if (Achievements.isCompleted(Heritage.AMULET_COLLECTOR)) {
                        Amulet amulet = (Amulet)Item.createRandomItem(ItemType.Amulet);
                        if (amulet != null) {
                            amulet.setCursed(false);
                            amulet.setBlessed(false);
                            amulet.setDamaged(false);
                            amulet.setIdentified(true);
                            setAmuletKnown(amulet.getEffect(), true);
                            if ((amulet.getEffect() & 134758466L) > 0) {
                                getItemArray().addItem(amulet);                                
                            } else {
                                getEquipment().setItem(Equipment.AMULET, amulet);
                            }
                        }
                    } if (Achievements.isCompleted(Heritage.RING_COLLECTOR)) {
                        Ring ring = (Ring)Item.createRandomItem(ItemType.Ring);
                        if (ring != null) {
                            ring.setCursed(false);
                            ring.setBlessed(false);
                            ring.setDamaged(false);
                            ring.setIdentified(true);
                            setRingKnown(ring.getEffect(), true);
                            if ((ring.getEffect() & 6301696L) > 0) {
                                getItemArray().addItem(ring);
                            } else {
                                getEquipment().setItem(Equipment.RING_1, ring);
                            }
                        }
                    } if (Achievements.isCompleted(Heritage.CHARM_COLLECTOR)) {
                        item = Item.createItem("Third Leg of the Imp", true);
                        item.setIdentified(true);
                        getItemArray().addItem(item);
                    } if (Achievements.isCompleted(Heritage.RUNE_COLLECTOR)) {
                        item = Item.createItem("Rune of the Imp", true);
                        item.setIdentified(true);
                        getItemArray().addItem(item);
                    }
                break;

                // Each casual kit is fixed. Talents and spells become known, hotkey slots are
                // bound, and the ring or amulet kind is marked known before that item is equipped.
                // Armour and two weapon sets fill the primary and secondary slots, and 50 gold
                // coins go to the pack.
                case HeroType.CasualWarrior:
                    setTalentKnown(Talents.HEROIC_CHARGE, true);
                    setTalentKnown(Talents.CRUSHING_BLOW, true);
                    setTalentKnown(UNDEAD, true);
                    KeyConfig.setHotkey(0, Talents.HEROIC_CHARGE, 0, true);
                    KeyConfig.setHotkey(1, Talents.CRUSHING_BLOW, 0, true);
                    setRingKnown(Rings.BRUTALITY, true);
                    item = Item.createItem("Ring of Brutality", true);
                    getEquipment().setItem(Equipment.RING_1, item);
                    item.setIdentified(true);
                    item = Item.createItem("Chain Helm", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Chain Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Mangler", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Mace", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Target", true);
                    getEquipment().setItem(Equipment.SEC_OH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;

                case HeroType.CasualArcher:
                    setTalentKnown(Talents.AIMED_SHOT, true);
                    setTalentKnown(HIDDEN, true);
                    setTalentKnown(UNDEAD, true);
                    KeyConfig.setHotkey(0, Talents.AIMED_SHOT, 0, true);
                    setRingKnown(Rings.ACCURACY, true);
                    item = Item.createItem("Ring of Accuracy", true);
                    getEquipment().setItem(Equipment.RING_1, item);
                    item.setIdentified(true);
                    item = Item.createItem("Studded Helm", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Studded Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Recurve", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    // The cast that fills the stack requires createItem to return an Arrow for
                    // this name.
                    item = Item.createItem("Knabstick");
                    getEquipment().setItem(Equipment.PRI_OH, item);
                    ((Arrow)item).setItemCount(((Arrow)item).getStackSize());
                    item = Item.createItem("Axe", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;

                case HeroType.CasualAssassin:
                    setTalentKnown(Talents.BLADE_FLURRY, true);
                    setTalentKnown(MONSTER, true);
                    setTalentKnown(UNDEAD, true);
                    KeyConfig.setHotkey(0, MONSTER, 0, true);
                    KeyConfig.setHotkey(1, Talents.BLADE_FLURRY, 0, true);
                    setAmuletKnown(CASTER, true);
                    item = Item.createItem("Amulet of Seven Keys", true);
                    getEquipment().setItem(Equipment.AMULET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Leather Helm", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Leather Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Claw", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Talon", true);
                    getEquipment().setItem(Equipment.PRI_OH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Sword", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;

                case HeroType.CasualPaladin:
                    setTalentKnown(MISS_TURN, true);
                    setTalentKnown(UNDEAD, true);
                    setTalentKnown(ILLUSION, true);
                    setSpellKnown(Spells.DIVINE_MIGHT, true);
                    setTomeKnown(Spells.DIVINE_MIGHT, true);
                    setSpellKnown(Spells.HEALING_TOUCH, true);
                    setTomeKnown(Spells.HEALING_TOUCH, true);
                    setAmuletKnown(Amulets.ABJURATION, true);
                    item = Item.createItem("Amulet of Abjuration", true);
                    getEquipment().setItem(Equipment.AMULET, item);
                    item.setIdentified(true);
                    KeyConfig.setHotkey(0, 0, Spells.DIVINE_MIGHT, true);
                    KeyConfig.setHotkey(1, 0, Spells.HEALING_TOUCH, true);
                    KeyConfig.setHotkey(6, 0, QUEST_BOSS, true);
                    item = Item.createItem("Chain Helm", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Chain Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Hammer", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Shield", true);
                    getEquipment().setItem(Equipment.PRI_OH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Crusher", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;

                case HeroType.CasualWizard:
                    setTalentKnown(RANGED, true);
                    setTalentKnown(UNDEAD, true);
                    setTalentKnown(HOSTILE, true);
                    setSpellKnown(FRIENDLY, true);
                    setTomeKnown(FRIENDLY, true);
                    setSpellKnown(ILLUSION, true);
                    setTomeKnown(ILLUSION, true);
                    KeyConfig.setHotkey(0, 0, FRIENDLY, true);
                    KeyConfig.setHotkey(1, 0, ILLUSION, true);
                    setRingKnown(HIDDEN, true);
                    item = Item.createItem("Ring of Scholars", true);
                    getEquipment().setItem(Equipment.RING_1, item);
                    item.setIdentified(true);
                    item = Item.createItem("Studded Cap", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Leather Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Staff", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Dagger", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;
                
                case HeroType.CasualWarlock:
                    setTalentKnown(RANGED, true);
                    setTalentKnown(UNDEAD, true);
                    setTalentKnown(FRIENDLY, true);
                    setSpellKnown(CAN_BLOCK, true);
                    setTomeKnown(CAN_BLOCK, true);
                    setSpellKnown(CLOAKED, true);
                    setTomeKnown(CLOAKED, true);
                    setAmuletKnown(Amulets.CONJURATION, true);
                    // The cast requires the factory to return an Amulet for this name.
                    item = (Amulet)Item.createItem("Amulet of Conjuration", true);
                    getEquipment().setItem(Equipment.AMULET, item);
                    item.setIdentified(true);
                    KeyConfig.setHotkey(0, 0, CAN_BLOCK, true);
                    KeyConfig.setHotkey(1, 0, CLOAKED, true);
                    KeyConfig.setHotkey(6, 0, QUEST_BOSS, true);
                    item = Item.createItem("Studded Cap", true);
                    getEquipment().setItem(Equipment.HELMET, item);
                    item.setIdentified(true);
                    item = Item.createItem("Leather Armour", true);
                    getEquipment().setItem(Equipment.ARMOUR, item);
                    item.setIdentified(true);
                    item = Item.createItem("Staff", true);
                    getEquipment().setItem(Equipment.PRI_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Dagger", true);
                    getEquipment().setItem(Equipment.SEC_MH, item);
                    item.setIdentified(true);
                    item = Item.createItem("Gold Coin");
                    ((Coin)item).setItemCount(50);
                    getItemArray().addItem(item);
                break;
            }

            // Sets the starting crafting stock. NormalRogue rolls smaller dice and gets no souls;
            // casual heroes roll larger dice and also get D3 souls. Dice.roll takes dice notation,
            // so 2D6 yields 2 to 12. Statistics.set replaces the global values rather than adding
            // to them.
            if (heroType == HeroType.NormalRogue) {
                Statistics.set(Statistic.TITHRIL_STORED, Dice.roll("D6"));
                Statistics.set(Statistic.BEARSKIN_STORED, Dice.roll("D3"));
                Statistics.set(Statistic.FLEXWEAVE_STORED, Dice.roll("D3"));
                Statistics.set(Statistic.HARDWOOD_STORED, Dice.roll("D6"));
                Statistics.set(Statistic.SCRAP_STORED, Dice.roll("D6"));
            } else {
                Statistics.set(Statistic.TITHRIL_STORED, Dice.roll("2D6"));
                Statistics.set(Statistic.BEARSKIN_STORED, Dice.roll("D6"));
                Statistics.set(Statistic.FLEXWEAVE_STORED, Dice.roll("D6"));
                Statistics.set(Statistic.HARDWOOD_STORED, Dice.roll("2D6"));
                Statistics.set(Statistic.SCRAP_STORED, Dice.roll("2D6"));
                Statistics.set(Statistic.SOULS_STORED, Dice.roll("D3"));
            }
            
            // Reward potions are packed at potency 3 and their kinds marked known. gainExperience
            // unlocks these two rewards at levels 7 and 14.
            if (itemRewards.Contains(Heritage.POTION_OF_ANTIDOTE)) {
                Potion potion = (Potion)Item.createItem("Potion of Antidote", true);
                getItemArray().addItem(potion);
                potion.setPotency(3);
                potion.setIdentified(true);
                setPotionKnown(Potions.ANTIDOTE, true);
            } if (itemRewards.Contains(Heritage.POTION_OF_HEALING)) {
                Potion potion = (Potion)Item.createItem("Potion of Healing", true);
                getItemArray().addItem(potion);
                potion.setPotency(3);
                potion.setIdentified(true);
                setPotionKnown(HUMANOID, true);
            }
            
            // Every non-heroic type gets one full ration and one full flask here.
            item = Item.createItem("Food Ration", true);
            ((Food)item).setUseCount(((Food)item).getMaxUseCount());
            getItemArray().addItem(item);
            item.setIdentified(true);
            item = Item.createItem("Water Flask", true);
            ((Food)item).setUseCount(((Food)item).getMaxUseCount());
            getItemArray().addItem(item);
            item.setIdentified(true);

            // The achievement bonuses below apply to casual types too, and they act on whatever
            // main-hand item the kit equipped.
            if (itemRewards.Contains(Heritage.COMMON_LITERACY)) {
                setTalentKnown(QUEST_BOSS, true);
                setTalentKnown(UNDEAD, true);
            } if (Achievements.isCompleted(Heritage.THE_INTERFACE_DOG) && getMainHandItem() != null) {
                getMainHandItem().setBlessed(true);
            } if (Achievements.isCompleted(Heritage.CELESTIAL_MASTERY)) {
                // Each mastery teaches one random spell and its tome. The index is RNG.random(10)
                // for celestial, offset by 10 for draconic and by 20 for infernal, so the spell
                // comes from three separate groups of ten BITSL entries.
                long celestialSpell = BitDefines.BITSL[RNG.random(10)];
                setSpellKnown(celestialSpell, true);
                setTomeKnown(celestialSpell, true);
            } if (Achievements.isCompleted(Heritage.DRACONIC_MASTERY)) {
                long draconicSpell = BitDefines.BITSL[RNG.random(10) + 10];
                setSpellKnown(draconicSpell, true);
                setTomeKnown(draconicSpell, true);
            } if (Achievements.isCompleted(Heritage.INFERNAL_MASTERY)) {
                long infernalSpell = BitDefines.BITSL[RNG.random(10) + 20];
                setSpellKnown(infernalSpell, true);
                setTomeKnown(infernalSpell, true);
            } if (Achievements.isCompleted(Heritage.AMULET_KNOWLEDGE)) {
                // Each knowledge achievement marks a whole family known by setting its set to the
                // same mask that the matching set...Known method treats as complete.
                knownAmulets.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.RING_KNOWLEDGE)) {
                knownRings.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.WAND_KNOWLEDGE)) {
                knownWands.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.SCROLL_KNOWLEDGE)) {
                knownScrolls.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.POTION_KNOWLEDGE)) {
                knownPotions.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.ENCHANT_KNOWLEDGE)) {
                knownEnchants.setValue(1073741823L);
            } if (Achievements.isCompleted(Heritage.THE_SILVER_SPOON)) {
                // An enchantable main-hand item gets one random enchant picked from
                // Enchants.ENTRIES BITSL entries, and that enchant is marked known.
                item = getMainHandItem();
                if (item != null && item is Enchantable) {
                    long enchant = BitDefines.BITSL[RNG.random(Enchants.ENTRIES)];
                    ((Enchantable)item).setEnchant(enchant);
                    setEnchantKnown(enchant, true);
                }
            } if (itemRewards.Contains(Heritage.CANIS_WOOFUS)) {
                woofus = true;
            }
        }

        /// <summary>
        /// Copy constructor. Lore sets and strings are copied, not shared. gameEvents is allocated
        /// fresh at the full size and takes the events of the copied player.
        /// </summary>
        public Player(Player player) : base(player) {
            // duplicate gives the copy its own shirt and hood items.
            shirt = player.shirt.duplicate();
            hood = player.hood.duplicate();
            title = player.title == null ? null : String.Copy(player.title);
            playerid = player.playerid == null ? null : String.Copy(player.playerid);
            causeOfDeath = player.causeOfDeath == null ? null : String.Copy(player.causeOfDeath);
            heroType = player.heroType;
            knownAmulets = new Amulets(player.knownAmulets);
            knownRings = new Rings(player.knownRings);
            knownWands = new Wands(player.knownWands);
            knownTomes = new Spells(player.knownTomes);
            knownScrolls = new Scrolls(player.knownScrolls);
            knownPotions = new Potions(player.knownPotions);
            knownEnchants = new Enchants(player.knownEnchants);
            gameEvents = new long[(int)GameEvent.LAST_EVENT / 60 + 1];
            // Math.Min copies only as many words as both arrays have. A shorter source leaves the
            // remaining words cleared.
            Array.Copy(player.gameEvents, gameEvents, Math.Min(gameEvents.Length, player.gameEvents.Length));
            feasts = player.feasts;
            woofus = player.woofus;
        }

        /// <summary>
        /// Registers itself as Singletons.player before loading unless ignoreSingletons is set.
        /// fromXMLNode may then also set Singletons.area and place this player in it.
        /// </summary>
        public Player(XMLNode node, bool ignoreSingletons = false) : base(CreatureType.Player) {
            this.ignoreSingletons = ignoreSingletons;
            if (!ignoreSingletons) {
                Singletons.player = this;
            } gameEvents = new long[(int)GameEvent.LAST_EVENT / 60 + 1];
            fromXMLNode(node);
        }

        /// <summary>
        /// Adds the player attributes to Creature's tree. The shirt and hood are saved only as
        /// their enchant numbers, which fromXMLNode passes back to createShirt/createHood. heroType
        /// and the known sets are saved as numbers.
        /// </summary>
        public override XMLTree toXMLTree() {
            XMLTree tree = base.toXMLTree();
            if (title != null) {
                tree.getRoot().addAttribute("title", title);
            } if (causeOfDeath != null) {
                tree.getRoot().addAttribute("c.o.d.", causeOfDeath);
            }
            
            tree.getRoot().addAttribute("shirt", "" + ((Enchantable)shirt).getEnchant());
            tree.getRoot().addAttribute("hood", "" + ((Enchantable)hood).getEnchant());
            tree.getRoot().addAttribute("herotype", "" + (int)heroType);
            tree.getRoot().addAttribute("knownamulets", "" + knownAmulets.getValue());
            tree.getRoot().addAttribute("knownrings", "" + knownRings.getValue());
            tree.getRoot().addAttribute("knownwands", "" + knownWands.getValue());
            tree.getRoot().addAttribute("knowntomes", "" + knownTomes.getValue());
            tree.getRoot().addAttribute("knownscrolls", "" + knownScrolls.getValue());
            tree.getRoot().addAttribute("knownpotions", "" + knownPotions.getValue());
            tree.getRoot().addAttribute("knownenchants", "" + knownEnchants.getValue());

            // Writes one attribute per word, named gameevents0 and gameevents1. fromXMLNode reads
            // back as many words as the current array holds, so if more words are added, older
            // saves load with the new words cleared.
            for (int i = 0; i < gameEvents.Length; i++) {
                string attribute = "gameevents" + i;
                tree.getRoot().addAttribute(attribute, ""+gameEvents[i]);
            } 
            
            tree.getRoot().addAttribute("feasts", "" + feasts);
            tree.getRoot().addAttribute("woofus", woofus.ToString());
            
            // Areas are written only for a living player while an area is loaded. The current
            // area's index comes first, then every area in the chain from getFirstArea is added as
            // a child, in order. fromXMLNode relinks them in that same order.
            if (Singletons.area != null && causeOfDeath == null) {
                int areaIndex = Singletons.area.getAreaIndex();
                tree.getRoot().addAttribute("area", "" + areaIndex);
                Area area = Singletons.area.getFirstArea();
                for (int i = 0, j = area.getAreaCount(); i < j; i++) {
                    tree.getRoot().addChild(area.toXMLTree().getRoot());
                    area = area.getNextArea();
                }
            }

            // Checks the saved state against limits: an ability score above 28 plus ability
            // choices, or any resistance score above 0, raises PlayerCheat with the client. The
            // tree is returned in both cases.
            if (getAbilityScore() > getMaxAbilityScore() || getResistanceScore() > 0) {
                Singletons.client.handleGUIEvent(GUIEvent.PlayerCheat);
            }

            return tree;
        }

        /// <summary>
        /// Loads the player fields first, then lets Creature load its part, then rebuilds the shirt
        /// and hood. A missing known-set attribute yields a fresh default set, a missing event word
        /// keeps its current value, and a missing herotype leaves heroType unchanged. A null node
        /// skips the player fields but still calls base.fromXMLNode.
        /// </summary>
        public override void fromXMLNode(XMLNode node) {
            if (node != null) {
                title = node.getAttribute("title");
                playerid = node.getAttribute("id");
                if (node.getAttribute("herotype") != null) {
                    heroType = (HeroType)node.getIntAttribute("herotype");
                }

                // Stays -1 when the save has no area attribute.
                int index = -1;
                List<Area> areas = new List<Area>();

                if (node.getAttribute("area") != null) {
                    index = node.getIntAttribute("area");
                } if (node.getAttribute("c.o.d.") != null) {
                    setCauseOfDeath(node.getAttribute("c.o.d."));
                }
                
                if (node.getAttribute("knownamulets") != null) {
                    knownAmulets = new Amulets(node.getLongAttribute("knownamulets"));
                } else {
                    knownAmulets = new Amulets();
                } if (node.getAttribute("knownrings") != null) {
                    knownRings = new Rings(node.getLongAttribute("knownrings"));
                } else {
                    knownRings = new Rings();
                } if (node.getAttribute("knownwands") != null) {
                    knownWands = new Wands(node.getLongAttribute("knownwands"));
                } else {
                    knownWands = new Wands();
                } if (node.getAttribute("knowntomes") != null) {
                    knownTomes = new Spells(node.getLongAttribute("knowntomes"));
                } else {
                    knownTomes = new Spells();
                } if (node.getAttribute("knownscrolls") != null) {
                    knownScrolls = new Scrolls(node.getLongAttribute("knownscrolls"));
                } else {
                    knownScrolls = new Scrolls();
                } if (node.getAttribute("knownpotions") != null) {
                    knownPotions = new Potions(node.getLongAttribute("knownpotions"));
                } else {
                    knownPotions = new Potions();
                } if (node.getAttribute("knownenchants") != null) {
                    knownEnchants = new Enchants(node.getLongAttribute("knownenchants"));
                } else {
                    knownEnchants = new Enchants();
                }

                for (int i = 0; i < gameEvents.Length; i++) {
                    string attribute = "gameevents" + i;
                    if (node.getAttribute(attribute) != null) {
                        gameEvents[i] = node.getLongAttribute(attribute);
                    }
                } if (node.getAttribute("feasts") != null) {
                    feasts = node.getIntAttribute("feasts");
                }

                woofus = node.getBooleanAttribute("woofus");

                // Collects only children named area, in document order, which is the order
                // toXMLTree wrote them starting from getFirstArea.
                if (node.getChild() != null) {
                    XMLNode child = node.getChild();
                    for (int i = 0, j = node.countChildren(); i < j; i++) {
                        if (child.getName().CompareTo("area") == 0) {
                            areas.Add(new Area(child));
                        } child = child.getNext();
                    }
                }

                // Rebuilds the doubly linked chain by pairing each area with the next. For
                // example, three areas become 0 <-> 1 <-> 2.
                if (areas.Count > 0) {
                    for (int i = 0, j = areas.Count; i < j - 1; i++) {
                        areas[i].setNextArea(areas[i + 1]);
                        areas[i + 1].setPrevArea(areas[i]);
                    }

                    // The saved index selects the current area, and the player is added to it at
                    // getX/getY, unless ignoreSingletons is set.
                    if (areas.Count > index && !ignoreSingletons) {
                        Singletons.area = areas[index];
                        Singletons.area.addCreature(this, getX(), getY());
                    }
                }
            }

            // Creature loads after the player fields. The shirt and hood are created after it so
            // that createShirt's isFemale test sees the loaded creature.
            base.fromXMLNode(node);

            if (node != null) {
                if (node.getAttribute("shirt") != null) {
                    shirt = createShirt(node.getIntAttribute("shirt"));
                } else {
                    shirt = createShirt(0);
                } if (node.getAttribute("hood") != null) {
                    hood = createHood(node.getIntAttribute("hood"));
                } else {
                    hood = createHood(0);
                }
            }
        }

        public override Creature duplicate() {
            return new Player(this);
        }

        public override int getKillExp() {
            return 10;
        }

        public bool isNormal() {
            return heroType == HeroType.NormalRogue;
        }

        public bool isCasual() {
            // True for CasualWarrior through CasualWarlock, that is, every type other than the two
            // rogues. getScore uses it for the completion bonus.
            return heroType != HeroType.NormalRogue && heroType != HeroType.HeroicRogue;
        }

        public bool isHeroic() {
            return heroType == HeroType.HeroicRogue;
        }

        public bool isBlackShirt() {
            return getShirtColor() == ShirtColor.Black;
        }

        public bool isRedShirt() {
            return getShirtColor() == ShirtColor.Red;
        }

        public bool isGreenShirt() {
            return getShirtColor() == ShirtColor.Green;
        }

        public bool isBlueShirt() {
            return getShirtColor() == ShirtColor.Blue;
        }

        public bool isOrangeShirt() {
            return getShirtColor() == ShirtColor.Orange;
        }

        public bool isYellowShirt() {
            return getShirtColor() == ShirtColor.Yellow;
        }

        public bool isPinkShirt() {
            return getShirtColor() == ShirtColor.Pink;
        }

        public bool isWhiteShirt() {
            return getShirtColor() == ShirtColor.White;
        }

        /// <summary>
        /// Each shirt colour is enchantable only once its own heritage achievement is complete. A
        /// colour whose achievement is incomplete, or any colour outside these eight, gives false.
        /// </summary>
        public bool isShirtEnchantable() {
            // Condemnum Seethia
            if (isBlackShirt() && Achievements.isCompleted(Heritage.DEFILE_THIS)) {
                return true;
            } // Ruber Beluae
            if (isRedShirt() && Achievements.isCompleted(Heritage.HEALTHY_DIET)) {
                return true;
            } // Verde Esse
            if (isGreenShirt() && Achievements.isCompleted(Heritage.MIGHTY_HULK)) {
                return true;
            } // Caerulus Enavigatio
            if (isBlueShirt() && Achievements.isCompleted(Heritage.LOOSE_WEIGHT)) {
                return true;
            } // Tawny Inops
            if (isOrangeShirt() && Achievements.isCompleted(Heritage.THE_WANDERER)) {
                return true;
            } // Sulous Fortunamus
            if (isYellowShirt() && Achievements.isCompleted(Heritage.THREE_TAILS)) {
                return true;
            } // Badius Est
            if (isPinkShirt() && Achievements.isCompleted(Heritage.THE_PINK_ORDER)) {
                return true;
            } // Albus Ombra
            if (isWhiteShirt() && Achievements.isCompleted(Heritage.BIG_BADA_BOOM)) {
                return true;
            } return false;
        }

        public bool isAmuletKnown(long amulet) {
            return knownAmulets.contains(amulet);
        }

        public bool isRingKnown(long ring) {
            return knownRings.contains(ring);
        }

        public bool isWandKnown(long wand) {
            return knownWands.contains(wand);
        }

        public bool isTomeKnown(long tome) {
            return knownTomes.contains(tome);
        }

        public override bool isScrollKnown(long scroll) {
            return knownScrolls.contains(scroll);
        }

        public override bool isPotionKnown(long potion) {
            return knownPotions.contains(potion);
        }

        public bool isEnchantKnown(long enchant) {
            return knownEnchants.contains(enchant);
        }

        /// <summary>
        /// Finds the word as event / 60 and the bit as event % 60. For example, GAME_OVER (11) is
        /// word 0 bit 11, and ANXIETY_FAILED (76) is word 1 bit 16.
        /// </summary>
        public bool isCompleted(GameEvent gameEvent) {
            return (gameEvents[(int)gameEvent / 60] & BitDefines.BITSL[(int)gameEvent % 60]) > 0;
        }

        /// <summary>
        /// True while any of the nine uniques has spawned without being killed, or a random
        /// encounter is flagged. finishEncounter clears exactly these conditions.
        /// </summary>
        public bool isEncounterInProgress() {
            if ((isCompleted(GameEvent.PRINCE_SPAWNED) && !isCompleted(GameEvent.PRINCE_KILLED)) ||
                (isCompleted(GameEvent.ASSASSIN_SPAWNED) && !isCompleted(GameEvent.ASSASSIN_KILLED)) ||
                (isCompleted(GameEvent.BEARTAMER_SPAWNED) && !isCompleted(GameEvent.BEARTAMER_KILLED)) ||
                (isCompleted(GameEvent.ICE_QUEEN_SPAWNED) && !isCompleted(GameEvent.ICE_QUEEN_KILLED)) ||
                (isCompleted(GameEvent.ARCHMAGE_SPAWNED) && !isCompleted(GameEvent.ARCHMAGE_KILLED)) ||
                (isCompleted(GameEvent.TRICKSTER_SPAWNED) && !isCompleted(GameEvent.TRICKSTER_KILLED)) ||
                (isCompleted(GameEvent.SWORDMASTER_SPAWNED) && !isCompleted(GameEvent.SWORDMASTER_KILLED)) ||
                (isCompleted(GameEvent.RANGER_SPAWNED) && !isCompleted(GameEvent.RANGER_KILLED)) ||
                (isCompleted(GameEvent.PALADIN_SPAWNED) && !isCompleted(GameEvent.PALADIN_KILLED)) ||
                 isCompleted(GameEvent.RANDOM_SPAWNED)) {
                return true;
            } return false;
        }

        /// <summary>
        /// True while any quest has its start or spawn flag set without its end flag. The final
        /// phase counts from FINAL_PHASE_1 until FINAL_PHASE_4 is set, and neither finishQuest nor
        /// cancelQuest touches those phase flags.
        /// </summary>
        public bool isQuestInProgress() {
            if ((isCompleted(GameEvent.ARTIFICER_SPAWNED) && !isCompleted(GameEvent.ARTIFICER_KILLED)) ||
                (isCompleted(GameEvent.EQUALIZER_STARTED) && !isCompleted(GameEvent.EQUALIZER_FINISHED)) ||
                (isCompleted(GameEvent.SPIDER_CAVE_STARTED) && !isCompleted(GameEvent.SPIDER_CAVE_FINISHED)) ||
                (isCompleted(GameEvent.WORSHIPPERS_STARTED) && !isCompleted(GameEvent.WORSHIPPERS_FINISHED)) ||
                (isCompleted(GameEvent.GURMUR_SPAWNED) && !isCompleted(GameEvent.GURMUR_KILLED)) ||
                (isCompleted(GameEvent.NABON_SPAWNED) && !isCompleted(GameEvent.NABON_KILLED)) ||
                (isCompleted(GameEvent.FINAL_PHASE_1) && !isCompleted(GameEvent.FINAL_PHASE_4)) ||
                (isCompleted(GameEvent.BALTHAR_SPAWNED) && !isCompleted(GameEvent.BALTHAR_KILLED)) ||
                (isCompleted(GameEvent.STEALER_SPAWNED) && !isCompleted(GameEvent.STEALER_KILLED)) ||
                (isCompleted(GameEvent.MARKSMAN_SPAWNED) && !isCompleted(GameEvent.MARKSMAN_FINISHED)) ||
                (isCompleted(GameEvent.SKALDIR_1_SPAWNED) && !isCompleted(GameEvent.SKALDIR_1_KILLED)) ||
                (isCompleted(GameEvent.SKALDIR_2_SPAWNED) && !isCompleted(GameEvent.SKALDIR_2_KILLED))) {
                return true; 
            } return false;
        }

        public bool isCanisWoofus() {
            return woofus;
        }

        public override string getLocalizedName() {
            return getName();
        }

        public Armour getShirt() {
            return (Armour)shirt;
        }

        public Armour getHood() {
            return (Armour)hood;
        }
        
        public string getTitle() {
            return title;
        }

        public string getLocalizedTitle() {
            return Localization.getString(StrCat.ChallengeTitles, title);
        }

        public string getPlayerID() {
            return playerid;
        }

        public string getCauseOfDeath() {
            return causeOfDeath;
        }
        
        /// <summary>
        /// Counts the set flags across the numeric FOUND range, giving a result from 0 to 9.
        /// </summary>
        public int getNumberOfHeroesFound() {
            int result = 0;
            for (int i = (int)GameEvent.ARNOLD_FOUND; i <= (int)GameEvent.SYLVIE_FOUND; i++) {
                if (isCompleted((GameEvent)i)) {
                    result++;
                }
            } return result;
        }

        /// <summary>
        /// Collects every hero not yet found and uses RNG.random(count) as an index into that list.
        /// Returns UNDEFINED once all nine are found.
        /// </summary>
        public GameEvent getRandomUnfoundHero() {
            List<GameEvent> events = new List<GameEvent>();

            if (!isCompleted(GameEvent.ARNOLD_FOUND)) {
                events.Add(GameEvent.ARNOLD_FOUND);
            } if (!isCompleted(GameEvent.BRUCE_FOUND)) {
                events.Add(GameEvent.BRUCE_FOUND);
            } if (!isCompleted(GameEvent.DOLPH_FOUND)) {
                events.Add(GameEvent.DOLPH_FOUND);
            } if (!isCompleted(GameEvent.JASON_FOUND)) {
                events.Add(GameEvent.JASON_FOUND);
            } if (!isCompleted(GameEvent.JEANNE_FOUND)) {
                events.Add(GameEvent.JEANNE_FOUND);
            } if (!isCompleted(GameEvent.LYMAN_FOUND)) {
                events.Add(GameEvent.LYMAN_FOUND);
            } if (!isCompleted(GameEvent.NORRIS_FOUND)) {
                events.Add(GameEvent.NORRIS_FOUND);
            } if (!isCompleted(GameEvent.RANDY_FOUND)) {
                events.Add(GameEvent.RANDY_FOUND);
            } if (!isCompleted(GameEvent.SYLVIE_FOUND)) {
                events.Add(GameEvent.SYLVIE_FOUND);
            }

            if (events.Count > 0) {
                return events[RNG.random(events.Count)];
            } return GameEvent.UNDEFINED;
        }

        /// <summary>
        /// Works like getRandomUnfoundHero over the SPAWNED flags, so a hero that has spawned is
        /// not offered again even if it was never found.
        /// </summary>
        public GameEvent getRandomUnspawnedHero() {
            List<GameEvent> events = new List<GameEvent>();

            if (!isCompleted(GameEvent.ARNOLD_SPAWNED)) {
                events.Add(GameEvent.ARNOLD_SPAWNED);
            } if (!isCompleted(GameEvent.BRUCE_SPAWNED)) {
                events.Add(GameEvent.BRUCE_SPAWNED);
            } if (!isCompleted(GameEvent.DOLPH_SPAWNED)) {
                events.Add(GameEvent.DOLPH_SPAWNED);
            } if (!isCompleted(GameEvent.JASON_SPAWNED)) {
                events.Add(GameEvent.JASON_SPAWNED);
            } if (!isCompleted(GameEvent.JEANNE_SPAWNED)) {
                events.Add(GameEvent.JEANNE_SPAWNED);
            } if (!isCompleted(GameEvent.LYMAN_SPAWNED)) {
                events.Add(GameEvent.LYMAN_SPAWNED);
            } if (!isCompleted(GameEvent.NORRIS_SPAWNED)) {
                events.Add(GameEvent.NORRIS_SPAWNED);
            } if (!isCompleted(GameEvent.RANDY_SPAWNED)) {
                events.Add(GameEvent.RANDY_SPAWNED);
            } if (!isCompleted(GameEvent.SYLVIE_SPAWNED)) {
                events.Add(GameEvent.SYLVIE_SPAWNED);
            }

            if (events.Count > 0) {
                return events[RNG.random(events.Count)];
            } return GameEvent.UNDEFINED;
        }

        /// <summary>
        /// These getters return the stored set objects themselves. Changes made through them skip
        /// the achievement checks in the set...Known methods.
        /// </summary>
        public Amulets getKnownAmulets() {
            return knownAmulets;
        }

        public Rings getKnownRings() {
            return knownRings;
        }

        public Wands getKnownWands() {
            return knownWands;
        }

        public Spells getKnownTomes() {
            return knownTomes;
        }

        public Scrolls getKnownScrolls() {
            return knownScrolls;
        }

        public Potions getKnownPotions() {
            return knownPotions;
        }

        public Enchants getKnownEnchants() {
            return knownEnchants;
        }

        /// <summary>
        /// Each count is the number of set bits in its set. getScore adds five of these counts,
        /// leaving out tomes and enchants.
        /// </summary>
        public int getNumberOfKnownAmulets() {
            return knownAmulets.getBitCount();
        }

        public int getNumberOfKnownRings() {
            return knownRings.getBitCount();
        }

        public int getNumberOfKnownWands() {
            return knownWands.getBitCount();
        }

        public int getNumberOfKnownTomes() {
            return knownTomes.getBitCount();
        }

        public int getNumberOfKnownScrolls() {
            return knownScrolls.getBitCount();
        }

        public int getNumberOfKnownPotions() {
            return knownPotions.getBitCount();
        }

        public int getNumberOfKnownEnchants() {
            return knownEnchants.getBitCount();
        }

        /// <summary>
        /// Returns the raw feasts value, not the chance.
        /// </summary>
        public int getEncounterModifier() {
            return feasts;
        }

        /// <summary>
        /// Worn curses minus the luck modifier, floored at 0, plus feasts selects one of eleven
        /// steps. Each case rounds a fraction: 2 + 7/9 gives 3, 8 + 1/3 gives 8, 41 + 2/3 gives 42,
        /// 97 + 2/9 gives 97, and 10 or more gives 100. Example: three curses, luck 1 and feasts 0
        /// give 2, which returns 17. High luck cannot push the result below the feasts step.
        /// </summary>
        public int getEncounterChance() {
            int modifier = getEquipment().countCurses(true) - getEquipment().getLuckModifier();
            if (modifier < 0) {
                modifier = 0;
            } modifier += feasts;
            switch (modifier) {
                case 0: return (int)Math.Round(2 + 7/9.0);
                case 1: return (int)Math.Round(8 + 1/3.0);
                case 2: return (int)Math.Round(16 + 2/3.0);
                case 3: return (int)Math.Round(27 + 7/9.0);
                case 4: return (int)Math.Round(41 + 2/3.0);
                case 5: return (int)Math.Round(58 + 1/3.0);
                case 6: return (int)Math.Round(72 + 2/9.0);
                case 7: return (int)Math.Round(83 + 1/3.0);
                case 8: return (int)Math.Round(91 + 2/3.0);
                case 9: return (int)Math.Round(97 + 2/9.0);
                default: return 100;
            }
        }

        /// <summary>
        /// Sums experience, one point per 100 turns, gold held plus gold spent, 10 per known
        /// amulet, ring, wand, scroll and potion kind, 25 per spell, 100 per talent, 50 per point
        /// of the four attribute modifiers, and 25 per point of the twelve resistance readings.
        /// Example: 400 experience, 1234 turns, 60 gold, 5 kinds, 2 spells, 1 talent and zero
        /// modifiers and resistances give 400 + 12 + 60 + 50 + 50 + 100 = 672.
        /// </summary>
        public int getScore() {
            int gold = getCombinedGoldCoins() + Statistics.get(Statistic.GOLD_SPENT);
            int items = getNumberOfKnownAmulets() + getNumberOfKnownRings() + getNumberOfKnownWands() + getNumberOfKnownScrolls() + getNumberOfKnownPotions();
            int score = getExperience().getValue() + Statistics.get(Statistic.TURNS_PLAYED) / 100 + gold + items * 10 + getNumberOfKnownSpells() * 25 + getNumberOfKnownTalents() * 100 + 
                (getStrengthModifier() + getAgilityModifier() + getStaminaModifier() + getCharismaModifier()) * 50 + (getModifiedPhysicalResistance(true) + getModifiedPhysicalResistance(false) + 
                getModifiedFireResistance(true) + getModifiedFireResistance(false) + getModifiedFrostResistance(true) + getModifiedFrostResistance(false) + getModifiedShockResistance(true) + 
                getModifiedShockResistance(false) + getModifiedPoisonResistance(true) + getModifiedPoisonResistance(false) + getModifiedDiseaseResistance(true) + getModifiedDiseaseResistance(false)) * 25;

            // A casual hero with GAME_OVER set earns a flat 10000 more.
            if (isCompleted(GameEvent.GAME_OVER) && isCasual()) {
                score += 10000;
            } return score;
        }

        /// <summary>
        /// Lists every talent as "index: name", whether known or not, with the $7 prefix marking
        /// known ones.
        /// </summary>
        public List<string> getTalents() {
            List<string> talents = new List<string>();
            for (int i = 0; i < Talents.ENTRIES; i++) {
                long talent = BitDefines.BITSL[i];
                string prefix = (isTalentKnown(talent) ? "$7" : "");
                talents.Add(prefix + i + ": " + Talents.getLocalizedName(talent));
            } return talents;
        }

        /// <summary>
        /// Uses the same format as getTalents but numbers spells from 30, so spell 0 is listed as
        /// 30.
        /// </summary>
        public List<string> getSpells() {
            List<string> spells = new List<string>();
            for (int i = 0; i < Spells.ENTRIES; i++) {
                long spell = BitDefines.BITSL[i];
                string prefix = (isSpellKnown(spell) ? "$7" : "");
                spells.Add(prefix + (i + 30) + ": " + Spells.getLocalizedName(spell));
            } return spells;
        }

        /// <summary>
        /// This is the ceiling toXMLTree's cheat check compares the ability score against.
        /// </summary>
        public int getMaxAbilityScore() {
            return 28 + getExperience().getAbilityChoices();
        }

        /// <summary>
        /// Offers each unique whose SPAWNED flag is still clear and picks one at random.
        /// finishEncounter clears that flag for a unique that was not killed, so it can come up
        /// again. Returns RandomEncounter once all nine have spawned.
        /// </summary>
        public Encounter getRandomEncounter() {
            List<Encounter> events = new List<Encounter>();
            if (!isCompleted(GameEvent.PRINCE_SPAWNED)) {
                events.Add(Encounter.PrinceAltren);
            } if (!isCompleted(GameEvent.ASSASSIN_SPAWNED)) {
                events.Add(Encounter.MasterGifinGif);
            } if (!isCompleted(GameEvent.BEARTAMER_SPAWNED)) {
                events.Add(Encounter.BeartamerGareth);
            } if (!isCompleted(GameEvent.ICE_QUEEN_SPAWNED)) {
                events.Add(Encounter.IceQueenAltara);
            } if (!isCompleted(GameEvent.ARCHMAGE_SPAWNED)) {
                events.Add(Encounter.ArchmageGyffendal);
            } if (!isCompleted(GameEvent.TRICKSTER_SPAWNED)) {
                events.Add(Encounter.RyanTheTrickster);
            } if (!isCompleted(GameEvent.SWORDMASTER_SPAWNED)) {
                events.Add(Encounter.SwordmasterLogar);
            } if (!isCompleted(GameEvent.RANGER_SPAWNED)) {
                events.Add(Encounter.RangerSatyrDae);
            } if (!isCompleted(GameEvent.PALADIN_SPAWNED)) {
                events.Add(Encounter.DawidThePaladin);
            } if (events.Count > 0) {
                return events[RNG.random(events.Count)];
           } return Encounter.RandomEncounter;
        }

        /// <summary>
        /// Ends the current encounter: drops the random flag, clears the spawn flag of any unique
        /// that was not killed, and resets feasts to 0. A killed unique keeps both flags set and
        /// stays out of getRandomEncounter.
        /// </summary>
        public void finishEncounter() {
            if (isCompleted(GameEvent.RANDOM_SPAWNED)) {
                setCompleted(GameEvent.RANDOM_SPAWNED, false);
            } if (isCompleted(GameEvent.PRINCE_SPAWNED) && !isCompleted(GameEvent.PRINCE_KILLED)) {
                setCompleted(GameEvent.PRINCE_SPAWNED, false);
            } if (isCompleted(GameEvent.ASSASSIN_SPAWNED) && !isCompleted(GameEvent.ASSASSIN_KILLED)) {
                setCompleted(GameEvent.ASSASSIN_SPAWNED, false);
            } if (isCompleted(GameEvent.BEARTAMER_SPAWNED) && !isCompleted(GameEvent.BEARTAMER_KILLED)) {
                setCompleted(GameEvent.BEARTAMER_SPAWNED, false);
            } if (isCompleted(GameEvent.ICE_QUEEN_SPAWNED) && !isCompleted(GameEvent.ICE_QUEEN_KILLED)) {
                setCompleted(GameEvent.ICE_QUEEN_SPAWNED, false);
            } if (isCompleted(GameEvent.ARCHMAGE_SPAWNED) && !isCompleted(GameEvent.ARCHMAGE_KILLED)) {
                setCompleted(GameEvent.ARCHMAGE_SPAWNED, false);
            } if (isCompleted(GameEvent.TRICKSTER_SPAWNED) && !isCompleted(GameEvent.TRICKSTER_KILLED)) {
                setCompleted(GameEvent.TRICKSTER_SPAWNED, false);
            } if (isCompleted(GameEvent.SWORDMASTER_SPAWNED) && !isCompleted(GameEvent.SWORDMASTER_KILLED)) {
                setCompleted(GameEvent.SWORDMASTER_SPAWNED, false);
            } if (isCompleted(GameEvent.RANGER_SPAWNED) && !isCompleted(GameEvent.RANGER_KILLED)) {
                setCompleted(GameEvent.RANGER_SPAWNED, false);
            } if (isCompleted(GameEvent.PALADIN_SPAWNED) && !isCompleted(GameEvent.PALADIN_KILLED)) {
                setCompleted(GameEvent.PALADIN_SPAWNED, false);
            } feasts = 0;
        }

        /// <summary>
        /// Closes every quest that is in progress. The end flag is set either way. On failure the
        /// start flag is also cleared, so the quest shows as ended without having started; a
        /// success keeps both flags. Artificer success unlocks the fine schematics and
        /// CRAFTALICIOUS, and marksman success adds gold.
        /// </summary>
        public void finishQuest(bool failed) {
            if (isCompleted(GameEvent.ARTIFICER_SPAWNED) && !isCompleted(GameEvent.ARTIFICER_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.ARTIFICER_SPAWNED, false);
                } else {
                    // Update journal after killing the Artificer                    
                    Achievements.setCompleted(Schematic.FINE_DAGGER, true, false);
                    Achievements.setCompleted(Schematic.FINE_AXE, true, false);
                    Achievements.setCompleted(Schematic.FINE_STAFF, true, false);
                    Achievements.setCompleted(Schematic.WIZARD_STAFF, true, false);
                    Achievements.setCompleted(Schematic.FINE_DIGGER, true, false);
                    Achievements.setCompleted(Schematic.FINE_SPEAR, true, false);
                    Achievements.setCompleted(Schematic.FINE_BOW, true, false);
                    Achievements.setCompleted(Schematic.FINE_BUCKLER, true, false);
                    Achievements.setCompleted(Schematic.FINE_PADDED_CAP, true, false);
                    Achievements.setCompleted(Schematic.FINE_PADDED_ARMOUR, true, false);
                    Achievements.setCompleted(Heritage.CRAFTALICIOUS, true, true);
                } setCompleted(GameEvent.ARTIFICER_KILLED, true);
            } if (isCompleted(GameEvent.EQUALIZER_STARTED) && !isCompleted(GameEvent.EQUALIZER_FINISHED)) {
                if (failed) {
                    setCompleted(GameEvent.EQUALIZER_STARTED, false);
                } setCompleted(GameEvent.EQUALIZER_FINISHED, true);
            } if (isCompleted(GameEvent.SPIDER_CAVE_STARTED) && !isCompleted(GameEvent.SPIDER_CAVE_FINISHED)) {
                if (failed) {
                    setCompleted(GameEvent.SPIDER_CAVE_STARTED, false);
                } setCompleted(GameEvent.SPIDER_CAVE_FINISHED, true);
            } if (isCompleted(GameEvent.WORSHIPPERS_STARTED) && !isCompleted(GameEvent.WORSHIPPERS_FINISHED)) {
                if (failed) {
                    setCompleted(GameEvent.WORSHIPPERS_STARTED, false);
                } setCompleted(GameEvent.WORSHIPPERS_FINISHED, true);
            } if (isCompleted(GameEvent.GURMUR_SPAWNED) && !isCompleted(GameEvent.GURMUR_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.GURMUR_SPAWNED, false);
                } setCompleted(GameEvent.GURMUR_KILLED, true);
            } if (isCompleted(GameEvent.NABON_SPAWNED) && !isCompleted(GameEvent.NABON_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.NABON_SPAWNED, false);
                } setCompleted(GameEvent.NABON_KILLED, true);
            } if (isCompleted(GameEvent.BALTHAR_SPAWNED) && !isCompleted(GameEvent.BALTHAR_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.BALTHAR_SPAWNED, false);
                } setCompleted(GameEvent.BALTHAR_KILLED, true);
            } if (isCompleted(GameEvent.STEALER_SPAWNED) && !isCompleted(GameEvent.STEALER_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.STEALER_SPAWNED, false);
                } setCompleted(GameEvent.STEALER_KILLED, true);
            } if (isCompleted(GameEvent.MARKSMAN_SPAWNED) && !isCompleted(GameEvent.MARKSMAN_FINISHED)) {
                if (failed) {
                    setCompleted(GameEvent.MARKSMAN_SPAWNED, false);
                } setCompleted(GameEvent.MARKSMAN_FINISHED, true);                
                if (!failed) {
                    // GOLD_SPENT rises along with GOLD_STORED, and getScore counts GOLD_SPENT as
                    // gold.
                    Statistics.inc(Statistic.GOLD_STORED, 20);
                    Statistics.inc(Statistic.GOLD_SPENT, 20);
                    SoundDefines.playSound(Sound.LootCoins, null);
                }
            } if (isCompleted(GameEvent.SKALDIR_1_SPAWNED) && !isCompleted(GameEvent.SKALDIR_1_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.SKALDIR_1_SPAWNED, false);
                } setCompleted(GameEvent.SKALDIR_1_KILLED, true);
            } if (isCompleted(GameEvent.SKALDIR_2_SPAWNED) && !isCompleted(GameEvent.SKALDIR_2_KILLED)) {
                if (failed) {
                    setCompleted(GameEvent.SKALDIR_2_SPAWNED, false);
                } setCompleted(GameEvent.SKALDIR_2_KILLED, true);
            }
        }

        /// <summary>
        /// Unlike finishQuest, this only clears the start flag of an open quest and leaves its end
        /// flag clear. isQuestInProgress then reads false and the quest looks unstarted.
        /// </summary>
        public void cancelQuest() {
            if (isCompleted(GameEvent.ARTIFICER_SPAWNED) && !isCompleted(GameEvent.ARTIFICER_KILLED)) {
                setCompleted(GameEvent.ARTIFICER_SPAWNED, false);
            } if (isCompleted(GameEvent.EQUALIZER_STARTED) && !isCompleted(GameEvent.EQUALIZER_FINISHED)) {
                setCompleted(GameEvent.EQUALIZER_STARTED, false);
            } if (isCompleted(GameEvent.SPIDER_CAVE_STARTED) && !isCompleted(GameEvent.SPIDER_CAVE_FINISHED)) {
                setCompleted(GameEvent.SPIDER_CAVE_STARTED, false);
            } if (isCompleted(GameEvent.WORSHIPPERS_STARTED) && !isCompleted(GameEvent.WORSHIPPERS_FINISHED)) {
                setCompleted(GameEvent.WORSHIPPERS_STARTED, false);
            } if (isCompleted(GameEvent.GURMUR_SPAWNED) && !isCompleted(GameEvent.GURMUR_KILLED)) {
                setCompleted(GameEvent.GURMUR_SPAWNED, false);
            } if (isCompleted(GameEvent.NABON_SPAWNED) && !isCompleted(GameEvent.NABON_KILLED)) {
                setCompleted(GameEvent.NABON_SPAWNED, false);
            } if (isCompleted(GameEvent.BALTHAR_SPAWNED) && !isCompleted(GameEvent.BALTHAR_KILLED)) {
                setCompleted(GameEvent.BALTHAR_SPAWNED, false);
            } if (isCompleted(GameEvent.STEALER_SPAWNED) && !isCompleted(GameEvent.STEALER_KILLED)) {
                setCompleted(GameEvent.STEALER_SPAWNED, false);
            } if (isCompleted(GameEvent.MARKSMAN_SPAWNED) && !isCompleted(GameEvent.MARKSMAN_FINISHED)) {
                setCompleted(GameEvent.MARKSMAN_SPAWNED, false);
            } if (isCompleted(GameEvent.SKALDIR_1_SPAWNED) && !isCompleted(GameEvent.SKALDIR_1_KILLED)) {
                setCompleted(GameEvent.SKALDIR_1_SPAWNED, false);
            } if (isCompleted(GameEvent.SKALDIR_2_SPAWNED) && !isCompleted(GameEvent.SKALDIR_2_KILLED)) {
                setCompleted(GameEvent.SKALDIR_2_SPAWNED, false);
            }
        }

        /// <summary>
        /// Tests combinations from most flags to fewest: all three, then each pair, then each
        /// single. It returns the first match and marks that path's challenge complete on every
        /// call. Without VERDICT, or with VERDICT but none of the three flags, it returns the
        /// Haxxor string. Example: CRUEL and GENTLE set gives Decent.
        /// </summary>
        public string getVerdictTitle() {
            if (isCompleted(GameEvent.VERDICT)) {
                bool cruel = isCompleted(GameEvent.CRUEL);
                bool fair = isCompleted(GameEvent.FAIR);
                bool gentle = isCompleted(GameEvent.GENTLE);

                // The non-short-circuit & on bools gives the same result as && here.
                if (cruel & fair & gentle) {
                    Achievements.setCompleted(Challenge.PATH_OF_WISDOM, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Wise");
                } if (cruel && fair) {
                    Achievements.setCompleted(Challenge.PATH_OF_JUSTICE, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Just");
                } if (cruel && gentle) {
                    Achievements.setCompleted(Challenge.PATH_OF_DECENCY, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Decent");
                } if (fair && gentle) {
                    Achievements.setCompleted(Challenge.PATH_OF_KINDNESS, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Kind");
                } if (cruel) {
                    Achievements.setCompleted(Challenge.PATH_OF_CRUELTY, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Cruel");
                } if (fair) {
                    Achievements.setCompleted(Challenge.PATH_OF_FAIRNESS, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Fair");
                } if (gentle) {
                    Achievements.setCompleted(Challenge.PATH_OF_COMPASSION, true, true);
                    return Localization.getString(StrCat.CreatureNames, "Gentle");
                }
            } return Localization.getString(StrCat.CreatureNames, "Haxxor");
        }
        
        public void setTitle(string title) {
            this.title = title;
        }
        
        /// <summary>
        /// Unlocks the heritage rewards for reaching levels 7 and 14. The new-hero constructor
        /// turns them into starting potions.
        /// </summary>
        public override void gainExperience(int value) {
            base.gainExperience(value);
            if (!Achievements.isCompleted(Heritage.POTION_OF_ANTIDOTE) && getLevel() >= 7) {
                Achievements.setCompleted(Heritage.POTION_OF_ANTIDOTE, true, true);
            } if (!Achievements.isCompleted(Heritage.POTION_OF_HEALING) && getLevel() >= 14) {
                Achievements.setCompleted(Heritage.POTION_OF_HEALING, true, true);
            }
        }

        /// <summary>
        /// The literal text "null" is stored as null, the same as no cause.
        /// </summary>
        public void setCauseOfDeath(string causeOfDeath) {            
            if (causeOfDeath != null && causeOfDeath.CompareTo("null") != 0) {
                this.causeOfDeath = causeOfDeath;
            } else {
                this.causeOfDeath = null;
            }
        }       

        /// <summary>
        /// The completion check runs only when a bit is being set, so forgetting a kind never
        /// unlocks anything, and the achievement needs every bit of the mask. setRingKnown,
        /// setWandKnown, setScrollKnown, setPotionKnown and setEnchantKnown follow the same
        /// pattern.
        /// </summary>
        public void setAmuletKnown(long amulet, bool state) {
            knownAmulets.setBit(amulet, state);
            if (state && (knownAmulets.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.AMULET_KNOWLEDGE, true, true);
            }
        }
        
        public void setRingKnown(long ring, bool state) {
            knownRings.setBit(ring, state);
            if (state && (knownRings.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.RING_KNOWLEDGE, true, true);
            }
        }

        public void setWandKnown(long wand, bool state) {
            knownWands.setBit(wand, state);
            if (state && (knownWands.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.WAND_KNOWLEDGE, true, true);
            }
        }

        /// <summary>
        /// Tomes have no completion achievement here; spell masteries are checked in setSpellKnown.
        /// </summary>
        public void setTomeKnown(long tome, bool state) {
            knownTomes.setBit(tome, state);
        }

        public void setScrollKnown(long scroll, bool state) {
            knownScrolls.setBit(scroll, state);
            if (state && (knownScrolls.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.SCROLL_KNOWLEDGE, true, true);
            }
        }

        public void setPotionKnown(long potion, bool state) {
            knownPotions.setBit(potion, state);
            if (state && (knownPotions.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.POTION_KNOWLEDGE, true, true);
            }
        }

        public void setEnchantKnown(long enchant, bool state) {
            knownEnchants.setBit(enchant, state);
            if (state && (knownEnchants.getValue() & 1073741823L) == 1073741823L) {
                Achievements.setCompleted(Heritage.ENCHANT_KNOWLEDGE, true, true);
            }
        }

        /// <summary>
        /// Reads the old state before updating, so it emits SPELL_LEARNED only on a false-to-true
        /// change and SPELL_FORGOTTEN only on true-to-false; repeating the same state emits
        /// nothing. Each mastery needs the new spell to fall in its group and the whole group to be
        /// known, so learning an unrelated spell does not recheck a group. IDLE_BOOKWORM is checked
        /// on every learn.
        /// </summary>
        public override void setSpellKnown(long spell, bool state) {
            bool known = isSpellKnown(spell);
            base.setSpellKnown(spell, state);
            if (state) {
                long spells = getKnownSpells().getValue();
                if ((spell & 1023L) > 0 &&
                    (spells & 1023L) == 1023L) {
                    Achievements.setCompleted(Heritage.CELESTIAL_MASTERY, true, true);
                } if ((spell & 1047552L) > 0 &&
                    (spells & 1047552L) == 1047552L) {
                    Achievements.setCompleted(Heritage.DRACONIC_MASTERY, true, true);
                } if ((spell & 1072693248L) > 0 &&
                    (spells & 1072693248L) == 1072693248L) {
                    Achievements.setCompleted(Heritage.INFERNAL_MASTERY, true, true);
                } if ((spell & 1098437885952L) > 0 &&
                    (spells & 1098437885952L) == 1098437885952L) {
                    Achievements.setCompleted(Heritage.ARCANE_MASTERY, true, true);
                } if ((spell & 1124800395214848L) > 0 &&
                    (spells & 1124800395214848L) == 1124800395214848L) {
                    Achievements.setCompleted(Heritage.BESTIAL_MASTERY, true, true);
                } if ((spell & 1151795604700004352L) > 0 &&
                    (spells & 1151795604700004352L) == 1151795604700004352L) {
                    Achievements.setCompleted(Heritage.ABYSSAL_MASTERY, true, true);
                } if ((spells & 1073741823L) == 1073741823L) {
                    Achievements.setCompleted(Challenge.IDLE_BOOKWORM, true, true);
                }
            } if (!known && state) {
                processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_LEARNED, this, spell));
            } else if (known && !state) {
                processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN, this, spell));
            }
        }
        
        /// <summary>
        /// Learning QUEST_BOSS unlocks COMMON_LITERACY and skips the other checks for that call.
        /// Any other call, including forgetting QUEST_BOSS, runs the talent-count and combination
        /// checks, each needing every bit of its mask. BLISSFUL_IGNORANCE needs six or more known
        /// talents with UNDEAD unknown. Events fire only on real changes, as in setSpellKnown.
        /// </summary>
        public override void setTalentKnown(long talent, bool state) {
            bool known = isTalentKnown(talent);
            base.setTalentKnown(talent, state);
            if (state && talent == QUEST_BOSS) {
                Achievements.setCompleted(Heritage.COMMON_LITERACY, true, true);
            } else {
                if (getKnownTalents().getBitCount() >= 6 && !isTalentKnown(UNDEAD)) {
                    Achievements.setCompleted(Heritage.BLISSFUL_IGNORANCE, true, true);
                } long talents = getKnownTalents().getValue();
                if ((talents & 1728L) == 1728L) {
                    Achievements.setCompleted(Heritage.SWORD_AND_BUCKLER, true, true);
                } if ((talents & 262151L) == 262151L) {
                    Achievements.setCompleted(Heritage.BOW_AND_ARROWS, true, true);
                } if ((talents & 61440L) == 61440L) {
                    Achievements.setCompleted(Heritage.WIZARD_STAFF, true, true);
                } if ((talents & 526384L) == 526384L) {
                    Achievements.setCompleted(Heritage.THROWING_KNIVES, true, true);
                } if ((talents & Achievements.DRUID_MASK) == Achievements.DRUID_MASK) {
                    Achievements.setCompleted(Heritage.SPIRITUAL_GUIDANCE, true, true);
                }
            } if (!known && state) {
                processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_LEARNED, this, talent));
                // Learning any talent in DRUID_MASK resets the SPIRIT_GUIDES statistic to 0.
                if ((talent & Achievements.DRUID_MASK) > 0) {
                    Statistics.set(Statistic.SPIRIT_GUIDES, 0);
                }
            } else if (known && !state) {
                processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, this, talent));
            }
        }

        /// <summary>
        /// Does nothing, and raises no event, when the flag already has the requested state.
        /// Setting a flag rechecks the hero and unique masks against word 0. Changing IS_IN_TOWN
        /// emits TOWN_ENTERED or TOWN_EXITED. The debug line is written on every call, including
        /// unchanged ones.
        /// </summary>
        public void setCompleted(GameEvent gameEvent, bool state) {
            Jaldalin.Utils.Debugger.debug("Singletons.player.setCompleted(" + gameEvent + ", " + state + ");");
            if (isCompleted(gameEvent) != state) {
                long bit = BitDefines.BITSL[(int)gameEvent % 60];
                if (state) {
                    gameEvents[(int)gameEvent / 60] |= bit;
                    if ((gameEvents[(int)GameEvent.UNDEFINED] & HERO_MASK) == HERO_MASK) {
                        Achievements.setCompleted(Heritage.HEROES_OF_HALLWOOD, true, true);
                    } if ((gameEvents[(int)GameEvent.UNDEFINED] & UNIQUE_KILL_MASK) == UNIQUE_KILL_MASK) {
                        Achievements.setCompleted(Challenge.METICULOUS_ONE, true, true);
                    } if (gameEvent == GameEvent.IS_IN_TOWN) {
                        processCreatureEvent(new CreatureEvent(CreatureEvent.TOWN_ENTERED, this, 0));
                    }
                } else {
                    gameEvents[(int)gameEvent / 60] &= ~bit;
                    if (gameEvent == GameEvent.IS_IN_TOWN) {
                        processCreatureEvent(new CreatureEvent(CreatureEvent.TOWN_EXITED, this, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Clamps to 0..5: 7 gives 5, -2 gives 0, and 3 stays 3.
        /// </summary>
        public void setEncounterModifier(int modifier) {
            if (modifier >= 0 && modifier <= 5) {
                feasts = modifier;
            } else if (modifier > 5) {
                feasts = 5;
            } else {
                feasts = 0;
            }
        }

        /// <summary>
        /// Takes the spread between the highest and lowest of strength, agility, stamina and
        /// charisma. A spread of 3 or less passes, and 4 passes at level 20. A female hero also
        /// passes at 4 when strength is below both agility and stamina and charisma is highest.
        /// Example: a female hero with 10/12/13/14 passes, while 12/10/13/14 fails that test below
        /// level 20.
        /// </summary>
        public bool followsTheRuleOfThree() {
            int lowest = getStrength();
            if (getAgility() < lowest)
                lowest = getAgility();

            if (getStamina() < lowest)
                lowest = getStamina();

            if (getCharisma() < lowest)
                lowest = getCharisma();

            int highest = getStrength();
            if (getAgility() > highest)
                highest = getAgility();

            if (getStamina() > highest)
                highest = getStamina();

            if (getCharisma() > highest)
                highest = getCharisma();

            int diff = highest - lowest;
            if ((getLevel() == 20 && diff <= 4) || diff <= 3) {
                return true;
            } if (isFemale() && diff <= 4 && lowest == getStrength() && highest == getCharisma() && getAgility() > getStrength() && getStamina() > getStrength()) {
                return true;
            } return false;
        }

        /// <summary>
        /// Counts 22 immunity checks, and holding all 22 unlocks SAFETY_CONSCIOUS as a side effect
        /// of building this text. The string then repeats each check to add one localized line per
        /// immunity held, in the same order as the count.
        /// </summary>
        private string getImmunitiesString() {
            int counter = 0;

            if (isImmuneToFire()) {
                counter++;
            } if (isImmuneToFrost()) {
                counter++;
            } if (isImmuneToShock()) {
                counter++;
            } if (isImmuneToPoison()) {
                counter++;
            } if (isImmuneToDisease()) {
                counter++;
            } if (isImmuneToCurse()) {
                counter++;
            } if (isImmuneToBlind()) {
                counter++;
            } if (isImmuneToDeafen()) {
                counter++;
            } if (isImmuneToSilence()) {
                counter++;
            } if (isImmuneToCharm()) {
                counter++;
            } if (isImmuneToConfusion()) {
                counter++;
            } if (isImmuneToParalysis()) {
                counter++;
            } if (isImmuneToSleep()) {
                counter++;
            } if (isImmuneToFear()) {
                counter++;
            } if (isImmuneToSlow()) {
                counter++;
            } if (isImmuneToKnockBack()) {
                counter++;
            } if (isImmuneToPolymorph()) {
                counter ++;
            } if (isImmuneToHealthDrain()) {
                counter++;
            } if (isImmuneToEnergyDrain()) {
                counter++;
            } if (isImmuneToInstantDeath()) {
                counter++;
            } if (isImmuneToDisarm()) {
                counter++;
            } if (isImmuneToStun()) {
                counter++;
            } if (counter >= 22) {
                Achievements.setCompleted(Challenge.SAFETY_CONSCIOUS, true, true);
            } if (counter > 0) {
                return "\n" + Localization.getString(StrCat.LootTips, "Immunities (%d/%d):", counter, 22) + getImmunityString(isImmuneToFire(), "Immune to Fire") +
                                                    getImmunityString(isImmuneToFrost(), "Immune to Frost") + getImmunityString(isImmuneToShock(), "Immune to Shock") +
                                                    getImmunityString(isImmuneToPoison(), "Immune to Poison") + getImmunityString(isImmuneToDisease(), "Immune to Disease") +
                                                    getImmunityString(isImmuneToCurse(), "Immune to Curses") + getImmunityString(isImmuneToBlind(), "Immune to Blind") +
                                                    getImmunityString(isImmuneToDeafen(), "Immune to Deafen") + getImmunityString(isImmuneToSilence(), "Immune to Silence") +
                                                    getImmunityString(isImmuneToCharm(), "Immune to Charm") + getImmunityString(isImmuneToConfusion(), "Immune to Confuse") +
                                                    getImmunityString(isImmuneToParalysis(), "Immune to Paralysis") + getImmunityString(isImmuneToSleep(), "Immune to Sleep") +
                                                    getImmunityString(isImmuneToFear(), "Immune to Fear") + getImmunityString(isImmuneToSlow(), "Immune to Slow") +
                                                    getImmunityString(isImmuneToKnockBack(), "Immune to Knockback") + getImmunityString(isImmuneToPolymorph(), "Immune to Polymorph") +
                                                    getImmunityString(isImmuneToHealthDrain(), "Immune to Life Drain") + getImmunityString(isImmuneToEnergyDrain(), "Immune to Energy Drain") +
                                                    getImmunityString(isImmuneToInstantDeath(), "Immune to Instant Death") + getImmunityString(isImmuneToDisarm(), "Immune to Disarm") +
                                                    getImmunityString(isImmuneToStun(), "Immune to Stun");
            } return "\n" + Localization.getString(StrCat.LootTips, "You are not immune to anything");
        }

        /// <summary>
        /// Returns an empty string when not immune, so the caller can append every entry
        /// unconditionally.
        /// </summary>
        private string getImmunityString(bool immune, string immunity) {
            if (immune) {
                return "\n- " + Localization.getString(StrCat.LootTips, immunity);
            } return "";
        }

        /// <summary>
        /// Rebuilds the combat bonuses from the strength and agility modifiers and returns them as
        /// localized lines, followed by the immunities text. Any non-null main-hand item is cast to
        /// Weapon, so it must be one.
        /// </summary>
        public string getStatsString() {
            int baseStrength = getStrengthModifier();
            int baseAgility = getAgilityModifier();
            int meleeHitBonus = baseStrength;
            int meleeDamageBonus = baseStrength;

            if (getMainHandItem() != null) {
                Weapon weapon = (Weapon)getMainHandItem();
                // Agility replaces strength for the main hand only when it is higher and the
                // weapon is small, or medium with an empty offhand.
                if (baseAgility > baseStrength) {
                    if (weapon.isSmall() || (weapon.isMedium() && getOffhandItem() == null)) {
                        meleeHitBonus = baseAgility;
                        meleeDamageBonus = baseAgility;
                    }
                } meleeHitBonus += getMeleeHitModifier();
                // Held two-handed (medium with an empty offhand, or large), a positive damage
                // bonus becomes ceil(1.5 × bonus) and a non-positive one becomes 0. Example: bonus
                // 3 gives ceil(4.5) = 5, and bonus -1 gives 0.
                if ((weapon.isMedium() && getOffhandItem() == null) || weapon.isLarge()) {
                    if (meleeDamageBonus > 0) {
                        meleeDamageBonus = (int)Math.Ceiling(meleeDamageBonus * 1.5);
                    } else {
                        meleeDamageBonus = 0;
                    }
                }
            } int offhndHitBonus = baseStrength;
            // The offhand starts from strength; agility replaces it only for a small offhand
            // weapon when agility is higher.
            int offhndDamageBonus = baseStrength;

            if (getOffhandItem() != null && getOffhandItem() is Weapon) {
                Weapon weapon = (Weapon)getOffhandItem();
                if (baseAgility > baseStrength && weapon.isSmall()) {
                    offhndHitBonus = baseAgility;
                    offhndDamageBonus = baseAgility;
                } offhndHitBonus += getMeleeHitModifier();
            } if (!isTalentKnown(CHATTY)) {
                // Without CHATTY, the offhand loses 2 to hit, and its damage becomes -1 when it
                // was 0 or more, or doubles when negative, so -2 becomes -4. The penalty applies
                // even when no offhand weapon is held.
                offhndHitBonus -= 2;
                if (offhndDamageBonus >= 0) {
                    offhndDamageBonus = -1;
                } else {
                    offhndDamageBonus *= 2;
                }
            } int thrAccuracyBonus = baseAgility + getRangedHitModifier();
            int thrDamageBonus = baseStrength;
            // With DEADLY_THROW, strength sets thrown accuracy when it is the higher modifier, and
            // agility sets thrown damage when it is higher.
            if (isTalentKnown(Talents.DEADLY_THROW)) {
                if (baseStrength > baseAgility) {
                    thrAccuracyBonus = baseStrength + getRangedHitModifier();
                } if (baseAgility > baseStrength) {
                    thrDamageBonus = baseAgility;
                }
            } int rngAccuracyBonus = baseAgility + getRangedHitModifier();
            int rngDamageBonus = baseAgility;
            // Ranged damage comes from agility and is floored at 0.
            if (rngDamageBonus < 0) {
                rngDamageBonus = 0;
            } int shBashHitBonus = baseStrength;
            // Shield bash damage adds the melee hit modifier to strength, and the same CHATTY
            // penalty as the offhand follows.
            int shBashDamageBonus = baseStrength + getMeleeHitModifier();
            if (!isTalentKnown(CHATTY)) {
                shBashHitBonus -= 2;
                if (shBashDamageBonus >= 0) {
                    shBashDamageBonus = -1;
                } else {
                    shBashDamageBonus *= 2;
                }
            } int critHitModifier = getCriticalSuccessModifier();
            // critHitChances is indexed directly by getCriticalSuccessModifier, so that value must
            // be between 0 and 5.
            string[] critHitChances = new string[] { "~3%", "~8%", "~17%", "~28%", "~42%", "~58%" };

            return Localization.getString(StrCat.LootTips, "Main Hand To-Hit Modifier: %d", meleeHitBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Main Hand Damage Modifier: %d", meleeDamageBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Offhand To-Hit Modifier: %d", offhndHitBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Offhand Damage Modifier: %d", offhndDamageBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Thrown To-Hit Modifier: %d", thrAccuracyBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Thrown Damage Modifier: %d", thrDamageBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Ranged To-Hit Modifier: %d", rngAccuracyBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Ranged Damage Modifier: %d", rngDamageBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Sh. Bash To-Hit Modifier: %d", shBashHitBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Sh. Bash Damage Modifier: %d", shBashDamageBonus) + "\n" +
                   Localization.getString(StrCat.LootTips, "Critical Hit Modifier: %d (%s)", critHitModifier, critHitChances[critHitModifier]) + "\n\n" + 
                   Localization.getString(StrCat.LootTips, "Block Modifier: %d/%d", getBlockModifier(), getEquipment().getMaxBlockModifier()) + "\n" +
                   Localization.getString(StrCat.LootTips, "Dodge Modifier: %d/%d", getDodgeModifier(), getEquipment().getMaxDodgeModifier()) + "\n" +
                   Localization.getString(StrCat.LootTips, "Parry Modifier: %d/%d", getParryModifier(), getEquipment().getMaxParryModifier()) + "\n" +
                   Localization.getString(StrCat.LootTips, "Deflect Modifier: %d", getDeflectModifier()) + "\n" +
                   Localization.getString(StrCat.LootTips, "Evasion Modifier: %d", getEquipment().getRingOfEvasionModifier()) + "\n" + 
                   getImmunitiesString();
        }

        /// <summary>
        /// Runs after Creature's own turn end. It counts the turn, may turn blood into shrooms,
        /// repaints, autosaves and checks achievements, and emits TURN_FINISHED last.
        /// Singletons.area and Singletons.areaAnim must be set.
        /// </summary>
        public override void finishTurn() {
            base.finishTurn();
            Statistics.inc(Statistic.TURNS_PLAYED);            
            // Every tenth turn with no boss in the area, each counted blood gets a 2D6 roll, and
            // only a 2 (1 in 36) converts. The tile examined is index 0 of the area's tiles. It is
            // replaced by a Shroom only if it is Blood and is still the tile at its own
            // coordinates, and then a splash is shown.
            if (Singletons.area.getBoss() == null && Statistics.get(Statistic.TURNS_PLAYED) % 10 == 0) {
                int bloodCount = Singletons.area.getBloodCount();
                for (int i = 0; i < bloodCount; i++) {
                    if (Dice.roll("2D6") == 2) {
                        Tile tile = Singletons.area.getTile(0);
                        if (tile != null && tile is Blood && Singletons.area.getTile(tile.getX(), tile.getY()) == tile) {
                            Singletons.area.removeTile(tile);
                            Singletons.area.addTile(new Shroom(), tile.getX(), tile.getY(), true);
                            ParticleEffects.showBloodSplash(tile.getX(), tile.getY());
                        }
                    }
                }
            } Singletons.areaAnim.repaint();            
            // Every 200 turns the client is asked to save the hero.
            if (Statistics.get(Statistic.TURNS_PLAYED) % 200 == 0) {
                Singletons.client.handleGUIEvent(GUIEvent.SaveHero);
            } Achievements.checkAchievements();

            processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, this, 0));
        }

        /// <summary>
        /// The name depends on isFemale at call time, which is why fromXMLNode calls this after the
        /// creature data has loaded. The enchant is the only varying input, matching the single
        /// shirt attribute toXMLTree saves.
        /// </summary>
        private Armour createShirt(int enchant) {
            Armour shirt = new Armour();
            if (isFemale()) {
                shirt.setName("Robe");
            } else {
                shirt.setName("Shirt");
            } shirt.setSize(2, 2);
            shirt.setEnchant(enchant);
            shirt.setProperties(2533275058872320L);
            shirt.setMaxDodgeModifier(5);
            shirt.setMaxCastModifier(5);
            shirt.setEquipImage(-1);
            return shirt;
        }

        /// <summary>
        /// Mirrors createShirt with a fixed name; on load, the enchant comes from the hood
        /// attribute.
        /// </summary>
        private Armour createHood(int enchant) {
            Armour hood = new Armour();
            hood.setName("Hood");
            hood.setSize(2, 2);
            hood.setEnchant(enchant);
            hood.setProperties(5066549849268224L);
            hood.setMaxDodgeModifier(5);
            hood.setMaxCastModifier(5);
            hood.setEquipImage(-1);
            return hood;
        }
    }
}
