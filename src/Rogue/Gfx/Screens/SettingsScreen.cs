/*
 * Provides the game's settings screen and the startup code that loads, validates and applies the
 * stored settings. The static initialize reads settings.xml into a static XML tree, checks each
 * value, and rewrites the file whenever a value had to be corrected. It then sets the volumes,
 * gamepad type, display mode and the logical layout size in AnimObject. The screen instance shares
 * that tree: setVisible(true) copies the stored values into the widgets, and handleInputEvent
 * enables the save button only while a widget differs from the tree. saveSettings writes the tree
 * back and either restarts the game or reloads the screen, so initialize has to run before the
 * screen is shown, saved or asked for the default user.
 */
namespace Rogue.Gfx.Screens {
	using System;
	using System.Collections.Generic;
	using Jaldalin;
	using Jaldalin.Gfx;
	using Jaldalin.Gfx.Anims;
	using Jaldalin.Utils;
	using Jaldalin.XML;
	using UnityEngine;
	using Rogue.Gfx.Anims;
	
	/// <summary>
	/// The screen registers itself as the input listener of every interactive widget, so all their
	/// events arrive in handleInputEvent and are told apart by comparing the event source against
	/// the fields below.
	/// </summary>
	public class SettingsScreen : LayerAnim, InputListener {
		private const int MIN_VOLUME = 0;
		private const int MAX_VOLUME = 10;
		private const int MIN_WIDTH = 1280;
		private const int MIN_HEIGHT = 720;
		
		/// <summary>
		/// Event ids compared against e.getID() in handleInputEvent; only these values are acted
		/// on.
		/// </summary>
		private const int KEY_PRESSED = 1;
		private const int KEY_REPEATED = 3;
		private const int POINTER_ENTER = 7;
		private const int POINTER_EXIT = 8;
		private const int INPUT_TEXT_CHANGED = 17;
		private const int INPUT_SIZE_CHANGED = 18;
		private const int KEY_TYPED = 20;
		
		/// <summary>
		/// Index in resolutionSelect whose label matched the stored screen size when the screen was
		/// last shown, or -1 if none matched. A difference from the current selection counts as a
		/// resolution change, which forces a restart on save.
		/// </summary>
		private int resolutionIndex;
		/// <summary>
		/// Kept parallel to the select's label list, entry for entry, so a selected index maps
		/// straight back to a Resolution in saveSettings.
		/// </summary>
		private List<Resolution> resolutionList;
		private InputAnim accountInput;
		private RangeAnim soundVolumeRange;
		private RangeAnim musicVolumeRange;
		private SelectAnim resolutionSelect;
		private CheckBoxAnim windowedBox;
		private CheckBoxAnim gamepadBox;
		private ButtonAnim saveButton;
		private ButtonAnim returnButton;
		/// <summary>
		/// Static so that initialize, getDefaultUser and the screen instance all read and write the
		/// same tree; it stays null until initialize runs.
		/// </summary>
		private static XMLTree settings;
		
		public SettingsScreen(string version) : base("SettingsScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft) {
			setVisible(false);
			// Stays -1 until setVisible(true) finds the stored size among the labels.
			resolutionIndex = -1;
			resolutionList = new List<Resolution>();
			ImageAnim titleImage = new ImageAnim("TitleImage", ImageDefines.getScreenTitles(), 0, -360, 1, 10, Align.Center);
			titleImage.setImageIndex(2, 0, 0);
			addChild(titleImage);
			
			accountInput = new InputAnim("AccountInput", null, 0, -200, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
			accountInput.addInputListener(this);
			accountInput.setEnabled(true);
			addChild(accountInput);
			
			TextAnim accountLabel = new TextAnim("AccountLabel", 0, -32, Localization.getString(StrCat.Labels, "Default account"), FontDefines.DEFAULT_FONT, 26, Align.Top);
			accountLabel.setTintColor(ColorDefines.ORANGE);
			accountInput.addChild(accountLabel);
			
			soundVolumeRange = new RangeAnim("SoundVolume", null, -85, -100, 150, FontDefines.DEFAULT_FONT, 26, Align.Center);
			soundVolumeRange.addInputListener(this);
			soundVolumeRange.setRange(0, 10);
			addChild(soundVolumeRange);
			
			TextAnim soundLabel = new TextAnim("SoundVolumeLabel", 0, -30, Localization.getString(StrCat.Labels, "Sound volume"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			soundLabel.setTintColor(ColorDefines.ORANGE);
			soundVolumeRange.addChild(soundLabel);
			
			musicVolumeRange = new RangeAnim("MusicVolume", null, 85, -100, 150, FontDefines.DEFAULT_FONT, 26, Align.Center);
			musicVolumeRange.addInputListener(this);
			musicVolumeRange.setRange(0, 10);
			addChild(musicVolumeRange);
			
			TextAnim musicLabel = new TextAnim("MusicVolumeLabel", 0, -30, Localization.getString(StrCat.Labels, "Music volume"), FontDefines.DEFAULT_FONT, 24, Align.Top);
			musicLabel.setTintColor(ColorDefines.ORANGE);
			musicVolumeRange.addChild(musicLabel);
			
			// Display modes with these exact sizes are left out of the resolution list even when
			// they meet the minimum size.
			int[,] resolutionsX16 = {
				{ 1280, 768 }, { 1360, 768 }, { 1366, 768 }, { 1600, 1024 }
			};
			resolutionSelect = new SelectAnim("Resolution", null, 0, 0, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
			resolutionSelect.addInputListener(this);
			List<string> resolutionData = new List<string>();
			Resolution[] screenResolutions = Screen.resolutions;
			// A mode is listed only if it is at least MIN_WIDTH by MIN_HEIGHT, is not in the
			// excluded table and falls into one of the known ratio bands. Labels are deduplicated
			// because Unity reports the same size once per refresh rate.
			if(screenResolutions != null && screenResolutions.Length > 0) {
				for(int i = 0; i < screenResolutions.Length; i++) {
					int x = screenResolutions[i].width;
					int y = screenResolutions[i].height;
					bool found = false;
					for(int j = 0; j < resolutionsX16.GetLength(0); j++) {
						if(x == resolutionsX16[j, 0] && y == resolutionsX16[j, 1]) {
							found = true;
							break;
						}
					}
					if(x >= MIN_WIDTH && y >= MIN_HEIGHT && !found) {
						// Bands are tested from widest to narrowest and the first threshold met
						// wins. For example 1920x1080 gives 1.777, which is at least 1.77, so the
						// label is "16:9". 2560x1080 gives 2.37 and is labelled "21:9", and
						// 1440x900 gives exactly 1.6 and is labelled "16:10". Anything under 1.25
						// gets null and is skipped.
						string ratio = (float)x / (float)y >= 3.55 ? "32:9" : (float)x / (float)y >= 2.33 ? "21:9" : (float)x / (float)y >= 1.77 ? "16:9" : (float)x / (float)y >= 1.6 ? "16:10" : (float)x / (float)y >= 1.33 ? "4:3" : (float)x / (float)y >= 1.25 ? "5:4" : null;
						if(ratio != null) {
							string item = ratio + " - " + screenResolutions[i].width + "x" + screenResolutions[i].height;
							if(!resolutionData.Contains(item)) {
								resolutionList.Add(screenResolutions[i]);
								resolutionData.Add(item);
							}
						}
					}
				}
			}
			// If no mode qualifies, a single entry with the graphics default size is added, so the
			// select and resolutionList are never empty and index 0 stays valid.
			if(resolutionData.Count == 0) {
				Resolution resolution = new Resolution();
				resolution.width = gfx.defaultWidth;
				resolution.height = gfx.defaultHeight;
				resolutionList.Add(resolution);
				resolutionData.Add("X:Y - " + gfx.defaultWidth + "x" + gfx.defaultHeight);
			}
			resolutionSelect.setData(resolutionData, 0);
			addChild(resolutionSelect);
			
			TextAnim resolutionLabel = new TextAnim("ResolutionLabel", 0, -32, Localization.getString(StrCat.Labels, "Screen resolution"), FontDefines.DEFAULT_FONT, 26, Align.Top);
			resolutionLabel.setTintColor(ColorDefines.ORANGE);
			resolutionSelect.addChild(resolutionLabel);
			
			windowedBox = new CheckBoxAnim("WindowedBox", null, -85, 80, 150, FontDefines.DEFAULT_FONT, 26, Align.Center, false);
			windowedBox.setTintColor(ColorDefines.ORANGE);
			windowedBox.addInputListener(this);
			windowedBox.setText(Localization.getString(StrCat.Buttons, "Windowed"), 8);
			addChild(windowedBox);
			
			gamepadBox = new CheckBoxAnim("GamepadBox", null, 85, 80, 150, FontDefines.DEFAULT_FONT, 26, Align.Center, false);
			gamepadBox.setTintColor(ColorDefines.ORANGE);
			gamepadBox.addInputListener(this);
			gamepadBox.setText(Localization.getString(StrCat.Buttons, "Gamepad"), 8);
			addChild(gamepadBox);
			
			saveButton = new ButtonAnim("SaveButton", null, 0, 160, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
			saveButton.addInputListener(this);
			saveButton.setText(Localization.getString(StrCat.Buttons, "Save changes"));
			addChild(saveButton);
			
			returnButton = new ButtonAnim("ReturnButton", null, 0, 280, 320, FontDefines.DEFAULT_FONT, 26, Align.Center);
			returnButton.addInputListener(this);
			returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
			addChild(returnButton);
		}
		
		/// <summary>
		/// Creates the user and mod folders if they are missing, then loads the settings. Any
		/// missing or out-of-range value sets error. That discards the tree so it is rebuilt and
		/// rewritten from the corrected values, while keeping the valid values already read.
		/// </summary>
		public static void initialize() {
			if(!FileManager.fileExists("users")) {
				FileManager.createDirectory("users");
			}
			if(!FileManager.fileExists("mods")) {
				FileManager.createDirectory("mods");
			}
			if(!FileManager.fileExists("mods/dialogues")) {
				FileManager.createDirectory("mods/dialogues");
			}
			if(!FileManager.fileExists("mods/dungeons")) {
				FileManager.createDirectory("mods/dungeons");
			}
			if(!FileManager.fileExists("mods/locales")) {
				FileManager.createDirectory("mods/locales");
			}
			string defaultUser = null;
			// Defaults apply when settings.xml has no root element; they are also the fallback for
			// each missing attribute.
			int soundVolume = 10;
			int musicVolume = 5;
			int screenWidth = 1280;
			int screenHeight = 720;
			bool windowed = true;
			bool gamepad = false;
			settings = new XMLTree(FileManager.readFile("settings.xml"));
			if(settings.getRoot() != null) {
				bool error = false;
				defaultUser = settings.getRoot().getAttribute("defaultuser");
				// A default user that fails the input's text check is dropped, and the file is
				// rewritten with an empty name.
				if(!InputAnim.isLimitedText(defaultUser)) {
					defaultUser = null;
					error = true;
				}
				if(settings.getRoot().getAttribute("soundvolume") != null) {
					soundVolume = settings.getRoot().getIntAttribute("soundvolume");
				} else {
					error = true;
				}
				// An out-of-range value is reset to the maximum on both sides: 15 becomes 10, and
				// so does -1.
				if(soundVolume < MIN_VOLUME || soundVolume > MAX_VOLUME) {
					soundVolume = MAX_VOLUME;
					error = true;
				}
				if(settings.getRoot().getAttribute("musicvolume") != null) {
					musicVolume = settings.getRoot().getIntAttribute("musicvolume");
				} else {
					error = true;
				}
				if(musicVolume < MIN_VOLUME || musicVolume > MAX_VOLUME) {
					musicVolume = MAX_VOLUME;
					error = true;
				}
				if(settings.getRoot().getAttribute("screenwidth") != null) {
					screenWidth = settings.getRoot().getIntAttribute("screenwidth");
				} else {
					error = true;
				}
				if(settings.getRoot().getAttribute("screenheight") != null) {
					screenHeight = settings.getRoot().getIntAttribute("screenheight");
				} else {
					error = true;
				}
				// A width or a height below the minimum resets both dimensions.
				if(screenWidth < MIN_WIDTH || screenHeight < MIN_HEIGHT) {
					screenWidth = MIN_WIDTH;
					screenHeight = MIN_HEIGHT;
					error = true;
				}
				// These two flags have no presence check, so a missing attribute does not set
				// error.
				windowed = settings.getRoot().getBooleanAttribute("windowed");
				gamepad = settings.getRoot().getBooleanAttribute("gamepad");
				if(error) {
					settings = null;
				}
			}
			// The stored size must match a mode Unity reports. If it doesn't, the last reported
			// mode is used in fullscreen and the file is rewritten. When Unity reports no modes,
			// the stored size is kept unchecked.
			Resolution[] screenResolutions = Screen.resolutions;
			if(screenResolutions != null && screenResolutions.Length > 0) {
				bool found = false;
				for(int i = 0; i < screenResolutions.Length; i++) {
					int x = screenResolutions[i].width;
					int y = screenResolutions[i].height;
					if(x == screenWidth && y == screenHeight) {
						found = true;
						break;
					}
				}
				if(!found) {
					screenWidth = screenResolutions[screenResolutions.Length - 1].width;
					screenHeight = screenResolutions[screenResolutions.Length - 1].height;
					windowed = false;
					settings = null;
				}
			}
			// Rebuilds the whole tree from the validated local values, so the file on disk then
			// holds every attribute.
			if(settings == null || settings.getRoot() == null) {
				settings = new XMLTree("<settings/>");
				settings.getRoot().addAttribute("defaultuser", defaultUser != null ? defaultUser : "");
				settings.getRoot().addAttribute("soundvolume", "" + soundVolume);
				settings.getRoot().addAttribute("musicvolume", "" + musicVolume);
				settings.getRoot().addAttribute("screenwidth", "" + screenWidth);
				settings.getRoot().addAttribute("screenheight", "" + screenHeight);
				settings.getRoot().addAttribute("windowed", "" + windowed);
				settings.getRoot().addAttribute("gamepad", "" + gamepad);
				FileManager.writeFile("settings.xml", settings.ToString());
			}
			// Stored volumes run from 0 to 10 and are scaled to 0.0 to 1.0, so a stored 5 plays at
			// 0.5.
			gfx.setSoundVolume(soundVolume * 0.1f);
			gfx.setMusicVolume(musicVolume * 0.1f);
			gfx.setGamepadType(gamepad ? GamepadType.Custom : GamepadType.Undefined);
			// The mode is only switched when size or window state differs. windowed being equal to
			// Screen.fullScreen means the window state is wrong. Meshes are destroyed before the
			// switch.
			if(Screen.width != screenWidth || Screen.height != screenHeight || windowed == Screen.fullScreen) {
				ItemAnim.destroyMeshes();
				Screen.SetResolution(screenWidth, screenHeight, !windowed);
			}
			// The real size is used as the layout size when it lies within the graphics default
			// and maximum bounds, or is exactly 2048x1536. Otherwise a reference size is picked by
			// aspect ratio, using the same bands as the resolution labels. For example, a size
			// outside the bounds with ratio 1.78 lays out as 1920x1080, and one under ratio 1.33
			// falls to 1920x1536.
			if((screenWidth >= gfx.defaultWidth && screenHeight >= gfx.defaultHeight && screenHeight <= gfx.maximumHeight) || (screenWidth == 2048 && screenHeight == 1536)) {
				AnimObject.screenWidth = screenWidth;
				AnimObject.screenHeight = screenHeight;
			} else {
				float ratio = (float)screenWidth / (float)screenHeight;
				if(ratio >= 3.55) {
					AnimObject.screenWidth = 3840;
					AnimObject.screenHeight = 1080;
				} else if(ratio >= 2.33) {
					AnimObject.screenWidth = 2520;
					AnimObject.screenHeight = 1080;
				} else if(ratio >= 1.77) {
					AnimObject.screenWidth = 1920;
					AnimObject.screenHeight = 1080;
				} else if(ratio >= 1.6) {
					AnimObject.screenWidth = 1920;
					AnimObject.screenHeight = 1200;
				} else if(ratio >= 1.33) {
					AnimObject.screenWidth = 1920;
					AnimObject.screenHeight = 1440;
				} else {
					AnimObject.screenWidth = 1920;
					AnimObject.screenHeight = 1536;
				}
			}
		}
		
		/// <summary>
		/// Whether to restart is decided before the tree is overwritten, because the check compares
		/// the old stored windowed flag and the remembered index against the widgets. Only a
		/// resolution or window-mode change triggers a restart.
		/// </summary>
		private void saveSettings() {
			bool restartGame = resolutionIndex != resolutionSelect.getIndex() || !(settings.getRoot().getBooleanAttribute("windowed") == windowedBox.isChecked());
			string defaultUser = accountInput.getText();
			settings.getRoot().setAttribute("defaultuser", defaultUser != null ? defaultUser : "");
			settings.getRoot().setAttribute("soundvolume", "" + soundVolumeRange.getValue());
			settings.getRoot().setAttribute("musicvolume", "" + musicVolumeRange.getValue());
			// Valid because resolutionList and the select's labels were filled in the same order
			// in the constructor.
			Resolution resolution = resolutionList[resolutionSelect.getIndex()];
			settings.getRoot().setAttribute("screenwidth", "" + resolution.width);
			settings.getRoot().setAttribute("screenheight", "" + resolution.height);
			settings.getRoot().setAttribute("windowed", "" + windowedBox.isChecked());
			settings.getRoot().setAttribute("gamepad", "" + gamepadBox.isChecked());
			FileManager.writeFile("settings.xml", settings.ToString());
			// Without a restart, only the gamepad type needs applying, since volumes were already
			// applied live while dragging. setVisible(true) then reloads the widgets from the
			// saved tree and disables the save button again.
			if(restartGame) {
				Singletons.client.restartGame();
			} else {
				gfx.setGamepadType(gamepadBox.isChecked() ? GamepadType.Custom : GamepadType.Undefined);
				setVisible(true);
			}
		}
		
		/// <summary>
		/// Requires initialize to have run. A file rewritten without a user holds an empty string
		/// here, not null.
		/// </summary>
		public static string getDefaultUser() {
			return settings.getRoot().getAttribute("defaultuser");
		}
		
		/// <summary>
		/// Dims the whole screen to half opacity while disabled and restores full opacity when
		/// enabled.
		/// </summary>
		public override void setEnabled(bool enabled) {
			setEnabled(enabled, true);
			setOpacity(enabled ? 1.0f : 0.5f, true);
		}
		
		/// <summary>
		/// Showing the screen discards any unsaved edits by reloading every widget from the tree.
		/// It also resets resolutionIndex and disables the save button until something changes.
		/// </summary>
		public override void setVisible(bool visible) {
			base.setVisible(visible);
			if(visible) {
				setEnabled(true);
				accountInput.setText(settings.getRoot().getAttribute("defaultuser"));
				if(accountInput.getText() != null) {
					// Puts the caret after the last character so typing appends to the stored
					// name.
					accountInput.setCaretIndex(accountInput.getText().Length);
				}
				soundVolumeRange.setValue(settings.getRoot().getIntAttribute("soundvolume"));
				musicVolumeRange.setValue(settings.getRoot().getIntAttribute("musicvolume"));
				// Labels are found by substring, so "1920x1080" matches "16:9 - 1920x1080" and
				// also the "X:Y - ..." fallback label.
				string screenSize = settings.getRoot().getIntAttribute("screenwidth") + "x" + settings.getRoot().getIntAttribute("screenheight");
				resolutionIndex = -1;
				List<string> resolutionData = resolutionSelect.getData();
				for(int i = 0; i < resolutionData.Count; i++) {
					if(resolutionData[i].IndexOf(screenSize) >= 0) {
						resolutionSelect.setIndex(i);
						resolutionIndex = i;
						break;
					}
				}
				windowedBox.setChecked(settings.getRoot().getBooleanAttribute("windowed"));
				gamepadBox.setChecked(settings.getRoot().getBooleanAttribute("gamepad"));
				saveButton.setEnabled(false);
				gfx.requestFocus(accountInput);
				SoundDefines.playMusic(Music.MenuScreen);
				Singletons.client.setBackground(Background.LoginScreen);
			} else {
				SoundDefines.stopMusic();
			}
		}
		
		/// <summary>
		/// Compares every widget against the stored tree. The name check treats null and a non-null
		/// string as different, so an empty stored name and a null input text count as a change.
		/// Resolution is compared by select index, not by size.
		/// </summary>
		private bool optionsChanged() {
			string defaultUser = settings.getRoot().getAttribute("defaultuser");
			string newDefaultUser = accountInput.getText();
			if((defaultUser != null && newDefaultUser != null && defaultUser.CompareTo(newDefaultUser) != 0) || (defaultUser != null && newDefaultUser == null) || (defaultUser == null && newDefaultUser != null)) {
				return true;
			}
			if(settings.getRoot().getIntAttribute("soundvolume") != soundVolumeRange.getValue() || settings.getRoot().getIntAttribute("musicvolume") != musicVolumeRange.getValue() || resolutionIndex != resolutionSelect.getIndex() || settings.getRoot().getBooleanAttribute("windowed") != windowedBox.isChecked() || settings.getRoot().getBooleanAttribute("gamepad") != gamepadBox.isChecked()) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Text-changed events with null text report a value change or a button press. Non-null
		/// text names a focus action: forward and backward cycle through the widgets in screen
		/// order, escape leaves, and check reports a toggled checkbox. Arrow-style move keys are
		/// turned into traversal events, and pointer events show tooltips.
		/// </summary>
		public void handleInputEvent(InputEvent e) {
			if(e.getID() == INPUT_TEXT_CHANGED) {
				string action = e.getText();
				if(action == null) {
					// Volume changes are applied at once as a preview; leaving without saving
					// restores the stored levels.
					if(e.getSource() == soundVolumeRange) {
						gfx.setSoundVolume(soundVolumeRange.getValue() * 0.1f);
						saveButton.setEnabled(optionsChanged());
					} else if(e.getSource() == musicVolumeRange) {
						gfx.setMusicVolume(musicVolumeRange.getValue() * 0.1f);
						saveButton.setEnabled(optionsChanged());
					} else if(e.getSource() == resolutionSelect) {
						saveButton.setEnabled(optionsChanged());
					} else if(e.getSource() == saveButton) {
						saveSettings();
					} else if(e.getSource() == returnButton) {
						// Restores the stored volumes so a previewed but unsaved change does not
						// outlive the screen.
						gfx.setSoundVolume(settings.getRoot().getIntAttribute("soundvolume") * 0.1f);
						gfx.setMusicVolume(settings.getRoot().getIntAttribute("musicvolume") * 0.1f);
						Singletons.client.handleGUIEvent(GUIEvent.Return);
					}
				} else if(action.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0) {
					if(e.getSource() == accountInput) {
						gfx.requestFocus(soundVolumeRange);
					} else if(e.getSource() == soundVolumeRange) {
						gfx.requestFocus(musicVolumeRange);
					} else if(e.getSource() == musicVolumeRange) {
						gfx.requestFocus(resolutionSelect);
					} else if(e.getSource() == resolutionSelect) {
						gfx.requestFocus(windowedBox);
					} else if(e.getSource() == windowedBox) {
						// Forward traversal skips disabled widgets: from the windowed box it goes
						// to the gamepad box, else save, else return.
						if(gamepadBox.isEnabled()) {
							gfx.requestFocus(gamepadBox);
						} else if(saveButton.isEnabled()) {
							gfx.requestFocus(saveButton);
						} else {
							gfx.requestFocus(returnButton);
						}
					} else if(e.getSource() == gamepadBox) {
						if(saveButton.isEnabled()) {
							gfx.requestFocus(saveButton);
						} else {
							gfx.requestFocus(returnButton);
						}
					} else if(e.getSource() == saveButton) {
						gfx.requestFocus(returnButton);
					} else if(e.getSource() == returnButton) {
						gfx.requestFocus(accountInput);
					}
				} else if(action.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0) {
					if(e.getSource() == accountInput) {
						gfx.requestFocus(returnButton);
					} else if(e.getSource() == soundVolumeRange) {
						gfx.requestFocus(accountInput);
					} else if(e.getSource() == musicVolumeRange) {
						gfx.requestFocus(soundVolumeRange);
					} else if(e.getSource() == resolutionSelect) {
						gfx.requestFocus(musicVolumeRange);
					} else if(e.getSource() == windowedBox) {
						gfx.requestFocus(resolutionSelect);
					} else if(e.getSource() == gamepadBox) {
						gfx.requestFocus(windowedBox);
					} else if(e.getSource() == saveButton) {
						// Backward traversal mirrors the forward skips, so disabled gamepad or
						// save controls are never focused.
						if(gamepadBox.isEnabled()) {
							gfx.requestFocus(gamepadBox);
						} else {
							gfx.requestFocus(windowedBox);
						}
					} else if(e.getSource() == returnButton) {
						if(saveButton.isEnabled()) {
							gfx.requestFocus(saveButton);
						} else if(gamepadBox.isEnabled()) {
							gfx.requestFocus(gamepadBox);
						} else {
							gfx.requestFocus(windowedBox);
						}
					}
				} else if(action.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0) {
					// Escape behaves like the return button, including undoing any volume preview.
					gfx.setSoundVolume(settings.getRoot().getIntAttribute("soundvolume") * 0.1f);
					gfx.setMusicVolume(settings.getRoot().getIntAttribute("musicvolume") * 0.1f);
					Singletons.client.handleGUIEvent(GUIEvent.Return);
				} else if(action.CompareTo(FOCUS_TRAVERSE_CHECK) == 0) {
					if(e.getSource() == windowedBox) {
						saveButton.setEnabled(optionsChanged());
					} else if(e.getSource() == gamepadBox) {
						saveButton.setEnabled(optionsChanged());
					}
				}
			} else if(e.getID() == POINTER_ENTER) {
				if(e.getSource() == accountInput) {
					ToolTipAnim.defaultToolTip.setText(Localization.getString(StrCat.Tooltips, "Sets the account name when the program is launched."), 0);
					ToolTipAnim.defaultToolTip.setVisible(true);
					// The tooltip is placed just above the widget, offset 30 pixels left of the
					// account input.
					ToolTipAnim.defaultToolTip.setPosition(accountInput.getScreenX() - 30, accountInput.getScreenY() - ToolTipAnim.defaultToolTip.getHeight());
				} else if(e.getSource() == gamepadBox) {
					ToolTipAnim.defaultToolTip.setText(Localization.getString(StrCat.Tooltips, "Enables the use of a Playstation 4 gamepad."), 0);
					ToolTipAnim.defaultToolTip.setVisible(true);
					// Uses the account input's X so both tooltips line up in the same column, with
					// only Y taken from the gamepad box.
					ToolTipAnim.defaultToolTip.setPosition(accountInput.getScreenX() - 30, gamepadBox.getScreenY() - ToolTipAnim.defaultToolTip.getHeight());
				}
			} else if(e.getID() == POINTER_EXIT) {
				if(e.getSource() == accountInput || e.getSource() == gamepadBox) {
					ToolTipAnim.defaultToolTip.setVisible(false);
				}
			} else if(e.getID() == INPUT_SIZE_CHANGED) {
				// Typing into the account input arrives as a size change, which refreshes the save
				// button.
				if(e.getSource() == accountInput) {
					saveButton.setEnabled(optionsChanged());
				}
			} else if(e.getID() == KEY_PRESSED || e.getID() == KEY_REPEATED) {
				// Move_N and Move_S are fed back through this method as backward and forward
				// traversal from the same source; other keys are ignored.
				KeyConfig.Key key = KeyConfig.getKey(e.getKey().keyCode);
				switch(key) {
				case KeyConfig.Key.Move_N:
					handleInputEvent(new InputEvent(INPUT_TEXT_CHANGED, e.getSource(), FOCUS_TRAVERSE_BACKWARD));
					break;
				case KeyConfig.Key.Move_S:
					handleInputEvent(new InputEvent(INPUT_TEXT_CHANGED, e.getSource(), FOCUS_TRAVERSE_FORWARD));
					break;
				}
			} else if(e.getID() == KEY_TYPED) {
				// A typed key cancels the pending focus request when gfx reports no focus
				// requester.
				if(gfx.getFocusRequester() == null) {
					gfx.cancelFocusRequest();
				}
			}
		}
	}
}
