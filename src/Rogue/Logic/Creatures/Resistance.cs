/*
 * Pairs one of six resistance kinds with an integer value and prints it with a localized name,
 * found by casting the kind to an index into NAMES.
 */
using Rogue.Logic;

namespace Rogue.Logic.Creatures {
    public struct Resistance {

        public enum Type {
            Physical,
            Fire,
            Frost,
            Shock,
            Poison,
            Disease
        }

        public const int TYPES = 6;

        /// <summary>
        /// The order must match the Type enum, because ToString indexes this array by the enum's
        /// integer value.
        /// </summary>
        private static string[] NAMES = {
            "Physical", "Fire", "Frost", "Shock", "Poison", "Disease"
        };

        public Resistance.Type type;
        public int value;

        public Resistance(Resistance.Type type, int value) {
            this.type = type;
            this.value = value;
        }

        public Resistance(Resistance ability) {
            type = ability.type;
            value = ability.value;
        }

        public override string ToString() {
            return Localization.getString(StrCat.Resistances, NAMES[(int)type]) + ": " + value;
        }
    }
}
