/*
 * Builds and runs the game's opening screen, where the player picks a game server and then either
 * logs in online or picks a local save slot. The constructor lays out a shared set of widgets plus
 * an online layer and an offline layer, and server index 0 decides which of the two is shown. The
 * server list is an XML tree read from (or created as) "servers.xml"; its "index" attribute tracks
 * the current choice and is written back to disk when the screen is hidden. Widget actions come in
 * through handleInputEvent and are either passed on to the client as GUI events or handled here as
 * focus moves and layer switches. Holding Left Alt slides three editor buttons in from off-screen,
 * and the anim-ended callback hides them once they have slid back out.
 */
using System.Collections.Generic;

using UnityEngine;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;

using Rogue.Gfx.Anims;
using Rogue.Logic.Creatures;
using Jaldalin.XML;

namespace Rogue.Gfx.Screens
{
    /// <summary>
    /// Login screen.
    /// </summary>
    public class LoginScreen : LayerAnim, AnimListener, InputListener
    {
        // --- Constants ---

        const int PROFILES = 5;

        // --- Server fields ---

        XMLTree serverList;
        ImageAnim theHoardTitle;
        /// <summary>
        /// Index 0 in this selector is always treated as the offline choice, both by isOffline and
        /// by the layer switching, whatever name that entry has.
        /// </summary>
        SelectAnim serverSelect;
        ButtonAnim exitGameButton;
        ButtonAnim localeEditorButton;
        ButtonAnim dialogueEditorButton;
        ButtonAnim dungeonEditorButton;
        ButtonAnim termsOfUseButton;
        ButtonAnim settingsButton;
        ButtonAnim creditsButton;
        /// <summary>
        /// Blooms when focus lands on the login button and is reset with hideBloom each time the
        /// screen is shown.
        /// </summary>
        LogoAnim logoAnim;

        // --- Online fields ---

        LayerAnim onlineLayer;
        InputAnim usernameInput;
        InputAnim passwordInput;
        ButtonAnim loginButton;
        /// <summary>
        /// Cleared again by updateDefaultUser whenever the online layer is brought up.
        /// </summary>
        CheckBoxAnim newAccountBox;

        // --- Offline fields ---

        LayerAnim offlineLayer;
        CreatureAnim creatureAnim;
        /// <summary>
        /// Rebuilt on every createProfileList call with one slot per profile; null entries mark
        /// empty save slots, and updateCreatureAnim indexes it by the profile selector's index.
        /// </summary>
        Player[] playerProfiles;
        SelectAnim profileSelect;
        ButtonAnim playGameButton;

        // --- Locale fields ---

        IconAnim englishIcon;
        IconAnim chineseIcon;

        // --- Editor fields ---

        Mutator localeMover;
        /// <summary>
        /// Each of the three movers drives the horizontal slide of one editor button between x =
        /// -320 (hidden) and x = 10 (shown).
        /// </summary>
        Mutator dialogueMover;
        Mutator dungeonMover;

        /// <summary>
        /// Creates a new login screen.
        /// </summary>
        /// <param name="version">Client version.</param>
        public LoginScreen(string version) : base("LoginScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
        {
            // This runs the overridden setVisible before any field is assigned. With false it only
            // stops music and calls saveServerList, whose null check on serverList keeps it from
            // writing anything at this point.
            setVisible(false);

            ImageAnim gameTitle = new ImageAnim("GameTitle", ImageDefines.getGameTitle(), 0, 40, 1, 1, Align.Top);
            addChild(gameTitle);

            TextAnim versionLabel = new TextAnim("VersionLabel", 0, 120, version, FontDefines.DEFAULT_FONT, 20, Align.Top);
            versionLabel.setTintColor(ColorDefines.ORANGE);
            addChild(versionLabel);

            // This image has two frames; frame 0 is shown by default and setVisible switches to
            // frame 1 when Singletons.THE_HOARD is set.
            theHoardTitle = new ImageAnim("TheHoardTitle", "rogue/images/interface/dlcTitles", 16, 16, 1, 2, Align.TopLeft);
            theHoardTitle.setImageIndex(0, 0, 0);
            addChild(theHoardTitle);

            serverSelect = new SelectAnim("ServerSelect", null, 10, 72, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomLeft);
            serverSelect.addInputListener(this);

            List<string> serverNameList = new List<string>();

            // The server tree must be loaded before the selector is filled, because the names and
            // the saved index both come from it.
            serverList = loadServerList();
            XMLNode serverNode = serverList.getRoot().getChild();
            int serverListChildren = serverList.getRoot().countChildren();
            // Walks the root's children as a linked sibling chain, once for each child counted, so
            // every server entry adds exactly one name in document order.
            for (int i = 0; i < serverListChildren; ++i)
            {
                serverNameList.Add(serverNode.getAttribute("name"));
                serverNode = serverNode.getNext();
            }
            // The selector is filled at index 0 first, and then moved to the index saved in the
            // file, so the last chosen server is selected again on the next start.
            serverSelect.setData(serverNameList, 0);
            serverSelect.setIndex(serverList.getRoot().getIntAttribute("index"));
            addChild(serverSelect);

            TextAnim serverLabel = new TextAnim("ServerLabel", 0, -32, Localization.getString(StrCat.Labels, "Game server"), FontDefines.DEFAULT_FONT, 26, Align.Top);
            serverLabel.setTintColor(ColorDefines.ORANGE);
            serverSelect.addChild(serverLabel);

            exitGameButton = new ButtonAnim("ExitGameButton", null, 10, 12, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomLeft);
            exitGameButton.addInputListener(this);
            exitGameButton.setText(Localization.getString(StrCat.Buttons, "Exit game"));
            addChild(exitGameButton);

            englishIcon = new IconAnim("EnglishIcon", "rogue/images/interface/localeIcons", 10, 12, 1, 2, Align.TopRight);
            englishIcon.addInputListener(this);
            englishIcon.setImageIndex(0, 0, 0);
            addChild(englishIcon);

            chineseIcon = new IconAnim("ChineseIcon", "rogue/images/interface/localeIcons", 10, 60, 1, 2, Align.TopRight);
            chineseIcon.addInputListener(this);
            chineseIcon.setImageIndex(1, 0, 0);
            addChild(chineseIcon);

            // The three editor buttons start at x = -320, outside the right-aligned area, and
            // invisible. They also get this screen as anim listener so handleAnimEvent can hide
            // them after the slide-out ends.
            localeEditorButton = new ButtonAnim("LocaleEditorButton", null, -320, 10, 300, FontDefines.DEFAULT_FONT, 26, Align.TopRight);
            localeEditorButton.addAnimListener(this);
            localeEditorButton.addInputListener(this);
            localeEditorButton.setText(Localization.getString(StrCat.Buttons, "Locale editor"));
            localeEditorButton.setVisible(false);
            addChild(localeEditorButton);

            dialogueEditorButton = new ButtonAnim("DialogueEditorButton", null, -320, 60, 300, FontDefines.DEFAULT_FONT, 26, Align.TopRight);
            dialogueEditorButton.addAnimListener(this);
            dialogueEditorButton.addInputListener(this);
            dialogueEditorButton.setText(Localization.getString(StrCat.Buttons, "Dialogue editor"));
            dialogueEditorButton.setVisible(false);
            addChild(dialogueEditorButton);

            dungeonEditorButton = new ButtonAnim("DungeonEditorButton", null, -320, 110, 300, FontDefines.DEFAULT_FONT, 26, Align.TopRight);
            dungeonEditorButton.addAnimListener(this);
            dungeonEditorButton.addInputListener(this);
            dungeonEditorButton.setText(Localization.getString(StrCat.Buttons, "Dungeon editor"));
            dungeonEditorButton.setVisible(false);
            addChild(dungeonEditorButton);

            termsOfUseButton = new ButtonAnim("TermsOfUseButton", null, 10, 112, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomRight);
            termsOfUseButton.addInputListener(this);
            termsOfUseButton.setText(Localization.getString(StrCat.Buttons, "Terms of use"));
            addChild(termsOfUseButton);

            settingsButton = new ButtonAnim("SettingsButton", null, 10, 62, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomRight);
            settingsButton.addInputListener(this);
            settingsButton.setText(Localization.getString(StrCat.Buttons, "Settings"));
            addChild(settingsButton);

            creditsButton = new ButtonAnim("CreditsButton", null, 10, 12, 300, FontDefines.DEFAULT_FONT, 26, Align.BottomRight);
            creditsButton.addInputListener(this);
            creditsButton.setText(Localization.getString(StrCat.Buttons, "Credits"));
            addChild(creditsButton);

            logoAnim = new LogoAnim();
            addChild(logoAnim);

            // The online and offline layers cover the whole screen and start hidden;
            // setVisible(true) and the server selector decide which one becomes visible.
            onlineLayer = new LayerAnim("OnlineLayer", 0, 0, getWidth(), getHeight(), Align.TopLeft);
            onlineLayer.setVisible(false);
            addChild(onlineLayer);

            usernameInput = new InputAnim("UsernameInput", null, 0, -160, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
            usernameInput.addInputListener(this);
            usernameInput.setLimited(true);
            onlineLayer.addChild(usernameInput);

            TextAnim accountName = new TextAnim("UsernameLabel", 0, -32, Localization.getString(StrCat.Labels, "Account name"), FontDefines.DEFAULT_FONT, 26, Align.Top);
            accountName.setTintColor(ColorDefines.ORANGE);
            usernameInput.addChild(accountName);

            passwordInput = new InputAnim("PasswordInput", null, 0, -60, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
            passwordInput.addInputListener(this);
            // Typed password characters are drawn as asterisks.
            passwordInput.setEchoChar('*');
            onlineLayer.addChild(passwordInput);

            TextAnim passwordLabel = new TextAnim("PasswordLabel", 0, -32, Localization.getString(StrCat.Labels, "Password"), FontDefines.DEFAULT_FONT, 26, Align.Top);
            passwordLabel.setTintColor(ColorDefines.ORANGE);
            passwordInput.addChild(passwordLabel);

            loginButton = new ButtonAnim("LoginButton", null, 0, 20, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
            loginButton.addInputListener(this);
            loginButton.setText(Localization.getString(StrCat.Buttons, "Login"));
            onlineLayer.addChild(loginButton);

            // The final false argument gives the initial state of the check box.
            newAccountBox = new CheckBoxAnim("NewAccountBox", null, 0, 80, 320, FontDefines.DEFAULT_FONT, 26, Align.Center, false);
            newAccountBox.setTintColor(ColorDefines.ORANGE);
            newAccountBox.addInputListener(this);
            newAccountBox.setText(Localization.getString(StrCat.Buttons, "Create new account"), 8);
            onlineLayer.addChild(newAccountBox);

            offlineLayer = new LayerAnim("OfflineLayer", 0, 0, getWidth(), getHeight(), Align.TopLeft);
            offlineLayer.setVisible(false);
            addChild(offlineLayer);

            // The preview creature stays hidden until a selected save slot holds a profile.
            creatureAnim = new CreatureAnim("creatureAnim", 0, -200, Align.Center);
            creatureAnim.setAnimScale(1);
            creatureAnim.setVisible(false);
            offlineLayer.addChild(creatureAnim);

            profileSelect = new SelectAnim("ProfileSelect", null, 0, 0, 382, FontDefines.DEFAULT_FONT, 26, Align.Center);
            profileSelect.addInputListener(this);
            offlineLayer.addChild(profileSelect);

            TextAnim selectRogue = new TextAnim("SelectRogueLabel", 0, -32, Localization.getString(StrCat.Labels, "Select rogue"), FontDefines.DEFAULT_FONT, 26, Align.Top);
            selectRogue.setTintColor(ColorDefines.ORANGE);
            profileSelect.addChild(selectRogue);

            playGameButton = new ButtonAnim("PlayGameButton", null, 0, 64, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
            playGameButton.addInputListener(this);
            playGameButton.setText(Localization.getString(StrCat.Buttons, "Play game"));
            offlineLayer.addChild(playGameButton);

            // The movers are built last, after the buttons they move exist.
            localeMover = new Mutator(localeEditorButton);
            dialogueMover = new Mutator(dialogueEditorButton);
            dungeonMover = new Mutator(dungeonEditorButton);
        }

        /// <summary>
        /// Saves the list of game servers.
        /// </summary>
        void saveServerList()
        {
            // Does nothing while no tree is loaded, which covers the call made from the
            // constructor before loading.
            if (serverList != null)
                FileManager.writeFile("servers.xml", serverList.ToString());
        }
        
        /// <summary>
        /// Loads the list of game servers.
        /// </summary>
        /// <returns>XMLTree.</returns>
        XMLTree loadServerList()
        {
            // A missing file and an unreadable or empty list both end in the built-in default
            // below. The list is only kept when the root has at least one server child.
            string xml = FileManager.readFile("servers.xml");
            XMLTree list = null;
            if (xml != null)
            {
                list = new XMLTree(xml);
                if (list != null && list.getRoot() != null && list.getRoot().countChildren() > 0)
                    return list;
            }

            // Load default
            list = new XMLTree("<list name=\"Server list\" index=\"0\">\n" +
                "  <server name=\"Offline\"/>\n" +
                "  <server name=\"Localhost\" host=\"127.0.0.1\" port=\"45678\"/>\n" +
                "  <server name=\"Public server\" host=\"www.server.example\" port=\"45678\"/>\n" +
                "</list>\n");
            // The default is written to disk at once, so the next start reads it back from the
            // file; its first entry carries no host or port and is the offline choice.
            FileManager.writeFile("servers.xml", list.ToString());
            return list;
        }

        /// <summary>
        /// Gets the list of rogue profiles.
        /// </summary>
        /// <returns>List(Of String).</returns>
        List<string> createProfileList()
        {
            // The array is replaced on each call, so profiles loaded earlier are dropped and
            // re-read from disk every time the screen is shown.
            playerProfiles = new Player[PROFILES];
            List<string> list = new List<string>();
            for (int i = 0; i < PROFILES; ++i)
            {
                // Slot files are numbered from 0, so slot i reads "users/profile" + i +
                // ".herodata", for example users/profile0.herodata for the first slot.
                XMLTree save = new XMLTree(FileManager.readFile("users/profile" + i + ".herodata"));
                // A save whose tree has no root counts as an empty slot.
                if (save.getRoot() != null)
                {
                    playerProfiles[i] = new Player(save.getRoot(), true);
                    // The player's name and level go into a localized label, so a filled slot
                    // reads in the form "Name (Level 7)".
                    list.Add(Localization.getString(StrCat.Labels, "%s (Level %d)", playerProfiles[i].getName(), playerProfiles[i].getLevel()));
                }
                else
                {
                    // Empty slots are labelled with a 1-based number, so index 0 shows as "Save
                    // slot 1" and index 4 as "Save slot 5".
                    list.Add(Localization.getString(StrCat.Labels, "Save slot %d", i + 1));
                }
            }
            return list;
        }

        /// <summary>
        /// Updates the default user name.
        /// </summary>
        void updateDefaultUser()
        {
            // Every switch to the online layer starts with the new-account option unchecked.
            newAccountBox.setChecked(false);
            string username = SettingsScreen.getDefaultUser();
            // With a stored default user, the name is filled in, the caret is placed after its
            // last character and the password field is left as it was; without one, both fields
            // are emptied.
            if (username != null && username.Length > 0)
            {
                usernameInput.setText(username);
                usernameInput.setCaretIndex(username.Length);
            }
            else
            {
                usernameInput.setText(null);
                passwordInput.setText(null);
            }
        }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <returns>String.</returns>
        public string getUsername()
        {
            // Returns the field text as typed, which may be null or empty.
            return usernameInput.getText();
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <returns>String.</returns>
        public string getPassword()
        {
            if (passwordInput.getText() == null || passwordInput.getText().Length == 0)
                return "BlankPassword1234";
            return passwordInput.getText();
        }

        /// <summary>
        /// Gets the game server host.
        /// </summary>
        /// <returns>String.</returns>
        public string getHost()
        {
            // Reads the saved index from the tree, not from the selector; handleInputEvent keeps
            // the two in step whenever the selection changes.
            XMLNode serverListNode = serverList.getRoot();
            int serverIndex = serverListNode.getIntAttribute("index");
            XMLNode serverNode;
            string host;
            // An index outside the child range (for example a negative value or one past the last
            // server) falls back to a fixed host.
            if (serverIndex >= 0 && serverIndex < serverListNode.countChildren())
            {
                serverNode = serverListNode.getChild(serverIndex);
                host = serverNode.getAttribute("host");
            }
            else
            {
                host = "www.server.example";
            }
            return host;
        }

        /// <summary>
        /// Gets the game server port.
        /// </summary>
        /// <returns>Integer.</returns>
        public int getPort()
        {
            XMLNode serverListNode = serverList.getRoot();
            int serverIndex = serverListNode.getIntAttribute("index");
            XMLNode serverNode;
            int port;
            // Falls through to the default port when the index is out of range, when the chosen
            // server has no port attribute or when the value is outside 0 to 65535; port="70000",
            // for example, returns the default.
            if (serverIndex >= 0 && serverIndex < serverListNode.countChildren())
            {
                serverNode = serverListNode.getChild(serverIndex);
                if (serverNode.getAttribute("port") != null)
                {
                    port = serverNode.getIntAttribute("port");
                    if (port >= 0 && port <= 65535)
                    {
                        return port;
                    }
                }
            }
            return 45678;
        }

        /// <summary>
        /// Checks if the user selected the new account option.
        /// </summary>
        /// <returns>True if a new account, false otherwise.</returns>
        public bool isNewAccount()
        {
            return newAccountBox.isChecked();
        }

        /// <summary>
        /// Checks if the offline server is selected.
        /// </summary>
        /// <returns>True if offline, false otherwise.</returns>
        public bool isOffline()
        {
            // Reads the live selector index, so it matches what the player currently sees.
            return (serverSelect.getIndex() == 0);
        }

        /// <summary>
        /// Gets the rogue profile index.
        /// </summary>
        /// <returns>Integer.</returns>
        public int getProfile()
        {
            // This is the save-slot index from 0 to PROFILES - 1, matching the file number used in
            // createProfileList.
            return profileSelect.getIndex();
        }

        /// <summary>
        /// Sets the enabled flag of this anim.
        /// </summary>
        /// <param name="enabled">Enabled flag.</param>
        public override void setEnabled(bool enabled)
        {
            // Passes the flag down the widget tree and dims the whole screen to half opacity while
            // it is disabled.
            setEnabled(enabled, true);
            setOpacity(enabled ? 1.0f : 0.5f, true);
        }

        /// <summary>
        /// Sets the visibility property of this anim.
        /// </summary>
        /// <param name="visible">Visibility flag.</param>
        public override void setVisible(bool visible)
        {
            // The base visibility is set first; everything after depends on whether the screen is
            // being shown or hidden.
            base.setVisible(visible);
            if (visible)
            {
                // The profile list is rebuilt with the current selection kept, and this has to
                // happen before updateCreatureAnim, which reads the freshly loaded playerProfiles
                // array.
                profileSelect.setData(createProfileList(), profileSelect.getIndex());
                updateCreatureAnim();
                // Showing the screen always re-enables it, undoing any earlier setEnabled(false).
                setEnabled(true);
                logoAnim.hideBloom();

                if (Singletons.THE_HOARD)
                    theHoardTitle.setImageIndex(1, 0, 0);

                // The layer and first focus follow the restored server index: offline focuses the
                // play button, and online loads the default user and focuses the username field.
                if (serverSelect.getIndex() == 0)
                {
                    // Default to offline
                    onlineLayer.setVisible(false);
                    offlineLayer.setVisible(true);
                    gfx.requestFocus(playGameButton);
                }
                else
                {
                    onlineLayer.setVisible(true);
                    offlineLayer.setVisible(false);
                    updateDefaultUser();
                    gfx.requestFocus(usernameInput);
                }
                SoundDefines.playMusic(Music.LoginScreen);
                Singletons.client.setBackground(Background.LoginScreen);
            }
            else
            {
                // Hiding the screen is the point where the chosen server index reaches disk.
                SoundDefines.stopMusic();
                saveServerList();
            }
        }

        /// <summary>
        /// Updates the rogue anim.
        /// </summary>
        void updateCreatureAnim()
        {
            // Looks up the selected slot; an empty slot hides the preview instead of showing the
            // previous rogue.
            if (playerProfiles[profileSelect.getIndex()] != null)
            {
                creatureAnim.setCreature(playerProfiles[profileSelect.getIndex()]);
                creatureAnim.setVisible(true);
            }
            else
            {
                creatureAnim.setVisible(false);
            }
        }

        /// <summary>
        /// Shows the editor buttons.
        /// </summary>
        void showEditors()
        {
            // Each mover is stopped and cleared before a new slide is added, so a press during a
            // running slide starts over from the button's current x instead of queuing behind it.
            localeMover.stop();
            localeMover.clearMutations();
            // Slides from the current x to x = 10 with linear motion over a length of 150.
            localeMover.addMutation(new Mutation(150, new Position(localeEditorButton.getX(), localeEditorButton.getY()), new Position(10, localeEditorButton.getY()), Mutation.Movement.Linear));
            localeMover.start();
            // Visibility is set right away so the button can be seen while it moves in.
            localeEditorButton.setVisible(true);
            dialogueMover.stop();
            dialogueMover.clearMutations();
            dialogueMover.addMutation(new Mutation(150, new Position(dialogueEditorButton.getX(), dialogueEditorButton.getY()), new Position(10, dialogueEditorButton.getY()), Mutation.Movement.Linear));
            dialogueMover.start();
            dialogueEditorButton.setVisible(true);
            dungeonMover.stop();
            dungeonMover.clearMutations();
            dungeonMover.addMutation(new Mutation(150, new Position(dungeonEditorButton.getX(), dungeonEditorButton.getY()), new Position(10, dungeonEditorButton.getY()), Mutation.Movement.Linear));
            dungeonMover.start();
            dungeonEditorButton.setVisible(true);
        }

        /// <summary>
        /// Hides the editor buttons.
        /// </summary>
        void hideEditors()
        {
            localeMover.stop();
            localeMover.clearMutations();
            // Same as showEditors, but toward x = -320, the start position set in the constructor.
            localeMover.addMutation(new Mutation(150, new Position(localeEditorButton.getX(), localeEditorButton.getY()), new Position(-320, localeEditorButton.getY()), Mutation.Movement.Linear));
            localeMover.start();
            // The buttons stay visible for the slide-out; handleAnimEvent hides each one when its
            // slide ends at -320.
            localeEditorButton.setVisible(true);
            dialogueMover.stop();
            dialogueMover.clearMutations();
            dialogueMover.addMutation(new Mutation(150, new Position(dialogueEditorButton.getX(), dialogueEditorButton.getY()), new Position(-320, dialogueEditorButton.getY()), Mutation.Movement.Linear));
            dialogueMover.start();
            dialogueEditorButton.setVisible(true);
            dungeonMover.stop();
            dungeonMover.clearMutations();
            dungeonMover.addMutation(new Mutation(150, new Position(dungeonEditorButton.getX(), dungeonEditorButton.getY()), new Position(-320, dungeonEditorButton.getY()), Mutation.Movement.Linear));
            dungeonMover.start();
            // The third editor button slides out the same way as the other two.
            dungeonEditorButton.setVisible(true);
        }

        /// <summary>
        /// Handles an anim event.
        /// </summary>
        /// <param name="e">The anim event.</param>
        public void handleAnimEvent(AnimEvent e)
        {
            // Only a slide that ended at x = -320 hides a button, so the end of a slide-in to x =
            // 10 leaves it shown. The mutator check then picks which button the event belongs to.
            if (e.getID() == AnimEvent.ANIM_ENDED && e.getSource().getX() == -320)
            {
                if (e.getMutator() == localeMover)
                    localeEditorButton.setVisible(false);
                else if (e.getMutator() == dialogueMover)
                    dialogueEditorButton.setVisible(false);
                else if (e.getMutator() == dungeonMover)
                    dungeonEditorButton.setVisible(false);
            }
        }

        /// <summary>
        /// Handles an input event.
        /// </summary>
        /// <param name="e">The input event.</param>
        public void handleInputEvent(InputEvent e)
        {
            // The key code is read up front because both the key-pressed and key-released branches
            // below test it for Left Alt.
            KeyCode keyCode = e.getKey().keyCode;
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                // A null text means a widget's own action (click, Enter, selection change);
                // non-null text carries a focus-traversal command.
                string command = e.getText();
                if (command == null)
                {
                    // Activating any of the four online widgets, the new-account box included,
                    // asks the client to log in; the client can then read the entered values
                    // through the getters above.
                    if (e.getSource() == usernameInput || e.getSource() == passwordInput || e.getSource() == loginButton || e.getSource() == newAccountBox)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Login);
                    }
                    else if (e.getSource() == profileSelect)
                    {
                        // Changing the save slot only refreshes the preview creature; nothing is
                        // loaded until the play button is used.
                        updateCreatureAnim();
                    }
                    else if (e.getSource() == playGameButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.PlayGame);
                    }
                    else if (e.getSource() == serverSelect)
                    {
                        // Choosing a server switches layers at once and stores the new index in
                        // the tree, which saveServerList writes out when the screen is hidden.
                        if (serverSelect.getIndex() == 0)
                        {
                            // Default to offline
                            onlineLayer.setVisible(false);
                            offlineLayer.setVisible(true);
                        }
                        else
                        {
                            // Online
                            onlineLayer.setVisible(true);
                            offlineLayer.setVisible(false);
                            updateDefaultUser();
                        }
                        serverList.getRoot().setAttribute("index", "" + serverSelect.getIndex());
                    }
                    else if (e.getSource() == exitGameButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.ExitGame);
                    }
                    else if (e.getSource() == localeEditorButton)
                    {
                        // Each editor button fires its own GUI event and then slides all three
                        // editor buttons back out.
                        Singletons.client.handleGUIEvent(GUIEvent.LocaleEditor);
                        hideEditors();
                    }
                    else if (e.getSource() == dialogueEditorButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.DialogueEditor);
                        hideEditors();
                    }
                    else if (e.getSource() == dungeonEditorButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.DungeonEditor);
                        hideEditors();
                    }
                    else if (e.getSource() == englishIcon)
                    {
                        // The English icon only resets the locale when a custom one is active;
                        // setting null switches back to the default locale.
                        if (Localization.isCustomLocale())
                            Localization.setLocale(null);
                    }
                    else if (e.getSource() == chineseIcon)
                    {
                        Localization.setLocale("Chinese");
                    }
                    else if (e.getSource() == termsOfUseButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.TermsOfUse);
                    }
                    else if (e.getSource() == settingsButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Settings);
                    }
                    else if (e.getSource() == creditsButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Credits);
                    }
                }
                else if (command.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
                {
                    // Forward online order is username, password, login, new-account box, server
                    // selector, exit, terms, settings, credits, then back to username.
                    if (e.getSource() == usernameInput)
                    {
                        gfx.requestFocus(passwordInput);
                    }
                    else if (e.getSource() == passwordInput)
                    {
                        gfx.requestFocus(loginButton);
                        // The logo blooms whenever focus arrives on the login button, whether from
                        // the password field here or from the new-account box going backward.
                        logoAnim.bloom();
                    }
                    else if (e.getSource() == loginButton)
                    {
                        gfx.requestFocus(newAccountBox);
                    }
                    else if (e.getSource() == newAccountBox)
                    {
                        gfx.requestFocus(serverSelect);
                    }
                    else if (e.getSource() == profileSelect)
                    {
                        // Forward offline order is profile selector, play button, server selector
                        // (or exit when the selector is disabled), then the shared bottom buttons.
                        gfx.requestFocus(playGameButton);
                    }
                    else if (e.getSource() == playGameButton)
                    {
                        if (serverSelect.isEnabled())
                            gfx.requestFocus(serverSelect);
                        else
                            gfx.requestFocus(exitGameButton);
                    }
                    else if (e.getSource() == serverSelect)
                    {
                        gfx.requestFocus(exitGameButton);
                    }
                    else if (e.getSource() == exitGameButton)
                    {
                        gfx.requestFocus(termsOfUseButton);
                    }
                    else if (e.getSource() == termsOfUseButton)
                    {
                        gfx.requestFocus(settingsButton);
                    }
                    else if (e.getSource() == settingsButton)
                    {
                        gfx.requestFocus(creditsButton);
                    }
                    else if (e.getSource() == creditsButton)
                    {
                        // Credits wraps to the first widget of whichever layer is shown.
                        if (onlineLayer.isVisible())
                            gfx.requestFocus(usernameInput);
                        else
                            gfx.requestFocus(profileSelect);
                    }
                }
                else if (command.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
                {
                    // Backward traversal mirrors the forward order; from usernameInput or
                    // profileSelect it wraps around to the credits button.
                    if (e.getSource() == usernameInput)
                    {
                        gfx.requestFocus(creditsButton);
                    }
                    else if (e.getSource() == passwordInput)
                    {
                        gfx.requestFocus(usernameInput);
                    }
                    else if (e.getSource() == loginButton)
                    {
                        gfx.requestFocus(passwordInput);
                    }
                    else if (e.getSource() == newAccountBox)
                    {
                        gfx.requestFocus(loginButton);
                        logoAnim.bloom();
                    }
                    else if (e.getSource() == profileSelect)
                    {
                        gfx.requestFocus(creditsButton);
                    }
                    else if (e.getSource() == playGameButton)
                    {
                        gfx.requestFocus(profileSelect);
                    }
                    else if (e.getSource() == serverSelect)
                    {
                        // Going back from the server selector lands on the last widget of the
                        // visible layer.
                        if (onlineLayer.isVisible())
                            gfx.requestFocus(newAccountBox);
                        else
                            gfx.requestFocus(playGameButton);
                    }
                    else if (e.getSource() == exitGameButton)
                    {
                        // Skips the server selector when it is disabled, mirroring the forward
                        // step from the play button.
                        if (serverSelect.isEnabled())
                            gfx.requestFocus(serverSelect);
                        else if (onlineLayer.isVisible())
                            gfx.requestFocus(newAccountBox);
                        else
                            gfx.requestFocus(playGameButton);
                    }
                    else if (e.getSource() == termsOfUseButton)
                    {
                        gfx.requestFocus(exitGameButton);
                    }
                    else if (e.getSource() == settingsButton)
                    {
                        gfx.requestFocus(termsOfUseButton);
                    }
                    else if (e.getSource() == creditsButton)
                    {
                        gfx.requestFocus(settingsButton);
                    }
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
            {
                // A fresh press of Left Alt shows the editor buttons and consumes the event;
                // held-down repeats are not counted as a new press.
                if (e.getID() == InputEvent.KEY_PRESSED && keyCode == KeyCode.LeftAlt)
                {
                    showEditors();
                    return;
                }

                // The key is mapped through KeyConfig, so the bound north and south movement keys
                // step focus backward and forward by calling this method again with a synthetic
                // traversal event from the same source.
                switch (KeyConfig.getKey(e.getKey().keyCode))
                {
                    case KeyConfig.Key.Move_N:
                    {
                        handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
                    }
                    break;
                    case KeyConfig.Key.Move_S:
                    {
                        handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
                    }
                    break;
                }
            }
            else if (e.getID() == InputEvent.KEY_RELEASED)
            {
                // Releasing Left Alt slides the editor buttons out again.
                if (keyCode == KeyCode.LeftAlt)
                {
                    hideEditors();
                    return;
                }
            }
            else if (e.getID() == InputEvent.FOCUS_LOST)
            {
                // Losing focus to nothing is cancelled, so the screen keeps it until another object asks.
                if (gfx.getFocusRequester() == null)
                    gfx.cancelFocusRequest();
            }
        }
    }
}
