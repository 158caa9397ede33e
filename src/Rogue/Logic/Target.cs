/*
 * Describes what an action aims at, either a creature or, when none stands there, a map location,
 * and decides whether a given source may target it within a square radius.
 */
using System;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic {
    public class Target {
        private Creature creature = null;
        private Location location = null;
        
        /// <summary>
        /// The chained constructor runs first and looks up a creature on the tile; the location is
        /// kept only when the tile is empty.
        /// </summary>
        public Target(int x, int y) : this(Singletons.area.getCreature(x, y)) {
            if (creature == null) {
                location = new Location(x, y);
            }
        }
        
        public Target(Location location) : this(Singletons.area.getCreature(location.x, location.y)) {
            if (creature == null) {
                this.location = location;
            }
        }
        
        public Target(Creature creature) {
            this.creature = creature;
        }
        
        public override string ToString() {
            if (creature != null) {
                return "Target ["+creature+" at "+getX()+", "+getY()+"]";
            }
            return "Target ["+location+"]";
        }

        public bool isCreature() {
            return creature != null;
        }
        
        public Creature getCreature() {
            return creature;
        }
        
        /// <summary>
        /// A creature target follows the creature's current position, while a location target stays
        /// fixed.
        /// </summary>
        public int getX() {
            if (creature != null) {
                return creature.getX();
            }
            return location.x;
        }
        
        public int getY() {
            if (creature != null) {
                return creature.getY();
            }
            return location.y;
        }
        
        public bool canBeTargeted(Creature src, int radius) {
            // Plain targeting uses spell id 0, which skips the spell range rule.
            return canBeTargeted(src, radius, 0);
        }

        /// <summary>
        /// A null source always fails. A creature target must be other than the source, alive, not
        /// invisible, on a lit tile and seen from the source by canBeSeen; a location target must
        /// be lit and pass canBeSeen or wallCanBeSeen. For a spell, a nonzero id, the source must
        /// also be blinded, know FOCUSED_CAST or be adjacent. The radius is a square: with radius
        /// 3, an offset of (3, -2) passes and (4, 0) fails.
        /// </summary>
        public bool canBeTargeted(Creature src, int radius, long spell) {
            if (src != null) {
                if (creature != null) {
                    // Since && binds tighter than ||, a friend is rejected when the spell is
                    // hostile to it, and an enemy when it is not.
                    if (creature.isFriend(src) && Spells.isHostileAgainst(spell, creature) || creature.isEnemy(src) &&  !Spells.isHostileAgainst(spell, creature)) { // don't target friends with harmful spells and vice versa
                        return false;
                    }
                    if (creature != src && 
                        !creature.isDead() && 
                        !creature.isInvisible() && 
                        Singletons.area.isLit(creature.getX(), creature.getY()) && 
                        Singletons.area.canBeSeen(src.getX(), src.getY(), creature.getX(), creature.getY()) && (
                                spell == 0 || src.isAffectedBy(Effects.BLINDED) || src.isTalentKnown(Talents.FOCUSED_CAST) || 
                                Math.Abs(creature.getX() - src.getX()) <= 1 && Math.Abs(creature.getY() - src.getY()) <= 1
                            ) && 
                        Math.Abs(creature.getX() - src.getX()) <= radius && Math.Abs(creature.getY() - src.getY()) <= radius) {

                        return true;
                    }
                }
                else if (location != null && Singletons.area.isLit(location.x, location.y) && (
                            Singletons.area.canBeSeen(src.getX(), src.getY(), location.x, location.y) ||
                            Singletons.area.wallCanBeSeen(src, location.x, location.y) // target isn't really Lit, but we still need to handle cannons and nets
                        )) {
                        
                        if (spell == 0 || src.isAffectedBy(Effects.BLINDED) || src.isTalentKnown(Talents.FOCUSED_CAST) || 
                                Math.Abs(location.x - src.getX()) <= 1 && Math.Abs(location.y - src.getY()) <= 1
                            ) {

                            if (Math.Abs(location.x - src.getX()) <= radius && Math.Abs(location.y - src.getY()) <= radius) {
                                return true;
                            }
                        }
                }
            }
            return false;
        }
    }
}
