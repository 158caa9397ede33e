/*
 * Defines the daemon creature family. The Daemon class rolls ordinary daemons or sets up named
 * quest bosses, and treats fellow daemons as allies and most other creatures as foes. Each turn it
 * runs the bosses' special phases before handing the turn to the base creature. The two bosses are
 * matched by isInstanceOf on lower-case names, and each phase is guarded by a POWER_UP property
 * flag so it fires only once per creature. createDaemonList builds the XML class definitions for
 * every daemon kind, filling level rows from the three static ability tables; four classes,
 * including both bosses and the Bearling, are added only when Singletons.THE_HOARD is set.
 */
using System;
using System.Collections.Generic;

using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Knowledge;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic.Creatures
{
	public class Daemon : Creature
	{
		//******************************************************************************
		private static IntArray[] MELEE_ABILITIES = new IntArray[]
		{
			new IntArray(new int[]{ 8, 6, 8, 6, 1, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 9, 6, 8, 6, 1, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 9, 6, 9, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 9, 7, 9, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 10, 7, 9, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 10, 7, 10, 6, 3, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 11, 7, 10, 6, 3, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 11, 7, 11, 6, 3, 3, 3, 3, 3, 3 })
		};

		//******************************************************************************
		private static IntArray[] WINGED_ABILITIES = new IntArray[]
		{
			new IntArray(new int[]{ 8, 6, 8, 6, 1, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 8, 7, 8, 6, 1, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 9, 7, 8, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 9, 7, 9, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 9, 8, 9, 6, 2, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 10, 8, 9, 6, 3, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 10, 8, 10, 6, 3, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 10, 9, 10, 6, 3, 3, 3, 3, 3, 3 })
		};

		//******************************************************************************
		private static IntArray[] CASTER_ABILITIES = new IntArray[]
		{
			new IntArray(new int[]{ 7, 7, 7, 7, 0, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 8, 7, 7, 7, 0, 1, 1, 1, 1, 1 }),
			new IntArray(new int[]{ 8, 7, 8, 7, 1, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 8, 8, 8, 7, 1, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 8, 8, 9, 7, 1, 2, 2, 2, 2, 2 }),
			new IntArray(new int[]{ 9, 8, 9, 7, 2, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 9, 8, 10, 7, 2, 3, 3, 3, 3, 3 }),
			new IntArray(new int[]{ 10, 8, 10, 7, 2, 3, 3, 3, 3, 3 })
		};

		//******************************************************************************
		public Daemon() : base( CreatureType.Daemon )
		{
			setName( "Daemon" );
			setRandomLevel();
			setShirtColor( (ShirtColor)RNG.random( 8 ) );
			setHairStyle( (HairStyle)RNG.random( 8 ) );
			setHairColor( (HairColor)RNG.random( 8 ) );
			initEverything();
		}

		//******************************************************************************
		public Daemon( String name ) : base( CreatureType.Daemon )
		{
			setName( "Daemon" );
			setRandomLevel();
			setShirtColor( (ShirtColor)RNG.random( 8 ) );
			setHairStyle( (HairStyle)RNG.random( 8 ) );
			setHairColor( (HairColor)RNG.random( 8 ) );
			// Unlike the parameterless constructor, the given name is passed to initEverything,
			// and the quest setup below runs only when that name is non-null.
			initEverything( name );
			if( name != null )
			{
				// special quest stuff
				if( name.CompareTo( "Balthar" ) == 0 ||
					name.CompareTo( "Ch'Ri" ) == 0 )
				{
					// The name must equal one of the two boss names exactly. Both bosses get a
					// blessed, static Amulet of Protection placed straight into the amulet
					// equipment slot.
					Amulet amulet = (Amulet)Item.createItem( "Amulet of Protection", true );
					amulet.setEnchant( 20973568L );
					amulet.setBlessed( true );
					amulet.setStatic( true );
					// The amulet goes into the equipment itself rather than the item array, so it
					// is worn from the start.
					getEquipment().setItem( Equipment.AMULET, amulet );
					// magic trade
					if( name.CompareTo( "Ch'Ri" ) == 0 )
					{
						// coins
						for( int j = 0; j < 20; ++j )
						{
							// Ch'Ri alone also carries trade stock: twenty coin stacks, each
							// holding 8D6 coins (8 to 48), followed by the rings below.
							Item coin = Item.createItem( "Gold Coin" );
							((Coin)coin).setItemCount( Dice.roll( "8D6" ) );
							getItemArray().addItem( coin );
						}
						// rings
						int rings = 6 + Dice.roll( "D6" );
						// rings is 6 + D6, so 7 to 12 rings. Each is made by createMerchantRing,
						// with a true argument on a D6 roll of 4 or more (a 3 in 6 chance), then
						// marked unidentified and not tradable before going into the item array.
						for( int j = 0; j < rings; ++j )
						{
							Item ring = Item.createMerchantRing( Dice.roll( "D6" ) >= 4 );
							ring.setIdentified( false );
							ring.setTradable( false );
							getItemArray().addItem( ring );
						}
					}
				}
				// After the named setup, health and energy are filled to their maxima. This runs
				// for any non-null name, not only for the two bosses.
				setHealth( getMaxHealth(), null );
				setEnergy( getMaxEnergy() );
			}
		}

		//******************************************************************************
		public Daemon( Daemon daemon ) : base( (Creature) daemon )
		{
		}

		//******************************************************************************
		public Daemon( XMLNode node ) : base(CreatureType.Daemon)
		{
			// Restores a saved daemon from XML instead of rolling a new name, level and look.
			fromXMLNode( node );
		}

		//******************************************************************************
		public override Creature duplicate()
		{
			// Copies through the Daemon copy constructor, which only forwards to the Creature copy
			// constructor.
			return new Daemon( this );
		}

		//******************************************************************************
		public override bool isFriendlyTowards( Creature creature )
		{
			// Base friendship is checked first. A null creature is friendly only if the base says
			// so.
			if( base.isFriendlyTowards( creature ) == true )
			{
				// friends
				return true;
			}
			else if( creature != null )
			{
				// Any Daemon object, or any creature whose isDaemon reports true, counts as a
				// friend, so daemons of every class treat each other as allies.
				if( creature is Daemon || creature.isDaemon() == true )
				{
					return true;
				}
			}
			return false;
		}

		//******************************************************************************
		public override bool isHostileTowards( Creature creature )
		{
			// The checks run in a fixed order and the first match decides. Base hostility returns
			// true before any exception below can apply, so a dog or a friend of the player that
			// the base already counts as hostile stays hostile.
			if( base.isHostileTowards( creature ) == true )
			{
				return true;
			}
			else if( creature != null )
			{
				// Instances of "dog" or "loot hoarder" are never made hostile by the daemon rules
				// that follow.
				if( creature.isInstanceOf( "dog" ) || creature.isInstanceOf( "loot hoarder" ) )
				{
					// quest dog or loot hoarder
					return false;
				}
				// Peace applies in two cases: to the player while this daemon is not flagged
				// hostile, or to any creature when both it and this daemon are friends of
				// Singletons.player.
				if ((creature is Player && isHostile() == false) || (isFriend( Singletons.player ) && creature.isFriend( Singletons.player )))
				{
					// peacefull or when you are their friend
					return false;
				}
				// Every remaining non-daemon is hostile; fellow daemons fall through to false.
				if( creature is Daemon == false && creature.isDaemon() == false )
				{
					// not daemons
					return true;
				}
			}
			return false;
		}

		//******************************************************************************
		public override int getHealthMultiplier()
		{
			// Ch'Ri gets a factor of 1000, Balthar 5 and every other daemon 1. Instances are
			// matched by lower-case names here, unlike the exact names compared in the
			// constructor.
			if( isInstanceOf( "ch'ri" ) == true )
			{
				return 1000;
			}
			else if( isInstanceOf( "balthar" ) == true )
			{
				return 5;
			}
			return 1;
		}

		//******************************************************************************
		public override void finishTurn()
		{
			// power up 1: break storage and summon bearlings
			if( isInstanceOf( "balthar" ) == true )
			{
				// Fires once, when health drops below two thirds of the maximum in integer math; a
				// maximum of 90 gives 60, so health 59 triggers it. POWER_UP_1 is then set so the
				// phase never repeats for this creature.
				if( getHealth() < (2 * getMaxHealth() / 3) && getProperty( POWER_UP_1 ) == false )
				{
					Singletons.combatLog.println( "$6"+Localization.getString(StrCat.ActionLogs, "%s casts an unknown spell.", new Object[]{getLocalizedName()}), false );
					// break storage for trouble
					for( int i = Singletons.area.getTileCount()-1; i >= 0; --i )
					{
						// Walks every area tile from the last index down. Each unbroken Storage
						// that is not a chest is broken, and its items are dropped at the
						// storage's own coordinates through checkWaterAndAddItem.
						Tile tile = Singletons.area.getTile( i );
						if (tile is Storage && (tile.getSubType() != Storage.CHEST) && tile.isBroken() == false)
						{
							// break the storage
							tile.setBroken( true );
							// show items
							int x = tile.getX();
							int y = tile.getY();
							List<Item> items = ((Browsable)tile).getItems();
							for( int j = 0; j < items.Count; ++j )
							{
								Actions.checkWaterAndAddItem( items[ j ], x, y );
								// For each dropped item, a D6 roll of 4 or more (3 in 6) summons a
								// Bearling on that square. It is marked summoned, made an enemy of
								// the player and given STUNNED with a duration of 1; the null
								// check skips the spawn when no Bearling is returned.
								if( Dice.roll("D6") >= 4 )
								{
									Creature bearling = Creature.createNamedCreature( "Bearling" );
									if( bearling != null )
									{
										bearling.setSummoned( true );
										bearling.addEnemy( Singletons.player );
										Singletons.area.addCreature( bearling, x, y );
										ParticleEffects.showSpellEffect( RIGHT_CLOAK, x, y );
										bearling.getEffects().addStatusEffect( Effects.STUNNED, 1, 0, null );
									}
								}
							}
						}
					}
					// The sound plays and the flag is set even when no storage was found, so the
					// phase is spent either way.
					SoundDefines.playSound( Sound.BreakSolid );
					setProperty( POWER_UP_1, true );
				}
			}
			// power up 2:spawn fungus
			else if( isInstanceOf( "ch'ri" ) == true )
			{
				// Ch'Ri takes at most one branch of this chain per turn. While its dialogue has an
				// entry, a ring in RING_1 is stolen, otherwise one in RING_2. The ring moves to
				// Ch'Ri's items only if removeItem succeeds.
				if( getDialogue().getEntry() != null && Singletons.player.getEquippedItem( Equipment.RING_1 ) != null )
				{
					Item ring = Singletons.player.getEquippedItem( Equipment.RING_1 );
					if (ring != null && Singletons.player.removeItem(ring) == true)
					{
						Singletons.combatLog.println( "$6"+Localization.getString(StrCat.ActionLogs, "%s steals one of your rings.", new Object[]{getLocalizedName()}), false );
						getItemArray().addItem( ring );
					}
				}
				else if( getDialogue().getEntry() != null && Singletons.player.getEquippedItem( Equipment.RING_2 ) != null )
				{
					Item ring = Singletons.player.getEquippedItem( Equipment.RING_2 );
					if (ring != null && Singletons.player.removeItem(ring) == true)
					{
						Singletons.combatLog.println( "$6"+ Localization.getString( StrCat.ActionLogs, "%s steals one of your rings.", new Object[]{ getLocalizedName() } ), false );
						getItemArray().addItem( ring );
					}
				}
				else
				{
					// This branch is reached when the dialogue has no entry or the player wears no
					// ring in either slot. It counts only Shroom tiles that getTile returns for
					// their own coordinates, so a shroom hidden under another tile is not counted.
					int mush = 0;
					for( int i = 0, size = Singletons.area.getTileCount(); i < size; ++i )
					{
						Tile tile = Singletons.area.getTile( i );
						if( tile is Shroom && Singletons.area.getTile( tile.getX(), tile.getY() ) == tile )
						{
							mush++;
						}
					}
					// With fewer than 6 counted shrooms, Ch'Ri replants instead of advancing a
					// phase. Six random locations are tried through getRandomLocation(15, 15, 5),
					// and a Shroom is added only where no tile exists yet, so fewer than six may
					// appear.
					if( mush < 6 )
					{
						Singletons.combatLog.println( "$6"+Localization.getString(StrCat.ActionLogs, "%s casts an unknown spell.", new Object[]{getLocalizedName()}), false );
						for( int i = 0; i < 6; ++i )
						{
							Location location = Singletons.area.getRandomLocation( 15, 15, 5 );
							if( location != null && Singletons.area.getTile( location.x, location.y ) == null )
							{
								Shroom shroom = new Shroom();
								Singletons.area.addTile( shroom, location.x, location.y, true );
								ParticleEffects.showScrollEffect( FREE_TURN, location.x, location.y );
							}
						}
						// One repaint after all placements shows the new tiles together.
						Singletons.areaAnim.repaint();
					}
					else if( getHealth() < (getMaxHealth()) && getProperty( POWER_UP_1 ) == false )
					{
						// Health phases run only while at least 6 shrooms stand. The else-if chain
						// fires at most one phase per turn, checked from the highest threshold
						// down, and each phase fires once through its own POWER_UP flag. With a
						// maximum of 1000 the thresholds are 1000, 800, 600, 400 and 200, so any
						// damage starts phase one, and a single hit down to 150 unlocks the rest
						// one turn at a time.
						spawnShroomlings();
						setProperty( POWER_UP_1, true );
						// Every phase adds the same STRENGTH_BONUS effect with 6000 and 5,
						// credited to this creature's ID, so the bonuses stack across phases only
						// as far as the effects code allows.
						getEffects().addBonusEffect( Effects.STRENGTH_BONUS, 6000, 5, getID() );
					}
					else if( getHealth() < (4*getMaxHealth() / 5) && getProperty( POWER_UP_2 ) == false )
					{
						spawnShroomlings();
						setProperty( POWER_UP_2, true );
						getEffects().addBonusEffect( Effects.STRENGTH_BONUS, 6000, 5, getID() );
					}
					else if( getHealth() < (3*getMaxHealth() / 5) && getProperty( POWER_UP_3 ) == false )
					{
						spawnShroomlings();
						setProperty( POWER_UP_3, true );
						getEffects().addBonusEffect( Effects.STRENGTH_BONUS, 6000, 5, getID() );
					}
					else if( getHealth() < (2*getMaxHealth() / 5) && getProperty( POWER_UP_4 ) == false )
					{
						spawnShroomlings();
						setProperty( POWER_UP_4, true );
						getEffects().addBonusEffect( Effects.STRENGTH_BONUS, 6000, 5, getID() );
					}
					else if( getHealth() < (getMaxHealth() / 5) && getProperty( POWER_UP_5 ) == false )
					{
						// The last phase, below one fifth of the maximum, also teaches
						// HEROIC_CHARGE and logs the adrenaline message.
						spawnShroomlings();
						setProperty( POWER_UP_5, true );
						setTalentKnown( Talents.HEROIC_CHARGE, true );
						getEffects().addBonusEffect( Effects.STRENGTH_BONUS, 6000, 5, getID() );
						Singletons.combatLog.println( "$6"+Localization.getString(StrCat.ActionLogs, "%s gains adrenaline rush.", new Object[]{getLocalizedName()}), false );
					}
				}
			}
			// The base turn runs last for every daemon, after any boss phase has acted.
			base.finishTurn();
		}

		//******************************************************************************
		private void spawnShroomlings()
		{
			// Logs the spell, then puts one Shroomling on each Shroom that is the tile returned
			// for its square and has no creature standing there. Each Shroomling is a friend of
			// this caster, an enemy of the player, and starts with STUNNED for 1.
			Singletons.combatLog.println( "$6"+Localization.getString(StrCat.ActionLogs, "%s casts an unknown spell.", new Object[]{getLocalizedName()}), false );
			for( int i = 0, size = Singletons.area.getTileCount(); i < size; ++i )
			{
				Tile tile = Singletons.area.getTile( i );
				if( tile is Shroom )
				{
					int x = tile.getX();
					int y = tile.getY();
					if( Singletons.area.getTile( x, y ) == tile && Singletons.area.getCreature( x, y ) == null )
					{
						Creature daemon = Creature.createNamedCreature( "Shroomling" );
						if( daemon != null )
						{
							daemon.addFriend( this );
							daemon.addEnemy( Singletons.player );
							Singletons.area.addCreature( daemon, x, y );
							ParticleEffects.showSpellEffect( RIGHT_CLOAK, x, y );
							daemon.getEffects().addStatusEffect( Effects.STUNNED, 1, 0, null );
						}
					}
				}
			}
		}

		//******************************************************************************
		public static XMLTree createDaemonList()
		{
			// Builds a fresh tree on each call, with one class child per daemon kind. node is
			// always reset to the last appended child, so each block of attributes belongs to the
			// class added just before it.
			XMLTree creatureList = new XMLTree( "<list name=\"Daemon list\"/>" );
			XMLNode node = null;
			// Basic daemon
			creatureList.getRoot().addChild( new XMLNode( "class" ) );
			node = creatureList.getRoot().getLastChild();
			node.addAttribute( "name", "Daemon" );
			node.addAttribute( "type", "Melee,Medium,Humanoid,Daemon,Hostile" );
			node.addAttribute( "rolls", "1,2,3" );
			node.addAttribute( "killexp", "12" );
			node.addAttribute( "lightrd", "2" );
			// The level attributes take table rows 0 to 7 in order, written as comma-separated
			// text by ArrayUtils.arrayToString.
			node.addAttribute( "level1", ArrayUtils.arrayToString( MELEE_ABILITIES[ 0 ].values, ',' ) );
			node.addAttribute( "level2", ArrayUtils.arrayToString( MELEE_ABILITIES[ 1 ].values, ',' ) );
			node.addAttribute( "level5", ArrayUtils.arrayToString( MELEE_ABILITIES[ 2 ].values, ',' ) );
			node.addAttribute( "level8", ArrayUtils.arrayToString( MELEE_ABILITIES[ 3 ].values, ',' ) );
			node.addAttribute( "level11", ArrayUtils.arrayToString( MELEE_ABILITIES[ 4 ].values, ',' ) );
			node.addAttribute( "level14", ArrayUtils.arrayToString( MELEE_ABILITIES[ 5 ].values, ',' ) );
			node.addAttribute( "level17", ArrayUtils.arrayToString( MELEE_ABILITIES[ 6 ].values, ',' ) );
			node.addAttribute( "level20", ArrayUtils.arrayToString( MELEE_ABILITIES[ 7 ].values, ',' ) );
			node.addAttribute( "talent1", Talents.getName( MISS_TURN ) );
			node.addAttribute( "talent2", Talents.getName( Talents.HEROIC_CHARGE ) );
			node.addAttribute( "talent3", Talents.getName( CHATTY ) );
			// weaoponry
			node.addAttribute( "pri_mh1", "Axe" );
			node.addAttribute( "pri_mh2", "Axe" );
			node.addAttribute( "pri_mh3", "Axe" );
			node.addAttribute( "pri_mh4", "Sword" );
			node.addAttribute( "pri_mh5", "Sword" );
			node.addAttribute( "pri_mh6", "Hammer" );
			node.addAttribute( "pri_oh4", "Axe" );
			node.addAttribute( "pri_oh5", "Axe" );
			node.addAttribute( "pri_oh6", "Sword" );
			// dropped loot
			node.addAttribute( "amulet", "2D6,11" );
			node.addAttribute( "ring_1", "2D6,11" );
			node.addAttribute( "ring_2", "2D6,11" );
			node.addAttribute( "scroll", "2D6,12" );
			node.addAttribute( "potion", "2D6,12" );
			node.addAttribute( "coins", "2D6" );
			node.addAttribute( "jaldalin", "2D6,12" );

			// Winged daemon
			creatureList.getRoot().addChild( new XMLNode( "class" ) );
			node = creatureList.getRoot().getLastChild();
			// Impaler uses WINGED_ABILITIES, adds Winged to its type and takes rolls 4,5 instead
			// of 1,2,3.
			node.addAttribute( "name", "Impaler" );
			node.addAttribute( "type", "Melee,Medium,Humanoid,Daemon,Winged,Hostile" );
			node.addAttribute( "rolls", "4,5" );
			node.addAttribute( "killexp", "12" );
			node.addAttribute( "lightrd", "2" );
			node.addAttribute( "level1", ArrayUtils.arrayToString( WINGED_ABILITIES[ 0 ].values, ',' ) );
			node.addAttribute( "level2", ArrayUtils.arrayToString( WINGED_ABILITIES[ 1 ].values, ',' ) );
			node.addAttribute( "level5", ArrayUtils.arrayToString( WINGED_ABILITIES[ 2 ].values, ',' ) );
			node.addAttribute( "level8", ArrayUtils.arrayToString( WINGED_ABILITIES[ 3 ].values, ',' ) );
			node.addAttribute( "level11", ArrayUtils.arrayToString( WINGED_ABILITIES[ 4 ].values, ',' ) );
			node.addAttribute( "level14", ArrayUtils.arrayToString( WINGED_ABILITIES[ 5 ].values, ',' ) );
			node.addAttribute( "level17", ArrayUtils.arrayToString( WINGED_ABILITIES[ 6 ].values, ',' ) );
			node.addAttribute( "level20", ArrayUtils.arrayToString( WINGED_ABILITIES[ 7 ].values, ',' ) );
			node.addAttribute( "talent1", Talents.getName( MISS_TURN ) );
			node.addAttribute( "talent2", Talents.getName( Talents.HEROIC_CHARGE ) );
			node.addAttribute( "talent3", Talents.getName( Talents.CRUSHING_BLOW ) );
			// weaoponry
			node.addAttribute( "pri_mh*", "Spear" );
			// dropped loot
			node.addAttribute( "amulet", "2D6,11" );
			node.addAttribute( "ring_1", "2D6,11" );
			node.addAttribute( "ring_2", "2D6,11" );
			node.addAttribute( "coins", "2D6" );
			node.addAttribute( "jaldalin", "2D6,12" );

			// Sorcerer daemon
			creatureList.getRoot().addChild( new XMLNode( "class" ) );
			node = creatureList.getRoot().getLastChild();
			// Devourer is the only Caster class in this list. It has spell entries as well as
			// talents and uses CASTER_ABILITIES.
			node.addAttribute( "name", "Devourer" );
			node.addAttribute( "type", "Caster,Medium,Humanoid,Daemon,Winged,RightOrLeftCloak,Hostile" );
			node.addAttribute( "rolls", "6" );
			node.addAttribute( "killexp", "12" );
			node.addAttribute( "lightrd", "2" );
			node.addAttribute( "level1", ArrayUtils.arrayToString( CASTER_ABILITIES[ 0 ].values, ',' ) );
			node.addAttribute( "level2", ArrayUtils.arrayToString( CASTER_ABILITIES[ 1 ].values, ',' ) );
			node.addAttribute( "level5", ArrayUtils.arrayToString( CASTER_ABILITIES[ 2 ].values, ',' ) );
			node.addAttribute( "level8", ArrayUtils.arrayToString( CASTER_ABILITIES[ 3 ].values, ',' ) );
			node.addAttribute( "level11", ArrayUtils.arrayToString( CASTER_ABILITIES[ 4 ].values, ',' ) );
			node.addAttribute( "level14", ArrayUtils.arrayToString( CASTER_ABILITIES[ 5 ].values, ',' ) );
			node.addAttribute( "level17", ArrayUtils.arrayToString( CASTER_ABILITIES[ 6 ].values, ',' ) );
			node.addAttribute( "level20", ArrayUtils.arrayToString( CASTER_ABILITIES[ 7 ].values, ',' ) );
			node.addAttribute( "talent0", Talents.getName( UNDEAD ) );
			node.addAttribute( "talent1", Talents.getName( RANGED ) );
			node.addAttribute( "talent2", Talents.getName( MISS_TURN ) );
			// spells
			node.addAttribute( "spell0", Spells.getName( CLOAKED ) );
			node.addAttribute( "spell1", Spells.getName( FACE_COVER ) );
			node.addAttribute( "spell2", Spells.getName( LEFT_CLOAK ) );
			// weaoponry
			node.addAttribute( "pri_mh*", "Staff" );
			// dropped loot
			node.addAttribute( "amulet", "2D6,11" );
			node.addAttribute( "ring_1", "2D6,11" );
			node.addAttribute( "ring_2", "2D6,11" );
			node.addAttribute( "scroll", "2D6,11" );
			node.addAttribute( "potion", "2D6,11" );
			node.addAttribute( "wand", "2D6,12" );
			node.addAttribute( "tome", "2D6,12" );
			node.addAttribute( "souls", "D3" );
			node.addAttribute( "coins", "2D6" );
			node.addAttribute( "jaldalin", "2D6,12" );

			// Whelp Daemon
			creatureList.getRoot().addChild( new XMLNode( "class" ) );
			node = creatureList.getRoot().getLastChild();
			// Whelp gives its level rows as literal strings instead of table rows, and adds
			// movesnd and texture numbers.
			node.addAttribute( "name", "Whelp" );
			node.addAttribute( "type", "Melee,Small,Daemon,Winged,Hostile" );
			node.addAttribute( "rolls", "4,5,6" );
			node.addAttribute( "killexp", "5" );
			node.addAttribute( "movesnd", "" + 81 );
			node.addAttribute( "texture", "16" );
			node.addAttribute( "level1", "6,6,6,6,1,3,0,0,0,0" );
			node.addAttribute( "level2", "6,6,7,6,1,3,0,0,0,0" );
			node.addAttribute( "level5", "6,7,7,6,2,5,0,0,0,0" );
			node.addAttribute( "level8", "6,7,8,6,2,5,0,0,0,0" );
			node.addAttribute( "level11", "7,7,8,6,2,5,0,0,0,0" );
			node.addAttribute( "level14", "7,8,8,6,3,8,0,0,0,0" );
			node.addAttribute( "level17", "7,8,9,6,3,8,0,0,0,0" );
			node.addAttribute( "level20", "7,9,9,6,3,8,0,0,0,0" );
			// weaoponry
			node.addAttribute( "pri_mh*", Weapon.FIRE_BREATH.getName() );
			// Bearling, Big mouth, Ch'Ri and Balthar are added only when Singletons.THE_HOARD is
			// set.
			if( Singletons.THE_HOARD )
			{
				// Bearling Daemon
				creatureList.getRoot().addChild( new XMLNode( "class" ) );
				node = creatureList.getRoot().getLastChild();
				node.addAttribute( "name", "Bearling" );
				node.addAttribute( "type", "Melee,Small,Daemon,Hostile" );
				node.addAttribute( "killexp", "5" );
				node.addAttribute( "movesnd", "" + 84 );
				node.addAttribute( "texture", "34" );
				node.addAttribute( "level1", "7,5,6,6,0,0,0,0,1,3" );
				node.addAttribute( "level2", "7,5,7,6,0,0,0,0,1,3" );
				node.addAttribute( "level5", "7,6,7,6,1,0,0,0,2,5" );
				node.addAttribute( "level8", "8,6,7,6,1,0,0,0,2,5" );
				node.addAttribute( "level11", "8,6,8,6,1,0,0,0,2,5" );
				node.addAttribute( "level14", "9,6,8,6,2,0,0,0,3,8" );
				node.addAttribute( "level17", "9,6,9,6,2,0,0,0,3,8" );
				node.addAttribute( "level20", "9,7,9,6,2,0,0,0,3,8" );
				// static talents
				node.addAttribute( "talent0", Talents.getName( MISS_TURN ) );
				// weaoponry
				node.addAttribute( "pri_mh*", Weapon.FEROCIOUS_BITE.getName() );

				// Big mouth Daemon
				creatureList.getRoot().addChild( new XMLNode( "class" ) );
				node = creatureList.getRoot().getLastChild();
				node.addAttribute( "name", "Big mouth" );
				node.addAttribute( "type", "Melee,Small,Daemon,Hostile" );
				node.addAttribute( "rolls", "1,2,3" );
				node.addAttribute( "killexp", "5" );
				node.addAttribute( "movesnd", "" + 86 );
				node.addAttribute( "texture", "38" );
				node.addAttribute( "level1", "7,5,6,6,0,0,0,0,1,3" );
				node.addAttribute( "level2", "7,5,7,6,0,0,0,0,1,3" );
				node.addAttribute( "level5", "7,6,7,6,1,0,0,0,2,5" );
				node.addAttribute( "level8", "8,6,7,6,1,0,0,0,2,5" );
				node.addAttribute( "level11", "8,6,8,6,1,0,0,0,2,5" );
				node.addAttribute( "level14", "9,6,8,6,2,0,0,0,3,8" );
				node.addAttribute( "level17", "9,6,9,6,2,0,0,0,3,8" );
				node.addAttribute( "level20", "9,7,9,6,2,0,0,0,3,8" );
				// static talents
				node.addAttribute( "talent0", Talents.getName( BEAST ) );
				// weaoponry
				node.addAttribute( "pri_mh*", Weapon.FEROCIOUS_BITE.getName() );
				// Big mouth alone gets a rawmeat entry; a D2-1 roll gives 0 or 1.
				node.addAttribute( "rawmeat", "D2-1" );

				// Chatty Daemon
				creatureList.getRoot().addChild( new XMLNode( "class" ) );
				node = creatureList.getRoot().getLastChild();
				// The name and alias equal the string the constructor compares, and lower-cased
				// they match what finishTurn tests. The dialogue setting names the file whose
				// entry gates Ch'Ri's ring theft.
				node.addAttribute( "name", "Ch'Ri" );
				node.addAttribute( "alias", "Ch'Ri" );
				node.addAttribute( "dialogue", "sideQuestStealer" );
				node.addAttribute( "type", "Melee,Small,Daemon,Chatty,Sentry,Fast,Hostile,QuestBoss" );
				node.addAttribute( "killexp", "100" );
				node.addAttribute( "movesnd", "" + 88 );
				node.addAttribute( "texture", "44" );
				node.addAttribute( "lightrd", "2" );
				node.addAttribute( "level1", "8,8,10,8,3,3,3,3,3,3" );
				node.addAttribute( "level2", "9,8,10,8,3,3,3,3,3,3" );
				node.addAttribute( "level5", "10,8,10,8,5,5,5,5,5,5" );
				node.addAttribute( "level8", "10,8,11,8,5,5,5,5,5,5" );
				node.addAttribute( "level11", "11,8,11,8,5,5,5,5,5,5" );
				node.addAttribute( "level14", "11,8,12,8,8,8,8,8,8,8" );
				node.addAttribute( "level17", "12,8,12,8,8,8,8,8,8,8" );
				node.addAttribute( "level20", "12,9,12,8,8,8,8,8,8,8" );
				// static talents
				node.addAttribute( "talent0", Talents.getName( FREE_TURN ) );
				node.addAttribute( "talent1", Talents.getName( MISS_TURN ) );
				node.addAttribute( "talent2", Talents.getName( Talents.CRUSHING_BLOW ) );
				node.addAttribute( "talent3", Talents.getName( DAEMON ) );
				// Ch'Ri and Balthar get the same three effects with the same numbers, each written
				// as name, 6000 and 5 joined by commas.
				node.addAttribute( "effect0", Effects.getName( Effects.DIVINE_GRACE ) + "," + 6000 + ",5" );
				node.addAttribute( "effect1", Effects.getName( Effects.DIVINE_MIGHT ) + "," + 6000 + ",5"  );
				node.addAttribute( "effect2", Effects.getName( Effects.MAGE_ARMOUR ) + "," + 6000 + ",5"  );
				// weaponry
				node.addAttribute( "pri_mh*", Weapon.FROST_BREATH.getName() );
				node.addAttribute( "charms", "D2" );

				// Balthar Daemon
				creatureList.getRoot().addChild( new XMLNode( "class" ) );
				node = creatureList.getRoot().getLastChild();
				// Balthar reuses the CASTER_ABILITIES rows and, unlike Ch'Ri, has coins and other
				// loot besides charms.
				node.addAttribute( "name", "Balthar" );
				node.addAttribute( "alias", "Balthar" );
				node.addAttribute( "dialogue", "sideQuestBalthar" );
				node.addAttribute( "type", "Melee,Small,Daemon,Chatty,Sentry,Hostile,QuestBoss" );
				node.addAttribute( "killexp", "100" );
				node.addAttribute( "movesnd", "" + 89 );
				node.addAttribute( "texture", "46" );
				node.addAttribute( "lightrd", "2" );
				node.addAttribute( "level1", ArrayUtils.arrayToString( CASTER_ABILITIES[ 0 ].values, ',' ) );
				node.addAttribute( "level2", ArrayUtils.arrayToString( CASTER_ABILITIES[ 1 ].values, ',' ) );
				node.addAttribute( "level5", ArrayUtils.arrayToString( CASTER_ABILITIES[ 2 ].values, ',' ) );
				node.addAttribute( "level8", ArrayUtils.arrayToString( CASTER_ABILITIES[ 3 ].values, ',' ) );
				node.addAttribute( "level11", ArrayUtils.arrayToString( CASTER_ABILITIES[ 4 ].values, ',' ) );
				node.addAttribute( "level14", ArrayUtils.arrayToString( CASTER_ABILITIES[ 5 ].values, ',' ) );
				node.addAttribute( "level17", ArrayUtils.arrayToString( CASTER_ABILITIES[ 6 ].values, ',' ) );
				node.addAttribute( "level20", ArrayUtils.arrayToString( CASTER_ABILITIES[ 7 ].values, ',' ) );
				// static talents
				node.addAttribute( "talent0", Talents.getName( FREE_TURN ) );
				node.addAttribute( "talent3", Talents.getName( MISS_TURN ) );
				node.addAttribute( "effect0", Effects.getName( Effects.DIVINE_GRACE ) + "," + 6000 + ",5" );
				node.addAttribute( "effect1", Effects.getName( Effects.DIVINE_MIGHT ) + "," + 6000 + ",5"  );
				node.addAttribute( "effect2", Effects.getName( Effects.MAGE_ARMOUR ) + "," + 6000 + ",5"  );
				// weaoponry
				node.addAttribute( "pri_mh*", Weapon.VAMPIRIC_BITE.getName() );
				// dropped loot
				node.addAttribute("coins", "9D6");
				node.addAttribute("jaldalin", "2D3");
				// npc loot
				node.addAttribute( "charms", "D2" );
			}
			return creatureList;
		}
	}
}
