/*
 * Resolves player and creature actions against the shared game state in Singletons: the current
 * area, the player, the combat log, the game screen and the animation layer. lookAt, focusAt and
 * jumpAt each return an ActionState. FinishAction means the action took effect and CancelAction
 * means it did nothing, while an accepted jump returns whatever the movement animation's jumpAt
 * returns. canAttackCheck runs an ordered chain of charm, lust and fear checks to decide whether a
 * source creature may attack a target right now. Along the way it may convert or frighten the
 * source. The smaller helpers compute modifiers, format coloured log text and shuffle lists in
 * place.
 */
using System;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic
{
	public static partial class Actions
	{
        /// <summary>
        /// Upper radii for attacking, shooting, throwing, casting and looking, exposed as public
        /// values for callers.
        /// </summary>
        public const int MAX_ATTACK_RADIUS	= 2;
        public const int MAX_SHOOT_RADIUS	= 8;
        public const int MAX_THROW_RADIUS	= 5;
        public const int MAX_CAST_RADIUS	= 8;
        public const int MAX_LOOK_RADIUS	= 8;

        /// <summary>
        /// Shadow tile value that marks fog. lookAt reports darkness on it, and focusAt refuses
        /// player orders into it.
        /// </summary>
        private const int SHADOW_FOG = 47;

        /// <summary>
        /// Talent value that getOffhandItem compares against to choose the shield fist over the
        /// weapon fist.
        /// </summary>
        private const long MONK_TALENT = 1024L;
        /// <summary>
        /// Bit masks tested with &amp; against a spell value in getSpellHitModifier. They are
        /// checked in the order celestial, draconic, infernal, so a spell with bits in more than
        /// one mask gets the first matching school's cap.
        /// </summary>
        private const long CELESTIAL_MAGIC = 1023L;
        private const long DRACONIC_MAGIC = 1047552L;
        private const long INFERNAL_MAGIC = 1072693248L;
        /// <summary>
        /// Third-leg effect flag which, when the target carries it, makes an attacking drake join
        /// the target in canAttackCheck.
        /// </summary>
        private const long CHOKE_THE_LIZARD = 256L;

        /// <summary>
        /// Dice results used by jumpAt. PERFECT_SUCCESS is forced as the result under Leap of
        /// Faith, and MAJOR_FAILURE is the one failing result handled separately.
        /// </summary>
        private const int PERFECT_SUCCESS = 1;
        private const int MAJOR_FAILURE = 12;

        /// <summary>
        /// Colour markup prefixes embedded in log strings. Every formatted value is closed with
        /// COLOR_DEFAULT.
        /// </summary>
        private const string COLOR_DEFAULT = "$0";
        private const string COLOR_RED = "$1";
        private const string COLOR_GREEN = "$2";
        private const string COLOR_INFO = "$7";

        /// <summary>
        /// Straight-line distance rounded down by the int cast. (0,0) to (3,4) gives 5, and a
        /// diagonal neighbour at (1,1) gives sqrt(2) truncated to 1, the same as an orthogonal
        /// neighbour.
        /// </summary>
        public static int getDistance(int x1, int y1, int x2, int y2)
        {
            int dx = x2 - x1;
            int dy = y2 - y1;

            // returns truncated distance
            return (int) Math.Sqrt((double) (dx * dx + dy * dy));
        }

        //action helpers
        public static int getDeflectModifier(int x, int y)
        {
            // Deflect modifier of whichever creature stands on the tile; an empty tile gives 0.
            Creature creature = Singletons.area.getCreature(x, y);
            if (creature != null)
                return creature.getDeflectModifier();
            return 0;
        }

        /// <summary>
        /// Returns 2 when the target carries the Eye of the Beholder and 1 otherwise, including
        /// when either creature is null. The source is only checked for null.
        /// </summary>
        public static int getBeholderMultiplier(Creature src, Creature dst)
        {
            if (src != null && dst != null)
            {
                ItemArray targetItemArray = dst.getItemArray();
                if (targetItemArray.contains("Eye of the Beholder"))
                    return 2;
            }
            return 1;
        }

        /// <summary>
        /// Formats "modified / base" for lookAt. The modified value is green when above the base,
        /// red when below and in the info colour when equal; for example, 14 and 12 give a green 14
        /// followed by " / 12".
        /// </summary>
        private static string getAbilityString(int leftValue, int rightValue)
        {
            string text = "";
            if (leftValue > rightValue)
                text += COLOR_GREEN + leftValue + COLOR_INFO +
                                                " / " + rightValue;
            else
                if (leftValue < rightValue)
                    text += COLOR_RED + leftValue + COLOR_INFO +
                                     " / " + rightValue;
                else
                    text += COLOR_INFO + leftValue + " / " + rightValue;

            return text + COLOR_DEFAULT;
        }

        /// <summary>
        /// Resistance pair in the info colour, with no comparison colouring.
        /// </summary>
        private static string getResistanceString(int leftValue, int rightValue)
        {
            return COLOR_INFO + leftValue + " / " + rightValue +
                                            COLOR_DEFAULT;
        }

        /// <summary>
        /// Offhand item for a creature. When the player's offhand is empty and the Pandamonium
        /// heritage is complete, a fist fills it: Shield.FIST for the monk talent and Weapon.FIST
        /// for any other talent. Other creatures get their real offhand, possibly null.
        /// </summary>
        private static Item getOffhandItem(Creature creature, long talent)
        {
            Item offhand = creature.getOffhandItem();
            if (talent == MONK_TALENT)
            {
                if (offhand == null && creature == Singletons.player &&
                                       Achievements.isCompleted(Heritage.THE_PANDAMONIUM, false))
                    offhand = Shield.FIST;
            }
            else
            {
                if (offhand == null && creature == Singletons.player &&
                                       Achievements.isCompleted(Heritage.THE_PANDAMONIUM, false))
                    offhand = Weapon.FIST;
            }
            return offhand;
        }

        /// <summary>
        /// Sums the casting ability modifier (charisma or stamina, as Spells.getCastModifier says)
        /// and the creature's spell hit bonus, then caps the total. For example, charisma 4 plus
        /// bonus 1 gives 5, and a cap of 3 returns 3; a total under the cap is returned unchanged.
        /// A null creature gives 0.
        /// </summary>
        public static int getSpellHitModifier(Creature creature, long spell)
        {
            if (creature != null)
            {
                int hitModifier = 0;
                if (Spells.getCastModifier(spell) == CastModifier.Charisma)
                    hitModifier = creature.getCharismaModifier() + creature.getSpellHitModifier();
                else
                    hitModifier = creature.getStaminaModifier() + creature.getSpellHitModifier();
                // The equipment cap is the default. A spell in one of the three schools replaces
                // it with that school's cap rather than combining the two.
                int maxHitModifier = creature.getEquipment().getMaxCastModifier();
                if ((spell & CELESTIAL_MAGIC) > 0)
                    maxHitModifier = creature.getMaxCelestialCastModifier();
                else if ((spell & DRACONIC_MAGIC) > 0)
                    maxHitModifier = creature.getMaxDraconicCastModifier();
                else if ((spell & INFERNAL_MAGIC) > 0)
                    maxHitModifier = creature.getMaxInfernalCastModifier();
                if (hitModifier > maxHitModifier)
                    hitModifier = maxHitModifier;
                return hitModifier;
            }
            return 0;
        }

        /// <summary>
        /// Shuffles the list in place, so callers holding the same list see the new order. Items
        /// are copied out in the order of the index array from ArrayUtils.getRandomizedArray, then
        /// the list is cleared and refilled from the copy. Null and empty lists are left alone.
        /// </summary>
        public static void randomizeList(System.Collections.Generic.List<Rogue.Logic.Dungeons.Location> list)
        {
            if (list != null && list.Count > 0)
            {
                int[] randomizedArray = Jaldalin.Utils.ArrayUtils.getRandomizedArray(list.Count);

                System.Collections.Generic.List<Rogue.Logic.Dungeons.Location> temp = new System.Collections.Generic.List<Rogue.Logic.Dungeons.Location>();
                for (int i = 0; i < randomizedArray.Length; i++)
                    temp.Add(list[randomizedArray[i]]);

                // Clearing only after the copy is complete matters, because the copy reads the
                // original entries by index.
                list.Clear();
                for (int i = 0; i < randomizedArray.Length; i++)
                    list.Add(temp[i]);
            }
        }

        /// <summary>
        /// Same in-place shuffle as the Location overload, applied to creatures.
        /// </summary>
        public static void randomizeList(System.Collections.Generic.List<Rogue.Logic.Creatures.Creature> list)
        {
            if (list != null && list.Count > 0)
            {
                int[] randomizedArray = Jaldalin.Utils.ArrayUtils.getRandomizedArray(list.Count);

                System.Collections.Generic.List<Rogue.Logic.Creatures.Creature> temp = new System.Collections.Generic.List<Rogue.Logic.Creatures.Creature>();
                for (int i = 0; i < randomizedArray.Length; i++)
                    temp.Add(list[randomizedArray[i]]);

                list.Clear();
                for (int i = 0; i < randomizedArray.Length; i++)
                    list.Add(temp[i]);
            }
        }

        /// <summary>
        /// Runs the equipment-change checks for amulets, rings and mage armour in a fixed order.
        /// Each receives the item being removed and the one being put on.
        /// </summary>
        public static void checkItemEffects(Creature creature, Item oldItem, Item newItem)
        {
            Amulets.checkAndUpdateArcaneSpells(creature, oldItem, newItem);
            Amulets.checkAmuletOfNecromancy(creature, oldItem, newItem);
            Rings.checkRingOfFamiliar(creature, oldItem, newItem);
            Spells.checkAndRemoveMageArmour(creature, oldItem, newItem);
        }

        /// <summary>
        /// Clears the hidden state and logs the change only for the player; a null or already
        /// visible creature is ignored.
        /// </summary>
        public static void revealHiddenCreature(Creature creature)
        {
            if (creature != null && creature.isHidden())
            {
                if (creature == Singletons.player)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You are no longer hidden."));
                }
                creature.setHidden(false);
            }
        }

        //create look action
        public static ActionState lookAt(int x, int y)
        {
            // Looking branches on line of sight. Visible tiles describe what is there now, tiles
            // out of sight but inside the area and not fogged describe the remembered tile, and
            // everything else reads as darkness. Every path returns FinishAction.
            if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), x, y))
            {
                if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG)
                {
                    // A living creature takes priority over a corpse on the same tile. An
                    // invisible one is treated as absent, and the tile is described instead.
                    Creature target = Singletons.area.getCreature(x, y);
                    if (target == null) target = Singletons.area.getDeadCreature(x, y);
                    if (target != null && !target.isInvisible())
                    {
                        // Looking at oneself gives a text chosen by sex, with no health or stats.
                        if (target == Singletons.player)
                        {
                            if (target.isMale())
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a man who desperately needs a selfie stick."));
                            else if (target.isFemale())
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a woman who desperately needs a selfie stick."));
                            else
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see yourself."));
                        }
                        else
                        {
                            String health = " ";
                            bool hurt = false;
                            // Health bands use integer division of the maximum. With maxHealth 40,
                            // health below 10 looks almost dead, below 20 badly hurt and below 30
                            // injured, while 30 or more adds nothing. Only the first two bands
                            // count as hurt.
                            if (!target.isDead())
                            {
                                int damage = target.getHealth();
                                int maxHealth = target.getMaxHealth();
                                if (damage < maxHealth / 4)
                                {
                                    health += Localization.getString(StrCat.LookLogs, "%s looks almost dead.", target.getTheName(true));
                                    hurt = true;
                                }
                                else if (damage < (2 * maxHealth) / 4)
                                {
                                    health += Localization.getString(StrCat.LookLogs, "%s looks badly hurt.", target.getTheName(true));
                                    hurt = true;
                                }
                                else if (damage < (3 * maxHealth) / 4)
                                {
                                    health += Localization.getString(StrCat.LookLogs, "%s looks injured.", target.getTheName(true));
                                }
                                // Looking at a living creature also gives it the OOGLED effect
                                // with a 5D6 roll.
                                target.getEffects().addMiscEffect(Effects.OOGLED, Dice.roll("5D6"), 0, null);
                            }
                            // The FAMILIARIPATHY heritage is granted the first time the player
                            // looks at their own dog while it is below half health.
                            if (hurt && target.isPlayerDog() && !Achievements.isCompleted(Heritage.FAMILIARIPATHY, false))
                                Achievements.setCompleted(Heritage.FAMILIARIPATHY, true, true);

                            Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see %s.", target.getPrefixedName(false)) + health);

                            // Detailed stats are printed only for creatures that count the player
                            // as a friend.
                            if (target.isFriend(Singletons.player))
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "STR: %s - AGI: %s - STA: %s - CHA: %s - PhR: %s - Level: %s",
                                                                    getAbilityString(target.getModifiedStrength(), target.getStrength()),
                                                                    getAbilityString(target.getModifiedAgility(), target.getAgility()),
                                                                    getAbilityString(target.getModifiedStamina(), target.getStamina()),
                                                                    getAbilityString(target.getModifiedCharisma(), target.getCharisma()),
                                                                    getResistanceString(target.getModifiedPhysicalResistance(true), target.getModifiedPhysicalResistance(false)),
                                                                    COLOR_INFO + target.getLevel() + COLOR_DEFAULT));
                        }
                    }
                    else
                    {
                        // The area's own description of the tile, if it has one, takes priority
                        // over the generic floor, chasm and wall texts.
                        String text = Singletons.area.onLook(x, y);
                        if (text != null)
                            Singletons.combatLog.println(text);
                        else if (Singletons.area.isVisibleFloor(x, y))
                        {
                            if (Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() == ChasmType.Lava)
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a lava chasm."));
                            else if (Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() == ChasmType.Water)
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a water chasm."));
                            else
                                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a floor."));
                        }
                        else
                            Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a wall."));
                    }
                }
                else
                    Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see darkness."));
            }
            else if (x >= 0 && x < Singletons.area.getWidth() && y >= 0 && y < Singletons.area.getHeight() &&
                                Singletons.area.getShadowTile(x, y) != SHADOW_FOG)
            {
                // The bounds test above guards this lookup of the remembered tile. Without a
                // remembered tile, walls and hidden tiles read as a wall and anything else as an
                // obstacle.
                Tile tile = Singletons.area.getVisibleTile(x, y);
                if (tile != null)
                {
                    Singletons.combatLog.println(tile.onLook());
                }
                else
                {
                    if (Singletons.area.isWall(x, y) || Singletons.area.isHidden(x, y))
                        Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see a wall."));
                    else
                        Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see an obstacle."));
                }
            }
            else
                Singletons.combatLog.println(Localization.getString(StrCat.LookLogs, "You see darkness."));

            return ActionState.FinishAction;
        }

        //create focus action
        public static ActionState focusAt(Creature creature, int x, int y)
        {
            // Orders a creature's friends. The player cannot target a fogged tile, while other
            // creatures ignore fog; walls and hidden tiles are refused for everyone. A refusal
            // logs and plays a sound only for the player and returns CancelAction, as does a null
            // creature. An accepted order unhides the creature and returns FinishAction.
            if (creature != null)
            {
                if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || creature != Singletons.player)
                {
                    if (!Singletons.area.isWall(x, y) && !Singletons.area.isHidden(x, y))
                    {
                        int numFriends = creature.getFriendCount();
                        Creature target = Singletons.area.getCreature(x, y);
                        // A creature on the tile that is not a friend, including the orderer
                        // itself, becomes the target. An empty tile, or a friend on it, makes this
                        // a move order.
                        if (target != null && !creature.isFriend(target)) // focus target
                        {
                            // A neutral target becomes the orderer's enemy, but ordering on
                            // oneself never adds oneself.
                            if (!target.isFriend(creature) && !target.isEnemy(creature) && target != creature)
                                creature.addEnemy(target);

                            // Ordering on oneself toggles. If the first friend's target already
                            // sits on the orderer's position, every friend's target is cleared and
                            // the order ends early. Otherwise the loop below points all friends at
                            // the orderer.
                            if (target == creature) // focus creature (rally)
                            {
                                Creature friend = Singletons.area.getCreature(creature.getFriend(0));
                                if (friend != null && friend.getTarget() != null)
                                {
                                    Target other = friend.getTarget();
                                    if (other.getX() == creature.getX() && other.getY() == creature.getY())
                                    {
                                        for (int i = 0; i < numFriends; i++)
                                        {
                                            friend = Singletons.area.getCreature(creature.getFriend(i));
                                            if (friend != null)
                                                friend.setTarget(null);
                                        }

                                        if (creature == Singletons.player)
                                        {
                                            Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Spread out!"), ColorDefines.ORANGE, creature.getX(), creature.getY(), 1000);
                                            Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You order your friends to spread out."));
                                        }
                                        SoundDefines.playDefaultCheckSound();
                                        if (creature.isHidden())
                                            creature.setHidden(false);
                                        SoundDefines.playSound(Sound.OrderFriends, creature);

                                        return ActionState.FinishAction;
                                    }
                                }
                            }

                            // Every friend gets the target and marks it as an enemy if neutral to
                            // it. On a self order this is what makes the friends follow.
                            for (int i = 0; i < numFriends; i++)
                            {
                                Creature friend = Singletons.area.getCreature(creature.getFriend(i));
                                if (friend != null)
                                {
                                    friend.setTarget(new Target(target));

                                    if (!target.isFriend(friend) && !target.isEnemy(friend))
                                        friend.addEnemy(target);
                                }
                            }

                            if (target == creature)
                            {
                                if (creature == Singletons.player)
                                {
                                    Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Follow me!"), ColorDefines.ORANGE, creature.getX(), creature.getY(), 1000);
                                    Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You order your friends to follow you."));
                                }
                            }
                            else
                            {
                                if (creature == Singletons.player)
                                {
                                    Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Attack!"), ColorDefines.ORANGE, creature.getX(), creature.getY(), 1000);
                                    Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You order your friends to attack %s.",
                                                                                        target.getPrefixedName(false)));
                                }

                                for (int i = 0; i < numFriends; i++)
                                {
                                    Creature friend = Singletons.area.getCreature(creature.getFriend(i));
                                    if (friend != null)
                                    {
                                        //break relationship
                                        int friendCount = friend.getFriendCount();
                                        // Before the attack order, each friend drops its other
                                        // friendships so it can turn on a former ally; the player
                                        // is always kept as a friend. Backwards, as each removal
                                        // shifts the list.
                                        for (int j = friendCount - 1; j >= 0; j--)
                                        {
                                            Creature victim = Singletons.area.getCreature(friend.getFriend(j));
                                            if (victim != null && victim != Singletons.player)
                                                friend.removeFriend(victim);
                                        }

                                        friend.addEnemy(target);
                                    }
                                }
                            }
                        }
                        else // focus location
                        {
                            // Picks the friend nearest to the chosen tile by the larger of the x
                            // and y gaps; a friend 3 across and 5 down is 5 away. The strict
                            // comparison keeps the earliest friend on ties, and starting at 100
                            // means no friend 100 or more away is picked.
                            int nearestDistance = 100;
                            Creature targetFriend = null;
                            for (int i = 0; i < numFriends; i++)
                            {
                                // A friend ID that resolves to no creature in the area, such as
                                // a friend lost on the way from another area, is passed over.
                                Creature friend = Singletons.area.getCreature(creature.getFriend(i));
                                if (friend == null) continue;

                                int dx = Math.Abs(x - friend.getX());
                                int dy = Math.Abs(y - friend.getY());
                                int distance = dx;
                                if (dy > dx) distance = dy;

                                if (distance < nearestDistance)
                                {
                                    nearestDistance = distance;
                                    targetFriend = friend;
                                }
                            }

                            if (targetFriend != null)
                            {
                                // The nearest friend moves to the tile, and the rest follow that
                                // friend rather than the tile itself.
                                targetFriend.setTarget(new Target(x, y));
                                for (int i = 0; i < numFriends; i++)
                                {
                                    Creature friend = Singletons.area.getCreature(creature.getFriend(i));
                                    if (friend != null && friend != targetFriend)
                                    {
                                        friend.setTarget(new Target(targetFriend));
                                    }
                                }
                            }

                            if (creature == Singletons.player)
                            {
                                // targetFriend equals target when the chosen friend is the
                                // creature found on the tile, or when no friend was found and the
                                // tile is empty. Either way the order reads as stay put.
                                if (targetFriend == target)
                                {
                                    Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Stay put!"), ColorDefines.ORANGE, creature.getX(), creature.getY(), 1000);
                                    Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You order your friends to stay put."));
                                }
                                else
                                {
                                    Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Move it!"), ColorDefines.ORANGE, creature.getX(), creature.getY(), 1000);
                                    Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You order your friends to move to a new location."));
                                }
                            }
                        }
                        SoundDefines.playDefaultCheckSound();
                        if (creature.isHidden())
                            creature.setHidden(false);
                        SoundDefines.playSound(Sound.OrderFriends, creature);
                        return ActionState.FinishAction;
                    }
                    else if (creature == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You can't order friends there."));
                        SoundDefines.playSound(Sound.CantUse);
                    }
                }
                else if (creature == Singletons.player)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.FocusLogs, "You can't order friends where you can't see."));
                    SoundDefines.playSound(Sound.CantUse);
                }
            }
            return ActionState.CancelAction;
        }

        //create jump action
        public static ActionState jumpAt(Creature creature, Direction direction, bool printLog = true)
        {
            if(creature != null)
            {
                // A jump covers two tiles in a cardinal direction, passing over the adjacent tile
                // (to) and landing on the one beyond (end). Both must be passable and free of
                // creatures, or the jump is cancelled at no cost.
                int midX = creature.getX();
                int toX = midX;
                int endX = midX;

                int midY = creature.getY();
                int toY = midY;
                int endY = midY;

                switch(direction)
                {
                    case Direction.North: toY = midY - 1; endY = midY - 2; break;
                    case Direction.South: toY = midY + 1; endY = midY + 2; break;
                    case Direction.East:  toX = midX + 1; endX = midX + 2; break;
                    case Direction.West:  toX = midX - 1; endX = midX - 2; break;
                }

                if(Singletons.area.isPassable(toX, toY) && Singletons.area.getCreature(toX, toY) == null &&
                   Singletons.area.isPassable(endX, endY) && Singletons.area.getCreature(endX, endY) == null)
                {
                    // Only equipment weight beyond the strength modifier makes the jump harder.
                    // Weight 3 with strength 1 gives an agility check against 9, while strength 3
                    // or more leaves it at 7.
                    int weightModifier = creature.getEquipment().getWeightModifier();
                    int strengthModifier = creature.getStrengthModifier();

                    if (strengthModifier < weightModifier)
                        weightModifier -= strengthModifier;
                    else
                        weightModifier = 0;

                    // The Leap of Faith effect skips both the roll and the energy cost, and the
                    // jump always succeeds.
                    bool perfectJump = creature.hasLegendaryEffect(Weapon.LEAP_OF_FAITH);
                    int success = perfectJump ? PERFECT_SUCCESS : Dice.agilityCheck(creature, 7 + weightModifier);

                    if (!perfectJump)
                        creature.adjustEnergy(-1);

                    if(Dice.isSuccess(success))
                    {
                        if(creature == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "You jump over %s and land on %s.",
                                                                                                 Singletons.area.onHit(toX, toY), Singletons.area.onHit(endX, endY)));

                            // A successful player jump over a lava chasm imbues the Leap of Faith
                            // legendary effect.
                            if (Singletons.area.isChasm(toX, toY) && Singletons.area.getChasmType() == ChasmType.Lava)
                                Enchants.imbueLegendaryEffect(Challenge.LEAP_OF_FAITH, Weapon.LEAP_OF_FAITH);
                        }
                        else if (printLog)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "%s jumps over %s and lands on %s.",
                                                                                                 creature.getLocalizedName(), Singletons.area.onHit(toX, toY), Singletons.area.onHit(endX, endY)));
                        }
                        revealHiddenCreature(creature);
                        // Success returns here; the two failure outcomes fall through to the
                        // shared return below.
                        return Singletons.areaAnim.getMovementAnim(creature).jumpAt(creature, endX, endY);
                    }
                    else if(success == MAJOR_FAILURE)
                    {
                        // On MAJOR_FAILURE the creature still lands on the end tile, since endX
                        // and endY are kept, but takes D3 damage. If that kills the player, the
                        // cause of death is recorded.
                        if (creature == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "You jump over %s but you land face first on the floor.",
                                                                                                 Singletons.area.onHit(toX, toY)));
                        }
                        else if (printLog)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "%s jumps over %s but lands face first on the floor.",
                                                                                                 creature.getLocalizedName(), Singletons.area.onHit(toX, toY)));
                        }
                        creature.adjustHealth(-Dice.roll("D3"), null);
                        if (creature.getHealth() <= 0 && creature == Singletons.player)
                            Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_FAILED_JUMP, Localization.getPronounString(Pronoun.He)));
                    }
                    else
                    {
                        if(creature == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "You try to jump over %s but you land right on top of it.",
                                                                                                 Singletons.area.onHit(toX, toY)));
                        }
                        else if (printLog)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.JumpLogs, "%s tries to jump over %s but lands right on top of it.",
                                                                                                 creature.getLocalizedName(), Singletons.area.onHit(toX, toY)));
                        }
                        // Any other failed roll lands the creature on the tile it tried to clear.
                        endX = toX;
                        endY = toY;
                    }
                    // Every jump that passes the tile checks unhides the creature, whatever the
                    // roll.
                    revealHiddenCreature(creature);
                    return Singletons.areaAnim.getMovementAnim(creature).jumpAt(creature, endX, endY);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Decides whether src may attack dst now, where false means no attack. Conditions are
        /// tried in order and only the first match applies, so a source charmed by dst never
        /// reaches the fear check. Several branches also change src by adding charm, lust or fear
        /// effects, or by making it dst's friend. A null src or dst gives false, and a pair
        /// matching nothing gives true.
        /// </summary>
        public static bool canAttackCheck(Creature src, Creature dst)
        {
            if (src != null && dst != null)
            {
                Effect effect;

                // A drake facing a target with the choke-the-lizard effect gets a charm effect
                // with a D3 roll, drops all friends and enemies, stops being hostile and joins the
                // target. The method then returns false.
                if (src is Monster && ((Monster) src).isInstanceOf("drake") && 
                    dst.hasThirdLegEffect(CHOKE_THE_LIZARD))
                {
                    // The target's ID is stored as the effect's source, and the charmed branch
                    // below compares that ID to decide whom src is charmed by.
                    src.getEffects().addStatusEffect(Effects.CHARMED, Dice.roll("D3"), 0, dst.getID());
                    ParticleEffects.showPrefab(src.getX(), src.getY(), 0, PrefabColor.Divine, PrefabEffect.Blast, Variation.Default, false);
                    src.removeAllFriends(Singletons.area);
                    src.removeAllEnemies(Singletons.area);
                    src.setHostile(false);
                    dst.addFriend(src);

                    if(dst == Singletons.player)
                    {
                        // Counts drakes among the player's friends, including the new one; three
                        // or more completes MOTHER_OF_DRAKES.
                        int num_drakes = 0;
                        for(int i = 0; i < dst.getFriendCount(); i++)
                        {
                            Creature friend = Singletons.area.getCreature(dst.getFriend(i));
                            if (friend is Monster && ((Monster) friend).isInstanceOf("drake"))
                                num_drakes++;
                        }
                        if (num_drakes >= 3)
                            Achievements.setCompleted(Challenge.MOTHER_OF_DRAKES, true, true);
                    }
                    return false;
                }
                else if(src is Monster && ((Monster) src).isInstanceOf("bear") &&
                        dst.hasLegendaryEffect(Weapon.CHEESY_MUSK))
                {
                    // A bear facing a target with the Cheesy Musk effect is turned in the same way
                    // as a drake, with no achievement.
                    src.getEffects().addStatusEffect(Effects.CHARMED, Dice.roll("D3"), 0, dst.getID());
                    ParticleEffects.showPrefab(src.getX(), src.getY(), 0, PrefabColor.Fire, PrefabEffect.Blast, Variation.Default, false);
                    src.removeAllFriends(Singletons.area);
                    src.removeAllEnemies(Singletons.area);
                    src.setHostile(false);
                    dst.addFriend(src);
                    return false;
                }
                else if (src.isDaemon() && !src.isQuestBoss() &&
                         dst.getItemArray().contains("Wristband of Liberalism"))
                {
                    // A non-boss daemon facing the Wristband of Liberalism makes a mental check
                    // against 6 if it is a monster and 8 otherwise. On failure it is charmed and
                    // false is returned; if the target also has the Glove and fewer than 8
                    // friends, it joins the target. On success it may attack.
                    if (Dice.isFailure(Dice.mentalCheck(src, src.isMonster() ? 6 : 8)))
                    {
                        src.getEffects().addStatusEffect(Effects.CHARMED, Dice.roll("D3"), 0, dst.getID());
                        ParticleEffects.showPrefab(src.getX(), src.getY(), 0, PrefabColor.Divine, PrefabEffect.Blast, Variation.Default, false);
                        if (dst.getItemArray().contains("Glove of Liberalism"))
                        {
                            if(dst.getFriendCount() < 8)
                            {
                                src.removeAllFriends(Singletons.area);
                                src.removeAllEnemies(Singletons.area);
                                src.setHostile(false);
                                dst.addFriend(src);

                                if(src is Monster && dst == Singletons.player)
                                    Achievements.setCompleted(Challenge.MENTAL_DISORDER, true, true);
                            }
                        }
                        return false;
                    }
                    else
                        return true;
                }
                else if ((effect = src.getEffects().findEffect(Effects.LUSTFUL)) != null && effect.getSource() != null && effect.getSource().CompareTo(dst.getID()) == 0)
                {
                    // A source lustful toward this target always returns false. The player sees
                    // kisses beyond distance 1 and a hug at distance 1 or less, which under
                    // truncated distance includes diagonal neighbours.
                    if (src == Singletons.player)
                    {
                        if(getDistance(src.getX(), src.getY(), dst.getX(), dst.getY()) > 1)
                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You blow kisses at %s.", dst.getPrefixedName(false)));
                        else
                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You lovingly hug %s.", dst.getPrefixedName(false)));
                    }
                    return false;
                }
                else if ((effect = src.getEffects().findEffect(Effects.CHARMED)) != null && effect.getSource() != null && effect.getSource().CompareTo(dst.getID()) == 0)
                {
                    // A source charmed by this target resists with a mental check against 7 plus
                    // the charm's power level. Failing returns false.
                    if (Dice.isFailure(Dice.mentalCheck(src, 7 + effect.getPowerLevel())))
                    {
                        if (src == Singletons.player)
                        {
                            if (getDistance(src.getX(), src.getY(), dst.getX(), dst.getY()) > 1)
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You blow kisses at %s.", dst.getPrefixedName(false)));
                            else
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "You lovingly hug %s.", dst.getPrefixedName(false)));
                        }

                        return false;
                    }
                    else
                        return true;
                }
                else if (!src.isImmuneToCharm() && dst.isCharming())
                {
                    // A charming target makes the attacker check against 7 plus the target's size
                    // modifier. Failing adds a lustful effect toward the target with a D3 roll and
                    // returns false.
                    int sizeModifier = dst.getSizeModifier();
                    if (Dice.isFailure(Dice.mentalCheck(src, 7 + sizeModifier)))
                    {
                        src.getEffects().addStatusEffect(Effects.LUSTFUL, Dice.roll("D3"), 0, dst.getID());
                        return false;
                    }
                    else
                        return true;
                }
                else if (!src.isImmuneToFear())
                {
                    // Undead, daemon, monster or frenzied targets can frighten an attacker that is
                    // not immune to fear. The check is against 7 plus the frenzy's power level if
                    // present, otherwise plus the size modifier. Failing adds an afraid effect
                    // with a D3 roll and returns false.
                    effect = dst.getEffects().findEffect(Effects.FRENZIED);
                    if (dst.isUndead() || dst.isDaemon() || dst.isMonster() || effect != null)
                    {
                        int powerLevel = dst.getSizeModifier();
                        if (effect != null)
                            powerLevel = effect.getPowerLevel();

                        if (Dice.isFailure(Dice.mentalCheck(src, 7 + powerLevel)))
                        {
                            src.getEffects().addStatusEffect(Effects.AFRAID, Dice.roll("D3"), 0, dst.getID());
                            return false;
                        }
                        else
                            return true;
                    }
                }
                return true;
            }

            return false;
        }
	}
}
