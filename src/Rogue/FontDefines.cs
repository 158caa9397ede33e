/*
 * Loads both fonts once, when the class initializes. A missing resource yields null.
 */
using UnityEngine;

namespace Rogue {
    public static class FontDefines {
        public static Font DEFAULT_FONT = (Font)UnityEngine.Resources.Load("rogue/fonts/Baldur32");
        public static Font BANNER_FONT = (Font)UnityEngine.Resources.Load("rogue/fonts/Baldur48");
    }
}
