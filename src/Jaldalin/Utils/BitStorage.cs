/*
 * Holds a 64-bit mask for subclasses that report, through getEntries, how many low bits are in
 * use. The base class sets and clears bits and picks random set or clear bits among those entries
 * via BitDefines.
 */
namespace Jaldalin.Utils
{
    public abstract class BitStorage
    {

        private long value;

        public BitStorage() {}

        public BitStorage(long value)
        {
            this.value = value;
        }

        public BitStorage(BitStorage storage)
        {
            this.value = storage.value;
        }

        public override string ToString()
        {
            return value.ToString();
        }

        public abstract int getEntries();

        public long getValue()
        {
            return value;
        }

        /// <summary>
        /// True when the mask shares any bit with value, so a multi-bit mask matches if one of its
        /// bits is set.
        /// </summary>
        public bool contains(long bit)
        {
            return (value & bit) > 0;
        }

        public int getBitCount()
        {
            return BitDefines.countBits(value);
        }

        /// <summary>
        /// Subtracts set bits counted over all 63 positions, not just the first getEntries().
        /// </summary>
        public int getRemaining()
        {
            return getEntries() - BitDefines.countBits(value);
        }

        public void setValue(long value)
        {
            this.value = value;
        }

        public void setBit(long bit, bool state)
        {
            if(state)
            {
                value = value | bit;
            }
            else
            {
                value = value & ~bit;
            }
        }

        /// <summary>
        /// Clears one random set bit among the low getEntries() bits and returns its mask, or 0 if
        /// none is set.
        /// </summary>
        public long toggleRandomBit()
        {
            int idx = BitDefines.getRandomBit(value, getEntries());
            if(idx != -1)
            {
                long res = BitDefines.BITSL[idx];
                setBit(res, false);
                return res;
            }
            return 0;
        }

        /// <summary>
        /// Sets one random clear bit within the entries and returns its mask, or 0 if all are set.
        /// </summary>
        public long toggleRandomZeroBit()
        {
            int idx = BitDefines.getRandomZeroBit(value, getEntries());
            if(idx != -1)
            {
                long res = BitDefines.BITSL[idx];
                setBit(res, true);
                return res;
            }
            return 0;
        }
    }
}
