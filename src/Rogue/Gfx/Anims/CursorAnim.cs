/*
 * A targeting cursor drawn over the map, whose tile position is stored as an offset from the
 * player and drawn 64 pixels per tile. A caller first configures it through setData or
 * showAttackCursor, which stores the action kind, range and talent, spell or item, and can place
 * it on the last or nearest target. Moves then go through setLocation, which keeps each axis
 * within maxRadius and tints the image by the creature under it. finishCursorAction runs the
 * action stored for the cursor type at the absolute tile, advances the game state, remembers the
 * target and resets the cursor with clearData.
 */
using System;

using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;


using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Gfx.Anims
{
    //! Cursor animation
    public class CursorAnim : ImageAnim
    {
        /// <summary>
        /// Uses frame 0 of the targetCursor image as the neutral look; setLocation switches to
        /// frame 1 or 2 over creatures.
        /// </summary>
        public CursorAnim()
            : base("CursorAnim", "rogue/images/interface/targetCursor",
            0, 0, 3, 1, AnimObject.Align.Center)
        {
            // The location object must exist before setLocation, move or the absolute getters run,
            // since they all read or write its fields.
            location = new Location(0, 0);
        }

        //! Returns the last target of the cursor
        public Target getLastTarget()
        {
            return lastTarget;
        }

        //! Returns the X coordinate of the cursor
        public int getAbsoluteX()
        {
            // The stored location is relative to the player, so the absolute tile follows the
            // player; e.g. player at x 10 with offset -2 gives 8.
            return (location.x + Singletons.player.getX());
        }

        //! Returns the Y coordinate of the cursor
        public int getAbsoluteY()
        {
            return (location.y + Singletons.player.getY());
        }

        //! Returns the cursor type
        public CursorType getType()
        {
            return type;
        }

        //! Returns the max cursor radius
        public int getMaxRadius()
        {
            return maxRadius;
        }

        //! Returns talent
        public long getTalent()
        {
            return talent;
        }

        //! Returns spell
        public long getSpell()
        {
            return spell;
        }

        //! Returns item
        public Item getItem()
        {
            return item;
        }

        //! Sets the location of the cursor
        public void setLocation(int dx, int dy)
        {
            // Each axis is checked on its own, and an out-of-range value leaves that axis
            // unchanged rather than clamping it. For example, with maxRadius 3, offset (2,1) and a
            // request for (4,2), the result is (2,2). With maxRadius 0, only 0 is accepted.
            if (Math.Abs(dx) <= maxRadius)
            {
                location.x = dx;
            }

            if (Math.Abs(dy) <= maxRadius)
            {
                location.y = dy;
            }

            // Converts the tile offset to a pixel offset at 64 pixels per tile.
            base.setPosition(location.x * 64, location.y * 64);

            // The tint step is skipped when there is no area or player, but the position above is
            // still updated.
            if (Singletons.area != null && Singletons.player != null)
            {
                int tempX = Singletons.player.getX() + location.x;
                int tempY = Singletons.player.getY() + location.y;

                Creature creature = Singletons.area.getCreature(tempX, tempY);

                // A creature counts only if it is visible, its tile is known and the shadow tile
                // there is not 47. Otherwise the neutral frame is used, so the cursor does not
                // give away creatures the player cannot see.
                if (creature != null && !creature.isInvisible() && Singletons.area.isKnown(tempX, tempY)
                    && Singletons.area.getShadowTile(tempX, tempY) != 47)
                {
                    // The player and friends get frame 1, enemies get frame 2, and creatures that
                    // are neither get frame 0.
                    if (creature.isFriend(Singletons.player) || creature == Singletons.player)
                    {
                        setImageIndex(1, 0, 0);
                    }
                    else if (creature.isEnemy(Singletons.player))
                    {
                        setImageIndex(2, 0, 0);
                    }
                    else
                    {
                        setImageIndex(0, 0, 0);
                    }
                }
                else
                {
                    setImageIndex(0, 0, 0);
                }
            }
        }

        //! Sets all data to cursor
        public void setData(CursorType type, Item item)
        {
            // Zeroes maxRadius without moving or showing the cursor. Because of that, later
            // setLocation calls accept only the player's own tile until the longer overload sets a
            // radius.
            this.type = type;
            this.maxRadius = 0;
            this.talent = 0;
            this.spell = 0;
            this.item = item;
        }

        //! Sets all data to cursor
        public void setData(CursorType type, int dx, int dy, int maxRadius, long talent, long spell, Item item)
        {
            // These fields are stored before the location is worked out, because setLocation below
            // reads maxRadius to accept the offset.
            this.type = type;
            this.maxRadius = maxRadius;
            this.talent = talent;
            this.spell = spell;
            this.item = item;

            //Check if cursor need last target or nearest monster location
            if (dx == 0 && dy == 0 && maxRadius > 0)
            {
                //Is last cursor target still valid
                if (lastTarget != null
                    && lastTarget.canBeTargeted(Singletons.player, maxRadius, spell))
                {
                    // The last target is kept as absolute coordinates, so it is turned back into
                    // an offset from the player's current tile.
                    dx = lastTarget.getX() - Singletons.player.getX();
                    dy = lastTarget.getY() - Singletons.player.getY();
                }
                else
                {
                    // The search uses maxRadius + 1, and the per-axis check below rejects whatever
                    // falls outside the square range.
                    Creature nearestTarget = Singletons.area.getNearestPlayerTarget(maxRadius + 1);

                    // For Cast and Scroll cursors, the nearest creature is used only if the
                    // selected spell or the scroll's effect is hostile to it. The Scroll branch
                    // assumes item is a Scroll.
                    if (nearestTarget != null && (type != CursorType.Cast || Spells.isHostileAgainst(spell, nearestTarget))
                        && (type != CursorType.Scroll || Scrolls.isHostileAgainst(((Scroll)item).getEffect(), nearestTarget)))
                    {
                        int toDX = Math.Abs(nearestTarget.getX() - Singletons.player.getX());
                        int toDY = Math.Abs(nearestTarget.getY() - Singletons.player.getY());

                        // The range is square, with each axis up to maxRadius. For example, with
                        // radius 8, a creature at offset (9,3) fails the check and the cursor
                        // stays on the player.
                        if (toDX <= maxRadius && toDY <= maxRadius)
                        {
                            dx = nearestTarget.getX() - Singletons.player.getX();
                            dy = nearestTarget.getY() - Singletons.player.getY();
                        }
                    }
                }
            }

            // Runs even when no target was found, so the cursor starts on the player and its frame
            // is refreshed.
            setLocation(dx, dy);

            // A radius of 0 leaves the cursor hidden, and finishCursorAction does nothing while it
            // is hidden.
            if (maxRadius > 0)
            {
                setVisible(true);
            }
        }

        //! Clears all data from cursor
        public void clearData(bool lastTarget = false)
        {
            // The last target survives an ordinary clear and is forgotten only when true is
            // passed.
            if (lastTarget)
            {
                this.lastTarget = null;
            }

            type = CursorType.Undefined;
            // The location is reset before maxRadius is zeroed. An offset of 0 passes the radius
            // check at any non-negative radius.
            setLocation(0, 0);
            maxRadius = 0;
            talent = 0;
            spell = 0;
            item = null;
            setVisible(false);
        }

        //! Moves cursor
        public void move(int dx, int dy)
        {
            // Moves relative to the current offset. Because setLocation refuses out-of-range axes,
            // the cursor stops at the edge of the range; e.g. radius 2 at x 2 moving +1 stays at
            // 2.
            setLocation(location.x + dx, location.y + dy);
        }

        //! Shows attack cursor
        public void showAttackCursor(long talent)
        {
            // Only the values 2 and 8 are handled: 2 opens an Attack cursor and 8 opens a Shoot
            // cursor. Any other value only prints the no-ranged-weapon message.
            int attackRadius = Singletons.player.getAttackRadius(true);

            if (attackRadius == 2)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                    "Select a target to attack at and press %s:", new object[] { "$7[Enter]$0" }), false);
                setData(CursorType.Attack, 0, 0, attackRadius, talent, 0, null);
            }
            else if (attackRadius == 8)
            {
                // The main-hand item is cast to Weapon here. While it reports being slowed, no
                // cursor is opened.
                if (((Weapon)Singletons.player.getMainHandItem()).isSlowed())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                        "You can't shoot with that before rearming."), false);

                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
                else
                {
                    String attackString = Localization.getString(StrCat.CursorAnim, "shoot");

                    // Only these three talents add their name to the prompt. Other talent values
                    // still open the Shoot cursor with the plain verb.
                    if (talent == Talents.AIMED_SHOT)
                    {
                        attackString += " " + Talents.getLowerCaseName(Talents.AIMED_SHOT);
                    }
                    else if (talent == Talents.MULTI_SHOT)
                    {
                        attackString += " " + Talents.getLowerCaseName(Talents.MULTI_SHOT);
                    }
                    else if (talent == Talents.STEADY_SHOT)
                    {
                        attackString += " " + Talents.getLowerCaseName(Talents.STEADY_SHOT);
                    }

                    Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                        "Select a target to %s at and press %s:", new object[] { attackString, "$7[Enter]$0" }), false);
                    setData(CursorType.Shoot, 0, 0, attackRadius, talent, 0, null);
                }
            }
            else
            {
                Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                    "You can't make ranged attacks without a ranged weapon."), false);
            }
        }

        //! Performs cursor action
        public void finishCursorAction()
        {
            // A hidden cursor means no targeting is in progress, so a confirm press is ignored.
            if (isVisible())
            {
                ActionState actionState = ActionState.Undefined;

                // The chosen tile is recorded before the action runs, so the next setData with a
                // zero offset can aim at it again.
                lastTarget = new Target(getAbsoluteX(), getAbsoluteY());

                switch (type)
                {
                    case CursorType.Attack:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                                "You can't attack yourself."), false);
                            
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                        else
                        {
                            // A CancelAction result from attackAt is reported to the player as
                            // attacking an empty space.
                            actionState = Actions.attackAt(Singletons.player, getAbsoluteX(), getAbsoluteY(), talent);

                            if (actionState == ActionState.CancelAction)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                                    "You can't attack empty spaces."), false);
                                
                                SoundDefines.playSound(Sound.CantUse, null, null);
                            }
                        }
                        break;
                    case CursorType.Charge:
                        actionState = Actions.chargeAt(Singletons.player, getAbsoluteX(), getAbsoluteY(), true);
                        break;
                    case CursorType.Shoot:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                                "You can't shoot at yourself."), false);
                            
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                        else
                        {
                            actionState = Actions.shootAt(Singletons.player, getAbsoluteX(), getAbsoluteY(), talent, true);
                        }
                        break;
                    case CursorType.Throw:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.CursorAnim,
                                "You can't throw at yourself."), false);
                            
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                        else
                        {
                            actionState = Actions.throwAt(Singletons.player, getAbsoluteX(), getAbsoluteY(), item, talent, true);
                        }
                        break;
                    case CursorType.Cast:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            // Cast uses the spell currently selected in the spellbook window
                            // rather than the spell field stored by setData.
                            actionState = Actions.selfCastSpell(Singletons.player, Singletons.spellbookWindow.getSelectedSpell(), false);
                        }
                        else
                        {
                            actionState = Actions.castSpellAt(Singletons.player, getAbsoluteX(), getAbsoluteY(),
                                Singletons.spellbookWindow.getSelectedSpell(), true);
                        }
                        break;
                    case CursorType.Look:
                        actionState = Actions.lookAt(getAbsoluteX(), getAbsoluteY());
                        break;
                    case CursorType.Focus:
                        actionState = Actions.focusAt(Singletons.player, getAbsoluteX(), getAbsoluteY());
                        break;
                    case CursorType.Amulet:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            // Amulet and Scroll cursors treat the player's own tile as a
                            // self-cast, using item cast to the matching type.
                            actionState = Actions.selfCastAmulet(Singletons.player, (Amulet)item);
                        }
                        else
                        {
                            actionState = Actions.castAmuletAt(Singletons.player, (Amulet)item, getAbsoluteX(), getAbsoluteY(), true);
                        }
                        break;
                    case CursorType.Scroll:
                        if (Singletons.player.getX() == getAbsoluteX() && Singletons.player.getY() == getAbsoluteY())
                        {
                            actionState = Actions.selfCastScroll(Singletons.player, (Scroll)item);
                        }
                        else
                        {
                            actionState = Actions.castScrollAt(Singletons.player, (Scroll)item, getAbsoluteX(), getAbsoluteY(), true);
                        }
                        break;
                    case CursorType.Wand:
                        actionState = Actions.zapWandAt(Singletons.player, (Wand)item, getAbsoluteX(), getAbsoluteY(), true);
                        break;
                    case CursorType.Equalizer:
                        actionState = Actions.shootEqualizerAt(Singletons.player, (Tool)item, getAbsoluteX(), getAbsoluteY(), true);
                        break;
                }

                // A WaitForAnim result moves the game into its animation-wait state and a
                // FinishAction result ends the turn. Any other result, such as Undefined from the
                // refusal branches or CancelAction, leaves the turn as it is.
                if (actionState == ActionState.WaitForAnim)
                {
                    GameLogic.setGameState(GameState.WaitForAnim);
                }
                else if (actionState == ActionState.FinishAction)
                {
                    GameLogic.skipTurn();
                }

                // The last target is kept when a tile or creature exists at the chosen spot.
                // Otherwise it is cleared along with the rest of the cursor data.
                if (Singletons.area.getTile(getAbsoluteX(), getAbsoluteY()) != null
                    || Singletons.area.getCreature(getAbsoluteX(), getAbsoluteY()) != null)
                {
                    clearData();
                }
                else
                {
                    clearData(true);
                }
            }
        }

        /// <summary>
        /// Absolute map coordinates of the last confirmed cursor position, used to pre-aim the next
        /// cursor.
        /// </summary>
        private Target lastTarget = null;
        /// <summary>
        /// Offset in tiles from the player's position, kept within maxRadius per axis by
        /// setLocation.
        /// </summary>
        private Location location;
        private CursorType type = CursorType.Undefined;
        /// <summary>
        /// The largest allowed per-axis offset. At 0, the cursor cannot leave the player's tile and
        /// setData does not show it.
        /// </summary>
        private int maxRadius = 0;
        private long talent = 0;
        private long spell = 0;
        private Item item = null;
    }
}
