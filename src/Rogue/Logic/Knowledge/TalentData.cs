/*
 * Holds a talent's internal name, its localized name from TalentNames with two case variants, and
 * its description from TalentDescs, both looked up by the internal name.
 */
namespace Rogue.Logic.Knowledge
{
    public struct TalentData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;
        public string desc;

        public TalentData(string name)
        {
            this.name = name;
            localized = Localization.getString(StrCat.TalentNames, name);
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
            desc = Localization.getString(StrCat.TalentDescs, name);
        }
    }
}
