/*
 * A Unity component that drives the client from startup through login, play and quit. Update runs
 * a state machine that builds one background, screen or GUI layer per call while feeding a loading
 * indicator, then waits half a second and settles in ReadyToPlay. Screens report user actions to
 * handleGUIEvent, which swaps visible screens and starts requests. A request either reads and
 * writes local profile files when the login screen is offline, then calls the matching reply
 * handler with a made-up XML reply, or sends a message on the ClientSocket whose reply
 * handleSocketEvent routes by its "id" attribute. Every request method except HighscoreAdd does
 * nothing until mainState is ReadyToPlay, and the flags logoutPressed, windowClosing,
 * sessionExiting and cheaterDetected decide how a hero-save reply or a disconnect ends.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Gfx.Anims.DnD;
using Jaldalin.Net;
using Jaldalin.Utils;
using Jaldalin.XML;
using Rogue;
using Rogue.Gfx.Anims;
using Rogue.Gfx.Screens;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;

namespace Main
{
    /// <summary>
    /// Besides being a MonoBehaviour, the class takes button actions from the shared dialog through
    /// InputListener, connection events and replies through SocketListener, and ping ticks through
    /// TimerListener. Each of these arrives through the sequencer's queue or timers set up below.
    /// </summary>
    public class Rogue: MonoBehaviour, InputListener, SocketListener, TimerListener
    {
        /// <summary>
        /// Selects which profile block DataSave or DataLoad handles. Undefined means all five
        /// blocks, plus the hero, in one go, and its wire name is "undefined". The other values map
        /// to lowercase wire names such as "keyconfig", and the same names end the local file
        /// paths.
        /// </summary>
        private enum DataType
        {
            Undefined, Singletons, Achievements, Highscores, KeyConfig, Statistics
        };
        
        /// <summary>
        /// MAJOR_V is sent as the "version" argument of seslogin and usercreate. VERSION is the
        /// longer text handed to Localization and to several screens.
        /// </summary>
        private readonly string MAJOR_V = "2.0";
        private readonly string VERSION = "Version 2.01 (200103)";

        /// <summary>
        /// Update advances one state per call, and each Load state passes its own ordinal to
        /// updateLoadIndicator. For example, LoadGameScreen reports 13 and LoadGUIElements reports
        /// 21. SteamError and Restart have no case in Update, so once reached the component idles
        /// there.
        /// </summary>
        private enum MainState
        {
            // The order of these elements must match loading order.
            Initialize, LoadBackground0, LoadLoadingScreen, LoadBackground1, LoadBackground2, LoadLoginScreen, LoadLocaleEditor, LoadDialogueEditor, LoadDungeonEditor, LoadTermsScreen, LoadSettingsScreen, LoadCreditsScreen, LoadHeroScreen, LoadGameScreen, LoadMenuScreen, LoadConfigScreen, LoadRetireScreen, LoadAccountScreen, LoadPasswordScreen, LoadDeathScreen, LoadKingScreen, LoadGUIElements, WaitFor500ms, ReadyToPlay, SteamError, Restart
        }

        /// <summary>
        /// Built from SteamUtils.GetAppID at startup, and compared against the game id in Steam
        /// callbacks so that results for any other app are ignored.
        /// </summary>
        private CGameID steamGameID;
        /// <summary>
        /// The callback handles are kept in fields so the registrations persist. The Initialize
        /// step creates each one only while it is still null.
        /// </summary>
        private Callback<UserStatsReceived_t> userStatsReceived;
        private Callback<UserAchievementStored_t> achievementStored;
        private Callback<GameOverlayActivated_t> gameOverlayActivated;

        /// <summary>
        /// Receives screenRoot as its root and supplies the event queue the socket posts to. It
        /// also runs the ping timer and the gamepad calibration.
        /// </summary>
        public Sequencer sequencer;
        /// <summary>
        /// Only moves forward during loading. Request methods compare it with ReadyToPlay so that
        /// nothing is sent or written while screens are still being built.
        /// </summary>
        private MainState mainState;
        /// <summary>
        /// Taken when LoadGUIElements finishes, and compared by WaitFor500ms against the current
        /// sequencer time.
        /// </summary>
        private long waitTimeStart;
        /// <summary>
        /// Three background layers indexed by casting a Background value: slot 0 the login image,
        /// slot 1 the game image with the AreaBorder shader, slot 2 the death image. setBackground
        /// keeps at most one of them visible.
        /// </summary>
        private Jaldalin.Gfx.Anims.ScreenAnim[] screenAnims;
        /// <summary>
        /// The parent layer of every background, screen, editor, tooltip, dialog and drag layer
        /// built during loading.
        /// </summary>
        private Jaldalin.Gfx.Anims.LayerAnim screenRoot;
        /// <summary>
        /// Shown from LoadLoadingScreen until the half-second wait ends. After that it stays
        /// hidden.
        /// </summary>
        private LoadingScreen loadingScreen;
        private LoginScreen loginScreen;
        private LocaleEditor localeEditor;
        private DialogueEditor dialogueEditor;
        private DungeonEditor dungeonEditor;
        private TermsScreen termsScreen;
        private SettingsScreen settingsScreen;
        private CreditsScreen creditsScreen;
        private HeroScreen heroScreen;
        private GameScreen gameScreen;
        private MenuScreen menuScreen;
        private RetireScreen retireScreen;
        private ConfigScreen configScreen;
        private AccountScreen accountScreen;
        private PasswordScreen passwordScreen;
        private DeathScreen deathScreen;
        private KingScreen kingScreen;
        /// <summary>
        /// Exists only while a socket exists. connect creates it and adds it to the sequencer, and
        /// the DISCONNECTED event removes it and sets it to null.
        /// </summary>
        private Jaldalin.Gfx.Timer pingTimer;
        /// <summary>
        /// Time of the last ping tick. It is used both for the round-trip log in handlePingEvent
        /// and as "now" in the 60-second silence check.
        /// </summary>
        private long pingSendTime;
        /// <summary>
        /// Refreshed by every DATA_RECEIVED event, ping replies included. The ping tick disconnects
        /// when this is more than 60000 ms old.
        /// </summary>
        private long dataRcvdTime;
        /// <summary>
        /// Null whenever no connection is open. connect creates one only when this is null, and the
        /// DISCONNECTED event clears it so a later login can connect again.
        /// </summary>
        private ClientSocket socket;
        /// <summary>
        /// Set when the user chooses logout online. It stops the DISCONNECTED event from showing
        /// "Disconnected by the server", and it sends a successful hero-save reply down the logout
        /// path. It is cleared only when DISCONNECTED shows the login screen.
        /// </summary>
        private bool logoutPressed;
        /// <summary>
        /// Set by isQuitPossible when a quit is held back. On DISCONNECTED it turns the usual
        /// return to the login screen into a singleton reset and Application.Quit.
        /// </summary>
        private bool windowClosing;
        /// <summary>
        /// Set when the server ends the session while a hero is loaded. The next successful
        /// hero-save reply consumes it, shows the other-session message and logs out.
        /// </summary>
        private bool sessionExiting;
        /// <summary>
        /// Once set, this class never clears it. HeroSave stops writing the hero, delete requests
        /// carry cheater=true, the account-delete message changes, and a disconnect quits the
        /// application.
        /// </summary>
        private bool cheaterDetected;
        /// <summary>
        /// Time of the last chat line sent to the server. Broadcast refuses another send until more
        /// than 2000 ms have passed.
        /// </summary>
        private long lastBroadcastTime;

        /***********************
        * EVENT HANDLING LOGIC *
        ***********************/

        private void OnUserStatsReceived(UserStatsReceived_t cb)
        {
            // Acts only when Steam is initialized and the callback belongs to this app. The
            // outcome is only logged, and nothing else waits on it.
            if (SteamManager.Initialized && cb.m_nGameID == (ulong)steamGameID)
            {
                if (cb.m_eResult == EResult.k_EResultOK)
                {
                    Debugger.debug("Steam user stats received.");
                }
                else
                {
                    Debugger.debug("Steam user stats not received.");
                }
            }
        }

        /// <summary>
        /// Logs an achievement that Steam reports as stored. Callbacks with a nonzero
        /// m_nMaxProgress are not logged.
        /// </summary>
        private void OnUserAchievementStored(UserAchievementStored_t cb)
        {
            if (SteamManager.Initialized && cb.m_nGameID == (ulong)steamGameID)
            {
                if (cb.m_nMaxProgress == 0)
                {
                    Debugger.debug("Steam achievement '" + cb.m_rgchAchievementName + "' stored.");
                }
            }
        }

        /// <summary>
        /// Opening or closing the Steam overlay is only logged; the game does not pause or react.
        /// </summary>
        private void OnGameOverlayActivated(GameOverlayActivated_t cb)
        {
            if (cb.m_bActive != 0)
            {
                Debugger.debug("Steam overlay activated");
            }
            else
            {
                Debugger.debug("Steam overlay deactivated");
            }
        }

        /// <summary>
        /// Returns false when name is null or Steam is not initialized. Otherwise it returns the
        /// flag SteamUserStats.GetAchievement writes. OldDataList uses it to skip the legacy import
        /// once THE_OLD_FART is set.
        /// </summary>
        public bool getAchievement(string name)
        {
            bool value = false;

            if (name != null)
            {
                if (SteamManager.Initialized)
                {
                    SteamUserStats.GetAchievement(name, out value);
                }
            }

            return value;
        }

        /// <summary>
        /// Mirrors an achievement state into Steam. It reads the current flag first and calls Set
        /// or Clear plus StoreStats only when that flag differs. For example, calling it twice with
        /// true stores once. With no player loaded it does nothing.
        /// </summary>
        public void setAchievement(string name, bool state)
        {
            bool value;

            // The test hero "[DungeonTester]" never changes Steam achievements, so editor
            // play-testing leaves the account untouched.
            if (Singletons.player != null && Singletons.player.getName().CompareTo("[DungeonTester]") != 0)
            {
                if (name != null)
                {
                    if (SteamManager.Initialized)
                    {
                        SteamUserStats.GetAchievement(name, out value);
                        // StoreStats runs only after an actual change, so repeating a call with
                        // the same state causes no upload.
                        if (value != state) {
                            if (state)
                            {
                                SteamUserStats.SetAchievement(name);
                            }
                            else
                            {
                                SteamUserStats.ClearAchievement(name);
                            }
                            SteamUserStats.StoreStats();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moving to Restart first makes the current instance's Update idle before the "Rogue"
        /// scene is loaded again. The reloaded scene starts from Initialize, which reassigns
        /// Singletons.client.
        /// </summary>
        public void restartGame()
        {
            mainState = MainState.Restart;
            SceneManager.LoadScene("Rogue");
        }

        /// <summary>
        /// Delegates to the login screen. The answer decides, throughout the request methods,
        /// between local profile files and server messages.
        /// </summary>
        public bool isOffline()
        {
            return (loginScreen.isOffline());
        }

        /// <summary>
        /// Returns the background layer at the enum's integer value. The array holds three entries,
        /// 0 to 2.
        /// </summary>
        public Jaldalin.Gfx.Anims.ScreenAnim getScreenAnim(Background background)
        {
            return screenAnims[(int)background];
        }

        /// <summary>
        /// Does nothing when the requested background is already showing. Otherwise it hides all
        /// three layers and shows the requested one, so exactly one ends up visible.
        /// </summary>
        public void setBackground(Background background)
        {
            if (!screenAnims[(int)background].isVisible())
            {
                if (screenAnims != null)
                {
                    for (int i = 0; i < screenAnims.Length; i++)
                    {
                        screenAnims[i].setVisible(false);
                    }
                    
                    screenAnims[(int)background].setVisible(true);
                }
            }
        }

        /// <summary>
        /// Loads a prefab from Resources by path and instantiates it. Because of the "as" cast, the
        /// result is null if the instance is not a GameObject.
        /// </summary>
        public GameObject instantiate(string prefab)
        {
            return Instantiate(Resources.Load(prefab)) as GameObject;
        }

        /// <summary>
        /// Keeps the x and y of position and replaces z with zOffset. For example, position (3, 4,
        /// 9) with zOffset 1 places the object at (3, 4, 1).
        /// </summary>
        public void instantiate(string prefab, Vector3 position, float zOffset)
        {
            GameObject gameObject = Instantiate(Resources.Load(prefab)) as GameObject;
            
            gameObject.transform.position = new Vector3(position.x, position.y, zOffset);
        }

        /// <summary>
        /// Reuses the single shared dialog. The action string is the text handleInputEvent later
        /// matches when the dialog's button fires, so it chooses the recovery step, for example
        /// LOGIN_ERROR returning to the login screen.
        /// </summary>
        private void showErrorDialog(string text, string action)
        {
            DialogAnim.defaultDialog.setText(text);
            DialogAnim.defaultDialog.setAction(action);
            DialogAnim.defaultDialog.setVisible(true);
        }

        /// <summary>
        /// Reinitializes the five static data stores together. Logout, disconnect and leaving the
        /// dialogue or dungeon editor all call it so the next session starts from defaults.
        /// </summary>
        private void resetSingletons()
        {
            Singletons.initialize();
            Achievements.initialize();
            Highscores.initialize();
            KeyConfig.initialize();
            Statistics.initialize();
        }

        // ###########################
        // MAIN LOGIC OF THE MAIN MENU
        // ###########################
        
        private void Update()
        {
            // Each call handles exactly one state and then advances mainState, so building the
            // client is spread over about two dozen frames with the loading indicator updated
            // between them.
            switch (mainState)
            {
                case MainState.Initialize :
                    // Editor runs log at DEBUG level and built games only at ERROR level, so most
                    // Debugger.debug lines in this class show only in the editor.
                    Debugger.debugLevel = UnityEngine.Application.isEditor ? DebugLevel.DEBUG : DebugLevel.ERROR;

                    // Chooses the document subfolder for saved data by operating system. Windows
                    // and Linux get a "2.0" subfolder, and every other system family uses the
                    // plain "Rogue's Tale" folder.
                    if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Windows)
                    {
                        FileManager.BASE_PATH = FileManager.getDocumentPath("/Rogue's Tale/2.0/");
                    }
                    else if (SystemInfo.operatingSystemFamily == OperatingSystemFamily.Linux)
                    {
                        FileManager.BASE_PATH = FileManager.getDocumentPath("/.rogues_tale/2.0/");
                    }
                    else
                    {
                        FileManager.BASE_PATH = FileManager.getDocumentPath("/Rogue's Tale/");
                    }

                    // Unity consults this handler before quitting and cancels the quit when it
                    // returns false. HandleQuitEvent returns false while a connection is still
                    // open.
                    UnityEngine.Application.wantsToQuit += HandleQuitEvent;

                    Jaldalin.Gfx.Gamepad.initialize();
                    // Published before any screen exists, so the static HandleQuitEvent and other
                    // code can reach this instance through Singletons.client.
                    Singletons.client = this;
                    Localization.initialize(VERSION);
                    SettingsScreen.initialize();
                    
                    // Physics steps at 0.02 s, which is 50 steps per second, and game time runs at
                    // normal speed.
                    Time.fixedDeltaTime = 0.02f;
                    Time.timeScale = 1.0f;
                    
                    // Start Steamworks
                    if (SteamManager.Initialized)
                    {
                        // The Steam setup runs only if SteamManager came up. Without it,
                        // achievements read false and setAchievement does nothing.
                        steamGameID = new CGameID(SteamUtils.GetAppID());
                        // The null checks keep a repeated Initialize on the same instance from
                        // registering the same callback twice.
                        if (userStatsReceived == null) {
                            userStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
                        }
                        if (achievementStored == null) {
                            achievementStored = Callback<UserAchievementStored_t>.Create(OnUserAchievementStored);
                        }
                        if (gameOverlayActivated == null) {
                            gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
                        }
                        // Stats are requested here, and the answer arrives later through
                        // OnUserStatsReceived, which only logs it.
                        SteamUserStats.RequestCurrentStats();
                        // Stores whether the DLC with this fixed app id is installed in the shared
                        // flag THE_HOARD for the rest of the game.
                        Singletons.THE_HOARD = SteamApps.BIsDlcInstalled(new AppId_t(1123270));
                    }
                    
                    // Item lists are built once, before any screen or hero is created.
                    Item.createItemLists();
                
                    mainState = MainState.LoadBackground0;
                    break;
                    
                case MainState.LoadBackground0 :
                    // Stores are reset before any screen is built, so screen constructors see
                    // default data.
                    resetSingletons();
                    
                    // The root layer spans the full screen size and is centred. Everything built
                    // later hangs beneath it.
                    screenRoot = new Jaldalin.Gfx.Anims.LayerAnim("ScreenRoot", 0, 0, AnimObject.screenWidth, AnimObject.screenHeight, AnimObject.Align.Center);
                    sequencer.setRoot(screenRoot);
                    
                    // Sized for the three backgrounds. Slots 1 and 2 are filled two and three
                    // frames later, in LoadBackground1 and LoadBackground2.
                    screenAnims = new Jaldalin.Gfx.Anims.ScreenAnim[3];
                    
                    // The login background is not clickable and is left visible, so it shows
                    // behind the loading screen from the first frames.
                    screenAnims[0] = new Jaldalin.Gfx.Anims.ScreenAnim("ScreenAnim", "rogue/images/interface/loginScreen");
                    screenAnims[0].setClickable(false);
                    screenRoot.addChild(screenAnims[0]);
                
                    mainState = MainState.LoadLoadingScreen;
                    break;
                    
                case MainState.LoadLoadingScreen :
                    // From here on, every state passes its ordinal to the indicator.
                    // LoadLoadingScreen itself reports 2 and the last loading state reports 21.
                    loadingScreen = new LoadingScreen(VERSION);
                    screenRoot.addChild(loadingScreen);
                    loadingScreen.setVisible(true);
                    loadingScreen.updateLoadIndicator((int)mainState);
                                    
                    mainState = MainState.LoadBackground1;
                    break;
                
                case MainState.LoadBackground1 :
                    // The game background carries the AreaBorder shader, is clickable and starts
                    // hidden until setBackground selects it.
                    screenAnims[1] = new Jaldalin.Gfx.Anims.ScreenAnim("ScreenAnim", "rogue/images/interface/gameScreen", true);
                    screenAnims[1].setShader(Resources.Load("rogue/shaders/AreaBorder") as Shader);
                    screenAnims[1].setClickable(true);
                    screenAnims[1].setVisible(false);
                    screenRoot.addChild(screenAnims[1]);
                
                    loadingScreen.updateLoadIndicator((int)mainState);
                
                    mainState = MainState.LoadBackground2;
                    break;
                    
                case MainState.LoadBackground2 :
                    // The death background is clickable like the game one and also starts hidden.
                    screenAnims[2] = new Jaldalin.Gfx.Anims.ScreenAnim("ScreenAnim", "rogue/images/interface/deathScreen");
                    screenAnims[2].setClickable(true);
                    screenAnims[2].setVisible(false);
                    screenRoot.addChild(screenAnims[2]);
                
                    loadingScreen.updateLoadIndicator((int)mainState);
                
                    mainState = MainState.LoadLoginScreen;
                    break;

                case MainState.LoadLoginScreen :
                    // The area view is published through Singletons.areaAnim, which Broadcast
                    // later repaints after chat-triggered events.
                    Singletons.areaAnim = new AreaAnim();
                    screenRoot.addChild(Singletons.areaAnim);

                    // The login screen is added but not shown; WaitFor500ms makes it visible once
                    // loading ends.
                    loginScreen = new LoginScreen(VERSION);
                    screenRoot.addChild(loginScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadLocaleEditor;
                    break;

                case MainState.LoadLocaleEditor :
                    // The three editors are built hidden. Only the LocaleEditor, DialogueEditor
                    // and DungeonEditor GUI events show them, and Return hides them again.
                    localeEditor = new LocaleEditor();
                    screenRoot.addChild(localeEditor);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadDialogueEditor;
                    break;

                case MainState.LoadDialogueEditor :
                    dialogueEditor = new DialogueEditor();
                    screenRoot.addChild(dialogueEditor);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadDungeonEditor;
                    break;

                case MainState.LoadDungeonEditor :
                    dungeonEditor = new DungeonEditor();
                    screenRoot.addChild(dungeonEditor);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadTermsScreen;
                    break;

                case MainState.LoadTermsScreen :
                    termsScreen = new TermsScreen();
                    screenRoot.addChild(termsScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadSettingsScreen;
                    break;

                case MainState.LoadSettingsScreen :
                    settingsScreen = new SettingsScreen(VERSION);
                    screenRoot.addChild(settingsScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadCreditsScreen;
                    break;

                case MainState.LoadCreditsScreen :
                    creditsScreen = new CreditsScreen();
                    screenRoot.addChild(creditsScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadHeroScreen;
                    break;

                case MainState.LoadHeroScreen :
                    heroScreen = new HeroScreen();
                    screenRoot.addChild(heroScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadGameScreen;
                    break;
                
                case MainState.LoadGameScreen :
                    gameScreen = new GameScreen();
                    screenRoot.addChild(gameScreen);
                    // Also published through Singletons.gameScreen, which the gamepad chat command
                    // reads to check visibility and focus.
                    Singletons.gameScreen = gameScreen;
                    
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadMenuScreen;
                    break;

                case MainState.LoadMenuScreen :
                    menuScreen = new MenuScreen(VERSION);
                    screenRoot.addChild(menuScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadConfigScreen;
                    break;

                case MainState.LoadConfigScreen :
                    configScreen = new ConfigScreen(VERSION);
                    screenRoot.addChild(configScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadRetireScreen;
                    break;

                case MainState.LoadRetireScreen :
                    retireScreen = new RetireScreen(VERSION);
                    screenRoot.addChild(retireScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadAccountScreen;
                    break;

                case MainState.LoadAccountScreen :
                    accountScreen = new AccountScreen(VERSION);
                    screenRoot.addChild(accountScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadPasswordScreen;
                    break;
                
                case MainState.LoadPasswordScreen :
                    passwordScreen = new PasswordScreen(VERSION);
                    screenRoot.addChild(passwordScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadDeathScreen;
                    break;

                case MainState.LoadDeathScreen :
                    deathScreen = new DeathScreen();
                    screenRoot.addChild(deathScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadKingScreen;
                    break;
                
                case MainState.LoadKingScreen :
                    kingScreen = new KingScreen();
                    screenRoot.addChild(kingScreen);
                
                    loadingScreen.updateLoadIndicator(((int)mainState));
                    
                    mainState = MainState.LoadGUIElements;
                    break;
                
                case MainState.LoadGUIElements :
                    // Replaces the system cursor with the default cursor texture, using a hotspot
                    // at its top-left corner.
                    sequencer.setMouseCursor(Resources.Load("rogue/images/interface/defaultCursor") as Texture2D, new Vector2(0, 0));
                    
                    // A shared tooltip, hidden until some element shows it.
                    ToolTipAnim.defaultToolTip = new ToolTipAnim("ToolTip", null, 360, null, 16, AnimObject.Align.TopLeft);
                    ToolTipAnim.defaultToolTip.setVisible(false);
                    screenRoot.addChild(ToolTipAnim.defaultToolTip);
                    
                    // The shared dialog used by showErrorDialog. Its button is labelled with the
                    // localized "Okay" and tinted orange.
                    DialogAnim.defaultDialog = new DialogAnim("DialogAnim", null, 640, 3, FontDefines.DEFAULT_FONT, 26);
                    DialogAnim.defaultDialog.setButtonText(Localization.getString(StrCat.Buttons, "Okay"));
                    DialogAnim.defaultDialog.setTintColor(ColorDefines.ORANGE);
                    // Registering this instance is what routes the dialog's button action to
                    // handleInputEvent.
                    DialogAnim.defaultDialog.addInputListener(this);
                    DialogAnim.defaultDialog.setVisible(false);
                    DialogAnim.defaultDialog.setEnabled(true);
                    screenRoot.addChild(DialogAnim.defaultDialog);
                    
                    // A small icon in the top-right corner at half scale and z offset 3. HeroSave
                    // shows it for 2000 on each save.
                    Singletons.loadIconAnim = new LoadIconAnim("LoadIconAnim", null, -12, -12, AnimObject.Align.TopRight);
                    Singletons.loadIconAnim.setScale(0.5f);
                    Singletons.loadIconAnim.setZOffset(3);
                    Singletons.loadIconAnim.setVisible(false);
                    screenRoot.addChild(Singletons.loadIconAnim);
                    
                    // The drag-and-drop layer sits at z offset 4, above the load icon, and holds
                    // the one ItemAnim that follows a dragged item.
                    Singletons.dndLayer = new DragAndDropLayer("DragAndDropLayer", 0, 0, AnimObject.Align.TopLeft);
                    Singletons.dndLayer.setZOffset(4);
                    Singletons.dndLayer.setVisible(false);
                    screenRoot.addChild(Singletons.dndLayer);
                    
                    Singletons.dndItem = new ItemAnim("DragAndDropItem", 0, 0, AnimObject.Align.TopLeft);
                    Singletons.dndLayer.addChild(Singletons.dndItem);

                    loadingScreen.updateLoadIndicator(((int)mainState));
                
                    // Records the start of the pause before play. The check in WaitFor500ms
                    // measures from this value.
                    waitTimeStart = Sequencer.getCurrentTime();                
                    mainState = MainState.WaitFor500ms;
                    break;
                
                case MainState.WaitFor500ms :
                    // The test is strictly greater than 500. With a start of 10000, the first
                    // frame at 10501 or later moves on.
                    if (Sequencer.getCurrentTime() - waitTimeStart > 500) {
                        loadingScreen.setVisible(false);
                        
                        // Inside the editor, Steam is not required: the login screen appears and
                        // the editor test setup runs.
                        if (UnityEngine.Application.isEditor)
                        {
                            loginScreen.setVisible(true);
                            mainState = MainState.ReadyToPlay;
                            Tester.editorTestInit();
                        }
                        else
                        {
                            // In a built game without Steam, the error dialog carries STEAM_ERROR,
                            // whose action quits. Meanwhile the SteamError state has no Update
                            // case, so nothing else happens.
                            if (!SteamManager.Initialized)
                            {                            
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Steam must be running to play this game."), "STEAM_ERROR");
                                mainState = MainState.SteamError;
                            }
                            else
                            {
                                loginScreen.setVisible(true);
                                mainState = MainState.ReadyToPlay;
                            }
                        }
                    }
                    break;
            }
        }

        // ###########################
        // MAIN LOGIC OF THE MAIN MENU
        // ###########################

        private void OnApplicationQuit()
        {
            // Only offline heroes are saved here, with DataSave writing every block and the hero.
            // Online play is saved earlier, while isQuitPossible holds the quit back.
            Debugger.debug("OnApplicationQuit");
            
            if (loginScreen.isOffline() && Singletons.player != null)
            {
                DataSave();
            }
        }

        /// <summary>
        /// Static to fit Unity's wantsToQuit delegate. With no client registered the quit proceeds;
        /// otherwise the instance decides.
        /// </summary>
        private static bool HandleQuitEvent()
        {
            Debugger.debug("HandleQuitEvent();");

            // Singletons.client is set in Initialize, so before that first Update step any quit is
            // allowed.
            if (Singletons.client != null)
            {
                return Singletons.client.isQuitPossible();
            }
            
            return true;
        }

        // #################
        // PUBLIC GUI EVENTS
        // #################

        public bool isQuitPossible()
        {
            // While a socket is connected, this returns false. The first call starts either a
            // logout or a final hero save and sets windowClosing; later calls only refuse again.
            // The DISCONNECTED event then clears the socket and calls Application.Quit, and that
            // second request passes because the socket is null.
            if (socket != null && socket.isConnected())
            {
                // With no hero loaded there is nothing to save, so the session is logged out and
                // the quit follows on disconnect.
                if (!windowClosing && Singletons.player == null)
                {
                    windowClosing = true;
                    SesLogout();
                }
                else if (!windowClosing && Singletons.player != null)
                {
                    // With a hero loaded, every in-game screen is disabled so no further input
                    // reaches it while the final save runs.
                    heroScreen.setEnabled(false);
                    gameScreen.setEnabled(false);
                    menuScreen.setEnabled(false);
                    retireScreen.setEnabled(false);
                    configScreen.setEnabled(false);
                    accountScreen.setEnabled(false);
                    passwordScreen.setEnabled(false);
                    deathScreen.setEnabled(false);
                    kingScreen.setEnabled(false);

                    windowClosing = true;
                    // Saving all blocks with ignoreAck false makes a reply arrive.
                    // handleHeroSaveEvent then sees windowClosing with a live socket and logs out,
                    // the seslogout reply disconnects, and DISCONNECTED quits.
                    HeroSave(true, false);
                }
                
                // Both branches fall through here, and so does a repeat call after windowClosing
                // is already set, so the quit stays refused until the disconnect.
                Debugger.debug("Quit is not possible.");
                
                return false;
            }
            
            Debugger.debug("Quit is possible.");
            
            return true;
        }

        /// <summary>
        /// Central handler for screen events. Most cases hide the current screen and show the next
        /// one, and the rest start a request through the methods below.
        /// </summary>
        public void handleGUIEvent(global::Rogue.GUIEvent e)
        {
            switch (e)
            {
                // Ends the application directly. Unity still consults HandleQuitEvent first, which
                // can hold the quit back while online.
                case global::Rogue.GUIEvent.ExitGame:
                    UnityEngine.Application.Quit();
                    break;
                
                case global::Rogue.GUIEvent.Login:
                    // Needs a username. The login screen is disabled while the connection is made.
                    // The chain continues CONNECTED, sesinit, SesLogin or UserCreate, seslogin
                    // reply, DataLoad, dataload reply and HeroLoad.
                    if (loginScreen.getUsername() != null)
                    {
                        loginScreen.setEnabled(false);
                        // connect does nothing if a socket already exists, so a second Login event
                        // while connecting opens nothing new.
                        connect();
                    }
                    break;
                    
                // The visible screen is checked in the order hero, menu, death, king, and the
                // first match decides. Offline, the screen returns to login at once and stores are
                // reset. Online, logoutPressed is set, the screen is disabled and the session is
                // ended.
                case global::Rogue.GUIEvent.Logout:
                    // On the hero selection screen no game is running, so online logout goes
                    // straight to seslogout.
                    if (heroScreen.isVisible())
                    {
                        if (isOffline())
                        {
                            heroScreen.setVisible(false);
                            loginScreen.setVisible(true);
                            
                            resetSingletons();
                        }
                        else
                        {
                            logoutPressed = true;
                            heroScreen.setEnabled(false);
                            SesLogout();
                        }
                    }
                    else if (menuScreen.isVisible())
                    {
                        // Leaving from the in-game menu offline first exits the game, then writes
                        // every block and the hero before the reset.
                        if (isOffline())
                        {
                            gameScreen.exitGame();
                            
                            menuScreen.setVisible(false);
                            
                            DataSave(DataType.Undefined);
                            loginScreen.setVisible(true);
                            
                            resetSingletons();
                        }
                        else
                        {
                            // Online, the hero is saved with a reply requested, and the logout
                            // branch of handleHeroSaveEvent sends seslogout after that reply.
                            logoutPressed = true;
                            menuScreen.setEnabled(false);
                            HeroSave(true, false);
                        }
                    }
                    else if (deathScreen.isVisible())
                    {
                        if (isOffline())
                        {
                            deathScreen.setVisible(false);
                            loginScreen.setVisible(true);
                            
                            resetSingletons();
                        }
                        else
                        {
                            logoutPressed = true;
                            deathScreen.setEnabled(false);
                            SesLogout();
                        }
                    }
                    else if (kingScreen.isVisible())
                    {
                        // For the "[DungeonTester]" hero, logging out leaves the game without
                        // saving and reopens the dungeon editor's map editor. DeleteHero, MainMenu
                        // and PlayerDied follow the same route.
                        if (Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
                        {
                            kingScreen.setVisible(false);
                            gameScreen.setVisible(false);
                            gameScreen.exitGame();
                            resetSingletons();
                            dungeonEditor.setVisible(true);
                            dungeonEditor.openMapEditor();
                        }
                        else if (isOffline())
                        {
                            // Offline logout from the king screen saves every block and the hero
                            // before returning to login.
                            kingScreen.setVisible(false);
                            
                            DataSave(DataType.Undefined);
                            loginScreen.setVisible(true);
                            
                            resetSingletons();
                        }
                        else
                        {
                            logoutPressed = true;
                            kingScreen.setEnabled(false);
                            HeroSave(true, false);
                        }
                    }
                    else
                    {
                        // With none of the four screens visible, the session is ended without
                        // setting logoutPressed, so the disconnect is reported like one from the
                        // server.
                        SesLogout();
                    }
                    break;
                
                case global::Rogue.GUIEvent.PlayGame:
                    // DataLoad with no argument loads every block and then the hero. Offline it
                    // reads the profile files directly; online it sends dataload.
                    loginScreen.setVisible(false);
                    DataLoad();
                    break;

                // These cases only swap the login screen for the chosen screen; Return reverses
                // them.
                case global::Rogue.GUIEvent.LocaleEditor:
                    loginScreen.setVisible(false);
                    localeEditor.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.DialogueEditor:
                    loginScreen.setVisible(false);
                    dialogueEditor.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.DungeonEditor:
                    loginScreen.setVisible(false);
                    dungeonEditor.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.TermsOfUse:
                    loginScreen.setVisible(false);
                    termsScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.Settings:
                    loginScreen.setVisible(false);
                    settingsScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.Credits:
                    loginScreen.setVisible(false);
                    creditsScreen.setVisible(true);
                    break;

                // Return hides the first visible screen in this order. Editors and the login-side
                // screens go back to login, the menu goes back to the game, and the four menu
                // subscreens go back to the menu.
                case global::Rogue.GUIEvent.Return:
                    if (localeEditor.isVisible())
                    {
                        localeEditor.setVisible(false);
                        loginScreen.setVisible(true);
                    }
                    else if (dialogueEditor.isVisible())
                    {
                        // Leaving the dialogue or dungeon editor also resets the stores, so data
                        // touched in an editor does not carry into the next session.
                        dialogueEditor.setVisible(false);
                        loginScreen.setVisible(true);

                        resetSingletons();
                    }
                    else if (dungeonEditor.isVisible())
                    {
                        dungeonEditor.setVisible(false);
                        loginScreen.setVisible(true);

                        resetSingletons();
                    }
                    else if (termsScreen.isVisible())
                    {
                        termsScreen.setVisible(false);
                        loginScreen.setVisible(true);
                    }
                    else if (settingsScreen.isVisible())
                    {
                        settingsScreen.setVisible(false);
                        loginScreen.setVisible(true);
                    }
                    else if (creditsScreen.isVisible())
                    {
                        creditsScreen.setVisible(false);
                        loginScreen.setVisible(true);
                    }
                    else if (menuScreen.isVisible())
                    {
                        // Closing the menu resumes play by showing the game screen again.
                        menuScreen.setVisible(false);
                        gameScreen.setVisible(true);
                    }
                    else if (retireScreen.isVisible())
                    {
                        retireScreen.setVisible(false);
                        menuScreen.setVisible(true);
                    }
                    else if (configScreen.isVisible())
                    {
                        configScreen.setVisible(false);
                        menuScreen.setVisible(true);
                    }
                    else if (accountScreen.isVisible())
                    {
                        accountScreen.setVisible(false);
                        menuScreen.setVisible(true);
                    }
                    else if (passwordScreen.isVisible())
                    {
                        passwordScreen.setVisible(false);
                        menuScreen.setVisible(true);
                    }
                    break;
                
                // The hero screen stays disabled until the reply. A creation error dialog
                // re-enables it through HERO_CREATE_ERROR.
                case global::Rogue.GUIEvent.CreateHero :
                    heroScreen.setEnabled(false);
                    HeroCreate();
                    break;
                    
                case global::Rogue.GUIEvent.DeleteHero :
                    // Deleting the test hero only sends it back to the map editor; no file or
                    // server record is touched.
                    if (Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
                    {
                        kingScreen.setVisible(false);
                        gameScreen.setVisible(false);
                        gameScreen.exitGame();
                        resetSingletons();
                        dungeonEditor.setVisible(true);
                        dungeonEditor.openMapEditor();
                    }
                    else
                    {
                        // The death or king screen that raised the event is disabled until the
                        // delete reply arrives.
                        if (deathScreen.isVisible())
                        {
                            deathScreen.setEnabled(false);
                        }
                        else if (kingScreen.isVisible())
                        {
                            kingScreen.setEnabled(false);
                        }
                        HeroDelete();
                    }
                    break;
                
                case global::Rogue.GUIEvent.SaveHero :
                    // Statistics are saved first, then the hero alone, with ignoreAck at its
                    // default of true so no reload follows.
                    DataSave(DataType.Statistics);
                    HeroSave(false);
                    break;

                case global::Rogue.GUIEvent.RetireHero :
                    // Retiring kills the hero instantly, records the retire cause of death, and
                    // saves every block before showing the death screen, without waiting for the
                    // save reply.
                    retireScreen.setEnabled(false);
                    Singletons.player.killInstantly(null);
                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_RETIRE, Localization.getPronounString(Pronoun.He)));
                    retireScreen.setVisible(false);
                    DataSave(DataType.Statistics);
                    HeroSave(true);
                    deathScreen.setVisible(true);
                    break;
                
                case global::Rogue.GUIEvent.SaveData :
                    DataSave();
                    break;
                    
                case global::Rogue.GUIEvent.SaveSingletons :
                    // These cases save a single block, each routed through DataSave's file or
                    // server path.
                    DataSave(DataType.Singletons);
                    break;
                    
                case global::Rogue.GUIEvent.SaveAchievements :
                    DataSave(DataType.Achievements);
                    break;
                    
                case global::Rogue.GUIEvent.SaveHighscores :
                    DataSave(DataType.Highscores);
                    break;
                    
                case global::Rogue.GUIEvent.SaveKeyConfig :
                    DataSave(DataType.KeyConfig);
                    break;
                    
                case global::Rogue.GUIEvent.SaveStatistics :
                    DataSave(DataType.Statistics);
                    break;

                case global::Rogue.GUIEvent.JourneyOnward :
                    // Leaving the death screen leads to hero selection, where a new hero can be
                    // created.
                    deathScreen.setVisible(false);
                    heroScreen.setVisible(true);
                    break;
                
                case global::Rogue.GUIEvent.MainMenu :
                    // Only acts while the game screen is visible, so the event is ignored from any
                    // other screen.
                    if (gameScreen.isVisible())
                    {
                        if (Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
                        {
                            gameScreen.setVisible(false);
                            gameScreen.exitGame();
                            resetSingletons();
                            dungeonEditor.setVisible(true);
                            dungeonEditor.openMapEditor();
                        }
                        else
                        {
                            gameScreen.setVisible(false);
                            menuScreen.setVisible(true);
                        }
                    }
                    break;
                
                case global::Rogue.GUIEvent.LoadHighscores :
                    // HighscoreList may send nothing: it requests only online and at most once
                    // every ten seconds.
                    HighscoreList();
                    break;

                case global::Rogue.GUIEvent.RetireMenu :
                    menuScreen.setVisible(false);
                    retireScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.ConfigMenu :
                    menuScreen.setVisible(false);
                    configScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.AccountMenu :
                    menuScreen.setVisible(false);
                    accountScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.DeleteAccount :
                    accountScreen.setEnabled(false);
                    UserDelete();
                    break;

                case global::Rogue.GUIEvent.PasswordMenu :
                    menuScreen.setVisible(false);
                    passwordScreen.setVisible(true);
                    break;

                case global::Rogue.GUIEvent.ChangePassword :
                    passwordScreen.setEnabled(false);
                    UserChangePass();
                    break;

                case global::Rogue.GUIEvent.PlayerCheat :
                    // Online only, and handled once per session: the flag blocks repeats.
                    // HeroDelete then sends herodelete with cheater=true, and a later disconnect
                    // quits the game.
                    if (!loginScreen.isOffline() && !cheaterDetected)
                    {
                        cheaterDetected = true;
                        HeroDelete();
                    }
                    break;

                case global::Rogue.GUIEvent.Broadcast :
                    // Empty or null console text is ignored. Otherwise the console closes and
                    // Broadcast either runs a command or sends the text as chat.
                    string text = Singletons.console.getText();
                    if (text != null && text.Length > 0)
                    {
                        Singletons.console.hide();
                        Broadcast(text);
                    }
                    break;
                
                case global::Rogue.GUIEvent.PlayerDied :
                    // A test hero's death returns to the map editor. A normal death leaves the
                    // game and shows the death screen, and that screen's events drive what
                    // follows.
                    if (Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
                    {
                        gameScreen.setVisible(false);
                        gameScreen.exitGame();
                        resetSingletons();
                        dungeonEditor.setVisible(true);
                        dungeonEditor.openMapEditor();
                    }
                    else
                    {
                        gameScreen.setVisible(false);
                        gameScreen.exitGame();
                        deathScreen.setVisible(true);
                    }
                    break;
                    
                case global::Rogue.GUIEvent.PlayerWon :
                    // When the game-over event is complete, the hero is saved with a reply
                    // requested. handleHeroSaveEvent then crowns a non-casual hero through
                    // HeroCrown.
                    if (Singletons.player.isCompleted(Player.GameEvent.GAME_OVER))
                    {
                        gameScreen.setVisible(false);
                        gameScreen.exitGame();
                        // No blocks besides the hero are saved here; saveAll is false.
                        HeroSave(false, false);
                        kingScreen.setVisible(true);
                    }
                    else
                    {
                        // A win short of game over only saves statistics and the hero, with no
                        // reply requested.
                        DataSave(DataType.Statistics);
                        HeroSave(false);
                    }
                    break;
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            // Handles only action events that carry text. That text is the action string given to
            // showErrorDialog, and each branch hides the dialog and recovers.
            if (e.getID() == InputEvent.ACTION_EVENT && e.getText() != null)
            {
                // A failed connection or login returns to the login screen, where the user can try
                // again.
                if (e.getText().CompareTo("CONNECT_FAILED") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    loginScreen.setVisible(true);
                }
                else if (e.getText().CompareTo("LOGIN_ERROR") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    loginScreen.setVisible(true);
                }
                else if (e.getText().CompareTo("HERO_CREATE_ERROR") == 0)
                {
                    // Re-enables the hero screen that HeroCreate's caller disabled, so creation
                    // can be retried.
                    DialogAnim.defaultDialog.setVisible(false);
                    heroScreen.setEnabled(true);
                }
                else if (e.getText().CompareTo("HERO_DELETE_ERROR") == 0)
                {
                    // Delete, save and crown errors end the connection. The DISCONNECTED event
                    // then hides every screen and shows login.
                    DialogAnim.defaultDialog.setVisible(false);
                    disconnect();
                }
                else if (e.getText().CompareTo("HERO_SAVE_ERROR") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    disconnect();
                }
                else if (e.getText().CompareTo("HERO_LOAD_ERROR") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    loginScreen.setVisible(true);
                    disconnect();
                }
                else if (e.getText().CompareTo("HERO_CROWN_ERROR") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    disconnect();
                }
                else if (e.getText().CompareTo("HERO_DELETED") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    // Shown after the burial message, so the death screen switches to its
                    // highscore view.
                    deathScreen.showHighscores();
                }
                else if (e.getText().CompareTo("PASSWORD_CHANGED") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    // Used for both success and failure of a password change, so the password
                    // screen is shown again either way.
                    passwordScreen.setVisible(true);
                }
                else if (e.getText().CompareTo("USER_DELETED") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    // Used for every account-delete outcome, so the account screen closes and the
                    // connection ends even on an error reply.
                    accountScreen.setVisible(false);
                    disconnect();
                }
                else if (e.getText().CompareTo("STEAM_ERROR") == 0)
                {
                    // The answer to the Steam-missing dialog is to quit; no other state follows
                    // SteamError.
                    UnityEngine.Application.Quit();
                }
                else if (e.getText().CompareTo("MAP_EDITOR_ERROR") == 0)
                {
                    DialogAnim.defaultDialog.setVisible(false);
                    // A map editor failure closes the editor and returns to the login screen.
                    dungeonEditor.closeMapEditor();
                    dungeonEditor.setVisible(false);
                    loginScreen.setVisible(true);
                }
            }
        }

        public void handleTimerEvent(Jaldalin.Gfx.TimerEvent e)
        {
            // Only ticks of the ping timer count; other timers that may report to this listener
            // are ignored.
            if (e.getSource() == pingTimer && e.getID() == Jaldalin.Gfx.TimerEvent.TIMER_TICKED)
            {
                if (socket != null)
                {
                    pingSendTime = Sequencer.getCurrentTime();
                    // If more than 60000 ms passed since any data arrived, the link is dropped.
                    // For example, last data at 100000 and a tick at 161000 gives 61000, so it
                    // disconnects. At 150000 it would ping.
                    if (pingSendTime - dataRcvdTime > 60 * 1000)
                    {
                        disconnect();
                    }
                    else
                    {
                        // Each ping draws a "ping" reply, whose arrival refreshes dataRcvdTime and
                        // feeds the round-trip log.
                        socket.sendMessage("ping");
                    }
                }
            }
        }

        // #########################
        // SOCKET EXECUTIVE COMMANDS
        // #########################

        private void connect()
        {
            // Creates the socket and ping timer only when no socket exists. A second Login while a
            // connection is open changes nothing.
            if (socket == null)
            {
                // Passing the sequencer's event queue delivers socket events to handleSocketEvent
                // on the sequencer's side. The size argument is 1024 * 1024, that is 1048576.
                socket = new ClientSocket(sequencer.getEventQueue(), this, 1024 * 1024);
                // Host and port come from the login screen. Success arrives later as a CONNECTED
                // event.
                socket.connect(loginScreen.getHost(), loginScreen.getPort());
                
                /* Ping To Server Every 15 Seconds */
                pingTimer = new Jaldalin.Gfx.Timer(this, 15000, -1);
                // The timer ticks every 15000 ms with a repeat argument of -1, and it is removed
                // again on DISCONNECTED.
                sequencer.addTimer(pingTimer);
            }
        }

        private void disconnect()
        {
            // Only asks the socket to close. Clearing the timer, the socket field and the screens
            // waits for the DISCONNECTED event.
            if (socket != null)
            {
                socket.disconnect();
            }
        }

        // #######################
        // SOCKET EVENT DISPATCHER
        // #######################

        public void handleSocketEvent(SocketEvent e)
        {
            // Every socket event is logged before dispatch.
            Debugger.debug(e.ToString());
            
            switch (e.getID())
            {
                // The dialog's CONNECT_FAILED action returns to the login screen.
                case SocketEvent.CONNECT_FAILED :
                    showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Unable to connect to the server."), "CONNECT_FAILED");
                    break;

                case SocketEvent.CONNECTED :
                    // The server answers sesinit with a session id, which handleSesInitEvent uses
                    // for login.
                    socket.sendMessage("sesinit");
                    break;

                case SocketEvent.DISCONNECTED :
                    // The ping timer and the socket field are cleared first, so connect can build
                    // fresh ones on the next login.
                    sequencer.removeTimer(pingTimer);
                    pingTimer = null;
                    
                    // After this line socket is null, so isQuitPossible allows the quit that the
                    // branch below requests.
                    socket = null;
                    
                    // A pending quit or a detected cheater ends the application after a reset,
                    // instead of returning to login.
                    if (windowClosing || cheaterDetected)
                    {
                        resetSingletons();
                        UnityEngine.Application.Quit();
                    }
                    else
                    {
                        // Otherwise every in-game screen is hidden, the game is exited and the
                        // stores reset, which leaves a clean login state.
                        setBackground(Background.LoginScreen);

                        termsScreen.setVisible(false);
                        heroScreen.setVisible(false);
                        gameScreen.setVisible(false);
                        gameScreen.exitGame();
                        kingScreen.setVisible(false);
                        menuScreen.setVisible(false);
                        deathScreen.setVisible(false);
                        configScreen.setVisible(false);
                        retireScreen.setVisible(false);
                        accountScreen.setVisible(false);
                        passwordScreen.setVisible(false);
                        
                        resetSingletons();
                        
                        // An unexpected disconnect is reported, unless a dialog is already
                        // showing, for example a login error whose own action will show login.
                        if (!logoutPressed)
                        {
                            if (!DialogAnim.defaultDialog.isVisible())
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Disconnected by the server."), "LOGIN_ERROR");
                            }
                        }
                    
                        // The login screen appears now only when no dialog is open; otherwise that
                        // dialog's action shows it later.
                        if (!DialogAnim.defaultDialog.isVisible())
                        {
                            logoutPressed = false;
                            loginScreen.setVisible(true);
                        }
                    }
                    break;

                case SocketEvent.DATA_RECEIVED :
                    // Any reply, ping or not, proves the link alive for the 60-second check.
                    dataRcvdTime = Sequencer.getCurrentTime();
                    
                    try {
                        // The payload is parsed as XML and routed by the root's "id" attribute. An
                        // id matching no branch is ignored.
                        XMLTree data = new XMLTree(e.getData());
                        // A reply without an id gives null here, and the CompareTo below then
                        // throws into the catch, ending the connection.
                        string id = data.getRoot().getAttribute("id");
                        
                        if (id.CompareTo("ping") == 0) {
                            handlePingEvent(data);
                        }
                        else if (id.CompareTo("sesinit") == 0) {
                            handleSesInitEvent(data);
                        }
                        else if (id.CompareTo("sesexit") == 0) {
                            handleSesExitEvent(data);
                        }
                        else if (id.CompareTo("seslogin") == 0) {
                            handleSesLoginEvent(data);
                        }
                        else if (id.CompareTo("seslogout") == 0) {
                            handleSesLogoutEvent(data);
                        }
                        else if (id.CompareTo("usercreate") == 0) {
                            handleUserCreateEvent(data);
                        }
                        else if (id.CompareTo("userdelete") == 0) {
                            handleUserDeleteEvent(data);
                        }
                        else if (id.CompareTo("userchangepass") == 0) {
                            handleUserChangePassEvent(data);
                        }
                        else if (id.CompareTo("datasave") == 0) {
                            handleDataSaveEvent(data);
                        }
                        else if (id.CompareTo("dataload") == 0) {
                            handleDataLoadEvent(data);
                        }
                        else if (id.CompareTo("herocreate") == 0) {
                            handleHeroCreateEvent(data);
                        }
                        else if (id.CompareTo("herodelete") == 0) {
                            handleHeroDeleteEvent(data);
                        }
                        else if (id.CompareTo("herosave") == 0) {
                            handleHeroSaveEvent(data);
                        }
                        else if (id.CompareTo("heroload") == 0) {
                            handleHeroLoadEvent(data);
                        }
                        else if (id.CompareTo("herocrown") == 0) {
                            handleHeroCrownEvent(data);
                        }
                        else if (id.CompareTo("highscorelist") == 0) {
                            handleHighscoreListEvent(data);
                        }
                        else if (id.CompareTo("broadcast") == 0) {
                            handleBroadcastEvent(data);
                        }
                        else if (id.CompareTo("olddatalist") == 0) {
                            handleOldDataListEvent(data);
                        }
                    } catch (Exception) {
                        // Any exception while parsing or inside a handler drops the connection,
                        // and the DISCONNECTED event then restores the login screen.
                        disconnect();
                    }
                    break;
            }
        }

        /// <summary>
        /// Logs the round trip as now minus the last ping send time. For example, sent at 5000 and
        /// answered at 5042 gives "Ping RTT: 42ms".
        /// </summary>
        private void handlePingEvent(XMLTree data)
        {
            /* Dump Server-Client RTT */
            Debugger.debug("Ping RTT: " + (Sequencer.getCurrentTime() - pingSendTime) + "ms");
        }

        /// <summary>
        /// A new account is created first, and its reply carries a session id of its own. An
        /// existing account logs in with the id from this sesinit.
        /// </summary>
        private void handleSesInitEvent(XMLTree data)
        {
            if (loginScreen.isNewAccount())
            {
                UserCreate();
            }
            else
            {
                SesLogin(data.getRoot().getAttribute("sesid"));
            }
        }

        /// <summary>
        /// The server is ending this session in favour of another. A loaded hero is saved first
        /// with a reply requested, and sessionExiting makes that reply show the message and log
        /// out.
        /// </summary>
        private void handleSesExitEvent(XMLTree data)
        {
            if (Singletons.player != null)
            {
                sessionExiting = true;
                HeroSave(true, false);
            }
            else
            {
                // With no hero to save, the message is shown and the session ended at once.
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Disconnected by the server due to another session."), "LOGIN_ERROR");
                SesLogout();
            }
        }

        /// <summary>
        /// Requires ReadyToPlay. The password hash is passed again through SecureHash.createHash
        /// together with the session id, so the value sent depends on that session, along with the
        /// username and MAJOR_V.
        /// </summary>
        private void SesLogin(string sesid)
        {
            if (mainState == MainState.ReadyToPlay)
            {
                string[,] args = { {"username", loginScreen.getUsername()}, {"password", SecureHash.createHash(SecureHash.createHash(loginScreen.getPassword()), sesid)}, {"version", MAJOR_V} };
                
                socket.sendMessage("seslogin", args);
            }
        }

        /// <summary>
        /// On error, the server's text is shown with LOGIN_ERROR and the connection closed. On
        /// success, DataLoad asks for every block, and that reply loads the hero.
        /// </summary>
        public void handleSesLoginEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null){
                showErrorDialog(error, "LOGIN_ERROR");
                disconnect();
            }
            else
            {
                // With no type argument, the request goes out as dataload type "undefined".
                DataLoad();
            }
        }

        /// <summary>
        /// Only sends the request; the seslogout reply triggers the actual disconnect in
        /// handleSesLogoutEvent.
        /// </summary>
        private void SesLogout()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                socket.sendMessage("seslogout");
            }
        }

        /// <summary>
        /// The logout reply is answered by closing the socket, and DISCONNECTED does the rest.
        /// </summary>
        private void handleSesLogoutEvent(XMLTree data)
        {
            disconnect();
        }

        /// <summary>
        /// The password is hashed once, without any session id, as the account's stored value. The
        /// reply's session id then feeds SesLogin.
        /// </summary>
        private void UserCreate()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                string[,] args = { {"username", loginScreen.getUsername()}, {"password", SecureHash.createHash(loginScreen.getPassword())}, {"version", MAJOR_V} };
                
                socket.sendMessage("usercreate", args);
            }
        }

        private void handleUserCreateEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "LOGIN_ERROR");
                disconnect();
            }
            else
            {
                SesLogin(data.getRoot().getAttribute("sesid"));
            }
        }

        /// <summary>
        /// A detected cheater's account delete carries cheater=true. The normal request has no
        /// arguments.
        /// </summary>
        private void UserDelete()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (cheaterDetected) {
                    string[,] args = { 
                    {"cheater", "true"}, 
                    };
                    socket.sendMessage("userdelete", args);
                } else {
                    socket.sendMessage("userdelete");
                }
            }
        }

        /// <summary>
        /// All three outcomes show a dialog with USER_DELETED, whose action closes the account
        /// screen and disconnects.
        /// </summary>
        private void handleUserDeleteEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "USER_DELETED");
            }
            else if (cheaterDetected)
            {
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Thank you for trying to cheat. Your account is now deleted. Have a good day."), "USER_DELETED");
            }
            else
            {
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Account deleted successfully."), "USER_DELETED");
            }
        }

        private void UserChangePass()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                string password = passwordScreen.getPassword();
                // A null password from the screen sends nothing.
                if (password != null)
                {
                    string[,] args = { {"password", SecureHash.createHash(password)} };
                        
                    socket.sendMessage("userchangepass", args);
                }
            }
        }

        /// <summary>
        /// Error or success, the dialog carries PASSWORD_CHANGED, so acknowledging it returns to
        /// the password screen.
        /// </summary>
        private void handleUserChangePassEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "PASSWORD_CHANGED");
            }
            else
            {
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Password changed successfully."), "PASSWORD_CHANGED");
            }
        }

        /// <summary>
        /// Saves one block, or with Undefined all of them. Offline, each block goes to a file named
        /// users/profile plus the profile number plus the block name; for profile 2 statistics that
        /// is "users/profile2.statistics". Online, the block's XML is sent in a datasave message.
        /// </summary>
        private void DataSave(DataType type = DataType.Undefined)
        {
            // A hero whose name starts with "[" and ends with "]", such as "[DungeonTester]", is
            // never saved, and neither is any other block while it is loaded.
            if (Singletons.player != null)
            {
                string name = Singletons.player.getName();
                
                if (name.StartsWith("[") && name.EndsWith("]"))
                {
                    return;
                }
            }
            
            // Requires ReadyToPlay, so nothing is written during loading.
            if (mainState == MainState.ReadyToPlay)
            {
                if (loginScreen.isOffline())
                {
                    switch (type)
                    {
                        // Offline Undefined calls DataSave once per block and then
                        // HeroSave(false). The hero is written without a reply, and highscores are
                        // included here, unlike in HeroSave.
                        case DataType.Undefined :
                            DataSave(DataType.Singletons);
                            DataSave(DataType.Achievements);
                            DataSave(DataType.Highscores);
                            DataSave(DataType.KeyConfig);
                            DataSave(DataType.Statistics);
                            HeroSave(false);
                            break;

                        case DataType.Singletons :
                            if (Singletons.writeData("users/profile" + loginScreen.getProfile() + ".singletons", Singletons.toXMLTree()))
                            {
                                // A successful write builds the same message shape a server would
                                // return and passes it to the reply handler. Having no error
                                // attribute, it shows nothing.
                                handleDataSaveEvent(new XMLTree("<msg id=\"datasave\" type=\"singletons\"/>"));
                            }
                            else
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Singleton data save failed due to a file system error."), "DATA_SAVE_ERROR");
                            }
                            break;
                        
                        case DataType.Achievements :
                            if (Singletons.writeData("users/profile" + loginScreen.getProfile() + ".achievements", Achievements.toXMLTree()))
                            {
                                handleDataSaveEvent(new XMLTree("<msg id=\"datasave\" type=\"achievements\"/>"));
                            }
                            else
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Achievement data save failed due to a file system error."), "DATA_SAVE_ERROR");
                            }
                            break;
                        
                        case DataType.Highscores :
                            if (Singletons.writeData("users/profile" + loginScreen.getProfile() + ".highscores", Highscores.toXMLTree()))
                            {
                                handleDataSaveEvent(new XMLTree("<msg id=\"datasave\" type=\"highscores\"/>"));
                            }
                            else
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Highscore data save failed due to a file system error."), "DATA_SAVE_ERROR");
                            }
                            break;
                        
                        case DataType.KeyConfig :
                            if (Singletons.writeData("users/profile" + loginScreen.getProfile() + ".keyconfig", KeyConfig.toXMLTree()))
                            {
                                handleDataSaveEvent(new XMLTree("<msg id=\"datasave\" type=\"keyconfig\"/>"));
                            }
                            else
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Key config data save failed due to a file system error."), "DATA_SAVE_ERROR");
                            }
                            break;
                        
                        case DataType.Statistics :
                            if (Singletons.writeData("users/profile" + loginScreen.getProfile() + ".statistics", Statistics.toXMLTree()))
                            {
                                handleDataSaveEvent(new XMLTree("<msg id=\"datasave\" type=\"statistics\"/>"));
                            }
                            else
                            {
                                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Statistic data save failed due to a file system error."), "DATA_SAVE_ERROR");
                            }
                            break;
                    }
                }
                else
                {
                    // Online, data holds the XML to send. Undefined builds one tree, and each
                    // other type takes its block's tree alone.
                    XMLTree data = null;

                    switch (type)
                    {
                        case DataType.Undefined :
                            // The blocks are appended under an "undefined" root in the order
                            // singletons, achievements, highscores, keyconfig, statistics, and
                            // each is appended only when its own checksum succeeds.
                            // handleDataLoadEvent reads children back by position 0 to 4 in this
                            // same order.
                            data = new XMLTree("<undefined/>\n");

                            XMLTree singletons = Singletons.toXMLTree();
                            if (Singletons.createChecksum(singletons))
                            {
                                data.getRoot().addChild(singletons.getRoot());
                            }
                            
                            XMLTree achievements = Achievements.toXMLTree();
                            if (Singletons.createChecksum(achievements))
                            {
                                data.getRoot().addChild(achievements.getRoot());
                            }
                            
                            XMLTree highscores = Highscores.toXMLTree();
                            if (Singletons.createChecksum(highscores))
                            {
                                data.getRoot().addChild(highscores.getRoot());
                            }
                            
                            XMLTree keyconfig = KeyConfig.toXMLTree();
                            if (Singletons.createChecksum(keyconfig))
                            {
                                data.getRoot().addChild(keyconfig.getRoot());
                            }
                            
                            XMLTree statistics = Statistics.toXMLTree();
                            if (Singletons.createChecksum(statistics))
                            {
                                data.getRoot().addChild(statistics.getRoot());
                            }
                            break;

                        case DataType.Singletons :
                            data = Singletons.toXMLTree();
                            break;
                        
                        case DataType.Achievements :
                            data = Achievements.toXMLTree();
                            break;
                        
                        case DataType.Highscores :
                            data = Highscores.toXMLTree();
                            break;
                        
                        case DataType.KeyConfig :
                            data = KeyConfig.toXMLTree();
                            break;
                        
                        case DataType.Statistics :
                            data = Statistics.toXMLTree();
                            break;
                    }

                    // The whole tree receives a checksum too. When createChecksum returns false,
                    // no message is sent.
                    if (Singletons.createChecksum(data))
                    {
                        // The "type" argument maps the enum to the same lowercase names used in
                        // the offline file names and in handleDataLoadEvent.
                        string[,] args = { {"type", null} };
                        switch (type)
                        {
                            case DataType.Undefined :
                                args[0, 1] = "undefined";
                                break;

                            case DataType.Singletons :
                                args[0, 1] = "singletons";
                                break;

                            case DataType.Achievements :
                                args[0, 1] = "achievements";
                                break;

                            case DataType.Highscores :
                                args[0, 1] = "highscores";
                                break;

                            case DataType.KeyConfig :
                                args[0, 1] = "keyconfig";
                                break;

                            case DataType.Statistics :
                                args[0, 1] = "statistics";
                                break;
                        }
                           
                        // The XML text is the message body, and the type goes along as an
                        // argument.
                        socket.sendMessage("datasave", args, data.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Success is silent; only a server error shows a dialog.
        /// </summary>
        private void handleDataSaveEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "DATA_SAVE_ERROR");
            }
        }

        /// <summary>
        /// Loads one block, or with Undefined all blocks and then the hero. Offline it reads
        /// profile files; online it sends dataload and waits for handleDataLoadEvent.
        /// </summary>
        private void DataLoad(DataType type = DataType.Undefined)
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (loginScreen.isOffline())
                {
                    XMLTree data = null;
                    
                    switch (type)
                    {
                        // Offline, each block is loaded in turn and HeroLoad runs last, so the
                        // hero is built after its supporting data is in place.
                        case DataType.Undefined :
                            DataLoad(DataType.Singletons);
                            DataLoad(DataType.Achievements);
                            DataLoad(DataType.Highscores);
                            DataLoad(DataType.KeyConfig);
                            DataLoad(DataType.Statistics);
                            HeroLoad();
                            break;
                        
                        case DataType.Singletons :
                            data = Singletons.readData("users/profile" + loginScreen.getProfile() + ".singletons");
                            // A missing or unreadable file resets the block to defaults and writes
                            // them, so the file exists on the next load. The other block types
                            // follow the same pattern.
                            if (data != null)
                            {
                                Singletons.fromXMLNode(data.getRoot());
                            }
                            else
                            {
                                Singletons.initialize();
                                DataSave(DataType.Singletons);
                            }
                            break;

                        case DataType.Achievements :
                            data = Singletons.readData("users/profile" + loginScreen.getProfile() + ".achievements");
                            if (data != null)
                            {
                                Achievements.fromXMLNode(data.getRoot());
                            }
                            else
                            {
                                Achievements.initialize();
                                DataSave(DataType.Achievements);
                            }
                            break;

                        case DataType.Highscores :
                            data = Singletons.readData("users/profile" + loginScreen.getProfile() + ".highscores");
                            if (data != null)
                            {
                                Highscores.fromXMLNode(data.getRoot());
                            }
                            else
                            {
                                Highscores.initialize();
                                DataSave(DataType.Highscores);
                            }
                            break;

                        case DataType.KeyConfig :
                            data = Singletons.readData("users/profile" + loginScreen.getProfile() + ".keyconfig");
                            if (data != null)
                            {
                                KeyConfig.fromXMLNode(data.getRoot());
                            }
                            else
                            {
                                KeyConfig.initialize();
                                DataSave(DataType.KeyConfig);
                            }
                            break;

                        case DataType.Statistics :
                            data = Singletons.readData("users/profile" + loginScreen.getProfile() + ".statistics");
                            if (data != null)
                            {
                                Statistics.fromXMLNode(data.getRoot());
                            }
                            else
                            {
                                Statistics.initialize();
                                DataSave(DataType.Statistics);
                            }
                            break;
                    }
                }
                else
                {
                    // Online, only the type name is sent; the reply carries the data.
                    string[,] args = { {"type", null} };
                    switch (type)
                    {
                        case DataType.Undefined :
                            args[0, 1] = "undefined";
                            break;

                        case DataType.Singletons :
                            args[0, 1] = "singletons";
                            break;

                        case DataType.Achievements :
                            args[0, 1] = "achievements";
                            break;

                        case DataType.Highscores :
                            args[0, 1] = "highscores";
                            break;

                        case DataType.KeyConfig :
                            args[0, 1] = "keyconfig";
                            break;

                        case DataType.Statistics :
                            args[0, 1] = "statistics";
                            break;
                    }
                        
                    socket.sendMessage("dataload", args);
                }
            }
        }

        /// <summary>
        /// A reply with a type attribute updates the named block. Replies with neither an error nor
        /// a type change nothing.
        /// </summary>
        private void handleDataLoadEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "DATA_LOAD_ERROR");
            }
            else if (data.getRoot().getAttribute("type") != null)
            {
                // "undefined" replaces all five blocks from children 0 to 4 and then loads the
                // hero. The other type names replace one block from the root's child.
                string type = data.getRoot().getAttribute("type");
                
                if (type.CompareTo("undefined") == 0)
                {
                    // The indexes rely on the order DataSave uses for an undefined save.
                    Singletons.fromXMLNode(data.getRoot().getChild(0));
                    Achievements.fromXMLNode(data.getRoot().getChild(1));
                    Highscores.fromXMLNode(data.getRoot().getChild(2));
                    KeyConfig.fromXMLNode(data.getRoot().getChild(3));
                    Statistics.fromXMLNode(data.getRoot().getChild(4));
                    HeroLoad();
                }
                else if (type.CompareTo("singletons") == 0)
                {
                    Singletons.fromXMLNode(data.getRoot().getChild());
                }
                else if (type.CompareTo("achievements") == 0)
                {
                    Achievements.fromXMLNode(data.getRoot().getChild());
                }
                else if (type.CompareTo("highscores") == 0)
                {
                    Highscores.fromXMLNode(data.getRoot().getChild());
                }
                else if (type.CompareTo("keyconfig") == 0)
                {
                    KeyConfig.fromXMLNode(data.getRoot().getChild());
                }
                else if (type.CompareTo("statistics") == 0)
                {
                    Statistics.fromXMLNode(data.getRoot().getChild());
                }
            }
        }

        /// <summary>
        /// Requires ReadyToPlay. Hotkeys are cleared and the key configuration saved before the new
        /// hero is written.
        /// </summary>
        private void HeroCreate()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                KeyConfig.clearHotkeys();
                
                if (loginScreen.isOffline())
                {
                    int profile = loginScreen.getProfile();
                    Player player = heroScreen.getPlayer();
                    
                    if (player != null)
                    {
                        // Offline, the hero from the hero screen goes to
                        // users/profile<N>.herodata. On success the made-up herocreate reply hides
                        // the hero screen and loads the new hero.
                        DataSave(DataType.KeyConfig);
                        if (Singletons.writeData("users/profile" + profile + ".herodata", player.toXMLTree()))
                        {
                            handleHeroCreateEvent(new XMLTree("<msg id=\"herocreate\"/>"));
                        }
                        else
                        {
                            showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Hero creation failed due to a file system error."), "HERO_CREATE_ERROR");
                        }
                    }
                }
                else
                {
                    // Online, the hero's XML is sent with a checksum.
                    Player player = heroScreen.getPlayer();
                    
                    if (player != null)
                    {
                        DataSave(DataType.KeyConfig);
                        XMLTree heroData = player.toXMLTree();
                        if (Singletons.createChecksum(heroData))
                        {
                            socket.sendMessage("herocreate", null, heroData.ToString());
                        }
                    } else {
                        // If the hero screen yields no hero online, the flag is set and the
                        // account delete request goes out with cheater=true.
                        cheaterDetected = true;
                        UserDelete();
                    }
                }
            }
        }

        /// <summary>
        /// On success the hero screen closes and HeroLoad fetches the stored hero, so play starts
        /// from the saved copy.
        /// </summary>
        private void handleHeroCreateEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "HERO_CREATE_ERROR");
            }
            else
            {
                heroScreen.setVisible(false);
                HeroLoad();
            }
        }

        /// <summary>
        /// Requires ReadyToPlay. Offline, it deletes the profile's hero file and on success replays
        /// a herodelete reply. Online, it sends herodelete, marked as cheater when the flag is set.
        /// </summary>
        private void HeroDelete()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (loginScreen.isOffline())
                {
                    int profile = loginScreen.getProfile();
                    if (FileManager.deleteFile("users/profile" + profile + ".herodata"))
                    {
                        handleHeroDeleteEvent(new XMLTree("<msg id=\"herodelete\"/>"));
                    }
                    else
                    {
                        showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Hero deletion failed due to a file system error."), "HERO_DELETE_ERROR");
                    }
                }
                else
                {
                    if (cheaterDetected) {
                        string[,] args = { 
                        {"cheater", "true"}, 
                        };
                        socket.sendMessage("herodelete", args);
                    } else {
                        socket.sendMessage("herodelete");
                    }
                }
            }
        }

        /// <summary>
        /// Scoring depends on which screen is visible; in every success case, statistics and
        /// singletons are then reset and saved. A cheat-triggered delete from the game screen
        /// matches neither screen and only resets.
        /// </summary>
        private void handleHeroDeleteEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "HERO_DELETE_ERROR");
            }
            else
            {
                // A dead hero gets the burial message, whose HERO_DELETED action shows highscores.
                // Its score is offered to the local list, which is saved only when add returns
                // true, and online it is also sent to the server.
                if (deathScreen.isVisible())
                {
                    showErrorDialog(Localization.getString(StrCat.GUIPops, "%s is now properly buried at the shrine of the forgotten heroes and %s should not haunt us anymore.", Singletons.player.getName(), Localization.getPronounString(Pronoun.He)), "HERO_DELETED");
                    if (Highscores.add(Singletons.player.getName(), Statistics.get(global::Rogue.Statistic.TURNS_PLAYED), Singletons.player.getScore(), Singletons.player.isFemale()))
                    {
                        DataSave(DataType.Highscores);
                    }
                    if (!loginScreen.isOffline())
                    {
                        HighscoreAdd(Singletons.player.getName(), Statistics.get(global::Rogue.Statistic.TURNS_PLAYED), Singletons.player.getScore(), Singletons.player.isFemale());
                    }
                }
                else if (kingScreen.isVisible())
                {
                    // On the king screen, a casual hero keeps its own score and any other hero is
                    // entered with 1000000000.
                    int score = Singletons.player.isCasual() ? Singletons.player.getScore() : 1000000000;

                    if (Highscores.add(Singletons.player.getName(), Statistics.get(global::Rogue.Statistic.TURNS_PLAYED), score, Singletons.player.isFemale()))
                    {
                        DataSave(DataType.Highscores);
                    }
                    if (!loginScreen.isOffline())
                    {
                        HighscoreAdd(Singletons.player.getName(), Statistics.get(global::Rogue.Statistic.TURNS_PLAYED), score, Singletons.player.isFemale());
                    }
                    // After the crowned hero is recorded, the king screen gives way to hero
                    // selection.
                    kingScreen.setVisible(false);
                    heroScreen.setVisible(true);
                }
                // The stores are reset and saved here, so the next hero starts with fresh
                // statistics and singletons.
                Statistics.initialize();
                DataSave(DataType.Statistics);
                Singletons.initialize();
                DataSave(DataType.Singletons);
            }
        }

        /// <summary>
        /// Saves the loaded hero. saveAll first saves singletons, achievements, key config and
        /// statistics, but not highscores. ignoreAck true means no reply is wanted: offline no
        /// reply is replayed, and online the flag is sent to the server.
        /// </summary>
        private void HeroSave(bool saveAll = true, bool ignoreAck = true)
        {
            string name = Singletons.player.getName();
            
            // Bracketed names such as "[DungeonTester]" are never saved.
            if (name.StartsWith("[") && name.EndsWith("]"))
            {
                return;
            }
            
            if (mainState == MainState.ReadyToPlay)
            {
                if (saveAll)
                {
                    DataSave(DataType.Singletons);
                    DataSave(DataType.Achievements);
                    DataSave(DataType.KeyConfig);
                    DataSave(DataType.Statistics);
                }

                XMLTree heroData = Singletons.player.toXMLTree();
                
                // While cheaterDetected is set, the hero itself is not written, although the
                // blocks above still are.
                if (heroData != null && !cheaterDetected)
                {
                    if (loginScreen.isOffline())
                    {
                        int profile = loginScreen.getProfile();
                        
                        if (Singletons.writeData("users/profile" + profile + ".herodata", heroData))
                        {
                            if (!ignoreAck)
                            {
                                handleHeroSaveEvent(new XMLTree("<msg id=\"herosave\"/>"));
                            }
                        }
                        else
                        {
                            showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Hero saving failed due to a file system error."), "HERO_SAVE_ERROR");
                        }
                    }
                    else
                    {
                        // Online, the hero XML gets a checksum before it is sent.
                        if (Singletons.createChecksum(heroData))
                        {
                            string[,] args = { {"ignoreack", null} };
                            // bool.ToString gives "True" or "False", and that text is the value of
                            // the "ignoreack" argument.
                            args[0, 1] = ignoreAck.ToString();
                            
                            socket.sendMessage("herosave", args, heroData.ToString());
                        }
                    }
                }
                
                // The load icon shows for 2000 on every call in ReadyToPlay, whether or not the
                // hero was written.
                Singletons.loadIconAnim.showLoadIcon(2000);
            }
        }        
        
        /// <summary>
        /// Chooses what follows a hero-save reply: an error dialog; logout, when the user asked for
        /// it or a quit is pending with a live socket; the other-session message; or otherwise
        /// crown or reload the hero.
        /// </summary>
        private void handleHeroSaveEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "HERO_SAVE_ERROR");
            }
            else if (logoutPressed || (windowClosing && socket != null && socket.isConnected()))
            {
                //  ***********
                // * LOGOUT *
                //  ***********
                
                setBackground(Background.LoginScreen);

                // In the logout branch every screen is hidden before seslogout is sent, so only
                // the login background remains until the disconnect shows the login screen.
                termsScreen.setVisible(false);
                heroScreen.setVisible(false);
                gameScreen.setVisible(false);
                kingScreen.setVisible(false);
                menuScreen.setVisible(false);
                deathScreen.setVisible(false);
                configScreen.setVisible(false);
                retireScreen.setVisible(false);
                accountScreen.setVisible(false);
                passwordScreen.setVisible(false);
                
                SesLogout();
            }
            else if (sessionExiting)
            {
                // The flag is consumed here, so only the save it started leads to this message.
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Disconnected by the server due to another session."), "LOGIN_ERROR");
                sessionExiting = false;
                SesLogout();
            }
            else
            {
                //  **********
                // * UPDATE *
                //  **********

                if (Singletons.player != null && Singletons.player.isCompleted(Player.GameEvent.GAME_OVER))
                {
                    // After game over, a non-casual hero is crowned on the server; a casual hero
                    // gets no further request.
                    if (!Singletons.player.isCasual())
                    {
                        HeroCrown();
                    }
                }
                else
                {
                    // Any other acknowledged save reloads the hero from storage, which routes to
                    // game, death, king or hero screen by its stored state.
                    HeroLoad();
                }
            }
        }

        /// <summary>
        /// Requires ReadyToPlay. Offline results are wrapped in the same &lt;msg id="heroload"&gt;
        /// shape as a server reply, so one handler serves both paths.
        /// </summary>
        private void HeroLoad()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (loginScreen.isOffline())
                {
                    int profile = loginScreen.getProfile();
                    
                    // A missing hero file becomes an empty <hero/>. Having no name, it leads
                    // handleHeroLoadEvent to the hero creation screen.
                    if (FileManager.fileExists("users/profile" + profile + ".herodata"))
                    {
                        XMLTree heroData = Singletons.readData("users/profile" + profile + ".herodata");
                        if (heroData != null)
                        {
                            // A file that exists but cannot be read shows the HERO_LOAD_ERROR
                            // dialog instead.
                            handleHeroLoadEvent(new XMLTree("<msg id=\"heroload\">" + heroData.ToString() + "</msg>"));
                        }
                        else
                        {
                            showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Hero loading failed due to a file system error."), "HERO_LOAD_ERROR");
                        }
                    }
                    else
                    {
                        handleHeroLoadEvent(new XMLTree("<msg id=\"heroload\"><hero/></msg>"));
                    }
                }
                else
                {
                    // Online, the server replies with heroload, which the dispatcher routes to
                    // handleHeroLoadEvent.
                    socket.sendMessage("heroload");
                }
            }
        }

        /// <summary>
        /// Builds the player from the reply and picks the next screen. The king and queen
        /// attributes are removed from the hero node before the player is built and the checksum
        /// checked, so they are not part of the hero data.
        /// </summary>
        private void handleHeroLoadEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                showErrorDialog(error, "HERO_LOAD_ERROR");
            }
            else if (data.getRoot().getChild() != null)
            {
                loginScreen.setVisible(false);
                
                XMLNode hero = data.getRoot().getChild();
                string king = hero.removeAttribute("king");
                string queen = hero.removeAttribute("queen");

                if (hero.getAttribute("name") != null)
                {
                    // A hero without a health attribute keeps hp at 0 and therefore lands on the
                    // death screen.
                    int hp = 0;
                    
                    if (hero.getAttribute("health") != null)
                    {
                        hp = hero.getIntAttribute("health");
                    }
                    
                    // The player is built before the checksum check, so a failed check still has a
                    // player for HeroDelete's handler to use.
                    Singletons.player = new Player(hero);
                    
                    // The king is created once per reset, starting with the mainQuestPhase1
                    // dialogue. Later loads reuse it.
                    if (Singletons.king == null)
                    {
                        Singletons.king = new King();
                        Singletons.king.setDialogue(new Dialogue("mainQuestPhase1"));
                    }
                    
                    // A checksum mismatch sets the cheater flag and deletes the hero, taking the
                    // cheater path described for cheaterDetected.
                    if (!Singletons.verifyChecksum(new XMLTree(hero)))
                    {
                        cheaterDetected = true;
                        HeroDelete();
                    }
                    else if (hp <= 0)
                    {   // demise
                        // The checks run in order: checksum, then health, then game-over state;
                        // only a living, unfinished hero enters play.
                        deathScreen.setVisible(true);
                    }
                    else if (Singletons.player.isCompleted(Player.GameEvent.GAME_OVER))
                    {   // all done
                        kingScreen.setVisible(true);
                    }
                    else
                    {
                        gameScreen.enterGame();
                        gameScreen.setVisible(true);
                        showTipOfTheDay();

                        // When the server named a ruler, the town crier announces them. For
                        // example, only queen="X" makes the king female and named X; if both are
                        // present, the king's name is used.
                        if (king != null || queen != null)
                        {
                            Singletons.king.setFemale(queen != null);
                            Singletons.king.setName(king != null ? king : queen);

                            string chatPrefix = Localization.getString(StrCat.ChatStrings, "Town crier:") + "$7 ";
                            Singletons.combatLog.println(chatPrefix + Localization.getString(StrCat.ChatStrings, "All hail %s!", Singletons.king.getLocalizedName()), false);
                        }
                    }
                }
                else
                {
                    heroScreen.setVisible(true);
                }
            }
            else
            {
                // A reply with no hero child is shown as an unknown server error.
                showErrorDialog(Localization.getString(StrCat.ErrorStrings, "Unknown server error!"), "HERO_LOAD_ERROR");
            }
        }	

        /// <summary>
        /// Online only and requires ReadyToPlay. The hero's sex is sent as "True" or "False" in the
        /// "female" argument.
        /// </summary>
        private void HeroCrown()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (!loginScreen.isOffline())
                {
                    string[,] args = { {"female", null} };
                    args[0, 1] = Singletons.player.isFemale().ToString();
                    
                    socket.sendMessage("herocrown", args);
                }
            }
        }

        private void handleHeroCrownEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            // Only errors produce a dialog, with HERO_CROWN_ERROR, whose action disconnects.
            if (error != null)
            {
                showErrorDialog(error, "HERO_CROWN_ERROR");
            }
        }

        /// <summary>
        /// Online only. A request goes out only if more than 10000 passed since
        /// Highscores.getUpdateTime. For example, updated at 50000, a call at 58000 sends nothing
        /// and one at 60001 sends.
        /// </summary>
        private void HighscoreList()
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (!loginScreen.isOffline())
                {
                    if (Sequencer.getCurrentTime() - Highscores.getUpdateTime() > 10 * 1000)
                    {
                        socket.sendMessage("highscorelist");
                    }
                }
            }
        }

        /// <summary>
        /// An error is only logged. Success replaces the highscore list and refreshes the highscore
        /// window.
        /// </summary>
        private void handleHighscoreListEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                Debugger.debug("ERROR: Failed to load highscores.");
            }
            else
            {
                Highscores.fromXMLNode(data.getRoot().getChild());
                Singletons.highscoreWindow.updateHighscores();
            }
        }

        /// <summary>
        /// Sends the entry with turns, score and sex as text. It does not check mainState or the
        /// socket, so callers invoke it only online. The dispatcher has no branch for a
        /// highscoreadd reply.
        /// </summary>
        private void HighscoreAdd(string name, int turns, int score, bool female)
        {
            string[,] args = { 
            {"name", name}, 
            {"turns", turns.ToString()}, 
            {"score", score.ToString()},
            {"female", null}
            };
            // bool.ToString gives "True" or "False" for the "female" argument.
            args[3, 1] = female.ToString();
            
            socket.sendMessage("highscoreadd", args);
        }

        private void printTutorial(Tutorial tutorial, string name)
        {
            // Completed tutorials print plainly; incomplete ones get the $1 markup prefix.
            if (Achievements.isCompleted(tutorial))
            {
                Singletons.combatLog.println("- " + Localization.getString(StrCat.TutorialNames, name), false);
            }
            else
            {
                Singletons.combatLog.println("$1- " + Localization.getString(StrCat.TutorialNames, name), false);
            }
        }

        private void showTipOfTheDay()
        {
            // Five tips, with $7 and $0 markup around key names. One is picked below at random.
            string[] tips = {
                Localization.getString(StrCat.RogueTips, "Press %s and type %s to view some basic info.", "$7[G]$0", "$7/help$0"),
                Localization.getString(StrCat.RogueTips, "Hover mouse over your abilities to see how they function."),
                Localization.getString(StrCat.RogueTips, "Boulders can be pushed over entrances to clear a dungeon."),
                Localization.getString(StrCat.RogueTips, "There are hidden menus behind the keys %s, %s, %s and %s.", "$7[F1]$0", "$7[F2]$0", "$7[F3]$0", "$7[F4]$0"),
                Localization.getString(StrCat.RogueTips, "There is a game manual behind F1 key (or Info + D-pad Up).")
            };

            string chatPrefix = "$6" + Localization.getString(StrCat.RogueTips, "Tip of the day:") + "$0 ";
            // RNG.random is given the array length, and its result is used as the index into the
            // five tips.
            Singletons.combatLog.println(chatPrefix + tips[RNG.random(tips.Length)], false);
        }

        /// <summary>
        /// Handles a chat line. Local slash commands are checked first and most return without
        /// sending anything. Lines that reach the end are broadcast online, at most one every two
        /// seconds.
        /// </summary>
        private void Broadcast(string message)
        {
            if (mainState == MainState.ReadyToPlay)
            {
                if (message != null)
                {
                    // The command words are localized strings, so the comparisons below match the
                    // translated forms.
                    string searches = Localization.getString(StrCat.ChatStrings, "/search");
                    string score = Localization.getString(StrCat.ChatStrings, "/score");
                    string sort = Localization.getString(StrCat.ChatStrings, "/sort");
                    string dog = Localization.getString(StrCat.ChatStrings, "/dog");
                    string resetdog = Localization.getString(StrCat.ChatStrings, "/resetdog");
                    string skipnull = Localization.getString(StrCat.ChatStrings, "/skipnull");
                    string mrgsteam = Localization.getString(StrCat.ChatStrings, "/mrgsteam");
                    string presteam = Localization.getString(StrCat.ChatStrings, "/presteam");
                    string gamepad = Localization.getString(StrCat.ChatStrings, "/gamepad");

                    // The help lists six commands; /mrgsteam, /presteam and /gamepad are left out
                    // of it.
                    if (message.CompareTo("/?") == 0 || message.CompareTo("/help") == 0)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "You can view and change key bindings in the main menu %s.", "$7[Escape]$0"), false);
                        Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Commands:") + "$7 " + searches + ", " + score + ", " + sort + ", " + dog + ", " + resetdog + ", " + skipnull, false);
                        return;
                    }
                    else if (message.StartsWith(searches))
                    {
                        // StartsWith matches the command followed by an argument. The bare command
                        // prints usage; with an argument, filterTokenFromMessage must yield
                        // exactly one token.
                        if (message.Trim().CompareTo(searches) == 0)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Type %s to set the number of search attempts (using values 1 through 6).", "$7" + searches + " X$0"), false);
                        }
                        else
                        {
                            // "/search 4" yields "4". "/search 4 5" yields null, and then nothing
                            // is printed.
                            string token = filterTokenFromMessage(message);                        
                            if (token != null)
                            {
                                try {
                                    int searchAmount = int.Parse(token);
                                    // Only 1 through 6 are stored and saved. For example, 7 prints
                                    // usage, and a non-number such as "x" throws from int.Parse
                                    // into the catch, which prints usage too.
                                    if (searchAmount >= 1 && searchAmount <= 6) {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Search attempts has been set to %d.", searchAmount), false);
                                        KeyConfig.setSearches(searchAmount);
                                        DataSave(DataType.KeyConfig);
                                    } else {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Type %s to set the number of search attempts (using values 1 through 6).", "$7" + searches + " X$0"), false);
                                    }
                                } catch {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Type %s to set the number of search attempts (using values 1 through 6).", "$7" + searches + " X$0"), false);
                                }
                            }
                        }
                        return;
                    }
                    else if (message.CompareTo(score) == 0)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Your current score is %d.", Singletons.player.getScore()) + " " + Localization.getString(StrCat.ChatStrings, "Turns elapsed: %d.", Statistics.get(global::Rogue.Statistic.TURNS_PLAYED)), false);
                        return;
                    }
                    else if (message.CompareTo(sort) == 0)
                    {
                        // Flips vertical sorting, saves the key configuration, and then reports
                        // the new state.
                        KeyConfig.setVerticalSort(!KeyConfig.isVerticalSort());
                        DataSave(DataType.KeyConfig);
                        if (KeyConfig.isVerticalSort())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Items are now sorted vertically."), false);
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Items are now sorted horizontally."), false);
                        }
                        return;
                    }
                    else if (message.CompareTo(dog) == 0)
                    {
                        // Lists every tutorial, marking unfinished ones through printTutorial,
                        // then notes the Shift shortcut and records that the list was viewed.
                        printTutorial(Tutorial.INTRODUCTION_1, "Introduction 1");
                        printTutorial(Tutorial.INTRODUCTION_2, "Introduction 2");
                        printTutorial(Tutorial.MOVE_BUTTONS, "Move Buttons");
                        printTutorial(Tutorial.BASIC_ATTACK, "Basic Attack");
                        printTutorial(Tutorial.USE_BUTTON, "Use Button");
                        printTutorial(Tutorial.LOOT_BUTTON, "Loot Button");
                        printTutorial(Tutorial.REST_BUTTON, "Rest Button");
                        printTutorial(Tutorial.SATIATED_REST, "Satiated Rest");
                        printTutorial(Tutorial.EQUIP_BUTTON, "Equip Button");
                        printTutorial(Tutorial.OFFHAND_EQUIP, "Offhand Equip");
                        printTutorial(Tutorial.MOUSE_EQUIP, "Mouse Equip");
                        printTutorial(Tutorial.DROP_BUTTON, "Drop Button");
                        printTutorial(Tutorial.THROW_BUTTON, "Throw Button");
                        printTutorial(Tutorial.ATTACK_BUTTON, "Attack Button");
                        printTutorial(Tutorial.REARM_BUTTON, "Rearm Button");
                        printTutorial(Tutorial.USE_ENTRANCES, "Use Entrances");
                        printTutorial(Tutorial.TALENT_GAIN_1, "Talent Gain 1");
                        printTutorial(Tutorial.TALENT_GAIN_2, "Talent Gain 2");
                        printTutorial(Tutorial.USE_TALENTS, "Use Talents");
                        printTutorial(Tutorial.CAST_SPELLS, "Cast Spells");
                        printTutorial(Tutorial.BIND_HOTKEYS, "Bind Hotkeys");
                        printTutorial(Tutorial.ORDER_BUTTON, "Order Button");
                        printTutorial(Tutorial.TRAVEL_BUTTON, "Travel Button");
                        printTutorial(Tutorial.SEARCH_BUTTON, "Search Button");
                        printTutorial(Tutorial.JUMP_BUTTON, "Jump Button");
                        printTutorial(Tutorial.LOOK_BUTTON, "Look Button");
                        printTutorial(Tutorial.SORT_BUTTON, "Sort Button");
                        printTutorial(Tutorial.GAIN_HERITAGE, "Gain Heritage");
                        Singletons.combatLog.println(Localization.getString(StrCat.TutorialDescs, "Press and hold %s to view all tutorial entries.", "$7[Shift]$0"), false);
                        Achievements.checkInterfaceDog();
                        return;
                    }
                    else if (message.CompareTo(resetdog) == 0)
                    {
                        // Tutorials can be reset only while the game screen is visible.
                        if (gameScreen.isVisible())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Tutorial dog is ready to guide you once more."), false);
                            Achievements.resetTutorials();
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Tutorial dog can only be reset while in dungeon."), false);
                        }
                        return;
                    }
                    else if (message.CompareTo(skipnull) == 0)
                    {
                        // The printed line describes the state being switched to: when null
                        // strings were skipped, they are now printed.
                        if (KeyConfig.skipNull())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Null strings are now printed on the log."), false);
                            KeyConfig.setSkipNull(false);
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Null strings are no longer printed on the log."), false);
                            KeyConfig.setSkipNull(true);
                        }
                        DataSave(DataType.KeyConfig);
                        return;
                    }
                    else if (message.CompareTo(mrgsteam) == 0)
                    {
                        // Merges achievements into the Steam ones and returns without sending
                        // anything.
                        Achievements.mergeSteamAchievements();
                        return;
                    }
                    else if (message.StartsWith(presteam))
                    {
                        // Splits on single spaces. Token 1 is the username, and tokens 2 onward
                        // are rejoined with spaces into the password, so spaces inside it survive.
                        // For example, "/presteam bob my pass" gives "bob" and "my pass".
                        string[] args = message.Split(' ');

                        // With fewer than three tokens nothing is sent.
                        if (args != null && args.Length >= 3)
                        {
                            string password = args[2];

                            for (int i = 3; i < args.Length; i++)
                            {
                                password += " " + args[i];
                            }

                            OldDataList(args[1], password);
                        }
                        return;
                    }
                    else if (message.CompareTo(gamepad) == 0)
                    {
                        // Calibration runs only in the game with a Custom gamepad type. The 26
                        // prompts are passed in the order the sequencer asks for them.
                        if (Singletons.gameScreen.isVisible() && sequencer.getGamepadType() == GamepadType.Custom)
                        {
                            string[] hints = {
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the left trigger (L2)..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the right trigger (R2)..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the left bumper (L1)..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the right bumper (R1)..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the arrow pad up button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the arrow pad right button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the arrow pad down button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the arrow pad left button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the left stick up..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the left stick right..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the left stick down..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the left stick left..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the left stick button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the right stick up..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the right stick right..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the right stick down..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Push the right stick left..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the right stick button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the button pad top button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the button pad right button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the button pad bottom button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the button pad left button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the touchpad or system button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press the options button..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press okay to save or [Escape] to cancel..."),
                                        "\n" + Localization.getString(StrCat.GUIPops, "Press okay to calibrate or [Escape] to cancel.")
                                };

                            sequencer.calibrateGamepad(Singletons.gameScreen.getFocusTarget(false), hints);
                        }
                        return;
                    }
                    else if (message.CompareTo(Localization.getString(StrCat.Achievements, "I love pink")) == 0)
                    {
                        if (!Achievements.isCompleted(Heritage.THE_PINK_ORDER, false))
                        {
                            // This needs the pink-shirt hero with nothing in the armour slot, and
                            // only while THE_PINK_ORDER is incomplete.
                            if (Singletons.player.isPinkShirt() && Singletons.player.getEquippedItem(Equipment.ARMOUR) == null)
                            {
                                // The pink shirt encounter runs, and the area view is repainted.
                                // Like the other phrase branches, this one does not return, so the
                                // phrase also goes out as chat.
                                Actions.handleShirtEncounter(ShirtColor.Pink);
                                Singletons.areaAnim.repaint();
                            }
                        }
                    }
                    else if (message.CompareTo(Localization.getString(StrCat.Achievements, "Everything in life is luck")) == 0)
                    {
                        // Non-casual heroes only: the phrase advances TRUMP_GOALS from exactly 4
                        // to 5, and any other value is left as it is.
                        if (!Singletons.player.isCasual())
                        {
                            if (Statistics.get(global::Rogue.Statistic.TRUMP_GOALS) == 4)
                            {
                                Statistics.set(global::Rogue.Statistic.TRUMP_GOALS, 5);
                            }
                        }
                    }
                    else if (message.CompareTo(Localization.getString(StrCat.Achievements, "I offer my dungeon to you")) == 0)
                    {
                        // Requires a non-casual hero at exactly level 20, with no saint spawned
                        // and ROAD_TO_HELL incomplete.
                        if (!Singletons.player.isCasual())
                        {
                            if (Singletons.player.getLevel() == 20)
                            {
                                if (Statistics.get(global::Rogue.Statistic.SAINTS_SPAWNED) == 0 && !Achievements.isCompleted(Challenge.ROAD_TO_HELL))
                                {
                                    // Proceeds only when no troll has spawned or WHOS_TROLLING is
                                    // complete. The troll branch below mirrors this check, so
                                    // neither encounter starts while the other is active.
                                    if (Statistics.get(global::Rogue.Statistic.TROLLS_SPAWNED) == 0 || Achievements.isCompleted(Challenge.WHOS_TROLLING))
                                    {
                                        Statistics.set(global::Rogue.Statistic.SAINTS_KILLED, 0);
                                        Statistics.inc(global::Rogue.Statistic.SAINTS_SPAWNED, 1);
                                        GameLogic.skipTurn();
                                    }
                                }
                            }
                        }
                    }
                    else if (message.CompareTo(Localization.getString(StrCat.Achievements, "I'm over 9 inches")) == 0)
                    {
                        if (!Singletons.player.isCasual())
                        {
                            // The troll encounter needs a non-casual hero of level 18 or more, no
                            // troll spawned and WHOS_TROLLING incomplete, the "Third Leg of the
                            // Imp" item, and no active saint encounter.
                            if (Singletons.player.getLevel() >= 18)
                            {
                                if (Statistics.get(global::Rogue.Statistic.TROLLS_SPAWNED) == 0 && !Achievements.isCompleted(Challenge.WHOS_TROLLING))
                                {
                                    if (Singletons.player.getItemArray().contains("Third Leg of the Imp"))
                                    {
                                        if (Statistics.get(global::Rogue.Statistic.SAINTS_SPAWNED) == 0 || Achievements.isCompleted(Challenge.ROAD_TO_HELL))
                                        {
                                            // Removes every copy of the item, one per pass, until
                                            // contains reports none.
                                            do
                                            {
                                                Singletons.player.getItemArray().removeItem(Singletons.player.getItemArray().getFirstItem("Third Leg of the Imp", false));
                                            } while (Singletons.player.getItemArray().contains("Third Leg of the Imp"));
                                            
                                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "Third leg starts to wiggle and it attempts to fill your every orifice before exploding to pieces."), false);
                                            ParticleEffects.showPrefab(Singletons.player.getX(), Singletons.player.getY(), 0, PrefabColor.Disease, PrefabEffect.Blast);
                                            
                                            // Only the first status effect the hero is not immune
                                            // to is applied, all with arguments 12 and 5. For
                                            // example, a hero immune to blindness and confusion is
                                            // polymorphed.
                                            if (!Singletons.player.isImmuneToBlind())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.BLINDED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToConfusion())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.CONFUSED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToPolymorph())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.POLYMORPHED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToFear())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.AFRAID, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToCharm())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.CHARMED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToFrost())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.CHILLED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToShock())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.SHOCKED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToParalysis())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.PARALYSED, 12, 5, null, false);
                                            }
                                            else if (!Singletons.player.isImmuneToStun())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.STUNNED, 12, 5, null, false);
                                            }

                                            // Deafened and silenced are applied on their own,
                                            // outside the chain above, unless the hero is immune
                                            // to them.
                                            if (!Singletons.player.isImmuneToDeafen())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.DEAFENED, 12, 5, null, false);
                                            }

                                            if (!Singletons.player.isImmuneToSilence())
                                            {
                                                Singletons.player.getEffects().addStatusEffect(Effects.SILENCED, 12, 5, null, false);
                                            }

                                            // Resets the troll kill count and records the spawn,
                                            // then skipping a turn lets the game react.
                                            Statistics.set(global::Rogue.Statistic.TROLLS_KILLED, 0);
                                            Statistics.inc(global::Rogue.Statistic.TROLLS_SPAWNED, 1);
                                            GameLogic.skipTurn();
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (UnityEngine.Application.isEditor || Singletons.player.getName().CompareTo("[DungeonTester]") == 0)
                    {
                        // In the editor or for the test hero, debug commands are tried. A handled
                        // command returns, and any other line falls through to the broadcast
                        // below.
                        if (Tester.handleDebugCommand(message))
                        {
                            return;
                        }
                    }
                    
                    // Online only. Sends when more than 2000 ms passed since the last send. For
                    // example, last send at 10000 and now 11500 prints the wait notice, while
                    // 12001 sends.
                    if (!loginScreen.isOffline() && socket != null)
                    {
                        long time = Sequencer.getCurrentTime();
                        // lastBroadcastTime changes only on a real send, so a refused line does
                        // not restart the wait.
                        if (time > lastBroadcastTime + 2 * 1000){
                            lastBroadcastTime = time;

                            // The title argument is included only when the hero has one; both
                            // forms send the message and the hero's level.
                            if (Singletons.player.getTitle() != null) {
                                // The message is entity-encoded here and escaped again by
                                // sendMessage. The receiver uses XMLTree.parseEntities once on the
                                // "message" attribute.
                                string[,] args = { 
                                {"message", XMLTree.addEntities(message)}, 
                                {"title", Singletons.player.getTitle()}, 
                                {"level", Singletons.player.getLevel().ToString()}
                                };
                                socket.sendMessage("broadcast", args);
                            } else {
                                string[,] args = { 
                                {"message", XMLTree.addEntities(message)},
                                {"level", Singletons.player.getLevel().ToString()}
                                };
                                socket.sendMessage("broadcast", args);
                            }
                        } else {
                            // The wait notice goes only to the local log, with the server prefix.
                            string chatPrefix = "$5" + Localization.getString(StrCat.ChatStrings, "Server:") + "$1";
                            Singletons.combatLog.println(Localization.getString(StrCat.ChatStrings, "%s You have to wait two seconds before sending another message.", chatPrefix), true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows a chat line from the server. An error reply is printed with the server prefix;
        /// otherwise the entity-decoded message is printed with its speaker.
        /// </summary>
        private void handleBroadcastEvent(XMLTree data)
        {
            string error = data.getRoot().getAttribute("error");
            if (error != null)
            {
                string chatPrefix = "$5" + Localization.getString(StrCat.ChatStrings, "Server:") + "$1";
                Singletons.combatLog.println(chatPrefix + " " + error, true);
            }
            else
            {
                string message = XMLTree.parseEntities(data.getRoot().getAttribute("message"));
                string source = data.getRoot().getAttribute("source");
                string title = data.getRoot().getAttribute("title");
                bool admin = data.getRoot().getBooleanAttribute("admin");
                bool crier = data.getRoot().getBooleanAttribute("crier");

                // A line missing its message or source is dropped, and so is any line arriving
                // while no hero is loaded.
                if (message != null && source != null && Singletons.player != null)
                {
                    // The speaker label is the source name, followed by the title when one is
                    // given.
                    string name = source != null ? source : "";
                    if (title != null) {
                        name += " " + title;
                    }

                    // Admin lines get the admin prefix and are checked for the lightning sentence.
                    if (admin)
                    {
                        string chatPrefix = "$5" + Localization.getString(StrCat.ChatStrings, "Admin:") + "$7 ";
                        Singletons.combatLog.println(chatPrefix + message, true);

                        if (message.EndsWith("is struck by a bolt of lightning."))
                        {
                            // The first word of the message is taken as the struck player's name.
                            // When it equals this hero's name, the hero dies instantly and the
                            // view repaints.
                            string playerName = message.Substring(0, message.IndexOf(" "));
                            if (playerName != null && playerName.CompareTo(Singletons.player.getName()) == 0)
                            {
                                Singletons.player.killInstantly(null);
                                Singletons.areaAnim.repaint();
                            }
                        }
                    }
                    else
                    {
                        // Town crier lines have no colour prefix, this hero's own lines use $6,
                        // and everyone else's use $3.
                        if (crier) {
                            Singletons.combatLog.println(name + ":$7 " + message, true);
                        } else if (source.CompareTo(Singletons.player.getName()) == 0) {
                            Singletons.combatLog.println("$6" + name + ":$7 " + message, true);
                        } else {
                            Singletons.combatLog.println("$3" + name + ":$7 " + message, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the second space-separated word only when the message has exactly two, such as
        /// "4" from "/search 4". It returns null for a null message or any other word count.
        /// </summary>
        private string filterTokenFromMessage(string message)
        {
            if (message != null)
            {
                string[] tokens = message.Split(' ');
                
                if (tokens != null && tokens.Length == 2)
                {
                    return tokens[1];
                }
            }

            return null;
        }

        // #########################
        // LEGACY DATA CONVERSION
        // #########################

        private void OldDataList(string username, string password)
        {
            // Requires ReadyToPlay, and skips the request once THE_OLD_FART is set in Steam. When
            // Steam is not running that check reads false, so the request is sent.
            if (mainState == MainState.ReadyToPlay)
            {
                if (!getAchievement("THE_OLD_FART")) {
                    // The password is hashed once, without any session id, before it is sent with
                    // the username.
                    string[,] args = { {"username", username}, {"password", SecureHash.createHash(password)} };
                    
                    socket.sendMessage("olddatalist", args);
                }
            }
        }

        private void handleOldDataListEvent(XMLTree data)
        {
            // The reply body is split on newlines, and the lines are handed to the pre-Steam
            // achievement merge. The reply is not checked for an error attribute.
            Achievements.mergePreSteamAchievements(data.getRoot().getData().Split(new char[]{'\n'}));
        }
    }
}
