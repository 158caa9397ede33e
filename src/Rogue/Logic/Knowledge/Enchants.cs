/*
 * Defines thirty enchantments as single bits of a long, with DATA entries in the same order as
 * their constants, and turns bit sets into names, effect text, item prefixes and suffixes.
 * initStaticData must run first, since every lookup reads DATA. Enchanting runs from enchantItem
 * into applyRandomEnchant. That method adds one random free bit, may drop an old one to stay
 * within a cap, and tags player results with PLAYER_ENCHANTED, which flips which end of the bit
 * set supplies the prefix and the suffix. getEnchantChoices builds candidate copies,
 * handleRuneUseOnItem adds a third bit from a rune, and the Rune of the Imp path renames weapons
 * and manages legendary effects.
 */
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using System;
using System.Collections.Generic;

namespace Rogue.Logic.Knowledge
{
    public class Enchants : BitStorage
    {
        /// <summary>
        /// Each enchant constant is 1 shifted left by its DATA index: MARK_OF_AGILITY is 1 &lt;&lt;
        /// 0 for entry 0, and SYMBOL_OF_VIGOR is 536870912 = 1 &lt;&lt; 29 for entry 29. The index
        /// from BitDefines.getBit is therefore used directly as the DATA index.
        /// </summary>
        public const long MARK_OF_AGILITY = 1;
        public const long MARK_OF_CHARISMA = 2;
        public const long MARK_OF_STAMINA = 4;
        public const long MARK_OF_STRENGTH = 8;

        public const long SEAL_OF_BLINDING = 16;
        public const long SEAL_OF_CHARMING = 32;
        public const long SEAL_OF_CONFUSION = 64;
        public const long SEAL_OF_DEAFENING = 128;
        public const long SEAL_OF_DRAINING = 256;
        public const long SEAL_OF_KNOCKING = 512;
        public const long SEAL_OF_LEECHING = 1024;
        public const long SEAL_OF_MORPHING = 2048;
        public const long SEAL_OF_PARALYSIS = 4096;
        public const long SEAL_OF_SILENCING = 8192;
        public const long SEAL_OF_SLEEPING = 16384;
        public const long SEAL_OF_SLOWING = 32768;

        public const long SIGIL_OF_CURSE = 65536;
        public const long SIGIL_OF_DISEASE = 131072;
        public const long SIGIL_OF_POISON = 262144;

        /// <summary>
        /// These three sit at bits 19, 20 and 21 (524288 = 1 &lt;&lt; 19), the positions
        /// getWeaponEffectDesc tests for fragment upgrades.
        /// </summary>
        public const long SIGN_OF_FIRE = 524288;
        public const long SIGN_OF_FROST = 1048576;
        public const long SIGN_OF_SHOCK = 2097152;

        public const long SYMBOL_OF_DEATH = 4194304;
        public const long SYMBOL_OF_FEAR = 8388608;
        public const long SYMBOL_OF_LIFE = 16777216;
        public const long SYMBOL_OF_LIGHT = 33554432;
        public const long SYMBOL_OF_LUCK = 67108864;
        public const long SYMBOL_OF_MIGHT = 134217728;
        public const long SYMBOL_OF_POWER = 268435456;
        public const long SYMBOL_OF_VIGOR = 536870912;


        /// <summary>
        /// Bit 62 (4611686018427387904 = 1 &lt;&lt; 62) is set by applyRandomEnchant on player
        /// enchants. It lies above every DATA bit, so getEnchantCount ignores it, and it keeps the
        /// value positive, so the enchant &gt; 0 and &amp; &gt; 0 tests still hold.
        /// </summary>
        public const long PLAYER_ENCHANTED = 4611686018427387904;

        /// <summary>
        /// 1073741823 is 2^30 - 1, the low thirty bits, one per DATA entry.
        /// </summary>
        public const long ENCHANT_MASK = 1073741823;
        /// <summary>
        /// applyRandomEnchant never picks bits in this mask for a thrown, non-melee weapon.
        /// </summary>
        public const long THROWN_MASK = 922746895;
        /// <summary>
        /// 15 is 1 | 2 | 4 | 8, the four MARK_ bits; a blessed slowing ring keeps these aside so
        /// the cap step in applyRandomEnchant cannot remove them.
        /// </summary>
        public const long RING_OF_EBBIN = 15;
        public const long DAMAGE_MASK = 138282752;
        /// <summary>
        /// getLootTipName shows flags in this mask with a numeric bonus: +2/+0 on helmets, +0/+2 on
        /// other armour and +1 on any other non-weapon item.
        /// </summary>
        public const long RESISTANCE_MASK = 138280960;
        public const long EFFECT_MASK = 12712176;

        /// <summary>
        /// Set to DATA.Length by initStaticData and 0 until then.
        /// </summary>
        public static int ENTRIES;
        /// <summary>
        /// Indexed by bit position. It is null until initStaticData runs, so any static lookup or
        /// getEntries before that throws a NullReferenceException.
        /// </summary>
        private static EnchantData[] DATA;

        public static void initStaticData()
        {
            // Entry order must match the constants above: entry i describes the enchant whose
            // value is 1 << i, and moving an entry would attach its names and effects to another
            // bit.
            DATA = new EnchantData[]
            {
                new EnchantData("Mark of Agility",   "+1 Agility",                   "+1 Agility",               "Archer's ",    " of Agility",      " of Agility"),
                new EnchantData("Mark of Charisma",  "+1 Charisma",                  "+1 Charisma",              "Priest's ",    " of Charisma",     " of Charisma"),
                new EnchantData("Mark of Stamina",   "+1 Stamina",                   "+1 Stamina",               "Wizard's ",    " of Stamina",      " of Stamina"),
                new EnchantData("Mark of Strength",  "+1 Strength",                  "+1 Strength",              "Warrior's ",   " of Strength",     " of Strength"),

                new EnchantData("Seal of Blinding",  "Immune to Blind",              "Chance to Blind",          "Thief's ",     " of Shade",        " of Flash"),
                new EnchantData("Seal of Charming",  "Immune to Charm",              "Chance to Charm",          "Seducer's ",   " of Command",      " of Pleasing"),
                new EnchantData("Seal of Confusion", "Immune to Confuse",            "Chance to Confuse",        "Clown's ",     " of Order",        " of Chaos"),
                new EnchantData("Seal of Deafening", "Immune to Deafen",             "Chance to Deafen",         "Bard's ",      " of Muffler",      " of Noise"),
                new EnchantData("Seal of Draining",  "Immune to Energy Drain",       "Drain Energy",             "Slaver's ",    " of Rebound",      " of Draining"),
                new EnchantData("Seal of Knocking",  "Immune to Knockback",          "Knockback",                "Duelist's ",   " of Stability",    " of Striking"),
                new EnchantData("Seal of Leeching",  "Immune to Life Drain",         "Drain Health",             "Vampire's ",   " of Buffer",       " of Leeching"),
                new EnchantData("Seal of Morphing",  "Immune to Polymorph",          "Chance to Polymorph",      "Trickster's ", " of the Form",     " of Squealing"),
                new EnchantData("Seal of Paralysis", "Immune to Paralysis",          "Chance to Paralyse",       "Paralytic ",   " of Activity",     " of Paralysis"),
                new EnchantData("Seal of Silencing", "Immune to Silence",            "Chance to Silence",        "Assassin's "," of Speech",      " of Muting"),
                new EnchantData("Seal of Sleeping",  "Immune to Sleep",              "Chance to Sleep",          "Sandman's ",   " of Arousal",      " of Calming"),
                new EnchantData("Seal of Slowing",   "Immune to Slow",               "Chance to Slow",           "Trapper's ",   " of Advance",      " of Impeding"),

                new EnchantData("Sigil of Curse",    "Immune to Curses",             "Chance to Bestow Curse",   "Warlock's ",   " of Mercy",        " of Malice"),
                new EnchantData("Sigil of Disease",  "Disease Resistance",           "+D6 Disease Damage",       "Vermin's ",    " of Remedy",       " of Malady"),
                new EnchantData("Sigil of Poison",   "Poison Resistance",            "+D6 Poison Damage",        "Serpent's ",   " of Foliage",      " of Venom"),

                new EnchantData("Sign of Fire",      "Fire Resistance",              "+D6 Fire Damage",          "Flaming ",     " of Dousing",      " of Burning"),
                new EnchantData("Sign of Frost",     "Frost Resistance",             "+D6 Frost Damage",         "Frozen ",      " of Thawing",      " of Freezing"),
                new EnchantData("Sign of Shock",     "Shock Resistance",             "+D6 Shock Damage",         "Electric ",    " of Grounding",    " of Shocking"),

                new EnchantData("Symbol of Death",   "Immune to Instant Death",      "Chance to Instantly Kill", "Deadly ",      " of Spirit",       " of Death"),
                new EnchantData("Symbol of Fear",    "Immune to Fear",               "Chance to Fear",           "Demonic ",     " of Willpower",    " of Panic"),
                new EnchantData("Symbol of Life",    "+X Health",                    "+X Health",                "Cleric's ",    " of Vigour",       " of Vitality"),
                new EnchantData("Symbol of Light",   "+1 Light Radius",              "+1 Light Radius",          "Dweller's ",   " of the Moon",     " of the Sun"),
                new EnchantData("Symbol of Luck",    "Increases Chance to Crit",     "Increases Chance to Crit", "Prophet's ",   " of Faith",        " of Truth"),
                new EnchantData("Symbol of Might",   "Physical Resistance",          "+D3 Physical Damage",      "Knight's ",    " of Hallwood",     " of Battle"),
                new EnchantData("Symbol of Power",   "+D3 Healing Power",            "+D3 Spell Damage",         "Arcanist's ",  " of Healing",      " of Sorcery"),
                new EnchantData("Symbol of Vigor",   "+1 Energy",                    "+1 Energy",                "Jester's ",    " of Potency",      " of Zeal")
            };

            // Published for code that needs the entry count without reaching DATA.
            ENTRIES = DATA.Length;
        }

        public static string getName(long enchant)
        {
            // The index is range-checked, so a result outside 0..DATA.Length-1 gives null rather
            // than an exception; the other name and effect getters below follow the same pattern.
            int bit = BitDefines.getBit(enchant);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].name;
            }

            return null;
        }

        public static string getLocalizedName(long enchant)
        {
            int bit = BitDefines.getBit(enchant);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].localized;
            }

            return null;
        }

        public static string getUpperCaseName(long enchant)
        {
            int bit = BitDefines.getBit(enchant);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].uppercase;
            }

            return null;
        }

        public static string getLowerCaseName(long enchant)
        {
            int bit = BitDefines.getBit(enchant);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].lowercase;
            }

            return null;
        }

        /// <summary>
        /// Returns the table text unchanged; getLootTipName adds any numeric bonus in front of it.
        /// </summary>
        public static string getArmourEffectDesc(long enchant)
        {
            int bit = BitDefines.getBit(enchant);
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].armourEffect;
            }

            return null;
        }

        public static string getWeaponEffectDesc(long enchant)
        {
            int bit = BitDefines.getBit(enchant);
            // Before the range check, the three Sign bits (19 fire, 20 frost, 21 shock) are
            // upgraded from the table's +D6 to +2D6 text when the player carries the matching
            // fragment. This holds for whichever item is being described, and only the upgraded
            // text goes through Localization.
            if (bit == 19 && Singletons.player.getItemArray().contains("Fragment of Volcanus"))
            {
                return Localization.getString(StrCat.EnchantEffects, "+2D6 Fire Damage");
            }
            if (bit == 20 && Singletons.player.getItemArray().contains("Fragment of Aquarius"))
            {
                return Localization.getString(StrCat.EnchantEffects, "+2D6 Frost Damage");
            }
            if (bit == 21 && Singletons.player.getItemArray().contains("Fragment of Aetherus"))
            {
                return Localization.getString(StrCat.EnchantEffects, "+2D6 Shock Damage");
            }
            if (bit >= 0 && bit < DATA.Length)
            {
                return DATA[bit].weaponEffect;
            }

            return null;
        }

        public static string getItemPrefix(long enchant)
        {
            // Exactly three enchants replace the per-enchant prefix. getEnchantCount counts only
            // DATA bits, so PLAYER_ENCHANTED does not change this count.
            if (getEnchantCount(enchant) == 3)
            {
                return "Runic ";
            }

            // Zero or negative values, including any with bit 63 set, fall through to null.
            if (enchant > 0)
            {
                // Player-enchanted items take the prefix from the highest-index enchant, others
                // from the lowest; the suffix getters scan the opposite way, so with two enchants
                // the prefix and suffix name different ones. Example: SIGN_OF_FIRE |
                // MARK_OF_AGILITY on a weapon gives Archer's ... of Burning, and Flaming ... of
                // Agility once PLAYER_ENCHANTED is added.
                if ((enchant & PLAYER_ENCHANTED) > 0)
                {
                    for (int i = (DATA.Length - 1); i >= 0; i--)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].prefix;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < DATA.Length; i++)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].prefix;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Mirrors getItemPrefix with the scan directions swapped and armourSuffix as the field;
        /// three enchants give the localized " of Legends".
        /// </summary>
        public static string getArmourSuffix(long enchant)
        {
            if (getEnchantCount(enchant) == 3)
            {
                return Localization.getString(StrCat.EnchantSuffixes, " of Legends");
            }

            if (enchant > 0)
            {
                // Player-enchanted items use the lowest-index enchant for the suffix, others the
                // highest, the reverse of getItemPrefix.
                if ((enchant & PLAYER_ENCHANTED) > 0)
                {
                    for (int i = 0; i < DATA.Length; i++)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].armourSuffix;
                        }
                    }
                }
                else
                {
                    for (int i = (DATA.Length - 1); i >= 0; i--)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].armourSuffix;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same rules as getArmourSuffix but reads weaponSuffix.
        /// </summary>
        public static string getWeaponSuffix(long enchant)
        {
            if (getEnchantCount(enchant) == 3)
            {
                return Localization.getString(StrCat.EnchantSuffixes, " of Legends");
            }

            if (enchant > 0)
            {
                if ((enchant & PLAYER_ENCHANTED) > 0)
                {
                    for (int i = 0; i < DATA.Length; i++)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].weaponSuffix;
                        }
                    }
                }
                else
                {
                    for (int i = (DATA.Length - 1); i >= 0; i--)
                    {
                        long flag = BitDefines.BITSL[i];
                        if ((enchant & flag) > 0)
                        {
                            return DATA[i].weaponSuffix;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts only DATA bits 0..29, so higher flags such as PLAYER_ENCHANTED are not counted,
        /// and zero or negative input gives 0. Example: SEAL_OF_SLOWING | SYMBOL_OF_LUCK |
        /// PLAYER_ENCHANTED counts 2.
        /// </summary>
        public static int getEnchantCount(long enchant)
        {
            if (enchant > 0)
            {
                int count = 0;
                for (int i = 0; i < DATA.Length; i++)
                {
                    long flag = BitDefines.BITSL[i];
                    if ((enchant & flag) > 0)
                    {
                        count++;
                    }
                }

                return count;
            }

            return 0;
        }

        /// <summary>
        /// Clears the lowest-index enchant bit and keeps every other bit, PLAYER_ENCHANTED
        /// included. Example: 1 | 64 (Agility, Confusion) becomes 64. With no enchant bit set, or a
        /// value of zero or less, it returns 0 rather than the input.
        /// </summary>
        public static long removeFirstEnchant(long enchant)
        {
            if (enchant > 0)
            {
                for (int i = 0; i < DATA.Length; i++)
                {
                    long flag = BitDefines.BITSL[i];
                    if ((enchant & flag) > 0)
                    {
                        enchant &= ~flag;
                        return enchant;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Same as removeFirstEnchant but clears the highest-index enchant, so 1 | 64 becomes 1.
        /// </summary>
        public static long removeLastEnchant(long enchant)
        {
            if (enchant > 0)
            {
                for (int i = (DATA.Length - 1); i >= 0; i--)
                {
                    long flag = BitDefines.BITSL[i];
                    if ((enchant & flag) > 0)
                    {
                        enchant &= ~flag;
                        return enchant;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Gives the tooltip line for the index-th enchant, counting set bits from the lowest index
        /// up; on 1 | 64, index 0 is Agility and index 1 is Confusion. A null item, a value of zero
        /// or less, or an index past the last enchant returns null.
        /// </summary>
        public static string getLootTipName(long enchant, int index, Item item)
        {
            if (item != null && enchant > 0 && index >= 0)
            {
                int count = 0;
                for (int i = 0; i < DATA.Length; i++)
                {
                    long flag = BitDefines.BITSL[i];
                    if ((enchant & flag) > 0)
                    {
                        if (index == count)
                        {
                            // Effect text is shown when the item is identified or the player
                            // already knows this enchant; otherwise only the enchant's localized
                            // name is shown.
                            if (item.isIdentified() || Singletons.player.isEnchantKnown(flag))
                            {
                                string unidentified = "";
                                // The Unidentified tag marks an identified item whose enchant the
                                // player has not learned yet.
                                if (!Singletons.player.isEnchantKnown(flag))
                                {
                                    unidentified = Localization.getString(StrCat.ItemNames, "Unidentified");
                                }

                                // Checked before the weapon branch, so Symbol of Life shows the
                                // player's base health multiplier on every item type.
                                if (flag == SYMBOL_OF_LIFE)
                                {
                                    return Localization.getString(StrCat.EnchantEffects, "+%d Health", Singletons.player.getBaseHealthMultiplier()) + unidentified;
                                }

                                // Weapons use the weapon effect text, which includes the fragment
                                // upgrades.
                                if (item is Weapon)
                                {
                                    return getWeaponEffectDesc(flag) + unidentified;
                                }

                                // Resistance flags on armour get +2/+0 on helmets and +0/+2
                                // otherwise; the next check gives +1 to the same flags on any
                                // other non-weapon item.
                                if ((item is Armour) && (flag & RESISTANCE_MASK) > 0)
                                {
                                    if (((Armour)item).isHelmet())
                                    {
                                        return "+2/+0 " + getArmourEffectDesc(flag) + unidentified;
                                    }

                                    return "+0/+2 " + getArmourEffectDesc(flag) + unidentified;
                                }

                                if ((flag & RESISTANCE_MASK) > 0)
                                {
                                    return "+1 " + getArmourEffectDesc(flag) + unidentified;
                                }

                                return getArmourEffectDesc(flag) + unidentified;
                            }
                            else
                            {
                                return getLocalizedName(flag);
                            }
                        }
                        count++;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tries applyRandomEnchant once and, with masterEnchant, a second time; if neither
        /// succeeds the item is removed from the creature and shatters. applyRandomEnchant can fail
        /// only for a player enchant, so a non-player creature's item is enchanted on the first try
        /// and never shatters. Log lines and TURN_FINISHED events are produced only for the player.
        /// </summary>
        public static void enchantItem(Creature creature, Item item, bool masterEnchant = false)
        {
            if (creature != null && item != null && item is Enchantable)
            {
                Enchantable enchantable = (Enchantable)item;
                if (applyRandomEnchant(enchantable, creature == Singletons.player))
                {
                    if (creature == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows blue for a moment.", item.getTheName(true)));
                        Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                    }
                }
                else if (masterEnchant && applyRandomEnchant(enchantable, creature == Singletons.player))
                {
                    if (creature == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows blue for a moment.", item.getTheName(true)));
                        Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                    }
                }
                else if (creature.removeItem(item))
                {
                    if (creature == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows blue for a moment before shattering to pieces.", item.getTheName(true)));
                        Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Adds one random enchant not already on the item and drops a random existing one when the
        /// item is at its cap. It returns false only for a null item or a failed player roll. With
        /// playerEnchant, the new enchant becomes known to the player and the result carries
        /// PLAYER_ENCHANTED.
        /// </summary>
        public static bool applyRandomEnchant(Enchantable item, bool playerEnchant = false)
        {
            if (item != null)
            {
                bool blessed = ((Item)item).isBlessed();

                bool shirtOrHood = false;
                bool ring = false;
                bool slowRing = false;
                // Shirts, hoods and slowing rings are exempt from the failure roll below.
                if (item is Armour)
                {
                    shirtOrHood = ((Armour)item).isShirtOrHood();
                }
                if (item is Ring)
                {
                    Ring r = (Ring)item;
                    ring = r.isRingOfEbbin();
                    if ((r.getEffect() & SEAL_OF_SLOWING) > 0)
                    {
                        slowRing = true;
                    }
                }

                // Only a player re-enchanting an already enchanted item can fail: the roll fails
                // when 2D6 minus the critical failure modifier is 3 or less. With modifier 0 that
                // is a roll of 2 or 3, 3 of 36 outcomes; with modifier 2 it covers rolls up to 5,
                // 10 of 36.
                if (!shirtOrHood && !slowRing && playerEnchant && item.isEnchanted() && Dice.roll("2D6") - Singletons.player.getCriticalFailureModifier() <= 3)
                {
                    //faild enchantment
                    return false;
                }

                bool thrownWeapon = false;
                Weapon weapon = item as Weapon;
                // Thrown weapons that are not melee must not receive the THROWN_MASK enchants.
                if (weapon != null && weapon.isThrown() && !weapon.isMelee())
                {
                    thrownWeapon = true;
                }

                // PLAYER_ENCHANTED is stripped so the result carries it only when this call is
                // itself a player enchant, and so the count below sees only enchant bits.
                long itemEnchant = item.getEnchant();
                //Removed possible player enchant
                itemEnchant &= ~PLAYER_ENCHANTED;
                // Counted before THROWN_MASK is merged in, so the blocked bits do not inflate the
                // count.
                int enchants = BitDefines.countBits(itemEnchant);
                if (thrownWeapon)
                {
                    // Marks the blocked bits as taken for the duration of the draw, so the loop
                    // below redraws past them.
                    itemEnchant |= THROWN_MASK;
                }

                long newEnchant = BitDefines.BITSL[RNG.random(DATA.Length)];
                // Redraws until the chosen bit is free. At least one DATA bit must be clear in
                // itemEnchant, thrown mask included, for this loop to end.
                while ((newEnchant & itemEnchant) > 0)
                {
                    newEnchant = BitDefines.BITSL[RNG.random(DATA.Length)];
                }

                if (thrownWeapon)
                {
                    // Removes the blocked bits again so they are not written to the item.
                    itemEnchant &= ~THROWN_MASK;
                }

                // The cap before an enchant must be replaced is 1, or 2 when blessed; a Ring of
                // Ebbin multiplies it by 6 (6 or 12) and a slowing ring by 3 (3 or 6).
                int maxEnchants = 1;
                if (blessed)
                {
                    maxEnchants = 2;
                }

                if (ring)
                {
                    maxEnchants *= 6;
                }
                else if (slowRing)
                {
                    maxEnchants *= 3;
                }

                // At or over the cap, exactly one random existing enchant is removed so the new
                // one replaces it. Example: an unblessed sword with Agility has enchants 1 and cap
                // 1, so Agility is dropped and only the new enchant remains. Blessed, the cap is 2
                // and both are kept.
                if (enchants >= maxEnchants)
                {
                    long heldMarks = 0;
                    // For a blessed slowing ring, the four MARK_ bits are set aside during the
                    // removal and restored afterwards, so only a non-mark enchant can be dropped.
                    if (slowRing && blessed)
                    {
                        heldMarks = itemEnchant & RING_OF_EBBIN;
                        itemEnchant &= ~RING_OF_EBBIN;
                    }

                    int bit = BitDefines.getRandomBit(itemEnchant);
                    if (bit != -1)
                    {
                        itemEnchant &= ~BitDefines.BITS[bit];
                    }

                    if (slowRing && blessed && heldMarks > 0)
                    {
                        itemEnchant |= heldMarks;
                    }
                }

                // The enchant is marked known every time, but the knowledge message is logged only
                // the first time.
                if (playerEnchant)
                {
                    if (!Singletons.player.isEnchantKnown(newEnchant))
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", getLowerCaseName(newEnchant)));
                    }
                    Singletons.player.setEnchantKnown(newEnchant, true);
                    newEnchant |= PLAYER_ENCHANTED;
                }

                //Adding to player flag
                newEnchant |= itemEnchant;

                // The stored value combines the new bit, any PLAYER_ENCHANTED tag and the kept old
                // bits.
                item.setEnchant(newEnchant);

                // ring holds the Ring of Ebbin state from before this call, so the achievement
                // fires only on the enchant that makes a ring into one.
                if (item is Ring && !ring && (((Ring)item).isRingOfEbbin()))
                {
                    Achievements.setCompleted(Challenge.MY_PRECIOUS);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds three duplicates of the item, each with a candidate enchant set, and leaves the
        /// original unchanged. It returns null for slowing rings, thrown non-melee weapons and
        /// items with three or more enchants. The candidates never carry PLAYER_ENCHANTED, because
        /// it is stripped from itemEnchants first.
        /// </summary>
        public static List<Item> getEnchantChoices(Enchantable item)
        {
            if (item != null && item is Item)
            {
                if ((item is Ring && (((Ring)item).getEffect() & SEAL_OF_SLOWING) > 0) ||
                    (item is Weapon && ((Weapon)item).isThrown() && !((Weapon)item).isMelee()) ||
                     getEnchantCount(item.getEnchant()) >= 3)
                {
                    return null;
                }

                int maxEnchants = 1;

                if (((Item)item).isBlessed())
                {
                    maxEnchants = 2;
                }

                Item option = null;
                long optionEnchants = 0;
                long addedBitIndex = 0;

                long itemEnchants = item.getEnchant();
                itemEnchants &= ~PLAYER_ENCHANTED;
                int count = BitDefines.countBits(itemEnchants);
                List<Item> items = new List<Item>();

                // With two enchants, one copy drops the lowest-index enchant and one drops the
                // highest, each gaining a bit picked by getRandomZeroBit. With one enchant on a
                // blessed item, both copies keep it and each gains a picked bit, possibly the same
                // one. Both cases then add a third copy.
                if (count == 2 || (count == 1 && maxEnchants == 2))
                {
                    if (count == 2)
                    {
                        // Example: Agility | Confusion (1 | 64) yields one copy built on 64 and
                        // one on 1, each plus its picked bit.
                        optionEnchants = removeFirstEnchant(itemEnchants);
                        addedBitIndex = BitDefines.getRandomZeroBit(optionEnchants, DATA.Length);
                        optionEnchants |= BitDefines.BITSL[addedBitIndex];
                        option = ((Item)item).duplicate();
                        ((Enchantable)option).setEnchant(optionEnchants);
                        items.Add(option);

                        optionEnchants = removeLastEnchant(itemEnchants);
                        addedBitIndex = BitDefines.getRandomZeroBit(optionEnchants, DATA.Length);
                        optionEnchants |= BitDefines.BITSL[addedBitIndex];
                        option = ((Item)item).duplicate();
                        ((Enchantable)option).setEnchant(optionEnchants);
                        items.Add(option);
                    }
                    else
                    {
                        optionEnchants = itemEnchants;
                        addedBitIndex = BitDefines.getRandomZeroBit(optionEnchants, DATA.Length);
                        optionEnchants |= BitDefines.BITSL[addedBitIndex];
                        option = ((Item)item).duplicate();
                        ((Enchantable)option).setEnchant(optionEnchants);
                        items.Add(option);

                        optionEnchants = itemEnchants;
                        addedBitIndex = BitDefines.getRandomZeroBit(optionEnchants, DATA.Length);
                        optionEnchants |= BitDefines.BITSL[addedBitIndex];
                        option = ((Item)item).duplicate();
                        ((Enchantable)option).setEnchant(optionEnchants);
                        items.Add(option);
                    }

                    // The third copy ignores the item's enchants: it starts from one random
                    // enchant and adds a second bit via getRandomZeroBit.
                    optionEnchants = BitDefines.BITSL[RNG.random(DATA.Length)];
                    addedBitIndex = BitDefines.getRandomZeroBit(optionEnchants, DATA.Length);
                    optionEnchants |= BitDefines.BITSL[addedBitIndex];
                    option = ((Item)item).duplicate();
                    ((Enchantable)option).setEnchant(optionEnchants);
                    items.Add(option);
                }
                else
                {
                    // Reached with no enchants, or with one enchant on an unblessed item: three
                    // copies get one random enchant each, and the draws are independent, so they
                    // may repeat.
                    for (int i = 0; i < 3; i++)
                    {
                        optionEnchants = BitDefines.BITS[RNG.random(DATA.Length)];
                        option = ((Item)item).duplicate();
                        ((Enchantable)option).setEnchant(optionEnchants);
                        items.Add(option);
                    }
                }

                return items;
            }

            return null;
        }

        /// <summary>
        /// Adds the rune's effect as a third enchant to a blessed item that has exactly two
        /// enchants, lacks that effect and is not a slowing ring; otherwise it returns false with
        /// nothing changed. Three enchants then give the item the Runic prefix and the of Legends
        /// suffix.
        /// </summary>
        public static bool handleRuneUseOnItem(Creature creature, Rune rune, Item item)
        {
            if (creature != null && rune != null && item != null && item is Enchantable)
            {
                long itemEnchant = ((Enchantable)item).getEnchant();
                long runeEffect = rune.getEffect();

                if (!item.isBlessed() || getEnchantCount(itemEnchant) != 2 || (itemEnchant & runeEffect) > 0 ||
                    item is Ring && (((Ring)item).getEffect() & SEAL_OF_SLOWING) > 0)
                {
                    return false;
                }

                if (creature == Singletons.player)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You use the %s on %s.", 
                                                 rune.getLowerCaseName(), item.getPrefixedName(false)));
                }
                // The blast and sound play at the user's position for any creature, before the
                // cursed check.
                ParticleEffects.showPrefab(creature.getX(), creature.getY(), 0, PrefabColor.Death, PrefabEffect.Blast);
                SoundDefines.playSound(Sound.SpellCastEffect, creature);
                // A cursed rune destroys the item instead. The method still returns true whether
                // or not removeItem succeeds.
                if (rune.isCursed())
                {
                    if (creature.removeItem(item))
                    {
                        if (creature == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows blue for a moment before shattering to pieces.", item.getTheName(true)));
                            Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                        }
                    }
                }
                else
                {
                    // Knowledge, the glow message and the TURN_FINISHED event in this branch go to
                    // the player, whichever creature used the rune.
                    if (!Singletons.player.isEnchantKnown(runeEffect))
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", 
                                                     getLowerCaseName(runeEffect)));
                    }
                    Singletons.player.setEnchantKnown(runeEffect, true);
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s glows blue for a moment.", 
                                                 item.getTheName(true)));
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                    // Adding equals OR here because the overlap check above ruled out any shared
                    // bit.
                    itemEnchant += runeEffect;
                    ((Enchantable)item).setEnchant(itemEnchant);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Consumes the rune, or for a blessed rune only its blessing. A weapon that is not unique
        /// is then named and made unique. After that, a breakable weapon is made unbreakable and an
        /// already unbreakable one has its legendary effect cleared. Every path ends the player's
        /// turn.
        /// </summary>
        public static void handleRuneOfTheImp(Rune rune, Weapon weapon, string name)
        {
            if (rune != null && weapon != null && name != null)
            {
                // A blessed rune is kept but loses its blessing; an unblessed rune is removed from
                // the player's items.
                if (rune.isBlessed())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s shines brightly for a moment.", rune.getTheName(true)));
                    ParticleEffects.showRefillEffect(Singletons.player.getX(), Singletons.player.getY(), 500);
                    rune.setBlessed(false);
                }
                else
                {
                    Singletons.player.getItemArray().removeItem(rune);
                }
                ParticleEffects.showPrefab(Singletons.player.getX(), Singletons.player.getY(), 0, PrefabColor.Fire, PrefabEffect.Blast);
                SoundDefines.playSound(Sound.SpellCastEffect, Singletons.player);

                // Captured before renaming, so it is true only for a weapon that was already
                // unique but breakable, and only that case logs the legendary message.
                bool wasUnbreakableLegendary = weapon.isUnique() && !weapon.isUnbreakable();

                if (!weapon.isUnique())
                {
                    Singletons.combatLog.println("$4" + Localization.getString(StrCat.ItemLogs, "You name your %s as %s.", weapon.getLowerCaseName(), name));
                    weapon.setUnique(true);
                    weapon.setName(name);
                }

                if (!weapon.isUnbreakable())
                {
                    if (wasUnbreakableLegendary)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s becomes a legendary item.", weapon.getTheName(true)));
                    }
                    weapon.setUnbreakable(true);
                    // The Seal Club upgrade needs the exact name, image index 6 and the completed
                    // THE_SEAL_CLUB achievement. imbueLegendaryEffect works on the player's
                    // main-hand item, while the D6 magical damage is set on this weapon.
                    if (name.CompareTo("Seal Club") == 0 && weapon.getImageIndex() == 6 && Achievements.isCompleted(Challenge.THE_SEAL_CLUB))
                    {
                        imbueLegendaryEffect(Challenge.BLOODY_CLUB, Weapon.BLOODY_CLUB);
                        weapon.setDamage(new Damage("D6", Damage.MAGICAL));
                    }
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You reset the legendary effect on your %s.", weapon.getLowerCaseName()));
                    weapon.setLegendaryEffect(null);
                }
                Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TURN_FINISHED, Singletons.player, 0));
                GameLogic.skipTurn();
            }
        }

        /// <summary>
        /// Sets the effect on the player's main-hand item only if it is Legendary and
        /// canInbueLegendaryEffect allows it. A null effect does nothing, and the challenge is
        /// completed only when the effect is applied.
        /// </summary>
        public static void imbueLegendaryEffect(Challenge challenge, string effect)
        {
            if (effect != null )
            {
                Item weapon = Singletons.player.getMainHandItem();
                if (weapon != null && weapon is Legendary && ((Legendary)weapon).canInbueLegendaryEffect())
                {
                    Singletons.combatLog.println("$4" + Localization.getString(StrCat.ItemLogs, "%s legendary effect is imbued in your %s.", effect, weapon.getLocalizedName()));
                    ((Legendary)weapon).setLegendaryEffect(effect);
                    ParticleEffects.showPrefab(Singletons.player.getX(), Singletons.player.getY(), 0, PrefabColor.Fire, PrefabEffect.Blast);
                    SoundDefines.playSound(Sound.SpellCastEffect, Singletons.player);
                    Achievements.setCompleted(challenge);
                }
            }
        }

        /// <summary>
        /// The constructors pass nothing, a long, or another Enchants straight to the matching
        /// BitStorage constructor.
        /// </summary>
        public Enchants() : 
            base()
        {
        }

        public Enchants(long known) : 
            base(known)
        {
        }

        public Enchants(Enchants enchants) : 
            base(enchants)
        {
        }

        /// <summary>
        /// Reads DATA.Length directly, so initStaticData must already have run.
        /// </summary>
        public override int getEntries()
        {
            return DATA.Length;
        }
    }
}
