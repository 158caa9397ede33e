/*
 * Defines the human creature, covering random and name-driven construction, its relation rules
 * toward other creatures, and a builder for the XML list of human classes. Both building
 * constructors set a random level and appearance and then call initEverything. The named
 * constructor goes on to change the gear and inventory that call left, for sentries and for
 * specific names, and then refills health and energy. The three static ability tables supply the
 * comma-joined level rows that createHumanList writes into most class nodes. isFriendlyTowards and
 * isHostileTowards defer to the base class first, and isSentry feeds back into the constructor's
 * first branch.
 */
using System;

using Jaldalin.Utils;
using Jaldalin.XML;

using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	/// <summary>
	/// Represents a human creature.
	/// </summary>
	public class Human : Creature
	{
		/// <summary>
		/// Eight rows of ten values each. createHumanList writes row 0 through row 7 as the
		/// attributes level1, level2, level5, level8, level11, level14, level17 and level20, so
		/// every table must keep eight rows for those indexed reads. Between consecutive rows
		/// exactly one of the first four entries rises by one and the last six stay zero; for
		/// example row 3 {8,7,9,7} becomes row 4 {9,7,9,7}. Rows are read through their values
		/// field each time the list is built, so changing a row changes every class built
		/// afterwards.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] MELEE_ABILITIES = { new Jaldalin.Utils.IntArray(new int[] { 7, 7, 7, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 8, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 8, 7, 8, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 8, 7, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 9, 7, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 9, 8, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 9, 8, 10, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 10, 8, 10, 7, 0, 0, 0, 0, 0, 0 }) };
		/// <summary>
		/// Same layout as the melee table, but the steps raise the second and third entries while
		/// the fourth stays at 7, running from {7,7,7,7} at row 0 to {8,10,10,7} at row 7.
		/// createHumanList uses it for ranged classes and also for several classes whose type
		/// string says Melee. Which table a class gets is chosen per class there and does not
		/// follow from its type attribute.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] RANGED_ABILITIES = { new Jaldalin.Utils.IntArray(new int[] { 7, 7, 7, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 8, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 8, 8, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 8, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 9, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 8, 9, 9, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 8, 9, 10, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 8, 10, 10, 7, 0, 0, 0, 0, 0, 0 }) };
		/// <summary>
		/// Caster progression. The first entry stays 7 throughout while the others climb one step
		/// per row, from {7,7,7,7} at row 0 to {7,8,10,10} at row 7. Several caster entries in
		/// createHumanList read rows 0 to 5 from here and then write literal strings for level17
		/// and level20 instead of rows 6 and 7.
		/// </summary>
		private static Jaldalin.Utils.IntArray[] CASTER_ABILITIES = { new Jaldalin.Utils.IntArray(new int[] { 7, 7, 7, 7, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 7, 8, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 8, 8, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 8, 9, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 7, 9, 9, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 8, 9, 9, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 8, 10, 9, 0, 0, 0, 0, 0, 0 }), new Jaldalin.Utils.IntArray(new int[] { 7, 8, 10, 10, 0, 0, 0, 0, 0, 0 }) };
		/// <summary>
		/// The entries are passed as keys. getRandomName hands the picked string to
		/// Localization.getString under the MaleNames category, so renaming or respelling an entry
		/// changes which key is looked up.
		/// </summary>
		private static string[] MALE_NAMES = { "Abner", "Aiden", "Amos", "Arthur", "Baldwin", "Bernard", "Brian", "Byron", "Caleb", "Cedric", "Corwin", "Cyril", "Damon", "Declan", "Dorian", "Duncan", "Edmund", "Egbert", "Elijah", "Ethan", "Falkner", "Fergus", "Ferris", "Francis", "Gabriel", "Gideon", "Gilbert", "Giles", "Harold", "Herbert", "Horatio", "Hubert", "Igor", "Irvin", "Isaac", "Ivar", "Jacob", "Jerome", "Joseph", "Joshua", "Kendall", "Kenneth", "Kiefer", "Konrad", "Lambert", "Leonard", "Lucas", "Lyndon", "Magnus", "Marcus", "Milburn", "Morgan", "Nathan", "Nigel", "Norman", "Norris", "Oliver", "Orson", "Otis", "Owen", "Percival", "Patrick", "Philbert", "Philip", "Quimby", "Quentin", "Quinn", "Randolph", "Reginald", "Richard", "Rupert", "Samuel", "Shamus", "Sigmund", "Stewart", "Thomas", "Titus", "Tobias", "Tristan", "Udolf", "Uriah", "Vaughan", "Vernon", "Victor", "Vincent", "Walter", "Warren", "Wesley", "Wilbur", "Zachary" };
		/// <summary>
		/// Same role as the male list, looked up under the FemaleNames category instead.
		/// </summary>
		private static string[] FEMALE_NAMES = { "Agnes", "Anita", "Astrid", "Audrey", "Bella", "Bianca", "Brenda", "Brooke", "Caitlin", "Caroline", "Catherine", "Cynthia", "Daphne", "Deborah", "Deirdre", "Drucilla", "Edith", "Eileen", "Eleanor", "Evelyn", "Fawn", "Faye", "Fiona", "Frida", "Gabrielle", "Genevieve", "Guinevere", "Gwendolyn", "Hayley", "Hannah", "Harriet", "Heather", "Imogen", "Ingrid", "Irene", "Iris", "Joanna", "Judith", "Juliet", "Justine", "Kathleen", "Katrina", "Kayleigh", "Kirsten", "Leah", "Lilith", "Lindsay", "Lucia", "Magda", "Marian", "Miriam", "Moira", "Nadia", "Natalie", "Nicole", "Nora", "Octavia", "Odette", "Olivia", "Ophelia", "Phoebe", "Phyllis", "Primrose", "Prudence", "Rachel", "Renee", "Rose", "Ruth", "Sabrina", "Sharon", "Sheila", "Sybil", "Tanya", "Tara", "Teresa", "Trixie", "Ulrica", "Ursula", "Valerie", "Veronica", "Victoria", "Vivian", "Willow", "Winifred", "Winona", "Wynne", "Xenia", "Yvette", "Yvonne", "Zelene" };
		
		/// <summary>
		/// Gets a random name based on the gender of the human.
		///
		/// @param female a flag denoting if the human requested to be female, or not.
		/// @return a name of the human.
		/// </summary>
		public static string getRandomName(Boolean female)
		{
			// The random draw is used directly as an array index, so RNG.random(n) must return a
			// value in 0..n-1 for the lookup to stay in range. The flag picks the list and the
			// Localization category together. The female list is always paired with FemaleNames
			// and the male list with MaleNames, and changing one side of a pair without the other
			// would look a name up under the wrong category.
			if (female)
				return Localization.getString(StrCat.FemaleNames, FEMALE_NAMES[Jaldalin.Utils.RNG.random(FEMALE_NAMES.Length)]);
			else
				return Localization.getString(StrCat.MaleNames, MALE_NAMES[Jaldalin.Utils.RNG.random(MALE_NAMES.Length)]);
		}
		
		/// <summary>
		/// Creates a new human with a random level and appearance.
		/// </summary>
		public Human() : base(CreatureType.Human)
		{
			// Basic human initialisation:
			setName("Human");

			// Both building constructors fix the level before appearance and before
			// initEverything, so that call runs with the random level already in place. Moving
			// setRandomLevel after it would change the level in effect while initialisation runs.
			setRandomLevel();

			// Each appearance field is cast from RNG.random(8). A C# enum cast accepts any int
			// without checking, so each of these three enums needs a defined member for every
			// value the draw can return, or the field ends up holding an unnamed value.
			setShirtColor((ShirtColor) RNG.random(8));
			setHairStyle((HairStyle) RNG.random(8));
			setHairColor((HairColor) RNG.random(8));
			
			// Initialisation runs last and without a name here, so a human built this way never
			// passes through the name-specific gear changes of the next constructor and keeps all
			// three random appearance picks.
			initEverything();
		}
		
		/// <summary>
		/// Creates a new human of the given name.  Defaults to no name if none is provided.
		///
		/// @param name the desired name of the human.
		/// </summary>
		public Human(String name) : base(CreatureType.Human)
		{
			// Basic human initialisation:
			setName("Human");

			// Same level and appearance setup as the parameterless constructor. Several named
			// branches below overwrite some or all of the three random appearance picks after
			// initEverything has run.
			setRandomLevel();

			setShirtColor((ShirtColor) RNG.random(8));
			setHairStyle((HairStyle) RNG.random(8));
			setHairColor((HairColor) RNG.random(8));
			
			// The name goes to initEverything before any branch runs. Every branch below reads
			// equipment slots and inventory as this call left them and edits those same items, so
			// it has to come first.
			initEverything(name);

			// A null name skips every branch and also the health and energy refill at the end, so
			// this constructor then changes nothing after initEverything.
			if (name != null)
			{
				// This test comes first in the else-if chain, so any human for which isSentry()
				// returns true takes this branch, and the named branches below are skipped even
				// when the name matches one of them. isSentry() is overridden in this class to
				// return false for known humans, which lets a known human reach the named
				// branches. The plain names Knight and Archmage also land here whether or not they
				// are sentries.
				if (isSentry() || name.CompareTo("Knight") == 0 || name.CompareTo("Archmage") == 0)
				{
					/// Starts everyone off with a free ring of sustenance...
					Ring ringOfSustenance = (Ring) Item.createItem("Ring of Sustenance", true);
					// The ring is blessed and marked static before it is placed, and setItem
					// targets RING_1 whatever initEverything may already have equipped there.
					ringOfSustenance.setBlessed(true);
					ringOfSustenance.setStatic(true);

					getEquipment().setItem(Equipment.RING_1, ringOfSustenance);


					// The four slots are read once, before any roll. Later rolls modify these same
					// item objects, so one item can be enchanted by both the general roll and the
					// elite roll below. A null slot skips every step for that slot.
					Item mainHand = getMainHandItem();
					Item offHand = getOffhandItem();

					Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);

					/// A one in three chance at an undamaged enchanted weapon.
					if (mainHand != null && Dice.roll("D6") >= 5)
					{
						// The cast assumes the main-hand item implements Enchantable. The enchant
						// is applied first and the item is then marked undamaged, so the weapon
						// ends up both enchanted and repaired.
						Enchants.applyRandomEnchant(((Enchantable) mainHand), false);
						mainHand.setDamaged(false);
					}

					/// A more elite sentry has increased chances to have extra things equipped.
					if (name.CompareTo("Knight") == 0 || name.CompareTo("Archmage") == 0)
					{
						// Only the plain Knight and Archmage names get these extra rolls; sentries
						// under any other name stop after the roll above. Each slot rolls its own
						// D6 and needs 4 or more, an even chance per slot. The main-hand roll is
						// separate from the 5-or-more roll above, so with fair dice both succeed
						// one time in six (1/3 × 1/2), and the weapon then carries two random
						// enchants plus the blessing.
						if (mainHand != null && Dice.roll("D6") >= 4)
						{
							mainHand.setBlessed(true);
							mainHand.setDamaged(false);
							Enchants.applyRandomEnchant(((Enchantable) mainHand), false);
						}

						// Head and body are repaired and enchanted but, unlike the main hand, not
						// blessed. Each uses the Enchantable cast without a type test, so when
						// present they must implement it.
						if (head != null && Dice.roll("D6") >= 4)
						{
							head.setDamaged(false);
							Enchants.applyRandomEnchant(((Enchantable) head), false);
						}
						if (body != null && Dice.roll("D6") >= 4)
						{
							body.setDamaged(false);
							Enchants.applyRandomEnchant(((Enchantable) body), false);
						}
						// The off hand is the only slot tested with 'is Enchantable' before its
						// cast. Because && short-circuits, no die is rolled for a missing or
						// non-enchantable off-hand item, and that item is left unchanged.
						if (offHand != null && offHand is Enchantable && Dice.roll("D6") >= 4)
						{
							offHand.setDamaged(false);
							Enchants.applyRandomEnchant(((Enchantable) offHand), false);
						}
					}
				}
				else if (name.CompareTo("Prince Altren") == 0)
				{
		  			// This branch uses fixed enchant values instead of random ones. Head and body
		  			// are uncursed, blessed and repaired, then given set enchant numbers through
		  			// the Enchantable cast. An empty slot skips only that slot.
		  			Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
						((Enchantable) head).setEnchant(25165824L);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
						((Enchantable) body).setEnchant(20971520L);
					}

				    // Static, blessed rings go into both RING_1 and RING_2. The local variable is
				    // reused for the second ring only after the first has been handed to setItem.
				    Ring ring = (Ring) Item.createItem("Ring of Accuracy", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				    
				    ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					// A static potion of potency 5 is added, then createFoodStuffs fills the same
					// inventory with its second argument false. Most named branches end with this
					// same potion-and-food pair. The sentry branch, the bomb-and-poison branch and
					// two later branches add neither.
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Master Gifin-Gif") == 0)
				{
					// All four slots are read first. Both weapon slots are cast to Weapon and
					// given the same fixed poison value with second argument 1, so when present
					// each must be a Weapon instance.
					Item mainHand = getMainHandItem();
					Item offHand = getOffhandItem();
		  		    Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					if (mainHand != null)
				  	  ((Weapon) mainHand).setPoison(136L, 1);
					
					if (offHand != null)
			  		  ((Weapon) offHand).setPoison(136L, 1);
					
					// Head and body are uncursed, blessed and repaired, and take the constants
					// CAN_BLOCK and MISS_TURN, as they stand, as their enchant values.
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
						((Enchantable) head).setEnchant(CAN_BLOCK);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
						((Enchantable) body).setEnchant(MISS_TURN);
					}

				    // Only RING_2 is set in this branch. RING_1 keeps whatever initEverything
				    // equipped.
				    Ring ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);

					// j is rolled once in the loop initialiser, so a D2 gives one or two
					// iterations. With j = 2 the body runs for i = 0 and i = 1, creating and
					// adding two separate bomb items.
					for (int i = 0, j = Dice.roll("D2"); i < j; i++)
					{
						Item bomb = Item.createItem("Death Star", true);
						getItemArray().addItem(bomb);
					}
				}
				else if (name.CompareTo("Blackhand") == 0)
				{
					// Unlike most named branches this one adds no rings, potion or food. It only
					// enchants and poisons the weapon slots and adds bombs.
					Item mainHand = getMainHandItem();
					Item offHand = getOffhandItem();
					
		  			// weapPoison starts at 8, and one D6 roll adds exactly one of six amounts. For
		  			// example, a roll of 2 gives 8 + 4 = 12, and a roll of 3 gives 8 + 128 = 136.
		  			// The value is rolled once, so both hands receive the same poison.
		  			long weapPoison = 8L;
		  			switch (Dice.roll("D6"))
		  			{
			  			case 1: weapPoison++; break;
			  			case 2: weapPoison+=4; break;
			  			case 3: weapPoison+=128; break;
			  			case 4: weapPoison+=BEAST; break;
			  			case 5: weapPoison+=DAEMON; break;
			  			case 6: weapPoison+=HUMANOID; break;
		  			}
					
					if (mainHand != null)
					{
						// Each hand rolls its own D6 for an enchant and needs 4 or more. Poison is
						// applied afterwards whether or not that roll succeeded. The Enchantable
						// and Weapon casts assume each present hand item is both.
						if (Dice.roll("D6") >= 4)
						{
							Enchants.applyRandomEnchant((Enchantable) mainHand, false);
							mainHand.setDamaged(false);
						}
						
						((Weapon) mainHand).setPoison(weapPoison, 1);
					}
					if (offHand != null)
					{
						if (Dice.roll("D6") >= 4)
						{
							Enchants.applyRandomEnchant((Enchantable) offHand, false);
							offHand.setDamaged(false);
						}

						((Weapon) offHand).setPoison(weapPoison, 1);
					}
					
					// Same one-or-two bomb count as the earlier bomb loop. Here the D2 result is
					// stored before the loop rather than in its initialiser.
					int i = Dice.roll("D2");
					for (int j = 0; j < i; j++)
					{
						Item bomb = Item.createItem("Death Star", true);
						getItemArray().addItem(bomb);
					}
				}
				else if (name.CompareTo("Beartamer Gareth") == 0)
				{
		  			// Head and body are uncursed, blessed and repaired but given no enchant. A
		  			// missing slot is skipped.
		  			Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
					}

				    // The regeneration ring is blessed but, unlike the fortitude ring placed in
				    // RING_2 just after, not marked static.
				    Ring ring = (Ring) Item.createItem("Ring of Regeneration", true);
				    ring.setBlessed(true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				    
				    ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Ice Queen Altara") == 0)
				{
					// Shirt and hair colour are forced, overriding the random picks made earlier
					// in this constructor. Hair style keeps its random value.
					setShirtColor(ShirtColor.White);
					setHairColor(HairColor.White);
		  
		  			// The blessed amulet fills the AMULET slot. This branch touches no armour or
		  			// weapons and sets no RING_1.
		  			Amulet amulet = (Amulet) Item.createItem("Amulet of Protection", true);
				    amulet.setBlessed(true);
				    
					getEquipment().setItem(Equipment.AMULET, amulet);
					
				    Ring ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
					
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);
					
					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Archmage Gyffendal") == 0)
				{
					// All three appearance fields are fixed here, so none of the constructor's
					// earlier random picks survive for this name.
					setShirtColor(ShirtColor.Pink);
					setHairStyle(HairStyle.Short4);
					setHairColor(HairColor.Black);
		  
	  				// A blessed amulet goes in AMULET, plus a static blessed fortitude ring in
	  				// RING_2. RING_1 is not set.
	  				Amulet amulet = (Amulet) Item.createItem("Amulet of Abjuration", true);
				    amulet.setBlessed(true);
				    
					getEquipment().setItem(Equipment.AMULET, amulet);
					
				    Ring ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
	  				getEquipment().setItem(Equipment.RING_2, ring);
					
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);
					
					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Ryan the Trickster") == 0)
				{
					// All three appearance fields are fixed, replacing the random picks made at
					// the top of the constructor.
					setShirtColor(ShirtColor.Green);
					setHairStyle(HairStyle.Short2);
					setHairColor(HairColor.Blonde);
		  
	  				// This amulet is marked cursed rather than blessed. It is the only item that
	  				// any branch in this constructor curses.
	  				Amulet amulet = (Amulet) Item.createItem("Amulet of Pestilence", true);
				    amulet.setCursed(true);
				    
					getEquipment().setItem(Equipment.AMULET, amulet);
				    
					// Three separate scrolls are created. Each result is cast to Scroll, so
					// createItem must return a Scroll for this name, and the result is then stored
					// in an Item variable and added.
					for (int i = 0; i < 3; i++)
					{
						Item scroll = (Scroll) Item.createItem("Scroll of Polymorph", true);
						getItemArray().addItem(scroll);
					}
					
				    Ring ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
					
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);
					
					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Swordmaster Logar") == 0)
				{
		  			// Head and body get the same handling as the other bless-and-repair branches:
		  			// uncursed, blessed and repaired, with no enchant.
		  			Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
					}

				    // The flags are the reverse of the similar branch above. Here the regeneration
				    // ring is blessed and static, while the fortitude ring in RING_2 is only
				    // blessed.
				    Ring ring = (Ring) Item.createItem("Ring of Regeneration", true);
				    ring.setBlessed(true);
				    ring.setStatic(true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				    
				    ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Ranger Satyr'Dae") == 0)
				{
					// Head and body both take the same RIGHT_CLOAK constant as their enchant,
					// after being uncursed, blessed and repaired.
					Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
						((Enchantable) head).setEnchant(RIGHT_CLOAK);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
						((Enchantable) body).setEnchant(RIGHT_CLOAK);
					}

				    // This accuracy ring gets neither the blessed nor the static flag, unlike the
				    // accuracy rings placed in other branches.
				    Ring ring = (Ring) Item.createItem("Ring of Accuracy", true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				    
				    ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Dawid the Paladin") == 0)
				{
		  			// Only the armour pieces are blessed and repaired. Both weapon slots keep what
		  			// initEverything equipped, and no RING_1 is set.
		  			Item body = getEquippedItem(Equipment.ARMOUR);
					Item head = getEquippedItem(Equipment.HELMET);
		  
					if (head != null)
					{
						head.setCursed(false);
						head.setBlessed(true);
						head.setDamaged(false);
					}
					if (body != null)
					{
						body.setCursed(false);
						body.setBlessed(true);
						body.setDamaged(false);
					}

				    Ring ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Leo Noerde") == 0)
				{
					// Fixed appearance, then a single blessed static sustenance ring in RING_1,
					// with no potion or food after it. Because the sentry test sits first in the
					// chain, this branch and every other named branch run only when isSentry()
					// returned false.
					setShirtColor(ShirtColor.Pink);
					setHairStyle(HairStyle.Short4);
					setHairColor(HairColor.Black);
		  
				    Ring ring = (Ring) Item.createItem("Ring of Sustenance", true);
				    ring.setBlessed(true);
				    ring.setStatic(true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				}
				else if (name.CompareTo("Boarstone") == 0)
				{
				    // Two static blessed rings fill both ring slots, followed by the usual potion
				    // and food. Equipped armour and weapons are not touched.
				    Ring ring = (Ring) Item.createItem("Ring of Accuracy", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
				    
					getEquipment().setItem(Equipment.RING_1, ring);
				    
				    ring = (Ring) Item.createItem("Ring of Fortitude", true);
				    ring.setStatic(true);
				    ring.setBlessed(true);
		  
		  			getEquipment().setItem(Equipment.RING_2, ring);
				    
					Potion potion = (Potion) Item.createItem("Potion of Healing", true);
					potion.setPotency(5);
					potion.setStatic(true);
		  
					getItemArray().addItem(potion);

					Singletons.createFoodStuffs(getItemArray(), false);
				}
				else if (name.CompareTo("Ken'nih") == 0)
				{
					// Appearance is fixed even though the creature is then left at zero health.
					setShirtColor(ShirtColor.Orange);
					setHairStyle(HairStyle.Long3);
					setHairColor(HairColor.Black);
		  
					// Health is set to zero and the creature is flagged as deadened. The return
					// skips the refill at the end of the constructor, which would otherwise
					// restore maximum health and undo the zero.
					setHealth(0, null);
					setDeadened(true);
		  
					return;
				}
		  
				// Reached for every non-null name except the branch that returns early, including
				// names that matched no branch at all. As a result, every such human starts this
				// constructor's result at full health and energy. The null second argument is
				// passed as it stands.
				setHealth(getMaxHealth(), null);
				setEnergy(getMaxEnergy());
			}
		}
		
		/// <summary>
		/// Creates a copy of the given human.
		///
		/// @param human the human to copy.
		/// </summary>
		public Human(Human human) : base(human)
		{
		}
		
		/// <summary>
		/// Creates a human from the given XML node.
		///
		/// @param node the node representing a human.
		/// </summary>
		public Human(XMLNode node) : base(CreatureType.Human)
		{
			// The Human creature type is passed to the base constructor, and the node is then
			// loaded. No random level, appearance or initEverything runs on this path, so every
			// value comes from fromXMLNode.
			fromXMLNode(node);
		}

		/// <summary>
		/// Duplicates the human.
		///
		/// @return a copy of the human as a Creature.
		/// </summary>
		public override Creature duplicate()
		{
			// Uses the copy constructor, which only forwards the source to the base copy
			// constructor. Human declares no instance fields of its own, so nothing else needs
			// copying here.
			return new Human(this);
		}
		
		/// <summary>
		/// Checks if the human is a friend towards the given creature.
		///
		/// @param creature the creature to check friendliness of.
		/// @return whether the creature is friendly.
		/// </summary>
		public override Boolean isFriendlyTowards(Creature creature)
		{
			// The base class is consulted first, and a true there is final. The checks below can
			// only add friendliness, never remove it.
			if (base.isFriendlyTowards(creature))
			{
				return true;
			}
			// A null creature counts as friendly only if the base check already said so.
			if (creature != null)
			{
				// && binds tighter than ||, so every King counts as friendly, while another Human
				// does only when both share the same face-cover state. Two covered humans pass,
				// and so do two uncovered ones; a covered and an uncovered one do not.
				if (creature is King || creature is Human && hasFaceCover() == creature.hasFaceCover())
				{
					return true;
				}
				// Undead become friends only of humans that are instances of knight or archmage,
				// and only once the player has completed FINAL_PHASE_3. Before that, or for any
				// other human, this rule adds nothing.
				if (creature.isUndead())
				{
					if (isInstanceOf("knight") || isInstanceOf("archmage"))
					{
						if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3))
						{
							return true;
						}
					}
				}
			}
			// A creature not caught above is not friendly, but that does not make it hostile;
			// isHostileTowards decides hostility separately and can return false for the same
			// creature.
			return false;
		}
		
		/// <summary>
		/// Checks if the human is hostile towards the given creature.
		///
		/// @param creature the creature to check hostility of.
		/// @return whether the creature is hostile.
		/// </summary>
		public override Boolean isHostileTowards(Creature creature)
		{
			// As with friendliness, a true from the base class is final. After that the checks
			// return early in a fixed order, so reordering them changes results. For example, the
			// dog and loot-hoarder exemption wins over every rule after it.
			if (base.isHostileTowards(creature))
			{
				return true;
			}
			// A null creature is never hostile unless the base check said so.
			if (creature != null)
			{
				// Instances of dog or loot hoarder are never hostile targets here, even when
				// undead, shapeshifted or a human with a different face-cover state.
				if (creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder"))
				{
					return false;
				}
				// Mirror of the undead rule in isFriendlyTowards: after FINAL_PHASE_3, knight and
				// archmage humans stop being hostile to undead. Without that phase, or for other
				// humans, checking falls through to the rules below.
				if (creature.isUndead())
				{
					if (isInstanceOf("knight") || isInstanceOf("archmage"))
					{
						if (Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_3))
						{
							return false;
						}
					}
				}
				
				// Two separate exemptions. The player is not a target when this human is not
				// flagged hostile. Any creature is not a target when both this human and that
				// creature are friends of the player. Singletons.player is read here for every
				// non-null creature that gets this far.
				if ((creature is Player && !isHostile()) || (isFriend(Singletons.player) && creature.isFriend(Singletons.player)))
				{
					return false;
				}
				
				// A shapeshifted creature is hostile when this human is not shapeshifted itself
				// and the creature does not count this human as a friend. This check comes before
				// the kinship rule, so a shapeshifted Human with a matching face-cover state is
				// still hostile.
				if (creature.isShapeshifted() && !isShapeshifted() && !creature.isFriend(this))
				{
					return true;
				}
				
				// Same King-or-matching-face-cover test as in isFriendlyTowards, used here to
				// exempt those creatures from hostility.
				if (creature is King || creature is Human && hasFaceCover() == creature.hasFaceCover())
				{
					return false;
				}
				
				// Every other non-null creature defaults to hostile. For example, a Human whose
				// face-cover state differs from this one's and which passed every check above ends
				// here with true.
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Checks if the human is a sentry.
		///
		/// @return whether the human is a sentry.
		/// </summary>
		public override Boolean isSentry()
		{
			// A known human is never a sentry, whatever the base class says. The named constructor
			// calls isSentry() to choose its first branch, so a known human skips the free ring
			// and enchant rolls there and can reach the name-specific branches.
			if (isKnown())
			{
				return false;
			}
			return base.isSentry();
		}
		
		/// <summary>
		/// Checks if the human is a 'unique' character with some pretty nifty gear.
		///
		/// @return whether the human is a unique character.
		/// </summary>
		public Boolean isUniqueCharacter()
		{
			// CompareTo(...) == 0 is a culture-sensitive equality test on the whole name, so a
			// name with any extra prefix or a different spelling does not match. getName() is used
			// as returned, and a null name would throw on the first CompareTo.
			String mname = getName();
		  
			// Each of the nine names checked here also has its own branch in the named
			// constructor. Other names that get branches there are not counted as unique by this
			// test.
			if (mname.CompareTo("Prince Altren") == 0 || mname.CompareTo("Master Gifin-Gif") == 0 || mname.CompareTo("Beartamer Gareth") == 0
			  || mname.CompareTo("Ice Queen Altara") == 0 || mname.CompareTo("Archmage Gyffendal") == 0 || mname.CompareTo("Ryan the Trickster") == 0
			  || mname.CompareTo("Swordmaster Logar") == 0 || mname.CompareTo("Ranger Satyr'Dae") == 0 || mname.CompareTo("Dawid the Paladin") == 0)
				return true;
			
			return false;
		}
		
		/// <summary>
		/// Creates a list of human classes.
		///
		/// @return a list of humans.
		/// </summary>
		public static XMLTree createHumanList()
		{
			// The tree starts with a single root list element. Every class is appended to that
			// root in the order written below, and the tree is returned with no further
			// processing.
			XMLTree tree = new XMLTree("<list name=\"Human list\"/>");
			XMLNode node = null;

			// Each class is added as an empty class node and then fetched back with getLastChild,
			// so its attributes land on the node just appended. This relies on addChild appending
			// at the end, and every class below starts with the same two lines.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Assassin");
			// type is one comma-separated string of flags. This entry combines Melee with
			// LeftCloak, and other classes add flags such as Sentry, Hostile, FaceCover, Fast or a
			// colour.
			node.addAttribute("type", "Melee,Medium,Humanoid,LeftCloak");
			// rolls and female are stored as raw comma lists. Only some of the ordinary classes
			// carry rolls, and the named entries and several others omit female entirely.
			node.addAttribute("rolls", "1");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			// The eight level attributes copy rows 0 to 7 of one table, comma-joined. For example,
			// level11 here becomes "7,9,9,7,0,0,0,0,0,0" from RANGED_ABILITIES[4]. This
			// melee-typed class takes the ranged table.
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			// Talent attributes store the names returned by Talents.getName, numbered from 1 in
			// this entry; other classes start at talent0.
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(MONSTER));
			node.addAttribute("talent3", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent4", Talents.getName(Talents.BLADE_FLURRY));
			// Item slot keys carry a suffix: a digit 1 to 6, '*' or '+'. Some classes mix digits
			// with '*' or '+' for the same slot. The strings are only stored here, and their
			// meaning is left to whatever reads the returned tree.
			node.addAttribute("pri_mh*", "Claw");
			node.addAttribute("pri_oh*", "Talon");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Leather Helm");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			// Accessory and loot entries store dice expressions as text, such as "2D6,12", "D6,6"
			// or "D3-1"; nothing in this method evaluates them.
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("knives", "D3-1");
		 	node.addAttribute("bandit", "D6,2");
			// dialogue stores an identifier string. Many later classes have no dialogue attribute
			// at all.
			node.addAttribute("dialogue", "npcHumanAssassin");
			
			// Uses the same ranged table as the entry above. It differs in rolls and talents, and
			// it gives each hand a '*' entry plus a '+' entry.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Duelist");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("rolls", "1,2,3");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent3", Talents.getName(Talents.BLADE_FLURRY));
			node.addAttribute("talent4", Talents.getName(MISS_TURN));
			node.addAttribute("pri_mh*", "Dagger");
			node.addAttribute("pri_mh+", "Talon");
			node.addAttribute("pri_oh*", "Dagger");
			node.addAttribute("pri_oh+", "Talon");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Leather Helm");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("knives", "D3-1");
			node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanDuelist");

			// First class to use the melee table. Its main-hand key is spelled out for each digit
			// 1 to 6 with no '*' or '+', while helmet and armour mix digits 1, 2 and 6 with '*'
			// and '+'.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Fighter");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("rolls", "1,2,3");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(MISS_TURN));
			node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh1", "Chopper");
			node.addAttribute("pri_mh2", "Chopper");
			node.addAttribute("pri_mh3", "Chopper");
			node.addAttribute("pri_mh4", "Mangler");
			node.addAttribute("pri_mh5", "Mangler");
			node.addAttribute("pri_mh6", "Crusher");
			node.addAttribute("helmet1", "Leather Helm");
			node.addAttribute("helmet2", "Leather Helm");
			node.addAttribute("helmet*", "Studded Helm");
			node.addAttribute("helmet6", "Chain Helm");
			node.addAttribute("helmet+", "Chain Helm");
			node.addAttribute("armour1", "Leather Armour");
			node.addAttribute("armour2", "Leather Armour");
			node.addAttribute("armour*", "Studded Armour");
			node.addAttribute("armour6", "Chain Armour");
			node.addAttribute("armour+", "Chain Armour");
			node.addAttribute("spldrs+", "Studded Spaulders");
			node.addAttribute("vmbrcs+", "Studded Vambraces");
			node.addAttribute("gloves+", "Studded Gloves");
			node.addAttribute("boots+", "Studded Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanFighter");

			// Same melee table and armour progression as the entry above. The off hand is listed
			// only for digits 5 and 6 and '+', so lower digits carry no off-hand entry.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Warrior");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("rolls", "1,2,3");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(HUMANOID));
			node.addAttribute("talent3", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh1", "Axe");
			node.addAttribute("pri_mh2", "Axe");
			node.addAttribute("pri_mh3", "Flail");
			node.addAttribute("pri_mh4", "Sword");
			node.addAttribute("pri_mh5", "Sword");
			node.addAttribute("pri_mh6", "Hammer");
			node.addAttribute("pri_oh5", "Buckler");
			node.addAttribute("pri_oh6", "Buckler");
			node.addAttribute("pri_oh+", "Target");
			node.addAttribute("helmet1", "Leather Helm");
			node.addAttribute("helmet2", "Leather Helm");
			node.addAttribute("helmet*", "Studded Helm");
			node.addAttribute("helmet6", "Chain Helm");
			node.addAttribute("helmet+", "Chain Helm");
			node.addAttribute("armour1", "Leather Armour");
			node.addAttribute("armour2", "Leather Armour");
			node.addAttribute("armour*", "Studded Armour");
			node.addAttribute("armour6", "Chain Armour");
			node.addAttribute("armour+", "Chain Armour");
			node.addAttribute("spldrs+", "Studded Spaulders");
			node.addAttribute("vmbrcs+", "Studded Vambraces");
			node.addAttribute("gloves+", "Studded Gloves");
			node.addAttribute("boots+", "Studded Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("knives", "D3-1");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanWarrior");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Paladin");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("rolls", "1,2,3");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			// This class writes its eight level rows as literal strings instead of reading a
			// table. The second entry sits at 6 for the first five rows, below the 7 every shared
			// table starts from.
			node.addAttribute("level1", "7,6,8,8,0,0,0,0,0,0");
			node.addAttribute("level2", "8,6,8,8,0,0,0,0,0,0");
			node.addAttribute("level5", "8,6,9,8,0,0,0,0,0,0");
			node.addAttribute("level8", "8,6,9,9,0,0,0,0,0,0");
			node.addAttribute("level11", "9,6,9,9,0,0,0,0,0,0");
			node.addAttribute("level14", "9,7,9,9,0,0,0,0,0,0");
			node.addAttribute("level17", "9,7,10,9,0,0,0,0,0,0");
			node.addAttribute("level20", "9,7,10,10,0,0,0,0,0,0");
			// Talent numbering starts at talent0 here, and spells use spell0 upward with names
			// from Spells.getName.
			node.addAttribute("talent0", Talents.getName(RANGED));
			node.addAttribute("talent1", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent3", Talents.getName(HUMANOID));
			node.addAttribute("spell0", Spells.getName(DAEMON));
			node.addAttribute("spell1", Spells.getName(BEAST));
			node.addAttribute("pri_mh1", "Mace");
			node.addAttribute("pri_mh2", "Mace");
			node.addAttribute("pri_mh3", "Mace");
			node.addAttribute("pri_mh4", "Sword");
			node.addAttribute("pri_mh5", "Sword");
			node.addAttribute("pri_mh6", "Hammer");
			node.addAttribute("pri_oh*", "Target");
			node.addAttribute("helmet1", "Studded Helm");
			node.addAttribute("helmet2", "Studded Helm");
			node.addAttribute("helmet*", "Chain Helm");
			node.addAttribute("helmet6", "Plate Helm");
			node.addAttribute("helmet+", "Plate Helm");
			node.addAttribute("armour1", "Studded Armour");
			node.addAttribute("armour2", "Studded Armour");
			node.addAttribute("armour*", "Chain Armour");
			node.addAttribute("armour6", "Plate Armour");
			node.addAttribute("armour+", "Plate Armour");
			node.addAttribute("spldrs+", "Chain Spaulders");
			node.addAttribute("vmbrcs+", "Chain Vambraces");
			node.addAttribute("gloves+", "Chain Gloves");
			node.addAttribute("boots+", "Chain Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,3");
			node.addAttribute("dialogue", "npcHumanPaladin");

			// Ranged classes add a sec_mh entry beside the primary main hand and an arrows entry
			// among the loot.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Archer");
			node.addAttribute("type", "Ranged,Medium,Humanoid");
			node.addAttribute("rolls", "4,5");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.AIMED_SHOT));
			node.addAttribute("pri_mh1", "Crossbow");
			node.addAttribute("pri_mh2", "Crossbow");
			node.addAttribute("pri_mh3", "Bow");
			node.addAttribute("pri_mh4", "Bow");
			node.addAttribute("pri_mh5", "Bow");
			node.addAttribute("pri_mh6", "Recurve");
			node.addAttribute("sec_mh*", "Dagger");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Leather Helm");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanArcher");

			// Same layout as the entry above; only the talent3 name, the main-hand progression and
			// the sec_mh weapon differ.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Bowman");
			node.addAttribute("type", "Ranged,Medium,Humanoid");
			node.addAttribute("rolls", "4,5");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.QUICK_SHOT));
			node.addAttribute("pri_mh1", "Bow");
			node.addAttribute("pri_mh2", "Bow");
			node.addAttribute("pri_mh3", "Bow");
			node.addAttribute("pri_mh4", "Bow");
			node.addAttribute("pri_mh5", "Recurve");
			node.addAttribute("pri_mh6", "Recurve");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Leather Helm");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanBowman");

			// This ranged class has no bandit attribute, unlike the ranged classes on either side
			// of it.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Marksman");
			node.addAttribute("type", "Ranged,Medium,Humanoid");
			node.addAttribute("rolls", "4,5");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(RIGHT_CLOAK));
			node.addAttribute("talent3", Talents.getName(MONSTER));
			node.addAttribute("pri_mh*", "Crossbow");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet3", "Padded Cap");
			node.addAttribute("helmet4", "Padded Cap");
			node.addAttribute("helmet5", "Leather Helm");
			node.addAttribute("helmet6", "Leather Helm");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("dialogue", "npcHumanMarksman");

			// Every attribute matches the entry two classes above except name and dialogue.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Ranger");
			node.addAttribute("type", "Ranged,Medium,Humanoid");
			node.addAttribute("rolls", "4,5");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.QUICK_SHOT));
			node.addAttribute("pri_mh1", "Bow");
			node.addAttribute("pri_mh2", "Bow");
			node.addAttribute("pri_mh3", "Bow");
			node.addAttribute("pri_mh4", "Bow");
			node.addAttribute("pri_mh5", "Recurve");
			node.addAttribute("pri_mh6", "Recurve");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Leather Helm");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanRanger");

			// First caster entry: caster table, talents from talent0, four spells and two effects,
			// with a separate gear set for the '+' keys.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Cleric");
			node.addAttribute("type", "Caster,Medium,Humanoid,Cloaked");
			node.addAttribute("rolls", "6");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(DAEMON));
			node.addAttribute("spell1", Spells.getName(Spells.CURE_POISON));
			node.addAttribute("spell2", Spells.getName(Spells.DIVINE_GRACE));
			node.addAttribute("spell3", Spells.getName(BEAST));
			// Each effect value is built as the effect name, then 6000, then a final number,
			// joined with commas, giving "<name>,6000,2" here.
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Mace");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Celestial Cowl");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Celestial Robe");
			node.addAttribute("spldrs+", "Celestial Spaulders");
			node.addAttribute("vmbrcs+", "Celestial Vambraces");
			node.addAttribute("gloves+", "Celestial Gloves");
			node.addAttribute("boots+", "Celestial Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			// Caster classes also carry wand and tome entries in the same dice-string form.
			node.addAttribute("wand", "2D6,11");
			node.addAttribute("tome", "2D6,11");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,3");
			node.addAttribute("dialogue", "npcHumanCleric");

			// Same as the entry above except for spell1 to spell3 and dialogue.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Priest");
			node.addAttribute("type", "Caster,Medium,Humanoid,Cloaked");
			node.addAttribute("rolls", "6");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(DAEMON));
			node.addAttribute("spell1", Spells.getName(Spells.CURE_DISEASE));
			node.addAttribute("spell2", Spells.getName(Spells.DIVINE_MIGHT));
			node.addAttribute("spell3", Spells.getName(Spells.HEALING_TOUCH));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Mace");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Celestial Cowl");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Celestial Robe");
			node.addAttribute("spldrs+", "Celestial Spaulders");
			node.addAttribute("vmbrcs+", "Celestial Vambraces");
			node.addAttribute("gloves+", "Celestial Gloves");
			node.addAttribute("boots+", "Celestial Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("wand", "2D6,11");
			node.addAttribute("tome", "2D6,11");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,3");
			node.addAttribute("dialogue", "npcHumanPriest");

			// type lists both Caster and Ranged, and this entry has one effect where the two
			// entries above have two.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Wizard");
			node.addAttribute("type", "Caster,Ranged,Medium,Humanoid,Cloaked");
			node.addAttribute("rolls", "6");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(CASTER));
			node.addAttribute("spell2", Spells.getName(HUMANOID));
			node.addAttribute("effect0", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Staff");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Draconic Cowl");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Draconic Robe");
			node.addAttribute("spldrs+", "Draconic Spaulders");
			node.addAttribute("vmbrcs+", "Draconic Vambraces");
			node.addAttribute("gloves+", "Draconic Gloves");
			node.addAttribute("boots+", "Draconic Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("wand", "2D6,11");
			node.addAttribute("tome", "2D6,11");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,3");
			node.addAttribute("dialogue", "npcHumanWizard");

			// Mirrors the layout of the entry above with different spells, effect and gear set,
			// and bandit "D6,2" in place of "D6,3".
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Warlock");
			node.addAttribute("type", "Caster,Ranged,Medium,Humanoid,Cloaked");
			node.addAttribute("rolls", "6");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(FACE_COVER));
			node.addAttribute("spell1", Spells.getName(RIGHT_CLOAK));
			node.addAttribute("spell2", Spells.getName(CAN_DODGE));
			node.addAttribute("effect0", Effects.getName(Effects.DEMONIC_VISAGE) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Staff");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Studded Cap");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Infernal Cowl");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Infernal Robe");
			node.addAttribute("spldrs+", "Infernal Spaulders");
			node.addAttribute("vmbrcs+", "Infernal Vambraces");
			node.addAttribute("gloves+", "Infernal Gloves");
			node.addAttribute("boots+", "Infernal Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("ring_1", "2D6,12");
			node.addAttribute("ring_2", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("wand", "2D6,11");
			node.addAttribute("tome", "2D6,11");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
		 	node.addAttribute("bandit", "D6,2");
			node.addAttribute("dialogue", "npcHumanWarlock");

			// No rolls and no dialogue attribute. type adds Hostile, FaceCover and a colour, and
			// all armour slots use '*' keys only.
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Bandit leader");
			node.addAttribute("type", "Melee,Medium,Humanoid,Hostile,FaceCover,Cloaked,Black");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(HUMANOID));
			node.addAttribute("talent3", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh1", "Axe");
			node.addAttribute("pri_mh2", "Axe");
			node.addAttribute("pri_mh3", "Flail");
			node.addAttribute("pri_mh4", "Sword");
			node.addAttribute("pri_mh5", "Sword");
			node.addAttribute("pri_mh6", "Hammer");
			node.addAttribute("pri_oh*", "Target");
			node.addAttribute("helmet*", "Chain Helm");
			node.addAttribute("armour*", "Chain Armour");
			node.addAttribute("spldrs*", "Chain Spaulders");
			node.addAttribute("vmbrcs*", "Chain Vambraces");
			node.addAttribute("gloves*", "Chain Gloves");
			node.addAttribute("boots*", "Chain Boots");
			node.addAttribute("amulet", "2D6,10");
			node.addAttribute("ring_1", "2D6,10");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,7");
			node.addAttribute("knives", "D3-1");
		 	node.addAttribute("bandit", "D6,1");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Sentry appears in type. This is the only class with a merchant attribute, and it
			// lists ring_2 without ring_1.
			node.addAttribute("name", "Merchant");
			node.addAttribute("type", "Melee,Medium,Sentry,Humanoid,Cloaked");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(MISS_TURN));
			node.addAttribute("talent2", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh1", "Axe");
			node.addAttribute("pri_mh2", "Axe");
			node.addAttribute("pri_mh3", "Axe");
			node.addAttribute("pri_mh4", "Flail");
			node.addAttribute("pri_mh5", "Sword");
			node.addAttribute("pri_mh6", "Sword");
			node.addAttribute("pri_oh5", "Buckler");
			node.addAttribute("pri_oh6", "Buckler");
			node.addAttribute("pri_oh+", "Target");
			node.addAttribute("helmet1", "Studded Cap");
			node.addAttribute("helmet2", "Studded Cap");
			node.addAttribute("helmet3", "Leather Helm");
			node.addAttribute("helmet4", "Leather Helm");
			node.addAttribute("helmet5", "Studded Helm");
			node.addAttribute("helmet6", "Studded Helm");
			node.addAttribute("helmet+", "Chain Helm");
			node.addAttribute("armour1", "Leather Armour");
			node.addAttribute("armour2", "Leather Armour");
			node.addAttribute("armour3", "Leather Armour");
			node.addAttribute("armour4", "Studded Armour");
			node.addAttribute("armour5", "Studded Armour");
			node.addAttribute("armour6", "Studded Armour");
			node.addAttribute("armour+", "Chain Armour");
			node.addAttribute("spldrs*", "Studded Spaulders");
			node.addAttribute("vmbrcs*", "Studded Vambraces");
			node.addAttribute("gloves*", "Studded Gloves");
			node.addAttribute("boots*", "Studded Boots");
			node.addAttribute("amulet", "2D6,10");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("foods", "D6,1");
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "2D6,11");
			node.addAttribute("knives", "D3-1");
			node.addAttribute("dialogue", "npcHumanMerchant");
			// Stored as the string "true", not as a boolean.
			node.addAttribute("merchant", "true");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// A sentry ranged class with a short loot list of amulet, scroll, potion and coins
			// only.
			node.addAttribute("name", "Henchman");
			node.addAttribute("type", "Ranged,Medium,Sentry,Humanoid");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.AIMED_SHOT));
			node.addAttribute("pri_mh1", "Crossbow");
			node.addAttribute("pri_mh2", "Crossbow");
			node.addAttribute("pri_mh3", "Bow");
			node.addAttribute("pri_mh4", "Bow");
			node.addAttribute("pri_mh5", "Bow");
			node.addAttribute("pri_mh6", "Recurve");
			node.addAttribute("sec_mh*", "Dagger");
			node.addAttribute("helmet3", "Leather Cap");
			node.addAttribute("helmet4", "Leather Cap");
			node.addAttribute("helmet5", "Leather Helm");
			node.addAttribute("helmet6", "Studded Cap");
			node.addAttribute("helmet+", "Studded Helm");
			node.addAttribute("armour3", "Padded Armour");
			node.addAttribute("armour4", "Padded Armour");
			node.addAttribute("armour5", "Leather Armour");
			node.addAttribute("armour6", "Leather Armour");
			node.addAttribute("armour+", "Studded Armour");
			node.addAttribute("spldrs+", "Leather Spaulders");
			node.addAttribute("vmbrcs+", "Leather Vambraces");
			node.addAttribute("gloves+", "Leather Gloves");
			node.addAttribute("boots+", "Leather Boots");
			node.addAttribute("amulet", "2D6,12");
			node.addAttribute("scroll", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("dialogue", "npcHumanHenchman");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Hostile, face-covered sentry. Only main hand, helmet and armour are equipped, each
			// through a '*' key.
			node.addAttribute("name", "Cultist");
			node.addAttribute("type", "Melee,Medium,Sentry,Humanoid,Hostile,FaceCover,Black");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(UNDEAD));
			node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("pri_mh*", "Dagger");
			node.addAttribute("helmet*", "Infernal Cowl");
			node.addAttribute("armour*", "Infernal Robe");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,11");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Guard");
			node.addAttribute("type", "Melee,Medium,Sentry,Humanoid,Hostile,FaceCover,Cloaked,Blue");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(HUMANOID));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
			// Effects here end in 4 rather than the 2 used by the open classes above.
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("pri_mh1", "Axe");
			node.addAttribute("pri_mh2", "Axe");
			node.addAttribute("pri_mh3", "Mace");
			node.addAttribute("pri_mh4", "Sword");
			node.addAttribute("pri_mh5", "Sword");
			node.addAttribute("pri_mh6", "Hammer");
			node.addAttribute("pri_oh*", "Target");
			node.addAttribute("helmet*", "Chain Helm");
			node.addAttribute("armour*", "Chain Armour");
			node.addAttribute("spldrs*", "Chain Spaulders");
			node.addAttribute("vmbrcs*", "Chain Vambraces");
			node.addAttribute("gloves*", "Chain Gloves");
			node.addAttribute("boots*", "Chain Boots");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Ranged counterpart of the entry above, with studded gear and arrows.
			node.addAttribute("name", "Sentry");
			node.addAttribute("type", "Ranged,Medium,Sentry,Humanoid,Hostile,FaceCover,Cloaked,Green");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(RANGED_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(RANGED_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(RANGED_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(HIDDEN));
			node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.AIMED_SHOT));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("pri_mh1", "Crossbow");
			node.addAttribute("pri_mh2", "Crossbow");
			node.addAttribute("pri_mh3", "Recurve");
			node.addAttribute("pri_mh4", "Recurve");
			node.addAttribute("pri_mh5", "Recurve");
			node.addAttribute("pri_mh6", "Repeater");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet*", "Studded Helm");
			node.addAttribute("armour*", "Studded Armour");
			node.addAttribute("spldrs*", "Studded Spaulders");
			node.addAttribute("vmbrcs*", "Studded Vambraces");
			node.addAttribute("gloves*", "Studded Gloves");
			node.addAttribute("boots*", "Studded Boots");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("arrows", "D6,6");
			node.addAttribute("potion", "D6,6");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// No female attribute, and the type string carries Sentry after Ranged.
			node.addAttribute("name", "Sorcerer");
			node.addAttribute("type", "Caster,Ranged,Sentry,Medium,Humanoid,Hostile,FaceCover,Cloaked,Red");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(HOSTILE));
			node.addAttribute("spell2", Spells.getName(MONSTER));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Staff");
			node.addAttribute("helmet*", "Draconic Cowl");
			node.addAttribute("armour*", "Draconic Robe");
			node.addAttribute("spldrs*", "Draconic Spaulders");
			node.addAttribute("vmbrcs*", "Draconic Vambraces");
			node.addAttribute("gloves*", "Draconic Gloves");
			node.addAttribute("boots*", "Draconic Boots");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("wand", "2D6,10");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Same as the entry above, but type begins with Female; it likewise has no female
			// attribute.
			node.addAttribute("name", "Sorceress");
			node.addAttribute("type", "Female,Caster,Ranged,Sentry,Medium,Humanoid,Hostile,FaceCover,Cloaked,Red");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(FREE_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(HOSTILE));
			node.addAttribute("spell2", Spells.getName(MONSTER));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Staff");
			node.addAttribute("helmet*", "Draconic Cowl");
			node.addAttribute("armour*", "Draconic Robe");
			node.addAttribute("spldrs*", "Draconic Spaulders");
			node.addAttribute("vmbrcs*", "Draconic Vambraces");
			node.addAttribute("gloves*", "Draconic Gloves");
			node.addAttribute("boots*", "Draconic Boots");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,10");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("wand", "2D6,10");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// killexp rises to 15 for this and the next entry. The plain names Knight and Archmage
			// are also what the named constructor checks for its extra enchant rolls.
			node.addAttribute("name", "Knight");
			node.addAttribute("type", "Melee,Medium,Fast,Humanoid,Hostile,FaceCover,LeftCloak,Cloaked,Blue");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "15");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(CHATTY));
			node.addAttribute("talent1", Talents.getName(HUMANOID));
			node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent4", Talents.getName(BEAST));
			node.addAttribute("talent5", Talents.getName(MISS_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Hammer");
			node.addAttribute("pri_oh*", "Shield");
			node.addAttribute("helmet*", "Plate Helm");
			node.addAttribute("armour*", "Plate Armour");
			node.addAttribute("spldrs*", "Plate Spaulders");
			node.addAttribute("vmbrcs*", "Plate Vambraces");
			node.addAttribute("gloves*", "Plate Gauntlets");
			node.addAttribute("boots*", "Plate Sabatons");
			node.addAttribute("amulet", "2D6,10");
			node.addAttribute("ring_2", "2D6,8");
			node.addAttribute("potion", "D6,4");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Archmage");
			node.addAttribute("type", "Caster,Ranged,Medium,Humanoid,Hostile,FaceCover,Cloaked,Red");
			node.addAttribute("killexp", "15");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			// Rows 0 to 5 come from the caster table, then level17 and level20 are literals.
			// level20 "7,8,11,9" differs from CASTER_ABILITIES[7], which is "7,8,10,10".
			node.addAttribute("level17", "7,8,10,9,0,0,0,0,0,0");
			node.addAttribute("level20", "7,8,11,9,0,0,0,0,0,0");
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(HOSTILE));
			node.addAttribute("spell2", Spells.getName(MONSTER));
			node.addAttribute("spell3", Spells.getName(CLOAKED));
			node.addAttribute("spell4", Spells.getName(FACE_COVER));
			node.addAttribute("spell5", Spells.getName(CAN_PARRY));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Staff");
			node.addAttribute("helmet*", "Arcane Cowl");
			node.addAttribute("armour*", "Arcane Robe");
			node.addAttribute("spldrs*", "Arcane Spaulders");
			node.addAttribute("vmbrcs*", "Arcane Vambraces");
			node.addAttribute("gloves*", "Arcane Gloves");
			node.addAttribute("boots*", "Arcane Boots");
			node.addAttribute("amulet", "2D6,10");
			node.addAttribute("ring_2", "2D6,8");
			node.addAttribute("scroll", "D6,4");
			node.addAttribute("potion", "D6,4");
			node.addAttribute("wand", "2D6,2");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Named entries carry an alias equal to their name, killexp 20 and QuestBoss in type.
			// The named constructor adds further gear for this name.
			node.addAttribute("name", "Prince Altren");
			node.addAttribute("alias", "Prince Altren");
			node.addAttribute("type", "Ranged,Medium,Fast,Humanoid,Hostile,FaceCover,Cloaked,Purple,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			// From level14 on this entry uses literal rows: "7,9,10,7" here, where
			// RANGED_ABILITIES[5] would give "8,9,9,7". The last two rows switch the trailing six
			// values from 0 to 1.
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "7,10,11,7,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(HIDDEN));
			node.addAttribute("talent1", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent2", Talents.getName(Talents.AIMED_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.QUICK_SHOT));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("talent5", Talents.getName(MISS_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Altren's Kiss");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet*", "Plate Helm");
			node.addAttribute("armour*", "Plate Armour");
			node.addAttribute("spldrs*", "Plate Spaulders");
			node.addAttribute("vmbrcs*", "Plate Vambraces");
			node.addAttribute("gloves*", "Plate Gauntlets");
			node.addAttribute("boots*", "Plate Sabatons");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// A melee-typed named entry built on the ranged table, with a bombs attribute of
			// "D3+1". The named constructor also adds one or two bomb items of its own for this
			// name.
			node.addAttribute("name", "Master Gifin-Gif");
			node.addAttribute("alias", "Master Gifin-Gif");
			node.addAttribute("type", "Melee,Medium,Fast,Humanoid,Hostile,FaceCover,LeftCloak,Black,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "7,10,11,7,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(CHATTY));
			node.addAttribute("talent1", Talents.getName(MONSTER));
			node.addAttribute("talent2", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent3", Talents.getName(Talents.BLADE_FLURRY));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("talent5", Talents.getName(MISS_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Gifin's Claw");
			node.addAttribute("pri_oh*", "Gifin's Claw");
			node.addAttribute("helmet*", "Studded Helm");
			node.addAttribute("armour*", "Studded Armour");
			node.addAttribute("spldrs*", "Studded Spaulders");
			node.addAttribute("vmbrcs*", "Studded Vambraces");
			node.addAttribute("gloves*", "Studded Gloves");
			node.addAttribute("boots*", "Studded Boots");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("ring_1", "D6,1");
			node.addAttribute("coins", "5D6");
			node.addAttribute("bombs", "D3+1");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Has no alias or QuestBoss, uses killexp 12 and carries a female attribute. Its level
			// rows from level14 on are literals whose trailing values stay 0.
			node.addAttribute("name", "Blackhand");
			node.addAttribute("type", "Melee,Medium,Humanoid,Hostile,FaceCover,LeftCloak,Black"); 
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "12");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,0,0,0,0,0,0");
			node.addAttribute("level20", "7,10,11,7,0,0,0,0,0,0");
			node.addAttribute("talent1", Talents.getName(CHATTY));
			node.addAttribute("talent2", Talents.getName(MONSTER));
			node.addAttribute("talent3", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent4", Talents.getName(Talents.BLADE_FLURRY));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Talon");
			node.addAttribute("pri_oh*", "Talon");
			node.addAttribute("helmet*", "Studded Helm");
			node.addAttribute("armour*", "Studded Armour");
			node.addAttribute("spldrs*", "Studded Spaulders");
			node.addAttribute("vmbrcs*", "Studded Vambraces");
			node.addAttribute("gloves*", "Studded Gloves");
			node.addAttribute("boots*", "Studded Boots");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_1", "2D6,11");
			node.addAttribute("ring_2", "2D6,11");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "4D6");
			node.addAttribute("jaldalin", "2D6,11");
			node.addAttribute("bombs", "D3");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Melee named entry. Its literal rows from level14 on raise the first and third
			// entries, for example level20 "10,7,11,7".
			node.addAttribute("name", "Beartamer Gareth");
			node.addAttribute("alias", "Beartamer Gareth");
			node.addAttribute("type", "Melee,Medium,Fast,Humanoid,Hostile,Cloaked,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", "9,7,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "10,7,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "10,7,11,7,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent2", Talents.getName(BEAST));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Gareth's Axe");
			node.addAttribute("helmet*", "Chain Helm");
			node.addAttribute("armour*", "Chain Armour");
			node.addAttribute("spldrs*", "Chain Spaulders");
			node.addAttribute("vmbrcs*", "Chain Vambraces");
			node.addAttribute("gloves*", "Chain Gloves");
			node.addAttribute("boots*", "Chain Boots");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// type begins with Female. talent2 is not set, so the talents run 0, 1, 3.
			node.addAttribute("name", "Ice Queen Altara");
			node.addAttribute("alias", "Ice Queen Altara");
			node.addAttribute("type", "Female,Caster,Ranged,Medium,Fast,Humanoid,Hostile,Cloaked,White,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", "7,8,10,9,1,1,1,1,1,1");
			node.addAttribute("level20", "7,8,11,9,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(HOSTILE));
			node.addAttribute("spell1", Spells.getName(RANGED));
			node.addAttribute("spell2", Spells.getName(CAN_PARRY));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Staff of the Ice Queen");
			node.addAttribute("helmet*", "Draconic Cowl");
			node.addAttribute("armour*", "Draconic Robe");
			node.addAttribute("spldrs*", "Draconic Spaulders");
			node.addAttribute("vmbrcs*", "Draconic Vambraces");
			node.addAttribute("gloves*", "Draconic Gloves");
			node.addAttribute("boots*", "Draconic Boots");
			node.addAttribute("ring_1", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Archmage Gyffendal");
			node.addAttribute("alias", "Archmage Gyffendal");
			node.addAttribute("type", "Caster,Ranged,Medium,Fast,Humanoid,Hostile,Cloaked,Blue,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", "7,8,10,9,1,1,1,1,1,1");
			node.addAttribute("level20", "7,8,11,9,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(CASTER));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(MONSTER));
			node.addAttribute("spell2", Spells.getName(HOSTILE));
			node.addAttribute("spell3", Spells.getName(RANGED));
			node.addAttribute("spell4", Spells.getName(BEAST));
			node.addAttribute("spell5", Spells.getName(CAN_PARRY));
			// Four effects. The first uses 300 in place of 6000, and every effect here ends in 5
			// rather than 2 or 4.
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_SHIELD) + "," + 300 + "," + 5);
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + "," + 5);
			node.addAttribute("effect2", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + "," + 5);
			node.addAttribute("effect3", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + "," + 5);
			node.addAttribute("pri_mh*", "Staff of the Archmage");
			node.addAttribute("helmet*", "Arcane Cowl");
			node.addAttribute("armour*", "Arcane Robe");
			node.addAttribute("spldrs*", "Arcane Spaulders");
			node.addAttribute("vmbrcs*", "Arcane Vambraces");
			node.addAttribute("gloves*", "Arcane Gloves");
			node.addAttribute("boots*", "Arcane Boots");
			node.addAttribute("ring_1", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Talents skip talent2 as in the entry two above; six spells and a separate gear set.
			node.addAttribute("name", "Ryan the Trickster");
			node.addAttribute("alias", "Ryan the Trickster");
			node.addAttribute("type", "Caster,Ranged,Fast,Medium,Humanoid,Hostile,Cloaked,Green,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", "7,8,10,9,1,1,1,1,1,1");
			node.addAttribute("level20", "7,8,11,9,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(FREE_TURN));
			node.addAttribute("spell1", Spells.getName(CLOAKED));
			node.addAttribute("spell2", Spells.getName(FACE_COVER));
			node.addAttribute("spell3", Spells.getName(RANGED));
			node.addAttribute("spell4", Spells.getName(CAN_PARRY));
			node.addAttribute("spell5", Spells.getName(BEAST));
			node.addAttribute("effect0", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DEMONIC_VISAGE) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Staff of the Trickster");
			node.addAttribute("helmet*", "Bestial Cowl");
			node.addAttribute("armour*", "Bestial Robe");
			node.addAttribute("spldrs*", "Bestial Spaulders");
			node.addAttribute("vmbrcs*", "Bestial Vambraces");
			node.addAttribute("gloves*", "Bestial Gloves");
			node.addAttribute("boots*", "Bestial Boots");
			node.addAttribute("ring_1", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Same literal level rows as the other named melee entry, with plate gear.
			node.addAttribute("name", "Swordmaster Logar");
			node.addAttribute("alias", "Swordmaster Logar");
			node.addAttribute("type", "Melee,Medium,Fast,Humanoid,Hostile,Cloaked,Black,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", "9,7,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "10,7,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "10,7,11,7,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent2", Talents.getName(DAEMON));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Logar's Blade");
			node.addAttribute("helmet*", "Plate Helm");
			node.addAttribute("armour*", "Plate Armour");
			node.addAttribute("spldrs*", "Plate Spaulders");
			node.addAttribute("vmbrcs*", "Plate Vambraces");
			node.addAttribute("gloves*", "Plate Gauntlets");
			node.addAttribute("boots*", "Plate Sabatons");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Same literal level rows as the other named ranged entries; apart from the weapons,
			// all '*' gear is leather.
			node.addAttribute("name", "Ranger Satyr'Dae");
			node.addAttribute("alias", "Ranger Satyr'Dae");
			node.addAttribute("type", "Ranged,Medium,Fast,Humanoid,Hostile,Cloaked,Green,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "7,10,11,7,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(HIDDEN));
			node.addAttribute("talent1", Talents.getName(Talents.STEADY_SHOT));
			node.addAttribute("talent2", Talents.getName(Talents.AIMED_SHOT));
			node.addAttribute("talent3", Talents.getName(Talents.QUICK_SHOT));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",2");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",2");
			node.addAttribute("pri_mh*", "Satyr's Sting");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet*", "Leather Helm");
			node.addAttribute("armour*", "Leather Armour");
			node.addAttribute("spldrs*", "Leather Spaulders");
			node.addAttribute("vmbrcs*", "Leather Vambraces");
			node.addAttribute("gloves*", "Leather Gloves");
			node.addAttribute("boots*", "Leather Boots");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("coins", "5D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Reuses the literal rows of the paladin class, switching the trailing values to 1
			// from level17, and adds a shield and three effects.
			node.addAttribute("name", "Dawid the Paladin");
			node.addAttribute("alias", "Dawid the Paladin");
			node.addAttribute("type", "Caster,Medium,Fast,Humanoid,Hostile,Cloaked,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", "7,6,8,8,0,0,0,0,0,0");
			node.addAttribute("level2", "8,6,8,8,0,0,0,0,0,0");
			node.addAttribute("level5", "8,6,9,8,0,0,0,0,0,0");
			node.addAttribute("level8", "8,6,9,9,0,0,0,0,0,0");
			node.addAttribute("level11", "9,6,9,9,0,0,0,0,0,0");
			node.addAttribute("level14", "9,7,9,9,0,0,0,0,0,0");
			node.addAttribute("level17", "9,7,10,9,1,1,1,1,1,1");
			node.addAttribute("level20", "9,7,10,10,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(RANGED));
			node.addAttribute("talent1", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent3", Talents.getName(HUMANOID));
			node.addAttribute("talent4", Talents.getName(CHATTY));
			node.addAttribute("talent5", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(DAEMON));
			node.addAttribute("spell1", Spells.getName(BEAST));
			node.addAttribute("spell2", Spells.getName(Spells.HEALING_TOUCH));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_SHIELD) + "," + 300 + "," + 5);
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + "," + 4);
			node.addAttribute("effect2", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + "," + 4);
			node.addAttribute("pri_mh*", "Dawid's Hammer");
			node.addAttribute("pri_oh*", "Dawid's Shield");
			node.addAttribute("helmet*", "Plate Helm");
			node.addAttribute("armour*", "Plate Armour");
			node.addAttribute("spldrs*", "Plate Spaulders");
			node.addAttribute("vmbrcs*", "Plate Vambraces");
			node.addAttribute("gloves*", "Plate Gauntlets");
			node.addAttribute("boots*", "Plate Sabatons");
			node.addAttribute("amulet", "D6,1");
			node.addAttribute("ring_1", "D6,1");
			node.addAttribute("coins", "5D6");

			// Side quests

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Side-quest entries follow. This one sets dialogue before type, its type includes
			// Chatty and Sentry, and it lists no gear, effects or loot.
			node.addAttribute("name", "Leo Noerde");
		  	node.addAttribute("alias", "Leo Noerde");
		 	node.addAttribute("dialogue", "sideQuestArtificer");
		  	node.addAttribute("type", "Caster,Ranged,Medium,Fast,Chatty,Sentry,Humanoid,Cloaked,Purple");
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", "7,8,10,9,1,1,1,1,1,1");
			node.addAttribute("level20", "7,8,11,9,1,1,1,1,1,1");
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(CASTER));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(ILLUSION));
			node.addAttribute("spell1", Spells.getName(RANGED));
			node.addAttribute("spell2", Spells.getName(BEAST));
		
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Minimal melee entry with ability rows, three talents and a sword. The named
			// constructor leaves a human of this name at zero health.
			node.addAttribute("name", "Ken'nih");
			node.addAttribute("alias", "Ken'nih");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(MISS_TURN));
			node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", "Sword");
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Only name, type, killexp, lightrd and the eight melee rows, with no talents, gear or
			// loot.
			node.addAttribute("name", "Chronomancer");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Caster sentry that carries a souls attribute, the only entry here that does.
			node.addAttribute("name", "Worshipper");
			node.addAttribute("type", "Caster,Medium,Sentry,Humanoid,Hostile,FaceCover,Black");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(CASTER_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(CASTER_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(CASTER_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(CASTER_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(CASTER_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(CASTER_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(CASTER_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(CASTER_ABILITIES[7].values, ','));
			node.addAttribute("talent0", Talents.getName(UNDEAD));
			node.addAttribute("talent1", Talents.getName(RANGED));
			node.addAttribute("talent2", Talents.getName(MISS_TURN));
			node.addAttribute("spell0", Spells.getName(FREE_TURN));
			node.addAttribute("spell1", Spells.getName(LEFT_CLOAK));
			node.addAttribute("spell2", Spells.getName(POWER_UP_1));
			node.addAttribute("pri_mh*", "Wizard Staff 0");
			node.addAttribute("helmet*", "Abyssal Cowl");
			node.addAttribute("armour*", "Abyssal Robe");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,11");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");
			node.addAttribute("souls", "D3");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Melee sentry that lists only a mace and an armour piece among its gear.
			node.addAttribute("name", "Acolyte");
			node.addAttribute("type", "Melee,Medium,Sentry,Humanoid,Hostile,FaceCover,Purple");
			node.addAttribute("female", "1,2");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			node.addAttribute("talent1", Talents.getName(UNDEAD));
			node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent3", Talents.getName(MISS_TURN));
			node.addAttribute("pri_mh*", "Mace");
			node.addAttribute("armour*", "Abyssal Robe");
			node.addAttribute("amulet", "2D6,11");
			node.addAttribute("ring_2", "2D6,11");
			node.addAttribute("potion", "D6,5");
			node.addAttribute("scroll", "D6,5");
			node.addAttribute("foods", "D6,6");
			node.addAttribute("coins", "2D6");

			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Same bare layout as the entry two above, with only the ability rows.
			node.addAttribute("name", "Librarian");
			node.addAttribute("type", "Melee,Medium,Humanoid");
			node.addAttribute("killexp", "10");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(MELEE_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(MELEE_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(MELEE_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(MELEE_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(MELEE_ABILITIES[4].values, ','));
			node.addAttribute("level14", ArrayUtils.arrayToString(MELEE_ABILITIES[5].values, ','));
			node.addAttribute("level17", ArrayUtils.arrayToString(MELEE_ABILITIES[6].values, ','));
			node.addAttribute("level20", ArrayUtils.arrayToString(MELEE_ABILITIES[7].values, ','));
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// Ranged named entry with Chatty and Sentry in type and a dialogue identifier. talent2
			// is written before talent0, and talent1 is not set.
			node.addAttribute("name", "Boarstone");
			node.addAttribute("alias", "Boarstone");
			node.addAttribute("type", "Ranged,Medium,Fast,Chatty,Sentry,Humanoid,Cloaked,Green,QuestBoss"); 
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", ArrayUtils.arrayToString(RANGED_ABILITIES[0].values, ','));
			node.addAttribute("level2", ArrayUtils.arrayToString(RANGED_ABILITIES[1].values, ','));
			node.addAttribute("level5", ArrayUtils.arrayToString(RANGED_ABILITIES[2].values, ','));
			node.addAttribute("level8", ArrayUtils.arrayToString(RANGED_ABILITIES[3].values, ','));
			node.addAttribute("level11", ArrayUtils.arrayToString(RANGED_ABILITIES[4].values, ','));
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "7,10,11,7,1,1,1,1,1,1");
			node.addAttribute("talent2", Talents.getName(RIGHT_CLOAK));
			node.addAttribute("talent0", Talents.getName(HIDDEN));
			node.addAttribute("talent3", Talents.getName(MONSTER));
			node.addAttribute("talent4", Talents.getName(FREE_TURN));
			node.addAttribute("talent5", Talents.getName(MISS_TURN));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",4");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",4");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",4");
			node.addAttribute("pri_mh*", "Crossbow");
			node.addAttribute("sec_mh*", "Sword");
			node.addAttribute("helmet*", "Dragonhide Helm");
			node.addAttribute("armour*", "Dragonhide Armour");
			node.addAttribute("spldrs*", "Dragonhide Spaulders");
			node.addAttribute("vmbrcs*", "Dragonhide Vambraces");
			node.addAttribute("gloves*", "Dragonhide Gloves");
			node.addAttribute("boots*", "Dragonhide Boots");
			node.addAttribute("coins", "2D6");
			node.addAttribute("jaldalin", "2D6,12");
			node.addAttribute("bombs", "D3");
			node.addAttribute("dialogue", "sideQuestMarksman");
				
			// A new tree is built on every call, and nothing is cached between calls.
			return tree;
		}
	}
}
