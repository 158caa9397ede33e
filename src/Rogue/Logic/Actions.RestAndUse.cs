/*
 * Runs two turn-taking commands and the snare helpers they rely on, all against the shared area,
 * player, combat log and sound singletons. rest first rearms a slowed main-hand weapon. Otherwise
 * it rolls energy or health regeneration, with snare tiles replacing the normal rules, then runs
 * free actions. use resolves the square at the given offset in a fixed priority: confusion,
 * transformed eating, usable tiles, talking, item piles, tile use, boulders, diggable and hidden
 * walls, then fishing. Both commands return FinishAction when the turn is spent and CancelAction
 * when it is not. canSnare, isSnared and breaksFreeFromSnare decide whether a tile holds a
 * creature and whether an escape roll frees it.
 */
using System;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;

namespace Rogue.Logic
{
    public static partial class Actions
    {
        /// <summary>
        /// A tile snares only if it is Snareable and the creature is not immune. Levitating
        /// creatures are caught only by tiles that snare floaters, and ethereal creatures only by
        /// tiles that can damage ethereals. A null tile never snares.
        /// </summary>
        public static bool canSnare(Tile tile, Creature creature)
        {
            // creature is dereferenced as soon as the tile is a non-null Snareable, so it must not
            // be null in that case. Snare immunity is tested first and rules out every tile.
            if (tile != null && tile is Snareable && !creature.isImmuneToSnare())
            {
                // For a grounded creature the floater test is skipped. For a levitating one the
                // tile must allow floaters, or the method falls through to false.
                if (!creature.isLevitated() || ((Snareable)tile).canSnareFloaters())
                {
                    // Ethereal is the last filter, so a levitating ethereal creature needs both
                    // canSnareFloaters and canDamageEthereals to be true.
                    return (!creature.isEthereal() || ((Snareable)tile).canDamageEthereals());
                }
            }
            // Reached for a null tile, a non-snare tile, an immune creature and every case
            // filtered out above.
            return false;
        }

        public static bool isSnared(Creature creature)
        {
            // Only the tile under the creature is checked, so snares on adjacent squares never
            // count.
            Tile tile = Singletons.area.getTile(creature.getX(), creature.getY());
            // A tile whose snare difficulty is 2 never counts as snaring, even though canSnare is
            // true for it.
            return canSnare(tile, creature) && ((Snareable)tile).getSnareDifficulty(creature) != 2;
        }

        public static bool isSwimming(Creature creature)
        {
            // A creature swims only in a chasm of a nonzero chasm type, and only while it is not
            // levitating, not a strider, and not standing on a bridge.
            return Singletons.area.isChasm(creature.getX(), creature.getY()) &&
                Singletons.area.getChasmType() > 0 && !creature.isLevitated() && !creature.isStrider() && 
                !(Singletons.area.getTile(creature.getX(), creature.getY()) is Bridge);
        }

        /// <summary>
        /// Returns true while the creature stays held, and false once it breaks free. The log
        /// messages go only to the player.
        /// </summary>
        private static bool breaksFreeFromSnare(Creature creature, Snareable snare)
        {
            // The snare supplies the difficulty per creature. The raw value decides the energy
            // gate before any weight modifier is added.
            int difficulty = snare.getSnareDifficulty(creature);
            // A creature with no energy can still roll when the difficulty is exactly 2. At that
            // difficulty it spends no energy and plays no struggle sound. Otherwise, running out
            // of energy counts as staying snared.
            if (creature.getEnergy() > 0 || difficulty == 2)
            {
                // Only difficulties above 2 cost energy, and only climbing or swimming snares add
                // the weight modifier on top.
                if (difficulty > 2)
                {
                    // Example: difficulty 4 on a swim snare with weight modifier 2 is rolled at 6.
                    // The modifier changes the local copy, so the later difficulty == 2 tests see
                    // the adjusted value. A 3 with modifier -1 becomes 2 and takes the
                    // difficulty-2 paths, even though energy was already spent.
                    if (snare.requiresClimbCheck() || snare.requiresSwimCheck())
                    {
                        difficulty += creature.getWeightModifier();
                    }
                    // The energy is spent before the roll, so a successful escape still costs one
                    // point.
                    creature.adjustEnergy(-1);
                }
                // The single roll is classified in order: critical failure, then failure, then
                // success.
                int result = Dice.snareCheck(creature, difficulty);
                if (Dice.isCriticalFailure(result))
                {
                    // Damage is rolled from the snare's damage spec with no attacker. A snare
                    // without a spec only prints its message.
                    if (snare.getSnareDamage() != null)
                        Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, snare.getSnareDamage(), false));
                    if (creature == Singletons.player)
                        Singletons.combatLog.println(snare.onMoveOutCriticalFailure(), false);
                    // A cause of death is recorded only for the player, and only when the damage
                    // left health at zero or below.
                    if (creature.getHealth() <= 0)
                    {
                        if (creature == Singletons.player)
                            Singletons.player.setCauseOfDeath(snare.onMoveOutCauseOfDeath());
                    }
                    // handleSpiderWeb runs on every critical failure, whatever the difficulty,
                    // before the held-or-free decision is made.
                    handleSpiderWeb(creature, snare);
                    // At difficulty 2 a critical failure still frees the creature (returns false),
                    // after the damage and web handling above have been applied.
                    if (difficulty == 2)
                        return false;
                    // Above difficulty 2, a critical failure keeps the creature held and plays the
                    // struggle sound.
                    SoundDefines.playSound(Sound.PushBoulder, creature);
                    return true;
                }
                // An ordinary failure keeps the creature held at every difficulty, including 2,
                // and deals no damage.
                if (Dice.isFailure(result))
                {
                    if (creature == Singletons.player)
                        Singletons.combatLog.println(snare.onMoveOutFailure(), false);
                    if (difficulty != 2)
                        SoundDefines.playSound(Sound.PushBoulder, creature);
                    return true;
                }
                // Reaching here means the roll was a success, so the creature breaks free.
                if (creature == Singletons.player)
                    Singletons.combatLog.println(snare.onMoveOutSuccess(), false);
                if (difficulty != 2)
                    SoundDefines.playSound(Sound.PushBoulder, creature);
                return false;
            }
            // Only reached with no energy at a difficulty other than 2. No roll is made and no
            // energy is spent.
            if (creature == Singletons.player)
                Singletons.combatLog.println(snare.onMoveOutFatigue(), false);
            return true;
        }

        // This function is a 'Command': it manages the resting process, including its consequences.
        // Snares and slowed weapons are also handled within
        public static ActionState rest(Creature creature, bool printLog = true)
        {
            // A null creature cancels without spending a turn. Every non-null path returns
            // FinishAction.
            if (creature != null)
            {
                Item weapon = creature.getMainHandItem();
                // Rearming a slowed weapon takes up the whole rest turn and returns early.
                // Polymorphed or shapeshifted creatures skip this and rest normally.
                if (weapon != null && weapon is Weapon && ((Weapon)weapon).isSlowed() && !creature.isPolymorphed() && !creature.isShapeshifted())
                {
                    // The player always gets the rearm message and sound. printLog only gates
                    // monster messages, and monsters never play the rearm sound.
                    if (creature == Singletons.player)
                    {
                        // Player text.
                        Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rearm %s.", weapon.getPrefixedName(false)), false);
                        SoundDefines.playSound(Sound.RearmWeapon);
                    }
                    else if (printLog)
                    {
                        // Distance is checked per axis. A monster 8 columns and 8 rows away still
                        // logs, while one 9 columns away on the same row does not.
                        int dx = Math.Abs(creature.getX() - Singletons.player.getX());
                        int dy = Math.Abs(creature.getY() - Singletons.player.getY());
                        // Monster rearm text is logged only within 8 squares on both axes of the
                        // player.
                        if (dx <= 8 && dy <= 8)
                        {
                            // Monster text
                            Singletons.combatLog.println(Localization.getString(StrCat.RestLogs,
                                "%s rearms %s.", creature.getLocalizedName(), weapon.getPrefixedName(false)), false);
                        }
                    }
                    ((Weapon)weapon).setSlowed(false);
                    // The equipment-changed event is raised after the slowed flag is cleared, so
                    // handlers see the rearmed weapon.
                    creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0L));
                    return ActionState.FinishAction;
                }
                // Snare handling replaces the normal energy and health regeneration entirely. A
                // creature resting on a snare tile never regains health this way.
                Tile tile = Singletons.area.getTile(creature.getX(), creature.getY());
                // Only the Snareable type is tested, not canSnare. An immune or levitating
                // creature resting on such a tile still follows the snare rules.
                if (tile != null && tile is Snareable)
                {
                    Snareable snare = (Snareable)tile;
                    // Resting in a swimming snare ends any hold-breath effect first.
                    if (snare.requiresSwimCheck())
                    {
                        // Only an effect of the listed kind is removed, only on swimming snares,
                        // and only the player sees the removal text.
                        Effects effects = creature.getEffects();
                        Effect holdBreath = effects.findEffect(Effects.ON_FIRE);
                        if (holdBreath != null)
                        {
                            if (creature == Singletons.player)
                                Singletons.combatLog.println(Effects.getRemoveString(creature, Effects.ON_FIRE), false);
                            effects.removeEffect(holdBreath);
                        }
                    }
                    // Inside snares the energy roll uses difficulty 8, against 7 outside them, and
                    // this one roll drives every branch below.
                    int result = Dice.energyRegenCheck(creature, 8);
                    // A critical failure hurts the creature unless trapMasterCanLoot allows the
                    // tile. Any other result falls through to the energy branches below.
                    if (Dice.isCriticalFailure(result) && !Trap.trapMasterCanLoot(creature, tile))
                    {
                        if (snare.getSnareDamage() != null)
                        {
                            Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, snare.getSnareDamage(), false));
                            if (creature.getHealth() <= 0 && creature == Singletons.player)
                                Singletons.player.setCauseOfDeath(snare.onRestCauseOfDeath());
                        }
                        if (creature == Singletons.player)
                        {
                            SoundDefines.playSound(Sound.RestFailure);
                            Singletons.combatLog.println(snare.onRestCriticalFailure(), false);
                        }
                        // Webs are handled after the damage and the message, on the same critical
                        // failure.
                        handleSpiderWeb(creature, snare);
                    }
                    else
                    {
                        // In a swimming snare, energy returns only on a successful roll. Other
                        // snares restore energy on any non-critical result while energy is below
                        // maximum.
                        if (creature.getEnergy() < creature.getMaxEnergy() && (!snare.requiresSwimCheck() || Dice.isSuccess(result)))
                        {
                            // Energy rises by exactly one per rest. Refilling from 0 to a maximum
                            // of 5 takes at least five qualifying rests.
                            creature.adjustEnergy(1);
                            if (creature == Singletons.player)
                            {
                                SoundDefines.playSound(Sound.RestSuccess);
                                Singletons.combatLog.println(snare.onRestSuccess(), false);
                            }
                        }
                        else if (snare.requiresSwimCheck() && Dice.isFailure(result))
                        // If a creature is supposed to work to rest, this means the action failed. Critical failure handled by snare cause of death.
                        {
                            if (creature == Singletons.player)
                            {
                                SoundDefines.playSound(Sound.RestFailure);
                                Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rest but don't feel any better."), false);
                            }
                        }
                        else if (creature == Singletons.player)
                        {
                            // Reached mainly at full energy, where resting on a snare gives no
                            // gain. In every branch, a non-player creature gets no feedback.
                            SoundDefines.playSound(Sound.RestFailure);
                            Singletons.combatLog.println(snare.onRestFailure(), false);
                        }
                    }
                }
                else if (creature.getEnergy() < creature.getMaxEnergy())
                {
                    // Outside snares, energy is restored before health. Health is rolled only once
                    // energy is full.
                    if (Dice.isSuccess(Dice.energyRegenCheck(creature, 7)))
                    {
                        // A success adds one energy point. A failure changes nothing except the
                        // player's log.
                        creature.adjustEnergy(1);
                        if (creature == Singletons.player)
                        {
                            SoundDefines.playSound(Sound.RestSuccess);
                            Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rest and feel a bit more energetic."), false);
                        }
                    }
                    else if (creature == Singletons.player)
                    {
                        SoundDefines.playSound(Sound.RestFailure);
                        Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rest but don't feel any better."), false);
                    }
                }
                else
                {
                    // healthResult starts at 16 and keeps that value when health is already full, so
                    // the idle branch below runs only at full energy and full health, or when the
                    // health roll itself returns 16.
                    int healthResult = Dice.IMPOSSIBLE;
                    if (creature.getHealth() < creature.getMaxHealth())
                    {
                        healthResult = Dice.healthRegenCheck(creature);
                        if (Dice.isSuccess(healthResult))
                        {
                            // Health also rises by one per successful rest, with a null source
                            // passed for natural regeneration.
                            creature.adjustHealth(1, null);
                            if (creature == Singletons.player)
                            {
                                SoundDefines.playSound(Sound.RestSuccess, creature);
                                Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rest and feel a bit more healthy."), false);
                            }
                        }
                        else if (healthResult != Dice.IMPOSSIBLE && creature == Singletons.player)
                        {
                            // The failure line is skipped when the roll itself returned the
                            // sentinel, because the idle branch below speaks instead.
                            SoundDefines.playSound(Sound.RestFailure, creature);
                            Singletons.combatLog.println(Localization.getString(StrCat.RestLogs, "You rest but don't feel any better."), false);
                        }
                    }
                    // Idle flavour text is for the player only. A carried memory book replaces the
                    // random rest line.
                    if (healthResult == Dice.IMPOSSIBLE && creature == Singletons.player)
                    {
                        // The snort sound plays before either idle message, for the player only.
                        SoundDefines.playSound(Sound.SniffSnort, creature);
                        // Books are matched by exact name string. Holding either of the two listed
                        // books routes the idle turn to the memory handler.
                        if (creature.getItemArray().contains("Book of Fading Memories") ||
                            creature.getItemArray().contains("Strange Book"))
                        {
                            handleFadingMemories(creature);
                        }
                        else
                        {
                            // One line is picked from REST_STRINGS using RNG.random over its
                            // Length as the index, then localized.
                            Singletons.combatLog.println(Localization.getString(
                                StrCat.RestLogs, REST_STRINGS[RNG.random(REST_STRINGS.Length)]), false);
                        }
                    }
                }
                // Free actions run after every completed rest, but not after rearming, which
                // returned earlier.
                handleFreeActions(creature);
                return ActionState.FinishAction;
            }
            // Only a null creature reaches here.
            return ActionState.CancelAction;
        }

        // This function is a 'Command': it manages the 'using' process (opening doors, looting, digging...), including its consequences.
        // Confusion, shapeshifting and cursed items are also handled within
        public static ActionState use(Creature creature, int dx, int dy)
        {
            // A null creature or a zero offset cancels. Otherwise x and y are the creature's
            // position plus the offset.
            if (creature != null)
            {
                // A zero offset means there is no target square, so the action is cancelled.
                if (dx != 0 || dy != 0)
                {
                    // Example: a creature at (10, 4) using with dx 1 and dy -1 targets (11, 3).
                    int x = creature.getX() + dx;
                    int y = creature.getY() + dy;
                    Tile tile = null;
                    // Confusion is checked before transformation, so a confused transformed
                    // creature moves instead of eating.
                    if (creature.isConfused())
                    // Confusion check
                    {
                        // A confused creature moves in the given direction instead of using the
                        // square.
                        return move(creature, dx, dy, 0L, true);
                    }
                    // Polymorphed or shapeshifted creatures can only eat mushrooms or corpses.
                    // Traps and triggers fall through to normal use so that they go off.
                    if (creature.isPolymorphed() || creature.isShapeshifted())
                    // Check shapeshifting & polymorphing
                    {
                        // The tile read here serves only the mushroom check. The normal use path
                        // reads the visible tile again.
                        tile = Singletons.area.getVisibleTile(x, y);
                        if (!(tile is Trap) && !(tile is Trigger))
                        // Traps and triggers are not listed here in order to be triggered instead of eaten
                        {
                            if (creature == Singletons.player)
                            {
                                // A visible mushroom on the square takes precedence over a corpse
                                // there.
                                if (tile != null && tile.isVisible() && tile is Shroom)
                                {
                                    // The mushroom tile is removed first. The overlay explosion
                                    // then uses that tile's stored image index.
                                    Singletons.area.removeTile(tile);
                                    Singletons.gameScreen.showCombatText(
                                        Localization.getString(StrCat.CombatTexts, "Nom"), ColorDefines.GREEN, x, y);
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You eat a patch of mushrooms."), false);
                                    Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                    // Eating sets hunger and thirst straight to satiated rather
                                    // than adding to them.
                                    creature.setHungerLevel(Hunger.SATIATED);
                                    creature.setThirstLevel(Thirst.SATIATED);
                                    SoundDefines.playMoveSound(creature);
                                    SoundDefines.playSound(Sound.Gulp, creature);
                                    return ActionState.FinishAction;
                                }
                                // Only a dead creature on the target square is considered, so
                                // living occupants are never eaten here.
                                Creature target = Singletons.area.getDeadCreature(x, y);
                                if (target != null)
                                {
                                    // Undead and elemental corpses are refused, and the action
                                    // cancels without using the turn.
                                    if (target.isUndead())
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You can't eat undead corpses."), false);
                                        SoundDefines.playSound(Sound.CantUse);
                                        return ActionState.CancelAction;
                                    }
                                    if (target.isElemental())
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You can't eat elemental corpses."), false);
                                        SoundDefines.playSound(Sound.CantUse);
                                        return ActionState.CancelAction;
                                    }
                                    // The corpse leaves the area, and a blood tile and splash take
                                    // its place.
                                    Singletons.area.removeCreature(target);
                                    Singletons.area.addTile(new Blood(), x, y);
                                    ParticleEffects.showBloodSplash(x, y);
                                    Singletons.gameScreen.showCombatText(
                                        Localization.getString(StrCat.CombatTexts, "Nom"), ColorDefines.GREEN, x, y);
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You eat %s.", target.getTheName(false)), false);
                                    creature.setHungerLevel(Hunger.SATIATED);
                                    creature.setThirstLevel(Thirst.SATIATED);
                                    SoundDefines.playMoveSound(creature);
                                    SoundDefines.playSound(Sound.Gulp, creature);
                                    // Kenni
                                    if (target.getName() != null && target.getName().CompareTo("Ken'nih") == 0)
                                    {
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_AGONY, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_ENVY, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_GLUTTONY, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_GREED, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_HUNGER, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_LUST, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_PRIDE, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_SLOTH, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_THIRST, 180, 1, null);
                                        creature.getEffects().addCurseEffect(Effects.CURSE_OF_WRATH, 180, 1, null);
                                    }
                                    // Only Monster corpses count toward statistics. Polymorphed
                                    // eaters count by kind, using the first isInstanceOf match in
                                    // the order listed. Shapeshifted eaters add to one general
                                    // count.
                                    if (target is Monster)
                                    {
                                        if (creature.isPolymorphed())
                                        {
                                            Monster monster = (Monster)target;
                                            if (monster.isInstanceOf("bear"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_BEARS, 1);
                                            }
                                            else if (monster.isInstanceOf("drake"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_DRAKES, 1);
                                            }
                                            else if (monster.isInstanceOf("floater"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_FLOATERS, 1);
                                            }
                                            else if (monster.isInstanceOf("glutopod"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_GLUTOPODS, 1);
                                            }
                                            else if (monster.isInstanceOf("infernal"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_INFERNALS, 1);
                                            }
                                            else if (monster.isInstanceOf("mamalob"))
                                            {
                                                Statistics.inc(Statistic.MUNCHKIN_MAMALOBS, 1);
                                            }
                                        }
                                        else if (creature.isShapeshifted())
                                        {
                                            Statistics.inc(Statistic.MONSTERS_EATEN, 1);
                                        }
                                    }
                                    // The achievement needs all three conditions: the eater in
                                    // wolf form, a corpse that had life leeched, and a Beast
                                    // corpse of the bat kind.
                                    if (creature.isWolfForm() && target.hasLifeLeeched() && 
                                        target is Beast && ((Beast)target).isInstanceOf("bat"))
                                    {
                                        Achievements.setCompleted(Heritage.VAMPIRIC_BITE, true, true);
                                    }
                                    // Eating any corpse marks this game event as completed for the
                                    // player.
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.STRANGE_TRIP_FAILED, true);
                                    return ActionState.FinishAction;
                                }
                                // Only the player reaches here, and only when the square had
                                // neither a visible mushroom nor a corpse.
                                if (creature.isPolymorphed())
                                {
                                    // No Corpse & Polymorphed.
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You can't use your surroundings while polymorphed."), false);
                                    SoundDefines.playSound(Sound.CantUse);
                                }
                                else if (creature.isShapeshifted())
                                {
                                    // No Corpse & Shapeshifted.
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You can't use your surroundings while shapeshifted."), false);
                                    SoundDefines.playSound(Sound.CantUse);
                                }
                            }
                            // Non-player transformed creatures, and players with nothing edible,
                            // always cancel here.
                            return ActionState.CancelAction;
                        }
                    }
                    // usableTile marks a tile that outranks any creature or item pile on the same
                    // square.
                    bool usableTile = false;
                    tile = Singletons.area.getVisibleTile(x, y);
                    // Check if there's an Usable Tile.
                    if (tile != null && tile.isVisible() && tile is Usable && !tile.isBroken())
                    {
                        // Only snare, loot or trigger tiles take priority over a creature standing
                        // on the square.
                        if (tile is Snareable || tile is Lootable || tile is Triggerable)
                        {
                            // Doors and other usable tiles outside these three kinds leave
                            // usableTile false. A visible occupant or an item pile is then handled
                            // before them.
                            usableTile = true;
                        }
                    }
                    // If there's a Creature instead, talk to it.
                    Creature occupant = Singletons.area.getCreature(x, y);
                    // With no such tile, a visible creature on the square is talked to instead.
                    // Talking never uses up the turn.
                    if (!usableTile && occupant != null && !occupant.isInvisible())
                    {
                        // Dialogue opens only when the player acts on an occupant that has
                        // dialogue and is neither an enemy nor hostile. Every other case prints
                        // the refusal line.
                        if (creature == Singletons.player && occupant.getDialogue() != null && !occupant.isEnemy(creature) && !occupant.isHostileTowards(creature))
                        {
                            Singletons.dialogueWindow.showDialogue(occupant);
                            // Opening dialogue also reveals the player if hidden and clears the
                            // occupant's current target.
                            revealHiddenCreature(creature);
                            occupant.setTarget(null);
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(
                                StrCat.UseLogs, "%s is not interested in what you have to say.", occupant.getTheName(true)), false);
                        }
                        return ActionState.CancelAction;
                    }
                    // If no Usable Tile, check for items on the square.
                    if (!usableTile)
                    {
                        if (dx != 0 || dy != 0)
                        {
                            // Items on a non-hidden square open the loot window for the player and
                            // cancel the action for anyone else.
                            if (!Singletons.area.isHidden(x, y) && Singletons.area.getTopItem(x, y) != null)
                            {
                                if (creature == Singletons.player)
                                {
                                    // The loot window is keyed by the target location. The action
                                    // still cancels, so no turn passes.
                                    Singletons.lootWindow.show(new Location(x, y));
                                }
                                return ActionState.CancelAction;
                            }
                        }
                    }
                    // Invisible tiles that still have an image index can be used.
                    if (tile != null && (tile.isVisible() || tile.getImageIndex() != -1))
                    {
                        // Tiles that are not Usable fall through to the boulder check or the
                        // admire message.
                        if (tile is Usable)
                        {
                            Usable usable = (Usable)tile;
                            // The tile supplies the difficulty per creature and feeds a single
                            // agility roll, which the amulet override below may replace.
                            int difficulty = usable.getUseDifficulty(creature);
                            int result = Dice.agilityCheck(creature, difficulty);
                            // While a particular amulet is equipped, a locked, lockable tile skips
                            // the agility roll. A cursed amulet forces result 12 and an uncursed
                            // one forces result 3. Difficulty 16 is left alone.
                            if (difficulty != 16 && tile.isLockable() && tile.isLocked() &&
                                creature.getEquipment().isEquipped(Knowledge.Amulets.getName(Knowledge.Amulets.SEVEN_KEYS)))
                            {
                                // The equipped amulet's curse state alone decides which forced
                                // outcome replaces the roll.
                                if (((Amulet)creature.getEquippedItem(Equipment.AMULET)).isCursed())
                                {
                                    result = Dice.CRITICAL_FAILURE;
                                }
                                else
                                {
                                    result = Dice.CRITICAL_SUCCESS;
                                }
                            }
                            // Outcomes are tested from worst to best: critical failure, then
                            // failure, then success.
                            if (Dice.isCriticalFailure(result))
                            {
                                if (creature == Singletons.player)
                                    Singletons.combatLog.println(usable.onUseCriticalFailure(), false);
                                // A critical failure on a snare or trigger moves the creature onto
                                // it, which sets it off.
                                if (usable is Snareable || usable is Trigger)
                                {
                                    // The player's trap warning flag is set before the forced
                                    // move. move gets the same offset, so the creature steps onto
                                    // the tile.
                                    if (creature == Singletons.player)
                                        trapWarningShown = true;
                                    return move(creature, dx, dy, 0L, true);
                                }
                                // Other tiles deal their use damage, if any, and the action still
                                // finishes at the end of the method.
                                if (usable.getUseDamage() != null)
                                {
                                    Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, usable.getUseDamage(), false));
                                }
                            }
                            else if (Dice.isFailure(result))
                            {
                                // A plain failure only logs for the player. Nothing else changes,
                                // but the turn is spent.
                                if (creature == Singletons.player)
                                    Singletons.combatLog.println(usable.onUseFailure(), false);
                            }
                            else
                            // If the action succeeds
                            {
                                if (creature == Singletons.player)
                                {
                                    if (Dice.isCriticalSuccess(result))
                                    {
                                        Singletons.combatLog.println(usable.onUseCriticalSuccess(), false);
                                        // The spawn happens only on a critical success on a
                                        // mushroom tile with the player at level 20. The mushroom
                                        // tile itself is left in place.
                                        if (usable is Shroom && Singletons.player.getLevel() == 20)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.UseLogs,
                                                "You seem to have awoken a slumbering treeman."), false);
                                            // The new creature starts stunned, is placed on the
                                            // target square and is told to treat the user as an
                                            // enemy.
                                            Creature monster = new Monster("Treeman");
                                            monster.getEffects().addStatusEffect(Effects.STUNNED, 1, 0, null);
                                            SoundDefines.playSound(Sound.SpawnTreeman);
                                            Singletons.area.addCreature(monster, x, y);
                                            monster.addEnemy(creature);
                                        }
                                    }
                                    else
                                    {
                                        Singletons.combatLog.println(usable.onUseSuccess(), false);
                                    }
                                }
                                // Only these three kinds act here. Other usable tiles go straight
                                // to the lock or open-close step below.
                                if (usable is Browsable || usable is Lootable || usable is Triggerable)
                                {
                                    // Loot and triggers act only when the tile is unlocked and
                                    // either untrapped or lootable by a trap master. Otherwise
                                    // success falls through to unlocking or disarming.
                                    if (!tile.isLocked() && (!tile.isTrapped() || Trap.trapMasterCanLoot(creature, tile)))
                                    {
                                        // Browsable tiles open the loot window for the player
                                        // without ending the turn.
                                        if (usable is Browsable && creature == Singletons.player)
                                        {
                                            Singletons.lootWindow.show(new Location(x, y));
                                            return ActionState.CancelAction;
                                        }
                                        // as yields null for tiles that are not Lootable, so a
                                        // pure trigger skips the looting block.
                                        Lootable lootable = usable as Lootable;
                                        if (lootable != null && lootable.getLootableItemCount() > 0)
                                        {
                                            // One item is taken per use. If the inventory is full,
                                            // the item is dropped at the creature's feet.
                                            Item item = lootable.getLootableItem();
                                            if (item != null)
                                            {
                                                // addItem returning false means the item did not
                                                // fit. It is then placed at the user's square
                                                // through checkWaterAndAddItem.
                                                if (!creature.getItemArray().addItem(item))
                                                {
                                                    if (creature == Singletons.player)
                                                    {
                                                        Singletons.combatLog.println(Localization.getString(
                                                            StrCat.UseLogs, "You don't have room for %s.", item.getPrefixedName(false)), false);
                                                        SoundDefines.playLootSound(item);
                                                    }
                                                    checkWaterAndAddItem(item, creature.getX(), creature.getY(), creature);
                                                }
                                                else if (creature == Singletons.player)
                                                {
                                                    // An insightful player has each looted item
                                                    // identified as it is picked up.
                                                    if (creature.isInsightful())
                                                    {
                                                        identifyItem(creature, item);
                                                    }
                                                    SoundDefines.playLootSound(item);
                                                }
                                            }
                                            // The tile is removed only once it is empty and it
                                            // asks to be removed.
                                            if (lootable.getLootableItemCount() == 0 && lootable.removeTileAfterLooting())
                                            {
                                                // Removal happens once the item count reaches zero.
                                                // The overlay explosion uses the removed tile's
                                                // image.
                                                Singletons.area.removeTile(tile);
                                                Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                            }
                                        }
                                        // A tile can be both lootable and triggerable. Looting
                                        // runs first, then the trigger, in the same use.
                                        Triggerable triggerable = tile as Triggerable;
                                        if (triggerable != null)
                                        {
                                            int triggerAction = triggerable.getTriggerAction();
                                            // Trigger action flags are tested bit by bit. This bit
                                            // removes the tile, and experience is granted only if
                                            // it was still armed.
                                            if ((triggerAction & Trigger.REMOVE_ON_USE) > 0)
                                            {
                                                // Experience is granted before removal, and only if
                                                // the tile was still armed.
                                                if (tile.isTriggerable() && !tile.isTriggered())
                                                {
                                                    creature.gainExperience(tile.getDisarmExperience());
                                                }
                                                // After removal, the same tile object is still read
                                                // below for its position and triggered state.
                                                Singletons.area.removeTile(tile);
                                                Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                            }
                                            // The effects below fire once; after that,
                                            // setTriggered stops them from repeating.
                                            if (!tile.isTriggerable() || !tile.isTriggered())
                                            {
                                                // When isTriggerable is false this block runs on
                                                // every use. Only triggerable tiles are locked out
                                                // by setTriggered.
                                                if ((triggerAction & Trigger.CRUSH_ON_USE) > 0)
                                                {
                                                    // The boulder is dropped at the tile's own
                                                    // coordinates, not at x and y.
                                                    Boulder.dropBoulder(tile.getX(), tile.getY());
                                                }
                                                if ((triggerAction & Trigger.ALARM_ON_USE) > 0)
                                                {
                                                    Trigger.handleAlarmTrigger(creature);
                                                }
                                                // This bit suppresses the generic trigger actions.
                                                if ((triggerAction & Trigger.REMOVE_ON_BREAK) == 0)
                                                {
                                                    handleTriggerActions(creature, triggerable);
                                                }
                                                tile.setTriggered(true);
                                            }
                                        }
                                        // Any looting or triggering ends the turn here, even when
                                        // nothing was taken.
                                        return ActionState.FinishAction;
                                    }
                                }
                                // Locked tiles are unlocked first. Only closable, unlocked tiles
                                // toggle open or closed.
                                if (tile.isClosable() || tile.isLocked())
                                {
                                    // Unlocking and opening are separate uses. A locked, lockable,
                                    // closable door needs one success to unlock and another to
                                    // open.
                                    if (tile.isLockable() && tile.isLocked())
                                    {
                                        // A storage tile of subtype 3 gets an extra enchanted item
                                        // when unlocked by a holder of the named key.
                                        if (tile is Storage && tile.getSubType() == Storage.CHEST && creature.getItemArray().contains("Golden Chastity Key"))
                                        {
                                            ((Storage)tile).addItem(Item.createEnchantedItem(true));
                                        }
                                        // Unlock experience is granted before the lock flag is
                                        // cleared.
                                        creature.gainExperience(tile.getUnlockExperience());
                                        tile.setLocked(false);
                                    }
                                    else
                                    {
                                        // Toggling means the same use closes an open tile and
                                        // opens a closed one.
                                        tile.setClosed(!tile.isClosed());
                                    }
                                }
                                else if (tile.isTrapable() && tile.isTrapped())
                                {
                                    // Disarming removes the trap. Experience is given only if the
                                    // creature could find it.
                                    if (canBeFound(creature, tile))
                                    {
                                        creature.gainExperience(tile.getDisarmExperience());
                                    }
                                    // The trap tile is removed whether or not experience was
                                    // given.
                                    Singletons.area.removeTile(tile);
                                    Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                }
                            }
                        }
                        else if (tile is Boulder)
                        {
                            // Only a boulder that is not Usable reaches here, and it can only be
                            // dug.
                            Item weapon = creature.getMainHandItem();
                            if (weapon != null && weapon is Weapon && ((Weapon)weapon).isDigger())
                            {
                                // Digging needs a digger weapon, a non-negative strength modifier
                                // and at least one energy. Each attempt costs one energy, whatever
                                // the outcome.
                                if (creature.getStrengthModifier() >= 0 && creature.getEnergy() > 0)
                                {
                                    // Energy is spent before the roll. Boulders use a fixed
                                    // strength difficulty of 12.
                                    creature.adjustEnergy(-1);
                                    int digResult = Dice.strengthCheck(creature, 12);
                                    if (Dice.isSuccess(digResult))
                                    {
                                        Singletons.area.removeTile(tile);
                                        Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                                        if (creature == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(
                                                StrCat.UseLogs, "You dig %s until it breaks apart.", tile.getPrefixedName(false)), false);
                                            // The ore bonus needs the achievement already
                                            // completed and a critical success. The ore drops on
                                            // the boulder's square.
                                            if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) && Dice.isCriticalSuccess(digResult))
                                            {
                                                checkWaterAndAddItem(Item.createItem("Tithril Ore", true), x, y);
                                            }
                                        }
                                        // handleDamageToWeapon runs here and again after this
                                        // branch on every attempt, so a successful dig calls it
                                        // twice, each time with false.
                                        handleDamageToWeapon(creature, (Weapon)weapon, false);
                                        SoundDefines.playSound(Sound.MoveBoulder);
                                    }
                                    else if (creature == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You dig %s for a while but it stays intact.", tile.getPrefixedName(false)), false);
                                    }
                                    handleDamageToWeapon(creature, (Weapon)weapon, false);
                                    SoundDefines.playSound(Sound.DigWall, creature);
                                }
                                else if (creature == Singletons.player)
                                {
                                    // With a digger in hand, the message tells the two refusals
                                    // apart by energy alone. Positive energy implies the strength
                                    // test failed.
                                    if (creature.getEnergy() > 0)
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You are not strong enough to break %s.", tile.getTheName(false)), false);
                                    }
                                    else
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You are too tired to dig %s right now.", tile.getTheName(false)), false);
                                    }
                                }
                            }
                            else if (creature == Singletons.player)
                            {
                                Singletons.combatLog.println(Localization.getString(
                                    StrCat.UseLogs, "You can't seem to figure out a way to use %s.", tile.getTheName(false)), false);
                                SoundDefines.playSound(Sound.CantUse);
                            }
                        }
                        else if (creature == Singletons.player)
                        {
                            // Any other visible tile that is neither Usable nor a boulder is only
                            // admired, and the action still finishes.
                            Singletons.combatLog.println(Localization.getString(
                                StrCat.UseLogs, "You admire %s.", tile.getTheName(false)), false);
                        }
                    }
                    else if (x >= 1 && y >= 1 && x < Singletons.area.getWidth() - 1 && y < Singletons.area.getHeight() - 1 && 
                        Singletons.area.isWall(x, y) && !Singletons.area.isGranite(x, y))
                    {
                        // The square must be an interior wall, at least one cell from every map
                        // edge, and not granite.
                        Item weapon = creature.getMainHandItem();
                        if (weapon != null && weapon is Weapon && ((Weapon)weapon).isDigger())
                        {
                            // Half the strength modifier, capped at 3, raises the dig difficulty.
                            // A modifier of 7 gives 3, so the check is against 15. A negative
                            // modifier blocks digging entirely.
                            int extraDifficulty = creature.getStrengthModifier() / 2;
                            if (extraDifficulty > 3)
                            {
                                extraDifficulty = 3;
                            }
                            // Integer division truncates toward zero. A modifier of -1 gives 0, so
                            // digging goes ahead against 12, while -2 gives -1 and is refused. A
                            // modifier of 4 gives 2, a check against 14.
                            if (extraDifficulty >= 0 && creature.getEnergy() > 0)
                            {
                                creature.adjustEnergy(-1);
                                int digResult = Dice.strengthCheck(creature, 12 + extraDifficulty);
                                if (Dice.isSuccess(digResult))
                                {
                                    // The wall image index adds 64 for odd x and 128 for odd y, so
                                    // each parity pair picks its own variant. For example, x=5 and
                                    // y=2 add 64 to the base wall tile.
                                    int wallImage = Singletons.area.getWallTile(x, y) + x % 2 * 64 + y % 2 * 128;
                                    Singletons.areaAnim.explodeTerrainTile(x, y, wallImage);
                                    // The cell becomes floor and the area is rebuilt before the
                                    // boulder is dropped, so the boulder sits on the new floor.
                                    Singletons.area.setFloor(x, y, true);
                                    Singletons.area.rebuild();
                                    // A dug wall becomes floor and leaves a boulder, so two digs
                                    // are needed to clear the square.
                                    Boulder.dropBoulder(x, y);
                                    if (creature == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(
                                            StrCat.UseLogs, "You dig a wall until it breaks into a boulder."), false);
                                        if (Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) && Dice.isCriticalSuccess(digResult))
                                        {
                                            checkWaterAndAddItem(Item.createItem("Tithril Ore", true), x, y);
                                        }
                                    }
                                }
                                else if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You dig a wall for a while but it stays intact."), false);
                                }
                                // For walls the weapon-damage step runs once per attempt, after
                                // either outcome.
                                handleDamageToWeapon(creature, (Weapon)weapon, false);
                                SoundDefines.playSound(Sound.DigWall, creature);
                            }
                            else if (creature == Singletons.player)
                            {
                                if (creature.getEnergy() > 0)
                                {
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You are not strong enough to break the wall."), false);
                                }
                                else
                                {
                                    Singletons.combatLog.println(Localization.getString(
                                        StrCat.UseLogs, "You are too tired to dig the wall right now."), false);
                                }
                            }
                        }
                        else if (creature == Singletons.player)
                        {
                            // Players without a digger only get this message. Non-player creatures
                            // do nothing here but still finish the action.
                            Singletons.combatLog.println(Localization.getString(
                                StrCat.UseLogs, "You admire the almost unbreakable wall."), false);
                        }
                    }
                    else if (Singletons.area.isHidden(x, y) && creature == Singletons.player)
                    {
                        // Hidden squares are only handled for the player. A monster falls through
                        // to the later branches.
                        Item weapon = creature.getMainHandItem();
                        if (weapon != null && weapon is Weapon && ((Weapon)weapon).isDigger())
                        {
                            // Revealing a hidden square needs only a digger: it has no energy
                            // cost, no strength requirement and no roll.
                            int wallImage = Singletons.area.getWallTile(x, y) + x % 2 * 64 + y % 2 * 128;
                            Singletons.areaAnim.explodeTerrainTile(x, y, wallImage);
                            Singletons.area.revealHiddenRoom(x, y);
                            Singletons.area.rebuild();
                            // The tile is re-read after the rebuild to tell a hidden door from a
                            // passage.
                            tile = Singletons.area.getTile(x, y);
                            if (tile != null && tile is Door)
                            {
                                Singletons.combatLog.println(Localization.getString(
                                    StrCat.UseLogs, "You dig a wall until it crumbles and reveals a hidden door."), false);
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(
                                    StrCat.UseLogs, "You dig a wall until it crumbles and reveals a hidden passage."), false);
                            }
                            // Weapon damage and both sounds follow either reveal message.
                            handleDamageToWeapon(creature, (Weapon)weapon, false);
                            SoundDefines.playSound(Sound.Identify, creature);
                            SoundDefines.playSound(Sound.DigWall, creature);
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(
                                StrCat.UseLogs, "You admire the almost perfectly hidden wall."), false);
                        }
                    }
                    else if (Singletons.area.isWall(x, y) && creature == Singletons.player)
                    {
                        // Border walls also reach here, even when they are not granite, because
                        // the interior bounds above exclude them.
                        Singletons.combatLog.println(Localization.getString(
                            StrCat.UseLogs, "You admire the unbreakable granite wall."), false);
                    }
                    else if (Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() == ChasmType.Water && 
                        creature.getItemArray().contains("Fishing Hook and Line"))
                    {
                        // Fishing needs a water chasm and the line item matched by exact name. The
                        // attempt finishes the turn.
                        handleFishingAttempt(creature, x, y);
                    }
                    else
                    {
                        // Empty, non-wall squares cancel the action and do not take a turn.
                        return ActionState.CancelAction;
                    }
                    // Every branch that gets here finishes the turn, including message-only
                    // outcomes for the player and silent ones for monsters.
                    return ActionState.FinishAction;
                }
            }
            // Only a null creature or a zero offset reaches here.
            return ActionState.CancelAction;
        }
    }
}
