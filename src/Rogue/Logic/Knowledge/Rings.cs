/*
 * Defines the 30 ring kinds as single-bit flags and keeps a static table of their names,
 * descriptions, base costs and probabilities, indexed by bit position. Call initStaticData before
 * any lookup, because the getters and ENTRIES read the table it builds. The static getters turn a
 * ring flag into a table row through BitDefines.getBit. The familiar and shadows handlers react to
 * equipping, unequipping and being attacked. A Rings instance is a BitStorage whose entry count
 * comes from that table.
 */
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
namespace Rogue.Logic.Knowledge {
	public class Rings : BitStorage {
		/// <summary>
		/// Each constant's bit position is also its row in DATA, so the order here and the order of
		/// the table in initStaticData must match: ACCURACY is bit 0 and the first row, UNDERDOG is
		/// bit 29 and the last row.
		/// </summary>
		public const long ACCURACY = 1 << 0;
		public const long ADORNMENT = 1 << 1;
		public const long BRUTALITY = 1 << 2;
		public const long CLARITY = 1 << 3;
		public const long CONTROL = 1 << 4;
		public const long DEFLECTION = 1 << 5;
		public const long ELEMENTS = 1 << 6;
		public const long EVASION = 1 << 7;
		public const long FAMILIAR = 1 << 8;
		public const long FORTITUDE = 1 << 9;
		public const long FREEDOM = 1 << 10;
		public const long GREASE = 1 << 11;
		public const long HASTE = 1 << 12;
		public const long HUNGER = 1 << 13;
		public const long IMMUNITY = 1 << 14;
		public const long OUTCASTS = 1 << 15;
		public const long REGENERATION = 1 << 16;
		public const long RESILIENCE = 1 << 17;
		public const long SCHOLARS = 1 << 18;
		public const long SEARCHING = 1 << 19;
		public const long SUSTENANCE = 1 << 20;
		public const long THIRST = 1 << 21;
		public const long ANXIETY = 1 << 22;
		public const long BLOODLUST = 1 << 23;
		public const long CONVERSION = 1 << 24;
		public const long CRACKING = 1 << 25;
		public const long NOOBERY = 1 << 26;
		public const long SHADOWS = 1 << 27;
		public const long SHIELDING = 1 << 28;
		public const long UNDERDOG = 1 << 29;
		/// <summary>
		/// Covers bits 0 through 29, exactly the 30 ring flags above.
		/// </summary>
		public const long RING_MASK = 0x3FFFFFFF;

		/// <summary>
		/// Groups the ring kinds whose table rows have a base cost of 0.
		/// </summary>
		public const long CURSE_MASK = HUNGER | THIRST | ANXIETY;

		/// <summary>
		/// Stays 0 until initStaticData runs; after that it is 30, the length of DATA.
		/// </summary>
		public static int ENTRIES;

		private static ItemData[] DATA;

		public static void initStaticData () {
			// Each row passes the English name, the string categories for names and descriptions,
			// the base cost and the probability that the getters below return.
			DATA = new ItemData[] {
				new ItemData ("Ring of Accuracy", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Adornment", StrCat.RingNames, StrCat.RingDescs, 50, 5),
				new ItemData ("Ring of Brutality", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Clarity", StrCat.RingNames, StrCat.RingDescs, 100, 3),
				new ItemData ("Ring of Control", StrCat.RingNames, StrCat.RingDescs, 100, 3),
				new ItemData ("Ring of Deflection", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Elements", StrCat.RingNames, StrCat.RingDescs, 125, 3),
				new ItemData ("Ring of Evasion", StrCat.RingNames, StrCat.RingDescs, 175, 2),
				new ItemData ("Ring of Familiar", StrCat.RingNames, StrCat.RingDescs, 100, 1),
				new ItemData ("Ring of Fortitude", StrCat.RingNames, StrCat.RingDescs, 125, 3),
				new ItemData ("Ring of Freedom", StrCat.RingNames, StrCat.RingDescs, 100, 3),
				new ItemData ("Ring of Grease", StrCat.RingNames, StrCat.RingDescs, 0, 2),
				new ItemData ("Ring of Haste", StrCat.RingNames, StrCat.RingDescs, 175, 2),
				new ItemData ("Ring of Hunger", StrCat.RingNames, StrCat.RingDescs, 0, 3),
				new ItemData ("Ring of Immunity", StrCat.RingNames, StrCat.RingDescs, 125, 3),
				new ItemData ("Ring of Outcasts", StrCat.RingNames, StrCat.RingDescs, 50, 5),
				new ItemData ("Ring of Regeneration", StrCat.RingNames, StrCat.RingDescs, 250, 1),
				new ItemData ("Ring of Resilience", StrCat.RingNames, StrCat.RingDescs, 100, 3),
				new ItemData ("Ring of Scholars", StrCat.RingNames, StrCat.RingDescs, 175, 2),
				new ItemData ("Ring of Searching", StrCat.RingNames, StrCat.RingDescs, 100, 1),
				new ItemData ("Ring of Sustenance", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Thirst", StrCat.RingNames, StrCat.RingDescs, 0, 3),
				new ItemData ("Ring of Anxiety", StrCat.RingNames, StrCat.RingDescs, 0, 3),
				new ItemData ("Ring of Bloodlust", StrCat.RingNames, StrCat.RingDescs, 175, 2),
				new ItemData ("Ring of Conversion", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Cracking", StrCat.RingNames, StrCat.RingDescs, 150, 2),
				new ItemData ("Ring of Noobery", StrCat.RingNames, StrCat.RingDescs, 100, 3),
				new ItemData ("Ring of Shadows", StrCat.RingNames, StrCat.RingDescs, 125, 3),
				new ItemData ("Ring of Shielding", StrCat.RingNames, StrCat.RingDescs, 175, 2),
				new ItemData ("Ring of Underdog", StrCat.RingNames, StrCat.RingDescs, 150, 2)
			};

			// Derived from the table rather than from RING_MASK, so adding a ring means adding
			// both a flag and a row.
			ENTRIES = DATA.Length;
		}

		/// <summary>
		/// Any result of getBit outside 0..DATA.Length-1 yields null, not an exception; the other
		/// text getters follow the same rule.
		/// </summary>
		public static string getName (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].name;
			}

			return null;
		}

		public static string getLocalizedName (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].localized;
			}

			return null;
		}

		public static string getUpperCaseName (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].uppercase;
			}

			return null;
		}

		public static string getLowerCaseName (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].lowercase;
			}

			return null;
		}

		public static string getDesc (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].desc;
			}

			return null;
		}

		/// <summary>
		/// Out-of-range flags give 0, the same value the curse rings and Grease have in the table.
		/// </summary>
		public static int getBaseCost (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].baseCost;
			}

			return 0;
		}

		public static int getProbability (long ring) {
			int bit = BitDefines.getBit (ring);

			if (bit >= 0 && bit < DATA.Length) {
				return DATA [bit].probability;
			}

			return 0;
		}

		/// <summary>
		/// Called with the item leaving a slot and the item entering it. The old ring is handled
		/// first, so swapping one familiar ring for another dismisses the old familiar before the
		/// new one is summoned. The ring's owner field holds the familiar's ID, not the wearer's.
		/// </summary>
		public static void checkRingOfFamiliar (Creature creature, Item oldItem, Item newItem) {
			if (oldItem != null && oldItem as Ring != null) {
				Ring oldRing = (Ring) oldItem;

				if ((oldRing.getEffect () & FAMILIAR) > 0 && oldRing.getOwner () != null) {
					// Looks up the familiar by the ID stored on the ring; if that creature is
					// already gone, nothing is removed and the owner field is left as it is.
					Creature oldFamiliar = Singletons.area.getCreature (oldRing.getOwner ());

					if (oldFamiliar != null) {
						// Friend and enemy links are cleared before the familiar leaves the area,
						// so other creatures keep no references to it.
						oldFamiliar.removeAllFriends (Singletons.area);
						oldFamiliar.removeAllEnemies (Singletons.area);
						Singletons.area.removeCreature (oldFamiliar);

						if (creature == Singletons.player) {
							ParticleEffects.showPrefab (oldFamiliar.getX (), oldFamiliar.getY (), 0, PrefabColor.Magic,
							                            PrefabEffect.Blast, Variation.Default, false);
							Singletons.combatLog.println (Localization.getString (StrCat.SpellLogs,
							                                                      "%s vanishes into thin air.",
							                                                      oldFamiliar.getLocalizedName ()), false);
						}

						// Clearing the owner lets a later equip of this ring summon a fresh
						// familiar.
						oldRing.setOwner (null);

						// A blessed ring may break when its familiar is dismissed. The weaker the
						// familiar, the higher the roll that still destroys the ring: below a
						// quarter of max health any roll under 4 does, below half any roll under
						// 3, and below three quarters any roll under 2. With max health 20 the
						// thresholds are 5, 10 and 15, so a familiar at 4 health loses the ring on
						// rolls 1 to 3. Quarters use integer division.
						if (oldRing.isBlessed ()) {
							int oldHealth = oldFamiliar.getHealth ();
							int oldMaxHealth = oldFamiliar.getMaxHealth ();
							int roll = Dice.roll ("D6");

							if ((oldHealth < oldMaxHealth / 4 && roll < 4) ||
							    (oldHealth < 2 * oldMaxHealth / 4 && roll < 3) ||
							    (oldHealth < 3 * oldMaxHealth / 4 && roll < 2)) {
								creature.removeItem (oldItem);
								ParticleEffects.showSpellEffect (Spells.DISPEL_MAGIC,
								                                 creature.getX (), creature.getY (), false);

								if (creature == Singletons.player) {
									Singletons.combatLog.println (Localization.getString (StrCat.ItemLogs,
									                                                      "%s is destroyed by magical imbalance.",
									                                                      oldItem.getTheName (true)), false);
								}
							}
						}
					}
				}
			}

			if (newItem != null && newItem as Ring != null) {
				Ring newRing = (Ring) newItem;

				if ((newRing.getEffect () & FAMILIAR) > 0) {
					// Tries a free adjacent square first and falls back to any random location. If
					// neither is found, no familiar appears and the ring keeps no owner.
					Dungeons.Location location = Singletons.area.getRandomAdjacentLocation (creature.getX (), creature.getY (), false);
					
					if (location == null) {
						location = Singletons.area.getRandomLocation (false, false);
					}
					
					if (location != null) {
						Creature familiar = null;

						if (newRing.isBlessed ()) {
							// The cast to Familiar below requires both of these creature types to
							// implement it.
							familiar = new Monster ("Drake");
						} else {
							familiar = new Beast ("Whelp");
						}

						// The ring and the familiar store each other's and the wearer's IDs, which
						// is how the removal branch above finds the familiar again.
						newRing.setOwner (familiar.getID ());
						((Familiar) familiar).setOwner (creature.getID ());
						// The familiar inherits the wearer's friends and enemies and becomes a
						// friend itself, so it fights on the wearer's side from the start.
						creature.copyFriendsToFriend (familiar);
						creature.copyEnemiesToFriend (familiar);
						creature.addFriend (familiar);
						Singletons.area.addCreature (familiar, location.x, location.y);

						if (creature == Singletons.player) {
							// Only the player's familiar is made non-hostile here.
							familiar.setHostile (false);
							ParticleEffects.showPrefab (location.x, location.y, 0, PrefabColor.Magic,
							                            PrefabEffect.Swirl, Variation.Default, false);
							Singletons.combatLog.println (Localization.getString (StrCat.SpellLogs,
							                                                      "%s appears out of thin air.",
							                                                      familiar.getPrefixedName (true)), false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a creature with Shadows when it is attacked. A matching third-leg effect, or a
		/// Shadows ring in either slot, cloaks the creature. The third-leg effect or a blessed ring
		/// also turns the attack into a chance to escape. Both ring slots are cast to Ring, so they
		/// must only ever hold rings.
		/// </summary>
		public static void handleRingOfShadows (Creature creature, Creature attacker) {
			if (creature != null) {
				bool revealedByShadows = false;
				bool sneakAttacked = false;

				if (creature.hasThirdLegEffect (SHADOWS)) {
					revealedByShadows = true;
					sneakAttacked = true;
				}

				Item ring1 = creature.getEquippedItem (Equipment.RING_1);

				if (ring1 != null && (((Ring) ring1).getEffect () & SHADOWS) > 0) {
					if (ring1.isBlessed ()) {
						sneakAttacked = true;
					}

					revealedByShadows = true;
				}

				Item ring2 = creature.getEquippedItem (Equipment.RING_2);

				if (ring2 != null && (((Ring) ring2).getEffect () & SHADOWS) > 0) {
					if (ring2.isBlessed ()) {
						sneakAttacked = true;
					}

					revealedByShadows = true;
				}

				if (revealedByShadows) {
					// The cloak and its particle effect are applied only when the creature is not
					// already hidden.
					if (!creature.isHidden ()) {
						creature.setChameleon (true);
						ParticleEffects.showPrefab (creature.getX (), creature.getY (), 0, PrefabColor.Magic,
						                            PrefabEffect.Effect1, Variation.Default, false);
					}

					// Escaping drops the attacker from the creature's enemies and blinds it for a
					// D3 roll of turns; without an attacker, only the cloak applies.
					if (sneakAttacked && attacker != null) {
						creature.removeEnemy (attacker);
						attacker.getEffects ().addStatusEffect (Effects.BLINDED,
						                                       Dice.roll ("D3"), 0, null, false);
					}
				}
			}
		}

		public Rings () {
		}

		/// <summary>
		/// Starts with the given bits marked as known.
		/// </summary>
		public Rings (long known) : base(known) {
		}

		public Rings (Rings rings) : base(rings) {
		}

		/// <summary>
		/// Uses ENTRIES, so it reports 0 if initStaticData has not run yet.
		/// </summary>
		public override int getEntries () {
			return ENTRIES;
		}
	}
}
