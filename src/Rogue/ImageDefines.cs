/*
 * Loads interface and item textures from Unity Resources once, when the class first initializes.
 * Two getters choose between each pair of numbered title textures based on
 * Localization.isChinese(). The arrays group related textures for lookup by index.
 */
using UnityEngine;

namespace Rogue {
    public static class ImageDefines {
        /// <summary>
        /// Returns GAME_TITLE_1 when Localization.isChinese() is true, otherwise GAME_TITLE_0.
        /// Those fields are declared lower down, but they are already loaded before any static
        /// method can run.
        /// </summary>
        public static Texture2D getGameTitle() {
            if (Localization.isChinese()) {
                return GAME_TITLE_1;
            }
            return GAME_TITLE_0;
        }

        public static Texture2D getScreenTitles() {
            if (Localization.isChinese()) {
                return SCREEN_TITLES_1;
            }
            return SCREEN_TITLES_0;
        }

        public static Texture2D PORTRAITS = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/portraits");
        public static Texture2D EFFECT_ICONS = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/effectIcons");
        public static Texture2D STATUS_ICONS = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/statusIcons");

        /// <summary>
        /// Code that indexes this array depends on its order: index 0 is smallItems and index 4 is
        /// coins.
        /// </summary>
        public static Texture2D[] ITEM_TEXTURES = {
            (Texture2D)UnityEngine.Resources.Load("rogue/images/items/smallItems"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/items/largeItems"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/items/arrows"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/items/bolts"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/items/coins")
        };

        public static Texture2D[] ITEM_SELECT_TEXTURES = {
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection1x1"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection1x2"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection1x3"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection2x1"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection2x2"),
            (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/selection2x3")
        };

        /// <summary>
        /// Reuses the loaded entries rather than loading them again, so indices 0 to 3 here are
        /// selection1x1, 2x1, 2x2 and 2x3. It must stay below ITEM_SELECT_TEXTURES, because
        /// initializers run in textual order and indexing a still-null array would make the class
        /// fail to initialize.
        /// </summary>
        public static Texture2D[] EQUIP_SELECT_TEXTURES = {
            ITEM_SELECT_TEXTURES[0],
            ITEM_SELECT_TEXTURES[3],
            ITEM_SELECT_TEXTURES[4],
            ITEM_SELECT_TEXTURES[5]        
        };

        public static Texture2D GAME_TITLE_0 = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/gameTitle0");
        public static Texture2D GAME_TITLE_1 = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/gameTitle1");
        public static Texture2D SCREEN_TITLES_0 = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/screenTitles0");
        public static Texture2D SCREEN_TITLES_1 = (Texture2D)UnityEngine.Resources.Load("rogue/images/interface/screenTitles1");


    }
}
