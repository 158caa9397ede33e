using System;
using Rogue;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using Jaldalin;
using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue.Logic.Dungeons
{
	/******************************************************************************
	 * Trap
	 *
	 * This tile is the nasty accident that waits around to bite a player.
	 *****************************************************************************/
	public class Trap : Tile, Usable, Lootable, Crushable, Snareable
	{
		/**<summary> This holds the number of classes of traps that are defined. </summary>**/
		public const int TRAP_TYPES = 6;

		/**<summary> This is the bear trap subtype. </summary>**/
		public const int BEAR_TRAP = 0;
		/**<summary> This is the spike trap subtype. </summary>**/
		public const int SPIKE_TRAP = 1;
		/**<summary> This is the spider web subtype. </summary>**/
		public const int SPIDER_WEB = 2;
		/**<summary> This is the spiked pit subtype. </summary>**/
		public const int SPIKED_PIT = 3;
		/**<summary> This is the water pit subtype. </summary>**/
		public const int WATER_PIT = 4;
		/**<summary> This is the arcane magic trap subtype. </summary>**/
		public const int MAGIC_TRAP = 5;

		/**<summary> This is a modifier that defines the damage and damage text for this trap. </summary>**/
		private Damage damage;


		/*********************************************************************
		 * Public Functions
		 *********************************************************************/

		/******************************************************************************
		 * Constructor
		 *
		 * Allocate a new Trap. Generates a random subtype if none given.
		 *
		 * Parameters:
		 * @subtype - The specific subtype of this Tile.
		 *****************************************************************************/
		public Trap() : this(RNG.random(TRAP_TYPES)){}
		public Trap(int subtype):base(TileType.Trap)
		{
			// A new trap starts hidden and armed. onEntry and onLook choose their "hidden"
			// messages from these flags.
			setHidable(true);
			setHidden(true);
			setTrapped(true);
			setTrapable(true);
			// Damage is rolled here from the current player level, so a trap built before a player
			// exists gets unscaled dice.
			setSubType(subtype);
		}

		/******************************************************************************
		 * Copy Constructor
		 *****************************************************************************/
		public Trap(Trap trap) : base(trap)
		{
			damage = trap.damage;
		}

		/// <summary>
		/// The trap is built without calling setSubType, so damage stays null unless the node has a
		/// "damage" child.
		/// </summary>
		public Trap(XMLNode node):base(TileType.Trap)
		{
			// The damage saved in the file overrides any roll. This keeps a magic trap's kind and
			// the level scaling as they were when saved.
			fromXMLNode(node);
		}

		/******************************************************************************
		 * toggleSubType
		 *
		 * This causes the Tile to cycle through all of its localized names and colors.
		 *****************************************************************************/
		public override void toggleSubType()
		{
			// This wraps from the last kind back to BEAR_TRAP, and each step rerolls the damage
			// through setSubType.
			int newType = getSubType()+1;
			if(newType == TRAP_TYPES)
				 newType = BEAR_TRAP;
			setSubType(newType);
		}

		/******************************************************************************
		 * duplicate
		 *
		 * Duplicates a Trap tile. (sans coordinates).
		 *
		 * Returns:
		 * A duplicate Trap.
		 *****************************************************************************/
		public override Tile duplicate()
		{
			return new Trap(this);
		}

		/******************************************************************************
		 * getImageIndex
		 *
		 * Returns the tile index into the defines of where the displayed image is 
		 * located.
		 *
		 * Returns:
		 * The index into the TileImageDefines.
		 *****************************************************************************/
		public override int getImageIndex()
		{
			// With no player there is no image (-1), which avoids touching Singletons.player
			// below.
			if(Singletons.player != null)
			{
				int type=getSubType();
				// Visible traps, or any trap while the area is editable, show the normal art for
				// their kind.
				if(isVisible()
					|| Singletons.areaAnim.isEditable())
				{
					switch(type)
					{
						case BEAR_TRAP:		return 32;
						case SPIKE_TRAP:	return 34;
						case SPIDER_WEB:	return 35;
						case SPIKED_PIT:	return 36;
						case WATER_PIT:		return 37;
						case MAGIC_TRAP:	return 38;
					}
				}
				else if(Singletons.player.isTalentKnown(LOCKED))
				{
					if(type == BEAR_TRAP)
						return 33;
					else if(type==MAGIC_TRAP
							&&Achievements.isCompleted(
							Heritage.ARCANE_GIMMICKRY, false))
							return 39;
				}
			}
			// -1 means no image. A subtype outside the switch also lands here.
			return -1;
		}

		/******************************************************************************
		 * onEntry
		 *
		 * Gets the log message for stepping onto this trap.
		 *
		 * Returns:
		 * The log message.
		 *****************************************************************************/
		public override string onEntry()
		{
			int type=getSubType();
			// A levitated player passes over every kind except the web. A hidden trap, or a
			// blinded player, gets no message and the method falls to null.
			if(Singletons.player.isLevitated()&&!canSnareFloaters())
			{
				if(!isHidden()&&!Singletons.player.isBlinded())
					return Localization.getString(StrCat.TileLogs, 
						"You gently float over %s.", getPrefixedName(false));
			}
			else if(Singletons.player.isEthereal()&&!canDamageEthereals())
			{
				return null;
			}
			else if(Singletons.player.isBlinded())
			{
				if(isTrapped())
					switch(type)
					{
						case BEAR_TRAP:
							return Localization.getString(StrCat.TileLogs, 
								Localization.BLIND_STEP_BEAR_TRAP);
						case SPIKE_TRAP:
							return Localization.getString(StrCat.TileLogs, 
								Localization.BLIND_STEP_SPIKE_TRAP);
						case SPIDER_WEB:
							if(Singletons.player.isLevitated())
								return Localization.getString(StrCat.TileLogs,
									Localization.BLIND_FLOAT_SPIDER_WEB);
							else return Localization.getString(StrCat.TileLogs,
								Localization.BLIND_STEP_SPIDER_WEB);
						case SPIKED_PIT:
							return Localization.getString(StrCat.TileLogs, 
								Localization.BLIND_STEP_SPIKED_PIT);
						case WATER_PIT:
							return Localization.getString(StrCat.TileLogs, 
								Localization.BLIND_STEP_WATER_PIT);
						case MAGIC_TRAP:
							return Localization.getString(StrCat.TileLogs, 
								Localization.BLIND_STEP_MAGIC_TRAP);
					}
			}
			else
			{
				// This branch uses the lower-cased bare name instead of the prefixed name, so the
				// text reads "a hidden spike trap" and not "a hidden a spike trap".
				if(isHidden()&&isTrapped())
				{
					switch(type)
					{
						case BEAR_TRAP:
							// A LOCKED player never springs a bear trap. The same skip applies to
							// the magic trap only when ARCANE_GIMMICKRY is also complete.
							if(Singletons.player.isTalentKnown(LOCKED))
								return Localization.getString(StrCat.TileLogs, 
								"You carefully avoid a hidden %s.", 
								getLocalizedName().ToLower());
							else return Localization.getString(StrCat.TileLogs, 
								"You step on a hidden %s.", 
								getPrefixedName(false));
						case SPIKE_TRAP:
							return Localization.getString(StrCat.TileLogs, 
								"You step on a hidden %s.", 
								getPrefixedName(false));
						case SPIDER_WEB:
							if(Singletons.player.isLevitated())
								return Localization.getString(StrCat.TileLogs, 
								"You float into a hidden %s.", 
								getPrefixedName(false));
							else return Localization.getString(StrCat.TileLogs, 
								"You step into a hidden %s.", 
								getPrefixedName(false));
						case SPIKED_PIT:
							return Localization.getString(StrCat.TileLogs, 
								"You step on a hidden %s and fall down.", 
								getPrefixedName(false));
						case WATER_PIT:
							return Localization.getString(StrCat.TileLogs, 
								"You step on a hidden %s and fall down.", 
								getPrefixedName(false));
						case MAGIC_TRAP:
							if(Singletons.player.isTalentKnown(LOCKED)&&
								Achievements.isCompleted(
								Heritage.ARCANE_GIMMICKRY, false))
								return Localization.getString(StrCat.TileLogs, 
								"You carefully avoid a hidden %s.", 
								getLocalizedName().ToLower());
							return Localization.getString(StrCat.TileLogs, 
								"You step on a hidden %s and something hits you.", 
								getLocalizedName().ToLower());
					}
				}
				else if(isTrapped())
				{
					switch(type)
					{
						case BEAR_TRAP:
							if(Singletons.player.isTalentKnown(LOCKED))
								return Localization.getString(StrCat.TileLogs, 
								"You carefully avoid %s.", getPrefixedName(false));
							else return Localization.getString(StrCat.TileLogs, 
								"You step on %s.", getPrefixedName(false));
						case SPIKE_TRAP:
							return Localization.getString(StrCat.TileLogs, 
								"You step on %s.", getPrefixedName(false));
						case SPIDER_WEB:
							if(Singletons.player.isLevitated())
								return Localization.getString(StrCat.TileLogs, 
								"You float into %s.", getPrefixedName(false));
							else return Localization.getString(StrCat.TileLogs, 
								"You step into %s.", getPrefixedName(false));
						case SPIKED_PIT:
							return Localization.getString(StrCat.TileLogs, 
								"You step on %s and fall down.", 
								getPrefixedName(false));
						case WATER_PIT:
							return Localization.getString(StrCat.TileLogs, 	
								"You step on %s and fall down.", 
								getPrefixedName(false));
						case MAGIC_TRAP:
							if(Singletons.player.isTalentKnown(LOCKED) && 
								Achievements.isCompleted(
								Heritage.ARCANE_GIMMICKRY, false))
								return Localization.getString(StrCat.TileLogs, 
								"You carefully avoid %s.", getPrefixedName(false));
							return Localization.getString(StrCat.TileLogs, 
								"You step on %s and something hits you.", 
								getPrefixedName(false));
					}
				}
			}
			// This is reached for a disarmed trap, a hidden trap passed over while floating, or an
			// unknown subtype. A null result means no log line.
			return null;
		}

		/******************************************************************************
		 * onLook
		 *
		 * Returns the description of this tile when it is looked at.
		 *
		 * Returns:
		 * The description.
		 *****************************************************************************/
		public override string onLook()
		{
			if(isHidden())
				return Localization.getString(StrCat.TileLogs, 
					"You see a hidden %s.", getLocalizedName().ToLower());
			else return Localization.getString(StrCat.TileLogs, 
					"You see %s.", getPrefixedName(false));
		}

		/******************************************************************************
		 * toXMLTree
		 *
		 * This creates an XMLTree. The tree contains the information given to and
		 * obtained from the passed in node, and upon reconstruction, should return an
		 * equivalent object.
		 *
		 * Returns:
		 * An XMLTree representing this object.
		 *****************************************************************************/
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			// Damage is only written when present, so a web or an unknown subtype saves without a
			// damage node.
			if(damage != null)
			{
				XMLNode damageNode = damage.toXMLTree().getRoot();
				tree.getRoot().addChild(new XMLNode(damageNode));
			}
			return tree;
		}

		/******************************************************************************
		 * fromXMLNode
		 *
		 * This initializes this objects variables to those specified in the
		 * XMLTree node.
		 *
		 * Parameters:
		 * @node - The XMLNode specifying the state of this object.
		 *****************************************************************************/
		public override void fromXMLNode(XMLNode node)
		{
			base.fromXMLNode(node);
			// A node without children leaves damage as it was. For a freshly loaded trap that
			// means null.
			if(node != null&&node.getChild() != null)
			{
				XMLNode child = node.getChild();
				int children = node.countChildren();
				// This walks countChildren() siblings starting at the first child. If "damage"
				// appears more than once, the last one wins.
				for(int i = 0;i < children;++i)
				{
					if(child.getName().CompareTo("damage") == 0)
						damage = new Damage(child);
					child = child.getNext();
				}
			}
		}

		/******************************************************************************
		 * setSubType
		 * 
		 * Sets the subtype of the Tile to the specified subtype and assigns a new
		 * local name for it.
		 *
		 * Parameters:
		 * @subtype - The subtype of the tile.
		 *****************************************************************************/
		public override void setSubType(int subtype)
		{
			// The base subtype is set first, because the name and damage chosen below depend on
			// the subtype.
			base.setSubType(subtype);
			string power="";
			string powerPlus="";
			string powerInt="";
			// With no player yet, power and both bonuses stay empty, so every kind rolls a single
			// base die with no bonus. The damage is fixed at this moment and does not follow later
			// level changes.
			if(Singletons.player != null)
			{
				int level = Singletons.player.getLevel();
				// Level adds one die per full seven levels, with the count starting at 2. For
				// example, level 16 gives power "3" (16/7 = 2, plus 1), and level 5 gives no
				// prefix, so a single die is rolled.
				if((level/7) > 0)
					power += (level/7+1);
				// The bonus for D3 kinds is at most "+1", added when level%7 is 4, 5 or 6. For
				// example, level 11 gives 11%7 = 4, so "+1".
				if((level%7)/4 > 0)
					powerPlus += "+1";
				// The bonus for D6 kinds is (level%7)/2, which ranges from 0 to 3. For example,
				// level 13 gives 13%7 = 6, so "+3", and level 16 gives 16%7 = 2, so "+1", making
				// "3D6+1".
				if((level%7)/2 > 0)
					powerInt += "+" + ((level%7)/2);
			}
			switch(subtype)
			{
				case BEAR_TRAP:
					damage = new Damage(power+"D3"+powerPlus, Damage.MAGICAL);
					setName("bear trap");
					break;
				case SPIKE_TRAP:
					damage = new Damage(power+"D6"+powerInt, Damage.MAGICAL);
					setName("spike trap");
					break;
				case SPIDER_WEB:
					// A web deals no damage. getSnareDamage hands out this null, and toXMLTree
					// writes no damage node for it.
					damage = null;
					setName("spider web");
					// Only the web is made burnable here. Nothing in this method clears burnable,
					// so toggling the subtype away from a web leaves it set.
					setBurnable(true);
					break;
				case SPIKED_PIT:
					damage = new Damage(power+"D6"+powerInt, Damage.MAGICAL);
					setName("spiked pit");
					break;
				case WATER_PIT:
					damage = new Damage(power+"D3"+powerPlus, Damage.MAGICAL);
					setName("water pit");
					break;
				case MAGIC_TRAP:
					// A magic trap rolls its damage kind once, when the subtype is set, so each
					// magic trap keeps one of six kinds until the subtype is set again or the
					// damage is reloaded from a save.
					switch(Dice.roll("D6"))
					{
						case 1: 	damage = new Damage(power+"D6"+powerInt,
										Damage.DISEASE); break;
						case 2: 	damage = new Damage(power+"D6"+powerInt,
										Damage.POISON); break;
						case 3: 	damage = new Damage(power+"D6"+powerInt,
										Damage.FIRE); break;
						case 4: 	damage = new Damage(power+"D6"+powerInt,
										Damage.FROST); break;
						case 5:		damage = new Damage(power+"D6"+powerInt,
										Damage.SHOCK); break;
						case 6:	 	damage = new Damage(power+"D6"+powerInt,
										Damage.TELEPORT); break;
					}
					setName("magic trap");
					break;
				// An out-of-range subtype clears both damage and name. The public constructor
				// expects a value from 0 to TRAP_TYPES-1.
				default:
					damage = null;
					setName(null);
					break;
			}
		}

		/******************************************************************************
		 * getUseDifficulty
		 *
		 * Returns how hard it is for the passed in Creature to successfully use this
		 * Tile.
		 *
		 * Parameters:
		 * @creature - The creature using the Tile.
		 *
		 * Returns:
		 * The difficulty.
		 *****************************************************************************/
		public int getUseDifficulty(Creature creature)
		{
			// A disarmed trap, or any unknown subtype, falls to the highest difficulty, 16.
			if(isTrapped())
			    switch(getSubType())
			{
				case BEAR_TRAP: 
					if(creature.isTalentKnown(LOCKED))
						return 2;
					return 6;
				case SPIKE_TRAP: 	
					// Creatures other than the player face a lower difficulty than the player for
					// spike and magic traps.
					if(creature != Singletons.player)
						return 6; else return 12;
				case SPIDER_WEB: 	return 6;
				case SPIKED_PIT: 	return 16;
				case WATER_PIT: 	return 16;
				case MAGIC_TRAP: 	
					// The player's talent shortcut for the magic trap needs both LOCKED and
					// ARCANE_GIMMICKRY. A bear trap only needs LOCKED, and for any creature.
					if(creature == Singletons.player&&
						creature.isTalentKnown(LOCKED)&&Achievements.isCompleted(
						Heritage.ARCANE_GIMMICKRY, false)) 
						return 2;
					else if(creature != Singletons.player)
						return 6; else return 10;
			}
			return 16;
		}

		/******************************************************************************
		 * setUseDifficulty
		 *
		 * This operation sets the difficulty for getting out of the trap to the
		 * specified value.
		 *
		 * Parameters:
		 * @difficulty - The difficulty.
		 *****************************************************************************/
		public void setUseDifficulty(int difficulty)
		{
		}

		/******************************************************************************
		 * getUseDamage
		 *
		 * This operation retrieves the possible damage to the Creature from
		 * using this Tile.
		 *
		 * Returns:
		 * The damage.
		 *****************************************************************************/
		public Damage getUseDamage()
		{
			return null;
		}

		/******************************************************************************
		 * onUseCriticalSuccess
		 *
		 * This operation handles a critical success on the Usable() functions, and
		 * returns the log message.
		 *
		 * Returns:
		 * The log message.
		 *****************************************************************************/
		public string onUseCriticalSuccess()
		{
			// Crafting loot needs CRAFTALICIOUS. Bearskin and Soul Gem are only given to players
			// without LOCKED, while Flexweave from a web is given regardless of LOCKED.
			if(Achievements.isCompleted(Heritage.CRAFTALICIOUS, false))
			{
				if(!Singletons.player.isTalentKnown(LOCKED))
				{
					if(getSubType() == BEAR_TRAP)
						Actions.checkWaterAndAddItem(Item.createItem(
							"Bearskin", true), getX(), getY());
					else if(getSubType() == MAGIC_TRAP)
						Actions.checkWaterAndAddItem(Item.createItem(
							"Soul Gem", true), getX(), getY());
				}
				if(getSubType() == SPIDER_WEB)
					Actions.checkWaterAndAddItem(Item.createItem(
						"Flexweave", true), getX(), getY());
			}
			// A critical success still returns the normal success message and plays its sound.
			return onUseSuccess();
		}

		/******************************************************************************
		 * onUseSuccess
		 *
		 * This operation handles the success of using a tile, and returns the log
		 * message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onUseSuccess()
		{
			// Kit-able traps return early and play no disarm sound. The kit itself is handed out
			// through getLootableItem.
			if(Singletons.player.isTalentKnown(LOCKED))
			{
				if(getSubType() == BEAR_TRAP||
						(getSubType()==MAGIC_TRAP&&
						Achievements.isCompleted(
						Heritage.ARCANE_GIMMICKRY, false)))
					return Localization.getString(StrCat.TileLogs, 
					"You disarm %s into a trap kit.", getTheName(false));
			}
			playDisarmSound(true);
			return Localization.getString(StrCat.TileLogs, 
			"You disarm %s.", getTheName(false));
		}

		/******************************************************************************
		 * onUseFailure
		 *
		 * This operation handles the failure of using a tile, and returns the log
		 * message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onUseFailure()
		{
			playDisarmSound(false);
			// Pits get their own message, and in playDisarmSound they fall to the CantUse sound.
			if(getSubType() == SPIKED_PIT || getSubType() == WATER_PIT)
				return Localization.getString(StrCat.TileLogs, 
					Localization.CANT_DISARM_PIT_TRAP, getTheName(false));
			return Localization.getString(StrCat.TileLogs, 
				"You fail to disarm %s.", getTheName(false));
		}
		
		/******************************************************************************
		 * onUseCriticalFailure
		 *
		 * This operation handles a critical failure of using a tile, and returns the
		 * log message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onUseCriticalFailure()
		{
			playDisarmSound(false);
			return Localization.getString(StrCat.TileLogs, 
				"You attempt to disarm %s but you stumble on it.", getTheName(false));
		}

		/******************************************************************************
		 * onUseCauseOfDeath
		 *
		 * This operation retrieves the cause of death for using this tile.
		 *
		 * Returns:
		 * The cause of death, always null for a trap.
		 *****************************************************************************/
		public string onUseCauseOfDeath()
		{
			return null;
		}

		private void playDisarmSound(bool success)
		{
			switch(getSubType())
			{
				case BEAR_TRAP:
					if(success)
						SoundDefines.playSound(Sound.BearTrapDisarmed, null, null);
					else SoundDefines.playSound(Sound.DisarmBearTrap, null, null);
					break;
				case SPIKE_TRAP:
					if(success)
						SoundDefines.playSound(Sound.SpikeTrapDisarmed, null, null);
					else SoundDefines.playSound(Sound.DisarmSpikeTrap, null, null);
					break;
				case SPIDER_WEB:
					if(!success)
						ParticleEffects.showMeleeAttack(getX(), getY());
					// The web has no disarm sounds, so it plays a melee miss either way. A failure
					// also shows a melee hit at the tile.
					SoundDefines.playSound(Sound.MeleeMiss, Singletons.player, null);
					break;
				case MAGIC_TRAP:
					if(success)
						SoundDefines.playSound(Sound.MagicTrapDisarmed, null, null);
					else SoundDefines.playSound(Sound.DisarmMagicTrap, null,null);
					break;
				// Pits, and any unknown subtype, play CantUse.
				default:
					SoundDefines.playSound(Sound.CantUse, null, null);
					break;
			}
		}

		/******************************************************************************
		 * getLootableItem
		 *
		 * This operation returns an item from the lootable container that can be
		 * picked up by a Creature.
		 *
		 * Returns:
		 * The item.
		 *****************************************************************************/
		public Item getLootableItem()
		{
			// The kit can be taken only once. Setting triggered makes both this method and
			// getLootableItemCount report nothing afterwards.
			if(Singletons.player.isTalentKnown(LOCKED))
			{
				if(getSubType() == BEAR_TRAP&&!isTriggered())
				{
					setTriggered(true);
					return Item.createItem("Bear Trap");
				}
				else if(getSubType() == MAGIC_TRAP&&!isTriggered()&&
					Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false))
				{
					setTriggered(true);
					return Item.createItem("Magic Trap");
				}
			}
			return null;
		}

		/******************************************************************************
		 * getLootableItemCount
		 *
		 * This operation returns the number of items in the lootable container.
		 *
		 * Returns:
		 * The number of items.
		 *****************************************************************************/
		public int getLootableItemCount()
		{
			// This must stay in step with getLootableItem, which takes the same LOCKED, subtype
			// and ARCANE_GIMMICKRY conditions before handing out a kit.
			if(Singletons.player.isTalentKnown(LOCKED) && !isTriggered())
			{
				if(getSubType() == BEAR_TRAP || (getSubType() == MAGIC_TRAP
					&& Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false)))
					return 1;
			}
			return 0;
		}

		/******************************************************************************
		 * removeTileAfterLooting
		 *
		 * This operation checks to see if the tile should be removed after looting.
		 *
		 * Returns:
		 * Whether to remove the tile.
		 *****************************************************************************/
		public bool removeTileAfterLooting()
		{
			return true;
		}

		/******************************************************************************
		 * onCrush
		 *
		 * This operation returns the log message for crushing this crushable tile.
		 *
		 * Parameters:
		 * @thePrefix - Whether to use use "the" or "a" as a prefix.
		 *
		 * Returns:
		 * The onCrush message.
		 *****************************************************************************/
		public string onCrush(bool thePrefix)
		{
			if(getSubType() == SPIKED_PIT || getSubType() == WATER_PIT)
			{
				if(thePrefix)
					return Localization.getString(StrCat.TileLogs,
						Localization.THE_BOULDER_SEALS_TILE, 
						getPrefixedName(false));
				return Localization.getString(StrCat.TileLogs, 
					Localization.A_BOULDER_SEALS_TILE, 
					getPrefixedName(false));
			}
			if(thePrefix)
				return Localization.getString(StrCat.TileLogs,
					Localization.THE_BOULDER_BREAKS_TILE, 
					getPrefixedName(false));
			return Localization.getString(StrCat.TileLogs, 
				Localization.A_BOULDER_BREAKS_TILE, 
				getPrefixedName(false));
		}

		/******************************************************************************
		 * breakOnCrush
		 *
		 * This operation returns whether or not the tile should break when crushed.
		 *
		 * Returns:
		 * Whether the tile should break.
		 *****************************************************************************/
		public bool breakOnCrush()
		{
			// Pits are sealed rather than broken. This matches the "seals" messages in onCrush.
			if(getSubType() != SPIKED_PIT && getSubType() != WATER_PIT)
				return true;
			return false;
		}

		/******************************************************************************
		 * removeOnCrush
		 *
		 * This operation returns whether the tile should be removed when crushed.
		 *
		 * Returns:
		 * Whether the tile should be removed.
		 *****************************************************************************/
		public bool removeOnCrush()
		{
			return true;
		}

		/******************************************************************************
		 * triggerOnCrush
		 *
		 * This operation returns whether the tile should be triggered when crushed.
		 * Note it could get removed.
		 *
		 * Returns:
		 * Whether the tile should be triggered.
		 *****************************************************************************/
		public bool triggerOnCrush()
		{
			return false;
		}

		/******************************************************************************
		 * getSnareDifficulty
		 *
		 * This operation gets the difficulty for the creature to snare this tile.
		 *
		 * Parameters:
		 * @creature - The creature making the attempt.
		 *
		 * Returns:
		 * The difficulty.
		 *****************************************************************************/
		public int getSnareDifficulty(Creature creature)
		{
			switch(getSubType())
			{
				// Spike and magic traps are always easy to snare (2), whatever the creature. A
				// bear trap is only easy for creatures with LOCKED.
				case SPIKE_TRAP:
				case MAGIC_TRAP:
					return 2;
				case BEAR_TRAP:
					if(creature.isTalentKnown(LOCKED))
						return 2;
					// Otherwise the bear trap falls through to the level-based value, just like
					// webs and pits.
					break;
			}
			// Low-level players get easier snares: below 5 gives 7, 5 to 9 gives 8, and 10 or more
			// gives 10. Other creatures always get 10.
			if(creature == Singletons.player)
			{
				int level = creature.getLevel();
				if(level < 5)
					return 7;
				if(level < 10)
					return 8;
			}
			return 10;
		}

		/******************************************************************************
		 * setSnareDifficulty
		 *
		 * This operation sets the difficulty for snaring this tile to the specified
		 * value.
		 *
		 * Parameters:
		 * @difficulty - The difficulty.
		 *****************************************************************************/
		public void setSnareDifficulty(int difficulty)
		{
			// Only a magic trap reacts, and only to difficulty 4, which replaces its damage with
			// an unscaled D6 of kind 64.
			switch(getSubType())
			{
				case MAGIC_TRAP:
					if(difficulty == 4)
						damage = new Damage("D6", Damage.MAGICAL);
					break;
			}
		}

		/******************************************************************************
		 * requiresClimbCheck
		 *
		 * This operation checks to see if the tile requires a climb checks to get out.
		 *
		 * Returns:
		 * Whether the tile requires a climb check.
		 *****************************************************************************/
		public bool requiresClimbCheck()
		{
			if(getSubType() == SPIKED_PIT || getSubType() == WATER_PIT)
				return true;
			return false;
		}

		/******************************************************************************
		 * requiresSwimCheck
		 *
		 * This operation checks to see if the tile requires a swim checks to get out.
		 *
		 * Returns:
		 * Whether the tile requires a swim check.
		 *****************************************************************************/
		public bool requiresSwimCheck()
		{
			if(getSubType() == WATER_PIT)
				return true;
			return false;
		}

		/******************************************************************************
		 * canSnareFloaters
		 *
		 * This operation returns whether or not the tile can snare a levitated
		 * Creature.
		 *
		 * Returns:
		 * Whether the tile can snare a floater.
		 *****************************************************************************/
		public bool canSnareFloaters()
		{
			if(getSubType() == SPIDER_WEB)
				return true;
			return false;
		}

		/******************************************************************************
		 * canDamageEthereals
		 *
		 * This operation returns whether or not the tile can damage ethereal
		 * Creatures.
		 *
		 * Returns:
		 * Whether the tile can damage ethereals.
		 *****************************************************************************/
		public bool canDamageEthereals()
		{
			if(getSubType() == MAGIC_TRAP)
				return true;
			return false;
		}

		/******************************************************************************
		 * getSnareDamage
		 *
		 * This operation returns the damage that the tile will do to an unluckly
		 * Creature that steps onto it.
		 *
		 * Returns:
		 * The damage.
		 *****************************************************************************/
		public Damage getSnareDamage()
		{
			return damage;
		}

		/******************************************************************************
		 * onMoveOutSuccess
		 *
		 * This operation handles the success of escaping the tile and returns the
		 * log message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onMoveOutSuccess()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					// A LOCKED player leaves a bear trap without a message. The magic trap does
					// the same only when ARCANE_GIMMICKRY is also complete.
					if(Singletons.player.isTalentKnown(LOCKED))
						return null;
					return Localization.getString(StrCat.TileLogs, 
						"You break free from %s.", getTheName(false));
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						"You break free from %s.", getTheName(false));
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You climb out of %s.", getTheName(false));
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You climb out of %s.", getTheName(false));
				case Trap.MAGIC_TRAP:
					if(Singletons.player.isTalentKnown(LOCKED)&&
						Achievements.isCompleted(
						Heritage.ARCANE_GIMMICKRY, false))
						return null;
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
			}
			return null;
		}

		/******************************************************************************
		 * onMoveOutFailure
		 *
		 * This operation handles the failure of escaping the tile and returns the
		 * log message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onMoveOutFailure()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You fail to break free from %s.", getTheName(false));
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						"You fail to break free from %s.", getTheName(false));
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You fail to climb out of %s.", getTheName(false));
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You fail to climb out of %s.", getTheName(false));
				case Trap.MAGIC_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
			}
			return null;
		}

		/******************************************************************************
		 * onMoveOutCriticalFailure
		 *
		 * This operation handles the critical failure of escaping the tile and returns
		 * the log message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onMoveOutCriticalFailure()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					if(Singletons.player.isTalentKnown(LOCKED))
						return Localization.getString(StrCat.TileLogs, 
							Localization.TRAP_MASTER_CRIT_FAILURE, getTheName(false));
					return Localization.getString(StrCat.TileLogs, 
						Localization.BEAR_TRAP_CRIT_FAILURE, getTheName(false));
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						Localization.SPIKE_TRAP_CRIT_FAILURE, getTheName(false));
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						Localization.SPIDER_WEB_CRIT_FAILURE, getTheName(false));
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 	
						Localization.SPIKED_PIT_CRIT_FAILURE, getTheName(false));
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 
						Localization.WATER_PIT_CRIT_FAILURE, getTheName(false));
				case Trap.MAGIC_TRAP:
					if(Singletons.player.isTalentKnown(LOCKED) && 
						Achievements.isCompleted(
						Heritage.ARCANE_GIMMICKRY, false))
						return Localization.getString(StrCat.TileLogs, 
							Localization.TRAP_MASTER_CRIT_FAILURE, getTheName(false));
					return Localization.getString(StrCat.TileLogs, 
						Localization.MAGIC_TRAP_CRIT_FAILURE, getTheName(false));
			}
			return null;
		}

		/******************************************************************************
		 * onMoveOutFatigue
		 *
		 * This operation handles the fatigue for escaping the tile and returns the
		 * log message.
		 *
		 * Returns:
		 * The message for the log.
		 *****************************************************************************/
		public string onMoveOutFatigue()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You are too tired to break free from %s.", getTheName(false));
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						"You are too tired to break free from %s.", getTheName(false));
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 	
						"You are too tired to climb out of %s.", getTheName(false));
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 	
						"You are too tired to climb out of %s.", getTheName(false));
				case Trap.MAGIC_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You move out of %s.", getTheName(false));
			}
			return null;
		}

		/******************************************************************************
		 * onMoveOutCauseOfDeath
		 *
		 * This operation retrieves the cause of death for escaping the tile.
		 *
		 * Returns:
		 * The cause of death.
		 *****************************************************************************/
		public string onMoveOutCauseOfDeath()
		{
			// The web has no cause of death here, so it returns null.
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					return Localization.getString(StrCat.CauseOfDeath, 
						Localization.COD_BEAR_TRAP_1, Localization.getPronounString(
						Pronoun.He));
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.CauseOfDeath, 
						Localization.COD_SPIKE_TRAP_1, Localization.getPronounString(
						Pronoun.He));
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.CauseOfDeath, 
						Localization.COD_SPIKED_PIT_1, Localization.getPronounString(
						Pronoun.He));
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.CauseOfDeath, 
						Localization.COD_WATER_PIT_1, Localization.getPronounString(
						Pronoun.He));
				case Trap.MAGIC_TRAP:
					return Localization.getString(StrCat.CauseOfDeath, 
						Localization.COD_MAGIC_TRAP_1, Localization.getPronounString(
						Pronoun.He));
			}
			return null;
		}

		/******************************************************************************
		 * onRestSuccess
		 *
		 * This operation handles resting successfully in this tile. It returns the
		 * log message for the rest.
		 *
		 * Returns:
		 * The log message.
		 *****************************************************************************/
		public string onRestSuccess()
		{
			return Localization.getString(StrCat.TileLogs, 
				Localization.REST_IN_TRAP_SUCCESS);
		}

		/******************************************************************************
		 * onRestFailure
		 *
		 * This operation handles resting unsuccessfully in this tile. It returns the
		 * log message for the rest.
		 *
		 * Returns:
		 * The log message.
		 *****************************************************************************/
		public string onRestFailure()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder who put this %s here.", 
						getLocalizedName().ToLower());
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder who put this %s here.", 
						getLocalizedName().ToLower());
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder how this %s ended here.", 	
						getLocalizedName().ToLower());
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder who dug this %s here.", 
						getLocalizedName().ToLower());
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder who dug this %s here.", 
						getLocalizedName().ToLower());
				case Trap.MAGIC_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						"You wonder who put this %s here.", 
						getLocalizedName().ToLower());
			}
			return null;
		}

		/******************************************************************************
		 * onRestCriticalFailure
		 *
		 * This operation handles resting with a critical failure in this tile. It
		 * returns the log message for the rest.
		 *
		 * Returns:
		 * The log message.
		 *****************************************************************************/
		public string onRestCriticalFailure()
		{
			switch(getSubType())
			{
				case Trap.BEAR_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						Localization.BEAR_TRAP_REST_FAILURE);
				case Trap.SPIKE_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						Localization.SPIKE_TRAP_REST_FAILURE);
				case Trap.SPIDER_WEB:
					return Localization.getString(StrCat.TileLogs, 
						Localization.SPIDER_WEB_REST_FAILURE);
				case Trap.SPIKED_PIT:
					return Localization.getString(StrCat.TileLogs, 
						Localization.SPIKED_PIT_REST_FAILURE);
				case Trap.WATER_PIT:
					return Localization.getString(StrCat.TileLogs, 
						Localization.WATER_PIT_REST_FAILURE);
				case Trap.MAGIC_TRAP:
					return Localization.getString(StrCat.TileLogs, 
						Localization.MAGIC_TRAP_REST_FAILURE);
			}
			return null;
		}

		/******************************************************************************
		 * onRestCauseOfDeath
		 *
		 * This operation retrieves the cause of death for resting in this tile.
		 *
		 * Returns:
		 * The cause of death.
		 *****************************************************************************/
		public string onRestCauseOfDeath()
		{
			// The web has no cause of death for resting either, so it returns null.
			int subtype = getSubType();
			if(subtype == BEAR_TRAP)
				return Localization.getString(StrCat.CauseOfDeath, 
					Localization.COD_BEAR_TRAP_2, Localization.getPronounString(
					Pronoun.He));
			else if(subtype == SPIKE_TRAP)
				return Localization.getString(StrCat.CauseOfDeath, 
					Localization.COD_SPIKE_TRAP_2, Localization.getPronounString(
					Pronoun.He));
			else if(subtype == SPIKED_PIT)
				return Localization.getString(StrCat.CauseOfDeath, 
					Localization.COD_SPIKED_PIT_2, Localization.getPronounString(
					Pronoun.He));
			else if(subtype == WATER_PIT)
				return Localization.getString(StrCat.CauseOfDeath, 
					Localization.COD_WATER_PIT_2, Localization.getPronounString(
					Pronoun.He));
			else if(subtype == MAGIC_TRAP)
				return Localization.getString(StrCat.CauseOfDeath, 
					Localization.COD_MAGIC_TRAP_2, Localization.getPronounString(
					Pronoun.He));
			return null;
		}
		
		/*********************************************************************
		 * Static Functions
		 *********************************************************************/
		public static bool trapMasterCanLoot(Creature creature, Tile tile)
		{
			// Any creature with LOCKED may loot a bear trap. A magic trap additionally needs the
			// creature to be the player and ARCANE_GIMMICKRY to be complete.
			if(creature.isTalentKnown(LOCKED) && tile is Trap)
			{
				Trap trap = (Trap)tile;
				if(creature == Singletons.player && 
					Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false) &&
					trap.getSubType() == Trap.MAGIC_TRAP)
					return true;
				else if(trap.getSubType() == Trap.BEAR_TRAP)
					return true;
			}
			return false;
		}
	}
}
