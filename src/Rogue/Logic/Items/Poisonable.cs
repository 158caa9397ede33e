/*
 * Holds poison as a long with an int potency; setPoison and addPoison both take that pair.
 */
namespace Rogue.Logic.Items
{
    public interface Poisonable
    {
        bool isPoisoned();
        long getPoison();
        int getPotency();
        void setPoison(long poison, int potency);
        void addPoison(long poison, int potency);
    }
}
