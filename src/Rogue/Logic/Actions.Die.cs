/*
 * Handles a creature's death: it clears links to the creature, removes it from the area, plays
 * effects and log lines, drops its belongings, and updates quest, achievement and statistic state
 * for particular kills. The single method `die` first unbinds familiar rings and passes enemy
 * knowledge to friends. It then follows exactly one removal path: illusion, summoned, respawning
 * undead, or ordinary death, the last of which may end in drowning, a chasm, an item drop or a
 * spawned replacement. Afterwards, shared checks for dog collars, named bosses and kill counters
 * run on most of those paths. All game state is reached through the `Singletons` area, player, log
 * and animation objects.
 */
using System;

using UnityEngine;
using Random = UnityEngine.Random;

using Rogue.Logic.Items;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		// Kill this creature
		public static void die(Creature creature)
        {

			////////////////////////////////////////////////
			// REMOVE DEAD CREATURE AND SPAWN PARTICLES

			if (creature != null && !creature.isDeadened())
			{
				// Reached only for a non-null creature whose deadened flag is not yet set, so a
				// repeated call on an already dead creature does nothing. Revealing it first lets
				// the later visibility checks and messages treat it as a seen creature.
				revealHiddenCreature(creature);

				// Destroy summoner's ring
				Rings.checkRingOfFamiliar(creature, creature.getEquippedItem(Equipment.RING_1), null);
				// The dying creature's own rings are checked in both slots, passing null for the
				// third argument; a familiar ring it wears is dealt with there, not in the block
				// below.
				Rings.checkRingOfFamiliar(creature, creature.getEquippedItem(Equipment.RING_2), null);

				// Destroy master's ring if this creature is a familiar
				if (creature is Familiar)
				{
					// A familiar stores its owner as an ID string, so the owner has to be looked
					// up in the current area; if the owner is not in this area, no ring is
					// removed.
					String ownerId = ((Familiar)creature).getOwner();
					Creature owner = Singletons.area.getCreature(ownerId);
					if (owner != null)
					{
						if (owner.getEquippedItem(Equipment.RING_1) != null)
						{
							Ring ring = (Ring)owner.getEquippedItem(Equipment.RING_1);
							// A ring counts as bound to this familiar only when its effect bits
							// include `FAMILIAR` and its owner value equals the dying creature's
							// ID. For example, a ring whose owner value is another familiar's ID
							// stays equipped.
							if (ring != null && (ring.getEffect() & Rings.FAMILIAR) > 0 && ring.getOwner() != null)
							{
								if (creature.getID().CompareTo(ring.getOwner()) == 0)
								{
									// The bound ring is removed from the owner outright rather
									// than dropped, so it does not survive its familiar.
									owner.removeItem(ring);

									// Show particle effect and info text
									ParticleEffects.showSpellEffect(Spells.DISPEL_MAGIC, owner.getX(), owner.getY(), false);
									if (owner == Singletons.player)
									{
										// The destruction message appears only when the owner is
										// the player; other owners lose the ring silently apart
										// from the particle effect.
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s worn on your main hand is destroyed.",
											ring.getTheName(true)), false);
									}
								}
							}
						}

						if (owner.getEquippedItem(Equipment.RING_2) != null)
						{
							// Same check as the main-hand slot, so a creature with both slots
							// bound to this familiar loses both rings.
							Ring ring = (Ring)owner.getEquippedItem(Equipment.RING_2);
							if (ring != null && (ring.getEffect() & Rings.FAMILIAR) > 0 && ring.getOwner() != null)
							{
								if (creature.getID().CompareTo(ring.getOwner()) == 0)
								{
									owner.removeItem(ring);

									ParticleEffects.showSpellEffect(Spells.DISPEL_MAGIC, owner.getX(), owner.getY(), false);
									if (owner == Singletons.player)
									{
										Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s worn on your offhand is destroyed.",
											ring.getTheName(true)), false);
									}
								}
							}
						}
					}
				}

				// The position is captured before any removal, and every later effect, tile, spawn
				// and item drop uses these saved coordinates.
				int creatureWasX = creature.getX();
				int creatureWasY = creature.getY();

				// Let friends know about each others enemies
				if (creature.getEnemyCount() > 0 && creature.getFriendCount() > 0)
				{
					// Each friend receives a copy of the dying creature's enemy list before the
					// friend links are cleared below; doing it after `removeAllFriends` would
					// leave no friends to iterate.
					for (int i = 0; i < creature.getFriendCount(); i++)
					{
						Creature friend = Singletons.area.getCreature(creature.getFriend(i));
						creature.copyEnemiesToFriend(friend);
					}
				}

				// Let friends not know this creature - remove from friend arrays
				creature.removeAllFriends(Singletons.area);
				// Both relation lists are cleared in the area so that no other creature keeps
				// pointing at the dead one as a friend or enemy.
				creature.removeAllEnemies(Singletons.area);

                // Exactly one of four removal paths runs: illusion, summoned, the respawning
                // undead, or ordinary death. The first three remove the creature without setting
                // the deadened flag and without dropping any items.
                if (creature.isIllusion())
                {
                    Singletons.area.removeCreature(creature);

                    // The vanish message and repaint happen only when the player's position has
                    // line of sight to the death tile.
                    if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), creatureWasX, creatureWasY))
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s vanishes.",
                               creature.getLocalizedName()), false);
                        Singletons.areaAnim.repaint();
                    }
                }
                else if (creature.isSummoned())
				{
					// A summoned creature leaves a blood tile but none of its items.
					Singletons.area.removeCreature(creature);
					Singletons.area.addTile(new Blood(), creatureWasX, creatureWasY, false);

					if (creature.isDaemon())
					{
						// Daemons show a banish effect instead of the blood splash and spatter
						// used for other summons.
						ParticleEffects.showSpellEffect(Spells.BANISH_DAEMON, creatureWasX, creatureWasY, false);
					}
					else
					{
						ParticleEffects.showBloodSplash(creatureWasX, creatureWasY);
						ParticleEffects.showBloodSpatter(creatureWasX, creatureWasY);
					}

					Singletons.areaAnim.repaint();
				}
				else if (creature is Undead && creature.getName().CompareTo("Immortal") == 0)
				{
					// Immortal that is close to a grave gets out again
					Singletons.area.removeCreature(creature);

					if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(),
															creatureWasX, creatureWasY))
					{
						// The renewing effect is placed at the creature's current coordinates
						// after its removal, while the other effects in this branch use the saved
						// death coordinates.
						ParticleEffects.showSpellEffect(Spells.RENEWING_TOUCH, creature.getX(), creature.getY(), false);

						Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s vanishes.",
							creature.getLocalizedName()), false);
						Singletons.areaAnim.repaint();
					}

					// Spawn a ghost
					Creature ghost = Creature.createNamedCreature("Ghost");
					if (ghost != null)
					{
						// The ghost is marked summoned, so if it dies it takes the summoned path
						// above, leaving only blood and spawning nothing further.
						ghost.setSummoned(true);
						ghost.addEnemy(Singletons.player);
						Singletons.area.addCreature(ghost, creatureWasX, creatureWasY);
						ParticleEffects.showSpellEffect(Spells.TURN_UNDEAD, creatureWasX, creatureWasY, false);
						// A one-turn stun on the new ghost keeps it from acting in the same turn
						// it appears.
						ghost.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null);
					}

					// Find the nearest grave to respawn the immortal
					Tile grave = Singletons.area.getNearestTile(TileType.Grave, creature, 24, false);
					if (grave != null)
					{
						Location location = Singletons.area.getRandomAdjacentLocation(grave.getX(), grave.getY(), false);
						if (location != null)
						{
							// A fresh creature is built instead of reusing the removed one, so it
							// starts with full default stats and is set hostile to the player.
							Creature immortal = Creature.createNamedCreature("Immortal");
							if (immortal != null)
							{
								immortal.addEnemy(Singletons.player);
								Singletons.area.addCreature(immortal, location.x, location.y);
								ParticleEffects.showSpellEffect(Spells.TURN_UNDEAD, location.x, location.y, false);
								SoundDefines.playSound(Sound.SpawnUndead);
							}
						}
					}
				}
				else
				{
					// A detonator explodes and then continues into the ordinary-death checks
					// below, so it can still drop items, drown or trigger boss logic afterwards.
					if (creature.isDetonator())
					{
						Singletons.area.removeCreature(creature);
						Singletons.area.addTile(new Blood(), creatureWasX, creatureWasY, false);

						// Show possible logging
						if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(),
															creatureWasX, creatureWasY))
						{
							Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s explodes.",
								creature.getLocalizedName()), false);
							Singletons.areaAnim.repaint();
						}

						// Both effects are given to the dying creature just before its orb hit,
						// presumably so the explosion benefits from them; each is added at
						// strength 1 for 5 turns.
						creature.getEffects().addMagicEffect(Effects.AMPLIFY_MAGIC, 1, 5, null);
						creature.getEffects().addMagicEffect(Effects.ENLARGE_ORB, 1, 5, null);

						ParticleEffects.showBloodSplash(creatureWasX, creatureWasY);
						ParticleEffects.showBloodSpatter(creatureWasX, creatureWasY);

						if (creature.getMainHandItem() == Weapon.VENOMOUS_BRANCH)
						{
							// The hit level is the creature's level divided by 4 with integer
							// division; for example, level 10 gives 2 and level 3 gives 0. The
							// element is venom when the main-hand item is the venomous branch and
							// fire otherwise.
							Spells.handleSpellHit(creature, Spells.VENOMOUS_ORB, Dice.SUCCESS, creature.getLevel() / 4, creatureWasX, creatureWasY, true);
						}
						else
						{
							Spells.handleSpellHit(creature, Spells.FLAMING_ORB, Dice.SUCCESS, creature.getLevel() / 4, creatureWasX, creatureWasY, true);
						}
					}

					//////////////////////////////////////////////////////
					// TILE DISAPPEARD OR CHASM

					Tile standingOn = Singletons.area.getTile(creatureWasX, creatureWasY);
					// A tile that needs a swim check swallows the body. The creature is removed
					// with no item drop and no deadened flag, and the log line is skipped for the
					// player.
					if (standingOn != null && standingOn is Snareable && ((Snareable)standingOn).requiresSwimCheck())
					{
						Singletons.area.removeCreature(creature);

						// Show possible logging
						if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(),
															creatureWasX, creatureWasY))
						{
							if (creature != Singletons.player)
							{
								Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s dies and sinks in the water.",
									creature.getLocalizedName()), false);
							}
							SoundDefines.playSound(Sound.EnterWaterPit, creature);
							Singletons.areaAnim.repaint();
						}
					}
					else if (standingOn == null && Singletons.area.isChasm(creatureWasX, creatureWasY) && Singletons.area.getChasmType() > 0)
					{
						Singletons.area.removeCreature(creature);

						// Show possible logging
						if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(),
															creatureWasX, creatureWasY))
						{
							if (Singletons.area.getChasmType() == ChasmType.Lava)
							{
								if (creature != Singletons.player)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s dies and sinks in the lava.",
										creature.getLocalizedName()), false);
								}
								SoundDefines.playSound(Sound.OnFire, creature);
							}
							else if (Singletons.area.getChasmType() == ChasmType.Water)
							{
								if (creature != Singletons.player)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s dies and sinks in the water.",
										creature.getLocalizedName()), false);
								}
								SoundDefines.playSound(Sound.EnterWaterPit, creature);
							}

							Singletons.areaAnim.repaint();
						}
					}
					else
					{
						//////////////////////////////////////////////////////
						// DIE AND DROP ITEMS / SPAWN THINGS / SPAWN MORE

						// Affected creature may drop a soul gem
						if (creature.isAffectedBy(Effects.CAPTURE_SOUL))
						{
							// A D6 roll of 5 or 6 gives the black gem, so there is a 2 in 6 chance
							// of the black gem and 4 in 6 of the ordinary one.
							if (Dice.roll("D6") >= 5)
							{
								checkWaterAndAddItem(Item.createItem("Black Soul Gem"), creatureWasX, creatureWasY);
							}
							else
							{
								checkWaterAndAddItem(Item.createItem("Soul Gem"), creatureWasX, creatureWasY);
							}
						}

						// Stop the toll bell when collector dies
						Effect bell = creature.getEffects().findEffect(Effects.POLYMORPHED);
						if (bell != null)
						{
							creature.getEffects().removeEffect(bell);
						}

						// Drop creature items and equipment
						ItemArray items = creature.getItemArray();
						// The loop runs from the end because `removeItem(i)` takes the item out of
						// the array. Going forward would shift later items onto indices that were
						// already checked. Static items stay with the body.
						for (int i = items.getItemCount() - 1; i >= 0; i--)
						{
							if (items.getItem(i) != null && !items.getItem(i).isStatic())
							{
								checkWaterAndAddItem(items.removeItem(i), creatureWasX, creatureWasY);
							}
						}

						Equipment equipment = creature.getEquipment();
						// Equipment is addressed by fixed slot index, so a forward loop over all
						// `SLOTS` is fine; static equipment stays equipped.
						for (int i = 0; i < Equipment.SLOTS; i++)
						{
							if (equipment.getItem(i) != null && !equipment.getItem(i).isStatic())
							{
								checkWaterAndAddItem(equipment.removeItem(i), creatureWasX, creatureWasY);
							}
						}

						// Drop merchandise
						ItemArray merchandise = creature.getMerchandise();
						if (merchandise != null)
						{
							// Merchandise is also walked backwards, because items are removed by
							// reference during the loop.
							for (int i = merchandise.getItemCount() - 1; i >= 0; i--)
							{
								Item item = merchandise.getItem(i);
								if (item != null && !item.isStatic())
								{
									if (!(item is Stackable))
									{
										// Non-stackable wares lose their identified state, so
										// items dropped by a merchant must be identified again;
										// stackables keep theirs.
										item.setIdentified(false);
									}

									merchandise.removeItem(item);
									checkWaterAndAddItem(item, creatureWasX, creatureWasY);
								}
							}
						}

						// Cultist spawns a new lasher when killed
						String name = creature.getName();
						// A Cultist never gets the deadened flag. It is removed and replaced by a
						// lasher, and the early return skips every module-specific check below,
						// including the counters.
						if (name != null && name.CompareTo("Cultist") == 0)
						{
							Singletons.area.removeCreature(creature);
							ParticleEffects.showBloodSplash(creatureWasX, creatureWasY);
							Monster.spawnLasher(creature, creatureWasX, creatureWasY);
							return;
						}
						else
						{
							// Finally: set flag
							creature.setDeadened(true);

							// Show possible logging
							if (creature != Singletons.player && Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(),
																	creatureWasX, creatureWasY))
							{
								Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs,
									"%s dies.", creature.getLocalizedName()), false);
								Singletons.areaAnim.repaint();
							}
						}
					}
				}

				//////////////////////////////////////////////////////
				// MODULE SPECIFIC CHECKS

				// Remove collar if player dog dies
				if (creature.isPlayerDog())
				{
					// Only the first dog collar in the player's inventory is removed, and only if
					// it is a `Tool`.
					Item collar = Singletons.player.getItemArray().getFirstItem("Dog Collar");
					if (collar != null && collar is Tool)
					{
						Singletons.player.removeItem(collar);
					}

					// Also remove collars left around
					int count = Singletons.area.getItemCount();
					// The item count is read once before the loop, and every `Tool` on the ground
					// named exactly "Dog Collar" is removed from the area.
					for (int i = 0; i < count; i++)
					{
						collar = Singletons.area.getItem(i);
						if (collar != null && collar is Tool)
						{
							String collarName = collar.getName();
							if (collarName != null && collarName.CompareTo("Dog Collar") == 0)
							{
								Singletons.area.removeItem(collar);
							}
						}
					}
				}

				// See if some NPC or Boss perished
				if (creature != Singletons.player)
				{
					// The name checks form one else-if chain, so at most one boss branch runs per
					// death. Most of them play the victory sound, set a game event, reset the
					// encounter modifier to 0 and call `finishAction` to close the encounter.
					String name = creature.getName();
					if (name != null)
					{
						if (name.CompareTo("Dark Prince") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.combatLog.println("$1" + Localization.getString(StrCat.Encounters,
									"Prince Altren yells: What?!? This can't be! Noooo..."), false);
							Singletons.player.setCompleted(Player.GameEvent.PRINCE_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Prince Altren") == 0 && creature is Human)
						{
							Singletons.player.setCompleted(Player.GameEvent.PRINCE_MORPHED, true);

							// Spawn the dark prince
							Creature darkPrince = Creature.createNamedCreature("Dark Prince");
							if (darkPrince != null)
							{
								darkPrince.addEnemy(Singletons.player);
								Singletons.area.addCreature(darkPrince, creature.getX(), creature.getY());
								Singletons.combatLog.println("$1" + Localization.getString(StrCat.Encounters,
									"Prince Altren yells: Hahaha! You have finally set me free!"), false);
							}
							else
							{
								// If the second form cannot be created, this branch falls back to
								// the same outcome as killing the second form, so the encounter
								// still ends.
								SoundDefines.playVictorySound();
								Singletons.combatLog.println("$1" + Localization.getString(StrCat.Encounters,
									"Prince Altren yells: What?!? This can't be! Noooo..."), false);
								Singletons.player.setCompleted(Player.GameEvent.PRINCE_KILLED, true);
								Singletons.player.setEncounterModifier(0);
								Singletons.gameScreen.finishAction();
							}
						}
						else if (name.CompareTo("Master Gifin-Gif") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.ASSASSIN_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Beartamer Gareth") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.BEARTAMER_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Ice Queen Altara") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.ICE_QUEEN_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Archmage Gyffendal") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.ARCHMAGE_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Ryan the Trickster") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.TRICKSTER_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Swordmaster Logar") == 0)
						{
							Singletons.player.setCompleted(Player.GameEvent.SWORDMASTER_KILLED, true);
							SoundDefines.playVictorySound();
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Ranger Satyr'Dae") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.RANGER_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Dawid the Paladin") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.PALADIN_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (name.CompareTo("Gurmur") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.GURMUR_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();

							Achievements.setCompleted(Heritage.GURMURS_END, true, true);
						}
						else if (name.CompareTo("Dreadlord Nabon") == 0)
						{
							// If still near a grave - revive
							if (Singletons.area.getNearestTile(TileType.Grave, creature, 24, false) != null)
							{
								// Perform a rudimentary resurrection
								if (creature.getHealth() < 0)
								{
									// Health is first raised to zero and then raised by the
									// maximum health. For example, with health -7 and maximum 40,
									// the first call adds 7 to reach 0 and the second adds 40 to
									// reach 40.
									creature.adjustHealth(-creature.getHealth(), null);
								}
								creature.adjustHealth(creature.getMaxHealth(), null);
								// Clearing the deadened flag set above lets this creature take
								// part in combat again and lets a later call to `die` run in full.
								creature.setDeadened(false);

								creature.getDialogue().setEntry("set_enemy");
								Singletons.dialogueWindow.showDialogue(creature);

								ParticleEffects.showSpellEffect(Spells.RENEWING_TOUCH, creature.getX(), creature.getY(), false);
							}
							else
							{
								SoundDefines.playVictorySound();
								Singletons.player.setCompleted(Player.GameEvent.NABON_KILLED, true);
								Singletons.player.setEncounterModifier(0);
								Singletons.gameScreen.finishAction();

								Achievements.setCompleted(Challenge.NABONS_DEMISE, true, true);
							}
						}
						else if (name.CompareTo("Triggered Demonrat") == 0)
						{
							// This branch sets no game event; it only closes the encounter and
							// grants the challenge.
							SoundDefines.playVictorySound();
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();

							Achievements.setCompleted(Challenge.TRIGGERED_MUCH, true, true);
						}
						else if (name.CompareTo("Leo Noerde") == 0)
						{
							// This branch plays the stairs sound instead of the victory sound and
							// keeps the encounter modifier unchanged.
							SoundDefines.playSound(Sound.UseStairs);
							Singletons.player.setCompleted(Player.GameEvent.ARTIFICER_KILLED, true);

							// Show possible logging
							Singletons.combatLog.println("$1" + Localization.getString(StrCat.Encounters,
										"Leo Noerde yells: My work did not reach the quality it should have!"), false);
							Singletons.gameScreen.finishAction();
						}
						else if (Singletons.player.isCompleted(Player.GameEvent.RANDOM_SPAWNED) && creature.isQuestBoss())
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.RANDOM_SPAWNED, false);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();

							// The extra achievement requires the boss's name to be exactly "Dread
							// wolf" and is granted only if it is not already completed.
							if (name.CompareTo("Dread wolf") == 0 && !Achievements.isCompleted(Heritage.CANIS_WOOFUS, false))
							{
								Achievements.setCompleted(Heritage.CANIS_WOOFUS, true, true);
							}
						}
						else if (name.CompareTo("Balthar") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.BALTHAR_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();

							Achievements.setCompleted(Heritage.BALTHARS_DAY, true, true);

							// The challenge is granted only when the related failure event was
							// never set during the fight.
							if (!Singletons.player.isCompleted(Player.GameEvent.ANXIETY_FAILED))
							{
								Achievements.setCompleted(Challenge.BURNING_ANXIETY, true, true);
							}
						}
						else if (name.CompareTo("Ch'Ri") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.STEALER_KILLED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();

							Achievements.setCompleted(Heritage.THE_SHROOM_BAWL, true, true);

							if (!Singletons.player.isCompleted(Player.GameEvent.SHROOMPION_FAILED))
							{
								Achievements.setCompleted(Challenge.CHAMP_OF_CHAMPS, true, true);
							}

							if (Singletons.player.getMainHandItem() is Weapon)
							{
								Weapon weapon = (Weapon)Singletons.player.getMainHandItem();
								// The bloody-club legendary effect and a magical D6 damage die are
								// applied only when the player's main-hand weapon has image index
								// 6; any other weapon is left unchanged.
								if (weapon.getImageIndex() == 6)
								{
									Enchants.imbueLegendaryEffect(Challenge.BLOODY_CLUB, Weapon.BLOODY_CLUB);
									weapon.setDamage(new Damage("D6", Damage.MAGICAL));
								}
							}
						}
						else if (name.CompareTo("Skaldir") == 0)
						{
							SoundDefines.playVictorySound();

							// Update game state plus track which one went down
							if (creature.getProperty(Creature.POWER_UP_5))
							{
								Singletons.player.setCompleted(Player.GameEvent.SKALDIR_2_KILLED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_SPAWNED) ||
									Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_KILLED))
								{
									Singletons.player.setEncounterModifier(0);
									Singletons.gameScreen.finishAction();
								}
							}
							else
							{
								Singletons.player.setCompleted(Player.GameEvent.SKALDIR_1_KILLED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.SKALDIR_2_SPAWNED) ||
									Singletons.player.isCompleted(Player.GameEvent.SKALDIR_2_KILLED))
								{
									Singletons.player.setEncounterModifier(0);
									Singletons.gameScreen.finishAction();
								}
							}

							Achievements.setCompleted(Heritage.SKALDIRS_FATE, true, true);

							if (!Singletons.player.isCompleted(Player.GameEvent.UNDERTAKER_FAILED))
							{
								Achievements.setCompleted(Challenge.SKULLS_AND_BONES, true, true);
							}

							// The twin challenge requires both kill events, so it is granted on
							// whichever of the two deaths comes second.
							if (Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_KILLED) &&
								Singletons.player.isCompleted(Player.GameEvent.SKALDIR_2_KILLED))
							{
								Achievements.setCompleted(Challenge.BONEY_TWIN_JOB, true, true);
							}
						}
						else if (name.CompareTo("Boarstone") == 0)
						{
							SoundDefines.playVictorySound();
							Singletons.player.setCompleted(Player.GameEvent.MARKSMAN_FINISHED, true);
							Singletons.player.setEncounterModifier(0);
							Singletons.gameScreen.finishAction();
						}
						else if (creature is Undead)
						{
							// Check whether the undead is one of the ghosts
							if (name.CompareTo("Ghost of Arnold") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.ARNOLD_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Bruce") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.BRUCE_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Dolph") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.DOLPH_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Jason") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.JASON_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Jeanne") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.JEANNE_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Lyman") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.LYMAN_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Norris") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.NORRIS_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Randy") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.RANDY_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}
							else if (name.CompareTo("Ghost of Sylvie") == 0)
							{
								Singletons.player.setCompleted(Player.GameEvent.SYLVIE_SPAWNED, true);
								if (!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) &&
									!Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
								{
									Singletons.player.setCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED, true);
								}
							}

							// Final set of ghost busters - check all are cleared!
							if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3) ||
								Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_4))
							{
								if (!Singletons.player.isCompleted(Player.GameEvent.THE_GHOSTBUSTER_FAILED))
								{
									int areaSize = Singletons.area.getCreatureCount();
									bool all = true;
									for (int i = 0; i < areaSize; i++)
									{
										Creature ghostBuster = Singletons.area.getCreature(i);
										if (!ghostBuster.isDead() &&
											ghostBuster.getName() != null && ghostBuster.getName().StartsWith("Ghost of"))
										{
											all = false;
											break;
										}
									}

									if (all)
									{
										Achievements.setCompleted(Challenge.THE_GHOSTBUSTER, true, true);
									}
								}
							}
						}
					}

					// Generic - update saint kills
					if (Statistics.get(Statistic.SAINTS_SPAWNED) > 0 && creature.isDaemon())
					{
						Statistics.inc(Statistic.SAINTS_KILLED, 1);
						if (Statistics.get(Statistic.SAINTS_KILLED) >= 66)
						{
							Statistics.set(Statistic.SAINTS_SPAWNED, 0);
							Statistics.set(Statistic.SAINTS_KILLED, 0);
							Achievements.setCompleted(Challenge.ROAD_TO_HELL, true, true);
						}

						// A counted daemon is also removed from the area, even on the ordinary
						// path where its body would otherwise stay.
						Singletons.area.removeCreature(creature);
					}

					// Generic - update troll kills
					if (Statistics.get(Statistic.TROLLS_SPAWNED) > 0 && creature is Monster && creature.isInstanceOf("troll"))
					{
						Statistics.inc(Statistic.TROLLS_KILLED, 1);
						if (Statistics.get(Statistic.TROLLS_KILLED) >= 24)
						{
							Statistics.set(Statistic.TROLLS_SPAWNED, 0);
							Statistics.set(Statistic.TROLLS_KILLED, 0);
							Achievements.setCompleted(Challenge.WHOS_TROLLING, true, true);
						}

						Singletons.area.removeCreature(creature);
					}

					// Track lurker kills made with the Orangutang
					if (!Achievements.isCompleted(Challenge.DRAIN_THE_SWAMP) && creature is Monster)
					{
						if (creature.isInstanceOf("dweller") || creature.isInstanceOf("lurker"))
						{
							Item item = Singletons.player.getMainHandItem();
							if (item != null && item.getName().CompareTo("Orangutang") == 0)
							{
								Statistics.inc(Statistic.LURKERS_KILLED, 1);
								if (Statistics.get(Statistic.LURKERS_KILLED) >= 50)
								{
									Achievements.setCompleted(Challenge.DRAIN_THE_SWAMP, true, true);
								}
							}
						}
					}

					// Remove lasher and slicer once boss is dead in final phase 1
					if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1) && creature is Monster)
					{
						if (creature.isInstanceOf("lasher") || creature.isInstanceOf("slicer"))
						{
							Singletons.area.removeCreature(creature);
							ParticleEffects.showBloodSplash(creatureWasX, creatureWasY);
						}
					}
				}
			}
		}
    }
}
