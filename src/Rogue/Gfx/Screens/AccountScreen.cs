/*
 * Builds the account-deletion confirmation screen and routes its input. The delete action fires
 * only when the text typed into the input equals the localized DELETE word. The typed text is
 * checked on every text change, to enable the button, and again when the action fires. Focus moves
 * in a cycle of input, delete button and return button, skipping the delete button while it is
 * disabled. Making the screen visible resets the typed text, the button state, focus, music and
 * background.
 */
using System;

using UnityEngine;

using Jaldalin.Utils;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

namespace Rogue.Gfx.Screens
{
	/**
	 * The account screen.
	 */
	public class AccountScreen : LayerAnim, InputListener
	{
	    /// <summary>
	    /// Text field that must contain the DELETE word before deletion is allowed; it is also the
	    /// parent of the orange prompt label.
	    /// </summary>
	    private InputAnim confirmInput;
		private ButtonAnim deleteButton;
		private ButtonAnim returnButton;
		private Rogue.Gfx.Anims.LogoAnim logoAnim;
		
		/// <summary>
		/// Localized confirmation word, read once in the constructor and compared with CompareTo
		/// against the typed text, so a match follows that method's comparison rules.
		/// </summary>
		private string DELETE;
		
		/**
		 * Constructor.
		 */
		public AccountScreen(string version) : base("RetireScreen", 0, 0, AnimObject.screenWidth, AnimObject.screenHeight, AnimObject.Align.TopLeft)
		{
			// Starts hidden; the reset of input, button state and focus only happens in
			// setVisible(true).
			setVisible(false);
			
			DELETE = Localization.getString(StrCat.Labels, "DELETE");
			
			addChild(new ImageAnim("GameTitle", ImageDefines.getGameTitle(), 0, 40, 1, 1, AnimObject.Align.Top));

			TextAnim text = new TextAnim("VersionLabel", 0, 120, version, FontDefines.DEFAULT_FONT, 20, AnimObject.Align.Top);
			text.setTintColor(ColorDefines.ORANGE);
			addChild(text);
			
			addChild(new TextAnim("RetireDesc", 0, -220, Localization.getString(StrCat.Labels,
			                                                                    Localization.DELETE_ACCOUNT_DESC,
			                                                                    new object[]{DELETE, Localization.getString(StrCat.Buttons, "Delete account")}),
			                      FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Center));
			

			confirmInput = new InputAnim("ConfirmInput", null, 0, -80, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Center);
			confirmInput.addInputListener(this);
			addChild(confirmInput);
			
			// Added as a child of the input rather than of the screen, so its position is relative
			// to the input field.
			text = new TextAnim("ConfirmLabel", 0, -32, Localization.getString(StrCat.Labels, "Type \"%s\"", new object[]{DELETE}), FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Top);
			text.setTintColor(ColorDefines.ORANGE);
			confirmInput.addChild(text);

			deleteButton = new ButtonAnim("RetireButton", null, 0, 0, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Center);
			deleteButton.addInputListener(this);
			deleteButton.setText(Localization.getString(StrCat.Buttons, "Delete account"));
			addChild(deleteButton);
			
			returnButton = new ButtonAnim("ReturnButton", null, 0, 110, 300, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.Center);
			returnButton.addInputListener(this);
			returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
			addChild(returnButton);
			
			logoAnim = new Rogue.Gfx.Anims.LogoAnim();
			addChild(logoAnim);
		}

		/**
		 * Method duplicated from MenuScreen to not have a short inconsistency
		 * when navigating between menus.
		 */
		public override void setEnabled(bool enabled)
		{
			setEnabled(enabled, true);
			// A disabled screen is drawn at half opacity.
			setOpacity(enabled ? 1 : 0.5f, true);
		}

		/**
		 * Method duplicated from MenuScreen.
		 */
		public override void setVisible(bool visible)
		{
			base.setVisible(visible);

			// Every time the screen is shown, the typed text is cleared and delete is disabled, so
			// no earlier confirmation carries over; focus then goes to the input.
			if(visible)
			{
				setEnabled(true);
				logoAnim.hideBloom();
				confirmInput.setText(null);
				deleteButton.setEnabled(false);
				
				AnimObject.gfx.requestFocus(confirmInput);
				
				SoundDefines.playMusic(Music.MenuScreen);
				Singletons.client.setBackground(Background.LoginScreen);
			}
			else
			{
				SoundDefines.stopMusic();
			}
		}
		
		/**
		 * Method duplicated from MenuScreen.
		 */
		public void handleInputEvent(InputEvent e)
		{
			if(e.getID() == InputEvent.ACTION_EVENT)
			{
				string cmd = e.getText();
				
				// A null command text marks a plain activation of the source control rather than a
				// focus-traversal command.
				if(cmd == null)
				{
					if(e.getSource() == confirmInput || e.getSource() == deleteButton)
					{
                        string text = confirmInput.getText();
						// Checked again here because the input can raise an action even while the
						// delete button is disabled; if the text does not match, nothing happens.
						if(text != null && text.CompareTo(DELETE) == 0)
						{
							Singletons.client.handleGUIEvent(GUIEvent.DeleteAccount);
						}
					}
					else if(e.getSource() == returnButton)
					{
						Singletons.client.handleGUIEvent(GUIEvent.Return);
					}
				}
				else if(cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
				{
					// The forward order is input, then delete, then return, then back to input.
					// Example: with an empty input the delete button is disabled, so a forward
					// step from the input lands on return.
					if(e.getSource() == confirmInput)
					{
						if(deleteButton.isEnabled())
						{
							AnimObject.gfx.requestFocus(deleteButton);
						}
						else
						{
							AnimObject.gfx.requestFocus(returnButton);
						}
					}
					else if(e.getSource() == deleteButton)
					{
						AnimObject.gfx.requestFocus(returnButton);
					}
					else if(e.getSource() == returnButton)
					{
						AnimObject.gfx.requestFocus(confirmInput);
					}
				}
				else if(cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
				{
					if(e.getSource() == confirmInput)
					{
						AnimObject.gfx.requestFocus(returnButton);
					}
					else if(e.getSource() == deleteButton)
					{
						AnimObject.gfx.requestFocus(confirmInput);
					}
					else if(e.getSource() == returnButton)
					{
						// Going backward from return likewise skips the delete button while it is
						// disabled.
						if(deleteButton.isEnabled())
						{
							AnimObject.gfx.requestFocus(deleteButton);
						}
						else
						{
							AnimObject.gfx.requestFocus(confirmInput);
						}
					}
				}
				else if(cmd.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
				{
					Singletons.client.handleGUIEvent(GUIEvent.Return);
				}
			}
            else if(e.getID() == InputEvent.TEXT_CHANGED)
            {
				// Keeps the delete button enabled exactly while the text matches DELETE; null or
				// partial text disables it.
				if(e.getSource() == confirmInput)
				{
					string text = confirmInput.getText();
					if(text != null && text.CompareTo(DELETE) == 0)
					{
						deleteButton.setEnabled(true);
					}
					else
					{
						deleteButton.setEnabled(false);
					}
				}
            }
			else if(e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_HELD_DOWN)
			{
				// Move_N and Move_S are sent again as backward and forward traversal actions from
				// the same source, reusing the focus logic above.
				switch(KeyConfig.getKey(e.getKey().keyCode))
				{
					case KeyConfig.Key.Move_N:
						handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_BACKWARD));
						break;

					case KeyConfig.Key.Move_S:
						handleInputEvent(new InputEvent(InputEvent.ACTION_EVENT, e.getSource(), AnimObject.FOCUS_TRAVERSE_FORWARD));
						break;							
				}
	        }
			else if(e.getID() == InputEvent.FOCUS_LOST)
			{
				if(AnimObject.gfx.getFocusRequester() == null)
				{
					AnimObject.gfx.cancelFocusRequest();
				}
	        }
		}
	}
}
