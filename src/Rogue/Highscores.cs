/*
 * Keeps the shared high-score table in a static list that add keeps in rank order from best to
 * worst, at most HIGHSCORES (99) entries long. initialize or fromXMLNode must run before the list
 * methods, because the list is null until then. fromXMLNode rebuilds the list from saved XML in
 * file order and stamps the update time. toXMLTree writes the list back out in its current order.
 */
using System.Collections.Generic;
using Jaldalin.Gfx;
using Jaldalin.Utils;
using Jaldalin.XML;


namespace Rogue
{
    public static class Highscores
    {
        // Constants
        public const int HIGHSCORES = 99;
        public const int KING_SCORE = 1000000000; // 1 Milliard score.

        // Variables
        private static List<Highscore> highscores;  // The currently imported/exported highscores.
        /// <summary>
        /// Set only by fromXMLNode, from Sequencer.getCurrentTime; add and clear leave it
        /// unchanged.
        /// </summary>
        private static long updateTime;             // The time of the last highscores update.


        // Initialize highscores, resetting all previously saved highscores
        public static void initialize()
        {
            Debugger.debug("Highscores.initialize();");

            highscores = new List<Highscore>();
        }

        // Converts highscores into a XML tree for saving
        public static XMLTree toXMLTree()
        {
            // The entries attribute records the count, but fromXMLNode counts the children instead
            // of reading it.
            XMLTree tree = new XMLTree("<highscores entries=\"" + highscores.Count + "\"/>\n");
            for (int i = 0; i < highscores.Count; i++)
            {
                tree.getRoot().addChild(highscores[i].toXMLNode());
            }

            return tree;
        }

        // Import highscores from a XML node
        public static void fromXMLNode(XMLNode node)
        {
            // First clearing all previous highscores
            initialize();

            if (node != null)
            {
                XMLNode child = node.getChild();
                // Every child is wrapped whatever its name; a child not named "highscore" becomes
                // an empty record with a null name.
                int count = node.countChildren();
                for (int i = 0; i < count; i++)
                {
                    highscores.Add(new Highscore(child));

                    child = child.getNext();
                }
            }
            // Updating highscore timer
            updateTime = Sequencer.getCurrentTime();
        }


        // Highscore information getters
        public static int getEntries()
        {
            return highscores.Count;
        }

        public static Highscore get(int index)
        {
            // Index 0 is the best entry; an index outside 0..getEntries()-1 throws from the List
            // indexer.
            return highscores[index];
        }

        public static long getUpdateTime()
        {
            return updateTime;
        }


        // Adds a highscore if qualified.
        // Limits the number of highscores to a certain amount.
        public static bool add(string name, int turns, int score, bool female)
        {
            if (name != null)
            {
                int index = Highscores.highscores.Count;
                // Walks up from the worst entry and stops at the first one that ranks at least as
                // high: a higher score, or the same score in no more turns. The new record goes
                // just after that entry, so older entries stay ahead on a full tie. Example:
                // scores 500, 300 (50 turns), 300 (80 turns), 100; adding 300 in 60 turns moves
                // index from 4 to 3 to 2, stops at the 50-turn entry and inserts at 2.
                for (int i = Highscores.highscores.Count - 1; i >= 0; i--)
                {
                    Highscore highscore = Highscores.highscores[i];
                    if (highscore.score >= score && (highscore.score != score || highscore.turns <= turns))
                    {
                        break;
                    }
                    index = i;
                }
                // An index below Count means the record outranks an existing entry, and inserting
                // may grow the list to 100, so the last entry is dropped. Otherwise the record is
                // only appended while the table has room.
                if (index < Highscores.highscores.Count)
                {
                    Highscores.highscores.Insert(index, new Highscore(name, turns, score, female));
                    if (Highscores.highscores.Count > Highscores.HIGHSCORES)
                    {
                        Highscores.highscores.RemoveAt(Highscores.highscores.Count - 1);
                    }
                    return true;
                }
                else if (Highscores.highscores.Count < Highscores.HIGHSCORES)
                {
                    Highscores.highscores.Add(new Highscore(name, turns, score, female));
                    return true;
                }
            }
            return false;
        }

        // Clears all highscore records
        public static void clear()
        {
            highscores.Clear();
        }
    }
}
