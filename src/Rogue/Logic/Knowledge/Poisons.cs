/*
 * Names eleven poison effects stored as bits 0 to 10 of a long, with a potency from 0 to 5 packed
 * into bits 61 to 63 of the same value. initStaticData fills the name table that the getters index
 * by bit position. setPoison, addPoison and getPotency read and write the potency field without
 * touching the effect bits.
 */
using Jaldalin.Utils;

namespace Rogue.Logic.Knowledge
{
	public class Poisons : BitStorage
	{
		/// <summary>
		/// Each poison constant is 1 shifted left by its DATA index: BLINDING_POISON is entry 0 and
		/// SLOWING_POISON (1024 = 1 &lt;&lt; 10) is entry 10.
		/// </summary>
		public const long BLINDING_POISON = 1L;
		public const long CHARMING_POISON = 2L;
		public const long CONFUSING_POISON = 4L;
		public const long DEADLY_POISON = 8L;
		public const long DEAFENING_POISON = 16L;
		public const long DRAINING_POISON = 32L;
		public const long LEECHING_POISON = 64L;
		public const long PARALYTIC_POISON = 128L;
		public const long SILENCING_POISON = 256L;
		public const long SLEEPING_POISON = 512L;
		public const long SLOWING_POISON = 1024L;

		public const long POTENCY_1 = 1152921504606846976L;
		public const long POTENCY_2 = 2305843009213693952L;
		public const long POTENCY_3 = 4611686018427387904L;

		/// <summary>
		/// 2047 is 2^11 - 1, one bit per DATA entry.
		/// </summary>
		public const long EFFECT_MASK = 2047;
		/// <summary>
		/// -2305843009213693952 is -(2^61); in two's complement that sets bits 61, 62 and 63, the
		/// potency field.
		/// </summary>
		public const long POTENCY_MASK = -2305843009213693952L;

		public static int ENTRIES;
		private static EffectData[] DATA;

		public static void initStaticData()
		{
			DATA = new EffectData[]
			{
				new EffectData("Blinding Poison", StrCat.PoisonNames),
				new EffectData("Charming Poison", StrCat.PoisonNames),
				new EffectData("Confusing Poison", StrCat.PoisonNames),
				new EffectData("Deadly Poison", StrCat.PoisonNames),
				new EffectData("Deafening Poison", StrCat.PoisonNames),
				new EffectData("Draining Poison", StrCat.PoisonNames),
				new EffectData("Leeching Poison", StrCat.PoisonNames),
				new EffectData("Paralytic Poison", StrCat.PoisonNames),
				new EffectData("Silencing Poison", StrCat.PoisonNames),
				new EffectData("Sleeping Poison", StrCat.PoisonNames),
				new EffectData("Slowing Poison", StrCat.PoisonNames)
			};

            ENTRIES = DATA.Length;
		}
		
		public static string getName(long poison)
		{
			int bit = BitDefines.getBit(poison);
			if ( (bit >= 0) && (bit < DATA.Length) )
			{
                return DATA[bit].name;
			}
			return null;
		}
		
		public static string getLocalizedName(long poison)
		{
			int bit = BitDefines.getBit(poison);
			if ( (bit >= 0) && (bit < DATA.Length) )
			{
                return DATA[bit].localized;
			}
			return null;
		}

		public static string getUpperCaseName(long poison)
		{
			int bit = BitDefines.getBit(poison);
			if ( (bit >= 0) && (bit < DATA.Length) )
			{
                return DATA[bit].uppercase;
			}
			return null;
		}

		public static string getLowerCaseName(long poison)
		{
			int bit = BitDefines.getBit(poison);
			if ( (bit >= 0) && (bit < DATA.Length) )
			{
                return DATA[bit].lowercase;
			}
			return null;
		}

		public static int getPoisonCount(long poison)
		{
			// Values with bit 63 set, which means potency 4 or 5, are negative and count too.
			if (poison != 0)
			{
				int count = 0;
				for (int i = 0; i < DATA.Length; i++)
				{
					long flag = BitDefines.BITSL[i];
					if ((poison & flag) > 0)
					{
						count++;
					}
				}
				return count;
			}
			return 0;
		}

		/// <summary>
		/// Returns the name of the index-th poison, counting set bits from bit 0 up. The scan stops
		/// at bit 10, so potency bits never match.
		/// </summary>
		public static string getLootTipName(long poison, int index)
		{
			if (poison != 0 && index >= 0)
			{
				int count = 0;
				for (int i = 0; i < DATA.Length; i++)
				{
					long flag = BitDefines.BITSL[i];
					if ((poison & flag) > 0)
					{
						if (index == count)
						{
							return getLocalizedName(flag);
						}
						count++;
					}
				}
			}
			return null;
		}

		public static int getPotency (long poison)
		{
			// The masked field is shifted down unsigned, as potency 4 and above set bit 63.
			return (int) ((ulong) (poison & POTENCY_MASK) >> 61);
		}

		/// <summary>
		/// Clamps potency to 0..5 and replaces the field, keeping the effect bits. Example: potency
		/// 3 writes 3 &lt;&lt; 61, setting bits 61 and 62, and getPotency reads back 3; potency 9
		/// is stored as 5.
		/// </summary>
		public static long setPoison(long poison, int potency)
		{
			if (potency < 0)
				potency = 0;
			if (potency > 5)
				potency = 5;
			poison &= ~POTENCY_MASK;
			poison |= ((long) potency) << 61;
			return poison;
		}
		
		/// <summary>
		/// Merges the effect bits of both values, and the potency argument replaces the potency of
		/// both. Example: BLINDING_POISON at potency 2 plus SLEEPING_POISON with potency 4 gives 1
		/// | 512 with 4 &lt;&lt; 61, a negative long.
		/// </summary>
		public static long addPoison(long oldPoison, long newPoison, int potency)
		{
			if (potency < 0)
				potency = 0;
			if (potency > 5)
				potency = 5;
			oldPoison &= ~POTENCY_MASK;
			newPoison &= ~POTENCY_MASK;
			oldPoison |= ((long) potency) << 61;
			newPoison |= oldPoison;
			return newPoison;
		}

		public Poisons() : base()
		{
		}
		
		public Poisons(long known) : base(known)
		{
		}

        public Poisons(Poisons poisons) : base(poisons)
        {
        }

		/// <summary>
		/// ENTRIES stays 0 until initStaticData runs.
		/// </summary>
		public override int getEntries()
        {
			return ENTRIES;
		}
	}
}
