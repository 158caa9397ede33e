/*
 * Describes a generic item kind whose name and description categories are chosen by the caller.
 * Both lookups use the same internal name as key, so entries in both categories are keyed alike.
 */
namespace Rogue.Logic.Knowledge
{
    public struct ItemData
    {
        public string name;
        public string localized;
        public string uppercase;
        public string lowercase;
        public string desc;
        public int probability;
        public int baseCost;

        public ItemData(string name,StrCat nameCat,StrCat descCat,int baseCost,int probability)
        {
            this.name = name;
            localized = Localization.getString(nameCat, name);
            uppercase = localized[0].ToString() + localized.Substring(1).ToLower();
            lowercase = localized.ToLower();
            desc = Localization.getString(descCat, name);
            this.baseCost = baseCost;
            this.probability = probability;
        }
    }
}
