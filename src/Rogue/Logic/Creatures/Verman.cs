/*
 * Defines a Creature subtype whose new instances get a random level and random shirt, hair style
 * and hair color. It sets friendliness toward its own kind and three rat kinds, and hostility
 * toward most other creatures. A static factory builds an XML list of three classes, Verman,
 * Butcher and Darkseer. Each class is filled with attributes from three static ability tables plus
 * literal equipment, talent, spell and item strings.
 */
namespace Rogue.Logic.Creatures
{
    /**
     * A verman.
     */
    public class Verman : Creature
    {
        /// <summary>
        /// Each appearance value is RNG.random(8) cast straight to the matching enum.
        /// </summary>
        public Verman() : base(CreatureType.Verman)
        {
			#region XML Constants
			setName("Verman");
			setRandomLevel();
			
			setShirtColor((ShirtColor)Jaldalin.Utils.RNG.random(8));
			setHairStyle((HairStyle)Jaldalin.Utils.RNG.random(8));
			setHairColor((HairColor)Jaldalin.Utils.RNG.random(8));
			#endregion
			
			initEverything();
        }

        /// <summary>
        /// Same setup as the default constructor; the name argument only goes to initEverything,
        /// while setName still receives "Verman".
        /// </summary>
        public Verman(string name) : base(CreatureType.Verman)
        {
			#region XML Constants
			setName("Verman");
			setRandomLevel();
			
			setShirtColor((ShirtColor)Jaldalin.Utils.RNG.random(8));
			setHairStyle((HairStyle)Jaldalin.Utils.RNG.random(8));
			setHairColor((HairColor)Jaldalin.Utils.RNG.random(8));
			#endregion
			
			initEverything(name);
		}

        /// <summary>
        /// Copy constructor used by duplicate; all state copying is done by the Creature base
        /// constructor.
        /// </summary>
        public Verman(Verman verman) : base(verman)
        {
            
		}
		
		/// <summary>
		/// None of the random setup runs here; fromXMLNode is the only call that sets state after
		/// the base constructor.
		/// </summary>
		public Verman(Jaldalin.XML.XMLNode node) : base(CreatureType.Verman)
		{
			fromXMLNode(node);
		}

        public override Creature duplicate()
        {
            return(new Verman(this));
        }

        /// <summary>
        /// Friendly if the base rules say so. Otherwise it is friendly toward any other Verman and
        /// toward creatures matching the three rat names. A null creature is friendly only if the
        /// base call returns true for it.
        /// </summary>
        public override bool isFriendlyTowards(Creature creature)
        {
            if(base.isFriendlyTowards(creature))
            {
                return(true);
			}
			
            if(creature != null)
            {
				if (creature is Verman || creature.isInstanceOf("giant rat")
				    || creature.isInstanceOf("rat swarm")
		            || creature.isInstanceOf("demonrat") )
				{
					return true;
				}
			}

            return(false);
        }

		/// <summary>
		/// The order of checks decides the result. Base hostility wins first, then dogs and loot
		/// hoarders are exempted, then the player rules apply, and only then is every other non-rat
		/// creature hostile.
		/// </summary>
		public override bool isHostileTowards(Creature creature)
		{
			if(base.isHostileTowards(creature))
			{
				return(true);
			}
			
            if(creature != null)
            {
				if (creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder"))
				{
					return false;
				}
				
				// Verman will not attack the Player that they know is friendly
				if (creature is Player && !isHostile() || isFriend(Singletons.player) && creature.isFriend(Singletons.player))
				{
					return false;
				}
				
				// Other Verman and the three rat kinds reach this point and get false, as does a
				// null creature.
				if (!(creature is Verman) && !creature.isInstanceOf("giant rat")
				    && !creature.isInstanceOf("rat swarm")
		            && !creature.isInstanceOf("demonrat") )
				{
					return true;
				}				
			}

			return(false);
		}
		
		#region XML
		/// <summary>
		/// Melee ability rows of ten values each. createVermanList writes indexes 0 to 7 in order
		/// as level1, level2, level5, level8, level11, level14, level17 and level20, so fewer than
		/// eight rows would throw when the list is built.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] MELEE_ABILITIES =
		{
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 7, 7, 0, 0, 0, 0, 3, 3}),		//  LVL 1
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 8, 7, 0, 0, 0, 0, 3, 3}),		//  LVL 2
			new Jaldalin.Utils.IntArray(new int[]{8, 7, 8, 7, 0, 0, 0, 0, 4, 4}),		//  LVL 5
			new Jaldalin.Utils.IntArray(new int[]{8, 7, 9, 7, 0, 0, 0, 0, 4, 4}),		//  LVL 8
			new Jaldalin.Utils.IntArray(new int[]{9, 7, 9, 7, 0, 0, 0, 0, 4, 4}),		//  LVL 11
			new Jaldalin.Utils.IntArray(new int[]{9, 8, 9, 7, 0, 0, 0, 0, 5, 5}),		//  LVL 14
			new Jaldalin.Utils.IntArray(new int[]{9, 8, 10, 7, 0, 0, 0, 0, 5, 5}),		//  LVL 17
			new Jaldalin.Utils.IntArray(new int[]{10, 8, 10, 7, 0, 0, 0, 0, 5, 5}),	//  LVL 20
		};
		
		/// <summary>
		/// Rows used for the Butcher class, written out the same way as the melee table.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] RANGED_ABILITIES =
		{
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 7, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 1
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 8, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 2
			new Jaldalin.Utils.IntArray(new int[]{7, 8, 8, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 5
			new Jaldalin.Utils.IntArray(new int[]{7, 8, 9, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 8
			new Jaldalin.Utils.IntArray(new int[]{7, 9, 9, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 11
			new Jaldalin.Utils.IntArray(new int[]{8, 9, 9, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 14
			new Jaldalin.Utils.IntArray(new int[]{8, 9, 10, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 17
			new Jaldalin.Utils.IntArray(new int[]{8, 10, 10, 7, 0, 0, 0, 0, 0, 0}),	//  LVL 20
		};

		/// <summary>
		/// Rows used for the Darkseer class, written out the same way as the melee table.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] CASTER_ABILITIES =
		{
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 7, 7, 0, 0, 0, 0, 0, 0}),		//  LVL 1
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 7, 8, 0, 0, 0, 0, 0, 0}),		//  LVL 2
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 8, 8, 0, 0, 0, 0, 0, 0}),		//  LVL 5
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 8, 9, 0, 0, 0, 0, 0, 0}),		//  LVL 8
			new Jaldalin.Utils.IntArray(new int[]{7, 7, 9, 9, 0, 0, 0, 0, 0, 0}),		//  LVL 11
			new Jaldalin.Utils.IntArray(new int[]{7, 8, 9, 9, 0, 0, 0, 0, 0, 0}),		//  LVL 14
			new Jaldalin.Utils.IntArray(new int[]{7, 8, 10, 9, 0, 0, 0, 0, 0, 0}),		//  LVL 17
			new Jaldalin.Utils.IntArray(new int[]{7, 8, 10, 10, 0, 0, 0, 0, 0, 0}),	//  LVL 20
		};
			
		/// <summary>
		/// Builds a new tree on each call: a root list with three class children, filled in order
		/// Verman, Butcher, Darkseer. getLastChild, read right after each addChild, returns the
		/// node just appended, and later attributes go to it.
		/// </summary>
		public static Jaldalin.XML.XMLTree createVermanList()
		{
			Jaldalin.XML.XMLTree list = new Jaldalin.XML.XMLTree("<list name=\"Verman list\"/>");
			
			list.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode node = list.getRoot().getLastChild();
			
			node.addAttribute("name", "Verman");
	        node.addAttribute("type", "Melee,Medium,Humanoid,Beast,Hostile");
			node.addAttribute("rolls", "1,2,3");	
			node.addAttribute("killexp", "10");
	        node.addAttribute("lightrd", "2");
			
			// Each row's values are joined with commas by arrayToString into one attribute string.
			node.addAttribute("level1", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", Jaldalin.Utils.ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));

			// Talents are stored by their name strings from Talents.getName, not by their
			// constants.
			node.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.DEADLY_THROW));
			node.addAttribute("talent2", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Knowledge.Talents.getName(Knowledge.Talents.CRUSHING_BLOW));
			
			node.addAttribute("pri_mh*", "Spear");
			
			node.addAttribute("armour2", "Leather Armour");
			node.addAttribute("armour3", "Leather Armour");
			node.addAttribute("armour4", "Leather Armour");
			node.addAttribute("armour5", "Studded Armour");
			node.addAttribute("armour6", "Studded Armour");
			node.addAttribute("armour+", "Chain Armour");
			
			node.addAttribute("spldrs+", "Studded Spaulders");
			node.addAttribute("vmbrcs+", "Studded Vambraces");
			node.addAttribute("gloves+", "Studded Gloves");
			node.addAttribute("boots+", "Studded Boots");
			
			node.addAttribute("knives", "D3-1");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "2D6,11");
			node.addAttribute("potion", "2D6,11");
			node.addAttribute("foods", "2D6,11");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("runes", "2D6,12");

			// node is rebound to the new child, so every attribute added after this line belongs
			// to Butcher, not to Verman.
			list.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			node = list.getRoot().getLastChild();
			
			node.addAttribute("name", "Butcher");
	        node.addAttribute("type", "Melee,Medium,Humanoid,Beast,Hostile,LeftCloak");
			node.addAttribute("rolls", "4,5");	
			node.addAttribute("killexp", "10");
	        node.addAttribute("lightrd", "2");
			
			node.addAttribute("level1", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", Jaldalin.Utils.ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));

			node.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.DUAL_WIELD));
			node.addAttribute("talent2", Knowledge.Talents.getName(Knowledge.Talents.DEADLY_THROW));
			node.addAttribute("talent3", Knowledge.Talents.getName(Knowledge.Talents.SILENT_MOVE));
			node.addAttribute("talent4", Knowledge.Talents.getName(Knowledge.Talents.BLADE_FLURRY));
			
			// Butcher is the only class given an off-hand entry besides the main-hand one.
			node.addAttribute("pri_mh*", "Dagger");
			node.addAttribute("pri_oh*", "Dagger");
			
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			
			node.addAttribute("knives", "D3-1");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			// The arrows entry appears only in the Butcher class.
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("scroll", "2D6,11");
			node.addAttribute("potion", "2D6,11");
			node.addAttribute("foods", "2D6,11");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("runes", "2D6,12");

			// Third class; the same rebinding of node applies, now to Darkseer.
			list.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			node = list.getRoot().getLastChild();
			
			node.addAttribute("name", "Darkseer");
	        node.addAttribute("type", "Caster,Medium,Humanoid,Beast,Hostile,Cloaked");
			node.addAttribute("rolls", "6");	
			node.addAttribute("killexp", "10");
	        node.addAttribute("lightrd", "2");
			
			node.addAttribute("level1", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", Jaldalin.Utils.ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));

			node.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.FOCUSED_CAST));
			node.addAttribute("talent2", Knowledge.Talents.getName(Knowledge.Talents.SILENT_CAST));
			node.addAttribute("talent3", Knowledge.Talents.getName(Knowledge.Talents.SIXTH_SENSE));
			
			// Darkseer is the only class given spell attributes, spell0 to spell2, each stored by
			// name.
			node.addAttribute("spell0", Knowledge.Spells.getName(Knowledge.Spells.VENOMOUS_ORB));
			node.addAttribute("spell1", Knowledge.Spells.getName(Knowledge.Spells.DEMONIC_VISAGE));
			node.addAttribute("spell2", Knowledge.Spells.getName(Knowledge.Spells.RENEWING_TOUCH));
			
			node.addAttribute("pri_mh*", "Staff");
			
			// Armour entries start at armour5 here, against armour2 for Verman and armour3 for
			// Butcher.
			node.addAttribute("armour5", "Padded Armour");
			node.addAttribute("armour6", "Padded Armour");
			node.addAttribute("armour+", "Padded Armour");
			
			node.addAttribute("spldrs+", "Padded Spaulders");
			node.addAttribute("vmbrcs+", "Padded Vambraces");
			node.addAttribute("gloves+", "Padded Gloves");
			node.addAttribute("boots+", "Padded Boots");
			
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "2D6,11");
			node.addAttribute("potion", "2D6,11");
			// Wand and tome entries appear only in Darkseer, which in turn has no knives entry.
			node.addAttribute("wand", "2D6,12");
			node.addAttribute("tome", "2D6,12");
			node.addAttribute("foods", "2D6,11");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("runes", "2D6,12");

			// The caller receives the full tree with all three classes.
			return(list);			
		}
		#endregion
	}
}
