/*
 * Defines a generic monster whose behaviour depends on what isInstanceOf reports for its name,
 * plus a static table of monster templates built as XML. Building a monster from a name runs the
 * base setup and then adjusts equipment for a few named monsters. Friendship and hostility go
 * through a chain of name checks, and each branch has its own group of allies. Each finished turn
 * flips a flag that makes non-troll monsters alternate their weapon items, and runs the per-turn
 * events for demonrats and Skaldir. The static spawn helpers place a new creature on a tile and
 * push aside or kill whatever stood there.
 */
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures
{
	/**
	 * Encounters including Cave bear, Drake, Floater, Infernal,
	 * Mamalob, Papalob, Troll, Wraith, Banshee and Glutopod and Treeman.  
	 * The Monster class provides a generic class for easily creating new monsters.
	 */
	public class Monster : Creature, Familiar
	{
		/// <summary>
		/// Owner name kept as a plain string. It is written to the XML root as an owner attribute
		/// only when not null and read back in fromXMLNode. It is the only field the copy
		/// constructor carries over.
		/// </summary>
		private string owner;
		/// <summary>
		/// Flipped at the end of every finishTurn. For non-troll monsters, getMainHandItem returns
		/// the offhand item while this is true and such an item exists, so the reported main hand
		/// item alternates turn by turn. It is not saved to XML.
		/// </summary>
		private bool offhand;
		/// <summary>
		/// Set and read only through setBearhand and isBearhand in this class. It starts false and
		/// is neither saved to XML nor copied by the copy constructor.
		/// </summary>
		private bool bearhand;
		/// <summary>
		/// Running total of frost damage. addFrostDamage adds to it and isFrozenToDeath compares it
		/// with the maximum health. Nothing in this class lowers it, and a copied or reloaded
		/// monster starts at zero.
		/// </summary>
		private int frostDamage;

		/// <summary>
		/// Creates an unnamed monster: the name is set to Monster, a random level is picked, and
		/// initEverything runs without a name, so none of the named equipment branches apply.
		/// </summary>
		public Monster() : base(CreatureType.Monster)
        {
            this.setName("Monster");
            this.setRandomLevel();
            this.initEverything();
        }

        /// <summary>
        /// Sets the name and a random level, then calls initEverything with the given name. The
        /// branches below run only after that call, so the items they set into the amulet and ring
        /// slots come after whatever setup placed, and the dancing weapon branch edits the weapon
        /// items already present.
        /// </summary>
        public Monster(string name) : base(CreatureType.Monster)
        {
            this.setName("Monster");
            this.setRandomLevel();
            this.initEverything(name);
            
            // A null name skips all special equipment. CompareTo is checked against the exact
            // capitalised names, so a name that differs only in case does not match.
            if (name != null)
            {
                // Dreadlord Nabon gets a blessed, static Amulet of Protection with a constant
                // enchant value, plus two blessed, static rings. The casts expect createItem to
                // return an Amulet or a Ring for these names; any other type throws
                // InvalidCastException here.
                if (name.CompareTo("Dreadlord Nabon") == 0)
                {
                    var amulet = (Amulet)Item.createItem("Amulet of Protection", true);
                    amulet.setBlessed(true);
                    amulet.setStatic(true);
                    amulet.setEnchant(4196352L);
                    this.getEquipment().setItem(Equipment.AMULET, amulet);

                    var ring = (Ring)Item.createItem("Ring of Elements", true);
                    ring.setBlessed(true);
                    ring.setStatic(true);
                    this.getEquipment().setItem(Equipment.RING_1, ring);

                    var ring2 = (Ring)Item.createItem("Ring of Immunity", true);
                    ring2.setBlessed(true);
                    ring2.setStatic(true);
                    this.getEquipment().setItem(Equipment.RING_2, ring2);
                }
                else if (name.CompareTo("Triggered Demonrat") == 0)
                {
                    // Triggered Demonrat receives the same three items and the same amulet enchant
                    // value as Dreadlord Nabon. If the two loadouts should stay equal, a change to
                    // one must be repeated in the other.
                    var amulet = (Amulet)Item.createItem("Amulet of Protection", true);
                    amulet.setBlessed(true);
                    amulet.setStatic(true);
                    amulet.setEnchant(4196352L);
                    this.getEquipment().setItem(Equipment.AMULET, amulet);

                    var ring = (Ring)Item.createItem("Ring of Elements", true);
                    ring.setBlessed(true);
                    ring.setStatic(true);
                    this.getEquipment().setItem(Equipment.RING_1, ring);

                    var ring2 = (Ring)Item.createItem("Ring of Immunity", true);
                    ring2.setBlessed(true);
                    ring2.setStatic(true);
                    this.getEquipment().setItem(Equipment.RING_2, ring2);
                }
                else if (name.CompareTo("Dancing weapon") == 0)
                {
                    // Calls the base getters directly because this class's overrides return null
                    // for a non-troll offhand and may swap in the offhand item. Each weapon item
                    // that is present is uncursed, marked undamaged and made static; a null slot
                    // is skipped.
                    var item = base.getMainHandItem();
                    if (item != null)
                    {
                        item.setCursed(false);
                        item.setDamaged(false);
                        item.setStatic(true);
                    }
                    var offhand = base.getOffhandItem();
                    if (offhand != null)
                    {
                        offhand.setCursed(false);
                        offhand.setDamaged(false);
                        offhand.setStatic(true);
                    }
                }

                // This is a separate if, not part of the else-if chain above. The compared names
                // all differ, so at most one of the branches applies to a given name.
                if (name.CompareTo("Skaldir") == 0)
                {
                    var amulet = (Amulet)Item.createItem("Amulet of Protection", true);
                    amulet.setBlessed(true);
                    amulet.setStatic(true);
                    // Skaldir's amulet uses a different constant enchant value from the
                    // Dreadlord's, and both of its rings get CAN_DODGE as their enchant.
                    amulet.setEnchant(20973568L);
                    this.getEquipment().setItem(Equipment.AMULET, amulet);

                    var ring = (Ring)Item.createItem("Ring of Bloodlust", true);
                    ring.setBlessed(true);
                    ring.setStatic(true);
                    ring.setEnchant(CAN_DODGE);
                    this.getEquipment().setItem(Equipment.RING_1, ring);

                    var ring2 = (Ring)Item.createItem("Ring of Underdog", true);
                    ring2.setBlessed(true);
                    ring2.setStatic(true);
                    ring2.setEnchant(CAN_DODGE);
                    this.getEquipment().setItem(Equipment.RING_2, ring2);
                }
            }
        }
        /// <summary>
        /// Copy constructor used by duplicate. The base copy handles the shared creature state, and
        /// only owner is copied here. The copy therefore starts with offhand and bearhand false and
        /// frostDamage at zero.
        /// </summary>
        public Monster(Monster monster) : base(monster)
        {
            this.owner = monster.owner;
        }	
		/// <summary>
		/// Builds a monster only from saved XML. No random level or name-based equipment is applied
		/// here, so the monster gets whatever state the node holds.
		/// </summary>
		public Monster(XMLNode node) : base(CreatureType.Monster)
		{
			this.fromXMLNode(node);
		}
		/// <summary>
		/// Serialises through the base class, then adds only the owner attribute to the root.
		/// offhand, bearhand and frostDamage are not written, so they reset to their defaults on
		/// load.
		/// </summary>
		public override XMLTree toXMLTree()
		{
			XMLTree tree = base.toXMLTree();
			if (this.owner != null)
			{
				tree.getRoot().addAttribute("owner", this.owner);
			}
			return tree;
		}
		/// <summary>
		/// Restores the base state first, then the owner. With a null node the owner is left
		/// unchanged, which for the XML constructor means null.
		/// </summary>
		public override void fromXMLNode(XMLNode node) 
		{
			base.fromXMLNode(node);
			if (node != null)
			{
				this.owner = node.getAttribute("owner");
			}
		}
		/// <summary>
		/// Returns a new Monster built by the copy constructor, so the duplicate is a Monster and
		/// keeps this class's overrides.
		/// </summary>
		public override Creature duplicate()
		{
			return new Monster(this);
		}
		public string getOwner()
		{
			return this.owner;
		}
		public void setOwner(string owner)
		{
			this.owner = owner;
		}
		/// <summary>
		/// Returns true if the base rules already say friendly. Otherwise it takes the first branch
		/// whose name check matches this monster and tests whether the other creature is in that
		/// branch's ally group. Only one branch is tested, so chain order matters for a name that
		/// would match two checks. A null creature, or a monster matching no branch, gives false.
		/// Example: for a troll and an orc, the troll branch sees creature is Orc and returns true.
		/// </summary>
		public override bool isFriendlyTowards(Creature creature)
		{
			if (base.isFriendlyTowards(creature))
			{
				return true;
			}
			if (creature != null)
			{
				// Bears, drakes, floaters and glutopods each treat any Beast and their own kind as
				// friends.
				if (this.isInstanceOf("bear"))
				{
					if (creature is Beast || creature.isInstanceOf("bear"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("drake"))
				{
					if (creature is Beast || creature.isInstanceOf ("drake"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("floater"))
				{
					if (creature is Beast || creature.isInstanceOf ("floater"))
						{
						return true;
					}
				}
				else if (this.isInstanceOf ("infernal"))
				{
					// Infernals ally with daemons, by class type or by isDaemon, and not with
					// beasts.
					if (creature is Daemon || creature.isDaemon ())
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("mamalob") || this.isInstanceOf ("papalob"))
				{
					// Mamalobs and papalobs share one group that also holds beasts and orcs, so a
					// mamalob counts a papalob as a friend.
					if (creature is Beast || creature is Orc || creature.isInstanceOf ("mamalob") || creature.isInstanceOf ("papalob"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("troll"))
				{
					if (creature is Beast || creature is Orc || creature.isInstanceOf ("troll"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("wraith") || this.isInstanceOf ("banshee"))
				{
					// Wraiths and banshees ally with beasts and with undead, by class type or by
					// isUndead. Dreadlord Nabon further down uses the same group.
					if (creature is Beast || creature is Undead || creature.isUndead ())
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("glutopod"))
				{
					if (creature is Beast || creature.isInstanceOf ("glutopod"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("lasher") || this.isInstanceOf ("slicer"))
				{
					// Lashers and slicers ally with any Boss, with snakes and with each other, but
					// not with beasts in general.
					if (creature is Boss || creature.isInstanceOf ("snake") || creature.isInstanceOf ("lasher") || creature.isInstanceOf ("slicer"))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("dweller") || this.isInstanceOf ("lurker"))
				{
					// Dwellers and lurkers ally only with snakes and with each other.
					if (creature.isInstanceOf ("snake") || creature.isInstanceOf ("dweller") || creature.isInstanceOf ("lurker"))
					{
						return true;
					}
				}
				else if (this.isElemental () && creature.isElemental ())
				{
					// Reached only when both creatures are elementals, and they are friends when
					// they share at least one aura. A fire elemental and a water elemental share
					// none and fall through to false. If the other creature is not an elemental,
					// this else-if is false and the chain goes on to the Dreadlord and demonrat
					// checks.
					if ((this.hasFireAura () && creature.hasFireAura ()) || 
						(this.hasFrostAura () && creature.hasFrostAura ()) || 
						(this.hasShockAura () && creature.hasShockAura ()) ||
						(this.hasPoisonAura () && creature.hasPoisonAura ()) || 
						(this.hasDiseaseAura () && creature.hasDiseaseAura ()))
					{
						return true;
					}
				}
				else if (this.isInstanceOf ("dreadlord nabon"))
				{
					if (creature is Beast || creature is Undead || creature.isUndead ())
					{
						return true;
					}
				}
                else if (this.isInstanceOf("demonrat"))
                {
                    // Demonrats test beasts with the isBeast method rather than a type check, and
                    // also ally with Verman.
                    if (creature.isBeast() || creature is Verman)
                    {
                        return true;
                    }
                }
			}
			// Reached when no branch matched or the other creature was outside the matched group.
			return false;
		}
		/// <summary>
		/// Checks run in a set order: the Dreadlord exception, then base hostility, then the dog,
		/// loot hoarder and player-friend exceptions, and last a name chain that mirrors
		/// isFriendlyTowards with the results inverted. A false result does not mean friendly. A
		/// monster that matches no branch is neither hostile nor friendly by this class's rules.
		/// </summary>
		public override bool isHostileTowards(Creature creature)
		{
			// No monster is hostile towards Dreadlord Nabon until his dialogue has been shown.
			// This check comes before the base test, so it overrides base hostility as well.
			if (creature.isInstanceOf ("dreadlord nabon") && !creature.isDialogueShown ()) {
				return false;
			}
			if (base.isHostileTowards (creature)) {
				return true;
			}
			if (creature != null) {
				// Dogs and loot hoarders are exempt only from the name rules below. Base hostility
				// has already returned true above if it applies to them.
				if (creature.isInstanceOf ("dog") || creature.isInstanceOf ("loot hoarder")) {
					return false;
				}
				// A monster that is not hostile does not attack the player, and two creatures that
				// are both friends of the player are not hostile to each other. The player is read
				// here even when the other creature is not the player.
				if ((creature is Player && !this.isHostile ()) || (this.isFriend (Singletons.player) && creature.isFriend (Singletons.player))) {
					return false;
				}
				if (this.isInstanceOf ("bear")) {
					// Bears also spare creatures in bear form. isFriendlyTowards has no matching
					// bear-form case, so such a creature is neither hostile nor friendly to a
					// bear.
					if (!(creature is Beast) && !creature.isInstanceOf ("bear") && !creature.isBearForm ()) {
						return true;
					}
				} else if (this.isInstanceOf ("drake")) {
					if (!(creature is Beast) && !creature.isInstanceOf ("drake")) {
						return true;
					}
				} else if (this.isInstanceOf ("floater")) {
					if (!(creature is Beast) && !creature.isInstanceOf ("floater")) {
						return true;
					}
				} else if (this.isInstanceOf ("infernal")) {
					if (!(creature is Daemon) && !creature.isDaemon ()) {
						return true;
					}
				} else if (this.isInstanceOf ("mamalob") || this.isInstanceOf ("papalob")) {
					if (!(creature is Beast) && !(creature is Orc) && !creature.isInstanceOf ("mamalob") && !creature.isInstanceOf ("papalob")) {
						return true;
					}
				} else if (this.isInstanceOf ("troll")) {
					// Example: an orc fails the second test, so a troll is not hostile to it. Any
					// creature that is neither a Beast, an Orc nor a troll makes the troll
					// hostile.
					if (!(creature is Beast) && !(creature is Orc) && !creature.isInstanceOf ("troll")) {
						return true;
					}
				} else if (this.isInstanceOf ("wraith") || this.isInstanceOf ("banshee")) {
					if (!(creature is Beast) && !(creature is Undead) && !creature.isUndead ()) {
						return true;
					}
				} else if (this.isInstanceOf ("glutopod")) {
					if (!(creature is Beast) && !creature.isInstanceOf ("glutopod")) {
						return true;
					}
				} else if (this.isInstanceOf ("lasher") || this.isInstanceOf ("slicer")) {
					if (!(creature is Boss) && !creature.isInstanceOf ("snake") && !creature.isInstanceOf ("lasher") && !creature.isInstanceOf ("slicer")) {
						return true;
					}
				} else if (this.isInstanceOf ("dweller") || this.isInstanceOf ("lurker")) {
					if (!creature.isInstanceOf ("snake") && !creature.isInstanceOf ("dweller") && !creature.isInstanceOf ("lurker")) {
						return true;
					}
				} else if (this.isElemental ()) {
					// Hostile when the other creature is not an elemental, or when this monster
					// has an aura the other lacks. A fire elemental facing a water elemental has
					// FireAura and the other does not, so it returns true. Two fire elementals
					// pass every test and return false. Unlike the friendly chain, this branch
					// takes every elemental monster, so the Dreadlord and demonrat branches after
					// it are never reached by an elemental.
					if (!creature.isElemental () || 
						(this.hasFireAura () && !creature.hasFireAura ()) || 
						(this.hasFrostAura () && !creature.hasFrostAura ()) || 
						(this.hasShockAura () && !creature.hasShockAura ()) || 
						(this.hasPoisonAura () && !creature.hasPoisonAura ()) || 
						(this.hasDiseaseAura () && !creature.hasDiseaseAura ())) {
						return true;
					}
				} else if (this.isInstanceOf ("dreadlord nabon")) {
					if (!(creature is Beast) && !(creature is Undead) && !creature.isUndead ()) {
						return true;
					}
				} else if (this.isInstanceOf ("demonrat")) {
					if (!creature.isBeast () && !(creature is Verman)) {
						return true;
					}
				}
			}
			return false;
		}
		public bool isBearhand()
		{
			return this.bearhand;
		}
		/// <summary>
		/// True once the frost damage total reaches the maximum health. Example: with a maximum of
		/// 40, three hits of 15 total 45 and make it true after the third hit. The maximum is read
		/// at call time, so lowering it can make this true without new damage.
		/// </summary>
		public bool isFrozenToDeath()
		{
			return this.frostDamage >= this.getMaxHealth ();
		}
		/// <summary>
		/// Only Dreadlord Nabon reports the blessed ghost form.
		/// </summary>
		public override bool isBlessedGhostForm()
		{
			return this.isInstanceOf("dreadlord nabon");
		}
		/// <summary>
		/// Trolls report the base main hand item unchanged. Other monsters return the offhand item
		/// on turns when the flag is set and such an item exists, and the main hand item otherwise.
		/// Example: a monster holding a sword and an axe reports the sword, then the axe after
		/// finishTurn flips the flag, then the sword again.
		/// </summary>
		public override Item getMainHandItem()
		{
			if (this.isInstanceOf("troll"))
			{
				return base.getMainHandItem();
			}
			else
			{
				if (this.offhand && base.getOffhandItem() != null)
				{
					return base.getOffhandItem();
				}
				return base.getMainHandItem();
			}
		}
		/// <summary>
		/// Only trolls expose an offhand item. Every other Monster reports null here, and its
		/// second item is reached only through the alternation in getMainHandItem.
		/// </summary>
		public override Item getOffhandItem()
		{
			if (this.isInstanceOf("troll"))
			{
				return base.getOffhandItem();
			}
			else
			{
				return null;
			}
		}
		/// <summary>
		/// Returns the first matching multiplier: 5 for Skaldir and for Dreadlord Nabon, 3 for the
		/// triggered demonrat, and 1 for any other monster.
		/// </summary>
		public override int getHealthMultiplier()
		{
			if (this.isInstanceOf("skaldir"))
			{
				return 5;
			}
			if (this.isInstanceOf("dreadlord nabon"))
			{
				return 5;
			}
            if (this.isInstanceOf("triggered demonrat"))
            {
                return 3;
            }
            return 1;
		}
		public void setBearhand(bool bearhand)
		{
			this.bearhand = bearhand;
		}
		/// <summary>
		/// Adds with no upper bound or sign check; isFrozenToDeath reads the running total.
		/// </summary>
		public void addFrostDamage(int damage)
		{
			this.frostDamage += damage;
		}
        /// <summary>
        /// When Dreadlord Nabon gains a new enemy, the area is first topped up with immortals
        /// placed beside graves. While his dialogue is not shown, the method returns without
        /// recording the enemy, so isEnemy stays false and a later call for the same creature runs
        /// the spawn loop again, which then only fills up to the cap. Every other monster, and the
        /// Dreadlord for an enemy already recorded, goes straight to the base method.
        /// </summary>
        public override void addEnemy(Creature creature)
        {
            if (this.isInstanceOf("dreadlord nabon") && !this.isEnemy(creature))
            {
                // The loop starts at the current count of Immortal creatures and runs to the cap.
                // With 3 present it runs 5 times; with 8 or more it does not run. The count is
                // read once, and an iteration that finds no grave or no location adds nothing, so
                // the area can end below the cap.
                for (int index = Singletons.area.getCreatureCount("Immortal"); index < Monster.MAX_IMMORTALS; index++)
                {
                    // The grave search is repeated on every iteration from this monster's
                    // position, and each immortal goes to a random location adjacent to the grave
                    // found.
                    Tile grave = Singletons.area.getNearestTile(TileType.Grave, this, 24, false);

                    if (grave != null)
                    {
                        Location location = Singletons.area.getRandomAdjacentLocation(grave.getX(), grave.getY(), false);

                        if (location != null)
                        {
                            Creature immortal = Creature.createNamedCreature("Immortal");
                            if (immortal != null)
                            {
                                // New immortals are made enemies of the player, not of the
                                // creature passed in. Each is then placed, with a turn-undead
                                // effect and a spawn sound at its spot.
                                immortal.addEnemy(Singletons.player);
                                Singletons.area.addCreature(immortal, location.x, location.y);
                                ParticleEffects.showSpellEffect(Spells.TURN_UNDEAD, location.x, location.y);
                                SoundDefines.playSound(Sound.SpawnUndead);
                            }
                        }
                    }
                }
                
                if (!isDialogueShown())
                {
                    return;
                }
            }

            base.addEnemy(creature);
        }
        /// <summary>
        /// Cap on the Immortal count for the Dreadlord's spawn loop; only addEnemy reads it.
        /// </summary>
        private const int MAX_IMMORTALS = 8;
        /// <summary>
        /// Runs the base end of turn first and flips the weapon alternation flag. Then it handles
        /// monster-specific events: demonrat summoning or triggering, and Skaldir's one-time summon
        /// and quest check.
        /// </summary>
        public override void finishTurn()
		{
			base.finishTurn();
			this.offhand = !this.offhand;

			if (this.isInstanceOf("demonrat"))
			{
				// The triggered case is nested inside the demonrat check, so it runs only for a
				// monster matching both names. A demonrat that does not match triggered goes to
				// the cap check instead.
				if (this.isInstanceOf("triggered"))
				{
					// A D6 roll of 6 gives a one in six chance per turn of summoning. Nothing is
					// summoned when no adjacent location is returned.
					if (Dice.roll ("D6") == 6) {
						
						// Triggering star spangled rat summons more star spangled rats.
                        Location location = Singletons.area.getRandomAdjacentLocation(this.getX(), this.getY(), false);
						if (location != null)
						{
							Creature rat = null;
							// Values below 50 pick a rat swarm and all others a giant rat.
							if (RNG.random(100) < 50) {
								rat = Creature.createNamedCreature("Rat swarm");
							}
							else {
								rat = Creature.createNamedCreature("Giant rat");
							}
							rat.getEffects ().addStatusEffect (Effects.STUNNED, 1, 0, null);
							ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, location.x, location.y);
							// The summoned rat gets a STUNNED effect and is made a friend of this
							// demonrat before it is added to the area. The log line then names
							// both.
							this.addFriend(rat);
							Singletons.area.addCreature(rat, location.x, location.y);
							Singletons.combatLog.println(Localization.getString(StrCat.CreatureLogs, "%s summons %s.", new string[]{this.getLocalizedName(), rat.getPrefixedName(false)}));
						}
					}						
				}
				else if (Singletons.player.getItemArray().contains("Star Spangled Cap")) 
				{
					// Triggering needs the player to carry a Star Spangled Cap, be within 8 tiles
					// on both axes, and be visible to this rat. Example: a rat at (10,10) and the
					// player at (17,4) give dX 7 and dY 6, so the sight check runs; a player at
					// (19,10) has dX 9 and is ignored.
					int dX = System.Math.Abs (this.getX () - Singletons.player.getX ());
					int dY = System.Math.Abs (this.getY () - Singletons.player.getY ());
					if (dX <= 8 && dY <= 8) 
					{
						if (AI.canSee (this, Singletons.player, false)) 
						{
							Creature triggered = Creature.createNamedCreature ("Triggered Demonrat");
							if (triggered != null)
							{
								// The untriggered rat is removed from the area, and a Triggered
								// Demonrat created by name is added on the same tile, so this
								// object leaves play. If creation returns null, the rat is left as
								// it is.
								Singletons.area.removeCreature (this);
								this.getEffects ().addStatusEffect (Effects.STUNNED, 1, 0, null);	
								Singletons.gameScreen.showCombatText (Localization.getString(StrCat.CombatTexts, "Triggered"), ColorDefines.RED, this.getX (), this.getY ());
								Singletons.combatLog.println(Localization.getString(StrCat.CreatureLogs, "%s seems somewhat triggered by your deplorable presence.", new string[]{this.getLocalizedName()}));
								triggered.getEffects ().addStatusEffect (Effects.STUNNED, 1, 0, null);
								ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, this.getX (), this.getY ());
								Singletons.area.addCreature (triggered, this.getX (), this.getY ());
								SoundDefines.playSound (Sound.TriggerDemonrat);
							}
						}
					}
				}				
			}
			else if (this.isInstanceOf("skaldir"))
			{
				// Skaldir's summon fires once, when health drops below half the maximum using
				// integer division. With a maximum of 45 the limit is 22, so health 21 triggers it
				// and 22 does not. POWER_UP_1 is set at the end, so later turns skip this block
				// even if no dwarf could be placed.
				if (this.getHealth() < this.getMaxHealth() / 2 && !this.getProperty(POWER_UP_1))
				{
					Singletons.combatLog.println("$6" + Localization.getString(StrCat.ActionLogs, "%s casts an unknown spell.", new string[]{this.getLocalizedName()}));

					int count = Singletons.area.getTileCount();
					bool decalsFound = false;
					for (int index = 0; index < count; index++)
					{
						Tile tile = Singletons.area.getTile(index);
						// Scans every tile in the area; only corner decals with a subtype below 8
						// serve as summoning points.
						if (tile is Decal && tile.getSubType() < 8 && ((Decal)tile).isCornerDecal())
						{
							int x = tile.getX ();
							int y = tile.getY ();
							
							// A decal counts only if it is the tile the area returns for its own
							// coordinates and no creature stands there. An occupied point is
							// skipped, and nobody is displaced.
							if (Singletons.area.getTile(x, y) == tile && Singletons.area.getCreature(x, y) == null)
							{
								Creature dwarf = Creature.createNamedCreature("Undead dwarf");
								if (dwarf != null)
								{
									dwarf.setSummoned(true);
									dwarf.addEnemy(Singletons.player);
									Singletons.area.addCreature(dwarf, x, y);
									ParticleEffects.showSpellEffect(Spells.SUMMON_DAEMON, x, y);
									dwarf.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null);
									decalsFound = true;
								}
							}
						}
					}

					// The spawn sound plays once after the scan, and only if at least one dwarf
					// was placed.
					if (decalsFound)
					{
						SoundDefines.playSound(Sound.SpawnUndead);
					}

					this.setProperty(POWER_UP_1, true);
				}

				// Checked on every Skaldir turn, not only the summon turn: if the player holds a
				// Time Dilation Device, UNDERTAKER_FAILED is marked completed.
				if (Singletons.player.getItemArray().getFirstItem ("Time Dilation Device", false) != null) {
					Singletons.player.setCompleted (Player.GameEvent.UNDERTAKER_FAILED, true);
				}
			}
		}
		/// <summary>
		/// Spawns a Lasher or a Slicer with even odds at (x, y) and marks it summoned and stunned.
		/// It logs the spawn only when the player can see that tile, naming the corpse if one is
		/// given. Whatever stood on the tile is pushed to a random adjacent location and gets tile
		/// entry handling. If no location is returned, that occupant is killed instantly and
		/// credited to the new creature.
		/// </summary>
		public static void spawnLasher(Creature corpse, int x, int y)
		{
			Creature creature = null;

			if (RNG.random(100) < 50) {
				creature = Creature.createNamedCreature ("Lasher");
			} else {
				creature = Creature.createNamedCreature ("Slicer");
			}

            // The occupant is read before the new creature is added, so victim is the earlier
            // occupant and not the spawn itself.
            Creature victim = Singletons.area.getCreature(x, y);
			
			if (creature != null) {
				creature.setSummoned (true);
				Singletons.area.addCreature (creature, x, y);
				creature.getEffects ().addStatusEffect (Effects.STUNNED, 1, 0, null);

				// Visibility is tested from the player's position to the spawn tile, and the move
				// sound plays only in that case.
				if (Singletons.area.canBeSeen (Singletons.player.getX (), Singletons.player.getY (), x, y)) {					
					if (corpse != null) {
						Singletons.combatLog.println (Localization.getString(
							StrCat.CreatureLogs, "%s bursts out of the ground and consumes %s.",
							new string[] { creature.getLocalizedName (), corpse.getTheName(false) }));
					} else {
						Singletons.combatLog.println (Localization.getString(
							StrCat.CreatureLogs, "%s bursts out of the ground.", 
							new string[] { creature.getLocalizedName () }));
					}					
					SoundDefines.playMoveSound (creature);
				}
				if (victim != null) {
                    // The pushed victim is moved with setLocation and then passed to
                    // handleTileEntry, so the landing tile's entry handling runs for it. Only the
                    // player gets a log line about being pushed.
                    Location location = Singletons.area.getRandomAdjacentLocation(x, y, false);
					if (location != null) {
						victim.setLocation (location.x, location.y);
						Actions.handleTileEntry (victim, location.x, location.y);
						if (victim == Singletons.player) {
							Singletons.combatLog.println (Localization.getString(
								StrCat.CreatureLogs, "%s pushes you aside as it comes forth.", 
								new string[] { creature.getTheName(true) }));							
						}
					} else {
						if (victim == Singletons.player) {
							Singletons.combatLog.println (Localization.getString(
								StrCat.CreatureLogs, "%s plunges straight through your body as it comes forth.",
								new string[] { creature.getTheName(true) }));
							// For the player, the cause of death is set before killInstantly runs.
							Singletons.player.setCauseOfDeath (Localization.getString(
								StrCat.CauseOfDeath, Localization.COD_PENETRATION, new string[] { Localization.getPronounString(Pronoun.He) }));
						}
						victim.killInstantly (creature.getID ());
					}
				}
			}
		}
		/// <summary>
		/// Same flow as spawnLasher, with a Dweller or a Lurker. The creature is not marked
		/// summoned, nothing is logged on arrival, visibility controls only the move sound, and
		/// getRandomAdjacentLocation gets true where spawnLasher passes false.
		/// </summary>
		public static void spawnLurker(int x, int y)
		{
			Creature creature = null;

			if (RNG.random(100) < 50) {
				creature = Creature.createNamedCreature ("Dweller");
			} else {
				creature = Creature.createNamedCreature ("Lurker");
			}

            Creature victim = Singletons.area.getCreature(x, y);

			if (creature != null) {
				Singletons.area.addCreature (creature, x, y);
				creature.getEffects().addStatusEffect (Effects.STUNNED, 1, 0, null);

				if (Singletons.area.canBeSeen (Singletons.player.getX (), Singletons.player.getY (), x, y)) {					
					SoundDefines.playMoveSound (creature);
				}
				if (victim != null) {
                    Location location = Singletons.area.getRandomAdjacentLocation(x, y, true);
					if (location != null) {
						victim.setLocation (location.x, location.y);
						Actions.handleTileEntry (victim, location.x, location.y);
						if (victim == Singletons.player) {
							Singletons.combatLog.println (Localization.getString(
								StrCat.CreatureLogs, "%s pushes you aside as it comes out from the depths.", 
								new string[] { creature.getTheName(true) }));
						}
					} else {
						if (victim == Singletons.player) {
							Singletons.combatLog.println (Localization.getString(
								StrCat.CreatureLogs, "%s plunges straight through your body as it comes out from the depths.",
								new string[] { creature.getTheName(true) }));
							Singletons.player.setCauseOfDeath (Localization.getString(
								StrCat.CauseOfDeath, Localization.COD_PENETRATION, new string[] { Localization.getPronounString(Pronoun.He) }));
						}
						victim.killInstantly(creature.getID());
					}
				}
			}
		}
		/// <summary>
		/// Builds an XML tree with one class child per monster template, in the order written. Each
		/// entry is appended and then fetched back with getLastChild, so node always refers to the
		/// entry just added. Attribute values are strings: sounds are written as their integer
		/// value, and talents, spells, effects and weapons as their names.
		/// </summary>
		public static XMLTree createMonsterList()
		{
			XMLTree tree = new XMLTree ("<list name=\"Monster list\"/>");
			XMLNode node = null;

			// Cave bear
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Cave bear");
			// The type attribute holds comma-separated flags. A new entry's Beast, Undead, Daemon,
			// Elemental and aura flags should be chosen together with the name chains in
			// isFriendlyTowards and isHostileTowards.
			node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Hostile");
			node.addAttribute("rolls", "1,2,3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.BearMove);
			node.addAttribute("texture", "0");
			//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", "8,8,10,6,2,0,0,0,0,0");
			node.addAttribute("level2", "9,8,10,6,2,0,0,0,0,0");
			node.addAttribute("level5", "10,8,10,6,3,1,1,1,1,1");
			node.addAttribute("level8", "10,8,11,6,3,1,1,1,1,1");
			node.addAttribute("level11", "11,8,11,6,3,1,1,1,1,1");
			node.addAttribute("level14", "11,8,12,6,4,2,2,2,2,2");
			node.addAttribute("level17", "12,8,12,6,4,2,2,2,2,2");
			node.addAttribute("level20", "12,9,12,6,4,2,2,2,2,2");		
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.SIXTH_SENSE));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));			
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));			
			// The pri_mh* and pri_oh* values are weapon names read from Weapon constants.
			node.addAttribute("pri_mh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("pri_oh*", Weapon.FEROCIOUS_BITE.getName());
			node.addAttribute("rawmeat", "D3");			
			node.addAttribute("skins", "D3");
			
			// Drake
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Drake");
			node.addAttribute("type", "Caster,Large,Beast,Monster,Fast,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.DrakeMove);
			node.addAttribute("texture", "2");
			node.addAttribute("lightrd", "2");
			//					   			 Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1",		"8,8,9,7,2,1,3,1,1,1");
			node.addAttribute("level2",		"9,8,9,7,2,1,3,1,1,1");
			node.addAttribute("level5",		"9,8,10,7,3,2,5,2,2,2");
			node.addAttribute("level8",		"10,8,10,7,3,2,5,2,2,2");
			node.addAttribute("level11",	"10,8,11,7,3,2,5,2,2,2");
			node.addAttribute("level14",	"11,8,11,7,4,3,8,3,3,3");
			node.addAttribute("level17",	"11,8,12,7,4,3,8,3,3,3");
			node.addAttribute("level20",	"12,8,12,7,4,3,8,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent1", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("spell0", Spells.getName(Spells.FROZEN_ORB));
			node.addAttribute("pri_mh*", Weapon.FROST_BREATH.getName());
			node.addAttribute("pri_oh*", Weapon.FEROCIOUS_BITE.getName());			
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Floater
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Floater");
			node.addAttribute("type", "Caster,Large,Beast,Monster,Charming,Fast,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.FloaterMove);
			node.addAttribute("texture", "4");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,9,7,2,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,9,7,2,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,10,7,3,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,10,7,3,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,11,7,3,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,11,7,4,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,12,7,4,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,8,12,7,4,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent1", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("spell0", Spells.getName(Spells.ELECTRIC_ORB));
			node.addAttribute("pri_mh*", Weapon.FEROCIOUS_BITE.getName());
			node.addAttribute("pri_oh*", Weapon.FEROCIOUS_BITE.getName());
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Floaty 
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Floaty");
			// Floaty copies the Floater's stats, spell, weapons, move sound and texture. It has no
			// rolls attribute, drops the Beast flag and adds Sentry.
			node.addAttribute("type", "Caster,Large,Monster,Charming,Fast,Hostile,Sentry");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.FloaterMove);
			node.addAttribute("texture", "4");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,9,7,2,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,9,7,2,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,10,7,3,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,10,7,3,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,11,7,3,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,11,7,4,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,12,7,4,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,8,12,7,4,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent1", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("spell0", Spells.getName(Spells.ELECTRIC_ORB));
			node.addAttribute("pri_mh*", Weapon.FEROCIOUS_BITE.getName());
			node.addAttribute("pri_oh*", Weapon.FEROCIOUS_BITE.getName());
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Glutopod
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Glutopod");
			node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.GlutopodMove);
			node.addAttribute("texture", "6");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,6,3,1,1,1,3,3");
			node.addAttribute("level2", 	 "8,8,10,7,3,1,1,1,3,3");
			node.addAttribute("level5", 	 "8,8,11,7,4,2,2,2,4,4");
			node.addAttribute("level8", 	 "9,8,11,7,4,2,2,2,4,4");
			node.addAttribute("level11", 	 "9,8,11,8,4,2,2,2,4,4");
			node.addAttribute("level14", 	 "9,8,12,8,5,3,3,3,5,5");
			node.addAttribute("level17", 	 "10,8,12,8,5,3,3,3,5,5");
			node.addAttribute("level20", 	 "11,8,12,8,5,3,3,3,5,5");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("talent3", Talents.getName(Talents.KEEN_EYE));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));			
			node.addAttribute("pri_mh*", Weapon.CORROSIVE_BITE.getName());
			node.addAttribute("jaldalin", "D2");
			node.addAttribute("charms", "D6,6");

			// Mamalob
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Mamalob");
			node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Strider,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.MamalobMove);
			node.addAttribute("texture", "8");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,6,2,1,1,1,3,1");
			node.addAttribute("level2", 	 "9,8,10,6,2,1,1,1,3,1");
			node.addAttribute("level5", 	 "10,8,10,6,3,2,2,2,5,2");
			node.addAttribute("level8", 	 "10,8,11,6,3,2,2,2,5,2");
			node.addAttribute("level11", 	 "11,8,11,6,3,2,2,2,5,2");
			node.addAttribute("level14", 	 "11,8,12,6,4,3,3,3,8,3");
			node.addAttribute("level17", 	 "12,8,12,6,4,3,3,3,8,3");
			node.addAttribute("level20", 	 "12,9,12,6,4,3,3,3,8,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.SILENT_MOVE));
			node.addAttribute("talent2", Talents.getName(Talents.KEEN_EYE));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));			
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));			
			node.addAttribute("pri_mh*", Weapon.VENOMOUS_BITE.getName());
			node.addAttribute("jaldalin", "D2");
			node.addAttribute("flexes", "D3");
			node.addAttribute("charms", "D6,6");

			// Papalob
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Papalob");
			// Papalob shares the Mamalob's type flags and move sound, but has no rolls attribute
			// and uses different talents and drops.
			node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Strider,Hostile");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.MamalobMove);
			node.addAttribute("texture", "10");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,6,3,1,1,1,3,1");
			node.addAttribute("level2", 	 "9,8,10,6,3,1,1,1,3,1");
			node.addAttribute("level5", 	 "10,8,10,6,4,2,2,2,5,2");
			node.addAttribute("level8", 	 "10,8,11,6,4,2,2,2,5,2");
			node.addAttribute("level11", 	 "11,8,11,6,4,2,2,2,5,2");
			node.addAttribute("level14", 	 "11,8,12,6,5,3,3,3,8,3");
			node.addAttribute("level17", 	 "12,8,12,6,5,3,3,3,8,3");
			node.addAttribute("level20", 	 "12,8,13,6,5,3,3,3,8,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.SIXTH_SENSE));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent4", Talents.getName(Talents.KILLING_BLOW));
			node.addAttribute("pri_mh*", Weapon.VENOMOUS_BITE.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("flexes", "D2");

			// Infernal
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Infernal");
			node.addAttribute("type", "Melee,Large,Daemon,Monster,Fast,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.InfernalMove);
			node.addAttribute("texture", "12");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,7,10,6,2,3,1,1,3,3");
			node.addAttribute("level2", 	 "10,7,10,6,2,3,1,1,3,3");
			node.addAttribute("level5", 	 "10,7,11,6,3,5,2,2,5,5");
			node.addAttribute("level8", 	 "11,7,11,6,3,5,2,2,5,5");
			node.addAttribute("level11", 	 "11,7,12,6,3,5,2,2,5,5");
			node.addAttribute("level14", 	 "12,7,12,6,4,8,3,3,8,8");
			node.addAttribute("level17", 	 "12,8,12,6,4,8,3,3,8,8");
			node.addAttribute("level20", 	 "12,9,12,6,4,8,3,3,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));			
			node.addAttribute("talent5", Talents.getName(Talents.KILLING_BLOW));			
			node.addAttribute("pri_mh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("pri_oh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");		

			// Dark Prince
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Dark Prince");
			// Dark Prince reuses the Infernal's level rows and move sound and adds an alias and
			// the Winged and QuestBoss flags. Its only drop attribute is coins.
			node.addAttribute("alias", "Prince Altren");
			node.addAttribute("type", "Melee,Large,Daemon,Winged,Monster,Fast,Hostile,QuestBoss");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.InfernalMove);
			node.addAttribute("texture", "14");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,7,10,6,2,3,1,1,3,3");
			node.addAttribute("level2", 	 "10,7,10,6,2,3,1,1,3,3");
			node.addAttribute("level5", 	 "10,7,11,6,3,5,2,2,5,5");
			node.addAttribute("level8", 	 "11,7,11,6,3,5,2,2,5,5");
			node.addAttribute("level11", 	 "11,7,12,6,3,5,2,2,5,5");
			node.addAttribute("level14", 	 "12,7,12,6,4,8,3,3,8,8");
			node.addAttribute("level17", 	 "12,8,12,6,4,8,3,3,8,8");
			node.addAttribute("level20", 	 "12,9,12,6,4,8,3,3,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("talent2", Talents.getName(Talents.SIXTH_SENSE));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));			
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent5", Talents.getName(Talents.KILLING_BLOW));			
			node.addAttribute("pri_mh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("pri_oh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("coins", "5D6");
			
			// Troll
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Troll");
			node.addAttribute("type", "Melee,Large,Monster,Hostile");
			node.addAttribute("rolls", "1,2,3,4");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.TrollMove);
			node.addAttribute("texture", "16");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,7,10,6,3,0,3,3,3,3");
			node.addAttribute("level2", 	 "10,7,10,6,3,0,3,3,3,3");
			node.addAttribute("level5", 	 "10,7,11,6,4,0,5,5,5,5");
			node.addAttribute("level8", 	 "11,7,11,6,4,0,5,5,5,5");
			node.addAttribute("level11", 	 "11,7,12,6,4,0,5,5,5,5");
			node.addAttribute("level14", 	 "12,7,12,6,5,0,8,8,8,8");
			node.addAttribute("level17", 	 "12,8,12,6,5,0,8,8,8,8");
			node.addAttribute("level20", 	 "12,9,12,6,5,0,8,8,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent5", Talents.getName(Talents.KILLING_BLOW));
			// An effect value joins the effect name and two numbers with commas; the Dreadlord's
			// and Skaldir's effects use the same layout.
			node.addAttribute("effect0", Effects.getName(Effects.REVITALISED) + ",6000,5");
			node.addAttribute("pri_mh*", Weapon.STONE.getName());
			node.addAttribute("pri_oh*", Weapon.STONE.getName());
			node.addAttribute("rocks", "D3");
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("runes", "D2");
			node.addAttribute("charms", "D6,5");
			
			// Treeman
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Treeman");
			// Treeman is an Elemental with PoisonAura. By the elemental hostility branch it is
			// therefore hostile to each of the four elementals below, since none of them has a
			// poison aura.
			node.addAttribute("type", "Melee,Large,Elemental,PoisonAura,Monster,Hostile");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.TreemanMove);
			node.addAttribute("texture", "18");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen			
			node.addAttribute("level1", 	 "9,8,9,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));			
			node.addAttribute("pri_mh*", Weapon.VENOMOUS_BRANCH.getName());
			node.addAttribute("pri_oh*", Weapon.VENOMOUS_BRANCH.getName());
			node.addAttribute("jaldalin", "1");
			node.addAttribute("charms", "D6,6");

			// Wraith
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Wraith");
			node.addAttribute("type", "Melee,Large,Undead,Monster,Fast,Ethereal,Hostile");
			node.addAttribute("rolls", "4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.WraithMove);
			node.addAttribute("texture", "20");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));		
			node.addAttribute("talent1", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.SILENT_CAST));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("spell0", Spells.getName(Spells.PLANE_SHIFT));
			node.addAttribute("pri_mh*", Weapon.GHOSTLY_TOUCH.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Banshee
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Banshee");
			node.addAttribute("type", "Melee,Large,Undead,Monster,Fast,Ethereal,Hostile");
			node.addAttribute("rolls", "4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.WraithMove);
			node.addAttribute("texture", "22");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent1", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.SILENT_CAST));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("spell0", Spells.getName(Spells.PLANE_SHIFT));
			node.addAttribute("pri_mh*", Weapon.GHOSTLY_TOUCH.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");
			 
			// Lasher
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Lasher");
			// Lasher and Slicer differ only in name and texture. Both are Immobile and give 10
			// kill experience, and spawnLasher picks between them.
			node.addAttribute("type", "Melee,Large,Beast,Monster,Immobile,Hostile");
			node.addAttribute("killexp", "10");
			node.addAttribute("movesnd", "" + (int)Sound.LasherMove);
			node.addAttribute("texture", "24");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,10,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,11,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "11,9,11,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.BARBED_WHIP.getName());			
			
			// Slicer
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Slicer");
			node.addAttribute("type", "Melee,Large,Beast,Monster,Immobile,Hostile");
			node.addAttribute("killexp", "10");
			node.addAttribute("movesnd", "" + (int)Sound.LasherMove);
			node.addAttribute("texture", "26");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,10,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,11,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "11,9,11,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.BARBED_WHIP.getName());

			// Dweller
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Dweller");
			// Dweller and Lurker have the same stats as the Lasher entries but add Strider;
			// spawnLurker picks between them.
			node.addAttribute("type", "Melee,Large,Beast,Monster,Immobile,Strider,Hostile");
			node.addAttribute("killexp", "10");
			node.addAttribute("movesnd", "" + (int)Sound.LasherMove);
			node.addAttribute("texture", "28");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,10,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,11,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "11,9,11,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.BARBED_WHIP.getName());

			// Lurker
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Lurker");
			node.addAttribute("type", "Melee,Large,Beast,Monster,Immobile,Strider,Hostile");
			node.addAttribute("killexp", "10");
			node.addAttribute("movesnd", "" + (int)Sound.LasherMove);
			node.addAttribute("texture", "30");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,10,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,11,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "11,9,11,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DEADLY_THROW));
			node.addAttribute("talent1", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.BARBED_WHIP.getName());
			
			// Air elemental
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Air elemental");
			// The four elementals share level rows and talents and differ in aura flag, fist
			// weapon, move sound and texture. Air and Fire also carry Strider.
			node.addAttribute("type", "Melee,Large,Elemental,ShockAura,Monster,Strider,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.AirMove);
			node.addAttribute("texture", "32");
			node.addAttribute("lightrd", "2");
			//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen			
			node.addAttribute("level1", 	 "9,8,9,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.ELECTRIC_FIST.getName());
			node.addAttribute("pri_oh*", Weapon.ELECTRIC_FIST.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");
			
			// Earth elemental
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Earth elemental");
			node.addAttribute("type", "Melee,Large,Elemental,DiseaseAura,Monster,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.EarthMove);
			node.addAttribute("texture", "34");
			node.addAttribute("lightrd", "2");
			//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen			
			node.addAttribute("level1", 	 "9,8,9,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.VIRULENT_FIST.getName());
			node.addAttribute("pri_oh*", Weapon.VIRULENT_FIST.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Fire elemental
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Fire elemental");
			node.addAttribute("type", "Melee,Large,Elemental,FireAura,Monster,Strider,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.FireMove);
			node.addAttribute("texture", "36");
			node.addAttribute("lightrd", "2");
			//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,8,9,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.FLAMING_FIST.getName());
			node.addAttribute("pri_oh*", Weapon.FLAMING_FIST.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");
			
			// Water elemental
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Water elemental");
			node.addAttribute("type", "Melee,Large,Elemental,FrostAura,Monster,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.WaterMove);
			node.addAttribute("texture", "38");
			node.addAttribute("lightrd", "2");
			//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,8,9,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,10,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "11,8,11,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "12,8,12,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "12,9,12,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("pri_mh*", Weapon.FROZEN_FIST.getName());
			node.addAttribute("pri_oh*", Weapon.FROZEN_FIST.getName());
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Demonrat
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// When this rat triggers, finishTurn replaces it with the Triggered Demonrat entry
			// below, created by that exact name.
			node.addAttribute("name", "Demonrat");
			node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Hostile");
			node.addAttribute("rolls", "3,4,5,6");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.DemonratMove);
			node.addAttribute("texture", "40");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,7,10,6,2,1,1,1,3,3");
			node.addAttribute("level2", 	 "10,7,10,6,2,1,1,1,3,3");
			node.addAttribute("level5", 	 "10,7,11,6,3,2,2,2,5,5");
			node.addAttribute("level8", 	 "11,7,11,6,3,2,2,2,5,5");
			node.addAttribute("level11", 	 "11,7,12,6,3,2,2,2,5,5");
			node.addAttribute("level14", 	 "12,7,12,6,4,3,3,3,8,8");
			node.addAttribute("level17", 	 "12,8,12,6,4,3,3,3,8,8");
			node.addAttribute("level20", 	 "12,9,12,6,4,3,3,3,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent5", Talents.getName(Talents.KILLING_BLOW));						
			node.addAttribute("pri_mh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("pri_oh*", Weapon.MASSIVE_CLAW.getName());
			node.addAttribute("coins", "5D6");
			node.addAttribute("jaldalin", "D3");
			node.addAttribute("charms", "D6,5");

			// Dreadlord Nabon
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// This name must equal the string compared in the named constructor for the
			// Dreadlord's amulet and rings to be added. Its killexp of 100 matches Triggered
			// Demonrat and Skaldir.
			node.addAttribute("name", "Dreadlord Nabon");
			node.addAttribute("alias", "Dreadlord Nabon");
			node.addAttribute("dialogue", "sideQuestDreadLord");
			node.addAttribute("type", "Caster,Large,Undead,Monster,Fast,Chatty,Sentry,Ethereal,Hostile,QuestBoss");
			node.addAttribute("killexp", "100");
			node.addAttribute("movesnd", "" + (int)Sound.WraithMove);
			node.addAttribute("texture", "44");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,8,3,3,3,3,3,3");
			node.addAttribute("level2", 	 "9,8,10,8,3,3,3,3,3,3");
			node.addAttribute("level5", 	 "10,8,10,8,5,5,5,5,5,5");
			node.addAttribute("level8", 	 "10,8,11,8,5,5,5,5,5,5");
			node.addAttribute("level11", 	 "11,8,11,8,5,5,5,5,5,5");
			node.addAttribute("level14", 	 "11,8,12,8,8,8,8,8,8,8");
			node.addAttribute("level17", 	 "12,8,12,8,8,8,8,8,8,8");
			node.addAttribute("level20", 	 "12,9,12,8,8,8,8,8,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent1", Talents.getName(Talents.SILENT_CAST));
			node.addAttribute("talent2", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent3", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("spell0", Spells.getName(Spells.ELECTRIC_ORB));			
			node.addAttribute("spell1", Spells.getName(Spells.FLAMING_ORB));
			node.addAttribute("spell2", Spells.getName(Spells.FROZEN_ORB));
			node.addAttribute("spell3", Spells.getName(Spells.RELEASE_SOUL));
			node.addAttribute("spell4", Spells.getName(Spells.BLINK));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + ",6000,5");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + ",6000,5");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + ",6000,5");
			node.addAttribute("pri_mh*", Weapon.GHOSTLY_TOUCH.getName());
			node.addAttribute("pri_oh*", Weapon.GHOSTLY_TOUCH.getName());
			node.addAttribute("souls", "2D3");
			node.addAttribute("coins", "9D6");
			node.addAttribute("jaldalin", "2D3");
			node.addAttribute("charms", "D2");

            // Triggered Demonrat

            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            // Carries QuestBoss and no rolls attribute, so among the demonrat entries only the
            // plain Demonrat has rolls.
            node.addAttribute("name", "Triggered Demonrat");            
            node.addAttribute("type", "Melee,Large,Beast,Monster,Fast,Hostile,QuestBoss");
            node.addAttribute("killexp", "100");
            node.addAttribute("movesnd", "" + (int)Sound.DemonratMove);
            node.addAttribute("texture", "42");
            node.addAttribute("lightrd", "2");
            // Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
            node.addAttribute("level1",     "9,7,10,6,3,3,3,3,3,3");
            node.addAttribute("level2",     "10,7,10,6,3,3,3,3,3,3");
            node.addAttribute("level5",     "10,7,11,6,4,4,4,4,5,5");
            node.addAttribute("level8",     "11,7,11,6,4,4,4,4,5,5");
            node.addAttribute("level11",    "11,7,12,6,4,4,4,4,5,5");
            node.addAttribute("level14",    "12,7,12,6,5,5,5,5,8,8");
            node.addAttribute("level17",    "12,8,12,6,5,5,5,5,8,8");
            node.addAttribute("level20",    "12,9,12,6,5,5,5,5,8,8");
            node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));           
            node.addAttribute("talent1", Talents.getName(Talents.STRONG_WILL));
            node.addAttribute("talent3", Talents.getName(Talents.HEROIC_CHARGE));
            node.addAttribute("talent4", Talents.getName(Talents.CRUSHING_BLOW));
            node.addAttribute("talent5", Talents.getName(Talents.KILLING_BLOW));
            node.addAttribute("pri_mh*", Weapon.MASSIVE_CLAW.getName());
            node.addAttribute("pri_oh*", Weapon.MASSIVE_CLAW.getName());
            node.addAttribute("coins", "9D6");
            node.addAttribute("jaldalin", "2D3");
            node.addAttribute("charms", "D2");
            
            // Abyssal claw
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Abyssal claw");
			node.addAttribute("type", "Caster,Large,Undead,Monster,Immobile,Hostile");
			node.addAttribute("killexp", "10");
			node.addAttribute("movesnd", "" + (int)Sound.AbyssalClawMove);
			node.addAttribute("texture", "46");
			// Abyssal claw is an Immobile undead caster whose only drop attribute is souls.
			node.addAttribute("lightrd", "2");//						Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level2", 	 "9,8,8,6,1,1,1,1,1,1");
			node.addAttribute("level5", 	 "9,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level8", 	 "10,8,9,6,2,2,2,2,2,2");
			node.addAttribute("level11", 	 "10,8,10,6,2,2,2,2,2,2");
			node.addAttribute("level14", 	 "11,8,10,6,3,3,3,3,3,3");
			node.addAttribute("level17", 	 "11,8,11,6,3,3,3,3,3,3");
			node.addAttribute("level20", 	 "11,9,11,6,3,3,3,3,3,3");
			node.addAttribute("talent0", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent1", Talents.getName(Talents.FOCUSED_CAST));
			node.addAttribute("talent2", Talents.getName(Talents.SILENT_CAST));
			node.addAttribute("talent3", Talents.getName(Talents.STRONG_WILL));
			node.addAttribute("pri_mh*", Weapon.SERRATED_ARM.getName());
			node.addAttribute("spell0", Spells.getName(Spells.FROZEN_ORB));
			node.addAttribute("spell1", Spells.getName(Spells.RELEASE_SOUL));
			node.addAttribute("souls", "2D3");
			
			
			// Dancing weapon
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			node.addAttribute("name", "Dancing weapon");
			node.addAttribute("type", "Melee,Large,Monster,Fast,Hostile");
			node.addAttribute("killexp", "20");
			node.addAttribute("movesnd", "" + (int)Sound.DancingWeaponMove);
			node.addAttribute("texture", "48");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "9,10,7,6,3,3,3,3,3,3");
			node.addAttribute("level2", 	 "10,10,7,6,3,3,3,3,3,3");
			node.addAttribute("level5", 	 "10,11,7,6,4,5,5,5,5,5");
			node.addAttribute("level8", 	 "11,11,7,6,4,5,5,5,5,5");
			node.addAttribute("level11", 	 "11,12,7,6,4,5,5,5,5,5");
			node.addAttribute("level14", 	 "12,12,7,6,5,8,8,8,8,8");
			node.addAttribute("level17", 	 "12,12,8,6,5,8,8,8,8,8");
			node.addAttribute("level20", 	 "12,12,9,6,5,8,8,8,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent3", Talents.getName(Talents.SWEEPING_BLOW));
			node.addAttribute("talent4", Talents.getName(Talents.KILLING_BLOW));
			// The Dancing weapon's weapons are given as plain item names rather than Weapon
			// constants. The named constructor then uncurses, marks undamaged and makes static
			// whatever items are present in its hands.
			node.addAttribute("pri_mh*", "Sword");
			node.addAttribute("pri_oh*", "Axe");			
			
			
			// Skaldir
			
			tree.getRoot().addChild(new XMLNode("class"));
			node = tree.getRoot().getLastChild();
			// This name must equal the string compared in the named constructor for Skaldir's
			// amulet and rings to be added. The lowercase checks in finishTurn and
			// getHealthMultiplier drive its summon and its multiplier of 5.
			node.addAttribute("name", "Skaldir");
			node.addAttribute("alias", "Skaldir");
			node.addAttribute("dialogue", "sideQuestSkaldir");
			node.addAttribute("type", "Melee,Large,Undead,Monster,Fast,Chatty,Sentry,Hostile,QuestBoss");
			node.addAttribute("killexp", "100");
			node.addAttribute("movesnd", "" + (int)Sound.SkaldirMove);
			node.addAttribute("texture", "50");
			node.addAttribute("lightrd", "2");
			// Str  Wil, Wis, Agi, Acu, fDmg, fAcu, fPen, lPen, hPen
			node.addAttribute("level1", 	 "8,8,10,8,3,3,3,3,3,3");
			node.addAttribute("level2", 	 "9,8,10,8,3,3,3,3,3,3");
			node.addAttribute("level5", 	 "10,8,10,8,5,5,5,5,5,5");
			node.addAttribute("level8", 	 "10,8,11,8,5,5,5,5,5,5");
			node.addAttribute("level11", 	 "11,8,11,8,5,5,5,5,5,5");
			node.addAttribute("level14", 	 "11,8,12,8,8,8,8,8,8,8");
			node.addAttribute("level17", 	 "12,8,12,8,8,8,8,8,8,8");
			node.addAttribute("level20", 	 "12,9,12,8,8,8,8,8,8,8");
			node.addAttribute("talent0", Talents.getName(Talents.DUAL_WIELD));
			node.addAttribute("talent1", Talents.getName(Talents.HEROIC_CHARGE));
			node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
			node.addAttribute("talent3", Talents.getName(Talents.KILLING_BLOW));
			node.addAttribute("effect0", Effects.getName(Effects.DIVINE_GRACE) + ",6000,5");
			node.addAttribute("effect1", Effects.getName(Effects.DIVINE_MIGHT) + ",6000,5");
			node.addAttribute("effect2", Effects.getName(Effects.MAGE_ARMOUR) + ",6000,5");
			node.addAttribute("pri_mh*", Weapon.SERRATED_ARM.getName());
			node.addAttribute("pri_oh*", Weapon.SERRATED_ARM.getName());
			node.addAttribute("coins", "9D6");
			node.addAttribute("jaldalin", "2D3");
			node.addAttribute("charms", "D2");			

            // The tree is built fresh on every call.
            return tree;
		}		
	}
}
