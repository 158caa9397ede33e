/*
 * Holds the shared state and rules for every creature in the dungeon: identity, position, health,
 * energy, hunger and thirst counters, a 64-bit property mask, four abilities, six resistances,
 * inventory, effects and friend and enemy lists. Derived values such as maximum health, ability
 * modifiers, immunities and radii are computed on each call from base values plus equipment,
 * effects, achievements and the global game state in Singletons. Damage and healing go through
 * adjustHealth, which applies absorption and special cases before setHealth clamps the value and
 * runs kill bookkeeping. Most changes are broadcast to registered listeners as CreatureEvents.
 * Per-turn upkeep is split between startTurn and finishTurn, and creatures are either rebuilt from
 * saved XML or generated from the template tables in CREATURES through initEverything.
 */
using System;
using System.Collections.Generic;
using Jaldalin.XML;
using Jaldalin.Utils;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Rogue.Logic.Dungeons;

namespace Rogue.Logic.Creatures
{
	/// <summary>
	/// Abstract base for all creature kinds; subclasses supply duplicate() and their own template
	/// tables. It listens to its own Equipment, so equipment events come back through
	/// handleEquipmentEvent and are re-broadcast to creature listeners.
	/// </summary>
	public abstract class Creature : Extensible, EquipmentListener
	{
		/// <summary>
		/// One row of the template registry: the CreatureType it builds, the XML element name used
		/// when saving, the template tree from the subclass factory (null for the illusion and
		/// player rows), and spawn weights for three player-level tiers.
		/// </summary>
		protected struct CreatureList
		{
			public CreatureType type;
			public string name;
			public XMLTree data;
			/// <summary>
			/// Three spawn weights read by createRandomCreature: index 0 applies while the player
			/// is below level 5, index 1 for levels 5 to 9, index 2 from level 10 up. A weight of 0
			/// means the row is never picked for that tier.
			/// </summary>
			public int[] probabilities;

			/// <summary>
			/// Always allocates exactly three weights, so createRandomCreature can index any tier
			/// without a length check.
			/// </summary>
			public CreatureList(CreatureType type, string name, XMLTree data, int p0, int p1, int p2)
			{
				this.type = type;
				this.name = name;
				this.data = data;
				this.probabilities = new int[3];
				this.probabilities[0] = p0;
				this.probabilities[1] = p1;
				this.probabilities[2] = p2;
			}
		}

		/// <summary>
		/// getMaxEnergy starts from MIN_ENERGY and never returns more than MAX_ENERGY.
		/// </summary>
		public const int MIN_ENERGY = 3;
		public const int MAX_ENERGY = 9;
		/// <summary>
		/// Each flag is a distinct power of two so any set of them fits in the single long
		/// properties mask and is tested with &amp; and &gt; 0. The same values are also passed as
		/// talent, spell, ring and amulet effect identifiers elsewhere in this class, so a
		/// constant's name does not fix its meaning in those roles.
		/// </summary>
		public const long FEMALE = 1;
		public const long TINY = 2;
		public const long SMALL = 4;
		public const long MEDIUM = 8;
		public const long LARGE = 16;
		public const long HUGE = 32;
		public const long FAST = 64;
		public const long SLOW = 128;
		public const long BEAST = 256;
		public const long DAEMON = 512;
		public const long HUMANOID = 1024;
		public const long MONSTER = 2048;
		public const long UNDEAD = 4096;
		public const long ILLUSION = 8192;
		public const long HOSTILE = 16384;
		public const long FRIENDLY = 32768;
		public const long RANGED = 65536;
		public const long CASTER = 131072;
		public const long HIDDEN = 262144;
		public const long CHATTY = 524288;
		public const long KNOWN = 1048576;
		public const long FREE_TURN = 2097152;
		public const long MISS_TURN = 4194304;
		public const long CAN_BLOCK = 8388608;
		public const long CAN_DODGE = 16777216;
		public const long CAN_PARRY = 33554432;
		public const long LEFT_CLOAK = 67108864;
		public const long RIGHT_CLOAK = 134217728;
		public const long CLOAKED = 268435456;
		public const long FACE_COVER = 536870912;
		public const long DEADENED = 1073741824;
		/// <summary>
		/// From here the values pass the int range (2^31 and up), so the mask and every constant
		/// must stay long; doubling continues up to DETONATOR at 2^56.
		/// </summary>
		public const long IMMOBILE = 2147483648;
		public const long ETHEREAL = 4294967296;
		public const long STRIDER = 8589934592;
		public const long WINGED = 17179869184;
		public const long SWARM = 34359738368;
		public const long SENTRY = 68719476736;
		public const long ELEMENTAL = 137438953472;
		public const long FIRE_AURA = 274877906944;
		public const long FROST_AURA = 549755813888;
		public const long SHOCK_AURA = 1099511627776;
		public const long POISON_AURA = 2199023255552;
		public const long DISEASE_AURA = 4398046511104;
		public const long CHARMING = 8796093022208;
		public const long LIFE_LEECHED = 17592186044416;
		public const long WOLF_FORM = 35184372088832;
		public const long BEAR_FORM = 70368744177664;
		public const long QUICK_MOVE = 140737488355328;
		public const long QUICK_SHOOT = 281474976710656;
		public const long SUMMONED = 562949953421312;
		public const long POWER_UP_1 = 1125899906842624;
		public const long POWER_UP_2 = 2251799813685248;
		public const long POWER_UP_3 = 4503599627370496;
		public const long POWER_UP_4 = 9007199254740992;
		public const long POWER_UP_5 = 18014398509481984;
		public const long CHAMELEON = 36028797018963968;
		public const long DETONATOR = 72057594037927936;

		/// <summary>
		/// QUEST_BOSS is 2^62, below the sign bit, so the "&gt; 0" tests used on the mask still
		/// work for it; using 2^63 would make that test fail.
		/// </summary>
		public const long QUEST_BOSS = 4611686018427387904;

		/// <summary>
		/// All five intrinsic aura bits; hasDamageAura and getDamageAuraRadius test the mask
		/// against this to see if any aura at all is present.
		/// </summary>
		private const long AURA_MASK = FIRE_AURA | FROST_AURA | SHOCK_AURA | POISON_AURA | DISEASE_AURA;

		/// <summary>
		/// Row order must match the CreatureType numbering: toXMLTree and initEverything index this
		/// array with (int)this.type, and createNamedCreature and createRandomCreature cast a row
		/// index back to CreatureType. Each subclass's list factory runs once when the class is
		/// first used. Tier weight totals are 30, 43 and 70; in tier 0 a roll of 0 to 20 gives a
		/// beast, 21 to 23 a human, 24 to 26 an orc and 27 to 29 a verman.
		/// </summary>
		protected static CreatureList[] CREATURES = new CreatureList[]
		{
			new CreatureList(CreatureType.Beast, "beast",  Beast.createBeastList(), 21, 13, 7),
			new CreatureList(CreatureType.Human, "human", Human.createHumanList(), 3, 7, 13),
			new CreatureList(CreatureType.Orc, "orc", Orc.createOrcList(), 3, 7, 13),
			new CreatureList(CreatureType.Daemon, "daemon", Daemon.createDaemonList(), 0, 3, 7),
			new CreatureList(CreatureType.Undead, "undead", Undead.createUndeadList(), 0, 3, 7),
			new CreatureList(CreatureType.Verman, "verman", Verman.createVermanList(), 3, 7, 13),
			new CreatureList(CreatureType.Elemental, "elemental", Elemental.createElementalList(), 0, 3, 7),
			new CreatureList(CreatureType.Monster, "monster", Monster.createMonsterList(), 0, 0, 3),
			new CreatureList(CreatureType.Boss, "boss", Boss.createBossList(), 0, 0, 0),
			new CreatureList(CreatureType.King, "king", King.createKingList(), 0, 0, 0),
			new CreatureList(CreatureType.Illusion, "illusion", null, 0, 0, 0),
			new CreatureList(CreatureType.Player, "player", null, 0, 0, 0)
		};

		/// <summary>
		/// Receivers of CreatureEvents, called synchronously in the order they were added; neither
		/// the copy constructor nor fromXMLNode carries them over.
		/// </summary>
		private List<CreatureListener> listeners;
		/// <summary>
		/// Unique key; friend and enemy lists hold these ids rather than references and resolve
		/// them through the current area, and attackers are identified to adjustHealth and
		/// setHealth by id.
		/// </summary>
		private string id;
		private CreatureType type;
		private string name;
		private int x;
		private int y;
		/// <summary>
		/// Current health; setHealth caps it at getMaxHealth but sets no lower bound, so it can go
		/// negative, and isDead treats anything at or below 0 as dead.
		/// </summary>
		private int health;
		/// <summary>
		/// Kept between 0 and getMaxEnergy by setEnergy.
		/// </summary>
		private int energy;
		/// <summary>
		/// Raw counters split into 360-wide bands by getHungerLevel and getThirstLevel;
		/// setHungerLevel and setThirstLevel place them in the middle of a band.
		/// </summary>
		private int hunger;
		private int thirst;
		/// <summary>
		/// Experience handed to the killer by setHealth when this creature dies, unless it is an
		/// illusion or an enslaved daemon.
		/// </summary>
		private int killExp;
		private Sound moveSound;
		private int imageIndex;
		/// <summary>
		/// Base value that getLightRadius adds to the equipment and effect contributions.
		/// </summary>
		private int lightRadius;
		private ShirtColor shirtColor;
		private HairStyle hairStyle;
		private HairColor hairColor;
		private CloakColor cloakColor;
		/// <summary>
		/// Bit mask of the flag constants above; most predicates below read one bit, some combine
		/// it with effects, forms or equipment.
		/// </summary>
		private long properties;
		/// <summary>
		/// Indices are fixed throughout the class: abilities 0 strength, 1 agility, 2 stamina, 3
		/// charisma; resistances 0 physical, 1 fire, 2 frost, 3 shock, 4 poison, 5 disease.
		/// </summary>
		private Ability[] abilities;
		private Resistance[] resistances;
		private Experience experience;
		private Spells knownSpells;
		private Talents knownTalents;
		/// <summary>
		/// Creature ids; the private addFriend and addEnemy first remove the id from the other
		/// list, so an id is not kept in both at once.
		/// </summary>
		private List<string> friends;
		private List<string> enemies;
		private Equipment equipment;
		private ItemArray itemArray;
		/// <summary>
		/// Non-null only for traders; isMerchant is simply a null test on this field.
		/// </summary>
		private ItemArray merchandise;
		private Dialogue dialogue;
		private Effects effects;
		/// <summary>
		/// Cleared by adjustHealth whenever the creature takes damage.
		/// </summary>
		private Target target;
		/// <summary>
		/// Any non-null item means isChanneling is true, which raises getCastRadius to 8.
		/// </summary>
		private Item channeler;

		/// <summary>
		/// Each subclass returns a copy of its own concrete type, typically through the copy
		/// constructor below.
		/// </summary>
		public abstract Creature duplicate();

		/// <summary>
		/// Order matters: abilities, resistances, equipment and effects must all exist before
		/// getMaxHealth and getMaxEnergy run, because those read stamina, equipment and effects.
		/// Every ability starts at 7, which the get*Modifier methods turn into a modifier of 0 when
		/// nothing else adds to it. Health and energy are computed while the hunger and thirst
		/// counters are still 0; the two level setters at the end then move both counters to the
		/// SATIATED band.
		/// </summary>
		public Creature(CreatureType type)
		{
			this.listeners = new List<CreatureListener>();

			this.id = Identifier.createUniqueID();

			this.setType(type);

			this.abilities = new Ability[4];
			// Casting the loop index to Ability.Type relies on the enum's first four values lining
			// up with indices 0 to 3.
			for (int i = 0; i < 4; i++) {
				this.abilities[i] = new Ability((Ability.Type)i, 7);
			}

			this.resistances = new Resistance[6];
			// Same cast for the six Resistance.Type values, matching the index layout used by
			// every resistance getter.
			for (int i = 0; i < 6; i++) {
				this.resistances[i] = new Resistance((Resistance.Type)i, 0);
			}

			this.experience = new Experience();
			this.knownSpells = new Spells();
			this.knownTalents = new Talents();
			this.equipment = new Equipment(this);
			// Registering here makes equipment changes reach handleEquipmentEvent, which
			// re-broadcasts them as EQUIPMENT_CHANGED.
			this.equipment.addEquipmentListener(this);
			// A 7 by 7 backpack; fromXMLNode falls back to the same size when a save has no
			// itemarray child.
			this.itemArray = new ItemArray(7, 7);
			this.effects = new Effects(this);
			this.friends = new List<string>();
			this.enemies = new List<string>();

			this.health = this.getMaxHealth();
			this.energy = this.getMaxEnergy();
			// setHungerLevel and setThirstLevel fire events and may call adjustHealth, so they run
			// last, after listeners, effects and equipment exist.
			this.setHungerLevel(Hunger.SATIATED);
			this.setThirstLevel(Thirst.SATIATED);
		}

		/// <summary>
		/// Builds an independent copy: a fresh id so copy and original never collide in friend and
		/// enemy lookups, and each component is rebuilt through its constructor taking the source.
		/// Listeners, target and channeler are not carried over and start empty or null.
		/// </summary>
		public Creature(Creature creature)
		{
			this.listeners = new List<CreatureListener>();

			this.id = Identifier.createUniqueID();
			this.type = creature.type;
			// string.Copy throws ArgumentNullException on null, so the source must have a non-null
			// name.
			this.name = string.Copy(creature.name);
			this.x = creature.x;
			this.y = creature.y;
			this.health = creature.health;
			this.energy = creature.energy;
			this.hunger = creature.hunger;
			this.thirst = creature.thirst;
			this.killExp = creature.killExp;
			this.moveSound = creature.moveSound;
			this.imageIndex = creature.imageIndex;
			this.lightRadius = creature.lightRadius;
			this.shirtColor = creature.shirtColor;
			this.hairStyle = creature.hairStyle;
			this.hairColor = creature.hairColor;
			this.cloakColor = creature.cloakColor;
			this.properties = creature.properties;

			this.abilities = new Ability[4];
			for (int i = 0; i < 4; i++) {
				this.abilities[i] = new Ability(creature.abilities[i]);
			}

			this.resistances = new Resistance[6];
			for (int i = 0; i < 6; i++) {
				this.resistances[i] = new Resistance(creature.resistances[i]);
			}

			this.experience = new Experience(creature.experience);
			this.knownSpells = new Spells(creature.knownSpells);
			this.knownTalents = new Talents(creature.knownTalents);

			this.friends = new List<string>();
			// Friend and enemy ids are copied, so the copy treats the same creatures as friends
			// and enemies; those creatures' own lists are not updated to include the copy.
			for (int i = 0; i < creature.friends.Count; i++) {
				this.friends.Add(string.Copy(creature.friends[i]));
			}

			this.enemies = new List<string>();
			for (int i = 0; i < creature.enemies.Count; i++) {
				this.enemies.Add(string.Copy(creature.enemies[i]));
			}

			this.equipment = new Equipment(creature.equipment);
			// The new Equipment needs its own listener registration; the copied one would still
			// point at the source creature.
			this.equipment.addEquipmentListener(this);
			this.itemArray = new ItemArray(creature.itemArray);

			// Merchandise and dialogue are optional and stay null unless the source had them.
			if (creature.merchandise != null) {
				this.merchandise = new ItemArray(creature.merchandise);
			}

			if (creature.dialogue != null) {
				this.dialogue = new Dialogue(creature.dialogue);
			}

			this.effects = new Effects(creature.effects);
		}

		/// <summary>
		/// The listener list and both arrays must exist before fromXMLNode, which writes into the
		/// arrays by index; an ability or resistance slot whose attribute is missing from the node
		/// is left null.
		/// </summary>
		public Creature(XMLNode node)
		{
			this.listeners = new List<CreatureListener>();

			this.abilities = new Ability[4];
			this.resistances = new Resistance[6];
			this.fromXMLNode(node);
		}

		public override string ToString()
		{
			return this.name;
		}

		/// <summary>
		/// Serialises to one element named after this creature's CREATURES row, with every scalar
		/// as an attribute and sub-objects as child nodes. Enums are written as ints; properties
		/// and the spell and talent masks are passed as strings. The poison and disease attributes
		/// read resistances 4 and 5, the same indices fromXMLNode writes them back to.
		/// </summary>
		public virtual XMLTree toXMLTree()
		{
			XMLTree tree = new XMLTree(
				"<"+CREATURES[(int)this.type].name +
				XMLAttribute.toString("id", this.id)+
				XMLAttribute.toString("type", (int)this.type)+
				XMLAttribute.toString("name", this.name)+
				XMLAttribute.toString("x", this.x)+
				XMLAttribute.toString("y", this.y)+
				XMLAttribute.toString("health", this.health)+
				XMLAttribute.toString("energy", this.energy)+
				XMLAttribute.toString("hunger", this.hunger)+
				XMLAttribute.toString("thirst", this.thirst)+
				XMLAttribute.toString("killexp", this.killExp)+
				XMLAttribute.toString("movesnd", (int)this.moveSound)+
				XMLAttribute.toString("texture", this.imageIndex)+
				XMLAttribute.toString("lightrd", this.lightRadius)+
				XMLAttribute.toString("shirtcolor", (int)this.shirtColor)+
				XMLAttribute.toString("hairstyle", (int)this.hairStyle)+
				XMLAttribute.toString("haircolor", (int)this.hairColor)+
				XMLAttribute.toString("cloakcolor", (int)this.cloakColor)+
				XMLAttribute.toString("properties", ""+this.properties)+
				XMLAttribute.toString("strength", this.abilities[0].value)+
				XMLAttribute.toString("agility", this.abilities[1].value)+
				XMLAttribute.toString("stamina", this.abilities[2].value)+
				XMLAttribute.toString("charisma", this.abilities[3].value)+
				XMLAttribute.toString("physical", this.resistances[0].value)+
				XMLAttribute.toString("fire", this.resistances[1].value)+
				XMLAttribute.toString("frost", this.resistances[2].value)+
				XMLAttribute.toString("shock", this.resistances[3].value)+
				XMLAttribute.toString("disease", this.resistances[5].value)+
				XMLAttribute.toString("poison", this.resistances[4].value)+
				XMLAttribute.toString("experience", this.experience.getValue())+
				XMLAttribute.toString("knownspells", ""+this.knownSpells.getValue())+
				XMLAttribute.toString("knowntalents", ""+this.knownTalents.getValue())+
				XMLAttribute.toString("friends", XMLAttribute.listTostring(this.friends))+
				XMLAttribute.toString("enemies", XMLAttribute.listTostring(this.enemies))+
				"/>"
			);

			// Children are equipment, item array, optional merchandise, optional dialogue and
			// effects; fromXMLNode tells them apart only by element name.
			tree.getRoot().addChild(new XMLNode(this.equipment.toXMLTree().getRoot()));
			tree.getRoot().addChild(new XMLNode(this.itemArray.toXMLTree().getRoot()));

			if (this.merchandise != null) {
				XMLNode merchandise = new XMLNode(this.merchandise.toXMLTree().getRoot());
				// Merchandise is serialised by the same ItemArray code as the backpack, so its
				// root is renamed to let fromXMLNode route it to the merchandise field instead of
				// itemArray.
				merchandise.setName("merchandise");
				tree.getRoot().addChild(merchandise);
			}

			if (this.dialogue != null) {
				tree.getRoot().addChild(new XMLNode(this.dialogue.toXMLTree().getRoot()));
			}

			tree.getRoot().addChild(new XMLNode(this.effects.toXMLTree().getRoot()));

			return tree;
		}

		/// <summary>
		/// Every attribute is optional: a missing scalar leaves the field's current value, while
		/// experience, spells, talents, friends and enemies get fresh defaults. The root element
		/// name is not checked here; createSubClass uses it to choose the class before this runs.
		/// </summary>
		public virtual void fromXMLNode(XMLNode node)
		{
			string id = node.getAttribute("id");
			// The literal text "null" counts as missing, matching what setName does for names, and
			// a fresh id is created instead.
			if (id == null || id.CompareTo("null") == 0) {
				this.id = Identifier.createUniqueID();
			} else {
				this.id = id;
			}

			if (node.getAttribute("type") != null) {
				this.type = (CreatureType)node.getIntAttribute("type");
			}
			// setName turns a missing attribute or the text "null" into a null name.
			this.setName(node.getAttribute("name"));
			if (node.getAttribute("x") != null) {
				this.x = node.getIntAttribute("x");
			}
			if (node.getAttribute("y") != null) {
				this.y = node.getIntAttribute("y");
			}
			if (node.getAttribute("health") != null) {
				this.health = node.getIntAttribute("health");
			}
			if (node.getAttribute("energy") != null) {
				this.energy = node.getIntAttribute("energy");
			}
			if (node.getAttribute("hunger") != null) {
				this.hunger = node.getIntAttribute("hunger");
			}
			if (node.getAttribute("thirst") != null) {
				this.thirst = node.getIntAttribute("thirst");
			}
			if (node.getAttribute("killexp") != null) {
				this.killExp = node.getIntAttribute("killexp");
			}
			if (node.getAttribute("movesnd") != null) {
				this.moveSound = (Sound)node.getIntAttribute("movesnd");
			}
			if (node.getAttribute("texture") != null) {
				this.imageIndex = node.getIntAttribute("texture");
			}
			if (node.getAttribute("lightrd") != null) {
				this.lightRadius = node.getIntAttribute("lightrd");
			}
			if (node.getAttribute("shirtcolor") != null) {
				this.shirtColor = (ShirtColor)node.getIntAttribute("shirtcolor");
			}
			if (node.getAttribute("hairstyle") != null) {
				this.hairStyle = (HairStyle)node.getIntAttribute("hairstyle");
			}
			if (node.getAttribute("haircolor") != null) {
				this.hairColor = (HairColor)node.getIntAttribute("haircolor");
			}
			if (node.getAttribute("cloakcolor") != null) {
				this.cloakColor = (CloakColor)node.getIntAttribute("cloakcolor");
			}
			if (node.getAttribute("strength") != null) {
				// Each ability is replaced with a new object typed explicitly, so the saved order
				// of attributes does not matter.
				this.abilities[0] = new Ability(Ability.Type.Strength, node.getIntAttribute("strength"));
			}
			if (node.getAttribute("agility") != null) {
				this.abilities[1] = new Ability(Ability.Type.Agility, node.getIntAttribute("agility"));
			}
			if (node.getAttribute("stamina") != null) {
				this.abilities[2] = new Ability(Ability.Type.Stamina, node.getIntAttribute("stamina"));
			}
			if (node.getAttribute("charisma") != null) {
				this.abilities[3] = new Ability(Ability.Type.Charisma, node.getIntAttribute("charisma"));
			}
			if (node.getAttribute("physical") != null) {
				this.resistances[0] = new Resistance(Resistance.Type.Physical, node.getIntAttribute("physical"));
			}
			if (node.getAttribute("fire") != null) {
				this.resistances[1] = new Resistance(Resistance.Type.Fire, node.getIntAttribute("fire"));
			}
			if (node.getAttribute("frost") != null) {
				this.resistances[2] = new Resistance(Resistance.Type.Frost, node.getIntAttribute("frost"));
			}
			if (node.getAttribute("shock") != null) {
				this.resistances[3] = new Resistance(Resistance.Type.Shock, node.getIntAttribute("shock"));
			}
			if (node.getAttribute("poison") != null) {
				this.resistances[4] = new Resistance(Resistance.Type.Poison, node.getIntAttribute("poison"));
			}
			if (node.getAttribute("disease") != null) {
				this.resistances[5] = new Resistance(Resistance.Type.Disease, node.getIntAttribute("disease"));
			}
			if (node.getAttribute("properties") != null) {
				// Read as long because the mask uses bits above 2^31.
				this.properties = node.getLongAttribute("properties");
			}
			if (node.getAttribute("experience") != null) {
				this.experience = new Experience(node.getIntAttribute("experience"));
			} else {
				this.experience = new Experience();
			}
			if (node.getAttribute("knownspells") != null) {
				this.knownSpells = new Spells(node.getLongAttribute("knownspells"));
			} else {
				this.knownSpells = new Spells();
			}
			if (node.getAttribute("knowntalents") != null) {
				this.knownTalents = new Talents(node.getLongAttribute("knowntalents"));
			} else {
				this.knownTalents = new Talents();
			}
			if (node.getAttribute("friends") != null) {
				this.friends = XMLAttribute.stringToList(node.getAttribute("friends"));
			} else {
				this.friends = new List<string>();
			}
			if (node.getAttribute("enemies") != null) {
				this.enemies = XMLAttribute.stringToList(node.getAttribute("enemies"));
			} else {
				this.enemies = new List<string>();
			}

			// Walks exactly countChildren siblings through getNext; unknown element names are
			// skipped, and a repeated name replaces the object built for the earlier one.
			XMLNode child = node.getChild();
			int size = node.countChildren();
			for (int i = 0; i < size; i++) {
				string childName = child.getName();
				if (childName.CompareTo("equipment") == 0) {
					// The equipment is constructed with this as owner, and the listener is
					// registered again for the new object.
					this.equipment = new Equipment(child, this);
					this.equipment.addEquipmentListener(this);
				} else if (childName.CompareTo("itemarray") == 0) {
					this.itemArray = new ItemArray(child);
				} else if (childName.CompareTo("merchandise") == 0) {
					this.merchandise = new ItemArray(child);
				} else if (childName.CompareTo("dialogue") == 0) {
					this.dialogue = new Dialogue(child);
				} else if (childName.CompareTo("effects") == 0) {
					// Effects are bound to this creature so their processing can act on it.
					this.effects = new Effects(child, this);
				}
				child = child.getNext();
			}

			// Fallbacks guarantee equipment, itemArray and effects are non-null, which the rest of
			// the class assumes; merchandise and dialogue may still be null.
			if (this.equipment == null) {
				this.equipment = new Equipment(this);
				this.equipment.addEquipmentListener(this);
			}

			if (this.itemArray == null) {
				this.itemArray = new ItemArray(7, 7);
			}

			if (this.effects == null) {
				this.effects = new Effects(this);
			}
		}

		public bool isAt(int x, int y)
		{
			return this.x == x && this.y == y;
		}

		/// <summary>
		/// Scans the (2r+1) by (2r+1) square centred on (x, y), which is the same as both |this.x -
		/// x| and |this.y - y| being at most radius. Radius 1 covers the point and its 8
		/// neighbours; a negative radius never matches.
		/// </summary>
		public bool isAt(int x, int y, int radius)
		{
			for (int i = y - radius; i <= y + radius; i++) {
				for (int j = x - radius; j <= x + radius; j++) {
					if (this.x == j && this.y == i) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Any health at or below 0 counts as dead, since setHealth places no lower bound on
		/// health.
		/// </summary>
		public bool isDead()
		{
			return this.health <= 0;
		}

		/// <summary>
		/// Each status predicate below only checks whether Effects holds an effect of the given id;
		/// duration and strength are not looked at.
		/// </summary>
		public bool isAfraid()
		{
			return this.effects.findEffect(Effects.AFRAID) != null;
		}

		public bool isAsleep()
		{
			return this.effects.findEffect(Effects.ASLEEP) != null;
		}

		public bool isBlinded()
		{
			return this.effects.findEffect(Effects.BLINDED) != null;
		}

		public bool isCharmed()
		{
			// Being under ENSLAVE_DAEMON also counts as charmed, so every charm check treats both
			// effects alike.
			return this.effects.findEffect(Effects.CHARMED) != null || this.effects.findEffect(Effects.ENSLAVE_DAEMON) != null;
		}

		public bool isConfused()
		{
			return this.effects.findEffect(Effects.CONFUSED) != null;
		}

		public bool isDeafened()
		{
			return this.effects.findEffect(Effects.DEAFENED) != null;
		}

		public bool isEnergised()
		{
			return this.effects.findEffect(Effects.ENERGISED) != null;
		}

		public bool isEnvious()
		{
			return this.effects.findEffect(Effects.ENVIOUS) != null;
		}

		public bool isFrenzied()
		{
			return this.effects.findEffect(Effects.FRENZIED) != null;
		}

		public bool isGreedy()
		{
			return this.effects.findEffect(Effects.GREEDY) != null;
		}

		public bool isHastened()
		{
			return this.effects.findEffect(Effects.HASTENED) != null;
		}

		public bool isInsightful()
		{
			// Carrying an item with that exact name anywhere in the backpack is enough.
			return this.effects.findEffect(Effects.INSIGHTFUL) != null || this.itemArray.contains("Manuscript of Knowledge");
		}

		public bool isInvisible()
		{
			// HIDDEN is folded in here, so hidden creatures also get the invisible name in
			// getLocalizedName and a light radius of 0 unless they are the player.
			return this.effects.findEffect(Effects.INVISIBLE) != null || this.equipment.isInvisible() || this.isHidden();
		}

		public bool isLevitated()
		{
			// && binds tighter than ||, so this reads: the LEVITATED effect, or WINGED on a Beast
			// or Monster subclass; winged creatures of other classes need the effect.
			return this.effects.findEffect(Effects.LEVITATED) != null || this.isWinged() && (this is Beast || this is Monster);
		}

		public bool isLustful()
		{
			return this.effects.findEffect(Effects.LUSTFUL) != null;
		}

		public bool isParalysed()
		{
			return this.effects.findEffect(Effects.PARALYSED) != null;
		}

		public bool isPolymorphed()
		{
			return this.effects.findEffect(Effects.POLYMORPHED) != null;
		}

		public bool isReckless()
		{
			return this.effects.findEffect(Effects.RECKLESS) != null;
		}

		public bool isSilenced()
		{
			return this.effects.findEffect(Effects.SILENCED) != null;
		}

		public bool isSlowed()
		{
			return this.effects.findEffect(Effects.SLOWED) != null;
		}

		public bool isShocked()
		{
			return this.effects.findEffect(Effects.SHOCKED) != null;
		}

		public bool isStunned()
		{
			return this.effects.findEffect(Effects.STUNNED) != null;
		}

		public bool isVitalised()
		{
			return this.effects.findEffect(Effects.VITALISED) != null;
		}

		/// <summary>
		/// Immunity checks are virtual and each ORs intrinsic traits (auras, SWARM, undead, size,
		/// forms) with immunity granted by equipment. SWARM grants most of them; fire is the one
		/// elemental immunity it does not give.
		/// </summary>
		public virtual bool isImmuneToFire()
		{
			return this.hasFireAura() || this.equipment.isImmuneToFire();
		}

		public virtual bool isImmuneToFrost()
		{
			return this.hasFrostAura() || this.isSwarm() || this.equipment.isImmuneToFrost();
		}

		public virtual bool isImmuneToShock()
		{
			return this.hasShockAura() || this.isSwarm() || this.equipment.isImmuneToShock();
		}

		public virtual bool isImmuneToCurse()
		{
			return this.isSwarm() || this.equipment.isImmuneToCurse();
		}

		public virtual bool isImmuneToPoison()
		{
			return this.hasPoisonAura() || this.isSwarm() || this.isUndead() || this.equipment.isImmuneToPoison();
		}

		public virtual bool isImmuneToDisease()
		{
			return this.hasDiseaseAura() || this.isSwarm() || this.isUndead() || this.equipment.isImmuneToDisease();
		}

		public virtual bool isImmuneToBlind()
		{
			return this.isSwarm() || this.equipment.isImmuneToBlind();
		}

		public virtual bool isImmuneToCharm()
		{
			return this.isSwarm() || this.isCharming() || this.isDaemon() || this.isUndead() || this.equipment.isImmuneToCharm();
		}

		public virtual bool isImmuneToConfusion()
		{
			return this.isSwarm() || this.isImmobile() || this.equipment.isImmuneToConfusion();
		}

		public virtual bool isImmuneToDeafen()
		{
			return this.isSwarm() || this.equipment.isImmuneToDeafen();
		}

		public virtual bool isImmuneToEnergyDrain()
		{
			return this.equipment.isImmuneToEnergyDrain();
		}

		public virtual bool isImmuneToFear()
		{
			// Any controlling state except fear itself (confused, blinded, charmed, envious,
			// frenzied, greedy, lustful, reckless) also blocks fear, so fear is never added on top
			// of those.
			return this.isSwarm() || this.isDaemon() || this.isUndead() || this.isMonster() ||
				this.equipment.isImmuneToFear() || this.isConfused() || this.isBlinded() || this.isCharmed() ||
				this.isEnvious() || this.isFrenzied() || this.isGreedy() || this.isLustful() || this.isReckless();
		}

		public virtual bool isImmuneToHealthDrain()
		{
			return this.isUndead() || this.equipment.isImmuneToHealthDrain();
		}

		public virtual bool isImmuneToInstantDeath()
		{
			return this.isSwarm() || this.isHuge() || this.equipment.isImmuneToInstantDeath();
		}

		public virtual bool isImmuneToKnockBack()
		{
			return this.isSwarm() || this.isHuge() || this.equipment.isImmuneToKnockBack();
		}

		public virtual bool isImmuneToParalysis()
		{
			return this.isSwarm() || this.equipment.isImmuneToParalysis();
		}

		public virtual bool isImmuneToPolymorph()
		{
			return this.isSwarm() || this.isHuge() || this.isShapeshifted() || this.equipment.isImmuneToPolymorph();
		}

		public virtual bool isImmuneToSilence()
		{
			return this.isSwarm() || this.equipment.isImmuneToSilence();
		}

		public virtual bool isImmuneToSleep()
		{
			return this.isSwarm() || this.equipment.isImmuneToSleep();
		}

		public virtual bool isImmuneToSlow()
		{
			return this.isSwarm() || this.equipment.isImmuneToSlow();
		}

		public virtual bool isImmuneToStun()
		{
			// A creature that is already stunned counts as immune, so a new stun is not applied
			// over a running one; the named item only needs to be in the backpack.
			return this.isSwarm() || this.isAffectedBy(Effects.STUNNED) || this.equipment.isImmuneToStun() || this.itemArray.contains("Fluffy Rabbit's Foot");
		}

		public virtual bool isImmuneToBleed()
		{
			return this.isUndead();
		}

		public virtual bool isImmuneToSnare()
		{
			return this.isSwarm() || this.isStrider() || this.equipment.isImmuneToSnare();
		}

		public virtual bool isImmuneToDisarm()
		{
			// Reversed compared with the others: every non-humanoid is immune, as are polymorphed
			// and shapeshifted creatures, since they have no ordinary weapon to lose.
			return !this.isHumanoid() || this.isPolymorphed() || this.isShapeshifted() || this.equipment.isImmuneToDisarm() || this.itemArray.contains("Loose Weapon Chain");
		}

		public bool isBuffed()
		{
			// True if any one of ten listed beneficial effects is active.
			return this.effects.findEffect(Effects.DIVINE_GRACE) != null || this.effects.findEffect(Effects.DIVINE_MIGHT) != null ||
				this.effects.findEffect(Effects.DIVINE_REACH) != null || this.effects.findEffect(Effects.DIVINE_SHIELD) != null ||
				this.effects.findEffect(Effects.RENEWING_TOUCH) != null || this.effects.findEffect(Effects.AMPLIFY_MAGIC) != null ||
				this.effects.findEffect(Effects.ENLARGE_ORB) != null || this.effects.findEffect(Effects.ILLUMINATION) != null ||
				this.effects.findEffect(Effects.MAGE_ARMOUR) != null || this.effects.findEffect(Effects.DEMONIC_VISAGE) != null;
		}

		public bool isDebuffed()
		{
			// True if any of three listed effects is active.
			return this.effects.findEffect(Effects.CAPTURE_SOUL) != null || this.effects.findEffect(Effects.ENSLAVE_DAEMON) != null || this.effects.findEffect(Effects.POLYMORPHED) != null;
		}

		public bool isCursed()
		{
			return this.effects.findCurseEffect() != null;
		}

		public bool isPoisoned()
		{
			return this.effects.findPoisonEffect() != null;
		}

		public bool isDiseased()
		{
			return this.effects.findDiseaseEffect() != null;
		}

		public bool isBleeding()
		{
			return this.effects.findEffect(Effects.WOUNDED) != null;
		}

		/// <summary>
		/// Generic form of the predicates above, taking any effect id.
		/// </summary>
		public bool isAffectedBy(int effect)
		{
			return this.effects.findEffect(effect) != null;
		}

		public bool isVulnerableToPhysical()
		{
			return this.equipment.isVulnerableToPhysical();
		}

		public bool isVulnerableToFire()
		{
			// REVITALISED adds a fire weakness on top of whatever the equipment reports.
			return this.equipment.isVulnerableToFire() || this.effects.findEffect(Effects.REVITALISED) != null;
		}

		public bool isVulnerableToFrost()
		{
			return this.equipment.isVulnerableToFrost();
		}

		public bool isVulnerableToShock()
		{
			return this.equipment.isVulnerableToShock();
		}

		public bool isVulnerableToPoison()
		{
			return this.equipment.isVulnerableToPoison();
		}

		public bool isVulnerableToDisease()
		{
			return this.equipment.isVulnerableToDisease();
		}

		public bool isVulnerableToMagical()
		{
			return this.equipment.isVulnerableToMagical();
		}

		/// <summary>
		/// The explicit friend list wins first; otherwise the FRIENDLY flag only counts toward the
		/// player, so every other creature outside the list gets false. Null gives false.
		/// </summary>
		public virtual bool isFriendlyTowards(Creature creature)
		{
			if (creature != null) {
				if (this.findFriend(creature.id) >= 0) {
					return true;
				}
				if (creature == Singletons.player) {
					return this.isFriendly();
				}
			}
			return false;
		}

		/// <summary>
		/// The enemy list is checked first, so an explicit enemy stays hostile even in animal form.
		/// A creature whose name contains "wolf" or "bear" ignores a target in the matching form.
		/// Toward the player, the HOSTILE flag or a humanoid with FACE_COVER means hostile; toward
		/// anyone else, only the list counts.
		/// </summary>
		public virtual bool isHostileTowards(Creature creature)
		{
			if (creature != null) {
				if (this.findEnemy(creature.id) >= 0) {
					return true;
				}
				if (creature.isWolfForm() && this.isInstanceOf("wolf")) {
					return false;
				}
				if (creature.isBearForm() && this.isInstanceOf("bear")) {
					return false;
				}
				if (creature == Singletons.player) {
					return this.isHostile() || (this.isHumanoid() && this.hasFaceCover());
				}
			}
			return false;
		}

		/// <summary>
		/// Neutral means neither friendly nor hostile by the two rules above, so a null creature is
		/// neutral.
		/// </summary>
		public virtual bool isNeutralTowards(Creature creature)
		{
			return !this.isFriendlyTowards(creature) && !this.isHostileTowards(creature);
		}

		/// <summary>
		/// Returns true outright for OOGLED creatures, kings, bosses, quest bosses, and the
		/// player's dog once FAMILIARIPATHY is complete. Anything else shows a bar only when the
		/// player carries a Creepy Stone Face and this is not the player; an ordinary rat seen by a
		/// player without the stone gives false.
		/// </summary>
		public virtual bool isHealthBarShown()
		{
			if (this.effects.findEffect(Effects.OOGLED) == null && !(this is King) && !(this is Boss) && !this.isQuestBoss()) {
				if (!this.isPlayerDog() || !Achievements.isCompleted(Heritage.FAMILIARIPATHY, false)) {
					return Singletons.player != null && this != Singletons.player && Singletons.player.getItemArray().getFirstItem("Creepy Stone Face", false) != null;
				}
			}
			return true;
		}

		public bool isShapeshifted()
		{
			return isWolfForm() || isBearForm();
		}

		/// <summary>
		/// Case-insensitive only on this creature's side: the name is lowercased but the argument
		/// is not, so callers pass lowercase text. It is a substring test, so "Giant rat" matches
		/// "rat", as does any name containing that text.
		/// </summary>
		public bool isInstanceOf(string type)
		{
			if (this.name != null && type != null && this.name.ToLower().IndexOf(type) >= 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// True when there is no dialogue at all, or when the dialogue has moved to an entry other
		/// than "intro"; a dialogue with no entry yet gives false.
		/// </summary>
		public bool isDialogueShown()
		{
			if (this.dialogue == null || (this.dialogue.getEntry() != null && this.dialogue.getEntry().CompareTo("intro") != 0)) {
				return true;
			}
			return false;
		}

		public string getID()
		{
			return this.id;
		}

		public CreatureType getType()
		{
			return this.type;
		}

		public string getName()
		{
			return this.name;
		}

		/// <summary>
		/// Three cases in order: an invisible creature is shown to everyone but itself as a generic
		/// invisible creature; a KNOWN creature with dialogue shows its alias as stored, without
		/// lookup; otherwise the internal name is localised.
		/// </summary>
		public virtual string getLocalizedName()
		{
			if (this.isInvisible() && Singletons.player != this) {
				return Localization.getString(StrCat.CreatureNames, "Invisible creature");
			}
			if (this.isKnown() && this.dialogue != null) {
				return this.dialogue.getAlias();
			}
			return Localization.getString(StrCat.CreatureNames, this.name);
		}

		/// <summary>
		/// The player is always "you"/"You", and a known alias is returned as is. Otherwise the
		/// localised article is prefixed to the lowercased name; if the uppercase article localises
		/// to empty, the whole name is uppercased instead.
		/// </summary>
		public virtual string getTheName(bool uppercase)
		{
			if (Singletons.player == this) {
				if (uppercase) {
					return Localization.getString(StrCat.Grammar, "You");
				}
				return Localization.getString(StrCat.Grammar, "you");
			}
			if (this.isKnown() && this.dialogue != null) {
				return this.dialogue.getAlias();
			}
			if (uppercase) {
				string res = Localization.getString(StrCat.Grammar, "The");
				if (res != null && res.Length > 0) {
					return res + " " + this.getLocalizedName().ToLower();
				}
				return this.getLocalizedName().ToUpper();
			}
			return Localization.getString(StrCat.Grammar, "the") + " " + this.getLocalizedName().ToLower();
		}

		/// <summary>
		/// Picks an indefinite article from the first character of the localised name, tested only
		/// against uppercase A, E, I, O and U: "Orc" gives "an orc", while a name starting with a
		/// lowercase or accented vowel gets "a". Dead non-player creatures get corpse wording, the
		/// player gets "you", known creatures their alias. If the localised article is empty the
		/// bare lowercased name is returned; a null or empty name is returned unchanged.
		/// </summary>
		public virtual string getPrefixedName(bool uppercase)
		{
			string name = this.getLocalizedName();
			if (name != null && name.Length > 0) {
				if (this.health <= 0 && Singletons.player != this) {
					if (this.isKnown() && this.dialogue != null) {
						return Localization.getString(StrCat.CreatureNames, "the corpse of %s", new object[] { this.dialogue.getAlias() });
					}
					return Localization.getString(StrCat.CreatureNames, "a dead %s", new object[] { name.ToLower() });
				}
				// The article is chosen before the player and alias checks, but only used when
				// neither of them returns.
				char[] vowels = { 'A', 'E', 'I', 'O', 'U' };
				string aan = uppercase ? Localization.getString(StrCat.Grammar, "A") : Localization.getString(StrCat.Grammar, "a");
				for (int i = 0; i < vowels.Length; i++) {
					if (name[0] == vowels[i]) {
						aan = uppercase ? Localization.getString(StrCat.Grammar, "An") : Localization.getString(StrCat.Grammar, "an");
						break;
					}
				}
				if (Singletons.player == this) {
					if (!uppercase) {
						return Localization.getString(StrCat.Grammar, "you");
					}
					return Localization.getString(StrCat.Grammar, "You");
				}
				if (this.isKnown() && this.dialogue != null) {
					return this.dialogue.getAlias();
				}
				if (aan.Length > 0) {
					return aan + " " + name.ToLower();
				}
				return name.ToLower();
			}
			return name;
		}

		public int getX()
		{
			return this.x;
		}

		public int getY()
		{
			return this.y;
		}

		public Location getLocation()
		{
			return new Location(this.x, this.y);
		}

		public int getHealth()
		{
			return this.health;
		}

		/// <summary>
		/// result = base stamina + mod*mul (only when mod is positive) + mul*getHealthMultiplier +
		/// getStaminaModifier - mod, where mod is the base stamina modifier plus difficulty.
		/// Example with stamina 10, mod 1, mul 3, health multiplier 2 and stamina modifier 3: 10 +
		/// 3 + 6 + 3 - 1 = 21. A negative mod adds nothing in the first step, and subtracting it at
		/// the end adds it back.
		/// </summary>
		public virtual int getMaxHealth()
		{
			int result = this.abilities[2].value;
			int mod = this.abilities[2].getModifier() + this.getDifficultyModifier();
			int mul = this.getBaseHealthMultiplier();
			if (mod > 0) {
				result += mod * mul;
			}
			result += mul * this.getHealthMultiplier();
			result += this.getStaminaModifier() - mod;
			return result;
		}

		public int getEnergy()
		{
			return this.energy;
		}

		/// <summary>
		/// Starts at MIN_ENERGY, adds the base stamina modifier plus difficulty only when that
		/// modifier is positive, then adds equipment and effect energy, capped at MAX_ENERGY.
		/// Example: modifier 2, difficulty 0, energy bonus 1 gives 3 + 2 + 1 = 6. There is no
		/// floor, so negative energy bonuses can push it below MIN_ENERGY.
		/// </summary>
		public int getMaxEnergy()
		{
			int result = MIN_ENERGY;
			if (this.abilities[2].getModifier() > 0) {
				result += this.abilities[2].getModifier() + this.getDifficultyModifier();
			}
			result += this.getEnergyModifier();
			if (result > MAX_ENERGY) {
				result = MAX_ENERGY;
			}
			return result;
		}

		public int getManaShield()
		{
			// Shield points are current energy times the shielding ring factor, so with no such
			// ring (factor 0) there is no shield; adjustHealth spends energy at this same ratio.
			return this.equipment.getRingOfShieldingModifier() * this.getEnergy();
		}

		public int getMaxManaShield()
		{
			return this.equipment.getRingOfShieldingModifier() * this.getMaxEnergy();
		}

		public int getHunger()
		{
			return this.hunger;
		}

		public int getHungerLevel()
		{
			// Bands are 360 wide: 0 to 359 gives level 0 and so on up to 2160 to 2519, which gives
			// level 6. Anything outside, including negative counters, reports 7. Example: a
			// counter of 1000 gives 1000 / 360 = 2.
			if (this.hunger >= 360*0 && this.hunger <= 360*7-1) {
				return this.hunger / 360;
			} else {
				return 7;
			}
		}

		public int getThirst()
		{
			return this.thirst;
		}

		public int getThirstLevel()
		{
			// Same banding as hunger: 0 to 2519 maps to levels 0 to 6, anything else to 7.
			if (this.thirst >= 360*0 && this.thirst <= 360*7-1) {
				return this.thirst / 360;
			} else {
				return 7;
			}
		}

		public virtual int getKillExp()
		{
			return this.killExp;
		}

		public int getImageIndex()
		{
			return this.imageIndex;
		}

		public Sound getMoveSound()
		{
			return this.moveSound;
		}

		public ShirtColor getShirtColor()
		{
			return this.shirtColor;
		}

		public HairStyle getHairStyle()
		{
			return this.hairStyle;
		}

		public HairColor getHairColor()
		{
			return this.hairColor;
		}

		public CloakColor getCloakColor()
		{
			return this.cloakColor;
		}

		public long getProperties()
		{
			return this.properties;
		}

		public bool getProperty(long property)
		{
			// True if any bit of the given mask is set, so a combined mask asks "any of these".
			return (this.properties & property) > 0;
		}

		/// <summary>
		/// Size predicates ignore the stored bits while polymorphed, when only isSmall reports
		/// true; getSizeModifier then gives -1 whatever the real size.
		/// </summary>
		public virtual bool isTiny()
		{
			if (!this.isPolymorphed()) {
				return (this.properties & TINY) > 0;
			}
			return false;
		}

		public virtual bool isSmall()
		{
			if (!this.isPolymorphed()) {
				return (this.properties & SMALL) > 0;
			}
			return true;
		}

		public virtual bool isMedium()
		{
			if (!this.isPolymorphed()) {
				return (this.properties & MEDIUM) > 0;
			}
			return false;
		}
		
		public virtual bool isLarge()
		{
			if (!this.isPolymorphed()) {
				// Bear form counts as large even without the LARGE bit.
				return (this.properties & LARGE) > 0 || this.isBearForm();
			}
			return false;
		}

		public virtual bool isHuge()
		{
			if (!this.isPolymorphed()) {
				return (this.properties & HUGE) > 0;
			}
			return false;
		}

		/// <summary>
		/// Forms are always fast; a swarm is fast while it has more than a third of its maximum
		/// health: with max 30 that means health 11 or more. Polymorphed creatures are never fast.
		/// isSlow below ignores polymorph and forms.
		/// </summary>
		public virtual bool isFast()
		{
			if (!this.isPolymorphed()) {
				if (this.isWolfForm() || this.isBearForm()) {
					return true;
				}
				if (this.isSwarm() && this.health > this.getMaxHealth() / 3) {
					return true;
				}
				return (this.properties & FAST) > 0;
			}
			return false;
		}

		public virtual bool isSlow()
		{
			return (this.properties & SLOW) > 0;
		}
		
		/// <summary>
		/// While polymorphed or shapeshifted a creature always counts as a beast and never as a
		/// daemon, humanoid or undead, which changes the immunities and disarm rules that use these
		/// checks.
		/// </summary>
		public virtual bool isBeast()
		{
			if (!this.isPolymorphed() && !this.isShapeshifted()) {
				return (this.properties & BEAST) > 0;
			}
			return true;
		}
		
		public virtual bool isDaemon()
		{
			if (!this.isPolymorphed() && !this.isShapeshifted()) {
				return (this.properties & DAEMON) > 0;
			}
			return false;
		}
		
		public virtual bool isHumanoid()
		{
			if (!this.isPolymorphed() && !this.isShapeshifted()) {
				return (this.properties & HUMANOID) > 0;
			}
			return false;
		}
		
		public virtual bool isMonster()
		{
			if (!this.isPolymorphed()) {
				// Bear form also counts as a monster, which lifts the +8 cap in the ability
				// modifiers and gives fear immunity.
				return (this.properties & MONSTER) > 0 || this.isBearForm();
			}
			return false;
		}
		
		public virtual bool isUndead()
		{
			if (!this.isPolymorphed() && !this.isShapeshifted()) {
				return (this.properties & UNDEAD) > 0;
			}
			return false;
		}

		public virtual bool isPlayerDog()
		{
			// Requires both "dog" in the internal name and a localised name equal to the localised
			// "Woof"; getLocalizedName returns the alias for known creatures, so it is the alias
			// that gets compared.
			return this.isInstanceOf("dog") && this.getLocalizedName().CompareTo(Localization.getString(StrCat.CreatureNames, "Woof")) == 0;
		}
		
		public virtual bool isMale()
		{
			return (this.properties & FEMALE) == 0;
		}
		
		public virtual bool isFemale()
		{
			return (this.properties & FEMALE) > 0;
		}
		
		public virtual bool isIllusion()
		{
			return (this.properties & ILLUSION) > 0;
		}
		
		public virtual bool isHostile()
		{
			return (this.properties & HOSTILE) > 0;
		}
		
		public virtual bool isFriendly()
		{
			return (this.properties & FRIENDLY) > 0;
		}
		
		public virtual bool isMelee()
		{
			return !this.isRanged() && !this.isCaster();
		}
		
		public virtual bool isRanged()
		{
			return (this.properties & RANGED) > 0;
		}
		
		public virtual bool isCaster()
		{
			return (this.properties & CASTER) > 0;
		}
		
		public virtual bool isHidden()
		{
			return (this.properties & HIDDEN) > 0;
		}
		
		public virtual bool isChatty()
		{
			return (this.properties & CHATTY) > 0;
		}
		
		public virtual bool isKnown()
		{
			return (this.properties & KNOWN) > 0;
		}
		
		public virtual bool isOutOfControl()
		{
			// Any of the controlling mental effects; isImmuneToFear uses nearly the same list.
			return (this.isAfraid() || this.isCharmed() || this.isConfused() ||
					this.isEnvious() || this.isFrenzied() || this.isGreedy() ||
					this.isLustful() || this.isReckless());
		}

		public virtual bool isIncapacitated()
		{
			return this.isDead() || this.isAsleep() || this.isParalysed() ||
				this.isShocked() || this.isStunned();
		}

		/// <summary>
		/// The FREE_TURN bit only grants a second action while the creature is not incapacitated;
		/// conversely missNextTurn reports true for any incapacitated creature whatever the
		/// MISS_TURN bit says.
		/// </summary>
		public virtual bool canActTwice()
		{
			if (!this.isIncapacitated()) {
				return (this.properties & FREE_TURN) > 0;
			}
			return false;
		}
		
		public virtual bool missNextTurn()
		{
			if (!this.isIncapacitated()) {
				return (this.properties & MISS_TURN) > 0;
			}
			return true;
		}
		
		public virtual bool canBlock()
		{
			return (this.properties & CAN_BLOCK) > 0;
		}
		
		public virtual bool canDodge()
		{
			return (this.properties & CAN_DODGE) > 0;
		}
		
		public virtual bool canParry()
		{
			return (this.properties & CAN_PARRY) > 0;
		}
		
		public virtual bool isLeftCloak()
		{
			return (this.properties & LEFT_CLOAK) > 0;
		}
		
		public virtual bool isRightCloak()
		{
			return (this.properties & RIGHT_CLOAK) > 0;
		}
		
		public virtual bool isCloaked()
		{
			return (this.properties & CLOAKED) > 0;
		}
		
		public virtual bool hasFaceCover()
		{
			return (this.properties & FACE_COVER) > 0;
		}
		
		public virtual bool isDeadened()
		{
			return (this.properties & DEADENED) > 0;
		}
		
		public virtual bool isImmobile()
		{
			return (this.properties & IMMOBILE) > 0;
		}
		
		public virtual bool isEthereal()
		{
			return (this.properties & ETHEREAL) > 0 || this.equipment.isEthereal();
		}
		
		public virtual bool isStrider()
		{
			return (this.properties & STRIDER) > 0;
		}
		
		public virtual bool isWinged()
		{
			return (this.properties & WINGED) > 0;
		}
		
		public virtual bool isSwarm()
		{
			return (this.properties & SWARM) > 0;
		}
		
		public virtual bool isSentry()
		{
			return (this.properties & SENTRY) > 0;
		}
		
		public virtual bool isElemental()
		{
			return (this.properties & ELEMENTAL) > 0;
		}
		
		public virtual bool hasDamageAura()
		{
			// Intrinsic aura bits or an amulet effect queried with the CAN_PARRY value both count;
			// the boolean passed to hasAmuletEffect is false here and true in getDamageAuraRadius.
			return (this.properties & AURA_MASK) > 0 || this.equipment.hasAmuletEffect(CAN_PARRY, false);
		}
		
		public virtual int getDamageAuraRadius()
		{
			// 0 without any aura; 2 for a monster with an intrinsic aura bit, or when
			// hasAmuletEffect answers true for the stricter query; 1 otherwise.
			if (this.hasDamageAura()) {
				if ((this.isMonster() && (this.properties & AURA_MASK) > 0) || this.equipment.hasAmuletEffect(CAN_PARRY, true)) {
					return 2;
				}
				return 1;
			}
			return 0;
		}

		public virtual bool hasFireAura()
		{
			// Element auras are suppressed for illusions and polymorphed creatures even when the
			// bit or equipment grants them, which also removes the immunities based on them.
			return !this.isIllusion() && !this.isPolymorphed() && ((this.properties & FIRE_AURA) > 0 || this.equipment.hasFireAura());
		}

		public virtual bool hasFrostAura()
		{
			return !this.isIllusion() && !this.isPolymorphed() && ((this.properties & FROST_AURA) > 0 || this.equipment.hasFrostAura());
		}

		public virtual bool hasShockAura()
		{
			return !this.isIllusion() && !this.isPolymorphed() && ((this.properties & SHOCK_AURA) > 0 || this.equipment.hasShockAura());
		}

		public virtual bool hasPoisonAura()
		{
			return !this.isIllusion() && !this.isPolymorphed() && ((this.properties & POISON_AURA) > 0 || this.equipment.hasPoisonAura());
		}
		
		public virtual bool hasDiseaseAura()
		{
			return !this.isIllusion() && !this.isPolymorphed() && ((this.properties & DISEASE_AURA) > 0 || this.equipment.hasDiseaseAura());
		}
		
		public virtual bool isCharming()
		{
			return (this.properties & CHARMING) > 0;
		}
		
		public virtual bool hasLifeLeeched()
		{
			return (this.properties & LIFE_LEECHED) > 0;
		}
		
		public virtual bool isWolfForm()
		{
			return (this.properties & WOLF_FORM) > 0;
		}
		
		public virtual bool isBearForm()
		{
			return (this.properties & BEAR_FORM) > 0;
		}
		
		public virtual bool isQuickMoving()
		{
			return (this.properties & QUICK_MOVE) > 0;
		}
		
		public virtual bool isQuickShooting()
		{
			return (this.properties & QUICK_SHOOT) > 0;
		}
		
		public virtual bool isSummoned()
		{
			return (this.properties & SUMMONED) > 0;
		}
		
		public virtual bool isChameleon()
		{
			return (this.properties & CHAMELEON) > 0;
		}
		
		public virtual bool isDetonator()
		{
			return (this.properties & DETONATOR) > 0;
		}
		
		public virtual bool isQuestBoss()
		{
			return (this.properties & QUEST_BOSS) > 0;
		}

		public int getRegenerationModifier()
		{
			// Half the base stamina modifier, rounded down, and 0 when that modifier is not
			// positive: 5 gives 2 and 1 gives 0. Used for ring, pack and undead healing amounts.
			if (this.abilities[2].getModifier() > 0) {
				return this.abilities[2].getModifier() / 2;
			}
			return 0;
		}

		private int getDifficultyModifier()
		{
			// Gives +1 to every non-player creature in heroic mode once the player is at maximum
			// level; it reads Singletons.player's level, so a player must exist for heroic checks.
			// The bonus feeds abilities, resistances, health and energy.
			if (this != Singletons.player && Singletons.isHeroic() && Singletons.player.getLevel() == Experience.MAX_LEVEL) {
				return 1;
			}
			return 0;
		}

		public int getStrength()
		{
			return this.abilities[0].value;
		}

		public int getModifiedStrength()
		{
			// The player gets +1 strength in bear form once THATS_GRIZZLY is complete;
			// getModifiedAgility does the same for wolf form with LUPINE_GRACE.
			int bear;
			if (this == Singletons.player && this.isBearForm() && Achievements.isCompleted(Heritage.THATS_GRIZZLY, false)) {
				bear = 1;
			} else {
				bear = 0;
			}
			// Sum of base value, difficulty, equipment, effects, hunger penalty and form bonus.
			return this.abilities[0].value + this.getDifficultyModifier() + this.equipment.getStrength() + this.effects.getStrength() + this.getHungerModifier() + bear;
		}

		/// <summary>
		/// Values below 2 give -5, otherwise value - 7, and non-monsters are capped at +8. Example:
		/// 12 gives 5; 17 gives 10, which becomes 8 unless the creature is a monster. The other
		/// three modifier methods use the same rule.
		/// </summary>
		public int getStrengthModifier()
		{
			int value = this.getModifiedStrength();
			int mod;
			if (value < 2) {
				mod = -5;
			} else {
				mod = value - 7;
			}
			if (this.isMonster() || mod <= 8) {
				return mod;
			}
			return 8;
		}

		public int getAgility()
		{
			return this.abilities[1].value;
		}

		public int getModifiedAgility()
		{
			int wolf;
			if (this == Singletons.player && this.isWolfForm() && Achievements.isCompleted(Heritage.LUPINE_GRACE, false)) {
				wolf = 1;
			} else {
				wolf = 0;
			}
			return this.abilities[1].value + this.getDifficultyModifier() + this.equipment.getAgility() + this.effects.getAgility() + this.getHungerModifier() + wolf;
		}

		public int getAgilityModifier()
		{
			int value = this.getModifiedAgility();
			int mod;
			if (value < 2) {
				mod = -5;
			} else {
				mod = value - 7;
			}
			if (this.isMonster() || mod <= 8) {
				return mod;
			}
			return 8;
		}

		public int getStamina()
		{
			return this.abilities[2].value;
		}

		public int getModifiedStamina()
		{
			return this.abilities[2].value + this.getDifficultyModifier() + this.equipment.getStamina() + this.effects.getStamina() + this.getHungerModifier();
		}

		public int getStaminaModifier()
		{
			int value = this.getModifiedStamina();
			int mod;
			if (value < 2) {
				mod = -5;
			} else {
				mod = value - 7;
			}
			if (this.isMonster() || mod <= 8) {
				return mod;
			}
			return 8;
		}

		public int getCharisma()
		{
			return this.abilities[3].value;
		}

		public int getModifiedCharisma()
		{
			return this.abilities[3].value + this.getDifficultyModifier() + this.equipment.getCharisma() + this.effects.getCharisma() + this.getHungerModifier();
		}

		public int getCharismaModifier()
		{
			int value = this.getModifiedCharisma();
			int mod;
			if (value < 2) {
				mod = -5;
			} else {
				mod = value - 7;
			}
			if (this.isMonster() || mod <= 8) {
				return mod;
			}
			return 8;
		}

		/// <summary>
		/// Each base resistance getter adds 1 for the player when the matching heritage achievement
		/// is complete; the modified versions add difficulty, equipment (told whether the hit is
		/// critical) and effects on top.
		/// </summary>
		public virtual int getPhysicalResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.HEROES_OF_HALLWOOD, false)) {
				return this.resistances[0].value + 1;
			}
			return this.resistances[0].value;
		}

		public virtual int getModifiedPhysicalResistance(bool critical)
		{
			return this.getPhysicalResistance() + this.getDifficultyModifier() + this.equipment.getPhysicalResistance(critical) + this.effects.getPhysicalResistance();
		}

		public virtual int getFireResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.FIRE_RESISTANT, false)) {
				return this.resistances[1].value + 1;
			}
			return this.resistances[1].value;
		}

		public virtual int getModifiedFireResistance(bool critical)
		{
			return this.getFireResistance() + this.getDifficultyModifier() + this.equipment.getFireResistance(critical) + this.effects.getFireResistance();
		}

		public virtual int getFrostResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.FROST_RESISTANT, false)) {
				return this.resistances[2].value + 1;
			}
			return this.resistances[2].value;
		}

		public virtual int getModifiedFrostResistance(bool critical)
		{
			return this.getFrostResistance() + this.getDifficultyModifier() + this.equipment.getFrostResistance(critical) + this.effects.getFrostResistance();
		}

		public virtual int getShockResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.SHOCK_RESISTANT, false)) {
				return this.resistances[3].value + 1;
			}
			return this.resistances[3].value;
		}

		public virtual int getModifiedShockResistance(bool critical)
		{
			return this.getShockResistance() + this.getDifficultyModifier() + this.equipment.getShockResistance(critical) + this.effects.getShockResistance();
		}

		public virtual int getPoisonResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.POISON_RESISTANT, false)) {
				return this.resistances[4].value + 1;
			}
			return this.resistances[4].value;
		}

		public virtual int getModifiedPoisonResistance(bool critical)
		{
			return this.getPoisonResistance() + this.getDifficultyModifier() + this.equipment.getPoisonResistance(critical) + this.effects.getPoisonResistance();
		}

		public virtual int getDiseaseResistance()
		{
			if (this == Singletons.player && Achievements.isCompleted(Heritage.DISEASE_RESISTANT, false)) {
				return this.resistances[5].value + 1;
			}
			return this.resistances[5].value;
		}

		public virtual int getModifiedDiseaseResistance(bool critical)
		{
			return this.getDiseaseResistance() + this.getDifficultyModifier() + this.equipment.getDiseaseResistance(critical) + this.effects.getDiseaseResistance();
		}

		public virtual Experience getExperience()
		{
			return this.experience;
		}

		public virtual int getAbilityChoices()
		{
			return this.experience.getAbilityChoices();
		}

		public virtual int getTalentChoices()
		{
			// A known QUEST_BOSS talent bit adds one extra choice; effects that count as talents
			// are added as well.
			if (this.isTalentKnown(QUEST_BOSS)) {
				return this.experience.getTalentChoices() + this.effects.countTalentEffects() + 1;
			}
			return this.experience.getTalentChoices() + this.effects.countTalentEffects();
		}

		public int getLevel()
		{
			return this.experience.getLevel();
		}

		public int getLevelModifier()
		{
			// Level divided by 4, rounded down: levels 1 to 3 give 0, level 8 gives 2;
			// initEverything adds it to equipment rolls.
			return this.experience.getLevel() / 4;
		}

		/// <summary>
		/// Creatures here know every scroll and potion; the methods are virtual so a subclass can
		/// narrow this.
		/// </summary>
		public virtual bool isScrollKnown(long scroll)
		{
			return true;
		}

		public virtual bool isPotionKnown(long potion)
		{
			return true;
		}

		public virtual bool isSpellKnown(long spell)
		{
			// Spells granted by equipment count as known as well as the learned mask.
			return this.knownSpells.contains(spell) || this.equipment.isSpellKnown(spell);
		}

		/// <summary>
		/// Rules apply in order: polymorph blocks active talents; wolf and bear form each use a
		/// fixed table and return false for every other talent, even learned ones; four effects
		/// each grant one talent bit; otherwise the learned mask decides. Example: a level 7
		/// wolf-form creature knows the FAST and MONSTER entries and CAN_DODGE, but not FREE_TURN,
		/// which needs level 9.
		/// </summary>
		public virtual bool isTalentKnown(long talent)
		{
			if (this.isPolymorphed() && Talents.isActiveTalent(talent)) {
				return false;
			}

			if (this.isWolfForm()) {
				switch (talent) {
				case FAST:
					return this.getLevel() >= 3;
				case MONSTER:
					return this.getLevel() >= 6;
				case FREE_TURN:
					return this.getLevel() >= 9;
				case KNOWN:
					return this.getLevel() >= 12;
				case CAN_DODGE:
					return true;
				case LEFT_CLOAK:
					return this.knownTalents.contains(talent);
				default:
					break;
				}
				return false;
			}

			if (this.isBearForm()) {
				switch (talent) {
				case FAST:
					return this.getLevel() >= 3;
				case SLOW:
					return this.getLevel() >= 6;
				case MISS_TURN:
					return this.getLevel() >= 9;
				case KNOWN:
					return this.getLevel() >= 12;
				case CAN_PARRY:
					return true;
				case LEFT_CLOAK:
					return this.knownTalents.contains(talent);
				default:
					break;
				}
				return false;
			}

			if (talent == UNDEAD && this.effects.findEffect(Effects.LITERATE) != null) {
				return true;
			}

			if (talent == KNOWN && this.effects.findEffect(Effects.INFORMED) != null) {
				return true;
			}

			if (talent == MISS_TURN && this.effects.findEffect(Effects.FEARLESS) != null) {
				return true;
			}

			if (talent == CAN_DODGE && this.effects.findEffect(Effects.BESTIAL) != null) {
				return true;
			}

			return this.knownTalents.contains(talent);
		}

		public Spells getKnownSpells()
		{
			return this.knownSpells;
		}

		public Talents getKnownTalents()
		{
			return this.knownTalents;
		}

		public int getNumberOfKnownSpells()
		{
			return this.knownSpells.getBitCount();
		}

		public int getNumberOfKnownTalents()
		{
			// The QUEST_BOSS bit in the talent mask is not counted as a talent: with 5 set bits
			// including it plus 1 talent effect the result is 5, and the subtraction never goes
			// below 0.
			if (this.knownTalents.contains(QUEST_BOSS)) {
				int amount = this.knownTalents.getBitCount() + this.effects.countTalentEffects();
				if (amount > 0) {
					return amount - 1;
				}
				return 0;
			}
			return this.knownTalents.getBitCount() + this.effects.countTalentEffects();
		}

		/// <summary>
		/// Counts stacked haste sources: each HASTENED effect, each ring slot holding an unblessed
		/// ring with the UNDEAD effect bit, and an amulet with the BEAST effect bit. startTurn
		/// rolls free turns from the same sources.
		/// </summary>
		public int getNumberOfHasteEffects()
		{
			int count = this.effects.countEffects(Effects.HASTENED);
			Item item;

			item = this.equipment.getItem(Equipment.RING_1);
			if (item != null && item is Ring) {
				Ring ring = (Ring)item;
				if (((ring.getEffect() & UNDEAD) > 0) && !ring.isBlessed()) {
					count++;
				}
			}

			item = this.equipment.getItem(Equipment.RING_2);
			if (item != null && item is Ring) {
				Ring ring = (Ring)item;
				if (((ring.getEffect() & UNDEAD) > 0) && !ring.isBlessed()) {
					count++;
				}
			}

			item = this.equipment.getItem(Equipment.AMULET);
			if (item != null && item is Amulet) {
				Amulet amulet = (Amulet)item;
				if ((amulet.getEffect() & BEAST) > 0) {
					count++;
				}
			}

			return count;
		}

		public Equipment getEquipment()
		{
			return this.equipment;
		}

		public ItemArray getItemArray()
		{
			return this.itemArray;
		}

		public bool isMerchant()
		{
			return this.merchandise != null;
		}

		public ItemArray getMerchandise()
		{
			return this.merchandise;
		}

		public Dialogue getDialogue()
		{
			return this.dialogue;
		}

		public Effects getEffects()
		{
			return this.effects;
		}

		public Target getTarget()
		{
			return this.target;
		}

		public int getCastRadius()
		{
			// 8 while channeling, with the RANGED talent or under DIVINE_REACH; otherwise spells
			// only reach adjacent targets.
			if (this.isChanneling() || this.isTalentKnown(RANGED) || this.effects.findEffect(Effects.DIVINE_REACH) != null) {
				return 8;
			}
			return 1;
		}

		public int getLightRadius()
		{
			// && binds tighter than ||: the player always gets light, others only if alive (or
			// huge) and not invisible; a dead, non-huge creature or an invisible one gives 0. The
			// HIDDEN talent or being on fire adds 1.
			if ((this.health > 0 || this.isHuge()) && !this.isInvisible() || Singletons.player == this)
			{
				if (this.isTalentKnown(HIDDEN) || this.isAffectedBy(Effects.ON_FIRE)) {
					return this.equipment.getLightRadius() + this.effects.getLightRadius() + this.lightRadius + 1;
				}
				return this.equipment.getLightRadius() + this.effects.getLightRadius() + this.lightRadius;
			}
			return 0;
		}

		public int getSearchRadius()
		{
			// Base search radius is 1 plus equipment and effects, 2 with the KNOWN talent.
			if (this.isTalentKnown(KNOWN)) {
				return this.equipment.getSearchRadius() + this.effects.getSearchRadius() + 2;
			}
			return this.equipment.getSearchRadius() + this.effects.getSearchRadius() + 1;
		}

		public int getAggroRadius()
		{
			// 32 once this creature is an enemy of the player, 16 if it has any other enemies,
			// otherwise 8 for humanoids and 6 for the rest. handleHatefulAura also uses this as
			// its reach.
			if (!this.isEnemy(Singletons.player)) {
				if (this.getEnemyCount() <= 0) {
					if (!this.isHumanoid()) {
						return 6;
					}
					return 8;
				}
				return 16;
			}
			return 32;
		}

		public int getAttackRadius()
		{
			return getAttackRadius(false);
		}

		/// <summary>
		/// Ranged weapons reach 8 only with matching ammunition in the offhand slot, polearms 2,
		/// thrown weapons 5, anything else 0. When print is set, failures play a sound and log why.
		/// </summary>
		public int getAttackRadius(bool print)
		{
			Item item = this.getMainHandItem();
			if (item != null && item is Weapon) {
				Weapon weapon = (Weapon)item;
				if (weapon.isRanged()) {
					item = this.equipment.getOffhandItem();
					if (item != null && item is Arrow) {
						Arrow arrow = (Arrow)item;
						if (weapon.arrowsMatch(arrow)) {
							return 8;
						}
					}
					if (print) {
						SoundDefines.playSound(Sound.CantUse, null, null);
						if (weapon.usesArrows()) {
							Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You need to equip arrows to shoot with that weapon."), false);
						} else if (weapon.usesBolts()) {
							Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You need to equip bolts to shoot with that weapon."), false);
						}
					}
					return 0;
				} else if (weapon.isPolearm()) {
					return 2;
				} else if (weapon.isThrown()) {
					return 5;
				}
				return 0;
			} else if (print) {
				SoundDefines.playSound(Sound.CantUse, null, null);
				Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You can't attack at range without a ranged weapon."), false);
			}
			return 0;
		}

		public int getWeightModifier()
		{
			return this.equipment.getWeightModifier();
		}

		public bool isEquipped(Item item)
		{
			return this.equipment.isEquipped(item);
		}

		public bool isEquipped(string item)
		{
			return this.equipment.isEquipped(item);
		}

		/// <summary>
		/// While shapeshifted, the four weapon slots report the natural weapon (main hand) or
		/// nothing (offhand) instead of the stored items, which stay equipped underneath.
		/// </summary>
		public Item getEquippedItem(int slot)
		{
			if (isShapeshifted()) {
				if (slot == Equipment.PRI_MH || slot == Equipment.SEC_MH) {
					return getMainHandItem();
				} else if (slot == Equipment.PRI_OH || slot == Equipment.SEC_OH) {
					return getOffhandItem();
				}
			}
			return this.equipment.getItem(slot);
		}

		public virtual Item getMainHandItem()
		{
			// Polymorph returns a shared static weapon object, while both forms build a new bite
			// on each call, so changes made to a form's bite do not persist between calls.
			if (this.isPolymorphed()) {
				return Weapon.INFECTIOUS_BITE;
			}
			if (this.isWolfForm()) {
				Weapon bite = new Weapon(Weapon.FEROCIOUS_BITE);
				// Enchant bits are distinct powers of two, so += here sets them like |=; each form
				// can add one talent bit and one heritage bit.
				long enchant = 0;
				if (this.isTalentKnown(LEFT_CLOAK)) {
					enchant += RIGHT_CLOAK;
				}
				if (this == Singletons.player && Achievements.isCompleted(Heritage.VAMPIRIC_BITE, false)) {
					enchant += HUMANOID;
				}
				bite.setEnchant(enchant);
				return bite;
			}
			if (this.isBearForm()) {
				Weapon bite = new Weapon(Weapon.FEROCIOUS_BITE);
				long enchant = 0;
				if (this.isTalentKnown(LEFT_CLOAK)) {
					enchant += RIGHT_CLOAK;
				}
				if (this == Singletons.player && Achievements.isCompleted(Heritage.URSUS_HORRIBILIS, false)) {
					enchant += MISS_TURN;
				}
				bite.setEnchant(enchant);
				return bite;
			}
			return this.equipment.getMainHandItem();
		}

		public virtual Item getOffhandItem()
		{
			if (this.isPolymorphed() || this.isShapeshifted()) {
				return null;
			}
			return this.equipment.getOffhandItem();
		}

		/// <summary>
		/// Set pieces do not count while polymorphed or shapeshifted, which switches off set
		/// bonuses such as the Arcane cooldown speed-up and Dark Iron healing.
		/// </summary>
		public virtual int getSetItemCount(string name, bool includeHands = false)
		{
			if (this.isPolymorphed() || this.isShapeshifted()) {
				return 0;
			}
			return this.equipment.getSetItemCount(name, includeHands);
		}

		public Item getChanneler()
		{
			return this.channeler;
		}

		public bool isChanneling()
		{
			return this.channeler != null;
		}

		/// <summary>
		/// Sum of the four base ability values, with no equipment or effect bonuses.
		/// </summary>
		public int getAbilityScore()
		{
			return this.abilities[0].value + this.abilities[1].value + this.abilities[2].value + this.abilities[3].value;
		}

		/// <summary>
		/// Returns the larger of the equipment cast limit and a baseline of 2; the Crystal Tear
		/// raises both by one. Example: equipment 1 without the tear gives 2, with it equipment 2
		/// against baseline 3 gives 3. The draconic and infernal versions below start from a
		/// baseline of 0.
		/// </summary>
		public int getMaxCelestialCastModifier()
		{
			int equip = this.equipment.getMaxCastModifier();
			int artifact = 2;
			if (this.itemArray.contains("Crystal Tear of a Maiden")) {
				equip++;
				artifact++;
			}
			if (equip > artifact) {
				return equip;
			}
			return artifact;
		}

		public int getMaxDraconicCastModifier()
		{
			int equip = this.equipment.getMaxCastModifier();
			int artifact = 0;
			if (this.itemArray.contains("Misplaced Dragon Egg")) {
				equip++;
				artifact++;
			}
			if (equip > artifact) {
				return equip;
			}
			return artifact;
		}

		public int getMaxInfernalCastModifier()
		{
			int equip = this.equipment.getMaxCastModifier();
			int artifact = 0;
			if (this.itemArray.contains("Pulsating Daemon's Heart")) {
				equip++;
				artifact++;
			}
			if (equip > artifact) {
				return equip;
			}
			return artifact;
		}

		/// <summary>
		/// Sum of the six base resistance values, without modifiers.
		/// </summary>
		public int getResistanceScore()
		{
			return this.resistances[0].value + this.resistances[1].value + this.resistances[2].value + this.resistances[3].value + this.resistances[4].value + this.resistances[5].value;
		}
		
		public virtual bool isBlessedGhostForm()
		{
			// Anything in the amulet slot is cast to Amulet, so the slot must only hold amulets;
			// an amulet with the HUMANOID effect bit counts only when blessed.
			if (this.equipment.getItem(Equipment.AMULET) != null) {
				Amulet amulet = (Amulet)this.equipment.getItem(Equipment.AMULET);
				if ((amulet.getEffect() & HUMANOID) > 0 && amulet.isBlessed()) {
					return true;
				}
			}
			return (this.properties & ETHEREAL) > 0;
		}

		public bool hasThirdLegEffect(long effect)
		{
			// Only the first "Third Leg of the Imp" in the backpack is checked, and its effect
			// must equal the argument exactly.
			Item item = this.itemArray.getFirstItem("Third Leg of the Imp", false);
			return item != null && item is Charm && ((Charm)item).getEffect() == effect;
		}

		/// <summary>
		/// Checks both hand items as returned by the form-aware getters, so forms and polymorph
		/// hide legendary effects of the stored weapons.
		/// </summary>
		public bool hasLegendaryEffect(string effect)
		{
			if (effect != null) {
				Item item = this.getMainHandItem();
				if (item != null && item is Legendary && ((Legendary)item).hasLegendaryEffect(effect)) {
					return true;
				}
				item = this.getOffhandItem();
				if (item != null && item is Legendary && ((Legendary)item).hasLegendaryEffect(effect)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Tiny -2, small -1, medium or unflagged 0, large 1, huge 2, tested from smallest up so
		/// the first matching flag wins. Polymorphed creatures report only small, giving -1.
		/// </summary>
		public int getSizeModifier()
		{
			if (!this.isTiny()) {
				if (!this.isSmall()) {
					if (!this.isLarge()) {
						if (!this.isHuge()) {
							return 0;
						}
						return 2;
					}
					return 1;
				}
				return -1;
			}
			return -2;
		}

		/// <summary>
		/// Feeds every modified ability: the two worst hunger or thirst states give -2 and the next
		/// ones -1. Changing the band through setHunger or setThirst can lower maximum health as a
		/// result.
		/// </summary>
		public int getHungerModifier()
		{
			int hungerLevel = this.getHungerLevel();
			int thirstLevel = this.getThirstLevel();
			if (hungerLevel == Hunger.FAMISHED || hungerLevel == Hunger.DYING || thirstLevel == Thirst.PARCHED || thirstLevel == Thirst.DYING) {
				return -2;
			}
			if (hungerLevel == Hunger.STARVING || hungerLevel == Hunger.CHOKING || thirstLevel == Thirst.DEHYDRATED || thirstLevel == Thirst.DRENCHED) {
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Equipment plus effects, clamped to 0..5; the success modifier below uses the same clamp.
		/// </summary>
		public int getCriticalFailureModifier()
		{
			int value = this.equipment.getCriticalFailureModifier() + this.effects.getCriticalFailureModifier();
			if (value <= 5) {
				if (value <= 0) {
					return 0;
				}
				return value;
			}
			return 5;
		}

		public int getCriticalSuccessModifier()
		{
			int value = this.equipment.getCriticalSuccessModifier() + this.effects.getCriticalSuccessModifier();
			if (value <= 5) {
				if (value <= 0) {
					return 0;
				}
				return value;
			}
			return 5;
		}

		public int getBaseHealthMultiplier()
		{
			return this.experience.getHealthMultiplier();
		}

		/// <summary>
		/// The player gets +1 while shapeshifted once MONSTER_CHOW is complete; getEnergyModifier
		/// adds the same bonus to energy.
		/// </summary>
		public virtual int getHealthMultiplier()
		{
			int bestial;
			if (this == Singletons.player && this.isShapeshifted() && Achievements.isCompleted(Heritage.MONSTER_CHOW, false)) {
				bestial = 1;
			} else {
				bestial = 0;
			}
			return this.equipment.getHealthMultiplier() + this.effects.getHealthMultiplier() + bestial;
		}

		public int getEnergyModifier()
		{
			int bestial;
			if (this == Singletons.player && this.isShapeshifted() && Achievements.isCompleted(Heritage.MONSTER_CHOW, false)) {
				bestial = 1;
			} else {
				bestial = 0;
			}
			return this.equipment.getEnergyModifier() + this.effects.getEnergyModifier() + bestial;
		}

		/// <summary>
		/// Only with the CAN_BLOCK flag: strength modifier plus effects, clamped into the
		/// equipment's min..max block range. Example: modifier 6 with range 1..4 gives 4.
		/// </summary>
		public int getBlockModifier()
		{
			if (this.canBlock()) {
				int mod = this.getStrengthModifier() + this.effects.getBlockModifier();
				int min = this.equipment.getMinBlockModifier();
				int max = this.equipment.getMaxBlockModifier();
				if (mod < min) {
					return min;
				} else if (mod > max) {
					return max;
				} else {
					return mod;
				}
			}
			return 0;
		}

		/// <summary>
		/// Only with CAN_DODGE: agility modifier plus effects, capped at the equipment maximum; a
		/// result of 0 or less gives 0.
		/// </summary>
		public int getDodgeModifier()
		{
			if (this.canDodge()) {
				int mod = this.getAgilityModifier() + this.effects.getDodgeModifier();
				int max = this.equipment.getMaxDodgeModifier();
				if (mod > max) {
					return max;
				} else if (mod > 0) {
					return mod;
				}
			}
			return 0;
		}

		/// <summary>
		/// Starts from half the agility modifier rounded up (5 gives 3), or the full modifier with
		/// the CHATTY talent bit; effects are added, then the sum is doubled by the ring with the
		/// HUGE effect or the matching Third Leg effect, capped at the equipment maximum. Results
		/// of 0 or less give 0.
		/// </summary>
		public int getParryModifier()
		{
			if (this.canParry()) {
				int mod = (int)Math.Ceiling(this.getAgilityModifier() / 2d);
				if (this.isTalentKnown(CHATTY)) {
					mod = this.getAgilityModifier();
				}
				mod += this.effects.getParryModifier();
				if (this.equipment.isEquipped(Rings.getName(HUGE)) || this.hasThirdLegEffect(HUGE)) {
					mod *= 2;
				}
				int max = this.equipment.getMaxParryModifier();
				if (mod > max) {
					return max;
				} else if (mod > 0) {
					return mod;
				}
			}
			return 0;
		}

		/// <summary>
		/// Invisible creatures get a flat 5. With a shield in hand, the HUMANOID talent bit uses
		/// the same clamp as getBlockModifier, otherwise the shield's minimum block value; without
		/// a shield the result is 0.
		/// </summary>
		public int getDeflectModifier()
		{
			if (this.isInvisible()) {
				return 5;
			}
			Item item = this.getOffhandItem();
			if (item != null && item is Shield) {
				if (this.isTalentKnown(HUMANOID)) {
					int mod = this.getStrengthModifier() + this.effects.getBlockModifier();
					int min = this.equipment.getMinBlockModifier();
					int max = this.equipment.getMaxBlockModifier();
					if (mod < min) {
						return min;
					} else if (mod > max) {
						return max;
					} else {
						return mod;
					}
				}
				return this.equipment.getMinBlockModifier();
			}
			return 0;
		}

		public int getMeleeHitModifier()
		{
			return this.effects.getMeleeHitModifier();
		}

		public int getRangedHitModifier()
		{
			return this.effects.getRangedHitModifier();
		}

		public int getSpellHitModifier()
		{
			return this.effects.getSpellHitModifier();
		}

		public int getHealthRegenModifier()
		{
			return this.getStaminaModifier() + this.effects.getHealthRegenModifier();
		}

		public int getEnergyRegenModifier()
		{
			return this.getStaminaModifier() + this.effects.getEnergyRegenModifier();
		}

		public int getCombinedGoldCoins()
		{
			return this.itemArray.getCombinedGoldCoins();
		}

		protected void setType(CreatureType type)
		{
			this.type = type;
		}

		public void setName(string name)
		{
			// The literal text "null" is treated like a missing name, matching fromXMLNode's
			// handling of ids.
			if (name != null && name.CompareTo("null") != 0) {
				this.name = name;
			} else {
				this.name = null;
			}
		}

		/// <summary>
		/// The field is written before listeners are told, so handlers see the new position; the
		/// player also recentres the area view when it is shown.
		/// </summary>
		public void setX(int x)
		{
			this.x = x;
			if (this == Singletons.player && Singletons.areaAnim.isVisible()) {
				Singletons.areaAnim.setCenterOnCreature(this);
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.LOCATION_CHANGED, this, 0));
		}

		public void setY(int y)
		{
			this.y = y;
			if (this == Singletons.player && Singletons.areaAnim.isVisible()) {
				Singletons.areaAnim.setCenterOnCreature(this);
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.LOCATION_CHANGED, this, 0));
		}

		/// <summary>
		/// Prefer this over setX followed by setY when moving, since it fires a single
		/// LOCATION_CHANGED event with both coordinates already updated.
		/// </summary>
		public void setLocation(int x, int y)
		{
			this.x = x;
			this.y = y;
			if (this == Singletons.player && Singletons.areaAnim.isVisible()) {
				Singletons.areaAnim.setCenterOnCreature(this);
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.LOCATION_CHANGED, this, 0));
		}

		/// <summary>
		/// Low-level writer behind adjustHealth: caps the value at maximum health but sets no lower
		/// bound. Kill handling runs only on the step from positive to 0 or below, so repeated
		/// damage to a dead creature does not repeat it. The HEALTH_MODIFIED event carries the
		/// previous health.
		/// </summary>
		protected void setHealth(int health, string id)
		{
			int health_old = this.health;
			int max_health = this.getMaxHealth();

			if (health != health_old) {
				if (health > max_health) {
					this.health = max_health;
				} else {
					this.health = health;
				}
			}

			if (this.health <= 0 && health_old > 0) {
				// On death the divine shield is removed and both animal forms are dropped, which
				// fires SHAPE_CHANGED.
				this.effects.removeEffect(this.effects.findEffect(Effects.DIVINE_SHIELD));
				this.setWolfForm(false);
				this.setBearForm(false);
				if (id != null) {
					// The killer is looked up by id in the current area, so one that is gone or is
					// this creature gets no experience or credit.
					Creature enemy = Singletons.area.getCreature(id);
					if (enemy != null && enemy != this) {
						// Illusions give no experience, nor do daemons that are under
						// ENSLAVE_DAEMON.
						if (!this.isIllusion()) {
							if (!this.isDaemon() || !this.isAffectedBy(Effects.ENSLAVE_DAEMON)) {
								enemy.gainExperience(this.getKillExp());
							}
						}

						// Achievements and statistics for kills by the player; statistics are
						// skipped in casual mode.
						if (enemy == Singletons.player) {
							if (this.isMonster()) {
								Achievements.setCompleted(Heritage.LEATHER_ARMOUR_SET, true, true);
								if (this.isInstanceOf("demonrat")) {
									Enchants.imbueLegendaryEffect(Challenge.HATEFUL_AURA, Weapon.HATEFUL_AURA);
								}
							}
							if (this.isPlayerDog()) {
								Enchants.imbueLegendaryEffect(Challenge.ZOMBIE_DOG, Weapon.ZOMBIE_DOG);
							}
							if (this.dialogue != null && this.dialogue.getFile() != null && this.dialogue.getFile().CompareTo("npcHumanSoulMate") == 0) {
								Achievements.setCompleted(Challenge.BAD_ROMANCE, true, true);
							}
							Singletons.player.setCompleted(Player.GameEvent.PEACEFUL_HIPPIE_FAILED, true);
							string warrior = Achievements.getWarrior();
							if (warrior != null && warrior.CompareTo(this.id) == 0) {
								Achievements.setCompleted(Challenge.JUST_A_SCRATCH, true, true);
							}
							if (!Singletons.isCasual()) {
								if (this.isInstanceOf("bear") || this.isBearForm()) {
									Statistics.inc(Statistic.SPIRIT_GUIDES, 1);
								}
								if (!this.isInstanceOf("snail") && !this.isCharmed() && !this.isIllusion()) {
									Statistics.inc(Statistic.UNTOUCHABLE_KILLS, 1);
								}
							}
						} else if (enemy.isPlayerDog()) {
							if (this.isInstanceOf("wolf") && !Achievements.isCompleted(Heritage.RARE_BREED, false)) {
								Achievements.setCompleted(Heritage.RARE_BREED, true, true);
								if (this.getEquippedItem(Equipment.RING_1) == null) {
									this.setEquippedItem(Equipment.RING_1, Beast.RARE_BREED_RING);
								}
								this.setTalentKnown(FAST, true);
							}
							if (this.isMonster() && !Achievements.isCompleted(Heritage.EPIC_BREED, false)) {
								Achievements.setCompleted(Heritage.EPIC_BREED, true, true);
								if (this.getEquippedItem(Equipment.RING_2) == null) {
									this.setEquippedItem(Equipment.RING_2, Beast.EPIC_BREED_RING);
								}
								this.setTalentKnown(MISS_TURN, true);
							}
						} else if (enemy is Beast && enemy.isInstanceOf("rat")) {
							if (this.name.CompareTo("Merchant") == 0 ||
							    this.name.CompareTo("Henchman") == 0) {
								int killsRemaining = Statistics.get(Statistic.KILLS_REMAINING) - 1;
								Statistics.set(Statistic.KILLS_REMAINING, killsRemaining);
								if ((killsRemaining == 0) && (!Achievements.isCompleted(Challenge.RAT_LIVES_MATTER))) {
									Achievements.setCompleted(Challenge.RAT_LIVES_MATTER, true, true);
								}
							}
						}
					}
				}
			}

			// Uses the requested health, before capping, so any heal that reaches the maximum
			// triggers these player checks.
			if (health >= max_health && this == Singletons.player) {
				if (Singletons.player.isCompleted(Player.GameEvent.THE_BUBBLE_BOY)) {
					Achievements.setCompleted(Challenge.THE_BUBBLE_BOY, true, true);
				}
				if (Statistics.get(Statistic.LAVA_BATHS_TAKEN) >= 5) {
					Achievements.setCompleted(Challenge.ACNE_TREATMENT, true, true);
				}
				if (Statistics.get(Statistic.TENTACLES_HUGGED) >= 8) {
					Achievements.setCompleted(Challenge.FEELING_SLIMY, true, true);
				}
			}

			// Floating text shows the requested change (health - health_old), not the capped one,
			// and heals show only when the health bar would be shown; the player gets neither.
			if (health != health_old) {
				if (this != Singletons.player) {
					if (health < health_old) {
						ParticleEffects.showBloodSpatter(this.x, this.y);
						Singletons.gameScreen.showCombatText(""+(health - health_old), ColorDefines.WHITE, this.x, this.y, 1000);
					} else if (health > health_old && this.isHealthBarShown()) {
						Singletons.gameScreen.showCombatText("+"+(health - health_old), ColorDefines.GREEN, this.x, this.y, 1500);
					}
				}
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.HEALTH_MODIFIED, this, health_old));
			}
		}

		public void adjustHealth(int value, string id)
		{
			this.adjustHealth(value, id, false);
		}

		/// <summary>
		/// Positive value heals and negative damages; id names the source creature or is null. The
		/// steps run in this order: skaldir rule, mana shield, healing statistics, death-proof,
		/// divine shield, damage side effects, setHealth, hateful aura and finally amulet revival.
		/// The healthDrain flag only decides whether the player's VAMPIRE_DRAINS statistic is
		/// reset.
		/// </summary>
		public void adjustHealth(int value, string id, bool healthDrain)
		{
			// A creature named with "skaldir" alternates by turn parity, and POWER_UP_5 flips
			// which parity applies: on one parity damage becomes healing (-7 heals 7), on the
			// other it is halved toward zero (-7 becomes -3).
			if (this.isInstanceOf("skaldir") && value < 0) {
				if ((!this.getProperty(POWER_UP_5) && Statistics.isEvenTurn()) ||
				    (this.getProperty(POWER_UP_5) && !Statistics.isEvenTurn()))
				{
					if (id != null && id.CompareTo(Singletons.player.getID()) == 0) {
						Singletons.combatLog.println("$6" + Localization.getString(StrCat.AttackLogs, "%s seems to be healed by your attack.", new object[] { this.getLocalizedName() }), false);
					}
					value *= -1;
				} else {
					value /= 2;
				}
			}

			if (value < 0) {
				Rings.handleRingOfShadows(this, Singletons.area.getCreature(id));
				// The shield equals energy times the ring factor. Example with factor 2 and energy
				// 5 (shield 10): damage 6 is absorbed entirely, costing 6 / 2 = 3 energy and no
				// health; damage 12 empties energy and the remaining 2 damage continues below.
				int shield = this.getManaShield();
				if (shield > 0) {
					if (shield + value <= 0) {
						if (this == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your mana shield absorbs some of the damage before you run out of energy."), false);
						} else {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your attack is partially absorbed by a mana shield."), false);
						}
						this.adjustEnergy(-this.getEnergy());
						value += shield;
					} else {
						if (this == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your mana shield absorbs all of the damage."), false);
						} else {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your attack is fully absorbed by a mana shield."), false);
						}
						this.adjustEnergy(value / this.equipment.getRingOfShieldingModifier());
						this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
						ParticleEffects.showPrefab(this.x, this.y, 0, PrefabColor.Divine, PrefabEffect.Effect1, Variation.Default, false);
						return;
					}
				}
			}

			// The player's healing updates statistics; regaining health while shapeshifted, hurt
			// and with enemies counts toward BESTIAL_REGEN.
			if (value > 0 && this == Singletons.player) {
				if (!healthDrain) {
					Statistics.set(Statistic.VAMPIRE_DRAINS, 0);
				}
				if (this.isShapeshifted() && this.health < this.getMaxHealth() && this.enemies.Count > 0) {
					Statistics.inc(Statistic.BESTIAL_REGEN, value);
				}
			}

			if (value != 0) {
				// Death-proof legendaries are handled only when this change would bring health to
				// 0 or below, before the divine shield gets a chance to absorb.
				if (this.health+value <= 0 && this.hasLegendaryEffect(Weapon.DEATH_PROOF)) {
					Amulets.handleDeathProof(this, this.getMainHandItem());
					Amulets.handleDeathProof(this, this.getOffhandItem());
				}
				// The shield absorbs up to duration / 10 + 1 points, at most 36, and loses 10
				// duration per point. Example with duration 50 (absorbs 6): damage 4 is fully
				// absorbed and duration drops to 10; damage 8 exceeds 6, so 2 gets through and the
				// shield is removed.
				Effect divineShield = this.effects.findEffect(Effects.DIVINE_SHIELD);
				if (divineShield != null && value < 0) {
					int regeneration = divineShield.getDuration() / 10 + 1;
					if (regeneration > 36) {
						regeneration = 36;
					}
					int count = Math.Abs(value);
					if (count > regeneration || divineShield.getDuration() - count * 10 <= 0) {
						if (this == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your divine shield absorbs some of the damage before it collapses."), false);
						} else if (id != null && id.CompareTo(Singletons.player.getID()) == 0) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your attack is partially absorbed by some magical effect."), false);
						}
						value += regeneration;
						this.effects.removeEffect(divineShield);
					} else {
						value += regeneration;
						if (this == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your divine shield absorbs all of the damage."), false);
						} else if (id != null && id.CompareTo(Singletons.player.getID()) == 0) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Your attack is fully absorbed by some magical effect."), false);
						}
						divineShield.setDuration(divineShield.getDuration() - count * 10);
						this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
						ParticleEffects.showPrefab(this.x, this.y, 0, PrefabColor.Divine, PrefabEffect.Effect1, Variation.Default, false);
						return;
					}
				}

				// Health before this hit, kept to detect the step into death after setHealth.
				int oldHealth = this.health;
				if (value < 0) {
					SoundDefines.playSound(Sound.LoseHealth, this, null);
					// Any damage clears the current target and breaks sleep; for the player it
					// also stops a full rest, and hits of 25 or more record the attacker id.
					this.setTarget(null);
					if (this == Singletons.player) {
						GameLogic.fullRest = false;
						if (Math.Abs(value) >= 25) {
							Achievements.setWarrior(id);
						}
					}
					// Damage cuts Renewing Touch down to its power level, with a floor of 1 turn.
					Effect renewingTouch = this.effects.findEffect(Effects.RENEWING_TOUCH);
					if (renewingTouch != null) {
						int cap = renewingTouch.getPowerLevel();
						if (cap <= 0) {
							cap = 1;
						}
						if (renewingTouch.getDuration() > cap) {
							renewingTouch.setDuration(cap);
						}
					}
					Effect asleep = this.effects.findEffect(Effects.ASLEEP);
					if (asleep != null) {
						this.effects.removeEffect(asleep);
					}
					Creature creature = Singletons.area.getCreature(id);
					if ((this is King) && creature != null && creature.isPlayerDog()) {
						Achievements.setCompleted(Challenge.DOG_WHISPERER, true, true);
					}
				}

				// setHealth does the capping and kill handling; the hateful aura then spreads the
				// damage actually taken after all absorption.
				this.setHealth(this.health + value, id);
				if (value < 0 && this.hasHatefulAura()) {
					this.handleHatefulAura(-value);
				}

				// Runs only when this hit killed the creature. An amulet with the ILLUSION effect
				// bit restores full health on a D6 roll of 6 and half on a 5; a blessed one
				// re-rolls once after a 1 to 4. setHealth has already handled the kill, so the
				// killer keeps its experience.
				if (this.health <= 0 && oldHealth > 0) {
					Amulet amulet = null;
					if (this.getEquippedItem(Equipment.AMULET) != null) {
						amulet = (Amulet)this.getEquippedItem(Equipment.AMULET);
					}
					if (amulet != null && (amulet.getEffect() & ILLUSION) > 0) {
						int roll = Dice.roll("D6");
						bool blessed = false;
						bool doubleBless = false;
						if (roll == 6) {
							doubleBless = true;
						} else if (roll == 5) {
							blessed = true;
						} else if (amulet.isBlessed()) {
							roll = Dice.roll("D6");
							if (roll == 6) {
								doubleBless = true;
							} else if (roll == 5) {
								blessed = true;
							}
						}
						if (doubleBless) {
							this.setHealth(this.getMaxHealth(), null);
							if (this == Singletons.player) {
								Statistics.inc(Statistic.TIMES_DIED, 1);
								Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You die... but you are saved by %s.", new object[] { amulet.getPrefixedName(false) }), false);
							} else {
								Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s dies... but is saved by some magical effect.", new object[] { this.getTheName(true) }), false);
							}
						} else if (blessed) {
							this.setHealth(this.getMaxHealth() / 2, null);
							if (this == Singletons.player) {
								Statistics.inc(Statistic.TIMES_DIED, 1);
								Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You die... but you are saved by %s.", new object[] { amulet.getPrefixedName(false) }), false);
							} else {
								Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s dies... but is saved by some magical effect.", new object[] { this.getTheName(true) }), false);
							}
						}
					}
					// In bloody club mode the player's deaths play a voice line and the player's
					// kills are counted, with a flag set when the victim is a quest boss.
					if (SoundDefines.isBloodyClub()) {
						if (this == Singletons.player) {
							SoundDefines.playSound(Sound.FpsVoiceDefeat, null, null);
						} else if (id != null && id.CompareTo(Singletons.player.getID()) == 0) {
							GameLogic.killCount++;
							if (this.isQuestBoss()) {
								GameLogic.questBoss = true;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Both rings are dropped and the divine shield removed first, so that shield cannot absorb
		/// the lethal adjustHealth call that follows.
		/// </summary>
		public void killInstantly(string id)
		{
			if ((id != null && id.CompareTo(Singletons.player.getID()) == 0) || this == Singletons.player) {
				ParticleEffects.showBloodSplash(this.x, this.y);
				SoundDefines.playSound(Sound.InstantKill, null, null);
			}
			Actions.dropItem(this, this.getEquippedItem(Equipment.RING_1), false);
			Actions.dropItem(this, this.getEquippedItem(Equipment.RING_2), false);
			Effect divineShield = this.effects.findEffect(Effects.DIVINE_SHIELD);
			if (divineShield != null) {
				this.effects.removeEffect(divineShield);
			}
			this.adjustHealth(-this.health, id);
		}

		/// <summary>
		/// Clamps into 0..getMaxEnergy: with a maximum of 6, a request of 9 stores 6 and a request
		/// of -2 stores 0.
		/// </summary>
		protected void setEnergy(int energy)
		{
			int n = this.getMaxEnergy();
			if (energy > n) {
				this.energy = n;
				return;
			}
			if (energy > 0) {
				this.energy = energy;
				return;
			}
			this.energy = 0;
		}

		/// <summary>
		/// A change of zero is skipped entirely; otherwise ENERGY_MODIFIED carries the energy
		/// before the change.
		/// </summary>
		public void adjustEnergy(int value)
		{
			if (value != 0) {
				int former = this.energy;
				this.setEnergy(this.energy + value);
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.ENERGY_MODIFIED, this, former));
			}
		}

		/// <summary>
		/// Stores the raw counter without clamping. If the band changes, STATUS_CHANGED fires with
		/// 0 (thirst uses 1) and health is trimmed, because the hunger penalty feeds stamina and so
		/// maximum health.
		/// </summary>
		public void setHunger(int hunger)
		{
			int oldHungerLevel = this.getHungerLevel();
			int oldHunger = this.hunger;
			this.hunger = hunger;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.HUNGER_MODIFIED, this, oldHunger));
			if (this.getHungerLevel() != oldHungerLevel) {
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.STATUS_CHANGED, this, 0));
				if (this.health > this.getMaxHealth()) {
					this.adjustHealth(-(this.health - this.getMaxHealth()), null);
				}
			}
		}

		/// <summary>
		/// Places the counter in the middle of the band, level * 360 + 180: level 3 gives 1260,
		/// which getHungerLevel maps back to 3. Levels outside 0..6 are ignored, so level 7 cannot
		/// be set this way.
		/// </summary>
		public void setHungerLevel(int level)
		{
			int oldHunger = this.getHungerLevel();
			if (level >=0 && level <= 6) {
				int hunger = this.hunger;
				this.hunger = level * 360 + 180;
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.HUNGER_MODIFIED, this, hunger));
				if (this.getHungerLevel() != oldHunger) {
					this.processCreatureEvent(new CreatureEvent(CreatureEvent.STATUS_CHANGED, this, 0));
					if (this.health > this.getMaxHealth()) {
						this.adjustHealth(-(this.health - this.getMaxHealth()), null);
					}
				}
			}
		}

		/// <summary>
		/// Same flow as setHunger; the STATUS_CHANGED value 1 marks a thirst change where hunger
		/// uses 0.
		/// </summary>
		public void setThirst(int thirst)
		{
			int oldThirstLevel = this.getThirstLevel();
			int oldThirst = this.thirst;
			this.thirst = thirst;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.THIRST_MODIFIED, this, oldThirst));
			if (this.getThirstLevel() != oldThirstLevel) {
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.STATUS_CHANGED, this, 1));
				if (this.health > this.getMaxHealth()) {
					this.adjustHealth(-(this.health - this.getMaxHealth()), null);
				}
			}
		}

		/// <summary>
		/// Midpoint placement as in setHungerLevel; levels outside 0..6 leave the counter
		/// unchanged.
		/// </summary>
		public void setThirstLevel(int level)
		{
			int oldThirst = this.getThirstLevel();
			if (level >= 0 && level <= 6) {
				int thirst = this.thirst;
				this.thirst = level * 360 + 180;
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.THIRST_MODIFIED, this, thirst));
				if (this.getThirstLevel() != oldThirst) {
					this.processCreatureEvent(new CreatureEvent(CreatureEvent.STATUS_CHANGED, this, 1));
					if (this.health > this.getMaxHealth()) {
						this.adjustHealth(-(this.health - this.getMaxHealth()), null);
					}
				}
			}
		}

		public void setKillExp(int killExp)
		{
			this.killExp = killExp;
		}

		public void setMoveSound(Sound moveSound)
		{
			this.moveSound = moveSound;
		}

		public void setImageIndex(int imageIndex)
		{
			this.imageIndex = imageIndex;
		}

		public void setLightRadius(int lightRadius)
		{
			this.lightRadius = lightRadius;
		}

		/// <summary>
		/// Appearance setters fire EQUIPMENT_CHANGED after storing the value.
		/// </summary>
		public void setShirtColor(ShirtColor shirtColor)
		{
			this.shirtColor = shirtColor;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setHairStyle(HairStyle hairStyle)
		{
			this.hairStyle = hairStyle;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setHairColor(HairColor hairColor)
		{
			this.hairColor = hairColor;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setCloakColor(CloakColor cloakColor)
		{
			this.cloakColor = cloakColor;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		/// <summary>
		/// Replaces the whole mask without events or the side effects of the individual setters
		/// below.
		/// </summary>
		public void setProperties(long properties)
		{
			this.properties = properties;
		}

		public void setProperty(long property, bool state)
		{
			// The mask is applied only when BitDefines.getBit gives a non-negative result for it;
			// otherwise the call does nothing.
			if (Jaldalin.Utils.BitDefines.getBit(property) >= 0) {
				if (state) {
					this.properties |= property;
					return;
				}
				this.properties &= ~property;
			}
		}

		public void setMale(bool state)
		{
			// Male is stored as the absence of FEMALE, so this forwards the inverse and fires the
			// same SHAPE_CHANGED event.
			this.setFemale(!state);
		}

		public void setFemale(bool state)
		{
			if (state) {
				this.properties |= FEMALE;
			} else {
				this.properties &= ~FEMALE;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.SHAPE_CHANGED, this, 0));
		}

		/// <summary>
		/// The plain flag setters from here only flip their bit, fire no event and have no side
		/// effects; the ones that differ are noted where they appear.
		/// </summary>
		public void setTiny(bool state)
		{
			if (state) {
				this.properties |= TINY;
				return;
			}
			this.properties &= ~TINY;
		}

		public void setSmall(bool state)
		{
			if (state) {
				this.properties |= SMALL;
				return;
			}
			this.properties &= ~SMALL;
		}

		public void setMedium(bool state)
		{
			if (state) {
				this.properties |= MEDIUM;
				return;
			}
			this.properties &= ~MEDIUM;
		}

		public void setLarge(bool state)
		{
			if (state) {
				this.properties |= LARGE;
				return;
			}
			this.properties &= ~LARGE;
		}

		public void setHuge(bool state)
		{
			if (state) {
				this.properties |= HUGE;
				return;
			}
			this.properties &= ~HUGE;
		}

		public void setFast(bool state)
		{
			if (state) {
				this.properties |= FAST;
				return;
			}
			this.properties &= ~FAST;
		}

		public void setSlow(bool state)
		{
			if (state) {
				this.properties |= SLOW;
				return;
			}
			this.properties &= ~SLOW;
		}

		public void setBeast(bool state)
		{
			if (state) {
				this.properties |= BEAST;
				return;
			}
			this.properties &= ~BEAST;
		}

		public void setDaemon(bool state)
		{
			if (state) {
				this.properties |= DAEMON;
				return;
			}
			this.properties &= ~DAEMON;
		}

		public void setHumanoid(bool state)
		{
			if (state) {
				this.properties |= HUMANOID;
				return;
			}
			this.properties &= ~HUMANOID;
		}

		public void setMonster(bool state)
		{
			if (state) {
				this.properties |= MONSTER;
				return;
			}
			this.properties &= ~MONSTER;
		}

		public void setUndead(bool state)
		{
			if (state) {
				this.properties |= UNDEAD;
				return;
			}
			this.properties &= ~UNDEAD;
		}

		public void setIllusion(bool state)
		{
			if (state) {
				this.properties |= ILLUSION;
				return;
			}
			this.properties &= ~ILLUSION;
		}

		public void setHostile(bool state)
		{
			if (state) {
				this.properties |= HOSTILE;
				return;
			}
			this.properties &= ~HOSTILE;
		}

		public void setFriendly(bool state)
		{
			if (state) {
				this.properties |= FRIENDLY;
				return;
			}
			this.properties &= ~FRIENDLY;
		}

		public void setRanged(bool state)
		{
			if (state) {
				this.properties |= RANGED;
				return;
			}
			this.properties &= ~RANGED;
		}

		public void setCaster(bool state)
		{
			if (state) {
				this.properties |= CASTER;
				return;
			}
			this.properties &= ~CASTER;
		}

		/// <summary>
		/// Hidden state fires VISIBILITY_CHANGED, since isInvisible and getLightRadius depend on
		/// it.
		/// </summary>
		public void setHidden(bool state)
		{
			if (state) {
				this.properties |= HIDDEN;
			} else {
				this.properties &= ~HIDDEN;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.VISIBILITY_CHANGED, this, 0));
		}

		public void setChatty(bool state)
		{
			if (state) {
				this.properties |= CHATTY;
				return;
			}
			this.properties &= ~CHATTY;
		}

		public void setKnown(bool state)
		{
			if (state) {
				this.properties |= KNOWN;
				return;
			}
			this.properties &= ~KNOWN;
		}

		/// <summary>
		/// Besides the bit, gaining a free turn as the player marks two challenge events as failed
		/// when their spawn events have already happened.
		/// </summary>
		public void setFreeTurn(bool state)
		{
			if (state) {
				this.properties |= FREE_TURN;
				if (this == Singletons.player) {
					if (Singletons.player.isCompleted(Player.GameEvent.STEALER_SPAWNED)) {
						Singletons.player.setCompleted(Player.GameEvent.SHROOMPION_FAILED, true);
					}
					if (Singletons.player.isCompleted(Player.GameEvent.SKALDIR_1_SPAWNED)) {
						Singletons.player.setCompleted(Player.GameEvent.UNDERTAKER_FAILED, true);
					}
				}
			} else {
				this.properties &= ~FREE_TURN;
			}
		}

		public void setMissTurn(bool state)
		{
			if (state) {
				this.properties |= MISS_TURN;
				return;
			}
			this.properties &= ~MISS_TURN;
		}

		public void setBlockState(bool state)
		{
			if (state) {
				this.properties |= CAN_BLOCK;
				return;
			}
			this.properties &= ~CAN_BLOCK;
		}

		public void setDodgeState(bool state)
		{
			if (state) {
				this.properties |= CAN_DODGE;
				return;
			}
			this.properties &= ~CAN_DODGE;
		}

		public void setParryState(bool state)
		{
			if (state) {
				this.properties |= CAN_PARRY;
				return;
			}
			this.properties &= ~CAN_PARRY;
		}

		/// <summary>
		/// LEFT_CLOAK and RIGHT_CLOAK are kept exclusive: setting one clears the other first, which
		/// fires an extra EQUIPMENT_CHANGED from the nested call.
		/// </summary>
		public void setLeftCloak(bool state)
		{
			if (state) {
				if (this.isRightCloak()) {
					this.setRightCloak(false);
				}
				this.properties |= LEFT_CLOAK;
			} else {
				this.properties &= ~LEFT_CLOAK;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setRightCloak(bool state)
		{
			if (state) {
				if (this.isLeftCloak()) {
					this.setLeftCloak(false);
				}
				this.properties |= RIGHT_CLOAK;
			} else {
				this.properties &= ~RIGHT_CLOAK;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setCloaked(bool state)
		{
			if (state) {
				this.properties |= CLOAKED;
			} else {
				this.properties &= ~CLOAKED;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setFaceCover(bool state)
		{
			if (state) {
				this.properties |= FACE_COVER;
			} else {
				this.properties &= ~FACE_COVER;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
		}

		public void setDeadened(bool state)
		{
			if (state) {
				this.properties |= DEADENED;
				return;
			}
			this.properties &= ~DEADENED;
		}

		public void setImmobile(bool state)
		{
			if (state) {
				this.properties |= IMMOBILE;
				return;
			}
			this.properties &= ~IMMOBILE;
		}

		public void setEthereal(bool state)
		{
			if (state) {
				this.properties |= ETHEREAL;
				return;
			}
			this.properties &= ~ETHEREAL;
		}

		public void setStrider(bool state)
		{
			if (state) {
				this.properties |= STRIDER;
				return;
			}
			this.properties &= ~STRIDER;
		}

		public void setWinged(bool state)
		{
			if (state) {
				this.properties |= WINGED;
				return;
			}
			this.properties &= ~WINGED;
		}

		public void setSwarm(bool state)
		{
			if (state) {
				this.properties |= SWARM;
				return;
			}
			this.properties &= ~SWARM;
		}

		public void setSentry(bool state)
		{
			if (state) {
				this.properties |= SENTRY;
				return;
			}
			this.properties &= ~SENTRY;
		}

		public void setElemental(bool state)
		{
			if (state) {
				this.properties |= ELEMENTAL;
				return;
			}
			this.properties &= ~ELEMENTAL;
		}

		public void setFireAura(bool state)
		{
			if (state) {
				this.properties |= FIRE_AURA;
				return;
			}
			this.properties &= ~FIRE_AURA;
		}

		public void setFrostAura(bool state)
		{
			if (state) {
				this.properties |= FROST_AURA;
				return;
			}
			this.properties &= ~FROST_AURA;
		}

		public void setShockAura(bool state)
		{
			if (state) {
				this.properties |= SHOCK_AURA;
				return;
			}
			this.properties &= ~SHOCK_AURA;
		}

		public void setPoisonAura(bool state)
		{
			if (state) {
				this.properties |= POISON_AURA;
				return;
			}
			this.properties &= ~POISON_AURA;
		}

		public void setDiseaseAura(bool state)
		{
			if (state) {
				this.properties |= DISEASE_AURA;
				return;
			}
			this.properties &= ~DISEASE_AURA;
		}

		public void setCharming(bool state)
		{
			if (state) {
				this.properties |= CHARMING;
				return;
			}
			this.properties &= ~CHARMING;
		}

		public void setLifeLeeched(bool state)
		{
			if (state) {
				this.properties |= LIFE_LEECHED;
				return;
			}
			this.properties &= ~LIFE_LEECHED;
		}

		/// <summary>
		/// Shape changes fire SHAPE_CHANGED; wolf and bear form are not made exclusive here, so
		/// callers must clear one when setting the other.
		/// </summary>
		public void setWolfForm(bool state)
		{
			if (state) {
				this.properties |= WOLF_FORM;
			} else {
				this.properties &= ~WOLF_FORM;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.SHAPE_CHANGED, this, 0));
		}

		public void setBearForm(bool state)
		{
			if (state) {
				this.properties |= BEAR_FORM;
			} else {
				this.properties &= ~BEAR_FORM;
			}
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.SHAPE_CHANGED, this, 0));
		}

		public void setQuickMoving(bool state)
		{
			if (state) {
				this.properties |= QUICK_MOVE;
				return;
			}
			this.properties &= ~QUICK_MOVE;
		}

		public void setQuickShooting(bool state)
		{
			if (state) {
				this.properties |= QUICK_SHOOT;
				return;
			}
			this.properties &= ~QUICK_SHOOT;
		}

		public void setSummoned(bool state)
		{
			if (state) {
				this.properties |= SUMMONED;
				return;
			}
			this.properties &= ~SUMMONED;
		}

		public void setChameleon(bool state)
		{
			if (state) {
				this.properties |= CHAMELEON;
				return;
			}
			this.properties &= ~CHAMELEON;
		}

		public void setDetonator(bool state)
		{
			if (state) {
				this.properties |= DETONATOR;
				return;
			}
			this.properties &= ~DETONATOR;
		}

		public void setQuestBoss(bool state)
		{
			if (state) {
				this.properties |= QUEST_BOSS;
				return;
			}
			this.properties &= ~QUEST_BOSS;
		}

		/// <summary>
		/// Each of the four setters fires its own event, so listeners see four separate updates.
		/// </summary>
		public void setAbilities(int strength, int agility, int stamina, int charisma)
		{
			this.setStrength(strength);
			this.setAgility(agility);
			this.setStamina(stamina);
			this.setCharisma(charisma);
		}

		/// <summary>
		/// The Ability object is changed in place; the event carries the old value.
		/// </summary>
		public void setStrength(int value)
		{
			int oldValue = this.abilities[0].value;
			this.abilities[0].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.STRENGTH_MODIFIED, this, oldValue));
		}

		public void setAgility(int value)
		{
			int oldValue = this.abilities[1].value;
			this.abilities[1].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.AGILITY_MODIFIED, this, oldValue));
		}

		/// <summary>
		/// Stamina also fires HEALTH_MODIFIED because maximum health depends on it; current health
		/// is not trimmed here, which finishTurn does at the end of the turn.
		/// </summary>
		public void setStamina(int value)
		{
			int oldValue = this.abilities[2].value;
			this.abilities[2].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.STAMINA_MODIFIED, this, oldValue));
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.HEALTH_MODIFIED, this, this.health));
		}

		public void setCharisma(int value)
		{
			int oldValue = this.abilities[3].value;
			this.abilities[3].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.CHARISMA_MODIFIED, this, oldValue));
		}

		/// <summary>
		/// Six separate setters, each firing its own resistance event with the old value.
		/// </summary>
		public void setResistances(int physical, int fire, int frost, int shock, int poison, int disease)
		{
			this.setPhysicalResistance(physical);
			this.setFireResistance(fire);
			this.setFrostResistance(frost);
			this.setShockResistance(shock);
			this.setPoisonResistance(poison);
			this.setDiseaseResistance(disease);
		}

		public void setPhysicalResistance(int value)
		{
			int oldValue = this.resistances[0].value;
			this.resistances[0].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.PHYSICAL_MODIFIED, this, oldValue));
		}

		public void setFireResistance(int value)
		{
			int oldValue = this.resistances[1].value;
			this.resistances[1].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.FIRE_MODIFIED, this, oldValue));
		}

		public void setFrostResistance(int value)
		{
			int oldValue = this.resistances[2].value;
			this.resistances[2].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.FROST_MODIFIED, this, oldValue));
		}

		public void setShockResistance(int value)
		{
			int oldValue = this.resistances[3].value;
			this.resistances[3].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.SHOCK_MODIFIED, this, oldValue));
		}

		public void setPoisonResistance(int value)
		{
			int oldValue = this.resistances[4].value;
			this.resistances[4].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.POISON_MODIFIED, this, oldValue));
		}

		public void setDiseaseResistance(int value)
		{
			int oldValue = this.resistances[5].value;
			this.resistances[5].value = value;
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.DISEASE_MODIFIED, this, oldValue));
		}

		/// <summary>
		/// The shown experience rule for creatures: the ring of noobery may change the amount
		/// first, then amounts of 0 or less and illusions gain nothing. EXPERIENCE_GAINED carries
		/// the old value, and LEVEL_GAINED fires only when the level actually changes.
		/// </summary>
		public virtual void gainExperience(int value)
		{
			value = this.equipment.getRingOfNooberyValue(value);
			if (value > 0 && !this.isIllusion()) {
				int oldLevel = this.experience.getLevel();
				int oldValue = this.experience.getValue();
				this.experience.setValue(oldValue + value);
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.EXPERIENCE_GAINED, this, oldValue));
				// A non-player creature that levels up re-reads its template for the new level
				// without resetting health, and any spells or talents unlocked by the new level
				// are added; the template is found by the creature's current name.
				if (this.experience.getLevel() != oldLevel) {
					if (!(this is Player)) {
						XMLTree data = this.getCreatureList();
						this.initAbilities(data, this.name, false);
						this.initKnownSpells(data, this.name);
						this.initKnownTalents(data, this.name);
						Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Ding!"), ColorDefines.ORANGE, x, y, (1000));
						// The player's dog gets rewards at levels 3, 6, 9, 12 and 15. Reaching a
						// level unlocks that level's reward once, and if the next reward was
						// unlocked in an earlier game that better item is equipped instead; at
						// level 3 a known WINTER_FUR_COAT replaces the hardened skin.
						if (this.isPlayerDog()) {
							switch (this.experience.getLevel()) {
							case 3:
								if (!Achievements.isCompleted(Heritage.HARDENED_SKIN, false)) {
									Achievements.setCompleted(Heritage.HARDENED_SKIN, true, true);
									this.setEquippedItem(Equipment.ARMOUR, Beast.HARDENED_SKIN);
								}
								if (Achievements.isCompleted(Heritage.WINTER_FUR_COAT, false)) {
									this.setEquippedItem(Equipment.ARMOUR, Beast.WINTER_FUR_COAT);
								}
								if (Achievements.isCompleted(Heritage.RARE_BREED, false)) {
									if (this.getEquippedItem(Equipment.RING_1) == null) {
										this.setEquippedItem(Equipment.RING_1, Beast.RARE_BREED_RING);
									}
									this.setTalentKnown(FAST, true);
								}
								break;
							case 6:
								if (!Achievements.isCompleted(Heritage.WINTER_FUR_COAT, false)) {
									Achievements.setCompleted(Heritage.WINTER_FUR_COAT, true, true);
									this.setEquippedItem(Equipment.ARMOUR, Beast.WINTER_FUR_COAT);
								}
								if (Achievements.isCompleted(Heritage.ARCTIC_FUR_COAT, false)) {
									this.setEquippedItem(Equipment.ARMOUR, Beast.ARCTIC_FUR_COAT);
								}
								if (Achievements.isCompleted(Heritage.EPIC_BREED, false)) {
									if (this.getEquippedItem(Equipment.RING_2) == null) {
										this.setEquippedItem(Equipment.RING_2, Beast.EPIC_BREED_RING);
									}
									this.setTalentKnown(MISS_TURN, true);
								}
								break;
							case 9:
								if (!Achievements.isCompleted(Heritage.ARCTIC_FUR_COAT, false)) {
									Achievements.setCompleted(Heritage.ARCTIC_FUR_COAT, true, true);
									this.setEquippedItem(Equipment.ARMOUR, Beast.ARCTIC_FUR_COAT);
								}
								if (Achievements.isCompleted(Heritage.FEROCIOUS_BITE, false)) {
									this.setEquippedItem(Equipment.PRI_MH, Weapon.FEROCIOUS_BITE);
								}
								break;
							case 12:
								if (!Achievements.isCompleted(Heritage.FEROCIOUS_BITE, false)) {
									Achievements.setCompleted(Heritage.FEROCIOUS_BITE, true, true);
									this.setEquippedItem(Equipment.PRI_MH, Weapon.FEROCIOUS_BITE);
								}
								if (Achievements.isCompleted(Heritage.SHARPENED_FANGS, false)) {
									this.setEquippedItem(Equipment.PRI_MH, Beast.SHARPENED_FANGS);
								}
								break;
							case 15:
								if (!Achievements.isCompleted(Heritage.SHARPENED_FANGS, false)) {
									Achievements.setCompleted(Heritage.SHARPENED_FANGS, true, true);
									this.setEquippedItem(Equipment.PRI_MH, Beast.SHARPENED_FANGS);
								}
								break;
							default:
								break;
							}
							if (Achievements.isCompleted(Heritage.FAMILIARIPATHY, false)) {
								this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
							}
						}
					}
					this.processCreatureEvent(new CreatureEvent(CreatureEvent.LEVEL_GAINED, this, oldLevel));
				}
			}
		}

		/// <summary>
		/// Sets the level directly without re-reading template stats; initEverything reads stats
		/// for whatever level is set beforehand.
		/// </summary>
		public void setLevel(int level)
		{
			int oldValue = this.experience.getLevel();
			this.experience.setLevel(level);
			this.processCreatureEvent(new CreatureEvent(CreatureEvent.LEVEL_GAINED, this, oldValue));
		}

		/// <summary>
		/// These replace the whole spell or talent mask; the two single-bit setters below are
		/// virtual for subclass hooks.
		/// </summary>
		public void setKnownSpells(long knownSpells)
		{
			this.knownSpells.setValue(knownSpells);
		}

		public void setKnownTalents(long knownTalents)
		{
			this.knownTalents.setValue(knownTalents);
		}

		public virtual void setSpellKnown(long spell, bool state)
		{
			this.knownSpells.setBit(spell, state);
		}

		public virtual void setTalentKnown(long talent, bool state)
		{
			this.knownTalents.setBit(talent, state);
		}

		/// <summary>
		/// Returns whatever Equipment.setItem returns for the slot.
		/// </summary>
		public Item setEquippedItem(int slot, Item item)
		{
			return this.equipment.setItem(slot, item);
		}

		/// <summary>
		/// The backpack is tried before worn equipment; null or an item in neither gives false.
		/// </summary>
		public bool removeItem(Item item)
		{
			if (item != null) {
				if (!this.itemArray.removeItem(item) && !this.equipment.removeItem(item)) {
					return false;
				}
				return true;
			}
			return false;
		}

		public void setDialogue(Dialogue dialogue)
		{
			this.dialogue = dialogue;
		}

		public void setTarget(Target target)
		{
			this.target = target;
		}

		public void setChanneler(Item channeler)
		{
			this.channeler = channeler;
		}

		public void setAllItemsStatic()
		{
			this.equipment.setAllItemsStatic();
			this.itemArray.setAllItemsStatic();
		}

		/// <summary>
		/// Refreshed at every startTurn: the flag is set only when the creature is not about to
		/// miss its turn and its equipment allows a positive block maximum. Dodge and parry below
		/// follow the same rule.
		/// </summary>
		protected void checkAndSetBlockState()
		{
			if (!this.missNextTurn() && this.equipment.getMaxBlockModifier() > 0) {
				this.properties |= CAN_BLOCK;
				return;
			}
			this.properties &= ~CAN_BLOCK;
		}

		protected void checkAndSetDodgeState()
		{
			if (!this.missNextTurn() && this.equipment.getMaxDodgeModifier() > 0) {
				this.properties |= CAN_DODGE;
				return;
			}
			this.properties &= ~CAN_DODGE;
		}

		protected void checkAndSetParryState()
		{
			if (!this.missNextTurn() && this.equipment.getMaxParryModifier() > 0) {
				this.properties |= CAN_PARRY;
				return;
			}
			this.properties &= ~CAN_PARRY;
		}

		public int getFriendCount()
		{
			return this.friends.Count;
		}

		/// <summary>
		/// Only friends found in the current area are counted, so friends left on other levels are
		/// ignored here and in getMonsterFriendCount.
		/// </summary>
		public int getBeastFriendCount()
		{
			int count = 0;
			for (int i = 0; i < this.friends.Count; i++) {
				Creature creature = Singletons.area.getCreature(this.friends[i]);
				if (creature != null && creature.isBeast()) {
					count++;
				}
			}
			return count;
		}

		public int getMonsterFriendCount()
		{
			int count = 0;
			for (int i = 0; i < this.friends.Count; i++) {
				Creature creature = Singletons.area.getCreature(this.friends[i]);
				if (creature != null && creature.isMonster()) {
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// An index out of range gives null rather than throwing.
		/// </summary>
		public string getFriend(int index)
		{
			if (index >= 0 && index < this.friends.Count) {
				return this.friends[index];
			}
			return null;
		}

		public bool isFriend(Creature creature)
		{
			return creature != null && this.findFriend(creature.id) >= 0;
		}

		/// <summary>
		/// Linear search of the id list; -1 means not found or a null id. findEnemy works the same
		/// way.
		/// </summary>
		public int findFriend(string id)
		{
			if (id != null) {
				for (int i = 0; i < this.friends.Count; i++) {
					if (id.CompareTo(this.friends[i]) == 0) {
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Removes the id from the enemy list first, so befriending turns an enemy into a friend.
		/// Self, null ids and duplicates are ignored. The player befriending a quest boss during a
		/// random spawn ends that encounter. Event and log line appear only when processEvent is
		/// set.
		/// </summary>
		private void addFriend(string id, bool processEvent)
		{
			this.removeEnemy(id);
			if (id != null && this.findFriend(id) == -1 && this.findEnemy(id) == -1 && this.id != null && id.CompareTo(this.id) != 0) {
				Creature creature = Singletons.area.getCreature(id);
				if (this == Singletons.player && Singletons.player.isCompleted(Player.GameEvent.RANDOM_SPAWNED) && creature != null && creature.isQuestBoss()) {
					SoundDefines.playSound(Sound.UseStairs, null, null);
					Singletons.player.setCompleted(Player.GameEvent.RANDOM_SPAWNED, false);
					Singletons.player.setEncounterModifier(0);
					Singletons.gameScreen.finishAction();
				}
				this.friends.Add(id);
				if (processEvent) {
					this.processCreatureEvent(new CreatureEvent(CreatureEvent.FRIEND_GAINED, this, 0));
					if (this == Singletons.player) {
						Singletons.combatLog.println("$2" + Localization.getString(StrCat.CreatureLogs, "You have gained a friend."), false);
					}
				}
			}
		}

		/// <summary>
		/// FRIEND_LOST always fires when an entry is removed; there is no switch to silence it,
		/// unlike addFriend.
		/// </summary>
		private void removeFriend(string id)
		{
			int index = this.findFriend(id);
			if (index >= 0 && index < friends.Count) {
				this.friends.RemoveAt(index);
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.FRIEND_LOST, this, 0));
				if (this == Singletons.player) {
					Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "You have lost a friend."), false);
				}
			}
		}

		/// <summary>
		/// Friendship is symmetric: both sides add each other and both fire FRIEND_GAINED.
		/// </summary>
		public void addFriend(Creature creature)
		{
			if (creature != null) {
				this.addFriend(creature.id, true);
				creature.addFriend(this.id, true);
			}
		}

		public void addFriend(Creature creature, bool processEvent)
		{
			if (creature != null) {
				this.addFriend(creature.id, processEvent);
				creature.addFriend(this.id, processEvent);
			}
		}

		public void removeFriend(Creature creature)
		{
			if (creature != null) {
				this.removeFriend(creature.id);
				creature.removeFriend(this.id);
			}
		}

		/// <summary>
		/// Iterates backwards because creature.removeFriend(this) also removes the entry from this
		/// list; ids not found in the area are dropped directly. With a null area only this side is
		/// cleared and the other creatures keep their entries.
		/// </summary>
		public void removeAllFriends(Area area)
		{
			if (area != null) {
				for (int i = this.friends.Count - 1; i >= 0; i--) {
					string id = this.friends[i];
					Creature creature = area.getCreature(id);
					if (creature != null) {
						creature.removeFriend(this);
					} else {
						this.friends.RemoveAt(i);
					}
				}
			} else {
				this.friends.Clear();
			}
		}

		public void copyFriendsToFriend(Creature friend)
		{
			this.copyFriendsToFriend(Singletons.area, friend);
		}

		/// <summary>
		/// Each of this creature's friends found in the area becomes the given creature's friend,
		/// unless it is already that creature's enemy; self-pairs are ignored by addFriend.
		/// </summary>
		public void copyFriendsToFriend(Area area, Creature friend)
		{
			if (area != null && friend != null) {
				for (int i = 0; i < this.friends.Count; i++) {
					string id = this.friends[i];
					Creature creature = area.getCreature(id);
					if (creature != null && !friend.isEnemy(creature)) {
						friend.addFriend(creature);
					}
				}
			}
		}

		public void copyEnemiesToFriend(Creature friend)
		{
			this.copyEnemiesToFriend(Singletons.area, friend);
		}

		/// <summary>
		/// The mirror of copyFriendsToFriend: enemies are shared unless the creature already counts
		/// them as friends.
		/// </summary>
		public void copyEnemiesToFriend(Area area, Creature friend)
		{
			if (area != null && friend != null) {
				for (int i = 0; i < this.enemies.Count; i++) {
					string id = this.enemies[i];
					Creature creature = area.getCreature(id);
					if (creature != null && !friend.isFriend(creature)) {
						friend.addEnemy(creature);
					}
				}
			}
		}

		public int getEnemyCount()
		{
			return this.enemies.Count;
		}

		public string getEnemy(int index)
		{
			if (index >= 0 && index < this.enemies.Count) {
				return this.enemies[index];
			}
			return null;
		}

		public bool isEnemy(Creature creature)
		{
			return creature != null && this.findEnemy(creature.id) >= 0;
		}

		public int findEnemy(string id)
		{
			if (id != null) {
				for (int i = 0; i < this.enemies.Count; i++) {
					if (id.CompareTo(this.enemies[i]) == 0) {
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Removes the id from the friend list first, which fires FRIEND_LOST if it was there;
		/// self, null and duplicates are ignored.
		/// </summary>
		private void addEnemy(string id)
		{
			this.removeFriend(id);
			if (id != null && this.findFriend(id) == -1 && this.findEnemy(id) == -1 && this.id != null && id.CompareTo(this.id) != 0) {
				this.enemies.Add(id);
			}
		}

		private void removeEnemy(string id)
		{
			int index = this.findEnemy(id);
			if (index >= 0 && index < this.enemies.Count) {
				this.enemies.RemoveAt(index);
			}
		}

		/// <summary>
		/// A familiar whose owner is this creature is killed instead of becoming an enemy, with its
		/// divine shield stripped so the lethal damage gets through. Otherwise enmity is set on
		/// both sides.
		/// </summary>
		public virtual void addEnemy(Creature creature)
		{
			if (creature != null) {
				if (creature is Familiar) {
					string owner = ((Familiar)creature).getOwner();
					if (owner != null && owner.CompareTo(this.id) == 0) {
						creature.effects.removeEffect(creature.effects.findEffect(Effects.DIVINE_SHIELD));
						creature.adjustHealth(-creature.getHealth(), null);
						return;
					}
				}
				this.addEnemy(creature.id);
				creature.addEnemy(this.id);
			}
		}

		public void removeEnemy(Creature creature)
		{
			if (creature != null) {
				this.removeEnemy(creature.id);
				creature.removeEnemy(this.id);
			}
		}

		public void removeAllEnemies(Area area)
		{
			if (area != null) {
				for (int i = this.enemies.Count - 1; i >= 0; i--) {
					string id = this.enemies[i];
					Creature creature = area.getCreature(id);
					if (creature != null) {
						creature.removeEnemy(this);
					} else {
						this.enemies.RemoveAt(i);
					}
				}
			} else {
				this.enemies.Clear();
			}
		}

		/// <summary>
		/// Switches sides toward the given creature: ends friendship with it, swaps this creature's
		/// own lists so old enemies become friends and old friends enemies, then befriends it. The
		/// other creatures' lists change only through the calls here, and each new enemy also
		/// becomes an enemy of the given creature.
		/// </summary>
		public void changeAllegiance(Creature creature)
		{
			if (creature != null) {
				this.removeFriend(creature);
				List<string> friends = this.friends;
				this.friends = this.enemies;
				this.enemies = friends;
				this.addFriend(creature);
				for (int i = 0, j = this.enemies.Count; i < j; i++) {
					Creature enemy = Singletons.area.getCreature(this.getEnemy(i));
					if (enemy != null) {
						enemy.addEnemy(creature);
					}
				}
			}
		}

		/// <summary>
		/// Start of each action: hunger and thirst are consumed first, an illusion whose parent is
		/// gone or dead is killed, then free-turn chances are rolled. A creature that already had a
		/// free turn or is about to miss its turn has FREE_TURN cleared and rolls nothing, so free
		/// turns never chain into the next call.
		/// </summary>
		public void startTurn()
		{
			Hunger.consume(this);
			Thirst.consume(this);
			if (this is Illusion) {
				Creature parent = ((Illusion)this).getParent();
				if (parent == null || parent.isDead()) {
					this.killInstantly(null);
				}
			}
			if (!this.canActTwice() && !this.missNextTurn()) {
				// Haste effects grant the free turn outright; the FAST trait gets it on 2D6 of 8
				// or more, which is 15 chances in 36.
				if (this.effects.canActTwice() || (this.isFast() && Dice.roll("2D6") >= 8)) {
					this.setFreeTurn(true);
				} else if (!this.canActTwice()) {
					// Item chances are rolled independently and any success grants the turn; a
					// blessed amulet with the BEAST effect grants it without a roll. Ring slots
					// are cast to Ring, so they must only hold rings.
					if (this.getEquippedItem(Equipment.AMULET) != null) {
						Amulet amulet = (Amulet)this.getEquippedItem(Equipment.AMULET);
						if ((amulet.getEffect() & BEAST) > 0) {
							if (amulet.isBlessed() || Dice.roll("2D6") >= 8) {
								this.setFreeTurn(true);
							}
						}
					}
					if (this.getEquippedItem(Equipment.RING_1) != null && (((Ring)this.getEquippedItem(Equipment.RING_1)).getEffect() & UNDEAD) > 0 && Dice.roll("2D6") >= 8) {
						this.setFreeTurn(true);
					}
					if (this.getEquippedItem(Equipment.RING_2) != null && (((Ring)this.getEquippedItem(Equipment.RING_2)).getEffect() & UNDEAD) > 0 && Dice.roll("2D6") >= 8) {
						this.setFreeTurn(true);
					}
					if (this.hasThirdLegEffect(UNDEAD) && Dice.roll("2D6") >= 8) {
						this.setFreeTurn(true);
					}
				}
				// Block, dodge and parry flags are refreshed after the free-turn roll using the
				// current missNextTurn state.
				this.checkAndSetBlockState();
				this.checkAndSetDodgeState();
				this.checkAndSetParryState();
				if (this.canActTwice() && this == Singletons.player) {
					Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, Effects.getName(Effects.HASTENED)), false);
				}
			} else {
				this.setFreeTurn(false);
			}
		}

		/// <summary>
		/// End of each action. Quick shooting always ends here, but all other upkeep is skipped
		/// while a free turn is still pending, so effects, regeneration and cooldowns advance once
		/// per full turn even when the creature acts twice.
		/// </summary>
		public virtual void finishTurn()
		{
			if (this.isQuickShooting()) {
				this.setQuickShooting(false);
			}
			if (!this.canActTwice()) {
				// Levitation is read before effects tick, so the landing code below can tell when
				// it just ended.
				bool flies = this.isLevitated();
				this.effects.processEffects();
				int health_old = this.health;
				int max_health = this.getMaxHealth();
				// Effects may have lowered maximum health, so health is trimmed here; this also
				// covers the untrimmed case left by setStamina.
				if (this.health > max_health) {
					this.health = max_health;
					this.processCreatureEvent(new CreatureEvent(CreatureEvent.HEALTH_MODIFIED, this, health_old));
				}
				if (Actions.isSwimming(this)) {
					if (Singletons.area.getChasmType() == ChasmType.Lava) {
						Actions.applyLavaEffects(this);
					} else if (Singletons.area.getChasmType() == ChasmType.Water) {
						Actions.applyWaterEffects(this);
					}
				}
				// MISS_TURN is cleared and rolled again on every upkeep: effects force it, and
				// SLOW creatures miss on 2D6 of 6 or less (15 in 36). Missing a turn also cancels
				// any free turn.
				this.setMissTurn(false);
				if (this.effects.missNextTurn() || (this.isSlow() && Dice.roll("2D6") <= 6)) {
					this.setFreeTurn(false);
					this.setMissTurn(true);
				}

				// When levitation has just ended, the creature lands and the tile's entry effects
				// run as if it had moved there.
				if (flies && !this.isLevitated()) {
					Tile tile = Singletons.area.getTile(this.x, this.y);
					if (tile != null) {
						if (this == Singletons.player) {
							Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You land on %s.", new object[] { tile.getPrefixedName(false) }), false);
						}
					}
					Actions.handleTileEntry(this, this.x, this.y);
				}

				// A ring with the RANGED effect heals a living, hurt wearer each turn by 1 +
				// regeneration modifier, or 2 + twice that when blessed: with modifier 2, 3 or 6
				// points. The Third Leg gives the blessed amount.
				Item item = this.getEquippedItem(Equipment.RING_1);
				if (item != null && (((Ring)item).getEffect() & RANGED) > 0 && this.health > 0 && this.health < this.getMaxHealth()) {
					if (item.isBlessed()) {
						this.adjustHealth(2 + 2 * this.getRegenerationModifier(), null);
					} else {
						this.adjustHealth(1 + this.getRegenerationModifier(), null);
					}
				}

				item = this.getEquippedItem(Equipment.RING_2);
				if (item != null && (((Ring)item).getEffect() & RANGED) > 0 && this.health > 0 && this.health < this.getMaxHealth()) {
					if (item.isBlessed()) {
						this.adjustHealth(2 + 2 * this.getRegenerationModifier(), null);
					} else {
						this.adjustHealth(1 + this.getRegenerationModifier(), null);
					}
				}

				if (this.hasThirdLegEffect(RANGED) && this.health > 0 && this.health < this.getMaxHealth()) {
					this.adjustHealth(2 + 2 * this.getRegenerationModifier(), null);
				}

				// While the player wields a FLASHLIGHT legendary, each creature that can see the
				// player gains ILLUMINATION for (D6 + 5) * 10, that is 60 to 110, unless it
				// already has it.
				if (Singletons.player.hasLegendaryEffect(Weapon.FLASHLIGHT) && !this.isAffectedBy(Effects.ILLUMINATION) && AI.canSee(this, Singletons.player, false)) {
					this.effects.addMagicEffect(Effects.ILLUMINATION, (Dice.roll("D6")+5)*10, 5, null);
					ParticleEffects.showPrefab(this.x, this.y, 0, PrefabColor.Arcane, PrefabEffect.Effect1, Variation.Default, false);
				}

				if (this.hasLegendaryEffect(Weapon.ORBUS_BOMBA) && !this.isAffectedBy(Effects.ENLARGE_ORB)) {
					this.effects.addMagicEffect(Effects.ENLARGE_ORB, (Dice.roll("D6")+5)*10, 5, null);
					ParticleEffects.showPrefab(this.x, this.y, 0, PrefabColor.Elemental, PrefabEffect.Effect1, Variation.Default, false);
					Singletons.combatLog.println("$4" + Localization.getString(StrCat.SpellLogs, "You have gained %s.", new object[] { Spells.getLowerCaseName(UNDEAD) }), false);
				}

				if (this == Singletons.player) {
					Item collar = this.getItemArray().getFirstItem("Dog Collar", false);
					if (collar != null && collar is Tool) {
						Tool dogger = (Tool)collar;
						if (dogger.getCooldown() > 0) {
							dogger.setCooldown(dogger.getCooldown() - 1);
						}
					}
				}

				// Amulet cooldown drops by 1 per turn, 2 with the Stone of Arcane Power, doubled
				// with 6 Arcane pieces and doubled again with 7 counting hands: stone plus 7
				// pieces gives 8.
				item = this.getEquippedItem(Equipment.AMULET);
				if (item != null) {
					Amulet amulet = (Amulet)item;
					if (amulet.getCooldown() > 0) {
						int count = 1;
						if (this.itemArray.contains("Stone of Arcane Power")) {
							count = 2;
						}
						if (this.getSetItemCount("Arcane") >= 6) {
							count *= 2;
							if (this.getSetItemCount("Arcane", true) >= 7) {
								count *= 2;
							}
						}
						amulet.setCooldown(amulet.getCooldown() - count);
						this.processCreatureEvent(new CreatureEvent(CreatureEvent.EFFECTS_CHANGED, this, 0));
					}
					// Amulet effects are matched by exact value, so an amulet holding several
					// effect bits matches none of these cases. initEverything sends amulets with
					// the TINY, FAST, HOSTILE or CHATTY effect to the backpack instead of wearing
					// them.
					switch (amulet.getEffect()) {
					case TINY:
						this.adjustHealth(-1, null);
						if (this.health <= 0 && this == Singletons.player) {
							Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_ASPHYXIATION, new object[] { Localization.getPronounString(Pronoun.He) }));
						}
						break;
					case FAST:
						if (Dice.roll("D6") < 4)
						{
							this.adjustEnergy(-1);
						}
						break;
					case HOSTILE:
						// A summoning chance of 1 in 6, plus a second 1 in 6 for cursed amulets,
						// 11 in 36 overall. The rat appears next to the wearer or anywhere free,
						// is stunned for one turn, and is an enemy unless the wearer has one
						// specific name.
						if (Dice.roll("D6") == 1 || (amulet.isCursed() && Dice.roll("D6") == 1)) {
							Location location = Singletons.area.getRandomAdjacentLocation(this.x, this.y, false);
							if (location == null) {
								location = Singletons.area.getRandomLocation(false, false);
							}
							if (location != null) {
								Creature rat = new Beast("Giant rat");
								string ownName = this.getName();
								if (ownName != null && ownName.CompareTo("Ryan the Trickster") == 0) {
									this.addFriend(rat);
								} else {
									this.addEnemy(rat);
								}
								rat.setSummoned(true);
								Singletons.area.addCreature(rat, location.x, location.y);
								rat.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
								if (this == Singletons.player) {
									ParticleEffects.showPrefab(location.x, location.y, 0, PrefabColor.Disease, PrefabEffect.Swirl, Variation.Default, false);
									Singletons.combatLog.println(Localization.getString(StrCat.SpellLogs, "%s appears out of thin air.", new object[] { rat.getPrefixedName(true) }), false);
								}
							}
						}
						break;
					case CHATTY:
						{
							// Triggers on 2D6 of at most 2 + critical failure modifier: 1 in 36 at
							// modifier 0, 21 in 36 at the cap of 5. An already paralysed wearer
							// dies unless immune to instant death; otherwise it is paralysed
							// unless immune.
							if (Dice.roll("2D6") <= 2 + this.getCriticalFailureModifier()) {
								if (this.isParalysed() && !this.isImmuneToInstantDeath()) {
									this.adjustHealth(-this.health, null);
									if (this == Singletons.player) {
										Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_PETRIFICATION, new object[] { Localization.getPronounString(Pronoun.He) }));
									}
								} else if (!this.isImmuneToParalysis()) {
									this.effects.addStatusEffect(Effects.PARALYSED, Dice.roll("D6"), 5, null, false);
								}
							}
							break;
						}
					case UNDEAD:
						// A blessed amulet with the UNDEAD effect heals each hurt Undead friend by
						// D2 + regeneration modifier, trimmed to its missing health: at 18 of 20 a
						// roll of 4 becomes 4 - (22 - 20) = 2.
						if (amulet.isBlessed() && this.friends.Count > 0) {
							for (int i = 0; i < this.friends.Count; i++) {
								Creature creature = Singletons.area.getCreature(this.friends[i]);
								if (creature != null && creature is Undead && creature.getHealth() < creature.getMaxHealth()) {
									int healing = Dice.roll("D2") + this.getRegenerationModifier();
									if (creature.getHealth() + healing > creature.getMaxHealth()) {
										healing -= creature.getHealth() + healing - creature.getMaxHealth();
									}
									Singletons.gameScreen.showCombatText("+"+healing, ColorDefines.GREEN, creature.x, creature.y, 1500);
									creature.adjustHealth(healing, this.id);
								}
							}
						}
						break;
					}
				}

				// Exactly four Dark Iron pieces heal D6 per turn while hurt; other counts give
				// nothing.
				if (this.getSetItemCount("Dark Iron") == 4 && this.health > 0 && this.health < this.getMaxHealth()) {
					this.adjustHealth(Dice.roll("D6"), null);
				}

				item = this.getMainHandItem();
				if (item != null && item is Legendary) {
					Legendary legendary = (Legendary)item;
					if (legendary.getCooldown() > 0) {
						legendary.setCooldown(legendary.getCooldown() - 1);
					}
				}

				item = this.getOffhandItem();
				if (item != null && item is Legendary) {
					Legendary legendary = (Legendary)item;
					if (legendary.getCooldown() > 0) {
						legendary.setCooldown(legendary.getCooldown() - 1);
					}
				}

				// A chatty creature opens its dialogue by itself when it can see the player, no
				// dialogue window is open and its dialogue has not started yet.
				if (this.isChatty() && !Singletons.dialogueWindow.isVisible() && this.dialogue != null && this.dialogue.getEntry() == null && AI.canSee(this, Singletons.player, false)) {
					Singletons.dialogueWindow.showDialogue(this);
				}

				// The shapeshifted player leading the pack heals each hurt beast friend, with the
				// same trimming as the undead healing above.
				if (this == Singletons.player && this.friends.Count > 0 && this.isShapeshifted() && Achievements.isCompleted(Heritage.LEADER_OF_THE_PACK, false) && this.isTalentKnown(LEFT_CLOAK)) {
					for (int i = 0; i < this.friends.Count; i++) {
						Creature creature = Singletons.area.getCreature(this.friends[i]);
						if (creature != null && creature.isBeast() && creature.getHealth() < creature.getMaxHealth()) {
							int healing = Dice.roll("D2") + this.getRegenerationModifier();
							if (creature.getHealth() + healing > creature.getMaxHealth()) {
								healing -= creature.getHealth() + healing - creature.getMaxHealth();
							}
							Singletons.gameScreen.showCombatText("+"+healing, ColorDefines.GREEN, creature.x, creature.y, 1500);
							creature.adjustHealth(healing, this.id);
						}
					}
				}
			}
		}

		protected bool hasHatefulAura()
		{
			// Demon-rat bosses have the aura by nature, anyone else by a HATEFUL_AURA legendary;
			// handleHatefulAura skips every creature this returns true for, including the one
			// spreading it.
			if ((this is Boss && this.isInstanceOf("demonrat")) || this.hasLegendaryEffect(Weapon.HATEFUL_AURA)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Damage taken is split across nearby creatures: divided by 3 unless the source is a
		/// demon-rat boss. Each living creature without the aura within Euclidean distance of
		/// getAggroRadius takes it, and the source heals half per victim. Example: 10 damage gives
		/// 3 per victim and 1 healing each. Victims have no aura, so the chain stops there, and the
		/// healing is positive so it starts no new aura.
		/// </summary>
		protected void handleHatefulAura(int damage)
		{
			if (!(this is Boss) || !this.isInstanceOf("demonrat")) {
				damage /= 3;
			}
			if (damage > 0) {
				for (int i = 0, j = Singletons.area.getCreatureCount(); i < j; i++) {
					Creature creature = Singletons.area.getCreature(i);
					if (creature != null && !creature.isDead() && !creature.hasHatefulAura()) {
						int distX = this.getX() - creature.getX();
						int distY = this.getY() - creature.getY();
						double dist = Math.Sqrt(distX*distX + distY*distY);

						if (dist <= this.getAggroRadius()) {
							creature.adjustHealth(-damage, null);
							if (creature == Singletons.player) {
								Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "Hateful aura drains life from you."), false);
								if (creature.getHealth() <= 0) {
									Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_HATEFUL_AURA, new object[] { Localization.getPronounString(Pronoun.He) }));
								}
							}
							if (damage / 2 > 0) {
								this.adjustHealth(damage / 2, null);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets this creature's level from the player's, or from the player's dog (first friend) if
		/// higher. Casual mode lowers it by 1 for base levels up to 4, 2 up to 8, 3 up to 12, 4 up
		/// to 16 and 5 beyond (base 10 gives 7). Otherwise a D6 of 1 to 4 gives base - 1 and 5 or 6
		/// gives base.
		/// </summary>
		protected void setRandomLevel()
		{
			if (Singletons.player != null) {
				int level = Singletons.player.getLevel();
				Creature friend = Singletons.area?.getCreature(Singletons.player.getFriend(0));
				if (friend != null && friend.isPlayerDog() && friend.getLevel() > level) {
					level = friend.getLevel();
				}
				if (Singletons.isCasual()) {
					if (level <= 4) {
						this.setLevel(level-1);
					} else if (level <= 8) {
						this.setLevel(level-2);
					} else if (level <= 12) {
						this.setLevel(level-3);
					} else if (level <= 16) {
						this.setLevel(level-4);
					} else {
						this.setLevel(level-5);
					}
					return;
				}
				int roll = Dice.roll("D6");
				if (roll == 1 || roll == 2 || roll == 3 || roll == 4) {
					this.setLevel(level-1);
					return;
				} else if (roll != 5 && roll != 6) {
					return;
				}
				this.setLevel(level);
			}
		}

		/// <summary>
		/// Null and duplicate listeners are ignored, so each listener gets each event once.
		/// </summary>
		public void addCreatureListener(CreatureListener listener)
		{
			if (listener != null) {
				if (!this.listeners.Contains(listener)) {
					this.listeners.Add(listener);
				}
			}
		}

		public void removeCreatureListener(CreatureListener listener)
		{
			if (listener != null) {
				this.listeners.Remove(listener);
			}
		}

		/// <summary>
		/// Calls listeners in order and re-reads Count each time, so a listener added during
		/// dispatch also gets the current event.
		/// </summary>
		public void processCreatureEvent(CreatureEvent e)
		{
			for (int i = 0; i < this.listeners.Count; i++) {
				this.listeners[i].handleCreatureEvent(e);
			}
		}

		public void handleEquipmentEvent(EquipmentEvent e)
		{
			// Only equipment event ids 1 to 5 are forwarded, all as EQUIPMENT_CHANGED.
			int id = e.getID();
			if (id >= 1 && id <= 5) {
				this.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, this, 0));
			}
		}

		/// <summary>
		/// Matches element names in the CREATURES table, including "player", which
		/// createSubClass(XMLNode) does not build.
		/// </summary>
		public static bool isSubClass(string name)
		{
			if (name != null) {
				for (int i = 0; i < CREATURES.Length; i++) {
					if (CREATURES[i].name.CompareTo(name) == 0) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Chooses the subclass from the saved element name and lets it load from the node; unknown
		/// names and "player" give null.
		/// </summary>
		public static Creature createSubClass(XMLNode node)
		{
			if (node != null && node.getName() != null) {
				string name = node.getName();
				if (name.CompareTo("beast") == 0) {
					return new Beast(node);
				}
				if (name.CompareTo("human") == 0) {
					return new Human(node);
				}
				if (name.CompareTo("orc") == 0) {
					return new Orc(node);
				}
				if (name.CompareTo("daemon") == 0) {
					return new Daemon(node);
				}
				if (name.CompareTo("undead") == 0) {
					return new Undead(node);
				}
				if (name.CompareTo("verman") == 0) {
					return new Verman(node);
				}
				if (name.CompareTo("elemental") == 0) {
					return new Elemental(node);
				}
				if (name.CompareTo("monster") == 0) {
					return new Monster(node);
				}
				if (name.CompareTo("boss") == 0) {
					return new Boss(node);
				}
				if (name.CompareTo("king") == 0) {
					return new King(node);
				}
				if (name.CompareTo("illusion") == 0) {
					return new Illusion(node);
				}
			}
			return null;
		}

		/// <summary>
		/// Only the nine template kinds with a default constructor are built; King, Illusion and
		/// Player give null.
		/// </summary>
		public static Creature createSubClass(CreatureType type)
		{
			switch (type) {
			case CreatureType.Beast:
				return new Beast();
			case CreatureType.Human:
				return new Human();
			case CreatureType.Orc:
				return new Orc();
			case CreatureType.Daemon:
				return new Daemon();
			case CreatureType.Undead:
				return new Undead();
			case CreatureType.Verman:
				return new Verman();
			case CreatureType.Elemental:
				return new Elemental();
			case CreatureType.Monster:
				return new Monster();
			case CreatureType.Boss:
				return new Boss();
			default:
				break;
			}
			return null;
		}

		/// <summary>
		/// Searches the template tables in order and builds the first kind whose table contains the
		/// name; a name found only in the king table gives null.
		/// </summary>
		public static Creature createNamedCreature(string name)
		{
			if (name != null) {
				for (int i = 0; i < CREATURES.Length; i++) {
					XMLTree data = CREATURES[i].data;
					if (data != null && data.getRoot() != null && data.getRoot().findChildByAttribute("name", name) != null) {
						switch ((CreatureType)i) {
						case CreatureType.Beast:
							return new Beast(name);
						case CreatureType.Human:
							return new Human(name);
						case CreatureType.Orc:
							return new Orc(name);
						case CreatureType.Daemon:
							return new Daemon(name);
						case CreatureType.Undead:
							return new Undead(name);
						case CreatureType.Verman:
							return new Verman(name);
						case CreatureType.Elemental:
							return new Elemental(name);
						case CreatureType.Monster:
							return new Monster(name);
						case CreatureType.Boss:
							return new Boss(name);
						default:
							break;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Without a player, a Giant snail is made. Outside heroic mode, for unskilled players
		/// snails are favoured early: at level 1 the three chances add up to 0.6 + 0.4 * 0.4 + 0.4
		/// * 0.6 * 0.2 = 80.8 percent.
		/// </summary>
		public static Creature createRandomCreature()
		{
			if (Singletons.player == null) {
				return createNamedCreature("Giant snail");
			}
			if (!Singletons.isHeroic() && !Achievements.isSkilledPlayer()) {
				if (Singletons.player.getLevel() == 1 && RNG.random(100) < 60) {
					if (RNG.random(100) < 30) {
						return createNamedCreature("Snail swarm");
					}
					return createNamedCreature("Giant snail");
				}
				if (Singletons.player.getLevel() <= 3 && RNG.random(100) < 40) {
					if (RNG.random(100) < 50) {
						return createNamedCreature("Snail swarm");
					}
					return createNamedCreature("Giant snail");
				}
				if (Singletons.player.getLevel() <= 5 && RNG.random(100) < 20) {
					if (RNG.random(100) < 70) {
						return createNamedCreature("Snail swarm");
					}
					return createNamedCreature("Giant snail");
				}
			}

			int index = 0;
			int probIndex;

			// Tier 0 below level 5, tier 1 for levels 5 to 9, tier 2 from level 10.
			if (Singletons.player.getLevel() < 10) {
				if (Singletons.player.getLevel() < 5) {
					probIndex = 0;
				} else {
					probIndex = 1;
				}
			} else {
				probIndex = 2;
			}

			// Sums the tier's weights, draws below that total and walks the rows adding weights
			// until the draw falls inside one. Example, tier 0: a draw of 25 passes beast (0 to
			// 20) and human (21 to 23) and lands in orc (24 to 26).
			for (int i = 0; i < CREATURES.Length; i++) {
				index += CREATURES[i].probabilities[probIndex];
			}

			int random = RNG.random(index);

			int j = 0;
			int k = 0;
			while (j < CREATURES.Length) {
				if (random < k + CREATURES[j].probabilities[probIndex]) {
					return Creature.createSubClass((CreatureType)j);
				}
				k += CREATURES[j].probabilities[probIndex];
				j++;
			}
			return null;
		}

		protected void initEverything()
		{
			this.initEverything(null);
		}

		/// <summary>
		/// Generates a fresh creature from its type's template table: a named template if given,
		/// otherwise a random one whose rolls list holds a D6 result. On success it sets traits,
		/// hunger and thirst, stats, spells, talents and effects, then rolls equipment and loot;
		/// with no match the creature is left dead and deadened.
		/// </summary>
		protected void initEverything(string name)
		{
			XMLTree data = CREATURES[(int)this.type].data;
			List<XMLNode> nodes = new List<XMLNode>();
			if (name != null) {
				XMLNode childByAttribute = data.getRoot().findChildByAttribute("name", name);
				if (childByAttribute != null) {
					nodes.Add(childByAttribute);
				}
			} else {
				// The roll is matched as a substring of the rolls attribute, so "1,2,3" makes a
				// template eligible on D6 1 to 3; one eligible template is then picked uniformly.
				string roll = ""+Dice.roll("D6");
				XMLNode child = data.getRoot().getChild();
				int size = data.getRoot().countChildren();
				for (int i = 0; i < size; i++) {
					string rolls = child.getAttribute("rolls");
					if (rolls != null && rolls.IndexOf(roll) >= 0) {
						nodes.Add(child);
					}
					child = child.getNext();
				}
			}

			if (nodes.Count > 0) {
				int random = RNG.random(nodes.Count);
				XMLNode node = nodes[random];

				string creatureName = null;
				if (node.getAttribute("name") != null) {
					creatureName = node.getAttribute("name");
				}
				if (node.getAttribute("killexp") != null) {
					this.killExp = node.getIntAttribute("killexp");
				}
				if (node.getAttribute("movesnd") != null) {
					this.moveSound = (Sound)node.getIntAttribute("movesnd");
				}
				if (node.getAttribute("texture") != null) {
					this.imageIndex = node.getIntAttribute("texture");
				}
				if (node.getAttribute("lightrd") != null) {
					this.lightRadius = node.getIntAttribute("lightrd");
				}
				// Comma-separated keywords set flags or cloak colour; unknown words are ignored.
				// "RightOrLeftCloak" picks one side at random.
				if (node.getAttribute("type") != null) {
					string[] types = node.getAttribute("type").Split(',');

					if (types != null) {
						for (int i = 0; i < types.Length; i++) {
							string type = types[i].Trim();
							if (type.CompareTo("Female") == 0) {
								this.setFemale(true);
							} else if (type.CompareTo("Tiny") == 0) {
								this.setTiny(true);
							} else if (type.CompareTo("Small") == 0) {
								this.setSmall(true);
							} else if (type.CompareTo("Medium") == 0) {
								this.setMedium(true);
							} else if (type.CompareTo("Large") == 0) {
								this.setLarge(true);
							} else if (type.CompareTo("Huge") == 0) {
								this.setHuge(true);
							} else if (type.CompareTo("Fast") == 0) {
								this.setFast(true);
							} else if (type.CompareTo("Slow") == 0) {
								this.setSlow(true);
							} else if (type.CompareTo("Beast") == 0) {
								this.setBeast(true);
							} else if (type.CompareTo("Daemon") == 0) {
								this.setDaemon(true);
							} else if (type.CompareTo("Humanoid") == 0) {
								this.setHumanoid(true);
							} else if (type.CompareTo("Monster") == 0) {
								this.setMonster(true);
							} else if (type.CompareTo("Undead") == 0) {
								this.setUndead(true);
							} else if (type.CompareTo("Illusion") == 0) {
								this.setIllusion(true);
							} else if (type.CompareTo("Hostile") == 0) {
								this.setHostile(true);
							} else if (type.CompareTo("Friendly") == 0) {
								this.setFriendly(true);
							} else if (type.CompareTo("Ranged") == 0) {
								this.setRanged(true);
							} else if (type.CompareTo("Caster") == 0) {
								this.setCaster(true);
							} else if (type.CompareTo("Hidden") == 0) {
								this.setHidden(true);
							} else if (type.CompareTo("Chatty") == 0) {
								this.setChatty(true);
							} else if (type.CompareTo("Known") == 0) {
								this.setKnown(true);
							} else if (type.CompareTo("LeftCloak") == 0) {
								this.setLeftCloak(true);
							} else if (type.CompareTo("RightCloak") == 0) {
								this.setRightCloak(true);
							} else if (type.CompareTo("RightOrLeftCloak") == 0) {
								if (RNG.random(2) == 0) {
									this.setRightCloak(true);
								} else {
									this.setLeftCloak(true);
								}
							} else if (type.CompareTo("Cloaked") == 0) {
								this.setCloaked(true);
							} else if (type.CompareTo("FaceCover") == 0) {
								this.setFaceCover(true);
							} else if (type.CompareTo("Immobile") == 0) {
								this.setImmobile(true);
							} else if (type.CompareTo("Ethereal") == 0) {
								this.setEthereal(true);
							} else if (type.CompareTo("Strider") == 0) {
								this.setStrider(true);
							} else if (type.CompareTo("Winged") == 0) {
								this.setWinged(true);
							} else if (type.CompareTo("Swarm") == 0) {
								this.setSwarm(true);
							} else if (type.CompareTo("Sentry") == 0) {
								this.setSentry(true);
							} else if (type.CompareTo("Elemental") == 0) {
								this.setElemental(true);
							} else if (type.CompareTo("FireAura") == 0) {
								this.setFireAura(true);
							} else if (type.CompareTo("FrostAura") == 0) {
								this.setFrostAura(true);
							} else if (type.CompareTo("ShockAura") == 0) {
								this.setShockAura(true);
							} else if (type.CompareTo("PoisonAura") == 0) {
								this.setPoisonAura(true);
							} else if (type.CompareTo("DiseaseAura") == 0) {
								this.setDiseaseAura(true);
							} else if (type.CompareTo("Charming") == 0) {
								this.setCharming(true);
							} else if (type.CompareTo("Detonator") == 0) {
								this.setDetonator(true);
							} else if (type.CompareTo("QuestBoss") == 0) {
								this.setQuestBoss(true);
							} else if (type.CompareTo("Red") == 0) {
								this.cloakColor = CloakColor.Red;
							} else if (type.CompareTo("Green") == 0) {
								this.cloakColor = CloakColor.Green;
							} else if (type.CompareTo("Blue") == 0) {
								this.cloakColor = CloakColor.Blue;
							} else if (type.CompareTo("Purple") == 0) {
								this.cloakColor = CloakColor.Purple;
							} else if (type.CompareTo("Black") == 0) {
								this.cloakColor = CloakColor.Black;
							} else if (type.CompareTo("White") == 0) {
								this.cloakColor = CloakColor.White;
							}
						}
					}
				}
				// The female attribute lists D6 results that make the creature female; without it,
				// gender comes only from the type list.
				if (node.getAttribute("female") != null) {
					string rolls = "" + Dice.roll("D6");
					if (node.getAttribute("female").IndexOf(rolls) >= 0) {
						this.setFemale(true);
					}
				}
				// The keywords map to hunger levels; any other text gives SATIATED.
				if (node.getAttribute("hunger") != null) {
					string hunger = node.getAttribute("hunger");
					if (hunger.CompareTo("Famished") == 0) {
						this.setHungerLevel(Hunger.FAMISHED);
					} else if (hunger.CompareTo("Starving") == 0) {
						this.setHungerLevel(Hunger.STARVING);
					} else if (hunger.CompareTo("Hungry") == 0) {
						this.setHungerLevel(Hunger.HUNGRY);
					} else if (hunger.CompareTo("NotHungry") == 0) {
						this.setHungerLevel(Hunger.NOT_HUNGRY);
					} else if (hunger.CompareTo("Satiated") == 0) {
						this.setHungerLevel(Hunger.SATIATED);
					} else if (hunger.CompareTo("Bloated") == 0) {
						this.setHungerLevel(Hunger.BLOATED);
					} else if (hunger.CompareTo("Choking") == 0) {
						this.setHungerLevel(Hunger.CHOKING);
					} else {
						this.setHungerLevel(Hunger.SATIATED);
					}
				}
				// The listed keywords map to thirst levels; any other text gives SATIATED.
				if (node.getAttribute("thirst") != null) {
					string thirst = node.getAttribute("thirst");
					if (thirst.CompareTo("Famished") == 0) {
						this.setThirstLevel(Thirst.PARCHED);
					} else if (thirst.CompareTo("Starving") == 0) {
						this.setThirstLevel(Thirst.DEHYDRATED);
					} else if (thirst.CompareTo("Hungry") == 0) {
						this.setThirstLevel(Thirst.THIRSTY);
					} else if (thirst.CompareTo("NotThirsty") == 0) {
						this.setThirstLevel(Thirst.NOT_THIRSTY);
					} else if (thirst.CompareTo("Satiated") == 0) {
						this.setThirstLevel(Thirst.SATIATED);
					} else if (thirst.CompareTo("Bloated") == 0) {
						this.setThirstLevel(Thirst.HYDRATED);
					} else if (thirst.CompareTo("Choking") == 0) {
						this.setThirstLevel(Thirst.DRENCHED);
					} else {
						this.setThirstLevel(Thirst.SATIATED);
					}
				}
				// These four methods look the template up again by its name and use this
				// creature's current level.
				this.initAbilities(data, creatureName);
				this.initKnownSpells(data, creatureName);
				this.initKnownTalents(data, creatureName);
				this.initEffects(data, creatureName);

				// Each slot rolls a D6: if roll plus level modifier passes 6, the "+" variant is
				// tried, then the variant for the plain roll, then the "*" fallback. Example at
				// level 8 (modifier 2): a roll of 5 gives 7, so "pri_mh+" is tried first.
				string pri_mh = null;
				int level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					pri_mh = node.getAttribute("pri_mh+");
				}
				if (pri_mh == null) {
					pri_mh = node.getAttribute("pri_mh"+level);
				}
				if (pri_mh == null) {
					pri_mh = node.getAttribute("pri_mh*");
				}
				if (pri_mh != null) {
					Weapon statWeapon = Weapon.getStaticWeapon(pri_mh);
					if (statWeapon != null) {
						this.equipment.setItem(Equipment.PRI_MH, statWeapon);
					} else {
						// The second argument is true on a D6 of 3 or more, 4 chances in 6. Ranged
						// weapons made here get a full stack of matching arrows or bolts in the
						// offhand.
						Item item = Item.createItem(pri_mh, (Dice.roll("D6") >= 3));
						this.equipment.setItem(Equipment.PRI_MH, item);
						if (item is Weapon && ((Weapon)item).isRanged()) {
							Weapon weapon = (Weapon)item;
							if (weapon.usesArrows()) {
								Arrow arrow = (Arrow)Item.createItem("Arrow");
								arrow.setItemCount(arrow.getStackSize());
								this.equipment.setItem(Equipment.PRI_OH, arrow);
							} else if (weapon.usesBolts()) {
								Arrow bolt = (Arrow)Item.createItem("Bolt");
								bolt.setItemCount(bolt.getStackSize());
								this.equipment.setItem(Equipment.PRI_OH, bolt);
							}
						}
					}
				}
				// The offhand is rolled only if ammunition did not already fill it.
				if (this.equipment.getItem(Equipment.PRI_OH) == null) {
					string pri_oh = null;
					level = Dice.roll("D6");
					if (level + this.getLevelModifier() > 6) {
						pri_oh = node.getAttribute("pri_oh+");
					}
					if (pri_oh == null) {
						pri_oh = node.getAttribute("pri_oh"+level);
					}
					if (pri_oh == null) {
						pri_oh = node.getAttribute("pri_oh*");
					}
					if (pri_oh != null) {
						Weapon statWeapon = Weapon.getStaticWeapon(pri_oh);
						if (statWeapon != null) {
							this.equipment.setItem(Equipment.PRI_OH, statWeapon);
						} else  {
							this.equipment.setItem(Equipment.PRI_OH, Item.createItem(pri_oh, (Dice.roll("D6") >= 3)));
						}
					}
				}

				string sec_mh = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					sec_mh = node.getAttribute("sec_mh+");
				}
				if (sec_mh == null) {
					sec_mh = node.getAttribute("sec_mh"+level);
				}
				if (sec_mh == null) {
					sec_mh = node.getAttribute("sec_mh*");
				}
				if (sec_mh != null) {
					Item item = Item.createItem(sec_mh, (Dice.roll("D6") >= 3));
					this.equipment.setItem(Equipment.SEC_MH, item);
					if (item is Weapon && ((Weapon)item).isRanged()) {
						Weapon weapon = (Weapon)item;
						if (weapon.usesArrows()) {
							Arrow arrow = (Arrow)Item.createItem("Arrow");
							arrow.setItemCount(arrow.getStackSize());
							this.equipment.setItem(Equipment.SEC_OH, arrow);
						} else if (weapon.usesBolts()) {
							Arrow bolt = (Arrow)Item.createItem("Bolt");
							bolt.setItemCount(bolt.getStackSize());
							this.equipment.setItem(Equipment.SEC_OH, bolt);
						}
					}
				}
				if (this.equipment.getItem(Equipment.SEC_OH) == null) {
					string sec_oh = null;
					level = Dice.roll("D6");
					if (level + this.getLevelModifier() > 6) {
						sec_oh = node.getAttribute("sec_oh+");
					}
					if (sec_oh == null) {
						sec_oh = node.getAttribute("sec_oh"+level);
					}
					if (sec_oh == null) {
						sec_oh = node.getAttribute("sec_oh*");
					}
					if (sec_oh != null) {
						this.equipment.setItem(Equipment.SEC_OH, Item.createItem(sec_oh, (Dice.roll("D6") >= 3)));
					}
				}

				string helmet = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					helmet = node.getAttribute("helmet+");
				}
				if (helmet == null) {
					helmet = node.getAttribute("helmet"+level);
				}
				if (helmet == null) {
					helmet = node.getAttribute("helmet*");
				}
				if (helmet != null) {
					this.equipment.setItem(Equipment.HELMET, Item.createItem(helmet, (Dice.roll("D6")>=3)));
				}

				string armour = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					armour = node.getAttribute("armour+");
				}
				if (armour == null) {
					armour = node.getAttribute("armour"+level);
				}
				if (armour == null) {
					armour = node.getAttribute("armour*");
				}
				if (armour != null) {
					this.equipment.setItem(Equipment.ARMOUR, Item.createItem(armour, (Dice.roll("D6")>=3)));
				}

				// For spaulders, vambraces, gloves and boots a total of exactly 7 uses the "6"
				// variant and only 8 or more uses "+": with modifier 2, a roll of 5 gives spldrs6
				// and a roll of 6 gives spldrs+.
				string spldrs = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					if (level + this.getLevelModifier() == 7) {
						spldrs = node.getAttribute("spldrs6");
					} else {
						spldrs = node.getAttribute("spldrs+");
					}
				}
				if (spldrs == null) {
					spldrs = node.getAttribute("spldrs"+level);
				}
				if (spldrs == null) {
					spldrs = node.getAttribute("spldrs*");
				}
				if (spldrs != null) {
					this.equipment.setItem(Equipment.SPAULDERS, Item.createItem(spldrs, (Dice.roll("D6")>=3)));
				}

				string vmbrcs = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					if (level + this.getLevelModifier() == 7) {
						vmbrcs = node.getAttribute("vmbrcs6");
					} else {
						vmbrcs = node.getAttribute("vmbrcs+");
					}
				}
				if (vmbrcs == null) {
					vmbrcs = node.getAttribute("vmbrcs"+level);
				}
				if (vmbrcs == null) {
					vmbrcs = node.getAttribute("vmbrcs*");
				}
				if (vmbrcs != null) {
					this.equipment.setItem(Equipment.VAMBRACES, Item.createItem(vmbrcs, (Dice.roll("D6")>=3)));
				}

				string gloves = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					if (level + this.getLevelModifier() == 7) {
						gloves = node.getAttribute("gloves6");
					} else {
						gloves = node.getAttribute("gloves+");
					}
				}
				if (gloves == null) {
					gloves = node.getAttribute("gloves"+level);
				}
				if (gloves == null) {
					gloves = node.getAttribute("gloves*");
				}
				if (gloves != null) {
					this.equipment.setItem(Equipment.GLOVES, Item.createItem(gloves, (Dice.roll("D6")>=3)));
				}

				string boots = null;
				level = Dice.roll("D6");
				if (level + this.getLevelModifier() > 6) {
					if (level + this.getLevelModifier() == 7) {
						boots = node.getAttribute("boots6");
					} else {
						boots = node.getAttribute("boots+");
					}
				}
				if (boots == null) {
					boots = node.getAttribute("boots"+level);
				}
				if (boots == null) {
					boots = node.getAttribute("boots*");
				}
				if (boots != null) {
					this.equipment.setItem(Equipment.BOOTS, Item.createItem(boots, (Dice.roll("D6")>=3)));
				}
				// The value is "dice,threshold": the dice are rolled and the item is given when
				// the result reaches the threshold, which heroic mode lowers by one. int.Parse
				// throws if the threshold is not a number. Amulets with the listed effect bits go
				// into the backpack instead of being worn.
				if (node.getAttribute("amulet") != null) {
					string[] roll = node.getAttribute("amulet").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							Amulet amulet = (Amulet)Item.createRandomItem(ItemType.Amulet);
							if ((amulet.getEffect() & (TINY | FAST | HOSTILE | CHATTY | RIGHT_CLOAK)) == 0) {
								this.equipment.setItem(Equipment.AMULET, amulet);
							} else {
								this.itemArray.addItem(amulet);
							}
						}
					}
				}
				if (node.getAttribute("ring_1") != null) {
					string[] roll = node.getAttribute("ring_1").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							Ring ring = (Ring)Item.createRandomItem(ItemType.Ring);
							// Rings with any of the listed effect bits are also put in the
							// backpack rather than worn.
							if ((ring.getEffect() & (BEAST | MONSTER | ILLUSION | FREE_TURN | MISS_TURN)) == 0) {
								this.equipment.setItem(Equipment.RING_1, ring);
							} else {
								this.itemArray.addItem(ring);
							}
						}
					}
				}
				if (node.getAttribute("ring_2") != null) {
					string[] roll = node.getAttribute("ring_2").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							Ring ring = (Ring)Item.createRandomItem(ItemType.Ring);
							if ((ring.getEffect() & (BEAST | MONSTER | ILLUSION | FREE_TURN | MISS_TURN)) == 0) {
								this.equipment.setItem(Equipment.RING_2, ring);
							} else {
								this.itemArray.addItem(ring);
							}
						}
					}
				}
				// On success the offhand ammunition is replaced by a stack of 2D6 arrows or bolts
				// matching the main-hand ranged weapon; this check has no heroic adjustment.
				if (node.getAttribute("arrows") != null) {
					string[] roll = node.getAttribute("arrows").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							Item item = this.equipment.getItem(Equipment.PRI_MH);
							if (item != null && item is Weapon && ((Weapon)item).isRanged()) {
								Weapon weapon = (Weapon)item;
								if (weapon.usesArrows()) {
									Arrow arrow = (Arrow)Item.createItem("Arrow");
									arrow.setItemCount(Dice.roll("2D6"));
									this.equipment.setItem(Equipment.PRI_OH, arrow);
								} else if (weapon.usesBolts()) {
									Arrow bolt = (Arrow)Item.createItem("Bolt");
									bolt.setItemCount(Dice.roll("2D6"));
									this.equipment.setItem(Equipment.PRI_OH, bolt);
								}
							}
						}
					}
				}
				if (node.getAttribute("scroll") != null) {
					string[] roll = node.getAttribute("scroll").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							this.itemArray.addItem(Item.createRandomItem(ItemType.Scroll));
						}
					}
				}
				if (node.getAttribute("potion") != null) {
					string[] roll = node.getAttribute("potion").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							this.itemArray.addItem(Item.createRandomItem(ItemType.Potion));
						}
					}
				}
				if (node.getAttribute("wand") != null) {
					string[] roll = node.getAttribute("wand").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (Singletons.isHeroic()) {
							success--;
						}
						if (chance >= success) {
							this.itemArray.addItem(Item.createRandomItem(ItemType.Wand));
						}
					}
				}
				if (node.getAttribute("tome") != null) {
					string[] roll = node.getAttribute("tome").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							this.itemArray.addItem(Item.createRandomItem(ItemType.Tome));
						}
					}
				}
				// One success gives both a ration and a water flask, each with D3 uses.
				if (node.getAttribute("foods") != null) {
					string[] roll = node.getAttribute("foods").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							Food food = (Food)Item.createItem("Food Ration", true);
							food.setUseCount(Dice.roll("D3"));
							this.itemArray.addItem(food);
							Food water = (Food)Item.createItem("Water Flask", true);
							water.setUseCount(Dice.roll("D3"));
							this.itemArray.addItem(water);
						}
					}
				}
				// Here the attribute is a plain dice expression for the count; each piece is Ribs
				// with chance 1 in 3, otherwise Meat.
				if (node.getAttribute("rawmeat") != null) {
					int n = Dice.roll(node.getAttribute("rawmeat"));
					for (int i = 0; i < n; i++) {
						if (RNG.random(3) == 0) {
							this.itemArray.addItem(Item.createItem("Ribs"));
						} else {
							this.itemArray.addItem(Item.createItem("Meat"));
						}
					}
				}
				if (node.getAttribute("rawfish") != null) {
					int n = Dice.roll(node.getAttribute("rawfish"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Fish"));
					}
				}
				if (node.getAttribute("grasses") != null) {
					int n = Dice.roll(node.getAttribute("grasses"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Grass"));
					}
				}
				if (node.getAttribute("roots") != null) {
					int n = Dice.roll(node.getAttribute("roots"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Root"));
					}
				}
				// The total is split into stacks of 50 plus one remainder stack: 137 gives two
				// stacks of 50 and one of 37.
				if (node.getAttribute("coins") != null) {
					int total = Dice.roll(node.getAttribute("coins"));
					if (total > 0) {
						int k = total / 50;
						for (int i = 0; i < k; i++) {
							Coin coin = (Coin)Item.createItem("Gold Coin");
							coin.setItemCount(50);
							this.itemArray.addItem(coin);
						}
						Coin remainder = (Coin)Item.createItem("Gold Coin");
						remainder.setItemCount(total % 50);
						this.itemArray.addItem(remainder);
					}
				}
				if (node.getAttribute("rocks") != null) {
					int n = Dice.roll(node.getAttribute("rocks"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Rock"));
					}
				}
				if (node.getAttribute("stars") != null) {
					int n = Dice.roll(node.getAttribute("stars"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Throwing Star"));
					}
				}
				if (node.getAttribute("bombs") != null) {
					int n = Dice.roll(node.getAttribute("bombs"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Smoke Bomb"));
					}
				}
				if (node.getAttribute("knives") != null) {
					int n = Dice.roll(node.getAttribute("knives"));
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Throwing Knife"));
					}
				}
				if (node.getAttribute("souls") != null) {
					int n = Dice.roll(node.getAttribute("souls"));
					for (int i = 0; i < n; i++) {
						if (Dice.roll("D6") >= 5) {
							this.itemArray.addItem(Item.createItem("Black Soul Gem"));
						} else {
							this.itemArray.addItem(Item.createItem("Soul Gem"));
						}
					}
				}
				// Accepts either "dice,threshold" for at most one item or a plain dice expression
				// for a count; runes, charms and the crafting materials below use the same two
				// forms.
				if (node.getAttribute("jaldalin") != null) {
					int n = 0;
					string[] roll = node.getAttribute("jaldalin").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("jaldalin"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createEnchantedItem(false));
					}
				}
				// Runes only drop once the DWARFAGEDDON challenge is complete; ores, skins,
				// flexweave, wood and scrap need CRAFTALICIOUS.
				if (node.getAttribute("runes") != null && Achievements.isCompleted(Challenge.DWARFAGEDDON)) {
					int n = 0;
					string[] roll = node.getAttribute("runes").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("runes"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createRandomItem(ItemType.Rune));
					}
				}
				if (node.getAttribute("charms") != null) {
					int n = 0;
					string[] roll = node.getAttribute("charms").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("charms"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createRandomItem(ItemType.Charm));
					}
				}
				if (node.getAttribute("ores") != null && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false)) {
					int n = 0;
					string[] roll = node.getAttribute("ores").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("ores"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Tithril Ore", true));
					}
				}
				if (node.getAttribute("skins") != null && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false)) {
					int n = 0;
					string[] roll = node.getAttribute("skins").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("skins"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Bearskin", true));
					}
				}
				if (node.getAttribute("flexes") != null && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false)) {
					int n = 0;
					string[] roll = node.getAttribute("flexes").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("flexes"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Flexweave", true));
					}
				}
				if (node.getAttribute("woods") != null && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false)) {
					int n = 0;
					string[] roll = node.getAttribute("woods").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("woods"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Hardwood", true));
					}
				}
				if (node.getAttribute("scraps") != null && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false)) {
					int n = 0;
					string[] roll = node.getAttribute("scraps").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							n = 1;
						}
					} else {
						n = Dice.roll(node.getAttribute("scraps"));
					}
					for (int i = 0; i < n; i++) {
						this.itemArray.addItem(Item.createItem("Scrap", true));
					}
				}
				// On success the creature becomes a hostile face-covered bandit, and with
				// CRAFTALICIOUS a 6 on D6 adds a schematic.
				if (node.getAttribute("bandit") != null) {
					string[] roll = node.getAttribute("bandit").Split(',');
					if (roll != null && roll.Length == 2) {
						int chance = Dice.roll(roll[0].Trim());
						int success = int.Parse(roll[1].Trim());
						if (chance >= success) {
							this.setFaceCover(true);
							this.setHostile(true);
							if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) && Dice.roll("D6") == 6) {
								this.itemArray.addItem(Item.createItem("Schematic", true));
							}
						}
					}
				}
				// Merchants get a 12 by 3 stock of 3 + D3, that is 4 to 6, merchant items plus
				// food, sorted.
				if (node.getAttribute("merchant") != null) {
					this.merchandise = new ItemArray(12, 3);
					int n = 3 + Dice.roll("D3");
					for (int i = 0; i < n; i++) {
						this.merchandise.addItem(Item.createMerchantItem(true));
					}
					Singletons.createFoodStuffs(this.merchandise, true);
					this.merchandise.sortItems();
				}
				// Replacing the dialogue keeps any alias it already had and marks the creature
				// KNOWN.
				if (node.getAttribute("dialogue") != null) {
					string alias = this.dialogue?.getAlias();
					this.dialogue = new Dialogue(node.getAttribute("dialogue"));
					if (alias != null) {
						this.dialogue.setAlias(alias);
						this.setKnown(true);
					}
				}
				// An alias alone creates an empty dialogue to hold it, since getLocalizedName
				// reads aliases from the dialogue.
				if (node.getAttribute("alias") != null) {
					if (this.dialogue == null) {
						this.dialogue = new Dialogue((string)null);
					}
					this.dialogue.setAlias(node.getAttribute("alias"));
					this.setKnown(true);
				}
				// Humanoids have a 2 percent chance (5 in heroic mode) of a random enchantment on
				// an enchantable main-hand item.
				Item mainHand = this.getMainHandItem();
				int bonus = Singletons.isHeroic() ? 5 : 2;
				if (RNG.random(100) < bonus && this.isHumanoid() && mainHand is Enchantable) {
					Enchants.applyRandomEnchant((Enchantable)mainHand, false);
				}
			} else {
				this.setHealth(0, null);
				this.setDeadened(true);
			}
		}

		protected void initAbilities(XMLTree data, string classStr)
		{
			this.initAbilities(data, classStr, true);
		}

		/// <summary>
		/// Loads stats for the current level from the named template and also overwrites name, kill
		/// experience, sound, texture and light radius. A missing template or level row leaves the
		/// creature dead and deadened; adjustHealth decides whether health and energy are reset to
		/// their new maxima.
		/// </summary>
		protected void initAbilities(XMLTree data, string classStr, bool adjustHealth)
		{
			XMLNode node = data.getRoot().findChildByAttribute("name", classStr);
			if (node != null) {
				if (node.getAttribute("name") != null) {
					this.setName(node.getAttribute("name"));
				}
				if (node.getAttribute("killexp") != null) {
					this.killExp = node.getIntAttribute("killexp");
				}
				if (node.getAttribute("movesnd") != null) {
					this.moveSound = (Sound)node.getIntAttribute("movesnd");
				}
				if (node.getAttribute("texture") != null) {
					this.imageIndex = node.getIntAttribute("texture");
				}
				if (node.getAttribute("lightrd") != null) {
					this.lightRadius = node.getIntAttribute("lightrd");
				}
				int level = this.getLevel();
				int[] values = null;
				// Level rows exist at 1, 2, 5, 8, 11, 14, 17 and 20; the highest row not above the
				// level is used, so level 10 reads level8.
				if (level >= 20) {
					values = ArrayUtils.stringToArray(node.getAttribute("level20"), ',');
				} else if (level >= 17) {
					values = ArrayUtils.stringToArray(node.getAttribute("level17"), ',');
				} else if (level >= 14) {
					values = ArrayUtils.stringToArray(node.getAttribute("level14"), ',');
				} else if (level >= 11) {
					values = ArrayUtils.stringToArray(node.getAttribute("level11"), ',');
				} else if (level >= 8) {
					values = ArrayUtils.stringToArray(node.getAttribute("level8"), ',');
				} else if (level >= 5) {
					values = ArrayUtils.stringToArray(node.getAttribute("level5"), ',');
				} else if (level >= 2) {
					values = ArrayUtils.stringToArray(node.getAttribute("level2"), ',');
				} else {
					values = ArrayUtils.stringToArray(node.getAttribute("level1"), ',');
				}
				// Ten comma-separated values are expected in this order: strength, agility,
				// stamina, charisma, then physical, fire, frost, shock, poison and disease
				// resistance.
				if (values != null) {
					this.abilities[0].value = values[0];
					this.abilities[1].value = values[1];
					this.abilities[2].value = values[2];
					this.abilities[3].value = values[3];
					this.resistances[0].value = values[4];
					this.resistances[1].value = values[5];
					this.resistances[2].value = values[6];
					this.resistances[3].value = values[7];
					this.resistances[4].value = values[8];
					this.resistances[5].value = values[9];
					if (adjustHealth) {
						this.health = this.getMaxHealth();
						this.energy = this.getMaxEnergy();
					}
				} else {
					this.setHealth(0, null);
					this.setDeadened(true);
				}
			} else {
				this.setHealth(0, null);
				this.setDeadened(true);
			}
		}

		/// <summary>
		/// spell0 is always learned, and spellN from level 3N on: at level 7 spell0 to spell2. Bits
		/// are only ever set here, never cleared, so calling again after a level-up just adds the
		/// new ones. initKnownTalents below follows the same schedule.
		/// </summary>
		protected void initKnownSpells(XMLTree data, string classStr)
		{
			XMLNode node = data.getRoot().findChildByAttribute("name", classStr);
			if (node != null) {
				if (node.getAttribute("spell0") != null) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell0")), true);
				}
				if (node.getAttribute("spell1") != null && this.getLevel() >= 3) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell1")), true);
				}
				if (node.getAttribute("spell2") != null && this.getLevel() >= 6) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell2")), true);
				}
				if (node.getAttribute("spell3") != null && this.getLevel() >= 9) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell3")), true);
				}
				if (node.getAttribute("spell4") != null && this.getLevel() >= 12) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell4")), true);
				}
				if (node.getAttribute("spell5") != null && this.getLevel() >= 15) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell5")), true);
				}
				if (node.getAttribute("spell6") != null && this.getLevel() >= 18) {
					this.setSpellKnown(Spells.getSpellByName(node.getAttribute("spell6")), true);
				}
			} else {
				this.setHealth(0, null);
				this.setDeadened(true);
			}
		}

		protected void initKnownTalents(XMLTree data, string classStr)
		{
			XMLNode node = data.getRoot().findChildByAttribute("name", classStr);
			if (node != null) {
				if (node.getAttribute("talent0") != null) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent0")), true);
				}
				if (node.getAttribute("talent1") != null && this.getLevel() >= 3) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent1")), true);
				}
				if (node.getAttribute("talent2") != null && this.getLevel() >= 6) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent2")), true);
				}
				if (node.getAttribute("talent3") != null && this.getLevel() >= 9) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent3")), true);
				}
				if (node.getAttribute("talent4") != null && this.getLevel() >= 12) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent4")), true);
				}
				if (node.getAttribute("talent5") != null && this.getLevel() >= 15) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent5")), true);
				}
				if (node.getAttribute("talent6") != null && this.getLevel() >= 18) {
					this.setTalentKnown(Talents.getTalentByName(node.getAttribute("talent6")), true);
				}
			} else {
				this.setHealth(0, null);
				this.setDeadened(true);
			}
		}

		/// <summary>
		/// Format is "name,magnitude,direction"; Int32.Parse throws on non-numeric parts, and a
		/// magnitude of 0 or less adds nothing.
		/// </summary>
		private void initEffect(string effect)
		{
			if (effect != null) {
				string[] split = effect.Split(',');
				if (split != null && split.Length == 3) {
					string name = split[0];
					int magnitude = 0;
					int direction = 0;

					magnitude = Int32.Parse(split[1]);
					direction = Int32.Parse(split[2]);

					if (name != null && magnitude > 0) {
						this.effects.addEffect(Effects.getEffectByName(name), magnitude, direction, null, false);
					}
				}
			}
		}

		/// <summary>
		/// Up to seven effect attributes, effect0 to effect6, each optional.
		/// </summary>
		protected void initEffects(XMLTree data, string classStr)
		{
			XMLNode node = data.getRoot().findChildByAttribute("name", classStr);
			if (node != null) {
				this.initEffect(node.getAttribute("effect0"));
				this.initEffect(node.getAttribute("effect1"));
				this.initEffect(node.getAttribute("effect2"));
				this.initEffect(node.getAttribute("effect3"));
				this.initEffect(node.getAttribute("effect4"));
				this.initEffect(node.getAttribute("effect5"));
				this.initEffect(node.getAttribute("effect6"));
			} else {
				this.setHealth(0, null);
				this.setDeadened(true);
			}
		}

		protected XMLTree getCreatureList()
		{
			return this.getCreatureList(this.name);
		}

		/// <summary>
		/// Returns the first template table containing a child with that name, or null if none does
		/// or the name is null.
		/// </summary>
		protected XMLTree getCreatureList(string classStr)
		{
			if (classStr != null) {
				for (int i = 0; i < CREATURES.Length; i++) {
					XMLTree data = CREATURES[i].data;
					if (data != null && data.getRoot() != null && data.getRoot().findChildByAttribute("name", classStr) != null) {
						return data;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Starts with a "Random" entry; inside the Unity editor every template name is listed, in
		/// builds only templates with a rolls attribute, which are the ones initEverything can pick
		/// at random.
		/// </summary>
		public static List<string> listCreatureNames()
		{
			List<string> list = new List<string>();
			list.Add("Random");
			for (int i = 0; i < CREATURES.Length; i++) {
				XMLTree data = CREATURES[i].data;
				if (data != null && data.getRoot() != null) {
					XMLNode child = data.getRoot().getChild();
					int size = data.getRoot().countChildren();
					for (int j = 0; j < size; j++) {
						if (UnityEngine.Application.isEditor || child.getAttribute("rolls") != null) {
							list.Add(child.getAttribute("name"));
						}
						child = child.getNext();
					}
				}
			}
			return list;
		}
	}
}
