/*
 * Defines a creature kind whose friendship and hostility toward others depend on shared elemental
 * auras, and builds the table of elemental classes it can be created from. The constructors fill
 * in a new creature's state, while the two relation checks refine the answers from the base
 * creature. Each relation check first defers to the base answer and then adds its own rules.
 * createElementalList returns an XML tree with one class node per elemental, and a fifth node is
 * added only when a global flag is on.
 */
using Rogue.Logic.Knowledge;
using Rogue.Logic.Items;
using Jaldalin.XML;
using Rogue.Logic;

namespace Rogue.Logic.Creatures
{
    public class Elemental : Creature
    {
        /// <summary>
        /// Sets the fixed name "Elemental" and a random level, then calls initEverything with no
        /// argument, leaving the choice of class to that call.
        /// </summary>
        public Elemental()
            : base(CreatureType.Elemental)
        {
            setName("Elemental");
            setRandomLevel();
            initEverything();
        }
        /// <summary>
        /// Same steps as the default constructor, except that the given name is passed to
        /// initEverything; the display name set first is still "Elemental".
        /// </summary>
        public Elemental(string name)
            : base(CreatureType.Elemental)
        {
            setName("Elemental");
            setRandomLevel();
            initEverything(name);
        }
        /// <summary>
        /// Copy constructor: every field comes from the base copy, so any state this class adds
        /// would also have to be copied here.
        /// </summary>
        public Elemental(Elemental elemental)
            : base(elemental)
        {
        }
        /// <summary>
        /// Builds the creature from a saved node, so it skips the name, random level and
        /// initEverything steps and relies on fromXMLNode for all state.
        /// </summary>
        public Elemental(XMLNode node)
            : base(CreatureType.Elemental)
        {
            fromXMLNode(node);
        }
        /// <summary>
        /// Keeps the runtime type when cloning by using the copy constructor rather than a base
        /// copy.
        /// </summary>
        public override Creature duplicate()
        {
            return new Elemental(this);
        }
        /// <summary>
        /// Friendly if the base rule says so; otherwise friendly only to a non-null elemental with
        /// which this creature shares at least one aura. For example, a fire-aura elemental is
        /// friendly to another fire-aura elemental, but this rule alone does not make it friendly
        /// to a frost-aura one.
        /// </summary>
        public override bool isFriendlyTowards(Creature creature)
        {
            if (base.isFriendlyTowards(creature))
            {
                return true;
            }
            // A null creature, or one that is not an elemental, falls through to false.
            if (creature != null && creature.isElemental() == true)
            {
                if ((hasFireAura() == true && creature.hasFireAura() == true) ||
                    (hasFrostAura() == true && creature.hasFrostAura() == true) ||
                    (hasShockAura() == true && creature.hasShockAura() == true) ||
                    (hasPoisonAura() == true && creature.hasPoisonAura() == true) ||
                    (hasDiseaseAura() == true && creature.hasDiseaseAura() == true))
                    {
                        return true;
                    }
            }
            return false;
        }
        /// <summary>
        /// Order matters: a true answer from the base rule wins before any of the exemptions below
        /// are checked. A null creature gives false unless the base rule already returned true.
        /// </summary>
        public override bool isHostileTowards(Creature creature)
        {
            if (base.isHostileTowards(creature))
            {
                return true;
            }
            if (creature != null)
            {
                // Creatures of these two kinds are never made hostile by the rules in this method.
                if (creature.isInstanceOf("dog") || creature.isInstanceOf("loot hoarder"))
                {
                    return false;
                }
                // The player is spared only while this creature's own hostile flag is off.
                if ((creature is Player) && !isHostile())
                {
                    return false;
                }
                // Two creatures that are both friends of the player do not fight each other.
                if (isFriend(Singletons.player) && creature.isFriend(Singletons.player))
                {
                    return false;
                }
                // Hostile to every non-elemental, and to any elemental that lacks one of this
                // creature's auras. The test runs in one direction only: an elemental with no aura
                // is never made hostile to another elemental by this check, while a fire-aura
                // elemental is hostile to a frost-aura one.
                if (creature.isElemental() == false ||
                    (hasFireAura() == true && creature.hasFireAura() == false) ||
                    (hasFrostAura() == true && creature.hasFrostAura() == false) ||
                    (hasShockAura() == true && creature.hasShockAura() == false) ||
                    (hasPoisonAura() == true && creature.hasPoisonAura() == false) ||
                    (hasDiseaseAura() == true && creature.hasDiseaseAura() == false))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Each class node is appended to the root and then fetched back with getLastChild, so
        /// every addChild must come just before its getLastChild or the attributes end up on the
        /// wrong node.
        /// </summary>
        public static XMLTree createElementalList()
        {
            XMLTree tree = new XMLTree("<list name=\"Elemental list\"/>");
            tree.getRoot().addChild(new XMLNode("class"));
            XMLNode node = tree.getRoot().getLastChild();
            node.addAttribute("name", "Living air");
            // The type list marks this class as elemental with a shock aura, which is what the
            // aura checks above read.
            node.addAttribute("type", "Melee,Medium,Elemental,ShockAura,Strider,Hostile");
            node.addAttribute("rolls", "1,2,3,4,5,6");
            node.addAttribute("killexp", "10");
            // Concatenating with empty strings turns the number into its decimal text, here "91".
            node.addAttribute("movesnd", ""+91+"");
            node.addAttribute("texture", "20");
            node.addAttribute("lightrd", "2");
            // The levelN keys are only given for levels 1, 2, 5, 8, 11, 14, 17 and 20; each holds
            // ten comma-separated numbers.
            node.addAttribute("level1", "8,6,8,6,1,1,1,1,1,1");
            node.addAttribute("level2", "8,6,9,6,1,1,1,1,1,1");
            node.addAttribute("level5", "9,6,9,6,2,2,2,2,2,2");
            node.addAttribute("level8", "9,7,9,6,2,2,2,2,2,2");
            node.addAttribute("level11", "9,7,10,6,2,2,2,2,2,2");
            node.addAttribute("level14", "10,7,10,6,3,3,3,3,3,3");
            node.addAttribute("level17", "10,7,11,6,3,3,3,3,3,3");
            node.addAttribute("level20", "11,7,11,6,3,3,3,3,3,3");
            node.addAttribute("talent0", Talents.getName(FREE_TURN));
            node.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
            node.addAttribute("pri_mh*", Weapon.ELECTRIC_FIST.getName());
            node.addAttribute("jaldalin", "2D6,11");
            tree.getRoot().addChild(new XMLNode("class"));
            XMLNode node1 = tree.getRoot().getLastChild();
            node1.addAttribute("name", "Living earth");
            node1.addAttribute("type", "Melee,Medium,Elemental,DiseaseAura,Hostile");
            node1.addAttribute("rolls", "1,2,3,4,5,6");
            node1.addAttribute("killexp", "10");
            node1.addAttribute("movesnd", ""+92+"");
            node1.addAttribute("texture", "22");
            node1.addAttribute("lightrd", "2");
            node1.addAttribute("level1", "8,6,8,6,1,1,1,1,1,1");
            node1.addAttribute("level2", "8,6,9,6,1,1,1,1,1,1");
            node1.addAttribute("level5", "9,6,9,6,2,2,2,2,2,2");
            node1.addAttribute("level8", "9,7,9,6,2,2,2,2,2,2");
            node1.addAttribute("level11", "9,7,10,6,2,2,2,2,2,2");
            node1.addAttribute("level14", "10,7,10,6,3,3,3,3,3,3");
            node1.addAttribute("level17", "10,7,11,6,3,3,3,3,3,3");
            // Unlike air, fire and water, the last six values at level 20 are 4 rather than 3.
            node1.addAttribute("level20", "11,7,11,6,4,4,4,4,4,4");
            node1.addAttribute("talent0", Talents.getName(FREE_TURN));
            node1.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
            node1.addAttribute("pri_mh*", Weapon.VIRULENT_FIST.getName());
            node1.addAttribute("jaldalin", "2D6,11");
            tree.getRoot().addChild(new XMLNode("class"));
            XMLNode node2 = tree.getRoot().getLastChild();
            node2.addAttribute("name", "Living fire");
            node2.addAttribute("type", "Melee,Medium,Elemental,FireAura,Strider,Hostile");
            node2.addAttribute("rolls", "1,2,3,4,5,6");
            node2.addAttribute("killexp", "10");
            node2.addAttribute("movesnd", ""+93+"");
            node2.addAttribute("texture", "24");
            node2.addAttribute("lightrd", "2");
            node2.addAttribute("level1", "8,6,8,6,1,1,1,1,1,1");
            node2.addAttribute("level2", "8,6,9,6,1,1,1,1,1,1");
            node2.addAttribute("level5", "9,6,9,6,2,2,2,2,2,2");
            node2.addAttribute("level8", "9,7,9,6,2,2,2,2,2,2");
            node2.addAttribute("level11", "9,7,10,6,2,2,2,2,2,2");
            node2.addAttribute("level14", "10,7,10,6,3,3,3,3,3,3");
            node2.addAttribute("level17", "10,7,11,6,3,3,3,3,3,3");
            node2.addAttribute("level20", "11,7,11,6,3,3,3,3,3,3");
            node2.addAttribute("talent0", Talents.getName(FREE_TURN));
            node2.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
            node2.addAttribute("pri_mh*", Weapon.FLAMING_FIST.getName());
            node2.addAttribute("jaldalin", "2D6,11");
            tree.getRoot().addChild(new XMLNode("class"));
            XMLNode node3 = tree.getRoot().getLastChild();
            node3.addAttribute("name", "Living water");
            node3.addAttribute("type", "Melee,Medium,Elemental,FrostAura,Hostile");
            node3.addAttribute("rolls", "1,2,3,4,5,6");
            node3.addAttribute("killexp", "10");
            node3.addAttribute("movesnd", ""+94+"");
            node3.addAttribute("texture", "26");
            node3.addAttribute("lightrd", "2");
            node3.addAttribute("level1", "8,6,8,6,1,1,1,1,1,1");
            node3.addAttribute("level2", "8,6,9,6,1,1,1,1,1,1");
            node3.addAttribute("level5", "9,6,9,6,2,2,2,2,2,2");
            node3.addAttribute("level8", "9,7,9,6,2,2,2,2,2,2");
            node3.addAttribute("level11", "9,7,10,6,2,2,2,2,2,2");
            node3.addAttribute("level14", "10,7,10,6,3,3,3,3,3,3");
            node3.addAttribute("level17", "10,7,11,6,3,3,3,3,3,3");
            node3.addAttribute("level20", "11,7,11,6,3,3,3,3,3,3");
            node3.addAttribute("talent0", Talents.getName(FREE_TURN));
            node3.addAttribute("talent2", Talents.getName(Talents.CRUSHING_BLOW));
            node3.addAttribute("pri_mh*", Weapon.FROZEN_FIST.getName());
            node3.addAttribute("jaldalin", "2D6,11");
            // The fifth class is added only while this global flag is set; otherwise the list has
            // just the four classes above.
            if (Singletons.THE_HOARD)
            {
                tree.getRoot().addChild(new XMLNode("class"));
                XMLNode node8 = tree.getRoot().getLastChild();
                // This class gives no rolls or lightrd attributes and no talent0 free turn, and
                // its type names no aura. Through the final check of isHostileTowards it therefore
                // never becomes hostile to other elementals.
                node8.addAttribute("name", "Shroomling");
                node8.addAttribute("type", "Melee,Small,Elemental,Hostile,Detonator");
                node8.addAttribute("killexp", "10");
                node8.addAttribute("movesnd", ""+87+"");
                node8.addAttribute("texture", "42");
                node8.addAttribute("level1", "8,6,8,6,1,1,1,1,1,1");
                node8.addAttribute("level2", "8,6,9,6,1,1,1,1,1,1");
                node8.addAttribute("level5", "9,6,9,6,2,2,2,2,2,2");
                node8.addAttribute("level8", "9,7,9,6,2,2,2,2,2,2");
                node8.addAttribute("level11", "9,7,10,6,2,2,2,2,2,2");
                node8.addAttribute("level14", "10,7,10,6,3,3,3,3,3,3");
                node8.addAttribute("level17", "10,7,11,6,3,3,3,3,3,3");
                node8.addAttribute("level20", "11,7,11,6,4,4,4,4,4,4");
                node8.addAttribute("talent0", Talents.getName(Talents.CRUSHING_BLOW));
                node8.addAttribute("pri_mh*", Weapon.VENOMOUS_BRANCH.getName());
                node8.addAttribute("jaldalin", "2D6,11");
            }
            // The root holds the class nodes in the order they were added.
            return tree;
        }
    }
}
