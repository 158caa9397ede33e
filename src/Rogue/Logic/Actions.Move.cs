/*
 * Resolves one step of a creature by (dx, dy) and returns whether the step used up its action or
 * was cancelled. The step passes through a fixed series of stages. First confusion may replace the
 * direction. Then swimming and climbing rules apply in chasms, followed by snare escape and hidden
 * or silent-move handling. Last, the code either enters the square, with swap, attack, trap
 * warning and energy regeneration, or deals with the obstacle there, which it can break, push or
 * kick. The static fields finishPush, trapWarningShown and castWarningShown carry state between
 * calls. After a successful push this method calls itself so the creature steps into the square
 * just vacated.
 */
using System;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static partial class Actions
	{
		/// <summary>
		/// Returns CancelAction without side effects for a null creature or a zero step.
		/// FinishAction means a turn was spent, and some failed attempts also return it. `confuse`
		/// lets a caller keep the requested direction even while the creature is confused.
		/// </summary>
		public static ActionState move(Creature creature, int dx, int dy, long talent, bool confuse = true)
		{
			if (creature != null && (dx != 0 || dy != 0))
			{
				// Both axes are drawn again until at least one is non-zero, so a confused creature
				// never gets a null step.
				if (creature.isConfused() && confuse)
				{
					do
					{
						dx = RNG.random(3) - 1;
						dy = RNG.random(3) - 1;
					} while (dx == 0 && dy == 0);
				}

				int cx = creature.getX();
				int cy = creature.getY();
				int newX = cx + dx;
				int newY = cy + dy;
				bool moveSnared = false;
				bool silentTalent = false;
				// Set when this call is the follow-up step after a push, which suppresses the tile
				// entry text printed later.
				bool silent = finishPush | KeyConfig.skipNull();

				/* Movement in chasms */
				if (isSwimming(creature))
				{
					// With no energy left, a confused swimmer takes drowning damage and loses the
					// turn, while a clear-headed one is refused and keeps the turn.
					if (creature.getEnergy() == 0)
					{
						if (creature.isConfused())
						{
							// The dice string grows with level. Level 11 gives 11/7=1, so the
							// string is "2", and 11%7=4, 4/4=1, so "+1" is added: "2D3+1". Level 5
							// gives "D3+1" and level 3 gives "D3". This branch uses the player's
							// level, not the swimmer's.
							string diceStr = "";
							string bonusStr = "";
							int level = Singletons.player.getLevel();
							if (level / 7 > 0)
								diceStr = Convert.ToString(level / 7 + 1);
							if ((level % 7) / 4 > 0)
								bonusStr = "+1";

							Damage damage = new Damage(diceStr + "D3" + bonusStr, Damage.MAGICAL);
							Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, damage, false));

							if (creature == Singletons.player)
							{
								if (Singletons.area.getChasmType() == ChasmType.Lava)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You attempt to swim while exhausted and inhale some lava."));
									// Cause of death is recorded only after damage has been
									// applied, and only when health reached zero or below.
									if (creature.getHealth() <= 0)
										Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_LAVA_CHASM, Localization.getPronounString(Pronoun.He)));
								}
								else if (Singletons.area.getChasmType() == ChasmType.Water)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You attempt to swim while exhausted and inhale some water."));
									if (creature.getHealth() <= 0)
										Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_WATER_CHASM, Localization.getPronounString(Pronoun.He)));
								}
							}
							return ActionState.FinishAction;
						}
						else if (creature == Singletons.player)
						{
							// The refusal text depends on whether the target is open chasm or
							// ground or bridge.
							if (Singletons.area.isChasm(newX, newY) && !Singletons.area.isBridge(newX, newY))
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are too tired to swim at the moment."));
							else
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are too tired to climb out of the chasm at the moment."));
							SoundDefines.playSound(Sound.CantUse);
						}
						return ActionState.CancelAction;
					}

					// Swimming further into open chasm only costs energy. Any other target counts
					// as climbing out and needs a snare check.
					if (Singletons.area.isChasm(newX, newY) && !Singletons.area.isBridge(newX, newY))
						creature.adjustEnergy(-1);
					else
					{
						creature.adjustEnergy(-1);
						int level = creature.getLevel();
						// Climb difficulty is 6 below level 5, 7 below level 10, and 8 from level
						// 10 on.
						int difficulty = level < 5 ? 6 : (level < 10 ? 7 : 8);
						int result = Dice.snareCheck(creature, difficulty);

						// On a critical failure the climber takes the same level-scaled damage as
						// above, but here the creature's own level sets the dice. Any failure ends
						// the turn without moving.
						if (Dice.isCriticalFailure(result))
						{
							string diceStr = "";
							string bonusStr = "";
							if (level / 7 > 0)
								diceStr = Convert.ToString(level / 7 + 1);
							if ((level % 7) / 4 > 0)
								bonusStr = "+1";

							Damage damage = new Damage(diceStr + "D3" + bonusStr, Damage.MAGICAL);
							Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, damage, false));

							if (creature == Singletons.player)
							{
								if (Singletons.area.getChasmType() == ChasmType.Lava)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You attempt to climb out of the lava chasm but you inhale some fumes."));
									if (creature.getHealth() <= 0)
										Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_LAVA_CHASM, Localization.getPronounString(Pronoun.He)));
								}
								else if (Singletons.area.getChasmType() == ChasmType.Water)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You attempt to climb out of the water chasm but you inhale some water."));
									if (creature.getHealth() <= 0)
										Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_WATER_CHASM, Localization.getPronounString(Pronoun.He)));
								}
							}

							SoundDefines.playSound(Sound.PushBoulder, creature);
							return ActionState.FinishAction;
						}
						else if (Dice.isFailure(result))
						{
							if (creature == Singletons.player)
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fail to climb out of the chasm."));
							SoundDefines.playSound(Sound.PushBoulder, creature);
							return ActionState.FinishAction;
						}

						// On success there is no return, so execution falls through to the
						// ordinary movement code below.
						if (creature == Singletons.player)
							Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You succesfully climb out out of the chasm."));
						SoundDefines.playSound(Sound.PushBoulder, creature);
					}
				}
				else if (creature == Singletons.player && Singletons.area.isChasm(newX, newY) && !Singletons.area.isBridge(newX, newY))
				{
					if (Singletons.area.getChasmType() == ChasmType.Lava)
					{
						if (creature.isBlinded())
							Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fall down in a lava chasm."));
						else if (trapWarningShown)
							Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You step on a lava chasm and fall down."));
						silent = true;
					}
					else if (Singletons.area.getChasmType() == ChasmType.Water)
					{
						if (creature.isBlinded())
							Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fall down in a water chasm."));
						else if (trapWarningShown)
							Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You step on a water chasm and fall down."));
						silent = true;
					}
				}

				/* Movement in snare */
				if (isSnared(creature))
				{
					Tile tile = Singletons.area.getTile(cx, cy);
					// When breaksFreeFromSnare returns true, the whole movement block below is
					// skipped and the call ends with FinishAction.
					moveSnared = breaksFreeFromSnare(creature, (Snareable)tile);
					silentTalent = true;
				}

				if (!moveSnared)
				{
					// The silent-move talent always suppresses entry text. On any failure the
					// talent is cleared to 0, which re-enables energy regeneration and passes no
					// talent to attackAt.
					if (talent == Talents.SILENT_MOVE)
					{
						bool watched = false;
						// A creature already hidden or invisible is never treated as watched.
						// Otherwise any listed enemy with line of sight to it blocks the attempt.
						if (!creature.isHidden() && !creature.isInvisible())
						{
							for (int i = creature.getEnemyCount(), j = 0; j < i; j++)
							{
								Creature enemy = Singletons.area.getCreature(creature.getEnemy(j));
								if (enemy != null && Singletons.area.canBeSeen(creature.getX(), creature.getY(), enemy.getX(), enemy.getY()))
								{
									watched = true;
									break;
								}
							}
						}

						if (!watched)
						{
							creature.adjustEnergy(-1);

							System.Collections.Generic.List<Creature> creaturesWithin = Singletons.area.getCreaturesWithin(cx, cy, 3, false, false);
							// Difficulty adds weight and nearby crowd and subtracts invisibility.
							// A hidden creature with weight modifier 1 and two creatures within 3
							// squares gets 6+1+2=9. A visible, non-invisible one would get
							// 8+1+2=11.
							int modifiers = creature.getWeightModifier() - (creature.isInvisible() ? 1 : 0);
							if (creaturesWithin != null)
								modifiers += creaturesWithin.Count;
							int difficulty = 8 + (creature.isHidden() ? -2 : 0);

							if (Dice.isSuccess(Dice.sneakCheck(creature, difficulty + modifiers)))
							{
								// Success hides a visible creature. An already hidden player only
								// gets a message when the step will actually land on a free
								// square.
								if (creature.isHidden() == false)
								{
									if (creature == Singletons.player)
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You move silently and hide in plain sight."));
									creature.setHidden(true);
								}
								else if (creature == Singletons.player && Singletons.area.isPassable(newX, newY, false, false) && Singletons.area.getCreature(newX, newY) == null)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You move silently and remain hidden."));
								}
							}
							else
							{
								// When a hidden non-player fails, the player hears of it only if
								// the player stands on the target square.
								if (creature.isHidden())
								{
									if (creature == Singletons.player)
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fail to move silently and become visible."));
									else if (Singletons.area.getCreature(newX, newY) == Singletons.player)
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s becomes visible.", creature.getLocalizedName()));
									creature.setHidden(false);
								}
								else if (creature == Singletons.player)
								{
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fail to move silently."));
								}
								talent = 0;
							}
						}
						else
						{
							if (creature == Singletons.player)
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You fail to hide due to being watched by someone."));
							talent = 0;
						}
						silent = true;
					}
					else if (creature.isHidden())
					{
						if (!Singletons.area.isPassable(newX, newY, false, false) || !creature.getEquipment().isEquipped(Amulets.getName(Amulets.SEVEN_KEYS)))
						{
							if (creature == Singletons.player)
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are no longer hidden."));
							else if (Singletons.area.getCreature(newX, newY) == Singletons.player)
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s is no longer hidden.", creature.getLocalizedName()));
							creature.setHidden(false);
							silent = true;
						}
					}

					/* Handle movement */
					if (Singletons.area.isPassable(newX, newY, false, false))
					{
						// An occupied passable square means a swap, a refusal or an attack. Only a
						// creature with none of the listed mental states, facing a non-hostile
						// non-enemy, gets the peaceful options.
						Creature other = Singletons.area.getCreature(newX, newY);
						if (other != null)
						{
							if (!creature.isBlinded() && !creature.isConfused() && !creature.isCharmed() && !creature.isEnvious() && !creature.isFrenzied() && !creature.isLustful() && !other.isHostileTowards(creature) && !other.isEnemy(creature))
							{
								if ( creature.isFriend(other) )
								{
									// Only the player swaps places with friends. A non-player that
									// meets a friend just cancels.
									if ( creature == Singletons.player )
									{
										if (creature.getEnergy() > 0)
										{
											// Swapping with the dog while it stands on a spiked or
											// water pit completes the TRAPS_ARE_BAD heritage.
											if (other.isPlayerDog() && !Achievements.isCompleted(Heritage.TRAPS_ARE_BAD, false))
											{
												Tile otherTile = Singletons.area.getTile(other.getX(), other.getY());
												if (otherTile != null && otherTile is Trap)
												{
													if (otherTile.getSubType() == Trap.SPIKED_PIT || otherTile.getSubType() == Trap.WATER_PIT)
														Achievements.setCompleted(Heritage.TRAPS_ARE_BAD, true);
												}
											}

											Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You swap places with %s.", other.getTheName(false)));
											// The friend's stun is removed before the swap.
											Effect e = other.getEffects().findEffect(Effects.STUNNED);
											if ( e != null )
												other.getEffects().removeEffect(e);
											creature.adjustEnergy(-1);
											
											// The old position is saved first because the friend
											// is placed there after the player moves away. Entry
											// effects then run for both creatures at their new
											// squares.
											int tmpX = creature.getX();
											int tmpY = creature.getY();
											SoundDefines.playMoveSound(creature);
											other.setLocation(tmpX, tmpY);
											creature.setLocation(newX, newY);
											string text = Singletons.area.onEntry(newX, newY);
											if ( text != null )
												Singletons.combatLog.println(text);
											handleTileEntry(other, tmpX, tmpY);
											handleTileEntry(creature, newX, newY);

											handleFreeActions(creature);
											return ActionState.FinishAction;
										}
										// Too tired to swap: the player is told and the turn is
										// not spent.
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are too tired to swap places with %s.", other.getTheName(false)));
										SoundDefines.playSound(Sound.CantUse);
									}
									return ActionState.CancelAction;
								}
								else if (other.isKnown())
								{
									if ( creature == Singletons.player )
									{
										// Bumping into a known dog that is not a friend makes it a
										// friend again, and no attack happens.
										if (other.isPlayerDog() && !creature.isFriend(other))
										{
											Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You pat %s and remind who the master is.", other.getLocalizedName()));
											creature.addFriend(other);
											return ActionState.CancelAction;
										}
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You can't attack people you know before talking to them."));
										SoundDefines.playSound(Sound.CantUse);
										return ActionState.CancelAction;
									}
								}
								else if (other is Human && other.getDialogue() != null)
								{
									// For non-players the known-creature and dialogue checks do
									// nothing, so they fall through to the attack below.
									if ( creature == Singletons.player )
									{
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You can't attack other people before talking to them."));
										SoundDefines.playSound(Sound.CantUse);
										return ActionState.CancelAction;
									}
								}
							}

							SoundDefines.playMoveSound(creature);
							// A hidden occupant is only revealed by the bump. The turn is spent
							// without an attack.
							if (other.isHidden())
							{
								if ( creature == Singletons.player )
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You bump into something hidden."));
								else if ( other == Singletons.player )
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s bumps into you.", creature.getLocalizedName()));
								other.setHidden(false);
								return ActionState.FinishAction;
							}
							return attackAt(creature, newX, newY, talent);
						}

						// The player warning uses trapWarningShown across calls. The first attempt
						// onto a visible chasm or trap sets the flag and cancels. The next call
						// finds the flag set, clears it and lets the step proceed, so repeating
						// the move confirms it.
						if ( creature == Singletons.player )
						{
							// Being out of control, blinded or levitating sets the flag here, so
							// the check below is skipped and the flag is cleared at once. These
							// states get no warning.
							if (creature.isOutOfControl() || creature.isBlinded() || creature.isLevitated())
								trapWarningShown = true;
							if (trapWarningShown == false)
							{
								if (isSwimming(creature) == false && Singletons.area.isChasm(newX, newY) && !creature.isLevitated() && !creature.isStrider() && !(Singletons.area.getTile(newX, newY) is Bridge))
								{
									trapWarningShown = true;
									if (Singletons.area.getChasmType() == ChasmType.Lava)
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You choose not to step on a lava chasm."));
									else if (Singletons.area.getChasmType() == ChasmType.Water)
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You choose not to step on a water chasm."));
									return ActionState.CancelAction;
								}

								Tile tile = Singletons.area.getTile(newX, newY);
								if (tile != null && tile.isVisible() && (tile is Trap || tile is Trigger))
								{
									// With TRAP_MASTER, only bear traps and magic traps after
									// ARCANE_GIMMICKRY skip the warning. Every other visible trap,
									// and every visible trigger, is warned about.
									if (tile is Trap && creature.isTalentKnown(Talents.TRAP_MASTER))
									{
										if (tile.getSubType() != Trap.BEAR_TRAP
											&& !(tile.getSubType() == Trap.MAGIC_TRAP && Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false)))
											trapWarningShown = true; // Don't warm if it's safe to step on it
									}
									else
										trapWarningShown = true;

									if (trapWarningShown)
									{
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You choose not to step on %s.", tile.getTheName(false)));
										return ActionState.CancelAction;
									}
								}
							}
							else
								trapWarningShown = false;
							// Any step that gets this far clears the spell-cast warning as well.
							castWarningShown = false;
						}

						// A hostile or enemy mover that the player can see at either end of the
						// step hands off to the movement animation. Its result is returned, and
						// the regeneration and entry handling below are skipped in this call.
						if (creature.isHostile() || creature.isEnemy(Singletons.player))
						{
							if ( !creature.isInvisible() && (AI.canSee(Singletons.player, cx, cy, false) || AI.canSee(Singletons.player, newX, newY, false)) )
								return Singletons.areaAnim.getMovementAnim(creature).moveAt(creature, newX, newY);
						}

						SoundDefines.playMoveSound(creature);
						creature.setLocation(newX, newY);
						// Energy regenerates only on plain steps, which excludes the follow-up
						// step after a push, talent moves and swimming. It needs a check against
						// difficulty 10.
						if (creature.getEnergy() < creature.getMaxEnergy() && !finishPush && talent == 0 && isSwimming(creature) == false && Dice.isSuccess(Dice.energyRegenCheck(creature, 10)))
						{
							creature.adjustEnergy(1);
							if ( creature == Singletons.player )
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You feel a bit more energetic."));
							silent = true;
						}

						if (talent == Talents.QUICK_SHOT)
							silent = true;

						// Clearing finishPush here ensures that only the one step right after a
						// push is treated as its follow-up.
						finishPush = false;
						if ( creature == Singletons.player )
						{
							// Under a snare escape, entry text is fetched only when the
							// destination has a tile or item. The text is printed unless entry
							// text is suppressed and there is none.
							if (silentTalent == false || Singletons.area.getTile(newX, newY) != null || Singletons.area.getTopItem(newX, newY) != null)
							{
								string text = Singletons.area.onEntry(newX, newY);
								if (silent == false || text != null)
									Singletons.combatLog.println(text);
							}
						}

						handleTileEntry(creature, newX, newY);
						handleFreeActions(creature);
					}
					else  // Handle obstacles
					{
						// Only tiles the creature can see are interacted with. A blinded or
						// confused creature just bumps.
						Tile tile = Singletons.area.getVisibleTile(newX, newY);
						if ( tile != null && !(creature.isBlinded() || creature.isConfused()) )
						{
							/* Break tiles */
							if ( tile is Breakable || tile is Movable )
							{
								if ( tile is Breakable )
								{
									// Breaking and pushing both need energy and cost 1. When
									// tired, the player is told but FinishAction is still returned
									// below.
									if (creature.getEnergy() > 0)
									{
										SoundDefines.playMoveSound(creature);
										creature.adjustEnergy(-1);
										Breakable b = tile as Breakable;
										int result = Dice.strengthCheck(creature, b.getBreakDifficulty());
										// A critical failure, or a Spawnable that always spawns,
										// inflicts the tile's break damage. It also releases its
										// spawn onto the obstacle square, stunned, with the
										// breaker set as its enemy.
										if ( Dice.isCriticalFailure(result) || (tile is Spawnable && (tile as Spawnable).spawnAlways()) )
										{
											if ( b.getBreakDamage() != null )
												Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, b.getBreakDamage(), false));
											Spawnable s = tile as Spawnable;
											if ( s != null )
											{
												Creature spawn = s.getSpawn();
												if (spawn != null)
												{
													spawn.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null);
													Singletons.area.addCreature(spawn, newX, newY);
													spawn.addEnemy(creature);
												}
											}
											if ( creature == Singletons.player )
											{
												SoundDefines.playSound(Sound.KickFail);
												Singletons.combatLog.println(b.onBreakCriticalFailure());
											}
											if ( creature == Singletons.player && creature.getHealth() <= 0 )
												Singletons.player.setCauseOfDeath(b.onBreakCauseOfDeath());
											return ActionState.FinishAction;
										}
										if ( Dice.isFailure(result) )
										{
											if ( creature == Singletons.player )
											{
												SoundDefines.playSound(Sound.KickFail);
												Singletons.combatLog.println(b.onBreakFailure());
											}
											return ActionState.FinishAction;
										}

										// Extra experience is given only for breaking something
										// that was locked.
										if (tile.isLockable() && tile.isLocked())
											creature.gainExperience(tile.getBreakExperience());
						
										// The difficulty is read before the tile is marked broken.
										// A difficulty of 12, or a critical success, can yield
										// Hardwood, but only with CRAFTALICIOUS and not from a
										// grave.
										int breakDifficulty = b.getBreakDifficulty();
										tile.setBroken(true);
										Singletons.areaAnim.explodeOverlayTile(newX, newY, tile.getImageIndex());

										if ( creature == Singletons.player )
										{
											if (tile is Lootable)
												SoundDefines.playSound(Sound.BreakGlass);
											else
												SoundDefines.playSound(Sound.BreakSolid);
											Singletons.combatLog.println(b.onBreakSuccess());

											if (Dice.isCriticalSuccess(result) || breakDifficulty == 12)
											{
												if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) && tile is Grave == false)
													checkWaterAndAddItem(Item.createItem("Hardwood"), newX, newY);
											}
										}

										if ( tile is Browsable )
										{
											System.Collections.Generic.List<Item> brItems = (tile as Browsable).getItems();
											for (int i = 0; i < brItems.Count; i++)
												checkWaterAndAddItem(brItems[i], newX, newY);
										}

										if ( tile is Lootable )
										{
											Lootable l = tile as Lootable;
											// This loop ends only once getLootableItemCount
											// reaches zero, so every loot item is dropped on the
											// broken tile's square.
											while (l.getLootableItemCount() > 0)
												checkWaterAndAddItem(l.getLootableItem(), newX, newY);
										}

										if ( tile is Triggerable )
										{
											// The trigger action is a bit mask, so several break
											// effects can fire for one tile.
											int action = (tile as Triggerable).getTriggerAction();
											if ( (action & Trigger.REMOVE_ON_BREAK) > 0 )
											{
												if ( tile.isTriggerable() && !tile.isTriggered() )
													creature.gainExperience(tile.getBreakExperience());
												Singletons.area.removeTile(tile);
												Singletons.areaAnim.explodeOverlayTile(newX, newY, tile.getImageIndex());
											}

											// Crush and alarm effects fire only if the tile is not
											// a triggerable one that was already triggered. The
											// crush drops the boulder on the breaker's own square.
											if ( !tile.isTriggerable() || !tile.isTriggered() )
											{
												if ( (action & Trigger.CRUSH_ON_BREAK) > 0 )
												{
													Boulder.dropBoulder(creature.getX(), creature.getY());
													Singletons.area.removeTile(tile);
													Singletons.areaAnim.explodeOverlayTile(newX, newY, tile.getImageIndex());
												}

												if ( (action & Trigger.ALARM_ON_BREAK) > 0 )
												{
													Trigger.handleAlarmTrigger(creature);
													Singletons.area.removeTile(tile);
													Singletons.areaAnim.explodeOverlayTile(newX, newY, tile.getImageIndex());
												}
											}
										}
									}
									else if ( creature == Singletons.player )
									{
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are too tired to break things right now."));
										SoundDefines.playSound(Sound.CantUse);
									}
								}
								/* Push movable tiles */
								else if ( tile is Movable )
								{
									// The square beyond the movable tile in the same direction is
									// where it will go.
									int pushX = tile.getX() + dx;
									int pushY = tile.getY() + dy;
									if (creature.getEnergy() > 0)
									{
										creature.adjustEnergy(-1);
										Movable b = tile as Movable;
										int result = Dice.strengthCheck(creature, b.getPushDifficulty());
										SoundDefines.playSound(Sound.PushBoulder, creature);
										// A critical failure applies push damage. Any failure
										// leaves the tile and the creature in place, but the turn
										// is spent.
										if ( Dice.isCriticalFailure(result) )
										{
											if ( b.getPushDamage() != null )
												Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, b.getPushDamage(), false));
											if ( creature == Singletons.player )
												Singletons.combatLog.println(b.onPushCriticalFailure());
											if ( creature == Singletons.player && creature.getHealth() <= 0 )
												Singletons.player.setCauseOfDeath(b.onPushCauseOfDeath());
										}
										else if ( Dice.isFailure(result) )
										{
											if ( creature == Singletons.player )
												Singletons.combatLog.println(b.onPushFailure());
										}
										else
										{
											Tile push = Singletons.area.getTile(pushX, pushY);
											// Pushing into a real chasm sinks the tile, and a
											// bridge there is destroyed with it. The pusher then
											// steps into the emptied square through the recursive
											// call.
											if (Singletons.area.isChasm(pushX, pushY) && Singletons.area.getChasmType() > ChasmType.None)
											{
												if (creature == Singletons.player)
													Singletons.combatLog.println(b.onPushSuccess());
												if (push is Bridge)
												{
													if (creature == Singletons.player)
														Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on %s and tears it apart before sinking in a chasm.", tile.getTheName(true), push.getPrefixedName(false)));
													Singletons.area.removeTile(push);
													SoundDefines.playSound(Sound.BreakWood, creature);
													Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
													if (Singletons.area.getChasmType() == ChasmType.Lava)
														SoundDefines.playSound(Sound.OnFire, creature);
													else if (Singletons.area.getChasmType() == ChasmType.Water)
														SoundDefines.playSound(Sound.EnterWaterPit, creature);
												}
												else
												{
													if (Singletons.area.getChasmType() == ChasmType.Lava)
													{
														SoundDefines.playSound(Sound.OnFire, creature);
														if (creature == Singletons.player)
															Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls down and sinks in a lava chasm.", tile.getTheName(true)));
													}
													else if (Singletons.area.getChasmType() == ChasmType.Water)
													{
														SoundDefines.playSound(Sound.EnterWaterPit, creature);
														if (creature == Singletons.player)
															Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls down and sinks in a water chasm.", tile.getTheName(true)));
													}
												}
												Singletons.area.removeTile(tile);
												Singletons.areaAnim.explodeOverlayTile(pushX, pushY, tile.getImageIndex());
												finishPush = true;
												// This recursive call runs with finishPush set, so
												// the follow-up step is quiet and gets no
												// regeneration.
												return move(creature, dx, dy, talent);
											}

											else if ( !Singletons.area.isPassable(pushX, pushY, false, false) || Singletons.area.getCreature(pushX, pushY) != null ||
												( push != null && (push is Entrance && (push as Entrance).goingUp()) ) )
											{
												if ( creature == Singletons.player )
													Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You push %s but something seems to be blocking the way.", tile.getPrefixedName(false)));
											}
											else
											{
												tile.setLocation(pushX, pushY);
												if ( creature == Singletons.player )
													Singletons.combatLog.println(b.onPushSuccess());
												if ( tile is Boulder )
												{
													// A boulder on a Snareable that needs a climb check
													// seals it, and both tiles are removed. One that
													// needs no climb check is only broken by the
													// boulder.
													if ( push is Snareable )
													{
														SoundDefines.playSound(Sound.MoveBoulder);
														if ((push as Snareable).requiresClimbCheck())
														{
															if ((push as Snareable).requiresSwimCheck())
															{
																SoundDefines.playSound(Sound.EnterWaterPit, creature);
																// When sealing a swim hole whose north-west
																// neighbour is the GURMUR_NW decal, every decal tile
																// in the 3x3 block around the target is removed. The
																// area boss, if any, loses its power-up.
																Tile tl = Singletons.area.getTile(pushX - 1, pushY - 1);
																if (tl != null && tl is Decal && tl.getSubType() == Decal.GURMUR_NW)
																{
																	for (int i = pushY - 1; i <= pushY + 1; i++)
																	{
																		for (int j = pushX - 1; j <= pushX + 1; j++)
																		{
																			tl = Singletons.area.getDecalTile(j, i);
																			if (tl != null)
																			{
																				Singletons.area.removeTile(tl);
																				Singletons.areaAnim.explodeOverlayTile(j, i, tl.getImageIndex());
																			}
																		}
																	}
																	if (Singletons.area.getBoss() != null)
																		Singletons.area.getBoss().removePowerUp();
																}
															}
															if ( creature == Singletons.player )
																Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on %s and seals it shut.", tile.getTheName(true), push.getPrefixedName(false)));
															creature.gainExperience(tile.getDisarmExperience());
															Singletons.area.removeTile(tile);
															Singletons.area.removeTile(push);
															Singletons.areaAnim.explodeOverlayTile(pushX, pushY, tile.getImageIndex());
															Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
															// Dead creatures and items on a sealed square are
															// cleared along with it.
															Singletons.area.removeAllDeadCreatures(pushX, pushY);
															Singletons.area.removeAllItems(pushX, pushY);
														}
														else
														{
															if ( creature == Singletons.player )
																Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on %s and breaks it.", tile.getTheName(true), push.getPrefixedName(false)));
															creature.gainExperience(tile.getBreakExperience());
															Singletons.area.removeTile(push);
															Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
														}
													}

													else if ( push is Triggerable )
													{
														SoundDefines.playSound(Sound.MoveBoulder);
														if ( creature == Singletons.player )
															Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on %s and breaks it.", tile.getTheName(true), push.getPrefixedName(false)));
														// A triggerable tile crushed by a boulder fires its
														// actions only if it has not fired yet.
														if ( push.isTriggerable() == false || push.isTriggered() == false )
															handleTriggerActions(creature, push as Triggerable);
														creature.gainExperience(tile.getBreakExperience());
														Singletons.area.removeTile(push);
														Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
													}
													else if ( push is Entrance )
													{
														// Sealing an entrance always marks AGAINST_THE_ODDS
														// on the player, whoever pushed.
														Singletons.player.setCompleted(Player.GameEvent.AGAINST_THE_ODDS, true);
														SoundDefines.playSound(Sound.DropBoulder);
														if ( creature == Singletons.player )
															Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on an entrance and seals it shut.", tile.getTheName(true)));
														Singletons.area.removeTile(tile);
														Singletons.area.removeTile(push);
														Singletons.areaAnim.explodeOverlayTile(pushX, pushY, tile.getImageIndex());
														Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
														Singletons.area.removeAllDeadCreatures(pushX, pushY);
														Singletons.area.removeAllItems(pushX, pushY);
													}
													else if ( push is Spawner )
													{
														SoundDefines.playSound(Sound.DropBoulder);
														if ( creature == Singletons.player )
															Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s rolls on a pit and seals it shut.", tile.getTheName(true)));
														Singletons.area.removeTile(tile);
														Singletons.area.removeTile(push);
														Singletons.areaAnim.explodeOverlayTile(pushX, pushY, tile.getImageIndex());
														Singletons.areaAnim.explodeOverlayTile(pushX, pushY, push.getImageIndex());
														Singletons.area.removeAllDeadCreatures(pushX, pushY);
														Singletons.area.removeAllItems(pushX, pushY);
													}
												}

												// After any successful push, the pusher follows into
												// the vacated square.
												finishPush = true;
												return move(creature, dx, dy, talent);
											}
										}
									}
									else if ( creature == Singletons.player )
									{
										Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are too tired to push %s right now.", tile.getTheName(false)));
										SoundDefines.playSound(Sound.CantUse);
									}
								}
								// Any visible breakable or movable obstacle ends the action here,
								// whatever the outcome.
								return ActionState.FinishAction;
							}
						}

						/* Nothing to do but to kick things */
						if ( creature == Singletons.player )
						{
							// A blinded or confused player only bumps. Otherwise the kick message
							// names the visible tile, or a wall or hidden square, or a generic
							// obstacle.
							if (creature.isBlinded() || creature.isConfused())
								Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You bump into something solid."));
							else
							{
								SoundDefines.playSound(Sound.KickFail);
								if (tile != null && !Singletons.area.isHidden(newX, newY))
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You kick %s and remember that right-click uses things.", tile.getTheName(false)));

								else if (Singletons.area.isWall(newX, newY) || Singletons.area.isHidden(newX, newY))
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You kick the wall and remember that right-click uses things."));
								else
									Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You kick the obstacle and remember that right-click uses things."));
							}
						}
					}
				}
				// Every path that reaches this point, including a move into a passable square, a
				// snare escape and a kick, counts as a spent turn.
				return ActionState.FinishAction;
			}
			return ActionState.CancelAction;
		}
	}
}
