namespace Rogue.Logic
{
    using Jaldalin.Utils ;
    using Rogue.Logic.Creatures ;
    using Rogue.Logic.Items ;
    using Knowledge ;

    /// <summary>The dice rolling class used for random events.<para /></summary>
	public static class Dice
    {
        /// <summary>The value returned by an ability check to specify a success.</summary>
        public const int SUCCESS = 1 ;

        /// <summary>The value returned by an ability check to specify a critical success.</summary>
        public const int CRITICAL_SUCCESS = 3 ;

        /// <summary>The value returned by an ability check to specify a failure.</summary>
        public const int FAILURE = 4 ;

        /// <summary>The value returned by an ability check to specify a critical failure.</summary>
        public const int CRITICAL_FAILURE = 12 ;

        /// <summary>The value returned by an ability check to specify an impossible action to perform.</summary>
        public const int IMPOSSIBLE = 16 ;

        /// <summary>Define a constant for when the roll is currently stating either a + or - sign.</summary>
        private const int SIGN = 0 ;

        /// <summary>Define a constant for when the roll is currently reading the dice multiplier digits.</summary>
        private const int PREFIX = 1 ;

        /// <summary>Define a constant for when the roll is currently reading the dice type digits.</summary>
        private const int DICE = 2 ;

        /// <summary>Define a constant for when the roll is currently stating either end of roll or a modifier.</summary>
        private const int SUFFIX = 3 ;

        /// <summary>Define a constant for when the roll string cannot be parsed.</summary>
        private const int ERROR = 4 ;

        /// <summary>The semi-random ability check difficulty value that only has a success/critical success and a failure/critical failure. Difficulty of 2.</summary>
        public const int AUTOMATIC = 2 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 4.</summary>
        public const int VERY_EASY = 4 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 6.</summary>
        public const int EASY = 6 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 7.</summary>
        public const int NORMAL = 7 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 8.</summary>
        public const int MEDIUM = 8 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 10.</summary>
        public const int HARD = 10 ;

        /// <summary>The increasingly difficult ability check difficulty value. Difficulty of 12.</summary>
        public const int VERY_HARD = 12 ;

        /// <summary>Roll the desired dice value and get the result.</summary>
        /// <param name="expr">The die roll expression to evaluate. Uppercase d (no space) between the multiplier and type and optional + or - (no space) combining multiple values.<para /></param>
        public static int roll ( string expr )
        {
            // Delegates with minMax 0, so every die is rolled at random.
            return ( roll ( expr , 0 ) ) ;
        }

        /// <summary>Roll the desired dice value and get the result.</summary>
        /// <param name="expr">The die roll expression to evaluate. Uppercase d (no space) between the multiplier and type and optional + or - (no space) combining multiple values.<para /></param>
        /// <param name="minMax"><para>The type of roll to make on each die.</para> <para>0 = roll the die per normal.</para> <para>-1 = always roll the minimum (1).</para> <para>1 = always roll the maximum.</para><para /></param>
        public static int roll ( string expr , int minMax )
        {
            // A null expression yields 0 rather than throwing, so callers cannot tell it apart
            // from a roll that totals zero.
            if ( expr != null )
            {
                int exprLength = expr.Length ;
                // The parser is a small state machine over SIGN, PREFIX, DICE and SUFFIX; any
                // character that fits no state moves it to ERROR, which then matches no case, so
                // the rest of the string is skipped.
                int state = SIGN ;
                int result = 0 ;
                int value = 0 ;
                // The sign applies to the next term only. Each '+' or '-' resets it, and a term
                // with no sign counts as positive.
                int sign = 1 ;

                /* A roll must start with either SIGN, PREFIX or DICE. If it starts with SUFFIX or ERROR then the roll is invalid. */
                for ( int charAt = 0 ; charAt < exprLength ; charAt++ )
                {
                    char ch = expr [ charAt ] ;

                    switch ( state )
                    {
                        // SIGN
                        case SIGN :
                            // Each new term starts its count from zero, so a count left over from
                            // the previous term is never carried forward.
                            value = 0 ;

                            if ( ch == '+' )
                            {
                                sign = 1 ;
                            }
                            else if ( ch == '-' )
                            {
                                sign = -1 ;
                            }
                            else if ( ch == 'D' )
                            {
                                // A bare 'D' with no count in front means one die, so "D6" rolls
                                // the same as "1D6".
                                state = DICE ;
                                value = 1 ;
                            }
                            else if ( ( ch > '0' ) && ( ch <= '9' ) )
                            {
                                // A single digit at the very end of the string is a flat modifier
                                // and is added straight to the result. For example, "2D6+3" adds 3
                                // here.
                                if ( charAt == ( exprLength - 1 ) )
                                {
                                    result += ( ( ch - '0' ) * sign ) ;
                                }
                                else
                                {
                                    // Any other leading digit may be the start of a die count or
                                    // of a constant, so the parser waits for the next character to
                                    // decide.
                                    value = ( ch - '0' ) ;
                                    state = PREFIX ;
                                }
                            }
                            else
                            {
                                state = ERROR ;
                            }
                            
                            break ;

                        // PREFIX
                        case PREFIX :
                            // A sign read while still in PREFIX ends a constant term. Only the
                            // character just before the sign is added here, so this path handles
                            // single-digit constants.
                            if ( ch == '+' )
                            {
                                result += ( ( expr [ charAt - 1 ] - '0' ) * sign ) ;
                                state = SIGN ;
                                sign = 1 ;
                            }
                            else if ( ch == '-' )
                            {
                                result += ( ( expr [ charAt - 1 ] - '0' ) * sign ) ;
                                state = SIGN ;
                                sign = -1 ;
                            }
                            else if ( ch == 'D' )
                            {
                                // Switches to DICE and keeps value as the number of dice to roll.
                                state = DICE ;
                            }
                            else if ( ( ch >= '0' ) && ( ch <= '9' ) )
                            {
                                // Builds a multi-digit die count. For example, "12D6" leaves value
                                // at 12 when the 'D' is reached.
                                value = ( ( value * 10 ) + ( ch - '0' ) ) ;
                            }
                            else
                            {
                                state = ERROR ;
                            }
                            
                            break ;

                        // DICE
                        case DICE :
                            // Only 2-, 3- and 6-sided dice are accepted. Any other die type,
                            // including any type with two or more digits, gives ERROR and the
                            // expression returns 0.
                            if ( ( ch == '2' ) || ( ch == '3' ) || ( ch == '6' ) )
                            {
                                for ( int i = 0 ; i < value ; i++ )
                                {
                                    // Minimum and maximum are taken on the signed value. For a
                                    // subtracted term, the minimum is minus the die's size and the
                                    // maximum is -1. For example, "-2D6" with minMax -1 gives -12
                                    // and with minMax 1 gives -2.
                                    if ( minMax == -1 )
                                    {
                                        if ( sign < 0 )
                                            result += -( ch - '0' ) ;
                                        else
                                            result += 1 ;
                                    }
                                    else if ( minMax == 1 )
                                    {
                                        if ( sign < 0 )
                                            result += -1 ;
                                        else
                                            result += ( ch - '0' ) ;
                                    }
                                    else
                                    {
                                        // A random roll adds the result of RNG.random plus one,
                                        // times the sign. For example, a result of 0 to 5 on a
                                        // 6-sided die becomes a face value from 1 to 6.
                                        result += ( ( RNG.random ( ch - '0' ) + 1 ) * sign ) ;
                                    }
                                }

                                // After the die type only a sign or the end of the string is
                                // valid, so "2D6D6" or "2D63" gives ERROR.
                                state = SUFFIX ;
                            }
                            else
                            {
                                state = ERROR ;
                            }
                            
                            break ;

                        // SUFFIX
                        case SUFFIX :
                            // Starts the next term with its own sign. A term that ends with a
                            // trailing sign adds nothing.
                            if ( ch == '+' )
                            {
                                state = SIGN ;
                                sign = 1 ;
                            }
                            else if ( ch == '-' )
                            {
                                state = SIGN ;
                                sign = -1 ;
                            }
                            else
                            {
                                state = ERROR ;
                            }

                            break ;
                    }
                }

                // A constant still being read when the string ends is added as a flat modifier.
                if ( state == PREFIX )
                {
                    result += ( value * sign ) ;
                }

                // Any parse error discards every partial sum and returns 0, even when dice were
                // already rolled earlier in the string.
                if ( state == ERROR )
                {
                    return ( 0 ) ;
                }
                else
                {
                    // The debug trace is built only at flood level, so the string concatenation is
                    // skipped in normal play.
                    if ( Debugger.debugLevel == DebugLevel.FLOOD )
                    {
                        Debugger.flood ( "Dice.roll(\"" + expr + "\") = " + result ) ;
                    }

                    return ( result ) ;
                }
            }
            else
            {
                return ( 0 ) ;
            }
        }

        /// <summary>Check whether or not a calculated ability check value is considered a critical failure.</summary>
        /// <param name="result">The calculated ability check value.<para /></param>
        public static bool isCriticalFailure ( int result )
        {
            // The result codes are bit patterns: SUCCESS is 0001, CRITICAL_SUCCESS is 0011,
            // FAILURE is 0100, CRITICAL_FAILURE is 1100 and IMPOSSIBLE is 10000. Both bits must be
            // set here, so a plain FAILURE (4) is not treated as critical.
            return ( ( result & CRITICAL_FAILURE ) == CRITICAL_FAILURE ) ;
        }

        /// <summary>Check whether or not a calculated ability check value is considered a critical success.</summary>
        /// <param name="result">The calculated ability check value.<para /></param>
        public static bool isCriticalSuccess ( int result )
        {
            // Both low bits must be set, so 3 passes and a plain SUCCESS (1) does not.
            return ( ( result & CRITICAL_SUCCESS ) == CRITICAL_SUCCESS ) ;
        }

        /// <summary>Check whether or not a calculated ability check value is considered a failure.</summary>
        /// <param name="result">The calculated ability check value.<para /></param>
        public static bool isFailure ( int result )
        {
            // Any overlap with bit 4 counts, so this is true for both FAILURE and
            // CRITICAL_FAILURE. IMPOSSIBLE (16) is neither a failure nor a success by these tests.
            return ( ( result & FAILURE ) > 0 ) ;
        }

        /// <summary>Check whether or not a calculated ability check value is considered a success.</summary>
        /// <param name="result">The calculated ability check value.<para /></param>
        public static bool isSuccess ( int result )
        {
            // This is true for both SUCCESS and CRITICAL_SUCCESS, because both have bit 1 set.
            return ( ( result & SUCCESS ) > 0 ) ;
        }

        /// <summary>The semi-random ability check to determine whether some action succeeds or not.<para /></summary>
        public static int abilityCheck ( Creature creature , int difficulty , int modifier , bool ignoreLimits = false )
        {
            // When ignoreLimits is true, even a difficulty of 2 or below, or 16 or above, goes to
            // the dice, so the creature can still fail or succeed critically.
            if ( !ignoreLimits )
            {
                // A difficulty of AUTOMATIC or below never rolls, so it can never succeed or fail
                // critically. A difficulty of 16 or above gives a plain FAILURE, not IMPOSSIBLE.
                if ( difficulty <= AUTOMATIC )
                {
                    return ( SUCCESS ) ;
                }
                else if ( difficulty >= IMPOSSIBLE )
                {
                    return ( FAILURE ) ;
                }
            }

            // 2D6 gives 2 to 12. Critical bands sit at the two ends of this range, before
            // modifiers widen them.
            int value = roll ( "2D6" ) ;

            // A critical failure is checked first, so it wins if the modifiers would also make the
            // roll a critical success. For example, with a failure modifier of 1, a natural 3
            // becomes 3 - 1 = 2 and fails critically.
            if ( ( value - creature.getCriticalFailureModifier () ) <= 2 )
            {
                return ( CRITICAL_FAILURE ) ;
            }
            else if ( ( value + creature.getCriticalSuccessModifier () ) >= 12 )
            {
                return ( CRITICAL_SUCCESS ) ;
            }
            else if ( ( value + modifier ) >= difficulty )
            {
                return ( SUCCESS ) ;
            }
            else
            {
                return ( FAILURE ) ;
            }
        }

        /// <summary>The semi-random strength ability check to determine whether some action succeeds or not.<para /></summary>
        public static int strengthCheck ( Creature creature , int difficulty )
        {
            // The plain attribute checks pass ignoreLimits as false and offer no reroll.
            return ( abilityCheck ( creature , difficulty , creature.getStrengthModifier () , false ) ) ;
        }

        /// <summary>The semi-random agility ability check to determine whether some action succeeds or not.<para /></summary>
        public static int agilityCheck ( Creature creature , int difficulty )
        {
            return ( abilityCheck ( creature , difficulty , creature.getAgilityModifier () , false ) ) ;
        }

        /// <summary>The semi-random stamina ability check to determine whether some action succeeds or not.<para /></summary>
        public static int staminaCheck ( Creature creature , int difficulty )
        {
            return ( abilityCheck ( creature , difficulty , creature.getStaminaModifier () , false ) ) ;
        }

        /// <summary>The semi-random charisma ability check to determine whether some action succeeds or not.<para /></summary>
        public static int charismaCheck ( Creature creature , int difficulty )
        {
            return ( abilityCheck ( creature , difficulty , creature.getCharismaModifier () , false ) ) ;
        }

        /// <summary>The semi-random ability check to determine whether a creature can regenerate their health.<para /></summary>
        public static int healthRegenCheck ( Creature creature )
        {
            // Health regeneration depends only on hunger and thirst levels of exactly 3 or 4,
            // never on their sum.
            int creatureHunger = creature.getHungerLevel () ;
            int creatureThirst = creature.getThirstLevel () ;

            // When both levels are 4, the check uses HARD (10).
            if ( ( creatureHunger == 4 ) && ( creatureThirst == 4 ) )
            {
                int modifier = creature.getHealthRegenModifier () ;
                int result = abilityCheck ( creature , HARD , modifier , false ) ;

                // A reroll, whether granted on failure or on success, replaces the first result
                // without comparison, so a rerolled success can turn into a failure.
                if ( ( rerollFailedHealthRegenRolls ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulHealthRegenRolls ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
                {
                    result = abilityCheck ( creature , HARD , modifier , false ) ;
                }

                /* Return the re-rolled value on failure yet keep the rerolled success. */
                return ( result ) ;
            }
            else if ( ( ( creatureHunger == 4 ) && ( creatureThirst == 3 ) ) || ( ( creatureHunger == 3 ) && ( creatureThirst == 4 ) ) )
            {
                int modifier = creature.getHealthRegenModifier () ;
                int result = abilityCheck ( creature , VERY_HARD , modifier , false ) ;

                if ( ( rerollFailedHealthRegenRolls ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulHealthRegenRolls ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
                {
                    result = abilityCheck ( creature , VERY_HARD , modifier , false ) ;
                }

                /* Return the re-rolled value on failure yet keep the rerolled success. */
                return ( result ) ;
            }
            else
            {
                // Any other pair of levels returns IMPOSSIBLE without rolling. That value passes
                // neither isSuccess nor isFailure.
                return ( IMPOSSIBLE ) ;
            }
        }

        /// <summary>The semi-random ability check to determine whether a creature can regenerate their energy.<para /></summary>
        public static int energyRegenCheck ( Creature creature , int difficulty )
        {
            // A hunger or thirst level of 7 alone blocks energy regeneration, whatever the
            // difficulty.
            if ( ( creature.getHungerLevel () == 7 ) || ( creature.getThirstLevel () == 7 ) )
            {
                return ( IMPOSSIBLE ) ;
            }
            else
            {
                int modifier = creature.getEnergyRegenModifier () ;
                int result = abilityCheck ( creature , difficulty , modifier , false ) ;

                if ( ( rerollFailedEnergyRegenRolls ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulEnergyRegenRolls ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
                {
                    // The same modifier and difficulty are reused, so only the dice change between
                    // the two attempts.
                    result = abilityCheck ( creature , difficulty , modifier , false ) ;
                }

                /* Return the re-rolled value on failure yet keep the rerolled success. */
                return ( result ) ;
            }
        }

        /// <summary>The semi-random mental ability check to determine whether some action succeeds or not.<para /></summary>
        public static int mentalCheck ( Creature creature , int difficulty )
        {
            // Mental checks use the stamina modifier.
            int modifier = creature.getStaminaModifier () ;
            // This is the only check here that passes ignoreLimits as true, so very low or very
            // high difficulties are still rolled.
            int result = abilityCheck ( creature , difficulty , modifier , true ) ;

            if ( ( rerollFailedMentalChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulMentalChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , true ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random search ability check to determine whether some action succeeds or not.<para /></summary>
        public static int searchCheck ( Creature creature , int difficulty )
        {
            // Search checks also use the stamina modifier.
            int modifier = creature.getStaminaModifier () ;
            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedSearchChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulSearchChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random intimidate ability check to determine whether some action succeeds or not.<para /></summary>
        public static int intimidateCheck ( Creature creature , int difficulty )
        {
            // Intimidate checks use the strength modifier.
            int modifier = creature.getStrengthModifier () ;
            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedIntimidateChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulIntimidateChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random persuade ability check to determine whether some action succeeds or not.<para /></summary>
        public static int persuadeCheck ( Creature creature , int difficulty )
        {
            // Persuade checks use the charisma modifier.
            int modifier = creature.getCharismaModifier () ;
            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedPersuadeChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulPersuadeChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random snare ability check to determine whether some action succeeds or not.<para /></summary>
        public static int snareCheck ( Creature creature , int difficulty )
        {
            // Snare checks use the strength modifier.
            int modifier = creature.getStrengthModifier () ;
            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedSnareChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulSnareChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random sneak ability check to determine whether some action succeeds or not.<para /></summary>
        public static int sneakCheck ( Creature creature , int difficulty )
        {
            // Sneak checks use the agility modifier.
            int modifier = creature.getAgilityModifier () ;
            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedSneakChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulSneakChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>The semi-random disarm ability check to determine whether some action succeeds or not.<para /></summary>
        public static bool disarmCheck ( Creature source , Creature target )
        {
            // A null source or target returns false without rolling.
            if ( ( source != null ) && ( target != null ) )
            {
                // An item in equipment slot 9 on the target raises the difficulty from NORMAL (7)
                // to MEDIUM (8).
                int parry = ( target.getEquippedItem ( Equipment.SPAULDERS ) != null ) ? MEDIUM : NORMAL ;

                // The difference in strength is floored at zero below, so a stronger target never
                // imposes a penalty. For example, 3 - 5 becomes 0, and 5 - 3 stays 2.
                int modifier = ( source.getStrengthModifier () - target.getStrengthModifier () ) ;

                if ( modifier < 0 )
                {
                    modifier = 0 ;
                }

                int result = abilityCheck ( source , parry , modifier , false ) ;

                // The reroll rules get both creatures, so equipment on the target can force a
                // reroll of the source's success.
                if ( ( rerollFailedDisarmChecks ( source , target ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulDisarmChecks ( source , target ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
                {
                    result = abilityCheck ( source , parry , modifier , false ) ;
                }

                /* Return the re-rolled value on failure yet keep the rerolled success. */
                return ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ;
            }
            else
            {
                return ( false ) ;
            }
        }

        /// <summary>The ability check for ranged dodges and parries.<para /></summary>
        public static int reflexCheck ( Creature creature , int difficulty )
        {
            // This check uses the better of the agility and strength modifiers. For example,
            // agility 1 and strength 3 gives 3.
            int modifier = creature.getAgilityModifier () ;
            int strength = creature.getStrengthModifier () ;

            if ( strength > modifier )
            {
                modifier = strength ;
            }

            /* Super special bonuses. */
            if ( ( creature == Singletons.player ) && Achievements.isCompleted ( Heritage.LIGHTNING_REFLEXES , false ) )
            {
                modifier++ ;
            }

            int result = abilityCheck ( creature , difficulty , modifier , false ) ;

            if ( ( rerollFailedReflexChecks ( creature ) && ( ( result == CRITICAL_FAILURE ) || ( result == FAILURE ) ) ) || ( rerollSuccessfulReflexChecks ( creature ) && ( ( result == CRITICAL_SUCCESS ) || ( result == SUCCESS ) ) ) )
            {
                result = abilityCheck ( creature , difficulty , modifier , false ) ;
            }

            /* Return the re-rolled value on failure yet keep the rerolled success. */
            return ( result ) ;
        }

        /// <summary>Returns whether the melee to hit roll should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedMeleeToHitRolls ( Creature creature )
        {
            if ( creature != null )
            {
                // Either the equipped ring or the effect with the same flag value grants this
                // reroll. The flag value 4L is shared by both lookups.
                if ( creature.getEquipment ().isEquipped ( Rings.getName ( Rings.BRUTALITY ) ) || creature.hasThirdLegEffect ( Rings.BRUTALITY ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether the ranged to hit roll should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedRangedToHitRolls ( Creature creature )
        {
            if ( creature != null )
            {
                // The ring and the effect are both looked up with the same flag value, 1L.
                if ( creature.getEquipment ().isEquipped ( Rings.getName ( Rings.ACCURACY ) ) || creature.hasThirdLegEffect ( Rings.ACCURACY ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether the spell to hit roll should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedSpellToHitRolls ( Creature creature , long spell )
        {
            if ( creature != null )
            {
                // Either hand may grant this reroll. The main hand is checked first, and the spell
                // argument is not consulted.
                Item mh = creature.getMainHandItem () ;

                // The type test comes before the cast, so an item in the hand that is not a Weapon
                // never reaches the cast.
                if ( ( mh != null ) && ( mh is Weapon ) && ( ( Weapon ) mh ).isConduit () )
                {
                    return ( true ) ;
                }

                Item oh = creature.getOffhandItem () ;

                if ( ( oh != null ) && ( oh is Weapon ) && ( ( Weapon ) oh ).isConduit () )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether the health regeneration roll should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedHealthRegenRolls ( Creature creature )
        {
            return ( ( creature != null ) ? creature.isVitalised () : false ) ;
        }

        /// <summary>Returns whether the energy regeneration roll should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedEnergyRegenRolls ( Creature creature )
        {
            if ( creature != null )
            {
                // Any one of these three sources is enough. The ring and the effect share the flag
                // value 65536L.
                if ( creature.isEnergised () || creature.hasThirdLegEffect ( Rings.REGENERATION ) || creature.getEquipment ().isEquipped ( Rings.getName ( Rings.REGENERATION ) ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether mental checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedMentalChecks ( Creature creature )
        {
            return ( ( creature != null ) ? creature.isTalentKnown ( Talents.STRONG_WILL ) : false ) ;
        }

        /// <summary>Returns whether search checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedSearchChecks ( Creature creature )
        {
            if ( creature != null )
            {
                // The talent uses a different flag value, 1048576L, from the effect and the ring,
                // which share 524288L.
                if ( creature.isTalentKnown ( Talents.KEEN_EYE ) || creature.hasThirdLegEffect ( Rings.SEARCHING ) || creature.getEquipment ().isEquipped ( Rings.getName ( Rings.SEARCHING ) ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether intimidate checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedIntimidateChecks ( Creature creature )
        {
            if ( creature != null )
            {
                // Set thresholds are at least 6 pieces of the first set or at least 4 of the
                // second. The other armour-set rerolls below follow the same 6-or-4 pattern.
                if ( ( creature.getSetItemCount ( "Plate" ) >= 6 ) || ( creature.getSetItemCount ( "Ebonheart" ) >= 4 ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether persuade checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedPersuadeChecks ( Creature creature )
        {
            if ( creature != null )
            {
                if ( ( creature.getSetItemCount ( "Studded" ) >= 6 ) || ( creature.getSetItemCount ( "Bloodrage" ) >= 4 ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether snare checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedSnareChecks ( Creature creature )
        {
            if ( creature != null )
            {
                if ( ( creature.getSetItemCount ( "Padded" ) >= 6 ) || ( creature.getSetItemCount ( "Winter" ) >= 4 ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether sneak checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedSneakChecks ( Creature creature )
        {
            if ( creature != null )
            {
                if ( ( creature.getSetItemCount ( "Leather" ) >= 6 ) || ( creature.getSetItemCount ( "Dragonhide" ) >= 4 ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether disarm checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedDisarmChecks ( Creature source , Creature target )
        {
            // This always returns false, so disarm checks are never rerolled on a failure.
            return ( false ) ;
        }

        /// <summary>Returns whether reflex checks should be re-rolled on a failure.<para /></summary>
        public static bool rerollFailedReflexChecks ( Creature creature )
        {
            return ( ( creature != null ) ? creature.isTalentKnown ( Talents.SIXTH_SENSE ) : false ) ;
        }

        /// <summary>Returns whether the melee to hit roll should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulMeleeToHitRolls ( Creature creature )
        {
            // Every constant-false method from here on means that check is never rerolled on a
            // success.
            return ( false ) ;
        }

        /// <summary>Returns whether the ranged to hit roll should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulRangedToHitRolls ( Creature creature )
        {
            if ( creature != null )
            {
                // A ring forces a reroll of a successful ranged hit, and that reroll can replace
                // the hit with a miss.
                if ( creature.getEquipment ().isEquipped ( Rings.getName ( Rings.GREASE ) ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether the spell to hit roll should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulSpellToHitRolls ( Creature creature , long spell )
        {
            if ( creature != null )
            {
                Item oh = creature.getOffhandItem () ;

                // A reroll is granted only when the off hand holds a Shield and none of the low
                // ten bits of the spell are set. For example, 1024 qualifies and 512 does not.
                if ( ( oh != null ) && ( oh is Shield ) && ( ( spell & 1023L ) == 0L ) )
                {
                    return ( true ) ;
                }
            }

            return ( false ) ;
        }

        /// <summary>Returns whether the health regeneration roll should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulHealthRegenRolls ( Creature creature )
        {
            // Effect 27 forces successful health regeneration to be rolled again.
            return ( ( creature != null ) ? creature.isAffectedBy ( Effects.DEADLY_POISON ) : false ) ;
        }

        /// <summary>Returns whether the energy regeneration roll should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulEnergyRegenRolls ( Creature creature )
        {
            // Effect 21 forces successful energy regeneration to be rolled again.
            return ( ( creature != null ) ? creature.isAffectedBy ( Effects.CURSE_OF_SLOTH ) : false ) ;
        }

        /// <summary>Returns whether mental checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulMentalChecks ( Creature creature )
        {
            return ( false ) ;
        }

        /// <summary>Returns whether search checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulSearchChecks ( Creature creature )
        {
            return ( false ) ;
        }

        /// <summary>Returns whether intimidate checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulIntimidateChecks ( Creature creature )
        {
            return ( false ) ;
        }

        /// <summary>Returns whether persuade checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulPersuadeChecks ( Creature creature )
        {
            return ( false ) ;
        }

        /// <summary>Returns whether snare checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulSnareChecks ( Creature creature )
        {
            // Beasts must reroll successful snare checks.
            return ( ( creature != null ) ? creature.isBeast () : false ) ;
        }

        /// <summary>Returns whether sneak checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulSneakChecks ( Creature creature )
        {
            return ( false ) ;
        }

        /// <summary>Returns whether disarm checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulDisarmChecks ( Creature source , Creature target )
        {
            // An item in the target's slot 10 makes the source reroll a successful disarm.
            return ( ( target != null ) ? ( target.getEquippedItem ( Equipment.VAMBRACES ) != null ) : false ) ;
        }

        /// <summary>Returns whether reflex checks should be re-rolled on a success.<para /></summary>
        public static bool rerollSuccessfulReflexChecks ( Creature creature )
        {
            return ( false ) ;
        }
    }
}
