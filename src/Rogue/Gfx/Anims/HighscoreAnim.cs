/*
 * Shows a scrolling highscore table of sixteen rows in four text columns: rank, name, turns and
 * score. A vertical scroll bar holds the first visible row. updateLines rebuilds all four column
 * strings from that row and from Highscores, and it runs again whenever the bar reports a scroll.
 * Input handling passes scroll keys, wheel, sticks and arrows to the bar while it is visible, and
 * turns Escape, Tab and some gamepad buttons into focus-traversal actions.
 */
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using UnityEngine;

namespace Rogue.Gfx.Anims
{
    public class HighscoreAnim : ImageAnim, InputListener
    {
        /// <summary>
        /// Rows shown at once; it is also the view range of the scroll bar and the number of ranks
        /// written on each refresh.
        /// </summary>
        private const int LINES = 16;
        private TextAnim ranks;
        private TextAnim names;
        private TextAnim turns;
        private TextAnim scores;
        private ScrollBarAnim scrollBar;

        public HighscoreAnim(int x, int y, AnimObject.Align align) : base("HighscoreAnim", "rogue/images/interface/highscores", x, y, 1, 1, align)
        {
            ranks = new TextAnim("Ranks", 638, 17, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
            ranks.setTintColor(ColorDefines.ORANGE);
            addChild(ranks);
            names = new TextAnim("Names", 58, 17, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopLeft);
            names.setTintColor(ColorDefines.WHITE);
            addChild(names);
            turns = new TextAnim("Turns", 168, 17, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
            turns.setTintColor(ColorDefines.SILVER);
            addChild(turns);
            scores = new TextAnim("Scores", 8, 17, null, FontDefines.DEFAULT_FONT, 26, AnimObject.Align.TopRight);
            scores.setTintColor(ColorDefines.WHITE);
            addChild(scores);
            scrollBar = new ScrollBarAnim("ScrollBar", null, -60, 7, 536, ScrollBarAnim.Axis.Vertical, AnimObject.Align.Right);
            // The bar spans 99 lines whatever the number of stored entries, so ranks can run up to
            // 99 while rows past the last entry stay empty.
            scrollBar.setLineCount(99);
            scrollBar.setViewRange(LINES);
            scrollBar.setEnabled(true);
            // The table listens to its own bar, which is how BAR_SCROLLED events reach
            // handleInputEvent.
            scrollBar.addInputListener(this);
            addChild(scrollBar);
            addInputListener(this);
            setFocusable(true);
        }

        public bool isScrollBarVisible()
        {
            return scrollBar.isVisible();
        }

        /// <summary>
        /// Keeps the enabled state of the scroll bar in step with the table.
        /// </summary>
        public override void setEnabled(bool enabled)
        {
            base.setEnabled(enabled);
            scrollBar.setEnabled(enabled);
        }

        /// <summary>
        /// Pass true to jump back to the top; false keeps the current scroll position, as after a
        /// scroll event.
        /// </summary>
        public void updateLines(bool resetFirstLine)
        {
            if (resetFirstLine)
            {
                scrollBar.setFirstLine(0);
            }
            string columnText = "";
            for (int i = 0; i < LINES; i++)
            {
                columnText = columnText + (scrollBar.getFirstLine() + i + 1) + ".\n";
            }
            ranks.setText(columnText, 0);
            columnText = "";
            string turnsText = "";
            string scoresText = "";
            for (int j = 0; j < LINES; j++)
            {
                // Only rows that have an entry get a name, turns and score, so these columns can
                // end before the rank column does.
                if (j + scrollBar.getFirstLine() < Highscores.getEntries())
                {
                    Highscore highscore = Highscores.get(j + scrollBar.getFirstLine());
                    columnText = columnText + highscore.name + "\n";
                    turnsText = turnsText + highscore.turns + "\n";
                    // A score of exactly 1000000000 is shown as a localized Queen or King label
                    // instead of the number, chosen by the entry's female flag.
                    if (highscore.score == 1000000000)
                    {
                        scoresText += (highscore.female ? ("* " + Localization.getString(StrCat.CreatureNames, "Queen") + " *\n") : ("* " + Localization.getString(StrCat.CreatureNames, "King") + " *\n"));
                    }
                    else
                    {
                        scoresText = scoresText + highscore.score + "\n";
                    }
                }
            }
            names.setText(columnText, 0);
            turns.setText(turnsText, 0);
            scores.setText(scoresText, 0);
        }

        public void handleInputEvent(InputEvent e)
        {
            int eventId = e.getID();
            // Scroll notifications are acted on only when they come from the table's own bar; all
            // other ids go through the switch.
            if (eventId != InputEvent.BAR_SCROLLED)
            {
                switch (eventId)
                {
                    case InputEvent.KEY_PRESSED:
                    case InputEvent.KEY_HELD_DOWN:
                        {
                            // Keys are ignored while the table is disabled; the mouse, stick and
                            // arrow cases below are not gated this way.
                            if (!isEnabled())
                            {
                                return;
                            }
                            KeyCode keyCode = e.getKey().keyCode;
                            // Scroll keys are consumed even when the bar is hidden, so they never
                            // reach the focus handling below.
                            if (ScrollBarAnim.isScrollKey(keyCode))
                            {
                                if (scrollBar.isVisible())
                                {
                                    scrollBar.handleInputEvent(e);
                                    return;
                                }
                                return;
                            }
                            else
                            {
                                if (keyCode == KeyCode.Escape)
                                {
                                    // Escape, Tab and Shift+Tab become focus-traversal actions
                                    // raised through processInputEvent.
                                    processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_ESCAPE);
                                    return;
                                }
                                if (keyCode == KeyCode.Tab)
                                {
                                    if (AnimObject.gfx.shiftPressed())
                                    {
                                        processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
                                        return;
                                    }
                                    processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
                                    return;
                                }
                                else if (AnimObject.gfx.getGamepadType() == GamepadType.Custom)
                                {
                                    if (keyCode == Gamepad.getKeyCode(Gamepad.B))
                                    {
                                        processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_ESCAPE);
                                        return;
                                    }
                                    if (keyCode == Gamepad.getKeyCode(Gamepad.LEFT_BUMPER))
                                    {
                                        processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_BACKWARD);
                                        return;
                                    }
                                    if (keyCode == Gamepad.getKeyCode(Gamepad.RIGHT_BUMPER))
                                    {
                                        processInputEvent(InputEvent.ACTION_EVENT, AnimObject.FOCUS_TRAVERSE_FORWARD);
                                        return;
                                    }
                                }
                                break;
                            }
                        }

                    case InputEvent.MOUSE_PRESSED:
                        // Only wheel presses are passed on, and only while the bar is visible;
                        // other buttons leave the switch unhandled.
                        if ((e.getButton() == InputEvent.WHEEL_UP || e.getButton() == InputEvent.WHEEL_DOWN) && scrollBar.isVisible())
                        {
                            scrollBar.handleInputEvent(e);
                            return;
                        }
                        break;

                    case InputEvent.GAMEPAD_INPUT:
                        if ((e.getButton() == InputEvent.LEFT_STICK || e.getButton() == InputEvent.RIGHT_STICK) && scrollBar.isVisible())
                        {
                            scrollBar.handleInputEvent(e);
                            return;
                        }
                        break;

                    // Arrow input is consumed whether or not the bar is visible.
                    case InputEvent.ARROW_PRESSED:
                    case InputEvent.ARROW_HELD_DOWN:
                        {
                            if (scrollBar.isVisible())
                            {
                                scrollBar.handleInputEvent(e);
                                return;
                            }
                            return;
                        }

                    default:
                        return;
                }
            }
            else if (e.getSource() == scrollBar)
            {
                updateLines(false);
            }
        }
    }
}
