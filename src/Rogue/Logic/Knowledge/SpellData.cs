/*
 * Describes one spell kind. Its localized name and description are looked up by the same internal
 * name in categories chosen by the caller, and the targeting type and cast modifier are stored as
 * given.
 */
namespace Rogue.Logic.Knowledge
{
    public struct SpellData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;
        public string desc;
        public int probability;
        public int baseCost;
        public TargetType targetType;
        public CastModifier castModifier;

        public SpellData(string name, StrCat nameCat, StrCat descCat, int baseCost,int probability, TargetType targetType,
                        CastModifier castModifier =  CastModifier.Stamina)
        {
            this.name = name;
            localized = Localization.getString(nameCat, name);
            // The first character is left unchanged and the remainder is lowercased, as in the
            // other data structs.
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
            desc = Localization.getString(descCat, name);
            this.baseCost = baseCost;
            this.probability = probability;
            this.targetType = targetType;
            this.castModifier = castModifier;
        }
    }
}
