using Jaldalin.Utils;
using Jaldalin.XML;
using static Rogue.Heritage;

namespace Rogue.Logic.Items
{
    /// <summary>
    /// An inanimate object that the player may use in numerous ways.
    /// </summary>
    public class Tool : Item
    {
        /// <summary> The soul of agony pearl sub-type. </summary>
        public const int SOUL_OF_AGONY = 1;
        /// <summary> The soul of envy pearl sub-type. </summary>
        public const int SOUL_OF_ENVY = 2;
        /// <summary> The soul of gluttony pearl sub-type. </summary>
        public const int SOUL_OF_GLUTTONY = 3;
        /// <summary> The soul of greed pearl sub-type. </summary>
        public const int SOUL_OF_GREED = 4;
        /// <summary> The soul of hunger pearl sub-type. </summary>
        public const int SOUL_OF_HUNGER = 5;
        /// <summary> The soul of lust pearl sub-type. </summary>
        public const int SOUL_OF_LUST = 6;
        /// <summary> The soul of pride pearl sub-type. </summary>
        public const int SOUL_OF_PRIDE = 7;
        /// <summary> The soul of sloth pearl sub-type. </summary>
        public const int SOUL_OF_SLOTH = 8;
        /// <summary> The soul of thirst pearl sub-type. </summary>
        public const int SOUL_OF_THIRST = 9;
        /// <summary> The soul of wrath pearl sub-type. </summary>
        public const int SOUL_OF_WRATH = 10;

        /// <summary> The crafting item sub-type. </summary>
        public const int CRAFTING_ITEM = 11;

        /// <summary> The dog collar's cooldown in seconds. </summary>
        public const int COLLAR_COOLDOWN = 60;

        private int cooldown;

        /// <summary>
        /// Index 0 is null because subtype 0 means a plain black soul gem; entries 1 through 10
        /// match the SOUL_OF_* constants.
        /// </summary>
        private static string[] SOUL_GEM_NAMES = {
            null, "Soul Gem of Agony", "Soul Gem of Envy", "Soul Gem of Gluttony", "Soul Gem of Greed", 
            "Soul Gem of Hunger", "Soul Gem of Lust", "Soul Gem of Pride", "Soul Gem of Sloth", "Soul Gem of Thirst", "Soul Gem of Wrath"
        };

        /// <summary>
        /// Create a new default instance of this object.
        /// </summary>
        public Tool() : base(ItemType.Tool)
        {
            // Tools are always identified; the isIdentified override also returns true whatever
            // the stored flag says.
            setIdentified(true);
        }

        /// <summary>
        /// Create a copy of the given other instance of this object.
        /// </summary>
        /// <param name="tool">the original to copy from</param>
        public Tool(Tool tool) : base(tool)
        {
            this.cooldown = tool.cooldown;
        }

        /// <summary>
        /// Create a new instance of this object from the given XML node.
        /// </summary>
        /// <param name="node">the XML node to extract data from</param>
        public Tool(XMLNode node) : base(ItemType.Tool)
        {
            fromXMLNode(node);
            // Set again after loading because base.fromXMLNode may have cleared the flag.
            setIdentified(true);
        }

        public override Item duplicate()
        {
            return new Tool(this);
        }

        public override XMLTree toXMLTree()
        {
            XMLTree tree = base.toXMLTree();

            // A cooldown of 0 is not written, and loading a tree without the attribute leaves
            // cooldown at 0.
            if (cooldown > 0)
            {
                tree.getRoot().addAttribute("cooldown", cooldown + "");
            }

            return tree;
        }

        public override void fromXMLNode(XMLNode node)
        {
            base.fromXMLNode(node);

            if (node != null)
            {
                if (node.getAttribute("cooldown") != null)
                {
                    // The loaded value is not clamped, unlike setCooldown, so a negative value in
                    // XML is kept.
                    cooldown = node.getIntAttribute("cooldown");
                }
            }
        }

        public override bool isCursed()
        {
            return false;
        }

        public override bool isBlessed()
        {
            return false;
        }

        public override bool isIdentified()
        {
            return true;
        }

        public int getCooldown()
        {
            return cooldown;
        }

        public override string getLocalizedName()
        {
            string tempName = getName();
            // Only a black soul gem with subtype 1 to 10 uses the soul name. A subtype above 10
            // would index past the array.
            if (tempName != null && tempName.CompareTo("Black Soul Gem") == 0 && getSubType() > 0)
            {
                return Localization.getString(StrCat.ToolNames, SOUL_GEM_NAMES[getSubType()]);
            }

            return Localization.getString(StrCat.ToolNames, tempName);
        }

        public override string getDesc()
        {
            // Uses a description set on the item first, then falls back to the localized text
            // keyed by the item name.
            if (base.getDesc() != null)
            {
                return base.getDesc();
            }
            return Localization.getString(StrCat.ToolDescs, getName());
        }

        public void setCooldown(int cooldown)
        {
            // Negative values are stored as 0.
            this.cooldown = cooldown >= 0 ? cooldown : 0;
        }

        public void setRandomSoulType()
        {
            string tempName = getName();
            if (tempName != null && tempName.CompareTo("Black Soul Gem") == 0)
            {
                /* 10 types */
                setSubType(RNG.random(SOUL_OF_WRATH) + 1);
            }
        }

        public override string getLootTipString()
        {
            return null;
        }

        public static XMLTree createToolList()
        {
            // A list probability of 0 keeps tools out of this list's random drops, unlike tomes
            // with 2 and wands with 1.
            XMLTree tree = new XMLTree("<list name=\"Tool list\" probability=\"" + 0 + "\"/>");

            Tool temp = null;

            /* SMOKE BOMB */
            temp = new Tool();
            temp.setName("Smoke Bomb");
            temp.setImageIndex(800);
            temp.setSize(1, 1);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* BEAR TRAP */
            temp = new Tool();
            temp.setName("Bear Trap");
            temp.setImageIndex(45);
            temp.setSize(2, 2);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* MAGIC TRAP */
            temp = new Tool();
            temp.setName("Magic Trap");
            temp.setImageIndex(46);
            temp.setSize(2, 2);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* ORE */
            temp = new Tool();
            temp.setName("Tithril Ore");
            temp.setImageIndex(43);
            temp.setSize(2, 2);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* HIDE */
            temp = new Tool();
            temp.setName("Bearskin");
            temp.setImageIndex(42);
            temp.setSize(2, 2);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* FABRIC */
            temp = new Tool();
            temp.setName("Flexweave");
            temp.setImageIndex(82);
            temp.setSize(1, 2);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* WOOD */
            temp = new Tool();
            temp.setName("Hardwood");
            temp.setImageIndex(83);
            temp.setSize(1, 2);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* SCRAP */
            temp = new Tool();
            temp.setName("Scrap");
            temp.setImageIndex(145);
            temp.setSize(1, 1);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* SCHEMATIC */
            temp = new Tool();
            temp.setName("Schematic");
            temp.setImageIndex(44);
            temp.setSize(2, 2);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* CROWN */
            temp = new Tool();
            temp.setName("Crown");
            temp.setImageIndex(47);
            temp.setSize(2, 2);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* COLLAR */
            temp = new Tool();
            temp.setName("Dog Collar");
            temp.setImageIndex(177);
            temp.setSize(1, 1);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* SOUL GEM */
            temp = new Tool();
            temp.setName("Soul Gem");
            temp.setImageIndex(144);
            temp.setSize(1, 1);
            temp.setSubType(CRAFTING_ITEM);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* BLACK SOUL GEM */
            temp = new Tool();
            temp.setName("Black Soul Gem");
            temp.setImageIndex(176);
            temp.setSize(1, 1);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* EQUALIZER */
            temp = new Tool();
            temp.setName("Equalizer");
            temp.setImageIndex(387);
            temp.setSize(1, 2);
            // The Equalizer uses subtype 1, the same value as SOUL_OF_AGONY. This only changes the
            // name for items called "Black Soul Gem".
            temp.setSubType(1);
            temp.setUnique(true);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            /* GRIMOIRE */
            temp = new Tool();
            temp.setName("Grimoire");
            temp.setImageIndex(199);
            temp.setSize(2, 2);
            tree.getRoot().addChild(temp.toXMLTree().getRoot());

            return tree;
        }
    }
}
