/*
 * Pairs an effect's internal name with its localized form from the given category, plus a form
 * with the tail lowercased and a fully lowercased form.
 */
namespace Rogue.Logic.Knowledge
{
    public struct EffectData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;

        public EffectData(string name, StrCat strCat)
        {
            this.name = name;
            localized = Localization.getString(strCat, name);
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
        }
    }
}
