/*
 * Draws a push button as a framed image with a text child and turns keyboard, gamepad and mouse
 * input into action events. The constructor stretches the frame texture horizontally, attaches the
 * text and registers the button as its own input listener. handleInputEvent records hover and
 * press state in the inherited focusGained and mousePressed flags and emits ACTION_EVENTs. update
 * reads those flags each frame to choose one of four frames. Enabled state and tint colour are
 * mirrored onto the text so it greys out with the button.
 */
using Jaldalin.Utils;
using System;
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
    /* 
     * class for a button image and text animation
     */
    public class ButtonAnim : ImageAnim, InputListener
    {
        /// <summary>
        /// Sent as the payload of the ACTION_EVENT raised on activation; it stays null until
        /// setAction is called.
        /// </summary>
        private string action;

        private TextAnim textAnim;
        /// <summary>
        /// Text colour to use while enabled, kept separately so it can be restored after the button
        /// is disabled and enabled again.
        /// </summary>
        private Color tintColor;


        /* load button image file (and variations) and set position and other properties */
        public ButtonAnim(string name, string file, int x, int y, int w, AnimObject.Align align) 
            : this(name, file, x, y, w, null, 26, align)
        {
        }

        /* load button image file (and variations) and set position and other properties */
        /* also specify a different font and font size */
        public ButtonAnim(string name, string file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center)
            : base(name, loadTexture(file, w), x, y, 1, 4, align)
        {
            textAnim = new TextAnim("TextAnim", 0, 0, null, font, fontSize);
            tintColor = ENABLED_TEXT_COLOR;
            addChild(textAnim);

            // Registers the button as its own listener, so events delivered to this object reach
            // handleInputEvent.
            addInputListener(this);
            setFocusable(true);
        }

        /* @return Texture2D of loaded texture file */
        private static Texture2D loadTexture(string file, int w)
        {
            // A null file falls back to DEFAULT_BUTTON.
            Texture2D texture = (file != null) ? (Texture2D)Resources.Load(file) : (Texture2D)Resources.Load(DEFAULT_BUTTON);

            // Only the width is stretched (height 0), so expandTexture keeps the left and right
            // thirds as caps and tiles the middle; a w of 0 or less keeps the texture's own size.
            if (w > 0)
            {
                return Texturer.expandTexture(texture, w, 0);
            }

            return texture;
        }

        /* @return action String associated with this button */
        public string getAction()
        {
            return action;
        }

        /* @return text String */
        public string getText()
        {
            return textAnim.getText();
        }

        /* enable/disable button */
        public override void setEnabled(bool enabled)
        {
            base.setEnabled(enabled);
            // isEnabled is read after the base call, so the text colour follows the state just
            // set.
            textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
        }

        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);
            textAnim.setOpacity(opacity);
        }

        public override void setTintColor(Color tintColor)
        {
            // Stored even while disabled, so the new colour appears once the button is enabled
            // again.
            this.tintColor = tintColor;
            textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
        }

        /* set action String */
        public void setAction(string action)
        {
            this.action = action;
        }

        /* set text String */
        public void setText(string text)
        {
            textAnim.setText(text);
        }

        /* overridden update method (PP_MAIN) */
        public override void update()
        {
            // Frames are 0 disabled, 1 idle, 2 hovered and 3 pressed; a press wins over hover, and
            // each index is set only when it changes.
            if (isEnabled())
            {
                if (mousePressed)
                {
                    if (imageIndex != 3)
                    {
                        setImageIndex(3);
                    }
                }
                else if (focusGained)
                {
                    if (imageIndex != 2)
                    {
                        setImageIndex(2);
                    }
                }
                else
                {
                    if (imageIndex != 1)
                    {
                        setImageIndex(1);
                    }
                }
            }
            else
            {
                if (imageIndex != 0)
                {
                    setImageIndex(0);
                }
            }
        }

        /* event handling method */
        public void handleInputEvent(InputEvent e)
        {
            switch (e.getID())
            {
                case InputEvent.KEY_PRESSED:
                    if (isEnabled())
                    {
                        // Space, Return and keypad Enter activate; Escape and Tab become
                        // focus-traversal requests, with Shift+Tab going backwards.
                        KeyCode keyCode = e.getKey().keyCode;
                        
                        if (keyCode == KeyCode.Space || keyCode == KeyCode.Return || keyCode == KeyCode.KeypadEnter)
                        {
                            processInputEvent(InputEvent.ACTION_EVENT, action);
                        }
                        else if (keyCode == KeyCode.Escape)
                        {
                            processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
                        }
                        else if (keyCode == KeyCode.Tab)
                        {
                            if (gfx.shiftPressed())
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
                            }
                            else
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
                            }
                        }
                        else if (gfx.getGamepadType() == GamepadType.Custom)
                        {
                            // Custom gamepad keys are checked only when none of the keyboard keys
                            // above matched: A activates, B escapes, and left and right on the
                            // D-pad move focus.
                            if (keyCode == Gamepad.getKeyCode(Gamepad.A))
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, action);
                            }
                            else if (keyCode == Gamepad.getKeyCode(Gamepad.B))
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_ESCAPE);
                            }
                            else if (keyCode == Gamepad.getKeyCode(Gamepad.DPAD_LEFT))
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
                            }
                            else if (keyCode == Gamepad.getKeyCode(Gamepad.DPAD_RIGHT))
                            {
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
                            }
                        }
                    }
                    break;
                case InputEvent.MOUSE_PRESSED:
                    // A press counts only when it starts inside the bounds; isInside checks 0..w-1
                    // and 0..h-1 and ignores the rect's own x and y.
                    if (e.getButton() == InputEvent.LEFT_BUTTON && bounds.isInside(e.getX(), e.getY()))
                        {
                            mousePressed = true;
                        }
                    break;
                case InputEvent.MOUSE_RELEASED:
                    if (e.getButton() == InputEvent.LEFT_BUTTON)
                    {
                        // The action fires on release and only if the pointer is still inside, so
                        // releasing elsewhere just cancels the pressed look.
                        if (isEnabled() && bounds.isInside(e.getX(), e.getY()))
                        {
                            processInputEvent(InputEvent.ACTION_EVENT, action);
                        }

                        mousePressed = false;
                    }
                    break;
                case InputEvent.ARROW_RELEASED:
                case InputEvent.ARROW_HELD_DOWN:
                    // Up and down arrows move focus back and forward whether or not the button is
                    // enabled.
                    if (e.getButton() == InputEvent.ARROW_UP)
                    {
                        processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_BACKWARD);
                    }
                    else if (e.getButton() == InputEvent.ARROW_DOWN)
                    {
                        processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_FORWARD);
                    }
                    break;
                case InputEvent.MOUSE_ENTERED:
                    focusGained = true;
                    break;
                case InputEvent.MOUSE_EXITED:
                    // Leaving the button clears both flags, so a press dragged outside no longer
                    // shows the pressed frame.
                    focusGained = false;
                    mousePressed = false;
                    break;
            }
        }
    }
}
