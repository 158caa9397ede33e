/*
 * Tracks a creature's water level from 0 to 2519 in seven bands 360 wide, and names each band for
 * the status bar. Each call to consume works out one turn's loss from haste effects and both ring
 * slots through getConsumption, then subtracts it. If the value was outside 0..2519 before the
 * subtraction, the creature loses one health point, and the player also gets a message and a cause
 * of death.
 */
using Rogue.Logic.Items;

using Rogue.Logic;

namespace Rogue.Logic.Creatures {

    public static class Thirst {

        // Thirst levels
        public const int LEVEL_RANGE = 360;
        public const int MIN_LEVEL   =   0; // minimum number level value

        public const int MAX_LEVEL   =   6; // maximum number level value
        public const int MIN_VALUE   =   0; // minimum `thirst` value
        /// <summary>
        /// Seven bands of 360 cover 2520 values, so 2519 is the last one in range; a level is
        /// thirst / 360, e.g. 1500 / 360 = 4, SATIATED.
        /// </summary>
        public const int MAX_VALUE   = 2519; // maximum `thirst` value

        public const int PARCHED   =   0;
        public const int DEHYDRATED =   1;
        public const int THIRSTY     =   2;
        public const int NOT_THIRSTY =   3;
        public const int SATIATED    =   4;
        public const int HYDRATED    =   5;
        public const int DRENCHED    =   6;
        public const int DYING       =   7; // not a valid thirst level

        /// <summary>
        /// Maps a level number from PARCHED to DYING to a localized status-bar string; values
        /// without a case return an empty string.
        /// </summary>
        public static string getLocalizedName ( int thirstLevel ) {
            switch ( thirstLevel ) {
                case (PARCHED):
                    return Localization.getString( StrCat.StatusBarAnim, "Parched" );
                case (DEHYDRATED):
                    return Localization.getString( StrCat.StatusBarAnim, "Dehydrated" );
                case (THIRSTY):
                    return Localization.getString( StrCat.StatusBarAnim, "Thirsty" );
                case (SATIATED):
                    return Localization.getString( StrCat.StatusBarAnim, "Satiated" );
                case (HYDRATED):
                    return Localization.getString( StrCat.StatusBarAnim, "Hydrated" );
                case (DRENCHED):
                    return Localization.getString( StrCat.StatusBarAnim, "Drenched" );
                case (DYING):
                    return Localization.getString( StrCat.StatusBarAnim, "Dying" );
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each band test includes its lower bound and excludes its upper bound, so exactly 720
        /// counts as thirsty, not dehydrated.
        /// </summary>
        public static bool isParched ( int thirst ) {
            return ( thirst >= MIN_VALUE ) && ( thirst < LEVEL_RANGE );
        }

        public static bool isDehydrated ( int thirst ) {
            return ( thirst >= LEVEL_RANGE ) && ( thirst < ( LEVEL_RANGE * 2 ) );
        }

        public static bool isThirsty ( int thirst ) {
            return ( thirst >= ( LEVEL_RANGE * 2 ) ) && ( thirst < ( LEVEL_RANGE * 3 ) );
        }

        public static bool isNotThirsty ( int thirst ) {
            return ( thirst >= ( LEVEL_RANGE * 3 ) ) && ( thirst < ( ( LEVEL_RANGE * 4 ) ) );
        }

        public static bool isSatiated ( int thirst ) {
            return ( thirst >= ( LEVEL_RANGE * 4 ) ) && ( thirst < ( LEVEL_RANGE * 5 ) );
        }

        public static bool isHydrated ( int thirst ) {
            return ( thirst >= ( LEVEL_RANGE * 5 ) ) && ( thirst < ( LEVEL_RANGE * 6 ) );
        }

        public static bool isDrenched ( int thirst ) {
            return ( thirst >= ( LEVEL_RANGE * 6 ) ) && ( thirst < ( ( LEVEL_RANGE * 7 ) ) );
        }

        /// <summary>
        /// True outside 0..2519 in either direction: below zero is too little water, above 2519 is
        /// too much.
        /// </summary>
        public static bool isDying ( int thirst ) {
            return ( thirst < MIN_VALUE ) || ( thirst > MAX_VALUE );
        }

        public static void consume ( Creature creature ) {

            // Undead, illusions, creatures friendly to the player and immobile creatures never
            // lose thirst here.
            if ( ( creature != null ) && !creature.isUndead() && !creature.isIllusion () &&
                 !creature.isFriend( Singletons.player ) && !creature.isImmobile() )  {

                int initialThirst = creature.getThirst();
                // The base loss is one per turn plus one per active haste effect, so two haste
                // effects give 3.
                int decrease = 1 + creature.getNumberOfHasteEffects();

                Equipment rings = creature.getEquipment();

                if ( rings != null ) {

                    // RING_1 is passed as the main hand and RING_2 as the offhand; the second call
                    // multiplies the first call's result, so a zero stays zero.
                    Ring rightRing = (Ring)rings.getItem( Equipment.RING_1 );
                    decrease = getConsumption( decrease, rightRing, false );

                    rightRing = (Ring)rings.getItem( Equipment.RING_2 );
                    decrease = getConsumption( decrease, rightRing, true );
                }

                if ( creature.hasThirdLegEffect( Knowledge.Rings.SUSTENANCE ) ) {
                    decrease = 0;
                }

                creature.setThirst( initialThirst - decrease );

                // The check uses the value from before this turn's subtraction, so damage begins
                // the turn after thirst leaves 0..2519.
                if ( isDying( initialThirst ) ) {

                    if ( creature == Singletons.player ) {

                        if ( Singletons.player.getThirst() > MAX_VALUE ) {
                            Singletons.combatLog.println( Localization.getString( StrCat.StatusBarAnim, "You feel like drowning to death." ), false );
                        } else {
                            Singletons.combatLog.println( Localization.getString( StrCat.StatusBarAnim, "You feel like dying of thirst." ), false );
                        }

                        creature.adjustHealth( -1, null );

                        // The cause of death is recorded only when this point of damage brings
                        // health to zero or below.
                        if ( Singletons.player.getHealth() <= 0 ) {

                            if ( Singletons.player.getThirst() > MAX_VALUE ) {
                                Singletons.player.setCauseOfDeath( Localization.getString( StrCat.CauseOfDeath, Localization.COD_DRINK_TOO_MUCH, Localization.getPronounString( Pronoun.He ) ) );
                            } else {
                                Singletons.player.setCauseOfDeath( Localization.getString( StrCat.CauseOfDeath, Localization.COD_THIRST_DAMAGE, Localization.getPronounString( Pronoun.He ) ) );
                            }
                        }
                    } else {
                        creature.adjustHealth( -1, null );
                    }
                }
            }
        }

        /// <summary>
        /// Applies one ring to the running loss in order: unblessed haste doubles it, a thirst ring
        /// triples it, then sustenance may zero it; an unblessed haste-and-thirst ring turns 1 into
        /// 6.
        /// </summary>
        private static int getConsumption ( int consumption, Ring ring, bool offhand ) {

            if ( ring != null ) {

                long effects = ring.getEffect();

                if ( ( effects & Knowledge.Rings.HASTE ) > 0 && !ring.isBlessed() ) {
                    consumption *= 2;
                }

                if ( ( effects & Knowledge.Rings.THIRST ) > 0 ) {
                    consumption *= 3;
                }

                if ( ( effects & Knowledge.Rings.SUSTENANCE ) > 0 ) {

                    bool everyOtherTurn = Statistics.isEvenTurn();

                    // A blessed sustenance ring always zeroes the loss; an unblessed one does so
                    // only on alternate turns, even turns in the main hand and odd turns in the
                    // offhand.
                    if ( ring.isBlessed() || ( everyOtherTurn && !offhand ) || ( !everyOtherTurn && offhand ) ) {
                        consumption = 0;
                    }
                }
            }

            return consumption;
        }
    }
}
