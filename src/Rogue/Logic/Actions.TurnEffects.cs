/*
 * Applies the side effects of movement and of each game turn: extra searches, what happens when a
 * creature enters a square, lava and water chasms, the end-of-turn pass over tiles and creatures,
 * and dropping items where they may sink. handleTileEntry is the main path. It reads the tile at
 * the destination and applies its snare, trigger and spawn behaviour, or calls applyLavaEffects or
 * applyWaterEffects when there is no tile and the creature is swimming. After it moves a creature
 * it calls itself again so the new square is processed too. handleEndOfTurn visits every tile and
 * creature of Singletons.area, then checks Statistics counters that keep scripted spawns going.
 * All methods share global state through Singletons and Statistics, so an area and a player must
 * already be loaded.
 */
using System;
using System.Collections.Generic;
using Jaldalin.Utils;

namespace Rogue.Logic
{
    public static partial class Actions
    {
        /// <summary>
        /// Works out how many automatic searches the creature gets, from 0 to 2, and calls search
        /// once for each with true as its second argument. KEEN_EYE gives one. A Searching ring or
        /// the third-leg flag gives one more. For example, a creature with the talent and the ring
        /// searches twice. A null creature gets nothing.
        /// </summary>
        public static void handleFreeActions(Creatures.Creature creature)
        {
            if (creature != null)
            {
                int count = 0;
                if (creature.isTalentKnown(Knowledge.Talents.KEEN_EYE))
                {
                    count++;
                }
                // The ring test and the flag test share a single increment, so a creature with
                // both still gains only one search from this line.
                if (creature.getEquipment().isEquipped(Knowledge.Rings.getName(Knowledge.Rings.SEARCHING)) || creature.hasThirdLegEffect(524288L))
                {
                    count++;
                }
                for (int i = 0; i < count; i++)
                {
                    search(creature, true);
                }
            }
        }


        /// <summary>
        /// Processes a creature arriving at (x, y). A tile may snare it, fire its trigger bits and
        /// run its spawn hook. With no tile, a swimming creature takes lava or water effects.
        /// Teleports, reflex side-steps and broken bridges call this method again, either for the
        /// new square or for the same square, so a single move can resolve through several nested
        /// calls. It returns early after each of the bridge recursions, so the rest of the steps
        /// don't run twice for one entry.
        /// </summary>
        public static void handleTileEntry(Creatures.Creature creature, int x, int y)
        {
            Dungeons.Tile tile = Singletons.area.getTile(x, y);
            if (tile != null)
            {
                // The entry sound plays only inside a box of 8 squares on each axis around the
                // player. A creature at dx 8, dy 3 is heard. One at dx 9 is not.
                int deltaX = Math.Abs(x - Singletons.player.getX());
                int deltaY = Math.Abs(y - Singletons.player.getY());
                if (deltaX <= 8 && deltaY <= 8)
                {
                    SoundDefines.playEntrySound(tile, creature);
                }
                // The cast below depends on canSnare returning true only for tiles that implement
                // Snareable. Any other tile would throw InvalidCastException here.
                if (canSnare(tile, creature))
                {
                    Dungeons.Snareable chasm = (Dungeons.Snareable)tile;
                    // A hidden creature is revealed as soon as it is snared, before canBeFound is
                    // checked. When canBeFound fails, the tile stays hidden and none of the
                    // snare's effects below apply.
                    revealHiddenCreature(creature);
                    if (canBeFound(creature, tile))
                    {
                        tile.setHidden(false);
                        // Snares that need a swim check put out burning creatures: ON_FIRE is
                        // removed, and only the player sees the message. The damage block below is
                        // skipped for these snares by its second condition.
                        if (chasm.requiresSwimCheck())
                        {
                            Creatures.Effects creatureEffects = creature.getEffects();
                            Creatures.Effect chasmEffect = creatureEffects.findEffect(Creatures.Effects.ON_FIRE);
                            if (chasmEffect != null)
                            {
                                if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Creatures.Effects.getRemoveString(creature, Creatures.Effects.ON_FIRE));
                                }
                                creatureEffects.removeEffect(chasmEffect);
                            }
                        }
                        if (chasm.getSnareDamage() != null && !chasm.requiresSwimCheck())
                        {
                            // Snare damage has no source creature, which is the null first
                            // argument. The amount is rolled fresh from the snare's damage
                            // definition on every entry.
                            Damage.applyDamageEffects(null, creature, Damage.getRandomDamage(creature, chasm.getSnareDamage(), false));
                            if (chasm.getSnareDamage().teleports())
                            {
                                // Teleporting damage moves the creature to a random location and
                                // then processes entry there, so a trap, chasm or another teleport
                                // on that square takes effect in turn. When no location is found,
                                // the creature stays put and only the player gets a message.
                                Dungeons.Location location = Singletons.area.getRandomLocation(false, false);
                                if (location != null)
                                {
                                    if (creature == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You feel that you have been dislocated."));
                                    }
                                    creature.setLocation(location.x, location.y);
                                    Actions.handleTileEntry(creature, location.x, location.y);
                                }
                                else if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "You feel that the universe just farted."));
                                }
                            }
                        }
                        // The cause of death is recorded only for the player and only after all of
                        // the snare's damage and any teleport have been resolved.
                        if (creature.getHealth() <= 0 && creature == Singletons.player)
                        {
                            Singletons.player.setCauseOfDeath(chasm.onMoveOutCauseOfDeath());
                        }
                    }
                }
                // Triggers affect only creatures that are neither levitated nor striders. The tile
                // and the creature are both unhidden before the trigger bits are read.
                if (tile is Dungeons.Triggerable && !creature.isLevitated() && !creature.isStrider())
                {
                    tile.setHidden(false);
                    revealHiddenCreature(creature);
                    Dungeons.Triggerable trigger = (Dungeons.Triggerable)tile;
                    // getTriggerAction returns a bit mask. Each behaviour below is tested with its
                    // own flag, so one tile can break, crush and raise an alarm at the same time.
                    long triggerAction = trigger.getTriggerAction();
                    if ((triggerAction & Dungeons.Trigger.REMOVE_ON_ENTRY) > 0)
                    {
                        // Breaking chance is 2D6 at or below the threshold. The threshold is 1 in
                        // lava areas and 2 elsewhere, plus the critical failure modifier. With a
                        // modifier of 0, a bridge over lava never breaks, since 2D6 is never below
                        // 2. Elsewhere it breaks only on a roll of 2, which is 1 in 36. A modifier
                        // of 1 outside lava raises that to a total of 3 or less, 3 in 36.
                        int failure = Singletons.area.getChasmType() == Dungeons.ChasmType.Lava ? 1 : 2;
                        if (Dice.roll("2D6") <= failure + creature.getCriticalFailureModifier())
                        {
                            // The tile is removed together with every item and corpse on the
                            // square. The local tile variable still holds the removed tile, so its
                            // image index can still be read for the break animation.
                            Singletons.area.removeTile(tile);
                            Singletons.area.removeAllItems(x, y);
                            Singletons.area.removeAllDeadCreatures(x, y);
                            SoundDefines.playSound(Sound.BreakWood, creature, null);
                            Singletons.areaAnim.explodeOverlayTile(x, y, tile.getImageIndex());
                            // The reflex check against 7 and the search for an adjacent square
                            // both happen before the test. A creature escapes only if it can move,
                            // passes the save and has a free neighbouring square. Otherwise it
                            // stays on the broken square.
                            int save = Dice.reflexCheck(creature, 7);
                            Dungeons.Location location = Singletons.area.getRandomAdjacentLocation(x, y, false);
                            if (!creature.isImmobile() && Dice.isSuccess(save) && location != null)
                            {
                                if (creature == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "The bridge breaks under your weight but you step aside before falling in a chasm."));
                                    // The reflex save statistic and the floating combat text are
                                    // only for the player. Other creatures step aside without any
                                    // of this.
                                    Statistics.inc(Statistic.REFLEX_SAVES, 1);
                                    Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Reflex Save"), ColorDefines.ORANGE, x, y, 1000);
                                }
                                creature.setLocation(location.x, location.y);
                                Actions.handleTileEntry(creature, location.x, location.y);
                                return;
                            }
                            else if (creature == Singletons.player)
                            {
                                // The fall message depends on the chasm type. Any other type
                                // prints nothing, and processing goes on below all the same.
                                if ((Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() == Dungeons.ChasmType.Lava))
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s breaks under your weight and you fall down in a lava chasm.", tile.getTheName(true)));
                                }
                                else if ((Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() == Dungeons.ChasmType.Water))
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.MoveLogs, "%s breaks under your weight and you fall down in a water chasm.", tile.getTheName(true)));
                                }
                            }
                            // Runs entry again on the same square now that its tile has been
                            // removed, so the creature is handled as arriving where the bridge
                            // used to be. The return stops this entry from also firing the removed
                            // tile's other trigger bits.
                            Actions.handleTileEntry(creature, x, y);
                            return;
                        }
                    }
                    // A tile that reports isTriggerable fires once, because setTriggered(true)
                    // below makes its next entry skip this block. A tile where isTriggerable is
                    // false passes this test on every entry.
                    if (!tile.isTriggerable() || !tile.isTriggered())
                    {
                        // Crushing and alarm flags are handled here first. After them,
                        // handleTriggerActions runs for the same trigger, and only then is the
                        // tile marked as triggered.
                        if ((triggerAction & Dungeons.Trigger.CRUSH_ON_ENTRY) > 0)
                        {
                            Dungeons.Boulder.dropBoulder(x, y);
                        }
                        if ((triggerAction & Dungeons.Trigger.ALARM_ON_ENTRY) > 0)
                        {
                            Dungeons.Trigger.handleAlarmTrigger(creature);
                        }
                        Actions.handleTriggerActions(creature, trigger);
                        tile.setTriggered(true);
                    }
                }
                // Spawnable tiles run their own entry hook. This does not depend on levitation or
                // trigger state, and it runs after any trigger processing.
                if (tile is Dungeons.Spawnable)
                {
                    ((Dungeons.Spawnable)tile).handleTileEntry();
                }
            }
            else if (Actions.isSwimming(creature))
            {
                // With no tile, a swimming creature is in the open chasm, so the area's chasm type
                // decides between lava and water effects.
                if (Singletons.area.getChasmType() == Dungeons.ChasmType.Lava)
                {
                    if (creature == Singletons.player)
                    {
                        // Entering lava resets the player's lava bath counter to 0.
                        // handleEndOfTurn adds 1 to it for every turn the player is still swimming
                        // in lava, so the counter measures the current stay.
                        Statistics.set(Statistic.LAVA_BATHS_TAKEN, 0);
                    }
                    Actions.applyLavaEffects(creature);
                }
                else if (Singletons.area.getChasmType() == Dungeons.ChasmType.Water)
                {
                    SoundDefines.playSound(Sound.EnterWaterPit, creature, null);
                    Actions.applyWaterEffects(creature);
                }
            }
            // Other creatures' moves need an explicit repaint here. The player's own moves are not
            // repainted by this method.
            if (creature != Singletons.player)
            {
                Singletons.areaAnim.repaint();
            }
        }


        /// <summary>
        /// Burns a creature that is in lava. Creatures with a fire aura are skipped completely.
        /// Damage is the creature's level plus a number of D6 that grows with level, doubled for
        /// fire-vulnerable creatures and then reduced by fire resistance. It is applied only if
        /// something is left, and that also adds the ON_FIRE status.
        /// </summary>
        public static void applyLavaEffects(Creatures.Creature creature)
        {
            if (!creature.hasFireAura())
            {
                SoundDefines.playSound(Sound.OnFire, creature, null);
                String damage = "";
                // Dice count is (level + 1) / 7 + 1 once that quotient is at least 1, and a bare
                // D6 below that. Level 5 gives 6 / 7 = 0, so damage is 5 + D6. Level 13 gives 14 /
                // 7 = 2, so damage is 13 + 3D6.
                if ((creature.getLevel()+1) / 7 > 0)
                {
                    damage = "" + ((creature.getLevel()+1) / 7 + 1);
                }
                int dmg = creature.getLevel() + Dice.roll(damage + "D6");
                if (creature.isVulnerableToFire())
                {
                    dmg *= 2;
                }
                // Vulnerability doubles the damage before resistance is subtracted. Level 5 with a
                // roll of 4 gives 9, doubled to 18. Resistance 10 then leaves 8.
                dmg -= creature.getModifiedFireResistance(false);
                if (dmg > 0)
                {
                    creature.adjustHealth(-dmg, null);
                    if (creature.getHealth() <= 0 && creature == Singletons.player)
                    {
                        // The lava cause of death is only stored for the player, and only when
                        // this damage brought health to 0 or below.
                        Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_LAVA_CHASM, Localization.getPronounString(Pronoun.He)));
                    }
                    // A creature that survives and is not immune to fire gets ON_FIRE with an
                    // amount of 3 + D3, from 4 to 6, and 5 as the next argument.
                    if (!creature.isDead() && !creature.isImmuneToFire())
                    {
                        creature.getEffects().addStatusEffect(Creatures.Effects.ON_FIRE, 3 + Dice.roll("D3"), 5, null, false);
                    }
                }
            }
        }


        /// <summary>
        /// Handles a creature in a water chasm. It puts out ON_FIRE, then rolls to spawn a lurker
        /// on the creature's square.
        /// </summary>
        public static void applyWaterEffects(Creatures.Creature creature)
        {
            Creatures.Effects creatureEffects = creature.getEffects();
            Creatures.Effect chasmEffect = creatureEffects.findEffect(Creatures.Effects.ON_FIRE);
            if (chasmEffect != null)
            {
                if (creature == Singletons.player)
                {
                    Singletons.combatLog.println(Creatures.Effects.getRemoveString(creature, Creatures.Effects.ON_FIRE));
                }
                creatureEffects.removeEffect(chasmEffect);
            }
            List<Creatures.Creature> surroundingCreatures = Singletons.area.getCreaturesWithin(creature.getX(), creature.getY(), 1, false, false);
            // Spawn threshold for 2D6 minus the critical failure modifier. It is 2 for most
            // creatures and 4 for illusions. With a modifier of 0, that is 1 in 36 and 6 in 36.
            int roll = (creature is Creatures.Illusion) ? 4 : 2;
            // The special case needs exactly 8 creatures within one square, meaning every
            // neighbouring square is occupied.
            if (surroundingCreatures != null && surroundingCreatures.Count == 8)
            {
                bool allCovered = true;
                for (int i = 0; i < 8; i++)
                {
                    // Every neighbour has to be a Monster. The dweller and lurker tests are made
                    // on the entering creature, not on the neighbours. Any failed test clears
                    // allCovered.
                    if (!(surroundingCreatures[i] is Creatures.Monster) || (!creature.isInstanceOf("dweller") && !creature.isInstanceOf("lurker")))
                    {
                        allCovered = false;
                    }
                }
                // The player, with the FEELING_SLIMY challenge not yet completed, gets the
                // tentacle statistic set to 8. The spawn threshold drops to 1, which 2D6 can only
                // reach with a positive modifier.
                if (allCovered && creature == Singletons.player && !Achievements.isCompleted(Challenge.FEELING_SLIMY))
                {
                    Statistics.set(Statistic.TENTACLES_HUGGED, 8);
                    roll = 1;
                }
            }
            // A lurker roll is skipped only when the creature is both a Beast and a dog. Every
            // other swimmer rolls.
            if (!(creature is Creatures.Beast) || !creature.isInstanceOf("dog"))
            {
                if (Dice.roll("2D6") - creature.getCriticalFailureModifier() <= roll)
                {
                    Creatures.Monster.spawnLurker(creature.getX(), creature.getY());
                }
            }
        }
        
        
        /// <summary>
        /// Runs once per turn. It calls the end-of-turn hook of every spawnable tile, then goes
        /// through creatures: it finalises deaths, re-hides chameleons, and applies damage auras or
        /// the balthar mana burn. After that it updates the lava statistic, keeps the saint and
        /// troll spawns going, and may spawn a lasher in the heroic final phase. The aura and spawn
        /// steps read and change creature health and Statistics counters. The order is fixed:
        /// deaths are handled before auras, and spawns only after every creature has acted.
        /// </summary>
        public static void handleEndOfTurn()
        {
            // The tile count is read once. Tiles added by a spawn hook during this loop are not
            // visited until the next turn.
            int count = Singletons.area.getTileCount();
            for (int i = 0; i < count; i++)
            {
                Dungeons.Tile tile = Singletons.area.getTile(i);
                if (tile is Dungeons.Spawnable)
                {
                    ((Dungeons.Spawnable)tile).handleEndOfTurn();
                }
            }
            // Unlike the tile loop, the creature count is read again on every pass.
            for (int i = 0; i < Singletons.area.getCreatureCount(); i++)
            {
                Creatures.Creature creature = Singletons.area.getCreature(i);
                // Creatures that are dead but not deadened go through die. A living chameleon
                // loses that flag and becomes hidden, so it goes unseen again at the end of each
                // turn.
                if (creature.isDead() && !creature.isDeadened())
                {
                    Actions.die(creature);
                }
                else if (creature.isChameleon() && !creature.isDead())
                {
                    creature.setChameleon(false);
                    creature.setHidden(true);
                }
                // Aura processing applies only to living creatures with a damage aura. The mana
                // burn below is an else-if, so a creature with an aura never also burns mana in
                // the same turn.
                if (!creature.isDead() && creature.hasDamageAura())
                {
                    int damageAuraRadius = creature.getDamageAuraRadius();
                    int x = creature.getX();
                    int y = creature.getY();
                    // canSee asks whether the player can see the aura owner, not each target. It
                    // decides whether particle effects are shown for every target. The poisoned
                    // counter applies to this one owner and this one turn.
                    List<Creatures.Creature> creaturesWithin = Singletons.area.getCreaturesWithin(x, y, damageAuraRadius, true, false);
                    bool canSee = AI.canSee(Singletons.player, creature, false);
                    int poisoned = 0;
                    if (creaturesWithin != null && creaturesWithin.Count > 0)
                    {
                        // A negative stamina modifier is raised to 0, so the base roll is D3 plus
                        // a modifier of at least 0, never below 1.
                        int modifier = creature.getStaminaModifier();
                        if (modifier < 0) modifier = 0;
                        // The damage is rolled once per turn. Each target and each element starts
                        // from that roll, so boosts, doubling and resistance cuts do not carry over.
                        int rolledDamage = Dice.roll("D3") + modifier;
                        int baseDamage = rolledDamage;
                        for (int j = 0; j < creaturesWithin.Count; j++)
                        {
                            Creatures.Creature target = creaturesWithin[j];
                            if (!target.isDead())
                            {
                                int deltaX = Math.Abs(target.getX() - x);
                                int deltaY = Math.Abs(target.getY() - y);
                                int targetDamage = rolledDamage;
                                // A radius-2 aura hits adjacent targets 1.5 times as hard,
                                // truncated. A roll of 3 becomes 4 and a roll of 5 becomes 7.
                                // Radius-1 auras have no such bonus.
                                if (damageAuraRadius == 2 && deltaX <= 1 && deltaY <= 1)
                                {
                                    targetDamage = (int)(targetDamage * 1.5);
                                }
                                // Each element follows the same pattern. A target with the same
                                // aura is healed by the damage. Others take double if vulnerable,
                                // minus half the sum of their two resistance values, using integer
                                // division. Example: 4 damage, vulnerable, becomes 8. Resistances
                                // 3 and 4 give 7 / 2 = 3, so 5 is dealt.
                                if (creature.hasFireAura())
                                {
                                    baseDamage = targetDamage;
                                    if (target.hasFireAura())
                                    {
                                    // A positive adjustment heals the target, so creatures with a
                                    // fire aura are healed by each other.
                                    target.adjustHealth(baseDamage, creature.getID());
                                    }
                                    else
                                    {
                                        if (target.isVulnerableToFire())
                                        {
                                            baseDamage *= 2;
                                        }
                                        baseDamage -= (target.getModifiedFireResistance(false) + target.getModifiedFireResistance(true)) / 2;
                                        if (baseDamage > 0)
                                        {
                                            target.adjustHealth(-baseDamage, creature.getID());
                                            // When the player's aura hurts a creature, that
                                            // creature becomes hostile to the player. The player's
                                            // dog is the exception.
                                            if (creature == Singletons.player && !target.isPlayerDog())
                                            {
                                                target.addEnemy(creature);
                                            }
                                            if (target == Singletons.player)
                                            {
                                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's flaming aura hits you.", creature.getLocalizedName()));
                                                if (target.getHealth() <= 0)
                                                {
                                                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_FIRE_AURA, Localization.getPronounString(Pronoun.He), creature.getPrefixedName(false)));
                                                }
                                            }
                                            // ON_FIRE is only added to targets that are vulnerable
                                            // and not immune. Its amount is D6 + radius - 1, so
                                            // from 1 to 6 at radius 1 and from 2 to 7 at radius 2.
                                            // The next argument is radius - 1.
                                            if (!target.isDead() && target.isVulnerableToFire() && !target.isImmuneToFire())
                                            {
                                                target.getEffects().addStatusEffect(Creatures.Effects.ON_FIRE, Dice.roll("D6") + damageAuraRadius - 1, damageAuraRadius - 1, creature.getID(), false);
                                            }
                                        }
                                        else if (target == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's flaming aura hits you but all damage is resisted.", creature.getLocalizedName()));
                                        }
                                    }
                                    // The orb effect is shown whenever the player can see the aura
                                    // owner, even when the damage was fully resisted or turned
                                    // into healing.
                                    if (canSee)
                                    {
                                        ParticleEffects.showSpellEffect(Knowledge.Spells.FLAMING_ORB, target.getX(), target.getY(), false);
                                    }
                                }
                                if (creature.hasFrostAura())
                                {
                                    // Frost goes through the same steps as fire, starting again
                                    // from targetDamage, so fire's doubling or resistance cut has
                                    // no effect here.
                                    baseDamage = targetDamage;
                                    if (target.hasFrostAura())
                                    {
                                        target.adjustHealth(baseDamage, creature.getID());
                                    }
                                    else
                                    {
                                        if (target.isVulnerableToFrost())
                                        {
                                            baseDamage *= 2;
                                        }
                                        baseDamage -= (target.getModifiedFrostResistance(false) + target.getModifiedFrostResistance(true)) / 2;
                                        if (baseDamage > 0)
                                        {
                                            target.adjustHealth(-baseDamage, creature.getID());
                                            if (creature == Singletons.player && !target.isPlayerDog())
                                            {
                                                target.addEnemy(creature);
                                            }
                                            if (target == Singletons.player)
                                            {
                                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's frozen aura hits you.", creature.getLocalizedName()));
                                                if (target.getHealth() <= 0)
                                                {
                                                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_FROST_AURA, Localization.getPronounString(Pronoun.He), creature.getPrefixedName(false)));
                                                }
                                            }
                                            if (!target.isDead() && target.isVulnerableToFrost() && !target.isImmuneToFrost())
                                            {
                                                // CHILLED takes the same amounts as ON_FIRE does for
                                                // fire: D6 + radius - 1, and radius - 1.
                                                target.getEffects().addStatusEffect(Creatures.Effects.CHILLED, Dice.roll("D6") + damageAuraRadius - 1, damageAuraRadius - 1, creature.getID(), false);
                                            }
                                        }
                                        else if (target == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's frozen aura hits you but all damage is resisted.", creature.getLocalizedName()));
                                        }
                                    }
                                    if (canSee)
                                    {
                                        ParticleEffects.showSpellEffect(Knowledge.Spells.FROZEN_ORB, target.getX(), target.getY(), false);
                                    }
                                }
                                if (creature.hasShockAura())
                                {
                                    // Shock goes through the same steps, again starting from the
                                    // per-target damage.
                                    baseDamage = targetDamage;
                                    if (target.hasShockAura())
                                    {
                                        target.adjustHealth(baseDamage, creature.getID());
                                    }
                                    else
                                    {
                                        if (target.isVulnerableToShock())
                                        {
                                            baseDamage *= 2;
                                        }
                                        baseDamage -= (target.getModifiedShockResistance(false) + target.getModifiedShockResistance(true)) / 2;
                                        if (baseDamage > 0)
                                        {
                                            target.adjustHealth(-baseDamage, creature.getID());
                                            if (creature == Singletons.player && !target.isPlayerDog())
                                            {
                                                target.addEnemy(creature);
                                            }
                                            if (target == Singletons.player)
                                            {
                                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's electric aura hits you.", creature.getLocalizedName()));
                                                if (target.getHealth() <= 0)
                                                {
                                                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_SHOCK_AURA, Localization.getPronounString(Pronoun.He), creature.getPrefixedName(false)));
                                                }
                                            }
                                            if (!target.isDead() && target.isVulnerableToShock() && !target.isImmuneToShock())
                                            {
                                                // SHOCKED uses the radius itself, then radius / 2.
                                                // Radius 1 gives 1 and 0, and radius 2 gives 2 and
                                                // 1.
                                                target.getEffects().addStatusEffect(Creatures.Effects.SHOCKED, damageAuraRadius, damageAuraRadius / 2, creature.getID(), false);
                                            }
                                        }
                                        else if (target == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's electric aura hits you but all damage is resisted.", creature.getLocalizedName()));
                                        }
                                    }
                                    if (canSee)
                                    {
                                        ParticleEffects.showSpellEffect(Knowledge.Spells.ELECTRIC_ORB, target.getX(), target.getY(), false);
                                    }
                                }
                                if (creature.hasPoisonAura())
                                {
                                    // Poison goes through the same steps, but same-aura targets
                                    // are also counted.
                                    baseDamage = targetDamage;
                                    if (target.hasPoisonAura())
                                    {
                                        // Only poison-aura targets below maximum health count.
                                        // When the fourth one is healed by this owner in a single
                                        // turn, GREENHOUSE_EFFECT is completed.
                                        if (target.getHealth() < target.getMaxHealth())
                                        {
                                            poisoned++;
                                            if (poisoned >= 4)
                                            {
                                                Achievements.setCompleted(Challenge.GREENHOUSE_EFFECT, true, true);
                                            }
                                        }
                                        target.adjustHealth(baseDamage, creature.getID());
                                    }
                                    else
                                    {
                                        if (target.isVulnerableToPoison())
                                        {
                                            baseDamage *= 2;
                                        }
                                        baseDamage -= (target.getModifiedPoisonResistance(false) + target.getModifiedPoisonResistance(true)) / 2;
                                        if (baseDamage > 0)
                                        {
                                            target.adjustHealth(-baseDamage, creature.getID());
                                            if (creature == Singletons.player && !target.isPlayerDog())
                                            {
                                                target.addEnemy(creature);
                                            }
                                            if (target == Singletons.player)
                                            {
                                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's venomous aura hits you.", creature.getLocalizedName()));
                                                if (target.getHealth() <= 0)
                                                {
                                                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_POISON_AURA, Localization.getPronounString(Pronoun.He), creature.getPrefixedName(false)));
                                                }
                                            }
                                            if (!target.isDead() && target.isVulnerableToPoison() && !target.isImmuneToPoison())
                                            {
                                                // The poison kind is FIRST_POISON plus an offset
                                                // drawn by RNG.random from
                                                // Knowledge.Poisons.ENTRIES. Its first amount is ten
                                                // times the usual D6 + radius - 1, so 10 to 60 at
                                                // radius 1.
                                                int poison = Creatures.Effects.FIRST_POISON + RNG.random(Knowledge.Poisons.ENTRIES);
                                                target.getEffects().addPoisonEffect(poison, (Dice.roll("D6") + damageAuraRadius - 1) * 10, damageAuraRadius - 1, creature.getID(), false);
                                            }
                                        }
                                        else if (target == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's venomous aura hits you but all damage is resisted.", creature.getLocalizedName()));
                                        }
                                    }
                                    if (canSee)
                                    {
                                        ParticleEffects.showSpellEffect(Knowledge.Spells.VENOMOUS_ORB, target.getX(), target.getY(), false);
                                    }
                                }
                                if (creature.hasDiseaseAura())
                                {
                                    // Disease goes through the same steps as the other auras,
                                    // starting again from the per-target damage.
                                    baseDamage = targetDamage;
                                    if (target.hasDiseaseAura())
                                    {
                                        target.adjustHealth(baseDamage, creature.getID());
                                    }
                                    else
                                    {
                                        if (target.isVulnerableToDisease())
                                        {
                                            baseDamage *= 2;
                                        }
                                        baseDamage -= (target.getModifiedDiseaseResistance(false) + target.getModifiedDiseaseResistance(true)) / 2;
                                        if (baseDamage > 0)
                                        {
                                            target.adjustHealth(-baseDamage, creature.getID());
                                            if (creature == Singletons.player && !target.isPlayerDog())
                                            {
                                                target.addEnemy(creature);
                                            }
                                            if (target == Singletons.player)
                                            {
                                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's virulent aura hits you.", creature.getLocalizedName()));
                                                if (target.getHealth() <= 0)
                                                {
                                                    Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_DISEASE_AURA, Localization.getPronounString(Pronoun.He), creature.getPrefixedName(false)));
                                                }
                                            }
                                            if (!target.isDead() && target.isVulnerableToDisease() && !target.isImmuneToDisease())
                                            {
                                                // A disease kind is picked the same way as the
                                                // poison kind, from FIRST_DISEASE and
                                                // Knowledge.Diseases.ENTRIES, and uses the same
                                                // amounts.
                                                int disease = Creatures.Effects.FIRST_DISEASE + RNG.random(Knowledge.Diseases.ENTRIES);
                                                target.getEffects().addDiseaseEffect(disease, (Dice.roll("D6") + damageAuraRadius - 1) * 10, damageAuraRadius - 1, creature.getID(), false);
                                            }
                                        }
                                        else if (target == Singletons.player)
                                        {
                                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s's virulent aura hits you but all damage is resisted.", creature.getLocalizedName()));
                                        }
                                    }
                                    if (canSee)
                                    {
                                        ParticleEffects.showSpellEffect(Knowledge.Spells.VIRULENT_ORB, target.getX(), target.getY(), false);
                                    }
                                }
                            }
                        }
                    }
                }
                else if (!creature.isDead() && creature is Creatures.Daemon && creature.isInstanceOf("balthar"))
                {
                    // Mana burn hits every enemy of the daemon within its line of sight, skipping
                    // the daemon itself.
                    List<Creatures.Creature> seenCreatures = Singletons.area.getCreaturesWithinLineOfSight(creature, false);
                    if (seenCreatures != null)
                    {
                        for (int j = 0; j < seenCreatures.Count; j++)
                        {
                            Creatures.Creature target = seenCreatures[j];
                            if (target != creature && target.isEnemy(creature))
                            {
                                // The number of dice is the target's energy, capped at 9. Energy
                                // of 0 or below counts as 1. The die size depends on the player's
                                // level, not the daemon's: D6 above level 10, otherwise D3. Energy
                                // 4 with player level 12 rolls 4D6.
                                int energy = (target.getEnergy() > 9) ? 9 : ((target.getEnergy() > 0) ? target.getEnergy() : 1);
                                string roll = (Singletons.player.getLevel() > 10) ? "D6" : "D3";
                                int burn = Dice.roll("" + energy + roll);
                                // Targets vulnerable to magic take double. When the player is not
                                // vulnerable, the ANXIETY_FAILED event is marked as completed.
                                if (target.isVulnerableToMagical())
                                {
                                    burn *= 2;
                                }
                                else if (target == Singletons.player)
                                {
                                    Singletons.player.setCompleted(Creatures.Player.GameEvent.ANXIETY_FAILED, true);
                                }
                                // The daemon gains exactly as much health as the target loses, so
                                // every burn also heals it.
                                target.adjustHealth(-burn, creature.getID());
                                creature.adjustHealth(burn, creature.getID());
                                if (target == Singletons.player)
                                {
                                    Singletons.combatLog.println("$1" + Localization.getString(StrCat.ActionLogs, "%s's mana burn hits you.", creature.getLocalizedName()));
                                    if (target.getHealth() <= 0)
                                    {
                                        Singletons.player.setCauseOfDeath(Localization.getString(StrCat.CauseOfDeath, Localization.COD_MANA_BURN, Localization.getPronounString(Pronoun.He), creature.getLocalizedName()));
                                    }
                                }
                                // Unlike the auras, visibility here depends on whether the player
                                // can see each target.
                                if (AI.canSee(Singletons.player, target, false))
                                {
                                    ParticleEffects.showSpellEffect(Knowledge.Spells.WIZARDRY, target.getX(), target.getY(), false);
                                }
                            }
                        }
                    }
                }
            }
            // Adds one turn in lava for every end of turn the player is still swimming in a lava
            // area. Entering lava in handleTileEntry resets this counter to 0.
            if (Singletons.area.getChasmType() == Dungeons.ChasmType.Lava && isSwimming(Singletons.player))
            {
                Statistics.inc(Statistic.LAVA_BATHS_TAKEN, 1);
            }
            // Saints keep spawning once SAINTS_SPAWNED is above zero. This needs fewer than 8
            // creatures besides the player's friends, and fewer than 66 saints killed. At most one
            // is placed per turn, on a free square within 2 of the up entrance.
            int saints = Statistics.get(Statistic.SAINTS_SPAWNED);
            if (saints > 0)
            {
                int kills = Statistics.get(Statistic.SAINTS_KILLED);
                if (Singletons.area.getCreatureCount() - Singletons.player.getFriendCount() < 8 && kills < 66)
                {
                    Dungeons.Location entrance = Singletons.area.getEntranceUp();
                    if (entrance != null)
                    {
                        Dungeons.Location location = Singletons.area.getRandomLocationWithin(entrance.x, entrance.y, 2, true, false);
                        if (location != null && Singletons.area.getCreature(location.x, location.y) == null)
                        {
                            Creatures.Creature saint = null;
                            // The counter is read before it is incremented. A spawn made when the
                            // count is 10, 20 and so on is an Infernal monster, and all other
                            // spawns are daemons. Starting from 1, the tenth spawn is the first
                            // Infernal.
                            if (saints % 10 == 0)
                            {
                                saint = new Creatures.Monster("Infernal");
                            }
                            else
                            {
                                saint = new Creatures.Daemon();
                            }
                            // Items of spawned creatures are made static, and checkWaterAndAddItem
                            // ignores static items, so they are never placed on the map through
                            // it. Each spawn starts hostile to the player.
                            saint.setSummoned(true);
                            saint.setAllItemsStatic();
                            saint.addEnemy(Singletons.player);
                            Singletons.area.addCreature(saint, location.x, location.y);
                            ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, location.x, location.y, false);
                            Singletons.combatLog.println("$1" + Localization.getString(StrCat.Encounters, "%s yells: I'm only level 17 and I can prove it!", saint.getLocalizedName()));
                            Statistics.inc(Statistic.SAINTS_SPAWNED, 1);
                            Singletons.areaAnim.repaint();
                        }
                    }
                }
            }
            // Trolls follow the saint rules, with a limit of 24 kills. They spawn on a free square
            // within 3 of the player.
            if (Statistics.get(Statistic.TROLLS_SPAWNED) > 0)
            {
                int kills = Statistics.get(Statistic.TROLLS_KILLED);
                if (Singletons.area.getCreatureCount() - Singletons.player.getFriendCount() < 8 && kills < 24)
                {
                    Dungeons.Location location = Singletons.area.getRandomLocationWithin(Singletons.player.getX(), Singletons.player.getY(), 3, true, false);
                    if (location != null && Singletons.area.getCreature(location.x, location.y) == null)
                    {
                        Creatures.Creature troll = new Creatures.Monster("Troll");
                        troll.setSummoned(true);
                        troll.setAllItemsStatic();
                        troll.addEnemy(Singletons.player);
                        Singletons.area.addCreature(troll, location.x, location.y);
                        ParticleEffects.showSpellEffect(Knowledge.Spells.SUMMON_DAEMON, location.x, location.y, false);
                        Singletons.combatLog.println(Localization.getString(StrCat.Encounters, "The remains of the third leg wiggle all over and inside you."));
                        // Only the first status in this chain that the player is not immune to is
                        // added, from blinded down to stunned. Deafened and silenced are tested
                        // separately and can be added as well. All of them use the same D2 roll.
                        int time = Dice.roll("D2");
                        if (!Singletons.player.isImmuneToBlind())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.BLINDED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToConfusion())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.CONFUSED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToPolymorph())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.POLYMORPHED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToFear())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.AFRAID, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToCharm())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.CHARMED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToFrost())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.CHILLED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToShock())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.SHOCKED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToParalysis())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.PARALYSED, time, 5, null, false);
                        }
                        else if (!Singletons.player.isImmuneToStun())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.STUNNED, time, 5, null, false);
                        }
                        if (!Singletons.player.isImmuneToDeafen())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.DEAFENED, time, 5, null, false);
                        }
                        if (!Singletons.player.isImmuneToSilence())
                        {
                            Singletons.player.getEffects().addStatusEffect(Creatures.Effects.SILENCED, time, 5, null, false);
                        }
                        Statistics.inc(Statistic.TROLLS_SPAWNED, 1);
                        Singletons.areaAnim.repaint();
                    }
                }
            }
            // In heroic mode, after FINAL_PHASE_1 and until GURMUR_SPAWNED is completed, a lasher
            // spawns at the player's square on 2D6 at or below 2 plus the modifier. With a
            // modifier of 0 that is 1 in 36 per turn.
            if (Singletons.isHeroic() && Singletons.player.isCompleted(Creatures.Player.GameEvent.FINAL_PHASE_1) && !Singletons.player.isCompleted(Creatures.Player.GameEvent.GURMUR_SPAWNED) && Dice.roll("2D6") <= 2 + Singletons.player.getCriticalFailureModifier())
            {
                Creatures.Monster.spawnLasher(null, Singletons.player.getX(), Singletons.player.getY());
            }
        }


        /// <summary>
        /// Places a dropped item at (x, y) unless the square swallows it. Null and static items are
        /// ignored. Every other item is made non-tradable first. On a snare that needs a swim
        /// check, or in open chasm with no tile, the item is never added to the area, and it is
        /// lost even when the player can't see it. Otherwise it goes onto the map, with a drop
        /// sound if a creature was given.
        /// </summary>
        public static void checkWaterAndAddItem(Items.Item item, int x, int y, Creatures.Creature creature = null)
        {
            if (item != null && !item.isStatic())
            {
                item.setTradable(false);
                Dungeons.Tile tile = Singletons.area.getTile(x, y);
                // Stackables with more than one item use the plural message, for example "sink"
                // where a single item "sinks".
                bool multiple = (item is Items.Stackable && ((Items.Stackable)item).getItemCount() > 1);
                if ((tile is Dungeons.Snareable) && ((Dungeons.Snareable)tile).requiresSwimCheck())
                {
                    // Sound, message and blast are shown only when the player's square can see the
                    // drop square. The item is lost either way.
                    if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), x, y))
                    {
                        SoundDefines.playSound(Sound.EnterWaterPit, Singletons.player, null);
                        if (multiple)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sink in the water.", item.getTheName(true)));
                        }
                        else
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sinks in the water.", item.getTheName(true)));
                        }
                        ParticleEffects.showPrefab(x, y, 0, PrefabColor.Health, PrefabEffect.Blast, Variation.Default, true);
                    }
                }
                else if (tile == null && Singletons.area.isChasm(x, y) && Singletons.area.getChasmType() > 0)
                {
                    // This branch is for open chasm with no tile, in an area whose chasm type
                    // value is above zero. Lava and water each have their own effects. Any other
                    // such type swallows the item without a message.
                    if (Singletons.area.canBeSeen(Singletons.player.getX(), Singletons.player.getY(), x, y))
                    {
                        if (Singletons.area.getChasmType() == Dungeons.ChasmType.Lava)
                        {
                            SoundDefines.playSound(Sound.OnFire, Singletons.player, null);
                            if (multiple)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sink in the lava.", item.getTheName(true)));
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sinks in the lava.", item.getTheName(true)));
                            }
                            ParticleEffects.showPrefab(x, y, 0, PrefabColor.Fire, PrefabEffect.Blast, Variation.Default, true);
                        }
                        else if (Singletons.area.getChasmType() == Dungeons.ChasmType.Water)
                        {
                            SoundDefines.playSound(Sound.EnterWaterPit, Singletons.player, null);
                            if (multiple)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sink in the water.", item.getTheName(true)));
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ActionLogs, "%s sinks in the water.", item.getTheName(true)));
                            }
                            ParticleEffects.showPrefab(x, y, 0, PrefabColor.Health, PrefabEffect.Blast, Variation.Default, true);
                        }
                    }
                }
                else
                {
                    // The creature is optional and only picks where the drop sound plays. The item
                    // is added either way.
                    if (creature != null)
                    {
                        SoundDefines.playSound(Sound.DropItem, creature, null);
                    }
                    Singletons.area.addItem(item, x, y);
                    Singletons.areaAnim.repaint();
                }
            }
        }


        /// <summary>
        /// Refreshes state when a named charm changes for a creature. The Third Leg of the Imp
        /// sends the creature an EQUIPMENT_CHANGED event, and the Creepy Stone Face refreshes
        /// creature animations. Other items, nameless items and a null creature do nothing.
        /// </summary>
        public static void checkCharmEffects(Creatures.Creature creature, Items.Item item)
        {
            if (creature != null && item is Items.Charm && item.getName() != null)
            {
                // Names are matched with CompareTo equal to 0, meaning an exact match of the full
                // name.
                if (item.getName().CompareTo("Third Leg of the Imp") == 0)
                {
                    creature.processCreatureEvent(new CreatureEvent(CreatureEvent.EQUIPMENT_CHANGED, creature, 0));
                }
                else if (item.getName().CompareTo("Creepy Stone Face") == 0)
                {
                    Singletons.areaAnim.updateCreatureAnims();
                }
            }
        }
    }
}
