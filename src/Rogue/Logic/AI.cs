/*
 * Runs a creature's turn in three stages. observe looks at the creature, its stored Target, its
 * enemy and friend lists and the area, and returns one or more weighted Decision entries. decide
 * picks one entry by a percentage roll, and act turns it into a call on Actions or on a private
 * helper. The can*, is* and has* predicates near the top are the tests observe uses to choose a
 * branch, and some act helpers check them again before acting. The Target and the enemy and friend
 * lists persist between turns, and observe both reads and rewrites them, so one turn's choice
 * steers the next.
 */
using System;
using System.Collections.Generic;

using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static class AI
	{
		/// <summary>
		/// Returns false for a null or blinded viewer or a null target. A creature always sees
		/// itself; that check comes before the invisibility and line-of-sight tests.
		/// </summary>
		public static bool canSee (Creature src, Creature dst, bool ignoreBeast = false)
		{
			if (src != null && !src.isBlinded () && dst != null)
			{
				if (src == dst)
				{
					return true;
				}

				if (!dst.isInvisible () || canSeeInvisible (src))
				{
					// When the viewer is the player, the target's tile must already be known in
					// the area. Other creatures skip this test.
					if (src != Singletons.player || Singletons.area.isKnown (dst.getX (), dst.getY ()))
					{
						int dx = System.Math.Abs (dst.getX () - src.getX ());
						int dy = System.Math.Abs (dst.getY () - src.getY ());

						// Beasts within 6 tiles on both axes see the target without the shadow and
						// line-of-sight test, unless ignoreBeast is set. For example, a beast at
						// dx 4, dy 5 returns true here, while dx 7 sends it through the canBeSeen
						// test like any other creature.
						if (ignoreBeast || !src.isBeast () || dx > 6 || dy > 6)
						{
							// A shadow tile value of 47 at the target's tile blocks sight before
							// the line test between the two positions runs.
							if (Singletons.area.getShadowTile (dst.getX (), dst.getY ()) != 47 && Singletons.area.canBeSeen (src.getX (), src.getY (), dst.getX (), dst.getY ()))
							{
								return true;
							}
						}
						else
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Applies the same known-tile, beast-range, shadow and line-of-sight rules as the creature
		/// overload, but to a bare tile, so it has no self or invisibility checks.
		/// </summary>
		public static bool canSee (Creature src, int x, int y, bool ignoreBeast = false)
		{
			if (src != null && !src.isBlinded ())
			{
				if (src != Singletons.player || Singletons.area.isKnown (x, y))
				{
					int dx = System.Math.Abs (x - src.getX ());
					int dy = System.Math.Abs (y - src.getY ());

					if (ignoreBeast || !src.isBeast () || dx > 6 || dy > 6)
					{
						if (Singletons.area.getShadowTile (x, y) != 47 && Singletons.area.canBeSeen (src.getX (), src.getY (), x, y))
						{
							return true;
						}
					}
					else
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canSeeInvisible (Creature creature)
		{
			// Grants sight of invisible creatures by kind or by state. Quest bosses only count
			// when they are not Human.
			return creature != null && (creature is King || creature.isFriend (Singletons.king) || creature.isEthereal () || creature.isImmobile () || creature.isStrider () || (creature.isQuestBoss () && !(creature is Human)));
		}

		public static List <Location> getShortestPath (Creature creature, int x1, int y1, int x2, int y2, bool ignoreDoors = false, bool ignoreTraps = false, bool ignoreFriends = false)
		{
			// Levitated or strider creatures ask for a path that ignores hazards. The creature's
			// aggro radius is passed as the search limit.
			bool ignoreHazard = creature != null && (creature.isLevitated () || creature.isStrider ());

			// Callers take entry 1 of the returned list as the next step, so entry 0 stands for
			// the starting tile and the last entry for the goal.
			return Singletons.area.getShortestPath (x1, y1, x2, y2, creature.getAggroRadius (), ignoreDoors, ignoreTraps, ignoreFriends, ignoreHazard);
		}

		public static bool hasMeleeWeaponEquipped (Creature creature)
		{
			if (creature != null)
			{
				Item mainHandItem = creature.getMainHandItem ();

				// Only a melee weapon in the main hand counts; an empty hand or a ranged weapon
				// gives false.
				if (mainHandItem is Weapon && ((Weapon) mainHandItem).isMelee ())
				{
					return true;
				}
			}

			return false;
		}

		public static bool hasRangedWeaponEquipped (Creature creature)
		{
			if (creature != null)
			{
				Item mainHandItem = creature.getMainHandItem ();
				Item offhandItem = creature.getOffhandItem ();

				// Being ready to shoot means ammunition that matches the weapon sits in the
				// off-hand and the weapon is not slowed. canRearmWeapon tests the same pair with
				// isSlowed true, so the two split the loaded state between them.
				if (mainHandItem is Weapon && offhandItem is Arrow)
				{
					Weapon weapon = (Weapon) mainHandItem;

					if (weapon.arrowsMatch ((Arrow) offhandItem))
					{
						if (!weapon.isSlowed ())
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool isDamageSpellKnown (Creature src, Creature dst)
		{
			// Uses the same per-spell conditions as getRandomDamageSpell but stops at the first
			// match. It also requires energy above zero, which getRandomDamageSpell does not
			// check. Its FUNGAL_BURST test only needs a shroom tile near the target, while
			// getRandomDamageSpell also needs src to see that tile. A change to one method's
			// conditions usually belongs in the other as well.
			if (src != null && dst != null && src.getEnergy () > 0)
			{
				for (int index = 0; index < Spells.ENTRIES; ++index)
				{
					// BITSL maps each index to a spell value. RELEASE_SOUL and SHROOM_GRENADE
					// qualify by a carried reagent item rather than by being hostile against dst.
					long spell = BitDefines.BITSL [index];

					if (src.isSpellKnown (spell))
					{
						if (spell == Spells.RELEASE_SOUL)
						{
							if (src.getItemArray ().contains ("Soul Gem"))
							{
								return true;
							}
						}
						else if (spell == Spells.SHROOM_GRENADE)
						{
							if (src.getItemArray ().contains ("Blood Cap"))
							{
								return true;
							}
						}
						else if (Spells.isHostileAgainst (spell, dst))
						{
							return true;
						}
					}
				}

				// The distance rules below use both axis gaps. Within 2 on both axes allows
				// PLANE_SHIFT and ARMY_OF_THE_DEAD, and 4 or more on either axis allows the mirror
				// and summon group. A target at dx 3, dy 3 falls into neither group.
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				if (dx <= 2 && dy <= 2)
				{
					if (src.isSpellKnown (Spells.PLANE_SHIFT))
					{
						return true;
					}

					if (src.isSpellKnown (Spells.ARMY_OF_THE_DEAD))
					{
						if (src.getItemArray ().contains ("Soul Gem"))
						{
							return true;
						}
					}
				}

				if (dx >= 4 || dy >= 4)
				{
					if (src.isSpellKnown (Spells.MIRROR_IMAGE))
					{
						return true;
					}

					// Summons need modified charisma of 9 or more. Beasts are capped below 3 beast
					// friends, and ABYSSAL_CLAW and LURKER only count while src has no monster
					// friend.
					if (src.getModifiedCharisma () >= 9)
					{
						if (src.isSpellKnown (Spells.SUMMON_DAEMON))
						{
							return true;
						}

						if (src.isSpellKnown (Spells.SUMMON_BEASTS) && src.getBeastFriendCount () < 3 || (src.isSpellKnown (Spells.ABYSSAL_CLAW) && src.getMonsterFriendCount () < 1) || (src.isSpellKnown (Spells.LURKER) && src.getMonsterFriendCount () < 1))
						{
							return true;
						}

						if (src.isSpellKnown (Spells.FUNGAL_BURST))
						{
							// FUNGAL_BURST qualifies when any tile within radius 1 of the target
							// holds a Shroom.
							List <Location> locations = Singletons.area.getLocationsWithinRadius (dst.getX (), dst.getY (), 1, false, false);

							if (locations != null)
							{
								for (int index = 0; index < locations.Count; ++index)
								{
									Location location = locations [index];

									if (Singletons.area.getTile (location.x, location.y) is Shroom)
									{
										return true;
									}
								}
							}
						}
					}
				}

				// This scan walks src's whole enemy list, not just dst. SOUL_REND needs any enemy
				// adjacent to src, and SEVER needs any summoned enemy.
				for (int index = 0; index < src.getEnemyCount (); ++index)
				{
					Creature enemy = Singletons.area.getCreature (src.getEnemy (index));

					if (enemy != null)
					{
						dx = System.Math.Abs (enemy.getX () - src.getX ());
						dy = System.Math.Abs (enemy.getY () - src.getY ());

						if (dx <= 1 && dy <= 1 && src.isSpellKnown (Spells.SOUL_REND))
						{
							return true;
						}

						if (enemy.isSummoned () && src.isSpellKnown (Spells.SEVER))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static long getRandomDamageSpell (Creature src, Creature dst, long ignoreSpell)
		{
			// Builds a list of every qualifying spell and returns one entry at random, or 0 when
			// src or dst is null or nothing qualifies; castAt rests on 0. A spell can enter the
			// list more than once. SOUL_REND is added once per adjacent enemy, so two adjacent
			// enemies give it two entries and twice the odds.
			if (src != null && dst != null)
			{
				List <long> spells = new List <long> ();

				for (int index = 0; index < Spells.ENTRIES; ++index)
				{
					long spell = BitDefines.BITSL [index];

					// ignoreSpell is tested with a bitwise AND, so it can hold several excluded
					// spells OR'd together, which is how castAt builds it on retries.
					if ((spell & ignoreSpell) == 0 && src.isSpellKnown (spell))
					{
						if (spell == Spells.RELEASE_SOUL)
						{
							if (src.getItemArray ().contains ("Soul Gem"))
							{
								spells.Add (Spells.RELEASE_SOUL);
							}
						}
						else if (spell == Spells.SHROOM_GRENADE)
						{
							if (src.getItemArray ().contains ("Blood Cap"))
							{
								spells.Add (Spells.SHROOM_GRENADE);
							}
						}
						else if (Spells.isHostileAgainst (spell, dst))
						{
							spells.Add (spell);
						}
					}
				}

				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				if (dx <= 2 && dy <= 2)
				{
					if ((ignoreSpell & Spells.PLANE_SHIFT) == 0 && src.isSpellKnown (Spells.PLANE_SHIFT))
					{
						spells.Add (Spells.PLANE_SHIFT);
					}

					if ((ignoreSpell & Spells.ARMY_OF_THE_DEAD) == 0 && src.isSpellKnown (Spells.ARMY_OF_THE_DEAD))
					{
						if (src.getItemArray ().contains ("Soul Gem"))
						{
							spells.Add (Spells.ARMY_OF_THE_DEAD);
						}
					}
				}

				if (dx >= 4 || dy >= 4)
				{
					if ((ignoreSpell & Spells.MIRROR_IMAGE) == 0 && src.isSpellKnown (Spells.MIRROR_IMAGE))
					{
						spells.Add (Spells.MIRROR_IMAGE);
					}

					if (src.getModifiedCharisma () >= 9)
					{
						if ((ignoreSpell & Spells.SUMMON_DAEMON) == 0 && src.isSpellKnown (Spells.SUMMON_DAEMON))
						{
							spells.Add (Spells.SUMMON_DAEMON);
						}

						if ((ignoreSpell & Spells.SUMMON_BEASTS) == 0 && src.isSpellKnown (Spells.SUMMON_BEASTS) && src.getBeastFriendCount () < 3)
						{
							spells.Add (Spells.SUMMON_BEASTS);
						}

						if ((ignoreSpell & Spells.ABYSSAL_CLAW) == 0 && src.isSpellKnown (Spells.ABYSSAL_CLAW) && src.getMonsterFriendCount () < 1)
						{
							spells.Add (Spells.ABYSSAL_CLAW);
						}

						if ((ignoreSpell & Spells.LURKER) == 0 && src.isSpellKnown (Spells.LURKER) && src.getMonsterFriendCount () < 1)
						{
							spells.Add (Spells.LURKER);
						}

						if ((ignoreSpell & Spells.FUNGAL_BURST) == 0 && src.isSpellKnown (Spells.FUNGAL_BURST))
						{
							List <Location> locations = Singletons.area.getLocationsWithinRadius (dst.getX (), dst.getY (), 1, false, false);

							if (locations != null)
							{
								for (int index = 0; index < locations.Count; ++index)
								{
									Location location = locations [index];

									if (Singletons.area.getTile (location.x, location.y) is Shroom)
									{
										// FUNGAL_BURST is added at most once, after the first
										// shroom tile that src can see, because the loop breaks
										// there.
										if (canSee (src, location.x, location.y))
										{
											spells.Add (Spells.FUNGAL_BURST);
											break;
										}
									}
								}
							}
						}
					}
				}

				for (int index = 0; index < src.getEnemyCount (); ++index)
				{
					Creature enemy = Singletons.area.getCreature (src.getEnemy (index));

					if (enemy != null)
					{
						dx = System.Math.Abs (enemy.getX () - src.getX ());
						dy = System.Math.Abs (enemy.getY () - src.getY ());

						if (dx <= 1 && dy <= 1 && (ignoreSpell & Spells.SOUL_REND) == 0 && src.isSpellKnown (Spells.SOUL_REND))
						{
							spells.Add (Spells.SOUL_REND);
						}

						if (enemy.isSummoned () && (ignoreSpell & Spells.SEVER) == 0 && src.isSpellKnown (Spells.SEVER))
						{
							spells.Add (Spells.SEVER);
						}
					}
				}

				if (spells.Count > 0)
				{
					// The pick is by list index, so duplicated entries carry more weight than
					// single ones.
					return spells [RNG.random (spells.Count)];
				}
			}

			return 0;
		}

		public static bool isHealSpellKnown (Creature src, Creature dst)
		{
			// Only counts for src itself or a friend, never when src is an illusion, and only with
			// energy above zero. RENEWING_TOUCH is skipped when dst already has that effect, a
			// condition getRandomHealSpell does not repeat.
			if (src != null && dst != null && src.getEnergy () > 0)
			{
				if (src == dst || src.isFriend (dst))
				{
					if (!src.isIllusion ())
					{
						if (src.isSpellKnown (Spells.CURE_DISEASE) && dst.isDiseased () || (src.isSpellKnown (Spells.CURE_POISON) && dst.isPoisoned ()) || (src.isSpellKnown (Spells.DISPEL_MAGIC) && dst.isPolymorphed ()) || (src.isSpellKnown (Spells.HEALING_TOUCH) && dst.getHealth () < dst.getMaxHealth ()) || (src.isSpellKnown (Spells.LAY_ON_HANDS) && dst.getHealth () < dst.getMaxHealth ()) || (src.isSpellKnown (Spells.RENEWING_TOUCH) && dst.getHealth () < dst.getMaxHealth () && !dst.isAffectedBy (Effects.RENEWING_TOUCH)) || (src.isSpellKnown (Spells.REMOVE_CURSE) && dst.isCursed ()) || (src.isSpellKnown (Spells.BIND_WOUNDS) && dst.isBleeding ()))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static long getRandomHealSpell (Creature src, Creature dst)
		{
			// Collects every heal or cure that matches dst's state and picks one at random;
			// returns 0 if none fit. It does not check friendship, illusion or energy, so healAt
			// relies on observe having checked them through isHealSpellKnown.
			if (src != null && dst != null)
			{
				List <long> spells = new List <long> ();

				if (src.isSpellKnown (Spells.CURE_DISEASE) && dst.isDiseased ())
				{
					spells.Add (Spells.CURE_DISEASE);
				}

				if (src.isSpellKnown (Spells.CURE_POISON) && dst.isPoisoned ())
				{
					spells.Add (Spells.CURE_POISON);
				}

				if (src.isSpellKnown (Spells.DISPEL_MAGIC) && dst.isPolymorphed ())
				{
					spells.Add (Spells.DISPEL_MAGIC);
				}

				if (src.isSpellKnown (Spells.HEALING_TOUCH) && dst.getHealth () < dst.getMaxHealth ())
				{
					spells.Add (Spells.HEALING_TOUCH);
				}

				if (src.isSpellKnown (Spells.LAY_ON_HANDS) && dst.getHealth () < dst.getMaxHealth ())
				{
					spells.Add (Spells.LAY_ON_HANDS);
				}

				if (src.isSpellKnown (Spells.RENEWING_TOUCH) && dst.getHealth () < dst.getMaxHealth ())
				{
					spells.Add (Spells.RENEWING_TOUCH);
				}

				if (src.isSpellKnown (Spells.REMOVE_CURSE) && dst.isCursed ())
				{
					spells.Add (Spells.REMOVE_CURSE);
				}

				if (src.isSpellKnown (Spells.BIND_WOUNDS) && dst.isBleeding ())
				{
					spells.Add (Spells.BIND_WOUNDS);
				}

				if (spells.Count > 0)
				{
					return spells [RNG.random (spells.Count)];
				}
			}

			return 0;
		}

		public static bool isBuffSpellKnown (Creature src, Creature dst)
		{
			// DIVINE_REACH, AMPLIFY_MAGIC, ENLARGE_ORB, MAGE_ARMOUR and DEMONIC_VISAGE only count
			// when dst is src itself, and ENLARGE_ORB also needs a caster. Unlike the heal check,
			// there is no energy test.
			if (src != null && dst != null)
			{
				if (src == dst || src.isFriend (dst))
				{
					if (!src.isIllusion ())
					{
						if (src.isSpellKnown (Spells.DIVINE_GRACE) && !dst.isAffectedBy (Effects.DIVINE_GRACE) || (src.isSpellKnown (Spells.DIVINE_MIGHT) && !dst.isAffectedBy (Effects.DIVINE_MIGHT)) || (src.isSpellKnown (Spells.DIVINE_REACH) && !dst.isAffectedBy (Effects.DIVINE_REACH) && src == dst) || (src.isSpellKnown (Spells.AMPLIFY_MAGIC) && !dst.isAffectedBy (Effects.AMPLIFY_MAGIC) && src == dst) || (src.isSpellKnown (Spells.ENLARGE_ORB) && !dst.isAffectedBy (Effects.ENLARGE_ORB) && src == dst && src.isCaster ()) || (src.isSpellKnown (Spells.ILLUMINATION) && !dst.isAffectedBy (Effects.ILLUMINATION)) || (src.isSpellKnown (Spells.MAGE_ARMOUR) && !dst.isAffectedBy (Effects.MAGE_ARMOUR) && src == dst) || (src.isSpellKnown (Spells.DEMONIC_VISAGE) && !dst.isAffectedBy (Effects.DEMONIC_VISAGE) && src == dst))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static long getRandomBuffSpell (Creature src, Creature dst)
		{
			// Uses the same per-buff conditions as isBuffSpellKnown but without the friend and
			// illusion gate, and returns a random match or 0.
			if (src != null && dst != null)
			{
				List <long> spells = new List <long> ();

				if (src.isSpellKnown (Spells.DIVINE_GRACE) && !dst.isAffectedBy (Effects.DIVINE_GRACE))
				{
					spells.Add (Spells.DIVINE_GRACE);
				}

				if (src.isSpellKnown (Spells.DIVINE_MIGHT) && !dst.isAffectedBy (Effects.DIVINE_MIGHT))
				{
					spells.Add (Spells.DIVINE_MIGHT);
				}

				if (src.isSpellKnown (Spells.DIVINE_REACH) && !dst.isAffectedBy (Effects.DIVINE_REACH) && src == dst)
				{
					spells.Add (Spells.DIVINE_REACH);
				}

				if (src.isSpellKnown (Spells.AMPLIFY_MAGIC) && !dst.isAffectedBy (Effects.AMPLIFY_MAGIC) && src == dst)
				{
					spells.Add (Spells.AMPLIFY_MAGIC);
				}

				if (src.isSpellKnown (Spells.ENLARGE_ORB) && !dst.isAffectedBy (Effects.ENLARGE_ORB) && src == dst && src.isCaster ())
				{
					spells.Add (Spells.ENLARGE_ORB);
				}

				if (src.isSpellKnown (Spells.ILLUMINATION) && !dst.isAffectedBy (Effects.ILLUMINATION))
				{
					spells.Add (Spells.ILLUMINATION);
				}

				if (src.isSpellKnown (Spells.MAGE_ARMOUR) && !dst.isAffectedBy (Effects.MAGE_ARMOUR) && src == dst)
				{
					spells.Add (Spells.MAGE_ARMOUR);
				}

				if (src.isSpellKnown (Spells.DEMONIC_VISAGE) && !dst.isAffectedBy (Effects.DEMONIC_VISAGE) && src == dst)
				{
					spells.Add (Spells.DEMONIC_VISAGE);
				}

				if (spells.Count > 0)
				{
					return spells [RNG.random (spells.Count)];
				}
			}

			return 0;
		}

		public static bool canFlee (Creature src, Creature dst)
		{
			if (src != null && dst != null)
			{
				// A slow creature cannot flee a fast one. The direction vector points from dst to
				// src. For example, src at (10,10) and dst at (12,10) give x2 -2, y2 0, so a
				// run-away tile to the west is searched.
				if (src.isFast () || !dst.isFast ())
				{
					int x1 = src.getX ();
					int y1 = src.getY ();
					int x2 = x1 - dst.getX ();
					int y2 = y1 - dst.getY ();

					if (Singletons.area.getRunAwayLocation (x1, y1, x2, y2, false) != null)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canRest (Creature src)
		{
			if (src != null)
			{
				// With full energy and full health there is nothing to recover. A DYING hunger or
				// thirst level also blocks resting.
				if (src.getEnergy () == src.getMaxEnergy () && src.getHealth () == src.getMaxHealth ())
				{
					return false;
				}

				int hungerLevel = src.getHungerLevel ();
				int thirstLevel = src.getThirstLevel ();

				if (hungerLevel != Hunger.DYING && thirstLevel != Thirst.DYING)
				{
					if (src.getEnergy () < src.getMaxEnergy ())
					{
						return true;
					}

					// Missing energy alone is enough to rest. Missing health needs one of three
					// hunger and thirst pairs. For example, SATIATED with NOT_THIRSTY allows
					// resting, but NOT_HUNGRY with NOT_THIRSTY does not.
					if ((hungerLevel == Hunger.SATIATED && thirstLevel == Thirst.SATIATED) || (hungerLevel == Hunger.SATIATED && thirstLevel == Thirst.NOT_THIRSTY) || (hungerLevel == Hunger.NOT_HUNGRY && thirstLevel == Thirst.SATIATED))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canCastAt (Creature src, Creature dst)
		{
			// canSee returns false for a null src or dst, so the calls after it are only reached
			// with both set.
			if (canSee (src, dst) && src.isCaster () && src.getEnergy () > 0 && !src.isShapeshifted ())
			{
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				if (dx <= 8 && dy <= 8)
				{
					// Range is 8 on both axes. Beyond adjacency the caster needs the FOCUSED_CAST
					// talent or the DIVINE_REACH effect. For example, dx 3, dy 0 without either
					// gives false. Silence or polymorph blocks casting unless SILENT_CAST is
					// known.
					if ((dx <= 1 && dy <= 1) || (src.isTalentKnown (Talents.FOCUSED_CAST) || src.isAffectedBy (Effects.DIVINE_REACH)))
					{
						if (src.isTalentKnown (Talents.SILENT_CAST) || (!src.isSilenced () && !src.isPolymorphed ()))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool canShootAt (Creature src, Creature dst)
		{
			if (canSee (src, dst) && hasRangedWeaponEquipped (src) && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				// Shooting has no minimum range; any visible target within 8 on both axes
				// qualifies.
				if (dx <= 8 && dy <= 8)
				{
					return true;
				}
			}

			return false;
		}

		public static bool canThrowAt (Creature src, Creature dst)
		{
			if (canSee (src, dst) && src.getItemArray ().containsThrownWeapons () && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				// Throwing needs a gap: the target must not be adjacent and must be within 5 on
				// both axes. For example, dx 2, dy 0 passes, dx 1, dy 1 fails and dx 6 fails.
				if (!(dx <= 1 && dy <= 1) && dx <= 5 && dy <= 5)
				{
					return true;
				}
			}

			return false;
		}

		public static bool canZapWandAt (Creature src, Creature dst)
		{
			if (canSee (src, dst) && src.isTalentKnown (Talents.LITERACY_COMMON) && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				// Only the first wand in the inventory is considered. It must have charges and an
				// effect hostile against dst, at 2 to 8 tiles.
				Item item = src.getItemArray ().getFirstItemByType (ItemType.Wand);

				if (item is Wand && ((Wand) item).getCharges () > 0 && Wands.isHostileAgainst (((Wand) item).getEffect (), dst))
				{
					int dx = System.Math.Abs (dst.getX () - src.getX ());
					int dy = System.Math.Abs (dst.getY () - src.getY ());

					if (!(dx <= 1 && dy <= 1) && dx <= 8 && dy <= 8)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canCastScrollAt (Creature src, Creature dst)
		{
			if (canSee (src, dst) && src.isTalentKnown (Talents.LITERACY_COMMON) && !src.isShapeshifted ())
			{
				if (src.isTalentKnown (Talents.SILENT_CAST) || (!src.isSilenced () && !src.isPolymorphed ()))
				{
					int dx = System.Math.Abs (dst.getX () - src.getX ());
					int dy = System.Math.Abs (dst.getY () - src.getY ());

					if (!(dx <= 1 && dy <= 1) && dx <= 8 && dy <= 8)
					{
						// Only the first scroll in the inventory is weighed, and the target must
						// be 2 to 8 tiles away.
						Scroll scroll = src.getItemArray ().getFirstItemByType (ItemType.Scroll) as Scroll;

						if (scroll != null)
						{
							long effect = scroll.getEffect ();

							// These three effects are accepted for any visible target in range,
							// with no further test.
							if (effect == Scrolls.TELEPORT || effect == Scrolls.SUMMONING || effect == Scrolls.DISORDER)
							{
								return true;
							}
							else
							{
								// A dead target only qualifies for ANIMATION, and only on a Human
								// corpse.
								if (dst.isDead ())
								{
									if (effect == Scrolls.ANIMATION && dst is Human)
									{
										return true;
									}
								}
								else if (dst.isEnemy (src))
								{
									// Each hostile scroll has its own precondition. DISLOCATION
									// needs dst to have more health than src. DISTRACTION needs
									// src below half its maximum health: with a maximum of 30,
									// health 14 qualifies but 15 does not, since 30 / 2 is 15.
									if ((effect == Scrolls.BANISHMENT && !src.isDaemon () && dst.isDaemon ()) || (effect == Scrolls.DISLOCATION && dst.getHealth () > src.getHealth ()) || (effect == Scrolls.DISPEL && Scrolls.isHostileAgainst (Scrolls.DISPEL, dst)) || (effect == Scrolls.POLYMORPH && !dst.isAffectedBy (Effects.POLYMORPHED)) || (effect == Scrolls.TURNING && !src.isUndead () && dst.isUndead ()) || (effect == Scrolls.DISTRACTION && src.getHealth () < src.getMaxHealth () / 2) || (effect == Scrolls.ENTANGLING && !dst.isBeast ()) || (effect == Scrolls.GIMMIEDAT && dst.isHumanoid () && dst.getMainHandItem () != null))
									{
										return true;
									}
								}
								else if (effect == Scrolls.DISPEL && dst.isDebuffed () && !Scrolls.isHostileAgainst (Scrolls.DISPEL, dst) || (effect == Scrolls.INVISIBILITY && src == dst) || (effect == Scrolls.LEVITATION && src == dst) || (effect == Scrolls.LIGHT && src == dst) || (effect == Scrolls.FIRST_AID && src.isBleeding () && src == dst))
								{
									return true;
								}

								// The shroom scrolls are checked after either branch above falls
								// through. They need at least one Shroom tile within 1 of dst that
								// src can see.
								if (effect == Scrolls.BOOMSHROOM || effect == Scrolls.FORESTATION)
								{
									List <Location> locations = Singletons.area.getLocationsWithinRadius (dst.getX (), dst.getY (), 1, false, false);

									if (locations != null)
									{
										for (int index = 0; index < locations.Count; ++index)
										{
											Location location = locations [index];

											if (Singletons.area.getTile (location.x, location.y) is Shroom)
											{
												if (canSee (src, location.x, location.y))
												{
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
			}

			return false;
		}

		public static bool canDrinkPotion (Creature src, Creature dst)
		{
			if (src != null && dst != null && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				// Both axis gaps must exceed 1. For example, an enemy at dx 5, dy 0 gives false,
				// while dx 2, dy 2 lets the potion checks run.
				if (dx > 1 && dy > 1)
				{
					if (src.isPoisoned () || src.isDiseased ())
					{
						if (src.getItemArray ().contains (Potions.getName (Potions.ANTIDOTE)))
						{
							return true;
						}
					}

					if (src.getHealth () < src.getMaxHealth () && src.getItemArray ().contains (Potions.getName (Potions.HEALING)))
					{
						return true;
					}

					if (src.getEnergy () < src.getMaxEnergy () && src.getItemArray ().contains (Potions.getName (Potions.ENERGY)))
					{
						return true;
					}

					if (!src.isFast () && src.getItemArray ().contains (Potions.getName (Potions.SWIFTNESS)))
					{
						return true;
					}

					if (src.isBleeding () && src.getItemArray ().contains (Potions.getName (Potions.CLOTTING)))
					{
						return true;
					}

					// The first potion of any kind also counts when its effect has a POISON_MASK
					// bit. drinkPotion uses that same first-potion fallback.
					Item item = src.getItemArray ().getFirstItemByType (ItemType.Potion);

					if (item is Potion && (((Potion) item).getEffect () & Potions.POISON_MASK) > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canBlinkAt (Creature src, Creature dst)
		{
			if (canCastAt (src, dst) && src.isSpellKnown (Spells.PLANE_SHIFT))
			{
				// A path of 5 to 8 entries means 4 to 7 steps. The entry before the last is the
				// tile next to the target's end of the path, and src must see it to land there.
				// blinkAt repeats this selection.
				List <Location> path = getShortestPath (src, src.getX (), src.getY (), dst.getX (), dst.getY ());

				if (path != null && path.Count > 4 && path.Count <= 8)
				{
					Location location = path [path.Count - 2];

					if (canSee (src, location.x, location.y))
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canChargeAt (Creature src, Creature dst)
		{
			// Boss targets cannot be charged, swimming and polymorphed creatures cannot charge,
			// and the HEROIC_CHARGE talent plus energy are required.
			if (canSee (src, dst) && !Actions.isSwimming (src) && !src.isPolymorphed () && !(dst is Boss) && src.getEnergy () > 0 && src.isTalentKnown (Talents.HEROIC_CHARGE))
			{
				List <Location> path = getShortestPath (src, src.getX (), src.getY (), dst.getX (), dst.getY ());

				if (path != null)
				{
					// 3 or 4 entries mean the target is 2 or 3 steps away.
					if (path.Count == 3 || path.Count == 4)
					{
						if (dst == Singletons.player)
						{
							// Fighting the player but their dog is in the way.

							for (int index = 1; index < path.Count - 1; ++index)
							{
								Location location = path [index];

								if (location != null)
								{
									// The player's dog on a middle tile of the path cancels the
									// charge. As a side effect, this predicate adds the dog to
									// src's enemies unless it is a friend.
									Creature creature = Singletons.area.getCreature (location.x, location.y);

									if (creature != null && creature.isPlayerDog ())
									{
										if (!src.isFriend (creature))
										{
											src.addEnemy (creature);
										}

										return false;
									}
								}
							}
						}

						return true;
					}
				}
			}

			return false;
		}

		public static bool canQuickShotAt (Creature src, Creature dst)
		{
			// The Weapon cast at the end is only reached after hasRangedWeaponEquipped succeeded,
			// which needs a Weapon in the main hand, because && stops at the first false operand.
			// The target must be within 3 on both axes, and canFlee must find an escape.
			if (canSee (src, dst) && canFlee (src, dst) && !Actions.isSwimming (src) && !src.isPolymorphed () && !src.isShapeshifted () && src.getEnergy () > 0 && src.isTalentKnown (Talents.QUICK_SHOT) && !src.isQuickMoving () && !src.isQuickShooting () && hasRangedWeaponEquipped (src) && !((Weapon) src.getMainHandItem ()).isSlow ())
			{
				int dx = System.Math.Abs (dst.getX () - src.getX ());
				int dy = System.Math.Abs (dst.getY () - src.getY ());

				if (dx < 4 && dy < 4)
				{
					return true;
				}
			}

			return false;
		}

		public static bool canMoveSilently (Creature src)
		{
			// Creatures friendly to the player never get silent movement from this test.
			if (src != null && !src.isFriend (Singletons.player) && !Actions.isSwimming (src) && !src.isPolymorphed () && src.getEnergy () > 0 && src.isTalentKnown (Talents.SILENT_MOVE))
			{
				// An unhidden creature the player can see cannot sneak; a hidden one, or one the
				// player cannot see, can.
				if (!src.isHidden () && canSee (Singletons.player, src))
				{
					return false;
				}

				return true;
			}

			return false;
		}

		public static bool canEquipMeleeWeapon (Creature src)
		{
			// Polymorphed or shapeshifted creatures cannot equip. Otherwise any carried melee
			// weapon counts.
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted () && src.getItemArray ().containsMeleeWeapons ())
			{
				return true;
			}

			return false;
		}

		public static bool canEquipRangedWeapon (Creature src)
		{
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted () && src.getItemArray ().containsRangedWeapons ())
			{
				return true;
			}

			return false;
		}

		public static bool canEquipPrimaryWeapon (Creature src)
		{
			// True when a ranged creature is on its secondary set while its primary main hand
			// holds a ranged weapon with matching ammo in the inventory, making a swap back
			// worthwhile.
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted () && src.isRanged () && src.getEquipment ().isSecondaryWeaponSet ())
			{
				Weapon weapon = src.getEquipment ().getItem (Equipment.PRI_MH) as Weapon;

				if (weapon != null && weapon.isRanged ())
				{
					if (weapon.usesArrows () && src.getItemArray ().containsArrows () || weapon.usesBolts () && src.getItemArray ().containsBolts ())
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canEquipSecondaryWeapon (Creature src)
		{
			// True when a ranged creature on its primary set has no loaded, unslowed ranged
			// weapon, which observe answers with SWAP.
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted () && src.isRanged () && src.getEquipment ().isPrimaryWeaponSet () && !hasRangedWeaponEquipped (src))
			{
				return true;
			}

			return false;
		}

		public static bool canEquipItems (Creature src)
		{
			// Follows the checks of equipItem, so observe only issues EQUIP when equipItem has
			// something to try. The armour and helmet checks come in a different order here, which
			// does not change the boolean result.
			if (src != null && src.isHumanoid () && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				ItemArray inventory = src.getItemArray ();
				
				if (src.getMainHandItem () == null)
				{
					if (inventory.containsMeleeWeapons () || inventory.containsRangedWeapons ())
					{
						return true;
					}
				}
				
				Item mainHandItem = src.getMainHandItem ();
				Item offhandItem = src.getOffhandItem ();
				bool itemIsSmall = false;
				bool itemIsTwoHanded = false;
				
				if (mainHandItem is Weapon)
				{
					Weapon weapon = (Weapon) mainHandItem;
					
					itemIsSmall = weapon.isSmall ();
					itemIsTwoHanded = weapon.isTwoHanded ();
				}

				// Sweeping blow wants a large melee weapon when the main hand is not two-handed
				// and the off-hand is free. Crushing and killing blow want a medium weapon to
				// replace a small one.
				if (src.isTalentKnown (Talents.SWEEPING_BLOW) && !itemIsTwoHanded && offhandItem == null && inventory.containsLargeMeleeWeapons ())
				{
					return true;
				}
				
				if (((src.isTalentKnown (Talents.CRUSHING_BLOW) || src.isTalentKnown (Talents.KILLING_BLOW))) && itemIsSmall && inventory.containsMediumMeleeWeapons ())
				{
					return true;
				}
				
				// Dual wield looks for a small weapon either to replace a two-handed one or to
				// fill an empty off-hand beside a small main-hand weapon.
				if (src.isTalentKnown (Talents.DUAL_WIELD))
				{
					if (itemIsTwoHanded && inventory.containsSmallMeleeWeapons ())
					{
						return true;
					}
					
					if (itemIsSmall && offhandItem == null && inventory.containsSmallMeleeWeapons ())
					{
						return true;
					}
				}

				if (src.isTalentKnown (Talents.SHIELD_BASH) || src.isMelee ())
				{
					if (!itemIsTwoHanded && offhandItem == null && inventory.containsShields ())
					{
						return true;
					}
				}

				if (src.getEquippedItem (Equipment.HELMET) == null && inventory.containsHelmets ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.ARMOUR) == null && inventory.containsArmours ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.SPAULDERS) == null && inventory.containsSpaulders ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.VAMBRACES) == null && inventory.containsVambraces ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.GLOVES) == null && inventory.containsGloves ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.BOOTS) == null && inventory.containsBoots ())
				{
					return true;
				}

				if (src.getEquippedItem (Equipment.AMULET) == null)
				{
					// Amulets with any CURSE_MASK bit are skipped. Rings whose effect shares a bit
					// with 6301952L are skipped, the same test equipItem applies. Both ring slots
					// ask getFirstRing for the same first ring.
					Amulet amulet = (Amulet) inventory.getFirstAmulet (true);

					if (amulet != null && (amulet.getEffect () & Amulets.CURSE_MASK) == 0)
					{
						return true;
					}
				}

				if (src.getEquippedItem (Equipment.RING_1) == null)
				{
					Ring ring = (Ring) inventory.getFirstRing (true);

					if (ring != null && (ring.getEffect () & 6301952L) == 0)
					{
						return true;
					}
				}

				if (src.getEquippedItem (Equipment.RING_2) == null)
				{
					Ring ring = (Ring) inventory.getFirstRing (true);

					if (ring != null && (ring.getEffect () & 6301952L) == 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		public static bool canEquipArrows (Creature src)
		{
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				Item mainHandItem = src.getMainHandItem ();
				Item offhandItem = src.getOffhandItem ();

				// Loading ammo needs a ranged main-hand weapon, an empty off-hand and carried
				// arrows or bolts that match the weapon.
				if (mainHandItem is Weapon && offhandItem == null)
				{
					Weapon weapon = (Weapon) mainHandItem;

					if (weapon.isRanged ())
					{
						if (weapon.usesArrows () && src.getItemArray ().containsArrows () || weapon.usesBolts () && src.getItemArray ().containsBolts ())
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool canRearmWeapon (Creature src)
		{
			if (src != null && !src.isPolymorphed () && !src.isShapeshifted ())
			{
				Item mainHandItem = src.getMainHandItem ();
				Item offhandItem = src.getOffhandItem ();

				// Matching ammo is already in the off-hand, but the weapon is slowed; observe
				// turns this into REARM.
				if (mainHandItem is Weapon && offhandItem is Arrow)
				{
					Weapon weapon = (Weapon) mainHandItem;

					if (weapon.arrowsMatch ((Arrow) offhandItem))
					{
						if (weapon.isSlowed ())
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public static bool isVisibleTrapTile (int x, int y)
		{
			// True only for a Trap tile marked visible; hidden traps and other tiles give false.
			Tile tile = Singletons.area.getTile (x, y);

			return tile is Trap && tile.isVisible ();
		}
		
		public static bool observeDecideAct (Creature creature)
		{
			// Returns act's result. When observe returns null, or decide's index falls outside the
			// list, the creature rests and false is returned.
			List<Decision> decisions = observe(creature);

			if (decisions != null)
			{
				int index = decide(creature, decisions);

				if (index >= 0 && index < decisions.Count)
				{
					return act(creature, decisions[index]);
				}
			}

			Actions.rest(creature);

			return false;
		}

		/// <summary>
		/// The member order must match Decision.ACTIONS. REST has no case of its own in act and is
		/// handled by its default branch.
		/// </summary>
		public enum Action
		{
			CONFUSED,
			AFRAID,
			CHARMED,
			ENVIOUS,
			FRENZIED,
			RECKLESS,
			GREEDY,
			LUSTFUL,
			REST,
			MOVE,
			JUMP,
			SNEAK,
			CHARGE,
			FLEE,
			CAST,
			HEAL,
			BUFF,
			SHOOT,
			THROW,
			EQUIP,
			REARM,
			SWAP,
			LOOT,
			EAT,
			ZAP,
			READ,
			DRINK,
			BLINK,
			CRUSH,
			SMOKE
		};

		public class Decision
		{
			/// <summary>
			/// ToString indexes this array by the Action's integer value, so a new Action must be
			/// added at the same position here, or ToString prints the wrong name or throws.
			/// </summary>
			private static string[] ACTIONS = {"CONFUSED", "AFRAID", "CHARMED", "ENVIOUS", "FRENZIED", "RECKLESS", "GREEDY", "LUSTFUL", "REST", "MOVE", "JUMP", "SNEAK", "CHARGE", "FLEE", "CAST", "HEAL", "BUFF", "SHOOT", "THROW", "EQUIP", "REARM", "SWAP", "LOOT", "EAT", "ZAP", "READ", "DRINK", "BLINK", "CRUSH", "SMOKE"};

			public Action action;
			public int dx;
			public int dy;
			/// <summary>
			/// Percentage weight that decide adds up when several decisions compete.
			/// </summary>
			public int chance;

			/// <summary>
			/// None of the Decisions built in observe pass an item, so this is only read through
			/// getItem and ToString.
			/// </summary>
			private Item item;

			public Decision (Action action, int chance, int dx = 0, int dy = 0, Item item = null)
			{
				this.action = action;
				this.dx = dx;
				this.dy = dy;
				// Goes through setChance so the constructor clamps the weight as well.
				this.setChance (chance);
				this.item = item;
			}
			
			public override string ToString ()
			{
				return "Decision (action=" + ACTIONS [(int) action] + ", chance=" + this.chance + ", dx=" + this.dx + ", dy=" + this.dy + ", item=" + this.item + ")";
			}

			public Action getAction ()
			{
				return this.action;
			}

			public int getRelativeX ()
			{
				return this.dx;
			}

			public int getRelativeY ()
			{
				return this.dy;
			}

			public int getChance ()
			{
				return this.chance;
			}

			public Item getItem ()
			{
				return this.item;
			}

			public void setAction (Action action)
			{
				this.action = action;
			}
			
			public void setRelativeX (int dx)
			{
				this.dx = dx;
			}
			
			public void setRelativeY (int dx)
			{
				this.dx = dx;
			}

			public void setChance (int chance)
			{
				// Clamps to 1..100. For example, 0 becomes 1 and 150 becomes 100, so paired
				// weights such as 100 - moveChance stay in range.
				this.chance = chance < 1 ? 1 : (chance > 100 ? 100 : chance);
			}
			
			public void setItem (Item item)
			{
				this.item = item;
			}
		}

		public static List <Decision> observe (Creature src)
		{
			// Works down a fixed ladder of priorities and returns as soon as one rung produces
			// decisions. Returns null for a null src, when a creature with a target finds neither
			// a path nor a run-away tile, and after the departure sequence further down.
			Debugger.debug ("AI.observe(" + src + ");");

			if (src != null)
			{
				List <Decision> decisions = new List <Decision> ();

				// Mood states only apply to mobile creatures. Blindness and confusion both map to
				// CONFUSED. The first matching state wins, so a creature that is both afraid and
				// charmed acts AFRAID.
				if (!src.isImmobile ())
				{
					if (src.isBlinded () || src.isConfused ())
					{
						decisions.Add (new Decision(Action.CONFUSED, 100));

						return decisions;
					}
					
					if (src.isAfraid ())
					{
						decisions.Add (new Decision(Action.AFRAID, 100));

						return decisions;
					}
					
					if (src.isCharmed ())
					{
						decisions.Add (new Decision(Action.CHARMED, 100));

						return decisions;
					}
					
					if (src.isEnvious ())
					{
						decisions.Add (new Decision(Action.ENVIOUS, 100));

						return decisions;
					}
					
					if (src.isFrenzied ())
					{
						decisions.Add (new Decision(Action.FRENZIED, 100));

						return decisions;
					}
					
					if (src.isReckless ())
					{
						decisions.Add (new Decision(Action.RECKLESS, 100));

						return decisions;
					}
					
					if (src.isGreedy ())
					{
						decisions.Add (new Decision(Action.GREEDY, 100));

						return decisions;
					}
					
					if (src.isLustful ())
					{
						decisions.Add (new Decision(Action.LUSTFUL, 100));

						return decisions;
					}
				}

				int x = src.getX ();
				int y = src.getY ();
				Creature target = null;
				int hunger = src.getHunger ();
				int thirst = src.getThirst ();
				// Any of the three hunger or thirst stages counts, and these flags steer the
				// no-target branch below.
				bool hungry = Hunger.isFamished (hunger) || Hunger.isStarving (hunger) || Hunger.isHungry (hunger);
				bool thirsty = Thirst.isParched (thirst) || Thirst.isDehydrated (thirst) || Thirst.isThirsty (thirst);
				bool snared = Actions.isSnared (src);

				Debugger.debug ("  " + src + "'s health = " + src.getHealth () + ", energy = " + src.getEnergy () + ", hunger = " + hunger + ", hungry = " + hungry + ", thirst = " + thirst + ", thirsty = " + thirsty + ", snared = " + snared + ", target = " + src.getTarget ());

				Target t = src.getTarget ();
				bool observeCreatures = true;

				if (t != null)
				{
					// The area scan is skipped while the Target is a living creature, while src is
					// unarmed, or while it is friendly to the player. This keeps a Target set by
					// the weapon or food searches instead of replacing it with the nearest enemy.
					if ((t.isCreature () && !t.getCreature ().isDead ()) || src.getMainHandItem () == null || src.isFriend (Singletons.player))
					{
						observeCreatures = false;

						if (t.isCreature () && !t.getCreature ().isDead ())
						{
							target = t.getCreature ();

							int dx = System.Math.Abs (src.getX () - target.getX ());
							int dy = System.Math.Abs (src.getY () - target.getY ());

							// A friendly creature as the target, within one tile, makes src rest
							// beside it.
							if (src.isFriend (target) && dx <= 1 && dy <= 1)
							{
								Debugger.debug ("  " + src + " chooses to rest while waiting for master.");
								decisions.Add (new Decision (Action.REST, 100));

								return decisions;
							}
						}
					}
				}

				if (observeCreatures)
				{
					// Each visible creature in aggro range is sorted into src's enemies or
					// friends, and a new friend receives a copy of src's enemies. The nearest
					// enemy within 16 then becomes the target.
					List <Creature> creatures = Singletons.area.getCreaturesWithin (src.getX (), src.getY (), src.getAggroRadius (), true, false);

					if (creatures != null)
					{
						for (int index = 0, size = creatures.Count; index < size; ++index)
						{
							Creature creature = creatures [index];

							if (canSee (src, creature))
							{
								if (src.isHostileTowards (creature) && !src.isFriend (creature))
								{
									src.addEnemy (creature);
								}
								else if (src.isFriendlyTowards (creature) && !src.isEnemy (creature))
								{
									src.addFriend (creature);
									src.copyEnemiesToFriend (Singletons.area, creature);
								}
							}
						}
					}

					target = Singletons.area.getNearestEnemy (src, 16);
				}

				if (target != null)
				{
					int deltaX = target.getX () - x;
					int deltaY = target.getY () - y;
					int absDeltaX = System.Math.Abs (deltaX);
					int absDeltaY = System.Math.Abs (deltaY);
					// d is the larger axis gap. For example, an offset of (3,-5) gives d 5; ranges
					// below are measured in d.
					int d = absDeltaY > absDeltaX ? absDeltaY : absDeltaX;

					if (src.isImmobile ())
					{
						bool polearmer = false;
						bool caster = false;
						Item mainHandItem = src.getMainHandItem ();

						// A polearm lets an immobile creature hit targets 2 tiles away, so MOVE is
						// issued at d 2 as well as at d 1.
						if (mainHandItem != null && mainHandItem is Weapon && ((Weapon) mainHandItem).isPolearm ())
						{
							polearmer = true;
						}

						if (polearmer && d <= 2 && canSee (src, target))
						{
							decisions.Add (new Decision (Action.MOVE, 100, deltaX, deltaY));

							return decisions;
						}
						else if (!(src is Boss) && src.isCaster () && src.getEnergy () > 0 && d >= 2 && d <= 8)
						{
							// This flag lets an immobile caster 2 to 8 away fall through to the
							// casting logic below instead of resting.
							caster = true;
						}
						else if (!(src is Boss) && src.getEnergy () > 0 && d >= 2 && d <= 5)
						{
							// Non-caster, non-boss immobile creatures 2 to 5 away receive a static
							// Rock if they lack one, so canThrowAt finds something to throw. If
							// the throw is not possible, they fall through to resting.
							if (!src.getItemArray ().contains ("Rock"))
							{
								Item rock = Item.createItem ("Rock");

								rock.setStatic (true);
								src.getItemArray ().addItem (rock);
							}

							if (canThrowAt (src, target) && !target.isFriend (src))
							{
								decisions.Add (new Decision (Action.THROW, 100, deltaX, deltaY));

								return decisions;
							}
						}
						else if (d == 1)
						{
							// An adjacent target is answered with MOVE onto its tile; act passes
							// this to move because the tile holds a non-friend.
							decisions.Add (new Decision (Action.MOVE, 100, deltaX, deltaY));

							return decisions;
						}
						else if (src is Boss && src.isInstanceOf ("gurmur") && !target.isFriend (src))
						{
							// The boss with instance name "gurmur" strikes at up to 2 tiles.
							// Farther targets get CRUSH only at full energy, since crushTarget
							// spends one energy each time.
							if (d <= 2 && canSee (src, target))
							{
								decisions.Add (new Decision (Action.MOVE, 100, deltaX, deltaY));

								return decisions;
							}
							else if (src.getEnergy () == src.getMaxEnergy ())
							{
								Debugger.debug ("  " + src + " chooses to crush the enemy.");
								decisions.Add (new Decision (Action.CRUSH, 100, deltaX, deltaY));

								return decisions;
							}
						}

						if (!caster)
						{
							Debugger.debug ("  " + src + " chooses to rest while being immobile.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}
					}

					// A snared melee creature steps toward its stored Target, which may be a tile
					// rather than the enemy. Other creatures, or a failed path, pick a random
					// adjacent tile. With no energy it rests.
					if (snared && !src.isImmobile ())
					{
						if (src.getEnergy () > 0)
						{
							Location runAwayFromTrapLocation = null;

							if (src.isMelee () && t != null)
							{
								List <Location> trapPath = getShortestPath (src, x, y, t.getX (), t.getY());

								if (trapPath != null)
								{
									runAwayFromTrapLocation = trapPath [1];
								}
							}

							if (runAwayFromTrapLocation == null)
							{
								runAwayFromTrapLocation = Singletons.area.getRandomAdjacentLocation (x, y);
							}

							if (runAwayFromTrapLocation != null)
							{
								Debugger.debug ("  " + src + " chooses to move away from the trap.");
								decisions.Add (new Decision (Action.MOVE, 100, runAwayFromTrapLocation.x - x, runAwayFromTrapLocation.y - y));

								return decisions;
							}
						}
						else
						{
							Debugger.debug ("  " + src + " chooses to rest while stuck on a trap.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}
					}

					// Swimmers search with a fixed radius of 8 and ignore doors, traps and hazards
					// but not friends. With no energy they rest.
					if (Actions.isSwimming (src))
					{
						if (src.getEnergy () == 0)
						{
							Debugger.debug ("  " + src + " chooses to rest while swimming.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}

						List <Location> swimPath = Singletons.area.getShortestPath (src.getX (), src.getY (), target.getX (), target.getY (), 8, true, true, false, true);

						if (swimPath != null)
						{
							Debugger.debug ("  " + src + " chooses to swim towards the enemy.");
							Location location = swimPath [1];
							decisions.Add (new Decision (Action.MOVE, 100, location.x - x, location.y - y));

							return decisions;
						}
					}

					// Try to locate a weapon if none are available.
					if (src.getMainHandItem () == null && !canEquipSecondaryWeapon (src))
					{
						// With a weapon in the inventory, EQUIP is issued. Otherwise a reachable
						// melee weapon within 12 becomes the stored Target, and evaluation goes on
						// this turn against the same enemy.
						if (canEquipMeleeWeapon (src) || canEquipRangedWeapon (src))
						{
							Debugger.debug ("  " + src + " chooses to equip.");
							decisions.Add (new Decision (Action.EQUIP, 100));

							return decisions;
						}
						else
						{
							Debugger.debug ("  " + src + " tries to locate a weapon.");
							Item weapon = Singletons.area.getNearestMeleeWeapon (src, 12);

							if (weapon != null)
							{
								if (getShortestPath (src, src.getX (), src.getY (), weapon.getX (), weapon.getY (), true) != null)
								{
									Debugger.debug ("  " + src + " chooses to go after a weapon.");
									src.setTarget (new Target (weapon.getX (), weapon.getY ()));
								}
							}
						}
					}

					// Wands and scrolls are each tried on a 1 in 6 roll, potions on 5 or 6, so
					// most turns skip all three.
					if (canZapWandAt (src, target) && Dice.roll ("D6") == 6)
					{
						decisions.Add (new Decision (Action.ZAP, 100, deltaX, deltaY));

						return decisions;
					}

					if (canCastScrollAt (src, target) && Dice.roll ("D6") == 6)
					{
						decisions.Add (new Decision (Action.READ, 100, deltaX, deltaY));

						return decisions;
					}

					if (canDrinkPotion (src, target) && Dice.roll ("D6") >= 5)
					{
						decisions.Add (new Decision (Action.DRINK, 100));

						return decisions;
					}

					bool damageSpell = isDamageSpellKnown (src, target);
					// Healing is first weighed on src itself, then on the first friend in casting
					// reach who needs it. healingSpellCreature remembers which one.
					bool healSpell = isHealSpellKnown (src, src);
					Creature healingSpellCreature = src;
					bool castingConsidered = false;

					if (!healSpell)
					{
						for (int friendCount = src.getFriendCount (), index = 0; index < friendCount; ++index)
						{
							Creature friend = Singletons.area.getCreature (src.getFriend (index));

							if (canCastAt (src, friend))
							{
								if (isHealSpellKnown (src, friend))
								{
									healSpell = true;
									healingSpellCreature = friend;
									break;
								}
							}
						}
					}

					if (src.isCaster ())
					{
						// castingConsidered keeps casters out of the melee fallbacks (sneak,
						// blink, charge, throw) further down, even when no cast happens this turn.
						if ((damageSpell && !target.isFriend (src)) || healSpell)
						{
							castingConsidered = true;

							if ((canCastAt (src, target) && damageSpell) || healSpell)
							{
								if (d < 4 && src.isRanged () && canFlee (src, target))
								{
									// The flee weight falls with distance and drops by 25 when the
									// target is wounded and within 2. For example, d 1 gives 75
									// flee and 25 cast, a wounded target at d 1 gives 50 and 50,
									// and d 3 gives 25 and 75.
									int moveChance = (4 - d) * 25;

									if ((d <= 2 && target.getHealth () < target.getMaxHealth ()))
									{
										moveChance -= 25;
									}

									if (damageSpell)
									{
										Debugger.debug ("  " + src + " chooses to cast or flee.");
										decisions.Add (new Decision (Action.FLEE, moveChance, -deltaX, -deltaY));
										decisions.Add (new Decision (Action.CAST, 100 - moveChance, deltaX, deltaY));

										return decisions;
									}
									else
									{
										Debugger.debug ("  " + src + " chooses to heal or flee.");
										decisions.Add (new Decision (Action.FLEE, moveChance, -deltaX, -deltaY));
										decisions.Add (new Decision (Action.HEAL, 100 - moveChance));

										return decisions;
									}
								}
								else if (damageSpell)
								{
									if (d <= 8)
									{
										Debugger.debug ("  " + src + " chooses to cast.");
										decisions.Add (new Decision (Action.CAST, 100, deltaX, deltaY));

										return decisions;
									}
								}
								else if (healSpell && !src.isIllusion ())
								{
									int roll = Dice.roll ("D6");

									// Healing happens on a D6 roll that depends on range and role.
									// For example, a melee caster at d 3 heals only on a 6, a
									// non-melee caster at d 2 heals on 5 or 6, and any caster with
									// d above 4 heals on 4 or more.
									if ((d > 4 && roll >= 4) || (!src.isMelee () && d > 2 && roll >= 4) || (!src.isMelee () && d > 1 && roll >= 5) || (roll == 6))
									{
										int relativeX = healingSpellCreature.getX () - src.getX ();
										int relativeY = healingSpellCreature.getY () - src.getY ();

										Debugger.debug ("  " + src + " chooses to heal.");
										decisions.Add (new Decision (Action.HEAL, 100, relativeX, relativeY));

										return decisions;
									}
								}
							}
							else if (d <= 8 && src.isRanged () && !src.isBlinded () && !src.isSilenced () && !src.isPolymorphed ())
							{
								// Reached when a spell is known but cannot be cast at the target
								// now. A ranged caster that is not adjacent rests if canRest
								// allows; otherwise, within 3, it flees.
								if ((d > 1 && canRest (src) && !src.isIllusion ()))
								{
									Debugger.debug ("  " + src + " chooses to rest.");
									decisions.Add (new Decision (Action.REST, 100));

									return decisions;
								}
								else if (d < 4 && canFlee (src, target))
								{
									Debugger.debug ("  " + src + " chooses to flee.");
									decisions.Add (new Decision (Action.FLEE, 100, -deltaX, -deltaY));

									return decisions;
								}
							}

							if (src.isImmobile ())
							{
								// An immobile caster that got this far has nothing else it can do
								// and rests.
								Debugger.debug ("  " + src + " chooses to rest while being immobile.");
								decisions.Add (new Decision (Action.REST, 100));

								return decisions;
							}
						}
					}

					if (src.isRanged () && !src.isCaster () && !target.isFriend (src))
					{
						// Starting a quick shot costs one energy and sets the quick-moving flag.
						// This turn is spent fleeing. Creatures that can act twice skip this path.
						if (canQuickShotAt (src, target) && !src.canActTwice ())
						{
							src.setQuickMoving (true);
							src.adjustEnergy (-1);

							Debugger.debug ("  " + src + " starts quick shot by fleeing.");
							decisions.Add (new Decision (Action.FLEE, 100, -deltaX, -deltaY));

							return decisions;
						}
						else if (src.isQuickShooting ())
						{
							// The quick-shooting flag is cleared whichever way the second half
							// goes, so it cannot carry over to another turn.
							src.setQuickShooting (false);

							if (canShootAt (src, target))
							{
								Debugger.debug ("  " + src + " finishes quick shot by shooting.");
								decisions.Add (new Decision (Action.SHOOT, 100, deltaX, deltaY));

								return decisions;
							}
							else
							{
								Debugger.debug ("  " + src + " finishes quick shot by resting.");
								decisions.Add (new Decision (Action.REST, 100));

								return decisions;
							}
						}

						if (canShootAt (src, target))
						{
							if (d < 4 && canFlee (src, target))
							{
								// Uses the same flee weighting as the caster branch above, with
								// SHOOT taking the remaining share.
								int moveChance = (4 - d) * 25;

								if (d <= 2 && target.getHealth () < target.getMaxHealth ())
								{
									moveChance -= 25;
								}

								Debugger.debug ("  " + src + " chooses to flee or shoot.");
								decisions.Add (new Decision (Action.FLEE, moveChance, -deltaX, -deltaY));
								decisions.Add (new Decision (Action.SHOOT, 100 - moveChance, deltaX, deltaY));

								return decisions;
							}
							else if (d <= 8)
							{
								Debugger.debug ("  " + src + " chooses to shoot.");
								decisions.Add (new Decision (Action.SHOOT, 100, deltaX, deltaY));

								return decisions;
							}
						}
						else
						{
							// When no shot is possible, the creature tries in order: rearm (using
							// a carried smoke bomb first if not hidden), equip a ranged weapon
							// while on the primary set, then swap weapon sets either way.
							if (canRearmWeapon (src) || canEquipArrows (src))
							{
								if (!src.isHidden () && src.getItemArray ().contains ("Smoke Bomb"))
								{
									Debugger.debug ("  " + src + " chooses to hide using a smoke bomb.");
									decisions.Add (new Decision (Action.SMOKE, 100));

									return decisions;
								}

								Debugger.debug ("  " + src + " chooses to rearm.");
								decisions.Add (new Decision (Action.REARM, 100));

								return decisions;
							}
							else if (src.getEquipment ().isPrimaryWeaponSet () && canEquipRangedWeapon (src))
							{
								Debugger.debug ("  " + src + " chooses to equip.");
								decisions.Add (new Decision (Action.EQUIP, 100));

								return decisions;
							}
							else if (canEquipSecondaryWeapon (src))
							{
								Debugger.debug ("  " + src + " chooses to swap weapons.");
								decisions.Add (new Decision (Action.SWAP, 100));

								return decisions;
							}
							else if (canEquipPrimaryWeapon (src))
							{
								Debugger.debug ("  " + src + " chooses to swap weapons.");
								decisions.Add (new Decision (Action.SWAP, 100));

								return decisions;
							}
						}
					}
					else if (!castingConsidered)
					{
						// Melee-style fallbacks in fixed order: sneak, blink, charge, then throw.
						// If none applies, control drops to the path-following code.
						if (canMoveSilently (src))
						{
							// The sneak path ignores doors. Without a path, the silent mover rests
							// instead of walking openly.
							List <Location> sneakPath = getShortestPath (src, x, y, target.getX (), target.getY (), true);

							if (sneakPath != null)
							{
								Debugger.debug ("  " + src + " finishes silent move by moving towards the enemy.");
								Location location = sneakPath [1];
								decisions.Add (new Decision (Action.SNEAK, 100, location.x - x, location.y - y));

								return decisions;
							}
							else
							{
								Debugger.debug ("  " + src + " finishes silent move by resting.");
								decisions.Add (new Decision (Action.REST, 100));

								return decisions;
							}
						}
						else if (canBlinkAt (src, target) && !target.isFriend (src))
						{
							Debugger.debug ("  " + src + " chooses to blink at " + deltaX + ", " + deltaY + ".");
							decisions.Add (new Decision (Action.BLINK, 100, deltaX, deltaY));

							return decisions;
						}
						else if (canChargeAt (src, target) && !target.isFriend (src))
						{
							Debugger.debug ("  " + src + " chooses to charge at " + deltaX + ", " + deltaY + ".");
							decisions.Add (new Decision (Action.CHARGE, 100, deltaX, deltaY));

							return decisions;
						}
						else if (canThrowAt (src, target) && !target.isFriend (src))
						{
							// A thrower not yet hidden uses a carried smoke bomb half the time.
							// Otherwise it throws only with DEADLY_THROW or on a 25 in 100 roll,
							// and falls through to moving when neither holds.
							if (!src.isHidden () && src.getItemArray ().contains ("Smoke Bomb") && RNG.random (100) < 50)
							{
								Debugger.debug ("  " + src + " chooses to hide using a smoke bomb.");
								decisions.Add (new Decision (Action.SMOKE, 100));

								return decisions;
							}
							else
							{
								if (src.isTalentKnown (Talents.DEADLY_THROW) || RNG.random (100) < 25)
								{
									decisions.Add (new Decision (Action.THROW, 100, deltaX, deltaY));

									return decisions;
								}
							}
						}
					}

					Debugger.debug ("  " + src + "'s (" + src.getX () + ", " + src.getY () + ") target " + target + " is at " + deltaX + ", " + deltaY + ".");

					// Path searches widen step by step: first ignoring doors, then traps too, and
					// for humanoids and non-beasts also friends.
					List <Location> path = getShortestPath (src, x, y, target.getX (), target.getY (), true);

					if (path == null)
					{
						path = getShortestPath (src, x, y, target.getX (), target.getY (), true, true);
					}
					
					if (path == null && ((src.isHumanoid () || !src.isBeast ())))
					{
						path = getShortestPath (src, x, y, target.getX (), target.getY (), true, true, true);

						if (path == null)
						{
							// With no route at all, a lever within 3 becomes the stored Target
							// when the creature has no ranged option. The path then leads to the
							// lever, which move uses on arrival.
							Tile tile = Singletons.area.getNearestTile (TileType.Lever, src, 3);

							if (tile != null && !canShootAt (src, target) && !canThrowAt (src, target) && !canCastAt (src, target))
							{
								Debugger.debug ("  " + src + " chooses to find a lever to open the gate.");

								if ((path = getShortestPath (src, x, y, tile.getX (), tile.getY ())) != null)
								{
									src.setTarget (new Target (tile.getX (), tile.getY ()));
								}
							}
						}
					}

					if (path != null)
					{
						Debugger.debug ("  " + src + "'s path is " + Location.pathToString (path));

						Location location = path [1];
						
						// Try to jump over isolated trap tiles that block the current path.
						if (!src.isStrider () && isVisibleTrapTile (location.x, location.y) && Singletons.area.isPassable (location.x, location.y) && Singletons.area.getCreature (location.x, location.y) == null)
						{
							// A visible trap on the next tile is jumped when the first two steps
							// run in the same straight line. For example, src at (5,5) with path
							// (5,5),(6,5),(7,5),(8,5) and a trap at (6,5) jumps to (7,5) with
							// offset (2,0). A diagonal step at either tile cancels the jump.
							int relX = location.x - src.getX ();
							int relY = location.y - src.getY ();
							
							if ((relX != 0 && relY == 0) || (relX == 0 && relY != 0))
							{
								if (path.Count > 3)
								{
									Location locationBefore = path [2];
									int beforeRelX = locationBefore.x - src.getX ();
									int beforeRelY = locationBefore.y - src.getY ();

									if ((beforeRelX != 0 && beforeRelY == 0) || (beforeRelX == 0 && beforeRelY != 0))
									{
										if (Singletons.area.isPassable (locationBefore.x, locationBefore.y) && Singletons.area.getCreature (locationBefore.x, locationBefore.y) == null)
										{
											Debugger.debug ("  " + src + " jumps at " + locationBefore);
											decisions.Add (new Decision (Action.JUMP, 100, locationBefore.x - x, locationBefore.y - y));

											return decisions;
										}
									}
								}
							}
						}

						Debugger.debug ("  " + src + " chooses to move towards its target.");
						decisions.Add (new Decision (Action.MOVE, 100, location.x - x, location.y - y));

						return decisions;
					}

					// When no path exists, the creature steps away from the target unless the
					// run-away tile is a visible trap. If neither works, observe falls out and
					// returns null.
					Location runAwayLocation = Singletons.area.getRunAwayLocation (x, y, deltaX, deltaY, false);

					if (runAwayLocation != null && !isVisibleTrapTile (runAwayLocation.x, runAwayLocation.y))
					{
						Debugger.debug ("  " + src + " moves away to " + runAwayLocation);
						decisions.Add (new Decision (Action.MOVE, 100, runAwayLocation.x - x, runAwayLocation.y - y));

						return decisions;
					}
				}
				else
				{
					// From here the creature has no enemy target, so this branch handles upkeep,
					// errands and idling.
					if (src.isImmobile ())
					{
						Debugger.debug ("  " + src + " chooses to rest while being immobile.");
						decisions.Add (new Decision (Action.REST, 100));

						return decisions;
					}

					// A snared creature without energy, or without a free neighbouring tile, drops
					// its Target and rests.
					if (snared)
					{
						if (src.getEnergy () > 0)
						{
							Location runAwayFromTrapLocation = null;

							if (src.isMelee () && t != null)
							{
								List <Location> path = getShortestPath (src, x, y, t.getX (), t.getY ());

								if (path != null)
								{
									runAwayFromTrapLocation = path [1];
								}
							}

							if (runAwayFromTrapLocation == null)
							{
								runAwayFromTrapLocation = Singletons.area.getRandomAdjacentLocation (x, y);
							}

							if (runAwayFromTrapLocation != null)
							{
								Debugger.debug ("  " + src + " chooses to move away from the trap.");
								decisions.Add (new Decision (Action.MOVE, 100, runAwayFromTrapLocation.x - x, runAwayFromTrapLocation.y - y));

								return decisions;
							}
						}

						t = null;
						src.setTarget (null);

						Debugger.debug ("  " + src + " chooses to rest while stuck on a trap.");
						decisions.Add (new Decision (Action.REST, 100));

						return decisions;
					}

					if (Actions.isSwimming (src))
					{
						if (src.getEnergy () == 0)
						{
							Debugger.debug ("  " + src + " chooses to rest while swimming.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}
					}
					else
					{
						if (src.getMainHandItem () == null)
						{
							// An unarmed creature loots only when a melee weapon lies on its own
							// tile; otherwise it keeps walking toward the weapon Target set
							// earlier.
							Debugger.debug ("  " + src + " chooses to keep going after a weapon.");
							List <Item> items = Singletons.area.getItems (src.getX (), src.getY ());

							if (items != null && items.Count > 0)
							{
								for (int index = 0; index < items.Count; ++index)
								{
									Item item = items [index];

									if (item is Weapon && ((Weapon) item).isMelee ())
									{
										Debugger.debug ("  " + src + " chooses to loot a weapon.");
										decisions.Add (new Decision (Action.LOOT, 100));

										return decisions;
									}
								}
							}
						}
						else if (hungry || thirsty)
						{
							if (t != null)
							{
								// Standing on the stored Target's tile: a unique human on the up
								// entrance leaves the level. Otherwise the creature loots, eats a
								// corpse or shroom, or eats suitable food lying there.
								if (t.getX () == x && t.getY () == y)
								{
									if (src is Human && ((Human) src).isUniqueCharacter ())
									{
										Location exitLocation = Singletons.area.getEntranceUp ();

										if (exitLocation != null && exitLocation.x == x && exitLocation.y == y)
										{
											// Remove the human and all its friends.

											src.removeAllFriends (Singletons.area);
											// The creature and its friends are removed, the tile
											// under it is exploded and cleared, and the down
											// entrance is cleared too. A match on the character's
											// name sets the matching spawned event on the player
											// before the action finishes.
											Singletons.area.removeCreature (src);

											// Use the tile on which the human stands as a template for the explosion.

											Tile floorTile = Singletons.area.getTile (x, y);

											if (floorTile != null)
											{
												Singletons.combatLog.println ("$1" + Localization.getString (StrCat.Encounters, "%s yells: Enjoy your tomb, coward!", src.getName ()));
												Singletons.area.removeAllTiles (x, y);
												Singletons.areaAnim.explodeOverlayTile (x, y, floorTile.getImageIndex ());

												// Remove the return elevator as well.

												exitLocation = Singletons.area.getEntranceDown (true);

												if (exitLocation != null)
												{
													Singletons.area.removeAllTiles (exitLocation.x, exitLocation.y);
												}

												string name = src.getName ();

												// Fulfill the game's event requirements.

												if (name.CompareTo ("Prince Altren") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.PRINCE_SPAWNED, true);
												}
												else if (name.CompareTo ("Master Gifin-Gif") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.ASSASSIN_SPAWNED, true);
												}
												else if (name.CompareTo ("Beartamer Gareth") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.BEARTAMER_SPAWNED, true);
												}
												else if (name.CompareTo ("Ice Queen Altara") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.ICE_QUEEN_SPAWNED, true);
												}
												else if (name.CompareTo ("Archmage Gyffendal") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.ARCHMAGE_SPAWNED, true);
												}
												else if (name.CompareTo ("Ryan the Trickster") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.TRICKSTER_SPAWNED, true);
												}
												else if (name.CompareTo ("Swordmaster Logar") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.SWORDMASTER_SPAWNED, true);
												}
												else if (name.CompareTo ("Ranger Satyr'Dae") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.RANGER_SPAWNED, true);
												}
												else if (name.CompareTo ("Dawid the Paladin") == 0)
												{
													Singletons.player.setCompleted (Player.GameEvent.PALADIN_SPAWNED, true);
												}

												// End game here.

												SoundDefines.playDefeatSound ();
												Singletons.player.setEncounterModifier (0);
												Singletons.gameScreen.finishAction ();

												// Returning null means no Decision is built;
												// observeDecideAct treats null as having nothing to
												// act on.
												return null;
											}
										}
									}

									// Looting comes before eating, and the Target is cleared so
									// the next pass chooses afresh.
									if (src.isHumanoid () && Singletons.area.getTopItem (x, y) != null)
									{
										Debugger.debug ("  " + src + " chooses to loot items.");
										decisions.Add (new Decision (Action.LOOT, 100));
										src.setTarget(null);

										return decisions;
									}

									Tile tile = Singletons.area.getTile (x, y);

									if (Singletons.area.getDeadCreature (x, y) != null || (tile != null && tile is Shroom))
									{
										Debugger.debug ("  " + src + " chooses to eat food.");
										decisions.Add (new Decision (Action.EAT, 100));

										return decisions;
									}

									List <Item> items = Singletons.area.getItems (x, y);

									if (items != null && items.Count > 0)
									{
										for (int index = 0; index < items.Count; ++index)
										{
											Item item = items [index];

											if (item is Food)
											{
												// Food is skipped unless it helps a current need.
												// For example, food with 0 hunger regen and 5 thirst
												// regen is skipped by a creature that is only
												// hungry, but eaten by one that is thirsty.
												if (!hungry || ((Food) item).getHungerRegen ().getValue () <= 0)
												{
													if (!thirsty || ((Food) item).getThirstRegen ().getValue () <= 0)
													{
														continue;
													}
												}

												Debugger.debug ("  " + src + " chooses to eat items.");
												decisions.Add (new Decision (Action.EAT, 100));

												return decisions;
											}
										}
									}
								}

								// When the Target is elsewhere, the creature steps toward it. If
								// no path exists, it rests and drops the Target.
								List <Location> path = getShortestPath (src, x, y, t.getX (), t.getY ());

								if (path != null)
								{
									Location location = path [1];
									Debugger.debug ("  " + src + " chooses to move towards its target.");
									decisions.Add (new Decision (Action.MOVE, 100, location.x - x, location.y - y));

									return decisions;
								}

								Debugger.debug ("  " + src + " is hungry or thirsty but chooses to rest.");
								decisions.Add (new Decision (Action.REST, 100));
								src.setTarget(null);

								return decisions;
							}
							else
							{
								// A unique human without a Target heads for the up entrance and
								// announces it; arriving there triggers the departure sequence
								// above.
								if (src is Human && ((Human) src).isUniqueCharacter () && t == null)
								{
									Location exitLocation = Singletons.area.getEntranceUp ();

									if (exitLocation != null)
									{
										src.setTarget (new Target (exitLocation.x, exitLocation.y));
										List <Location> path = getShortestPath (src, x, y, exitLocation.x, exitLocation.y);

										if (path != null)
										{
											Location location = path [1];
											Debugger.debug ("  " + src + " chooses to move towards the entrance.");
											Singletons.combatLog.println ("$1" + Localization.getString (StrCat.Encounters, "%s yells: Very well coward, have it your way!", src.getName ()));
											decisions.Add (new Decision (Action.MOVE, 100, location.x - x, location.y - y));

											return decisions;
										}
									}
								}

								if (src.isHumanoid ())
								{
									// Humanoids eat carried food that meets their need, otherwise
									// they target the nearest reachable food item within 16.
									if ((hungry && src.getItemArray ().containsHungerRegenFood ()) || (thirsty && src.getItemArray ().containsThirstRegenFood ()))
									{
										Debugger.debug ("  " + src + " chooses to eat food.");
										decisions.Add (new Decision (Action.EAT, 100));

										return decisions;
									}

									Item item = Singletons.area.getNearestItem (ItemType.Food, src, 16);

									if (item != null && getShortestPath (src, x, y, item.getX (), item.getY ()) != null)
									{
										Debugger.debug ("  " + src + "'s new target is set to an item at " + item.getX () + ", " + item.getY () + ".");
										src.setTarget (new Target (item.getX (), item.getY ()));
									}
								}
								else if (src.isBeast () || src.isMonster ())
								{
									// Beasts and monsters look for a reachable corpse within 16.
									// Beasts then fall back to a shroom tile and then to a food
									// item; monsters only seek corpses.
									Creature creature = Singletons.area.getNearestDeadCreature (src, 16);

									if (creature != null && getShortestPath (src, x, y, creature.getX (), creature.getY ()) != null)
									{
										Debugger.debug ("  " + src + "'s new target is set to a corpse at " + creature.getX () + ", " + creature.getY () + ".");
										src.setTarget (new Target (creature.getX (), creature.getY ()));
									}
									else
									{
										if (src.isBeast ())
										{
											Tile tile = Singletons.area.getNearestTile (TileType.Shroom, src, 16);

											if (tile != null && getShortestPath (src, x, y, tile.getX (), tile.getY ()) != null)
											{
												Debugger.debug ("  " + src + "'s new target is set to a mushroom at " + tile.getX () + ", " + tile.getY () + ".");
												src.setTarget (new Target (tile.getX (), tile.getY ()));
											}
											else
											{
												Item item = Singletons.area.getNearestItem (ItemType.Food, src, 16);

												if (item != null && getShortestPath (src, x, y, item.getX (), item.getY ()) != null)
												{
													Debugger.debug ("  " + src + "'s new target is set to an item at " + item.getX () + ", " + item.getY () + ".");
													src.setTarget (new Target (item.getX (), item.getY ()));
												}
											}
										}
									}
								}

								if (src.getTarget () == null)
								{
									// If no errand set a Target, the nearest hostile creature
									// within aggro range becomes the Target tile and is added to
									// the enemy list.
									Creature enemy = Singletons.area.getNearestCreature (src, src.getAggroRadius ());

									if (enemy != null && src.isHostileTowards (enemy) && !enemy.isFriend (src))
									{
										Debugger.debug ("  " + src + "'s new target is set to a creature at " + enemy.getX () + ", " + enemy.getY () + ".");
										src.setTarget (new Target (enemy.getX (), enemy.getY ()));
										src.addEnemy (enemy);
									}
								}
							}
						}
						else if (canRest (src) && !src.isIllusion ())
						{
							// Armed creatures that are neither hungry nor thirsty rest while
							// canRest allows, unless they are illusions.
							Debugger.debug ("  " + src + "'s energy or health is below maximum.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}
					}

					// Re-read because the errand code above may have set a new Target.
					t = src.getTarget ();

					if (t == null || (t.getX () == x && t.getY () == y))
					{
						if (src.isHumanoid () && Singletons.area.getTopItem (x, y) != null)
						{
							// A humanoid standing on items wanders off on D6 4 or more when armed
							// and not a sentry. Otherwise it loots, unless it is friendly to the
							// player.
							if (src.getMainHandItem () != null && Dice.roll ("D6") >= 4 && !src.isSentry ())
							{
								Debugger.debug ("  " + src + " chooses to wander to a random location.");
								Location location = Singletons.area.getRandomLocation (x, y, 6);

								if (location != null)
								{
									Debugger.debug ("  " + src + "'s target is set to " + location + ".");
									t = new Target (location.x, location.y);
									src.setTarget (t);
								}
							}
							else if (!src.isFriend (Singletons.player))
							{
								Debugger.debug ("  " + src + " chooses to loot items.");
								decisions.Add (new Decision (Action.LOOT, 100));
								src.setTarget(null);

								return decisions;
							}
						}

						// One roll serves two choices. Equipping happens on 5 or 6, or at once
						// when unarmed. Wandering happens on exactly 4 for non-sentries, or
						// whenever swimming. Any other outcome drops the Target.
						int roll = Dice.roll ("D6");

						if (canEquipItems (src))
						{
							if (roll >= 5 || src.getMainHandItem () == null)
							{
								Debugger.debug ("  " + src + " chooses to equip items.");
								decisions.Add (new Decision (Action.EQUIP, 100));

								return decisions;
							}
						}

						if ((roll == 4 && !src.isSentry ()) || Actions.isSwimming (src))
						{
							// Snails that want to wander rest instead unless a second D6 shows 6.
							if (src is Beast && src.isInstanceOf ("snail") && Dice.roll ("D6") != 6)
							{
								Debugger.debug ("  " + src + " would like to wander but chooses to rest.");
								decisions.Add (new Decision (Action.REST, 100));

								return decisions;
							}
							else
							{
								Debugger.debug ("  " + src + " chooses to wander to a random location.");
								Location location = Singletons.area.getRandomLocation (x, y, 6);

								if (location != null)
								{
									Debugger.debug ("  " + src + "'s target is set to " + location + ".");
									t = new Target (location.x, location.y);
									src.setTarget (t);
								}
							}
						}
						else
						{
							if (t != null)
							{
								t = null;
								src.setTarget (null);
							}
						}
					}
					else
					{
						if (src.isCaster () && !src.isIllusion ())
						{
							// A caster still travelling toward a Target heals or buffs itself
							// first, otherwise the first friend in reach that needs either. When
							// both apply, HEAL gets 60 and BUFF 40.
							bool healSpell = isHealSpellKnown (src, src);
							bool buffSpell = isBuffSpellKnown (src, src);
							Creature spellCreature = src;

							if (!healSpell && !buffSpell)
							{
								for (int friendCount = src.getFriendCount (), index = 0; index < friendCount; ++index)
								{
									Creature friend = Singletons.area.getCreature (src.getFriend (index));

									if (canCastAt (src, friend))
									{
										if (isHealSpellKnown (src, friend))
										{
											healSpell = true;
											spellCreature = friend;
										}

										if (isBuffSpellKnown (src, friend))
										{
											buffSpell = true;
											spellCreature = friend;
										}

										if (healSpell || buffSpell)
										{
											break;
										}
									}
								}
							}

							if (healSpell || buffSpell)
							{
								int deltaX = spellCreature.getX () - x;
								int deltaY = spellCreature.getY () - y;

								if (healSpell && buffSpell)
								{
									Debugger.debug ("  " + src + " chooses to heal or buff.");
									decisions.Add (new Decision (Action.HEAL, 60, deltaX, deltaY));
									decisions.Add (new Decision (Action.BUFF, 40, deltaX, deltaY));

									return decisions;
								}
								else if (healSpell)
								{
									Debugger.debug ("  " + src + " chooses to heal.");
									decisions.Add (new Decision (Action.HEAL, 100, deltaX, deltaY));

									return decisions;
								}
								else
								{
									Debugger.debug ("  " + src + " chooses to buff.");
									decisions.Add (new Decision (Action.BUFF, 100, deltaX, deltaY));

									return decisions;
								}
							}
						}
					}

					if (canMoveSilently (src))
					{
						// A visible silent mover always tries to slip to a random adjacent tile. A
						// hidden one moves only on a 6 and otherwise rests to stay hidden.
						if (!src.isHidden () || Dice.roll ("D6") == 6)
						{
							if (src.isHidden ())
							{
								Debugger.debug ("  " + src + " finishes silent move by moving a bit.");
							}
							else
							{
								Debugger.debug ("  " + src + " finishes silent move by trying to hide.");
							}

							Location location = Singletons.area.getRandomAdjacentLocation (x, y);

							if (location != null)
							{
								decisions.Add (new Decision (Action.SNEAK, 100, location.x - x, location.y - y));

								return decisions;
							}
						}
						else
						{
							Debugger.debug ("  " + src + " finishes silent move by resting.");
							decisions.Add (new Decision (Action.REST, 100));

							return decisions;
						}
					}

					if (t != null)
					{
						List <Location> path = getShortestPath (src, x, y, t.getX (), t.getY ());

						if (path != null)
						{
							Location location = path [1];
							Creature creature = Singletons.area.getCreature (location.x, location.y);

							// The next step is taken only into an empty tile or onto an enemy; a
							// friend or neutral creature in the way leads to the final rest.
							if (creature == null || creature.isEnemy (src))
							{
								Debugger.debug ("  " + src + " chooses to move.");
								decisions.Add (new Decision (Action.MOVE, 100, location.x - x, location.y - y));

								return decisions;
							}
						}
					}

					Debugger.debug ("  " + src + "'s observations reached the end.");
					// Nothing applied, so the creature rests and drops its Target so the next pass
					// starts fresh.
					decisions.Add (new Decision (Action.REST, 100));
					src.setTarget(null);

					return decisions;
				}
			}

			return null;
		}

		public static int decide (Creature src, List <Decision> decisions)
		{
			Debugger.debug ("AI.decide(" + src + ");");

			// A single decision is returned without rolling. With several, the chances are summed
			// until the running total reaches the roll. For example, FLEE 50 and CAST 50 give
			// index 0 for a roll of 30 and index 1 for 70. A roll beyond the total returns 0. An
			// empty or null list gives -1.
			if (decisions != null && decisions.Count > 0)
			{
				int size = decisions.Count;

				if (decisions.Count > 1)
				{
					int roll = RNG.random (100);
					int index = 0;
					int sum = 0;

					for (; index < size; ++index)
					{
						int chance = decisions [index].getChance ();

						if (sum + chance >= roll)
						{
							return index;
						}

						sum += chance;
					}
				}

				return 0;
			}

			return -1;
		}

		public static bool act (Creature src, Decision decision)
		{
			Debugger.debug ("AI.act(" + src + ", " + decision + ");");

			if (src != null && decision != null)
			{
				// Decision offsets are relative to src, so the target tile is recomputed from
				// src's current position.
				int dx = decision.getRelativeX ();
				int dy = decision.getRelativeY ();
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Item item = null;

				switch (decision.getAction ())
				{
					case Action.CONFUSED:
					{
						return handleConfused (src);
					}

					case Action.AFRAID:
					{
						return handleAfraid (src);
					}

					case Action.CHARMED:
					{
						return handleCharmed (src);
					}

					case Action.ENVIOUS:
					{
						return handleEnvious (src);
					}

					case Action.FRENZIED:
					{
						return handleFrenzied (src);
					}

					case Action.RECKLESS:
					{
						return handleReckless (src);
					}

					case Action.GREEDY:
					{
						return handleGreedy (src);
					}

					case Action.LUSTFUL:
					{
						return handleLustful (src);
					}

					case Action.MOVE:
					{
						Creature creature = Singletons.area.getCreature (thatX, thatY);

						// In a lava area, a non-levitating, non-strider creature will not step
						// into an empty chasm tile unless it is a bridge. It drops its Target and
						// rests instead.
						if (creature == null && !src.isLevitated () && !src.isStrider () && Singletons.area.getChasmType () == ChasmType.Lava)
						{
							if (Singletons.area.isChasm (thatX, thatY) && !Singletons.area.isBridge (thatX, thatY))
							{
								Debugger.debug ("  " + src + " chooses not to step in lava.");
								src.setTarget (null);
								Actions.rest (src);

								break;
							}
						}

						// A friend on the destination tile makes src rest rather than move there.
						if (creature == null || (creature != null && !creature.isFriend (src)))
						{
							return move (src, dx, dy);
						}
						else
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.JUMP:
					{
						return jumpAt (src, dx, dy);
					}

					case Action.SNEAK:
					{
						return move (src, dx, dy, Talents.SILENT_MOVE);
					}

					case Action.CHARGE:
					{
						return chargeAt (src, dx, dy);
					}

					case Action.FLEE:
					{
						return moveAwayFrom (src, dx, dy);
					}

					case Action.CAST:
					{
						return castAt (src, dx, dy);
					}

					case Action.HEAL:
					{
						return healAt (src, dx, dy);
					}

					case Action.BUFF:
					{
						return buffAt (src, dx, dy);
					}

					case Action.SHOOT:
					{
						return shootAt (src, dx, dy);
					}

					case Action.THROW:
					{
						// The thrown item is picked at random from carried thrown weapons at the
						// moment of acting, not when the decision was made.
						return throwAt (src, dx, dy, src.getItemArray ().getRandomThrownWeapon ());
					}

					case Action.EQUIP:
					{
						// This and the other item cases rest when their helper fails and then
						// return false even when the helper succeeded.
						if (!equipItem (src))
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.REARM:
					{
						// canEquipArrows needs an empty off-hand. When ammo is already loaded and
						// only the weapon is slowed, this case rests.
						if (canEquipArrows (src) && equipArrows (src))
						{
							break;
						}
						else
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.SWAP:
					{
						// Toggling the weapon set also spends the turn with a rest.
						src.getEquipment ().toggleWeaponSet ();
						Actions.rest (src);

						break;
					}

					case Action.LOOT:
					{
						if (!lootItem (src))
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.EAT:
					{
						if (!eatFood (src))
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.ZAP:
					{
						// The wand is looked up again because the inventory may have changed since
						// observe chose ZAP.
						item = src.getItemArray ().getFirstItemByType (ItemType.Wand);

						if (item != null && item is Wand && ((Wand) item).getCharges () > 0)
						{
							return zapWandAt (src, dx, dy, (Wand) item);
						}
						else
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.READ:
					{
						item = src.getItemArray ().getFirstItemByType (ItemType.Scroll);

						if (item != null && item is Scroll)
						{
							return castScrollAt (src, dx, dy, (Scroll) item);
						}
						else
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.DRINK:
					{
						if (!drinkPotion (src))
						{
							Actions.rest (src);
						}

						break;
					}

					case Action.BLINK:
					{
						return blinkAt (src, dx, dy);
					}

					case Action.CRUSH:
					{
						return crushTarget (src, dx, dy);
					}

					case Action.SMOKE:
					{
						Actions.useItem (src, src.getItemArray ().getFirstItem ("Smoke Bomb"));

						break;
					}

					default:
					{
						// Perform either search action or rest action.

						if (!AI.canRest (src) && Dice.roll ("D6") >= 5)
						{
							// Reached for REST and any unhandled action. A creature that cannot
							// rest searches on a D6 of 5 or more.
							Actions.search (src, false);
						}
						else
						{
							Actions.rest (src);
						}

						break;
					}
				}
			}

			return false;
		}

		public static bool handleConfused (Creature src)
		{
			if (src != null && src.getEffects ().findEffect (Effects.CONFUSED) != null)
			{
				int dx = 0;
				int dy = 0;

				do
				{
					// The step is rerolled until it is not (0,0). It is passed with talent 0 and
					// confuse set to false.
					dx = RNG.random (3) - 1;
					dy = RNG.random (3) - 1;
				}
				while (dx == 0 && dy == 0);

				return move (src, dx, dy, 0, false);
			}

			return false;
		}

		public static bool handleAfraid (Creature src)
		{
			if (src != null)
			{
				Effect effect = src.getEffects ().findEffect (Effects.AFRAID);
				
				if (effect != null)
				{
					// The fleeing direction is away from the creature that applied the fear. A
					// missing source creature makes moveAwayFrom return false.
					Creature enemy = Singletons.area.getCreature (effect.getSource ());
					
					SoundDefines.playSound (Sound.Horror, src);

					// Traps are ignored while fleeing in fear.
					return moveAwayFrom (src, enemy, true);
				}
			}

			return false;
		}

		public static bool handleCharmed (Creature src)
		{
			if (src != null)
			{
				Effect effect = src.getEffects ().findEffect (Effects.CHARMED);

				if (effect == null)
				{
					effect = src.getEffects ().findEffect (Effects.ENSLAVE_DAEMON);
				}

				if (effect != null)
				{
					// CHARMED takes priority over ENSLAVE_DAEMON. The charmed creature heads for
					// the nearest enemy of its master within 16.
					Creature master = Singletons.area.getCreature (effect.getSource ());
					Creature enemy = Singletons.area.getNearestEnemy (master, 16);

					return moveTowards (src, enemy);
				}
			}

			return false;
		}

		public static bool handleEnvious (Creature src)
		{
			if (src != null)
			{
				// The boolean gender argument is false here and true in handleLustful; otherwise
				// the two handlers are the same.
				Creature creature = Singletons.area.getNearestCreatureOfGender (src, false, 16);

				SoundDefines.playSound (Sound.Envious, src);

				return moveTowards (src, creature);
			}

			return false;
		}

		public static bool handleFrenzied (Creature src)
		{
			if (src != null)
			{
				Creature creature = Singletons.area.getNearestCreature (src, 16);

				SoundDefines.playSound (Sound.Frenzied, src);

				return moveTowards (src, creature);
			}

			return false;
		}
		
		public static bool handleReckless (Creature src)
		{
			if (src != null)
			{
				Creature creature = Singletons.area.getNearestEnemy (src, 16);
				
				SoundDefines.playSound (Sound.Reckless, src);

				return moveTowards (src, creature);
			}
			
			return false;
		}

		public static bool handleGreedy (Creature src)
		{
			if (src != null)
			{
				Item item = Singletons.area.getTopItem (src.getX (), src.getY ());

				if (item != null)
				{
					// Looting the item underfoot returns false without waiting for an animation.
					// Otherwise the creature heads for the nearest item within 6, or the nearest
					// enemy within 16 if there is none.
					Actions.lootItem (src, item, null, true);

					return false;
				}
				else
				{
					item = Singletons.area.getNearestItem (src, 6);

					SoundDefines.playSound (Sound.Greedy, src);

					if (item != null)
					{
						return moveTowards (src, item);
					}
					else
					{
						Creature enemy = Singletons.area.getNearestEnemy (src, 16);

						return moveTowards (src, enemy);
					}
				}
			}

			return false;
		}

		public static bool handleLustful (Creature src)
		{
			if (src != null)
			{
				Creature creature = Singletons.area.getNearestCreatureOfGender (src, true, 16);
				
				SoundDefines.playSound (Sound.Lustful, src);

				return moveTowards (src, creature);
			}
			
			return false;
		}

		private static bool moveTowards (Creature src, Item dst)
		{
			return dst != null && moveTowards (src, dst.getLocation ());
		}
		
		private static bool moveTowards (Creature src, Creature dst)
		{
			return dst != null && moveTowards (src, dst.getLocation ());
		}
		
		/// <summary>
		/// Steps one tile along the shortest path; entry 1 is the first step. Returns false when no
		/// path exists.
		/// </summary>
		private static bool moveTowards (Creature src, Location dst)
		{
			if (src != null && dst != null)
			{
				List <Location> path = getShortestPath (src, src.getX (), src.getY (), dst.x, dst.y);
				
				if (path != null)
				{
					Location location = path [1];
					int dx = location.x - src.getX ();
					int dy = location.y - src.getY ();
					
					return move (src, dx, dy);
				}
			}
			
			return false;
		}

		private static bool moveAwayFrom (Creature src, Creature dst, bool ignoreTraps = false)
		{
			if (src != null && dst != null)
			{
				// The offset points from dst to src, which is the direction getRunAwayLocation is
				// asked to follow.
				int dx = src.getX () - dst.getX ();
				int dy = src.getY () - dst.getY ();

				return moveAwayFrom (src, dx, dy, ignoreTraps);
			}

			return false;
		}

		private static bool moveAwayFrom (Creature src, int dx, int dy, bool ignoreTraps = false)
		{
			if (src != null)
			{
				// The run-away tile replaces the direction vector, so move receives a real
				// neighbouring offset.
				Location runLocation = Singletons.area.getRunAwayLocation (src.getX (), src.getY (), dx, dy, ignoreTraps);
				
				if (runLocation != null)
				{
					dx = runLocation.x - src.getX ();
					dy = runLocation.y - src.getY ();

					return move (src, dx, dy);
				}
			}

			return false;
		}

		private static bool move (Creature src, int dx, int dy, long talent = 0, bool confuse = true)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Item mainHandItem = src.getMainHandItem ();
				Item offhandItem = src.getOffhandItem ();

				// Tile effects only matter when the destination holds no creature; moving onto a
				// creature goes straight to Actions.move.
				if (Singletons.area.getCreature (thatX, thatY) == null)
				{
					Tile tile = Singletons.area.getTile (thatX, thatY);

					if (!src.isStrider ())
					{
						if (tile is Trap || tile is Trigger)
						{
							// A visible trap or trigger with a use difficulty other than 16 is
							// used from the neighbouring tile instead of being stepped on, and the
							// move reports false. Striders skip this.
							if (tile.isVisible () && tile is Usable && ((Usable) tile).getUseDifficulty (src) != 16)
							{
								Actions.use (src, dx, dy);

								return false;
							}
						}
					}

					if (tile != null && tile is Lever)
					{
						// Pulling a lever ends the errand: the Target is cleared and the area is
						// repainted.
						Actions.use (src, dx, dy);
						src.setTarget (null);
						Singletons.areaAnim.repaint ();

						return false;
					}
				}

				// Talents are chosen only when no talent was passed in, so SNEAK keeps
				// SILENT_MOVE. The checks run in order and a later one can replace an earlier
				// choice, with BLADE_FLURRY checked last.
				if (talent == 0 && src.getEnergy () > 0 && mainHandItem is Weapon && !src.isPolymorphed () && !Actions.isSwimming (src))
				{
					// Use melee talents when possible.

					Weapon weapon = (Weapon) mainHandItem;

					if (src.isTalentKnown (Talents.CRUSHING_BLOW))
					{
						if (weapon.isMedium () || weapon.isLarge ())
						{
							if (src.getStrengthModifier () > 0)
							{
								talent = Talents.CRUSHING_BLOW;
							}
						}
					}

					if (src.isTalentKnown (Talents.KILLING_BLOW))
					{
						if (weapon.isMedium () || weapon.isLarge ())
						{
							if (src.getStrengthModifier () > 0)
							{
								// KILLING_BLOW takes the slot when nothing is chosen yet, and
								// otherwise replaces CRUSHING_BLOW on a 50 in 100 roll.
								if (talent == 0 || RNG.random (100) >= 50)
								{
									talent = Talents.KILLING_BLOW;
								}
							}
						}
					}

					if (src.isTalentKnown (Talents.SWEEPING_BLOW))
					{
						if (weapon.isMedium () || weapon.isLarge ())
						{
							if (src.getStrengthModifier () > 0)
							{
								// Creatures within 1 of the destination tile are counted. Sweeping
								// blow is chosen only when at least one is an enemy and none is a
								// friend.
								List <Creature> nearby = Singletons.area.getCreaturesWithin (thatX, thatY, 1, false, false);

								if (nearby != null)
								{
									int numberFriends = 0;
									int numberEnemies = 0;

									for (int index = 0; index < nearby.Count; ++index)
									{
										Creature creature = nearby [index];

										if (creature.isFriend (src))
										{
											++numberFriends;
										}

										if (creature.isEnemy (src))
										{
											++numberEnemies;
										}
									}

									if (numberFriends == 0 && numberEnemies > 0)
									{
										talent = Talents.SWEEPING_BLOW;
									}
								}
							}
						}
					}

					if (src.isTalentKnown (Talents.SHIELD_BASH) && offhandItem != null && offhandItem is Shield)
					{
						// SHIELD_BASH needs a Shield in the off-hand and, like killing blow,
						// replaces an earlier choice half the time.
						if (talent == 0 || RNG.random (100) >= 50)
						{
							talent = Talents.SHIELD_BASH;
						}
					}

					if (src.isTalentKnown (Talents.BLADE_FLURRY) && src.getAgilityModifier () > 0)
					{
						// BLADE_FLURRY needs a positive agility modifier and either two small
						// weapons or a medium main-hand weapon. It overrides any earlier choice.
						if ((weapon.isSmall () && offhandItem != null && offhandItem is Weapon && ((Weapon) offhandItem).isSmall ()) || weapon.isMedium ())
						{
							talent = Talents.BLADE_FLURRY;
						}
					}
				}

				// Returns true only when Actions.move reports that it is waiting for an animation.
				return Actions.move (src, dx, dy, talent, confuse) == ActionState.WaitForAnim;
			}

			return false;
		}

		private static bool jumpAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;

				// Only straight offsets are jumped. A vertical offset with negative dy keeps the
				// North default, positive dy gives South, and horizontal offsets give West or East
				// by sign.
				if ((dx != 0 && dy == 0) || (dx == 0 && dy != 0))
				{
					Direction direction = Direction.North;

					if (dx == 0 && dy > 0)
					{
						direction = Direction.South;
					}
					else if (dx < 0)
					{
						direction = Direction.West;
					}
					else if (dx > 0)
					{
						direction = Direction.East;
					}

					// The final boolean passed to Actions is true when the player can see either
					// the jumper or the landing tile, the same test the other act helpers use.
					if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
					{
						return Actions.jumpAt (src, direction, true) == ActionState.WaitForAnim;
					}
					else
					{
						return Actions.jumpAt (src, direction, false) == ActionState.WaitForAnim;
					}
				}
			}

			return false;
		}

		private static bool chargeAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					// The charge targets the tile at the decision offset, with the same
					// player-visibility flag as the other helpers.
					return Actions.chargeAt (src, thatX, thatY, true) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.chargeAt (src, thatX, thatY, false) == ActionState.WaitForAnim;
				}
			}

			return false;
		}

		/// <summary>
		/// The spell is chosen at random from those that fit. When a spell cannot find a valid
		/// location, this is tried again with that spell excluded. ignoreSpell collects every
		/// excluded spell, so a failing spell is not chosen again. When nothing fits, the creature
		/// rests.
		/// </summary>
		private static bool castAt (Creature src, int dx, int dy, long ignoreSpell = 0)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Creature enemy = Singletons.area.getCreature (thatX, thatY);
				// getRandomDamageSpell returns 0 when no creature stands on the target tile, so
				// enemy is non-null in every branch below.
				long damageSpell = getRandomDamageSpell (src, enemy, ignoreSpell);

				if (damageSpell > 0)
				{
					if (damageSpell == Spells.MIRROR_IMAGE)
					{
						// The mirror image location is searched within 3 of the midpoint between
						// src and the target. Integer division rounds toward zero, so an offset of
						// (7,-3) searches around src plus (3,-1).
						Location location = Spells.getMirrorImageLocation (src.getX () + (dx / 2), src.getY () + (dy / 2), 3);

						if (location != null)
						{
							thatX = location.x;
							thatY = location.y;
						}
						else
						{
							// Each retry ORs one more spell into ignoreSpell, so the candidate
							// list shrinks every time and the recursion ends once it is empty and
							// the creature rests.
							return castAt (src, dx, dy, ignoreSpell | Spells.MIRROR_IMAGE);
						}
					}
					else if (damageSpell == Spells.PLANE_SHIFT)
					{
						Location location = Spells.getPlaneShiftLocation (src.getX (), src.getY (), thatX, thatY, 6);

						if (location != null)
						{
							thatX = location.x;
							thatY = location.y;
						}
						else
						{
							return castAt (src, dx, dy, ignoreSpell | Spells.PLANE_SHIFT);
						}
					}
					else if (damageSpell == Spells.SUMMON_DAEMON
					         || damageSpell == Spells.SUMMON_BEASTS
					         || damageSpell == Spells.ABYSSAL_CLAW
					         || damageSpell == Spells.LURKER)
					{
						// Summons are placed within 2 of the target tile. Without room, the spell
						// is excluded and another is drawn.
						Location location = Spells.getSummonLocation (src, src.getX () + dx, src.getY () + dy, 2);
						
						if (location != null)
						{
							thatX = location.x;
							thatY = location.y;
						}
						else
						{
							return castAt (src, dx, dy, ignoreSpell | damageSpell);
						}
					}
					else if (damageSpell == Spells.FUNGAL_BURST)
					{
						List <Location> locations = Singletons.area.getLocationsWithinRadius (enemy.getX (), enemy.getY (), 1, false, false);

						if (locations != null)
						{
							List <Location> validLocations = new List <Location>();

							for (int index = 0; index < locations.Count; ++index)
							{
								Location location = locations [index];

								if (Singletons.area.getTile (location.x, location.y) is Shroom)
								{
									if (AI.canSee (src, location.x, location.y))
									{
										validLocations.Add (location);
									}
								}
							}

							// One shroom tile that src can see is picked at random as the burst
							// point.
							if (validLocations.Count > 0)
							{
								Location location = validLocations [RNG.random (validLocations.Count)];

								thatX = location.x;
								thatY = location.y;
							}
							else
							{
								return castAt (src, dx, dy, ignoreSpell | damageSpell);
							}
						}
					}

					// For self-cast spells the computed tile is not used, so coordinates changed
					// above do not matter for them.
					if (Spells.getTargetType (damageSpell) == TargetType.Self)
					{
						// Do not use the relative directions on self-casting spells.

						return Actions.selfCastSpell (src, damageSpell) == ActionState.WaitForAnim;
					}
					else
					{
						if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
						{
							return Actions.castSpellAt (src, thatX, thatY, damageSpell) == ActionState.WaitForAnim;
						}
						else
						{
							return Actions.castSpellAt (src, thatX, thatY, damageSpell, false) == ActionState.WaitForAnim;
						}
					}
				}
				else
				{
					Actions.rest (src);
				}
			}

			return false;
		}

		private static bool blinkAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Creature enemy = Singletons.area.getCreature (thatX, thatY);

				if (enemy != null)
				{
					// Repeats canBlinkAt's choice of landing tile. If the path length or
					// visibility test fails now, the spell is cast at the enemy's own tile
					// instead.
					List <Location> path = getShortestPath (src, src.getX (), src.getY (), enemy.getX (), enemy.getY ());

					if (path != null && path.Count > 4 && path.Count <= 8)
					{
						Location location = path [path.Count - 2];

						if (location != null)
						{
							if (canSee (src, location.x, location.y))
							{
								thatX = location.x;
								thatY = location.y;
							}
						}
					}
				}
				else
				{
					// No creature at the offset means there is nothing to blink toward, so the
					// turn is spent resting.
					Actions.rest (src);

					return false;
				}

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					return Actions.castSpellAt (src, thatX, thatY, Spells.PLANE_SHIFT) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.castSpellAt (src, thatX, thatY, Spells.PLANE_SHIFT, false) == ActionState.WaitForAnim;
				}
			}
			
			return false;
		}

		private static bool healAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Creature friend = Singletons.area.getCreature (thatX, thatY);
				// The heal is drawn against whatever creature stands at the offset. With none
				// there, getRandomHealSpell returns 0 and the caster rests.
				long healSpell = getRandomHealSpell (src, friend);

				if (healSpell > 0)
				{
					if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
					{
						return Actions.castSpellAt (src, thatX, thatY, healSpell) == ActionState.WaitForAnim;
					}
					else
					{
						return Actions.castSpellAt (src, thatX, thatY, healSpell, false) == ActionState.WaitForAnim;
					}
				}
				else
				{
					Actions.rest (src);
				}
			}
			
			return false;
		}

		private static bool buffAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Creature friend = Singletons.area.getCreature (thatX, thatY);
				// Works like healAt, but draws from the buff list.
				long buffSpell = getRandomBuffSpell (src, friend);

				if (buffSpell > 0)
				{
					if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
					{
						return Actions.castSpellAt (src, thatX, thatY, buffSpell) == ActionState.WaitForAnim;
					}
					else
					{
						return Actions.castSpellAt (src, thatX, thatY, buffSpell, false) == ActionState.WaitForAnim;
					}
				}
				else
				{
					Actions.rest (src);
				}
			}
			
			return false;
		}

		private static bool shootAt (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				long talent = 0;

				if (src.getEnergy () > 0 && !src.isPolymorphed () && !src.isShapeshifted () && !Actions.isSwimming (src))
				{
					// Use ranged talents when possible.

					if (src.isTalentKnown (Talents.AIMED_SHOT))
					{
						talent = Talents.AIMED_SHOT;
					}

					if (src.isTalentKnown (Talents.STEADY_SHOT))
					{
						if (talent == 0 || System.Math.Abs (dx) >= 6 || System.Math.Abs (dy) >= 6)
						{
							talent = Talents.STEADY_SHOT;
						}
					}

					if (src.isTalentKnown (Talents.MULTI_SHOT))
					{
						// This test only fails when the offset is (0,0), so in practice MULTI_SHOT
						// depends on the neighbour count.
						if (System.Math.Abs (dx) >= 1 || System.Math.Abs (dy) >= 1)
						{
							List<Creature> nearby = Singletons.area.getCreaturesWithin (thatX, thatY, 1, false, false);

							if (nearby != null)
							{
								int numberFriends = 0;
								int numberEnemies = 0;
								
								for (int index = 0; index < nearby.Count; ++index)
								{
									Creature creature = nearby[index];
									
									if (creature.isFriend (src))
									{
										++numberFriends;
									}
									
									if (creature.isEnemy (src))
									{
										++numberEnemies;
									}
								}
								
								if (numberFriends == 0 && numberEnemies > 0)
								{
									talent = Talents.MULTI_SHOT;
								}
							}
						}
					}
				}

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					return Actions.shootAt (src, thatX, thatY, talent) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.shootAt (src, thatX, thatY, talent, false) == ActionState.WaitForAnim;
				}
			}

			return false;
		}

		private static bool throwAt (Creature src, int dx, int dy, Item item)
		{
			if (src != null && item != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				long talent = 0;

				// DEADLY_THROW is applied whenever it is known and the thrower has energy, is not
				// polymorphed or shapeshifted, and is not swimming.
				if (src.getEnergy () > 0 && !src.isPolymorphed () && !src.isShapeshifted () && !Actions.isSwimming (src))
				{
					if (src.isTalentKnown (Talents.DEADLY_THROW))
					{
						talent = Talents.DEADLY_THROW;
					}
				}

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					return Actions.throwAt (src, thatX, thatY, item, talent, true) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.throwAt (src, thatX, thatY, item, talent, false) == ActionState.WaitForAnim;
				}
			}

			return false;
		}

		private static bool equipItem (Creature src)
		{
			if (src != null)
			{
				int deltaX = System.Math.Abs (src.getX () - Singletons.player.getX ());
				int deltaY = System.Math.Abs (src.getY () - Singletons.player.getY ());
				// Log messages are requested only when src is within 8 tiles of the player on both
				// axes; the same test appears in equipArrows and lootItem.
				bool printLog = deltaX <= 8 && deltaY <= 8;
				ItemArray inventory = src.getItemArray ();
				Item mainHandItem = src.getMainHandItem ();
				Item offhandItem = src.getOffhandItem ();
				bool itemIsSmall = false;
				bool itemIsTwoHanded = false;

				if (mainHandItem != null && mainHandItem is Weapon)
				{
					Weapon mainWeapon = (Weapon) mainHandItem;
					
					itemIsSmall = mainWeapon.isSmall ();
					itemIsTwoHanded = mainWeapon.isTwoHanded ();
				}

				// Reserve unused main hand weapon slot for rangers.

				if (mainHandItem == null)
				{
					// With an empty main hand, a ranged non-caster on its primary set takes a
					// ranged weapon first. Talent-preferred melee sizes come next, then any melee
					// weapon.
					if (!src.isCaster () && src.isRanged () && src.getEquipment ().isPrimaryWeaponSet () && inventory.containsRangedWeapons ())
					{
						return Actions.equipItem (src, inventory.getFirstRangedWeapon (), false, printLog);
					}

					if (src.isTalentKnown (Talents.SWEEPING_BLOW) && !itemIsTwoHanded && inventory.containsLargeMeleeWeapons ())
					{
						return Actions.equipItem (src, inventory.getFirstLargeMeleeWeapon (), false, printLog);
					}
						
					if ((src.isTalentKnown (Talents.CRUSHING_BLOW) || src.isTalentKnown (Talents.KILLING_BLOW)) && inventory.containsMediumMeleeWeapons ())
					{
						return Actions.equipItem (src, inventory.getFirstMediumMeleeWeapon (), false, printLog);
					}

					if (inventory.containsMeleeWeapons ())
					{
						return Actions.equipItem (src, inventory.getFirstMeleeWeapon (), false, printLog);
					}
				}

				// From here the order matches canEquipItems, except that armour is tried before
				// the helmet. Each call equips at most one item per turn.
				if (src.isTalentKnown (Talents.SWEEPING_BLOW) && !itemIsTwoHanded && offhandItem == null && inventory.containsLargeMeleeWeapons ())
				{
					return Actions.equipItem (src, inventory.getFirstLargeMeleeWeapon (), false, printLog);
				}

				if ((src.isTalentKnown (Talents.CRUSHING_BLOW) || src.isTalentKnown (Talents.KILLING_BLOW)) && itemIsSmall && inventory.containsMediumMeleeWeapons ())
				{
					return Actions.equipItem (src, inventory.getFirstMediumMeleeWeapon (), false, printLog);
				}

				if (src.isTalentKnown (Talents.DUAL_WIELD))
				{
					if (itemIsTwoHanded && inventory.containsSmallMeleeWeapons ())
					{
						return Actions.equipItem (src, inventory.getFirstSmallMeleeWeapon (), false, printLog);
					}

					if (itemIsSmall && offhandItem == null && inventory.containsSmallMeleeWeapons ())
					{
						// The third argument to Actions.equipItem is true only for a small weapon
						// added beside another small weapon, and for the second ring slot.
						return Actions.equipItem (src, inventory.getFirstSmallMeleeWeapon (), true, printLog);
					}
				}

				if (src.isTalentKnown (Talents.SHIELD_BASH) || src.isMelee ())
				{
					if (!itemIsTwoHanded && offhandItem == null && inventory.containsShields ())
					{
						return Actions.equipItem (src, inventory.getFirstShield (), false, printLog);
					}
				}

				if (src.getEquippedItem (Equipment.ARMOUR) == null && inventory.containsArmours ())
				{
					return Actions.equipItem (src, inventory.getFirstArmour (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.HELMET) == null && inventory.containsHelmets ())
				{
					return Actions.equipItem (src, inventory.getFirstHelmet (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.SPAULDERS) == null && inventory.containsSpaulders ())
				{
					return Actions.equipItem (src, inventory.getFirstSpaulders (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.VAMBRACES) == null && inventory.containsVambraces ())
				{
					return Actions.equipItem (src, inventory.getFirstVambraces (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.GLOVES) == null && inventory.containsGloves ())
				{
					return Actions.equipItem (src, inventory.getFirstGloves (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.BOOTS) == null && inventory.containsBoots ())
				{
					return Actions.equipItem (src, inventory.getFirstBoots (), false, printLog);
				}

				if (src.getEquippedItem (Equipment.AMULET) == null)
				{
					Amulet amulet = (Amulet) inventory.getFirstAmulet (true);

					if (amulet != null && (amulet.getEffect () & Amulets.CURSE_MASK) == 0)
					{
						return Actions.equipItem (src, amulet, false, printLog);
					}
				}

				if (src.getEquippedItem (Equipment.RING_1) == null)
				{
					Ring ring = (Ring) inventory.getFirstRing (true);

					if (ring != null && (ring.getEffect () & 6301952L) == 0)
					{
						return Actions.equipItem (src, ring, false, printLog);
					}
				}

				if (src.getEquippedItem (Equipment.RING_2) == null)
				{
					Ring ring = (Ring) inventory.getFirstRing (true);

					if (ring != null && (ring.getEffect () & 6301952L) == 0)
					{
						return Actions.equipItem (src, ring, true, printLog);
					}
				}
			}

			return false;
		}

		private static bool equipArrows (Creature src)
		{
			if (src != null)
			{
				int deltaX = System.Math.Abs (src.getX () - Singletons.player.getX ());
				int deltaY = System.Math.Abs (src.getY () - Singletons.player.getY ());
				bool printLog = deltaX <= 8 && deltaY <= 8;
				ItemArray inventory = src.getItemArray ();
				Item mainHandItem = src.getMainHandItem ();

				if (mainHandItem != null && mainHandItem is Weapon)
				{
					Weapon weapon = (Weapon) mainHandItem;

					if (weapon.isRanged ())
					{
						if (weapon.usesArrows () && inventory.containsArrows ())
						{
							// Arrows are checked before bolts, but the weapon accepts only the
							// matching kind.
							return Actions.equipItem (src, inventory.getFirstArrows (), false, printLog);
						}
						else if (weapon.usesBolts () && inventory.containsBolts ())
						{
							return Actions.equipItem (src, inventory.getFirstBolts (), false, printLog);
						}
					}
				}
			}

			return false;
		}

		private static bool lootItem (Creature src)
		{
			// Illusions never loot.
			if (src != null && !src.isIllusion ())
			{
				int deltaX = System.Math.Abs (src.getX () - Singletons.player.getX ());
				int deltaY = System.Math.Abs (src.getY () - Singletons.player.getY ());
				bool printLog = deltaX <= 8 && deltaY <= 8;
				int hunger = src.getHunger ();
				int thirst = src.getThirst ();
				bool hungry = Hunger.isFamished (hunger) || Hunger.isStarving (hunger) || Hunger.isHungry (hunger);
				bool thirsty = Thirst.isParched (thirst) || Thirst.isDehydrated (thirst) || Thirst.isThirsty (thirst);
				List <Item> items = Singletons.area.getItems (src.getX (), src.getY ());

				if (items != null && items.Count > 0)
				{
					// A hungry or thirsty creature first takes food that meets its need.
					if (hungry || thirsty)
					{
						for (int index = 0; index < items.Count; ++index)
						{
							Item item = items [index];

							if (item is Food)
							{
								if (hungry && ((Food) item).getHungerRegen ().getValue () > 0)
								{
									return Actions.lootItem (src, item, null, printLog);
								}
										
								if (thirsty && ((Food) item).getThirstRegen ().getValue () > 0)
								{
									return Actions.lootItem (src, item, null, printLog);
								}
							}
						}
					}

					// Next an unarmed creature takes a melee weapon; after that, any weapon.
					if (src.getMainHandItem () == null)
					{
						for (int index = 0; index < items.Count; ++index)
						{
							Item item = items [index];

							if (item is Weapon && ((Weapon) item).isMelee ())
							{
								return Actions.lootItem (src, item, null, printLog);
							}
						}
					}

					// Each item is then checked against empty equipment slots. The first item that
					// fills one is looted: an off-hand Shield for non-ranged non-casters, or Arrow
					// for ranged creatures.
					for (int index = 0; index < items.Count; ++index)
					{
						Item item = items [index];

						if (src.getMainHandItem () == null && (item is Weapon))
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getOffhandItem () == null)
						{
							if ((!src.isRanged () && !src.isCaster () && item is Shield) || (src.isRanged () && item is Arrow))
							{
								return Actions.lootItem (src, item, null, printLog);
							}
						}

						if (src.getEquippedItem (Equipment.ARMOUR) == null && item is Armour && ((Armour) item).isArmour ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.HELMET) == null && item is Armour && ((Armour) item).isHelmet ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.SPAULDERS) == null && item is Addon && ((Addon) item).isSpaulders ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.VAMBRACES) == null && item is Addon && ((Addon) item).isVambraces ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.GLOVES) == null && item is Addon && ((Addon) item).isGloves ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.BOOTS) == null && item is Addon && ((Addon) item).isBoots ())
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.AMULET) == null && item is Amulet)
						{
							return Actions.lootItem (src, item, null, printLog);
						}

						if (src.getEquippedItem (Equipment.RING_1) == null || src.getEquippedItem (Equipment.RING_2) == null)
						{
							if (item is Ring)
							{
								return Actions.lootItem (src, item, null, printLog);
							}
						}
					}

					// If nothing fits a need, a random item from the pile is looted, so LOOT on a
					// non-empty tile always attempts something.
					return Actions.lootItem (src, items [RNG.random (items.Count)], null, printLog);
				}
			}
			
			return false;
		}

		private static bool eatFood (Creature src)
		{
			if (src != null)
			{
				int x = src.getX ();
				int y = src.getY ();
				int hunger = src.getHunger ();
				int thirst = src.getThirst ();
				bool hungry = Hunger.isFamished (hunger) || Hunger.isStarving (hunger) || Hunger.isHungry (hunger);
				bool thirsty = Thirst.isParched (thirst) || Thirst.isDehydrated (thirst) || Thirst.isThirsty (thirst);

				// Humanoids only eat from their own inventory. Others eat from the floor, in
				// order: a corpse, then a shroom tile, then the first Food item.
				if (src.isHumanoid ())
				{
					// Use food if available.

					if (hungry && src.getItemArray ().containsHungerRegenFood ())
					{
						return Actions.useItem (src, src.getItemArray ().getFirstHungerRegenFood ());
					}
					else if (thirsty && src.getItemArray ().containsThirstRegenFood ())
					{
						return Actions.useItem (src, src.getItemArray ().getFirstThirstRegenFood ());
					}
				}
				else
				{
					// Check for corpses.

					Creature corpse = Singletons.area.getDeadCreature (x, y);

					if (corpse != null)
					{
						// The corpse is removed, and a Blood tile and splash mark the spot. Like
						// the shroom and food cases, eating sets both hunger and thirst to
						// SATIATED.
						Singletons.area.removeCreature (corpse);
						Singletons.area.addTile (new Blood (), x, y, false);

						src.setHungerLevel (Hunger.SATIATED);
						src.setThirstLevel (Thirst.SATIATED);

						ParticleEffects.showBloodSplash (x, y);
						Singletons.gameScreen.showCombatText (Localization.getString (StrCat.CombatTexts, "Nom"), ColorDefines.GREEN, x, y, 1000);

						return true;
					}

					// Check for mushrooms.

					Tile tile = Singletons.area.getTile (x, y);

					if (tile != null && tile is Shroom)
					{
						Singletons.area.removeTile (tile);

						src.setHungerLevel (Hunger.SATIATED);
						src.setThirstLevel (Thirst.SATIATED);

						Singletons.areaAnim.explodeOverlayTile (x, y, tile.getImageIndex ());
						Singletons.gameScreen.showCombatText (Localization.getString (StrCat.CombatTexts, "Nom"), ColorDefines.GREEN, x, y, 1000);

						return true;
					}

					// Check for food items.

					List <Item> items = Singletons.area.getItems (x, y);

					if (items != null && items.Count > 0)
					{
						for (int index = 0; index < items.Count; ++index)
						{
							Item item = items [index];

							if (item is Food)
							{
								Singletons.area.removeItem (item);

								src.setHungerLevel (Hunger.SATIATED);
								src.setThirstLevel (Thirst.SATIATED);
								Singletons.gameScreen.showCombatText (Localization.getString (StrCat.CombatTexts, "Nom"), ColorDefines.GREEN, x, y, 1000);

								return true;
							}
						}
					}
				}
			}

			return false;
		}
		
		private static bool zapWandAt (Creature src, int dx, int dy, Wand wand)
		{
			if (src != null && wand != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					// The wand was chosen and its charges checked in act; the visibility flag is
					// set as in the other helpers.
					return Actions.zapWandAt (src, wand, thatX, thatY) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.zapWandAt (src, wand, thatX, thatY, false) == ActionState.WaitForAnim;
				}
			}

			return false;
		}

		private static bool castScrollAt (Creature src, int dx, int dy, Scroll scroll)
		{
			if (src != null && scroll != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;

				// TELEPORT uses the plane shift search within 6, and the summon scrolls look for a
				// summon tile within 2. When no tile is found, the scroll is read at the original
				// target tile.
				if (scroll.getEffect () == Scrolls.TELEPORT)
				{
					Location location = Spells.getPlaneShiftLocation (src.getX (), src.getY (), thatX, thatY, 6);

					if (location != null)
					{
						thatX = location.x;
						thatY = location.y;
					}
				}
				else if (scroll.getEffect () == Scrolls.SUMMONING || scroll.getEffect () == Scrolls.DISORDER)
				{
					Location location = Spells.getSummonLocation (src, src.getX () + dx, src.getY () + dy, 2);

					if (location != null)
					{
						thatX = location.x;
						thatY = location.y;
					}
				}
				else if (scroll.getEffect () == Scrolls.GIMMIEDAT)
				{
					// GIMMIEDAT first unequips src's own main-hand and off-hand items, before the
					// scroll is read.
					Actions.unequipItem (src, src.getMainHandItem (), false, false);
					Actions.unequipItem (src, src.getOffhandItem (), false, false);
				}
				else if (scroll.getEffect() == Scrolls.BOOMSHROOM || scroll.getEffect() == Scrolls.FORESTATION)
				{
					List<Location> locations = Singletons.area.getLocationsWithinRadius(src.getX () + dx, src.getY () + dy, 1, false, false);
					
					if (locations != null)
					{
						List<Location> validLocations = new List<Location>();
						
						for (int index = 0; index < locations.Count; ++index)
						{
							Location location = locations[index];
							
							if (Singletons.area.getTile(location.x, location.y) is Shroom)
							{
								// Shroom scrolls retarget to a random shroom tile that src can see
								// next to the target. Without one, the original tile is kept.
								if (canSee (src, location.x, location.y))
								{
									validLocations.Add(location);
								}
							}
						}
						
						if (validLocations.Count > 0)
						{
							Location location = validLocations [RNG.random(validLocations.Count)];
							
							thatX = location.x;
							thatY = location.y;
						}
					}
				}

				if (AI.canSee (Singletons.player, src) || AI.canSee (Singletons.player, thatX, thatY))
				{
					return Actions.castScrollAt (src, scroll, thatX, thatY) == ActionState.WaitForAnim;
				}
				else
				{
					return Actions.castScrollAt (src, scroll, thatX, thatY, false) == ActionState.WaitForAnim;
				}
			}

			return false;
		}

		private static bool drinkPotion (Creature src)
		{
			if (src != null)
			{
				int deltaX = System.Math.Abs (src.getX () - Singletons.player.getX ());
				int deltaY = System.Math.Abs (src.getY () - Singletons.player.getY ());
				Potion potion = null;

				// Potions are chosen by priority: antidote for poison or disease, healing, energy,
				// swiftness, clotting, then the first potion of any kind.
				if (src.isPoisoned () || src.isDiseased ())
				{
					Item item = src.getItemArray ().getFirstItem (Potions.getName (Potions.ANTIDOTE));

					if (item != null && item is Potion)
					{
						potion = (Potion) item;
					}
				}

				if (potion == null)
				{
					if (src.getHealth () < src.getMaxHealth ())
					{
						Item item = src.getItemArray ().getFirstItem (Potions.getName (Potions.HEALING));

						if (item != null && item is Potion)
						{
							potion = (Potion) item;
						}
					}
				}

				if (potion == null)
				{
					if (src.getEnergy () < src.getMaxEnergy ())
					{
						Item item = src.getItemArray ().getFirstItem (Potions.getName (Potions.ENERGY));

						if (item != null && item is Potion)
						{
							potion = (Potion) item;
						}
					}
				}

				if (potion == null)
				{
					if (!src.isFast ())
					{
						Item item = src.getItemArray ().getFirstItem (Potions.getName (Potions.SWIFTNESS));

						if (item != null && item is Potion)
						{
							potion = (Potion) item;
						}
					}
				}

				if (potion == null)
				{
					if (src.isBleeding ())
					{
						Item item = src.getItemArray ().getFirstItem (Potions.getName (Potions.CLOTTING));

						if (item != null && item is Potion)
						{
							potion = (Potion) item;
						}
					}
				}

				if (potion == null)
				{
					Item item = src.getItemArray ().getFirstItemByType (ItemType.Potion);

					if (item != null && item is Potion)
					{
						potion = (Potion) item;
					}
				}

				if (potion != null)
				{
					// The potion leaves the inventory only when consume reports true.
					if (potion.consume (src))
					{
						src.getItemArray ().removeItem (potion);
					}

					if (deltaX <= 8 && deltaY <= 8)
					{
						// The Gulp text is shown near the player and skipped for potions with a
						// POISON_MASK bit.
						if ((potion.getEffect () & Potions.POISON_MASK) == 0)
						{
							Singletons.gameScreen.showCombatText (Localization.getString (StrCat.CombatTexts, "Gulp"), ColorDefines.GREEN, src.getX (), src.getY (), 1000);
						}
					}

					return true;
				}
			}

			return false;
		}

		private static bool crushTarget (Creature src, int dx, int dy)
		{
			if (src != null)
			{
				int thatX = src.getX () + dx;
				int thatY = src.getY () + dy;
				Location location = null;
				Creature enemy = Singletons.area.getCreature (thatX, thatY);

				if (enemy != null && enemy != src)
				{
					// Each crush costs one energy and always returns false, so the caller never
					// waits for an animation from it.
					src.adjustEnergy (-1);

					int roll = Dice.roll ("D6");

					// A natural 6 at full health is turned into a 1.
					if (roll == 6 && src.getHealth () == src.getMaxHealth ())
					{
						roll = 1;
					}

					// Don't spawn anything above the path.

					if (enemy.getX () < 14 || enemy.getX () > 20 || enemy.getY () > 22)
					{
						// When the enemy stands outside the fixed rectangle tested above, the roll
						// is forced. At full health on a known tile, it becomes 3 on an even
						// TURNS_PLAYED count and 5 on an odd one; otherwise it becomes 6.
						if (Singletons.area.isKnown (src.getX (), src.getY ()) && src.getHealth () == src.getMaxHealth ())
						{
							if ((Statistics.get (Statistic.TURNS_PLAYED) % 2) == 0)
							{
								roll = 3;
							}
							else
							{
								roll = 5;
							}
						}
						else
						{
							roll = 6;
						}
					}

					// Don't spawn anything close to the goal.

					if (roll == 1 && enemy.getY () <= 12)
					{
						// A boulder roll against an enemy at y 12 or less becomes a lasher roll
						// instead.
						roll = 5;
					}

					switch (roll)
					{
						// Create boulders.

						case 1:
						{
							Boulder.dropBoulder (enemy.getX (), enemy.getY ());

							ParticleEffects.showSpellEffect (Spells.GEOMANCY, src.getX (), src.getY () - 1, false);
							ParticleEffects.showSpellEffect (Spells.GEOMANCY, enemy.getX (), enemy.getY (), false);
							Singletons.areaAnim.repaint ();

							break;
						}

						// Create spawners.

						case 2:
						case 3:
						{
							// Spawners appear on a random tile within 2 of the player, and any
							// dead creatures there are removed first. If no tile is found, nothing
							// happens.
							location = Singletons.area.getRandomLocationWithin (Singletons.player.getX (), Singletons.player.getY (), 2, false, false);
							
							if (location == null)
							{
								break;
							}
							
							ParticleEffects.showSpellEffect (Spells.GEOMANCY, src.getX (), src.getY () - 1, false);
							ParticleEffects.showSpellEffect (Spells.GEOMANCY, location.x, location.y, false);
							Singletons.area.removeAllDeadCreatures (location.x, location.y);
							Singletons.area.addTile (new Spawner (), location.x, location.y, false);
							Singletons.areaAnim.repaint ();

							break;
						}

						// Create lashers.

						case 4:
						case 5:
						{
							// Lashers appear on a random tile next to the player, not next to the
							// crushed enemy.
							location = Singletons.area.getRandomAdjacentLocation (Singletons.player.getX (), Singletons.player.getY ());

							if (location == null)
							{
								break;
							}

							ParticleEffects.showSpellEffect (Spells.MIRROR_IMAGE, src.getX (), src.getY () - 1, false);
							ParticleEffects.showSpellEffect (Spells.MIRROR_IMAGE, location.x, location.y, false);
							Monster.spawnLasher (null, location.x, location.y);
							Singletons.areaAnim.repaint ();

							break;
						}

						case 6:
						{
							int damage = 1;
							int health = src.getHealth ();
							int maxHealth = src.getMaxHealth ();

							ParticleEffects.showSpellEffect (Spells.HEALING_TOUCH, src.getX (), src.getY (), false);

							// Each tier adds one die as health falls. For example, with maximum
							// health 50 and health 25, the 40 and 30 thresholds are crossed but
							// not 20, so 3D6 is rolled and passed to adjustHealth.
							if (health < (4 * maxHealth) / 5)
							{
								ParticleEffects.showSpellEffect (Spells.HEALING_TOUCH, src.getX () - 1, src.getY () - 1, false);
								damage = 2;
							}
							
							if (health < (3 * maxHealth) / 5)
							{
								ParticleEffects.showSpellEffect (Spells.HEALING_TOUCH, src.getX () + 1, src.getY () - 1, false);
								damage = 3;
							}

							if (health < (2 * maxHealth) / 5)
							{
								ParticleEffects.showSpellEffect (Spells.HEALING_TOUCH, src.getX () - 1, src.getY () + 1, false);
								damage = 4;
							}
							
							if (health < maxHealth / 5)
							{
								ParticleEffects.showSpellEffect (Spells.HEALING_TOUCH, src.getX () + 1, src.getY () + 1, false);
								damage = 5;
							}

							int damageRoll = Dice.roll (damage + "D6");
							src.adjustHealth (damageRoll, null);

							break;
						}

						default:
						{
							break;
						}
					}
				}
			}

			return false;
		}
	}
}
