/*
 * Stores input settings in static state: a bit mask of options, a search count, a primary and
 * secondary KeyCode for each action in Key, and two groups of seven hotkey slots that each hold a
 * talent id and a spell id. initialize loads defaults, and fromXMLNode starts from those defaults
 * before applying saved values in the layout that toXMLTree writes. getKey maps a pressed KeyCode
 * to an action, and the hotkey getters substitute fixed bindings while the player is in wolf or
 * bear form. Setters that change hotkeys or the active group send a HOTKEY_CHANGED event to the
 * player when one exists, except during new-player setup.
 */
using System;
using UnityEngine;
using Jaldalin.Gfx;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue.Logic;

namespace Rogue
{
    public static class KeyConfig
    {
        // Constants
        public const int KEYS = 33;
        /// <summary>
        /// Slots per group; the hotkeys array holds HOTKEYS * GROUPS = 14 entries, and slot s of
        /// group g sits at g * HOTKEYS + s, so group 1 slot 3 is index 10.
        /// </summary>
        public const int HOTKEYS = 7;
        public const int GROUPS = 2;

        // Options Constants
        public const int VERTICAL_SORT = 1;
        /// <summary>
        /// Each option is a separate bit of options (1, 2, 4, 8), so options combine freely; the
        /// is... getters test one bit and the set... methods set or clear one bit without touching
        /// the others.
        /// </summary>
        public const int SKIP_NULL_STR = 2;
        public const int LIMITED_MOUSE = 4;
        public const int FASTER_ANIMS = 8;
        public const int OPTIONS = 4;

        // Variables
        private static int options;     // Limited Mouse Input, SkipNullStr, VerticalSort e.t.c.
        /// <summary>
        /// Starts at 1; setSearches keeps it within 1..6.
        /// </summary>
        private static int searches;    // Number of searches.
        /// <summary>
        /// Indexed by the Key value cast to int; a KeyCode.None entry means that half of the
        /// binding is unbound.
        /// </summary>
        private static KeyData[] keys;  // The primary and secondary key bindings of all key maps
        private static Hotkey[] hotkeys;// The talent and spell bindings of all hotkeys
        /// <summary>
        /// Selects which half of hotkeys the getters read and setHotkey writes.
        /// </summary>
        private static int hotkeyGroup; // Current hotkey group (0 .. groups-1)

        /// <summary>
        /// Each action keeps two codes, which getKey tests in separate passes; either code may be
        /// KeyCode.None.
        /// </summary>
        private struct KeyData
        {
            // Variables
            public KeyCode primary;
            public KeyCode secondary;

            // Constructors
            public KeyData(KeyCode primary, KeyCode secondary)
            {
                this.primary = primary;
                this.secondary = secondary;
            }
            public KeyData(KeyData keyData)
            {
                this.primary = keyData.primary;
                this.secondary = keyData.secondary;
            }

            // Boolean checks on key codes
            public bool primaryMatches(KeyCode keyCode)
            {
                // KeyCode.None never matches, so an unbound slot cannot catch a None input.
                if (keyCode != KeyCode.None && keyCode == primary)
                {
                    return true;
                }
                return false;
            }
            public bool secondaryMatches(KeyCode keyCode)
            {
                if (keyCode != KeyCode.None && keyCode == secondary)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A slot counts as empty when both ids are 0, which is what clearHotkeys and the toggle in
        /// setHotkey write.
        /// </summary>
        private struct Hotkey
        {
            // Variables
            public long talent;
            public long spell;

            // Constructors
            public Hotkey(long talent, long spell)
            {
                this.talent = talent;
                this.spell = spell;
            }
            public Hotkey(Hotkey hotkey)
            {
                this.spell = hotkey.spell;
                this.talent = hotkey.talent;
            }
        }


        /// <summary>
        /// The values double as indices into keys, so they must stay contiguous from 0 to KEYS - 1
        /// (33 actions, Loot to Chat); None (-1) is only a result meaning no match, and the code
        /// getters return KeyCode.None for it.
        /// </summary>
        public enum Key
        {
            None = -1,
            Loot = 0,
            Pri_Use = 1,
            Sec_Use = 2,
            Enter = 3,
            Move_N = 4,
            Move_S = 5,
            Move_E = 6,
            Move_W = 7,
            Move_NE = 8,
            Move_SE = 9,
            Move_NW = 10,
            Move_SW = 11,
            Rest = 12,
            Hotkey_1 = 13,
            Hotkey_2 = 14,
            Hotkey_3 = 15,
            Hotkey_4 = 16,
            Hotkey_5 = 17,
            Hotkey_6 = 18,
            Hotkey_7 = 19,
            Jump = 20,
            Swap = 21,
            Equip = 22,
            Sort = 23,
            Travel = 24,
            Attack = 25,
            Search = 26,
            Drop = 27,
            Throw = 28,
            Focus = 29,
            Cast = 30,
            Look = 31,
            Chat = 32,
        }

        // Initialize key configuration to defaults.
        public static void initialize()
        {
            Debugger.debug("KeyConfig.initialize();");

            options = 0;
            searches = 1;

            // Most actions get only a secondary default, which leaves the primary free for the
            // player to bind through setKey.
            keys = new KeyData[KEYS];
            keys[0] = new KeyData(KeyCode.None,     KeyCode.LeftAlt);
            keys[1] = new KeyData(KeyCode.None,     KeyCode.LeftControl);
            keys[2] = new KeyData(KeyCode.None,     KeyCode.LeftShift);
            keys[3] = new KeyData(KeyCode.Return,   KeyCode.KeypadEnter);
            keys[4] = new KeyData(KeyCode.UpArrow,  KeyCode.Keypad8);
            keys[5] = new KeyData(KeyCode.DownArrow,KeyCode.Keypad2);
            keys[6] = new KeyData(KeyCode.RightArrow,KeyCode.Keypad6);
            keys[7] = new KeyData(KeyCode.LeftArrow,KeyCode.Keypad4);
            keys[8] = new KeyData(KeyCode.PageUp,   KeyCode.Keypad9);
            keys[9] = new KeyData(KeyCode.PageDown, KeyCode.Keypad3);
            keys[10] = new KeyData(KeyCode.Home,    KeyCode.Keypad7);
            keys[11] = new KeyData(KeyCode.End,     KeyCode.Keypad1);
            keys[12] = new KeyData(KeyCode.KeypadPlus, KeyCode.Keypad5);
            keys[13] = new KeyData(KeyCode.None,    KeyCode.Alpha1);
            keys[14] = new KeyData(KeyCode.None,    KeyCode.Alpha2);
            keys[15] = new KeyData(KeyCode.None,    KeyCode.Alpha3);
            keys[16] = new KeyData(KeyCode.None,    KeyCode.Alpha4);
            keys[17] = new KeyData(KeyCode.None,    KeyCode.Alpha5);
            keys[18] = new KeyData(KeyCode.None,    KeyCode.Alpha6);
            keys[19] = new KeyData(KeyCode.None,    KeyCode.Alpha7);
            keys[20] = new KeyData(KeyCode.None,    KeyCode.Q);
            keys[21] = new KeyData(KeyCode.None,    KeyCode.W);
            keys[22] = new KeyData(KeyCode.None,    KeyCode.E);
            keys[23] = new KeyData(KeyCode.None,    KeyCode.R);
            keys[24] = new KeyData(KeyCode.None,    KeyCode.T);
            keys[25] = new KeyData(KeyCode.None,    KeyCode.A);
            keys[26] = new KeyData(KeyCode.None,    KeyCode.S);
            keys[27] = new KeyData(KeyCode.None,    KeyCode.D);
            keys[28] = new KeyData(KeyCode.None,    KeyCode.F);
            keys[29] = new KeyData(KeyCode.None,    KeyCode.X);
            keys[30] = new KeyData(KeyCode.None,    KeyCode.C);
            keys[31] = new KeyData(KeyCode.None,    KeyCode.V);
            keys[32] = new KeyData(KeyCode.None,    KeyCode.G);


            // A new array leaves every slot with talent 0 and spell 0, the empty state.
            hotkeys = new Hotkey[HOTKEYS * GROUPS];
        }

        // Converting into a single XML tree ready for serialization
        public static XMLTree toXMLTree()
        {
            // Only the current values are saved: key codes go out as their integer enum values,
            // and each of the 14 hotkey slots is written with its array index as id, matching what
            // fromXMLNode reads.
            XMLTree tree = new XMLTree("<keyconfig/>\n");
            tree.getRoot().addAttribute("options", "" + options);
            tree.getRoot().addAttribute("searches", "" + searches);
            tree.getRoot().addAttribute("hotkeygroup", "" + hotkeyGroup);

            for (int i = 0; i < keys.Length; i++)
            {
                XMLNode nodeKey = new XMLNode("key");
                nodeKey.addAttribute("id", "" + i);
                nodeKey.addAttribute("primary", "" + (int)keys[i].primary);
                nodeKey.addAttribute("secondary", "" + (int)keys[i].secondary);
                tree.getRoot().addChild(nodeKey);
            }
            for (int i = 0; i < hotkeys.Length; i++)
            {
                XMLNode nodeKey = new XMLNode("hotkey");
                nodeKey.addAttribute("id", "" + i);
                nodeKey.addAttribute("talent", "" + hotkeys[i].talent);
                nodeKey.addAttribute("spell", "" + hotkeys[i].spell);
                tree.getRoot().addChild(nodeKey);
            }

            return tree;
        }

        // Import key configuration from a XML node
        public static void fromXMLNode(XMLNode node)
        {
            // Initialize configuration to defaults
            initialize();

            // Each attribute is read only when present, so a missing one keeps the default that
            // initialize just set.
            if (node != null)
            {
                if (node.getAttribute("options") != null)
                {
                    options = node.getIntAttribute("options");
                }
                if (node.getAttribute("searches") != null)
                {
                    searches = node.getIntAttribute("searches");
                }
                if (node.getAttribute("hotkeygroup") != null)
                {
                    hotkeyGroup = node.getIntAttribute("hotkeygroup");
                }
                if (node.getChild() != null)
                {
                    XMLNode child = node.getChild();
                    int count = node.countChildren();
                    for (int i = 0; i < count; i++)
                    {
                        // Children are matched by name; anything other than key or hotkey, or an
                        // id outside the array, is skipped without error.
                        if (child.getName().CompareTo("key") == 0)
                        {
                            int id = child.getAttribute("id") != null ? child.getIntAttribute("id") : -1;
                            if (id >= 0 && id < keys.Length)
                            {
                                // A missing code attribute becomes 0, which casts to KeyCode.None
                                // and leaves that half unbound; both halves of the binding are
                                // replaced together.
                                KeyCode primary = (KeyCode)(child.getAttribute("primary") != null ? child.getIntAttribute("primary") : 0);
                                KeyCode secondary = (KeyCode)(child.getAttribute("secondary") != null ? child.getIntAttribute("secondary") : 0);
                                keys[id] = new KeyData(primary, secondary);
                            }
                        }
                        else if (child.getName().CompareTo("hotkey") == 0)
                        {
                            int id = child.getAttribute("id") != null ? child.getIntAttribute("id") : -1;
                            if (id >= 0 && id < hotkeys.Length)
                            {
                                // A missing talent or spell attribute leaves 0 in that field.
                                hotkeys[id].talent = child.getAttribute("talent") != null ? child.getLongAttribute("talent") : 0;
                                hotkeys[id].spell = child.getAttribute("spell") != null ? child.getLongAttribute("spell") : 0;
                            }
                        }
                        child = child.getNext();
                    }
                }
            }
        }


        // Options Getters
        public static bool isVerticalSort()
        {
            // Tests one bit; for example options 5 (1 + 4) reports vertical sort and limited mouse
            // as on, and skip-null and faster animations as off.
            return (options & VERTICAL_SORT) > 0;
        }
        public static bool skipNull()
        {
            return (options & SKIP_NULL_STR) > 0;
        }
        public static bool isLimitedMouse()
        {
            return (options & LIMITED_MOUSE) > 0;
        }
        public static bool isFasterAnims()
        {
            return (options & FASTER_ANIMS) > 0;
        }
        // Options Getters
        public static int getOptions()
        {
            // Returns the raw bit mask that setOptions and fromXMLNode store as given.
            return options;
        }
        public static int getSearches() 
        { 
            return searches; 
        }

        // Returns key depending on key press.
        public static Key getKey(KeyCode keyCode)
        {
            // First checked if primary keyCode matches
            for (int i = 0; i < KEYS; i++)
            {
                // All primaries are scanned before any secondary, so a code that is one action's
                // primary and another action's secondary resolves to the primary owner. With the
                // defaults, Keypad8 has no primary match and maps to Move_N through its secondary.
                if (keys[i].primaryMatches(keyCode))
                {
                    return (Key)i;
                }
            }

            // Else check if secondary keyCode matches
            for (int i = 0; i < KEYS; i++)
            {
                if (keys[i].secondaryMatches(keyCode))
                {
                    return (Key)i;
                }
            }
            // Reached for KeyCode.None and for any code bound to no action.
            return Key.None;
        }
        // Returns primary key code of a key.
        public static KeyCode getPrimaryKeyCode(Key key)
        {
            if (key != Key.None)
            {
                // The enum value indexes keys directly, so key must be None or 0..KEYS-1.
                return keys[(int)key].primary;
            }
            return KeyCode.None;
        }
        // Returns secondary key code of a key.
        public static KeyCode getSecondaryKeyCode(Key key)
        {
            if (key != Key.None)
            {
                return keys[(int)key].secondary;
            }
            return KeyCode.None;
        }
        // Returns primary key code of a key, else its secondary key code.
        public static KeyCode getKeyCode(Key key)
        {
            // Falls back to the secondary when no primary is bound; for the default Loot binding
            // this gives LeftAlt.
            KeyCode keyCode = getPrimaryKeyCode(key);
            if (keyCode != KeyCode.None)
            {
                return keyCode;
            }
            keyCode = getSecondaryKeyCode(key);
            if (keyCode != KeyCode.None)
            {
                return keyCode;
            }
            return KeyCode.None;
        }


        // Getting talent depending on player current state and individual key config.
        public static long getHotkeyTalent(int hotkey)
        {
            if (hotkey >= 0 && hotkey < HOTKEYS)
            {
                // In wolf or bear form the stored bindings are ignored and fixed talents replace
                // them: slot 0 gives HEROIC_CHARGE from level 3, slot 1 gives SILENT_MOVE or
                // CRUSHING_BLOW from level 6, slot 2 gives the matching shapeshift and every other
                // slot gives 0. Singletons.player must exist here.
                if (Singletons.player.isWolfForm())
                {
                    switch (hotkey)
                    {
                        case 0: return (Singletons.player.getLevel() < 3 ? 0 : Logic.Knowledge.Talents.HEROIC_CHARGE);
                        case 1: return (Singletons.player.getLevel() < 6 ? 0 : Logic.Knowledge.Talents.SILENT_MOVE);
                        case 2: return Logic.Knowledge.Talents.SHAPESHIFT_WOLF;
                        default: return 0;
                    }
                }
                else if (Singletons.player.isBearForm())
                {
                    switch (hotkey)
                    {
                        case 0: return (Singletons.player.getLevel() < 3 ? 0 : Logic.Knowledge.Talents.HEROIC_CHARGE);
                        case 1: return (Singletons.player.getLevel() < 6 ? 0 : Logic.Knowledge.Talents.CRUSHING_BLOW);
                        case 2: return Logic.Knowledge.Talents.SHAPESHIFT_BEAR;
                        default: return 0;
                    }
                }
                // Otherwise the slot is read from the active group; for example group 1 slot 2
                // reads index 9.
                return hotkeys[hotkeyGroup * HOTKEYS + hotkey].talent;
            }
            return 0;
        }
        // Getting spell depending on player current state and individual key config.
        public static long getHotkeySpell(int hotkey)
        {
            if (hotkey >= 0 && hotkey < HOTKEYS)
            {
                // While shapeshifted, slots 4, 5 and HOTKEYS - 1 (6) carry fixed spells, each
                // given only once the player knows it; slots 0 to 3 give no spell, so with
                // getHotkeyTalent slot 3 is empty in both forms.
                if (Singletons.player.isWolfForm())
                {
                    switch (hotkey)
                    {
                        case 4: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.SAVAGE_ROAR) ? 0 : Logic.Knowledge.Spells.SAVAGE_ROAR);
                        case 5: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.IRON_SKIN) ? 0 : Logic.Knowledge.Spells.IRON_SKIN);
                        case HOTKEYS - 1: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.SUMMON_BEASTS) ? 0 : Logic.Knowledge.Spells.SUMMON_BEASTS);
                        default: return 0;
                    }
                }
                else if (Singletons.player.isBearForm())
                {
                    switch (hotkey)
                    {
                        case 4: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.BARBED_VINES) ? 0 : Logic.Knowledge.Spells.BARBED_VINES);
                        case 5: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.STINGING_SWARM) ? 0 : Logic.Knowledge.Spells.STINGING_SWARM);
                        case HOTKEYS - 1: return (!Singletons.player.isSpellKnown(Logic.Knowledge.Spells.REGROWTH) ? 0 : Logic.Knowledge.Spells.REGROWTH);
                        default: return 0;
                    }
                }
                // Outside either form the active group's stored spell id is returned, as for
                // talents.
                return hotkeys[hotkeyGroup * HOTKEYS + hotkey].spell;
            }
            return 0;
        }
        // Gets the hotkeyId of selected talents if present otherwise -1.
        public static int getHotkey(long talent, long spell)
        {
            // Only the active group is searched, and both ids must match exactly; the result is
            // the slot number 0..6, not the array index. Passing talent 0 and spell 0 finds the
            // first empty slot.
            for (int i = 0; i < HOTKEYS; i++)
            {
                int id = hotkeyGroup * HOTKEYS + i;
                if (hotkeys[id].talent == talent && hotkeys[id].spell == spell)
                {
                    return i;
                }
            }
	        return -1;
        }
        public static int getHotkeyGroup()
        {
	        return hotkeyGroup;
        }


        // Setting options.
        public static void setOptions(int options)
        {
            // Replaces all bits at once; the value is stored without checks.
            KeyConfig.options = options;
        }
        public static void setVerticalSort(bool state)
        {
            if (state)
            {
                // OR sets only this bit, and the AND with the complement below clears only this
                // bit.
                options |= VERTICAL_SORT;
            }
            else
            {
                options &= ~VERTICAL_SORT;
            }
        }
        public static void setSkipNull(bool state)
        {
            if (state)
            {
                options |= SKIP_NULL_STR;
            }
            else
            {
                options &= ~SKIP_NULL_STR;
            }
        }
        public static void setLimitedMouse(bool state)
        {
            if (state)
            {
                options |= LIMITED_MOUSE;
            }
            else
            {
                options &= ~LIMITED_MOUSE;
            }
        }
        public static void setFasterAnims(bool state)
        {
            if (state)
            {
                options |= FASTER_ANIMS;
            }
            else
            {
                options &= ~FASTER_ANIMS;
            }
        }
        public static void setSearches(int searches) 
        {
            // Values outside 1..6 are ignored and the current count is kept.
            if (searches >= 1 && searches <= 6)
            {
                KeyConfig.searches = searches; 
            }
        }

        // Overrides key assignment and ensure primary assignments do not occur twice.
        public static void setKey(Key key, KeyCode keyCode)
        {
            // Updating the primary reference
            if (keyCode != KeyCode.None)
            {
                // Clears the same code from every action's primary first, so a KeyCode is the
                // primary of at most one action; secondaries are left as they are. Passing
                // KeyCode.None skips this and only unbinds the primary of key.
                for (int i = 0; i < keys.Length; i++)
                {
                    if (keys[i].primary == keyCode)
                    {
                        keys[i].primary = KeyCode.None;
                    }
                }
            }
            keys[(int)key].primary = keyCode;
        }
        // Setting Hotkey
        public static void setHotkey(int hotkey, long talent, long spell, bool newPlayer = false)
        {
            // 1. Verifying if hotkey value is within reasonable boundaries.
            if (hotkey >= 0 && hotkey < KeyConfig.HOTKEYS)
            {
                // Skip the shapeshift check for a new player
                if (!newPlayer && Singletons.player.isShapeshifted())
                {
                    // When newPlayer is false, the check above dereferences Singletons.player, so
                    // the player must exist; the message goes to the combat log and nothing
                    // changes.
                    Singletons.combatLog.println(Localization.getString(StrCat.GameScreen, "You can't bind hotkeys while shapeshifted."), false);
                    return;
                }
                // 2. Verifying that talents match already bind hotkeys.
                int index = hotkeyGroup * HOTKEYS + hotkey;
                // Binding the same talent and spell again to the same slot clears it, so repeated
                // calls alternate between bound and empty; any other pair overwrites the slot.
                if (KeyConfig.hotkeys[index].talent == talent && KeyConfig.hotkeys[index].spell == spell)
                {
                    // If so, this acts as an "ON/OFF" switch for that hotkey toggling between CHECKED and UNCHECKED.
                    KeyConfig.hotkeys[index].talent = 0;
                    KeyConfig.hotkeys[index].spell = 0;
                }
                else
                {
                    // Else add hotkey.
                    KeyConfig.hotkeys[index].talent = talent;
                    KeyConfig.hotkeys[index].spell = spell;
                }
                // Update player hotkeys if not new player
                if (!newPlayer && Singletons.player != null)
                {
                    // Notifies the player of the change; skipped during new-player setup.
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.HOTKEY_CHANGED, Singletons.player, 0));
                }
            }
        }
        // Setting hot key group
        public static void setHotkeyGroup(int group)
        {
            // Only 0 and 1 are accepted; any other value is ignored and sends no event.
            if (group >= 0 && group < GROUPS)
            {
                KeyConfig.hotkeyGroup = group;
                if (Singletons.player != null) 
                { 
                    Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.HOTKEY_CHANGED, Singletons.player, 0)); 
                }
            }
        }
        // Clear hotkeys
        public static void clearHotkeys()
        {
            // Empties both groups and returns to group 0 before a single change event is sent.
            for (int i = 0; i < HOTKEYS*GROUPS; i++)
            {
                hotkeys[i].talent = 0;
                hotkeys[i].spell = 0;
            }
            hotkeyGroup = 0;
            if (Singletons.player != null)
            {
                Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.HOTKEY_CHANGED, Singletons.player, 0));
            }
        }


        // Setting hotkeyGroup
        public static void toggleHotkeyGroup()
        {
            // Selecting next group
            if (++hotkeyGroup >= GROUPS)
            {
                // Cycles 0, 1, 0; the increment happens before the comparison, so group 1 wraps
                // back to 0.
                hotkeyGroup = 0;
            }
            if (Singletons.player != null)
            {
                Singletons.player.processCreatureEvent(new CreatureEvent(CreatureEvent.HOTKEY_CHANGED, Singletons.player, 0));
            }
        }

    }
}
