/*
 * Random integers drawn from the platform's cryptographic generator, plus a weighted random choice
 * of an array index.
 */
using System;
using System.Security.Cryptography;

namespace Jaldalin.Utils {

public class RNG {

    private static RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();


    public static int random(int max) {
        return random(0, max);
    }


    /// <summary>
    /// Needs 0 &lt;= min &lt; max, otherwise returns -1. Four random bytes form an int, which is
    /// made non-negative and then brought into [min, max) by modulo. Example: min 10, max 16 and v
    /// 23 give 23 % 6 + 10 = 15.
    /// </summary>
    public static int random(int min, int max) {
        if (min >= 0 && max > min) {
            byte[] buffer = new byte[4];
            rng.GetBytes(buffer);
            int v = (buffer[0]<<24) + (buffer[1]<<16) +
                    (buffer[2]<<8) + buffer[3];
            //Prevent overflow to negative
            if (v == Int32.MinValue) v++;
            //Prevent negative numbers
            if (v < 0) v = -v;
            return v % (max-min) + min;
        }
        return -1;
    }


    /// <summary>
    /// Each positive weight owns a run of that many values in [0, sum). Example: for {2, 0, 3},
    /// index 0 or 1 returns 0 and index 2 to 4 returns 2. When no weight is positive, random(0)
    /// returns -1 and so does this method.
    /// </summary>
    public static int randomIndex(int[] probabilities) {
        if (probabilities != null) {
            int sum = 0;
            int index, count = 0;

            //Calculates sum
            for (int i = 0; i < probabilities.Length; i++) {
                if(probabilities[i] > 0) {
                    sum += probabilities[i];
                }
            }

            index = random(sum); //[0, sum-1]
            for(int i = 0; i < probabilities.Length; i++) {
                if(probabilities[i] > 0  &&  index < count+probabilities[i]) {
                    return i;
                }
                count += probabilities[i];
            }
        }
        return -1;
    }

} //RNG
} //Jaldalin.Utils
