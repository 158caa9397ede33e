/*
 * Lookup tables of single-bit masks and helpers that find, count or randomly pick set or clear
 * bits in an int or long. Every helper works by testing value against the table entries from the
 * lowest bit upward, so the table lengths cap the positions that can be seen. Counting and picking
 * take an optional range that limits them to the lowest range bits, and the random pickers count
 * first and then walk to the drawn position.
 */
namespace Jaldalin.Utils
{
    public class BitDefines
    {

        /// <summary>
        /// BITS[i] is 1 &lt;&lt; i for i from 0 to 30, which makes 31 entries. Bit 31, the sign
        /// bit, is absent, so no int helper here ever counts, tests or returns it.
        /// </summary>
        public static readonly int[] BITS = {
            0x00000001, 0x00000002, 0x00000004, 0x00000008,
            0x00000010, 0x00000020, 0x00000040, 0x00000080,
            0x00000100, 0x00000200, 0x00000400, 0x00000800,
            0x00001000, 0x00002000, 0x00004000, 0x00008000,
            0x00010000, 0x00020000, 0x00040000, 0x00080000,
            0x00100000, 0x00200000, 0x00400000, 0x00800000,
            0x01000000, 0x02000000, 0x04000000, 0x08000000,
            0x10000000, 0x20000000, 0x40000000
        };

        /// <summary>
        /// BITSL[i] is 1L &lt;&lt; i for i from 0 to 62, which makes 63 entries, again without the
        /// sign bit.
        /// </summary>
        public static readonly long[] BITSL = {
            0x0000000000000001L, 0x0000000000000002L, 0x0000000000000004L, 0x0000000000000008L,
            0x0000000000000010L, 0x0000000000000020L, 0x0000000000000040L, 0x0000000000000080L,
            0x0000000000000100L, 0x0000000000000200L, 0x0000000000000400L, 0x0000000000000800L,
            0x0000000000001000L, 0x0000000000002000L, 0x0000000000004000L, 0x0000000000008000L,
            0x0000000000010000L, 0x0000000000020000L, 0x0000000000040000L, 0x0000000000080000L,
            0x0000000000100000L, 0x0000000000200000L, 0x0000000000400000L, 0x0000000000800000L,
            0x0000000001000000L, 0x0000000002000000L, 0x0000000004000000L, 0x0000000008000000L,
            0x0000000010000000L, 0x0000000020000000L, 0x0000000040000000L, 0x0000000080000000L,
            0x0000000100000000L, 0x0000000200000000L, 0x0000000400000000L, 0x0000000800000000L,
            0x0000001000000000L, 0x0000002000000000L, 0x0000004000000000L, 0x0000008000000000L,
            0x0000010000000000L, 0x0000020000000000L, 0x0000040000000000L, 0x0000080000000000L,
            0x0000100000000000L, 0x0000200000000000L, 0x0000400000000000L, 0x0000800000000000L,
            0x0001000000000000L, 0x0002000000000000L, 0x0004000000000000L, 0x0008000000000000L,
            0x0010000000000000L, 0x0020000000000000L, 0x0040000000000000L, 0x0080000000000000L,
            0x0100000000000000L, 0x0200000000000000L, 0x0400000000000000L, 0x0800000000000000L,
            0x1000000000000000L, 0x2000000000000000L, 0x4000000000000000L
        };

        /// <summary>
        /// Uppercase hex digit for each nibble value from 0 to 15, indexed directly, so HEX[10] is
        /// 'A'.
        /// </summary>
        public static readonly char[] HEX = {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };

        /// <summary>
        /// Returns i only when value equals BITS[i] exactly, that is, when one bit is set: 8 gives
        /// 3, while 6, 0 and negative values give -1.
        /// </summary>
        public static int getBit(int value)
        {
            if(value > 0)
            {
                for(int i = 0; i < BITS.Length; i++)
                {
                    if(value == BITS[i])
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Long counterpart of the single-bit lookup; it can return indices up to 62.
        /// </summary>
        public static int getBit(long value)
        {
            if(value > 0)
            {
                for(int i = 0; i < BITSL.Length; i++)
                {
                    if(value == BITSL[i])
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Uses the full table, so only bits 0..30 are counted.
        /// </summary>
        public static int countBits(int value)
        {
            return countBits(value, BITS.Length);
        }

        /// <summary>
        /// Counts set bits among the lowest range bits. A range outside 1..31 returns 0 instead of
        /// throwing. Example: 11 (1011) gives 2 with range 2 and 3 with range 4.
        /// </summary>
        public static int countBits(int value, int range)
        {
            if(range > 0 && range <= BITS.Length)
            {
                int count = 0;
                for(int i = 0; i < range; i++)
                {
                    if((value & BITS[i]) > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }

        public static int countBits(long value)
        {
            return countBits(value, BITSL.Length);
        }

        /// <summary>
        /// Same count over BITSL, which accepts a range of 1..63.
        /// </summary>
        public static int countBits(long value, int range)
        {
            if(range > 0 && range <= BITSL.Length)
            {
                int count = 0;
                for(int i = 0; i < range; i++)
                {
                    if((value & BITSL[i]) > 0)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }

        public static int countZeroBits(int value)
        {
            return countZeroBits(value, BITS.Length);
        }

        /// <summary>
        /// Counts clear bits among the lowest range bits, so value 5 (0101) with range 4 gives 2,
        /// for bits 1 and 3. A bad range also returns 0, which looks the same as a fully set value.
        /// </summary>
        public static int countZeroBits(int value, int range)
        {
            if(range > 0 && range <= BITS.Length)
            {
                int count = 0;
                for(int i = 0; i < range; i++)
                {
                    if((value & BITS[i]) == 0)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }

        public static int countZeroBits(long value)
        {
            return countZeroBits(value, BITSL.Length);
        }

        public static int countZeroBits(long value, int range)
        {
            if(range > 0 && range <= BITSL.Length)
            {
                int count = 0;
                for(int i = 0; i < range; i++)
                {
                    if((value & BITSL[i]) == 0)
                    {
                        count++;
                    }
                }
                return count;
            }
            return 0;
        }

        /// <summary>
        /// Defaults the range to all 31 table bits.
        /// </summary>
        public static int getRandomBit(int value)
        {
            return getRandomBit(value, BITS.Length);
        }

        /// <summary>
        /// Draws idx = RNG.random(count) + 1, then walks the set bits from low to high and
        /// decrements idx at each until it reaches zero; that bit's index is returned. Example:
        /// value 10 (1010) with range 4 has count 2. A draw of 1 makes idx 2; bit 1 brings it to 1
        /// and bit 3 to 0, so 3 is returned. No set bits, or a bad range, gives -1.
        /// </summary>
        public static int getRandomBit(int value, int range)
        {
            if(range > 0 && range <= BITS.Length)
            {
                int count = countBits(value, range);
                if(count > 0)
                {
                    int idx = RNG.random(count) + 1;
                    for(int i = 0; i < range; i++)
                    {
                        if((value & BITS[i]) > 0)
                        {
                            if(--idx == 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        public static int getRandomBit(long value)
        {
            return getRandomBit(value, BITSL.Length);
        }

        /// <summary>
        /// Same draw-and-walk over BITSL with a range of up to 63.
        /// </summary>
        public static int getRandomBit(long value, int range)
        {
            if(range > 0 && range <= BITSL.Length)
            {
                int count = countBits(value, range);
                if(count > 0)
                {
                    int idx = RNG.random(count) + 1;
                    for(int i = 0; i < range; i++)
                    {
                        if((value & BITSL[i]) > 0)
                        {
                            if(--idx == 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        public static int getRandomZeroBit(int value)
        {
            return getRandomZeroBit(value, BITS.Length);
        }

        /// <summary>
        /// Mirror of getRandomBit over clear bits: with value 5 and range 4 the candidates are bits
        /// 1 and 3, and -1 means no clear bit lies in the range.
        /// </summary>
        public static int getRandomZeroBit(int value, int range)
        {
            if(range > 0 && range <= BITS.Length)
            {
                int count = countZeroBits(value, range);
                if(count > 0)
                {
                    int idx = RNG.random(count) + 1;
                    for(int i = 0; i < range; i++)
                    {
                        if((value & BITS[i]) == 0)
                        {
                            if(--idx == 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

        public static int getRandomZeroBit(long value)
        {
            return getRandomZeroBit(value, BITSL.Length);
        }

        /// <summary>
        /// Long variant of the clear-bit pick, with a range of up to 63.
        /// </summary>
        public static int getRandomZeroBit(long value, int range)
        {
            if(range > 0 && range <= BITSL.Length)
            {
                int count = countZeroBits(value, range);
                if(count > 0)
                {
                    int idx = RNG.random(count) + 1;
                    for(int i = 0; i < range; i++)
                    {
                        if((value & BITSL[i]) == 0)
                        {
                            if(--idx == 0)
                            {
                                return i;
                            }
                        }
                    }
                }
            }
            return -1;
        }

    }
}
