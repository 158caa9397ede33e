/*
 * A gate tile opens and closes, and it blocks movement only while closed. When it closes on an
 * occupied cell, the creature either passes through, steps aside or is killed. setClosed carries
 * all of this: it stores the state and plays a sound. It then runs the crush handling only when
 * closing, only when the game screen, area and player are all present, and only while the gate is
 * still the area's tile at its cell. The handling follows Boulder.dropBoulder but has no
 * huge-creature, snare or swimming cases.
 */
using System;
using Jaldalin.XML;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;

namespace Rogue.Logic.Dungeons
{
	public class Gate : Tile
	{
		public Gate() : base(TileType.Gate)
		{
			this.setName("gate");
			this.setClosable(true);
		}
		public Gate(bool closed) : base(TileType.Gate)
		{
			this.setName("gate");
			this.setClosable(true);
			// Calling base.setClosed sets the initial state without the sound and crush handling
			// of the override.
			base.setClosed(closed);
		}
		
		public Gate(Gate gate) : base((Tile)gate)
		{
		}

		public Gate(XMLNode node) : base(TileType.Gate)
		{
			this.fromXMLNode(node);
		}

		public override Tile duplicate()
		{
			return new Gate(this);
		}
		
		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			if (isClosed())
			{
				return 24;
			}
			return 25;
		}
		
		public override String? onEntry()
		{
			if (isClosed() && Singletons.player.isBlinded())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You bump into something that feels like %s.", this.getPrefixedName(false));
			}
			return null;
		}

		/// <summary>
		/// Return the text to display on a Look action.
		/// </summary>
		public override String? onLook()
		{
			if (isClosed())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see a closed %s.", this.getLocalizedName().ToLower());
			}
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s.", this.getPrefixedName(false));
		}

		/// <summary>
		/// Return whether this is impassable.
		/// </summary>
		public override bool isImpassable()
		{
			// Passability tracks the closed state alone and ignores any stored impassable flag.
			return isClosed();
		}

		public override void setClosed(bool state)
		{
			// The sound plays on every call, even when the state does not change.
			base.setClosed(state);
			
			if (state)
			{
				SoundDefines.playSound(
					Sound.CloseGate
					, null, null
				);
			}
			else
			{
				SoundDefines.playSound(
					Sound.OpenGate
					, null, null
				);
			}

			// the gate may have closed around some creature!
			if (state && Singletons.gameScreen != null &&
				Singletons.area != null && Singletons.player != null)
			{
				// convenience variables
				int x = this.getX();
				int y = this.getY();
				
				// hey...what if my parent tile has already eaten the creature?
				if (Singletons.area.getTile(x, y) == this)
				{
					Creature theCreature = Singletons.area.getCreature(x, y);
					if (theCreature != null)
					{
						// ethereal creatures can always float through a gate
						if (theCreature.isEthereal())
						{
							// An ethereal creature is never moved or harmed; only the message
							// differs between the player and a visible creature.
							if (theCreature == Singletons.player) {
								Singletons.combatLog.println(
									Rogue.Localization.getString(StrCat.TileLogs
										, Localization.GATE_FALLS_PASS_THROUGH
										, Rogue.Localization.getString(StrCat.Grammar, "you"))
								, false);

							} else if (Singletons.area.canBeSeen(
								Singletons.player.getX(), Singletons.player.getY(), x, y
							)) {
								Singletons.combatLog.println(
									Rogue.Localization.getString(StrCat.TileLogs
										, Localization.GATE_FALLS_PASS_THROUGH
										, theCreature.getPrefixedName(false)
									)
								, false);
							}
						}
						
						else
						{
							#region falling gate reflex

							// roll a player's reflex dice
							int fallResult = Dice.reflexCheck(theCreature, 7);

							// pick a pseudo-random location around the creature
							Location? moveTo = Singletons.area.getRandomAdjacentLocation(
								x, y, false
							);

							// successful dice roll to narrowly dodge the gate
							if (!theCreature.isImmobile() &&
								Dice.isSuccess(fallResult) &&
								moveTo != null
							) {
								// The dodge needs a mobile creature, a successful reflex check
								// against 7 and an available adjacent cell; the creature is then
								// moved there and Actions.handleTileEntry is run for the new cell.
								if (theCreature == Singletons.player) {
									Singletons.combatLog.println(
										Rogue.Localization.getString(StrCat.TileLogs
											, Localization.GATE_FALLS_STEP_ASIDE)
									, false);
									Statistics.inc(Statistic.REFLEX_SAVES);
									Singletons.gameScreen.showCombatText(
										Rogue.Localization.getString(StrCat.CombatTexts
											, "Reflex Save")
										, ColorDefines.ORANGE, x, y
									);
								} else if (Singletons.area.canBeSeen(
									Singletons.player.getX(), Singletons.player.getY(), x, y
								)) {
									Singletons.combatLog.println(
										Rogue.Localization.getString(StrCat.TileLogs
											, Localization.GATE_FALLS_STEPS_ASIDE
											, theCreature.getPrefixedName(false)
										)
									, false);
								}
								// move the creature to the pseudo-random location
								theCreature.setLocation(moveTo.x, moveTo.y);
								
								Actions.handleTileEntry(theCreature, moveTo.x, moveTo.y);
							}
							
							#endregion
							
							// die
							else
							{
								// When the player dies, the cause of death is set, and
								// THE_EPIC_SPLAT is awarded only if LIGHTNING_REFLEXES is already
								// completed and TRAP_MASTER is known.
								if (theCreature == Singletons.player) {
									Singletons.combatLog.println(
										Rogue.Localization.getString(StrCat.TileLogs
											, Localization.GATE_FALLS_AND_MANGLES
											, Rogue.Localization.getString(StrCat.Grammar, "you"))
									, false);
									Singletons.player.setCauseOfDeath(
										Rogue.Localization.getString(StrCat.CauseOfDeath
											, Localization.COD_FALLING_GATE, Localization.getPronounString(Pronoun.He))
									);

									// achievement check
									if (Achievements.isCompleted(Heritage.LIGHTNING_REFLEXES) &&
										Singletons.player.isTalentKnown(Knowledge.Talents.TRAP_MASTER)
									) {
										Achievements.setCompleted(Challenge.THE_EPIC_SPLAT);
									}
								}
								else if (Singletons.area.canBeSeen(
									Singletons.player.getX(), Singletons.player.getY(), x, y
								)) {
									Singletons.combatLog.println(
										Rogue.Localization.getString(StrCat.TileLogs
											, Localization.GATE_FALLS_AND_MANGLES
											, theCreature.getPrefixedName(false)
										)
									, false);
								}

								// clear out extras such as an hp bar
								theCreature.killInstantly(null);

								// killInstantly runs for every victim, but Actions.die runs only
								// for creatures other than the player.
								if (theCreature != Singletons.player)
								{
									Actions.die(theCreature);
								}
								
								if (!theCreature.isUndead())
								{
									ParticleEffects.showBloodSplash(x, y);
									// Unlike dropBoulder, blood is placed here without a chasm
									// check.
									Singletons.area.addTile(new Blood(), x, y);
								}
							}
						}
					}
					// These cleanups run whenever a closing gate is still the cell's tile, whether
					// or not a creature was there.
					Singletons.area.removeAllDeadCreatures(x, y);
					Singletons.area.removeAllItems(x, y);
				}
			}
		}
	}
}
