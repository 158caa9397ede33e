/*
 * Keeps a scrollable text log of 28 line anims backed by two ring buffers. Every printed line goes
 * to the main buffer, and chat lines also go to the chat buffer. Normally only the bottom three
 * lines show, with the upper two faded, while showHistory reveals all 28 and dims the town window.
 * offset counts lines scrolled back from the newest, and updateAnims refills every line anim from
 * whichever buffer is active.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.Utils;

namespace Rogue.Gfx.Anims
{
    public class CombatLogAnim : LayerAnim
    {
        //
        // CONSTANTS
        //

        private const int BUFFER = 200;

        /// <summary>
        /// Of the LINES anims, only the last SHOWN (3) are visible outside the history view.
        /// </summary>
        private const int LINES = 28;
        private const int SHOWN = 3;

        //
        // MEMBER VARIABLES
        //

        private TextAnim[] lines;
        private bool shown;

        private RingBuffer lineBuffer;
        private RingBuffer chatBuffer;
        private bool chatShown = false;
        private int offset;

        //
        // CONSTRUCTORS
        //

        public CombatLogAnim () : base ("CombatLogAnim", 0, 70, 1720, 0, AnimObject.Align.Bottom)
        {
            setZOffset (0.5f);

            lines = new TextAnim [LINES];
            for (int i = 0; i < LINES; i++)
            {
                // Anim 0 sits highest and the last anim sits at y = 0, the bottom: anim 27 is at 0
                // and anim 0 is at 27 * 36 = 972.
                lines [i] = new TextAnim ("TextAnim" + i, 0, (LINES - i - 1) * 36, null,
                    FontDefines.DEFAULT_FONT, 30, AnimObject.Align.BottomLeft);
                lines [i].setVisible (i >= LINES - SHOWN);
                lines [i].setTextColors (ColorDefines.TEXT_COLORS);
                addChild (lines [i]);
            }
            // The two upper visible lines fade to 0.3 and 0.5. The history view restores both to
            // full opacity.
            lines [LINES - SHOWN].setOpacity (0.3f);
            lines [LINES - SHOWN + 1].setOpacity (0.5f);

            lineBuffer = new RingBuffer (BUFFER);
            chatBuffer = new RingBuffer (BUFFER);
        }

        //
        // PUBLIC METHODS
        //

        public bool isHistoryShown ()
        {
            return shown;
        }

        public bool isChatShown ()
        {
            return chatShown;
        }

        public void println (string str, bool chat = false)
        {
            lineBuffer.addObject (str);
            if (chat)
            {
                chatBuffer.addObject (str);
            }

            updateAnims ();
        }

        public void reprintln (string str)
        {
            // Replaces only the newest main-buffer entry, not the chat buffer. The bottom anim is
            // updated directly only when not scrolled back; otherwise the change shows on the next
            // updateAnims.
            lineBuffer.setLastObject (str);

            if (offset == 0)
            {
                lines [lines.Length - 1].setText (str, 0);
            }
        }

        public void clear ()
        {
            // Empties only the main buffer, so chat lines remain.
            offset = 0;
            lineBuffer.removeAll ();

            for (int i = 0; i < lines.Length; i++)
            {
                lines [i].setText (null, 0);
            }
        }

        public void showHistory ()
        {
            if (!shown)
            {
                shown = true;

                for (int i = 0; i < LINES - SHOWN; i++)
                {
                    lines [i].setVisible (true);
                }
                lines [LINES - SHOWN].setOpacity (1);
                lines [LINES - SHOWN + 1].setOpacity (1);

                Singletons.townWindow.setOpacity (0.1f);
            }
        }

        public void hideHistory ()
        {
            if (shown)
            {
                shown = false;

                for (int i = 0; i < LINES - SHOWN; i++)
                {
                    lines [i].setVisible (false);
                }
                lines [LINES - SHOWN].setOpacity (0.3f);
                lines [LINES - SHOWN + 1].setOpacity (0.5f);

                Singletons.townWindow.setOpacity (1);
            }
        }

        public void handleHomeKey ()
        {
            // offset may not exceed the buffer size minus LINES, so the top anim never scrolls
            // past the oldest entry.
            if ((chatShown ? chatBuffer : lineBuffer).getSize () > LINES + offset)
            {
                offset = (chatShown ? chatBuffer : lineBuffer).getSize () - LINES;
                updateAnims ();
            }
        }

        public void handleEndKey ()
        {
            if (offset > 0)
            {
                offset = 0;
                updateAnims ();
            }
        }

        public void handleKeyUp ()
        {
            if (((chatShown ? chatBuffer : lineBuffer).getSize () > LINES + offset))
            {
                offset++;
                updateAnims ();
            }
        }

        public void handleKeyDown ()
        {
            if (offset > 0)
            {
                offset--;
                updateAnims ();
            }
        }

        public void handlePageUp ()
        {
            if ((chatShown ? chatBuffer : lineBuffer).getSize () > LINES + offset)
            {
                // Moves 25 lines but clamps at size - LINES. For example, with 100 lines and
                // offset 60, 28 + 60 + 25 = 113 > 100, so offset becomes 72.
                if (LINES + offset + 25 > (chatShown ? chatBuffer : lineBuffer).getSize ())
                {
                    offset = (chatShown ? chatBuffer : lineBuffer).getSize () - LINES;
                }
                else
                {
                    offset += 25;
                }
                updateAnims ();
            }
        }

        public void handlePageDown ()
        {
            if (offset > 0)
            {
                // Moves down 25 lines, clamping at the newest line, offset 0.
                if (offset - 25 < 0)
                {
                    offset = 0;
                }
                else
                {
                    offset -= 25;
                }
                updateAnims ();
            }
        }

        public void handleToggleKey ()
        {
            // Switching buffers resets the scroll. Opening the chat view opens the full history,
            // and leaving it closes the history.
            chatShown = !chatShown;
            offset = 0;

            if (chatShown)
            {
                showHistory ();
            }
            else
            {
                hideHistory ();
            }

            updateAnims ();
        }

        private void updateAnims ()
        {
            if (chatShown)
            {
                // The bottom anim shows the entry offset back from the newest, and each anim above
                // shows one older entry. For example, with offset 5, anim 27 shows
                // getLastObject(5) and anim 0 shows getLastObject(32).
                for (int i = 0; i < lines.Length; i++)
                {
                    lines [lines.Length - 1 - i].setText ((string)chatBuffer.getLastObject (offset + i), 0);
                }
            }
            else
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    lines [lines.Length - 1 - i].setText ((string)lineBuffer.getLastObject (offset + i), 0);
                }
            }
        }
    }
}
