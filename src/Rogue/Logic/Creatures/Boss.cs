/*
 * Defines a boss creature that can cover several map tiles through a width, height, center offset
 * and optional hitbox grid, all set by initVariables from the creature's name. Every constructor
 * except the XML one calls initVariables directly; the XML path reaches it through fromXMLNode,
 * which passes the node's name attribute. Gurmur gets a 5x5 footprint, three equipped items that
 * act as power-ups, allies among snakes, lashers and slicers, and hostility to most other
 * creatures. getPowerLevel reports the highest item still worn, and removePowerUp strips them in
 * that same order. createBossList builds the XML class definition for Gurmur.
 */
using System;
using Jaldalin.XML;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Rogue.Logic;

namespace Rogue.Logic.Creatures {
	public class Boss : Creature {
		/// <summary>
		/// Footprint size in tiles; the two name-less constructors set 1x1, and initVariables
		/// enlarges it for Gurmur.
		/// </summary>
		private int width;
		private int height;
		/// <summary>
		/// Offset of the creature's own position inside its footprint, so the footprint's top-left
		/// tile is (getX() - centerX, getY() - centerY).
		/// </summary>
		private int centerX;
		private int centerY;
		/// <summary>
		/// Indexed [row, column], where 1 marks an occupied cell; when null, every cell of the
		/// width-by-height box counts as occupied.
		/// </summary>
		private int [,] hitbox;

		public Boss () : base (CreatureType.Boss) {
			setName ("Boss");
			width = height = 1;
			setLevel (20);
			initEverything ();
			initVariables (getName ());
		}

		/// <summary>
		/// Health and energy are refilled only for a non-null name, after the items are equipped.
		/// </summary>
		public Boss (string name) : base (CreatureType.Boss) {
			setName ("Boss");
			width = height = 1;
			setLevel (20);
			initEverything (name);
			initVariables (name);
			if (name != null) {
				if (name.CompareTo ("Gurmur") == 0) {
					Amulet amulet = (Amulet) Item.createItem ("Amulet of Protection", true);
					amulet.setEnchant (Creature.CAN_DODGE); //Dodge
					amulet.setBlessed (true);
					amulet.setStatic (true);
					getEquipment ().setItem (Equipment.AMULET, amulet);
					Ring ring1 = (Ring) Item.createItem ("Ring of Regeneration", true);
					ring1.setEnchant (Creature.CAN_DODGE); //Dodge
					ring1.setBlessed (true);
					ring1.setStatic (true);
					getEquipment ().setItem (Equipment.RING_1, ring1);
					Ring ring2 = (Ring) Item.createItem ("Ring of Regeneration", true);
					ring2.setEnchant (Creature.CAN_DODGE); //Dodge
					ring2.setBlessed (true);
					ring2.setStatic (true);
					getEquipment ().setItem (Equipment.RING_2, ring2);
				}
				setHealth (getMaxHealth (), null);
				setEnergy (getMaxEnergy ());
			}
		}

		//Copy construtor
		public Boss (Boss boss) : base (boss) {
			// The footprint fields are not taken from boss but rebuilt from the copied name.
			initVariables (getName ());
		}

		public Boss (XMLNode node) : base (CreatureType.Boss) {
			fromXMLNode (node);
		}

		private void initVariables (string name) {
			if (name != null && name.CompareTo ("Gurmur") == 0) {
				width = 5;
				height = 5;
				centerX = 2;
				centerY = 2;
				// Rows run top to bottom; the center cell (2,2) lies in a full row, so the boss
				// always occupies its own position.
				int [,] temp = {
							   {0,0,0,0,0},
							   {1,1,1,1,1},
							   {1,1,1,1,1},
							   {0,1,1,1,0},
							   {0,1,1,1,0}
						   };
				hitbox = temp;
			}
		}

		public override Creature duplicate () {
			return new Boss (this);
		}

		public override void fromXMLNode (XMLNode node) {
			base.fromXMLNode (node);
			if (node != null)
				initVariables (node.getAttribute ("name"));
		}

		public override bool isFriendlyTowards (Creature creature) {
			if (base.isFriendlyTowards (creature))
				return true;
			if (isInstanceOf ("gurmur")) {
				if (creature.isInstanceOf ("snake") || creature.isInstanceOf ("lasher") || creature.isInstanceOf ("slicer"))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The dog and loot-hoarder check comes before the Gurmur rule, so Gurmur is never hostile
		/// to them unless the base class already says so.
		/// </summary>
		public override bool isHostileTowards (Creature creature) {
			if (base.isHostileTowards (creature))
				return true;
			if (creature != null) {
				if (creature.isInstanceOf ("dog") || creature.isInstanceOf ("loot hoarder"))
					return false;
				if (isInstanceOf ("gurmur") && !creature.isInstanceOf ("snake") && !creature.isInstanceOf ("lasher") && !creature.isInstanceOf ("slicer"))
					return true;
			}
			return false;
		}

		public int getWidth () {
			return width;
		}

		public int getHeight () {
			return height;
		}

		public int getCenterX () {
			return centerX;
		}

		public int getCenterY () {
			return centerY;
		}

		public bool isLocatedOver (int x, int y) {
			// For example, with the boss at (10,10) and center (2,2) the top-left is (8,8): (9,8)
			// gives xx=1, yy=0 and hitbox[0,1]=0, so false; (8,9) gives xx=0, yy=1, so true. The
			// bounds tests short-circuit before the array is indexed.
			int xx = x - (getX () - centerX);
			int yy = y - (getY () - centerY);
			return xx >= 0 && yy >= 0 && xx < width && yy < height && (hitbox == null || hitbox [yy, xx] == 1);
		}

		public override int getHealthMultiplier () {
			if (isInstanceOf ("gurmur"))
				return 5;
			return 1;
		}

		/// <summary>
		/// Returns 3, 2 or 1 for the first item still worn in amulet, ring 1, ring 2 order,
		/// matching the order removePowerUp takes them off.
		/// </summary>
		public int getPowerLevel () {
			if (isInstanceOf ("gurmur")) {
				if (getEquippedItem (Equipment.AMULET) != null) //Amulet of protection
					return 3;
				if (getEquippedItem (Equipment.RING_1) != null) //Ring of regeneration
					return 2;
				if (getEquippedItem (Equipment.RING_2) != null) //Ring of regeneration
					return 1;
			}
			return 0;
		}

		/// <summary>
		/// Each call removes at most one item and logs a message for the stage reached; once all
		/// three are gone it does nothing.
		/// </summary>
		public void removePowerUp () {
			if (isInstanceOf ("gurmur")) {
				Item item;
				if ((item = getEquippedItem (Equipment.AMULET)) != null) {
					getEquipment ().removeItem (item);
					Singletons.combatLog.println ("$6" + Localization.getString (StrCat.CreatureLogs, "You feel as if there is no hope remaining."), false);
				} else if ((item = getEquippedItem (Equipment.RING_1)) != null) {
					getEquipment ().removeItem (item);
					Singletons.combatLog.println ("$6" + Localization.getString (StrCat.CreatureLogs, "You feel as if there is still some hope remaining."), false);
				} else if ((item = getEquippedItem (Equipment.RING_2)) != null) {
					getEquipment ().removeItem (item);
					Singletons.combatLog.println ("$6" + Localization.getString (StrCat.CreatureLogs, "You feel as if a shadow has been lifted from your shoulders."), false);
				}
			}
		}

		public override void finishTurn() {
            if (isInstanceOf ("gurmur")) {
				int x = 17; //17 - center of the previous room (Gurmur's room)
				int y = 20; //20
				// Runs once, guarded by the POWER_UP_1 property. Health is raised by the missing
				// amount, for example max 500 and health 240 gives +260, back to full.
				if (getHealth () < getMaxHealth () / 2 && !getProperty (POWER_UP_1)) {
					adjustHealth (getMaxHealth () - getHealth (), (string) null);
					Creature creature = Singletons.area.getCreature (x, y);
					// The target tile is emptied of any non-player creature first, so the player
					// can be placed there.
					if (creature != null && creature != Singletons.player) //This is if a player is trying to stop Gurmur from escaping his room
						creature.killInstantly (null);
					Singletons.player.setLocation (x, y);
					// Tile entry is handled after the move so the new tile's effects apply to the
					// player.
					Actions.handleTileEntry (Singletons.player, x, y);
					ParticleEffects.showScrollEffect (Scrolls.DISLOCATION, x, y, 0);
					Singletons.combatLog.println (Localization.getString (StrCat.ScrollLogs, "Poof, you have been dislocated."), false);
					setProperty (POWER_UP_1, true);
				}
			}
			// Runs for every boss, Gurmur or not, after any escape handling above.
			base.finishTurn ();
		}

		//boss list name|alias|type|lightradius|level1|level2|...|level20|talent0|talent1|...|talent31|timeoflife|itemchance|goldchance|c_adjective|
		//b_adjective|defaultweapon|movementsound
		public static XMLTree createBossList () {
			// Only some levels are given stat lists, each with ten comma-separated values.
			XMLTree list = new XMLTree ("<list name=\"Boss list\"/>");
			list.getRoot ().addChild (new XMLNode ("class"));
			XMLNode node = list.getRoot ().getLastChild ();
			node.addAttribute ("name", "Gurmur");//value of the bosses name attribute
			node.addAttribute ("alias", "Gurmur");//nickname of the boss, used when picking a name for the boss
			node.addAttribute ("type", "Melee,Ranged,Huge,Beast,Immobile,Monster,Hostile,QuestBoss");//creature types ors with imported types
			node.addAttribute ("lightrd", "3");//light radius
			//The stats for each level
			node.addAttribute ("level1", "12,8,14,8,2,10,10,10,10,10");//set stats for levels 1-4
			node.addAttribute ("level2", "13,8,14,8,2,10,10,10,10,10");
			node.addAttribute ("level5", "14,8,14,8,3,11,11,11,11,11");
			node.addAttribute ("level8", "14,8,15,8,4,12,12,12,12,12");
			node.addAttribute ("level11", "15,8,15,8,5,13,13,13,13,13");
			node.addAttribute ("level14", "15,8,16,8,6,14,14,14,14,14");
			node.addAttribute ("level17", "16,8,16,8,7,15,15,15,15,15");
			node.addAttribute ("level20", "16,9,16,8,8,16,16,16,16,16");
			//talents
			node.addAttribute ("talent0", Talents.getName (Creature.UNDEAD));
			node.addAttribute ("talent1", Talents.getName (Talents.CRUSHING_BLOW));
			node.addAttribute ("talent2", Talents.getName (Creature.BEAST));
			node.addAttribute ("talent3", Talents.getName (Creature.MISS_TURN));
			node.addAttribute ("pri_mh*", Weapon.GIANT_TENTACLE.getName ());
			node.addAttribute ("movesnd", "" + 113);
			node.addAttribute ("texture", "0");
			// Loot amounts are given as dice expressions such as 9D6.
			node.addAttribute ("coins", "9D6");
			node.addAttribute ("jaldalin", "2D3");
			node.addAttribute ("runes", "2D3");
			node.addAttribute ("charms", "D3");
			node.addAttribute ("killexp", "100");
			return list;
		}
	}
}
