/*
 * Stores the player's lasting completions as bit words and keeps each word's checksum in step. The
 * static constructor clears the store, fromXMLNode replaces it from a save, and toXMLTree writes
 * it back. Almost every read and write goes through getBit and setBit, which keep the words and
 * checksums consistent. The setCompleted overloads change an entry and can mirror it to Steam,
 * announce it and request GUIEvent.SaveAchievements. The check methods derive completions from the
 * player, stash boxes and tutorials. The schematic bits also drive the workshop: getCraftables
 * lists the learned recipes, and craftItem charges the stored materials in Statistics.
 * getSchemaData builds the recipe table on its first call.
 */
using System;
using System.Collections.Generic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue
{

    /// <summary>
    /// Holds what the player has completed across heroes: heritages, challenges, tutorials and
    /// craft schematics. Each kind is kept as bit words of 31 entries (BitDefines.BITS), with a
    /// parallel checksum per word as in Statistics, so words changed outside setCompleted() are
    /// noticed on the next read.
    /// </summary>
    public static class Achievements
    {

        //==========================
        // Constants
        //==========================

        /// <summary>
        /// The druid talents: both shapeshifts and Bestial Wrath. Knowing all three awards
        /// SPIRITUAL_GUIDANCE, and learning any of them resets the spirit guide counter.
        /// </summary>
        public const long DRUID_MASK = Talents.SHAPESHIFT_WOLF | Talents.SHAPESHIFT_BEAR | Talents.BESTIAL_WRATH;

        /// <summary>
        /// The nine heroes of Hallwood, in the order of the GameEvents ARNOLD_FOUND to
        /// SYLVIE_FOUND and of the Grave sub-types ARNOLD to SYLVIE.
        /// </summary>
        public static readonly string[] HEROES = { "Arnold", "Bruce", "Dolph", "Jason", "Jeanne", "Lyman", "Norris", "Randy", "Sylvie" };

        // The four kinds of entries; each is one row of values and checksums and one attribute in
        // the saved tree.
        private const int HERITAGES = 0;
        /// <summary>
        /// The same kind index picks a row in values and checksums, a count in ENTRIES and a name
        /// in ATTRIBUTES. These four constants and those arrays must therefore keep the same order.
        /// </summary>
        private const int CHALLENGES = 1;
        private const int TUTORIALS = 2;
        private const int SCHEMATICS = 3;

        /// <summary>
        /// These are the attribute names of the saved node. If one is renamed, fromXMLNode no
        /// longer finds the attribute that older saves hold, and that kind loads empty.
        /// </summary>
        private static readonly string[] ATTRIBUTES = { "heritages", "challenges", "tutorials", "schematics" };

        /// <summary>
        /// Entries per word: BitDefines.BITS leaves out the sign bit, so every word stays positive.
        /// </summary>
        private const int BITS_PER_WORD = 31;

        /// <summary>
        /// Entry counts per kind; UNDEFINED (-1) is not counted.
        /// </summary>
        private static readonly int[] ENTRIES = {
            Enum.GetValues(typeof(Heritage)).Length - 1,
            Enum.GetValues(typeof(Challenge)).Length - 1,
            Enum.GetValues(typeof(Tutorial)).Length - 1,
            Enum.GetValues(typeof(Schematic)).Length - 1
        };

        /// <summary>
        /// A collection needs this many differently named items of one kind in one stash box.
        /// </summary>
        private const int COLLECTION_SIZE = 10;

        /// <summary>
        /// The Steam achievement set once the pre-Steam achievements have been merged; Main.Rogue
        /// asks for the old data only while it is not set.
        /// </summary>
        private const string OLD_DATA_MERGED = "THE_OLD_FART";

        //==========================
        // Heritage Texts
        //==========================
        // One row per Heritage in enum order: the name and the description ids of
        // StrCat.HeritageNames and StrCat.HeritageDescs. The HeroScreen shows a locked item
        // reward's description from "This heritage" onwards, so every description keeps that
        // sentence last.
        internal static readonly string[,] HERITAGE_TEXTS = {
            { "Wizard Staff", "Your hero may start with a wizard staff that holds a random spell. This heritage is unlocked by learning all four literacy talents." },
            { "Bow and Arrows", "Your hero may start with a bow and a quiver of arrows. This heritage is unlocked by learning Aimed Shot, Multi Shot, Quick Shot and Dark Vision." },
            { "Throwing Knives", "Your hero may start with three throwing knives. This heritage is unlocked by learning Blade Flurry, Deadly Throw, Silent Move and Dual Wield." },
            { "Sword and Buckler", "Your hero may start with a sword and a buckler. This heritage is unlocked by learning Heroic Charge, Crushing Blow, Sweeping Blow and Shield Bash." },
            { "Leather Armour Set", "Your hero may start in a leather helm and leather armour. This heritage is unlocked by killing a monster." },
            { "Potion of Antidote", "Your hero may start with a potent potion of antidote. This heritage is unlocked by reaching level 7." },
            { "Potion of Healing", "Your hero may start with a potent potion of healing. This heritage is unlocked by reaching level 14." },
            { "Common Literacy", "Your hero may start able to read the common tongue. This heritage is unlocked by learning common literacy." },
            { "The Interface Dog", "Your hero's starting weapon is blessed. This heritage is unlocked by going through every tutorial of the tutorial dog." },
            { "The Silver Spoon", "Your hero's starting weapon carries a random enchant. This heritage is unlocked by wearing enchanted items in every equipment slot." },
            { "One Strange Trip", "Mushrooms no longer have random effects on your hero. This heritage is unlocked by reaching level 20 while eating and drinking nothing but Blood Caps." },
            { "The Pandamonium", "Your hero fights with bare fists and small weapons as a master. This heritage is unlocked by reaching level 20 without dealing physical damage with anything but fists." },
            { "Arcane Gimmickry", "Your hero sees magic traps and can make use of them. This heritage is unlocked by finding three traps." },
            { "Lightning Reflexes", "Your hero gains a bonus to reflex saves. This heritage is unlocked by making three reflex saves." },
            { "Heroes of Hallwood", "Your hero gains one point of physical resistance. This heritage is unlocked by finding the graves of all nine heroes of Hallwood." },
            { "Fire Resistant", "Your hero gains one point of fire resistance. This heritage is unlocked by reaching 20 points of fire resistance." },
            { "Frost Resistant", "Your hero gains one point of frost resistance. This heritage is unlocked by reaching 20 points of frost resistance." },
            { "Shock Resistant", "Your hero gains one point of shock resistance. This heritage is unlocked by reaching 20 points of shock resistance." },
            { "Poison Resistant", "Your hero gains one point of poison resistance. This heritage is unlocked by reaching 15 points of poison resistance." },
            { "Disease Resistant", "Your hero gains one point of disease resistance. This heritage is unlocked by reaching 15 points of disease resistance." },
            { "Blissful Ignorance", "Your hero can zap wands without common literacy. This heritage is unlocked by learning six talents without learning to read." },
            { "Celestial Mastery", "Your hero starts knowing a random celestial spell. This heritage is unlocked by learning every celestial spell." },
            { "Draconic Mastery", "Your hero starts knowing a random draconic spell. This heritage is unlocked by learning every draconic spell." },
            { "Infernal Mastery", "Your hero starts knowing a random infernal spell. This heritage is unlocked by learning every infernal spell." },
            { "Arcane Mastery", "Your hero masters arcane tomes and finds arcane gear. This heritage is unlocked by learning every arcane spell." },
            { "Bestial Mastery", "Your hero masters bestial tomes and finds bestial gear. This heritage is unlocked by learning every bestial spell." },
            { "Abyssal Mastery", "Your hero masters abyssal tomes and finds abyssal gear. This heritage is unlocked by learning every abyssal spell." },
            { "Amulet Knowledge", "Your hero starts knowing every amulet. This heritage is unlocked by identifying every amulet." },
            { "Ring Knowledge", "Your hero starts knowing every ring. This heritage is unlocked by identifying every ring." },
            { "Wand Knowledge", "Your hero starts knowing every wand. This heritage is unlocked by identifying every wand." },
            { "Scroll Knowledge", "Your hero starts knowing every scroll. This heritage is unlocked by identifying every scroll." },
            { "Potion Knowledge", "Your hero starts knowing every potion. This heritage is unlocked by identifying every potion." },
            { "Enchant Knowledge", "Your hero starts knowing every enchant. This heritage is unlocked by learning every enchant." },
            { "Defile This", "A black shirt can be enchanted. This heritage is unlocked by defiling a grave while wearing nothing but a black shirt." },
            { "Healthy Diet", "A red shirt can be enchanted. This heritage is unlocked by eating meat while wearing nothing but a red shirt." },
            { "Mighty Hulk", "A green shirt can be enchanted. This heritage is unlocked by meeting the surprise that awaits a hero wearing nothing but a green shirt." },
            { "Loose Weight", "A blue shirt can be enchanted. This heritage is unlocked by dropping an item on a spider web while wearing nothing but a blue shirt." },
            { "The Wanderer", "An orange shirt can be enchanted. This heritage is unlocked by meeting the surprise that awaits a hero wearing nothing but an orange shirt." },
            { "Three Tails", "A yellow shirt can be enchanted. This heritage is unlocked by meeting the surprise that awaits a hero wearing nothing but a yellow shirt." },
            { "The Pink Order", "A pink shirt can be enchanted. This heritage is unlocked by professing your love for pink while wearing nothing but a pink shirt." },
            { "Big Bada Boom", "A white shirt can be enchanted. This heritage is unlocked by surviving a soul gem blast while wearing nothing but a white shirt." },
            { "Over 9000", "Your hero's shirt and hood count as blessed. This heritage is unlocked by reaching a score over 9000." },
            { "Gurmur's End", "This heritage is unlocked by slaying Gurmur." },
            { "Canis Woofus", "Your hero may start with a dog companion. This heritage is unlocked by slaying the dread wolf." },
            { "Familiaripathy", "Your dog shares your healing. This heritage is unlocked when your dog is hurt by your own hand." },
            { "Traps Are Bad", "Your dog can no longer be snared. This heritage is unlocked when your dog steps into a trap." },
            { "Hardened Skin", "Your dog grows a hardened skin. This heritage is unlocked by raising a dog to level 3." },
            { "Winter Fur Coat", "Your dog grows a winter fur coat from level 3. This heritage is unlocked by raising a dog to level 6." },
            { "Arctic Fur Coat", "Your dog grows an arctic fur coat from level 6. This heritage is unlocked by raising a dog to level 9." },
            { "Ferocious Bite", "Your dog bites ferociously from level 9. This heritage is unlocked by raising a dog to level 12." },
            { "Sharpened Fangs", "Your dog bites with sharpened fangs from level 12. This heritage is unlocked by raising a dog to level 15." },
            { "Rare Breed", "Your dog wears the ring of the rare breed. This heritage is unlocked when your dog kills a wolf." },
            { "Epic Breed", "Your dog wears the ring of the epic breed. This heritage is unlocked when your dog kills a monster." },
            { "Craftalicious", "The artisans of the town craft and store items for your hero. This heritage is unlocked by slaying the Artificer." },
            { "Swords 'n' Stuff", "This heritage is unlocked by crafting a fine talon, a fine sword and a fine claw." },
            { "Just Smashing", "This heritage is unlocked by crafting a fine flail, a fine mace and a fine hammer." },
            { "Heavy Hitters", "This heritage is unlocked by crafting a fine mangler, a fine chopper and a fine crusher." },
            { "Flying Tithril", "This heritage is unlocked by crafting a fine hatchet, a fine throwing knife and a fine throwing star." },
            { "Complex Tension", "This heritage is unlocked by crafting a fine recurve, a fine crossbow and a fine repeater." },
            { "Solid Protection", "This heritage is unlocked by crafting a fine target, a fine shield and a fine barrier." },
            { "Hardened Skull", "This heritage is unlocked by crafting fine leather, studded, chain and plate helms." },
            { "Smart Clothing", "This heritage is unlocked by crafting fine leather, studded, chain and plate armours." },
            { "Cry on My Shoulder", "This heritage is unlocked by crafting fine leather, studded, chain and plate spaulders." },
            { "Brace for Impact", "This heritage is unlocked by crafting fine leather, studded, chain and plate vambraces." },
            { "Hairy Handguards", "This heritage is unlocked by crafting fine leather, studded and chain gloves and fine plate gauntlets." },
            { "Don't Tread on Me", "This heritage is unlocked by crafting fine leather, studded and chain boots and fine plate sabatons." },
            { "Patron of Arts", "This heritage is unlocked by donating four unique items to the Artisans' Guild." },
            { "Spiritual Guidance", "Spirit totems guide your hero without a spirit guide. This heritage is unlocked by learning all druid talents." },
            { "Bestial Vigour", "Bestial Wrath heals your hero in animal form. This heritage is unlocked by regenerating 666 health in animal form." },
            { "Leader of the Pack", "Your beast friends follow you in animal form. This heritage is unlocked by leading six beast friends at once." },
            { "That's Grizzly", "Your hero grows stronger in bear form. This heritage is unlocked by mastering the bear form." },
            { "Ursus Horribilis", "Your bite in bear form stuns. This heritage is unlocked by mauling a foe in bear form." },
            { "Blood Frenzy", "Your hits in bear form let you blink. This heritage is unlocked by striking a unique character in bear form." },
            { "Lupine Grace", "Your hero grows nimbler in wolf form. This heritage is unlocked by mastering the wolf form." },
            { "Vampiric Bite", "Your bite in wolf form drains life. This heritage is unlocked by draining life with a bite." },
            { "Face Muncher", "Your hits in wolf form let you blink. This heritage is unlocked by biting a foe's face off in wolf form." },
            { "Monster Chow", "Your hero gains health and energy in animal form. This heritage is unlocked by eating three monsters." },
            { "Second Amendment", "Arcane gear may be found and arcane tomes mastered. This heritage is unlocked by donating the Equalizer to the Artisans' Guild." },
            { "Rise of Fairies", "Bestial gear may be found and bestial tomes mastered. This heritage is unlocked by donating a Fairy Jizzed Bull Horn to the Artisans' Guild." },
            { "Wester Worshipper", "Abyssal gear may be found and abyssal tomes mastered. This heritage is unlocked by donating an Engraved Pyramidion to the Artisans' Guild." },
            { "Balthar's Day", "Your hero gains a third stash box. This heritage is unlocked by slaying Balthar." },
            { "The Shroom Bawl", "Your hero gains a fourth stash box. This heritage is unlocked by slaying Ch'Ri." },
            { "Skaldir's Fate", "Your hero gains a fifth stash box. This heritage is unlocked by slaying Skaldir." },
            { "Spaulder Collector", "Your hero's leather armour set comes with leather spaulders. This heritage is unlocked by keeping padded, leather, studded, chain and plate spaulders in one stash box." },
            { "Vambrace Collector", "Your hero's leather armour set comes with leather vambraces. This heritage is unlocked by keeping padded, leather, studded, chain and plate vambraces in one stash box." },
            { "Glove Collector", "Your hero's leather armour set comes with leather gloves. This heritage is unlocked by keeping padded, leather, studded and chain gloves and plate gauntlets in one stash box." },
            { "Boot Collector", "Your hero's leather armour set comes with leather boots. This heritage is unlocked by keeping padded, leather, studded and chain boots and plate sabatons in one stash box." },
            { "Amulet Collector", "Your hero starts with a random amulet. This heritage is unlocked by keeping ten different amulets in one stash box." },
            { "Ring Collector", "Your hero starts with a random ring. This heritage is unlocked by keeping ten different rings in one stash box." },
            { "Charm Collector", "Your hero starts with the Third Leg of the Imp. This heritage is unlocked by keeping ten different charms in one stash box." },
            { "Rune Collector", "Your hero starts with the Rune of the Imp. This heritage is unlocked by keeping ten different runes in one stash box." }
        };

        //==========================
        // Challenge Texts
        //==========================
        // One row per Challenge in enum order: the name (StrCat.ChallengeNames), the description
        // (StrCat.ChallengeDescs) and the title it grants on the HeroScreen (StrCat.ChallengeTitles),
        // or null when it grants none.
        internal static readonly string[,] CHALLENGE_TEXTS = {
            { "Bottled Rage", "Kill a foe with one blow under the strength of a berserk potion.", null },
            { "One Stray Shot", "Deal 25 or more damage with one ranged attack.", null },
            { "The Curve Ball", "Kill a foe of level 10 or above from full health with one ranged attack.", null },
            { "Itch Be Slapped", "Slap a bearhanded monster with your bare fist and an empty offhand.", null },
            { "The Ghostbuster", "Lay every ghost of a haunted dungeon to rest.", "the Ghostbuster" },
            { "Against the Odds", "Clear a dungeon wearing a cursed amulet and two cursed rings.", null },
            { "Dark Passenger", "Reach level 20 without lighting a torch.", null },
            { "The Loose Knot", "Break free from a snare.", null },
            { "True Devotion", "Prove your devotion at a magical altar.", null },
            { "Control Freak", "Take control of a foe's mind.", "the Control Freak" },
            { "Meticulous One", "Slay all nine unique adventurers.", "the Meticulous One" },
            { "Feel the Power", "Feel the power of a fully charged wand.", null },
            { "Peaceful Hippie", "Reach level 10 without killing anything.", "the Peaceful Hippie" },
            { "The Bubble Boy", "Return to full health while protected by an amulet bubble.", "the Bubble Boy" },
            { "The Prodigal Son", "Have six talent choices waiting at once.", "the Prodigal Son" },
            { "Merchant's Tale", "Carry 2450 gold coins.", null },
            { "Bigger They Are", "Kill a monster from full health with one blow.", null },
            { "That's Cheating", "Win the game after dying at least once.", null },
            { "The Epic Splat", "Get crushed with Lightning Reflexes.", null },
            { "One Nasty Flu", "Suffer five damage to each of your four abilities at once.", null },
            { "Just a Scratch", "Kill the foe that last dealt you 25 or more damage in one hit.", null },
            { "Idle Bookworm", "Learn every celestial, draconic and infernal spell.", "the Idle Bookworm" },
            { "Bad Romance", "Kill your soul mate.", null },
            { "Undead Party", "Raise eight undead at once.", null },
            { "The Red Mist", "Kill five foes with one blow.", null },
            { "Poison Blade", "Coat one weapon with ten poisons.", null },
            { "Frosty Touch", "Freeze a foe solid with a touch.", null },
            { "My Precious", "Enchant a ring into the Ring of Ebbin.", null },
            { "Dark Shroud", "Suffer ten curses at once.", null },
            { "Fully Buffed", "Enjoy twelve buffs at once.", null },
            { "Acne Treatment", "Return to full health after bathing in lava five times.", null },
            { "Feeling Slimy", "Return to full health after hugging eight tentacles.", null },
            { "Tax Evasion", "Kill 21 foes without being touched.", null },
            { "Blood Sucker", "Drain the life of foes 42 times as a vampire.", "the Blood Sucker" },
            { "El Presidente", "Store 10000 gold, empty your ledger, store 10000 gold again and say the words.", "El Presidente" },
            { "Main Course", "Eat a bear, a drake, a floater, a glutopod, an infernal and a mamalob.", null },
            { "Road to Hell", "Slay 66 saints.", null },
            { "Howdy Ho", "Deal with Ken'nih yourself.", null },
            { "Dog Whisperer", "Let your dog bite the king.", "the Dog Whisperer" },
            { "I Got This", "Win the game as a heroic rogue.", null },
            { "Nabon's Demise", "Slay Dreadlord Nabon for good.", null },
            { "Dwarfageddon", "Bring doom upon the dwarves.", null },
            { "Mental Disorder", "Turn a monster into your friend.", null },
            { "Mother of Drakes", "Lead three drakes at once.", "Mother of Drakes" },
            { "It's Elementary", "Deal 25 or more elemental damage with one attack.", null },
            { "Safety Conscious", "Become immune to 22 different effects.", null },
            { "Who's Trolling", "Slay 24 trolls.", null },
            { "Greenhouse Effect", "Poison four foes at once.", null },
            { "Rat Lives Matter", "Let rats do away with every merchant and henchman that remains.", null },
            { "Triggered Much", "Slay the foe behind the triggers.", null },
            { "Drain the Swamp", "Slay 50 lurkers.", null },
            { "Cheesy Musk", "Befriend a foe with your musk.", null },
            { "Death Proof", "Survive certain death among your enemies.", null },
            { "Flashlight", "Read a masterful scroll of light.", null },
            { "Hateful Aura", "Slay a demon rat.", null },
            { "Leap of Faith", "Leap over a chasm of lava.", null },
            { "Misinvisicast", "Miscast a spell while invisible.", null },
            { "Nightshade", "Drink a blessed or potent potion of deadly poison.", null },
            { "Orbus Bomba", "Blow up a foe with an orb.", null },
            { "Zombie Dog", "Kill your own dog.", null },
            { "Path of Wisdom", "Be cruel, fair and gentle in your verdicts.", "the Wise" },
            { "Path of Justice", "Be cruel and fair in your verdicts.", "the Just" },
            { "Path of Decency", "Be cruel and gentle in your verdicts.", "the Decent" },
            { "Path of Kindness", "Be fair and gentle in your verdicts.", "the Kind" },
            { "Path of Cruelty", "Be cruel in your verdicts.", "the Cruel" },
            { "Path of Fairness", "Be fair in your verdicts.", "the Fair" },
            { "Path of Compassion", "Be gentle in your verdicts.", "the Gentle" },
            { "Indivisible Greed", "Enter a new dungeon after meeting the three angry pops.", null },
            { "Burning Anxiety", "Slay Balthar without fear.", null },
            { "Circular Strike", "Hit Ch'Ri with a ring.", null },
            { "Champ of Champs", "Slay Ch'Ri in a fair fight.", "Champ of Champs" },
            { "Sands of Time", "Turn back time while Skaldir walks the dungeon.", null },
            { "Skulls and Bones", "Slay Skaldir without the undertaker's help.", null },
            { "Boney Twin Job", "Slay both Skaldirs.", null },
            { "Junk Collector", "Complete every collection.", "the Junk Collector" },
            { "Fitting Just Us", "Slay Boarstone with Torquemada.", null },
            { "Bloody Club", "Club Ch'Ri to death with the seal club.", null },
            { "The Seal Club", "Hit the king with the Bloody Club.", null },
            { "Binding Ritual", "Complete a binding ritual.", null }
        };

        //==========================
        // Tutorial Texts
        //==========================
        // One description id of StrCat.TutorialDescs per Tutorial in enum order.
        internal static readonly string[] TUTORIAL_DESCS = {
            "Woof! I am the tutorial dog and I will show you around. Press Escape to hear my next tip or Okay to get going.",
            "Your hero keeps what you achieve: heritages and challenges unlock rewards for the heroes that follow.",
            "Use the move buttons or the arrow keys to walk around. Walking into a door opens it.",
            "Walk into a foe to attack it with your main hand weapon.",
            "The use button uses whatever lies under you or next to you, such as stairs, levers and chests.",
            "The loot button opens the loot window for the items under you.",
            "The rest button passes turns until you are healed, or until something disturbs you.",
            "Resting on a full stomach heals you faster, but hunger and thirst keep growing while you rest.",
            "The equip button opens your inventory so you can wear and wield items.",
            "Items can be held in the offhand too; two light weapons let you fight with both hands.",
            "Items can be dragged with the mouse onto the equipment slots.",
            "The drop button lets you get rid of items you no longer need.",
            "Throwing weapons are thrown with the throw button at a target of your choice.",
            "The attack button attacks a target of your choice with your wielded weapon.",
            "The rearm button swaps between your two weapon sets.",
            "Stairs lead to other dungeon levels; use them to go up or down.",
            "Each level brings new talent choices. Pick a talent that suits your hero.",
            "Talents are either active abilities that you trigger or passive skills that always work.",
            "Active talents are used from the trigger bar or with their hotkeys.",
            "Spells are cast from the spellbook and cost energy.",
            "Talents and spells can be bound to hotkeys in the spellbook.",
            "The order button tells your friends what to do.",
            "The travel button takes you between the town and the dungeon.",
            "The search button looks for hidden traps and doors around you.",
            "The jump button leaps over an adjacent square.",
            "The look button tells you what lies on a square.",
            "The sort button packs your inventory when you run out of space.",
            "You have gained a heritage! Heritages stay with you and help every hero you create from now on."
        };

        /// <summary>
        /// The five base pieces of each add-on slot, one list per collector heritage.
        /// </summary>
        private static readonly string[][] ADDON_COLLECTIONS = {
            new string[] { "Padded Spaulders", "Leather Spaulders", "Studded Spaulders", "Chain Spaulders", "Plate Spaulders" },
            new string[] { "Padded Vambraces", "Leather Vambraces", "Studded Vambraces", "Chain Vambraces", "Plate Vambraces" },
            new string[] { "Padded Gloves", "Leather Gloves", "Studded Gloves", "Chain Gloves", "Plate Gauntlets" },
            new string[] { "Padded Boots", "Leather Boots", "Studded Boots", "Chain Boots", "Plate Sabatons" }
        };

        /// <summary>
        /// This array runs parallel to ADDON_COLLECTIONS. checkCollections completes entry n when
        /// every name in list n is in the box, so both arrays must keep the same order and length.
        /// </summary>
        private static readonly Heritage[] ADDON_COLLECTORS = {
            Heritage.SPAULDER_COLLECTOR, Heritage.VAMBRACE_COLLECTOR, Heritage.GLOVE_COLLECTOR, Heritage.BOOT_COLLECTOR
        };

        /// <summary>
        /// Which Craftable list shows each Schematic. The two-handed list holds six 2x3 items in
        /// the workshop's 12x3 grid, so the wizard staff, a conduit for orbs, goes with the ranged
        /// weapons.
        /// </summary>
        private static readonly Craftable[] CRAFTABLES = {
            Craftable.OneHanders, Craftable.OneHanders, Craftable.OneHanders, Craftable.OneHanders, Craftable.OneHanders,
            Craftable.OneHanders, Craftable.OneHanders, Craftable.OneHanders, Craftable.TwoHanders, Craftable.Ranged,
            Craftable.TwoHanders, Craftable.TwoHanders, Craftable.TwoHanders, Craftable.TwoHanders, Craftable.TwoHanders,
            Craftable.Thrown, Craftable.Thrown, Craftable.Thrown,
            Craftable.Ranged, Craftable.Ranged, Craftable.Ranged, Craftable.Ranged,
            Craftable.Shields, Craftable.Shields, Craftable.Shields, Craftable.Shields,
            Craftable.Helmets, Craftable.Helmets, Craftable.Helmets, Craftable.Helmets,
            Craftable.Helmets, Craftable.Helmets, Craftable.Helmets, Craftable.Helmets,
            Craftable.Armours, Craftable.Armours, Craftable.Armours, Craftable.Armours, Craftable.Armours,
            Craftable.Spaulders, Craftable.Spaulders, Craftable.Spaulders, Craftable.Spaulders, Craftable.Spaulders,
            Craftable.Vambraces, Craftable.Vambraces, Craftable.Vambraces, Craftable.Vambraces, Craftable.Vambraces,
            Craftable.Gloves, Craftable.Gloves, Craftable.Gloves, Craftable.Gloves, Craftable.Gloves,
            Craftable.Boots, Craftable.Boots, Craftable.Boots, Craftable.Boots, Craftable.Boots
        };

        /// <summary>
        /// Recipes in Schematic order, built on first use because SchemaData looks up the localized
        /// item name.
        /// </summary>
        private static SchemaData[] SCHEMATA;

        /// <summary>
        /// There is one row per kind, indexed by the kind constants. Entry i sits in word i / 31
        /// under the mask BitDefines.BITS[i % 31], and unused high entries of the last word stay
        /// clear.
        /// </summary>
        private static int[][] values;
        /// <summary>
        /// Each slot holds checksum() of the word at the same position, as last written by setBit,
        /// fromXMLNode, initialize or resetTutorials. getBit compares the two on every read.
        /// </summary>
        private static int[][] checksums;

        /// <summary>
        /// Id of the creature that last dealt the player 25 or more damage in one hit; killing it
        /// completes JUST_A_SCRATCH. Kept for the session only.
        /// </summary>
        private static string warrior;

        //==========================
        // Persistence
        //==========================

        /// <summary>
        /// The store starts cleared, so item lists and creatures may ask for completions before
        /// Main.Rogue first loads the profile.
        /// </summary>
        static Achievements()
        {
            // This runs before any member is used, so getBit and setBit never see null rows, even
            // before a profile is loaded.
            Achievements.initialize();
        }

        /// <summary>
        /// Clears every entry. checksum(0) is 0, so the fresh words pass the tamper check.
        /// </summary>
        public static void initialize()
        {
            Debugger.debug("Achievements.initialize();", new object[] { });
            // Both row arrays are replaced rather than cleared. This drops anything a previous
            // profile left behind.
            Achievements.values = new int[ENTRIES.Length][];
            Achievements.checksums = new int[ENTRIES.Length][];
            for (int kind = 0; kind < ENTRIES.Length; kind++)
            {
                // The count is rounded up to whole words: 62 entries give (62 + 30) / 31 = 2
                // words, and 63 give 93 / 31 = 3. A kind with no entries gets zero words.
                int words = (ENTRIES[kind] + BITS_PER_WORD - 1) / BITS_PER_WORD;
                // New int arrays start at 0, so every entry reads as not completed.
                Achievements.values[kind] = new int[words];
                Achievements.checksums[kind] = new int[words];
            }
            // The JUST_A_SCRATCH target is cleared too, so loading a profile forgets the creature
            // remembered from before.
            Achievements.warrior = null;
        }

        /// <summary>
        /// Only the words are written, one comma separated attribute per kind; fromXMLNode rebuilds
        /// the checksums from them.
        /// </summary>
        public static XMLTree toXMLTree()
        {
            // The root element is built from a literal, and each kind then adds its own attribute
            // to it.
            XMLTree result = new XMLTree("<achievements/>\n");
            for (int kind = 0; kind < ENTRIES.Length; kind++)
            {
                // The row is written as text with ',' as separator, which fromXMLNode splits again
                // with the same separator. The checksums are not written.
                result.getRoot().addAttribute(ATTRIBUTES[kind], ArrayUtils.arrayToString(Achievements.values[kind], ','));
            }
            return result;
        }

        /// <summary>
        /// Starts from cleared words, so a null node or a missing attribute leaves that kind
        /// empty. Extra saved words are dropped and missing ones stay 0.
        /// </summary>
        public static void fromXMLNode(XMLNode node)
        {
            // Clearing first means a kind that is missing from the node, or has fewer words than
            // ENTRIES now needs, keeps zeros for the rest.
            Achievements.initialize();
            // A null node, such as a profile without achievements, leaves everything cleared.
            if (node != null)
            {
                for (int kind = 0; kind < ENTRIES.Length; kind++)
                {
                    // The attribute is checked for presence before parsing, so an absent kind is
                    // skipped instead of parsed.
                    if (node.getAttribute(ATTRIBUTES[kind]) != null)
                    {
                        int[] words = ArrayUtils.stringToArray(node.getAttribute(ATTRIBUTES[kind]), ',');
                        // The loop stops at the shorter of the saved row and the current row, so
                        // surplus saved words are ignored. Set bits beyond ENTRIES in the last
                        // word are never read, because getBit rejects those indices.
                        for (int i = 0; (i < words.Length) && (i < Achievements.values[kind].Length); i++)
                        {
                            Achievements.values[kind][i] = words[i];
                            // The checksum is recomputed from the loaded word, so a loaded profile
                            // never raises PlayerCheat. The check only notices words changed in
                            // memory after this point.
                            Achievements.checksums[kind][i] = Achievements.checksum(words[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The same formula as Statistics uses for its slots.
        /// </summary>
        private static int checksum(int value)
        {
            // This is integer division followed by a remainder. For example, 100 gives 100 / 7 =
            // 14 and 14 % 42 = 14, and 0 gives 0, which is why cleared words already agree.
            return (value / 7) % 42;
        }

        /// <summary>
        /// Entries outside the kind's range, such as UNDEFINED, read as not completed. A checksum
        /// mismatch only raises PlayerCheat; the stored bit is still returned.
        /// </summary>
        private static bool getBit(int kind, int index)
        {
            // UNDEFINED is cast to -1 and fails the first test. Indices at or past ENTRIES would
            // reach padding bits or run past the row, so they read as false.
            if (index < 0 || index >= ENTRIES[kind])
            {
                return false;
            }
            // For example, entry 40 lies in word 40 / 31 = 1 under the mask BitDefines.BITS[40 %
            // 31], which is BITS[9].
            int word = index / BITS_PER_WORD;
            // The whole word is compared, so a change to any of its 31 entries is noticed whenever
            // any entry of that word is read.
            if (Achievements.checksums[kind][word] != Achievements.checksum(Achievements.values[kind][word]))
            {
                // The event is raised on each read of the word until something rewrites its
                // checksum. The read itself still goes on.
                Singletons.client.handleGUIEvent(GUIEvent.PlayerCheat);
            }
            // A nonzero result after masking means the entry is set.
            return (Achievements.values[kind][word] & BitDefines.BITS[index % BITS_PER_WORD]) != 0;
        }

        /// <summary>
        /// Returns true only when the entry really changed, so callers announce and store a
        /// completion once.
        /// </summary>
        private static bool setBit(int kind, int index, bool state)
        {
            // getBit runs the checksum comparison here as well. A request that matches the current
            // state returns false, so the callers skip Steam, messages and saves.
            if (index < 0 || index >= ENTRIES[kind] || getBit(kind, index) == state)
            {
                return false;
            }
            int word = index / BITS_PER_WORD;
            if (state)
            {
                // OR with the mask sets only this entry's bit and leaves the other 30 entries of
                // the word alone.
                Achievements.values[kind][word] |= BitDefines.BITS[index % BITS_PER_WORD];
            }
            else
            {
                // AND with the inverted mask clears only this entry's bit.
                Achievements.values[kind][word] &= ~BitDefines.BITS[index % BITS_PER_WORD];
            }
            // Only the changed word's checksum is refreshed, which keeps getBit's comparison
            // passing for changes made here.
            Achievements.checksums[kind][word] = Achievements.checksum(Achievements.values[kind][word]);
            return true;
        }

        //==========================
        // Completion
        //==========================

        /// <summary>
        /// With print set the query is written to the debug log; callers on busy paths pass false.
        /// </summary>
        public static bool isCompleted(Heritage heritage, bool print = true)
        {
            // The cast to int is the heritage's index into the bit row, so UNDEFINED simply reads
            // as false.
            bool completed = getBit(HERITAGES, (int)heritage);
            if (print)
            {
                // The log line carries the enum name and the result, e.g.
                // "Achievements.isCompleted(OVER_9000) = True;".
                Debugger.debug("Achievements.isCompleted(" + heritage + ") = " + completed + ";", new object[] { });
            }
            return completed;
        }

        /// <summary>
        /// Unlike the heritage overload, this one never writes to the debug log. The scans over all
        /// challenges call it.
        /// </summary>
        public static bool isCompleted(Challenge challenge)
        {
            return getBit(CHALLENGES, (int)challenge);
        }

        /// <summary>
        /// This reads the tutorial bit that the dialogue code sets once a tip has been seen.
        /// </summary>
        public static bool isCompleted(Tutorial tutorial)
        {
            return getBit(TUTORIALS, (int)tutorial);
        }

        /// <summary>
        /// A change is mirrored to the Steam achievement of the same name. With print set the
        /// player is told about a new heritage, and the achievements are saved.
        /// </summary>
        public static void setCompleted(Heritage heritage, bool completed = true, bool print = true)
        {
            // setBit returns false when the heritage already had this state, so repeated calls
            // stay silent and make no Steam call.
            if (setBit(HERITAGES, (int)heritage, completed))
            {
                // The Steam name is the enum member name, e.g. Heritage.OVER_9000 becomes
                // "OVER_9000". Clearing a heritage clears it on Steam as well.
                Singletons.client.setAchievement(heritage.ToString(), completed);
                if (print)
                {
                    if (completed)
                    {
                        // The localized name is fetched once and used for both the log line and
                        // the floating text.
                        string name = getHeritageName(heritage, true);
                        // %s is filled with the localized heritage name.
                        Singletons.combatLog.println("$6" + Localization.getString(StrCat.Achievements, "You have gained the heritage %s.", name), false);
                        // The floating text shows a title and the name, and plays the heritage
                        // sound.
                        Singletons.infoTextAnim.showText(Localization.getString(StrCat.Achievements, "Heritage gained"), name, Sound.HeritageGained);
                        // A dialogue in progress is not replaced; the tutorial then waits for
                        // the dog's next round.
                        if (!Singletons.dialogueWindow.isVisible())
                        {
                            // The tip is shown only when no dialogue is open. Otherwise it stays
                            // unseen, and the tutorial dog can offer it later.
                            Singletons.dialogueWindow.showTutorial(Tutorial.GAIN_HERITAGE);
                        }
                    }
                    // A save is requested for any change made with print set, including a clear.
                    // With print false nothing is saved here, and both merge methods request one
                    // save at the end instead.
                    Singletons.client.handleGUIEvent(GUIEvent.SaveAchievements);
                }
            }
        }

        /// <summary>
        /// This follows the heritage overload step by step, except that no tutorial is shown.
        /// </summary>
        public static void setCompleted(Challenge challenge, bool completed = true, bool print = true)
        {
            if (setBit(CHALLENGES, (int)challenge, completed))
            {
                // The enum member name is the Steam achievement name.
                Singletons.client.setAchievement(challenge.ToString(), completed);
                if (print)
                {
                    if (completed)
                    {
                        // The challenge's localized name is used for the log line and for the
                        // floating text.
                        string name = getChallengeName(challenge, true);
                        Singletons.combatLog.println("$6" + Localization.getString(StrCat.Achievements, "You have completed the challenge %s.", name), false);
                        // Challenges play the same sound as heritages.
                        Singletons.infoTextAnim.showText(Localization.getString(StrCat.Achievements, "Challenge completed"), name, Sound.HeritageGained);
                    }
                    // A save is requested for every printed change, whether the challenge is set
                    // or cleared.
                    Singletons.client.handleGUIEvent(GUIEvent.SaveAchievements);
                }
            }
        }

        /// <summary>
        /// Tutorials are saved along with the next save of the achievements.
        /// </summary>
        public static void setCompleted(Tutorial tutorial, bool completed)
        {
            // The result of setBit is ignored: there is no Steam call, no message and no save
            // request.
            setBit(TUTORIALS, (int)tutorial, completed);
        }

        /// <summary>
        /// Schematics have no Steam achievement. Without print several can be learned at once and
        /// stored by the next printed completion.
        /// </summary>
        public static void setCompleted(Schematic schematic, bool completed, bool print)
        {
            // print false skips both the message and the save request, even when the bit did
            // change.
            if (setBit(SCHEMATICS, (int)schematic, completed) && print)
            {
                if (completed)
                {
                    // getSchemaData builds the recipe table if this is its first use. The message
                    // names the item by its localized name.
                    Singletons.combatLog.println("$6" + Localization.getString(StrCat.Achievements, "You learn to craft %s.", getSchemaData(schematic).localized), false);
                    // Only the sound is played here; there is no floating text as for heritages.
                    SoundDefines.playSound(Sound.HeritageGained);
                }
                // The save also stores any schematics that were learned earlier with print false.
                Singletons.client.handleGUIEvent(GUIEvent.SaveAchievements);
            }
        }

        //==========================
        // Heritages and Challenges
        //==========================

        public static int getHeritageEntries()
        {
            // This count excludes UNDEFINED. Loops cast 0 up to this count minus one back to the
            // enum, which relies on the members being numbered from 0 without gaps.
            return ENTRIES[HERITAGES];
        }

        public static int getChallengeEntries()
        {
            // This is the same count as for heritages, taken from the Challenge enum.
            // CHALLENGE_TEXTS needs one row for each value below it.
            return ENTRIES[CHALLENGES];
        }

        /// <summary>
        /// Without localized the id of StrCat.HeritageNames is returned, which is the English name.
        /// </summary>
        public static string getHeritageName(Heritage heritage, bool localized)
        {
            // The row index is the enum value, so HERITAGE_TEXTS must list its rows in enum order.
            // UNDEFINED would index -1 and throw IndexOutOfRangeException.
            string name = HERITAGE_TEXTS[(int)heritage, 0];
            return localized ? Localization.getString(StrCat.HeritageNames, name) : name;
        }

        public static string getHeritageDesc(Heritage heritage)
        {
            // Column 1 is the description id, and it is always localized.
            return Localization.getString(StrCat.HeritageDescs, HERITAGE_TEXTS[(int)heritage, 1]);
        }

        public static string getChallengeName(Challenge challenge, bool localized)
        {
            // Column 0 of CHALLENGE_TEXTS is both the English name and its id in
            // StrCat.ChallengeNames.
            string name = CHALLENGE_TEXTS[(int)challenge, 0];
            return localized ? Localization.getString(StrCat.ChallengeNames, name) : name;
        }

        public static string getChallengeDesc(Challenge challenge)
        {
            // Column 1 is the description id, and it is always localized.
            return Localization.getString(StrCat.ChallengeDescs, CHALLENGE_TEXTS[(int)challenge, 1]);
        }

        /// <summary>
        /// Entry 0 stands for no title; the others are the StrCat.ChallengeTitles ids of the
        /// completed challenges that grant one, which Player.getLocalizedTitle translates.
        /// </summary>
        public static List<string> getTitleRewards()
        {
            List<string> titles = new List<string>();
            // This entry is added first, so the list is never empty even when no challenge grants
            // a title.
            titles.Add(Localization.getString(StrCat.HeroScreen, "No title"));
            // Titles come out in Challenge order, so list positions shift as more challenges are
            // completed.
            for (int i = 0; i < ENTRIES[CHALLENGES]; i++)
            {
                // A null third column means the challenge grants no title. Uncompleted challenges
                // are skipped too.
                if (CHALLENGE_TEXTS[i, 2] != null && isCompleted((Challenge)i))
                {
                    // The id is stored rather than the translated text; only entry 0 is already
                    // localized.
                    titles.Add(CHALLENGE_TEXTS[i, 2]);
                }
            }
            return titles;
        }

        /// <summary>
        /// Runs at the end of every player turn for the completions that follow from the hero's
        /// state rather than from one action.
        /// </summary>
        public static void checkAchievements()
        {
            Player player = Singletons.player;
            // The comparison is strict, so a score of exactly 9000 does not count.
            if (player.getScore() > 9000)
            {
                // This call repeats every turn while the score stays above 9000, and setBit keeps
                // the repeats silent.
                setCompleted(Heritage.OVER_9000, true, true);
            }
            // AGAINST_THE_ODDS is set on entering a dungeon in cursed jewellery and cleared as soon
            // as the jewellery changes, so a cleared dungeon with it still set completes the
            // challenge.
            if (player.isCompleted(Player.GameEvent.AGAINST_THE_ODDS) && player.isCompleted(Player.GameEvent.DUNGEON_CLEARED))
            {
                // Both game events must be set on the player at the same turn end.
                setCompleted(Challenge.AGAINST_THE_ODDS, true, true);
            }
        }

        /// <summary>
        /// Checked after each deposit into a stash box: the add-on collections need the five base
        /// pieces of their slot, the others COLLECTION_SIZE differently named items of their kind.
        /// Completing all eight completes JUNK_COLLECTOR.
        /// </summary>
        public static void checkCollections(ItemArray itemArray)
        {
            // There is one list of distinct names for each counted kind. The add-on collections
            // are checked by name further down.
            List<string> amulets = new List<string>();
            List<string> rings = new List<string>();
            List<string> charms = new List<string>();
            List<string> runes = new List<string>();
            // Every item in the box is visited once.
            for (int i = 0; i < itemArray.getItemCount(); i++)
            {
                Item item = itemArray.getItem(i);
                // The type tests run in this order. Items of any other kind map to null and are
                // not counted.
                List<string> names = (item is Amulet) ? amulets : (item is Ring) ? rings : (item is Charm) ? charms : (item is Rune) ? runes : null;
                // Only distinct names are counted, so ten copies of one amulet count as one.
                if (names != null && !names.Contains(item.getName()))
                {
                    names.Add(item.getName());
                }
            }
            // Each add-on list is checked in full against the box.
            for (int collection = 0; collection < ADDON_COLLECTIONS.Length; collection++)
            {
                bool complete = true;
                for (int i = 0; i < ADDON_COLLECTIONS[collection].Length; i++)
                {
                    // The &= keeps walking the list, so a single missing piece leaves complete
                    // false.
                    complete &= itemArray.contains(ADDON_COLLECTIONS[collection][i]);
                }
                if (complete)
                {
                    // The index of the list picks the matching heritage in ADDON_COLLECTORS.
                    setCompleted(ADDON_COLLECTORS[collection], true, true);
                }
            }
            // Ten or more distinct names are needed. Nine distinct amulets plus duplicates do not
            // complete the collection.
            if (amulets.Count >= COLLECTION_SIZE)
            {
                setCompleted(Heritage.AMULET_COLLECTOR, true, true);
            }
            if (rings.Count >= COLLECTION_SIZE)
            {
                setCompleted(Heritage.RING_COLLECTOR, true, true);
            }
            if (charms.Count >= COLLECTION_SIZE)
            {
                setCompleted(Heritage.CHARM_COLLECTOR, true, true);
            }
            if (runes.Count >= COLLECTION_SIZE)
            {
                setCompleted(Heritage.RUNE_COLLECTOR, true, true);
            }
            // The loop walks the enum from SPAULDER_COLLECTOR to RUNE_COLLECTOR, which relies on
            // all eight collector heritages being consecutive in Heritage. They may have been
            // completed in different boxes or at different times.
            for (Heritage heritage = Heritage.SPAULDER_COLLECTOR; heritage <= Heritage.RUNE_COLLECTOR; heritage++)
            {
                // print false keeps this scan out of the debug log.
                if (!isCompleted(heritage, false))
                {
                    // The first missing collection ends the check, so JUNK_COLLECTOR is only set
                    // once all eight are stored.
                    return;
                }
            }
            // Later deposits reach this line again, and setBit keeps those repeats silent.
            setCompleted(Challenge.JUNK_COLLECTOR, true, true);
        }

        /// <summary>
        /// The Ring of Ebbin stops hiding its wearer once MY_PRECIOUS is completed.
        /// </summary>
        public static bool isPrecious()
        {
            // This reads the challenge bit directly, so it follows any change to MY_PRECIOUS at
            // once.
            return isCompleted(Challenge.MY_PRECIOUS);
        }

        /// <summary>
        /// A player who has completed any challenge no longer meets extra snails at low levels.
        /// </summary>
        public static bool isSkilledPlayer()
        {
            // The scan runs in enum order and stops at the first completed challenge. Each read
            // also runs the checksum comparison.
            for (int i = 0; i < ENTRIES[CHALLENGES]; i++)
            {
                if (isCompleted((Challenge)i))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The starting dog comes with its collar once the dog has bitten the king.
        /// </summary>
        public static bool isWoofsCollar()
        {
            // This reads the DOG_WHISPERER bit, the challenge the comment above describes.
            return isCompleted(Challenge.DOG_WHISPERER);
        }

        public static string getWarrior()
        {
            // This is null until setWarrior is called, and again after initialize.
            return Achievements.warrior;
        }

        public static void setWarrior(string warrior)
        {
            // Each call replaces the previous id. Passing null forgets the target.
            Achievements.warrior = warrior;
        }

        //==========================
        // Tutorials
        //==========================

        public static string getTutorialDesc(Tutorial tutorial)
        {
            // The enum value indexes TUTORIAL_DESCS, which must therefore list one description per
            // tutorial in enum order.
            return Localization.getString(StrCat.TutorialDescs, TUTORIAL_DESCS[(int)tutorial]);
        }

        /// <summary>
        /// The first tutorial after the given one that has not been seen, or UNDEFINED, so Escape
        /// walks the player through the rest of the dog's tutorials.
        /// </summary>
        public static Tutorial getNextTutorial(Tutorial tutorial)
        {
            // The search starts after the given tutorial, so earlier unseen tips are not
            // revisited. With UNDEFINED (-1) it starts at 0, the dog's first tip.
            for (int i = (int)tutorial + 1; i < ENTRIES[TUTORIALS]; i++)
            {
                if (!isCompleted((Tutorial)i))
                {
                    return (Tutorial)i;
                }
            }
            // This is returned when every later tutorial has been seen, which ends the walk.
            return Tutorial.UNDEFINED;
        }

        /// <summary>
        /// Lets the tutorial dog show every tutorial again; THE_INTERFACE_DOG stays completed.
        /// </summary>
        public static void resetTutorials()
        {
            // Words and checksums are both set to 0 directly rather than through setBit, and they
            // agree because checksum(0) is 0. There is no save request; the change is stored by
            // the next save.
            for (int i = 0; i < Achievements.values[TUTORIALS].Length; i++)
            {
                Achievements.values[TUTORIALS][i] = 0;
                Achievements.checksums[TUTORIALS][i] = 0;
            }
        }

        /// <summary>
        /// Completes THE_INTERFACE_DOG once every tutorial has been seen.
        /// </summary>
        public static void checkInterfaceDog()
        {
            // The loop covers every tutorial, including GAIN_HERITAGE, and the first unseen one
            // ends the check.
            for (int i = 0; i < ENTRIES[TUTORIALS]; i++)
            {
                if (!isCompleted((Tutorial)i))
                {
                    return;
                }
            }
            // This line is reached on each call once all tutorials are seen, and setBit keeps the
            // repeats silent.
            setCompleted(Heritage.THE_INTERFACE_DOG, true, true);
        }

        //==========================
        // Schematics
        //==========================

        /// <summary>
        /// Materials in the order tithril, bearskin, flexweave, hardwood, scrap; the wizard staff
        /// also takes one soul gem. The statistic is the item's crafting counter, the heritage the
        /// crafting group it belongs to.
        /// </summary>
        private static void initStaticData()
        {
            // The rows must follow Schematic order, because getSchemaData indexes by enum value.
            // For example, the Fine Flail row costs 3 tithril, 0 bearskin, 0 flexweave, 1 hardwood
            // and 2 scrap.
            SCHEMATA = new SchemaData[] {
                new SchemaData("Fine Dagger", 2, 0, 0, 1, 0, Heritage.SWORDS_N_STUFF, Schematic.FINE_DAGGER, Statistic.DAGGERS_CRAFTED),
                new SchemaData("Fine Talon", 3, 0, 0, 1, 0, Heritage.SWORDS_N_STUFF, Schematic.FINE_TALON, Statistic.TALONS_CRAFTED),
                new SchemaData("Fine Sword", 4, 0, 0, 1, 0, Heritage.SWORDS_N_STUFF, Schematic.FINE_SWORD, Statistic.SWORDS_CRAFTED),
                new SchemaData("Fine Claw", 3, 1, 0, 0, 0, Heritage.SWORDS_N_STUFF, Schematic.FINE_CLAW, Statistic.CLAWS_CRAFTED),
                new SchemaData("Fine Axe", 3, 0, 0, 2, 0, Heritage.JUST_SMASHING, Schematic.FINE_AXE, Statistic.AXES_CRAFTED),
                new SchemaData("Fine Flail", 3, 0, 0, 1, 2, Heritage.JUST_SMASHING, Schematic.FINE_FLAIL, Statistic.FLAILS_CRAFTED),
                new SchemaData("Fine Mace", 4, 0, 0, 1, 0, Heritage.JUST_SMASHING, Schematic.FINE_MACE, Statistic.MACES_CRAFTED),
                new SchemaData("Fine Hammer", 5, 0, 0, 1, 0, Heritage.JUST_SMASHING, Schematic.FINE_HAMMER, Statistic.HAMMERS_CRAFTED),
                new SchemaData("Fine Staff", 0, 0, 1, 3, 0, Heritage.HEAVY_HITTERS, Schematic.FINE_STAFF, Statistic.FINE_STAFFS_CRAFTED),
                new SchemaData("Wizard Staff", 0, 0, 1, 3, 0, Heritage.HEAVY_HITTERS, Schematic.WIZARD_STAFF, Statistic.WIZARD_STAFFS_CRAFTED),
                new SchemaData("Fine Mangler", 6, 0, 0, 2, 0, Heritage.HEAVY_HITTERS, Schematic.FINE_MANGLER, Statistic.MANGLERS_CRAFTED),
                new SchemaData("Fine Chopper", 5, 0, 0, 3, 0, Heritage.HEAVY_HITTERS, Schematic.FINE_CHOPPER, Statistic.CHOPPERS_CRAFTED),
                new SchemaData("Fine Crusher", 6, 0, 0, 2, 2, Heritage.HEAVY_HITTERS, Schematic.FINE_CRUSHER, Statistic.CRUSHERS_CRAFTED),
                new SchemaData("Fine Digger", 4, 0, 0, 3, 0, Heritage.HEAVY_HITTERS, Schematic.FINE_DIGGER, Statistic.DIGGERS_CRAFTED),
                new SchemaData("Fine Spear", 2, 0, 0, 4, 0, Heritage.HEAVY_HITTERS, Schematic.FINE_SPEAR, Statistic.SPEARS_CRAFTED),
                new SchemaData("Fine Hatchet", 2, 0, 0, 1, 0, Heritage.FLYING_TITHRIL, Schematic.FINE_HATCHET, Statistic.HATCHETS_CRAFTED),
                new SchemaData("Fine Throwing Knife", 1, 0, 0, 0, 0, Heritage.FLYING_TITHRIL, Schematic.FINE_THROWING_KNIFE, Statistic.THROWING_KNIFES_CRAFTED),
                new SchemaData("Fine Throwing Star", 1, 0, 0, 0, 1, Heritage.FLYING_TITHRIL, Schematic.FINE_THROWING_STAR, Statistic.THROWING_STARS_CRAFTED),
                new SchemaData("Fine Bow", 0, 0, 1, 3, 0, Heritage.COMPLEX_TENSION, Schematic.FINE_BOW, Statistic.BOWS_CRAFTED),
                new SchemaData("Fine Recurve", 0, 0, 2, 4, 0, Heritage.COMPLEX_TENSION, Schematic.FINE_RECURVE, Statistic.RECURVES_CRAFTED),
                new SchemaData("Fine Crossbow", 2, 0, 1, 3, 0, Heritage.COMPLEX_TENSION, Schematic.FINE_CROSSBOW, Statistic.CROSSBOWS_CRAFTED),
                new SchemaData("Fine Repeater", 3, 0, 2, 3, 0, Heritage.COMPLEX_TENSION, Schematic.FINE_REPEATER, Statistic.REPEATERS_CRAFTED),
                new SchemaData("Fine Buckler", 0, 1, 0, 2, 0, Heritage.SOLID_PROTECTION, Schematic.FINE_BUCKLER, Statistic.BUCKLERS_CRAFTED),
                new SchemaData("Fine Target", 1, 1, 0, 3, 0, Heritage.SOLID_PROTECTION, Schematic.FINE_TARGET, Statistic.TARGETS_CRAFTED),
                new SchemaData("Fine Shield", 3, 0, 0, 2, 0, Heritage.SOLID_PROTECTION, Schematic.FINE_SHIELD, Statistic.SHIELDS_CRAFTED),
                new SchemaData("Fine Barrier", 5, 0, 0, 3, 0, Heritage.SOLID_PROTECTION, Schematic.FINE_BARRIER, Statistic.BARRIERS_CRAFTED),
                new SchemaData("Fine Padded Cap", 0, 0, 2, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_PADDED_CAP, Statistic.PADDED_CAPS_CRAFTED),
                new SchemaData("Fine Leather Cap", 0, 2, 0, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_LEATHER_CAP, Statistic.LEATHER_CAPS_CRAFTED),
                new SchemaData("Fine Studded Cap", 1, 2, 0, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_STUDDED_CAP, Statistic.STUDDED_CAPS_CRAFTED),
                new SchemaData("Fine Plate Cap", 3, 0, 1, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_PLATE_CAP, Statistic.PLATE_CAPS_CRAFTED),
                new SchemaData("Fine Leather Helm", 0, 3, 0, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_LEATHER_HELM, Statistic.LEATHER_HELMS_CRAFTED),
                new SchemaData("Fine Studded Helm", 1, 3, 0, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_STUDDED_HELM, Statistic.STUDDED_HELMS_CRAFTED),
                new SchemaData("Fine Chain Helm", 2, 0, 1, 0, 2, Heritage.HARDENED_SKULL, Schematic.FINE_CHAIN_HELM, Statistic.CHAIN_HELMS_CRAFTED),
                new SchemaData("Fine Plate Helm", 4, 0, 1, 0, 0, Heritage.HARDENED_SKULL, Schematic.FINE_PLATE_HELM, Statistic.PLATE_HELMS_CRAFTED),
                new SchemaData("Fine Padded Armour", 0, 0, 4, 0, 0, Heritage.SMART_CLOTHING, Schematic.FINE_PADDED_ARMOUR, Statistic.PADDED_ARMOURS_CRAFTED),
                new SchemaData("Fine Leather Armour", 0, 4, 0, 0, 0, Heritage.SMART_CLOTHING, Schematic.FINE_LEATHER_ARMOUR, Statistic.LEATHER_ARMOURS_CRAFTED),
                new SchemaData("Fine Studded Armour", 2, 4, 0, 0, 0, Heritage.SMART_CLOTHING, Schematic.FINE_STUDDED_ARMOUR, Statistic.STUDDED_ARMOURS_CRAFTED),
                new SchemaData("Fine Chain Armour", 4, 0, 2, 0, 4, Heritage.SMART_CLOTHING, Schematic.FINE_CHAIN_ARMOUR, Statistic.CHAIN_ARMOURS_CRAFTED),
                new SchemaData("Fine Plate Armour", 8, 0, 2, 0, 0, Heritage.SMART_CLOTHING, Schematic.FINE_PLATE_ARMOUR, Statistic.PLATE_ARMOURS_CRAFTED),
                new SchemaData("Fine Padded Spaulders", 0, 0, 2, 0, 0, Heritage.CRY_ON_MY_SHOULDER, Schematic.FINE_PADDED_SPAULDERS, Statistic.PADDED_SPAULDERS_CRAFTED),
                new SchemaData("Fine Leather Spaulders", 0, 2, 0, 0, 0, Heritage.CRY_ON_MY_SHOULDER, Schematic.FINE_LEATHER_SPAULDERS, Statistic.LEATHER_SPAULDERS_CRAFTED),
                new SchemaData("Fine Studded Spaulders", 1, 2, 0, 0, 0, Heritage.CRY_ON_MY_SHOULDER, Schematic.FINE_STUDDED_SPAULDERS, Statistic.STUDDED_SPAULDERS_CRAFTED),
                new SchemaData("Fine Chain Spaulders", 2, 0, 0, 0, 2, Heritage.CRY_ON_MY_SHOULDER, Schematic.FINE_CHAIN_SPAULDERS, Statistic.CHAIN_SPAULDERS_CRAFTED),
                new SchemaData("Fine Plate Spaulders", 3, 0, 1, 0, 0, Heritage.CRY_ON_MY_SHOULDER, Schematic.FINE_PLATE_SPAULDERS, Statistic.PLATE_SPAULDERS_CRAFTED),
                new SchemaData("Fine Padded Vambraces", 0, 0, 2, 0, 0, Heritage.BRACE_FOR_IMPACT, Schematic.FINE_PADDED_VAMBRACES, Statistic.PADDED_VAMBRACES_CRAFTED),
                new SchemaData("Fine Leather Vambraces", 0, 2, 0, 0, 0, Heritage.BRACE_FOR_IMPACT, Schematic.FINE_LEATHER_VAMBRACES, Statistic.LEATHER_VAMBRACES_CRAFTED),
                new SchemaData("Fine Studded Vambraces", 1, 2, 0, 0, 0, Heritage.BRACE_FOR_IMPACT, Schematic.FINE_STUDDED_VAMBRACES, Statistic.STUDDED_VAMBRACES_CRAFTED),
                new SchemaData("Fine Chain Vambraces", 2, 0, 0, 0, 2, Heritage.BRACE_FOR_IMPACT, Schematic.FINE_CHAIN_VAMBRACES, Statistic.CHAIN_VAMBRACES_CRAFTED),
                new SchemaData("Fine Plate Vambraces", 3, 0, 1, 0, 0, Heritage.BRACE_FOR_IMPACT, Schematic.FINE_PLATE_VAMBRACES, Statistic.PLATE_VAMBRACES_CRAFTED),
                new SchemaData("Fine Padded Gloves", 0, 0, 2, 0, 0, Heritage.HAIRY_HANDGUARDS, Schematic.FINE_PADDED_GLOVES, Statistic.PADDED_GLOVES_CRAFTED),
                new SchemaData("Fine Leather Gloves", 0, 2, 0, 0, 0, Heritage.HAIRY_HANDGUARDS, Schematic.FINE_LEATHER_GLOVES, Statistic.LEATHER_GLOVES_CRAFTED),
                new SchemaData("Fine Studded Gloves", 1, 2, 0, 0, 0, Heritage.HAIRY_HANDGUARDS, Schematic.FINE_STUDDED_GLOVES, Statistic.STUDDED_GLOVES_CRAFTED),
                new SchemaData("Fine Chain Gloves", 2, 0, 0, 0, 2, Heritage.HAIRY_HANDGUARDS, Schematic.FINE_CHAIN_GLOVES, Statistic.CHAIN_GLOVES_CRAFTED),
                new SchemaData("Fine Plate Gauntlets", 3, 0, 1, 0, 0, Heritage.HAIRY_HANDGUARDS, Schematic.FINE_PLATE_GAUNTLETS, Statistic.PLATE_GAUNTLETS_CRAFTED),
                new SchemaData("Fine Padded Boots", 0, 0, 2, 0, 0, Heritage.DONT_TREAD_ON_ME, Schematic.FINE_PADDED_BOOTS, Statistic.PADDED_BOOTS_CRAFTED),
                new SchemaData("Fine Leather Boots", 0, 2, 0, 0, 0, Heritage.DONT_TREAD_ON_ME, Schematic.FINE_LEATHER_BOOTS, Statistic.LEATHER_BOOTS_CRAFTED),
                new SchemaData("Fine Studded Boots", 1, 2, 0, 0, 0, Heritage.DONT_TREAD_ON_ME, Schematic.FINE_STUDDED_BOOTS, Statistic.STUDDED_BOOTS_CRAFTED),
                new SchemaData("Fine Chain Boots", 2, 0, 0, 0, 2, Heritage.DONT_TREAD_ON_ME, Schematic.FINE_CHAIN_BOOTS, Statistic.CHAIN_BOOTS_CRAFTED),
                new SchemaData("Fine Plate Sabatons", 3, 0, 1, 0, 0, Heritage.DONT_TREAD_ON_ME, Schematic.FINE_PLATE_SABATONS, Statistic.PLATE_SABATONS_CRAFTED)
            };
        }

        public static SchemaData getSchemaData(Schematic schematic)
        {
            // Every other member reaches the recipes through this method, so none of them sees
            // SCHEMATA as null.
            if (SCHEMATA == null)
            {
                initStaticData();
            }
            // The enum value is the row index. UNDEFINED would index -1 and throw.
            return SCHEMATA[(int)schematic];
        }

        /// <summary>
        /// The schematic that crafts the named item, or UNDEFINED.
        /// </summary>
        public static Schematic getSchematic(string name)
        {
            // This is a linear search over all recipes, and the first call also builds SCHEMATA.
            for (int i = 0; i < ENTRIES[SCHEMATICS]; i++)
            {
                // The comparison is an exact match of the recipe's unlocalized name with the given
                // name.
                if (getSchemaData((Schematic)i).name.CompareTo(name) == 0)
                {
                    return (Schematic)i;
                }
            }
            return Schematic.UNDEFINED;
        }

        /// <summary>
        /// A random schematic not learned yet, or UNDEFINED once all are known.
        /// </summary>
        public static Schematic getUnknownSchematic()
        {
            // The list collects every schematic whose bit is clear, in enum order.
            List<Schematic> unknown = new List<Schematic>();
            for (int i = 0; i < ENTRIES[SCHEMATICS]; i++)
            {
                // The bit is read directly, and the checksum comparison runs for each schematic.
                if (!getBit(SCHEMATICS, i))
                {
                    unknown.Add((Schematic)i);
                }
            }
            // This catches the case where every schematic is known; RNG.random is then not called
            // at all.
            if (unknown.Count == 0)
            {
                return Schematic.UNDEFINED;
            }
            // RNG.random only ever receives a positive count here, because the empty case returned
            // above.
            return unknown[RNG.random(unknown.Count)];
        }

        /// <summary>
        /// The workshop's offer for one list: an identified sample of each learned schematic, in a
        /// grid the size of the loot window.
        /// </summary>
        public static ItemArray getCraftables(Craftable craftable)
        {
            // The 12 by 3 grid matches the workshop grid described for CRAFTABLES.
            ItemArray itemArray = new ItemArray(12, 3);
            for (int i = 0; i < ENTRIES[SCHEMATICS]; i++)
            {
                // CRAFTABLES is indexed in Schematic order and must have one entry per schematic.
                // Unlearned schematics are left out of the offer.
                if (CRAFTABLES[i] == craftable && getBit(SCHEMATICS, i))
                {
                    // The sample is created by the recipe's name, the same way craftItem creates
                    // the real item.
                    Item item = Item.createItem(getSchemaData((Schematic)i).name, true);
                    // The sample is identified so the player sees what the recipe makes.
                    item.setIdentified(true);
                    itemArray.addItem(item);
                }
            }
            // The items are sorted after all of them have been added, so the grid order is left to
            // sortItems.
            itemArray.sortItems();
            return itemArray;
        }

        /// <summary>
        /// Takes the recipe's materials from the stored ones and returns a new identified item,
        /// counting it in its crafting statistic. Returns null, with the message, when the stored
        /// materials do not cover the recipe; the sample item stays in the workshop either way.
        /// </summary>
        public static Item craftItem(Item item)
        {
            // The workshop sample carries the recipe's name, and that name maps it back to its
            // Schematic.
            Schematic schematic = getSchematic(item.getName());
            if (schematic == Schematic.UNDEFINED)
            {
                // A name that matches no recipe gives null without a message.
                return null;
            }
            SchemaData data = getSchemaData(schematic);
            // Only the wizard staff needs a soul gem, which is taken from SOULS_STORED.
            int soul = ((schematic == Schematic.WIZARD_STAFF) ? 1 : 0);
            Statistic[] stores = { Statistic.TITHRIL_STORED, Statistic.BEARSKIN_STORED, Statistic.FLEXWEAVE_STORED, Statistic.HARDWOOD_STORED, Statistic.SCRAP_STORED, Statistic.SOULS_STORED };
            // This array runs parallel to stores: mats[i] is taken from stores[i].
            int[] mats = { data.tithril, data.bearskin, data.flexweave, data.hardwood, data.scrap, soul };
            // All six stores are checked before any is charged, so a shortfall leaves every store
            // untouched. For example, a Fine Flail with only 2 tithril stored fails on the first
            // store, and nothing is taken.
            for (int i = 0; i < stores.Length; i++)
            {
                if (Statistics.get(stores[i]) < mats[i])
                {
                    // The message names the item; nothing else changes.
                    Localization.printDontHaveMaterialsString(item);
                    return null;
                }
            }
            for (int i = 0; i < stores.Length; i++)
            {
                // Zero amounts are skipped, so most recipes touch only a few stores.
                if (mats[i] > 0)
                {
                    // A negative increment subtracts the recipe's amount from the store.
                    Statistics.inc(stores[i], -mats[i]);
                }
            }
            // A new item is created, so the sample stays in the workshop grid.
            Item crafted = Item.createItem(data.name, true);
            crafted.setIdentified(true);
            // Both the overall counter and the recipe's own counter are increased.
            Statistics.inc(Statistic.ITEMS_CRAFTED);
            Statistics.inc(data.statistic);
            // The item is only returned; placing it is left to the caller.
            return crafted;
        }

        //==========================
        // Steam
        //==========================

        /// <summary>
        /// Joins the local heritages and challenges with the Steam achievements of the same names
        /// through Main.Rogue: what only Steam has is completed here, what only this store has is
        /// set on Steam. The merged store is then saved.
        /// </summary>
        public static void mergeSteamAchievements()
        {
            // This counts only entries taken from Steam, not those pushed to it.
            int merged = 0;
            for (int i = 0; i < ENTRIES[HERITAGES]; i++)
            {
                Heritage heritage = (Heritage)i;
                // Each heritage is looked up on Steam by its enum name.
                bool steam = Singletons.client.getAchievement(heritage.ToString());
                // Set on Steam but not here: the heritage is completed with print false, so there
                // is no message and no save per entry.
                if (steam && !isCompleted(heritage, false))
                {
                    // setCompleted also calls setAchievement for the changed entry, repeating what
                    // Steam already holds.
                    setCompleted(heritage, true, false);
                    merged++;
                }
                else if (!steam && isCompleted(heritage, false))
                {
                    // Set here but not on Steam: the entry is pushed to Steam and not counted.
                    Singletons.client.setAchievement(heritage.ToString(), true);
                }
            }
            for (int i = 0; i < ENTRIES[CHALLENGES]; i++)
            {
                Challenge challenge = (Challenge)i;
                // Challenges are matched by their enum names in the same way.
                bool steam = Singletons.client.getAchievement(challenge.ToString());
                if (steam && !isCompleted(challenge))
                {
                    // print false again defers the save to the end.
                    setCompleted(challenge, true, false);
                    merged++;
                }
                else if (!steam && isCompleted(challenge))
                {
                    Singletons.client.setAchievement(challenge.ToString(), true);
                }
            }
            // The count covers both kinds. For example, two heritages and one challenge taken from
            // Steam print 3.
            Singletons.combatLog.println(Localization.getString(StrCat.Achievements, "%d achievements were merged from Steam.", merged), false);
            // One save covers the whole merge, since every per-entry call passed print false.
            Singletons.client.handleGUIEvent(GUIEvent.SaveAchievements);
        }

        /// <summary>
        /// Each line of the "olddatalist" reply names one completed heritage or challenge by its
        /// enum name, e.g. "WIZARD_STAFF"; blank and unknown lines are skipped. Completes them
        /// here and on Steam, then marks the old data as merged so it is not asked for again.
        /// </summary>
        public static void mergePreSteamAchievements(string[] lines)
        {
            // This counts only entries that were newly completed here.
            int merged = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                // Trimming strips spaces and line ends, so "WIZARD_STAFF\r" still matches.
                string line = lines[i].Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Heritage heritage;
                Challenge challenge;
                // Enum.TryParse is case-sensitive here and also parses numeric strings. IsDefined
                // keeps only values that name a member, and UNDEFINED is refused. A name found in
                // both enums is taken as a heritage.
                if (Enum.TryParse(line, out heritage) && Enum.IsDefined(typeof(Heritage), heritage) && heritage != Heritage.UNDEFINED)
                {
                    // Entries that are already completed are neither counted nor set again.
                    if (!isCompleted(heritage, false))
                    {
                        // setCompleted also sets the Steam achievement of the same name, which
                        // completes the entry there too.
                        setCompleted(heritage, true, false);
                        merged++;
                    }
                }
                else if (Enum.TryParse(line, out challenge) && Enum.IsDefined(typeof(Challenge), challenge) && challenge != Challenge.UNDEFINED)
                {
                    if (!isCompleted(challenge))
                    {
                        // As for heritages, print false leaves the save to the end.
                        setCompleted(challenge, true, false);
                        merged++;
                    }
                }
            }
            // This is set after the loop whether or not any line matched, so even an empty reply
            // ends the old-data requests.
            Singletons.client.setAchievement(OLD_DATA_MERGED, true);
            // %d is the number of entries newly completed from the reply.
            Singletons.combatLog.println(Localization.getString(StrCat.Achievements, "%d achievements were merged from your old account.", merged), false);
            // One save covers the whole merge.
            Singletons.client.handleGUIEvent(GUIEvent.SaveAchievements);
        }
    }

}
