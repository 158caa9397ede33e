using System;
using Jaldalin.XML;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Rogue.Logic.Dungeons
{
	/// <summary>
	/// A door that can be opened, closed, lock-picked or kicked in. SubData holds the current
	/// lock-pick and kick difficulty, which starts at 10.
	/// </summary>
	public class Door : Tile, Usable, Breakable
	{
		/// <summary>
		/// The number of door variations.
		/// </summary>
		const int VARIATIONS = 4;

		//-----------------------------------------------------------------
		//	Constructors
		//-----------------------------------------------------------------

		public Door() : base(TileType.Door)
		{
			this.setName("door");
			this.setBurnable(true);
			this.setLockable(true);
			this.setClosable(true);
			this.setTrapable(true);
			this.setSubType(RNG.random(VARIATIONS));
			this.setSubData(10); // pick lock difficulty
			
			// 90% of all doors are closed
			if (RNG.random(100) < 90)
			{
				// of the doors that are closed, 25% are locked
				if (RNG.random(100) < 25)
				{
					this.setLocked(true);
				}
				this.setClosed(true);
			}
		}

		public Door(int subType) : base(TileType.Door)
		{
			this.setName("door");
			this.setBurnable(true);
			this.setLockable(true);
			this.setClosable(true);
			this.setTrapable(true);
			this.setSubType(subType);
			this.setSubData(10); // pick lock difficulty
			this.setClosed(true);
		}
		
		public Door(Door door) : base((Tile)door)
		{
		}

		public Door(XMLNode node) : base(TileType.Door)
		{
			this.fromXMLNode(node);
		}
		
		//-----------------------------------------------------------------
		//	Methods
		//-----------------------------------------------------------------
		
		public override void toggleSubType()
		{
			int variation = this.getSubType() + 1;
			if (variation == VARIATIONS)
				variation = 0;
			this.setSubType(variation);
			// Cycling the variation in the editor also clears the lock and the trap.
			this.setLocked(false);
			this.setTrapped(false);
		}
		
		public override Tile duplicate()
		{
			return new Door(this);
		}

		/// <summary>
		/// Return the matching Image Index value.
		/// </summary>
		/// <returns></returns>
		public override int getImageIndex()
		{
			// Each variation has a closed graphic and an open one next to it, e.g. variation 2 is
			// 20 when closed and 21 when open. Broken doors start at 97 instead.
			if (isBroken())
				return 97 + this.getSubType()*2;
			if (isClosed())
				return 16 + this.getSubType()*2;
			return 17 + this.getSubType()*2;
		}

		/// <summary>
		/// A broken door stands open.
		/// </summary>
		public override bool isClosed()
		{
			return base.isClosed() && !isBroken();
		}
		
		public override String? onEntry()
		{
			if (!Singletons.player.isBlinded() && isBroken())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see a broken %s here.", this.getLocalizedName().ToLower());
			}
			return null;
		}

		/// <summary>
		/// Return the text to display on a Look action.
		/// </summary>
		public override String? onLook()
		{
			if (isBroken())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see a broken %s.", this.getLocalizedName().ToLower());
			}
			else if (isClosed())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You see a closed %s.", this.getLocalizedName().ToLower());
			}
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You see %s.", this.getPrefixedName(false));
		}

		/// <summary>
		/// Return the damage on a Use action.
		/// </summary>
		public Damage? getUseDamage()
		{
			return null;
		}
		
		/// <summary>
		/// Set the use difficulty of the Tile.
		/// </summary>
		public void setUseDifficulty(int difficulty)
		{
			this.setSubData(difficulty);
		}
		
		/// <summary>
		/// Return the use difficulty of the Tile.
		/// </summary>
		public int getUseDifficulty(Creature creature)
		{
			if (isBroken())
			{
				return 16;
			}
			if (isLocked())
			{
				// if can trigger pick lock, return that difficulty
				if (isTriggerable())
				{
					return this.getSubData();
				// else, return an impossible difficulty
				}
				else
				{
					return 16;
				}
			}
			return 2;
		}

		/// <summary>
		/// Perform the Use action.
		/// </summary>
		public String? onUseCriticalSuccess()
		{
			return this.onUseSuccess();
		}
		public String? onUseSuccess()
		{
			if (isClosed())
			{
				// The first success on a picked lock only marks it triggered. Opening the door
				// takes a further success.
				if (isTriggerable() && !isTriggered())
				{
					this.setTriggered(true);
					
					SoundDefines.playSound(
						Sound.PickLockSuccess
						, null, null
					);
					return Rogue.Localization.getString(StrCat.TileLogs
						, Localization.PICK_LOCK_SUCCESS);

				}

				SoundDefines.playSound(
					Sound.OpenDoor
					, null, null
				);
				return Rogue.Localization.getString(StrCat.TileLogs
					, "You open %s.", this.getTheName(false));
			}

			SoundDefines.playSound(
				Sound.CloseDoor
				, null, null
			);
			return Rogue.Localization.getString(StrCat.TileLogs
				, "You close %s.", this.getTheName(false));
		}
		public String? onUseFailure()
		{
			if (this.isBroken())
			{
				return Rogue.Localization.getString(StrCat.TileLogs
					, Localization.BROKEN_DOOR_WONT_CLOSE);
			}
			// The first failure on a locked door only reveals the lock and makes it pickable,
			// without using up a try.
			if (this.isLocked() && !isTriggerable())
			{
				setTriggerable(true);
				
				SoundDefines.playSound(
					Sound.TryOpen
					, null, null
				);
				return Rogue.Localization.getString(StrCat.TileLogs
					, Localization.CANT_OPEN_LOCKED_TILE, this.getTheName(false));
			}
			
			// Each later failed pick lowers the difficulty by 1, so a 10 drops to 9. There is no
			// lower bound here.
			this.setSubData(this.getSubData() - 1);
			
			SoundDefines.playSound(
				Sound.PickLockFailure
				, null, null
			);
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.PICK_LOCK_FAILURE, this.getTheName(false));
		}
		public String? onUseCriticalFailure()
		{
			// A critical failure puts the lock-pick difficulty back to 10.
			this.setSubData(10);
			
			SoundDefines.playSound(
				Sound.PickLockFailure
				, null, null
			);
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.PICK_LOCK_CRIT_FAILURE, this.getTheName(false));
		}
		public String? onUseCauseOfDeath()
		{
			return null;
		}

		/// <summary>
		/// Return the damage on a Break action.
		/// </summary>
		public Damage? getBreakDamage()
		{
			return new Damage("D3");
		}
		
		/// <summary>
		/// Return the break skill difficulty for this tile type.
		/// </summary>
		public int getBreakDifficulty()
		{
			// Kicking an unlocked door is always difficulty 6. A locked door uses the same SubData
			// as lock picking, so failed picks make it easier to kick too.
			if (!isLocked())
			{
				return 6;
			}
			return this.getSubData();
		}
		
		/// <summary>
		/// Set the breakable difficulty for this tile type.
		/// </summary>
		public void setBreakDifficulty(int difficulty)
		{
			this.setSubData(difficulty);
		}
		
		/// <summary>
		/// Perform the Break action.
		/// </summary>
		public String? onBreakSuccess()
		{
			SoundDefines.playSound(
				Sound.BreakSolid
				, null, null
			);
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.KICK_CRACKS_WIDE_OPEN, this.getTheName(false));
		}
		public String? onBreakFailure()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.KICK_DOESNT_BUDGE, this.getTheName(false));
		}
		public String? onBreakCriticalFailure()
		{
			return Rogue.Localization.getString(StrCat.TileLogs
				, Localization.KICK_TRIP_OVER, this.getTheName(false));
		}
		public String? onBreakCauseOfDeath()
		{
			return Rogue.Localization.getString(StrCat.CauseOfDeath
				, Localization.COD_BREAK_DOOR, Localization.getPronounString(Pronoun.He));
		}
	}
}
