/*
 * Draws a checkbox as an eight-frame image with a left-aligned text child and keeps a checked flag
 * that keyboard, gamepad and mouse input can toggle. The constructor picks a normal or mirrored
 * default texture, stretches it horizontally and registers the box as its own input listener.
 * handleInputEvent flips the state and reports it as a FOCUS_TRAVERSE_CHECK action event, sends
 * the configured action on Return, and maps other keys to focus traversal. update then picks the
 * frame from the enabled, pressed, hover and checked flags.
 */
using UnityEngine;

namespace Jaldalin.Gfx.Anims
{
    /* 
     * class for a checkbox image and text animation
     */
    public class CheckBoxAnim : ImageAnim, InputListener
    {
        /// <summary>
        /// Checked flag; setChecked changes it without any event, while input that changes it also
        /// raises FOCUS_TRAVERSE_CHECK.
        /// </summary>
        private bool state;
        /// <summary>
        /// When false, Space, gamepad A and mouse clicks no longer flip state; the constructor
        /// starts it as true.
        /// </summary>
        private bool togglable;
        /// <summary>
        /// Payload of the ACTION_EVENT sent on Return or keypad Enter, never on a toggle.
        /// </summary>
        private string action;

        private TextAnim textAnim;
        private Color tintColor;


        /* load checkbox image file (and 7 variations) and set position and other properties */
        public CheckBoxAnim(string name, string file, int x, int y, int w, AnimObject.Align align, bool mirrored = false)
            : this(name, file, x, y, w, null, 24, align, mirrored)
        {
        }

        /* load checkbox image file (and variations) and set position and other properties */
        /* also specify a different font and font size */
        public CheckBoxAnim(string name, string file, int x, int y, int w, Font font = null, int fontSize = 26, AnimObject.Align align = AnimObject.Align.Center , bool mirrored = false)
            : base(name, loadTexture(file, w, mirrored), x, y, 1, 8, align)
        {
            togglable = true;
            
            // With mirrored set, the text is placed at x 49 instead of 8; it is always
            // left-aligned.
            textAnim = new TextAnim("TextAnim", mirrored ? 49 : 8, 0, null, font, fontSize, AnimObject.Align.Left);
            tintColor = ENABLED_TEXT_COLOR;
            addChild(textAnim);

            // Registers the box as its own listener, so events delivered to this object reach
            // handleInputEvent.
            addInputListener(this);
            setFocusable(true);
        }

        /* @return Texture2D of loaded texture file */
        private static Texture2D loadTexture(string file, int w, bool mirrored)
        {
            // An explicit file wins over mirrored; mirrored chooses MIRRORED_CHECK_BOX over
            // DEFAULT_CHECK_BOX only when file is null.
            Texture2D texture = (file != null) ? (Texture2D)Resources.Load(file) : mirrored ? (Texture2D)Resources.Load(MIRRORED_CHECK_BOX) : (Texture2D)Resources.Load(DEFAULT_CHECK_BOX);

            // A positive w stretches only the width, tiling the middle third; otherwise the
            // texture keeps its own size.
            if (w > 0)
            {
                return Texturer.expandTexture(texture, w, 0);
            }

            return texture;
        }

        /* @return state boolean */
        public bool isChecked()
        {
            return state;
        }

        /* @return togglable boolean */
        public bool isTogglable()
        {
            return togglable;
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
            // isEnabled is read after the base call, so the text colour matches the new state.
            textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
        }

        public override void setOpacity(float opacity)
        {
            base.setOpacity(opacity);
            textAnim.setOpacity(opacity);
        }

        public override void setTintColor(Color tintColor)
        {
            // Remembered even while disabled and applied to the text once the box is enabled.
            this.tintColor = tintColor;
            textAnim.setTintColor(isEnabled() ? tintColor : DISABLED_TEXT_COLOR);
        }

        /* set state boolean */
        public void setChecked(bool state)
        {
            // Sets the flag directly: no event is raised, and the frame catches up on the next
            // update.
            this.state = state;
        }

        /* set togglable boolean */
        public void setTogglable(bool togglable)
        {
            this.togglable = togglable;
        }

        /* set action String */
        public void setAction(string action)
        {
            this.action = action;
        }

        /* set text String */
        public void setText(string text, int textOffset = 8)
        {
            textAnim.setText(text);
        }

        /* overridden update method (PP_MAIN) */
        public override void update()
        {
            // The frame index is two per situation plus 1 when checked: disabled 0/1, idle 2/3,
            // hovered 4/5, pressed 6/7. For example, an enabled, hovered, checked box shows 5, and
            // a press outranks hover.
            if (isEnabled())
            {
                if (mousePressed)
                {
                    if (state)
                    {
                        if (imageIndex != 7)
                        {
                            setImageIndex(7);
                        }
                    }
                    else
                    {
                        if (imageIndex != 6)
                        {
                            setImageIndex(6);
                        }
                    }
                }
                else if (focusGained)
                {
                    if (state)
                    {
                        if (imageIndex != 5)
                        {
                            setImageIndex(5);
                        }
                    }
                    else
                    {
                        if (imageIndex != 4)
                        {
                            setImageIndex(4);
                        }
                    }
                }
                else
                {
                    if (state)
                    {
                        if (imageIndex != 3)
                        {
                            setImageIndex(3);
                        }
                    }
                    else
                    {
                        if (imageIndex != 2)
                        {
                            setImageIndex(2);
                        }
                    }
                }
            }
            else
            {
                if (state)
                {
                    if (imageIndex != 1)
                    {
                        setImageIndex(1);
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
        }

        /* event handling method */
        public void handleInputEvent(InputEvent e)
        {
            switch (e.getID())
            {
                case InputEvent.KEY_PRESSED:
                    if (isEnabled())
                    {
                        // Space toggles but reports FOCUS_TRAVERSE_CHECK, while Return and keypad
                        // Enter send the action without toggling; Escape and Tab request focus
                        // moves.
                        KeyCode keyCode = e.getKey().keyCode;
                        
                        if (keyCode == KeyCode.Space)
                        {
                            // A box that is not togglable ignores Space entirely and sends no
                            // event.
                            if (togglable)
                            {
                                // The flag is flipped before the event is sent, so a listener
                                // reading isChecked during the event sees the new value.
                                state = !state;
                                processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_CHECK);
                            }
                        }
                        else if (keyCode == KeyCode.Return || keyCode == KeyCode.KeypadEnter)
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
                            // Gamepad keys are tested only when none of the keys above matched: A
                            // toggles like Space, B escapes, and left and right on the D-pad move
                            // focus.
                            if (keyCode == Gamepad.getKeyCode(Gamepad.A))
                            {
                                if (togglable)
                                {
                                    state = !state;
                                    processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_CHECK);
                                }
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
                    // The press must begin inside the bounds, which isInside checks against 0..w-1
                    // and 0..h-1.
                    if (e.getButton() == InputEvent.LEFT_BUTTON && bounds.isInside(e.getX(), e.getY()))
                    {
                        mousePressed = true;
                    }
                    break;
                case InputEvent.MOUSE_RELEASED:
                    if (e.getButton() == InputEvent.LEFT_BUTTON)
                    {
                        // A release toggles only when the box is enabled, the pointer is inside
                        // the bounds and the box is togglable; the pressed flag is cleared for any
                        // left release.
                        if (isEnabled() && bounds.isInside(e.getX(), e.getY()) && togglable)
                        {
                            state = !state;
                            processInputEvent(InputEvent.ACTION_EVENT, FOCUS_TRAVERSE_CHECK);
                        }

                        mousePressed = false;
                    }
                    break;
                case InputEvent.ARROW_RELEASED:
                case InputEvent.ARROW_HELD_DOWN:
                    // Up and down arrows move focus regardless of the enabled flag.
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
                    // Leaving the box drops hover and any pending press, so the pressed frame ends
                    // as soon as the pointer leaves.
                    focusGained = false;
                    mousePressed = false;
                    break;
            }
        }
    }
}
