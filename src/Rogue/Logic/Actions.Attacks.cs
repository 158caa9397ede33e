/*
 * Resolves melee strikes, shield bashes, charges, wristbow counters and ranged or thrown attacks
 * for creatures in the current area. attackAt checks the target, then chooses how many blows to
 * strike, with which hand and under which talent, and sends each blow to handleMeleeAttack.
 * handleMeleeAttack rolls 2D6 against a threshold of 7 plus the defender's block, dodge and parry
 * modifiers and reports a critical miss, critical hit, hit, block, dodge, parry or miss. chargeAt
 * checks distance and path and hands off to the movement animation, while finishCharge moves the
 * charger and strikes with HEROIC_CHARGE. Ranged and thrown to-hit results come from
 * rangedToHitCheck and thrownToHitCheck, and handleRangedHit settles where a shot ends; all of
 * these share the area, player and combat log held in Singletons.
 */
using System;
using System.Collections.Generic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		/// <summary>
		/// Returns the animation's state after a strike, FinishAction when the creature is null,
		/// the tile is empty, a player dog meets its master or canAttackCheck refuses, and
		/// CancelAction only when the player cannot see the target.
		/// </summary>
		public static ActionState attackAt(Creature creature, int x, int y, long talent)
		{
			if (creature != null) {
				Creature target = Singletons.area.getCreature(x, y);

				if (target != null) {
					if (AI.canSee(creature, target, true)) {
						// A melee attack halves any INSIGHTFUL effect lasting more than one turn,
						// using integer division: 5 becomes 2, 3 becomes 1, and a duration of 1 is
						// left alone.
						Effect stimulation = creature.getEffects().findEffect(Effects.INSIGHTFUL);

						if (stimulation != null && stimulation.getDuration() > 1) {
							stimulation.setDuration(stimulation.getDuration() / 2);
						}

						// Attacking makes the target an enemy, unless the creature is attacking
						// itself.
						if (creature != target) {
							if (!creature.isEnemy(target)) {
								creature.addEnemy(target);
							}
						}

						// The player's dog turns friendly instead of striking, and the turn still
						// ends.
						if (creature.isPlayerDog() && target == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s notices its master and stops attacking.", creature.getLocalizedName()), false);

							creature.addFriend(target);

							return ActionState.FinishAction;
						}

						// A refused attack costs one energy only when a talent other than
						// SILENT_MOVE was requested, and the attacker is revealed either way.
						if (!canAttackCheck(creature, target)) {
							if (talent > 0 && talent != Talents.SILENT_MOVE) {
								creature.adjustEnergy(-1);
							}

							revealHiddenCreature(creature);

							return ActionState.FinishAction;
						}

						Item left = creature.getMainHandItem();

						// An unarmed player uses Weapon.FIST once the achievement is complete, so
						// the talent cases below apply to bare hands too.
						if (left == null && creature == Singletons.player) {
							if (Achievements.isCompleted(Heritage.THE_PANDAMONIUM)) {
								left = Weapon.FIST;
							}
						}

						if (left != null && left is Weapon) {
							// An untalented attack by a hidden creature that has energy and wears
							// the named amulet turns into SILENT_MOVE for one energy; the
							// SILENT_MOVE case below spends none itself.
							if (talent == 0 && creature.getEnergy() > 0 && creature.isHidden() && creature.getEquipment().isEquipped(Amulets.getName(Amulets.SEVEN_KEYS))) {
								talent = Talents.SILENT_MOVE;

								creature.adjustEnergy(-1);
							}

							switch (talent) {
								// With a weapon in the off hand, the order is main, off, main, and
								// then off again only when the agility modifier is above 2,
								// stopping as soon as the target dies.
								case Talents.BLADE_FLURRY: {
										Item right = getOffhandItem(creature, talent);

										if (right != null && right is Weapon) {
											if (!target.isDead()) {
												handleMeleeAttack(creature, target, (Weapon) left, talent, false);

												if (!target.isDead()) {
													handleMeleeAttack(creature, target, (Weapon) right, talent, true);

													if (!target.isDead()) {
														handleMeleeAttack(creature, target, (Weapon) left, talent, false);

														if (!target.isDead()) {
															if (creature.getAgilityModifier() > 2) {
																handleMeleeAttack(creature, target, (Weapon) right, talent, true);
															}
														}
													}
												}
											}
										} else {
											// With no off-hand weapon, the main hand strikes twice
											// if the agility modifier is positive and once
											// otherwise.
											int attackCount = (creature.getAgilityModifier() > 0) ? 2 : 1;

											for (int i = 0; i < attackCount; i = i + 1) {
												if (target.isDead()) {
													break;
												}

												handleMeleeAttack(creature, target, (Weapon) left, talent, false);
											}
										}

										// Each talent case except SILENT_MOVE and the default
										// costs one energy after its blows.
										creature.adjustEnergy(-1);

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								// Only the main-hand blow carries the talent; a one-handed main
								// weapon allows a plain off-hand follow-up while the target lives.
								case Talents.CRUSHING_BLOW: {
										handleMeleeAttack(creature, target, (Weapon) left, talent, false);

										if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
											Item right = getOffhandItem(creature, talent);

											if (right != null && right is Weapon) {
												handleMeleeAttack(creature, target, (Weapon) right, 0, true); // must not pass talent
											}
										}

										creature.adjustEnergy(-1);

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								// Same as CRUSHING_BLOW: talent on the main-hand blow, plain
								// off-hand follow-up only for a one-handed weapon and a living
								// target.
								case Talents.KILLING_BLOW: {
										handleMeleeAttack(creature, target, (Weapon) left, talent, false);

										if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
											Item right = getOffhandItem(creature, talent);

											if (right != null && right is Weapon) {
												handleMeleeAttack(creature, target, (Weapon) right, 0, true);
											}
										}

										creature.adjustEnergy(-1);

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								case Talents.SWEEPING_BLOW: {
										// The creatures to sweep come from
										// getSweepingBlowCreatures, which is given the strength
										// modifier; each is struck once with the main hand, and a
										// null list means no sweep blows.
										List<Creature> tmpCreatures = getSweepingBlowCreatures(creature, x, y, creature.getStrengthModifier());
										int tmpDead = 0;

										if (tmpCreatures != null) {
											for (int i = 0; i < tmpCreatures.Count; i = i + 1) {
												Creature swept = tmpCreatures[i];

												handleMeleeAttack(creature, swept, (Weapon) left, talent, false);

												// Kills are counted by health at or below zero after
												// each blow; five or more in one sweep, off-hand
												// blow included, complete THE_RED_MIST.
												if (swept.getHealth() <= 0) {
													tmpDead++;
												}
											}
										}

										// The off-hand follow-up hits only the creature on the
										// chosen tile, not the swept ones.
										if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
											Item right = getOffhandItem(creature, talent);

											if (right != null && right is Weapon) {
												handleMeleeAttack(creature, target, (Weapon) right, 0, true);

												if (target.getHealth() <= 0) {
													tmpDead++;
												}
											}
										}

										if (tmpDead >= 5) {
											Achievements.setCompleted(Challenge.THE_RED_MIST);
										}

										creature.adjustEnergy(-1);

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								case Talents.SHIELD_BASH: {
										// A plain main-hand blow comes first only with at least
										// six Ebonheart set items; the bash itself needs a Shield
										// in the off hand.
										if (creature.getSetItemCount("Ebonheart", false) >= 6) {
											handleMeleeAttack(creature, target, (Weapon) left, 0, false); // must not pass talent
										}

										Item right = getOffhandItem(creature, talent);

										if (right != null && right is Shield) {
											handleShieldBash(creature, target, (Shield) right);
										}

										creature.adjustEnergy(-1);

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								// Both hands pass SILENT_MOVE, which clears the defender's block,
								// dodge and parry in handleMeleeAttack.
								case Talents.SILENT_MOVE: {
										handleMeleeAttack(creature, target, (Weapon) left, talent, false);

										if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
											Item right = getOffhandItem(creature, talent);

											if (right != null && right is Weapon) {
												handleMeleeAttack(creature, target, (Weapon) right, talent, true);
											}
										}

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}

								// Without a matching talent, neither blow carries the talent and
								// no energy is spent, even when talent is nonzero.
								default: {
										handleMeleeAttack(creature, target, (Weapon) left, 0, false); // must not pass talent

										if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
											Item right = getOffhandItem(creature, talent);

											if (right != null && right is Weapon) {
												handleMeleeAttack(creature, target, (Weapon) right, 0, true); // must not pass talent
											}
										}

										revealHiddenCreature(creature);

										return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
									}
							}
						} else {
							// With no weapon in the main hand, handleMeleeAttack substitutes
							// Weapon.FIST for the null weapon; an off-hand weapon can still add a
							// blow.
							handleMeleeAttack(creature, target, null, 0, false);

							left = getOffhandItem(creature, talent);

							if (left != null && left is Weapon) {
								handleMeleeAttack(creature, target, (Weapon) left, 0, true);
							}

							// Here any nonzero talent costs one energy, although no blow uses it.
							if (talent > 0) {
								creature.adjustEnergy(-1);
							}

							revealHiddenCreature(creature);

							return Singletons.areaAnim.getMovementAnim(creature).attackAt(creature, target);
						}
					}

					// An unseen target cancels the player's action so the turn is not spent; other
					// creatures finish their action.
					if (creature == Singletons.player) {
						return ActionState.CancelAction;
					}
				}
			}

			return ActionState.FinishAction;
		}

		/// <summary>
		/// Resolves one melee blow: builds hit and damage modifiers, lowers the to-hit roll through
		/// the defender's block, dodge and parry bands, then plays sound, logs and applies damage
		/// or item wear.
		/// </summary>
		public static void handleMeleeAttack(Creature src, Creature dst, Weapon weapon, long talent, bool offhand)
		{
			// A null or non-melee weapon is swung as a fist.
			if (weapon == null || !weapon.isMelee()) {
				weapon = Weapon.FIST;
			}

			if (src != null && dst != null) {
				// A ring of grease check runs only for real weapons; when it returns true the blow
				// ends with no roll.
				if (weapon != Weapon.FIST && handleRingOfGrease(src, weapon)) {
					return;
				}

				int strengthMod = src.getStrengthModifier();
				int agilityMod = src.getAgilityModifier();

				// Agility replaces strength if it is higher, for small weapons and for medium weapons without an off-hand item.
				// If agility is used to hit, it is used for damage as well.
				int hitModifier = strengthMod;
				int damageModifier = strengthMod;

				if (agilityMod > strengthMod) {
					if (weapon.isSmall() || (weapon.isMedium() && src.getOffhandItem() == null)) {
						hitModifier = agilityMod;
						damageModifier = agilityMod;
					}
				}

				// Weapon Special Bonus
				hitModifier += src.getMeleeHitModifier();

				// HEROIC_CHARGE, passed by finishCharge, adds 1 to the damage modifier before the
				// hand rules below.
				if (talent == Talents.HEROIC_CHARGE) {
					damageModifier += 1;
				}

				// Off-hand penalty
				if (offhand && !src.isTalentKnown(Talents.DUAL_WIELD)) {
					// Without DUAL_WIELD an off-hand blow takes -2 to hit; damage modifier 0 or
					// more becomes -1, a negative one doubles, so -2 becomes -4.
					hitModifier -= 2;

					// Off-hand penalty - remove gains from high strength
					if (damageModifier >= 0) {
						damageModifier = -1;
					} else {
						damageModifier = damageModifier * 2;
					}
				} else if ((weapon.isMedium() && src.getOffhandItem() == null) || weapon.isLarge()) {
					// Two-handed bonus for medium two-handed weapons and all large weapons
					if (damageModifier > 0) {
						// Damage modifier 3 becomes ceil(4.5) = 5, 1 becomes 2, and zero or
						// negative becomes 0, so two-handed use never keeps a penalty.
						damageModifier = (int) Math.Ceiling(damageModifier * 1.5);
					} else {
						damageModifier = 0;
					}
				}

				// Parry/block/dodge modifiers

				Equipment targetEquipment = dst.getEquipment();
				int blockModifier = dst.getBlockModifier();
				int dodgeModifier = dst.getDodgeModifier();
				int parryModifier = dst.getParryModifier();

				int deflection = targetEquipment.getRingOfDeflectionModifier();
				int evasion = targetEquipment.getRingOfEvasionModifier();

				// Evasion goes to the first of block, dodge or parry that stays within its
				// equipment maximum; deflection is only tried in the parry step and only when
				// evasion is positive. Block 2 with max 3 and evasion 2 gives 4, too high, so
				// dodge is tried next.
				if (evasion > 0) {
					if (blockModifier + evasion <= targetEquipment.getMaxBlockModifier()) {
						blockModifier += evasion;
					} else if (dodgeModifier + evasion <= targetEquipment.getMaxDodgeModifier()) {
						dodgeModifier += evasion;
					} else if (deflection > 0 && (parryModifier + deflection <= targetEquipment.getMaxParryModifier())) {
						parryModifier += deflection;
					} else if (parryModifier + evasion <= targetEquipment.getMaxParryModifier()) {
						parryModifier += evasion;
					}
				}

				// Flailing weapons sometimes get past blocks and parries.
				if (weapon != null && weapon.isFlailing()) {
					// A D6 roll of 5 or 6, one chance in three, strips block and parry but not
					// dodge.
					if (Dice.roll("D6") >= 5) {
						blockModifier = 0;
						parryModifier = 0;
					}
				}

				// Invisible attackers and SILENT_MOVE blows face the bare threshold of 7.
				if (src.isInvisible() || talent == Talents.SILENT_MOVE) {
					blockModifier = 0;
					dodgeModifier = 0;
					parryModifier = 0;
				}

				// Invisible targets are harder to hit for those who can't see them.
				if (dst.isInvisible() && !AI.canSeeInvisible(src)) {
					// The bonus is added after the clearing above, so an unseen invisible defender
					// keeps 5 dodge even against SILENT_MOVE.
					dodgeModifier += 5;
				}

				// 7 for all to hit rolls (hit threshold)
				int result = 7 + blockModifier + dodgeModifier + parryModifier;
				bool reroll1 = Dice.rerollFailedMeleeToHitRolls(src);
				bool reroll2 = Dice.rerollSuccessfulMeleeToHitRolls(src);

				int hitRoll1 = Dice.roll("D6");
				int hitRoll2 = Dice.roll("D6");

				int hitRoll = hitRoll1 + hitRoll2;

				// Reroll failed rolls or reroll successful rolls.
				if ((hitRoll + hitModifier < result && reroll1) || (hitRoll + hitModifier >= result && reroll2)) {
					hitRoll1 = Dice.roll("D6");
					hitRoll2 = Dice.roll("D6");

					hitRoll = hitRoll1 + hitRoll2;
				}

				bool hitRollEffect = false;

				// automatic success and possible critical success for asleep, paralysed, shocked and stunned targets
				if (dst.isAsleep() || dst.isParalysed() || dst.isShocked() || dst.isStunned()) {
					if (Dice.roll("D6") + src.getCriticalSuccessModifier() >= 6) {
						hitRoll = 12;
					} else {
						hitRollEffect = true;
					}
				}

				// A roll of 3 with a critical failure modifier of 1 gives 2, a fumble that also
				// risks wear on the attacker's weapon.
				if (hitRoll - src.getCriticalFailureModifier() <= 2) {
					SoundDefines.playSound(Sound.MeleeMiss, dst, null);
					printMeleeMiss(src, dst, weapon);
					handleDamageToWeapon(src, weapon, false);
				} else if (hitRoll + src.getCriticalSuccessModifier() >= 12) {
					SoundDefines.playSound(Sound.MeleeHit, dst, null);
					Damage.Result criticalDamage = Damage.getWeaponDamage(src, dst, weapon, null, talent, damageModifier, true, false, hitRoll1 == hitRoll2);

					if (criticalDamage != null) {
						printMeleeHit(src, dst, weapon, criticalDamage);
						Damage.applyDamageEffects(src, dst, criticalDamage);
					}

					if (src == Singletons.player) {
						if (src.isBearForm()) {
							// With BLOOD_FRENZY complete, a critical in bear form casts BLINK at
							// the player's own position with the charisma modifier floored at 0;
							// before that, a critical on a unique Human completes it.
							if (Achievements.isCompleted(Heritage.BLOOD_FRENZY)) {
								int tmpCharismaMod = src.getCharismaModifier();

								if (tmpCharismaMod < 0) {
									tmpCharismaMod = 0;
								}

								Spells.handleSpellHit(src, Spells.BLINK, Dice.SUCCESS, tmpCharismaMod, src.getX(), src.getY(), true);
							} else if (dst is Human && ((Human) dst).isUniqueCharacter()) {
								Achievements.setCompleted(Heritage.BLOOD_FRENZY);
							}
						}

						// Wolf form casts the same BLINK once FACE_MUNCHER is complete.
						if (src.isWolfForm() && Achievements.isCompleted(Heritage.FACE_MUNCHER)) {
							int tmpCharismaMod = src.getCharismaModifier();

							if (tmpCharismaMod < 0) {
								tmpCharismaMod = 0;
							}

							Spells.handleSpellHit(src, Spells.BLINK, Dice.SUCCESS, tmpCharismaMod, src.getX(), src.getY(), true);
						}
					}
				} else if (hitRoll + hitModifier >= result || hitRollEffect) {
					SoundDefines.playSound(Sound.MeleeHit, dst, null);
					Damage.Result hitDamage = Damage.getWeaponDamage(src, dst, weapon, null, talent, damageModifier, false, false, hitRoll1 == hitRoll2);

					if (hitDamage != null) {
						printMeleeHit(src, dst, weapon, hitDamage);
						Damage.applyDamageEffects(src, dst, hitDamage);
					}
				} else if (hitRoll + hitModifier >= result - blockModifier) { // Target blocked the attack.
					SoundDefines.playSound(Sound.MeleeBlock, dst, null);
					printIsBlockedBy(src, dst, weapon);
					handleDamageToWeapon(src, weapon, false);

					// preventing the shield not receiving damage (for consistency, weapons are not exempt in the same case)
					if (!handleRingOfGrease(dst, dst.getOffhandItem())) {
						handleDamageToWeaponOrShield(dst);
					}

					dst.setBlockState(false);
				} else if (hitRoll + hitModifier >= result - blockModifier - dodgeModifier) { // Target dodged the attack.
					SoundDefines.playSound(Sound.MeleeMiss, dst, null);
					printIsDodgedBy(src, dst, weapon);
					dst.setDodgeState(false);
				} else if (hitRoll + hitModifier >= result - blockModifier - dodgeModifier - parryModifier) { // Target parried the attack.
					SoundDefines.playSound(Sound.MeleeParry, dst, null);
					printIsParriedBy(src, dst, weapon);
					handleDamageToWeapon(src, weapon, false);

					// preventing the shield not receiving damage (for consistency, weapons are not exempt in the same case)
					if (!handleRingOfGrease(dst, dst.getOffhandItem())) {
						handleDamageToWeaponOrShield(dst);
					}

					dst.setParryState(false);

					// A defender carrying Duelist's Wristbow shoots back after each parry.
					if (dst.getItemArray().contains("Duelist's Wristbow")) {
						handleWristbowAttack(dst, src);
					}
				} else { // Src missed the attack.
					SoundDefines.playSound(Sound.MeleeMiss, dst, null);
					printMeleeMiss(src, dst, weapon);
				}

				// The defender is revealed whatever the outcome.
				revealHiddenCreature(dst);
			}

			return;
		}

		/// <summary>
		/// Builds a new Crossbow and Bolt for each counter and takes damage straight from them with
		/// the agility modifier floored at 0; there is no to-hit roll and the bolt is not placed in
		/// the area.
		/// </summary>
		public static void handleWristbowAttack(Creature src, Creature dst)
		{
			if (src != null && dst != null) {
				int agilityMod = src.getAgilityModifier();

				if (agilityMod < 0) {
					agilityMod = 0;
				}

				Weapon weapon = (Weapon) Item.createItem("Crossbow", true);
				Arrow arrow = (Arrow) Item.createItem("Bolt", true);

				Damage.Result result = Damage.getWeaponDamage(src, dst, weapon, arrow, 0, agilityMod, false, false, false);

				if (result != null) {
					if (src == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You perform a counter attack and shoot a bolt at %s with your wristbow.", dst.getTheName(false)), false);
					} else if (dst == Singletons.player) {
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s performs a counter attack and shoots a bolt at you with a wristbow.", src.getTheName(true)), false);
					}

					// The hit is logged as a plain SUCCESS, never a critical.
					printArrowHits(src, dst, arrow, result, Dice.SUCCESS);
					Damage.applyDamageEffects(src, dst, result);
					SoundDefines.playSound(Sound.RearmWeapon, null, null);
				}
			}
		}

		/// <summary>
		/// A shield bash rolls against a flat threshold of 7 and ignores the defender's block,
		/// dodge and parry; without DUAL_WIELD it takes the same off-hand penalty as
		/// handleMeleeAttack.
		/// </summary>
		public static void handleShieldBash(Creature src, Creature dst, Shield shield)
		{
			if (src != null && dst != null && shield != null) {
				if (handleRingOfGrease(src, shield)) {
					return;
				}

				int strengthMod = src.getStrengthModifier();
				int hitModifier = strengthMod;
				int damageModifier = strengthMod;

				// Weapon Special Bonus
				hitModifier += src.getMeleeHitModifier();

				if (!src.isTalentKnown(Talents.DUAL_WIELD)) {
					hitModifier -= 2;

					if (damageModifier >= 0) {
						damageModifier = -1;
					} else {
						damageModifier = damageModifier * 2;
					}
				}

				bool reroll1 = Dice.rerollFailedMeleeToHitRolls(src);
				bool reroll2 = Dice.rerollSuccessfulMeleeToHitRolls(src);

				int result = 7;
				int hitRoll = Dice.roll("2D6");

				if ((hitRoll + hitModifier < result && reroll1) || (hitRoll + hitModifier >= result && reroll2)) {
					hitRoll = Dice.roll("2D6");
				}

				// automatic success and possible critical success for asleep, paralysed, shocked, stunned and polymorphed targets
				if (dst.isAsleep() || dst.isParalysed() || dst.isShocked() || dst.isStunned() || dst.isPolymorphed()) {
					if (Dice.roll("D6") + src.getCriticalSuccessModifier() >= 6) {
						hitRoll = 12;
					} else {
						hitRoll = result - hitModifier;
					}
				}

				// A fumbled bash wears the basher's own weapon or shield.
				if (hitRoll - src.getCriticalFailureModifier() <= 2) {
					SoundDefines.playSound(Sound.MeleeMiss, dst, null);
					printShieldBashMiss(src, dst);
					handleDamageToWeaponOrShield(src);
				} else if (hitRoll + src.getCriticalSuccessModifier() >= 12) {
					// Shield damage 4 with modifier 1 against resistance 2 nets 3; at 0 or below
					// the bash is logged but applies nothing.
					int damage = shield.getDamage().getDamage() + damageModifier;
					int resistance = dst.getModifiedPhysicalResistance(true);
					int netDamage = damage - resistance;

					SoundDefines.playSound(Sound.MeleeBlock, dst, null);
					printShieldBashHits(src, dst, netDamage, true);

					if (netDamage > 0) {
						Damage.Result bashDamage = new Damage.Result(true);

						bashDamage.setPhysicalDamage(netDamage);
						// Every damaging bash also carries knock-back 1.
						bashDamage.setKnockBackDamage(1);

						Damage.applyDamageEffects(src, dst, bashDamage);

						if (dst.getHealth() > 0) {
							if (!dst.isImmuneToStun()) {
								// A critical bash stuns for 2D3 turns, halved against closed
								// armour and raised to at least 1: a roll of 3 becomes 1.
								int duration = Dice.roll("2D3");
								Item armour = dst.getEquippedItem(Equipment.ARMOUR);

								if (armour != null && armour is Armour) {
									if (((Armour) armour).isClosed()) {
										duration = duration / 2;
									}
								}

								if (duration == 0) {
									duration = 1;
								}

								dst.getEffects().addStatusEffect(Effects.STUNNED, duration, 0, src.getID(), false);
							}
						} else {
							// A killing bash on the player records the shield bash as cause of
							// death.
							if (dst == Singletons.player) {
								Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_SHIELD_BASH, Localization.getPronounString(Pronoun.He), src.getPrefixedName(false)));
							}
						}
					}
				} else if (hitRoll + hitModifier >= result) {
					int damage = shield.getDamage().getDamage() + damageModifier;
					int resistance = dst.getModifiedPhysicalResistance(false);
					int netDamage = damage - resistance;

					SoundDefines.playSound(Sound.MeleeBlock, dst, null);
					printShieldBashHits(src, dst, netDamage, false);

					if (netDamage > 0) {
						Damage.Result bashDamage = new Damage.Result(false);

						bashDamage.setPhysicalDamage(netDamage);
						bashDamage.setKnockBackDamage(1);

						Damage.applyDamageEffects(src, dst, bashDamage);

						if (dst.getHealth() > 0) {
							if (!dst.isImmuneToStun()) {
								// A normal bash stuns for only D3 turns; a roll of 1 halved is 0
								// and is raised back to 1.
								int duration = Dice.roll("D3");
								Item armour = dst.getEquippedItem(Equipment.ARMOUR);

								if (armour != null && armour is Armour) {
									if (((Armour) armour).isClosed()) {
										duration = duration / 2;
									}
								}

								if (duration == 0) {
									duration = 1;
								}

								dst.getEffects().addStatusEffect(Effects.STUNNED, duration, 0, src.getID(), false);
							}
						} else {
							if (dst == Singletons.player) {
								Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_SHIELD_BASH, Localization.getPronounString(Pronoun.He), src.getPrefixedName(false)));
							}
						}
					}
				} else { // Src missed the attack.
					SoundDefines.playSound(Sound.MeleeMiss, dst, null);
					printShieldBashMiss(src, dst);
				}

				revealHiddenCreature(dst);
			}

			return;
		}

		/// <summary>
		/// Starts a charge; every rejection returns CancelAction except a failed canAttackCheck,
		/// which spends one energy and returns FinishAction.
		/// </summary>
		public static ActionState chargeAt(Creature creature, int x, int y, bool printLog = true)
		{
			if (creature != null) {
				Creature target = Singletons.area.getCreature(x, y);

				if (target != null) {
					int xMod = target.getX() - creature.getX();
					int yMod = target.getY() - creature.getY();

					// Offsets of 1 and -1 count as adjacent and are refused, while an offset of 2
					// on either axis is allowed.
					if (Math.Abs(xMod) <= 1 && Math.Abs(yMod) <= 1) {
						if (Singletons.player == creature) {
							Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't charge adjacent targets."), false);

							SoundDefines.playSound(Sound.CantUse, null, null);
						}

						return ActionState.CancelAction;
					}

					if (creature != target) {
						if (!creature.isEnemy(target)) {
							creature.addEnemy(target);
						}
					}

					if (!canAttackCheck(creature, target)) {
						creature.adjustEnergy(-1);

						revealHiddenCreature(creature);

						return ActionState.FinishAction;
					}

					// Levitating or strider creatures pass over hazards in the charge path.
					bool ignoreHazard = creature.isLevitated() || creature.isStrider();
					List<Location> path = Singletons.area.getShortestPath(creature.getX(), creature.getY(), x, y, 8, false, false, false, ignoreHazard);

					if (path != null) {
						// Only paths with three or four entries are accepted; longer, shorter and
						// missing paths fall through to the refusal below.
						if (path.Count == 3 || path.Count == 4) { // prevent exploit where having large range weapons allows for pseudo-big-ranged attacks
							creature.adjustEnergy(-1);

							// The player's charge is always logged; other creatures' charges only
							// when printLog is true.
							if (creature == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You charge at %s.", target.getPrefixedName(false)), false);
							} else if (printLog) {
								Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s charges at %s.", creature.getLocalizedName(), target.getPrefixedName(false)), false);
							}

							revealHiddenCreature(creature);

							return Singletons.areaAnim.getMovementAnim(creature).chargeAt(creature, target, path);
						}
					}

					if (Singletons.player == creature) {
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't charge there."), false);

						SoundDefines.playSound(Sound.CantUse, null, null);
					}
				} else {
					if (Singletons.player == creature) {
						Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You can't charge there."), false);

						SoundDefines.playSound(Sound.CantUse, null, null);
					}
				}

				return ActionState.CancelAction;
			}

			return ActionState.CancelAction;
		}

		/// <summary>
		/// Lands a charge: moves anyone standing on the landing tile to a random adjacent tile,
		/// moves the charger, then strikes unless the charger is snared.
		/// </summary>
		public static void finishCharge(Creature creature, Creature target, int x, int y)
		{
			if (creature != null && target != null) {
				Creature blockingCreature = Singletons.area.getCreature(x, y);

				if (blockingCreature != null) {
					Location tmpLocation = Singletons.area.getRandomAdjacentLocation(x, y);

					if (tmpLocation != null) {
						blockingCreature.setLocation(tmpLocation.x, tmpLocation.y);

						// The displaced creature triggers tile entry at its new tile before the
						// charger moves in.
						handleTileEntry(blockingCreature, tmpLocation.x, tmpLocation.y);
					}
				}

				creature.setLocation(x, y);

				handleTileEntry(creature, x, y);

				if (!isSnared(creature)) {
					// The main-hand blow carries HEROIC_CHARGE for +1 damage; the off-hand
					// follow-up carries no talent and reads the off-hand item directly.
					long talent = Talents.HEROIC_CHARGE;
					Item left = creature.getMainHandItem();

					if (left != null && left is Weapon) {
						handleMeleeAttack(creature, target, (Weapon) left, talent, false);

						if (!((Weapon) left).isTwoHanded() && !target.isDead()) {
							Item right = creature.getOffhandItem();

							if (right != null && right is Weapon) {
								handleMeleeAttack(creature, target, (Weapon) right, 0, true);
							}
						}
					} else {
						handleMeleeAttack(creature, target, null, talent, false);
					}

					ParticleEffects.showMeleeAttack(target.getX(), target.getY());
				} else {
					// A snared player only sees the tile's entry message and makes no strike.
					if (creature == Singletons.player) {
						string message = Singletons.area.onEntry(x, y);

						if (message != null) {
							Singletons.combatLog.println(message, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Rolls an agility check against 7 plus the range modifier and returns a Dice result, or
		/// Dice.IMPOSSIBLE for a null shooter or weapon.
		/// </summary>
		public static int rangedToHitCheck(Creature src, Weapon weapon, int rangeModifier, long talent)
		{
			if (src != null && weapon != null) {
				if (src.isTalentKnown(Talents.KEEN_EYE)) {
					// KEEN_EYE halves the range modifier with integer division, so 5 becomes 2.
					rangeModifier /= 2;
				}

				int agilityMod = src.getAgilityModifier();
				int strengthMod = src.getStrengthModifier();

				// A slow weapon with SLOW_AND_STEADY replaces the talent and lets strength stand
				// in for agility when it is higher.
				if (weapon.isSlow() && src.isTalentKnown(Talents.SLOW_AND_STEADY)) {
					talent = Talents.SLOW_AND_STEADY;

					if (strengthMod > agilityMod) {
						agilityMod = strengthMod;
					}
				}

				agilityMod += src.getRangedHitModifier();

				bool reroll1 = Dice.rerollFailedRangedToHitRolls(src);
				bool reroll2 = Dice.rerollSuccessfulRangedToHitRolls(src);

				// AIMED_SHOT and SLOW_AND_STEADY always get a reroll on failure.
				if (talent == Talents.AIMED_SHOT || talent == Talents.SLOW_AND_STEADY) {
					reroll1 = true;
				}

				int result = Dice.abilityCheck(src, 7 + rangeModifier, agilityMod);

				if ((Dice.isFailure(result) && reroll1) || (Dice.isSuccess(result) && reroll2)) {
					result = Dice.abilityCheck(src, 7 + rangeModifier, agilityMod);
				}

				return result;
			}

			return Dice.IMPOSSIBLE;
		}

		// Returns true if the arrow hit a wall.
		public static bool handleRangedHit(Creature src, Arrow arrow, int result, int x, int y, long talent, bool printLog)
		{
			bool hitWall = false;

			// A shot is resolved only once, because its shot flag is cleared before anything else.
			if (src != null && arrow != null && arrow.isShot()) {
				Creature dst = Singletons.area.getCreature(x, y);

				arrow.setShot(false);

				if (dst != null) {
					// Critical failure and critical success both pass true for the critical flag.
					bool critical = (result == Dice.CRITICAL_FAILURE || result == Dice.CRITICAL_SUCCESS);

					// Damage is dealt only when the shooter's main hand holds a Weapon; the target
					// is revealed either way.
					if (src.getMainHandItem() is Weapon) {
						Weapon weapon = (Weapon) src.getMainHandItem();

						int agilityMod = src.getAgilityModifier();
						int strengthMod = src.getStrengthModifier();

						if (weapon.isSlow() && src.isTalentKnown(Talents.SLOW_AND_STEADY) && (strengthMod > agilityMod)) {
							agilityMod = strengthMod;
						}

						Damage.Result damage = Damage.getWeaponDamage(src, dst, weapon, arrow, talent, agilityMod, critical, false, false);

						if (damage != null) {
							if (printLog) {
								printArrowHits(src, dst, arrow, damage, result);
							}

							Damage.applyDamageEffects(src, dst, damage);
						}
					}

					revealHiddenCreature(dst);
				} else if (Singletons.area.isPassable(x, y, false, false)) {
					if (printLog) {
						SoundDefines.playSound(Sound.ArrowLands, null, new Location(x, y));

						printArrowLands(src, arrow, result, x, y);
					}

					checkWaterAndAddItem(arrow, x, y, null);
				} else {
					if (printLog) {
						printArrowBreaks(src, arrow, result, x, y);
					}

					hitWall = true;
				}
			}

			return hitWall;
		}

		/// <summary>
		/// Rolls a thrown to-hit check with agility plus the ranged hit modifier against 7 plus the
		/// range modifier, or returns Dice.IMPOSSIBLE for a null thrower.
		/// </summary>
		public static int thrownToHitCheck(Creature src, int rangeModifier)
		{
			if (src != null) {
				if (src.isTalentKnown(Talents.KEEN_EYE)) {
					rangeModifier /= 2;
				}

				int agilityMod = src.getAgilityModifier();
				int rangedMod = src.getRangedHitModifier();

				int hitModifier = agilityMod + rangedMod;

				// DEADLY_THROW lets strength replace agility when it is higher; the ranged hit
				// modifier is kept.
				if (src.isTalentKnown(Talents.DEADLY_THROW)) {
					int strengthMod = src.getStrengthModifier();

					if (strengthMod > agilityMod) {
						hitModifier = strengthMod + rangedMod;
					}
				}

				bool reroll1 = Dice.rerollFailedRangedToHitRolls(src);
				bool reroll2 = Dice.rerollSuccessfulRangedToHitRolls(src);
				int result = Dice.abilityCheck(src, 7 + rangeModifier, hitModifier);

				if ((Dice.isFailure(result) && reroll1) || (Dice.isSuccess(result) && reroll2)) {
					result = Dice.abilityCheck(src, 7 + rangeModifier, hitModifier);
				}

				return result;
			}

			return Dice.IMPOSSIBLE;
		}

		/// <summary>
		/// Makes dst a non-hostile, fed companion of src: its enemies are cleared, src's friends
		/// and enemies are copied to it, and it targets src. The message assumes dst took the item.
		/// </summary>
		private static void tameCreature(Creature src, Creature dst, Item item)
		{
			if (src == Singletons.player) {
				if (item is Food) {
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s snaps %s and swallows it whole.", dst.getTheName(true), item.getTheName(false)), false);
				} else {
					Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s snaps %s and drains its power.", dst.getTheName(true), item.getTheName(false)), false);
				}
			}

			// Enemies are cleared before src's lists are copied, so dst ends up with src's enemies
			// only.
			dst.removeAllEnemies(Singletons.area);
			dst.setHostile(false);

			dst.setHungerLevel(Hunger.SATIATED);
			dst.setThirstLevel(Thirst.SATIATED);

			src.copyFriendsToFriend(dst);
			src.copyEnemiesToFriend(dst);
			src.addFriend(dst);

			if (src == Singletons.player) {
				// Clears the cursor animation data for the player.
				Singletons.cursorAnim.clearData(true);
			}

			dst.setTarget(new Target(src));
		}
	}
}
