/*
 * Holds one high-score record (player name, turn count, score and a female flag) as a value type.
 * It converts the record to and from an XMLNode named "highscore" that has one attribute per
 * field, so a list of records can be saved and loaded again.
 */
using System;
using Jaldalin;
using Jaldalin.Gfx;
using Jaldalin.Utils;
using Jaldalin.XML;

namespace Rogue
{
    public struct Highscore
    {
        // Variables
        public string name;
        public int turns;
        public int score;
        public bool female;

        // Constructors
        public Highscore(string name, int turns, int score, bool female)
        {
            this.name = name;
            this.turns = turns;
            this.score = score;
            this.female = female;
        }

        public Highscore(Highscore highscore)
        {
            // Copies the name string rather than sharing the reference; a null name stays null.
            this.name = highscore.name != null ? String.Copy(highscore.name) : null;
            this.turns = highscore.turns;
            this.score = highscore.score;
            this.female = highscore.female;
        }

        public Highscore(XMLNode node)
        {
            // A node that is null, has no name or is not named "highscore" gives an empty record
            // with a null name and zeroes instead of throwing.
            if (node != null && node.getName() != null && node.getName().CompareTo("highscore") == 0)
            {
                this.name = node.getAttribute("name");
                this.turns = node.getIntAttribute("turns");
                this.score = node.getIntAttribute("score");
                this.female = node.getBooleanAttribute("female");
            }
            else
            {
                this.name = null;
                this.turns = 0;
                this.score = 0;
                this.female = false;
            }
        }

        // Getting highscore as a XML node to save it
        public XMLNode toXMLNode()
        {
            XMLNode nodeHighscore = new XMLNode("highscore");
            nodeHighscore.addAttribute("name", this.name);
            nodeHighscore.addAttribute("turns", "" + this.turns);
            nodeHighscore.addAttribute("score", "" + this.score);
            // The bool is written through string concatenation, which gives "True" or "False".
            nodeHighscore.addAttribute("female", "" + this.female);

            return nodeHighscore;
        }

    }
}
