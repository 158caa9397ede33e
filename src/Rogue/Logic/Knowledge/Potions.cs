/*
 * Potions describes the potion kinds as single-bit flags and backs each bit with a row of static
 * item data used for names, descriptions, cost and probability. Instances are BitStorage sets of
 * those flags, and the static getters turn one flag into its data row through BitDefines.getBit.
 * usePotion is the entry point for drinking a potion, coating a main-hand weapon with it, or
 * splashing it on a target. After the printing and learning steps, usePotion sends the effect to
 * one private handler, which usually branches on whether the potion is cursed. initStaticData must
 * run before any getter or getEntries, because DATA and ENTRIES are only filled there.
 */
using System;
using Jaldalin.Utils;

namespace Rogue.Logic.Knowledge
{
    using Effects = Rogue.Logic.Creatures.Effects;

    /// <summary>
    /// The kind of potions can be drunk from a bottle.
    /// </summary>

    public class Potions : BitStorage
    {
        public Potions()
            : base()
        { }

        /// <summary>
        /// The known bitmask is handed unchanged to BitStorage, so any mix of the flags below can
        /// be stored, including bits above POTION_MASK.
        /// </summary>
        public Potions(long known)
            : base(known)
        { }

        public Potions(Potions potions)
            : base(potions)
        { }

        // Antidote will cure by degrees the following ailments: poison, disease
        public const long ANTIDOTE = 1;
        public const long AWARENESS = 2;
        // Blindness blinds (duh!)
        public const long BLINDNESS = 4;
        // Burning damages the drinker, and create a fire status on it
        public const long BURNING = 8;
        public const long CHARMING = 16;
        // Confusion confuses Creature who drink it.
        public const long CONFUSION = 32;
        // Deafness deafens.
        public const long DEAFNESS = 64;
        public const long DEATH = 128;
        // Draining is a poison which will damage nicely
        public const long DRAINING = 256;
        // Energy gives a short boost of energy.
        public const long ENERGY = 512;
        // Healing gives a short boost of health.
        public const long HEALING = 1024;
        // Holy Water will help (heh!) against daemons and undead
        public const long HOLY_WATER = 2048;
        public const long INSIGHT = 4096;
        public const long LEECHING = 8192;
        public const long LITERACY = 16384;
        public const long PARALYSIS = 32768;
        public const long SICKNESS = 65536;
        // Silencing is a poison which silences without mercy...
        public const long SILENCING = 131072;
        // Sleeping is a paralyzing poison.
        public const long SLEEPING = 262144;
        // Slowing is a poison
        public const long SLOWNESS = 524288;
        // Swiftness increases speed for a limited time.
        public const long SWIFTNESS = 1048576;
        public const long TROLL_BLOOD = 2097152;
        public const long WILLPOWER = 4194304;

        public const long WOLF_FORM = 8388608;

        public const long STRENGTH = 16777216;
        public const long AGILITY = 33554432;
        public const long STAMINA = 67108864;
        public const long CHARISMA = 134217728;

        public const long CLOTTING = 268435456;

        public const long FLOATING = 536870912;

        // The Mask for Potions
        public const long POTION_MASK = 1073741823; // (FLOATING * 2) - 1

        // The Mask for Poison potions
        // Poisons: BLINDNESS, CHARMING, CONFUSION, DEAFNESS, DEATH, DRAINING, LEECHING, PARALYSIS, SILENCING, SLEEPING, SLOWNESS
        public const long POISON_MASK = BLINDNESS | CHARMING | CONFUSION | DEAFNESS | DEATH | DRAINING | LEECHING | PARALYSIS | SILENCING | SLEEPING | SLOWNESS;

        // The Mask for Disease potions
        public const long DISEASE_MASK = SICKNESS;

        // The Mask for Damage potions
        // Damage: BURNING, HOLY_WATER
        public const long DAMAGE_MASK = BURNING | HOLY_WATER;

        /// <summary>
        /// Stays zero until initStaticData runs, then holds the number of DATA rows, which
        /// getEntries reports for every instance.
        /// </summary>
        public static int ENTRIES = 0;

        /// <summary>
        /// Row n describes the potion whose flag is bit n, so the rows must stay in the same order
        /// as the constants above: ANTIDOTE (1, bit 0) is row 0 and FLOATING (bit 29) is row 29.
        /// </summary>
        private static ItemData[] DATA;

        /// <summary>
        /// Builds the data table and sets ENTRIES; calling it again replaces the table with fresh
        /// objects.
        /// </summary>
        public static void initStaticData()
        {
            DATA = new ItemData[] {
                new ItemData("Potion of Antidote", StrCat.PotionNames, StrCat.PotionDescs, 20, 5),
                new ItemData("Potion of Awareness", StrCat.PotionNames, StrCat.PotionDescs, 50, 1),
                new ItemData("Potion of Blindness", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Burning", StrCat.PotionNames, StrCat.PotionDescs, 20, 3),
                new ItemData("Potion of Charming", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Confusion", StrCat.PotionNames, StrCat.PotionDescs, 30, 3),
                new ItemData("Potion of Deafness", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Death", StrCat.PotionNames, StrCat.PotionDescs, 30, 3),
                new ItemData("Potion of Draining", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Energy", StrCat.PotionNames, StrCat.PotionDescs, 20, 5),
                new ItemData("Potion of Healing", StrCat.PotionNames, StrCat.PotionDescs, 20, 5),
                new ItemData("Potion of Holy Water", StrCat.PotionNames, StrCat.PotionDescs, 10, 5),
                new ItemData("Potion of Insight", StrCat.PotionNames, StrCat.PotionDescs, 50, 3),
                new ItemData("Potion of Leeching", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Literacy", StrCat.PotionNames, StrCat.PotionDescs, 50, 1),
                new ItemData("Potion of Paralysis", StrCat.PotionNames, StrCat.PotionDescs, 30, 3),
                new ItemData("Potion of Sickness", StrCat.PotionNames, StrCat.PotionDescs, 10, 5),
                new ItemData("Potion of Silencing", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Sleeping", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Slowness", StrCat.PotionNames, StrCat.PotionDescs, 20, 2),
                new ItemData("Potion of Swiftness", StrCat.PotionNames, StrCat.PotionDescs, 30, 3),
                new ItemData("Potion of Troll Blood", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
                new ItemData("Potion of Willpower", StrCat.PotionNames, StrCat.PotionDescs, 50, 1),
                new ItemData("Potion of Wolf Form", StrCat.PotionNames, StrCat.PotionDescs, 50, 1),
                new ItemData("Potion of Strength", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
                new ItemData("Potion of Agility", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
                new ItemData("Potion of Stamina", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
                new ItemData("Potion of Charisma", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
                new ItemData("Potion of Clotting", StrCat.PotionNames, StrCat.PotionDescs, 10, 5),
                new ItemData("Potion of Floating", StrCat.PotionNames, StrCat.PotionDescs, 30, 2),
            };
            // With the thirty rows above ENTRIES becomes 30, matching the thirty flag bits covered
            // by POTION_MASK.
            ENTRIES = DATA.Length;
        }

        /// <summary>
        /// Fallback row returned by every static getter when a value does not map to a row in DATA.
        /// </summary>
        private static ItemData EMPTY_POTION = new ItemData("Empty Potion", StrCat.PotionNames, StrCat.PotionDescs, 10, 5);

        /// <summary>
        /// Returns the shared static count, so it reads zero if initStaticData has not been called
        /// yet.
        /// </summary>
        public override int getEntries()
        {
            return ENTRIES;
        }

        // Public static functions

        public static String getName(long potion)
        {
            // getBit turns the flag into a row index; a negative or too-large index falls back to
            // EMPTY_POTION. DATA is read before the range check, so this throws if initStaticData
            // has not run. The getters below all use the same lookup and differ only in the field
            // they return.
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].name;
            else
                return EMPTY_POTION.name;
        }

        public static String getLocalizedName(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].localized;
            else
                return EMPTY_POTION.localized;
        }

        public static String getUpperCaseName(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].uppercase;
            else
                return EMPTY_POTION.uppercase;
        }

        public static String getLowerCaseName(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].lowercase;
            else
                return EMPTY_POTION.lowercase;
        }

        public static String getDesc(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].desc;
            else
                return EMPTY_POTION.desc;
        }

        public static int getBaseCost(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].baseCost;
            else
                return EMPTY_POTION.baseCost;
        }

        public static int getProbability(long potion)
        {
            int bit = BitDefines.getBit(potion);
            if(bit >= 0 && bit < DATA.Length)
                return DATA[bit].probability;
            else
                return EMPTY_POTION.probability;
        }

        /// <summary>
        /// Maps a single poison flag to the matching Poisons value, for example DEATH gives
        /// Poisons.DEADLY_POISON, and returns zero for anything else.
        /// </summary>
        public static long getPoisonEffect(long potion)
        {
            // The mask test only guards the switch. The cases compare the whole value, so a value
            // holding a poison bit together with any other bit, such as DEATH | HEALING, matches
            // no case and returns zero.
            if((potion & POISON_MASK) > 0)
            {
                switch(potion)
                {
                    case BLINDNESS:     return Poisons.BLINDING_POISON;
                    case CHARMING:      return Poisons.CHARMING_POISON;
                    case CONFUSION:     return Poisons.CONFUSING_POISON;
                    case DEAFNESS:      return Poisons.DEAFENING_POISON;
                    case DEATH:         return Poisons.DEADLY_POISON;
                    case DRAINING:      return Poisons.DRAINING_POISON;
                    case LEECHING:      return Poisons.LEECHING_POISON;
                    case PARALYSIS:     return Poisons.PARALYTIC_POISON;
                    case SILENCING:     return Poisons.SILENCING_POISON;
                    case SLEEPING:      return Poisons.SLEEPING_POISON;
                    case SLOWNESS:      return Poisons.SLOWING_POISON;
                }
            }
            return 0;
        }
        public static long getDiseaseEffect(long potion)
        {
            // SICKNESS is the only bit in DISEASE_MASK and the only case, so every other value, or
            // SICKNESS mixed with other bits, returns zero.
            if((potion & DISEASE_MASK) > 0)
            {
                switch(potion)
                {
                    case SICKNESS:      return CHARMING;
                }
            }
            return 0;
        }

        /// <summary>
        /// Applies the potion held by creature. With a null target the creature drinks it, or coats
        /// its weapon if the potion is a known poison. With a non-null target the potion is
        /// splashed on that target. Returns false on invalid input or when a blessed potion
        /// refills, and true otherwise.
        /// </summary>
        public static bool usePotion(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            // A missing creature or potion, or an effect value of zero or less, applies nothing
            // and returns false.
            if(creature == null || potion == null || potion.getEffect() <= 0)
                return false;

            // Splashing skips the drinking messages, the weapon coating and the blessed refill,
            // and only runs the effect handler on the target.
            bool splashAttack = (target != null);        // Means that this potion hits a target during a splash attack.
            long effect = potion.getEffect();

            if(!splashAttack)
            {
                // Weapon coating is only offered for potions the creature already knows; unknown
                // potions are always drunk.
                if(creature.isPotionKnown(effect))
                {
                    if((effect & POISON_MASK) > 0)
                    {
                        // Search the creature's weapon for a Poisonable instance.
                        Items.Item item = creature.getMainHandItem();
                        // The weapon must implement Poisonable; with no such item the poison
                        // potion falls through and is drunk like any other.
                        if(item != null && item is Items.Poisonable)
                        {
                            Items.Poisonable mainHandPoisonable = (Items.Poisonable) item;

                            long poisonEffect = getPoisonEffect(effect);
                            // Averages the two potencies with integer division, for example weapon
                            // 1 and potion 4 give (1 + 4) / 2 = 2.
                            int poisonPotency = (mainHandPoisonable.getPotency() + potion.getPotency()) / 2;
                            // A blessed potion, or a creature with the NIGHTSHADE legendary
                            // effect, always coats at potency 3 whatever the average was.
                            if(potion.isBlessed() || creature.hasLegendaryEffect(Items.Weapon.NIGHTSHADE))
                                poisonPotency = 3;

                            // Apply the poison.
                            mainHandPoisonable.addPoison(poisonEffect, poisonPotency);
                            {
                                // The event is raised for every creature that coats its weapon,
                                // while the message, sound and legendary imbue below are for the
                                // player only.
                                creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));

                                // Print a message.
                                if(creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "You apply %s on your %s.", new string[] {
                                        Poisons.getLowerCaseName(poisonEffect), item.getLowerCaseName()
                                    }), false);
                                    SoundDefines.playLootSound(potion);
                                    // Only a deadly coating from a blessed or potent potion calls
                                    // imbueLegendaryEffect with NIGHTSHADE, which ties into the
                                    // potency-3 override above.
                                    if(poisonEffect == Poisons.DEADLY_POISON)
                                    {
                                        if(potion.isBlessed() || potion.isPotent())
                                            Enchants.imbueLegendaryEffect(Challenge.NIGHTSHADE, Items.Weapon.NIGHTSHADE);
                                    }
                                }

                                // Blessed bottles magically refill.
                                if(potion.isBlessed())
                                {
                                    if(creature == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "%s magically refills.", new String[] {
                                            potion.getTheName(true)
                                        }), false);
                                        ParticleEffects.showRefillEffect(creature.getX(), creature.getY(), 500);
                                    }
                                    // The refill raises potency to at least 3 and clears the
                                    // blessing, so a bottle refills only once per blessing;
                                    // returning false here ends usePotion before any effect
                                    // handler runs.
                                    if(potion.getPotency() < 3)
                                        potion.setPotency(3);
                                    potion.setBlessed(false);
                                    return false;
                                }
                                else
                                    return true;
                            }
                        }
                    }

                    // Print a message
	                if(creature == Singletons.player)
                    {
                        // This branch is the drink of a known potion; the message uses the
                        // prefixed name because the kind is already known.
                        SoundDefines.playSound(Sound.Drink, creature, null);
                        Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "You drink %s.", new String[] {
                            potion.getPrefixedName(false)
                        }), false);
                    }
                }
                else
                {
                    if(creature == Singletons.player)
                    {
                        SoundDefines.playSound(Sound.Drink, creature, null);
                        // The player learns the potion kind just by drinking it, before the
                        // message is chosen.
                        Singletons.player.setPotionKnown(effect, true);
                        if(potion.isIdentified())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "You drink %s.", new String[] {
                                potion.getPrefixedName(false)
                            }), false);
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "You drink an unknown potion."), false);
                        }
                    }
                }
            }

            // From here on target is never null: when drinking, the drinker is also the one
            // affected.
            if(target == null)
                target = creature;

            // Only splashes thrown by the player are reported here; the handlers print their own
            // results.
            if(creature == Singletons.player && splashAttack)
            {
    			Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "The potion breaks and its contents splash on %s.", new String[] {
                    target.getTheName(false)
                }), false);
            }

            // Each case matches one exact flag, so an effect holding several bits runs no handler,
            // yet the refill check below still runs. Talent potions pass a talent key, not their
            // own flag, and handleTalentEffect maps that key to the effect to apply.
            switch(effect)
            {
                case ANTIDOTE:      handleAntidote(creature, potion, target); break;
                case AWARENESS:     handleTalentEffect(creature, potion, SWIFTNESS, target); break;
                case BLINDNESS:     handlePoisonEffect(creature, potion, Effects.BLINDING_POISON, target); break;
                case BURNING:       handleBurning(creature, potion, target); break;
                case CHARMING:      handlePoisonEffect(creature, potion, Effects.CHARMING_POISON, target); break;
                case CONFUSION:     handlePoisonEffect(creature, potion, Effects.CONFUSING_POISON, target); break;
                case DEAFNESS:      handlePoisonEffect(creature, potion, Effects.DEAFENING_POISON, target); break;
                case DEATH:         handlePoisonEffect(creature, potion, Effects.DEADLY_POISON, target); break;
                case DRAINING:      handlePoisonEffect(creature, potion, Effects.DRAINING_POISON, target); break;
                case ENERGY:        handleEnergy(creature, potion, target); break;
                case HEALING:       handleHealing(creature, potion, target); break;
                case HOLY_WATER:    handleHolyWater(creature, potion, target); break;
                case INSIGHT:       handleInsight(creature, potion, target); break;
                case LEECHING:      handlePoisonEffect(creature, potion, Effects.LEECHING_POISON, target); break;
                case LITERACY:      handleTalentEffect(creature, potion, INSIGHT, target); break;
                case PARALYSIS:     handlePoisonEffect(creature, potion, Effects.PARALYTIC_POISON, target); break;
                case SICKNESS:      handleSickness(creature, potion, target); break;
                case SILENCING:     handlePoisonEffect(creature, potion, Effects.SILENCING_POISON, target); break;
                case SLEEPING:      handlePoisonEffect(creature, potion, Effects.SLEEPING_POISON, target); break;
                case SLOWNESS:      handlePoisonEffect(creature, potion, Effects.SLOWING_POISON, target); break;
                case SWIFTNESS:     handleSwiftness(creature, potion, target); break;
                case TROLL_BLOOD:   handleTrollBlood(creature, potion, target); break;
                case WILLPOWER:     handleTalentEffect(creature, potion, WILLPOWER, target); break;
                case WOLF_FORM:     handleTalentEffect(creature, potion, STRENGTH, target); break;
                case STRENGTH:      handleAbilityEffect(creature, potion, Effects.STRENGTH_BONUS, Effects.STRENGTH_DAMAGE, target); break;
                case AGILITY:       handleAbilityEffect(creature, potion, Effects.AGILITY_BONUS, Effects.AGILITY_DAMAGE, target); break;
                case STAMINA:       handleAbilityEffect(creature, potion, Effects.STAMINA_BONUS, Effects.STAMINA_DAMAGE, target); break;
                case CHARISMA:      handleAbilityEffect(creature, potion, Effects.CHARISMA_BONUS, Effects.CHARISMA_DAMAGE, target); break;
                case CLOTTING:      handleClotting(creature, potion, target); break;
                case FLOATING:      handleFloating(creature, potion, target); break;
            }

            // Blessed bottles magically refill.
            if(!splashAttack && potion.isBlessed())
            {
                // Same refill as in the coating branch: only the player sees the message and the
                // particle effect, but every blessed drinker's bottle is refilled.
                if(creature == Singletons.player)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.PotionLogs, "%s magically refills.", new String[] {
                        potion.getTheName(true)
                    }), false);
                    ParticleEffects.showRefillEffect(creature.getX(), creature.getY(), 500);
                }
                if(potion.getPotency() < 3)
                    potion.setPotency(3);
                potion.setBlessed(false);
                // false tells the caller the potion refilled; true is returned for a normal drink
                // and for every splash.
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Rolls potency six-sided dice and multiplies by 10, for example potency 3 rolls 3D6 for
        /// 30 to 180. A potency of zero or less rolls a single D6, so 10 to 60.
        /// </summary>
        private static int getDefaultDuration(Items.Potion potion)
        {
            if(potion.getPotency() > 0)
                return Dice.roll(potion.getPotency() + "D6") * 10;
            else
                return Dice.roll("D6") * 10;
        }
        /// <summary>
        /// Inverse of getDefaultDuration: weaker potions roll more dice. Potency 1 gives 4D6 times
        /// 10, potency 4 gives 1D6 times 10, and potency 5 or more falls back to 1D6 times 10.
        /// </summary>
        private static int getInverseDuration(Items.Potion potion)
        {
            int inversePotency = 5 - potion.getPotency();
            if(inversePotency > 0)
                return Dice.roll(inversePotency + "D6") * 10;
            else
                return Dice.roll("D6") * 10;
        }

        // private static functions

        private static void handleAbilityEffect(Creatures.Creature creature, Items.Potion potion, int bonusEffect, int damageEffect, Creatures.Creature target)
        {
            // Potency 3 adds three separate effects of 3 * 360 = 1080 each; potency zero or less
            // counts as 1 for both the count and the duration, while the raw potency is still
            // passed to each effect.
            int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
            if(potion.isCursed())
            {
                // A cursed potion applies the damage version of the ability effect, otherwise the
                // bonus version, using the same count and duration.
                for(int i = 0; i < multiplier; ++i)
                    target.getEffects().addDamageEffect(damageEffect, multiplier * 360, potion.getPotency(), creature.getID());
            }
            else
            {
                for(int i = 0; i < multiplier; ++i)
                    target.getEffects().addBonusEffect(bonusEffect, multiplier * 360, potion.getPotency(), creature.getID());
            }
        }

        private static void handleTalentEffect(Creatures.Creature creature, Items.Potion potion, long talent, Creatures.Creature target)
        {
            // A cursed talent potion does not grant anything: it flips a random bit of the
            // target's known talents instead.
            if(potion.isCursed())
            {
                Talents targetTalents = target.getKnownTalents();
                long toggle = targetTalents.getValue();
                // toggleRandomBit is only called when at least one talent is known, thanks to
                // short-circuit evaluation; if none is known, or the toggle returns zero or less,
                // the no-effect message is printed.
                if(toggle > 0 && (toggle = targetTalents.toggleRandomBit()) > 0)
                {
                    if(target == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."), false);
                        Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, target, 0L));
                    }
                }
                else
                    Localization.printPotionHasNoEffect(target, potion);
            }
            else
            {
                // Only the four keys below give an effect; any other key leaves -1 and ends in the
                // no-effect message.
                int talentEffect = -1;
                switch(talent)
                {
                    case INSIGHT:       talentEffect = Effects.LITERATE; break;
                    case SWIFTNESS:     talentEffect = Effects.INFORMED; break;
                    case WILLPOWER:     talentEffect = Effects.FEARLESS; break;
                    case STRENGTH:      talentEffect = Effects.BESTIAL; break;
                }

                // A target that already knows the talent gets nothing, so the temporary effect
                // only helps those who lack it.
                if(talentEffect >= 0 && !target.isTalentKnown(talent))
                {
                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    // Lasts potency times 1000, for example 2000 at potency 2. A false result from
                    // addStatusEffect is reported as a refresh of an effect already present, and
                    // the learned event is only raised for the player.
                    if(target.getEffects().addStatusEffect(talentEffect, multiplier * 1000, potion.getPotency(), creature.getID(), false))
                    {
                        if(target == Singletons.player)
                            Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_LEARNED, Singletons.player, 0L));
                    }
                    else
                        Localization.printRefreshedByPotion(target, potion, Effects.getLowerCaseName(talentEffect));
                }
                else
                    Localization.printPotionHasNoEffect(target, potion);
            }
        }

        private static void handlePoisonEffect(Creatures.Creature creature, Items.Potion potion, int effect, Creatures.Creature target)
        {
            // Poison-immune targets get only the no-effect message; otherwise the poison lasts
            // getDefaultDuration at the potion's own potency.
            if(target.isImmuneToPoison())
            {						
                // Print a message
                Localization.printPotionHasNoEffect(target, potion);
            }
            else
            {
                String effectName = Effects.getLowerCaseName(effect);

                // A true result is reported as a new affliction and false as a refresh; the other
                // handlers read addPoisonEffect's result the same way.
                if(target.getEffects().addPoisonEffect(effect, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                    Localization.printAffectedByPotion(target, potion, effectName);
                else
                    Localization.printRefreshedByPotion(target, potion, effectName);
            }
        }

        private static void handleAntidote(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            // A cursed antidote does the reverse of a cure: it applies deadly poison for potency
            // times 20, for example 60 at potency 3.
            if(potion.isCursed())
            {
                if(target.isImmuneToPoison())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    String effectName = Effects.getLowerCaseName(Effects.DEADLY_POISON);

                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    if(target.getEffects().addPoisonEffect(Effects.DEADLY_POISON, multiplier * 20, potion.getPotency(), creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                    else
                        Localization.printRefreshedByPotion(target, potion, effectName);
                }
            }
            else
            {
                // Without a curse the antidote removes up to potency ailments, at least one; for
                // example potency 2 against three poisons removes two of them.
                int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                Creatures.Effects effects = target.getEffects();

                int curesMade = 0;
                for(int i = 0; i < multiplier; ++i)
                {
                    int count = effects.getEffectCount();
                    // Each pass rescans from index 0, removes the first poison or disease found
                    // and breaks, because the removal changes the list and the count read for this
                    // pass no longer holds.
                    for(int j = 0; j < count; ++j)
                    {
                        Creatures.Effect effect = effects.getEffect(j);
                        if(effect.isDiseaseEffect() || effect.isPoisonEffect())
                        {
                            Singletons.combatLog.println(Creatures.Effects.getRemoveString(target, effect.getType()), false);
                            effects.removeEffect(effect);
                            curesMade++;
                            break;
                        }
                    }
                }

                // Only when not a single ailment was removed does the target see the no-effect
                // message.
                if(curesMade == 0)
                    Localization.printPotionHasNoEffect(target, potion);
            }
        }

        private static void handleBurning(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
            // Burning rolls potency D6, at least 1D6, for example 3D6 at potency 3.
            int burningDamage = Dice.roll(multiplier + "D6");
            // Fire resistance only reduces a splash on someone else; a creature hit by its own
            // potion takes the full roll.
            if(target != creature)
                burningDamage -= target.getModifiedFireResistance(false);
            // Resistance can push the damage to zero or below, and then no health is removed.
            if(burningDamage > 0)
                target.adjustHealth(-burningDamage, creature.getID());
            // The cause of death is recorded after the damage, and only for the player.
            if(target.getHealth() <= 0 && target == Singletons.player)
            {
                Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_BURNING, new String [] { Localization.getPronounString(Pronoun.He) }));
            }
            if(!target.isImmuneToFire())
            {
                // The fire status lasts D6 plus potency and is added whether or not any damage got
                // through, unless the target is immune to fire.
                target.getEffects().addStatusEffect(Effects.ON_FIRE, Dice.roll("D6") + potion.getPotency(), potion.getPotency(), creature.getID(), false);
                SoundDefines.playSound(Sound.OnFire, target, null);
            }
        }

        private static void handleEnergy(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToPoison())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    // The cursed potion first drains all current energy by subtracting the current
                    // value, then adds draining poison for potency times 20.
                    target.adjustEnergy(-target.getEnergy());

                    String effectName = Effects.getLowerCaseName(Effects.DRAINING_POISON);

                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    if(target.getEffects().addPoisonEffect(Effects.DRAINING_POISON, multiplier * 20, potion.getPotency(), creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                }
            }
            else
            {
                int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                // Without a curse the energy gain equals the potency, at least 1, and a timed
                // energised status is added on top.
                target.adjustEnergy(multiplier);
                if(!target.getEffects().addStatusEffect(Effects.ENERGISED, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "energised effect"));
                }
            }
        }

        private static void handleHealing(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                // Cursed healing always deals 5D6 whatever the potency, with a null source instead
                // of the drinker's ID.
                target.adjustHealth(-Dice.roll("5D6"), null);
                if(target.getHealth() <= 0 && target == Singletons.player)
                {
                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_CURSED_HEALING, new String [] { Localization.getPronounString(Pronoun.He) }));
                }
            }
            else
            {
                int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                target.adjustHealth(Dice.roll(multiplier + "D6"), null);
                // Also remove damage effects when healed.
                Creatures.Effect damageEffect = target.getEffects().findDamageEffect();
                // Healing removes at most one damage effect, the one findDamageEffect returns,
                // before adding the vitalised status.
                if(damageEffect != null)
                    target.getEffects().removeDamageEffect(damageEffect);
                if(!target.getEffects().addStatusEffect(Effects.VITALISED, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "vitalised effect"));
                }
            }
        }

        private static void handleHolyWater(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            // Only daemons and undead are hurt by holy water; every other target gets the
            // no-effect message.
            if(target.isDaemon() || target.isUndead())
            {
                int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                int holyWaterDamage = Dice.roll(multiplier + "D6");
                target.adjustHealth(-holyWaterDamage, creature.getID());
                if(target.getHealth() <= 0 && target == Singletons.player)
                {
                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_HOLY_WATER_1, new String [] { Localization.getPronounString(Pronoun.He) }));
                }
                if(!target.isImmuneToInstantDeath())
                {
                    // Instant death happens when D6 plus potency reaches 6: at potency 0 only a
                    // roll of 6 kills, at potency 3 rolls of 3 or more kill, and from potency 5 on
                    // it always kills. The check runs after the damage, even if that damage
                    // already left no health.
                    if((Dice.roll("D6") + potion.getPotency() >= 6))
                    {
                        if(target == Singletons.player)
                            Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_HOLY_WATER_2, new String [] { Localization.getPronounString(Pronoun.He) }));
                        target.killInstantly(creature.getID());
                    }
                }
            }
            else
            {
                Localization.printPotionHasNoEffect(target, potion);
            }
        }

        private static void handleInsight(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToPoison())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    String effectName = Effects.getLowerCaseName(Effects.BLINDING_POISON);

                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    if(target.getEffects().addPoisonEffect(Effects.BLINDING_POISON, multiplier * 20, potion.getPotency(), creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                }
            }
            else
            {
                // Only a failed add prints anything here; a new insightful status is added
                // silently.
                if(!target.getEffects().addStatusEffect(Effects.INSIGHTFUL, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "insightful effect"));
                }
            }
        }

        private static void handleSickness(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            // Potency decides how many extra diseases are added after rotting flesh; at potency 0
            // only rotting flesh is added.
            int numberOfPoisons = potion.getPotency();
            if(target.isImmuneToDisease())
            {
                // Print a message
                Localization.printPotionHasNoEffect(target, potion);
            }
            else
            {
                int[] effectTypes = { Effects.BONE_PLAGUE, Effects.ITCHING_GROIN, Effects.SWOLLEN_JOINT, Effects.BLOODY_FLUX, Effects.ROTTING_FLESH, Effects.DUNGEON_FEVER, Effects.PUTRID_BREATH, Effects.BURNING_LUNG, Effects.ACHING_MUSCLE };
                String effectName = Effects.getLowerCaseName(Effects.ROTTING_FLESH);
                // Diseases get half the potency with integer division, so potency 3 gives 1 and
                // potency 1 gives 0.
                if(target.getEffects().addDiseaseEffect(Effects.ROTTING_FLESH, getDefaultDuration(potion), potion.getPotency() / 2, creature.getID(), false))
                    Localization.printAffectedByPotion(target, potion, effectName);
                else
                    Localization.printRefreshedByPotion(target, potion, effectName);

                long affectedPools = 16;
                // Each pass asks for a random clear bit of affectedPools below Diseases.ENTRIES
                // and uses its index to pick from effectTypes.
                for(int i = 0; i < numberOfPoisons; ++i)
                {
                    int randomBit = BitDefines.getRandomZeroBit(affectedPools, Diseases.ENTRIES);
                    if(randomBit >= 0 && randomBit < Diseases.ENTRIES)
                    {
                        long randomPoison = BitDefines.BITSL[randomBit];
                        
                        effectName = Effects.getLowerCaseName(effectTypes[randomBit]);
                        if(target.getEffects().addDiseaseEffect(effectTypes[randomBit], getDefaultDuration(potion), potion.getPotency() / 2, creature.getID(), false))
                            Localization.printAffectedByPotion(target, potion, effectName);
                        else
                            Localization.printRefreshedByPotion(target, potion, effectName);

                        // The chosen bit is added into affectedPools so that later passes, which
                        // ask for a clear bit, do not pick the same disease again in this call.
                        affectedPools += randomPoison;
                    }
                }
            }
        }

        private static void handleSwiftness(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToPoison())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    String effectName = Effects.getLowerCaseName(Effects.SLOWING_POISON);

                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    if(target.getEffects().addPoisonEffect(Effects.SLOWING_POISON, multiplier * 20, potion.getPotency(), creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                    else
                        Localization.printRefreshedByPotion(target, potion, effectName);
                }
            }
            else
            {
                // Like the other status potions, the hastened status lasts getDefaultDuration and
                // only a failed add prints the refresh message.
                if(!target.getEffects().addStatusEffect(Effects.HASTENED, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "hastened effect"));
                }
            }
        }

        private static void handleTrollBlood(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToPoison())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    String effectName = Effects.getLowerCaseName(Effects.DEADLY_POISON);

                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    if(target.getEffects().addPoisonEffect(Effects.DEADLY_POISON, multiplier * 20, potion.getPotency(), creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                    else
                        Localization.printRefreshedByPotion(target, potion, effectName);
                }
            }
            else
            {
                // Troll blood gives the same vitalised status as healing but restores no health,
                // and reports a refresh under the label regeneration effect.
                if(!target.getEffects().addStatusEffect(Effects.VITALISED, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "regeneration effect"));
                }
            }
        }

        private static void handleClotting(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToBleed())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    int multiplier = (potion.getPotency() > 0) ? potion.getPotency() : 1;
                    // A cursed clotting potion makes the target bleed for potency times 10, for
                    // example 30 at potency 3, unless it is immune to bleeding.
                    if(!target.getEffects().addStatusEffect(Effects.WOUNDED, multiplier * 10, potion.getPotency(), creature.getID(), false))
                        Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "bleed effect"));
                }
            }
            else
            {
                // The drain below uses the inverse potency, so a weak potion drains hard: potency
                // 1 gives draining poison at potency 4 for 4D6 times 10.
                int inversePotency = 5 - potion.getPotency();

                Creatures.Effects effects = target.getEffects();
                int curesMade = 0;

                // Only one wounded effect is removed, the one findEffect returns, and the removal
                // string is printed before it is taken off.
                Creatures.Effect bleedEffect = effects.findEffect(Effects.WOUNDED);
                if(bleedEffect != null)
                {
                    Singletons.combatLog.println(Creatures.Effects.getRemoveString(target, bleedEffect.getType()), false);
                    effects.removeEffect(bleedEffect);
                    curesMade++;
                }

                // The blood clotting serum drains the drinker unless it is blessed
                if(!target.isImmuneToPoison() && !potion.isBlessed())
                {
                    String effectName = Effects.getLowerCaseName(Effects.DRAINING_POISON);
                    if(target.getEffects().addPoisonEffect(Effects.DRAINING_POISON, getInverseDuration(potion), inversePotency, creature.getID(), false))
                        Localization.printAffectedByPotion(target, potion, effectName);
                    else
                        Localization.printRefreshedByPotion(target, potion, effectName);
                }
                else if(curesMade == 0)
                    Localization.printPotionHasNoEffect(target, potion);
            }
        }

        private static void handleFloating(Creatures.Creature creature, Items.Potion potion, Creatures.Creature target)
        {
            if(potion.isCursed())
            {
                if(target.isImmuneToStun())
                {
                    // Print a message
                    Localization.printPotionHasNoEffect(target, potion);
                }
                else
                {
                    // A cursed floating potion stuns for a fixed 12 at potency 5, whatever its own
                    // potency; no message is printed here when the stun is refreshed.
                    target.getEffects().addStatusEffect(Effects.STUNNED, 12, 5, creature.getID(), false);
                }
            }
            else
            {
                // A levitated status lasts getDefaultDuration; as with the other statuses, only a
                // failed add prints the refresh message.
                if(!target.getEffects().addStatusEffect(Effects.LEVITATED, getDefaultDuration(potion), potion.getPotency(), creature.getID(), false))
                {
                    Localization.printRefreshedByPotion(target, potion, Localization.getString(StrCat.PotionLogs, "levitation effect"));
                }
            }
        }
    }
}
