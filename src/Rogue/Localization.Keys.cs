/*
 * Declares part of the static Localization class: a long list of public string fields whose values
 * are spelled exactly like their own names, a three-by-ten table that arranges the thirty pronoun
 * keys by pronoun set and grammatical form, and a private three-member enum. Each field hands out
 * its literal string, so the text other code receives is that literal, not the field identifier.
 * The pronoun table copies its entries from the fields declared above it when the class is
 * initialized, so its contents depend on declaration order. Nothing in this part performs a
 * lookup. The fields and the table are data for other code, and the table and enum are reachable
 * only from members of Localization.
 */
using UnityEngine;

namespace Rogue
{
    public static partial class Localization
    {
        /// <summary>
        /// Masculine lowercase keys, in the order every table row uses: subject, possessive,
        /// indefinite noun phrase, object, reflexive. The fields are static but not readonly, so
        /// any code can reassign them at run time. The table below would not see such a change,
        /// because it holds its own copies of the references taken at initialization.
        /// </summary>
        public static string PRONOUN_he = "PRONOUN_he";
        public static string PRONOUN_his = "PRONOUN_his";
        public static string PRONOUN_a_man = "PRONOUN_a_man";
        public static string PRONOUN_him = "PRONOUN_him";
        public static string PRONOUN_himself = "PRONOUN_himself";

        /// <summary>
        /// Capitalized counterparts of the five keys above, in the same order. The table puts them
        /// in columns 5–9, so each capitalized form sits exactly five columns after its lowercase
        /// form.
        /// </summary>
        public static string PRONOUN_He = "PRONOUN_He";
        public static string PRONOUN_His = "PRONOUN_His";
        public static string PRONOUN_A_man = "PRONOUN_A_man";
        public static string PRONOUN_Him = "PRONOUN_Him";
        public static string PRONOUN_Himself = "PRONOUN_Himself";

        /// <summary>
        /// Feminine keys follow the masculine ordering slot for slot and become table row 1.
        /// </summary>
        public static string PRONOUN_she = "PRONOUN_she";
        public static string PRONOUN_hers = "PRONOUN_hers";
        public static string PRONOUN_a_woman = "PRONOUN_a_woman";
        public static string PRONOUN_her = "PRONOUN_her";
        public static string PRONOUN_herself = "PRONOUN_herself";

        public static string PRONOUN_She = "PRONOUN_She";
        public static string PRONOUN_Hers = "PRONOUN_Hers";
        public static string PRONOUN_A_woman = "PRONOUN_A_woman";
        public static string PRONOUN_Her = "PRONOUN_Her";
        public static string PRONOUN_Herself = "PRONOUN_Herself";

        /// <summary>
        /// The _sub and _obj suffixes keep the neuter subject and object keys as two distinct
        /// strings, one for column 0 and one for column 3. Without them the two fields would need
        /// the same name.
        /// </summary>
        public static string PRONOUN_it_sub = "PRONOUN_it_sub";
        public static string PRONOUN_its = "PRONOUN_its";
        public static string PRONOUN_a_creature = "PRONOUN_a_creature";
        public static string PRONOUN_it_obj = "PRONOUN_it_obj";
        public static string PRONOUN_itself = "PRONOUN_itself";

        /// <summary>
        /// Capitalized neuter keys, mirroring the lowercase neuter group and filling columns 5–9 of
        /// table row 2.
        /// </summary>
        public static string PRONOUN_It_sub = "PRONOUN_It_sub";
        public static string PRONOUN_Its = "PRONOUN_Its";
        public static string PRONOUN_A_creature = "PRONOUN_A_creature";
        public static string PRONOUN_It_obj = "PRONOUN_It_obj";
        public static string PRONOUN_Itself = "PRONOUN_Itself";

        /// <summary>
        /// Rows are the pronoun sets (0 masculine, 1 feminine, 2 neuter) and columns are forms: 0–4
        /// lowercase, 5–9 the same forms capitalized. For example, the capitalized object form of
        /// the feminine set is row 1, column 3 + 5 = 8, which holds PRONOUN_Her. C# runs static
        /// initializers in textual order within a file, so moving this declaration above the fields
        /// would fill the table with nulls. Across partial files the order is unspecified, so the
        /// pronoun fields must stay in this file. readonly only stops the array itself being
        /// replaced, not its elements being overwritten.
        /// </summary>
        private static readonly string[,] PRONOUNS = new string[,] {
            { PRONOUN_he, PRONOUN_his, PRONOUN_a_man, PRONOUN_him, PRONOUN_himself,
                PRONOUN_He, PRONOUN_His, PRONOUN_A_man, PRONOUN_Him, PRONOUN_Himself },

            { PRONOUN_she, PRONOUN_hers, PRONOUN_a_woman, PRONOUN_her, PRONOUN_herself,
                PRONOUN_She, PRONOUN_Hers, PRONOUN_A_woman, PRONOUN_Her, PRONOUN_Herself },

            { PRONOUN_it_sub, PRONOUN_its, PRONOUN_a_creature, PRONOUN_it_obj, PRONOUN_itself,
                PRONOUN_It_sub, PRONOUN_Its, PRONOUN_A_creature, PRONOUN_It_obj, PRONOUN_Itself }
        };

        /// <summary>
        /// From here on each key stands alone, and no table in this file refers to it. As with the
        /// pronouns, the value matches the field name. Renaming a field therefore leaves its string
        /// unchanged, and editing a string leaves the field name unchanged.
        /// </summary>
        public static string RETIRE_ROGUE_DESC = "RETIRE_ROGUE_DESC";

        public static string DELETE_ACCOUNT_DESC = "DELETE_ACCOUNT_DESC";

        public static string CONFIG_SCREEN_DESC = "CONFIG_SCREEN_DESC";

        public static string LOADING_SCREEN_DESC = "LOADING_SCREEN_DESC";

        /// <summary>
        /// One field per location. If two fields held the same string, nothing receiving the
        /// strings could tell them apart.
        /// </summary>
        public static string PLAYER_STASH = "PLAYER_STASH";

        public static string MARKET_SQUARE = "MARKET_SQUARE";

        public static string LEOS_WORKSHOP = "LEOS_WORKSHOP";

        public static string ARTISAN_GUILD = "ARTISAN_GUILD";

        public static string DIVINER_GUILD = "DIVINER_GUILD";

        public static string WIZARD_GUILD = "WIZARD_GUILD";

        public static string NIBAR_SHRINE = "NIBAR_SHRINE";

        public static string FUBAR_SHRINE = "FUBAR_SHRINE";

        public static string FROSTMOURN_INN = "FROSTMOURN_INN";

        public static string RESET_DUNGEON = "RESET_DUNGEON";

        /// <summary>
        /// From here to SPAWN_NABON the keys come in pairs, a *_DESC key followed by a SPAWN_* key,
        /// with both strings in a pair sharing the same stem.
        /// </summary>
        public static string TRAVELER_DESC = "TRAVELER_DESC";

        public static string SPAWN_TRAVELER = "SPAWN_TRAVELER";

        public static string ARTIFICER_DESC = "ARTIFICER_DESC";

        public static string SPAWN_ARTIFICER = "SPAWN_ARTIFICER";

        public static string EQUALIZER_DESC = "EQUALIZER_DESC";

        public static string SPAWN_EQUALIZER = "SPAWN_EQUALIZER";

        public static string SPIDER_CAVE_DESC = "SPIDER_CAVE_DESC";

        public static string SPAWN_SPIDER_CAVE = "SPAWN_SPIDER_CAVE";

        public static string WORSHIPPERS_DESC = "WORSHIPPERS_DESC";

        public static string SPAWN_WORSHIPPERS = "SPAWN_WORSHIPPERS";

        public static string BALTHAR_DESC = "BALTHAR_DESC";

        public static string SPAWN_BALTHAR = "SPAWN_BALTHAR";

        public static string STEALER_DESC = "STEALER_DESC";

        public static string SPAWN_STEALER = "SPAWN_STEALER";

        public static string MARKSMAN_DESC = "MARKSMAN_DESC";

        public static string SPAWN_MARKSMAN = "SPAWN_MARKSMAN";

        public static string GURMUR_DESC = "GURMUR_DESC";

        public static string SPAWN_GURMUR = "SPAWN_GURMUR";

        public static string NABON_DESC = "NABON_DESC";

        public static string SPAWN_NABON = "SPAWN_NABON";

        /// <summary>
        /// The two royal titles are separate keys, so a change to one never affects the other.
        /// </summary>
        public static string THE_KING = "THE_KING";

        public static string THE_QUEEN = "THE_QUEEN";

        public static string MAIN_QUEST_DESC = "MAIN_QUEST_DESC";

        public static string CHALLENGE_KING = "CHALLENGE_KING";

        /// <summary>
        /// Two standalone keys that belong to no group of related keys.
        /// </summary>
        public static string CANT_AFFORD_FEE = "CANT_AFFORD_FEE";

        public static string QUEST_ITEM_FOUND = "QUEST_ITEM_FOUND";

        /// <summary>
        /// STEP_ASIDE and STEPS_ASIDE are separate keys that differ by one letter, so each needs
        /// its own entry wherever keys are resolved. The gate keys below repeat this split.
        /// </summary>
        public static string BOULDER_FALLS_BUT_IS_CAUGHT = "BOULDER_FALLS_BUT_IS_CAUGHT";

        public static string BOULDER_FALLS_PASS_THROUGH = "BOULDER_FALLS_PASS_THROUGH";

        public static string BOULDER_FALLS_STEP_ASIDE = "BOULDER_FALLS_STEP_ASIDE";

        public static string BOULDER_FALLS_STEPS_ASIDE = "BOULDER_FALLS_STEPS_ASIDE";

        public static string BOULDER_FALLS_AND_FLATTENS = "BOULDER_FALLS_AND_FLATTENS";

        public static string BOULDER_FALLS_AND_SINKS = "BOULDER_FALLS_AND_SINKS";

        public static string BOULDER_FALLS_DOWN = "BOULDER_FALLS_DOWN";

        /// <summary>
        /// Each of the four tile outcomes comes in a THE_ and an A_ variant, giving eight keys.
        /// </summary>
        public static string THE_BOULDER_SINKS_TILE = "THE_BOULDER_SINKS_TILE";

        public static string A_BOULDER_SINKS_TILE = "A_BOULDER_SINKS_TILE";

        public static string THE_BOULDER_BREAKS_TILE = "THE_BOULDER_BREAKS_TILE";

        public static string A_BOULDER_BREAKS_TILE = "A_BOULDER_BREAKS_TILE";

        public static string THE_BOULDER_SEALS_TILE = "THE_BOULDER_SEALS_TILE";

        public static string A_BOULDER_SEALS_TILE = "A_BOULDER_SEALS_TILE";

        public static string THE_BOULDER_DESTROYS_ALL = "THE_BOULDER_DESTROYS_ALL";

        public static string A_BOULDER_DESTROYS_ALL = "A_BOULDER_DESTROYS_ALL";

        /// <summary>
        /// Gate outcomes reuse the boulder naming for the pass-through and step-aside cases.
        /// MANGLES takes the place of FLATTENS and SINKS.
        /// </summary>
        public static string GATE_FALLS_PASS_THROUGH = "GATE_FALLS_PASS_THROUGH";

        public static string GATE_FALLS_STEP_ASIDE = "GATE_FALLS_STEP_ASIDE";

        public static string GATE_FALLS_STEPS_ASIDE = "GATE_FALLS_STEPS_ASIDE";

        public static string GATE_FALLS_AND_MANGLES = "GATE_FALLS_AND_MANGLES";

        /// <summary>
        /// Lock picking has four separate outcome keys: success, failure, sprung trap and critical
        /// failure.
        /// </summary>
        public static string PICK_LOCK_SUCCESS = "PICK_LOCK_SUCCESS";

        public static string PICK_LOCK_FAILURE = "PICK_LOCK_FAILURE";

        public static string PICK_LOCK_TRAP_SPRUNG = "PICK_LOCK_TRAP_SPRUNG";

        public static string PICK_LOCK_CRIT_FAILURE = "PICK_LOCK_CRIT_FAILURE";

        public static string BROKEN_DOOR_WONT_CLOSE = "BROKEN_DOOR_WONT_CLOSE";

        public static string CANT_OPEN_LOCKED_TILE = "CANT_OPEN_LOCKED_TILE";

        /// <summary>
        /// The KICK_ keys run through KICK_TRAP_SPRUNG. Each outcome is its own string with no
        /// shared stem beyond the prefix.
        /// </summary>
        public static string KICK_CRACKS_WIDE_OPEN = "KICK_CRACKS_WIDE_OPEN";

        public static string KICK_CRACKS_TO_PIECES = "KICK_CRACKS_TO_PIECES";

        public static string KICK_TUMBLES_TO_GROUND = "KICK_TUMBLES_TO_GROUND";

        public static string KICK_DOESNT_BUDGE = "KICK_DOESNT_BUDGE";

        public static string KICK_TRIP_OVER = "KICK_TRIP_OVER";

        public static string KICK_PROPERLY_DEFILED = "KICK_PROPERLY_DEFILED";

        public static string KICK_SPAWN_OCCUPANT = "KICK_SPAWN_OCCUPANT";

        public static string KICK_STUCK_FOR_GOOD = "KICK_STUCK_FOR_GOOD";

        public static string KICK_SPRINGS_BACK = "KICK_SPRINGS_BACK";

        public static string KICK_REVOLVES_BACK = "KICK_REVOLVES_BACK";

        public static string KICK_TRAP_SPRUNG = "KICK_TRAP_SPRUNG";

        /// <summary>
        /// Refusal keys for broken and defiled tiles, plus a separate refusal for disarming a pit
        /// trap.
        /// </summary>
        public static string CANT_USE_BROKEN_TILE = "CANT_USE_BROKEN_TILE";

        public static string CANT_USE_DEFILED_TILE = "CANT_USE_DEFILED_TILE";

        public static string CANT_DISARM_PIT_TRAP = "CANT_DISARM_PIT_TRAP";

        /// <summary>
        /// Harvesting uses the same success, failure and critical-failure trio as lock picking,
        /// minus the sprung-trap case.
        /// </summary>
        public static string HARVEST_SUCCESS = "HARVEST_SUCCESS";

        public static string HARVEST_FAILURE = "HARVEST_FAILURE";

        public static string HARVEST_CRIT_FAILURE = "HARVEST_CRIT_FAILURE";

        public static string BROWSE_THROUGH_CONTENTS = "BROWSE_THROUGH_CONTENTS";

        /// <summary>
        /// Four activities each have a start key here and a TRY_TO_ key below, paired in order:
        /// practice, look into, contemplate, delve in.
        /// </summary>
        public static string BEGIN_TO_PRACTICE = "BEGIN_TO_PRACTICE";

        public static string LOOK_INTO_THE_DEPTHS = "LOOK_INTO_THE_DEPTHS";

        public static string CONTEMPLATE_THOUGHTS = "CONTEMPLATE_THOUGHTS";

        public static string DELVE_IN_YOUR_THOUGHTS = "DELVE_IN_YOUR_THOUGHTS";

        public static string TRY_TO_PRACTICE = "TRY_TO_PRACTICE";

        public static string TRY_TO_LOOK_INTO = "TRY_TO_LOOK_INTO";

        public static string TRY_TO_CONTEMPLATE = "TRY_TO_CONTEMPLATE";

        public static string TRY_TO_DELVE_IN = "TRY_TO_DELVE_IN";

        /// <summary>
        /// Two refusal keys that differ only in the BROKEN_ and DOUSED_ prefix, followed by a
        /// standalone attunement refusal.
        /// </summary>
        public static string BROKEN_CANT_TEACH_YOU = "BROKEN_CANT_TEACH_YOU";

        public static string DOUSED_CANT_TEACH_YOU = "DOUSED_CANT_TEACH_YOU";

        public static string NOT_SPIRITUALLY_ATTUNED = "NOT_SPIRITUALLY_ATTUNED";

        /// <summary>
        /// Six trap kinds recur in the same order across the blind-step, critical-failure and
        /// rest-failure groups: bear trap, spike trap, spider web, spiked pit, water pit, magic
        /// trap. Only the spider web also has a BLIND_FLOAT variant.
        /// </summary>
        public static string BLIND_STEP_BEAR_TRAP = "BLIND_STEP_BEAR_TRAP";

        public static string BLIND_STEP_SPIKE_TRAP = "BLIND_STEP_SPIKE_TRAP";

        public static string BLIND_STEP_SPIDER_WEB = "BLIND_STEP_SPIDER_WEB";

        public static string BLIND_FLOAT_SPIDER_WEB = "BLIND_FLOAT_SPIDER_WEB";

        public static string BLIND_STEP_SPIKED_PIT = "BLIND_STEP_SPIKED_PIT";

        public static string BLIND_STEP_WATER_PIT = "BLIND_STEP_WATER_PIT";

        public static string BLIND_STEP_MAGIC_TRAP = "BLIND_STEP_MAGIC_TRAP";

        /// <summary>
        /// TRAP_MASTER_CRIT_FAILURE comes before the six per-trap critical-failure keys and carries
        /// no trap-kind name.
        /// </summary>
        public static string TRAP_MASTER_CRIT_FAILURE = "TRAP_MASTER_CRIT_FAILURE";

        public static string BEAR_TRAP_CRIT_FAILURE = "BEAR_TRAP_CRIT_FAILURE";

        public static string SPIKE_TRAP_CRIT_FAILURE = "SPIKE_TRAP_CRIT_FAILURE";

        public static string SPIDER_WEB_CRIT_FAILURE = "SPIDER_WEB_CRIT_FAILURE";

        public static string SPIKED_PIT_CRIT_FAILURE = "SPIKED_PIT_CRIT_FAILURE";

        public static string WATER_PIT_CRIT_FAILURE = "WATER_PIT_CRIT_FAILURE";

        public static string MAGIC_TRAP_CRIT_FAILURE = "MAGIC_TRAP_CRIT_FAILURE";

        /// <summary>
        /// Resting has a single shared success key but a separate failure key for each trap kind.
        /// </summary>
        public static string REST_IN_TRAP_SUCCESS = "REST_IN_TRAP_SUCCESS";

        public static string BEAR_TRAP_REST_FAILURE = "BEAR_TRAP_REST_FAILURE";

        public static string SPIKE_TRAP_REST_FAILURE = "SPIKE_TRAP_REST_FAILURE";

        public static string SPIDER_WEB_REST_FAILURE = "SPIDER_WEB_REST_FAILURE";

        public static string SPIKED_PIT_REST_FAILURE = "SPIKED_PIT_REST_FAILURE";

        public static string WATER_PIT_REST_FAILURE = "WATER_PIT_REST_FAILURE";

        public static string MAGIC_TRAP_REST_FAILURE = "MAGIC_TRAP_REST_FAILURE";

        /// <summary>
        /// Three trigger kinds (alarm, crush, gate) each get a blind-step, step-on and you-see key,
        /// nine keys in all, grouped by prefix.
        /// </summary>
        public static string BLIND_STEP_ALARM_TRIGGER = "BLIND_STEP_ALARM_TRIGGER";

        public static string BLIND_STEP_CRUSH_TRIGGER = "BLIND_STEP_CRUSH_TRIGGER";

        public static string BLIND_STEP_GATE_TRIGGER = "BLIND_STEP_GATE_TRIGGER";

        public static string STEP_ON_ALARM_TRIGGER = "STEP_ON_ALARM_TRIGGER";

        public static string STEP_ON_CRUSH_TRIGGER = "STEP_ON_CRUSH_TRIGGER";

        public static string STEP_ON_GATE_TRIGGER = "STEP_ON_GATE_TRIGGER";

        public static string YOU_SEE_ALARM_TRIGGER = "YOU_SEE_ALARM_TRIGGER";

        public static string YOU_SEE_CRUSH_TRIGGER = "YOU_SEE_CRUSH_TRIGGER";

        public static string YOU_SEE_GATE_TRIGGER = "YOU_SEE_GATE_TRIGGER";

        /// <summary>
        /// Keys prefixed COD_ run from here down to COD_MANA_BURN. Keeping the prefix lets all of
        /// them be found together by name.
        /// </summary>
        public static string COD_RETIRE = "COD_RETIRE";

        public static string COD_CHEATER = "COD_CHEATER";

        public static string COD_UNKNOWN = "COD_UNKNOWN";

        public static string COD_FAILED_JUMP = "COD_FAILED_JUMP";

        public static string COD_SHIELD_BASH = "COD_SHIELD_BASH";

        public static string COD_LAVA_CHASM = "COD_LAVA_CHASM";

        public static string COD_WATER_CHASM = "COD_WATER_CHASM";

        public static string COD_SOUL_GEM = "COD_SOUL_GEM";

        public static string COD_FIRE_AURA = "COD_FIRE_AURA";

        public static string COD_FROST_AURA = "COD_FROST_AURA";

        public static string COD_SHOCK_AURA = "COD_SHOCK_AURA";

        public static string COD_POISON_AURA = "COD_POISON_AURA";

        public static string COD_DISEASE_AURA = "COD_DISEASE_AURA";

        public static string COD_HATEFUL_AURA = "COD_HATEFUL_AURA";

        public static string COD_ASPHYXIATION = "COD_ASPHYXIATION";

        public static string COD_PETRIFICATION = "COD_PETRIFICATION";

        public static string COD_CURSE_OF_AGONY = "COD_CURSE_OF_AGONY";

        public static string COD_DEADLY_POISON = "COD_DEADLY_POISON";

        public static string COD_LEECHING_POISON = "COD_LEECHING_POISON";

        public static string COD_BLOODY_FLUX = "COD_BLOODY_FLUX";

        public static string COD_BEING_ON_FIRE = "COD_BEING_ON_FIRE";

        public static string COD_BLEEDING_WOUND = "COD_BLEEDING_WOUND";

        public static string COD_EAT_TOO_MUCH = "COD_EAT_TOO_MUCH";

        public static string COD_DRINK_TOO_MUCH = "COD_DRINK_TOO_MUCH";

        public static string COD_HUNGER_DAMAGE = "COD_HUNGER_DAMAGE";

        public static string COD_THIRST_DAMAGE = "COD_THIRST_DAMAGE";

        public static string COD_PENETRATION = "COD_PENETRATION";

        public static string COD_REFLECTION = "COD_REFLECTION";

        /// <summary>
        /// COD_KILLED_BY is the only COD_ key whose name does not name a specific cause.
        /// </summary>
        public static string COD_KILLED_BY = "COD_KILLED_BY";

        public static string COD_BOULDER = "COD_BOULDER";

        public static string COD_BREAK_DOOR = "COD_BREAK_DOOR";

        public static string COD_FALLING_GATE = "COD_FALLING_GATE";

        public static string COD_JERKED_BY_LEVER = "COD_JERKED_BY_LEVER";

        public static string COD_LEVER_HIT_NUTS = "COD_LEVER_HIT_NUTS";

        public static string COD_SHROOM_SPORES = "COD_SHROOM_SPORES";

        public static string COD_BOOMSHROOM = "COD_BOOMSHROOM";

        public static string COD_BREAK_SIGN = "COD_BREAK_SIGN";

        public static string COD_BREAK_STORAGE = "COD_BREAK_STORAGE";

        public static string COD_PICK_STORAGE = "COD_PICK_STORAGE";

        /// <summary>
        /// Five trap causes appear twice, with _1 and _2 suffixes, in the same order: bear trap,
        /// spike trap, spiked pit, water pit, magic trap. The suffix is part of the string, so the
        /// two are distinct keys.
        /// </summary>
        public static string COD_BEAR_TRAP_1 = "COD_BEAR_TRAP_1";

        public static string COD_SPIKE_TRAP_1 = "COD_SPIKE_TRAP_1";

        public static string COD_SPIKED_PIT_1 = "COD_SPIKED_PIT_1";

        public static string COD_WATER_PIT_1 = "COD_WATER_PIT_1";

        public static string COD_MAGIC_TRAP_1 = "COD_MAGIC_TRAP_1";

        public static string COD_BEAR_TRAP_2 = "COD_BEAR_TRAP_2";

        public static string COD_SPIKE_TRAP_2 = "COD_SPIKE_TRAP_2";

        public static string COD_SPIKED_PIT_2 = "COD_SPIKED_PIT_2";

        public static string COD_WATER_PIT_2 = "COD_WATER_PIT_2";

        public static string COD_MAGIC_TRAP_2 = "COD_MAGIC_TRAP_2";

        public static string COD_BURNING = "COD_BURNING";

        public static string COD_CURSED_HEALING = "COD_CURSED_HEALING";

        /// <summary>
        /// The numbered COD_ keys (holy water, spell damage, instant death) also come in _1 and _2
        /// pairs, with each suffix part of its own string.
        /// </summary>
        public static string COD_HOLY_WATER_1 = "COD_HOLY_WATER_1";

        public static string COD_HOLY_WATER_2 = "COD_HOLY_WATER_2";

        public static string COD_ENERGY_STRAIN = "COD_ENERGY_STRAIN";

        public static string COD_MISCAST = "COD_MISCAST";

        public static string COD_SPELL_DAMAGE_1 = "COD_SPELL_DAMAGE_1";

        public static string COD_SPELL_DAMAGE_2 = "COD_SPELL_DAMAGE_2";

        public static string COD_INSTANT_DEATH_1 = "COD_INSTANT_DEATH_1";

        public static string COD_INSTANT_DEATH_2 = "COD_INSTANT_DEATH_2";

        public static string COD_TRANSMUTE_FAIL = "COD_TRANSMUTE_FAIL";

        public static string COD_MANA_BURN = "COD_MANA_BURN";

        /// <summary>
        /// Keys prefixed DLG_ run through DLG_THIRD_WISH.
        /// </summary>
        public static string DLG_FINAL_VERDICT = "DLG_FINAL_VERDICT";

        public static string DLG_DEATH_GREETING = "DLG_DEATH_GREETING";

        /// <summary>
        /// Six keys suffixed 0 to 5. They are separate fields, so a seventh step would need
        /// DLG_ROUNDS_PLAYED_6 declared here as well.
        /// </summary>
        public static string DLG_ROUNDS_PLAYED_0 = "DLG_ROUNDS_PLAYED_0";

        public static string DLG_ROUNDS_PLAYED_1 = "DLG_ROUNDS_PLAYED_1";

        public static string DLG_ROUNDS_PLAYED_2 = "DLG_ROUNDS_PLAYED_2";

        public static string DLG_ROUNDS_PLAYED_3 = "DLG_ROUNDS_PLAYED_3";

        public static string DLG_ROUNDS_PLAYED_4 = "DLG_ROUNDS_PLAYED_4";

        public static string DLG_ROUNDS_PLAYED_5 = "DLG_ROUNDS_PLAYED_5";

        /// <summary>
        /// Three wish keys, one per ordinal, each a separate string.
        /// </summary>
        public static string DLG_FIRST_WISH = "DLG_FIRST_WISH";

        public static string DLG_SECOND_WISH = "DLG_SECOND_WISH";

        public static string DLG_THIRD_WISH = "DLG_THIRD_WISH";

        /// <summary>
        /// One description key for each of the four attribute modifiers, followed by keys for
        /// resistance, amulet cooldown and talent learning.
        /// </summary>
        public static string STRENGTH_MODIFIER_DESC = "STRENGTH_MODIFIER_DESC";

        public static string AGILITY_MODIFIER_DESC = "AGILITY_MODIFIER_DESC";

        public static string STAMINA_MODIFIER_DESC = "STAMINA_MODIFIER_DESC";

        public static string CHARISMA_MODIFIER_DESC = "CHARISMA_MODIFIER_DESC";

        public static string RESISTANCE_DESC = "RESISTANCE_DESC";

        public static string AMULET_COOLDOWN_DESC = "AMULET_COOLDOWN_DESC";

        public static string CAN_LEARN_TALENT_DESC = "CAN_LEARN_TALENT_DESC";

        /// <summary>
        /// Screen text keys. The two summaries are separate strings for the king screen and the
        /// death screen.
        /// </summary>
        public static string KING_SCREEN_STORY = "KING_SCREEN_STORY";

        public static string KING_SCREEN_SUMMARY = "KING_SCREEN_SUMMARY";

        public static string DEATH_SCREEN_SUMMARY = "DEATH_SCREEN_SUMMARY";

        /// <summary>
        /// One description key per hero class, six in all. Each string embeds the class name
        /// between HERO_SCREEN_ and _DESC.
        /// </summary>
        public static string HERO_SCREEN_WARRIOR_DESC = "HERO_SCREEN_WARRIOR_DESC";

        public static string HERO_SCREEN_ARCHER_DESC = "HERO_SCREEN_ARCHER_DESC";

        public static string HERO_SCREEN_ASSASSIN_DESC = "HERO_SCREEN_ASSASSIN_DESC";

        public static string HERO_SCREEN_PALADIN_DESC = "HERO_SCREEN_PALADIN_DESC";

        public static string HERO_SCREEN_WIZARD_DESC = "HERO_SCREEN_WIZARD_DESC";

        public static string HERO_SCREEN_WARLOCK_DESC = "HERO_SCREEN_WARLOCK_DESC";

        /// <summary>
        /// Declared with no access modifier, so it is private to Localization. Every partial part
        /// of the class can use it, but nothing outside can.
        /// </summary>
        enum Concatenator
        {
            /// <summary>
            /// Members take the implicit values 0, 1 and 2 in declaration order. Reordering or
            /// inserting members shifts those numbers, which matters to any code that casts the
            /// values to integers or stores them.
            /// </summary>
            Paragraph,
            LineBreak,
            Space
        }
    }
}
