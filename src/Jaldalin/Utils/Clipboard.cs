/*
 * Reads and writes the system copy buffer through Unity's GUIUtility.
 */
using UnityEngine;
namespace Jaldalin.Utils
{
    public class Clipboard
    {
        public static string content
        {
            get { return GUIUtility.systemCopyBuffer; }

            set { GUIUtility.systemCopyBuffer = value; }
        }
    }
}
