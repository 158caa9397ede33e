/*
 * Describes the thirty amulet kinds and applies their effects when a creature uses one. Each kind
 * is a single bit, and a static table built by initStaticData is indexed by that bit's position to
 * supply names, descriptions, cost, probability and cooldown. handleAmuletHit (aimed at a tile)
 * and handleAmuletHitOnItem (aimed at an item) set the cooldown, turn a cursed amulet into a
 * miscast, dispatch to one handler per effect, and then call handleAmuletBreak, which may wear the
 * amulet down one stage. Equip-change hooks at the end keep the player's learned spells and undead
 * allies consistent with the amulet worn. As a BitStorage instance, the class also holds a set of
 * known amulet bits sized by ENTRIES.
 */
namespace Rogue.Logic.Knowledge {

	using System;
	using System.Collections.Generic;
	using Jaldalin.Utils;
	using Rogue.Logic.Creatures;
	using Rogue.Logic.Dungeons;
	using Rogue.Logic.Items;

	/// <summary>
	/// The static members describe amulet kinds. An instance is a bit set of amulets, and
	/// getEntries reports how many bits it spans.
	/// </summary>
	public class Amulets : BitStorage {
	
		#region Constants

		/// <summary>
		/// Each kind is one bit, and its position must match its row in DATA because every table
		/// lookup indexes DATA by bit position. All shifts stay at or below 29, so they fit in a
		/// 32-bit int before widening to long.
		/// </summary>
		public const long ABJURATION      = (1 <<  0);
		public const long ASPHYXIA        = (1 <<  1);
		public const long CONJURATION     = (1 <<  2);
		public const long DIVINATION      = (1 <<  3);
		public const long ENCHANTMENT     = (1 <<  4);
		public const long EVOCATION       = (1 <<  5);
		public const long EXHAUSTION      = (1 <<  6);
		public const long FIRE_WARD       = (1 <<  7);
		public const long FREE_ACTION     = (1 <<  8);
		public const long FROST_WARD      = (1 <<  9);
		public const long GHOST_FORM      = (1 << 10);
		public const long ILLUSION        = (1 << 11);
		public const long NECROMANCY      = (1 << 12);
		public const long NINE_LIVES      = (1 << 13);
		public const long PESTILENCE      = (1 << 14);
		public const long PROTECTION      = (1 << 15);
		public const long REFLECTION      = (1 << 16);
		public const long SEVEN_KEYS      = (1 << 17);
		public const long SHOCK_WARD      = (1 << 18);
		public const long STONE_FORM      = (1 << 19);
		public const long TRANSMUTATION   = (1 << 20);
		public const long YENDOR          = (1 << 21);
		public const long BATTLEMAGE      = (1 << 22);
		public const long DOMINATION      = (1 << 23);
		public const long GEOMANCY        = (1 << 24);
		public const long RADIANCE        = (1 << 25);
		public const long SACRIFICE       = (1 << 26);
		public const long SUBMISSION      = (1 << 27);
		public const long UBERLYFT        = (1 << 28);
		public const long WIZARDRY        = (1 << 29);

		/// <summary>
		/// Has the low 30 bits set, which covers exactly the bit positions 0 through 29 used by the
		/// constants above.
		/// </summary>
		public const long AMULET_MASK     = 0x3FFFFFFF;
		/// <summary>
		/// Combines the five kinds grouped here as curses so that a whole amulet value can be
		/// tested against all of them with one AND.
		/// </summary>
		public const long CURSE_MASK      = (PESTILENCE | EXHAUSTION | STONE_FORM | ASPHYXIA | SUBMISSION);

		#endregion

		#region Amulet Data

		/// <summary>
		/// Stays 0 until initStaticData runs, and getEntries returns it as the width of the bit
		/// storage.
		/// </summary>
		public static int ENTRIES = 0;

		/// <summary>
		/// Stays null until initStaticData runs. Every get* lookup reads DATA.Length, so calling
		/// one first throws instead of returning the null or 0 fallback.
		/// </summary>
		private static AmuletData[] DATA;

		#endregion

		#region Radiance Types

		/// <summary>
		/// Gives the count of the aura indices below, which run from 0 to 4.
		/// </summary>
		public const int RADIANCE_TYPES = 5;
		
		public const int FIRE_AURA    = 0;
		public const int FROST_AURA   = 1;
		public const int SHOCK_AURA   = 2;
		public const int POISON_AURA  = 3;
		public const int DISEASE_AURA = 4;

		#endregion

		#region Initialization

		/// <summary>
		/// Must run before any lookup or any use of getEntries. The rows are in the same order as
		/// the bit constants, so row n describes the amulet whose value is 1 &lt;&lt; n, and
		/// reordering either list silently mismatches names and stats.
		/// </summary>
		public static void initStaticData() {
			DATA = new AmuletData[] {
				
				new AmuletData("Amulet of Abjuration", Spells.ABJURATION, 250, 1, 120),
				new AmuletData("Amulet of Asphyxia", 0, 0, 2, 0),
				new AmuletData("Amulet of Conjuration", Spells.CONJURATION, 250, 1, 120),
				new AmuletData("Amulet of Divination", Spells.DIVINATION, 250, 1, 30),
				new AmuletData("Amulet of Enchantment", Spells.ENCHANTMENT, 250, 1, 120),
				new AmuletData("Amulet of Evocation", Spells.EVOCATION, 250, 1, 90),
				new AmuletData("Amulet of Exhaustion", 0, 0, 2, 0),
				new AmuletData("Amulet of Fire Ward", 0, 150, 3, 0),
				new AmuletData("Amulet of Free Action", 0, 250, 1, 0),
				new AmuletData("Amulet of Frost Ward", 0, 150, 3, 0),
				new AmuletData("Amulet of Ghost Form", 0, 175, 2, 0),
				new AmuletData("Amulet of Illusion", Spells.ILLUSION, 150, 1, 60),
				new AmuletData("Amulet of Necromancy", Spells.NECROMANCY, 250, 1, 120), 
				new AmuletData("Amulet of Nine Lives", 0, 200, 2, 0),
				new AmuletData("Amulet of Pestilence", 0, 0, 2, 0),
				new AmuletData("Amulet of Protection", 0, 125, 3, 0),
				new AmuletData("Amulet of Reflection", 0, 200, 2, 0),
				new AmuletData("Amulet of Seven Keys", 0, 200, 2, 0),
				new AmuletData("Amulet of Shock Ward", 0, 150, 3, 0),
				new AmuletData("Amulet of Stone Form", 0, 0, 2, 0),
				new AmuletData("Amulet of Transmutation", Spells.TRANSMUTATION, 250, 1, 30),
				new AmuletData("Amulet of Yendor", 0, 100, 5, 0),
				new AmuletData("Amulet of Battlemage", 0, 200, 2, 0),
				new AmuletData("Amulet of Domination", 0, 250, 2, 0),
				new AmuletData("Amulet of Geomancy", Spells.GEOMANCY, 250, 1, 30), 
				new AmuletData("Amulet of Radiance", 0, 200, 2, 0),
				new AmuletData("Amulet of Sacrifice", 0, 150, 1, 0),
				new AmuletData("Amulet of Submission", 0, 0, 2, 0),
				new AmuletData("Amulet of Uberlyft", 0, 250, 1, 0),
				new AmuletData("Amulet of Wizardry", Spells.WIZARDRY, 250, 1, 30) 
			};
			// Derives ENTRIES from the table itself, so adding a row also widens the bit storage.
			ENTRIES = DATA.Length;
		}

		#endregion

		#region Amulet Data Functions
	
		/// <summary>
		/// Turns the single-bit value into a table index with BitDefines.getBit and returns null
		/// for any index outside DATA. The five lookups below share this pattern.
		/// </summary>
		public static string getName(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].name;
			}
			return null;
		}

		public static string getLocalizedName(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].localized;
			}
			return null;
		}

		public static string getUpperCaseName(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].uppercase;
			}
			return null;
		}

		public static string getLowerCaseName(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].lowercase;
			}
			return null;
		}

		public static string getDesc(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].desc;
			}
			return null;
		}

		/// <summary>
		/// Matches only exact single-bit values, so a value with several bits set or an amulet with
		/// no spell returns 0. Callers treat 0 as "no imbued spell". The list includes DIVINATION,
		/// ENCHANTMENT and TRANSMUTATION, which are the item-targeted effects.
		/// </summary>
		public static long getImbuedSpell(long amulet) {
			switch (amulet) {
				case ABJURATION: return Spells.ABJURATION;
				case CONJURATION: return Spells.CONJURATION;
				case DIVINATION: return Spells.DIVINATION;
				case ENCHANTMENT: return Spells.ENCHANTMENT;
				case EVOCATION: return Spells.EVOCATION;
				case ILLUSION: return Spells.ILLUSION;
				case NECROMANCY: return Spells.NECROMANCY;
				case TRANSMUTATION: return Spells.TRANSMUTATION;
				case GEOMANCY: return Spells.GEOMANCY;
				case WIZARDRY: return Spells.WIZARDRY;
			}
			return 0;
		}

		/// <summary>
		/// Gives the cooldown value that handleDeathProof also reuses for the ABJURATION entry. An
		/// unknown bit yields 0.
		/// </summary>
		public static int getBaseCooldown(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].cooldown;
			}
			return 0;
		}

		public static int getBaseCost(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].baseCost;
			}
			return 0;
		}

		public static int getProbability(long amulet) {
			int bit = BitDefines.getBit(amulet);
			if (bit >= 0 && bit < DATA.Length) {
				return DATA[bit].probability;
			}
			return 0;
		}

		#endregion

		#region Amulet Effects

		/// <summary>
		/// Handles amulets aimed at a map position (x, y). The cooldown is set before the curse
		/// check, so a cursed amulet still goes on cooldown. A cursed amulet returns right after
		/// the miscast, which skips handleAmuletBreak. Effects without a case here, such as the
		/// passive wards, do nothing but still get a break check.
		/// </summary>
		public static void handleAmuletHit(Creature src, Amulet amulet, int x, int y) {
		
			if (src is not null && amulet is not null) {

				// Set the amulet's base cooldown.
				amulet.setBaseCooldown();

				// Check for a miscast if cursed.
				if (amulet.isCursed()) {
					// Passes 0 as the second argument to the miscast, as the item-targeted path
					// also does.
					Spells.handleMiscast(src, 0);
					return;
				}
			
				// Get the effect of the amulet.
				switch (amulet.getEffect()) {
					case ABJURATION: handleDivineShield(src, amulet); break;
					case CONJURATION: handleConjureDaemon(src, amulet, x, y); break;
					case EVOCATION: handleElementalOrb(src, amulet, x, y); break;
					case ILLUSION: handleCloneCreature(src, amulet, x, y); break;
					case NECROMANCY: handleAnimateDead(src, amulet, x, y); break;
					case GEOMANCY: handleAlterTerrain(src, amulet, x, y); break;
					case WIZARDRY: handleArcaneMissile(src, amulet, x, y); break;
				}

				// Check to see if the amulet breaks.
				handleAmuletBreak(src, amulet);
			}
		}

		/// <summary>
		/// Handles the item-targeted effects: divination, enchantment and transmutation. It follows
		/// the same order as handleAmuletHit, but it logs the cast and shows the particle effect
		/// before dispatching, so they appear even when the handler then reports no effect.
		/// </summary>
		public static void handleAmuletHitOnItem(Creature src, Amulet amulet, Item item) {

			if (src is not null && amulet is not null && item is not null) {

				// Set the amulet's base cooldown.
				amulet.setBaseCooldown();

				// Check for a miscast if cursed.
				if (amulet.isCursed()) {
					Spells.handleMiscast(src, 0);
					return;
				}

				// Get the effect of the amulet.
				long effect = amulet.getEffect();

				// Get the imbued spell of the amulet.
				long imbue = getImbuedSpell(effect);

				// Show a string in the combat log.
				if (src == Singletons.player) {
					// Names the spell through getImbuedSpell, so the logged name is the spell's
					// name, not the amulet's.
					Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on %s.", Spells.getLowerCaseName(imbue), item.getPrefixedName(false)));
				}

				// Show an animation of the effect.
				ParticleEffects.showAmuletEffect(effect, src.getX(), src.getY());
			
				// Get the effect of the amulet.
				switch (effect) {
					case DIVINATION: handleIdentifyItem(src, amulet, item); break;
					case ENCHANTMENT: handleEnchantItem(src, amulet, item); break;
					case TRANSMUTATION: handleTransmuteItem(src, amulet, item); break;
				}

				// Check to see if the amulet breaks.
				handleAmuletBreak(src, amulet);
			}
		}

		/// <summary>
		/// Applies only when the player is the user. It works down three stages and rolls once per
		/// call for the current stage: a blessed amulet can lose its blessing, an undamaged one can
		/// become damaged, and a damaged one can shatter. Each roll succeeds when 2D6 minus the
		/// critical failure modifier is 2 or less. With a modifier of 0 that is only a roll of 2 (1
		/// in 36); with a modifier of 1, rolls of 2 or 3 succeed (3 in 36).
		/// </summary>
		public static void handleAmuletBreak(Creature src, Amulet amulet) {
		
			if (src is not null && src == Singletons.player && amulet is not null) {
			
				// A blessed amulet may lose its blessed status.
				if (amulet.isBlessed()) {
				
					// A blessed amulet that survives this roll skips the other branches entirely,
					// so a blessed amulet cannot be damaged or shattered in the same use.
					if (Dice.roll("2D6") - src.getCriticalFailureModifier() <= 2) {
						amulet.setBlessed(false);
						Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s has lost its shine.", getUpperCaseName(amulet.getEffect())));
						SoundDefines.playSound(Sound.BreakItem, src);
						return;
					}
				}

				// An undamaged amulet may be damaged.
				else if (!amulet.isDamaged()) {
				
					if (Dice.roll("2D6") - src.getCriticalFailureModifier() <= 2) {
						amulet.setDamaged(true);
						Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is stained by the spell.", getUpperCaseName(amulet.getEffect())));
						SoundDefines.playSound(Sound.BreakItem, src);
						return;
					}
				}
				
				// A damaged amulet may break.
				else {
					if (Dice.roll("2D6") - src.getCriticalFailureModifier() <= 2) {
						// Removes the amulet from equipment first so that the following
						// spell-forgotten event and checkAmuletOfNecromancy see it as gone.
						src.getEquipment().removeItem(amulet);
						Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s shatters to pieces.", getUpperCaseName(amulet.getEffect())));
						ParticleEffects.showPrefab(src.getX(), src.getY(), 0, PrefabColor.Magic, PrefabEffect.Blast, Variation.Default, true);
						SoundDefines.playSound(Sound.BreakItem, src);
						
						// Update arcane spells.
						if (src == Singletons.player) {
							// Sends the event with 3L as the value its constructor expects, the
							// same value used in checkAndUpdateArcaneSpells.
							src.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN, src, 3L));
						}
						
						// Check the amulet of necromancy.
						checkAmuletOfNecromancy(src, amulet, null);
					}
				}
			}
		}
	
		#endregion

		#region Amulet of Abjuration

		/// <summary>
		/// Grants DIVINE_SHIELD to the caster. A blessed amulet also grants DIVINE_MIGHT and
		/// DIVINE_GRACE for 720 each. For each effect, a true return from addMagicEffect is logged
		/// as newly gained and a false return as refreshed. After the shield is applied, a
		/// low-health player next to an enemy triggers the DEATH_PROOF legendary imbue.
		/// </summary>
		public static void handleDivineShield(Creature src, Amulet amulet) {
		
			if (src is not null && amulet is not null) {

				// Animate divine shield.
				ParticleEffects.showAmuletEffect(Amulets.ABJURATION, src.getX(), src.getY());

				// Divine shield unlocks a game event.
				if (src == Singletons.player && src.getHealth() == 1) {
					// Checks health before any effect is applied, so the event needs exactly 1
					// health at the moment of casting.
					Singletons.player.setCompleted(Player.GameEvent.THE_BUBBLE_BOY, true);
				}

				// Roll duration.
				int duration = 120 + Dice.roll("3D6") * 10;

				// Blessed amulet has double duration and also grants magic shield.
				if (amulet.isBlessed()) {

					duration *= 2;

					if (src.getEffects().addMagicEffect(Effects.DIVINE_MIGHT, 720, 5, src.getID())) {
						if (src == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have gained %s.", Spells.getLowerCaseName(Spells.DIVINE_MIGHT)));
						}
					}
					else if (src == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Spells.getLowerCaseName(Spells.DIVINE_MIGHT)));
					}

					if (src.getEffects().addMagicEffect(Effects.DIVINE_GRACE, 720, 5, src.getID())) {
						if (src == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have gained %s.", Spells.getLowerCaseName(Spells.DIVINE_GRACE)));
						}
					}
					else if (src == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Spells.getLowerCaseName(Spells.DIVINE_GRACE)));
					}
				}

				// Grant the amulet's effect.
				if (src.getEffects().addMagicEffect(Effects.DIVINE_SHIELD, duration, 5, src.getID())) {
					if (src == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You have gained %s.", Spells.getLowerCaseName(Spells.ABJURATION)));
					}
				}
				else if (src == Singletons.player) {
					Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Spells.getLowerCaseName(Spells.ABJURATION)));
				}

				// Holding a divine shield with at most 25% health left may trigger a challenge.
				if (src == Singletons.player && src.getHealth() <= src.getMaxHealth() / 4) {

					// Check for an enemy within a radius of 1...
					List<Creature> creatures = Singletons.area.getCreaturesWithin(src.getX(), src.getY(), 1, true, false);
					// Stops at the first enemy found, so the legendary effect is imbued at most
					// once per cast.
					if (creatures is not null && creatures.Count > 0) {
						for (int i = 0; i < creatures.Count; ++i) {
							Creature creature = creatures[i];
							if (src.isEnemy(creature)) {
							
								// Get death proof.
								Enchants.imbueLegendaryEffect(Challenge.DEATH_PROOF, Weapon.DEATH_PROOF);
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Triggers only for a Legendary item that carries DEATH_PROOF and is off cooldown. It then
		/// puts the item on the Abjuration amulet's base cooldown and grants DIVINE_SHIELD for 5D6
		/// × 10, which is 50 to 300.
		/// </summary>
		public static void handleDeathProof(Creature src, Item item) {

			// Legendary death proof fools the death...
			if (src is not null && item is Legendary) { 
				Legendary legendary = (Legendary)item;
				if (legendary.hasLegendaryEffect(Weapon.DEATH_PROOF) && legendary.getCooldown() == 0) {

					// Set the cooldown.
					legendary.setCooldown(Amulets.getBaseCooldown(Amulets.ABJURATION));

					// Animate blink.
					ParticleEffects.showPrefab(src.getX(), src.getY(), 0, PrefabColor.Divine, PrefabEffect.Buff1, Variation.Default, false);

					// Grant ether walk.
					int duration = Dice.roll("5D6") * 10;
					if (src.getEffects().addMagicEffect(Effects.DIVINE_SHIELD, duration, 5, src.getID())) {
						if (src == Singletons.player) {
							// The "$4" prefix is prepended to the localized line as written.
							Singletons.combatLog.println("$4" + Localization.getString(StrCat.SpellLogs, "You have gained %s.", Spells.getLowerCaseName(Spells.ABJURATION)));
						}
					}
					else if (src == Singletons.player) {
						Singletons.combatLog.println("$4" + Localization.getString(StrCat.SpellLogs, "Your %s is refreshed.", Spells.getLowerCaseName(Spells.ABJURATION)));
					}
				}
			}
		}

		#endregion

		#region Amulet of Conjuration

		/// <summary>
		/// Needs the target tile to be both free of creatures and passable. An occupied tile
		/// reports no effect against the creature, and an impassable empty tile reports no effect
		/// at the position.
		/// </summary>
		public static void handleConjureDaemon(Creature src, Amulet amulet, int x, int y) {
		
			if (src is not null && amulet is not null) {
			
				// Check if the desired location is free.
				Creature creature = Singletons.area.getCreature(x, y);
				if (creature is null) {
				
					// Check for terrain.
					if (Singletons.area.isPassable(x, y, false, false)) {

						// Summon 5 minor daemons for a short while.
						Spells.handleSummonDaemon(src, 5, 3, x, y, false, false);
						return;
					}

					// Spell does nothing here.
					Localization.printSpellHasNoEffect(src, Spells.CONJURATION, x, y);
					return;
				}

				// Spell does nothing here.
				Localization.printSpellHasNoEffect(src, creature, Spells.CONJURATION);
			}
		}

		#endregion

		#region Amulet of Divination

		/// <summary>
		/// Captures the unidentified name before Actions.identifyItem runs so the log can show the
		/// old and new names together. An item that is already identified gets only the no-effect
		/// message.
		/// </summary>
		public static void handleIdentifyItem(Creature src, Amulet amulet, Item item) {
		
			if (src is not null && amulet is not null && item is not null) {
			
				if (!item.isIdentified()) {
					string name = item.getTheName(false);
					Actions.identifyItem(src, item);
					if (src == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You have identified %s as %s.", name, item.getPrefixedName(false)));
					}
				
					// Check enchant if blessed.
					if (amulet is not null && amulet.isBlessed()) {
						// With a blessed amulet, the cases are tried in order. A blessed item has
						// a 1 in 3 chance (D6 of 5 or 6) to be enchanted. Otherwise a cursed item
						// is uncursed. Otherwise a 1 in 6 roll clears the damage and curse and
						// blesses the item. A blessed item that misses its roll falls through to
						// the later cases.
						if (item.isBlessed() && Dice.roll("D6") >= 5) {
							handleEnchantItem(src, amulet, item);
						}
						else if (item.isCursed()) {
							item.setCursed(false);
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s is no longer cursed.", item.getTheName(true)));
							}
						}
						else if (Dice.roll("D6") == 6) {
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s radiates divine light for a moment.", item.getTheName(true)));
							}
							item.setDamaged(false);
							item.setCursed(false);
							item.setBlessed(true);
						}
					}
				}
				else {
					Localization.printSpellHasNoEffect(src, item, Spells.DIVINATION);
				}
			}
		}

		#endregion

		#region Amulet of Enchantment

		/// <summary>
		/// Accepts only Enchantable items whose enchant cost is above 0. The amulet's blessing is
		/// passed on to Enchants.enchantItem.
		/// </summary>
		public static void handleEnchantItem(Creature src, Amulet amulet, Item item) {
		
			if (src is not null && amulet is not null && item is not null) {
				if (item is Enchantable && item.getEnchantCost() > 0) {
					Enchants.enchantItem(src, item, amulet.isBlessed());
				}
				else {
					Localization.printSpellHasNoEffect(src, item, Spells.ENCHANTMENT);
				}
			}
		}

		#endregion

		#region Amulet of Evocation

		/// <summary>
		/// Hits every cell in the 3×3 square centred on (x, y) with fire, frost and shock at once.
		/// Creatures take damage and may gain status effects, and empty cells may have their
		/// terrain broken.
		/// </summary>
		public static void handleElementalOrb(Creature src, Amulet amulet, int x, int y) {
		
			if (src is not null && amulet is not null) {

				// Print impact message.
				Creature creature = Singletons.area.getCreature(x, y);
				if (creature is not null) {
					Localization.printSpellHits(src, creature, amulet);
				}
				else {
					Localization.printSpellHits(src, amulet, x, y);
				}
			
				// Randomly damage all creatures in 3x3 grid.
				for (int j = y - 1; j <= y + 1; j++) {
					for (int i = x - 1; i <= x + 1; i++) {
					
						Creature dest = Singletons.area.getCreature(i, j);
					
						// Orb damage.
						int pow = (int)Math.Ceiling(src.getStaminaModifier() / 2.0);
						if (pow < 0) {
							pow = 0; // Disallow negative damage.
						}
						if (pow > 3) {
							pow = 3;
						}
						if (amulet.isBlessed()) {
							pow = 5;
						}
					
						if (dest is not null) {
						
							// Unblessed orb damage.
							int orbDamage = Spells.getOrbDamage(src, pow);
							// Subtracts each resistance separately, so one element can go negative
							// and lower the total. For example, an orb damage of 6 against
							// resistances of 2, 8 and 0 gives 4, -2 and 6, for a total of 8.
							int fireDamage = orbDamage - dest.getModifiedFireResistance(false);
							int frostDamage = orbDamage - dest.getModifiedFrostResistance(false);
							int shockDamage = orbDamage - dest.getModifiedShockResistance(false);
						
							// Apply vulnerabilities.
							if (dest.isVulnerableToFire()) {
								fireDamage *= 2;
							}
							if (dest.isVulnerableToFrost()) {
								frostDamage *= 2;
							}
							if (dest.isVulnerableToShock()) {
								shockDamage *= 2;
							}
							// Applies after the vulnerability doubling, so a vulnerable ethereal
							// target takes four times that element's damage.
							if (dest.isEthereal() && !dest.isBlessedGhostForm()) {
								fireDamage *= 2;
								frostDamage *= 2;
								shockDamage *= 2;
							}
						
							// Total damage.
							int totalDamage = (fireDamage + frostDamage + shockDamage);
							if (totalDamage > 0) {
							
								// Apply total damage.
								dest.adjustHealth(-totalDamage, src.getID());
								if (dest.getHealth() <= 0 && dest == Singletons.player) {
									Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dest, Localization.getString(StrCat.DamageTypes, "elemental"), Spells.getLowerCaseName(Spells.EVOCATION)));
								}
							
								// Chance to apply elemental effects.
								int difficulty = (amulet.isBlessed() ? 8 : 10);
								if (fireDamage > 0) {
									if (Dice.roll("2D6") + fireDamage >= difficulty || dest.isVulnerableToFire()) {
										Spells.applyOnFireEffect(src, dest, fireDamage);
									}
								}
								if (frostDamage > 0) {
									if (Dice.roll("2D6") + frostDamage >= difficulty || dest.isVulnerableToFrost()) {
										Spells.applyChilledEffect(src, dest, frostDamage);
									}
								}
								if (shockDamage > 0) {
									if (Dice.roll("2D6") + shockDamage >= difficulty || dest.isVulnerableToShock()) {
										Spells.applyShockedEffect(src, dest, shockDamage);
									}
								}
							}
						}
					
						// No creature found.
						else {
						
							// Roll dice to damage a terrain tile.
							int difficulty = (amulet.isBlessed() ? 6 : 8);
							Tile tile = Singletons.area.getTile(i, j);
							if (tile is not null) {
								if ((tile.isBurnable() && Dice.roll("2D6") >= difficulty) || (tile.isFreezable() && Dice.roll("2D6") >= difficulty) || (tile.isShockable() && Dice.roll("2D6") >= difficulty)) {
									// Prints the destruction message only for the centre cell, but
									// every broken cell still goes through handleTileBreak.
									if (i == x && j == y) {
										Localization.printTileIsDestroyedBy(src, tile, amulet);
									}
									Spells.handleTileBreak(src, tile, amulet.isBlessed());
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region Amulet of Illusion

		/// <summary>
		/// Creates an Illusion copy of the creature at (x, y) on a random free cell next to it. The
		/// illusion is healed to full, inherits the caster's friend and enemy lists, joins the
		/// caster, and carries MIRROR_IMAGE for 5D6 × 10. A blessed amulet tries for a second copy.
		/// </summary>
		public static void handleCloneCreature(Creature src, Amulet amulet, int x, int y) {
		
			if (src is not null && amulet is not null) {

				// Get the target being cloned.
				Creature target = Singletons.area.getCreature(x, y);
				// Rejects huge targets. The ally cap of fewer than 8 friends applies only when the
				// player casts and is checked once, before the first copy.
				if (target is not null && !target.isHuge() && (src != Singletons.player || Singletons.player.getFriendCount() < 8)) {
				
					// Try to find an empty space around the target.
					Location dest = Singletons.area.getRandomAdjacentLocation(x, y, false);
					if (dest is not null) {

						// Clone the target at the source.
						Illusion illusion = new Illusion(target);
						// Heals by the full maximum with no source so the copy starts at full
						// health whatever the original's current health is.
						illusion.adjustHealth(illusion.getMaxHealth(), null);
						src.copyFriendsToFriend(illusion);
						src.copyEnemiesToFriend(illusion);
						src.addFriend(illusion);
						illusion.getEffects().addMagicEffect(Effects.MIRROR_IMAGE, Dice.roll("5D6") * 10, 5, null);
						Singletons.area.addCreature(illusion, dest.x, dest.y);
						ParticleEffects.showAmuletEffect(Amulets.ILLUSION, dest.x, dest.y);
						Localization.printConjureCreature(src, illusion);
					
						// Check for blessed amulet to get an extra clone.
						if (amulet.isBlessed()) {
						
							// Try to find an empty space around the target.
							dest = Singletons.area.getRandomAdjacentLocation(x, y, false);
							if (dest is not null) {

								// Clone the target at the source.
								illusion = new Illusion(target);
								illusion.adjustHealth(illusion.getMaxHealth(), null);
								src.copyFriendsToFriend(illusion);
								src.copyEnemiesToFriend(illusion);
								src.addFriend(illusion);
								illusion.getEffects().addMagicEffect(Effects.MIRROR_IMAGE, Dice.roll("5D6") * 10, 5, null);
								Singletons.area.addCreature(illusion, dest.x, dest.y);
								ParticleEffects.showAmuletEffect(Amulets.ILLUSION, dest.x, dest.y);
								Localization.printConjureCreature(src, illusion);
							}
						}
					}

					// Can't clone this area...
					else {
						Localization.printSpellHasNoEffect(src, target, Spells.ILLUSION);
					}
				}

				// No target...
				else {
					Localization.printSpellHasNoEffect(src, Spells.ILLUSION, x, y);
				}
			}
		}

		#endregion

		#region Amulet of Necromancy

		/// <summary>
		/// Raises an Undead from a dead Human at (x, y). A living creature on the tile, or a dead
		/// creature that is not Human, reports no effect, and an empty tile reports no effect at
		/// the position.
		/// </summary>
		public static void handleAnimateDead(Creature src, Amulet amulet, int x, int y) {
		
			if (src is not null && amulet is not null) {
			
				// Check if there's a creature in the way.
				Creature creature = Singletons.area.getCreature(x, y);
				if (creature is not null) {
					Localization.printSpellHasNoEffect(src, creature, Spells.NECROMANCY);
					return;
				}
				
				// Check for a dead human.
				creature = Singletons.area.getDeadCreature(x, y);
				if (creature is not null) {
					if (creature is Human) {
					
						// Remove the human...
						Singletons.area.removeCreature(creature);
					
						// Animate the human.
						Undead undead = new Undead((Human)creature);
						if (src == Singletons.player) {
							undead.setHostile(false);
						}
					
						// Print message.
						Localization.printAnimateCreature(src, creature, undead);
						
						// Add undead...
						Singletons.area.addCreature(undead, x, y);
						// Unless the caster is the king, the undead inherits the caster's allies
						// and enemies, joins the caster, and targets the caster. Undead raised by
						// the king get no target.
						if (src != Singletons.king) {
							src.copyFriendsToFriend(undead);
							src.copyEnemiesToFriend(undead);
							src.addFriend(undead);
							undead.setTarget(new Target(src));
							Singletons.cursorAnim.clearData(true);
						}
						else {
							undead.setTarget(null);
						}
					
						// Deplete dead bodies...
						Singletons.area.removeAllItems(x, y);
						return;
					}

					// Spell does nothing here.
					Localization.printSpellHasNoEffect(src, creature, Spells.NECROMANCY);
					return;
				}

				// Spell does nothing here.
				Localization.printSpellHasNoEffect(src, Spells.NECROMANCY, x, y);
			}
		}

		#endregion

		#region Amulet of Transmutation

		/// <summary>
		/// Transmutes only items that are not dispellable, not decursable and not cursed. A blessed
		/// amulet doubles the payout through transmuteItem.
		/// </summary>
		public static void handleTransmuteItem(Creature src, Amulet amulet, Item item) {
		
			if (src is not null && amulet is not null && item is not null) {
				if (!item.isDispellable() && !item.isDecursable() && !item.isCursed()) {
					transmuteItem(src, item, amulet.isBlessed());
				}
				else {
					Localization.printSpellHasNoEffect(src, item, Spells.TRANSMUTATION);
				}
			}
		}

		/// <summary>
		/// Pays a quarter of the base cost in gold with a minimum of 1, doubled for a master
		/// transmuter. For example, a base cost of 250 gives 62, doubled to 124, which pays out as
		/// two stacks of 50 and one of 24. Each stack is dropped on the creature's tile and then
		/// looted, and the item's removal has to succeed first.
		/// </summary>
		public static void transmuteItem(Creature creature, Item item, bool masterTransmuter = false) {

			if (creature is not null && item is not null) {

				// Set the cost.
				int cost = item.getBaseCost() / 4;
				if (cost == 0) {
					cost = 1;
				}
				if (masterTransmuter) {
					cost *= 2;
				}
			
				// Destroy the item and add an amount of gold.
				if (creature.removeItem(item)) {
					if (creature == Singletons.player) {
						if (cost > 1) {
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You transmute %s into %d gold coins.", item.getPrefixedName(false), cost));
						}
						else {
							Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You transmute %s into a gold coin.", item.getPrefixedName(false)));
						}
					}
				
					// Create coins...
					int fifties = cost / 50;
					int remainder = (cost % 50);
				
					// Loop to create fifties...
					for (int i = 0; i < fifties; ++i) {
						Coin coin = (Coin)Item.createItem("Gold Coin");
						coin.setItemCount(50);
						Singletons.area.addStack(coin, creature.getX(), creature.getY());
						Actions.lootItem(creature, coin);
					}
				
					// Create remainder...
					if (remainder > 0) {
						Coin coin = (Coin)Item.createItem("Gold Coin");
						coin.setItemCount(remainder);
						Singletons.area.addStack(coin, creature.getX(), creature.getY());
						Actions.lootItem(creature, coin);
					}
				
				}
				
				// Failed to transmute?
				else {
					// When removal fails, the player loses D3 health instead, and the cause of
					// death is set if that is fatal. Other creatures are not affected.
					if (creature == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You transmute some of your chest hairs into gold particles."));
						creature.adjustHealth(-Dice.roll("D3"), null);
						if (creature.getHealth() <= 0) {
							Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_TRANSMUTE_FAIL, Localization.getPronounString(Pronoun.He)));
						}
					}
				}
			}
		}

		#endregion

		#region Amulet of Necromancy #2
	
		/// <summary>
		/// Runs when an equipped item is replaced or destroyed. If the old item was a Necromancy
		/// amulet that is really gone (not the same object as newItem) and the player does not know
		/// Necromancy as a spell, every Undead ally of the creature turns into an enemy.
		/// </summary>
		public static void checkAmuletOfNecromancy(Creature creature, Item oldItem, Item newItem) {
		
			if (creature is not null && oldItem is Amulet) {
			
				// Old item was an amulet of necromancy (and has been destroyed).
				if ((((Amulet)oldItem).getEffect() & Amulets.NECROMANCY) > 0 && oldItem != newItem && !Singletons.player.getKnownSpells().contains(Spells.NECROMANCY)) {
				
					// Anger all allies.
					for (int i = creature.getFriendCount() - 1; i >= 0; i--) {
					
						// Turn friend into an enemy.
						Creature friend = Singletons.area.getCreature(creature.getFriend(i));
						if (friend is not null && friend is Undead) {
							creature.removeFriend(friend);
							creature.addEnemy(friend);
						}
					}
				}
			}
		}
	
		#endregion

		#region Amulet of Geomancy

		/// <summary>
		/// Changes the terrain at (x, y) and alternates by turn parity. On an even turn, a chasm
		/// becomes floor and a floor becomes wall. On an odd turn, a wall becomes floor (revealing
		/// a hidden room behind it) and a floor becomes a chasm. A wall on an even turn and a chasm
		/// on an odd turn report no effect.
		/// </summary>
		public static void handleAlterTerrain(Creature src, Amulet amulet, int x, int y) {
		
			// Get a potential creature.
			Creature creature = Singletons.area.getCreature(x, y);

			if (src is not null && amulet is not null) {
				// Refuses once FINAL_PHASE_1 is complete, during an encounter, on overlay tiles,
				// on the outer border (only 1 to width-2 and 1 to height-2 are allowed), and under
				// a creature.
				if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1) && !Singletons.player.isEncounterInProgress() && !Singletons.area.isOverlay(x, y) && x > 0 && y > 0 && x < Singletons.area.getWidth() - 1 && y < Singletons.area.getHeight() - 1 && creature is null) {
				
					// Animate a blast...
					Tile tile = Singletons.area.getTile(x, y);
					if (tile is not null) {
						Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
					}

					// Destroy everything.
					Singletons.area.removeAllTiles(x, y);
					Singletons.area.removeAllItems(x, y);
					Singletons.area.removeAllDeadCreatures(x, y);

					// Transmute wall into floor or floor into wall.
					if (Statistics.isEvenTurn()) {
					
						// Wall into floor.
						if (Singletons.area.isWall(x, y)) {
							Localization.printSpellHasNoEffect(src, Spells.GEOMANCY, x, y);
							return;
						}
					
						// Chasm into floor.
						if (Singletons.area.isChasm(x, y)) {
						
							// Floorize chasm.
							Singletons.area.setChasm(x, y, false);
							// Calls area.rebuild after every terrain flag change so the change
							// takes effect.
							Singletons.area.rebuild();
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "The chasm fills up and becomes a floor."));
							}
						}
					
						// Floor into wall.
						else {
						
							// Wallify floor...
							Singletons.area.setFloor(x, y, false);
							Singletons.area.rebuild();
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "The floor rises up and becomes a wall."));
							}
						}
					
					}

					// Transmute wall into chasm or floor into chasm.
					else {
				
						// Wall into floor
						if (Singletons.area.isWall(x, y)) {
						
							// Set base wall material.
							int wallMaterial = (Singletons.area.getWallTile(x, y) + (x % 2) * 64 + (y % 2) * 128);
						
							// Animate bricks explode.
							Singletons.areaAnim.explodeTerrainTile(x, y, wallMaterial);
						
							// Destroy wall...
							Singletons.area.setFloor(x, y, true);
							// Checks for a hidden room after the wall has become floor, so the
							// revealed room connects to the new opening.
							if (Singletons.area.isHidden(x, y)) {
								Singletons.area.revealHiddenRoom(x, y);
							}
							Singletons.area.rebuild();
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "The wall crumbles and reveals a floor."));
							}
						}
					
						// Chasm into chasm
						else if (Singletons.area.isChasm(x, y)) {
						
							// Spell does nothing here.
							Localization.printSpellHasNoEffect(src, Spells.GEOMANCY, x, y);
						}
					
						// Floor into chasm
						else {
						
							// Ensure the chasm has a type.
							if (Singletons.area.getChasmType() == ChasmType.None) {
								Singletons.area.setChasmType(ChasmType.Water);
							}
						
							// Create a chasm.
							Singletons.area.setChasm(x, y, true);
							Singletons.area.rebuild();
							if (src == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "The floor crumbles and reveals a chasm."));
							}
						}
					
					}
				
				}
			
				// Creature here...
				else if (creature is not null) {
					Localization.printSpellHasNoEffect(src, creature, Spells.GEOMANCY);
				}
				else {
					Localization.printSpellHasNoEffect(src, Spells.GEOMANCY, x, y);
				}
			}
		}

		#endregion

		#region Amulet of Wizardry
	
		/// <summary>
		/// Hits the creature at (x, y) with magic damage and then may kill it outright. Power is
		/// the raw stamina modifier, which can be negative, and becomes 5 with a blessed amulet.
		/// </summary>
		public static void handleArcaneMissile(Creature src, Amulet amulet, int x, int y) {

			if (src is not null && amulet is not null) {

				// Get the target creature.
				Creature target = Singletons.area.getCreature(x, y);

				// Print a casting message.
				if (target is not null) {
					Localization.printSpellHits(src, target, amulet);
				}
				else {
					Localization.printSpellHits(src, amulet, x, y);
				}

				Creature dest = Singletons.area.getCreature(x, y);

				int pow = (src.getStaminaModifier());

				// Blessed overrides.
				if (amulet.isBlessed()) {
					pow = 5;
				}

				// Orb damage.
				if (dest is not null) {
					int damage = Spells.getOrbDamage(src, pow);
					// Doubles for magic vulnerability and again for an ethereal target without
					// blessed ghost form, so the damage can reach four times the base.
					if (dest.isVulnerableToMagical()) {
						damage *= 2;
					}
					if (dest.isEthereal() && !dest.isBlessedGhostForm()) {
						damage *= 2;
					}
					dest.adjustHealth(-damage, src.getID());
					// Returns after recording the player's death, so a dead player skips the
					// instant death roll. A slain non-player still gets the roll.
					if (dest.getHealth() <= 0 && dest == Singletons.player) {
						Singletons.player.setCauseOfDeath(Spells.getDamageSpellCauseOfDeath(src, dest, Localization.getString(StrCat.DamageTypes, "magic"), Spells.getLowerCaseName(Spells.WIZARDRY)));
						return;
					}

					// Does a disruption orb cause instant death?
					if (!dest.isImmuneToInstantDeath()) {
					
						// Get the difficulty modifier.
						int diff = dest.getLevelModifier();
					
						// Instant death from a 2D6 roll?
						if (Dice.roll("2D6") + pow >= 10 + diff) {
							if (dest == Singletons.player) {
								Singletons.player.setCauseOfDeath(Spells.getInstantDeathCauseOfDeath(src, dest, Spells.getLowerCaseName(Spells.WIZARDRY)));
							}
							dest.killInstantly(src.getID());
						}
					}
				}
			}
		}

		#endregion

		#region Update Arcane Spells

		/// <summary>
		/// Handles equipment swaps for the player only. It reports a forgotten spell from the old
		/// amulet, then a learned spell from the new one, each with its creature event. Spells the
		/// player already knows natively are left alone.
		/// </summary>
		public static void checkAndUpdateArcaneSpells(Creature creature, Item oldItem, Item newItem) {
	
			if (creature is not null && creature == Singletons.player) {
			
				// Check to see if the old item is an arcane spell.
				if (oldItem is not null && oldItem is Amulet) {
					Amulet oldAmulet = (Amulet)oldItem;
					long oldSpell = Amulets.getImbuedSpell(oldAmulet.getEffect());
					// Reports the old spell as forgotten only when the AMULET slot is empty at
					// call time. If a new amulet is already equipped, no forget event fires even
					// when its spell differs.
					if (oldSpell != 0 && creature.getEquippedItem(Equipment.AMULET) is null && !Singletons.player.getKnownSpells().contains(Amulets.getImbuedSpell(oldAmulet.getEffect()))) {
						Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You forget how to cast %s.", Spells.getLowerCaseName(oldSpell)));

						// Update arcane spells.
						creature.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN, creature, 3L));
					}
				}
			
				// Check to see if the new item is an arcane spell.
				if (newItem is not null && newItem is Amulet) {
					Amulet newAmulet = (Amulet)newItem;
					long newSpell = Amulets.getImbuedSpell(newAmulet.getEffect());
					// Skips the learn step for amulets without a spell (0) and for spells already
					// among the player's known spells.
					if (newSpell != 0 && !Singletons.player.getKnownSpells().contains(Amulets.getImbuedSpell(newAmulet.getEffect()))) {
						Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "You learn how to cast %s.", Spells.getLowerCaseName(newSpell)));

						// Update arcane spells.
						creature.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_LEARNED, creature, 3L));
					}
				}
			}
		}

		#endregion

		#region Constructors

		public Amulets() {
		}
	
		/// <summary>
		/// Starts the set from the bit mask known.
		/// </summary>
		public Amulets(long known) : base(known) {}
		/// <summary>
		/// Builds the set from the contents of another Amulets set.
		/// </summary>
		public Amulets(Amulets amulets) : base(amulets) {
		}

		/// <summary>
		/// Returns 0 until initStaticData has run, after which it returns the number of table rows.
		/// </summary>
		public override int getEntries() {
			return ENTRIES;
		}
	
		#endregion
	}

}
