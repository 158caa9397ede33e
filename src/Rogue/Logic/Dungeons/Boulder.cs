using System;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Creatures;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// A boulder tile that can be pushed and that drops onto a square through dropBoulder,
	/// crushing, dodging or sealing whatever is there.
	/// </summary>
	public class Boulder : Tile, Movable
	{
		//-----------------------------------------------------------------
		//	Constructors
		//-----------------------------------------------------------------
		
		public Boulder() : base(TileType.Boulder)
		{
			this.setName("boulder");
			// A boulder blocks movement until it is pushed or dropped away.
			this.setImpassable(true);
		}
		
		public Boulder(Boulder boulder) : base((Tile)boulder)
		{
		}
		
		public Boulder(XMLNode node) : base(TileType.Boulder)
		{
			this.fromXMLNode(node);
		}
		
		public override Tile duplicate()
		{
			return new Boulder(this);
		}
		
		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			return 43;
		}
		
		public override String? onEntry()
		{
			return null;
		}
		
		/// <summary>
		/// Return the text to display on a Look action.
		/// </summary>
		public override String? onLook()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s.", this.getPrefixedName(false));
		}

		/// <summary>
		/// Return the pushable difficulty for this tile type.
		/// </summary>
		/// <returns></returns>
		public int getPushDifficulty()
		{
			// The push difficulty is fixed at 10, so setPushDifficulty has no effect.
			return 10;
		}
		
		/// <summary>
		/// Set the pushable difficulty for this tile type.
		/// </summary>
		public void setPushDifficulty(int difficulty)
		{
			// ignore
		}
		
		/// <summary>
		/// Return the damage on a Push action.
		/// </summary>
		public Damage? getPushDamage()
		{
			return null;
		}
		
		/// <summary>
		/// Perform the Push action.
		/// </summary>
		public String? onPushSuccess()
		{
			SoundDefines.playSound(
				Sound.MoveBoulder
				, null, null
			);
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You push %s.", this.getPrefixedName(false));
		}
		public String? onPushFailure()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You fail to push %s.", this.getPrefixedName(false));
		}
		public String? onPushCriticalFailure()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You fail to push %s.", this.getPrefixedName(false));
		}
		public String? onPushCauseOfDeath()
		{
			return null;
		}
		
		/// <summary>
		/// Resolves a boulder landing at (x, y): first the creature there, then any Crushable tile,
		/// then the chasm or floor. Dead creatures and items on the square are always cleared at
		/// the end.
		/// </summary>
		public static void dropBoulder(int x, int y)
		{
			SoundDefines.playSound(
				Sound.DropBoulder
				, null, null
			);
			
			bool isSealed = false;
			// True when the square is not a chasm or the area has no chasm type. Only then is a
			// resting boulder or blood tile added, so a boulder falling into a real chasm leaves
			// no boulder tile.
			bool willDestroyChasm = 
				!Singletons.area.isChasm(x, y) ||
				Singletons.area.getChasmType() == ChasmType.None; 
			bool isLava = 
				Singletons.area.isChasm(x, y) &&
				Singletons.area.getChasmType() == ChasmType.Lava;
			bool isWater = 
				Singletons.area.isChasm(x, y) &&
				Singletons.area.getChasmType() == ChasmType.Water;

			// Any creature on the square sets isSealed, whether it catches the boulder, lets it
			// pass through, dodges or dies. That flag picks the "the boulder" or "a boulder" log
			// wording in onCrush and hides the "falls down" message.
			if (Singletons.area.getCreature(x, y) != null)
			{
				Creature theCreature = Singletons.area.getCreature(x, y);
				
				// huge creatures can always catch a falling boulder
				if (theCreature.isHuge())
				{
					if (Singletons.area.canBeSeen(
						Singletons.player.getX(), Singletons.player.getY(), x, y
					)) {
						Singletons.combatLog.println(
							Rogue.Localization.getString(StrCat.TileLogs
								, Localization.BOULDER_FALLS_BUT_IS_CAUGHT
								, theCreature.getPrefixedName(false)
							)
						, false);
					}
				}
				
				// ethereal creatures can always float through a boulder
				else if (theCreature.isEthereal())
				{
					if (theCreature == Singletons.player) {
						Singletons.combatLog.println(
							Rogue.Localization.getString(StrCat.TileLogs
								, Localization.BOULDER_FALLS_PASS_THROUGH
								, Rogue.Localization.getString(StrCat.Grammar, "you")
							)
						, false);

					} else if (Singletons.area.canBeSeen(
						Singletons.player.getX(), Singletons.player.getY(), x, y
					)) {
						Singletons.combatLog.println(
							Rogue.Localization.getString(StrCat.TileLogs
								, Localization.BOULDER_FALLS_PASS_THROUGH
								, theCreature.getPrefixedName(false)
							)
						, false);
					}
				}
				
				// non-mobile creatures in a snare or are swimming will always be smashed
				else
				{
					bool cannotDodge = false;
					Tile theTrap = Singletons.area.getTile(x, y);
	
					// A snared creature (unless the snare difficulty is 2) or a swimming creature
					// is denied the dodge even on a successful reflex roll.
					if ((Actions.canSnare(theTrap, theCreature) && 
						((Trap)theTrap).getSnareDifficulty(theCreature) != 2) ||
						 // sinks
						 Actions.isSwimming(theCreature)
					) {
						cannotDodge = true;
					}
					
					#region falling boulder reflex
					
					// roll a player's reflex dice
					int fallResult = Dice.reflexCheck(theCreature, 7);

					// pick a pseudo-random location around the creature
					Location moveTo = Singletons.area.getRandomAdjacentLocation(
						x, y, false
					);

					// successful dice roll to narrowly dodge the boulder
					if (!cannotDodge &&
						!theCreature.isImmobile() &&
						Dice.isSuccess(fallResult) &&
						moveTo != null
					) {
						if (theCreature == Singletons.player) {
							Singletons.combatLog.println(
								Rogue.Localization.getString(StrCat.TileLogs
									, Localization.BOULDER_FALLS_STEP_ASIDE)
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
									, Localization.BOULDER_FALLS_STEPS_ASIDE
									, theCreature.getPrefixedName(false)
								)
							, false);
						}
						// move the creature to the pseudo-random location
						theCreature.setLocation(moveTo.x, moveTo.y);
						
						// Runs the entry effects of the square the creature lands on, so a dodge
						// can still set off a trap.
						Actions.handleTileEntry(theCreature, moveTo.x, moveTo.y);
					}
					
					#endregion
					
					// die
					else
					{
						if (theCreature == Singletons.player) {
							Singletons.combatLog.println(
								Rogue.Localization.getString(StrCat.TileLogs
									, Localization.BOULDER_FALLS_AND_FLATTENS
									, Rogue.Localization.getString(StrCat.Grammar, "you")
								)
							, false);
							// The cause of death is set only for the player. Other creatures are
							// passed to Actions.die instead.
							Singletons.player.setCauseOfDeath(
								Rogue.Localization.getString(StrCat.CauseOfDeath
									, Localization.COD_BOULDER, Localization.getPronounString(Pronoun.He))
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
									, Localization.BOULDER_FALLS_AND_FLATTENS
									, theCreature.getPrefixedName(false)
								)
							, false);
						}

						// clear out extras such as an hp bar
						theCreature.killInstantly(null);

						if (theCreature != Singletons.player)
						{
							Actions.die(theCreature);
						}
						
						if (!theCreature.isUndead())
						{
							ParticleEffects.showBloodSplash(x, y);
							if (willDestroyChasm)
							{
								Singletons.area.addTile(new Blood(), x, y);	
							}
						}
					}
				}
				
				// either way, the creature is in the way of the falling rock at this point
				isSealed = true;
			}
			
			String? n_doDestruction = null;
			bool crushed = false;
			
			Tile theTile = Singletons.area.getTile(x, y);
			
			// almost any tile can 'crush' and automatically get destroyed and replaced
			if (theTile != null && theTile is Crushable)
			{
				// onCrush returning null means the tile ignores the boulder, for example an up
				// entrance. The boulder then falls through to the plain landing branch below.
				if ((n_doDestruction = ((Crushable)theTile).onCrush(isSealed)) != null)
				{
					crushed = true;

					// convenience variables
					Crushable theCrushable = (Crushable)theTile;
					
					if (Singletons.area.canBeSeen(
						Singletons.player.getX(), Singletons.player.getY(), x, y
					)) {
						Singletons.combatLog.println(n_doDestruction, false);
					}

					if (theCrushable.removeOnCrush())
					{
						// convenience variables
						Boulder breakTarget = new Boulder();
						// The tile is removed before the explosion uses its image index. For a
						// bridge, getImageIndex reads the chasm mask of the square, so the order
						// can change which graphic is shown.
						Singletons.area.removeTile(theTile); // messes with bridges
						Singletons.areaAnim.explodeOverlayTile(x, y, theTile.getImageIndex());

						// A removed tile that also breaks on crush gets a boulder in its place
						// only on solid ground. Otherwise only the boulder graphic explodes.
						if (theCrushable.breakOnCrush() && willDestroyChasm) // optionally, restore the boulder if did not fall in a pit
						{
							Singletons.area.addTile(breakTarget, x, y);
						}
						else
						{
							Singletons.areaAnim.explodeOverlayTile(x, y, breakTarget.getImageIndex());
						}
					}
					else
					{
						// special condition for the gate which can break when
						// crushed (here), but also separately when a door gets
						// kicked down, causing a chain destruction of the gate
						if (theCrushable.breakOnCrush())
						{
							// The tile is kept but marked broken. The gate relies on this, and a
							// door being kicked down can also break it.
							theTile.setBroken(true);
						}
						
						// special condition for the end door puzzle
						if (theCrushable.triggerOnCrush())
						{
							theTile.setTriggered(true);
						}

						// convenience variables
						Boulder breakTarget = new Boulder();
						Singletons.areaAnim.explodeOverlayTile(x, y, breakTarget.getImageIndex());
						if (willDestroyChasm)
						{
							Singletons.area.addTile(breakTarget, x, y);
						}
					}
				}
			}
			
			// No Crushable handled the boulder, so it comes to rest here. It sinks in a lava or
			// water chasm, or falls down an empty pit.
			if (!crushed)
			{
				// nothing can prevent the boulder from coming to rest, leaving a pit
				if (
					!isSealed &&
					Singletons.area.canBeSeen(
						Singletons.player.getX(), Singletons.player.getY(), x, y
					)
				) {
					if (isLava || isWater) {
						Singletons.combatLog.println(
							Rogue.Localization.getString(StrCat.TileLogs
								, Localization.BOULDER_FALLS_AND_SINKS)
						, false);
					}
					else {
						Singletons.combatLog.println(
							Rogue.Localization.getString(StrCat.TileLogs
								, Localization.BOULDER_FALLS_DOWN)
						, false);
					}
				}
				
				// always replace the boulder graphic...well, unless the hole's been plugged
				// convenience variables
				Boulder column = new Boulder();

				Singletons.areaAnim.explodeOverlayTile(x, y, column.getImageIndex());
				if (willDestroyChasm)
				{
					Singletons.area.addTile(column, x, y);
				}
			}
			
			if (isLava)
			{
				SoundDefines.playSound(
					Sound.OnFire
					, Singletons.player, null
				);
			}
			else if (isWater)
			{
				SoundDefines.playSound(
					Sound.EnterWaterPit
					, Singletons.player, null
				);
			}
			
			// This also clears the corpse of a creature the boulder just killed, and the items
			// under the boulder.
			Singletons.area.removeAllDeadCreatures(x, y);
			Singletons.area.removeAllItems(x, y);
		}
	}
}
