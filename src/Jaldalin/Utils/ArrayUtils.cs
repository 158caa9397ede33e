/*
 * Builds, shuffles, prints and parses int arrays. The sequential builder fills 0..size-1, and the
 * randomized builder shuffles that array in place through randomize. randomizeObjects reorders a
 * list through such a shuffled index array. The string helpers join values with a separator and
 * split them back. They return null, not an empty result, for null or empty input.
 */
using System.Collections.Generic;
using System.Text;

namespace Jaldalin.Utils
{
    public class ArrayUtils
    {

        /// <summary>
        /// Returns {0, 1, ..., size-1}, so size 3 gives {0, 1, 2}. Size 0 or a negative size gives
        /// null instead of an empty array, so callers must null-check.
        /// </summary>
        public static int[] getSequentialArray(int size)
        {
            if(size > 0)
            {
                int[] result = new int[size];
                for(int i = 0; i < size; i++)
                {
                    result[i] = i;
                }
                return result;
            }
            return null;
        }

        public static int[] getRandomizedArray(int size)
        {
            if(size > 0)
            {
                int[] result = getSequentialArray(size);
                randomize(result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Shuffles in place by walking each position i and swapping it with index i +
        /// RNG.random(array.Length - i).
        /// </summary>
        public static void randomize(int[] array)
        {
            if(array != null)
            {
                // Null arrays and arrays of length 0 or 1 are left as they are.
                if(array.Length > 1)
                {
                    for(int i = 0; i < array.Length; i++)
                    {
                        int random = RNG.random(array.Length - i) + i;
                        int temp = array[i];
                        array[i] = array[random];
                        array[random] = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a shuffled index permutation, copies the items into a temporary list in that
        /// order, then clears and refills the caller's list, so the same list object ends up
        /// reordered. Example: items [a, b, c] with indices [2, 0, 1] become [c, a, b].
        /// </summary>
        public static void randomizeObjects(List<object> list)
        {
            if(list != null && list.Count > 0)
            {
                int[] randarray = getRandomizedArray(list.Count);
                List<object> tempobj = new List<object>();
                for(int i = 0; i < randarray.Length; i++)
                {
                    tempobj.Add(list[randarray[i]]);
                }
                list.Clear();
                for(int i = 0; i < randarray.Length; i++)
                {
                    list.Add(tempobj[i]);
                }
            }
        }

        /// <summary>
        /// Joins the values with the separator and adds no trailing separator, so {1, 2, 3} with
        /// ',' gives "1,2,3". A null or empty array gives null.
        /// </summary>
        public static string arrayToString(int[] array, char separator)
        {
            string result = null;
            if(array != null && array.Length > 0)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(array[0]);
                for(int i = 1; i < array.Length; i++)
                {
                    builder.Append(separator);
                    builder.Append(array[i]);
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Writes one output row per second index j. Every value is followed by the separator,
        /// including the last one in a row, and each row ends in "\n". Example: [0,0]=1, [1,0]=2,
        /// [0,1]=3, [1,1]=4 with ',' gives "1,2,\n3,4,\n".
        /// </summary>
        public static string arrayToString(int[,] array, char separator)
        {
            string result = null;
            if(array != null && array.GetLength(0) > 0 && array.GetLength(1) > 0)
            {
                StringBuilder builder = new StringBuilder();
                for(int j = 0; j < array.GetLength(1); j++)
                {
                    for(int i = 0; i < array.GetLength(0); i++)
                    {
                        builder.Append(array[i, j]);
                        builder.Append(separator);
                    }
                    builder.Append("\n");
                }
                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Splits on the separator and parses each piece. Pieces that fail int.Parse become
        /// int.MinValue instead of aborting, so "1,,x,3" gives {1, MinValue, MinValue, 3}. An empty
        /// string gives {int.MinValue}, and only null input gives null.
        /// </summary>
        public static int[] stringToArray(string str, char separator)
        {
            int[] result = null;
            if(str != null)
            {
                string[] strings = str.Split(separator);
                if(strings != null && strings.Length > 0)
                {
                    result = new int[strings.Length];
                    for(int i = 0; i < strings.Length; i++)
                    {
                        try
                        {
                            result[i] = int.Parse(strings[i]);
                        }
                        catch
                        {
                            result[i] = int.MinValue;
                        }
                    }
                }
            }
            return result;
        }
        
    }
}
