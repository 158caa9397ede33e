/*
 * Keeps one integer counter per Statistic value in a static array, paired with a parallel array of
 * derived checksums that get and set compare before touching a slot. A mismatch reports a
 * PlayerCheat event to the client but does not stop the read or write. Every write through set or
 * inc is followed by checkRewards, which compares the counters against fixed thresholds and marks
 * achievements completed. The counters are saved to an XML attribute and loaded back from it, and
 * the checksums are rebuilt from the loaded values. initialize, or fromXMLNode, must run before
 * any other call, because the arrays are null until then.
 */
using System;
using Rogue.Logic.Items;
using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue
{

    /// <summary>
    /// Shared, process-wide state: every caller reads and writes the same two arrays, with no
    /// locking.
    /// </summary>
    public static class Statistics
    {
        
		/// <summary>
		/// Counter values indexed by the integer value of Statistic; any Statistic cast to 294 or
		/// more, or below zero, throws IndexOutOfRangeException.
		/// </summary>
		private static int[] statistics;
		
		/// <summary>
		/// Holds checksum(statistics[i]) for each slot i. It is written only alongside the matching
		/// counter in set and fromXMLNode, which keeps the two arrays consistent.
		/// </summary>
		private static int[] checksums;

        /// <summary>
        /// Discards all counters. Fresh arrays are all zero and checksum(0) is 0, so every slot
        /// starts consistent and no cheat event fires on first read.
        /// </summary>
        public static void initialize()
        {
            Debugger.debug("Statistics.initialize();", new object[] { });
            // Both arrays must have the same length, because the same index is used in both
            // everywhere.
            Statistics.statistics = new int[295];
            Statistics.checksums = new int[295];
        }
        

		/// <summary>
		/// Only the counters are written, as one comma-joined attribute; the checksums are not
		/// saved and are recomputed on load.
		/// </summary>
		public static XMLTree toXMLTree()
        {
            XMLTree result = new XMLTree("<statistics/>\n");
            // The order of values is the array order, so the saved data depends on the integer
            // values of Statistic staying fixed.
            result.getRoot().addAttribute("values", ArrayUtils.arrayToString(Statistics.statistics, ','));
            return result;
        }
        

		/// <summary>
		/// Rebuilds state from a node written by toXMLTree. A null node or a missing "values"
		/// attribute leaves every counter at zero.
		/// </summary>
		public static void fromXMLNode(XMLNode node)
        {
            // Resetting first means any slots the saved list does not cover end up zero rather
            // than keeping values from an earlier game.
            Statistics.initialize();
            if ((node != null) && (node.getAttribute("values") != null))
            {
                int[] values = ArrayUtils.stringToArray(node.getAttribute("values"), ',');
                // Stops at the shorter of the two lengths: extra saved values beyond 295 are
                // dropped, and a shorter list fills only the leading slots.
                for (int i = 0; (i < values.Length) && (i < Statistics.statistics.Length); i++)
                {
                    Statistics.statistics[i] = values[i];
                    // Writes directly instead of through set, so loading neither raises cheat
                    // events for the old checksums nor runs checkRewards for the loaded values.
                    Statistics.checksums[i] = Statistics.checksum(values[i]);
                }
            }
        }
        

		/// <summary>
		/// Returns the stored counter for one statistic, after checking that it still matches its
		/// checksum.
		/// </summary>
		public static int get(Statistic statistic)
        {
            // A mismatch means the slot was changed without going through set or fromXMLNode; the
            // event is raised, but the value is still returned unchanged.
            if (Statistics.checksums[(int) statistic] != Statistics.checksum(Statistics.statistics[(int) statistic]))
            {
                Singletons.client.handleGUIEvent(GUIEvent.PlayerCheat);
            }
            return Statistics.statistics[(int) statistic];
        }
        

		/// <summary>
		/// Overwrites one counter, recomputes its checksum and then evaluates rewards for that
		/// statistic only.
		/// </summary>
		public static void set(Statistic statistic, int value)
        {
            // The check runs against the old value before it is replaced, so tampering is reported
            // even though the overwrite then makes the slot consistent again.
            if (Statistics.checksums[(int) statistic] != Statistics.checksum(Statistics.statistics[(int) statistic]))
            {
                Singletons.client.handleGUIEvent(GUIEvent.PlayerCheat);
            }
            // Both arrays are updated before checkRewards runs, because checkRewards reads the new
            // value straight from the array and may call set again for another statistic.
            Statistics.statistics[(int) statistic] = value;
            Statistics.checksums[(int) statistic] = Statistics.checksum(value);
            Statistics.checkRewards(statistic);
        }
        

		/// <summary>
		/// Adds increment, which may be negative, to the counter and stores it through set, so the
		/// checksum test and reward evaluation still happen. For example, if TRAPS_FOUND is 2,
		/// inc(TRAPS_FOUND) sets it to 3 and completes ARCANE_GIMMICKRY.
		/// </summary>
		public static void inc(Statistic statistic, int increment = 1)
        {
            // Reads the raw array without a checksum test; set then tests the same slot before
            // writing, so a mismatch is still reported. Integer overflow wraps, since the code
            // runs unchecked by default.
            Statistics.set(statistic, ((int) Statistics.statistics[(int) statistic]) + increment);
        }
        

		/// <summary>
		/// Maps a value to a small code by integer division and remainder. For example, 100 gives
		/// 100/7 = 14, and 14 % 42 = 14. Many values share a code, and C# truncation makes negative
		/// values give zero or negative codes: -100 gives -14.
		/// </summary>
		private static int checksum(int value)
        {
            return (value / 7) % 42;
        }
        
        /// <summary>
        /// Decides turn parity for callers that alternate behaviour each turn.
        /// </summary>
        public static bool isEvenTurn()
        {
            if (Singletons.player != null)
            {
                // Only the player's first item with this exact name is looked at, and it counts
                // only if it is a Charm.
                Item timeDilationDevice = Singletons.player.getItemArray().getFirstItem("Time Dilation Device", false);
                if ((timeDilationDevice != null) && (timeDilationDevice is Charm))
                {
                    // When such a Charm is held, its sub-data alone decides the result, and the
                    // turn count is ignored.
                    return timeDilationDevice.getSubData() == 0;
                }
            }
            // Without the Charm, parity comes from TURNS_PLAYED, read through get, so the checksum
            // test applies here too.
            return ((int) Statistics.get(Statistic.TURNS_PLAYED)) % 2 == 0;
        }
        

		/// <summary>
		/// Called after every set. The switch uses the statistic that just changed to choose the
		/// single rule to re-evaluate, and reads counters straight from the array.
		/// </summary>
		private static void checkRewards(Statistic statistic)
        {
            // The conditions are re-tested on every update that meets them, not only when a
            // threshold is first crossed, so setCompleted can be called many times for the same
            // achievement.
            switch (statistic)
            {
                case Statistic.REFLEX_SAVES:
                    // The comparison is greater-than-or-equal, so a value that jumps past 3 in one
                    // set still counts.
                    if (Statistics.statistics[(int) Statistic.REFLEX_SAVES] >= 3)
                    {
                        Rogue.Achievements.setCompleted(Heritage.LIGHTNING_REFLEXES, true, true);
                    }
                    break;
                case Statistic.TRAPS_FOUND:
                    if (Statistics.statistics[(int) Statistic.TRAPS_FOUND] >= 3)
                    {
                        Rogue.Achievements.setCompleted(Heritage.ARCANE_GIMMICKRY, true, true);
                    }
                    break;
                case Statistic.BESTIAL_REGEN:
                    if (Statistics.statistics[(int) Statistic.BESTIAL_REGEN] >= 666)
                    {
                        Rogue.Achievements.setCompleted(Heritage.BESTIAL_VIGOUR, true, true);
                    }
                    break;
                case Statistic.MONSTERS_EATEN:
                    if (Statistics.statistics[(int) Statistic.MONSTERS_EATEN] >= 3)
                    {
                        Rogue.Achievements.setCompleted(Heritage.MONSTER_CHOW, true, true);
                    }
                    break;
                case Statistic.UNTOUCHABLE_KILLS:
                    // The threshold is 7 * 3 = 21 kills.
                    if (Statistics.statistics[(int) Statistic.UNTOUCHABLE_KILLS] >= (7 * 3))
                    {
                        Rogue.Achievements.setCompleted(Challenge.TAX_EVASION, true, true);
                    }
                    break;
                case Statistic.VAMPIRE_DRAINS:
                    // The threshold is 7 * 3 * 2 = 42 drains.
                    if (Statistics.statistics[(int) Statistic.VAMPIRE_DRAINS] >= (7 * 3 * 2))
                    {
                        Rogue.Achievements.setCompleted(Challenge.BLOOD_SUCKER, true, true);
                    }
                    break;
                case Statistic.TRUMP_GOALS:
                    // Unlike the other cases, this one needs the value to be exactly 5; it is
                    // reached through set, including the set calls made by the GOLD_STORED case
                    // below.
                    if (Statistics.statistics[(int) Statistic.TRUMP_GOALS] == 5)
                    {
                        Rogue.Achievements.setCompleted(Challenge.EL_PRESIDENTE, true, true);
                    }
                    break;
                
				// Grouped cases: a change to any one of these six counters re-tests all six, so
				// the order in which they become non-zero does not matter.
				case Statistic.MUNCHKIN_BEARS:
                case Statistic.MUNCHKIN_DRAKES:
                case Statistic.MUNCHKIN_FLOATERS:
                case Statistic.MUNCHKIN_GLUTOPODS:
                case Statistic.MUNCHKIN_INFERNALS:
                case Statistic.MUNCHKIN_MAMALOBS:
                    // Each counter must be above zero, so negative values do not count.
                    if ((Statistics.statistics[(int) Statistic.MUNCHKIN_BEARS] > 0) 
                    && (Statistics.statistics[(int) Statistic.MUNCHKIN_DRAKES] > 0) 
                    && (Statistics.statistics[(int) Statistic.MUNCHKIN_FLOATERS] > 0) 
                    && (Statistics.statistics[(int) Statistic.MUNCHKIN_GLUTOPODS] > 0) 
                    && (Statistics.statistics[(int) Statistic.MUNCHKIN_INFERNALS] > 0) 
                    && (Statistics.statistics[(int) Statistic.MUNCHKIN_MAMALOBS] > 0))
                    {
                        Rogue.Achievements.setCompleted(Challenge.MAIN_COURSE, true, true);
                    }
                    break;
                
				// The threshold is 11 * 3 * 2 = 66 kills.
				case Statistic.SAINTS_KILLED:
                    if (Statistics.statistics[(int) Statistic.SAINTS_KILLED] >= (11 * 3 * 2))
                    {
                        Rogue.Achievements.setCompleted(Challenge.ROAD_TO_HELL, true, true);
                    }
                    break;
                // The threshold is 8 * 3 = 24 kills.
                case Statistic.TROLLS_KILLED:
                    if (Statistics.statistics[(int) Statistic.TROLLS_KILLED] >= (8 * 3))
                    {
                        Rogue.Achievements.setCompleted(Challenge.WHOS_TROLLING, true, true);
                    }
                    break;
                
				// Uses TRUMP_GOALS as a step counter driven by the stored gold. Only steps 0, 1
				// and 3 are advanced here, and the else-if chain moves at most one step per
				// update. For example, storing 10000 gold at step 0 moves it to step 1, and a
				// later update that leaves exactly 0 gold moves it to step 2.
				case Statistic.GOLD_STORED:
                    // Progress Achievements
                    int goalPtr = Statistics.statistics[(int) Statistic.TRUMP_GOALS];
                    int goalGold = Statistics.statistics[(int) Statistic.GOLD_STORED];
                    if ((goalPtr == 0) && (goalGold >= 10000))
                    {
                        // This nested set re-enters checkRewards for TRUMP_GOALS, which completes
                        // EL_PRESIDENTE only at 5, so none of the values 1, 2 or 4 written here
                        // completes it.
                        Statistics.set(Statistic.TRUMP_GOALS, 1);
                    }
                    else if ((goalPtr == 1) && (goalGold == 0))
                    {
                        Statistics.set(Statistic.TRUMP_GOALS, 2);
                    }
                    else if ((goalPtr == 3) && (goalGold >= 10000))
                    {
                        Statistics.set(Statistic.TRUMP_GOALS, 4);
                    }
                    break;
                
				// The same any-member-triggers-all test as the MUNCHKIN group, applied here to one
				// set of three crafted weapon kinds.
				case Statistic.TALONS_CRAFTED:
                case Statistic.SWORDS_CRAFTED:
                case Statistic.CLAWS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.TALONS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.SWORDS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CLAWS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.SWORDS_N_STUFF, true, true);
                    }
                    break;
                
				case Statistic.FLAILS_CRAFTED:
                case Statistic.MACES_CRAFTED:
                case Statistic.HAMMERS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.FLAILS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.MACES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.HAMMERS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.JUST_SMASHING, true, true);
                    }
                    break;
               
				case Statistic.MANGLERS_CRAFTED:
                case Statistic.CHOPPERS_CRAFTED:
                case Statistic.CRUSHERS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.MANGLERS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHOPPERS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CRUSHERS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.HEAVY_HITTERS, true, true);
                    }
                    break;
                
				case Statistic.HATCHETS_CRAFTED:
                case Statistic.THROWING_KNIFES_CRAFTED:
                case Statistic.THROWING_STARS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.HATCHETS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.THROWING_KNIFES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.THROWING_STARS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.FLYING_TITHRIL, true, true);
                    }
                    break;
                
				case Statistic.RECURVES_CRAFTED:
                case Statistic.CROSSBOWS_CRAFTED:
                case Statistic.REPEATERS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.RECURVES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CROSSBOWS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.REPEATERS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.COMPLEX_TENSION, true, true);
                    }
                    break;
                
				case Statistic.TARGETS_CRAFTED:
                case Statistic.SHIELDS_CRAFTED:
                case Statistic.BARRIERS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.TARGETS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.SHIELDS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.BARRIERS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.SOLID_PROTECTION, true, true);
                    }
                    break;
               
				// The armour sets use four counters each, with the same rule that every counter
				// must be above zero.
				case Statistic.LEATHER_HELMS_CRAFTED:
                case Statistic.STUDDED_HELMS_CRAFTED:
                case Statistic.CHAIN_HELMS_CRAFTED:
                case Statistic.PLATE_HELMS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_HELMS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_HELMS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_HELMS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_HELMS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.HARDENED_SKULL, true, true);
                    }
                    break;
              
				case Statistic.LEATHER_ARMOURS_CRAFTED:
                case Statistic.STUDDED_ARMOURS_CRAFTED:
                case Statistic.CHAIN_ARMOURS_CRAFTED:
                case Statistic.PLATE_ARMOURS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_ARMOURS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_ARMOURS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_ARMOURS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_ARMOURS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.SMART_CLOTHING, true, true);
                    }
                    break;
                
				case Statistic.LEATHER_SPAULDERS_CRAFTED:
                case Statistic.STUDDED_SPAULDERS_CRAFTED:
                case Statistic.CHAIN_SPAULDERS_CRAFTED:
                case Statistic.PLATE_SPAULDERS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_SPAULDERS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_SPAULDERS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_SPAULDERS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_SPAULDERS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.CRY_ON_MY_SHOULDER, true, true);
                    }
                    break;
                
				case Statistic.LEATHER_VAMBRACES_CRAFTED:
                case Statistic.STUDDED_VAMBRACES_CRAFTED:
                case Statistic.CHAIN_VAMBRACES_CRAFTED:
                case Statistic.PLATE_VAMBRACES_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_VAMBRACES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_VAMBRACES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_VAMBRACES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_VAMBRACES_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.BRACE_FOR_IMPACT, true, true);
                    }
                    break;
                
				case Statistic.LEATHER_GLOVES_CRAFTED:
                case Statistic.STUDDED_GLOVES_CRAFTED:
                case Statistic.CHAIN_GLOVES_CRAFTED:
                case Statistic.PLATE_GAUNTLETS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_GLOVES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_GLOVES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_GLOVES_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_GAUNTLETS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.HAIRY_HANDGUARDS, true, true);
                    }
                    break;
                case Statistic.LEATHER_BOOTS_CRAFTED:
                case Statistic.STUDDED_BOOTS_CRAFTED:
                case Statistic.CHAIN_BOOTS_CRAFTED:
                case Statistic.PLATE_SABATONS_CRAFTED:
                    if ((Statistics.statistics[(int) Statistic.LEATHER_BOOTS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.STUDDED_BOOTS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.CHAIN_BOOTS_CRAFTED] > 0) 
                    && (Statistics.statistics[(int) Statistic.PLATE_SABATONS_CRAFTED] > 0))
                    {
                        Rogue.Achievements.setCompleted(Heritage.DONT_TREAD_ON_ME, true, true);
                    }
                    break;
                
				// These statistics are counted and saved like the others, but changing them starts
				// no reward check here.
				case Statistic.ITEMS_DONATED:
                case Statistic.DAGGERS_CRAFTED:
                case Statistic.AXES_CRAFTED:
                case Statistic.FINE_STAFFS_CRAFTED:
                case Statistic.WIZARD_STAFFS_CRAFTED:
                case Statistic.DIGGERS_CRAFTED:
                case Statistic.SPEARS_CRAFTED:
                case Statistic.BOWS_CRAFTED:
                case Statistic.BUCKLERS_CRAFTED:
                case Statistic.PADDED_CAPS_CRAFTED:
                case Statistic.LEATHER_CAPS_CRAFTED:
                case Statistic.STUDDED_CAPS_CRAFTED:
                case Statistic.PLATE_CAPS_CRAFTED:
                case Statistic.PADDED_ARMOURS_CRAFTED:
                case Statistic.PADDED_SPAULDERS_CRAFTED:
                case Statistic.PADDED_VAMBRACES_CRAFTED:
                case Statistic.PADDED_GLOVES_CRAFTED:
                case Statistic.PADDED_BOOTS_CRAFTED:
                case Statistic.GOLD_SPENT:
                case Statistic.GRAVES_CREATED:
                case Statistic.TIMES_DIED:
                case Statistic.SPIRIT_GUIDES:
                case Statistic.LAVA_BATHS_TAKEN:
                case Statistic.TENTACLES_HUGGED:
                case Statistic.SAINTS_SPAWNED:
                case Statistic.TROLLS_SPAWNED:
                // default also catches any Statistic not named in the switch, so adding a new
                // statistic has no reward effect until a case is added above.
                default:
                    break;
            }
        }
        
    }

}
