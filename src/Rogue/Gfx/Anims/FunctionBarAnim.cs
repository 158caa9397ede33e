/*
 * Shows a bar anchored top right with four function icons, and slides it between y 0 and y -72 on
 * demand. Each icon takes frame i of a shared sheet, and an action from icon i goes to the game
 * screen as handleFunctionButton(i). The shown flag records the target of the latest slide, not
 * whether that slide has finished.
 */
namespace Rogue.Gfx.Anims
{
    using Jaldalin.Gfx;
    using Jaldalin.Gfx.Anims;

    public class FunctionBarAnim : ImageAnim, InputListener
    {
        private const int SHOW_Y = 0;
        private const int HIDE_Y = -72;
        private IconAnim[] icons;
        private Mutator mover;
        private bool shown;

        public FunctionBarAnim() : base("StatusBar", "rogue/images/interface/functionBar", 0, 0, AnimObject.Align.TopRight)
        {
            // The bar itself ignores clicks; only the icons, which are enabled and report to this
            // listener, react.
            this.setClickable(false);
            this.setZOffset(0.6f);

            this.shown = true;

            this.icons = new IconAnim[4];
            for (int i = 0; i < this.icons.Length; i++)
            {
                // Icons are spaced 72 apart from x 40: at 40, 112, 184 and 256.
                this.icons[i] = new IconAnim("FunctionIcon" + i, "rogue/images/interface/functionIcons",
                        40 + i * (36 * 2), 14, 2, 2, AnimObject.Align.TopLeft);
                this.icons[i].addInputListener(this);
                this.icons[i].setImageIndex(i, 0, 0);
                this.icons[i].setEnabled(true);

                this.addChild(this.icons[i]);
            }

            this.mover = new Mutator(this);

            this.addInputListener(this);
        }

        public bool isShown()
        {
            return this.shown;
        }

        /// <summary>
        /// Always restarts a slide toward SHOW_Y from the current position, even when already
        /// shown; stopping and clearing first keeps an unfinished hide from competing.
        /// </summary>
        public void show()
        {
            this.shown = true;
            this.mover.stop();
            this.mover.clearMutations();
            this.mover.addMutation(new Mutation(150, this.getPosition(),
                    new Position(this.getX(), SHOW_Y),
                    Mutation.Movement.Linear));
            this.mover.start();
        }

        public void hide()
        {
            // Unlike show, does nothing when already hidden.
            if (this.shown)
            {
                this.shown = false;
                this.mover.stop();
                this.mover.clearMutations();
                this.mover.addMutation(new Mutation(150, this.getPosition(),
                        new Position(this.getX(), HIDE_Y), Mutation.Movement.Linear));
                this.mover.start();
            }
        }

        public void toggleShown()
        {
            if (this.shown)
            {
                this.hide();
            }
            else
            {
                this.show();
            }
        }

        public void handleInputEvent(InputEvent e)
        {
            if (e.getID() == InputEvent.ACTION_EVENT)
            {
                // The icon's index is the button number passed on, so icon order decides which
                // function each button runs.
                for (int i = 0; i < this.icons.Length; i++)
                {
                    if (e.getSource() == this.icons[i])
                    {
                        Singletons.gameScreen.handleFunctionButton(i);
                        break;
                    }
                }
            }
        }
    }
}
