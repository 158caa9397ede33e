/*
 * Holds the items a creature wears and wields, in thirteen indexed slots, and turns them into the
 * numbers and flags the rest of the game asks for. Two weapon sets share the array, and the
 * secondary flag picks which main-hand/offhand pair counts. Every stat, resistance and cursed-item
 * count skips the other pair. Changes go through setItem, swapItem, removeItem and the swap and
 * set-toggle methods, which fire events through processEquipmentEvent. That method informs the
 * registered listeners and then runs player-only checks for achievements and spells granted by
 * items. Saved state moves through toXMLTree and fromXMLNode, which tag each item with its slot
 * name from NAMES.
 */
using System;
using System.Collections.Generic;

using Jaldalin.XML;
using Jaldalin.Utils;

using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	/// <summary>
	/// Owns one Item array indexed by the slot constants below, plus the active-set flag, the
	/// owning creature and a listener list; Extensible is its base type.
	/// </summary>
	public class Equipment : Extensible
	{
		/// <summary>
		/// Length of the slot array and bound of every slot loop; NAMES must hold exactly this many
		/// entries in the same order.
		/// </summary>
		public const int SLOTS = 13;

		/// <summary>
		/// Slots 0 to 3 are the two weapon pairs, and only one pair is active at a time; slots from
		/// HELMET (4) up are always active, which is why several loops start at 4 or HELMET.
		/// </summary>
		public const int PRI_MH = 0;
		public const int PRI_OH = 1;
		public const int SEC_MH = 2;
		public const int SEC_OH = 3;
		public const int HELMET = 4;
		public const int ARMOUR = 5;
		public const int AMULET = 6;
		public const int RING_1 = 7;
		public const int RING_2 = 8;

		//NEW EQUIPMENT SLOTS v
		public const int SPAULDERS = 9;
		public const int VAMBRACES = 10;
		public const int GLOVES = 11;
		public const int BOOTS = 12;
		//NEW EQUIPMENT SLOTS ^

		private Item[] equipment;
		/// <summary>
		/// False means PRI_MH/PRI_OH is the active pair, true means SEC_MH/SEC_OH is; it is written
		/// to XML as the "secondary" attribute.
		/// </summary>
		private bool secondary;

		private Creature creature;

		/// <summary>
		/// Observers told of every equipment event in the order they were added; null and duplicate
		/// listeners are refused by addEquipmentListener.
		/// </summary>
		private List<EquipmentListener> listeners = new List<EquipmentListener>();
	
		/// <summary>
		/// Starts with all slots empty and the primary weapon set active, since the bool defaults
		/// to false.
		/// </summary>
		public Equipment( Creature creature )
		{
			equipment = new Item[SLOTS];

			this.creature = creature;
		}
	
		/// <summary>
		/// Copy constructor: each filled slot gets item.duplicate(), so the copy does not share
		/// Item objects with the source, but it does share the creature reference. The listener
		/// list starts empty, so observers of the source do not hear the copy's events.
		/// </summary>
		public Equipment( Equipment equipment )
		{
			this.equipment = new Item[SLOTS];

			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( equipment.equipment[i] != null )
				{
					this.equipment[i] = equipment.equipment[i].duplicate();
				}
			}

			secondary = equipment.secondary;

			creature = equipment.creature;
		}
	
		/// <summary>
		/// The slot array and creature must be set before fromXMLNode runs, because loading writes
		/// into the array.
		/// </summary>
		public Equipment( XMLNode node, Creature creature )
		{
			equipment = new Item[SLOTS];

			this.creature = creature;

			fromXMLNode( node );
		}

		/// <summary>
		/// Serialises the active-set flag and each filled slot; each item's own XML root is copied
		/// into a child node tagged with slot=NAMES[i], and empty slots write nothing.
		/// </summary>
		public XMLTree toXMLTree(  )
		{
			XMLTree tree = new XMLTree( "<equipment/>\n" );

			tree.getRoot(  ).addAttribute( "secondary", secondary.ToString(  ) );

			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( equipment[ i ] != null )
				{
					XMLNode childNode = new XMLNode( equipment[ i ].toXMLTree(  ).getRoot(  ) );
					childNode.addAttribute( "slot", NAMES[ i ] );
					tree.getRoot(  ).addChild( childNode );
				}
			}

			return tree;
		}

		/// <summary>
		/// Restores the flag and the items into an existing array; slots with no matching child are
		/// left as they were, and a null node changes nothing.
		/// </summary>
		public void fromXMLNode( XMLNode node )
		{
			if ( node != null )
			{
				// The flag is only read when present, so XML without it keeps the current value
				// (false in a fresh object).
				if ( node.getAttribute( "secondary" ) != null )
				{
					secondary = node.getBooleanAttribute( "secondary" );
				}

				XMLNode child = node.getChild(  );

				// Walks the sibling chain countChildren() times with getNext(); a child whose slot
				// attribute is missing or matches no entry in NAMES is skipped, and the first
				// matching name wins thanks to the break.
				int count = node.countChildren(  );

				for ( int i = 0; i < count; i++ )
				{
					for ( int j = 0; j < SLOTS; j++ )
					{
						if ( child.getAttribute( "slot" ) != null &&
							child.getAttribute( "slot" ).CompareTo( NAMES[ j ] ) == 0 )
						{
							equipment[ j ] = Item.createSubClass( child,
								false );
							break;
						}
					}

					child = child.getNext(  );
				}
			}
		}

		public bool isPrimaryWeaponSet(  )
		{
			return !secondary;
		}

		public bool isSecondaryWeaponSet(  )
		{
			return secondary;
		}

		/// <summary>
		/// Reference comparison over all thirteen slots, so an item sitting in the inactive weapon
		/// set still counts as equipped; contains() performs the same test.
		/// </summary>
		public bool isEquipped( Item item )
		{
			if ( item != null )
			{
				for ( int i = 0; i < SLOTS; i++ )
				{
					if ( equipment[ i ] == item )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Name-based check: true if any active slot holds an item whose name contains the given
		/// text as a substring, so "Ring of X" also matches any longer name that contains it; the
		/// inactive weapon pair is ignored.
		/// </summary>
		public bool isEquipped( String item )
		{
			if ( item != null )
			{
				for ( int i = 0; i < SLOTS; i++ )
				{
					// Active-slot filter used throughout: with the secondary set active it skips
					// PRI_MH and PRI_OH, otherwise it skips SEC_MH and SEC_OH, so only one hand
					// pair plus slots 4 to 12 are ever visited.
					if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
						( !secondary && i != SEC_MH && i != SEC_OH ) )
					{
						if ( equipment[ i ] != null &&
							equipment[ i ].getName(  ) != null &&
							equipment[ i ].getName(  ).IndexOf( item ) >= 0 )
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public Creature getCreature(  )
		{
			return creature;
		}

		/// <summary>
		/// Out-of-range slots return null instead of throwing, which is the same result as an empty
		/// slot.
		/// </summary>
		public Item getItem( int slot )
		{
			if ( slot >= 0 && slot < SLOTS )
			{
				return equipment[ slot ];
			}
			else
			{
				return null;
			}
		}
	
		/// <summary>
		/// Picks a uniformly indexed item among the filled active slots: first it counts the active
		/// hand pair and slots 4 to 12, then it draws ran from RNG.random(count) and walks the same
		/// slots in the same order, decrementing ran at each filled slot until it reaches 0.
		/// </summary>
		public Item getRandomItem(  )
		{
			int count = 0;

			if ( secondary )
			{
				if ( equipment[ SEC_MH ] != null )
				{
					count++;
				}

				if ( equipment[ SEC_OH ] != null )
				{
					count++;
				}
			}
			else
			{
				if ( equipment[ PRI_MH ] != null )
				{
					count++;
				}
		
				if ( equipment[ PRI_OH ] != null )
				{
					count++;
				}
			}
				
			// For example, with the primary set active, only PRI_MH, HELMET and RING_1 filled, and
			// ran = 2: PRI_MH brings ran to 1, HELMET brings it to 0, and RING_1 is returned; both
			// passes must keep this order or the index will map to the wrong slot.
			for ( int i = 4; i < SLOTS; i++ )
			{
				if ( equipment[ i ] != null )
				{
					count++;
				}
			}
				
			if ( count > 0 )
			{
				int ran = RNG.random( count );
				
				if ( secondary )
				{
					if ( equipment[ SEC_MH ] != null )
					{
						if ( ran == 0 )
						{
							return equipment[ SEC_MH ];
						}
						else
						{
							ran--;
						}
					}
			
					if ( equipment[ SEC_OH ] != null )
					{
						if ( ran == 0 )
						{
							return equipment[ SEC_OH ];
						}
						else
						{
							ran--;
						}
					}
				}
				else
				{
					if ( equipment[ PRI_MH ] != null )
					{
						if ( ran == 0 )
						{
							return equipment[ PRI_MH ];
						}
						else
						{
							ran--;
						}
					}
			
					if ( equipment[ PRI_OH ] != null )
					{
						if ( ran == 0 )
						{
							return equipment[ PRI_OH ];
						}
						else
						{
							ran--;
						}
					}
				}
			
				for ( int i = 4; i < SLOTS; i++ )
				{
					if ( equipment[ i ] != null )
					{
						if ( ran == 0 )
						{
							return equipment[ i ];
						}
						else
						{
							ran--;
						}
					}
				}
			}
		
			// Reached when nothing active is equipped (count 0).
			return null;
		}

		/// <summary>
		/// Clears one slot and returns what was there; an UNEQUIPPED event is raised only when the
		/// slot held something, with the slot mapped through getEquipmentSlot, so both weapon pairs
		/// report as MainHand or Offhand.
		/// </summary>
		public Item removeItem(int slot)
		{
			if (slot >= 0 && slot < SLOTS)
			{
				Item oldItem = equipment[slot];
				equipment[slot] = null;

				if (oldItem != null)
				{
					processEquipmentEvent(new EquipmentEvent(EquipmentEvent.ITEM_UNEQUIPPED, 
					                                         getEquipmentSlot(slot), oldItem, creature));
				}
				return oldItem;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Finds the item by reference in any slot, including the inactive pair, and removes it
		/// there; the result is true only when the item was found, because the found slot is
		/// non-null.
		/// </summary>
		public bool removeItem(Item item)
		{
			if (item != null)
			{
				for (int i = 0; i < SLOTS; i++)
				{
					if (equipment[i] == item)
					{
						return removeItem(i) != null;
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// Returns the main-hand item of whichever weapon set is active; getOffhandItem mirrors
		/// this for the offhand.
		/// </summary>
		public Item getMainHandItem(  )
		{
			if ( secondary )
			{
				return equipment[ SEC_MH ];
			}
			else
			{
				return equipment[ PRI_MH ];
			}
		}
	
		public Item getOffhandItem(  )
		{
			if ( secondary )
			{
				return equipment[ SEC_OH ];
			}
			else
			{
				return equipment[ PRI_OH ];
			}
		}

		/// <summary>
		/// Counts equipped pieces whose name contains the given text, leaving out unbreakable
		/// items; the hands count only when includeHands is true, and then only for the active
		/// pair. Slots from HELMET to the end cover armour, jewellery and add-ons.
		/// </summary>
		public int getSetItemCount(String name, bool includeHands = false)
		{
			int count = 0;
			Item item = null;

			if (name != null)
			{
				if (includeHands)
				{
					item = getMainHandItem();

					if (item != null && item.getName().IndexOf(name) >= 0 && !item.isUnbreakable())
					{
						count++;
					}

					item = getOffhandItem();

					if (item != null && item.getName().IndexOf(name) >= 0 && !item.isUnbreakable())
					{
						count++;
					}
				}

				for (int i = HELMET; i < SLOTS; i++)
				{
					item = equipment[i];

					if (item != null && item.getName().IndexOf(name) >= 0 && !item.isUnbreakable())
					{
						count++;
					}
				}
			}

			return count;
		}

		/// <summary>
		/// Same reference search as isEquipped(Item), across all slots.
		/// </summary>
		public bool contains( Item item )
		{
			if ( item != null )
			{
				for ( int i = 0; i < SLOTS; i++ )
				{
					if ( equipment[ i ] == item )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Sums getStrength() over Enchantable items in active slots. For the player, an empty
		/// ARMOUR slot adds the shirt and an empty HELMET slot adds the hood. The third-leg
		/// BRUTALITY effect adds 1. The other attribute getters below repeat this pattern with
		/// their own stat and third-leg effect.
		/// </summary>
		public int getStrength(  )
		{
			int bonus = 0;
	
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getStrength(  );
					}
				}
			}

			// The shirt and hood are read from the player object and only stand in while the real
			// slot is empty, so equipping body armour or a helmet replaces their bonus rather than
			// adding to it.
			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getStrength(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getStrength(  );
			}
			
			if ( creature.hasThirdLegEffect( Rings.BRUTALITY ) )
			{
				bonus += 1;
			}

			return bonus;
		}

		public int getAgility(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getAgility(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getAgility(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getAgility(  );
			}

			if ( creature.hasThirdLegEffect( Rings.ACCURACY ) )
			{
				bonus += 1;
			}

			return bonus;
		}

		public int getStamina(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getStamina(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && Singletons.player == creature )
			{
				bonus += Singletons.player.getShirt(  ).getStamina(  );
			}

			if ( equipment[ HELMET ] == null && Singletons.player == creature )
			{
				bonus += Singletons.player.getHood(  ).getStamina(  );
			}

			if ( creature.hasThirdLegEffect( Rings.CLARITY ) )
			{
				bonus += 1;
			}

			return bonus;
		}

		public int getCharisma(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getCharisma(  );
					}
				}
			}
			
			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getCharisma(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getCharisma(  );
			}

			if ( creature.hasThirdLegEffect( Rings.CONTROL ) )
			{
				bonus += 1;
			}

			return bonus;
		}

		/// <summary>
		/// Resistance getters take a critical flag, which is passed to every item; the shirt only
		/// counts for the non-critical value and the hood only for the critical one, each still
		/// only when its slot is empty.
		/// </summary>
		public int getPhysicalResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getPhysicalResistance( critical );
					}
				}
			}
			
			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getPhysicalResistance( critical );
			}

			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getPhysicalResistance( critical );
			}

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^

			return bonus;
		}

		/// <summary>
		/// Same sum as the other resistances, plus 2 for the third-leg FORTITUDE effect, 1 for
		/// RESILIENCE, and the health-based underdog bonus.
		/// </summary>
		public int getDiseaseResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getDiseaseResistance( critical );
					}
				}
			}
			
			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getDiseaseResistance( critical );
			}

			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getDiseaseResistance( critical );
			}
			
			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.FORTITUDE ) )
			{
				bonus += 2;
			}
			
			if ( creature.hasThirdLegEffect( Rings.RESILIENCE ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^

			return bonus;
		}

		public int getPoisonResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getPoisonResistance( critical );
					}
				}
			}
			
			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getPoisonResistance( critical );
			}
			
			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getPoisonResistance( critical );
			}

			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.FORTITUDE ) )
			{
				bonus += 2;
			}
			
			if ( creature.hasThirdLegEffect( Rings.RESILIENCE ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^
			
			return bonus;
		}

		/// <summary>
		/// Fire, frost and shock share the same extras: 2 for the third-leg IMMUNITY effect, 1 for
		/// FREEDOM, and the underdog bonus.
		/// </summary>
		public int getFireResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getFireResistance( critical );
					}
				}
			}

			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getFireResistance( critical );
			}

			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getFireResistance( critical );
			}
			
			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.IMMUNITY ) )
			{
				bonus += 2;
			}
			
			if ( creature.hasThirdLegEffect( Rings.FREEDOM ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^

			return bonus;
		}

		public int getFrostResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getFrostResistance( critical );
					}
				}
			}
			
			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getFrostResistance( critical );
			}

			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getFrostResistance( critical );
			}

			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.IMMUNITY ) )
			{
				bonus += 2;
			}
			
			if ( creature.hasThirdLegEffect( Rings.FREEDOM ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^

			return bonus;
		}

		public int getShockResistance( bool critical )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getShockResistance( critical );
					}
				}
			}
			
			if ( !critical && equipment[ ARMOUR ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getShockResistance( critical );
			}

			if ( critical && equipment[ HELMET ] == null &&
				creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getShockResistance( critical );
			}

			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.IMMUNITY ) )
			{
				bonus += 2;
			}
			
			if ( creature.hasThirdLegEffect( Rings.FREEDOM ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			//RING OF UNDERDOG v
			bonus += getRingOfUnderdogModifier(  );
			//RING OF UNDERDOG ^

			return bonus;
		}

		/// <summary>
		/// Summed like the attributes; the third-leg ELEMENTS effect adds 2 and no underdog bonus
		/// applies.
		/// </summary>
		public int getHealthMultiplier(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getHealthMultiplier(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getHealthMultiplier(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getHealthMultiplier(  );
			}
			
			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.ELEMENTS ) )
			{
				bonus += 2;
			}
			//THIRD LEG ARTIFACT ^

			return bonus;
		}

		/// <summary>
		/// Energy and luck have no third-leg or ring extras; only items and the player's shirt and
		/// hood count.
		/// </summary>
		public int getEnergyModifier(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getEnergyModifier(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getEnergyModifier(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getEnergyModifier(  );
			}

			return bonus;
		}

		public int getLuckModifier(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getLuckModifier(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getLuckModifier(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getLuckModifier(  );
			}

			return bonus;
		}

		/// <summary>
		/// Light and search radius each gain 1 from the third-leg SEARCHING effect on top of the
		/// item sum.
		/// </summary>
		public int getLightRadius(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getLightRadius(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getLightRadius(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getLightRadius(  );
			}

			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.SEARCHING ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^
			return bonus;
		}

		public int getSearchRadius(  )
		{
			int bonus = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment[ i ] != null && equipment[ i ] is Enchantable )
					{
						bonus += ( ( Enchantable ) equipment[ i ] ).getSearchRadius(  );
					}
				}
			}

			if ( equipment[ ARMOUR ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getShirt(  ).getSearchRadius(  );
			}

			if ( equipment[ HELMET ] == null && creature == Singletons.player )
			{
				bonus += Singletons.player.getHood(  ).getSearchRadius(  );
			}

			//THIRD LEG ARTIFACT v
			if ( creature.hasThirdLegEffect( Rings.SEARCHING ) )
			{
				bonus += 1;
			}
			//THIRD LEG ARTIFACT ^

			return bonus;
		}

		/// <summary>
		/// Only the ARMOUR slot affects weight, and only when it holds an Armour; anything else
		/// yields 0.
		/// </summary>
		public int getWeightModifier(  )
		{
			if ( equipment[ ARMOUR ] != null && equipment[ ARMOUR ] is Armour )
			{
				return ( ( Armour ) equipment[ ARMOUR ] ).getWeightModifier(  );
			}
			else
			{
				return 0;
			}
		}
	
		/// <summary>
		/// Immunity checks combine three sources: a worn item found by name through
		/// isEquipped(String), the creature's third-leg effect, and, for most checks, at least one
		/// armour-side piece carrying a matching enchant bit as counted by countEnchants(...,
		/// true).
		/// </summary>
		public bool isImmuneToFire(  )
		{
			return isEquipped( Rings.getName( Rings.IMMUNITY ) ) ||
				creature.hasThirdLegEffect( Rings.IMMUNITY ) ||
				isEquipped( Amulets.getName( Amulets.FIRE_WARD ) );
		}
		
		public bool isImmuneToFrost(  )
		{
			return isEquipped( Rings.getName( Rings.IMMUNITY ) ) ||
				creature.hasThirdLegEffect( Rings.IMMUNITY ) ||
				isEquipped( Amulets.getName( Amulets.FROST_WARD ) );
		}
	
		public bool isImmuneToShock(  )
		{
			return isEquipped( Rings.getName( Rings.IMMUNITY ) ) ||
				creature.hasThirdLegEffect( Rings.IMMUNITY ) ||
				isEquipped( Amulets.getName( Amulets.SHOCK_WARD ) );
		}
	
		/// <summary>
		/// Curse immunity counts Armour.BLESSED as an enchant bit, so any blessed-enchanted
		/// armour-side piece grants it.
		/// </summary>
		public bool isImmuneToCurse(  )
		{
			return isEquipped( Rings.getName( Rings.FORTITUDE ) ) ||
				creature.hasThirdLegEffect( Rings.FORTITUDE ) ||
				countEnchants( Armour.BLESSED, true ) > 0;
		}
	
		public bool isImmuneToPoison(  )
		{
			return isEquipped( Rings.getName( Rings.FORTITUDE ) ) ||
				creature.hasThirdLegEffect( Rings.FORTITUDE );
		}

		public bool isImmuneToDisease(  )
		{
			return isEquipped( Rings.getName( Rings.FORTITUDE ) ) ||
				creature.hasThirdLegEffect( Rings.FORTITUDE );
		}
	
		public bool isImmuneToBlind(  )
		{
			return isEquipped( Rings.getName( Rings.CLARITY ) ) ||
				creature.hasThirdLegEffect( Rings.CLARITY ) ||
				countEnchants( Enchants.SEAL_OF_BLINDING, true ) > 0;
		}
	
		public bool isImmuneToCharm(  )
		{
			return isEquipped( Rings.getName( Rings.CONTROL ) ) ||
				creature.hasThirdLegEffect( Rings.CONTROL ) ||
				countEnchants( Enchants.SEAL_OF_CHARMING, true ) > 0;
		}
	
		public bool isImmuneToConfusion(  )
		{
			return isEquipped( Rings.getName( Rings.CONTROL ) ) ||
				creature.hasThirdLegEffect( Rings.CONTROL ) ||
				countEnchants( Enchants.SEAL_OF_CONFUSION, true ) > 0;
		}
	
		public bool isImmuneToDeafen(  )
		{
			return isEquipped( Rings.getName( Rings.CLARITY ) ) ||
				creature.hasThirdLegEffect( Rings.CLARITY ) ||
				countEnchants( Enchants.SEAL_OF_DEAFENING, true ) > 0;
		}
	
		public bool isImmuneToEnergyDrain(  )
		{
			return isEquipped( Rings.getName( Rings.RESILIENCE ) ) ||
				creature.hasThirdLegEffect( Rings.RESILIENCE ) ||
				countEnchants( Enchants.SEAL_OF_DRAINING, true ) > 0;
		}
	
		public bool isImmuneToFear(  )
		{
			return isEquipped( Rings.getName( Rings.ELEMENTS ) ) ||
				creature.hasThirdLegEffect( Rings.ELEMENTS ) ||
				countEnchants( Enchants.SYMBOL_OF_FEAR, true ) > 0;
		}
	
		public bool isImmuneToHealthDrain(  )
		{
			return isEquipped( Rings.getName( Rings.RESILIENCE ) ) ||
				creature.hasThirdLegEffect( Rings.RESILIENCE ) ||
				countEnchants( Enchants.SEAL_OF_LEECHING, true ) > 0;
		}
	
		public bool isImmuneToInstantDeath(  )
		{
			return isEquipped( Rings.getName( Rings.RESILIENCE ) ) ||
				creature.hasThirdLegEffect( Rings.RESILIENCE ) ||
				countEnchants( Enchants.SYMBOL_OF_DEATH, true ) > 0;
		}
	
		public bool isImmuneToKnockBack(  )
		{
			return isEquipped( Rings.getName( Rings.FREEDOM ) ) ||
				creature.hasThirdLegEffect( Rings.FREEDOM ) ||
				countEnchants( Enchants.SEAL_OF_KNOCKING, true ) > 0;
		}
	
		public bool isImmuneToParalysis(  )
		{
			return isEquipped( Rings.getName( Rings.CONTROL ) ) ||
				creature.hasThirdLegEffect( Rings.CONTROL ) ||
				countEnchants( Enchants.SEAL_OF_PARALYSIS, true ) > 0;
		}
	
		public bool isImmuneToPolymorph(  )
		{
			return isEquipped( Rings.getName( Rings.FREEDOM ) ) ||
				creature.hasThirdLegEffect( Rings.FREEDOM ) ||
				countEnchants( Enchants.SEAL_OF_MORPHING, true ) > 0;
		}
	
		public bool isImmuneToSilence(  )
		{
			return isEquipped( Rings.getName( Rings.CLARITY ) ) ||
				creature.hasThirdLegEffect( Rings.CLARITY ) ||
				countEnchants( Enchants.SEAL_OF_SILENCING, true ) > 0;
		}
	
		public bool isImmuneToSleep(  )
		{
			return isEquipped( Rings.getName( Rings.ELEMENTS ) ) ||
				creature.hasThirdLegEffect( Rings.ELEMENTS ) ||
				countEnchants( Enchants.SEAL_OF_SLEEPING, true ) > 0;
		}
	
		public bool isImmuneToSlow(  )
		{
			return isEquipped( Rings.getName( Rings.FREEDOM ) ) ||
				isEquipped( Amulets.getName( Amulets.FREE_ACTION ) ) ||
				creature.hasThirdLegEffect( Rings.FREEDOM ) ||
				countEnchants( Enchants.SEAL_OF_SLOWING, true ) > 0;
		}

		/// <summary>
		/// Stun immunity has a single source: an equipped amulet whose name contains the DOMINATION
		/// amulet name.
		/// </summary>
		public bool isImmuneToStun( )
		{
			return isEquipped( Amulets.getName( Amulets.DOMINATION ) );
		}

		//WINTER SET v
		public bool isImmuneToSnare( )
		{
			// Asks the creature, not this class, for the Winter set count, and needs six or more
			// matching pieces.
			return creature.getSetItemCount( "Winter", false ) >= 6;
		}
		//WINTER SET ^

		public bool isImmuneToDisarm(  )
		{
			// Disarm is impossible with an empty main hand or a static main-hand item, or with
			// enough pieces of a set worn outside the hands: 6 Chain, 4 Blackthorn or 2 Royal.
			Item mh = getMainHandItem(  );

			return mh == null || mh.isStatic(  ) || getSetItemCount( "Chain", false ) >= 6 ||
				getSetItemCount( "Blackthorn", false ) >= 4 ||
				getSetItemCount( "Royal", false ) >= 2;
		}
	
		public bool isEthereal(  )
		{
			return isEquipped( Amulets.getName( Amulets.GHOST_FORM ) );
		}
	
		/// <summary>
		/// Invisibility comes only from a ring for which isRingOfEbbin() is true, in either ring
		/// slot, and never while Achievements.isPrecious() or Singletons.isHeroic() is true; both
		/// ring slots are cast to Ring when filled.
		/// </summary>
		public bool isInvisible(  )
		{
			if ( !Achievements.isPrecious(  ) && !Singletons.isHeroic(  ) )
			{
				if ( equipment[RING_1] != null &&
				    ((Ring)equipment [RING_1]).isRingOfEbbin())
				{
					return true;
				}
				else if ( equipment [ RING_2 ] != null &&
				         ((Ring) equipment [RING_2]).isRingOfEbbin())
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// A spell counts as known through equipment when the active main-hand weapon or the amulet
		/// reports it; the offhand and the inactive set are not consulted.
		/// </summary>
		public bool isSpellKnown( long spell )
		{
			Item item = getMainHandItem(  );
			
			if ( item is Weapon && ( ( Weapon ) item ).isSpellKnown( spell ) )
			{
				return true;
			}

			item = equipment[ AMULET ];

			if ( item is Amulet && ( ( Amulet ) item ).isSpellKnown( spell ) )
			{
				return true;
			}

			return false;
		}
	
		/// <summary>
		/// Each aura needs a RADIANCE amulet, blessed or not, whose subtype names that aura;
		/// hasAmuletEffect guarantees the amulet slot is filled before getSubType is called.
		/// </summary>
		public bool hasFireAura(  )
		{
			return hasAmuletEffect(Amulets.RADIANCE, false) &&
				equipment [ AMULET ].getSubType (  ) == Amulets.FIRE_AURA;
		}
	
		public bool hasFrostAura(  )
		{
			return hasAmuletEffect(Amulets.RADIANCE, false) &&
				equipment [ AMULET ].getSubType (  ) == Amulets.FROST_AURA;
		}
	
		public bool hasShockAura(  )
		{
			return hasAmuletEffect(Amulets.RADIANCE, false) &&
				equipment [ AMULET ].getSubType (  ) == Amulets.SHOCK_AURA;
		}
	
		public bool hasPoisonAura(  )
		{
			return hasAmuletEffect(Amulets.RADIANCE, false) &&
				equipment [ AMULET ].getSubType (  ) == Amulets.POISON_AURA;
		}

		public bool hasDiseaseAura(  )
		{
			return hasAmuletEffect(Amulets.RADIANCE, false) &&
				equipment [ AMULET ].getSubType (  ) == Amulets.DISEASE_AURA;
		}

		/// <summary>
		/// Bosses are never vulnerable; otherwise an ANXIETY ring makes the creature vulnerable to
		/// every damage type, and fire also follows from GREASE as a ring or a third-leg effect.
		/// </summary>
		public bool isVulnerableToPhysical(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}

		public bool isVulnerableToFire(  )
		{
			return !( creature is Boss ) &&
				( isEquipped( Rings.getName( Rings.GREASE ) ) ||
				  creature.hasThirdLegEffect( Rings.GREASE ) ||
				  isEquipped( Rings.getName( Rings.ANXIETY ) ) );
		}
	
		public bool isVulnerableToFrost(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}
	
		public bool isVulnerableToShock(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}
	
		public bool isVulnerableToPoison(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}
	
		public bool isVulnerableToDisease(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}
	
		public bool isVulnerableToMagical(  )
		{
			return !( creature is Boss ) &&
				isEquipped( Rings.getName( Rings.ANXIETY ) );
		}

		/// <summary>
		/// Cursed active items raise the critical-failure chance and luck offsets it, with a floor
		/// of 0: 3 curses and luck 1 give 2, while 1 curse and luck 4 give 0.
		/// </summary>
		public int getCriticalFailureModifier( )
		{
			int ret = countCurses(  ) - getLuckModifier(  );
			
			return ret >= 0 ? ret : 0;
		}
	
		/// <summary>
		/// Luck is capped at 5 with no lower bound, so negative luck passes through as a negative
		/// modifier.
		/// </summary>
		public int getCriticalSuccessModifier( )
		{
			int ret = getLuckModifier(  );
			
			return ret <= 5 ? ret : 5;
		}
	
		/// <summary>
		/// Uses the active offhand shield's own minimum block; without a shield, the
		/// SLOW_AND_STEADY talent with a large main-hand weapon gives 1. A "Fragment of Terranus"
		/// anywhere in the creature's item array adds 1 on top either way.
		/// </summary>
		public int getMinBlockModifier( )
		{
			int ret = 0;
		
			if ( secondary )
			{
				if ( equipment[ SEC_OH ] != null &&
					equipment[ SEC_OH ] is Shield )
				{
					ret = ( ( Shield ) equipment[ SEC_OH ] ).getMinBlockModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ SEC_MH ] != null &&
					equipment[ SEC_MH ] is Weapon &&
					( ( Weapon ) equipment[ SEC_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}
			else
			{
				if ( equipment[ PRI_OH ] != null &&
					equipment[ PRI_OH ] is Shield )
				{
					ret = ( ( Shield ) equipment[ PRI_OH ] ).getMinBlockModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ PRI_MH ] != null &&
					equipment[ PRI_MH ] is Weapon &&
					( ( Weapon ) equipment[ PRI_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}

			if ( creature.getItemArray(  ).contains( "Fragment of Terranus" ) )
			{
				ret++;
			}

			return ret;
		}

		/// <summary>
		/// Same choice as the minimum block, using the shield's maximum, and then the
		/// ring-of-evasion modifier is added before the Fragment bonus.
		/// </summary>
		public int getMaxBlockModifier( )
		{
			int ret = 0;
		
			if ( secondary )
			{
				if ( equipment[ SEC_OH ] != null &&
					equipment[ SEC_OH ] is Shield )
				{
					ret = ( ( Shield ) equipment[ SEC_OH ] ).getMaxBlockModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ SEC_MH ] != null &&
					equipment[ SEC_MH ] is Weapon &&
					( ( Weapon ) equipment[ SEC_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}
			else
			{
				if ( equipment[ PRI_OH ] != null &&
					equipment[ PRI_OH ] is Shield )
				{
					ret = ( ( Shield ) equipment[ PRI_OH ] ).getMaxBlockModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ PRI_MH ] != null &&
					equipment[ PRI_MH ] is Weapon &&
					( ( Weapon ) equipment[ PRI_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}

			ret += getRingOfEvasionModifier(  );

			if ( creature.getItemArray(  ).contains( "Fragment of Terranus" ) )
			{
				ret++;
			}

			return ret;
		}
	
		/// <summary>
		/// Starts at a cap of 5 and lowers it to the smaller of the helmet's and body armour's
		/// dodge limits, so the most restrictive piece wins. For example, a helmet at 4 and armour
		/// at 2 give 2, plus evasion. A blessed BATTLEMAGE amulet skips the armour limits entirely.
		/// </summary>
		public int getMaxDodgeModifier( )
		{
			int ret = 5;
			
			if ( !hasAmuletEffect( Amulets.BATTLEMAGE, true ) )
			{
				if ( equipment [ HELMET ] != null &&
					( ( Armour ) equipment [ HELMET ] ).getMaxDodgeModifier(  ) < ret )
				{
					ret = ( ( Armour ) equipment [ HELMET ] ).getMaxDodgeModifier(  );
				}

				if ( equipment [ ARMOUR ] != null &&
					( ( Armour ) equipment [ ARMOUR ] ).getMaxDodgeModifier(  ) < ret )
				{
					ret = ( ( Armour ) equipment [ ARMOUR ] ).getMaxDodgeModifier(  );
				}
			}

			ret += getRingOfEvasionModifier(  );	

			return ret;
		}
	
		/// <summary>
		/// Parry comes from the first match in this order: a small weapon in the active offhand,
		/// then a medium main-hand weapon with an empty offhand, then the SLOW_AND_STEADY talent
		/// with a large main-hand weapon (1). Deflection and evasion ring bonuses are then added.
		/// </summary>
		public int getMaxParryModifier( )
		{
			int ret = 0;
			
			if ( secondary )
			{
				if ( equipment [ SEC_OH ] != null &&
					equipment [ SEC_OH ] is Weapon &&
					( ( Weapon ) equipment [ SEC_OH ] ).isSmall(  ) )
				{
					ret = ( ( Weapon ) equipment [ SEC_OH ] ).getMaxParryModifier(  );
				}
				else if ( equipment [ SEC_MH ] != null &&
					equipment [ SEC_MH ] is Weapon &&
					( ( Weapon ) equipment [ SEC_MH ] ).isMedium(  ) &&
					equipment [ SEC_OH ] == null )
				{
					ret = ( ( Weapon ) equipment [ SEC_MH ] ).getMaxParryModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ SEC_MH ] != null &&
					equipment[ SEC_MH ] is Weapon &&
					( ( Weapon ) equipment[ SEC_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}
			else
			{
				if ( equipment [ PRI_OH ] != null &&
					equipment [ PRI_OH ] is Weapon &&
					( ( Weapon ) equipment [ PRI_OH ] ).isSmall(  ) )
				{
					ret = ( ( Weapon ) equipment [ PRI_OH ] ).getMaxParryModifier(  );
				}
				else if ( equipment [ PRI_MH ] != null &&
					equipment [ PRI_MH ] is Weapon &&
					( ( Weapon ) equipment [ PRI_MH ] ).isMedium(  ) &&
					equipment [ PRI_OH ] == null )
				{
					ret = ( ( Weapon ) equipment [ PRI_MH ] ).getMaxParryModifier(  );
				}
				else if ( creature.isTalentKnown( Talents.SLOW_AND_STEADY ) &&
					equipment[ PRI_MH ] != null &&
					equipment[ PRI_MH ] is Weapon &&
					( ( Weapon ) equipment[ PRI_MH ] ).isLarge(  ) )
				{
					ret = 1;
				}
			}
			
			ret += getRingOfDeflectionModifier(  );
			ret += getRingOfEvasionModifier(  );
			
			return ret;
		}
	
		/// <summary>
		/// Works like max dodge, but any BATTLEMAGE amulet lifts the armour limits here because
		/// blessed is passed as false; there is no ring bonus.
		/// </summary>
		public int getMaxCastModifier( )
		{
			int ret = 5;
			
			if ( !hasAmuletEffect( Amulets.BATTLEMAGE, false ) )
			{
				if ( equipment [ HELMET ] != null &&
					( ( Armour ) equipment [ HELMET ] ).getMaxCastModifier(  ) < ret )
				{
					ret = ( ( Armour ) equipment [ HELMET ] ).getMaxCastModifier(  );
				}
				
				if ( equipment [ ARMOUR ] != null &&
					( ( Armour ) equipment [ ARMOUR ] ).getMaxCastModifier(  ) < ret )
				{
					ret = ( ( Armour ) equipment [ ARMOUR ] ).getMaxCastModifier(  );
				}
			}
			
			return ret;
		}
	
		/// <summary>
		/// Central equip routine. It returns the item the caller should keep: the item itself when
		/// it is refused, the item displaced when it succeeds, or null when nothing was displaced.
		/// Callers therefore cannot tell a refusal from a displacement by null-ness alone and
		/// should compare the result with the item passed in.
		/// </summary>
		public Item setItem(int slot, Item item)
		{
			int i = PRI_MH;
			int j = PRI_OH;
			
			// i and j are the hand pair the two-handed rules inspect: the secondary pair when that
			// set is active or when a secondary slot is targeted, otherwise the primary pair.
			if (secondary || slot == SEC_MH || slot == SEC_OH)
			{
				i = SEC_MH;
				j = SEC_OH;
			}
			
			// A null item skips all type rules and falls through to swapItem below, which simply
			// empties a valid slot.
			if (item != null)
			{
				switch (slot)
				{
				case PRI_MH:
				case SEC_MH:
				{
					// Only weapons may go in a main-hand slot; any other item is handed straight
					// back.
					if (item is Weapon)
					{
						if (((Weapon)item).isTwoHanded())
						{
							// A two-handed weapon with both hands full is only allowed when it is
							// ranged and the offhand holds arrows, in which case it replaces the
							// main-hand weapon and the arrows stay; otherwise a message is logged,
							// a sound plays and the weapon is refused.
							if (equipment [i] != null &&
							    equipment [j] != null)
							{
								if (((Weapon)item).isRanged() &&
								    equipment [j] is Arrow)
								{
									return swapItem(i, item);
								}
								else
								{
                                    Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free hands to equip that."), false);
									SoundDefines.playSound(Sound.CantUse);
									return item;
								}
							}
							else if (equipment [j] != null)
							{
								// With only the offhand filled, a ranged two-hander keeps the
								// arrows there and takes the empty main hand, so null is returned
								// because nothing was displaced.
								if (((Weapon)item).isRanged() &&
								    equipment [j] is Arrow)
								{
									equipment [i] = item;
									
									if (item != null)
									{
										processEquipmentEvent(new EquipmentEvent(
											EquipmentEvent.ITEM_EQUIPPED,
											EquipmentSlot.MainHand, item, creature));
									}
									
									return null;
								}
								else if (equipment [j] is Shield &&
								         creature.getItemArray(  ).getVacantLocationIgnoringItem(
									equipment [j], item) == null)
								{
                                    // An offhand shield must fit back into the inventory before a
                                    // two-hander can push it out; a null vacant location refuses
                                    // the equip.
                                    Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free space to unequip your %s.",
                                        equipment[j].getLowerCaseName()), false);
									SoundDefines.playSound(Sound.CantUse);
									return item;
								}
								else
								{
									// Otherwise the offhand item is cleared and returned to the
									// caller, and events report it unequipped before the new
									// weapon is reported equipped.
									Item oldItem = equipment [j];
									equipment [j] = null;
									equipment [i] = item;
									
									if (oldItem != null)
									{
										processEquipmentEvent(new EquipmentEvent(
											EquipmentEvent.ITEM_UNEQUIPPED,
											EquipmentSlot.Offhand, oldItem, creature));
									}
									
									processEquipmentEvent(new EquipmentEvent(
										EquipmentEvent.ITEM_EQUIPPED,
										EquipmentSlot.MainHand, item, creature));
									
									return oldItem;
								}
							}
						}
					}
					else
					{
						return item;
					}
					// One-handed weapons, and two-handers going into a pair with an empty offhand,
					// replace whatever is in the targeted slot.
					return swapItem(slot, item);
				}
				case PRI_OH:
				case SEC_OH:
				{
					// Two-handed weapons can never go in an offhand slot.
					if (item is Weapon &&
					    ((Weapon)item).isTwoHanded())
					{
                        Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You can't wield that in the offhand."), false);
						SoundDefines.playSound(Sound.CantUse);
						return item;
					}
					
					bool mainHandTwoHanded = false;
					
					// The main-hand item of the chosen pair is cast to Weapon here, so this test
					// relies on main-hand slots holding only weapons, which setItem's main-hand
					// branch enforces.
					if (equipment [i] != null &&
					    ((Weapon)equipment [i]).isTwoHanded())
					{
						mainHandTwoHanded = true;
					}
					
					// Against a two-handed main hand, an offhand weapon is refused when the
					// offhand is already full or when the main-hand weapon has no room in the
					// inventory; otherwise the two-hander is removed and returned.
					if (item is Weapon)
					{
						if (mainHandTwoHanded)
						{
							if (equipment [j] != null)
							{
                                Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free hands to equip that."), false);
								SoundDefines.playSound(Sound.CantUse);
								return item;
							}
							else if (creature.getItemArray(  ).getVacantLocationIgnoringItem(
								equipment [i], item) == null)
							{
                                Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free space to unequip your %s.",
                                        equipment[i].getLowerCaseName()), false);
								SoundDefines.playSound(Sound.CantUse);
								return item;
							}
							else if (((Weapon)item).isTwoHanded())
							{
								return swapItem(i, item);
							}
							else
							{
								// The displaced two-hander is what the caller receives, and its
								// UNEQUIPPED event is labelled MainHand.
								Item oldItem = equipment [i];
								equipment [i] = null;
								equipment [j] = item;
								
								if (oldItem != null)
								{
									processEquipmentEvent(new EquipmentEvent(
										EquipmentEvent.ITEM_UNEQUIPPED,
										EquipmentSlot.MainHand, oldItem, creature));
								}
								
								processEquipmentEvent(new EquipmentEvent(
									EquipmentEvent.ITEM_EQUIPPED,
									EquipmentSlot.Offhand, item, creature));
								return oldItem;
							}
						}
						else
						{
							return swapItem(slot, item);
						}
					}
					else if (item is Shield)
					{
						// Shields follow the same rules as offhand weapons when the main hand
						// holds a two-hander.
						if (mainHandTwoHanded)
						{
							if (equipment [j] != null)
							{
                                Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free hands to equip that."), false);
								SoundDefines.playSound(Sound.CantUse);
								return item;
							}
							else if (creature.getItemArray(  ).getVacantLocationIgnoringItem(
								equipment [i], item) == null)
							{
                                Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free space to unequip your %s.",
                                        equipment[i].getLowerCaseName()), false);
								SoundDefines.playSound(Sound.CantUse);
								return item;
							}
							else
							{
								Item oldItem = equipment [i];
								equipment [i] = null;
								equipment [j] = item;
								
								if (oldItem != null)
								{
									processEquipmentEvent(new EquipmentEvent(
										EquipmentEvent.ITEM_UNEQUIPPED,
										EquipmentSlot.MainHand, oldItem, creature));
								}
								
								processEquipmentEvent(new EquipmentEvent(
									EquipmentEvent.ITEM_EQUIPPED,
									EquipmentSlot.Offhand, item, creature));
								return oldItem;
							}
						}
						else
						{
							return swapItem(slot, item);
						}
					}
					else if (item is Arrow)
					{
						if (mainHandTwoHanded)
						{
							// Arrows next to a two-hander need inventory room only when that
							// weapon is not ranged, because a ranged weapon stays equipped.
							if (!((Weapon)equipment [i]).isRanged() &&
							    creature.getItemArray(  ).getVacantLocationIgnoringItem(
								equipment [i], item) == null)
							{
                                Singletons.combatLog.println(Localization.getString(StrCat.InventoryWindow, "You don't have enough free space to unequip your %s.",
                                        equipment[i].getLowerCaseName()), false);
								SoundDefines.playSound(Sound.CantUse);
								return item;
							}
							else
							{
								// With a ranged two-hander the bow stays and the previous offhand
								// content, arrows or null, is what gets returned; with a melee
								// two-hander the weapon itself is cleared and returned.
								Item toReturn = equipment [i];
								
								if (toReturn is Weapon)
								{
									if (((Weapon)toReturn).isRanged())
									{
										toReturn = equipment [j];
									}
									else
									{
										equipment [i] = null;
									}
								}
								
								// An UNEQUIPPED event is sent for whatever is returned, always
								// with the MainHand label, followed by the EQUIPPED event for the
								// arrows.
								equipment [j] = item;
								
								if (toReturn != null)
								{
									processEquipmentEvent(new EquipmentEvent(
										EquipmentEvent.ITEM_UNEQUIPPED,
										EquipmentSlot.MainHand,
										toReturn, creature));
								}
								
								processEquipmentEvent(new EquipmentEvent(
									EquipmentEvent.ITEM_EQUIPPED,
									EquipmentSlot.Offhand, item, creature));
								return toReturn;
							}
						}
						else
						{
							return swapItem(slot, item);
						}
					}
					else
					{
						return item;
					}
				}
				// Armour-type slots accept an item only when its property flag for that slot is
				// set, so an Armour without the HELMET property cannot go on the head.
				case HELMET:
					if (item is Armour && ((Armour)item).getProperty(Armour.HELMET))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				case ARMOUR:
					if (item is Armour && ((Armour)item).getProperty(Armour.ARMOUR))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
	            //NEW EQUIPMENT SLOTS v
				case SPAULDERS:
					// The four add-on slots check the Addon flag that matches each slot in the
					// same way.
					if (item is Addon && ((Addon)item).getProperty(Addon.SPAULDERS))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				case VAMBRACES:
					if (item is Addon && ((Addon)item).getProperty(Addon.VAMBRACES))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				case GLOVES:
					if (item is Addon && ((Addon)item).getProperty(Addon.GLOVES))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				case BOOTS:
					if (item is Addon && ((Addon)item).getProperty(Addon.BOOTS))
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				//NEW EQUIPMENT SLOTS ^
				case AMULET:
					if (item is Amulet)
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				// Either ring slot accepts any Ring.
				case RING_1:
				case RING_2:
					if (item is Ring)
					{
						return swapItem(slot, item);
					}
					else
					{
						return item;
					}
				}
			}
			
			// Reached only with a null item: a valid slot is emptied and its old item returned,
			// and an invalid slot returns null, which is the item passed in.
			if (slot >= 0 && slot < SLOTS)
			{
				return swapItem(slot, item);
			}
			
			// A non-null item aimed at an unknown slot index matches no case and comes back
			// unchanged.
			return item;
		}

		/// <summary>
		/// Routes to whichever main-hand slot the active set uses; setOffhandItem below does the
		/// same for the offhand.
		/// </summary>
		public Item setMainHandItem(Item item)
		{
			if ( secondary )
			{
				return setItem( SEC_MH, item );
			}
			else
			{
				return setItem( PRI_MH, item );
			}
		}
	
		public Item setOffhandItem(Item item)
		{
			if ( secondary )
			{
				return setItem( SEC_OH, item );
			}
			else
			{
				return setItem( PRI_OH, item );
			}
		}

		/// <summary>
		/// The set-swap event fires even when the set was already primary, so listeners and the
		/// player checks run on every call; setSecondaryWeaponSet and toggleWeaponSet behave the
		/// same way.
		/// </summary>
		public void setPrimaryWeaponSet(  )
		{
			secondary = false;

			processEquipmentEvent( new EquipmentEvent( EquipmentEvent.ITEM_SET_SWAPPED,
				EquipmentSlot.Undefined, null, creature ) );
		}

		public void setSecondaryWeaponSet(  )
		{
			secondary = true;

			processEquipmentEvent( new EquipmentEvent( EquipmentEvent.ITEM_SET_SWAPPED,
				EquipmentSlot.Undefined, null, creature ) );
		}

		/// <summary>
		/// Marks every equipped item static, including the inactive weapon set; a static main-hand
		/// weapon is one reason isImmuneToDisarm returns true.
		/// </summary>
		public void setAllItemsStatic(  )
		{
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( equipment[ i ] != null )
				{
					equipment[ i ].setStatic( true );
				}
			}
		}
	
		public void toggleWeaponSet(  )
		{
			secondary = !secondary;

			processEquipmentEvent( new EquipmentEvent( EquipmentEvent.ITEM_SET_SWAPPED,
				EquipmentSlot.Undefined, null, creature ) );
		}
	
		/// <summary>
		/// Maps array indices to the slot enum used in events; both weapon sets collapse onto
		/// MainHand and Offhand, and any unknown index becomes Undefined.
		/// </summary>
		private EquipmentSlot getEquipmentSlot(int slot)
		{
			switch (slot)
			{
			case PRI_MH:
			case SEC_MH:
				return EquipmentSlot.MainHand;
			case PRI_OH:
			case SEC_OH:
				return EquipmentSlot.Offhand;
			case HELMET:
				return EquipmentSlot.Helmet;
			case ARMOUR:
				return EquipmentSlot.Armour;
			case AMULET:
				return EquipmentSlot.Amulet;
			case RING_1:
				return EquipmentSlot.Ring_1;
			case RING_2:
				return EquipmentSlot.Ring_2;
			case SPAULDERS:
				return EquipmentSlot.Spaulders;
			case VAMBRACES:
				return EquipmentSlot.Vambraces;
			case GLOVES:
				return EquipmentSlot.Gloves;
			case BOOTS:
				return EquipmentSlot.Boots;
			default:
				return EquipmentSlot.Undefined;
			}
		}
	
		/// <summary>
		/// Places the item without any type check and returns the previous occupant; UNEQUIPPED
		/// fires before EQUIPPED, and each only when its item is non-null.
		/// </summary>
		private Item swapItem(int slot, Item item)
		{
			Item oldItem = equipment [slot];
			equipment [slot] = item;
			
			if (oldItem != null)
			{
				processEquipmentEvent(new EquipmentEvent(EquipmentEvent.ITEM_UNEQUIPPED, 
				                                         getEquipmentSlot(slot), oldItem, creature));
			}
			
			if (item != null)
			{
				processEquipmentEvent(new EquipmentEvent(EquipmentEvent.ITEM_EQUIPPED, 
				                                         getEquipmentSlot(slot), item, creature));
			}
			
			return oldItem;
		}

		/// <summary>
		/// Swaps the active main hand and offhand only when each is empty or a Weapon, so shields
		/// and arrows block the swap and false is returned.
		/// </summary>
		public bool swapWeapons( )
		{
			int mainHandSlot = PRI_MH;
			int offhandSlot = PRI_OH;
		
			if ( secondary )
			{
				mainHandSlot = SEC_MH;
				offhandSlot = SEC_OH;
			}
		
			if ( equipment [ mainHandSlot ] == null ||
				equipment [ mainHandSlot ] is Weapon )
			{
				if ( equipment [ offhandSlot ] == null ||
					equipment [ offhandSlot ] is Weapon )
				{
					// The swap raises one WEAPONS_SWAPPED event with no item instead of separate
					// equip and unequip events, so the imbued-spell handling in
					// processEquipmentEvent does not run for it.
					Item temp = equipment [ mainHandSlot ];
					equipment [ mainHandSlot ] = equipment [ offhandSlot ];
					equipment [ offhandSlot ] = temp;

					processEquipmentEvent( new EquipmentEvent(
						EquipmentEvent.WEAPONS_SWAPPED,
						EquipmentSlot.Undefined, null, creature ) );
				
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
	
		/// <summary>
		/// Exchanges the two ring slots unless either ring's effect shares any bit with the fixed
		/// mask, in which case nothing moves and false is returned.
		/// </summary>
		public bool swapRings(  )
		{
			if ( equipment [ RING_1 ] is Ring &&
				( ( ( Ring ) equipment [ RING_1 ] ).getEffect(  ) & 6301696L ) > 0 )
			{
				return false;
			}
			
			if ( equipment [ RING_2 ] is Ring &&
				( ( ( Ring ) equipment [ RING_2 ] ).getEffect(  ) & 6301696L ) > 0 )
			{
				return false;
			}
		
			// Empty ring slots may be swapped as well; a null simply moves to the other slot.
			Item temp = equipment [ RING_1 ];
			equipment [ RING_1 ] = equipment [ RING_2 ];
			equipment [ RING_2 ] = temp;
			
			processEquipmentEvent( new EquipmentEvent(
				EquipmentEvent.RINGS_SWAPPED,
				EquipmentSlot.Undefined, null, creature ) );
				
			return true;
		}

		//OBSERVER
		public void addEquipmentListener( EquipmentListener listener )
		{
			// Null and already-registered listeners are ignored, so each listener is called at
			// most once per event.
			if ( listener != null && !listeners.Contains( listener ) )
			{
				listeners.Add( listener );
			}
		}
		
		/// <summary>
		/// Removing a listener that was never added does nothing.
		/// </summary>
		public void removeEquipmentListener( EquipmentListener listener )
		{
			if ( listener != null )
			{
				listeners.Remove( listener );
			}
		}
		
		/// <summary>
		/// Dispatches one event to every listener in registration order, then, for the player only,
		/// runs achievement checks and spell events driven by the item involved.
		/// </summary>
		public void processEquipmentEvent( EquipmentEvent e )
		{
			for ( int l = 0; l < listeners.Count; l++ )
			{
				listeners[ l ].handleEquipmentEvent( e );
			}

			if ( creature == Singletons.player )
			{
				// Equipping or switching sets can complete the silver-spoon heritage; the
				// against-the-odds game event is marked not completed whenever the amulet and both
				// rings are not all cursed after such a change.
				if ( e.getID(  ) == EquipmentEvent.ITEM_SET_SWAPPED ||
					e.getID(  ) == EquipmentEvent.ITEM_EQUIPPED )
				{
					checkSilverSpoonHeritage(  );

					if ( !checkAgainstTheOddsChallenge(  ) )
					{
						Singletons.player.setCompleted( Player.GameEvent.AGAINST_THE_ODDS, false );
					}
				}

				// An equipped item with an imbued spell id above 0 that the creature does not
				// report as known raises SPELL_LEARNED on the creature.
				if ( e.getID(  ) == EquipmentEvent.ITEM_EQUIPPED )
				{
					Item i = e.getItem(  );

					if ( i != null )
					{
						long spell = i.getImbuedSpell(  );

						if ( spell > 0 && !creature.isSpellKnown( spell ) )
						{
							creature.processCreatureEvent(
								new CreatureEvent( CreatureEvent.SPELL_LEARNED,
								creature, spell ) );
						}
					}
				}

				// On unequip, the same imbued-spell test decides whether SPELL_FORGOTTEN is
				// raised.
				if ( e.getID(  ) == EquipmentEvent.ITEM_UNEQUIPPED )
				{
					Item i = e.getItem(  );

					if ( i != null )
					{
						long spell = i.getImbuedSpell(  );
						
						if ( spell > 0 && !creature.isSpellKnown( spell ) )
						{
							creature.processCreatureEvent(
								new CreatureEvent( CreatureEvent.SPELL_FORGOTTEN,
								creature, spell ) );
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts all cursed active items, identified or not.
		/// </summary>
		public int countCurses(  )
		{
			return countCurses( false );
		}
	
		/// <summary>
		/// With identified true, only cursed items that are also identified count; the inactive
		/// weapon pair never counts.
		/// </summary>
		public int countCurses( bool identified )
		{
			int ret = 0;
			
			for ( int i = 0; i < SLOTS; i++ )
			{
				if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
					( !secondary && i != SEC_MH && i != SEC_OH ) )
				{
					if ( equipment [ i ] != null && equipment [ i ].isCursed(  ) )
					{
						if ( !identified || equipment [ i ].isIdentified(  ) )
						{
							ret++;
						}
					}
				}
			}
			
			return ret;
		}
	
		/// <summary>
		/// Counts equipped pieces whose enchant value shares any bit with the given mask. With
		/// armour true it checks the active offhand (only if it is a Shield), every slot from
		/// HELMET up, and the player's shirt and hood when their slots are empty; with armour false
		/// it checks only the active hand pair.
		/// </summary>
		public int countEnchants( long enchant, bool armour )
		{
			int ret = 0;
			
			if ( armour )
			{
				Item i = getOffhandItem(  );
				if ( i != null && i is Shield &&
					( ( ( Enchantable ) i ).getEnchant(  ) & enchant ) > 0 )
				{
					ret++;
				}

				for ( int j = HELMET; j < SLOTS; j++ )
				{
					if ( equipment[ j ] != null &&
						equipment[ j ] is Enchantable &&
						( ( ( Enchantable ) equipment[ j ] ).getEnchant(  ) & enchant ) > 0 )
					{
						ret++;
					}
				}

				if ( equipment[ ARMOUR ] == null && creature == Singletons.player &&
					( ( Singletons.player.getShirt(  ).getEnchant(  ) & enchant ) > 0 ) )
				{
					ret++;
				}

				if ( equipment[ HELMET ] == null && creature == Singletons.player &&
					( ( Singletons.player.getHood(  ).getEnchant(  ) & enchant ) > 0 ) )
				{
					ret++;
				}
			}
			else
			{
				// Slots 0 to 3 are the two weapon pairs, filtered down to the active one.
				for ( int i = 0; i < 4; i++ )
				{
					if ( ( secondary && i != PRI_MH && i != PRI_OH ) ||
						( !secondary && i != SEC_MH && i != SEC_OH ) )
					{
						if ( equipment[ i ] != null &&
							equipment[ i ] is Enchantable &&
							( ( ( Enchantable ) equipment[ i ] ).getEnchant(  ) & enchant ) > 0 )
						{
							ret++;
						}
					}
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Matches the amulet's effect exactly rather than as a bit mask; with blessed true the
		/// amulet must also be blessed, while false accepts either.
		/// </summary>
		public bool hasAmuletEffect( long effect, bool blessed )
		{
			Amulet a = (Amulet)equipment[ AMULET ];
			
			if ( a != null && a.getEffect(  ) == effect )
			{
				if ( !blessed || ( blessed && ( a ).isBlessed(  ) ) )
				{
					return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Not cumulative: the best source wins. A third-leg effect or any blessed ring gives 2,
		/// and one or two unblessed rings give 1. For example, a blessed ring in RING_1 and an
		/// unblessed one in RING_2 still give 2, because ret is only raised from 0.
		/// </summary>
		public int getRingOfDeflectionModifier(  )
		{
			if ( creature.hasThirdLegEffect( Rings.DEFLECTION ) )
			{
				return 2;
			}
			
			int ret = 0;
			
			Item i = equipment [ RING_1 ];
			
			if ( i != null &&
				( ( (Ring)i ).getEffect( ) & Rings.DEFLECTION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret = 2;
				}
				
				if ( ret == 0 )
				{
					ret = 1;
				}
			}
			
			i = equipment [ RING_2 ];
			
			if ( i != null &&
				( ( (Ring)i ).getEffect( ) & Rings.DEFLECTION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret = 2;
				}
				
				if ( ret == 0 )
				{
					ret = 1;
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Same best-source rule as deflection, for EVASION; it is added into max block, dodge and
		/// parry.
		/// </summary>
		public int getRingOfEvasionModifier(  )
		{
			if ( creature.hasThirdLegEffect( Rings.EVASION ) )
			{
				return 2;
			}

			int ret = 0;
			
			Item i = equipment [ RING_1 ];
			
			if ( i != null &&
				( ( (Ring)i ).getEffect( ) & Rings.EVASION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret = 2;
				}
				
				if ( ret == 0 )
				{
					ret = 1;
				}
			}
			
			i = equipment [ RING_2 ];
			
			if ( i != null &&
				( ( (Ring)i ).getEffect( ) & Rings.EVASION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret = 2;
				}
				
				if ( ret == 0 )
				{
					ret = 1;
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Cumulative bonus starting from 0: 0.3 for the third-leg effect, and per ring 0.3 if
		/// blessed or 0.2 if not. For example, a third-leg effect plus two unblessed rings gives
		/// 0.7.
		/// </summary>
		public double getRingOfBloodlustMultiplier(  )
		{
			double ret = 0.0;

			if ( creature.hasThirdLegEffect( Rings.BLOODLUST ) )
			{
				ret += 0.3;
			}

			Item i = equipment[ RING_1 ];

			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.BLOODLUST ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret += 0.3;
				}
				else
				{
					ret += 0.2;
				}
			}

			i = equipment[ RING_2 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.BLOODLUST ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret += 0.3;
				}
				else
				{
					ret += 0.2;
				}
			}

			return ret;
		}

		/// <summary>
		/// Multiplier starting at 1.0 that each source lowers: 0.2 for the third-leg effect or a
		/// blessed ring, 0.1 for an unblessed ring. The lowest reachable value is 1.0 - 0.6 = 0.4.
		/// </summary>
		public double getRingOfConversionMultiplier(  )
		{
			double ret = 1.0;

			if ( creature.hasThirdLegEffect( Rings.CONVERSION ) )
			{
				ret -= 0.2;
			}

			Item i = equipment[ RING_1 ];

			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.CONVERSION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret -= 0.2;
				}
				else
				{
					ret -= 0.1;
				}
			}

			i = equipment[ RING_2 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.CONVERSION ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret -= 0.2;
				}
				else
				{
					ret -= 0.1;
				}
			}

			return ret;
		}

		/// <summary>
		/// Multiplier starting at 1.0 that each source raises: 0.3 for the third-leg effect or a
		/// blessed ring, 0.2 for an unblessed ring, giving at most 1.9.
		/// </summary>
		public double getRingOfCrackingMultiplier(  )
		{
			double ret = 1.0;

			if ( creature.hasThirdLegEffect( Rings.CRACKING ) )
			{
				ret += 0.3;
			}

			Item i = equipment[ RING_1 ];

			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.CRACKING ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret += 0.3;
				}
				else
				{
					ret += 0.2;
				}
			}

			i = equipment[ RING_2 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.CRACKING ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					ret += 0.3;
				}
				else
				{
					ret += 0.2;
				}
			}

			return ret;
		}
		
		/// <summary>
		/// Scales a value down by the best NOOBERY source: a quarter for a third-leg effect or any
		/// blessed ring, a half for unblessed rings only, unchanged otherwise. Integer division
		/// truncates, so 10 becomes 2 or 5. Two unblessed rings still only halve.
		/// </summary>
		public int getRingOfNooberyValue( int value )
		{
			bool removed = false;
			
			if ( creature.hasThirdLegEffect( Rings.NOOBERY ) )
			{
				return value / 4;
			}
			
			Item i = equipment [ RING_1 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.NOOBERY ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					return value / 4;
				}
				
				removed = true;
			}
			
			i = equipment [ RING_2 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.NOOBERY ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					return value / 4;
				}
				
				removed = true;
			}
			
			if ( !removed )
			{
				return value;
			}
			else
			{
				return value / 2;
			}
		}
		
		/// <summary>
		/// Fixed levels rather than a sum: 5 for a third-leg effect or any blessed SHIELDING ring,
		/// 3 for unblessed rings only, and 0 with no source.
		/// </summary>
		public int getRingOfShieldingModifier(  )
		{
			bool removed = false;
			
			if ( creature.hasThirdLegEffect( Rings.SHIELDING ) )
			{
				return 5;
			}
			
			Item i = equipment [ RING_1 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.SHIELDING ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					return 5;
				}
				
				removed = true;
			}
			
			i = equipment [ RING_2 ];
			
			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.SHIELDING ) > 0 )
			{
				if ( i.isBlessed(  ) )
				{
					return 5;
				}
				
				removed = true;
			}
			
			if ( !removed )
			{
				return 0;
			}
			else
			{
				return 3;
			}
		}
		
		/// <summary>
		/// Adds one health-scaled bonus per UNDERDOG source, treating the third-leg effect as
		/// blessed; all three sources stack. It is added to every damage resistance.
		/// </summary>
		public int getRingOfUnderdogModifier(  )
		{
			int ret = 0;

			if ( creature.hasThirdLegEffect( Rings.UNDERDOG ) )
			{
				ret += getRingOfUnderdogModifier( true );
			}

			Item i = equipment[ RING_1 ];

			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.UNDERDOG ) > 0 )
			{
				ret += getRingOfUnderdogModifier( i.isBlessed( ) );
			}

			i = equipment[ RING_2 ];

			if ( i != null &&
				( ( ( Ring ) i ).getEffect(  ) & Rings.UNDERDOG ) > 0 )
			{
				ret += getRingOfUnderdogModifier( i.isBlessed( ) );
			}

			return ret;
		}

		/// <summary>
		/// Bands are compared against truncated fractions of maximum health. For example, with
		/// maxHealth 50 and health 35: 35 &lt; 40 (0.8) but 35 &gt;= 30 (0.6), so a blessed source
		/// gives 4 and an unblessed one 2. Below 20% of maximum, the unblessed value rises to 5
		/// while the blessed value stays at 8.
		/// </summary>
		public int getRingOfUnderdogModifier( bool blessed )
		{
			int ret = 0;

			int health = creature.getHealth(  );
			int maxHealth = creature.getMaxHealth(  );

			// The (int) cast truncates each threshold, so with maxHealth 7 the top band starts at
			// 5, not 5.6.
			if ( health >= ( int ) ( maxHealth * 0.8 ) )
			{
				ret = blessed ? 2 : 1;
			}
			else if ( health >= ( int ) ( maxHealth * 0.6 ) )
			{
				ret = blessed ? 4 : 2;
			}
			else if ( health >= ( int ) ( maxHealth * 0.4 ) )
			{
				ret = blessed ? 6 : 3;
			}
			else if ( health >= ( int ) ( maxHealth * 0.2 ) )
			{
				ret = blessed ? 8 : 4;
			}
			else
			{
				ret = blessed ? 8 : 5;
			}

			return ret;
		}

		/// <summary>
		/// Completes the silver-spoon heritage only once, and only when every active slot is
		/// Enchantable with a non-zero enchant: the active hand pair, helmet, armour, all four
		/// add-on slots, the amulet and both rings. The first slot that fails returns early.
		/// </summary>
		public void checkSilverSpoonHeritage(  )
		{
			if ( !Achievements.isCompleted( Heritage.THE_SILVER_SPOON, false ) )
			{
				// Only the active weapon pair is inspected, so an unenchanted weapon in the other
				// set does not block completion.
				if ( secondary )
				{
					if ( equipment[ SEC_MH ] == null ||
						!( equipment[ SEC_MH ] is Enchantable ) ||
						( ( Enchantable ) equipment[ SEC_MH ] ).getEnchant(  ) == 0 )
					{
						return;
					}

					if ( equipment[ SEC_OH ] == null ||
						!( equipment[ SEC_OH ] is Enchantable ) ||
						( ( Enchantable ) equipment[ SEC_OH ] ).getEnchant(  ) == 0 )
					{
						return;
					}
				}
				else
				{
					if ( equipment[ PRI_MH ] == null ||
						!( equipment[ PRI_MH ] is Enchantable ) ||
						( ( Enchantable ) equipment[ PRI_MH ] ).getEnchant(  ) == 0 )
					{
						return;
					}

					if ( equipment[ PRI_OH ] == null ||
						!( equipment[ PRI_OH ] is Enchantable ) ||
						( ( Enchantable ) equipment[ PRI_OH ] ).getEnchant(  ) == 0 )
					{
						return;
					}
				}

				if ( equipment[ HELMET ] == null ||
					!( equipment[ HELMET ] is Enchantable ) ||
					( ( Enchantable ) equipment[ HELMET ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ ARMOUR ] == null ||
					!( equipment[ ARMOUR ] is Enchantable ) ||
					( ( Enchantable ) equipment[ ARMOUR ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				//NEW EQUIPMENT SLOTS v
				if ( equipment[ SPAULDERS ] == null ||
					!( equipment[ SPAULDERS ] is Enchantable ) ||
					( ( Enchantable ) equipment[ SPAULDERS ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ VAMBRACES ] == null ||
					!( equipment[ VAMBRACES ] is Enchantable ) ||
					( ( Enchantable ) equipment[ VAMBRACES ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ GLOVES ] == null ||
					!( equipment[ GLOVES ] is Enchantable ) ||
					( ( Enchantable ) equipment[ GLOVES ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ BOOTS ] == null ||
					!( equipment[ BOOTS ] is Enchantable ) ||
					( ( Enchantable ) equipment[ BOOTS ] ).getEnchant(  ) == 0 )
				{
					return;
				}
				//NEW EQUIPMENT SLOTS ^

				if ( equipment[ AMULET ] == null ||
					!( equipment[ AMULET ] is Enchantable ) ||
					( ( Enchantable ) equipment[ AMULET ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ RING_1 ] == null ||
					!( equipment[ RING_1 ] is Enchantable ) ||
					( ( Enchantable ) equipment[ RING_1 ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				if ( equipment[ RING_2 ] == null ||
					!( equipment[ RING_2 ] is Enchantable ) ||
					( ( Enchantable ) equipment[ RING_2 ] ).getEnchant(  ) == 0 )
				{
					return;
				}

				// Reached only after every slot check above has passed.
				Achievements.setCompleted( Heritage.THE_SILVER_SPOON, true, true );
			}
		}

		/// <summary>
		/// True only when the amulet and both ring slots are filled and all three are cursed;
		/// processEquipmentEvent marks the game event not completed whenever this is false after an
		/// equip or set swap.
		/// </summary>
		public bool checkAgainstTheOddsChallenge(  )
		{
			if ( equipment[ AMULET ] != null && equipment[ AMULET ].isCursed(  ) &&
				equipment[ RING_1 ] != null && equipment[ RING_1 ].isCursed(  ) &&
				equipment[ RING_2 ] != null && equipment[ RING_2 ].isCursed(  ) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Slot names written as the XML "slot" attribute, indexed by the slot constants;
		/// reordering or renaming entries changes which slot saved items load into.
		/// </summary>
		private static String[] NAMES = new String[]
		{
			"pri_mh", "pri_oh", "sec_mh", "sec_oh",
			"helmet", "armour", "amulet", "ring_1",
			"ring_2", "spaulders", "vambraces", "gloves",
			"boots"
		};
	}
}
