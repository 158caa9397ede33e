/*
 * Resolves ranged actions (bow shots, thrown items and spells aimed at a tile or at the caster)
 * and writes their combat-log messages. shootAt, throwAt and castSpellAt share one pattern: a fog
 * and visibility gate, a to-hit roll, a stray to a neighbouring tile on a failed roll, enemy
 * marking, a log line, and then a hand-off to the projectile animation, whose ActionState becomes
 * the result. selfCastSpell skips the animation and applies the spell on the spot. The print
 * helpers are the messages for where a projectile ends up; most log only when the player is
 * involved. Actions.castWarningShown is shared state between castSpellAt and selfCastSpell.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Utils;
using Rogue;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		/// <summary>
		/// Builds one log line for an arrow striking a creature. The suffix is picked first, in
		/// priority order. Full reflection needs some damage. Partial reflection needs half the
		/// damage, rounded down, to be above zero: combined damage 3 gives 1 and shows the suffix,
		/// while combined damage 1 gives 0 and keeps the plain ".". A zero total reads as resisted.
		/// The line is written only when the player shot or was hit.
		/// </summary>
		private static void printArrowHits(Creature src, Creature dst, Arrow arrow, Damage.Result damage, int result)
		{
			string msg = ".";
			if (damage.isReflected() && damage.getCombinedDamage() > 0)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but all damage is reflected back!");
			}
			else if (damage.isPartially() && damage.getCombinedDamage() / 2 > 0)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but half of the damage is reflected back!");
			}
			else if (damage.getCombinedDamage() == 0)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but all damage is resisted.");
			}
			if (src == Singletons.player || dst == Singletons.player)
			{
				// A failed roll means the arrow strayed from its aim, so dst is an unintended
				// victim and is named with its prefixed name rather than "the" name.
				if (Dice.isFailure(result))
				{
					if (damage.isCritical())
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and critically hits %s instead", new object[]
						{
							arrow.getTheName(true),
							dst.getPrefixedName(false)
						}) + msg, false);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and hits %s instead", new object[]
						{
							arrow.getTheName(true),
							dst.getPrefixedName(false)
						}) + msg, false);
					}
				}
				else if (damage.isCritical())
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s critically hits %s", new object[]
					{
						arrow.getTheName(true),
						dst.getTheName(false)
					}) + msg, false);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s hits %s", new object[]
					{
						arrow.getTheName(true),
						dst.getTheName(false)
					}) + msg, false);
				}
				// Any arrow that lands on the player sets this statistic back to zero, whoever
				// fired it.
				if (dst == Singletons.player)
				{
					Statistics.set(Statistic.UNTOUCHABLE_KILLS, 0);
				}
			}
		}

		/// <summary>
		/// Logs an arrow that struck no creature. Only the player's own shots are reported. A
		/// failed roll uses the onHit wording for the tile, and a hit uses onTheHit.
		/// </summary>
		private static void printArrowLands(Creature src, Arrow arrow, int result, int x, int y)
		{
			if (src == Singletons.player)
			{
				if (Dice.isFailure(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and lands on %s.", new object[]
					{
						arrow.getTheName(true),
						Singletons.area.onHit(x, y)
					}), false);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s lands on %s.", new object[]
					{
						arrow.getTheName(true),
						Singletons.area.onTheHit(x, y)
					}), false);
				}
			}
		}

		/// <summary>
		/// Same split as printArrowLands, for an arrow that breaks on the tile instead of landing.
		/// Only the player's shots are reported.
		/// </summary>
		private static void printArrowBreaks(Creature src, Arrow arrow, int result, int x, int y)
		{
			if (src == Singletons.player)
			{
				if (Dice.isFailure(result))
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and breaks when it hits %s.", new object[]
					{
						arrow.getTheName(true),
						Singletons.area.onHit(x, y)
					}), false);
				}
				else
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s breaks when it hits %s.", new object[]
					{
						arrow.getTheName(true),
						Singletons.area.onTheHit(x, y)
					}), false);
				}
			}
		}

		/// <summary>
		/// Thrown-item version of printArrowHits. The disease flag stops a zero-damage hit from
		/// being reported as resisted, because such a throw still has an effect. A stack of more
		/// than one item switches to plural wording built from getLowerCaseName.
		/// </summary>
		private static void printThrownHits(Creature src, Creature dst, Item item, Damage.Result damage, int result, bool disease)
		{
			string msg = ".";
			if (damage.isReflected() && damage.getCombinedDamage() > 0)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but all damage is reflected back!");
			}
			else if (damage.isPartially() && damage.getCombinedDamage() / 2 > 0)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but half of the damage is reflected back!");
			}
			else if (damage.getCombinedDamage() == 0 && !disease)
			{
				msg = Localization.getString(StrCat.AttackLogs, ", but all damage is resisted.");
			}
			if (src == Singletons.player || dst == Singletons.player)
			{
				if (Dice.isFailure(result))
				{
					// Plurality comes from the thrown item's own count, so a Stackable with count
					// 1 reads as a single object.
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						if (damage.isCritical())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s miss their target and critically hit %s instead", new object[]
							{
								item.getLowerCaseName(),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s miss their target and hit %s instead", new object[]
							{
								item.getLowerCaseName(),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
					}
					else
					{
						if (damage.isCritical())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and critically hits %s instead", new object[]
							{
								item.getTheName(true),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and hits %s instead", new object[]
							{
								item.getTheName(true),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
					}
				}
				else
				{
					// On a hit, the plural branch has a single message, so a critical on a
					// multi-item stack is logged with the ordinary "hit" wording.
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s hit %s", new object[]
						{
							item.getLowerCaseName(),
							dst.getPrefixedName(false)
						}) + msg, false);
					}
					else
					{
						if (damage.isCritical())
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s critically hits %s", new object[]
							{
								item.getTheName(true),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s hits %s", new object[]
							{
								item.getTheName(true),
								dst.getPrefixedName(false)
							}) + msg, false);
						}
					}
				}
				// Same reset as for arrows, applied whenever a thrown item hits the player.
				if (dst == Singletons.player)
				{
					Statistics.set(Statistic.UNTOUCHABLE_KILLS, 0);
				}
			}
		}

		/// <summary>
		/// Logs a thrown item coming to rest on a tile. It is reported only for the player's
		/// throws, with singular or plural wording and missed or aimed wording picked
		/// independently.
		/// </summary>
		private static void printThrownLands(Creature src, Item item, int result, int x, int y)
		{
			if (src == Singletons.player)
			{
				if (Dice.isFailure(result))
				{
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s miss their target and land on %s.", new object[]
						{
							item.getLowerCaseName(),
							Singletons.area.onHit(x, y)
						}), false);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and lands on %s.", new object[]
						{
							item.getTheName(true),
							Singletons.area.onHit(x, y)
						}), false);
					}
				}
				else
				{
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s land on %s.", new object[]
						{
							item.getLowerCaseName(),
							Singletons.area.onTheHit(x, y)
						}), false);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s lands on %s.", new object[]
						{
							item.getTheName(true),
							Singletons.area.onTheHit(x, y)
						}), false);
					}
				}
			}
		}

		/// <summary>
		/// Logs a thrown item landing in fire and being cooked. Only the player's throws are
		/// reported, and the coordinates are not used in the text.
		/// </summary>
		private static void printThrownCooked(Creature src, Item item, int x, int y)
		{
			if (src == Singletons.player)
			{
				Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You throw %s in the fire and cook it.", new object[]
				{
					item.getTheName(false)
				}), false);
			}
		}

		/// <summary>
		/// Breakage message for fragile thrown items, with the same four-way singular/plural and
		/// missed/aimed choice as printThrownLands.
		/// </summary>
		private static void printThrownBreaks(Creature src, Item item, int result, int x, int y)
		{
			if (src == Singletons.player)
			{
				if (Dice.isFailure(result))
				{
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s miss their target and break when they hit %s.", new object[]
						{
							item.getLowerCaseName(),
							Singletons.area.onHit(x, y)
						}), false);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses its target and breaks when it hits %s.", new object[]
						{
							item.getTheName(true),
							Singletons.area.onHit(x, y)
						}), false);
					}
				}
				else
				{
					bool multiple = item is Stackable && ((Stackable)item).getItemCount() > 1;
					if (multiple)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s break when they hit %s.", new object[]
						{
							item.getLowerCaseName(),
							Singletons.area.onTheHit(x, y)
						}), false);
					}
					else
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s breaks when it hits %s.", new object[]
						{
							item.getTheName(true),
							Singletons.area.onTheHit(x, y)
						}), false);
					}
				}
			}
		}

		/// <summary>
		/// Fires the off-hand arrows from the main-hand weapon at (x, y). It returns CancelAction
		/// when nothing was fired, FinishAction when the turn was spent without a projectile, and
		/// otherwise the projectile animation's state. Talent selects multi shot or passes a talent
		/// id on to the animation; any talent above zero costs one extra energy.
		/// </summary>
		public static ActionState shootAt(Creature creature, int x, int y, long talent, bool printLog = true)
		{
			if (creature != null)
			{
				// Only the player is stopped by fog. Other creatures may aim at fogged tiles.
				if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || creature != Singletons.player)
				{
					Item weaponItem = creature.getMainHandItem();
					Item arrowItem = creature.getOffhandItem();
					if (weaponItem == null || !(weaponItem is Weapon) || arrowItem == null || !(arrowItem is Arrow))
					{
						return ActionState.CancelAction;
					}
					Weapon weapon = (Weapon)weaponItem;
					Arrow arrow = (Arrow)arrowItem;
					// A slow weapon becomes slowed after each single shot (see below), so it
					// cannot fire again until something clears the flag.
					if (weapon.isSlowed())
					{
						return ActionState.CancelAction;
					}
					if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y))
					{
						// Effective range for the roll. For example, a distance of 9 halves to 4,
						// a beholder multiplier of 2 makes 8, and a deflect modifier of 1 gives 9.
						// The roll is made once here, and multi shot reuses it for every arrow.
						int dist = getDistance(creature.getX(), creature.getY(), x, y) / 2;
						dist *= getBeholderMultiplier(creature, Singletons.area.getCreature(x, y));
						dist += getDeflectModifier(x, y);
						int result = rangedToHitCheck(creature, weapon, dist, talent);
						Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
						// Attacking halves the remaining invisibility, rounding down. A duration
						// of 5 drops to 2, and a duration of 1 is left alone, so this step never
						// ends the effect on its own.
						if (effect != null && effect.getDuration() > 1)
						{
							effect.setDuration(effect.getDuration() / 2);
						}
						string target_name = Singletons.area.onHit(x, y);
						Creature target = Singletons.area.getCreature(x, y);
						if (target != null)
						{
							if (target == creature)
							{
								Jaldalin.Utils.Debugger.error(creature + " attempts to shoot at itself (bug?).", Array.Empty<object>());
								return ActionState.CancelAction;
							}
							if (creature != target && !creature.isEnemy(target))
							{
								creature.addEnemy(target);
							}
							// When the attack is not allowed, the turn is still spent and the
							// shooter revealed, but no arrow is used.
							if (!canAttackCheck(creature, target))
							{
								if (talent > 0L)
								{
									creature.adjustEnergy(-1);
								}
								Actions.revealHiddenCreature(creature);
								return ActionState.FinishAction;
							}
							target_name = target.getPrefixedName(false);
						}
						if (talent == Talents.MULTI_SHOT)
						{
							// Multi shot fires one arrow per location returned, and the number of
							// locations depends on the shooter's agility modifier. When no
							// location is returned, the action is cancelled before any ammunition
							// is used.
							List<Location> locations = Actions.getMultiShotLocations(creature, x, y, creature.getAgilityModifier());
							if (locations != null && locations.Count > 0)
							{
								Arrow[] arrows = new Arrow[locations.Count];
								// The first arrow comes from the equipped stack. Each further slot
								// takes from the first matching bolts or arrows in the inventory,
								// falling back to the equipped stack. A slot stays null once both
								// sources run out.
								if (arrow.getItemCount() > 0)
								{
									arrows[0] = Actions.removeArrow(creature, arrow);
								}
								for (int i = 1; i < arrows.Length; i++)
								{
									if (arrow.isBolt())
									{
										Arrow nextboltItem = (Arrow)creature.getItemArray().getFirstBolts();
										if (nextboltItem != null)
										{
											arrows[i] = Actions.removeArrow(creature, nextboltItem);
										}
										else if (arrow.getItemCount() > 0)
										{
											arrows[i] = Actions.removeArrow(creature, arrow);
										}
									}
									else
									{
										Arrow nextarrowItem = (Arrow)creature.getItemArray().getFirstArrows();
										if (nextarrowItem != null)
										{
											arrows[i] = Actions.removeArrow(creature, nextarrowItem);
										}
										else if (arrow.getItemCount() > 0)
										{
											arrows[i] = Actions.removeArrow(creature, arrow);
										}
									}
								}
								// The volley waits for its arrows while any of them flies; the last to land ends the turn.
								ActionState state = ActionState.FinishAction;
								// Launching stops at the first empty slot, so the number of arrows
								// fired is the number actually taken. All arrows share the single
								// roll, but each strays on its own, and each iteration on a
								// critical failure damages the weapon again.
								for (int i = 0; i < locations.Count && arrows[i] != null; i++)
								{
									Location loc = locations[i];
									x = loc.x;
									y = loc.y;
									if (Dice.isFailure(result))
									{
										if (result == Dice.CRITICAL_FAILURE)
										{
											Actions.handleDamageToWeapon(creature, weapon, false);
										}
										// Picks one of the eight neighbouring tiles. Each offset
										// is -1, 0 or 1, and the loop re-rolls the single case
										// where both are zero, so a miss never lands on the aimed
										// tile.
										int dx = 0;
										int dy = 0;
										do
										{
											dx = RNG.random(3) - 1;
											dy = RNG.random(3) - 1;
										} while (dx == 0 && dy == 0);
										x += dx;
										y += dy;
									}
									if (Singletons.area.getCreature(x, y) != null)
									{
										SoundDefines.playSound(Sound.RangedHit, creature, new Location(x, y));
									}
									else
									{
										SoundDefines.playSound(Sound.RangedMiss, creature, new Location(x, y));
									}
									// The last argument is Talents.EXTRA_MULTI_SHOT, not the
									// talent passed in.
									if (Singletons.areaAnim.getProjectileAnim().shootArrowAt(creature, arrows[i], x, y, result, Talents.EXTRA_MULTI_SHOT) == ActionState.WaitForAnim)
									{
										state = ActionState.WaitForAnim;
									}
								}
								if (creature == Singletons.player)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You shoot a multi shot at %s.", new object[] { target_name }), false);
								}
								else if (printLog)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s shoots a multi shot at %s.", new object[]
									{
										creature.getLocalizedName(),
										target_name
									}), false);
								}
								// Multi shot always costs the extra energy. Because the arrows
								// were taken from the equipment, an EQUIPMENT_CHANGED event is
								// raised.
								creature.adjustEnergy(-1);
								Actions.revealHiddenCreature(creature);
								creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
								return state;
							}
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't shoot multi shot there."), false);
								SoundDefines.playSound(Sound.CantUse, null, null);
							}
							return ActionState.CancelAction;
						}
						// Ammunition is taken before the roll's outcome is applied, so even a miss
						// uses up an arrow.
						Arrow shotArrow = Actions.removeArrow(creature, arrow);
						if (Dice.isFailure(result))
						{
							if (result == Dice.CRITICAL_FAILURE)
							{
								Actions.handleDamageToWeapon(creature, weapon, false);
							}
							int dx = 0;
							int dy = 0;
							do
							{
								dx = RNG.random(3) - 1;
								dy = RNG.random(3) - 1;
							} while (dx == 0 && dy == 0);
							x += dx;
							y += dy;
						}
						// A hidden shooter turns Steady Shot into Silent Move, or with no talent
						// turns a slow weapon into Slow and Steady if that talent is known. The
						// new value is passed to the animation, and any nonzero result also
						// triggers the energy charge below.
						if (creature.isHidden())
						{
							if (talent == Talents.STEADY_SHOT)
							{
								talent = Talents.SILENT_MOVE;
							}
							else if (talent == 0L && creature.isTalentKnown(Talents.SLOW_AND_STEADY) && weapon.isSlow())
							{
								talent = Talents.SLOW_AND_STEADY;
							}
						}
						// The sound depends on whether a creature stands on the final tile, which
						// may be the stray tile rather than the one aimed at.
						if (Singletons.area.getCreature(x, y) != null)
						{
							SoundDefines.playSound(Sound.RangedHit, creature, new Location(x, y));
						}
						else
						{
							SoundDefines.playSound(Sound.RangedMiss, creature, new Location(x, y));
						}
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You shoot %s at %s.", new object[]
							{
								shotArrow.getPrefixedName(false),
								target_name
							}), false);
						}
						else if (printLog)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s shoots %s at %s.", new object[]
							{
								creature.getLocalizedName(),
								shotArrow.getPrefixedName(false),
								target_name
							}), false);
						}
						if (talent > 0L)
						{
							creature.adjustEnergy(-1);
						}
						if (weapon.isSlow())
						{
							weapon.setSlowed(true);
						}
						Actions.revealHiddenCreature(creature);
						creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
						// Whether the turn ends or waits depends on the projectile animation's
						// answer. Hits, landings and breaks are resolved there.
						return Singletons.areaAnim.getProjectileAnim().shootArrowAt(creature, shotArrow, x, y, result, talent);
					}
					if (creature == Singletons.player)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't shoot there."), false);
						SoundDefines.playSound(Sound.CantUse, null, null);
					}
				}
				else if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't shoot where you can't see."), false);
					SoundDefines.playSound(Sound.CantUse, null, null);
				}
			}
			return ActionState.CancelAction;
		}

		/// <summary>
		/// Returns a single arrow marked as shot, or null when there is nothing to fire. Illusions
		/// and static arrows get a static copy and the source stack is left unchanged. Otherwise
		/// one arrow is taken off the stack, and an emptied stack is removed from the creature.
		/// </summary>
		private static Arrow removeArrow(Creature creature, Arrow arrow)
		{
			if (creature != null && (creature is Illusion || arrow.isStatic()))
			{
				Arrow clone = (Arrow)arrow.duplicate();
				clone.setStatic(true);
				clone.setItemCount(1);
				clone.setShot(true);
				return clone;
			}
			if (creature != null && arrow != null && arrow.getItemCount() > 0)
			{
				Arrow clone = (Arrow)arrow.duplicate();
				clone.setStatic(false);
				clone.setItemCount(1);
				clone.setShot(true);
				arrow.removeArrow();
				if (arrow.getItemCount() == 0)
				{
					creature.removeItem(arrow);
				}
				return clone;
			}
			return null;
		}

		/// <summary>
		/// Throws an item at (x, y). The flow mirrors shootAt, but the roll is thrownToHitCheck and
		/// a critical failure does no equipment damage. The item leaves the thrower's inventory
		/// before any outcome is decided.
		/// </summary>
		public static ActionState throwAt(Creature creature, int x, int y, Item item, long talent, bool printLog = true)
		{
			if (creature != null && item != null)
			{
				if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || creature != Singletons.player)
				{
					// This is read before removal, because once the item is out of the inventory
					// the equipped check can no longer tell whether its effects must be
					// re-evaluated.
					bool itemEquipped = creature.isEquipped(item);
					if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y))
					{
						int dist = getDistance(creature.getX(), creature.getY(), x, y) / 2;
						dist *= getBeholderMultiplier(creature, Singletons.area.getCreature(x, y));
						dist += getDeflectModifier(x, y);
						int result = thrownToHitCheck(creature, dist);
						// If the item cannot be removed, nothing is thrown and the roll already
						// made is discarded.
						if (!creature.removeItem(item))
						{
							return ActionState.CancelAction;
						}
						checkCharmEffects(creature, item);
						Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
						if (effect != null && effect.getDuration() > 1)
						{
							effect.setDuration(effect.getDuration() / 2);
						}
						string target_name = Singletons.area.onHit(x, y);
						Creature target = Singletons.area.getCreature(x, y);
						if (target != null)
						{
							if (target == creature)
							{
								Jaldalin.Utils.Debugger.error(creature + " attempts to throw at itself (bug?).", Array.Empty<object>());
								return ActionState.CancelAction;
							}
							// Throwing does not turn the target hostile when the player throws at
							// the player's dog, or when Meat is thrown at a Beast named "Dog".
							// Both name checks are exact ordinal-style comparisons.
							if (creature != target && !creature.isEnemy(target) && (creature != Singletons.player || !target.isPlayerDog()) && (!(target is Beast) || !(target.getName().CompareTo("Dog") == 0) || !(item.getName().CompareTo("Meat") == 0)))
							{
								creature.addEnemy(target);
							}
							// When the attack is not allowed, the item does not fly. It is dropped
							// at the thrower's own tile, so it is not lost.
							if (!canAttackCheck(creature, target))
							{
								if (talent > 0L)
								{
									creature.adjustEnergy(-1);
								}
								printDropItem(creature, item, printLog);
								checkWaterAndAddItem(item, creature.getX(), creature.getY(), creature);
								if (itemEquipped)
								{
									checkItemEffects(creature, item, null);
								}
								Actions.revealHiddenCreature(creature);
								return ActionState.FinishAction;
							}
							target_name = target.getPrefixedName(false);
						}
						if (Dice.isFailure(result))
						{
							int dx = 0;
							int dy = 0;
							do
							{
								dx = RNG.random(3) - 1;
								dy = RNG.random(3) - 1;
							} while (dx == 0 && dy == 0);
							x += dx;
							y += dy;
						}
						// A creature on the tile gives the hit sound unless the item is a Potion.
						// Otherwise, fragile items sound like they break and anything else sounds
						// like a miss.
						if (Singletons.area.getCreature(x, y) != null && !(item is Potion))
						{
							SoundDefines.playSound(Sound.ThrownHit, creature, new Location(x, y));
						}
						else if (item.isFragile())
						{
							SoundDefines.playSound(Sound.ThrownBreak, creature, new Location(x, y));
						}
						else
						{
							SoundDefines.playSound(Sound.ThrownMiss, creature, new Location(x, y));
						}
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You throw %s at %s.", new object[]
							{
								item.getPrefixedName(false),
								target_name
							}), false);
						}
						else if (printLog)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s throws %s at %s.", new object[]
							{
								creature.getLocalizedName(),
								item.getPrefixedName(false),
								target_name
							}), false);
						}
						if (talent > 0L)
						{
							creature.adjustEnergy(-1);
						}
						// Equipped items are re-checked after removal so that effects they granted
						// are updated.
						if (itemEquipped)
						{
							checkItemEffects(creature, item, null);
						}
						Actions.revealHiddenCreature(creature);
						return Singletons.areaAnim.getProjectileAnim().throwItemAt(creature, item, x, y, result, talent);
					}
					if (creature == Singletons.player)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't throw %s there.", new object[] { item.getPrefixedName(false) }), false);
						SoundDefines.playSound(Sound.CantUse, null, null);
					}
				}
				else if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't throw where you can't see."), false);
					SoundDefines.playSound(Sound.CantUse, null, null);
				}
			}
			return ActionState.CancelAction;
		}

		/// <summary>
		/// Casts a Cursor or Select targeted spell at (x, y). Any other target type returns
		/// CancelAction without a message, even for the player. A critical failure miscasts and
		/// ends the turn without a projectile; otherwise the animation carries the spell.
		/// </summary>
		public static ActionState castSpellAt(Creature creature, int x, int y, long spell, bool printLog = true)
		{
			if (creature != null && spell > 0L)
			{
				if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || creature != Singletons.player)
				{
					if (Spells.getTargetType(spell) == TargetType.Cursor || Spells.getTargetType(spell) == TargetType.Select)
					{
						if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y))
						{
							int toHit = getSpellHitModifier(creature, spell);
							int dist = getDistance(creature.getX(), creature.getY(), x, y) / 2;
							dist *= getBeholderMultiplier(creature, Singletons.area.getCreature(x, y));
							dist += getDeflectModifier(x, y);
							// The roll uses the raw modifier. Only afterwards is a negative
							// modifier clamped to 0 for the value passed on to the animation.
							int result = Spells.spellToHitCheck(creature, toHit, dist, spell);
							if (toHit < 0)
							{
								toHit = 0;
							}
							Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
							if (effect != null && effect.getDuration() > 1)
							{
								effect.setDuration(effect.getDuration() / 2);
							}
							string target_name = Singletons.area.onHit(x, y);
							Creature target = Singletons.area.getCreature(x, y);
							if (target != null)
							{
								// Aiming at an actual creature re-arms the self-cast warning used
								// by selfCastSpell.
								if (creature == Singletons.player)
								{
									Actions.castWarningShown = false;
								}
								// Only spells that are hostile against this target create enmity,
								// so a helpful spell on an ally leaves the relationship alone.
								if (creature != target && !creature.isEnemy(target) && Spells.isHostileAgainst(spell, target))
								{
									creature.addEnemy(target);
								}
								if (!canAttackCheck(creature, target))
								{
									Actions.revealHiddenCreature(creature);
									return ActionState.FinishAction;
								}
								target_name = target.getPrefixedName(false);
							}
							if (Dice.isFailure(result))
							{
								if (result == Dice.CRITICAL_FAILURE)
								{
									Spells.handleMiscast(creature, spell);
									Actions.revealHiddenCreature(creature);
									return ActionState.FinishAction;
								}
								int dx = 0;
								int dy = 0;
								do
								{
									dx = RNG.random(3) - 1;
									dy = RNG.random(3) - 1;
								} while (dx == 0 && dy == 0);
								x += dx;
								y += dy;
							}
							if (creature == Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s at %s.", new object[]
								{
									Spells.getLowerCaseName(spell),
									target_name
								}), false);
							}
							else if (printLog)
							{
								// Other casters' spells are named in the log only if the player
								// knows the spell. Otherwise a generic "a spell" is written.
								if (Singletons.player.isSpellKnown(spell))
								{
									Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s at %s.", new object[]
									{
										creature.getLocalizedName(),
										Spells.getLowerCaseName(spell),
										target_name
									}), false);
								}
								else
								{
									Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts a spell at %s.", new object[]
									{
										creature.getLocalizedName(),
										target_name
									}), false);
								}
							}
							Actions.revealHiddenCreature(creature);
							return Singletons.areaAnim.getProjectileAnim().castSpellAt(creature, spell, x, y, result, toHit, creature.isAffectedBy(Effects.ENLARGE_ORB));
						}
						if (creature == Singletons.player)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s there.", new object[]
							{
								Spells.getLowerCaseName(spell)
							}), false);
							SoundDefines.playSound(Sound.CantUse, null, null);
						}
					}
				}
				else if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast where you can't see."), false);
					SoundDefines.playSound(Sound.CantUse, null, null);
				}
			}
			return ActionState.CancelAction;
		}

		/// <summary>
		/// Casts a spell on the caster. The first time the player tries a spell that is hostile to
		/// themselves, it is refused and castWarningShown is set. The next attempt goes through,
		/// and so do later ones until a non-hostile self-cast or a creature-targeted castSpellAt
		/// clears the flag.
		/// </summary>
		public static ActionState selfCastSpell(Creature creature, long spell, bool printLog = true)
		{
			if (creature != null && spell > 0L)
			{
				if (creature == Singletons.player && Spells.isHostileAgainst(spell, creature))
				{
					if (!Actions.castWarningShown)
					{
						Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You choose not to cast %s at yourself.", new object[]
						{
							Spells.getLowerCaseName(spell)
						}), false);
						Actions.castWarningShown = true;
						return ActionState.CancelAction;
					}
				}
				else
				{
					Actions.castWarningShown = false;
				}
				int toHit = getSpellHitModifier(creature, spell);
				// A self-cast has zero distance, so only the hit modifier and the spell affect the
				// roll.
				int result = Spells.spellToHitCheck(creature, toHit, 0, spell);
				if (toHit < 0)
				{
					toHit = 0;
				}
				// Item-targeted spells cannot be cast on a creature, so they fall through to the
				// refusal message.
				if (Spells.getTargetType(spell) != TargetType.Item)
				{
					if (result == Dice.CRITICAL_FAILURE)
					{
						Spells.handleMiscast(creature, spell);
						Actions.revealHiddenCreature(creature);
						return ActionState.FinishAction;
					}
					if (creature == Singletons.player)
					{
						// Self-type spells are worded as starting to cast, while other spells
						// aimed at oneself read "on yourself".
						if (Spells.getTargetType(spell) == TargetType.Self)
						{
							Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You start to cast %s.", new object[]
							{
								Spells.getLowerCaseName(spell)
							}), false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on yourself.", new object[]
							{
								Spells.getLowerCaseName(spell)
							}), false);
						}
					}
					else if (printLog)
					{
						if (Singletons.player.isSpellKnown(spell))
						{
							Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s on %s.", new object[]
							{
								creature.getLocalizedName(),
								Spells.getLowerCaseName(spell),
								Localization.getPronounString(Pronoun.himself, creature)
							}), false);
						}
						else
						{
							Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts a spell on %s.", new object[]
							{
								creature.getLocalizedName(),
								Localization.getPronounString(Pronoun.himself, creature)
							}), false);
						}
					}
					// The spell is resolved on the spot at the caster's own position, with no
					// projectile, so this method always ends the turn once it gets here.
					Spells.handleSpellHit(creature, spell, result, toHit, creature.getX(), creature.getY(), true);
					Actions.revealHiddenCreature(creature);
					return ActionState.FinishAction;
				}
				if (creature == Singletons.player)
				{
					Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s on yourself.", new object[]
					{
						Spells.getLowerCaseName(spell)
					}), false);
					SoundDefines.playSound(Sound.CantUse, null, null);
				}
			}
			return ActionState.CancelAction;
		}
	}
}
