/*
 * Shared Color32 values for text and interface drawing. Each is an RGBA byte quadruple, and all
 * are opaque except CREDITS. TEXT_COLORS gathers the first eight so they can be picked by index.
 */
using UnityEngine;

namespace Rogue {
    public static class ColorDefines {
             
        public static Color32 ORANGE    = new Color32(223, 159, 000, 255);
        public static Color32 RED       = new Color32(255, 063, 063, 255);
        public static Color32 GREEN     = new Color32(000, 255, 000, 255);
        public static Color32 BLUE      = new Color32(111, 111, 255, 255);
        public static Color32 YELLOW    = new Color32(255, 255, 000, 255);
        public static Color32 PURPLE    = new Color32(191, 031, 191, 255);
        public static Color32 SILVER    = new Color32(191, 191, 191, 255);
        public static Color32 WHITE     = new Color32(255, 255, 255, 255);
        /// <summary>
        /// Color32 is a struct, so this array holds copies taken at class initialization, and
        /// reassigning ORANGE later leaves TEXT_COLORS unchanged. It must stay below the eight
        /// fields it reads, because static initializers run in textual order.
        /// </summary>
        public static Color32[] TEXT_COLORS = { ORANGE, RED, GREEN, BLUE, YELLOW, PURPLE, SILVER, WHITE };

        public static Color32 DESC      = new Color32(225, 229, 153, 255);
        /// <summary>
        /// An alpha of 191 out of 255 gives about 75% opacity.
        /// </summary>
        public static Color32 CREDITS   = new Color32(255, 255, 255, 191);
        public static Color32 INFOTEXT  = new Color32(204, 196, 120, 255);
        public static Color32 CHANGES   = new Color32(191, 191, 191, 255);
        public static Color32 UNIQUE    = new Color32(127, 063, 159, 255);
        public static Color32 ENCHANT   = new Color32(023, 157, 230, 255);
        public static Color32 POISON    = new Color32(031, 223, 095, 255);
        public static Color32 GOLD      = new Color32(233, 209, 083, 255);

        public static Color32 GREY_EDGE = new Color32(079,  079,  079, 255);
        public static Color32 RED_EDGE = new Color32(255,  047,  047, 255);
        public static Color32 GREEN_EDGE = new Color32(047,  255,  047, 255);
    }

}
