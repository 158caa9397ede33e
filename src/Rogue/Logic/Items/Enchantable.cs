/*
 * Describes an enchantment stored as a long, plus the stat, resistance and other modifiers an
 * enchanted item reports.
 */
namespace Rogue.Logic.Items
{
    public interface Enchantable
    {
        bool isEnchanted();
        long getEnchant();
        void setEnchant(long enchant);

        int getStrength();
        int getAgility();
        int getStamina();
        int getCharisma();

        /// <summary>
        /// Each resistance getter takes a critical flag, so an item can report a different value
        /// for critical and normal cases of each damage type.
        /// </summary>
        int getPhysicalResistance(bool critical);
        int getDiseaseResistance(bool critical);
        int getPoisonResistance(bool critical);
        int getFireResistance(bool critical);
        int getFrostResistance(bool critical);
        int getShockResistance(bool critical);

        int getHealthMultiplier();
        int getEnergyModifier();
        int getLuckModifier();
        int getLightRadius();
        int getSearchRadius();
    }
}
