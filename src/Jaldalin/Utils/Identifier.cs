/*
 * Builds ids from the local clock as four-digit year, month, day, T, hour, minute, second, M, then
 * a three-digit counter. The static uniqueID keeps the prefix of the last id, so ids made within
 * the same second get counter values from 000 to 999.
 */
using System;
using System.Threading;

namespace Jaldalin.Utils {

public class Identifier {

    private static int uniquefier = 0;
    private static string uniqueID = null;

    private static readonly char TIME_OF_DAY_SEPARATOR = 'T';
    private static readonly char MILLISECOND_SEPARATOR = 'M';


    public static string createUniqueID() {
        DateTime now = DateTime.Now;

        string tmp = formatValue(now.Year, 4) +
                     formatValue(now.Month, 2) +
                     formatValue(now.Day, 2) +
                     TIME_OF_DAY_SEPARATOR +
                     formatValue(now.Hour, 2) +
                     formatValue(now.Minute, 2) +
                     formatValue(now.Second, 2) +
                     MILLISECOND_SEPARATOR;

        // Example: three calls in one second end in 000, 001 and 002; the first call in a new
        // second resets the counter to 000.
        if (uniqueID != null && uniqueID.CompareTo(tmp) == 0) {
            if (++uniquefier == 1000) {
                // Only 1000 ids fit in one second; the 1001st waits a second and starts the next
                // second's prefix at 000.
                Thread.Sleep(1000);
                return createUniqueID();
            }
        } else {
            uniquefier = 0;
        }
        uniqueID = tmp;
        return tmp + formatValue(uniquefier, 3);
    }


    /// <summary>
    /// Left-pads with zeros to at least digits characters; longer values are left alone, so
    /// formatValue(7, 3) is "007" and formatValue(1234, 3) is "1234".
    /// </summary>
    public static string formatValue(int value, int digits) {
        String ret = "" + value;
        while (ret.Length < digits) {
            ret = "0" + ret;
        }
        return ret;
    }

} //Identifier
} //Jaldalin.Utils
