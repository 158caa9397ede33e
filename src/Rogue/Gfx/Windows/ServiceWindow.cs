using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;

namespace Rogue.Gfx.Windows
{
    public abstract class ServiceWindow : WindowAnim
    {
        private TextAnim description;

        /// <summary>
        /// Creates a new service window that is not visible by default.
        /// </summary>
        public ServiceWindow(string name, int x, int y, int w, int h)
            : base(name, null, x, y, w, h, AnimObject.Align.TopLeft)
        {
            // New service windows start hidden. Note that this override runs during construction,
            // so the singletons may not be set yet.
            setVisible(false);

            description = new TextAnim("Description", 24, 20, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopLeft);
            addChild(description);
        }

        /// <summary>
        /// Returns the AnimObject that wants to request focus when this window is shown.
        /// </summary>
        public abstract AnimObject getFocusTarget();

        /// <summary>
        /// Shows the window.
        /// </summary>
        public abstract void show(ServiceType type);

        /// <summary>
        /// Returns the current description text.
        /// </summary>
        public string getDescription()
        {
            return description.getText();
        }

        /// <summary>
        /// Sets the window visible or not. If it's not visible, also close all child windows
		/// that can possibly be open from here.
        /// </summary>
        public override void setVisible(bool visible)
        {
            base.setVisible(visible);

            /* Close all possibly open windows. */
            if (visible == false) {
                if (Singletons.inventoryWindow != null) {
                    Singletons.inventoryWindow.hide();
                }
                if (Singletons.lootWindow != null) {
                    Singletons.lootWindow.hide();
                }
                if (Singletons.enchantWindow != null) {
                    Singletons.enchantWindow.hide();
                }
            }
        }

        /// <summary>
        /// Sets the text of the description label.
        /// </summary>
        public void setDescription(string text)
        {
            // The width leaves 28 pixels on each side, matching the left padding of the label: x
            // of 24 plus margin.
            description.setText(text, getWidth() - 56);
        }

        /// <summary>
        /// Updates the statistics Gold Spent and updates the player's gold text.
        /// </summary>
        protected void updateGoldSpent(int goldCoins)
        {
            // Assumes the parent is a TownWindow; the cast throws otherwise.
            Statistics.inc(Statistic.GOLD_SPENT, goldCoins);
            ((TownWindow)getParent()).updateStatusTexts();
            SoundDefines.playSound(Sound.UseCoins);
        }
    }
}
