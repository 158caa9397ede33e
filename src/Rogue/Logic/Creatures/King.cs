/*
 * A King is a level 20 boss built from the "King" class data, either with random looks or with the
 * player's appearance and name, and initEquipment then gives it fixed royal gear. Loading one from
 * XML registers it as the global king. Its name is always shown with a King or Queen title. Each
 * finishTurn may summon one hero ghost near the player, marking that hero's game event as done for
 * the player, and the ghost joins the king's side. createKingList builds the XML class definition
 * for the King.
 */
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	public class King : Creature
	{
		public King() : base(CreatureType.King)
		{
			setName("King");
			setLevel(20);
			// Random appearance for a generated king; the player constructor copies the player's
			// looks instead.
			setShirtColor((ShirtColor)RNG.random(8));
			setHairStyle((HairStyle)RNG.random(8));
			setHairColor((HairColor)RNG.random(8));
			// Loads class data under the name "King" set above; the display name is replaced right
			// after.
			initEverything("King");
			setName("Mercen");
			
			initEquipment();
		}

		public King(King king) : base(king)
		{
		}

		/// <summary>
		/// Builds a king who shares the player's looks and name.
		/// </summary>
		public King(Player player) : base(CreatureType.King)
		{
			setName("King");
			setLevel(20);
			setShirtColor(player.getShirtColor());
			setHairStyle(player.getHairStyle());
			setHairColor(player.getHairColor());
			initEverything("King");
			setName(player.getName());

			initEquipment();
		}

		public King(XMLNode node) : base(CreatureType.King)
		{
			fromXMLNode(node);
			// Registering the global king here restores that reference when a save is loaded; the
			// other constructors do not set it.
			Singletons.king = this;
		}
		
		/// <summary>
		/// Gives the king blessed jewellery with preset enchant values, a static healing potion of
		/// potency 5, food, and a crown.
		/// </summary>
		private void initEquipment()
		{
			Amulet amulet = (Amulet)Item.createItem("Amulet of Yendor", true);
			amulet.setDesc(Localization.getString(StrCat.AmuletDescs, "UniqueYendor"));
			amulet.setBlessed(true);
			((Enchantable)amulet).setEnchant(65535L);
			getEquipment().setItem(Equipment.AMULET, amulet);
			
			Ring ring = (Ring)Item.createItem("Ring of Elements", true);
			ring.setBlessed(true);
			ring.setEnchant(3670016L);
			getEquipment().setItem(Equipment.RING_1, ring);
			
			ring = (Ring)Item.createItem("Ring of Immunity", true);
			ring.setBlessed(true);
			ring.setEnchant(17170432L);
			getEquipment().setItem(Equipment.RING_2, ring);
			
			Potion potion = (Potion)Item.createItem("Potion of Healing", true);
			potion.setPotency(5);
			potion.setStatic(true);
			getItemArray().addItem(potion);
			
			Singletons.createFoodStuffs(getItemArray(), false);
			getItemArray().addItem(Item.createItem("Crown", true));
			
			// Health and energy are filled last, after all gear and items are in place.
			setHealth(getMaxHealth(), null);
			setEnergy(getMaxEnergy());
		}

		public override Creature duplicate()
		{
			return new King(this);
		}
		
		public override bool isFriendlyTowards(Creature creature)
		{
			if (base.isFriendlyTowards(creature))
			{
				return true;
			}
			
			if (creature != null)
			{
				// Humans and undead count as friendly on top of the base rule.
				if (creature is Human || creature.isUndead())
				{
					return true;
				}
			}
			
			return false;
		}
		
		public override bool isHostileTowards(Creature creature)
		{
			if (base.isHostileTowards(creature))
			{
				return true;
			}
			
			if (creature != null)
			{
				// Dogs and loot hoarders are never targets; after them, the player and every
				// creature that is not undead are.
				if (creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder"))
				{
					return false;
				}
				else if (creature is Player || !creature.isUndead())
				{
					return true;
				}
			}
			
			return false;
		}

		public override string getLocalizedName()
		{
			// Female kings are titled Queen; the title comes first, then a space, then the stored
			// name.
			if (isFemale())
			{
				return Localization.getString(StrCat.CreatureNames, "Queen") + " " + getName();
			}
			else
			{
				return Localization.getString(StrCat.CreatureNames, "King") + " " + getName();
			}
		}
		
		public override string getTheName(bool uppercase)
		{
			// The uppercase flag is ignored; the titled name is returned as it is.
			return getLocalizedName();
		}
		
		public override string getPrefixedName(bool uppercase)
		{
			// A dead king is named as a corpse, with the titled name placed inside the phrase.
			if (getHealth() <= 0)
			{
				return Localization.getString(StrCat.CreatureNames, "the corpse of %s", getLocalizedName());
			}
			else
			{
				return getLocalizedName();
			}
		}
		
		/// <summary>
		/// After the base turn logic, tries to summon one hero ghost that has not yet appeared.
		/// </summary>
		public override void finishTurn()
		{
			base.finishTurn();
			
			Player.GameEvent eventToSpawn = Singletons.player.getRandomUnspawnedHero();
			// A negative event means no hero remains to spawn.
			if (eventToSpawn >= 0)
			{
				// Needs a location within 3 tiles of the player; if none is returned, nothing
				// happens and the attempt repeats on the next turn.
				Location loc = Singletons.area.getRandomLocationWithin(Singletons.player.getX(), Singletons.player.getY(), 3, true, false);
				if (loc != null)
				{   
					Undead undead = null;
					
					switch (eventToSpawn)
					{
					case Player.GameEvent.ARNOLD_SPAWNED:
						// Each case logs the king's call with the matching index into
						// Achievements.HEROES and marks that event completed before creating the
						// named ghost.
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[0]), false);
						Singletons.player.setCompleted(Player.GameEvent.ARNOLD_SPAWNED, true);
						undead = new Undead("Ghost of Arnold");
						break;
					case Player.GameEvent.BRUCE_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[1]), false);
						Singletons.player.setCompleted(Player.GameEvent.BRUCE_SPAWNED, true);
						undead = new Undead("Ghost of Bruce");
						break;
					case Player.GameEvent.DOLPH_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[2]), false);
						Singletons.player.setCompleted(Player.GameEvent.DOLPH_SPAWNED, true);
						undead = new Undead("Ghost of Dolph");
						break;
					case Player.GameEvent.JASON_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[3]), false);
						Singletons.player.setCompleted(Player.GameEvent.JASON_SPAWNED, true);
						undead = new Undead("Ghost of Jason");
						break;
					case Player.GameEvent.JEANNE_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[4]), false);
						Singletons.player.setCompleted(Player.GameEvent.JEANNE_SPAWNED, true);
						undead = new Undead("Ghost of Jeanne");
						break;
					case Player.GameEvent.LYMAN_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[5]), false);
						Singletons.player.setCompleted(Player.GameEvent.LYMAN_SPAWNED, true);
						undead = new Undead("Ghost of Lyman");
						break;
					case Player.GameEvent.NORRIS_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[6]), false);
						Singletons.player.setCompleted(Player.GameEvent.NORRIS_SPAWNED, true);
						undead = new Undead("Ghost of Norris");
						break;
					case Player.GameEvent.RANDY_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[7]), false);
						Singletons.player.setCompleted(Player.GameEvent.RANDY_SPAWNED, true);
						undead = new Undead("Ghost of Randy");
						break;
					case Player.GameEvent.SYLVIE_SPAWNED:
						Singletons.combatLog.println("$1" + Localization.getString(StrCat.CreatureLogs, "%s yells: %s, come forth and fulfill your oath!", this.getLocalizedName(), Achievements.HEROES[8]), false);
						Singletons.player.setCompleted(Player.GameEvent.SYLVIE_SPAWNED, true);
						undead = new Undead("Ghost of Sylvie");
						break;
					default:
						break;
					}
						
					// The event is already marked completed, so a ghost that starts without health
					// is never placed and is not retried.
					if (undead != null && undead.getHealth() > 0)
					{
						ParticleEffects.showScrollEffect(Scrolls.ANIMATION, loc.x, loc.y, 0);
						// The ghost is stunned for one turn on arrival, placed, and given the
						// king's friend and enemy lists before joining his allies.
						undead.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null, false);
						Singletons.area.addCreature(undead, loc.x, loc.y);
						copyFriendsToFriend(undead);
						copyEnemiesToFriend(undead);
						addFriend(undead);
					}
				}
			}
		}

		/// <summary>
		/// Builds an XML class list with one King entry: type flags, kill experience 20, light
		/// radius 2, stat rows at set levels, and numbered talent, spell and effect attributes.
		/// </summary>
		public static XMLTree createKingList()
		{
			XMLTree tree = new XMLTree("<list name=\"King list\"/>");
			XMLNode node = null;
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "King");
			node.addAttribute("type", "Caster,Ranged,Medium,Fast,Sentry,Hostile,Humanoid,Cloaked,Purple");
			node.addAttribute("killexp", "20");
			node.addAttribute("lightrd", "2");
			node.addAttribute("level1", "7,7,7,7,0,0,0,0,0,0");
			node.addAttribute("level2", "7,7,8,7,0,0,0,0,0,0");
			node.addAttribute("level5", "7,8,8,7,0,0,0,0,0,0");
			node.addAttribute("level8", "7,8,9,7,0,0,0,0,0,0");
			node.addAttribute("level11", "7,9,9,7,0,0,0,0,0,0");
			node.addAttribute("level14", "7,9,10,7,0,0,0,0,0,0");
			node.addAttribute("level17", "7,10,10,7,1,1,1,1,1,1");
			node.addAttribute("level20", "7,10,11,7,1,1,1,1,1,1");

			{ // Talents
				node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
				node.addAttribute("talent1", Talents.getName(Talents.LITERACY_COMMON));
				node.addAttribute("talent2", Talents.getName(Talents.SILENT_CAST));
				node.addAttribute("talent3", Talents.getName(Talents.STRONG_WILL));
				node.addAttribute("talent4", Talents.getName(Talents.SIXTH_SENSE));
				node.addAttribute("talent5", Talents.getName(Talents.KEEN_EYE));
			}
			
			{ // Spells
				node.addAttribute("spell0", Spells.getName(Spells.ELECTRIC_ORB));
				node.addAttribute("spell1", Spells.getName(Spells.FLAMING_ORB));
				node.addAttribute("spell2", Spells.getName(Spells.FROZEN_ORB));
				node.addAttribute("spell3", Spells.getName(Spells.VENOMOUS_ORB));
				node.addAttribute("spell4", Spells.getName(Spells.VIRULENT_ORB));
			}
			
			{ // Effects
				// Each effect entry is the effect's name followed by two comma-separated numbers.
				node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + "," + 6000 + ",5");
				node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + "," + 6000 + ",5");
				node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + "," + 6000 + ",5");
			}
			
			// Slot attributes name the fixed equipment for this class.
			node.addAttribute("pri_mh*", "Royal Mace");
			node.addAttribute("helmet*", "Royal Helm");
			node.addAttribute("armour*", "Royal Armour");
			node.addAttribute("spldrs*", "Dark Iron Spaulders");
			node.addAttribute("vmbrcs*", "Dark Iron Vambraces");
			node.addAttribute("gloves*", "Dark Iron Gauntlets");
			node.addAttribute("boots*", "Dark Iron Sabatons");
			
			return tree;
		}
	}
}
