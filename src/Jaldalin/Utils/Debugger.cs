/*
 * Static logging helpers that write to the Unity console through Debug.Log. flood, debug and error
 * pass their level to print, which drops the message unless debugLevel allows it. It then expands
 * a small printf-like format in which each % and the character after it take the next argument.
 * The other methods turn ints and string lists into text for such messages.
 */
using System;
using System.Text;
using UnityEngine;

namespace Jaldalin.Utils {

public static class Debugger {

    /// <summary>
    /// Messages print only when this is above SILENT and not above the message's own level.
    /// </summary>
    public static DebugLevel debugLevel;


    public static void flood(string format, params System.Object[] args) {
        print(DebugLevel.FLOOD, format, args);
    }

    public static void debug(string format, params System.Object[] args) {
        print(DebugLevel.DEBUG, format, args);
    }

    public static void error(string format, params System.Object[] args) {
        print(DebugLevel.ERROR, format, args);
    }

    /// <summary>
    /// Format letters are b, c, d or i, f, 1 to 9 for a fixed number of decimals, x for hex, s, O,
    /// and %. Each argument is unboxed to the exact type named, so an int passed for %f throws
    /// InvalidCastException. Example: "hp %d of %2" with 7 and 9.5f prints "hp 7 of 9.50".
    /// </summary>
    private static void print(DebugLevel debugLevel, string format, params System.Object[] args) {
        // SILENT disables all output; a higher level filters out the lower, chattier calls.
        if(Debugger.debugLevel > DebugLevel.SILENT && Debugger.debugLevel <= debugLevel) {
            StringBuilder sb = new StringBuilder();
            bool foundFormat = false;
            int argIndex = 0;
            char c;

            // A % sets foundFormat, and the next character is read as a specifier whatever it is;
            // unknown letters print nothing.
            for(int i = 0; i < format.Length; i++) {
                c = format[i];
                if(foundFormat) {
                    // Missing arguments print as arg[n] instead of throwing.
                    if(argIndex >= args.Length) {
                        sb.Append("arg[");
                        sb.Append(argIndex);
                        sb.Append("]");
                    } else if(c == 'b') {
                        //-> %b Boolean
                        bool value = (bool)args[argIndex];
                        sb.Append(value);
                    } else if(c=='c') {
                        //-> %c Character
                        char value = (char)args[argIndex];
                        sb.Append(value);
                    } else if(c=='d'  ||  c=='i') {
                        //-> %d and %i Integer
                        int value = (int)args[argIndex];
                        sb.Append(value);
                    } else if(c=='f') {
                        //-> %f Floating point
                        float value = (float)args[argIndex];
                        sb.Append(value);
                    } else if(c=='1') {
                        //-> %1 Floating point with 1 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.0"));
                    } else if(c=='2') {
                        //-> %2 Floating point with 2 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.00"));
                    } else if(c=='3') {
                        //-> %3 Floating point with 3 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.000"));
                    } else if(c=='4') {
                        //-> %4 Floating point with 4 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.0000"));
                    } else if(c=='5') {
                        //-> %5 Floating point with 5 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.00000"));
                    } else if(c=='6') {
                        //-> %6 Floating point with 6 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.000000"));
                    } else if(c=='7') {
                        //-> %7 Floating point with 7 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.0000000"));
                    } else if(c=='8') {
                        //-> %8 Floating point with 8 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.00000000"));
                    } else if(c=='9') {
                        //-> %9 Floating point with 9 decimals
                        float value = (float)args[argIndex];
                        sb.Append(value.ToString("0.000000000"));
                    } else if(c=='x') {
                        //-> %x Integer but in hex format
                        int value = (int)args[argIndex];
                        sb.Append(value.ToString("X"));
                    } else if(c=='s') {
                        //-> %s String
                        string value = (string)args[argIndex];
                        sb.Append(value);
                    } else if(c=='O') {
                        //-> %O Unity Object
                        UnityEngine.Object value = (UnityEngine.Object)args[argIndex];
                        // Unity's bool conversion of an Object prints True only while the object
                        // exists and has not been destroyed.
                        sb.Append((bool)value);
                    //-> %% Simply %
                    } else if(c=='%') {
                        sb.Append('%');
                    }
                    // Every specifier advances argIndex, %% and unknown letters included, so
                    // arguments must be counted with them.
                    foundFormat = false;
                    argIndex++;
                } else {
                    //this means we found a % sign
                    if (c=='%') {
                        foundFormat = true;
                    } else {
                        sb.Append(c);
                    }
                }
            }
            // A % at the very end of format prints nothing, since the loop ends with foundFormat
            // still set.
            sb.Append("\n");
            UnityEngine.Debug.Log(sb.ToString());
        }
    }


    /// <summary>
    /// Example: 255 gives "FF" trimmed or "000000FF" untrimmed; -1 gives "FFFFFFFF" either way.
    /// </summary>
    public static string toHexString(int value, bool trim=true) {
        return trim ? value.ToString("X") : value.ToString("X8");
    }


    /// <summary>
    /// Writes all 32 bits of the two's-complement value, most significant first. Example: 5 gives
    /// "101" trimmed; a negative value keeps all 32 characters, and 0 trimmed gives an empty
    /// string.
    /// </summary>
    public static string toBinaryString(int value, bool trim=true) {
        char[] chars = new char[32];
        for (int i = 0; i < chars.Length; i++) {
            chars[chars.Length-1-i] = (value & (1<<i)) != 0 ? '1' : '0';
        }
        return trim ? new string(chars).TrimStart('0') : new string(chars);
    }


    /// <summary>
    /// Each entry is followed by a newline, null entries are written as "null", and a null array
    /// gives an empty string.
    /// </summary>
    public static string toString(string[] lines) {
        if (lines != null) {
            string str = "";
            for (int i = 0; i < lines.Length; i++) {
                if (lines[i] != null) {
                    str = str + lines[i] + "\n";
                } else {
                    str = str + "null\n";
                }
            }
            return str;
        }
        return "";
    }


    /// <summary>
    /// Same output as the array overload, for a List.
    /// </summary>
    public static string toString(System.Collections.Generic.List<string> lines) {
        if (lines != null) {
            string str = "";
            for (int i = 0; i < lines.Count; i++) {
                if (lines[i] != null) {
                    str = str + lines[i] + "\n";
                } else {
                    str = str + "null\n";
                }
            }
            return str;
        }
        return "";
    }

} //Debugger
} //Jaldalin.Utils
