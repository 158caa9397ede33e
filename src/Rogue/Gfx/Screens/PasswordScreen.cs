/*
 * Builds the password-change screen: two masked inputs, a change button and a return button, all
 * reporting back to this screen through handleInputEvent. Each show clears both inputs, disables
 * the change button and focuses the first input. Every text change re-runs getPassword, and the
 * change button is enabled only while both entries are non-empty and equal. Activating the change
 * button posts GUIEvent.ChangePassword; getPassword is public, so the confirmed value can be read
 * from outside.
 */
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Anims;
using System;

namespace Rogue.Gfx.Screens
{

	public class PasswordScreen : LayerAnim, InputListener
	{
		private InputAnim passwordInput;
		private InputAnim confirmInput;
		private ButtonAnim changeButton;
		private ButtonAnim returnButton;
		private LogoAnim logoAnim;

		public PasswordScreen(String version)
			: base("RetireScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
		{
			// This is called before the fields are assigned; the hidden branch of setVisible only
			// stops music, so it needs none of them.
			setVisible(false);

			ImageAnim image = new ImageAnim("GameTitle", ImageDefines.getGameTitle(), 0, 40, 1, 1, Align.Top);
			addChild(image);
			TextAnim label = new TextAnim("VersionLabel", 0, 120, version, FontDefines.DEFAULT_FONT, 20, Align.Top);
			label.setTintColor(ColorDefines.ORANGE);
			addChild(label);

			passwordInput = new InputAnim("PasswordInput", null, 0, -180, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			// The '*' echo char masks what is typed. The label below is attached to the input
			// rather than to the screen.
			passwordInput.setEchoChar('*');
			passwordInput.addInputListener(this);
			addChild(passwordInput);
			TextAnim passwordLabel = new TextAnim("PasswordLabel", 0, -32, Localization.getString(StrCat.Labels, "Type new password"), FontDefines.DEFAULT_FONT, 26, Align.Top);
			passwordLabel.setTintColor(ColorDefines.ORANGE);
			passwordInput.addChild(passwordLabel);

			confirmInput = new InputAnim("ConfirmInput", null, 0, -80, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			confirmInput.setEchoChar('*');
			confirmInput.addInputListener(this);
			addChild(confirmInput);
			TextAnim confirmLabel = new TextAnim("ConfirmLabel", 0, -32, Localization.getString(StrCat.Labels, "Retype new password"), FontDefines.DEFAULT_FONT, 26, Align.Top);
			confirmLabel.setTintColor(ColorDefines.ORANGE);
			confirmInput.addChild(confirmLabel);

			changeButton = new ButtonAnim("ChangeButton", null, 0, 0, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			changeButton.addInputListener(this);
			changeButton.setText(Localization.getString(StrCat.Buttons, "Change password"));
			addChild(changeButton);
			returnButton = new ButtonAnim("ExitGameButton", null, 0, 110, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			returnButton.addInputListener(this);
			returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
			addChild(returnButton);

			logoAnim = new LogoAnim();
			addChild(logoAnim);
		}

		/// <summary>
		/// Returns the typed password only when both fields are non-empty and CompareTo reports
		/// them equal, otherwise null. For example, "abc"/"abc" gives "abc", while "abc"/"abd" or
		/// two empty fields give null.
		/// </summary>
		public String getPassword()
		{
			String password = passwordInput.getText();
			String confirmation = confirmInput.getText();
			if (password != null && password.Length > 0
				&& confirmation != null && confirmation.Length > 0
				&& password.CompareTo(confirmation) == 0)
			{
				return password;
			}
			return null;
		}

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
				setEnabled(true);
				logoAnim.hideBloom();
				// Both fields are wiped on each show so an earlier entry never carries over. The
				// change button stays off until a TEXT_CHANGED event re-validates the fields.
				passwordInput.setText(null);
				confirmInput.setText(null);
				changeButton.setEnabled(false);
				gfx.requestFocus(passwordInput);
				SoundDefines.playMusic(Music.MenuScreen);
				Singletons.client.setBackground(Background.LoginScreen);
			}
			else
			{
				SoundDefines.stopMusic();
			}
		}

		public void handleInputEvent(InputEvent e)
		{
			if (e.getID() == InputEvent.ACTION_EVENT)
			{
				String actionCommand = e.getText();
				// Activating either input does nothing here; only the two buttons post GUI events.
				if (actionCommand == null)
				{
					if (e.getSource() == changeButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.ChangePassword);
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
					// The forward cycle runs password, confirm, change, return, then back to
					// password. From confirm it skips to return while change is disabled, and the
					// backward branch mirrors this from return.
					if (e.getSource() == passwordInput)
					{
						gfx.requestFocus(confirmInput);
						return;
					}
					if (e.getSource() == confirmInput)
					{
						if (changeButton.isEnabled())
						{
							gfx.requestFocus(changeButton);
							return;
						}
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == changeButton)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == returnButton)
					{
						gfx.requestFocus(passwordInput);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
				{
					if (e.getSource() == passwordInput)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == confirmInput)
					{
						gfx.requestFocus(passwordInput);
						return;
					}
					if (e.getSource() == changeButton)
					{
						gfx.requestFocus(confirmInput);
						return;
					}
					if (e.getSource() == returnButton)
					{
						if (changeButton.isEnabled())
						{
							gfx.requestFocus(changeButton);
							return;
						}
						gfx.requestFocus(confirmInput);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_ESCAPE) == 0)
				{
					Singletons.client.handleGUIEvent(GUIEvent.Return);
					return;
				}
			}
			else if (e.getID() == InputEvent.TEXT_CHANGED)
			{
				// An edit to either field can make or break the match, so both fields trigger
				// re-validation through getPassword.
				if (e.getSource() == passwordInput || e.getSource() == confirmInput)
				{
					if (getPassword() != null)
					{
						changeButton.setEnabled(true);
					}
					else
					{
						changeButton.setEnabled(false);
					}
					return;
				}
			}
			else if (e.getID() == InputEvent.KEY_PRESSED
					|| e.getID() == InputEvent.KEY_HELD_DOWN)
			{
				// North and south movement keys become backward and forward traversal from the
				// same source, and repeat while the key is held.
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
				// The focus request is cancelled only when gfx reports no current focus requester.
				if (gfx.getFocusRequester() == null)
				{
					gfx.cancelFocusRequest();
				}
			}
		}

	}
}
