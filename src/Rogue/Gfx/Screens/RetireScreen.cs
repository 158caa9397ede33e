/*
 * Builds the retire-confirmation screen: a description, a plain-text input, a retire button and a
 * return button. The user must type the localized RETIRE word exactly. Each text change enables
 * the retire button only on an exact match, and the match is checked again when retiring is
 * triggered. Showing the screen clears the input, disables the retire button and focuses the
 * input.
 */
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Anims;
using System;

namespace Rogue.Gfx.Screens
{

	public class RetireScreen : LayerAnim, InputListener
	{
		private InputAnim confirmInput;
		private ButtonAnim retireButton;
		private ButtonAnim returnButton;
		private LogoAnim logoAnim;
		/// <summary>
		/// The localized confirmation word, loaded once in the constructor. The prompt labels and
		/// both match checks use this same string, so what is shown and what is accepted agree.
		/// </summary>
		private String RETIRE;

		public RetireScreen(String version)
			: base("RetireScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
		{
			// The hidden branch of setVisible only stops music, so it needs neither RETIRE nor the
			// children assigned below.
			setVisible(false);
			RETIRE = Localization.getString(StrCat.Labels, "RETIRE");

			ImageAnim image = new ImageAnim("GameTitle", ImageDefines.getGameTitle(), 0, 40, 1, 1, Align.Top);
			addChild(image);
			TextAnim label = new TextAnim("VersionLabel", 0, 120, version, FontDefines.DEFAULT_FONT, 20, Align.Top);
			label.setTintColor(ColorDefines.ORANGE);
			addChild(label);

			// The description is formatted from RETIRE_ROGUE_DESC with the confirmation word and
			// the retire button's label, so it names exactly what to type and what to press.
			addChild(new TextAnim("RetireDesc", 0, -220, Localization.getString(StrCat.Labels, Localization.RETIRE_ROGUE_DESC, RETIRE, Localization.getString(StrCat.Buttons, "Retire rogue")),
							FontDefines.DEFAULT_FONT, 26, Align.Center));
			// No echo char is set here, unlike the password inputs, so the typed word stays
			// readable.
			confirmInput = new InputAnim("ConfirmInput", null, 0, -80, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			confirmInput.addInputListener(this);
			addChild(confirmInput);
			TextAnim confirmLabel = new TextAnim("ConfirmLabel", 0, -32, Localization.getString(StrCat.Labels, "Type \"%s\"", RETIRE), FontDefines.DEFAULT_FONT, 26, Align.Top);
			confirmLabel.setTintColor(ColorDefines.ORANGE);
			confirmInput.addChild(confirmLabel);
			retireButton = new ButtonAnim("RetireButton", null, 0, 0, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			retireButton.addInputListener(this);
			retireButton.setText(Localization.getString(StrCat.Buttons, "Retire rogue"));
			addChild(retireButton);
			returnButton = new ButtonAnim("ExitGameButton", null, 0, 110, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
			returnButton.addInputListener(this);
			returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
			addChild(returnButton);

			logoAnim = new LogoAnim();
			addChild(logoAnim);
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
				confirmInput.setText(null);
				retireButton.setEnabled(false);
				gfx.requestFocus(confirmInput);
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
				if (actionCommand == null)
				{
					// Activating either the input or the retire button retires, but only when the
					// text equals RETIRE. On a mismatch, such as a partial entry, the event is
					// simply dropped.
					if (e.getSource() == confirmInput || e.getSource() == retireButton)
					{
						String confirm = confirmInput.getText();
						if (confirm != null && confirm.CompareTo(RETIRE) == 0)
						{
							Singletons.client.handleGUIEvent(GUIEvent.RetireHero);
							return;
						}
					}
					else if (e.getSource() == returnButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.Return);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_FORWARD) == 0)
				{
					// The forward order is input, retire (skipped while disabled), return, then
					// back to input.
					if (e.getSource() == confirmInput)
					{
						if (retireButton.isEnabled())
						{
							gfx.requestFocus(retireButton);
						}
						else
						{
							gfx.requestFocus(returnButton);
						}
						return;
					}
					if (e.getSource() == retireButton)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == returnButton)
					{
						gfx.requestFocus(confirmInput);
						return;
					}
				}
				else if (actionCommand.CompareTo(FOCUS_TRAVERSE_BACKWARD) == 0)
				{
					// The backward order mirrors the forward one: from return, focus lands on the
					// input while retire is disabled.
					if (e.getSource() == confirmInput)
					{
						gfx.requestFocus(returnButton);
						return;
					}
					if (e.getSource() == retireButton)
					{
						gfx.requestFocus(confirmInput);
						return;
					}
					if (e.getSource() == returnButton)
					{
						if (retireButton.isEnabled())
						{
							gfx.requestFocus(retireButton);
						}
						else
						{
							gfx.requestFocus(confirmInput);
						}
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
				// This is re-evaluated on every edit, so deleting one character from a correct
				// entry disables the button again.
				if (e.getSource() == confirmInput)
				{
					String confirm = confirmInput.getText();
					if (confirm != null && confirm.CompareTo(RETIRE) == 0)
					{
						retireButton.setEnabled(true);
					}
					else
					{
						retireButton.setEnabled(false);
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
