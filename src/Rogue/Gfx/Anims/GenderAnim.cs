/*
 * Provides a two-state image button for picking a gender. The male button uses frames 0 and 2 for
 * unchecked and checked, and the female button uses 1 and 3. A left press inside its bounds checks
 * it and emits an action event carrying the action string. update keeps the frame in step with the
 * checked state each time it runs.
 */
namespace Rogue.Gfx.Anims
{
    using UnityEngine;
    using Jaldalin.Gfx;
    using Jaldalin.Gfx.Anims;

    public class GenderAnim : ImageAnim, InputListener
    {
        private bool state;
        private bool female;
        private string action;

        public GenderAnim(string name, string file, int x, int y, AnimObject.Align align, bool female) : 
            base(name, (Texture2D) Resources.Load(file), x, y, 2, 2, align)
        {
            this.female = female;
            // Shows the unchecked frame until the first update.
            this.setImageIndex(female ? 1 : 0, 0, 0);
            this.addInputListener(this);
            this.setFocusable(true);
        }

        public bool isChecked()
        {
            return this.state;
        }

        public string getAction()
        {
            return this.action;
        }

        public void setChecked(bool state)
        {
            this.state = state;
        }

        public void setAction(string action)
        {
            this.action = action;
        }

        /// <summary>
        /// A disabled button shows its unchecked frame even while state is true; the frame is set
        /// only when it differs from the current one.
        /// </summary>
        public override void update()
        {
            if (this.female)
            {
                if (this.isEnabled() && this.state)
                {
                    if (this.imageIndex != 3)
                    {
                        this.setImageIndex(3, 0, 0);
                    }
                }
                else if (this.imageIndex != 1)
                {
                    this.setImageIndex(1, 0, 0);
                }
            }
            else
            {
                if (this.isEnabled() && this.state)
                {
                    if (this.imageIndex != 2)
                    {
                        this.setImageIndex(2, 0, 0);
                    }
                }
                else if (this.imageIndex != 0)
                {
                    this.setImageIndex(0, 0, 0);
                }
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            switch (e.getID())
            {
                case InputEvent.MOUSE_PRESSED:
                {
                    // Presses with another button, outside the bounds or while disabled are
                    // ignored.
                    if (e.getButton() == InputEvent.LEFT_BUTTON && this.isEnabled()
                        && this.bounds.isInside(e.getX(), e.getY()))
                    {
                        // A press never unchecks; state returns to false only through setChecked.
                        this.state = true;
                        this.processInputEvent(InputEvent.ACTION_EVENT, this.action);
                    }
                    break;
                }
            }
        }
    }
}
