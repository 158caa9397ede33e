/*
 * Keeps the list of timed effects on one creature, along with a static table that gives each
 * effect type a name, indexed by an integer id. Type ids fall into contiguous ranges, and the
 * static predicates sort an id into a category by those ranges. addEffect uses the predicates to
 * pass the id to one of the category add methods. Each add method either merges into an existing
 * effect of the same type or appends a new Effect. It then raises EFFECTS_CHANGED_EVENT on the
 * creature, and a new effect usually also triggers checkChallenges. The stat, resistance and
 * modifier getters read the list each time they are called. Expired entries are removed through
 * removeEffect, and the list is saved to and read from XML through toXMLTree and fromXMLNode.
 */
using System;
using System.Collections.Generic;
using Jaldalin.XML;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic.Creatures {
    /// <summary>
    /// Each instance refers to one creature. Every add, remove and duration change acts on that
    /// creature, and on the shared DATA table, which initStaticData fills.
    /// </summary>
    public class Effects : Extensible {
        /// <summary>
        /// Inclusive bounds of each category range; the category tests compare ids against these
        /// pairs, so a new id must sit inside the right range, and the bounds, the id constants and
        /// the DATA entries must all be shifted together.
        /// </summary>
        public const int FIRST_MISC              =  0;
        public const int LAST_MISC               =  0;
        /// <summary>
        /// Magic runs from 1 to 13 and curses from 14 to 23; isMagicEffect also adds three status
        /// ids, so the magic category is wider than this range.
        /// </summary>
        public const int FIRST_MAGIC             =  1;
        public const int LAST_MAGIC              = 13;
        public const int FIRST_CURSE             = 14;
        public const int LAST_CURSE              = 23;
        public const int FIRST_POISON            = 24;
        public const int LAST_POISON             = 34;
        public const int FIRST_DISEASE           = 35;
        public const int LAST_DISEASE            = 43;
        /// <summary>
        /// Status is the largest range, from 44 to 73, and includes the talent ids 70 to 73;
        /// WOUNDED (82) lies past LAST_BONUS and is added to the status category by explicit checks
        /// rather than by this range.
        /// </summary>
        public const int FIRST_STATUS            = 44;
        public const int LAST_STATUS             = 73;
        /// <summary>
        /// Damage (74 to 77) and bonus (78 to 81) entries stack as separate Effects instead of
        /// merging, up to five of each id, so their counts feed the stat getters directly.
        /// </summary>
        public const int FIRST_DAMAGE            = 74;
        public const int LAST_DAMAGE             = 77;
        public const int FIRST_BONUS             = 78;
        public const int LAST_BONUS              = 81;

        /// <summary>
        /// Each id is also the index of its entry in DATA, so the order here and the order of
        /// entries in initStaticData must match one for one.
        /// </summary>
        public const int OOGLED                  =  0;
        public const int DIVINE_GRACE            =  1;
        public const int DIVINE_MIGHT            =  2;
        public const int DIVINE_REACH            =  3;
        public const int DIVINE_SHIELD           =  4;
        public const int RENEWING_TOUCH          =  5;
        public const int AMPLIFY_MAGIC           =  6;
        public const int ENLARGE_ORB             =  7;
        public const int ILLUMINATION            =  8;
        public const int MAGE_ARMOUR             =  9;
        public const int MIRROR_IMAGE            = 10;
        public const int CAPTURE_SOUL            = 11;
        public const int DEMONIC_VISAGE          = 12;
        public const int ENSLAVE_DAEMON          = 13;
        public const int CURSE_OF_AGONY          = 14;
        public const int CURSE_OF_ENVY           = 15;
        public const int CURSE_OF_GLUTTONY       = 16;
        public const int CURSE_OF_GREED          = 17;
        public const int CURSE_OF_HUNGER         = 18;
        public const int CURSE_OF_LUST           = 19;
        public const int CURSE_OF_PRIDE          = 20;
        public const int CURSE_OF_SLOTH          = 21;
        public const int CURSE_OF_THIRST         = 22;
        public const int CURSE_OF_WRATH          = 23;
        public const int BLINDING_POISON         = 24;
        public const int CHARMING_POISON         = 25;
        public const int CONFUSING_POISON        = 26;
        public const int DEADLY_POISON           = 27;
        public const int DEAFENING_POISON        = 28;
        public const int DRAINING_POISON         = 29;
        public const int LEECHING_POISON         = 30;
        public const int PARALYTIC_POISON        = 31;
        public const int SILENCING_POISON        = 32;
        public const int SLEEPING_POISON         = 33;
        public const int SLOWING_POISON          = 34;
        public const int ACHING_MUSCLE           = 35;
        public const int BLOODY_FLUX             = 36;
        public const int BONE_PLAGUE             = 37;
        public const int BURNING_LUNG            = 38;
        public const int DUNGEON_FEVER           = 39;
        public const int ITCHING_GROIN           = 40;
        public const int PUTRID_BREATH           = 41;
        public const int SWOLLEN_JOINT           = 42;
        public const int ROTTING_FLESH           = 43;
        /// <summary>
        /// Ids from AFRAID to BESTIAL go through addStatusEffect, where most have an immunity check
        /// and a sound of their own.
        /// </summary>
        public const int AFRAID                  = 44;
        public const int ASLEEP                  = 45;
        public const int BLINDED                 = 46;
        public const int CHARMED                 = 47;
        public const int CHILLED                 = 48;
        public const int CONFUSED                = 49;
        public const int DEAFENED                = 50;
        public const int ENERGISED               = 51;
        public const int ENVIOUS                 = 52;
        public const int FRENZIED                = 53;
        public const int GREEDY                  = 54;
        public const int HASTENED                = 55;
        public const int INSIGHTFUL              = 56;
        public const int INVISIBLE               = 57;
        public const int LEVITATED               = 58;
        public const int LUSTFUL                 = 59;
        public const int ON_FIRE                 = 60;
        public const int PARALYSED               = 61;
        public const int POLYMORPHED             = 62;
        public const int RECKLESS                = 63;
        public const int SHOCKED                 = 64;
        public const int SILENCED                = 65;
        public const int SLOWED                  = 66;
        public const int STUNNED                 = 67;
        public const int VITALISED               = 68;
        public const int REVITALISED             = 69;
        /// <summary>
        /// LITERATE to BESTIAL form the talent sub-range used by isTalentEffect; a new one is
        /// refused once the creature knows MAX_TALENTS talents.
        /// </summary>
        public const int LITERATE                = 70;
        public const int INFORMED                = 71;
        public const int FEARLESS                = 72;
        public const int BESTIAL                 = 73;
        /// <summary>
        /// Each stat has one damage id and one bonus id; getStrength, getAgility, getStamina and
        /// getCharisma subtract the damage count from the bonus count.
        /// </summary>
        public const int STRENGTH_DAMAGE         = 74;
        public const int AGILITY_DAMAGE          = 75;
        public const int STAMINA_DAMAGE          = 76;
        public const int CHARISMA_DAMAGE         = 77;
        public const int STRENGTH_BONUS          = 78;
        public const int AGILITY_BONUS           = 79;
        public const int STAMINA_BONUS           = 80;
        public const int CHARISMA_BONUS          = 81;
        /// <summary>
        /// WOUNDED is outside every FIRST/LAST pair, so isStatusEffect and getRemoveString name it
        /// explicitly.
        /// </summary>
        public const int WOUNDED                 = 82;

        /// <summary>
        /// Event ids passed to CreatureEvent. EFFECTS_CHANGED_EVENT follows each add, merge and
        /// removal of an effect. TALENT_FORGOTTEN_EVENT follows only the removal of a talent effect
        /// from the player by index.
        /// </summary>
        private const int EFFECTS_CHANGED_EVENT                 = 19;
        private const int TALENT_FORGOTTEN_EVENT            = 24;
        /// <summary>
        /// Limit on known talents, compared against creature.getNumberOfKnownTalents before a new
        /// talent effect is added.
        /// </summary>
        private const int MAX_TALENTS            = 10;
        /// <summary>
        /// Duration sentinel. When an incoming duration equals this value, a merge sets the
        /// existing effect to it instead of adding the two durations together.
        /// </summary>
        private const int PERMANENT_EFFECT       = 6000;
        /// <summary>
        /// Talent flags passed to creature.isTalentKnown. SILENT_CAST_TALENT cancels the deafening
        /// and silencing penalties in getSpellHitModifier, and STRONG_WILL_TALENT halves mental
        /// status durations in addStatusEffect.
        /// </summary>
        private const long SILENT_CAST_TALENT         = 131072L;
        private const long STRONG_WILL_TALENT      = 4194304L;

        /// <summary>
        /// Count of DATA entries. It stays 0 until initStaticData runs, so until then the
        /// range-checked getters return null and getEffectByName returns -1.
        /// </summary>
        public static int ENTRIES;

        /// <summary>
        /// Type table shared by all instances and indexed by effect id.
        /// </summary>
        private static EffectData[] DATA;
        /// <summary>
        /// Active effects in the order they were added. New entries are appended, so lower indexes
        /// are older, which decides what findEffect and the backwards find methods return.
        /// </summary>
        private List<Effect> effects;
        /// <summary>
        /// Creature that receives the events, health changes, sounds and log lines that the add and
        /// remove methods produce.
        /// </summary>
        private Creature creature;

        /// <summary>
        /// Fills the static type table; addStatusEffect indexes DATA directly, so this must have
        /// run before effects are added. The second argument of each entry is a string category:
        /// spells use SpellNames, curses CurseNames, poisons PoisonNames, diseases DiseaseNames,
        /// and the rest EffectNames.
        /// </summary>
        public static void initStaticData() {
            EffectData[] data = {
                /* Entry  0 */ new EffectData("Oogled", StrCat.EffectNames),
                /* Entry  1 */ new EffectData("Divine Grace", StrCat.SpellNames),
                /* Entry  2 */ new EffectData("Divine Might", StrCat.SpellNames),
                /* Entry  3 */ new EffectData("Divine Reach", StrCat.SpellNames),
                /* Entry  4 */ new EffectData("Divine Shield", StrCat.SpellNames),
                /* Entry  5 */ new EffectData("Renewing Touch", StrCat.SpellNames),
                /* Entry  6 */ new EffectData("Amplify Magic", StrCat.SpellNames),
                /* Entry  7 */ new EffectData("Enlarge Orb", StrCat.SpellNames),
                /* Entry  8 */ new EffectData("Illumination", StrCat.SpellNames),
                /* Entry  9 */ new EffectData("Mage Armour", StrCat.SpellNames),
                /* Entry 10 */ new EffectData("Mirror Image", StrCat.SpellNames),
                /* Entry 11 */ new EffectData("Capture Soul", StrCat.SpellNames),
                /* Entry 12 */ new EffectData("Demonic Visage", StrCat.SpellNames),
                /* Entry 13 */ new EffectData("Enslave Daemon", StrCat.SpellNames),
                /* Entry 14 */ new EffectData("Curse of Agony", StrCat.CurseNames),
                /* Entry 15 */ new EffectData("Curse of Envy", StrCat.CurseNames),
                /* Entry 16 */ new EffectData("Curse of Gluttony", StrCat.CurseNames),
                /* Entry 17 */ new EffectData("Curse of Greed", StrCat.CurseNames),
                /* Entry 18 */ new EffectData("Curse of Hunger", StrCat.CurseNames),
                /* Entry 19 */ new EffectData("Curse of Lust", StrCat.CurseNames),
                /* Entry 20 */ new EffectData("Curse of Pride", StrCat.CurseNames),
                /* Entry 21 */ new EffectData("Curse of Sloth", StrCat.CurseNames),
                /* Entry 22 */ new EffectData("Curse of Thirst", StrCat.CurseNames),
                /* Entry 23 */ new EffectData("Curse of Wrath", StrCat.CurseNames),
                /* Entry 24 */ new EffectData("Blinding Poison", StrCat.PoisonNames),
                /* Entry 25 */ new EffectData("Charming Poison", StrCat.PoisonNames),
                /* Entry 26 */ new EffectData("Confusing Poison", StrCat.PoisonNames),
                /* Entry 27 */ new EffectData("Deadly Poison", StrCat.PoisonNames),
                /* Entry 28 */ new EffectData("Deafening Poison", StrCat.PoisonNames),
                /* Entry 29 */ new EffectData("Draining Poison", StrCat.PoisonNames),
                /* Entry 30 */ new EffectData("Leeching Poison", StrCat.PoisonNames),
                /* Entry 31 */ new EffectData("Paralytic Poison", StrCat.PoisonNames),
                /* Entry 32 */ new EffectData("Silencing Poison", StrCat.PoisonNames),
                /* Entry 33 */ new EffectData("Sleeping Poison", StrCat.PoisonNames),
                /* Entry 34 */ new EffectData("Slowing Poison", StrCat.PoisonNames),
                /* Entry 35 */ new EffectData("Aching Muscle", StrCat.DiseaseNames),
                /* Entry 36 */ new EffectData("Bloody Flux", StrCat.DiseaseNames),
                /* Entry 37 */ new EffectData("Bone Plague", StrCat.DiseaseNames),
                /* Entry 38 */ new EffectData("Burning Lung", StrCat.DiseaseNames),
                /* Entry 39 */ new EffectData("Dungeon Fever", StrCat.DiseaseNames),
                /* Entry 40 */ new EffectData("Itching Groin", StrCat.DiseaseNames),
                /* Entry 41 */ new EffectData("Putrid Breath", StrCat.DiseaseNames),
                /* Entry 42 */ new EffectData("Swollen Joint", StrCat.DiseaseNames),
                /* Entry 43 */ new EffectData("Rotting Flesh", StrCat.DiseaseNames),
                /* Entry 44 */ new EffectData("Afraid", StrCat.EffectNames),
                /* Entry 45 */ new EffectData("Asleep", StrCat.EffectNames),
                /* Entry 46 */ new EffectData("Blinded", StrCat.EffectNames),
                /* Entry 47 */ new EffectData("Charmed", StrCat.EffectNames),
                /* Entry 48 */ new EffectData("Chilled", StrCat.EffectNames),
                /* Entry 49 */ new EffectData("Confused", StrCat.EffectNames),
                /* Entry 50 */ new EffectData("Deafened", StrCat.EffectNames),
                /* Entry 51 */ new EffectData("Energised", StrCat.EffectNames),
                /* Entry 52 */ new EffectData("Envious", StrCat.EffectNames),
                /* Entry 53 */ new EffectData("Frenzied", StrCat.EffectNames),
                /* Entry 54 */ new EffectData("Greedy", StrCat.EffectNames),
                /* Entry 55 */ new EffectData("Hastened", StrCat.EffectNames),
                /* Entry 56 */ new EffectData("Insightful", StrCat.EffectNames),
                /* Entry 57 */ new EffectData("Invisible", StrCat.EffectNames),
                /* Entry 58 */ new EffectData("Levitated", StrCat.EffectNames),
                /* Entry 59 */ new EffectData("Lustful", StrCat.EffectNames),
                /* Entry 60 */ new EffectData("On fire", StrCat.EffectNames),
                /* Entry 61 */ new EffectData("Paralysed", StrCat.EffectNames),
                /* Entry 62 */ new EffectData("Polymorphed", StrCat.EffectNames),
                /* Entry 63 */ new EffectData("Reckless", StrCat.EffectNames),
                /* Entry 64 */ new EffectData("Shocked", StrCat.EffectNames),
                /* Entry 65 */ new EffectData("Silenced", StrCat.EffectNames),
                /* Entry 66 */ new EffectData("Slowed", StrCat.EffectNames),
                /* Entry 67 */ new EffectData("Stunned", StrCat.EffectNames),
                /* Entry 68 */ new EffectData("Vitalised", StrCat.EffectNames),
                /* Entry 69 */ new EffectData("Revitalised", StrCat.EffectNames),
                /* Entry 70 */ new EffectData("Literate", StrCat.EffectNames),
                /* Entry 71 */ new EffectData("Informed", StrCat.EffectNames),
                /* Entry 72 */ new EffectData("Fearless", StrCat.EffectNames),
                /* Entry 73 */ new EffectData("Bestial", StrCat.EffectNames),
                /* Entry 74 */ new EffectData("-1 Strength", StrCat.EffectNames),
                /* Entry 75 */ new EffectData("-1 Agility", StrCat.EffectNames),
                /* Entry 76 */ new EffectData("-1 Stamina", StrCat.EffectNames),
                /* Entry 77 */ new EffectData("-1 Charisma", StrCat.EffectNames),
                /* Entry 78 */ new EffectData("+1 Strength", StrCat.EffectNames),
                /* Entry 79 */ new EffectData("+1 Agility", StrCat.EffectNames),
                /* Entry 80 */ new EffectData("+1 Stamina", StrCat.EffectNames),
                /* Entry 81 */ new EffectData("+1 Charisma", StrCat.EffectNames),
                /* Entry 82 */ new EffectData("Wounded", StrCat.EffectNames)
            };
            // DATA and ENTRIES are set one after the other from the same array, so every check
            // against ENTRIES matches the array that gets indexed.
            DATA    = data;
            ENTRIES = data.Length;
        }

        /// <summary>
        /// Starts with no effects; the creature is stored so that later adds and removals can act
        /// on it.
        /// </summary>
        public Effects(Creature creature) {
            effects = new List<Effect>();
            this.creature = creature;
        }

        /// <summary>
        /// Builds a new list and fills it with copies made by Effect's copy constructor, so adding
        /// or removing entries on the copy leaves the source list unchanged. The creature reference
        /// is shared with the source.
        /// </summary>
        public Effects(Effects effects) {
            this.effects = new List<Effect>();
            for (int i = 0; i < effects.effects.Count; i++) {
                this.effects.Add(new Effect(effects.effects[i]));
            }
            this.creature = effects.creature;
        }

        /// <summary>
        /// creature is assigned before fromXMLNode runs, because each Effect read from the XML is
        /// built with this creature.
        /// </summary>
        public Effects(XMLNode node, Creature creature) {
            this.creature = creature;
            fromXMLNode(node);
        }

        /// <summary>
        /// Debug text made of an "Effects:" header followed by one line per effect, indented by two
        /// spaces and produced by Effect.ToString.
        /// </summary>
        public override string ToString() {
            string eff = "Effects:\n";
            for (int i = 0; i < effects.Count; i++) {
                eff += "  " + effects[i] + "\n";
            }
            return eff;
        }

        /// <summary>
        /// Writes an effects root element with one child per effect, in list order, which is the
        /// same layout fromXMLNode reads back.
        /// </summary>
        public XMLTree toXMLTree() {
            XMLTree dataTree = new XMLTree("<effects/>\n");
            for (int i = 0; i < effects.Count; i++) {
                XMLTree effTree = effects[i].toXMLTree();
                // Each effect's root is wrapped in a new XMLNode before it is attached under the
                // shared root.
                dataTree.getRoot().addChild(new XMLNode(effTree.getRoot()));
            }
            return dataTree;
        }

        /// <summary>
        /// Replaces the whole list, so any effects already held are dropped; a null node leaves the
        /// set empty.
        /// </summary>
        public void fromXMLNode(XMLNode node) {
            effects = new List<Effect>();
            if (node != null) {
                XMLNode child = node.getChild();
                // Reads the first child and then its next siblings, countChildren times, turning
                // each child into one Effect in document order.
                int childcount = node.countChildren();
                for (int i = 0; i < childcount; i++) {
                    effects.Add(new Effect(child, creature));
                    child = child.getNext();
                }
            }
        }

        // Class functions

        public static int getEffectByName(string name) {
            // Linear search of the English names in DATA, not the localized text, using
            // culture-aware CompareTo; the first match wins. For example, "Curse of Envy" gives
            // 15, while a null or unknown name gives -1.
            if (name != null) {
                for (int i = 0; i < ENTRIES; i++) {
                    if (name.CompareTo(DATA[i].name) == 0) {
                        return i;
                    }
                }
            }
            return -1;
        }

        public static string getName(int type) {
            // The name getters share one rule: a valid id returns the matching DATA field, and any
            // id outside 0 to ENTRIES-1, including the -1 from a failed getEffectByName, returns
            // null.
            if (type >= 0 && type < ENTRIES) {
                return DATA[type].name;
            }
            return null;
        }

        public static string getLocalizedName(int type) {
            if (type >= 0 && type < ENTRIES) {
                return DATA[type].localized;
            }
            return null;
        }

        public static string getUpperCaseName(int type) {
            if (type >= 0 && type < ENTRIES) {
                return DATA[type].uppercase;
            }
            return null;
        }

        public static string getLowerCaseName(int type) {
            if (type >= 0 && type < ENTRIES) {
                return DATA[type].lowercase;
            }
            return null;
        }

        public static bool isBuffEffect(int type) {
            // Buff ids are all thirteen ids from 1 to 13, plus ENERGISED, HASTENED, INSIGHTFUL,
            // INVISIBLE, LEVITATED, VITALISED, REVITALISED and the four bonus ids, which makes
            // twenty-four. No curse, poison, disease, damage or other status id is a buff.
            return type == DIVINE_GRACE || type == DIVINE_MIGHT || type == DIVINE_REACH || type == DIVINE_SHIELD || type == RENEWING_TOUCH || type == AMPLIFY_MAGIC ||
                type == ENLARGE_ORB || type == ILLUMINATION || type == MAGE_ARMOUR || type == MIRROR_IMAGE || type == CAPTURE_SOUL || type == DEMONIC_VISAGE ||
                type == ENSLAVE_DAEMON || type == ENERGISED || type == HASTENED || type == INSIGHTFUL || type == INVISIBLE || type == LEVITATED || type == VITALISED ||
                type == REVITALISED || type == STRENGTH_BONUS || type == AGILITY_BONUS || type == STAMINA_BONUS || type == CHARISMA_BONUS;
        }

        public static bool isMagicEffect(int type) {
            // Magic is ids 1 to 13 plus INVISIBLE, LEVITATED and POLYMORPHED, which also lie in
            // the status range, so those three pass both isMagicEffect and isStatusEffect.
            return (type >= FIRST_MAGIC && type <= LAST_MAGIC) || type == INVISIBLE || type == LEVITATED || type == POLYMORPHED;
        }

        public static bool isMagicEffect(Effect effect) {
            // The Effect overloads pass on effect.getType(), so a null argument throws a
            // NullReferenceException.
            return isMagicEffect(effect.getType());
        }

        public static bool isCurseEffect(int type) {
            return type >= FIRST_CURSE && type <= LAST_CURSE;
        }

        public static bool isCurseEffect(Effect effect) {
            return isCurseEffect(effect.getType());
        }

        public static bool isPoisonEffect(int type) {
            return type >= FIRST_POISON && type <= LAST_POISON;
        }

        public static bool isPoisonEffect(Effect effect) {
            return isPoisonEffect(effect.getType());
        }

        public static bool isDiseaseEffect(int type) {
            return type >= FIRST_DISEASE && type <= LAST_DISEASE;
        }

        public static bool isDiseaseEffect(Effect effect) {
            return isDiseaseEffect(effect.getType());
        }

        public static bool isStatusEffect(int type) {
            // Status is ids 44 to 73 plus WOUNDED; unlike the other categories, this test has no
            // Effect overload.
            return (type >= FIRST_STATUS && type <= LAST_STATUS) || type == WOUNDED;
        }

        public static bool isDamageEffect(int type) {
            return type >= FIRST_DAMAGE && type <= LAST_DAMAGE;
        }

        public static bool isDamageEffect(Effect effect) {
            return isDamageEffect(effect.getType());
        }

        public static bool isBonusEffect(int type) {
            return type >= FIRST_BONUS && type <= LAST_BONUS;
        }

        public static bool isBonusEffect(Effect effect) {
            return isBonusEffect(effect.getType());
        }

        public static bool isMiscEffect(int type) {
            // OOGLED is the only misc id, so this range has a single member.
            return type == OOGLED;
        }

        public static bool isMiscEffect(Effect effect) {
            return isMiscEffect(effect.getType());
        }

        public static bool isSlowEffect(int type) {
            // Slow ids are the ones missNextTurn puts through a stamina check; two of them are
            // poisons and two are statuses, so each reaches this check through its own add method.
            return type == PARALYTIC_POISON || type == SLOWING_POISON || type == CHILLED || type == SLOWED;
        }

        public static bool isSlowEffect(Effect effect) {
            return isSlowEffect(effect.getType());
        }

        public static bool isMentalEffect(int type) {
            // Mental ids are the ones whose positive durations addStatusEffect halves for a
            // creature that knows STRONG_WILL_TALENT.
            return type == CHARMED || type == ENVIOUS || type == AFRAID ||
                type == FRENZIED || type == GREEDY || type == LUSTFUL || type == RECKLESS;
        }

        public static bool isMentalEffect(Effect effect) {
            return isMentalEffect(effect.getType());
        }
        
        public static bool isTalentEffect(int type) {
            // Talent ids are 70 to 73 inclusive, all of them inside the status range.
            return type >= LITERATE && type <= BESTIAL;
        }

        public static bool isTalentEffect(Effect effect) {
            return isTalentEffect(effect.getType());
        }
        
        public static string getRemoveString(Creature creature, int type) {
            // Builds the log line for a type that has ended. This test uses
            // FIRST_MAGIC..LAST_MAGIC directly rather than isMagicEffect, so INVISIBLE, LEVITATED
            // and POLYMORPHED get the status wording. OOGLED and any unknown id fall through to
            // null.
            if ((type >= FIRST_MAGIC && type <= LAST_MAGIC) || (type >= FIRST_CURSE && type <= LAST_CURSE) ||
                (type >= FIRST_POISON && type <= LAST_POISON) || (type >= FIRST_DISEASE && type <= LAST_DISEASE)) {
                // The player gets second-person text with the lowercase effect name as its only
                // argument; other creatures get their localized name first and the effect name
                // second.
                if (creature == Singletons.player) {
                    return Localization.getString(StrCat.EffectLogs, "You are no longer affected by %s.", new object[] { getLowerCaseName(type) });
                }
                else {
                    return Localization.getString(StrCat.EffectLogs, "%s is no longer affected by %s.", new object[] { creature.getLocalizedName(), getLowerCaseName(type) });
                }
            }
            else if ((type >= FIRST_STATUS && type <= LAST_STATUS) || type == WOUNDED) {
                if (creature == Singletons.player) {
                    return Localization.getString(StrCat.EffectLogs, "You are no longer %s.", new object[] { getLowerCaseName(type) });
                }
                else {
                    return Localization.getString(StrCat.EffectLogs, "%s is no longer %s.", new object[] { creature.getLocalizedName(), getLowerCaseName(type) });
                }
            }
            else if (type >= FIRST_DAMAGE && type <= LAST_DAMAGE) {
                switch (type) {
                    case STRENGTH_DAMAGE: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "+1 Strength");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "+1 Strength", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case AGILITY_DAMAGE: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "+1 Agility");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "+1 Agility", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case STAMINA_DAMAGE: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "+1 Stamina");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "+1 Stamina", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case CHARISMA_DAMAGE: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "+1 Charisma");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "+1 Charisma", new object[] { creature.getLocalizedName() });
                        }
                    }
                }
            }
            else if (type >= FIRST_BONUS && type <= LAST_BONUS) {
                switch (type) {
                    case STRENGTH_BONUS: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "-1 Strength");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "-1 Strength", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case AGILITY_BONUS: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "-1 Agility");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "-1 Agility", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case STAMINA_BONUS: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "-1 Stamina");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "-1 Stamina", new object[] { creature.getLocalizedName() });
                        }
                    }
                    case CHARISMA_BONUS: {
                        if (creature == Singletons.player) {
                            return Localization.getString(StrCat.EffectFeels, "-1 Charisma");
                        }
                        else {
                            return Localization.getString(StrCat.EffectSeems, "-1 Charisma", new object[] { creature.getLocalizedName() });
                        }
                    }
                }
            }
            // Reached for OOGLED and for ids outside all the ranges tested above.
            return null;
        }

        // Member Functions

        public Creature getCreature() {
            return creature;
        }

        public int getEffectCount() {
            return effects.Count;
        }

        /// <summary>
        /// Each HASTENED entry gets its own 2D6 roll and needs 8 or more; the first success returns
        /// true. Because addStatusEffect merges HASTENED into one entry, there is normally one roll
        /// per call, and every call rolls again.
        /// </summary>
        public bool canActTwice() {
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].getType() == HASTENED && Dice.roll("2D6") >= 8) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ASLEEP, PARALYSED, STUNNED or SHOCKED costs the turn outright, with no roll.
        /// </summary>
        public bool missNextTurn() {
            for (int i = 0; i < effects.Count; i++) {
                Effect effect = effects[i];
                switch (effect.getType()) {
                    case ASLEEP:
                    case PARALYSED:
                    case STUNNED:
                    case SHOCKED: {
                        return true;
                    }
                }

                // Each slow-type entry, unless the creature is immune to slow, makes a stamina
                // check against 7 plus its power level, so power 2 means a check against 9. The
                // first failed check returns true, and later entries are not examined.
                if (isSlowEffect(effect.getType()) && !creature.isImmuneToSlow() && 
                    Dice.isFailure(Dice.staminaCheck(creature, 7 + effect.getPowerLevel()))) {
                    return true;
                }
            }
            return false;
        }

        public Effect getEffect(int index) {
            // An index outside the list returns null rather than throwing.
            if (index >= 0 && index < effects.Count) {
                return effects[index];
            }
            return null;
        }

        /// <summary>
        /// Net stat modifier: one point for each STRENGTH_BONUS entry, minus one for each
        /// STRENGTH_DAMAGE entry, plus 1 while Divine Might is active. For example, two bonuses,
        /// three damages and Divine Might give 2 - 3 + 1 = 0. Since the add methods stop at five
        /// entries of each id, the result runs from -5 to 6.
        /// </summary>
        public int getStrength() {
            // Effect strength bonus level
            int bonus = countEffects(STRENGTH_BONUS);
            // Effect strength damage penalty
            bonus -= countEffects(STRENGTH_DAMAGE);
            // Effect Divine Might bonus
            if (findEffect(DIVINE_MIGHT) != null) {
                bonus += 1;
            }
            return bonus;
        }

        /// <summary>
        /// Same counting as getStrength, with Divine Grace giving the extra point.
        /// </summary>
        public int getAgility() {
            // Effect agility bonus level
            int bonus = countEffects(AGILITY_BONUS);
            // Effect agility damage penalty
            bonus -= countEffects(AGILITY_DAMAGE);
            // Effect Divine Grace bonus
            if (findEffect(DIVINE_GRACE) != null) {
                bonus += 1;
            }
            return bonus;
        }

        /// <summary>
        /// Stamina also takes its extra point from Divine Might, so one Divine Might raises both
        /// strength and stamina.
        /// </summary>
        public int getStamina() {
            // Effect stamina bonus level
            int bonus = countEffects(STAMINA_BONUS);
            // Effect stamina damage penalty
            bonus -= countEffects(STAMINA_DAMAGE);
            // Effect Divine Might bonus
            if (findEffect(DIVINE_MIGHT) != null) {
                bonus += 1;
            }
            return bonus;
        }

        /// <summary>
        /// Charisma takes its extra point from Divine Grace, as agility does.
        /// </summary>
        public int getCharisma() {
            // Effect charisma bonus level
            int bonus = countEffects(CHARISMA_BONUS);
            // Effect charisma damage penalty
            bonus -= countEffects(CHARISMA_DAMAGE);
            // Effect Divine Grace bonus
            if (findEffect(DIVINE_GRACE) != null) {
                bonus += 1;
            }
            return bonus;
        }

        /// <summary>
        /// Half the Mage Armour power level, rounded toward zero, with a minimum of 1 while the
        /// effect is present and 0 without it. Power 5 gives 2; power 1 gives 0, which is raised to
        /// 1.
        /// </summary>
        private int getMageArmourResistance() {
            Effect effect = findEffect(MAGE_ARMOUR);
            if (effect != null) {
                int divisor = effect.getPowerLevel() / 2;
                return (divisor > 0 ? divisor : 1);
            }
            return 0;
        }

        /// <summary>
        /// Divine Grace adds 1 to physical, disease and poison resistance, and Divine Might adds 1
        /// to fire, frost and shock; both add to the Mage Armour value. For example, Mage Armour at
        /// power 4 with Divine Might gives fire resistance 2 + 1 = 3 and physical resistance 2.
        /// </summary>
        public int getPhysicalResistance() {
            if (findEffect(DIVINE_GRACE) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        public int getDiseaseResistance() {
            if (findEffect(DIVINE_GRACE) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        public int getPoisonResistance() {
            if (findEffect(DIVINE_GRACE) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        public int getFireResistance() {
            if (findEffect(DIVINE_MIGHT) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        public int getFrostResistance() {
            if (findEffect(DIVINE_MIGHT) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        public int getShockResistance() {
            if (findEffect(DIVINE_MIGHT) != null) {
                return getMageArmourResistance() + 1;
            }
            return getMageArmourResistance();
        }

        /// <summary>
        /// Illumination adds a flat 1 to both light and search radius, whatever its power level.
        /// </summary>
        public int getLightRadius() {
            if (findEffect(ILLUMINATION) != null) {
                return 1;
            }
            return 0;
        }

        public int getSearchRadius() {
            if (findEffect(ILLUMINATION) != null) {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Any number of curse entries adds just 1, so three curses give the same result as one.
        /// </summary>
        public int getCriticalFailureModifier() {
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].isCurseEffect()) {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// These three modifiers return 0 whatever effects are held.
        /// </summary>
        public int getCriticalSuccessModifier() {
            return 0;
        }

        public int getHealthMultiplier() {
            return 0;
        }

        public int getEnergyModifier() {
            return 0;
        }

        /// <summary>
        /// Slowing Poison lowers block, dodge and parry by its power level, so power 3 gives -3 to
        /// each; with the poison absent the modifier is 0.
        /// </summary>
        public int getBlockModifier() {
            Effect effect = findEffect(SLOWING_POISON);
            if (effect != null) {
                return -effect.getPowerLevel();
            }
            return 0;
        }

        public int getDodgeModifier() {
            Effect effect = findEffect(SLOWING_POISON);
            if (effect != null) {
                return -effect.getPowerLevel();
            }
            return 0;
        }

        public int getParryModifier() {
            Effect effect = findEffect(SLOWING_POISON);
            if (effect != null) {
                return -effect.getPowerLevel();
            }
            return 0;
        }

        /// <summary>
        /// Blinding and Confusing Poison penalties add together, so powers 2 and 3 give -5; ranged
        /// hits use the same rule.
        /// </summary>
        public int getMeleeHitModifier() {
            int bonus = 0;
            Effect effect = findEffect(BLINDING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            effect = findEffect(CONFUSING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            return bonus;
        }

        public int getRangedHitModifier() {
            int bonus = 0;
            Effect effect = findEffect(BLINDING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            effect = findEffect(CONFUSING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            return bonus;
        }

        /// <summary>
        /// Spell hits also lose the power of Deafening and Silencing Poison unless the creature
        /// knows SILENT_CAST_TALENT. With all four poisons at power 1, the result is -4 without the
        /// talent and -2 with it.
        /// </summary>
        public int getSpellHitModifier() {
            int bonus = 0;
            Effect effect = findEffect(BLINDING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            effect = findEffect(CONFUSING_POISON);
            if (effect != null) {
                bonus -= effect.getPowerLevel();
            }
            effect = findEffect(DEAFENING_POISON);
            if (effect != null && !creature.isTalentKnown(SILENT_CAST_TALENT)) {
                bonus -= effect.getPowerLevel();
            }
            effect = findEffect(SILENCING_POISON);
            if (effect != null && !creature.isTalentKnown(SILENT_CAST_TALENT)) {
                bonus -= effect.getPowerLevel();
            }
            return bonus;
        }

        /// <summary>
        /// Leeching Poison lowers health regeneration, and Draining Poison below lowers energy
        /// regeneration, each by its power level.
        /// </summary>
        public int getHealthRegenModifier() {
            Effect effect = findEffect(LEECHING_POISON);
            if (effect != null) {
                return -effect.getPowerLevel();
            }
            return 0;
        }

        public int getEnergyRegenModifier() {
            Effect effect = findEffect(DRAINING_POISON);
            if (effect != null) {
                return -effect.getPowerLevel();
            }
            return 0;
        }

        // Actions

        /*
         * Function: addEffect
         * Description: Adds the effect given by effect to this effect set and applies the initial effect upon the
         * associated creature. Returns true if a new effect was added, false if the effect was resisted or merged
         * into an existing one.
         *
         * Parameters:
         *  effect: The effect to add to the effect set.
         *  duration: The duration of the effect.
         *  powerLevel: The power level of the effect.
         *  forceEffect: If true, the effect will be applied even if normally resisted.
         */
        public bool addEffect(int effect, int duration, int powerLevel, string source, bool forceEffect = false) {
            // The order of these tests decides the handler. Magic is tested first, so INVISIBLE,
            // LEVITATED and POLYMORPHED go to addMagicEffect, and the status immunity checks and
            // sounds are not applied to them on this path. forceEffect is passed only to the
            // curse, poison, disease and status handlers. Bonus ids 78 to 81 match none of the
            // tests and return false; addBonusEffect is the method here that adds them.
            if (isMagicEffect(effect)) {
                return addMagicEffect(effect, duration, powerLevel, source);
            }
            else if (isCurseEffect(effect)) {
                return addCurseEffect(effect, duration, powerLevel, source, forceEffect);
            }
            else if (isPoisonEffect(effect)) {
                return addPoisonEffect(effect, duration, powerLevel, source, forceEffect);
            }
            else if (isDiseaseEffect(effect)) {
                return addDiseaseEffect(effect, duration, powerLevel, source, forceEffect);
            }
            else if (isStatusEffect(effect)) {
                return addStatusEffect(effect, duration, powerLevel, source, forceEffect);
            }
            else if (isDamageEffect(effect)) {
                return addDamageEffect(effect, duration, powerLevel, source);
            }
            else if (isMiscEffect(effect)) {
                return addMiscEffect(effect, duration, powerLevel, source);
            }
            return false;
        }

        public bool addMagicEffect(int effect, int duration, int powerLevel, string source) {
            // Magic effects have no immunity check and no gain message.
            if (isMagicEffect(effect)) {
                Effect existingEffect = findEffect(effect);
                // On a merge the durations add, so 30 plus 20 gives 50. An incoming
                // PERMANENT_EFFECT replaces the sum instead, and the power becomes the higher of
                // the two. The merge path returns false at the end.
                if (existingEffect != null) {
                    // Override existing effect with this effect
                    if (duration == PERMANENT_EFFECT) {
                        existingEffect.setDuration(PERMANENT_EFFECT);
                    }
                    else {
                        existingEffect.setDuration(existingEffect.getDuration() + duration);
                    }
                    if (powerLevel > existingEffect.getPowerLevel()) {
                        existingEffect.setPowerLevel(powerLevel);
                    }
                    // Process trance effects
                    creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                }
                else {
                    // Add new effect
                    effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                    // Check if +HP effect
                    if (effect == DIVINE_MIGHT) {
                        // Divine Might gives 1 health only when it is first added; merging another
                        // Divine Might into it does not repeat the gain.
                        creature.adjustHealth(1, null);
                    }
                    // Process trance effects
                    creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                    // Check challenges
                    checkChallenges();
                    // Report success
                    return true;
                }
            }
            // Reached on a merge, or when the id is not a magic id.
            return false;
        }

        public bool addCurseEffect(int effect, int duration, int powerLevel, string source, bool forceEffect = false) {
            // Curse immunity is skipped when forceEffect is true.
            if (isCurseEffect(effect)) {
                if (forceEffect || !creature.isImmuneToCurse()) {
                    // The curse message is logged before the merge check, so it appears for both
                    // new and merged curses. For a creature other than the player, it is logged
                    // only when source equals the player's id.
                    if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You are cursed."), false);
                    }
                    else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s is cursed.", new object[] { creature.getLocalizedName() }), false);
                    }

                    // Merges follow the same rule as addMagicEffect. The gain sound plays only
                    // when a new entry is appended.
                    Effect existingEffect = findEffect(effect);
                    if (existingEffect != null) {
                        // Override existing effect with this effect
                        if (duration == PERMANENT_EFFECT) {
                            existingEffect.setDuration(PERMANENT_EFFECT);
                        }
                        else {
                            existingEffect.setDuration(existingEffect.getDuration() + duration);
                        }
                        if (powerLevel > existingEffect.getPowerLevel()) {
                            existingEffect.setPowerLevel(powerLevel);
                        }
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                    } else {
                        // Sound
                        SoundDefines.playSound(Sound.GainCurse, creature, null);
                        // Add new effect
                        effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                        // Check challenges
                        checkChallenges();
                        // Report success
                        return true;
                    }
                }
            }
            // Reached on a merge, on immunity, or for an id that is not a curse.
            return false;
        }

        public bool addPoisonEffect(int effect, int duration, int powerLevel, string source, bool forceEffect = false) {
            // Same flow as addCurseEffect: an immunity check unless forced, a message before the
            // merge check, and a sound only for a new entry.
            if (isPoisonEffect(effect)) {
                if (forceEffect || !creature.isImmuneToPoison()) {
                    if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You are poisoned."), false);
                        // For the player, once STEALER_SPAWNED is completed, every poisoning,
                        // whether new or merged, sets SHROOMPION_FAILED.
                        if (Singletons.player.isCompleted(Player.GameEvent.STEALER_SPAWNED)) {
                            Singletons.player.setCompleted(Player.GameEvent.SHROOMPION_FAILED, true);
                        }
                    }
                    else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s is poisoned.", new object[] { creature.getLocalizedName() }), false);
                    }

                    // A merged poison keeps the higher power, so the penalty getters read the
                    // stronger dose after the merge.
                    Effect existingEffect = findEffect(effect);
                    if (existingEffect != null) {
                        // Override existing effect with this effect
                        if (duration == PERMANENT_EFFECT) {
                            existingEffect.setDuration(PERMANENT_EFFECT);
                        }
                        else {
                            existingEffect.setDuration(existingEffect.getDuration() + duration);
                        }
                        if (powerLevel > existingEffect.getPowerLevel()) {
                            existingEffect.setPowerLevel(powerLevel);
                        }
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                    } else {
                        // Sound
                        SoundDefines.playSound(Sound.Groan, creature, null);
                        // Add new effect
                        effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                        // Check challenges
                        checkChallenges();
                        // Report success
                        return true;
                    }
                }
            }
            return false;
        }

        public bool addDiseaseEffect(int effect, int duration, int powerLevel, string source, bool forceEffect = false) {
            // Diseases follow the same immunity, message, merge and sound rules as curses and
            // poisons.
            if (isDiseaseEffect(effect)) {
                if (forceEffect || !creature.isImmuneToDisease()) {
                    if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "You are diseased."), false);
                    }
                    else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                        Singletons.combatLog.println(Localization.getString(StrCat.EffectLogs, "%s is diseased.", new object[] { creature.getLocalizedName() }), false);
                    }

                    Effect existingEffect = findEffect(effect);
                    if (existingEffect != null) {
                        // Override existing effect with this effect
                        if (duration == PERMANENT_EFFECT) {
                            existingEffect.setDuration(PERMANENT_EFFECT);
                        }
                        else {
                            existingEffect.setDuration(existingEffect.getDuration() + duration);
                        }
                        if (powerLevel > existingEffect.getPowerLevel()) {
                            existingEffect.setPowerLevel(powerLevel);
                        }
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                    } else {
                        // Sound
                        SoundDefines.playSound(Sound.Sneeze, creature, null);
                        // Add new effect
                        effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                        // Process trance effects
                        creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                        // Check challenges
                        checkChallenges();
                        // Report success
                        return true;
                    }
                }
            }
            return false;
        }

        public bool addStatusEffect(int effect, int duration, int powerLevel, string source, bool forceEffect = false) {
            if (isStatusEffect(effect)) {
                // Strong will halves positive durations of mental ids by integer division, so 7
                // becomes 3, and 1 becomes 0, which rejects the effect. A PERMANENT_EFFECT
                // duration is halved as well, to 3000, so it no longer equals the sentinel. This
                // runs before the immunity checks, so forceEffect does not prevent the halving or
                // the rejection.
                if (creature.isTalentKnown(STRONG_WILL_TALENT) && isMentalEffect(effect) && duration > 0) {
                    duration /= 2;
                    if (duration == 0) {
                        return false;
                    }
                }

                // Each immunity case returns false unless the effect is forced, and otherwise
                // jumps to default. Ids without a case, such as ENERGISED, HASTENED or the
                // talents, have no immunity check.
                switch (effect) {
                    case AFRAID: {
                        if (!forceEffect && creature.isImmuneToFear()) {
                            return false;
                        }
                        goto default;
                    }
                    case ASLEEP: {
                        if (!forceEffect && creature.isImmuneToSleep()) {
                            return false;
                        }
                        goto default;
                    }
                    case BLINDED: {
                        if (!forceEffect && creature.isImmuneToBlind()) {
                            return false;
                        }
                        goto default;
                    }
                    case CHARMED: {
                        if (!forceEffect && creature.isImmuneToCharm()) {
                            return false;
                        }
                        goto default;
                    }
                    case CHILLED: {
                        if (!forceEffect && creature.isImmuneToFrost()) {
                            return false;
                        }
                        goto default;
                    }
                    case CONFUSED: {
                        if (!forceEffect && creature.isImmuneToConfusion()) {
                            return false;
                        }
                        goto default;
                    }
                    case DEAFENED: {
                        if (!forceEffect && creature.isImmuneToDeafen()) {
                            return false;
                        }
                        goto default;
                    }
                    case ON_FIRE: {
                        if (!forceEffect && creature.isImmuneToFire()) {
                            return false;
                        }
                        goto default;
                    }
                    case PARALYSED: {
                        if (!forceEffect && creature.isImmuneToParalysis()) {
                            return false;
                        }
                        goto default;
                    }
                    case POLYMORPHED: {
                        if (!forceEffect && creature.isImmuneToPolymorph()) {
                            return false;
                        }
                        goto default;
                    }
                    case SHOCKED: {
                        if (!forceEffect && creature.isImmuneToShock()) {
                            return false;
                        }
                        goto default;
                    }
                    case SILENCED: {
                        if (!forceEffect && creature.isImmuneToSilence()) {
                            return false;
                        }
                        goto default;
                    }
                    case SLOWED: {
                        if (!forceEffect && creature.isImmuneToSlow()) {
                            return false;
                        }
                        goto default;
                    }
                    case STUNNED: {
                        if (!forceEffect && creature.isImmuneToStun()) {
                            return false;
                        }
                        goto default;
                    }
                    case WOUNDED: {
                        if (!forceEffect && creature.isImmuneToBleed()) {
                            return false;
                        }
                        goto default;
                    }
                    default: {
                        // Merges follow the same duration and power rule as the other add methods.
                        // A merge plays no sound and logs no message.
                        Effect existingEffect = findEffect(effect);
                        if (existingEffect != null) {
                            // Override existing effect with this effect
                            if (duration == PERMANENT_EFFECT) {
                                existingEffect.setDuration(PERMANENT_EFFECT);
                            } else {
                                existingEffect.setDuration(existingEffect.getDuration() + duration);
                            }
                            if (powerLevel > existingEffect.getPowerLevel()) {
                                existingEffect.setPowerLevel(powerLevel);
                            }
                            // Process trance effects
                            creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                        }
                        else {
                            // Sound
                            switch (effect) {
                                case AFRAID: SoundDefines.playSound(Sound.Afraid, creature, null); break;
                                case ASLEEP: SoundDefines.playSound(Sound.Asleep, creature, null); break;
                                // Blinding the player hides the area prefabs; removeEffect shows
                                // them again when BLINDED is removed from the player.
                                case BLINDED: {
                                    SoundDefines.playSound(Sound.Blinded, creature, null);
                                    if (creature == Singletons.player) {
                                        Singletons.areaAnim.hidePrefabs();
                                    }
                                    break;
                                }
                                case CHARMED: SoundDefines.playSound(Sound.Charmed, creature, null); break;
                                case CHILLED: SoundDefines.playSound(Sound.Chilled, creature, null); break;
                                case CONFUSED: SoundDefines.playSound(Sound.Gasp, creature, null); break;
                                case DEAFENED: SoundDefines.playSound(Sound.Deafened, creature, null); break;
                                case ENERGISED: SoundDefines.playSound(Sound.Energised, creature, null); break;
                                case HASTENED: SoundDefines.playSound(Sound.Hastened, creature, null); break;
                                case INSIGHTFUL: SoundDefines.playSound(Sound.Insightful, creature, null); break;
                                case INVISIBLE: SoundDefines.playSound(Sound.Invisible, creature, null); break;
                                case LEVITATED: SoundDefines.playSound(Sound.Levitated, creature, null); break;
                                case PARALYSED: SoundDefines.playSound(Sound.Paralysed, creature, null); break;
                                case POLYMORPHED: SoundDefines.playSound(Sound.Polymorphed, creature, null); break;
                                case SHOCKED: SoundDefines.playSound(Sound.Shocked, creature, null); break;
                                case SILENCED: SoundDefines.playSound(Sound.Silenced, creature, null); break;
                                case SLOWED: SoundDefines.playSound(Sound.Slowed, creature, null); break;
                                case STUNNED: SoundDefines.playSound(Sound.Stunned, creature, null); break;
                                case VITALISED: SoundDefines.playSound(Sound.Vitalised, creature, null); break;
                                case REVITALISED: SoundDefines.playSound(Sound.Revitalised, creature, null); break;
                                case LITERATE:
                                case INFORMED:
                                case FEARLESS:
                                case BESTIAL: {
                                    // A new talent effect is refused once the creature knows
                                    // MAX_TALENTS (10) talents. The check applies only to a new
                                    // entry, because a talent id already present is merged above.
                                    if (creature.getNumberOfKnownTalents() >= MAX_TALENTS) {
                                        return false;
                                    }
                                    SoundDefines.playSound(Sound.TalentGained, creature, null);
                                    break;
                                }
                                case WOUNDED: SoundDefines.playSound(Sound.Wounded, creature, null); break;
                            }

                            // Add new effect
                            if (creature == Singletons.player) {
                                // The English DATA name is the key for the gain message; indexing
                                // DATA here means initStaticData must already have run.
                                Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, DATA[effect].name), false);
                            }
                            else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                                Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, DATA[effect].name, new object[] { creature.getLocalizedName() }), false);
                            }
                            
                            effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                            // Process trance effects
                            creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                            // Check challenges
                            checkChallenges();
                            // Report success
                            return true;
                        }

                        // Only the merge path reaches this break, and it then returns false below.
                        break;
                    }
                }
            }
            return false;
        }

        public bool addDamageEffect(int effect, int duration, int powerLevel, string source) {
            // Damage entries stack: each call appends a separate Effect until five of that id
            // exist, after which the call returns false. No immunity check applies.
            if (isDamageEffect(effect) && countEffects(effect) < 5) {
                // A zero duration is replaced by (powerLevel + 3)D6 times 10. Power 2 builds
                // "5D6", so a roll of 17 gives 170.
                if (duration == 0) {
                    // Duration defaults based on power level
                    duration = Dice.roll((powerLevel + 3) + "D6") * 10;
                }
                // Sound
                SoundDefines.playSound(Sound.Cough, creature, null);
                // Add new effect
                effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                // Process trance effects
                creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));

                // Logs the -1 text, which getRemoveString reverses to +1 when the effect ends.
                switch (effect) {
                    case STRENGTH_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "-1 Strength"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "-1 Strength", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case AGILITY_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "-1 Agility"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "-1 Agility", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case STAMINA_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "-1 Stamina"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "-1 Stamina", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case CHARISMA_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "-1 Charisma"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "-1 Charisma", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                }
                // Check challenges
                checkChallenges();
                // Report success
                return true;
            }
            return false;
        }

        public bool removeDamageEffect(Effect effect) {
            // Removes that exact instance and leaves any other stacked entries of its id. This
            // path does not call removeEffect(Effect); it logs the restored point, and stamina
            // also gives back 1 health. It returns false for null, for an effect not held here, or
            // for a non-damage id.
            if (effect != null && effects.Contains(effect) && isDamageEffect(effect.getType())) {
                effects.Remove(effect);
                // Process trance effects
                creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));

                // The source is read from the removed effect, so the message for a non-player
                // creature still depends on who applied it.
                string source = effect.getSource();
                switch (effect.getType()) {
                    case STRENGTH_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Strength"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Strength", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case AGILITY_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Agility"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Agility", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case STAMINA_DAMAGE: {
                        // Stamina damage removal causes HP damage removal
                        creature.adjustHealth(1, null);
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Stamina"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Stamina", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case CHARISMA_DAMAGE: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Charisma"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Charisma", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                }
                // Report success
                return true;
            }
            return false;
        }

        public bool addBonusEffect(int effect, int duration, int powerLevel, string source) {
            // Bonuses stack the same way as damage, up to five per id, with the same default
            // duration when 0 is passed. There is no immunity check and no sound.
            if (isBonusEffect(effect) && countEffects(effect) < 5) {
                if (duration == 0) {
                    // Duration defaults based on power level
                    duration = Dice.roll((powerLevel + 3) + "D6") * 10;
                }
                // Add new effect
                effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                // Process trance effects
                creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));

                // The +1 text logged here is reversed to -1 by getRemoveString when the bonus
                // ends.
                switch (effect) {
                    case STRENGTH_BONUS: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Strength"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Strength", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case AGILITY_BONUS: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Agility"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Agility", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case STAMINA_BONUS: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Stamina"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Stamina", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                    case CHARISMA_BONUS: {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectFeels, "+1 Charisma"), false);
                        }
                        else if (source != null && source.CompareTo(Singletons.player.getID()) == 0) {
                            Singletons.combatLog.println(Localization.getString(StrCat.EffectSeems, "+1 Charisma", new object[] { creature.getLocalizedName() }), false);
                        }
                        break;
                    }
                }
                // Check challenges
                checkChallenges();
                // Report success
                return true;
            }
            return false;
        }

        public bool addMiscEffect(int effect, int duration, int powerLevel, string source) {
            // OOGLED is refused for the player. Otherwise it merges or appends like a magic
            // effect, but a new entry does not call checkChallenges.
            if (isMiscEffect(effect)) {
                if (effect == OOGLED && creature == Singletons.player) {
                    // No oogle effect
                    return false;
                }
                Effect existingEffect = findEffect(effect);
                if (existingEffect != null) {
                    // Override existing effect with this effect
                    if (duration == PERMANENT_EFFECT) {
                        existingEffect.setDuration(PERMANENT_EFFECT);
                    }
                    else {
                        existingEffect.setDuration(existingEffect.getDuration() + duration);
                    }
                    if (powerLevel > existingEffect.getPowerLevel()) {
                        existingEffect.setPowerLevel(powerLevel);
                    }
                    // Process trance effects
                    creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                }
                else {
                    // Add new effect
                    effects.Add(new Effect(effect, duration, powerLevel, creature, source));
                    // Process trance effects
                    creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));
                    // Report success
                    return true;
                }
            }
            return false;
        }

        /*
         * Function: removeEffect( index )
         * Description: Removes the effect specified by the index from this effect set and removes its effects
         * from the associated creature. Returns the effect that was removed, or null if the index was
         * outside the bounds of the effect set.
         *
         * Parameters:
         *  index: To remove.
         */
        public Effect removeEffect(int index) {
            // Calls the Effect overload, then raises TALENT_FORGOTTEN_EVENT when a talent effect
            // is removed from the player. Removals through processEffects or adjustDuration call
            // the Effect overload directly, so they do not raise this event.
            if (index >= 0 && index < effects.Count) {
                Effect effect = effects[index];
                removeEffect(effect);
                // Update talents
                if (creature == Singletons.player && isTalentEffect(effect)) {
                    Singletons.player.processCreatureEvent(new CreatureEvent(TALENT_FORGOTTEN_EVENT, Singletons.player, 0L));
                }
                // Report success
                return effect;
            }
            return null;
        }

        /*
         * Function: removeEffect( effect )
         * Description: Removes the effect given by effect from this effect set and removes its effects from the
         * associated creature.
         *
         * Parameters:
         *  effect: To remove.
         */
        public void removeEffect(Effect effect) {
            // Null, or an effect not in this set, is ignored, so removing the same effect twice
            // does nothing the second time.
            if (effect != null && effects.Contains(effect)) {
                int type = effect.getType();
                // Removing MIRROR_IMAGE kills the owning creature at once, before its entry is
                // taken out of the list.
                if (type == MIRROR_IMAGE) {
                    // Remove the mirror image
                    creature.killInstantly(null);
                }
                
                effects.Remove(effect);
                // Process trance effects
                creature.processCreatureEvent(new CreatureEvent(EFFECTS_CHANGED_EVENT, creature, 0L));

                // The follow-ups here apply only to the player: BLINDED shows the prefabs that
                // addStatusEffect hid, and POLYMORPHED plays its sound again.
                if (creature == Singletons.player) {
                    switch (effect.getType()) {
                        case BLINDED: {
                            Singletons.areaAnim.showPrefabs();
                            break;
                        }
                        case POLYMORPHED: {
                            SoundDefines.playSound(Sound.Polymorphed, creature, null);
                            break;
                        }
                    }
                }
            }
        }

        /*
         * Function: findEffect( type )
         * Description: Returns the effect of the given type in this effect set, or null if one doesn't exist.
         *
         * Parameters:
         *  type: Of the effect to find.
         */
        public Effect findEffect(int type) {
            // Scans from oldest to newest and returns the first match, so for stacked damage or
            // bonus ids this is the oldest entry. Merged ids have at most one entry when added
            // through the add methods.
            int size = effects.Count;
            for (int i = 0; i < size; i++) {
                Effect effect = effects[i];
                if (effect.getType() == type) {
                    return effect;
                }
            }
            return null;
        }
        
        /*
         * Function: findMagicEffect()
         * Description: Returns the magic effect in this effect set, or null if one doesn't exist.
         */
        public Effect findMagicEffect() {
            // Scans from newest to oldest, so with several magic effects the most recently added
            // one is returned; the curse, poison, disease and damage finders below use the same
            // order.
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                if (isMagicEffect(effect.getType())) {
                    return effect;
                }
            }
            return null;
        }

        /*
         * Function: findCurseEffect()
         * Description: Returns the curse effect in this effect set, or null if one doesn't exist.
         */
        public Effect findCurseEffect() {
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                if (isCurseEffect(effect.getType())) {
                    return effect;
                }
            }
            return null;
        }

        /*
         * Function: findPoisonEffect()
         * Description: Returns the poison effect in this effect set, or null if one doesn't exist.
         */
        public Effect findPoisonEffect() {
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                if (isPoisonEffect(effect.getType())) {
                    return effect;
                }
            }
            return null;
        }

        /*
         * Function: findDiseaseEffect()
         * Description: Returns the disease effect in this effect set, or null if one doesn't exist.
         */
        public Effect findDiseaseEffect() {
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                if (isDiseaseEffect(effect.getType())) {
                    return effect;
                }
            }
            return null;
        }

        /*
         * Function: findDamageEffect()
         * Description: Returns the damage effect in this effect set, or null if one doesn't exist.
         */
        public Effect findDamageEffect() {
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                if (isDamageEffect(effect.getType())) {
                    return effect;
                }
            }
            return null;
        }

        /*
         * Function: countEffects( type )
         * Description: Returns the number of effects of the given type in this effect set.
         *
         * Parameters:
         *  type: Of the effect to count.
         */
        public int countEffects(int type) {
            // Counts entries with exactly this id. For merged ids this is 0 or 1; for damage and
            // bonus ids it runs from 0 to 5 through the add methods, which use this count as their
            // limit.
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].getType() == type) {
                    ++count;
                }
            }
            return count;
        }

        /*
         * Function: countBuffEffects()
         * Description: Returns the number of buff effects in this effect set.
         */
        public int countBuffEffects() {
            // Uses Effect's own isBuffEffect for each entry, not the static list above.
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].isBuffEffect()) {
                    ++count;
                }
            }
            return count;
        }

        /*
         * Function: countCurseEffects()
         * Description: Returns the number of curse effects in this effect set.
         */
        public int countCurseEffects() {
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].isCurseEffect()) {
                    ++count;
                }
            }
            return count;
        }

        /*
         * Function: countPoisonEffects()
         * Description: Returns the number of poison effects in this effect set.
         */
        public int countPoisonEffects() {
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].isPoisonEffect()) {
                    ++count;
                }
            }
            return count;
        }

        /*
         * Function: countDiseaseEffects()
         * Description: Returns the number of disease effects in this effect set.
         */
        public int countDiseaseEffects() {
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (effects[i].isDiseaseEffect()) {
                    ++count;
                }
            }
            return count;
        }

        /*
         * Function: countTalentEffects()
         * Description: Returns the number of talent effects in this effect set.
         */
        public int countTalentEffects() {
            // Uses the static talent range 70 to 73 on each entry's type.
            int count = 0;
            for (int i = 0; i < effects.Count; i++) {
                if (isTalentEffect(effects[i].getType())) {
                    ++count;
                }
            }
            return count;
        }

        private void checkChallenges() {
            // Runs only for the player. ONE_NASTY_FLU needs exactly five of each damage id, which
            // is the most addDamageEffect allows. DARK_SHROUD needs ten curse entries and
            // FULLY_BUFFED needs twelve buff entries. Each challenge is set only while it is not
            // yet completed.
            if (creature == Singletons.player) {
                if (!Achievements.isCompleted(Challenge.ONE_NASTY_FLU) && countEffects(STRENGTH_DAMAGE) == 5 && countEffects(AGILITY_DAMAGE) == 5 &&
                    countEffects(STAMINA_DAMAGE) == 5 && countEffects(CHARISMA_DAMAGE) == 5) {
                    Achievements.setCompleted(Challenge.ONE_NASTY_FLU, true, true);
                }

                if (!Achievements.isCompleted(Challenge.DARK_SHROUD) && countCurseEffects() >= 10) {
                    Achievements.setCompleted(Challenge.DARK_SHROUD, true, true);
                }

                if (!Achievements.isCompleted(Challenge.FULLY_BUFFED) && countBuffEffects() >= 12) {
                    Achievements.setCompleted(Challenge.FULLY_BUFFED, true, true);
                }
            }
        }

        /*
         * Function: adjustDuration
         * Description: Adjusts the duration of the effect given by effect by the amount specified by value.
         * Returns true if the effect expired and was removed.
         *
         * Parameters:
         *  effect: Value to adjust the duration of.
         *  value: Amount to adjust the duration by.
         */
        public bool adjustDuration(Effect effect, int value) {
            // Adds value to the duration and stores the result if it is above 0. Otherwise it
            // removes the effect through removeEffect(Effect) and returns true. Duration 5 with
            // value -3 leaves 2, while with -5 it reaches 0 and the effect is removed; a null
            // effect returns false.
            if (effect != null) {
                int newDuration = effect.getDuration() + value;
                if (newDuration > 0) {
                    effect.setDuration(newDuration);
                }
                else {
                    removeEffect(effect);
                    return true;
                }
            }
            return false;
        }

        /*
         * Function: processEffects()
         * Description: Loops through and processes every effect in this effect set and deletes any expired ones.
         */
        public void processEffects() {
            // Loops from the end so that removing index i only shifts entries already visited.
            // Removal goes through removeEffect(Effect), so the MIRROR_IMAGE, BLINDED and
            // POLYMORPHED follow-ups run, but TALENT_FORGOTTEN_EVENT is not raised.
            for (int i = effects.Count - 1; i >= 0; i--) {
                Effect effect = effects[i];
                // A true result from processEffect is the signal to drop the effect from this set.
                if (effect.processEffect()) {
                    removeEffect(effect);
                }
            }
        }
    }
}
