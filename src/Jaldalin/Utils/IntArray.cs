/*
 * Struct wrapping one int array passed as params arguments.
 */
using Jaldalin.Utils;
namespace Jaldalin.Utils
{
    public struct IntArray
    {

        public int[] values;

        public IntArray(params int[] values)
        {
            this.values = values;
        }
    }
}
