/*
 * Describes one amulet kind. The constructor looks up its display name and description in
 * Localization by internal name and derives case variants of the name. Spell, cost, probability
 * and cooldown are kept as given.
 */
namespace Rogue.Logic.Knowledge
{
    public struct AmuletData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;
        public string desc;
        public long spell;
        public int probability;
        public int baseCost;
        public int cooldown;

        public AmuletData(string name, long spell, int baseCost, int probability, int cooldown)
        {
            this.name = name;
            localized = Localization.getString(StrCat.AmuletNames, name);
            // Keeps the first character as returned and lowercases the rest, so "FROST Ward" gives
            // "Frost ward". An empty localized name throws here.
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
            desc = Localization.getString(StrCat.AmuletDescs, name);
            this.spell = spell;
            this.baseCost = baseCost;
            this.probability = probability;
            this.cooldown = cooldown;
        }
    }
}
