/*
 * Describes one enchantment. Its name comes from the enchant-name category, and each effect,
 * prefix and suffix argument is a key looked up in its own Localization category. The struct
 * therefore stores only translated text for those five.
 */
namespace Rogue.Logic.Knowledge
{
    public struct EnchantData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;
        public string armourEffect;
        public string weaponEffect;
        public string prefix;
        public string armourSuffix;
        public string weaponSuffix;

        public EnchantData(string name, string armourEffect, string weaponEffect, string prefix, string armourSuffix, string weaponSuffix)
        {
            this.name = name;
            localized = Localization.getString(StrCat.EnchantNames, name);
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
            // Armour and weapon texts are looked up separately, so one enchantment can read
            // differently on each item type.
            this.armourEffect = Localization.getString(StrCat.EnchantEffects, armourEffect);
            this.weaponEffect = Localization.getString(StrCat.EnchantEffects, weaponEffect);
            this.prefix = Localization.getString(StrCat.EnchantPrefixes, prefix);
            this.armourSuffix = Localization.getString(StrCat.EnchantSuffixes, armourSuffix);
            this.weaponSuffix = Localization.getString(StrCat.EnchantSuffixes, weaponSuffix);
        }
    }
}
