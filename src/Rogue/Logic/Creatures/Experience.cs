/*
 * Tracks a creature's experience points and the level they reach, using LEVELS as the minimum
 * points for each level. It derives level-based counts and a status text from them. setValue and
 * setLevel keep value and level in step, clamping both to between level 1 at 0 points and
 * MAX_LEVEL at LEVELS[MAX_LEVEL] points.
 */
using System;
namespace Rogue.Logic.Creatures
{
    public class Experience
    {
        public const int MAX_LEVEL = 20;
        /// <summary>
        /// The index is the level and the entry is the points needed to reach it, so level 3 starts
        /// at 30.
        /// </summary>
        public static int[] LEVELS = new int[]{0,0,10,30,60,100,150,210,280,360,450,550,660,780,910,1050,1200,1360,1530,1710,1900,2100,2400,2800,3300,3900,4600,5400,6300,7300,8400};

        private int value;
        private int level;

        public Experience()
        {
            this.setLevel(1);
        }
        public Experience(int value)
        {
            this.setValue(value);
        }

        public Experience(Experience experience)
        {
            this.value = experience.value;
            this.level = experience.level;
        }

        public override String ToString()
        {
            if (this.level == MAX_LEVEL) {
                return "("+Localization.getString(StrCat.StatusBarAnim,"Level")+" "+this.level+") "+Localization.getString(StrCat.StatusBarAnim,"Maxed Out");
            } else {
                return "("+Localization.getString(StrCat.StatusBarAnim,"Level")+" "+this.level+") "+this.value+"/"+this.getNextLevel();
            }
        }

        public int getValue() { return value; }
        public int getLevel() { return level; }
        public int getNextLevel() {
            // At MAX_LEVEL there is no next threshold, so -1 is returned.
            if (level < MAX_LEVEL) 
                return LEVELS[level+1]; 
            else
                return -1;
        }
        /// <summary>
        /// Integer division steps these every three levels: level 1 gives health 1, abilities 0,
        /// talents 0, and level 4 gives 2, 1, 1.
        /// </summary>
        public int getHealthMultiplier() {
            return (level+2)/3;
        }
        public int getAbilityChoices() {
            return (level+1)/3;
        }
        public int getTalentChoices() {
            return level/3;
        }

        public void setValue(int value)
        {
            if (value <= 0)
            {
                this.value = 0;
                this.level = 1;
            }
            else if (value < LEVELS[MAX_LEVEL])
            {
                this.value = value;

                // Counting starts from the current level, which the int constructor leaves at 0;
                // for 35 points the level climbs 0→1→2→3 and stops because LEVELS[4] is 60.
                while (value >= LEVELS[this.level+1]) {
                    this.level++;
                }
            }
            else
            {
                this.value = LEVELS[MAX_LEVEL];
                this.level = MAX_LEVEL;
            }
        }
        public void setLevel(int level)
        {
            if (level <= 0)
            {
                this.value = 0;
                this.level = 1;
            }
            else if (level < MAX_LEVEL)
            {
                this.value = LEVELS[level];
                this.level = level;
            }
            else
            {
                this.value = LEVELS[MAX_LEVEL];
                this.level = MAX_LEVEL;
            }
        }

    }
}
