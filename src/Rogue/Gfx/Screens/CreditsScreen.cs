/*
 * Shows a static credits text above a return button, and the two form a two-item focus cycle.
 * While a button owns focus, scroll keys and wheel events are forwarded to the text area, so the
 * credits scroll without moving focus. Activating the return button, or escaping from either
 * widget, raises GUIEvent.Return. Showing the screen starts the credits music and hiding it stops
 * the music.
 */
using System;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

namespace Rogue.Gfx.Screens
{
    public class CreditsScreen : LayerAnim, InputListener
    {
        private TextAreaAnim textArea;
        private ButtonAnim   returnButton;

        /// <summary>
        /// The credits text is made of blocks separated by blank lines: a heading line followed by
        /// lines starting with "- ". It is shown as written, with no localization lookup.
        /// </summary>
        private string CREDITS =
            "Game Design\n- Paul Harnell\n\n" +
            "Programming\n- It's me again\n\n" +
            "Painted Graphics\n- Mika Rautio\n- You guessed it\n\n" +
            "Throne Room Image\n- Daniel Morrow\n\n" +
            "Chinese Translation\n- Chen Yi\n\n" +
            "Music & Sound Effects\n- Partners In Rhyme Inc.\n- Bluefield Sound Ltd.\n- Editing by the first guy\n\n" +
            "3rd Party Software\n- Steamworks.NET\n\n" +
            "Unity Assets\n- Fantasy Icons Megapack\n- Fantasy Cards Pack\n- RPG Food Icon Pack\n- RPG Potion Pack\n" +
            "- Animated 2D Monster Pack 3\n- Ultimate Game Music Collection\n- Gamemaster Audio, Pro Sound Collection\n" +
            "- Editing by the first guy\n\n" +
            "Special Thanks\n- Peter \"Quill\" Haskins\n- Martin \"Marty\" Ellison";

        public CreditsScreen()
            : base("CreditsScreen", 0, 0, screenWidth, screenHeight, Align.TopLeft)
        {
            // This runs the setVisible override below, whose hide branch stops the music.
            setVisible(false);

            ImageAnim titleImage = new ImageAnim("TitleImage", ImageDefines.getScreenTitles(), 0, -360, 1, 10, Align.Center);
            titleImage.setImageIndex(1, 0, 0);
            addChild(titleImage);

            // The text area is registered as an input source so its focus traversal and escape
            // events reach handleInputEvent.
            this.textArea = new TextAreaAnim("TextArea", null, 0, 0, 640, 20, FontDefines.DEFAULT_FONT, 26, Align.Center);
            textArea.addInputListener(this);
            textArea.setTintColor(ColorDefines.CREDITS);
            textArea.setText(CREDITS);
            textArea.setEnabled(true);
            addChild(textArea);

            this.returnButton = new ButtonAnim("ReturnButton", null, 0, 340, 300, FontDefines.DEFAULT_FONT, 26, Align.Center);
            returnButton.addInputListener(this);
            returnButton.setText(Localization.getString(StrCat.Buttons, "Return"));
            returnButton.setEnabled(true);
            addChild(returnButton);
        }

        public override void setVisible(bool visible)
        {
            base.setVisible(visible);

            if (visible)
            {
                gfx.requestFocus(returnButton);

                SoundDefines.playMusic(Music.CreditsScreen);
            }
            else
            {
                SoundDefines.stopMusic();
            }
        }

        /**
         * InputListener
         */
        public void handleInputEvent(InputEvent e)
        {
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                String ev = e.getText();
                if (ev == null)
                {
                    if (e.getSource() == returnButton)
                    {
                        Singletons.client.handleGUIEvent(GUIEvent.Return);
                    }
                }
                else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_FORWARD) == 0)
                {
                    // Forward and backward both just toggle between the two widgets, since the
                    // cycle has only two members.
                    if (e.getSource() == textArea)
                    {
                        gfx.requestFocus(returnButton);
                    }
                    else if (e.getSource() == returnButton)
                    {
                        gfx.requestFocus(textArea);
                    }
                }
                else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_BACKWARD) == 0)
                {
                    if (e.getSource() == textArea)
                    {
                        gfx.requestFocus(returnButton);
                    }
                    else if (e.getSource() == returnButton)
                    {
                        gfx.requestFocus(textArea);
                    }
                }
                else if (ev.CompareTo(AnimObject.FOCUS_TRAVERSE_ESCAPE) == 0)
                {
                    // Escape leaves the screen from either widget, whereas ConfigScreen returns on
                    // escape only from its return button.
                    Singletons.client.handleGUIEvent(GUIEvent.Return);
                }
            }
            else if (e.getID() == InputEvent.KEY_PRESSED || e.getID() == InputEvent.KEY_RELEASED)
            {
                // Scroll keys are forwarded only when a ButtonAnim owns focus, so the text area
                // scrolls while focus stays on the return button. Nothing is forwarded from here
                // when some other widget has focus.
                if (gfx.getFocusOwner() is ButtonAnim &&
                    ScrollBarAnim.isScrollKey(e.getKey().keyCode))
                {
                    textArea.handleInputEvent(e);
                }
            }
            else if (e.getID() == InputEvent.MOUSE_PRESSED)
            {
                // Wheel events are forwarded under the same rule, so the mouse wheel scrolls the
                // credits while a button holds focus.
                if ((e.getButton() == InputEvent.WHEEL_DOWN || e.getButton() == InputEvent.WHEEL_UP) &&
                    gfx.getFocusOwner() is ButtonAnim)
                {
                    textArea.handleInputEvent(e);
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
