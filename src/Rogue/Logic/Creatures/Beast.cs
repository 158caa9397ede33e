/*
 * Defines the beast creature family: a Creature subclass that can carry an owner name, saves and
 * restores that name through XML, and builds the XML list of beast class definitions. The name
 * constructor hands the name to initEverything, except "Woof", which becomes the dog. The dog's
 * armour, main-hand bite, rings and talents depend on completed heritage achievements and on its
 * random level. The dog gear is built once, in declaration order, by the private factory methods
 * into static fields. The copy, XML and duplicate paths carry the owner along with whatever the
 * base class handles.
 */
using System;

namespace Rogue.Logic.Creatures {
	/// <summary>
	/// Adds only an owner name field to the state inherited from Creature and implements Familiar.
	/// Every constructor passes CreatureType.Beast to the base, except the copy constructor, which
	/// passes the source beast.
	/// </summary>
	public class Beast : Creature, Familiar {

		/// <summary>
		/// Static initializers run in textual order, so all six items exist before any constructor
		/// runs. Each dog made in the "Woof" branch is handed these same instances, not freshly
		/// built items.
		/// </summary>
		public static Items.Weapon SHARPENED_FANGS = createSharpenedFangs();
		public static Items.Armour HARDENED_SKIN = createHardenedSkin();
		public static Items.Armour WINTER_FUR_COAT = createWinterFurCoat();
		public static Items.Armour ARCTIC_FUR_COAT = createArcticFurCoat();
		/// <summary>
		/// RARE and EPIC come from two separate calls to the same factory, so they are two distinct
		/// Ring objects with identical settings. The dog puts one in each ring slot.
		/// </summary>
		public static Items.Ring RARE_BREED_RING = createRareEpicBreedRing();
		public static Items.Ring EPIC_BREED_RING = createRareEpicBreedRing();

		/// <summary>
		/// Owner name: null until set or loaded. While it is null, toXMLTree writes no owner
		/// attribute.
		/// </summary>
		private string owner;

		/// <summary>
		/// The fangs are a newly created ferocious bite weapon with the RIGHT_CLOAK enchant added
		/// on top.
		/// </summary>
		private static Items.Weapon createSharpenedFangs() {
			Items.Weapon item = Items.Weapon.createFerociousBite();
			item.setEnchant(RIGHT_CLOAK);
			return item;
		}

		/// <summary>
		/// The three coats share size 2x2, the same property mask, max dodge modifier 5 and equip
		/// image -1. Physical resistance steps 1, 2, 3 and max cast modifier steps 5, 4, 3.
		/// Chromatic resistance is set only on the two fur coats, at 1 and 2.
		/// </summary>
		private static Items.Armour createHardenedSkin() {
			Items.Armour item = new Items.Armour();
			item.setName("Hardened Skin");
			item.setSize(2, 2);
			item.setProperties(281475245154304L);
			item.setPhysicalResistance(1);
			item.setMaxDodgeModifier(5);
			item.setMaxCastModifier(5);
			item.setEquipImage(-1);
			return item;
		}

		private static Items.Armour createWinterFurCoat() {
			Items.Armour item = new Items.Armour();
			item.setName("Winter Fur Coat");
			item.setSize(2, 2);
			item.setProperties(281475245154304L);
			item.setPhysicalResistance(2);
			item.setChromaticResistance(1);
			item.setMaxDodgeModifier(5);
			item.setMaxCastModifier(4);
			item.setEquipImage(-1);
			return item;
		}

		private static Items.Armour createArcticFurCoat() {
			Items.Armour item = new Items.Armour();
			item.setName("Arctic Fur Coat");
			item.setSize(2, 2);
			item.setProperties(281475245154304L);
			item.setPhysicalResistance(3);
			item.setChromaticResistance(2);
			item.setMaxDodgeModifier(5);
			item.setMaxCastModifier(3);
			item.setEquipImage(-1);
			return item;
		}

		/// <summary>
		/// Builds a new blessed 1x1 ADORNMENT ring and takes its name from the Knowledge.Rings
		/// lookup, so the name follows that table. Each call returns a separate object.
		/// </summary>
		private static Items.Ring createRareEpicBreedRing() {
			Items.Ring item = new Items.Ring();
			item.setEffect(Knowledge.Rings.ADORNMENT);
			item.setName(Knowledge.Rings.getName(Knowledge.Rings.ADORNMENT));
			item.setProperties(268443648L);
			item.setSize(1, 1);
			item.setBlessed(true);
			item.setEnchant(16777221L);
			return item;
		}

		/// <summary>
		/// Generic beast: the name is set and a random level is rolled before initEverything is
		/// called with no class argument.
		/// </summary>
		public Beast() : base(CreatureType.Beast) {
			this.setName("Beast");
			this.setRandomLevel();
			this.initEverything();
		}

		/// <summary>
		/// name must not be null, because CompareTo is called on it. Only a name comparing equal to
		/// "Woof" takes the dog path; any other name goes straight to initEverything(name) after
		/// the same name and level setup.
		/// </summary>
		public Beast(string name) : base(CreatureType.Beast) {
			this.setName("Beast");
			this.setRandomLevel();
			if (name.CompareTo("Woof") == 0) { // dog
				// The dog gets a dialogue built from a null string with a localized alias and is
				// marked known. initEverything is then called with "Dog", the name of the first
				// class in createBeastList.
				Dialogue dialogue = new Dialogue((string) null);
				dialogue.setAlias(Localization.getString(StrCat.CreatureNames, "Woof"));
				this.setDialogue(dialogue);
				this.setKnown(true);
				this.initEverything("Dog");
				// Armour takes the best unlocked tier the level allows, checking the highest
				// first. For example, a level-4 dog with both fur coat heritages completed fails
				// the Arctic check (4 < 6) and gets the Winter coat (4 >= 3). Hardened Skin has no
				// level gate. If none of the three is completed, no armour is set here.
				if (Achievements.isCompleted(Heritage.ARCTIC_FUR_COAT, false) && this.getLevel() >= 6) {
					this.setEquippedItem(Equipment.ARMOUR, ARCTIC_FUR_COAT);
				} else if (Achievements.isCompleted(Heritage.WINTER_FUR_COAT, false) && this.getLevel() >= 3) {
					this.setEquippedItem(Equipment.ARMOUR, WINTER_FUR_COAT);
				} else if (Achievements.isCompleted(Heritage.HARDENED_SKIN, false)) {
					this.setEquippedItem(Equipment.ARMOUR, HARDENED_SKIN);
				}
				// The main-hand weapon works the same way: Sharpened Fangs from level 12,
				// otherwise the shared Ferocious Bite from level 9. A level-10 dog with both
				// heritages gets Ferocious Bite; a level-8 dog gets neither.
				if (Achievements.isCompleted(Heritage.SHARPENED_FANGS, false) && this.getLevel() >= 12) {
					this.setEquippedItem(Equipment.PRI_MH, SHARPENED_FANGS);
				} else if (Achievements.isCompleted(Heritage.FEROCIOUS_BITE, false) && this.getLevel() >= 9) {
					this.setEquippedItem(Equipment.PRI_MH, Items.Weapon.FEROCIOUS_BITE);
				}
				// The two ring heritages are independent of each other. Each fills its own ring
				// slot and, once past its level gate (3 for rare, 6 for epic), also grants a
				// talent. A level-4 dog with both gets both rings but only HEROIC_CHARGE.
				if (Achievements.isCompleted(Heritage.RARE_BREED, false)) {
					this.setEquippedItem(Equipment.RING_1, RARE_BREED_RING);
					if (this.getLevel() >= 3) {
						this.setTalentKnown(Knowledge.Talents.HEROIC_CHARGE, true);
					}
				}
				if (Achievements.isCompleted(Heritage.EPIC_BREED, false)) {
					this.setEquippedItem(Equipment.RING_2, EPIC_BREED_RING);
					if (this.getLevel() >= 6) {
						this.setTalentKnown(MISS_TURN, true);
					}
				}
				// Runs after all equipment and talents are applied, so health starts at whatever
				// maximum they produce.
				this.setHealth(this.getMaxHealth(), null);
			} else {
				this.initEverything(name);
			}
		}

		/// <summary>
		/// Used by duplicate. The base constructor handles the creature state, and only the owner
		/// field is copied here.
		/// </summary>
		public Beast(Beast beast) : base(beast) {
			this.owner = beast.owner;
		}

		/// <summary>
		/// Goes through the virtual fromXMLNode, so the owner attribute is read along with the base
		/// data.
		/// </summary>
		public Beast(Jaldalin.XML.XMLNode node) : base(CreatureType.Beast) {
			this.fromXMLNode(node);
		}

		/// <summary>
		/// Extends the base tree by adding owner to its root element. A null owner is left out, so
		/// a later load finds no owner attribute.
		/// </summary>
		public override Jaldalin.XML.XMLTree toXMLTree() {
			Jaldalin.XML.XMLTree beastTree = base.toXMLTree();
			if (owner != null) {
				beastTree.getRoot().addAttribute("owner", owner);
			}
			return beastTree;
		}

		/// <summary>
		/// Base data is read first, then owner. A null node is still passed to base but leaves
		/// owner unchanged.
		/// </summary>
		public override void fromXMLNode(Jaldalin.XML.XMLNode node) {
			base.fromXMLNode(node);
			if (node != null) {
				this.owner = node.getAttribute("owner");
			}
		}

		/// <summary>
		/// Returns a Beast rather than a plain Creature, so the copy keeps its owner.
		/// </summary>
		public override Creature duplicate() {
			return new Beast(this);
		}

		public string getOwner() {
			return this.owner;
		}
		
		/// <summary>
		/// The value is stored as given with no checks; null clears the owner and drops it from the
		/// next save.
		/// </summary>
		public void setOwner(string owner) {
			this.owner = owner;
		}

		/// <summary>
		/// The player's dog with TRAPS_ARE_BAD completed is always immune. Every other beast falls
		/// back to the base rule.
		/// </summary>
		public override bool isImmuneToSnare() {
			if (this.isPlayerDog() && Achievements.isCompleted(Heritage.TRAPS_ARE_BAD, false)) {
				return true;
			}
			return base.isImmuneToSnare();
		}

		/// <summary>
		/// Builds the beast class table as XML: a root list element with one class child per
		/// creature kind. Each child is appended and then fetched back with getLastChild, so the
		/// addAttribute calls that follow land on the new node. Attributes hold comma-separated
		/// type tags, rolls, kill experience, move sound, texture index, and ten-value rows at
		/// levels 1, 2, 5, 8, 11, 14, 17 and 20. They also hold talents, default weapons by name,
		/// and for some classes an extra entry such as rawmeat.
		/// </summary>
		public static Jaldalin.XML.XMLTree createBeastList() {
			Jaldalin.XML.XMLTree tree = new Jaldalin.XML.XMLTree("<list name=\"Beast list\"/>");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl1 = tree.getRoot().getLastChild();
			cl1.addAttribute("name", "Dog");
			cl1.addAttribute("type", "Melee,Small,Beast,Fast");
			cl1.addAttribute("rolls", "5,6");
			cl1.addAttribute("killexp", "5");
			// The Sound value is cast to int before concatenation with the empty string, so the
			// attribute stores the numeric value rather than the enum member's name.
			cl1.addAttribute("movesnd", (int) Sound.DogMove + "");
			cl1.addAttribute("texture", "0");
			cl1.addAttribute("level1", "5,7,6,6,0,0,0,0,0,0");
			cl1.addAttribute("level2", "5,7,7,6,0,0,0,0,0,0");
			cl1.addAttribute("level5", "6,7,7,6,1,0,0,0,0,0");
			cl1.addAttribute("level8", "6,8,7,6,1,0,0,0,0,0");
			cl1.addAttribute("level11", "6,8,8,6,1,0,0,0,0,0");
			cl1.addAttribute("level14", "6,9,8,6,2,0,0,0,0,0");
			cl1.addAttribute("level17", "6,9,9,6,2,0,0,0,0,0");
			cl1.addAttribute("level20", "6,10,9,6,2,0,0,0,0,0");
			// Talent and weapon attributes come from name lookups, so they hold display names, not
			// ids.
			cl1.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl1.addAttribute("talent1", Knowledge.Talents.getName(CAN_BLOCK));
			cl1.addAttribute("pri_mh*", Items.Weapon.VICIOUS_BITE.getName());
			cl1.addAttribute("rawmeat", "D2-1");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl2 = tree.getRoot().getLastChild();
			cl2.addAttribute("name", "Dire wolf");
			cl2.addAttribute("type", "Melee,Small,Beast,Fast,Hostile");
			cl2.addAttribute("rolls", "3,4,5,6");
			cl2.addAttribute("killexp", "8");
			cl2.addAttribute("movesnd", (int) Sound.WolfMove + "");
			cl2.addAttribute("texture", "2");
			cl2.addAttribute("level1", "6,7,7,6,0,0,0,0,0,0");
			cl2.addAttribute("level2", "6,7,8,6,0,0,0,0,0,0");
			cl2.addAttribute("level5", "6,8,8,6,1,0,0,0,0,0");
			cl2.addAttribute("level8", "6,8,9,6,1,0,0,0,0,0");
			cl2.addAttribute("level11", "6,9,9,6,1,0,0,0,0,0");
			cl2.addAttribute("level14", "7,9,9,6,2,0,0,0,0,0");
			cl2.addAttribute("level17", "7,9,10,6,2,0,0,0,0,0");
			cl2.addAttribute("level20", "7,10,10,6,2,0,0,0,0,0");
			cl2.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl2.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
			cl2.addAttribute("pri_mh*", Items.Weapon.VICIOUS_BITE.getName());
			cl2.addAttribute("rawmeat", "D2-1");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl3 = tree.getRoot().getLastChild();
			cl3.addAttribute("name", "Dread bat");
			cl3.addAttribute("type", "Melee,Small,Beast,Fast,Winged,Hostile");
			cl3.addAttribute("rolls", "1,2,3,4,5,6");
			cl3.addAttribute("killexp", "5");
			cl3.addAttribute("movesnd", (int) Sound.BatMove + "");
			cl3.addAttribute("texture", "4");
			cl3.addAttribute("level1", "5,7,6,6,0,0,0,0,0,1");
			cl3.addAttribute("level2", "5,7,7,6,0,0,0,0,0,1");
			cl3.addAttribute("level5", "6,7,7,6,1,0,0,0,0,2");
			cl3.addAttribute("level8", "6,8,7,6,1,0,0,0,0,2");
			cl3.addAttribute("level11", "6,8,8,6,1,0,0,0,0,2");
			cl3.addAttribute("level14", "6,9,8,6,2,0,0,0,0,3");
			cl3.addAttribute("level17", "6,9,9,6,2,0,0,0,0,3");
			cl3.addAttribute("level20", "7,9,9,6,2,0,0,0,0,3");
			cl3.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl3.addAttribute("pri_mh*", Items.Weapon.VAMPIRIC_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl4 = tree.getRoot().getLastChild();
			// Dread wolf has no rolls attribute, unlike most classes here, and it is the only
			// class given three talents.
			cl4.addAttribute("name", "Dread wolf");
			cl4.addAttribute("type", "Melee,Beast,Fast,Hostile");
			cl4.addAttribute("killexp", "12");
			cl4.addAttribute("movesnd", (int) Sound.WolfMove + "");
			cl4.addAttribute("texture", "6");
			cl4.addAttribute("level1", "6,8,8,6,0,0,0,0,0,0");
			cl4.addAttribute("level2", "6,8,9,6,0,0,0,0,0,0");
			cl4.addAttribute("level5", "6,9,9,6,1,0,0,0,1,1");
			cl4.addAttribute("level8", "7,9,9,6,1,0,0,0,1,1");
			cl4.addAttribute("level11", "7,9,10,6,1,0,0,0,1,1");
			cl4.addAttribute("level14", "7,10,10,6,2,0,0,0,2,2");
			cl4.addAttribute("level17", "7,10,11,6,2,0,0,0,2,2");
			cl4.addAttribute("level20", "7,11,11,6,2,0,0,0,2,2");
			cl4.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl4.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
			cl4.addAttribute("talent2", Knowledge.Talents.getName(Knowledge.Talents.BLADE_FLURRY));
			cl4.addAttribute("pri_mh*", Items.Weapon.FEROCIOUS_BITE.getName());
			cl4.addAttribute("rawmeat", "D2-1");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl10 = tree.getRoot().getLastChild();
			cl10.addAttribute("name", "Giant rat");
			cl10.addAttribute("type", "Melee,Small,Beast,Hostile");
			cl10.addAttribute("rolls", "1,2,3,4,5,6");
			cl10.addAttribute("killexp", "5");
			cl10.addAttribute("movesnd", (int) Sound.RatMove + "");
			cl10.addAttribute("texture", "8");
			cl10.addAttribute("level1", "7,5,6,6,0,0,0,0,1,3");
			cl10.addAttribute("level2", "7,5,7,6,0,0,0,0,1,3");
			cl10.addAttribute("level5", "7,6,7,6,1,0,0,0,2,5");
			cl10.addAttribute("level8", "8,6,7,6,1,0,0,0,2,5");
			cl10.addAttribute("level11", "8,6,8,6,1,0,0,0,2,5");
			cl10.addAttribute("level14", "9,6,8,6,2,0,0,0,3,8");
			cl10.addAttribute("level17", "9,6,9,6,2,0,0,0,3,8");
			cl10.addAttribute("level20", "9,7,9,6,2,0,0,0,3,8");
			cl10.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl10.addAttribute("pri_mh*", Items.Weapon.INFECTIOUS_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl11 = tree.getRoot().getLastChild();
			// Giant snail defines no talent attributes at all. It and the snail swarm are the only
			// classes typed Slow, and it carries grasses where the others carry rawmeat.
			cl11.addAttribute("name", "Giant snail");
			cl11.addAttribute("type", "Melee,Small,Beast,Slow");
			cl11.addAttribute("rolls", "1,2,3,4,5,6");
			cl11.addAttribute("killexp", "3");
			cl11.addAttribute("movesnd", (int) Sound.SnailMove + "");
			cl11.addAttribute("texture", "10");
			cl11.addAttribute("level1", "6,6,7,5,1,1,1,1,1,1");
			cl11.addAttribute("level2", "6,6,8,5,1,1,1,1,1,1");
			cl11.addAttribute("level5", "7,6,8,5,2,2,2,2,2,2");
			cl11.addAttribute("level8", "7,6,9,5,2,2,2,2,2,2");
			cl11.addAttribute("level11", "7,6,9,6,2,2,2,2,2,2");
			cl11.addAttribute("level14", "8,6,9,6,3,3,3,3,3,3");
			cl11.addAttribute("level17", "8,6,10,6,3,3,3,3,3,3");
			cl11.addAttribute("level20", "8,7,10,6,3,3,3,3,3,3");
			cl11.addAttribute("pri_mh*", Items.Weapon.CORROSIVE_BITE.getName());
			cl11.addAttribute("grasses", "D2-1");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl13 = tree.getRoot().getLastChild();
			cl13.addAttribute("name", "Snake");
			cl13.addAttribute("type", "Melee,Small,Beast,Hostile");
			cl13.addAttribute("rolls", "1,2,3,4,5,6");
			cl13.addAttribute("killexp", "5");
			cl13.addAttribute("movesnd", (int) Sound.SnakeMove + "");
			cl13.addAttribute("texture", "12");
			cl13.addAttribute("level1", "5,7,6,6,0,0,0,0,1,0");
			cl13.addAttribute("level2", "5,7,7,6,0,0,0,0,1,0");
			cl13.addAttribute("level5", "6,7,7,6,1,0,0,0,2,0");
			cl13.addAttribute("level8", "6,8,7,6,1,0,0,0,2,0");
			cl13.addAttribute("level11", "6,8,8,6,1,0,0,0,2,0");
			cl13.addAttribute("level14", "6,9,8,6,2,0,0,0,3,0");
			cl13.addAttribute("level17", "6,9,9,6,2,0,0,0,3,0");
			cl13.addAttribute("level20", "7,9,9,6,2,0,0,0,3,0");
			// Snake gets MONSTER as its talent0 instead of the FREE_TURN most classes use.
			cl13.addAttribute("talent0", Knowledge.Talents.getName(MONSTER));
			cl13.addAttribute("pri_mh*", Items.Weapon.VENOMOUS_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl14 = tree.getRoot().getLastChild();
			cl14.addAttribute("name", "Spider");
			cl14.addAttribute("type", "Melee,Small,Beast,Strider,Hostile");
			cl14.addAttribute("rolls", "1,2,3,4,5,6");
			cl14.addAttribute("killexp", "5");
			cl14.addAttribute("movesnd", (int) Sound.SpiderMove + "");
			cl14.addAttribute("texture", "14");
			cl14.addAttribute("level1", "7,5,6,6,0,0,0,0,1,0");
			cl14.addAttribute("level2", "7,5,7,6,0,0,0,0,1,0");
			cl14.addAttribute("level5", "7,6,7,6,1,0,0,0,2,0");
			cl14.addAttribute("level8", "7,6,8,6,1,0,0,0,2,0");
			cl14.addAttribute("level11", "8,6,8,6,1,0,0,0,2,0");
			cl14.addAttribute("level14", "8,6,9,6,2,0,0,0,3,0");
			cl14.addAttribute("level17", "9,6,9,6,2,0,0,0,3,0");
			cl14.addAttribute("level20", "9,7,9,6,2,0,0,0,3,0");
			// Spider puts its talent under talent4 rather than talent0 and adds a flexes entry.
			// Fire wurm and Cave crab below use talent4 the same way.
			cl14.addAttribute("talent4", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
			cl14.addAttribute("pri_mh*", Items.Weapon.VENOMOUS_BITE.getName());
			cl14.addAttribute("flexes", "2D6,10");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl20 = tree.getRoot().getLastChild();
			// The five swarm classes share rolls 1,2,3 and give the same skittering bite to both
			// the pri_mh* and pri_oh* slots.
			cl20.addAttribute("name", "Bat swarm");
			cl20.addAttribute("type", "Melee,Medium,Beast,Swarm,Winged,Hostile");
			cl20.addAttribute("rolls", "1,2,3");
			cl20.addAttribute("killexp", "10");
			cl20.addAttribute("movesnd", (int) Sound.BatMove + "");
			cl20.addAttribute("texture", "0");
			cl20.addAttribute("level1", "7,7,8,6,0,0,0,0,0,1");
			cl20.addAttribute("level2", "7,7,9,6,0,0,0,0,0,1");
			cl20.addAttribute("level5", "7,8,9,6,1,0,0,0,0,2");
			cl20.addAttribute("level8", "8,8,9,6,1,0,0,0,0,2");
			cl20.addAttribute("level11", "8,8,10,6,1,0,0,0,0,2");
			cl20.addAttribute("level14", "8,9,10,6,2,0,0,0,0,3");
			cl20.addAttribute("level17", "9,9,10,6,2,0,0,0,0,3");
			cl20.addAttribute("level20", "9,9,11,6,2,0,0,0,0,3");
			cl20.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl20.addAttribute("talent1", Knowledge.Talents.getName(CHATTY));
			cl20.addAttribute("pri_mh*", Items.Weapon.SKITTERING_BITE.getName());
			cl20.addAttribute("pri_oh*", Items.Weapon.SKITTERING_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl21 = tree.getRoot().getLastChild();
			cl21.addAttribute("name", "Rat swarm");
			cl21.addAttribute("type", "Melee,Medium,Beast,Swarm,Hostile");
			cl21.addAttribute("rolls", "1,2,3");
			cl21.addAttribute("killexp", "10");
			cl21.addAttribute("movesnd", (int) Sound.RatMove + "");
			cl21.addAttribute("texture", "4");
			cl21.addAttribute("level1", "7,7,8,6,0,0,0,0,1,3");
			cl21.addAttribute("level2", "7,7,9,6,0,0,0,0,1,3");
			cl21.addAttribute("level5", "8,7,9,6,1,0,0,0,2,5");
			cl21.addAttribute("level8", "8,8,9,6,1,0,0,0,2,5");
			cl21.addAttribute("level11", "8,8,10,6,1,0,0,0,2,5");
			cl21.addAttribute("level14", "9,8,10,6,2,0,0,0,3,8");
			cl21.addAttribute("level17", "9,9,10,6,2,0,0,0,3,8");
			cl21.addAttribute("level20", "9,9,11,6,2,0,0,0,3,8");
			cl21.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl21.addAttribute("talent1", Knowledge.Talents.getName(CHATTY));
			cl21.addAttribute("pri_mh*", Items.Weapon.SKITTERING_BITE.getName());
			cl21.addAttribute("pri_oh*", Items.Weapon.SKITTERING_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl22 = tree.getRoot().getLastChild();
			cl22.addAttribute("name", "Snake swarm");
			cl22.addAttribute("type", "Melee,Medium,Beast,Swarm,Hostile");
			cl22.addAttribute("rolls", "1,2,3");
			cl22.addAttribute("killexp", "10");
			cl22.addAttribute("movesnd", (int) Sound.SnakeMove + "");
			cl22.addAttribute("texture", "8");
			cl22.addAttribute("level1", "7,7,8,6,0,0,0,0,1,0");
			cl22.addAttribute("level2", "7,7,9,6,0,0,0,0,1,0");
			cl22.addAttribute("level5", "7,8,9,6,1,0,0,0,2,0");
			cl22.addAttribute("level8", "8,8,9,6,1,0,0,0,2,0");
			cl22.addAttribute("level11", "8,8,10,6,1,0,0,0,2,0");
			cl22.addAttribute("level14", "8,9,10,6,2,0,0,0,3,0");
			cl22.addAttribute("level17", "9,9,10,6,2,0,0,0,3,0");
			cl22.addAttribute("level20", "9,9,11,6,2,0,0,0,3,0");
			cl22.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl22.addAttribute("talent1", Knowledge.Talents.getName(CHATTY));
			cl22.addAttribute("pri_mh*", Items.Weapon.SKITTERING_BITE.getName());
			cl22.addAttribute("pri_oh*", Items.Weapon.SKITTERING_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl23 = tree.getRoot().getLastChild();
			cl23.addAttribute("name", "Spider swarm");
			cl23.addAttribute("type", "Melee,Medium,Beast,Strider,Swarm,Hostile");
			cl23.addAttribute("rolls", "1,2,3");
			cl23.addAttribute("killexp", "10");
			cl23.addAttribute("movesnd", (int) Sound.SpiderMove + "");
			cl23.addAttribute("texture", "12");
			cl23.addAttribute("level1", "7,7,8,6,0,0,0,0,1,3");
			cl23.addAttribute("level2", "7,7,9,6,0,0,0,0,1,3");
			cl23.addAttribute("level5", "8,7,9,6,1,0,0,0,2,5");
			cl23.addAttribute("level8", "8,8,9,6,1,0,0,0,2,5");
			cl23.addAttribute("level11", "8,8,10,6,1,0,0,0,2,5");
			cl23.addAttribute("level14", "9,8,10,6,2,0,0,0,3,8");
			cl23.addAttribute("level17", "9,9,10,6,2,0,0,0,3,8");
			cl23.addAttribute("level20", "9,9,11,6,2,0,0,0,3,8");
			cl23.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl23.addAttribute("talent1", Knowledge.Talents.getName(CHATTY));
			cl23.addAttribute("pri_mh*", Items.Weapon.SKITTERING_BITE.getName());
			cl23.addAttribute("pri_oh*", Items.Weapon.SKITTERING_BITE.getName());
			cl23.addAttribute("flexes", "2D6,10");
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl24 = tree.getRoot().getLastChild();
			cl24.addAttribute("name", "Snail swarm");
			cl24.addAttribute("type", "Melee,Medium,Beast,Slow,Swarm");
			cl24.addAttribute("rolls", "1,2,3");
			cl24.addAttribute("killexp", "6");
			cl24.addAttribute("movesnd", (int) Sound.SnailMove + "");
			cl24.addAttribute("texture", "16");
			cl24.addAttribute("level1", "7,7,8,6,1,1,1,1,1,1");
			cl24.addAttribute("level2", "7,7,9,6,1,1,1,1,1,1");
			cl24.addAttribute("level5", "8,7,9,6,2,2,2,2,2,2");
			cl24.addAttribute("level8", "8,8,9,6,2,2,2,2,2,2");
			cl24.addAttribute("level11", "8,8,10,6,2,2,2,2,2,2");
			cl24.addAttribute("level14", "9,8,10,6,3,3,3,3,3,3");
			cl24.addAttribute("level17", "9,9,10,6,3,3,3,3,3,3");
			cl24.addAttribute("level20", "9,9,11,6,3,3,3,3,3,3");
			cl24.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl24.addAttribute("talent1", Knowledge.Talents.getName(CHATTY));
			cl24.addAttribute("pri_mh*", Items.Weapon.SKITTERING_BITE.getName());
			cl24.addAttribute("pri_oh*", Items.Weapon.SKITTERING_BITE.getName());
			tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
			Jaldalin.XML.XMLNode cl30 = tree.getRoot().getLastChild();
			// Spirit wolf, like Dread wolf, has no rolls attribute.
			cl30.addAttribute("name", "Spirit wolf");
			cl30.addAttribute("type", "Melee,Small,Beast,Fast,Hostile");
			cl30.addAttribute("killexp", "10");
			cl30.addAttribute("movesnd", (int) Sound.WolfMove + "");
			cl30.addAttribute("texture", "30");
			cl30.addAttribute("level1", "6,7,7,6,0,0,0,0,0,0");
			cl30.addAttribute("level2", "6,7,8,6,0,0,0,0,0,0");
			cl30.addAttribute("level5", "6,8,8,6,1,0,0,0,0,0");
			cl30.addAttribute("level8", "6,8,9,6,1,0,0,0,0,0");
			cl30.addAttribute("level11", "6,9,9,6,1,0,0,0,0,0");
			cl30.addAttribute("level14", "7,9,9,6,2,0,0,0,0,0");
			cl30.addAttribute("level17", "7,9,10,6,2,0,0,0,0,0");
			cl30.addAttribute("level20", "7,10,10,6,2,0,0,0,0,0");
			cl30.addAttribute("talent0", Knowledge.Talents.getName(FREE_TURN));
			cl30.addAttribute("talent1", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
			cl30.addAttribute("pri_mh*", Items.Weapon.SPECTRAL_BITE.getName());
			// The two classes below are added only when Singletons.THE_HOARD is true at the moment
			// this method runs. A tree built earlier keeps whatever classes it had.
			if (Singletons.THE_HOARD) {
				tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
				Jaldalin.XML.XMLNode cl40 = tree.getRoot().getLastChild();
				cl40.addAttribute("name", "Fire wurm");
				cl40.addAttribute("type", "Melee,Small,Beast,Hostile");
				cl40.addAttribute("rolls", "1,2,3,4,5,6");
				cl40.addAttribute("killexp", "5");
				cl40.addAttribute("movesnd", (int) Sound.FireWurmMove + "");
				cl40.addAttribute("texture", "32");
				cl40.addAttribute("level1", "5,7,6,6,0,0,0,0,1,0");
				cl40.addAttribute("level2", "5,7,7,6,0,0,0,0,1,0");
				cl40.addAttribute("level5", "6,7,7,6,1,0,0,0,2,0");
				cl40.addAttribute("level8", "6,8,7,6,1,0,0,0,2,0");
				cl40.addAttribute("level11", "6,8,8,6,1,0,0,0,2,0");
				cl40.addAttribute("level14", "6,9,8,6,2,0,0,0,3,0");
				cl40.addAttribute("level17", "6,9,9,6,2,0,0,0,3,0");
				cl40.addAttribute("level20", "7,9,9,6,2,0,0,0,3,0");
				cl40.addAttribute("talent4", Knowledge.Talents.getName(Knowledge.Talents.HEROIC_CHARGE));
				cl40.addAttribute("pri_mh*", Items.Weapon.FIRE_BREATH.getName());
				cl40.addAttribute("roots", "D2-1");
				tree.getRoot().addChild(new Jaldalin.XML.XMLNode("class"));
				Jaldalin.XML.XMLNode cl41 = tree.getRoot().getLastChild();
				cl41.addAttribute("name", "Cave crab");
				cl41.addAttribute("type", "Melee,Small,Beast,Hostile");
				cl41.addAttribute("rolls", "1,2,3,4,5,6");
				cl41.addAttribute("killexp", "5");
				cl41.addAttribute("movesnd", (int) Sound.CaveCrabMove + "");
				cl41.addAttribute("texture", "36");
				cl41.addAttribute("level1", "7,5,6,6,3,1,1,1,1,1");
				cl41.addAttribute("level2", "7,5,7,6,3,1,1,1,1,1");
				cl41.addAttribute("level5", "7,6,7,6,4,2,2,2,2,2");
				cl41.addAttribute("level8", "7,6,8,6,4,2,2,2,2,2");
				cl41.addAttribute("level11", "8,6,8,6,4,2,2,2,2,2");
				cl41.addAttribute("level14", "8,6,9,6,5,3,3,3,3,3");
				cl41.addAttribute("level17", "9,6,9,6,5,3,3,3,3,3");
				cl41.addAttribute("level20", "9,7,9,6,5,3,3,3,3,3");
				cl41.addAttribute("talent4", Knowledge.Talents.getName(Knowledge.Talents.CRUSHING_BLOW));
				cl41.addAttribute("pri_mh*", Items.Weapon.SERRATED_CLAW.getName());
				cl41.addAttribute("rawfish", "D2-1");
			}
			// Each call builds and returns a new tree; nothing is cached here.
			return tree;
		}
	}
}
