/*
 * Builds and runs the key-binding and options screen. It lays out a fixed table of 33 bindable
 * actions as three columns of eleven rows: each row has a clickable button and two framed labels
 * showing the action's current key codes, and four checkboxes sit below the table. Showing the
 * screen reloads every label and checkbox from KeyConfig. Every edit writes straight back to
 * KeyConfig and sets configChanged, so hiding the screen raises one SaveKeyConfig event if
 * anything changed. A single handleInputEvent routes activation, focus traversal, hover tooltips
 * and key presses; a key is bound by holding it while its key button is the event source. When a
 * gamepad type is set, the key buttons are disabled and focus traversal skips them.
 */
using System;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;

namespace Rogue.Gfx.Screens
{
    public class ConfigScreen : LayerAnim, InputListener
    {
        /// <summary>
        /// Order matters here. Position in this array decides each button's grid cell and its
        /// index. handleInputEvent hardcodes indices 24 to 27 (here Move_N, Move_S, Move_E and
        /// Move_W) as the entries reset to arrow keys. Inserting or removing an entry shifts those
        /// indices and moves the column breaks, which fall every eleven entries.
        /// </summary>
        private static KeyData[] KEYS = {
            new KeyData(KeyConfig.Key.Loot,     "Loot"),
            new KeyData(KeyConfig.Key.Pri_Use,  "Pri. Use"),
            new KeyData(KeyConfig.Key.Sec_Use,  "Sec. Use"),
            new KeyData(KeyConfig.Key.Enter,    "Enter"),
            new KeyData(KeyConfig.Key.Hotkey_1, "Hotkey 1"),
            new KeyData(KeyConfig.Key.Hotkey_2, "Hotkey 2"),
            new KeyData(KeyConfig.Key.Hotkey_3, "Hotkey 3"),
            new KeyData(KeyConfig.Key.Hotkey_4, "Hotkey 4"),
            new KeyData(KeyConfig.Key.Hotkey_5, "Hotkey 5"),
            new KeyData(KeyConfig.Key.Hotkey_6, "Hotkey 6"),
            new KeyData(KeyConfig.Key.Hotkey_7, "Hotkey 7"),

            new KeyData(KeyConfig.Key.Chat,    "Chat"),
            new KeyData(KeyConfig.Key.Jump,    "Jump"),
            new KeyData(KeyConfig.Key.Swap,    "Swap"),
            new KeyData(KeyConfig.Key.Equip,   "Equip"),
            new KeyData(KeyConfig.Key.Sort,    "Sort"),
            new KeyData(KeyConfig.Key.Travel,  "Travel"),
            new KeyData(KeyConfig.Key.Attack,  "Attack"),
            new KeyData(KeyConfig.Key.Search,  "Search"),
            new KeyData(KeyConfig.Key.Drop,    "Drop"),
            new KeyData(KeyConfig.Key.Throw,   "Throw"),
            new KeyData(KeyConfig.Key.Focus,   "Focus"),
            new KeyData(KeyConfig.Key.Cast,    "Cast"),
            new KeyData(KeyConfig.Key.Look,    "Look"),

            new KeyData(KeyConfig.Key.Move_N,  "Move N"),
            new KeyData(KeyConfig.Key.Move_S,  "Move S"),
            new KeyData(KeyConfig.Key.Move_E,  "Move E"),
            new KeyData(KeyConfig.Key.Move_W,  "Move W"),
            new KeyData(KeyConfig.Key.Move_NE, "Move NE"),
            new KeyData(KeyConfig.Key.Move_SE, "Move SE"),
            new KeyData(KeyConfig.Key.Move_NW, "Move NW"),
            new KeyData(KeyConfig.Key.Move_SW, "Move SW"),
            new KeyData(KeyConfig.Key.Rest,    "Rest"),
        };

        /// <summary>
        /// One table row: the action, the name that is looked up in KeyNames for the button text,
        /// and desc, the key looked up in KeyDescs for the hover tooltip.
        /// </summary>
        private struct KeyData
        {
            public KeyConfig.Key key;
            public string name;
            public string desc;

            public KeyData(KeyConfig.Key key, string name)
            {
                this.key  = key;
                this.name = name;
                // All hotkeys share one tooltip description. Any name starting with "Hotkey" maps
                // to desc "Hotkey", so "Hotkey 3" gets "Hotkey" while "Move N" keeps "Move N".
                if (name.StartsWith("Hotkey"))
                {
                    this.desc = "Hotkey";
                }
                else
                {
                    this.desc = name;
                }
            }
        }

        /// <summary>
        /// These are parallel arrays indexed like KEYS. Each index has its button, plus a frame and
        /// text pair filled from the secondary code (the default column) and one filled from the
        /// primary code (the optional column).
        /// </summary>
        private ButtonAnim[] keyButtons;
        private ImageAnim[]  defaultFrames;
        private TextAnim[]   defaultKeys;
        private ImageAnim[]  optionalFrames;
        private TextAnim[]   optionalKeys;
        private TextAnim     infoText;
        private ButtonAnim   returnButton;
        private CheckBoxAnim[] options;

        /// <summary>
        /// showTime is the Sequencer time of the last show and drives the hover grace period.
        /// focusTraveled marks the current key press as navigation, so the held-down event that
        /// follows does not bind it. configChanged records whether anything needs saving on hide.
        /// </summary>
        private long showTime;
        private bool focusTraveled;
        private bool configChanged;

        public ConfigScreen(string version)
            : base("ConfigScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
        {
            // This runs the setVisible override while the arrays are still unset. Its hide branch
            // only stops music and reads configChanged, which starts false, so no save is raised
            // here.
            setVisible(false);

            ImageAnim titleImage = new ImageAnim("TitleImage", ImageDefines.getScreenTitles(), 0, -360, 1, 10, Align.Center);
            titleImage.setImageIndex(8, 0, 0);
            addChild(titleImage);

            this.keyButtons = new ButtonAnim[KEYS.Length];
            this.defaultFrames = new ImageAnim[KEYS.Length];
            this.optionalFrames = new ImageAnim[KEYS.Length];
            this.defaultKeys = new TextAnim[KEYS.Length];
            this.optionalKeys = new TextAnim[KEYS.Length];

            for (int a = 0; a < KEYS.Length; a++)
            {
                // The grid position comes from the index: column a / 11 steps 510 to the right and
                // row a % 11 steps 50 down. For a = 13 this gives column 1, row 2, so the button
                // sits at (-170, -150) and its default and optional frames at (0, -150) and (170,
                // -150).
                keyButtons[a] = new ButtonAnim("Key" + a,  null,
                                               -680 + a / 11 * 510, -250 + a % 11 * 50, 160,
                                               FontDefines.DEFAULT_FONT, 26, Align.Center);
                keyButtons[a].addInputListener(this);
                keyButtons[a].setText(Localization.getString(StrCat.KeyNames, KEYS[a].name));
                addChild(keyButtons[a]);

                defaultFrames[a] = new ImageAnim("DefaultFrame" + a,
                                                 "rogue/images/interface/keyConfig",
                                                 -510 + a / 11 * 510, -250 + a % 11 * 50, 1, 1, Align.Center);
                addChild(defaultFrames[a]);

                // The key text is added as a child of its frame at offset (0, 0), so it is placed
                // relative to the frame rather than to the screen.
                defaultKeys[a] = new TextAnim("DefaultKey" + a, 0, 0, null,
                                              FontDefines.DEFAULT_FONT, 26, Align.Center);
                defaultKeys[a].setTintColor(ColorDefines.ORANGE);
                defaultFrames[a].addChild(defaultKeys[a]);

                optionalFrames[a] = new ImageAnim("OptionalFrame" + a,
                                                   "rogue/images/interface/keyConfig",
                                                   -340 + a / 11 * 510, -250 + a % 11 * 50, 1, 1, Align.Center);
                addChild(optionalFrames[a]);

                optionalKeys[a] = new TextAnim("OptionalKey" + a, 0, 0, null,
                                               FontDefines.DEFAULT_FONT, 26, Align.Center);
                optionalKeys[a].setTintColor(ColorDefines.ORANGE);
                optionalFrames[a].addChild(optionalKeys[a]);
            }

            // The four bracketed key names are passed as extra arguments to the localized
            // CONFIG_SCREEN_DESC lookup.
            this.infoText = new TextAnim("InfoText", -480, 400,
                                          Localization.getString(StrCat.Labels, Localization.CONFIG_SCREEN_DESC,
                                                                  "[Escape]", "[Tab]", "[Enter]", "[F1-F4]"),
                                          FontDefines.DEFAULT_FONT, 26, Align.Center);
            infoText.setTintColor(ColorDefines.ORANGE);
            addChild(infoText);

            this.returnButton = new ButtonAnim("ReturnButton", null, 0, 340, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
            returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
            returnButton.addInputListener(this);
            addChild(returnButton);

            // Options.
            String[] OPTION_TEXT =
            {
                "Sort items vertically",
                "Skip null log strings",
                "Use 3 button mouse",
                "Faster animations",
            };

            LayerAnim optionLayer = new LayerAnim("OptionLayer", 270, 370, 100, 100, Align.Center);
            addChild(optionLayer);

            // The options array follows OPTION_TEXT order, and setVisible and the
            // FOCUS_TRAVERSE_CHECK branch both rely on it by index: 0 vertical sort, 1 skip null,
            // 2 limited mouse, 3 faster animations.
            this.options = new CheckBoxAnim[OPTION_TEXT.Length];
            for (int a = 0; a < options.Length; a++)
            {
                // Column a / 4 steps 280 and row a % 4 steps 45. With four options all of them
                // share column 0, at y = 0, 45, 90 and 135 inside optionLayer.
                options[a] = new CheckBoxAnim("Options" + a, null,
                                               a / 4 * 280, a % 4 * 45, 260,
                                               FontDefines.DEFAULT_FONT, 26,
                                               Align.TopLeft, true);
                options[a].setTintColor(ColorDefines.ORANGE);
                options[a].addInputListener(this);
                options[a].setText(Localization.getString(StrCat.Labels, OPTION_TEXT[a]),
                                   8);
                optionLayer.addChild(options[a]);
            }
        }

        /// <summary>
        /// Enabled maps to opacity 1 and disabled to 0.5, so a disabled screen is shown dimmed.
        /// </summary>
        public override void setEnabled(bool enabled)
        {
            setEnabled(enabled, true);
            setOpacity(enabled ? 1f : 0.5f, true);
        }

        public override void setVisible(bool visible)
        {
            base.setVisible(visible);

            if (visible)
            {
                // This marks the start of the hover grace period that MOUSE_ENTERED checks.
                this.showTime = Sequencer.getCurrentTime();
                setEnabled(true);

                // The flag is reset here so only edits made during this visit trigger a save on
                // hide.
                configChanged = false;
                updateAndShowKeyStrokes();

                // Key buttons are enabled only when no gamepad type is set. A disabled button is
                // also rejected by getKeyButton, so activation, escape and key binding on it have
                // no effect.
                if (gfx.getGamepadType() == GamepadType.Undefined)
                {
                    for (int a = 0; a < KEYS.Length; a++)
                    {
                        keyButtons[a].setEnabled(true);
                    }
                }
                else
                {
                    for (int a = 0; a < KEYS.Length; a++)
                    {
                        keyButtons[a].setEnabled(false);
                    }
                }

                // These indices must match OPTION_TEXT order.
                options[0].setChecked(KeyConfig.isVerticalSort());
                options[1].setChecked(KeyConfig.skipNull());
                options[2].setChecked(KeyConfig.isLimitedMouse());
                options[3].setChecked(KeyConfig.isFasterAnims());

                // Focus starts on the return button, which is the head of the traversal cycle in
                // handleInputEvent.
                gfx.requestFocus(returnButton);

                SoundDefines.playMusic(Music.MenuScreen);
                Singletons.client.setBackground(Background.LoginScreen);
            }
            else
            {
                SoundDefines.stopMusic();

                // The flag is cleared before raising the event, so a later hide with no new edits
                // does not save again.
                if (configChanged)
                {
                    configChanged = false;
                    Singletons.client.handleGUIEvent(GUIEvent.SaveKeyConfig);
                }
            }
        }

        /// <summary>
        /// Maps a child back to its KEYS index by reference. It returns -1 for any other object and
        /// for disabled buttons, and every caller treats -1 as "not a key button".
        /// </summary>
        private int getKeyButton(AnimObject animObj)
        {
            for (int a = 0; a < KEYS.Length; a++)
            {
                if (keyButtons[a] == animObj && keyButtons[a].isEnabled())
                {
                    return a;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first KEYS index whose primary code equals keyCode, or -1 when there is
        /// none. KeyCode.None is excluded up front, so unbound entries never match one another.
        /// </summary>
        private int getBoundButton(KeyCode keyCode)
        {
            if (keyCode != KeyCode.None)
            {
                for (int a = 0; a < KEYS.Length; a++)
                {
                    if (KeyConfig.getPrimaryKeyCode(KEYS[a].key) == keyCode)
                    {
                        return a;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// When a code is set, shows the frame with the key's display name; otherwise it hides the
        /// frame and clears the text.
        /// </summary>
        private void showDefaultKey(int button, KeyCode keyCode)
        {
            if (keyCode != KeyCode.None)
            {
                defaultFrames[button].setVisible(true);

                defaultKeys[button].setText(getKeyCodeName(keyCode));

                if (getBoundButton(keyCode) != -1)
                {
                    defaultKeys[button].setTintColor(ColorDefines.ORANGE);
                }
                else
                {
                    defaultKeys[button].setTintColor(ColorDefines.ORANGE);
                }
            }
            else
            {
                defaultFrames[button].setVisible(false);
                defaultKeys[button].setText(null);
            }
        }

        /// <summary>
        /// Works like showDefaultKey but for the optional column, and has no tint step.
        /// </summary>
        private void showOptionalKey(int button, KeyCode keyCode)
        {
            if (keyCode != KeyCode.None)
            {
                optionalFrames[button].setVisible(true);

                optionalKeys[button].setText(getKeyCodeName(keyCode));
            }
            else
            {
                optionalFrames[button].setVisible(false);
                optionalKeys[button].setText(null);
            }
        }

        /// <summary>
        /// Redraws all 33 rows from KeyConfig. Every binding change calls this instead of updating
        /// only the edited row.
        /// </summary>
        private void updateAndShowKeyStrokes()
        {
            for (int a = 0; a < KEYS.Length; a++)
            {
                // Default key.
                showDefaultKey(a, KeyConfig.getSecondaryKeyCode(KEYS[a].key));

                // Optional key.
                showOptionalKey(a, KeyConfig.getPrimaryKeyCode(KEYS[a].key));
            }
        }

        /// <summary>
        /// Turns the enum name into a label: "Return" becomes "Enter", and digit keys drop their
        /// "Alpha" prefix, so Alpha7 gives "7". The length check keeps a bare "Alpha" from becoming
        /// an empty string. Any other name passes through unchanged.
        /// </summary>
        private string getKeyCodeName(KeyCode keyCode)
        {
            string name = keyCode + "";
            if (name.CompareTo("Return") == 0)
            {
                return "Enter";
            }
            if (name.StartsWith("Alpha") && name.Length > 5)
            {
                return name.Substring(5);
            }
            return name;
        }

        /**
         * InputListener
         */
        public void handleInputEvent(InputEvent e)
        {
            // A null text means a plain activation of the source. Any other text names a focus
            // command sent by the widget.
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                string ev = e.getText();
                if (ev == null)
                {
                    if (e.getSource() == returnButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Return);
                    }
                    else
                    {
                        // Activating a key button resets that entry. Indices 24 to 27 get their
                        // arrow key and every other entry is passed KeyCode.None; for example,
                        // index 26 is Move_E and is set to RightArrow.
                        int keyIndex = getKeyButton(e.getSource());
                        if (keyIndex >= 0 && keyIndex < KEYS.Length)
                        {
                            if (keyIndex == 24)
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.UpArrow);
                            }
                            else if (keyIndex == 25)
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.DownArrow);
                            }
                            else if (keyIndex == 26)
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.RightArrow);
                            }
                            else if (keyIndex == 27)
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.LeftArrow);
                            }
                            else
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.None);
                            }

                            // Redraws every row and flags the change for saving on hide.
                            updateAndShowKeyStrokes();
                            configChanged = true;
                        }
                    }
                }
                else
                {
                    // The forward cycle runs returnButton, options[0] to options[3], then
                    // keyButtons[0] to keyButtons[32], then back to returnButton. With a gamepad,
                    // the last checkbox wraps straight to returnButton.
                    if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
                    {
                        if (e.getSource() == returnButton)
                        {
                            gfx.requestFocus(options[0]);
                        }
                        else if (e.getSource() == options[options.Length - 1])
                        {
                            if (gfx.getGamepadType() == GamepadType.Undefined)
                            {
                                gfx.requestFocus(keyButtons[0]);
                            }
                            else
                            {
                                gfx.requestFocus(returnButton);
                            }
                        }
                        else if (e.getSource() is CheckBoxAnim)
                        {
                            // Only options[0] to options[2] reach this loop, because the last
                            // checkbox is handled above. The early return stops after moving focus
                            // to the next checkbox.
                            for (int a = 0; a < options.Length - 1; a++)
                            {
                                if (e.getSource() == options[a])
                                {
                                    gfx.requestFocus(options[a + 1]);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // A key button moves focus to the next key button. The last key
                            // button, and any source that getKeyButton rejects, goes to
                            // returnButton.
                            int keyIndex = getKeyButton(e.getSource());
                            if (keyIndex >= 0 && keyIndex < KEYS.Length - 1)
                            {
                                gfx.requestFocus(keyButtons[keyIndex + 1]);
                            }
                            else
                            {
                                gfx.requestFocus(returnButton);
                            }
                        }
                    }
                    else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
                    {
                        // Backward mirrors the forward cycle: returnButton goes to the last key
                        // button, or to the last checkbox when a gamepad type is set.
                        if (e.getSource() == returnButton)
                        {
                            if (gfx.getGamepadType() == GamepadType.Undefined)
                            {
                                gfx.requestFocus(keyButtons[KEYS.Length - 1]);
                            }
                            else
                            {
                                gfx.requestFocus(options[options.Length - 1]);
                            }
                        }
                        else if (e.getSource() == options[0])
                        {
                            gfx.requestFocus(returnButton);
                        }
                        else if (e.getSource() is CheckBoxAnim)
                        {
                            for (int a = options.Length - 1; a > 0; a--)
                            {
                                if (e.getSource() == options[a])
                                {
                                    gfx.requestFocus(options[a - 1]);
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // keyButtons[0] and unrecognised sources fall back to the last
                            // checkbox, which closes the cycle in reverse.
                            int keyIndex = getKeyButton(e.getSource());
                            if (keyIndex > 0 && keyIndex < KEYS.Length)
                            {
                                gfx.requestFocus(keyButtons[keyIndex - 1]);
                            }
                            else
                            {
                                gfx.requestFocus(options[options.Length - 1]);
                            }
                        }
                    }
                    else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_CHECK) == 0)
                    {
                        // Copies the checkbox's current state into the matching KeyConfig setting
                        // by index. configChanged is set below even if the source matched none of
                        // the four.
                        if (e.getSource() == options[0])
                        {
                            KeyConfig.setVerticalSort(options[0].isChecked());
                        }
                        else if (e.getSource() == options[1])
                        {
                            KeyConfig.setSkipNull(options[1].isChecked());
                        }
                        else if (e.getSource() == options[2])
                        {
                            KeyConfig.setLimitedMouse(options[2].isChecked());
                        }
                        else if (e.getSource() == options[3])
                        {
                            KeyConfig.setFasterAnims(options[3].isChecked());
                        }

                        configChanged = true;
                    }
                    else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
                    {
                        // Escape on the return button leaves the screen. On a key button it resets
                        // the entry exactly like the activation branch above.
                        if (e.getSource() == returnButton)
                        {
                            Singletons.client.handleGUIEvent(GUIEvent.Return);
                        }
                        else
                        {
                            int keyIndex = getKeyButton(e.getSource());
                            if (keyIndex >= 0 && keyIndex < KEYS.Length)
                            {
                                if (keyIndex == 24)
                                {
                                    KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.UpArrow);
                                }
                                else if (keyIndex == 25)
                                {
                                    KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.DownArrow);
                                }
                                else if (keyIndex == 26)
                                {
                                    KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.RightArrow);
                                }
                                else if (keyIndex == 27)
                                {
                                    KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.LeftArrow);
                                }
                                else
                                {
                                    KeyConfig.setKey(KEYS[keyIndex].key, KeyCode.None);
                                }

                                updateAndShowKeyStrokes();
                                configChanged = true;
                            }
                        }
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_ENTERED)
            {
                // Hover focuses a key button and shows its tooltip, but only when no gamepad type
                // is set and only after more than 500 Sequencer time units have passed since the
                // last show. That keeps a pointer already resting on a button from taking focus
                // away from returnButton at show time.
                if (gfx.getGamepadType() == GamepadType.Undefined &&
                    Sequencer.getCurrentTime() > showTime + 500)
                {
                    int keyIndex = getKeyButton(e.getSource());
                    if (keyIndex >= 0 && keyIndex < KEYS.Length)
                    {
                        gfx.requestFocus(keyButtons[keyIndex]);

                        ToolTipAnim.defaultToolTip.setText(Localization.getString(StrCat.KeyDescs, KEYS[keyIndex].desc));
                        ToolTipAnim.defaultToolTip.setVisible(true);
                        // The tooltip's x is shifted 27 left of the button, and its y is raised by
                        // the tooltip's own height so it sits above the button.
                        ToolTipAnim.defaultToolTip.setPosition(keyButtons[keyIndex].getScreenX() - 27,
                                                               keyButtons[keyIndex].getScreenY() - ToolTipAnim.defaultToolTip.getHeight());
                    }
                }
            }
            else if (e.getID() == InputEvent.MOUSE_EXITED)
            {
                // Hiding is limited to key-button sources, the same sources that show the tooltip
                // above.
                int keyIndex = getKeyButton(e.getSource());
                if (keyIndex >= 0 && keyIndex < KEYS.Length)
                {
                    ToolTipAnim.defaultToolTip.setVisible(false);
                }
            }
            else
            {
                if (e.getID() == InputEvent.KEY_PRESSED)
                {
                    // Tab and the arrow keys set focusTraveled, so the held-down event for the
                    // same key will not bind it; any other key clears the flag.
                    KeyCode kc = e.getKey().keyCode;
                    if (kc == KeyCode.Tab || kc == KeyCode.UpArrow || kc == KeyCode.DownArrow ||
                        kc == KeyCode.LeftArrow || kc == KeyCode.RightArrow)
                    {
                        this.focusTraveled = true;
                    }
                    else
                    {
                        this.focusTraveled = false;
                    }

                    // A key currently bound to Move_N or Move_S also steps focus backward or
                    // forward. It does so by re-entering this method with a synthetic ACTION_EVENT
                    // from the same source, and it sets focusTraveled so that press is not then
                    // bound to the key button.
                    switch (KeyConfig.getKey(e.getKey().keyCode))
                    {
                        case KeyConfig.Key.Move_N:
                            handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                            this.focusTraveled = true;
                            break;
                        case KeyConfig.Key.Move_S:
                            handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                            this.focusTraveled = true;
                            break;
                    }
                }
                else if (e.getID() == InputEvent.KEY_HELD_DOWN)
                {
                    // Binding happens here. When the source is an enabled key button and the held
                    // key is not navigation, Escape, F1 to F4, Numlock or None, that key becomes
                    // the entry's new code through setKey. The return button is also excluded
                    // explicitly.
                    if (this.focusTraveled == false)
                    {
                        KeyCode kc = e.getKey().keyCode;
                        if (kc != KeyCode.Tab &&
                            kc != KeyCode.UpArrow &&
                            kc != KeyCode.DownArrow &&
                            kc != KeyCode.LeftArrow &&
                            kc != KeyCode.RightArrow &&
                            kc != KeyCode.Escape &&
                            kc != KeyCode.F1 && kc != KeyCode.F2 && kc != KeyCode.F3 && kc != KeyCode.F4 &&
                            kc != KeyCode.Numlock &&
                            e.getSource() != returnButton &&
                            kc != KeyCode.None)
                        {
                            int keyIndex = getKeyButton(e.getSource());
                            if (keyIndex >= 0 && keyIndex < KEYS.Length)
                            {
                                KeyConfig.setKey(KEYS[keyIndex].key, kc);
                                updateAndShowKeyStrokes();
                                configChanged = true;
                            }
                        }
                    }
                }
                else if (e.getID() == InputEvent.FOCUS_LOST)
                {
                    if (gfx.getFocusRequester() == null)
                    {
                        gfx.cancelFocusRequest();
                    }
                }
            }
        }
    }
}
