/*
 * Builds the main menu layer: a title image, a version label and a column of seven buttons, each
 * of which forwards a GUIEvent to Singletons.client when activated. The screen listens to its own
 * buttons, so clicks, key presses and focus changes all come back through handleInputEvent. Each
 * time the menu is shown, setVisible(true) resets it: it enables the screen, decides whether the
 * retire button and the online-only buttons are usable, picks the first focused button and starts
 * the menu music. The up and down movement keys become focus-traversal actions, and the traversal
 * order skips whichever buttons are disabled.
 */
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;
using Rogue.Gfx.Anims;
using System;

namespace Rogue.Gfx.Screens
{

	public class MenuScreen : LayerAnim, InputListener
	{
		private ButtonAnim retireButton;
		private ButtonAnim configButton;
		private ButtonAnim passwordButton;
		private ButtonAnim accountButton;
		private ButtonAnim logoutButton;
		private ButtonAnim exitGameButton;
		private ButtonAnim returnButton;
		private LogoAnim logoAnim;

		public MenuScreen(String version)
			: base("MenuScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
		{
			// This runs before any field is assigned, and the hidden branch of setVisible only
			// stops music, so it touches none of the still-null buttons or logoAnim.
			setVisible(false);

			ImageAnim image = new ImageAnim("GameTitle", ImageDefines.getGameTitle(), 0, 40, 1, 1, Align.Top);
			addChild(image);
			TextAnim label = new TextAnim("VersionLabel", 0, 120, version, FontDefines.DEFAULT_FONT, 20, Align.Top);
			label.setTintColor(ColorDefines.ORANGE);
			addChild(label);

			// Buttons are stacked 55 units apart, from -220 down to 55. returnButton sits at 165,
			// which leaves a double gap above it.
			retireButton = new ButtonAnim("RetireButton", null, 0, -220, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			retireButton.addInputListener(this);
			retireButton.setText(Localization.getString(StrCat.Buttons, "Retire rogue"));
			addChild(retireButton);
			configButton = new ButtonAnim("ConfigButton", null, 0, -165, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			configButton.addInputListener(this);
			configButton.setText(Localization.getString(StrCat.Buttons, "Key bindings"));
			addChild(configButton);
			passwordButton = new ButtonAnim("PasswordButton", null, 0, -110, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			passwordButton.addInputListener(this);
			passwordButton.setText(Localization.getString(StrCat.Buttons, "Change password"));
			addChild(passwordButton);
			accountButton = new ButtonAnim("AccountButton", null, 0, -55, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			accountButton.addInputListener(this);
			accountButton.setText(Localization.getString(StrCat.Buttons, "Delete account"));
			addChild(accountButton);
			logoutButton = new ButtonAnim("LogoutButton", null, 0, 0, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			logoutButton.addInputListener(this);
			logoutButton.setText(Localization.getString(StrCat.Buttons, "Logout"));
			addChild(logoutButton);
			exitGameButton = new ButtonAnim("ExitGameButton", null, 0, 55, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			exitGameButton.addInputListener(this);
			exitGameButton.setText(Localization.getString(StrCat.Buttons, "Exit game"));
			addChild(exitGameButton);
			returnButton = new ButtonAnim("ExitGameButton", null, 0, 165, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			returnButton.addInputListener(this);
			returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
			addChild(returnButton);

			logoAnim = new LogoAnim();
			addChild(logoAnim);
		}

		/// <summary>
		/// Disabling also dims the whole screen to 0.5 opacity, and enabling restores 1.0.
		/// </summary>
		public override void setEnabled(bool enabled)
		{
			setEnabled(enabled, true);
			setOpacity(enabled ? 1.0f : 0.5f, true);
		}

		public override void setVisible(bool visible)
		{
			base.setVisible(visible);
			if (visible)
			{
				// Every show starts from an enabled screen, whatever state setEnabled last left it
				// in.
				setEnabled(true);
				logoAnim.hideBloom();
				// Retiring needs at least 100 played turns unless the debug level is DEBUG. At 99
				// turns the button is disabled and initial focus goes to configButton instead, so
				// focus starts on a usable button.
				if (Debugger.debugLevel == DebugLevel.DEBUG || Statistics.get(Statistic.TURNS_PLAYED) >= 100)
				{
					retireButton.setEnabled(true);
					gfx.requestFocus(retireButton);
				}
				else
				{
					retireButton.setEnabled(false);
					gfx.requestFocus(configButton);
				}
				// The password and account buttons are toggled together, and the traversal
				// branches below test them to skip both while offline.
				if (Singletons.client.isOffline())
				{
					passwordButton.setEnabled(false);
					accountButton.setEnabled(false);
				}
				else
				{
					passwordButton.setEnabled(true);
					accountButton.setEnabled(true);
				}
				SoundDefines.playMusic(Music.MenuScreen);
				Singletons.client.setBackground(Background.LoginScreen);
			}
			else
			{
				SoundDefines.stopMusic();
			}
		}

		/// <summary>
		/// Sources are matched by reference against the button fields. Events from other sources,
		/// or with IDs not handled here, fall through and are ignored.
		/// </summary>
		public void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT)
			{
				String actionCommand = e.getText();
				// A null action text means the source button itself was activated. A non-null text
				// names a focus-traversal request.
				if (actionCommand == null)
				{
					if (e.getSource() == retireButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.RetireMenu);
						return;
					}
					if (e.getSource() == configButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.ConfigMenu);
						return;
					}
					if (e.getSource() == passwordButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.PasswordMenu);
						return;
					}
					if (e.getSource() == accountButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.AccountMenu);
						return;
					}
					if (e.getSource() == logoutButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.Logout);
						return;
					}
					if (e.getSource() == exitGameButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.ExitGame);
						return;
					}
					if (e.getSource() == returnButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.Return);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0)
				{
					// The forward order is retire, config, password, account, logout, exit,
					// return, then it wraps to retire. From config it jumps to logout while the
					// password button is off, and from return it lands on config while retire is
					// off.
					if (e.getSource() == retireButton)
					{
						gfx.requestFocus(configButton);
						return;
					}
					if (e.getSource() == configButton)
					{
						if (passwordButton.isEnabled())
						{
							gfx.requestFocus(passwordButton);
							return;
						}
						gfx.requestFocus(logoutButton);
						return;
					}
					if (e.getSource() == passwordButton)
					{
						gfx.requestFocus(accountButton);
						return;
					}
					if (e.getSource() == accountButton)
					{
						gfx.requestFocus(logoutButton);
						return;
					}
					if (e.getSource() == logoutButton)
					{
						gfx.requestFocus(exitGameButton);
						return;
					}
					if (e.getSource() == exitGameButton)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == returnButton)
					{
						if (retireButton.isEnabled())
						{
							gfx.requestFocus(retireButton);
							return;
						}
						gfx.requestFocus(configButton);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
				{
					// The backward order is the same cycle reversed. From config it wraps to
					// return while retire is disabled, and from logout it skips to config while
					// the account button is disabled.
					if (e.getSource() == retireButton)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == configButton)
					{
						if (retireButton.isEnabled())
						{
							gfx.requestFocus(retireButton);
							return;
						}
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == passwordButton)
					{
						gfx.requestFocus(configButton);
						return;
					}
					if (e.getSource() == accountButton)
					{
						gfx.requestFocus(passwordButton);
						return;
					}
					if (e.getSource() == logoutButton)
					{
						if (accountButton.isEnabled())
						{
							gfx.requestFocus(accountButton);
							return;
						}
						gfx.requestFocus(configButton);
						return;
					}
					if (e.getSource() == exitGameButton)
					{
						gfx.requestFocus(logoutButton);
						return;
					}
					if (e.getSource() == returnButton)
					{
						gfx.requestFocus(exitGameButton);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
				{
					// Escape posts Return whichever button had focus.
					Singletons.client.handleGUIEvent(GUIEvent.Return);
					return;
				}
			}
			else if (e.getID() == InputEvent.KEY_PRESSED
					|| e.getID() == InputEvent.KEY_HELD_DOWN)
			{
				// Keys are translated through KeyConfig, so the configured binding decides which
				// key moves focus. North re-enters this method as backward traversal and south as
				// forward, using the same source. Handling KEY_HELD_DOWN too lets a held key keep
				// stepping.
				switch (KeyConfig.getKey(e.getKey().keyCode))
				{
					case KeyConfig.Key.Move_N:
						handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), FOCUS_TRAVERSE_BACKWARD));
						break;
					case KeyConfig.Key.Move_S:
						handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), FOCUS_TRAVERSE_FORWARD));
						break;
				}
			}
			else if (e.getID() == InputEvent.FOCUS_LOST)
			{
				// When a child loses focus, the focus request is cancelled only if gfx reports no
				// current focus requester.
				if (gfx.getFocusRequester() == null)
				{
					gfx.cancelFocusRequest();
				}
			}
		}

	}
}
