/*
 * Sets up orc creatures. The constructors roll a level and a random look, then hand off to the
 * inherited initialization. A creature named "Orc boss" also gets a chance at enchanted held
 * items. createOrcList builds the XML list of orc classes, and each class takes its per-level rows
 * from the three static tables. The two relation overrides first defer to the inherited Creature
 * rules, then apply a shared ally list: Orc instances plus creatures matching "wolf", "spider",
 * "mamalob", "papalob" or "troll". Copies go through duplicate and the copy constructor, and an
 * orc can also be rebuilt from an XML node.
 */
using Rogue.Logic;
using System;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Debug = UnityEngine.Debug;

namespace Rogue.Logic.Creatures{
    public class Orc : Creature{
        /// <summary>
        /// Eight rows, one per level breakpoint: createOrcList writes row 0 as level1, row 1 as
        /// level2, and rows 2 to 7 as level5 through level20 in steps of three. Each row holds ten
        /// values. In all three tables the last five are equal within a row and step from 1 to 2 at
        /// row 2 and to 3 at row 5, while the fifth value turns from 0 to 1 at row 5. The grunt,
        /// boss, miner and loot hoarder classes all read this table, so a change here affects all
        /// four.
        /// </summary>
        private static IntArray[] MELEE_ABILITIES = new[]{
            new IntArray(8,  6,  8,  6,  0,  1, 1, 1, 1, 1),
            new IntArray(8,  6,  9,  6,  0,  1, 1, 1, 1, 1),
            new IntArray(9,  6,  9,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(9,  6, 10,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(10, 6, 10,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(10, 7, 10,  6,  1,  3, 3, 3, 3, 3),
            new IntArray(10, 7, 11,  6,  1,  3, 3, 3, 3, 3),
            new IntArray(11, 7, 11,  6,  1,  3, 3, 3, 3, 3)
        };
        /// <summary>
        /// Same layout as MELEE_ABILITIES, read only by the Orc archer class. Compared with the
        /// melee rows, the first value stays at 8 or 9 while the second climbs from 6 to 9.
        /// </summary>
        private static IntArray[] RANGED_ABILITIES = new[]{
            new IntArray(8,  6,  8,  6,  0,  1, 1, 1, 1, 1),
            new IntArray(8,  6,  9,  6,  0,  1, 1, 1, 1, 1),
            new IntArray(8,  7,  9,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(8,  7, 10,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(8,  8, 10,  6,  0,  2, 2, 2, 2, 2),
            new IntArray(9,  8, 10,  6,  1,  3, 3, 3, 3, 3),
            new IntArray(9,  8, 11,  6,  1,  3, 3, 3, 3, 3),
            new IntArray(9,  9, 11,  6,  1,  3, 3, 3, 3, 3)
        };
        /// <summary>
        /// Same layout again, read only by the Orc shaman. Here the first value stays at 8 and the
        /// second barely moves, while the third and fourth values both rise from 7 to 10.
        /// </summary>
        private static IntArray[] CASTER_ABILITIES = new[]{
            new IntArray(8,  6,  7,  7,  0,  1, 1, 1, 1, 1),
            new IntArray(8,  6,  7,  8,  0,  1, 1, 1, 1, 1),
            new IntArray(8,  6,  8,  8,  0,  2, 2, 2, 2, 2),
            new IntArray(8,  6,  8,  9,  0,  2, 2, 2, 2, 2),
            new IntArray(8,  6,  9,  9,  0,  2, 2, 2, 2, 2),
            new IntArray(8,  7,  9,  9,  1,  3, 3, 3, 3, 3),
            new IntArray(8,  7, 10,  9,  1,  3, 3, 3, 3, 3),
            new IntArray(8,  7, 10, 10,  1,  3, 3, 3, 3, 3)
        };
        /// <summary>
        /// Order matters here: the name, a random level and a random appearance are set before
        /// initEverything runs. Each appearance value is RNG.random(8) cast straight to its enum,
        /// so those enums must have a member for every value that call can return.
        /// </summary>
        public Orc() : base(CreatureType.Orc){
            this.setName("Orc");
            this.setRandomLevel();
            this.setShirtColor((ShirtColor)RNG.random(8));
            this.setHairStyle((HairStyle)RNG.random(8));
            this.setHairColor((HairColor)RNG.random(8));
            this.initEverything();
        }
        /// <summary>
        /// Same setup as the parameterless constructor, except the given name is passed on to
        /// initEverything; setName is still called with the generic "Orc" before that.
        /// </summary>
        public Orc(string name) : base(CreatureType.Orc){
            this.setName("Orc");
            this.setRandomLevel();
            this.setShirtColor((ShirtColor)RNG.random(8));
            this.setHairStyle((HairStyle)RNG.random(8));
            this.setHairColor((HairColor)RNG.random(8));
            this.initEverything(name);
            // Only a creature created with the name "Orc boss" gets the enchant rolls, so this
            // string and the boss class name in createOrcList must stay identical. The null check
            // comes first because calling CompareTo on a null string would throw. A CompareTo
            // result of 0 is a culture-aware equality test.
            if(name != null && name.CompareTo("Orc boss") == 0){
                // The hands are read only after initEverything has run; an empty hand gives null
                // and skips its roll.
                Item mhi = this.getMainHandItem();
                Item ohi = this.getOffhandItem();
                // Each hand rolls on its own, and a D6 result of 4, 5 or 6 enchants it. With both
                // hands filled, the boss can end up with none, one or two enchanted items. The
                // cast requires the item to be Enchantable, otherwise it throws
                // InvalidCastException. Each enchanted item is then marked undamaged.
                if(mhi != null && Dice.roll("D6") >= 4){
                    Enchants.applyRandomEnchant((Enchantable) mhi, false);
                    mhi.setDamaged(false);
                }
                if(ohi != null && Dice.roll("D6") >= 4){
                    Enchants.applyRandomEnchant((Enchantable) ohi, false);
                    ohi.setDamaged(false);
                }
            }
        }
        /// <summary>
        /// Only the base Creature copy constructor runs, so no level, appearance or enchant is
        /// rolled for the copy.
        /// </summary>
        public Orc(Orc orc) : base(orc){}
        /// <summary>
        /// Unlike the other constructors, this one sets no name, level or appearance of its own, so
        /// all of those must come from fromXMLNode.
        /// </summary>
        public Orc(XMLNode node) : base(CreatureType.Orc){
            this.fromXMLNode(node);
        }
        /// <summary>
        /// Going through the copy constructor keeps the copy's runtime type as Orc, which the
        /// relation checks test with "is Orc".
        /// </summary>
        public override Creature duplicate(){
            return new Orc(this);
        }
        /// <summary>
        /// A true from the base rules decides at once. Otherwise only the ally list counts. A null
        /// creature is friendly only if the base call already returned true.
        /// </summary>
        public override bool isFriendlyTowards(Creature creature){
            if(base.isFriendlyTowards(creature)){
                return true;
            } else if(creature != null){
                // The same ally list appears, negated, in isHostileTowards. Editing one copy
                // without the other makes the two checks disagree about that kind of creature.
                if(creature is Orc || creature.isInstanceOf("wolf") || creature.isInstanceOf("spider") || creature.isInstanceOf("mamalob") || creature.isInstanceOf("papalob") || creature.isInstanceOf("troll")){
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A base verdict of hostile always wins. After that the branches run in order and the
        /// first match decides: dogs and loot hoarders, then the player cases, then anything off
        /// the ally list. Example: a dog is not on the ally list, but it hits the first branch and
        /// gets false before the ally test is reached. A wolf passes the first two branches, fails
        /// the negated ally test, and falls through to false.
        /// </summary>
        public override bool isHostileTowards(Creature creature){
            if(base.isHostileTowards(creature)){
                return true;
            } else if(creature != null){
                if(creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder")){
                    return false;
                } else if((creature is Player && !this.isHostile()) || (this.isFriend(Singletons.player) && creature.isFriend(Singletons.player))){
                    return false;
                } else if(!(creature is Orc || creature.isInstanceOf("wolf") || creature.isInstanceOf("spider") || creature.isInstanceOf("mamalob") || creature.isInstanceOf("papalob") || creature.isInstanceOf("troll"))){
                    return true;
                }
            }
            // Reached for a null creature or for a member of the ally list.
            return false;
        }
        /// <summary>
        /// Builds a new tree on every call, holding six class nodes in a fixed order: grunt,
        /// archer, shaman, boss, miner and loot hoarder. Each class is appended to the root and
        /// then fetched back with getLastChild, so each block of addAttribute calls writes to the
        /// node just added. Moving an addChild away from its getLastChild would put attributes on
        /// the wrong class.
        /// </summary>
        public static XMLTree createOrcList(){
            XMLTree tree = new XMLTree("<list name=\"Orc list\"/>");
            tree.getRoot().addChild(new XMLNode("class"));
            XMLNode node = tree.getRoot().getLastChild();
            node.addAttribute("name", "Orc grunt");
            node.addAttribute("type", "Melee,Medium,Humanoid,Hostile");
            // The rolls values of the grunt (1,2,3), archer (4,5) and shaman (6) cover 1 to 6 once
            // each between them. The miner repeats 1, and the boss and loot hoarder have no rolls
            // attribute.
            node.addAttribute("rolls", "1,2,3");
            node.addAttribute("killexp", "12");
            node.addAttribute("lightrd", "2");
            // The eight level attributes map table rows 0 to 7 to levels 1, 2, 5, 8, 11, 14, 17
            // and 20. Every class repeats this mapping, so adding a row means adding a matching
            // level key in each class.
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[7].values, ','));
            node.addAttribute("talent1", Talents.getName(Talents.DEADLY_THROW));
            node.addAttribute("talent2", Talents.getName(Talents.HEROIC_CHARGE));
            node.addAttribute("talent3", Talents.getName(Talents.CRUSHING_BLOW));
            node.addAttribute("pri_mh1", "Club");
            node.addAttribute("pri_mh2", "Club");
            node.addAttribute("pri_mh3", "Axe");
            node.addAttribute("pri_mh4", "Axe");
            node.addAttribute("pri_mh5", "Mace");
            node.addAttribute("pri_mh6", "Sword");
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
            node.addAttribute("scroll", "2D6,11");
            node.addAttribute("potion", "2D6,11");
            node.addAttribute("foods", "2D6,11");
            node.addAttribute("coins", "2D6");
            node.addAttribute("jaldalin", "2D6,12");
            node.addAttribute("runes", "2D6,12");
            node.addAttribute("rocks", "D3-1");
            node.addAttribute("skins", "2D6,11");
            
            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            node.addAttribute("name", "Orc archer");
            node.addAttribute("type", "Ranged,Medium,Humanoid,Hostile");
            node.addAttribute("rolls", "4,5");
            node.addAttribute("killexp", "12");
            node.addAttribute("lightrd", "2");
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.RANGED_ABILITIES[7].values, ','));
            node.addAttribute("talent1", Talents.getName(HIDDEN));
            node.addAttribute("talent2", Talents.getName(Talents.STEADY_SHOT));
            node.addAttribute("talent3", Talents.getName(Talents.AIMED_SHOT));
            node.addAttribute("pri_mh1", "Branch");
            node.addAttribute("pri_mh2", "Branch");
            node.addAttribute("pri_mh3", "Branch");
            node.addAttribute("pri_mh4", "Bow");
            node.addAttribute("pri_mh5", "Bow");
            node.addAttribute("pri_mh6", "Recurve");
            // Only the archer has a sec_mh* entry, listing a Club alongside its primary weapon
            // entries.
            node.addAttribute("sec_mh*", "Club");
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
            // The arrows entry appears only in the archer's list.
            node.addAttribute("arrows", "D6,6");
            node.addAttribute("scroll", "2D6,11");
            node.addAttribute("potion", "2D6,11");
            node.addAttribute("foods", "2D6,11");
            node.addAttribute("coins", "2D6");
            node.addAttribute("jaldalin", "2D6,12");
            node.addAttribute("runes", "2D6,12");
            node.addAttribute("skins", "2D6,11");
            
            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            node.addAttribute("name", "Orc shaman");
            // The shaman is the only class with spell entries, and its type string adds Cloaked,
            // as the boss's does.
            node.addAttribute("type", "Caster,Medium,Humanoid,Hostile,Cloaked");
            node.addAttribute("rolls", "6");
            node.addAttribute("killexp", "12");
            node.addAttribute("lightrd", "2");
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.CASTER_ABILITIES[7].values, ','));
            node.addAttribute("talent1", Talents.getName(RANGED));
            node.addAttribute("talent2", Talents.getName(CASTER));
            node.addAttribute("talent3", Talents.getName(FREE_TURN));
            node.addAttribute("spell0", Spells.getName(MONSTER));
            node.addAttribute("spell1", Spells.getName(RANGED));
            node.addAttribute("spell2", Spells.getName(BEAST));
            node.addAttribute("pri_mh*", "Staff");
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
            node.addAttribute("wand", "2D6,12");
            node.addAttribute("tome", "2D6,12");
            node.addAttribute("foods", "2D6,11");
            node.addAttribute("coins", "2D6");
            node.addAttribute("jaldalin", "2D6,12");
            node.addAttribute("runes", "2D6,12");
            node.addAttribute("skins", "2D6,11");
            
            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            // This name must match the string the named constructor compares against, or boss orcs
            // lose their enchant rolls.
            node.addAttribute("name", "Orc boss");
            node.addAttribute("type", "Melee,Medium,Humanoid,Hostile,Cloaked");
            // The boss's killexp is 15, against 12 for the grunt, archer and shaman and 10 for the
            // miner and loot hoarder.
            node.addAttribute("killexp", "15");
            node.addAttribute("lightrd", "2");
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[7].values, ','));
            // The boss has five talents numbered talent0 to talent4, where the grunt, archer and
            // shaman use talent1 to talent3.
            node.addAttribute("talent0", Talents.getName(CHATTY));
            node.addAttribute("talent1", Talents.getName(Talents.HEROIC_CHARGE));
            node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
            node.addAttribute("talent3", Talents.getName(BEAST));
            node.addAttribute("talent4", Talents.getName(MISS_TURN));
            // The boss has fixed pri_mh* and pri_oh* Axe entries, which give the named constructor
            // its two hands to roll enchants on.
            node.addAttribute("pri_mh*", "Axe");
            node.addAttribute("pri_oh*", "Axe");
            node.addAttribute("armour*", "Chain Armour");
            node.addAttribute("spldrs+", "Chain Spaulders");
            node.addAttribute("vmbrcs+", "Chain Vambraces");
            node.addAttribute("gloves+", "Chain Gloves");
            node.addAttribute("boots+", "Chain Boots");
            // Its drop strings use lower second numbers (10 and 7) than the 11 and 12 used by the
            // other classes, and its coins entry is 5D6 instead of 2D6.
            node.addAttribute("amulet", "2D6,10");
            node.addAttribute("ring_1", "2D6,10");
            node.addAttribute("ring_2", "2D6,10");
            node.addAttribute("foods", "2D6,10");
            node.addAttribute("coins", "5D6");
            node.addAttribute("jaldalin", "2D6,7");
            node.addAttribute("runes", "2D6,11");
            node.addAttribute("skins", "2D6,7");
            
            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            // The miner has a single talent and weapon entry and no armour entries, and it is the
            // only class with an ores entry.
            node.addAttribute("name", "Orc miner");
            node.addAttribute("type", "Melee,Medium,Humanoid,Hostile");
            node.addAttribute("rolls", "1");
            node.addAttribute("killexp", "10");
            node.addAttribute("lightrd", "2");
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[7].values, ','));
            node.addAttribute("talent1", Talents.getName(MISS_TURN));
            node.addAttribute("pri_mh*", "Digger");
            node.addAttribute("potion", "2D6,11");
            node.addAttribute("foods", "2D6,11");
            node.addAttribute("coins", "D6");
            node.addAttribute("ores", "2D6,7");
            node.addAttribute("skins", "2D6,11");
            
            tree.getRoot().addChild(new XMLNode("class"));
            node = tree.getRoot().getLastChild();
            // The loot hoarder's type string lacks Humanoid and Hostile, and it has no talents or
            // equipment. It is the only class with texture and charms entries, and it reuses the
            // melee table.
            node.addAttribute("name", "Loot hoarder");
            node.addAttribute("type", "Melee,Medium");
            node.addAttribute("killexp", "10");
            node.addAttribute("lightrd", "2");
            node.addAttribute("level1", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[0].values, ','));
            node.addAttribute("level2", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[1].values, ','));
            node.addAttribute("level5", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[2].values, ','));
            node.addAttribute("level8", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[3].values, ','));
            node.addAttribute("level11", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[4].values, ','));
            node.addAttribute("level14", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[5].values, ','));
            node.addAttribute("level17", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[6].values, ','));
            node.addAttribute("level20", ArrayUtils.arrayToString(Orc.MELEE_ABILITIES[7].values, ','));
            node.addAttribute("texture", "28");
            node.addAttribute("coins", "9D6");
            node.addAttribute("jaldalin", "D3");
            node.addAttribute("runes", "D3");
            node.addAttribute("charms", "1");
            
            // The caller gets the whole tree with all six classes; nothing is cached between
            // calls.
            return tree;
        }
    }
}
