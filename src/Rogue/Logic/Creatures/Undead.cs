/*
 * Defines an undead creature: its constructors choose or restore a class and a look, its overrides
 * decide friendship, hostility, the name shown once dead and sentry status, and a static builder
 * produces the XML class list of undead variants. Three of the five constructors set the name, a
 * random level and the appearance, then call initEverything, passing a class name that matches a
 * name attribute written by createUndeadList. The string constructor then powers up "Ghost of"
 * names and the "Immortal" class, so its gear edits must run after initEverything has equipped the
 * creature. The relationship and sentry checks read the global player's completed game events, so
 * their answers change as the game advances.
 */
using System;

using UnityEngine;

using Jaldalin;
using Jaldalin.XML;
using Jaldalin.Utils;

using Rogue.Logic.Knowledge;
using Rogue.Logic.Items;

namespace Rogue.Logic.Creatures
{
	/// <summary>
	/// Declares no instance fields of its own, only the static ability tables, so all per-creature
	/// state lives in Creature; that is why the copy constructor only needs to defer to the base.
	/// </summary>
	public class Undead : Creature
	{
		/// <summary>
		/// Builds an undead with no class name. Name, level and the three appearance values are all
		/// set before initEverything runs last with no arguments. Each appearance value is cast
		/// from RNG.random ( 8 ).
		/// </summary>
		public Undead() : base ( CreatureType.Undead )
		{
			setName ( "Undead" );
			setRandomLevel ();
			setShirtColor ( ( ShirtColor )RNG.random ( 8 ) );
			setHairStyle ( ( HairStyle )RNG.random ( 8 ) );
			setHairColor ( ( HairColor )RNG.random ( 8 ) );
			initEverything ();
		}

		/// <summary>
		/// Builds an undead of the named class. setName always receives "Undead" here; the argument
		/// goes only to initEverything and to the checks below. A null name is still passed to
		/// initEverything, and only the extra effects and gear below are skipped.
		/// </summary>
		public Undead ( string name ) : base ( CreatureType.Undead )
		{
			setName ( "Undead" );
			setRandomLevel ();
			setShirtColor ( ( ShirtColor )RNG.random ( 8 ) );
			setHairStyle ( ( HairStyle )RNG.random ( 8 ) );
			setHairColor ( ( HairColor )RNG.random ( 8 ) );
			
			// This runs before the name checks below, so the weapon and ring changes act on the
			// gear this call produced.
			initEverything ( name );
			
			if ( name != null )
			{
				// Any name with this prefix, such as each named ghost entry in createUndeadList,
				// gets MAGE_ARMOUR with the same 6000 and 4 arguments that the Immortal entry
				// lists in its effect2 attribute. The generic "Ghost" class does not match,
				// because the prefix includes " of".
				if ( name.StartsWith ( "Ghost of" ) )
				{
					getEffects ().addMagicEffect ( Effects.MAGE_ARMOUR, 6000, 4, null );
                }
				else if ( name.CompareTo ( "Immortal" ) == 0 )
				{
					// Only a name that compares equal to "Immortal" (CompareTo returns 0) reaches
					// here. Its list entry gives a Fine Sword to each hand, so normally both hand
					// slots are filled.
					Item mainHand = getMainHandItem ();
					Item offHand = getOffhandItem ();
					
					// Every Immortal poison starts at DEADLY_POISON, and a D6 roll adds one more.
					// For example, a roll of 3 gives DEADLY_POISON + PARALYTIC_POISON. A result
					// outside 1 to 6 falls to the default and leaves only the deadly poison. The
					// one value is later applied to both hands, so both weapons carry the same
					// mix.
					long poison = Poisons.DEADLY_POISON;
					switch ( Dice.roll ( "D6" ) )
					{
					case 1: { poison += Poisons.BLINDING_POISON; break; }
					case 2: { poison += Poisons.CONFUSING_POISON; break; }
					case 3: { poison += Poisons.PARALYTIC_POISON; break; }
					case 4: { poison += Poisons.SILENCING_POISON; break; }
					case 5: { poison += Poisons.SLEEPING_POISON; break; }
					case 6: { poison += Poisons.SLOWING_POISON; break; }
					default: break;
					}
					
					if ( mainHand != null )
					{
						// The damaged flag is cleared first. Then each hand rolls its own D6, and
						// a 4, 5 or 6 enchants that weapon, so the two hands can end up different.
						// The held item is cast to Enchantable and to Weapon, so it must be both,
						// or the cast throws.
						mainHand.setDamaged ( false );
						if ( Dice.roll ( "D6" ) >= 4 ) Enchants.applyRandomEnchant ( ( Enchantable )mainHand, false );
						( ( Weapon )mainHand ).setPoison ( poison, 1 );
					}
					// The off hand is treated the same way: it gets its own enchant roll but
					// shares the poison value chosen above.
					if ( offHand != null )
					{
						offHand.setDamaged ( false );
						if ( Dice.roll ( "D6" ) >= 4 ) Enchants.applyRandomEnchant ( ( Enchantable )offHand, false );
						( ( Weapon )offHand ).setPoison ( poison, 1 );
					}
					
					// The ring is built from its item name and put in the RING_1 slot of the
					// creature's equipment after both weapons have been reworked.
					Ring immortal = ( Ring )Item.createItem ( "Ring of Brutality", true );
					getEquipment ().setItem ( Equipment.RING_1, immortal );
					
					// This is called last, after both weapons and the ring are in place, so it
					// covers the finished loadout.
					setAllItemsStatic ();
				}
			}
		}

		/// <summary>
		/// Turns a human into an undead that keeps its shirt colour, hair style and hair colour,
		/// while the name and level are set as in the other constructors. The chosen class name
		/// must match a name attribute in createUndeadList.
		/// </summary>
		public Undead ( Human human ) : base ( CreatureType.Undead )
		{
			setName ( "Undead" );
			setRandomLevel ();
			setShirtColor ( human.getShirtColor () );
			setHairStyle ( human.getHairStyle () );
			setHairColor ( human.getHairColor () );
			
			// The checks run in order and the first match wins, so a unique character becomes
			// "Ghost" even if it is also a ranged caster. A caster that is not ranged fails both
			// ranged checks and becomes "Undead warrior": for example, isCaster true and isRanged
			// false lands in the else branch.
			if ( human.isUniqueCharacter () )
			{
				initEverything ( "Ghost" );
			}
			else if ( human.isCaster () && human.isRanged () )
			{
				initEverything ( "Undead mage" );
			}
			else if ( human.isRanged () )
			{
				initEverything ( "Undead archer" );
			}
			else
			{
				initEverything ( "Undead warrior" );
			}
			
			// Unlike the string constructor, nothing is added to the gear here, so this follows
			// straight after initEverything.
			setAllItemsStatic ();
		}

		/// <summary>
		/// Copies through the base constructor only, since Undead adds no instance fields.
		/// </summary>
		public Undead ( Undead undead ) : base ( undead ) { }

		/// <summary>
		/// Restores a saved undead. Unlike the other constructors, it sets no name, level or look
		/// and calls no initEverything; everything comes from fromXMLNode reading the node.
		/// </summary>
		public Undead ( XMLNode node ) : base ( CreatureType.Undead )
		{
			fromXMLNode ( node );
		}

		/// <summary>
		/// Builds the copy with the copy constructor, so a duplicate keeps the Undead runtime type
		/// and these overrides.
		/// </summary>
		public override Creature duplicate ()
		{
			return new Undead ( this );
		}

		/// <summary>
		/// The base answer wins first. After that, a non-null creature counts as friendly when it
		/// is a King, an Undead, reports isUndead, or is an instance of bat or wolf;
		/// isHostileTowards excludes this same kin list at its end. A null creature that the base
		/// rejects gives false.
		/// </summary>
		public override bool isFriendlyTowards ( Creature creature )
		{
			if ( base.isFriendlyTowards ( creature ) )
			{
				return true;
			}
			
			if ( creature != null )
			{
				if ( creature is King || creature is Undead || creature.isUndead () ) return true;
				
				if ( creature.isInstanceOf ( "bat" ) || creature.isInstanceOf ( "wolf" ) ) return true;
				
				// This is a bit of a cheat to ensure that these NPC do not attack us.
				if ( creature.isInstanceOf ( "knight" ) || creature.isInstanceOf ( "archmage" ) )
				{
					// The knight and archmage exception applies only once the global player has
					// completed FINAL_PHASE_3. Before that, these two fall through to false.
					if ( Singletons.player.isCompleted ( Player.GameEvent.FINAL_PHASE_3 ) ) return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// The base answer wins first, so nothing below can undo a true from Creature, not even the
		/// dog exemption. After that, each check can return early in order, and a null creature
		/// gives false.
		/// </summary>
		public override bool isHostileTowards ( Creature creature )
		{
			if ( base.isHostileTowards ( creature ) )
			{
				return true;
			}
			
			if ( creature != null )
			{
				// Do not attack dogs.
				if ( creature.isInstanceOf ( "dog" ) || creature.isInstanceOf ( "loot hoarder" ) ) return false;
				
				// This is a bit of a cheat to ensure that these NPC do not attack us.
				if ( creature.isInstanceOf ( "knight" ) || creature.isInstanceOf ( "archmage" ) )
				{
					// This mirrors isFriendlyTowards: once FINAL_PHASE_3 is completed, knights and
					// archmages are friendly there and not hostile here.
					if ( Singletons.player.isCompleted ( Player.GameEvent.FINAL_PHASE_3 ) ) return false;
				}
				
				// && binds tighter than ||, so this is two cases: the target is the player and
				// this undead is not hostile, or both this undead and the target are friends of
				// the player. Either case returns false; for example, a player-friendly undead
				// does not treat another player-friendly creature as hostile.
				if ( creature is Player && !isHostile () || isFriend ( Singletons.player ) && creature.isFriend ( Singletons.player ) )
				{
					return false;
				}

				// Anything left is hostile unless it is in the kin list from isFriendlyTowards.
				// For example, a wolf reaching here gets false. The player, when this undead is
				// hostile and the two are not both player friends, gets true unless it reports
				// isUndead.
				if ( !( creature is King ) && !( creature is Undead ) && !creature.isUndead () && !creature.isInstanceOf ( "bat" ) && !creature.isInstanceOf ( "wolf" ) )
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// While alive, the base name is used. Once dead, the name becomes the article plus a
		/// localized noun for the remains.
		/// </summary>
		public override string getTheName ( bool uppercase )
		{
			if ( isDead () )
			{
				// The article comes from the Grammar strings, and a space is added only when it is
				// non-empty. A localization with an empty article therefore gives just the noun
				// with no leading space; "The" gives "The pile of bones".
				string text = ( uppercase ) ? Localization.getString ( StrCat.Grammar, "The" ) : Localization.getString ( StrCat.Grammar, "the" );
				if ( text.Length > 0 ) text += " ";
				
				// The lower-case "ghost" is passed to isInstanceOf. Creatures that match get the
				// skull noun and all others get the bones noun.
				if ( isInstanceOf ( "ghost" ) )
				{
					return text + Localization.getString ( StrCat.CreatureNames, "ghastly skull" );
				}
				else
				{
					return text + Localization.getString ( StrCat.CreatureNames, "pile of bones" );
				}
			}
			else
			{
				return base.getTheName ( uppercase );
			}
		}

		/// <summary>
		/// Works like getTheName but with the indefinite article, so a dead non-ghost reads "a pile
		/// of bones" when the lower-case article localizes to "a".
		/// </summary>
		public override string getPrefixedName ( bool uppercase )
		{
			if ( isDead () )
			{
				string text = ( uppercase ) ? Localization.getString ( StrCat.Grammar, "A" ) : Localization.getString ( StrCat.Grammar, "a" );
				if ( text.Length > 0 ) text += " ";
				
				if ( isInstanceOf ( "ghost" ) )
				{
					return text + Localization.getString ( StrCat.CreatureNames, "ghastly skull" );
				}
				else
				{
					return text + Localization.getString ( StrCat.CreatureNames, "pile of bones" );
				}
			}
			else
			{
				return base.getPrefixedName ( uppercase );
			}
		}

		/// <summary>
		/// True only when this undead is hostile and the global player has completed FINAL_PHASE_2.
		/// A non-hostile undead is never a sentry, and no undead is one before that event.
		/// </summary>
		public override bool isSentry ()
		{
			if ( isHostile () && Singletons.player.isCompleted ( Player.GameEvent.FINAL_PHASE_2 ) )
			{
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Holds the ability rows for melee classes, one IntArray of ten values per level step.
		/// createUndeadList writes row 0 to level1, row 1 to level2, and rows 2 to 7 to level5
		/// through level20 in steps of three. The last six values match across all three tables row
		/// by row and change only at rows 2 and 5; this table raises the first and third values
		/// toward 10.
		/// </summary>
		private static IntArray[] MELEE_ABILITIES = new IntArray[]
		{
			new IntArray ( new int[] { 7, 7, 7, 7, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 7, 7, 8, 7, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 8, 7, 8, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 8, 7, 9, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 9, 7, 9, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 9, 8, 9, 7, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 9, 8, 10, 7, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 10, 8, 10, 7, 1, 3, 3, 8, 8, 8 } )
		};
		/// <summary>
		/// Holds the ranged rows, with the same layout and the same last six values as the melee
		/// table. Growth goes mainly to the second and third values, ending at 8, 10, 10, 7 in row
		/// 7.
		/// </summary>
		private static IntArray[] RANGED_ABILITIES = new IntArray[]
		{
			new IntArray ( new int[] { 7, 7, 7, 7, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 7, 7, 8, 7, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 7, 8, 8, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 7, 8, 9, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 7, 9, 9, 7, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 8, 9, 9, 7, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 8, 9, 10, 7, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 8, 10, 10, 7, 1, 3, 3, 8, 8, 8 } )
		};
		/// <summary>
		/// Holds the caster rows, with the same layout again; growth goes to the third and fourth
		/// values, ending at 7, 8, 10, 10. The mage, every ghost entry and the dwarf use these
		/// rows.
		/// </summary>
		private static IntArray[] CASTER_ABILITIES = new IntArray[]
		{
			new IntArray ( new int[] { 7, 7, 7, 7, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 7, 7, 7, 8, 0, 1, 1, 3, 3, 3 } ),
			new IntArray ( new int[] { 7, 7, 8, 8, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 7, 7, 8, 9, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 7, 7, 9, 9, 0, 2, 2, 5, 5, 5 } ),
			new IntArray ( new int[] { 7, 8, 9, 9, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 7, 8, 10, 9, 1, 3, 3, 8, 8, 8 } ),
			new IntArray ( new int[] { 7, 8, 10, 10, 1, 3, 3, 8, 8, 8 } )
		};

		/// <summary>
		/// Builds a new class list on each call and returns it. Each entry is a "class" child of
		/// the root, in the order written here, from the warrior through to the dwarf.
		/// </summary>
		public static XMLTree createUndeadList ()
		{
			// The root is parsed from a literal element that names the list, and every entry below
			// is added as its child.
			XMLTree tree = new XMLTree ( "<list name=\"Undead list\"/>" );
			XMLNode node = null;
			
			//
			// UNDEAD WARRIOR.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			// The new child is fetched back with getLastChild, which relies on addChild appending
			// at the end. Every later entry repeats these two steps, so attributes always land on
			// the node just added.
			node = tree.getRoot ().getLastChild ();
			// The Human constructor passes this name to initEverything, so renaming an entry here
			// must be matched there.
			node.addAttribute ( "name", "Undead warrior" );
			node.addAttribute ( "type", "Melee,Medium,Humanoid,Undead,Hostile" );
	        // The rolls lists of the warrior, archer and mage entries together cover 1 to 6 once
	        // each. No other entry has a rolls attribute.
	        node.addAttribute ( "rolls", "1,2,3" );
			node.addAttribute ( "killexp", "10" );
			node.addAttribute ( "lightrd", "2" );
			// Each ability row is stored as its values joined by ArrayUtils.arrayToString with a
			// ',' separator; row 0, for example, holds 7, 7, 7, 7, 0, 1, 1, 3, 3, 3.
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( MELEE_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( MELEE_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( MELEE_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( MELEE_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( MELEE_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( MELEE_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( MELEE_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( MELEE_ABILITIES[7].values, ',' ) );
			// Talents, and later spells and effects, are stored by the names their getName lookups
			// return, not as the constants themselves.
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.DEADLY_THROW ) );
			node.addAttribute ( "talent3", Talents.getName ( Talents.CRUSHING_BLOW ) );
			// Main-hand keys carry the suffixes 1 to 6. This class's off-hand keys start at 4, so
			// suffixes 1 to 3 have no off-hand entry.
			node.addAttribute ( "pri_mh1", "Axe" );
			node.addAttribute ( "pri_mh2", "Axe" );
			node.addAttribute ( "pri_mh3", "Mace" );
			node.addAttribute ( "pri_mh4", "Mace" );
			node.addAttribute ( "pri_mh5", "Sword" );
			node.addAttribute ( "pri_mh6", "Sword" );
			node.addAttribute ( "pri_oh4", "Buckler" );
			node.addAttribute ( "pri_oh5", "Buckler" );
			node.addAttribute ( "pri_oh6", "Target" );
			// Helmet and armour keys start at suffix 3 and add a "+" variant, while spldrs,
			// vmbrcs, gloves and boots appear only with "+".
			node.addAttribute ( "helmet3", "Padded Cap" );
			node.addAttribute ( "helmet4", "Padded Cap" );
			node.addAttribute ( "helmet5", "Leather Cap" );
			node.addAttribute ( "helmet6", "Leather Cap" );
			node.addAttribute ( "helmet+", "Studded Cap" );
			node.addAttribute ( "armour3", "Padded Armour" );
			node.addAttribute ( "armour4", "Padded Armour" );
			node.addAttribute ( "armour5", "Leather Armour" );
			node.addAttribute ( "armour6", "Leather Armour" );
			node.addAttribute ( "armour+", "Studded Armour" );
			node.addAttribute ( "spldrs+", "Leather Spaulders" );
			node.addAttribute ( "vmbrcs+", "Leather Vambraces" );
			node.addAttribute ( "gloves+", "Leather Gloves" );
			node.addAttribute ( "boots+", "Leather Boots" );
			// These attributes hold dice strings like the "D6" passed to Dice.roll, some followed
			// by a second comma-separated number. They are stored as text and not rolled here.
			node.addAttribute ( "amulet", "2D6,12" );
			node.addAttribute ( "ring_1", "2D6,12" );
			node.addAttribute ( "ring_2", "2D6,12" );
			node.addAttribute ( "scroll", "D6,6" );
			node.addAttribute ( "potion", "D6,6" );
			node.addAttribute ( "coins", "2D6" );
			node.addAttribute ( "jaldalin", "2D6,12" );
			
			//
			// UNDEAD ARCHER.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The archer has no off-hand keys; instead, sec_mh* names a dagger next to its
			// bow-family primaries.
			node.addAttribute ( "name", "Undead archer" );
			node.addAttribute ( "type", "Ranged,Medium,Humanoid,Undead,Hostile" );
	        node.addAttribute ( "rolls", "4,5" );
			node.addAttribute ( "killexp", "12" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( RANGED_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( RANGED_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( RANGED_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( RANGED_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( RANGED_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( RANGED_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( RANGED_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( RANGED_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.STEADY_SHOT ) );
			node.addAttribute ( "talent3", Talents.getName ( Talents.AIMED_SHOT ) );
			node.addAttribute ( "pri_mh1", "Crossbow" );
			node.addAttribute ( "pri_mh2", "Crossbow" );
			node.addAttribute ( "pri_mh3", "Bow" );
			node.addAttribute ( "pri_mh4", "Bow" );
			node.addAttribute ( "pri_mh5", "Bow" );
			node.addAttribute ( "pri_mh6", "Recurve" );
			node.addAttribute ( "sec_mh*", "Dagger" );
			node.addAttribute ( "helmet3", "Padded Cap" );
			node.addAttribute ( "helmet4", "Padded Cap" );
			node.addAttribute ( "helmet5", "Leather Cap" );
			node.addAttribute ( "helmet6", "Leather Cap" );
			node.addAttribute ( "helmet+", "Studded Cap" );
			node.addAttribute ( "armour3", "Padded Armour" );
			node.addAttribute ( "armour4", "Padded Armour" );
			node.addAttribute ( "armour5", "Leather Armour" );
			node.addAttribute ( "armour6", "Leather Armour" );
			node.addAttribute ( "armour+", "Studded Armour" );
			node.addAttribute ( "spldrs+", "Padded Spaulders" );
			node.addAttribute ( "vmbrcs+", "Padded Vambraces" );
			node.addAttribute ( "gloves+", "Padded Gloves" );
			node.addAttribute ( "boots+", "Padded Boots" );
			node.addAttribute ( "amulet", "2D6,12" );
			node.addAttribute ( "ring_1", "2D6,12" );
			node.addAttribute ( "ring_2", "2D6,12" );
			// Only the archer entry lists arrows.
			node.addAttribute ( "arrows", "D6,6" );
			node.addAttribute ( "scroll", "D6,6" );
			node.addAttribute ( "potion", "D6,6" );
			node.addAttribute ( "coins", "2D6" );
			node.addAttribute ( "jaldalin", "2D6,12" );
			
			//
			// UNDEAD MAGE.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The caster entries in this list number their talents from 0, while the melee and
			// ranged ones start at 1. Spells are also numbered from 0.
			node.addAttribute ( "name", "Undead mage" );
			// Both Caster and Ranged appear here, which mirrors the Human constructor's rule that
			// only a human with both traits becomes this mage.
			node.addAttribute ( "type", "Caster,Ranged,Medium,Humanoid,Undead,Hostile,Cloaked" );
	        node.addAttribute ( "rolls", "6" );
			node.addAttribute ( "killexp", "12" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.LITERACY_COMMON ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SIXTH_SENSE ) );
			node.addAttribute ( "talent3", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.PLANE_SHIFT ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "pri_mh*", "Staff" );
			// The mage's helmet and armour keys begin at suffix 5 instead of 3, and the "+"
			// variants repeat the padded pieces.
			node.addAttribute ( "helmet5", "Padded Cap" );
			node.addAttribute ( "helmet6", "Padded Cap" );
			node.addAttribute ( "helmet+", "Padded Cap" );
			node.addAttribute ( "armour5", "Padded Armour" );
			node.addAttribute ( "armour6", "Padded Armour" );
			node.addAttribute ( "armour+", "Padded Armour" );
			node.addAttribute ( "spldrs+", "Padded Spaulders" );
			node.addAttribute ( "vmbrcs+", "Padded Vambraces" );
			node.addAttribute ( "gloves+", "Padded Gloves" );
			node.addAttribute ( "boots+", "Padded Boots" );
			node.addAttribute ( "amulet", "2D6,12" );
			node.addAttribute ( "ring_1", "2D6,12" );
			node.addAttribute ( "ring_2", "2D6,12" );
			node.addAttribute ( "scroll", "D6,6" );
			node.addAttribute ( "potion", "D6,6" );
			// Only the mage lists a wand and a tome, and both use 11 as their second number, where
			// the mage's other loot strings use 12.
			node.addAttribute ( "wand", "2D6,11" );
			node.addAttribute ( "tome", "2D6,11" );
			node.addAttribute ( "coins", "2D6" );
			node.addAttribute ( "jaldalin", "2D6,12" );
			
			//
			// UNDEAD CAPTAIN.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The captain reuses the melee ability rows but has no rolls attribute. It has five
			// talents, including DUAL_WIELD and SHIELD_BASH, and starred keys for off hand, helmet
			// and armour instead of numbered ones.
			node.addAttribute ( "name", "Undead captain" );
			node.addAttribute ( "type", "Melee,Medium,Humanoid,Undead,Hostile" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( MELEE_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( MELEE_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( MELEE_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( MELEE_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( MELEE_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( MELEE_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( MELEE_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( MELEE_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.DUAL_WIELD ) );
			node.addAttribute ( "talent3", Talents.getName ( Talents.SHIELD_BASH ) );
			node.addAttribute ( "talent4", Talents.getName ( Talents.CRUSHING_BLOW ) );
			node.addAttribute ( "talent5", Talents.getName ( Talents.KILLING_BLOW ) );
			node.addAttribute ( "pri_mh1", "Axe" );
			node.addAttribute ( "pri_mh2", "Axe" );
			node.addAttribute ( "pri_mh3", "Mace" );
			node.addAttribute ( "pri_mh4", "Mace" );
			node.addAttribute ( "pri_mh5", "Sword" );
			node.addAttribute ( "pri_mh6", "Sword" );
			node.addAttribute ( "pri_oh*", "Target" );
			node.addAttribute ( "helmet*", "Chain Helm" );
			node.addAttribute ( "armour*", "Chain Armour" );
			node.addAttribute ( "spldrs+", "Chain Spaulders" );
			node.addAttribute ( "vmbrcs+", "Chain Vambraces" );
			node.addAttribute ( "gloves+", "Chain Gloves" );
			node.addAttribute ( "boots+", "Chain Boots" );
			// The captain's loot strings use 10 as the second number and add foods, and its coins
			// string is 5D6 instead of 2D6.
			node.addAttribute ( "amulet", "2D6,10" );
			node.addAttribute ( "ring_1", "2D6,10" );
			node.addAttribute ( "ring_2", "2D6,10" );
			node.addAttribute ( "foods", "2D6,10" );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "jaldalin", "2D6,7" );
			
			//
			// GHOST.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The Human constructor assigns this generic ghost class to unique characters. The
			// name does not start with "Ghost of", so the string constructor adds no MAGE_ARMOUR
			// to it.
			node.addAttribute ( "name", "Ghost" );
			// Its type drops Humanoid and adds Ethereal, and its weapon name comes from
			// Weapon.GHOSTLY_TOUCH instead of a literal item name.
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			// Ghost entries set a texture value and a souls dice string and list no armour keys.
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			//  GHOST OF ARNOLD.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// Each named ghost entry repeats the generic ghost's attributes and adds an alias
			// equal to its name. Because the name starts with "Ghost of", the string constructor
			// also gives it MAGE_ARMOUR.
			node.addAttribute ( "name", "Ghost of Arnold" );
			node.addAttribute ( "alias", "Ghost of Arnold" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF BRUCE.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// Only the name and alias differ from the entry above.
			node.addAttribute ( "name", "Ghost of Bruce" );
			node.addAttribute ( "alias", "Ghost of Bruce" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF DOLPH.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// This entry has the same attribute set as the other named ghosts, apart from name and
			// alias.
			node.addAttribute ( "name", "Ghost of Dolph" );
			node.addAttribute ( "alias", "Ghost of Dolph" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF JASON.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// Same again; changing any shared value here without changing the other named ghosts
			// would make this ghost differ from them.
			node.addAttribute ( "name", "Ghost of Jason" );
			node.addAttribute ( "alias", "Ghost of Jason" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF JEANNE.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			node.addAttribute ( "name", "Ghost of Jeanne" );
			node.addAttribute ( "alias", "Ghost of Jeanne" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			// This is the first of two named ghost entries that carry a female attribute, set to 1
			// to 6.
			node.addAttribute ( "female", "1,2,3,4,5,6" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF LYMAN.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// This entry has the standard named-ghost attributes, with no female attribute.
			node.addAttribute ( "name", "Ghost of Lyman" );
			node.addAttribute ( "alias", "Ghost of Lyman" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF NORRIS.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// This entry has the standard named-ghost attributes, with no female attribute.
			node.addAttribute ( "name", "Ghost of Norris" );
			node.addAttribute ( "alias", "Ghost of Norris" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// GHOST OF RANDY.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// This entry has the standard named-ghost attributes, with no female attribute.
			node.addAttribute ( "name", "Ghost of Randy" );
			node.addAttribute ( "alias", "Ghost of Randy" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			//  GHOST OF SYLVIE.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			node.addAttribute ( "name", "Ghost of Sylvie" );
			node.addAttribute ( "alias", "Ghost of Sylvie" );
			node.addAttribute ( "type", "Caster,Ranged,Medium,Undead,Hostile,Ethereal" );
			// This is the second entry with the female attribute, with the same value as the
			// first.
			node.addAttribute ( "female", "1,2,3,4,5,6" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "spell2", Spells.getName ( Spells.BLINK ) );
			node.addAttribute ( "texture", "18" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "coins", "5D6" );
			node.addAttribute ( "souls", "D3" );
			node.addAttribute ( "jaldalin", "1" );
			
			//
			// IMMORTAL.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The string constructor matches this name exactly. After initialisation it poisons
			// both swords, may enchant each one and adds the ring, so this entry sets up only the
			// base loadout.
			node.addAttribute ( "name", "Immortal" );
			node.addAttribute ( "type", "Melee,Medium,Humanoid,Undead,Hostile,Cloaked" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( MELEE_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( MELEE_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( MELEE_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( MELEE_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( MELEE_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( MELEE_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( MELEE_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( MELEE_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.DUAL_WIELD ) );
			node.addAttribute ( "talent3", Talents.getName ( Talents.HEROIC_CHARGE ) );
			node.addAttribute ( "talent4", Talents.getName ( Talents.CRUSHING_BLOW ) );
			node.addAttribute ( "talent5", Talents.getName ( Talents.KILLING_BLOW ) );
			// Each effect is stored as its name, then 6000, then 4, joined by string concatenation
			// that turns the int into text. effect2 uses the same effect and numbers as the
			// constructor's rule for "Ghost of" names.
			node.addAttribute ( "effect0", Effects.getName ( Effects.DIVINE_GRACE ) + "," + 6000 + ",4" );
			node.addAttribute ( "effect1", Effects.getName ( Effects.DIVINE_MIGHT ) + "," + 6000 + ",4" );
			node.addAttribute ( "effect2", Effects.getName ( Effects.MAGE_ARMOUR ) + "," + 6000 + ",4" );
			// Only this entry sets a tileset.
			node.addAttribute ( "tileset", "creatures/undeads" );
			// Both hands hold the same sword, which fits the constructor treating the main and off
			// hands alike. Every gear key in this entry uses the starred form.
			node.addAttribute ( "pri_mh*", "Fine Sword" );
			node.addAttribute ( "pri_oh*", "Fine Sword" );
			node.addAttribute ( "helmet*", "Fine Plate Cap" );
			node.addAttribute ( "armour*", "Fine Chain Armour" );
			node.addAttribute ( "spldrs*", "Fine Plate Spaulders" );
			node.addAttribute ( "vmbrcs*", "Fine Plate Vambraces" );
			node.addAttribute ( "gloves*", "Fine Plate Gauntlets" );
			node.addAttribute ( "boots*", "Fine Plate Sabatons" );
			
			//
			// UNDEAD DWARF.
			//
			tree.getRoot ().addChild ( new XMLNode ( "class" ) );
			node = tree.getRoot ().getLastChild ();
			// The dwarf is the only Small entry. It lists two spells, without the BLINK that the
			// ghosts carry as spell2. It has its own texture value and, unlike the ghosts, no
			// coins or jaldalin attribute.
			node.addAttribute ( "name", "Undead dwarf" );
			node.addAttribute ( "type", "Caster,Ranged,Small,Undead,Hostile" );
			node.addAttribute ( "killexp", "15" );
			node.addAttribute ( "lightrd", "2" );
			node.addAttribute ( "level1", ArrayUtils.arrayToString ( CASTER_ABILITIES[0].values, ',' ) );
			node.addAttribute ( "level2", ArrayUtils.arrayToString ( CASTER_ABILITIES[1].values, ',' ) );
			node.addAttribute ( "level5", ArrayUtils.arrayToString ( CASTER_ABILITIES[2].values, ',' ) );
			node.addAttribute ( "level8", ArrayUtils.arrayToString ( CASTER_ABILITIES[3].values, ',' ) );
			node.addAttribute ( "level11", ArrayUtils.arrayToString ( CASTER_ABILITIES[4].values, ',' ) );
			node.addAttribute ( "level14", ArrayUtils.arrayToString ( CASTER_ABILITIES[5].values, ',' ) );
			node.addAttribute ( "level17", ArrayUtils.arrayToString ( CASTER_ABILITIES[6].values, ',' ) );
			node.addAttribute ( "level20", ArrayUtils.arrayToString ( CASTER_ABILITIES[7].values, ',' ) );
			node.addAttribute ( "talent0", Talents.getName ( Talents.FOCUSED_CAST ) );
			node.addAttribute ( "talent1", Talents.getName ( Talents.STRONG_WILL ) );
			node.addAttribute ( "talent2", Talents.getName ( Talents.SILENT_CAST ) );
			node.addAttribute ( "spell0", Spells.getName ( Spells.FROZEN_ORB ) );
			node.addAttribute ( "spell1", Spells.getName ( Spells.RELEASE_SOUL ) );
			node.addAttribute ( "texture", "40" );
			node.addAttribute ( "pri_mh*", Weapon.GHOSTLY_TOUCH.getName () );
			node.addAttribute ( "souls", "D3" );
			
			// The whole tree is returned with every entry added; nothing is kept between calls.
			return tree;
		}
	}
}
