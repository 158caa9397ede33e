/*
 * Pairs one of four ability kinds with an integer score. ToString finds the localized name by
 * casting the kind to an index into NAMES, so NAMES must follow the enum order.
 */
using Rogue.Logic;

namespace Rogue.Logic.Creatures {
    public struct Ability {

        public enum Type {
            Strength,
            Agility,
            Stamina,
            Charisma
        }

        private static string[] NAMES = {
            "Strength", "Agility", "Stamina", "Charisma"
        };

        public const int TYPES = 4;

        public Ability.Type type;
        public int value;

        public Ability(Ability.Type type, int value) {
            this.type = type;
            this.value = value;
        }

        public Ability(Ability ability) {
            type = ability.type;
            value = ability.value;
        }

        public override string ToString() {
            return Localization.getString(StrCat.Abilities, NAMES[(int)type]) + ": " + value;
        }

        /// <summary>
        /// Result is clamped to -5..5: a score below 2 gives -5, 2 to 12 gives value - 7 (10 gives
        /// 3), and 13 or more gives 5.
        /// </summary>
        public int getModifier() {
            if (value < 2) {
                return -5;
            }
            if (value < 13) {
                return value - 7;
            }
            return 5;
        }
    }
}
