/*
 * Pairs a display name with a Unity KeyCode, formats both for display, and converts mouse-button
 * key codes to button numbers.
 */
using UnityEngine;

namespace Jaldalin.Gfx
{
    /* 
     * struct for simple but convenient InputKey class
     */
    public struct InputKey
    {
        public string name;
        public KeyCode keyCode;


        /* constructor */
        public InputKey(string name, KeyCode keyCode)
        {
            this.name = name;
            this.keyCode = keyCode;
        }

        /* @return name of key */
        public override string ToString()
        {
            // For example, the name "Fire" with KeyCode.Space gives "Fire [Space]".
            return name + " [" + keyCode + "]";
        }

        /* @return mouse button */
        public int getMouseButton()
        {
            // Mouse0 to Mouse6 map to 1 to 7, one above Unity's own button index; any other key
            // gives 0, so 0 means the key is not a mouse button.
            if (keyCode == KeyCode.Mouse0)
            {
                return 1;
            }
            else if (keyCode == KeyCode.Mouse1)
            {
                return 2;
            }
            else if (keyCode == KeyCode.Mouse2)
            {
                return 3;
            }
            else if (keyCode == KeyCode.Mouse3)
            {
                return 4;
            }
            else if (keyCode == KeyCode.Mouse4)
            {
                return 5;
            }
            else if (keyCode == KeyCode.Mouse5)
            {
                return 6;
            }
            else if (keyCode == KeyCode.Mouse6)
            {
                return 7;
            }

            return 0;
        }
    }
}
