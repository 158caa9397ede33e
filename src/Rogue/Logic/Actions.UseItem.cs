/*
 * Carries out a creature's use of an inventory item and the shapeshift talent toggle. useItem
 * branches on the item's runtime kind (consumable, charm, coin, tool) and then on its name, and
 * reports true only when the item left the creature's inventory, so a false result means the item
 * is still held. Several charm branches only switch the shared inventory window into a selection
 * mode and log a prompt, so a later selection in that window finishes the action. Player-only
 * feedback (log lines, sounds, achievements) sits behind checks against Singletons.player, so
 * other creatures take the same effects silently. shapeshift flips the wolf or bear form flag, and
 * for the player it raises an equipment-changed event so state derived from equipment is rebuilt.
 */
using System;

using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using Rogue.Gfx.Windows;

namespace Rogue.Logic {
    public static partial class Actions {
        /// <summary>
        /// Returns the result of removeItem wherever the item is used up, and true after a smoke
        /// bomb is removed; every other path, including a null creature or item and any successful
        /// use of a reusable item, falls through to the final false.
        /// </summary>
        public static bool useItem (Creature creature, Item item) {
            if (creature != null && item != null) {
                if (item is Consumable) {
                    // The consumable is removed only when consume reports success, so a failed
                    // drink or read leaves it in the inventory.
                    if (((Consumable) item).consume (creature)) {
                        return creature.getItemArray ().removeItem (item);
                    }
                } else if (item is Charm) {
                    // Charms only work for the player; for any other creature this branch does
                    // nothing and the method returns false.
                    if (creature == Singletons.player) {
                        switch (item.getName()) {
                            case "Third Leg of the Imp": {
                                    // The binding prompt is offered only while the charm's effect
                                    // is still 0; once an effect is set, the case breaks and the
                                    // use does nothing.
                                    if (((Charm) item).getEffect () == 0L) {
                                        // The charm is handed to the inventory window before the
                                        // mode switch, so the ring picked later can be bound to
                                        // this charm.
                                        Singletons.inventoryWindow.setThirdLeg (item);
                                        Singletons.inventoryWindow.setMode (InventoryMode.BindRing);
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "Select a blessed ring to bind on %s.", new object[] { item.getTheName (false) }));
                                        return false;
                                    }
                                    break;
                                }
                            case "Time Dilation Device": {
                                    // Sub-data acts as a two-state toggle: 0 becomes 1 ('Odd'),
                                    // and any other value goes back to 0 ('Even').
                                    if (item.getSubData () == 0) {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You set the time dilation to match 'Odd' turns."));
                                        item.setSubData (1);
                                    } else {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You set the time dilation to match 'Even' turns."));
                                        item.setSubData (0);
                                    }
                                    // The achievement is granted only while one of the two Skaldir
                                    // encounters has spawned and not yet been killed, so it counts
                                    // only when the setting is changed during such a fight.
                                    if (((Singletons.player.isCompleted (Player.GameEvent.SKALDIR_1_SPAWNED) && !Singletons.player.isCompleted (Player.GameEvent.SKALDIR_1_KILLED))
                                        || (Singletons.player.isCompleted (Player.GameEvent.SKALDIR_2_SPAWNED) && !Singletons.player.isCompleted (Player.GameEvent.SKALDIR_2_KILLED)))) {
                                        Achievements.setCompleted (Challenge.SANDS_OF_TIME, true, true);
                                    }
                                    // The loot tip is refreshed because the shown text can depend
                                    // on the sub-data that was just flipped.
                                    Singletons.lootTipWindow.refresh ();
                                    SoundDefines.playLootSound (item);
                                    return false;
                                }
                            case "Infinite Flask": {
                                    // An unidentified flask can't be used at all; once it is
                                    // identified, an empty potion in the player's inventory is
                                    // required before the copy mode opens.
                                    if (item.isIdentified ()) {
                                        if (Singletons.player.getItemArray ().getFirstItem ("Empty Potion", false) != null) {
                                            // Only the window mode changes here; no potion is used
                                            // up yet, and the copy happens when the player picks a
                                            // potion in the inventory window.
                                            Singletons.inventoryWindow.setMode (InventoryMode.CopyPotion);
                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "Select a potion to copy with %s.", new object[] { item.getTheName (false) }));
                                            SoundDefines.playLootSound (item);
                                        } else {
                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't use %s without an empty potion.", new object[] { item.getLowerCaseName () }));
                                            SoundDefines.playSound (Sound.CantUse);
                                        }
                                    } else {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't seem to figure out what to do with the charm."));
                                        SoundDefines.playSound (Sound.CantUse);
                                    }
                                    return false;
                                }
                            case "Scribe's Tools": {
                                    // Same flow as the flask: it must be identified and a blank
                                    // scroll must be held before the window enters scroll-copy
                                    // mode.
                                    if (item.isIdentified ()) {
                                        if (Singletons.player.getItemArray ().getFirstItem ("Blank Scroll", false) != null) {
                                            Singletons.inventoryWindow.setMode (InventoryMode.CopyScroll);
                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "Select a scroll to copy with %s.", new object[] { item.getTheName (false) }));
                                            SoundDefines.playLootSound (item);
                                        } else {
                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't use %s without a blank scroll.", new object[] { item.getLowerCaseName () }));
                                            SoundDefines.playSound (Sound.CantUse);
                                        }
                                    } else {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't seem to figure out what to do with the charm."));
                                        SoundDefines.playSound (Sound.CantUse);
                                    }
                                    return false;
                                }
                        }
                    }
                } else if (item is Coin) {
                    if (creature == Singletons.player) {
                        // A D2 roll of 1 counts as heads and resets the class-level tailsThrown
                        // counter, while every tail adds one to it, so the counter holds the
                        // current run of tails in a row. Coins are never used up and the method
                        // returns false.
                        if (Dice.roll ("D2") == 1) {
                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You flip a coin and it lands on its head."));
                            tailsThrown = 0;
                        } else {
                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You flip a coin and it lands on its tail."));
                            tailsThrown++;
                        }
                        SoundDefines.playSound (Sound.FlipCoin);
                    }
                } else if (item is Tool) {
                    // The position is read once up front, so the trap cases below place their tile
                    // where the creature stood when the use began.
                    int x = creature.getX ();
                    int y = creature.getY ();
                    switch (item.getName ()) {
                        case "Soul Gem": {
                                SoundDefines.playSound (Sound.Laugh, creature);
                                if (creature == Singletons.player) {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You hold the soul gem in your hand and let out a maniacal laughter..."));
                                }
                                // Unlike the black soul gem, both the plain and the 'Soul Gem of'
                                // variants adjust the creature's energy before rolling.
                                creature.adjustEnergy (1);
                                // The gem explodes when 2D6 minus the critical-failure modifier is
                                // 4 or less, or always if the gem is cursed. With a modifier of 0,
                                // only totals 2, 3 and 4 qualify, which is 6 of 36 outcomes, or
                                // one in six; a positive modifier widens that range.
                                if (Dice.roll ("2D6") - creature.getCriticalFailureModifier () <= 4 || item.isCursed ()) {
                                    // Damage is a fresh 2D6, doubled for magical vulnerability and
                                    // doubled again for ethereal creatures without blessed ghost
                                    // form, so a roll of 7 can become 14 or 28.
                                    int amt = Dice.roll ("2D6");
                                    if (creature.isVulnerableToMagical ())
                                        amt *= 2;
                                    if (creature.isEthereal () && !creature.isBlessedGhostForm ())
                                        amt *= 2;
                                    creature.adjustHealth (-amt, null);

                                    if (creature == Singletons.player) {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "The soul gem starts to vibrate and suddenly explodes in your hand."));
                                        // The cause of death is recorded only when the blast drops
                                        // health to 0 or below. A surviving player in a white
                                        // shirt with no armour equipped, who has not yet completed
                                        // that heritage, triggers the shirt encounter instead.
                                        if (creature.getHealth () <= 0) {
                                            Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_SOUL_GEM, new object[] { Localization.getPronounString (Pronoun.He) }));
                                        } else if (!Achievements.isCompleted (Heritage.BIG_BADA_BOOM, false) && Singletons.player.isWhiteShirt () && Singletons.player.getEquippedItem (Equipment.ARMOUR) == null)
                                            handleShirtEncounter (ShirtColor.White);
                                    }
                                    // The hidden state is cleared before the particle effect is
                                    // shown and the gem is removed, so the exploding creature is
                                    // revealed even if the removal fails.
                                    revealHiddenCreature (creature);
                                    ParticleEffects.showSpellEffect (Spells.RELEASE_SOUL, creature.getX (), creature.getY ());
                                    return creature.getItemArray ().removeItem (item);
                                }
                                // If the gem does not explode it stays in the inventory and
                                // control continues to the Tool checks after the switch; those
                                // match neither the collar nor the grimoire, so only the
                                // crafting-item check can still apply.
                                break;
                            }
                        case "Black Soul Gem": {
                                SoundDefines.playSound (Sound.Laugh, creature);
                                if (creature == Singletons.player) {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You hold the soul gem in your hand and let out a maniacal laughter..."));
                                }
                                // Same explosion roll and damage doubling as the plain soul gem,
                                // but the creature's energy is not adjusted first.
                                if (Dice.roll ("2D6") - creature.getCriticalFailureModifier () <= 4 || item.isCursed ()) {
                                    int amt = Dice.roll ("2D6");
                                    if (creature.isVulnerableToMagical ()) {
                                        amt *= 2;
                                    }
                                    if (creature.isEthereal () && !creature.isBlessedGhostForm ()) {
                                        amt *= 2;
                                    }
                                    creature.adjustHealth (-amt, null);
                                    if (creature == Singletons.player) {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "The soul gem starts to vibrate and suddenly explodes in your hand."));
                                        if (creature.getHealth () <= 0) {
                                            Singletons.player.setCauseOfDeath (Localization.getString (StrCat.CauseOfDeath, Localization.COD_SOUL_GEM, new object[] { Localization.getPronounString (Pronoun.He) }));
                                        }
                                    }
                                    revealHiddenCreature (creature);
                                    ParticleEffects.showSpellEffect (Spells.RELEASE_SOUL, creature.getX (), creature.getY ());
                                    return creature.getItemArray ().removeItem (item);
                                } else {
                                    ((Tool) item).setRandomSoulType ();
                                    revealHiddenCreature (creature);
                                }
                                break;
                            }
                        default: {
                                // Name-prefixed gems are matched by StartsWith in the default
                                // branch, because a switch case label can only match an exact
                                // name.
                                if (item.getName ().StartsWith ("Soul Gem of ")) {
                                    SoundDefines.playSound (Sound.Laugh, creature);
                                    if (creature == Singletons.player) {
                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You hold the soul gem in your hand and let out a maniacal laughter..."));
                                    }
                                    creature.adjustEnergy (1);
                                    if (Dice.roll ("2D6") - creature.getCriticalFailureModifier () <= 4 || item.isCursed ()) {
                                        if (creature == Singletons.player) {
                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "The soul gem starts to vibrate and suddenly explodes in your hand."));
                                        }
                                        // Instead of direct damage, the explosion applies the
                                        // capture-soul spell to the creature itself at its own
                                        // position, with a fixed value of 5.
                                        Spells.handleSpellHit (creature, Spells.CAPTURE_SOUL, Dice.SUCCESS, 5, creature.getX (), creature.getY (), true);
                                        revealHiddenCreature (creature);
                                        return creature.getItemArray ().removeItem (item);
                                    }
                                } else
                                    switch (item.getName ()) {
                                        // Removal comes first and the smoke effect, chameleon flag
                                        // and hidden flag are applied only if it succeeds, so a
                                        // failed removal leaves the creature unchanged and reaches
                                        // the final false. Use is refused while the creature is
                                        // already hidden.
                                        case "Smoke Bomb": {
                                                if (!creature.isHidden ()) {
                                                    if (creature.getItemArray ().removeItem (item)) {
                                                        if (creature == Singletons.player) {
                                                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You throw a smoke bomb on the ground."));
                                                            SoundDefines.playLootSound (item);
                                                        }
                                                        ParticleEffects.showPrefab (creature.getX (), creature.getY (), 0, PrefabColor.Death,
                                                            PrefabEffect.Burst, Variation.Default);
                                                        creature.setChameleon (true);
                                                        creature.setHidden (true);
                                                        return true;
                                                    }
                                                } else if (creature == Singletons.player) {
                                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You are already hidden."));
                                                    SoundDefines.playSound (Sound.CantUse);
                                                }
                                                break;
                                            }
                                        case "Bear Trap": {
                                                Tile tileAt = Singletons.area.getTile (x, y);
                                                // A trap can be set only on a non-chasm square whose
                                                // tile is empty or just blood; any other existing
                                                // tile blocks it, and then the item is kept.
                                                if (!Singletons.area.isChasm (x, y) && (tileAt == null || tileAt is Blood)) {
                                                    if (creature == Singletons.player) {
                                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You set a bear trap at your feet."));
                                                        SoundDefines.playLootSound (item);
                                                    }
                                                    // The trap tile is placed before the item is
                                                    // removed, so the returned value reflects only the
                                                    // removal and not the placement.
                                                    Singletons.area.addTile (new Trap (Trap.BEAR_TRAP), x, y, true);
                                                    return creature.getItemArray ().removeItem (item);
                                                } else if (creature == Singletons.player) {
                                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't set a bear trap here."));
                                                    SoundDefines.playSound (Sound.CantUse);
                                                }
                                                break;
                                            }
                                        case "Magic Trap": {
                                                Tile tileAt = Singletons.area.getTile (x, y);
                                                if (!Singletons.area.isChasm (x, y) && (tileAt == null || tileAt is Blood)) {
                                                    if (creature == Singletons.player) {
                                                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You set a magic trap at your feet."));
                                                        SoundDefines.playLootSound (item);
                                                    }
                                                    // Same placement rules as the bear trap, except that
                                                    // the new magic trap gets a snare difficulty of 4
                                                    // before it is added.
                                                    Trap newTrap = new Trap (Trap.MAGIC_TRAP);
                                                    newTrap.setSnareDifficulty (4);
                                                    Singletons.area.addTile (newTrap, x, y, true);
                                                    return creature.getItemArray ().removeItem (item);
                                                } else if (creature == Singletons.player) {
                                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You can't set a magic trap here."));
                                                    SoundDefines.playSound (Sound.CantUse);
                                                }
                                                break;
                                            }
                                    }
                                break;
                            }
                    }
                    // Reached after the name switch for every tool, so the collar and grimoire are
                    // handled here, outside the switch. It toggles the dog: an existing dog is
                    // stored, otherwise one is spawned. The cooldown is set only when the store or
                    // spawn call reports success, so a failed attempt can be retried right away.
                    if (item.getName () == "Dog Collar" && creature == Singletons.player) {
                        Tool t = (Tool) item;
                        if (t.getCooldown () == 0) {
                            SoundDefines.playDefaultClickSound ();
                            if (Singletons.area.playerDogExists ()) {
                                if (Singletons.area.storePlayerDog ())
                                    t.setCooldown (Tool.COLLAR_COOLDOWN);
                            } else if (Singletons.area.spawnPlayerDog ())
                                t.setCooldown (Tool.COLLAR_COOLDOWN);
                        } else {
                            // A non-zero cooldown blocks use and shows the remaining turns; the
                            // collar itself is never removed.
                            Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "The dog collar is on cooldown with %d turns remaining.", new object[] { t.getCooldown () }));
                            SoundDefines.playSound (Sound.CantUse);
                        }
                    }
                    if (item.getName () == "Grimoire" && creature == Singletons.player) {
                        SoundDefines.playSound (Sound.LootScroll);
                        Tool t = ((Tool) item);
                        // The sub-type works as a reading position that moves forward by one on
                        // each use, from 0 up to 7. Page 7 curses the reader and sets it back to
                        // 0, so the eighth read in a row always costs a curse. A sub-type outside
                        // 0 to 7 matches no case, and only the sound plays.
                        switch (t.getSubType ()) {
                            case 0: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You start to read the grimoire and open a page titled 'Chapter I - Skaldir'."));
                                    t.setSubType (1);
                                    break;
                                }
                            case 1: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You continue reading and find a paragraph describing a summoning ritual."));
                                    t.setSubType (2);
                                    break;
                                }
                            case 2: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "It reads: Skaldir comes forth when you sacrifice your soul mate."));
                                    t.setSubType (3);
                                    break;
                                }
                            case 3: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You resume reading and open a page titled 'Chapter II - Spirit Staves'."));
                                    t.setSubType (4);
                                    break;
                                }
                            case 4: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You browse through the page and find a paragraph about a binding ritual."));
                                    t.setSubType (5);
                                    break;
                                }
                            case 5: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "It reads: Place a staff and a full wizard's armour set in the circle and..."));
                                    t.setSubType (6);
                                    break;
                                }
                            case 6: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "It reads: ...sacrifice a human that has died at least once before."));
                                    t.setSubType (7);
                                    break;
                                }
                            case 7: {
                                    Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You try to read the grimoire but it seems to have a head ache and it closes."));
                                    // The curse's second argument is 2D6 times 10, giving 20 to
                                    // 120, and its third is D3 minus 1, giving 0 to 2; the
                                    // creature's own ID is passed as the last argument.
                                    creature.getEffects ().addCurseEffect (Effects.CURSE_OF_SLOTH,
                                        Dice.roll ("2D6") * 10, Dice.roll ("D3") - 1, creature.getID ());
                                    t.setSubType (0);
                                    break;
                                }
                        }
                    } else if (((Tool) item).getSubType () == Tool.CRAFTING_ITEM && creature == Singletons.player) {
                        Singletons.combatLog.println (Localization.getString (StrCat.UseLogs, "You closely examine %s and conclude that it is of more use to a skilled craftsman.", new object[] { item.getTheName (false) }));
                    }
                }
            }
            // Shared exit for a null creature or item, for every use that keeps the item, and for
            // a failed removal.
            return false;
        }

        /// <summary>
        /// Toggles the form tied to the given talent. A talent that is neither wolf nor bear
        /// changes no form, but the achievement check before it and the reveal, repaint, effect and
        /// event steps after it still run.
        /// </summary>
        public static void shapeshift (Creature creature, long talent) {
            if (creature != null) {
                // The six-beast-friend achievement is checked on every shapeshift call by the
                // player, before the talent is even matched.
                if (creature == Singletons.player && !Achievements.isCompleted (Heritage.LEADER_OF_THE_PACK, false) && creature.getBeastFriendCount () >= 6) {
                    Achievements.setCompleted (Heritage.LEADER_OF_THE_PACK, true, true);
                }
                if (talent == Talents.SHAPESHIFT_WOLF) {
                    // The energy change happens on both transforming and reverting, so turning
                    // back to human costs the same as changing into a wolf.
                    creature.adjustEnergy (-1);

                    // Only the wolf flag is read and written here; the bear flag is left as it is.
                    if (creature.isWolfForm ()) {
                        creature.setWolfForm (false);
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println (Localization.getString (StrCat.ActionLogs, "You shapeshift back into a human."));
                            SoundDefines.playSound (Sound.WolfMove);
                        }
                    } else {
                        creature.setWolfForm (true);
                        if (creature == Singletons.player) {
                            // With the bestial talent and heritage both in place, entering wolf
                            // form applies iron skin with the charisma modifier as its value,
                            // clamped at 0 so a negative modifier gives 0 instead of a negative
                            // value.
                            if (creature.isTalentKnown (Talents.BESTIAL_WRATH) && Achievements.isCompleted (Heritage.BESTIAL_VIGOUR, false)) {
                                int modifier = creature.getCharismaModifier ();
                                if (modifier < 0)
                                    modifier = 0;
                                Spells.handleSpellHit (creature, Spells.IRON_SKIN, Dice.SUCCESS, modifier, creature.getX (), creature.getY (), true);
                            }
                            Singletons.combatLog.println (Localization.getString (StrCat.ActionLogs, "You shapeshift into a wolf."));
                            SoundDefines.playSound (Sound.WolfMove);
                            if (creature.getAgilityModifier () >= 5) {
                                Achievements.setCompleted (Heritage.LUPINE_GRACE, true, true);
                            }
                            // The monsters-eaten statistic is reset to 0 each time the player
                            // enters a beast form, so it counts only what was eaten during the
                            // current transformation.
                            Statistics.set (Statistic.MONSTERS_EATEN, 0);
                        }
                    }
                } else if (talent == Talents.SHAPESHIFT_BEAR) {
                    // Bear form mirrors the wolf branch, with the bear flag, sound and a
                    // strength-based achievement in place of agility.
                    creature.adjustEnergy (-1);
                    if (creature.isBearForm ()) {
                        creature.setBearForm (false);
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println (Localization.getString (StrCat.ActionLogs, "You shapeshift back into a human."));
                            SoundDefines.playSound (Sound.BearMove);
                        }
                    } else {
                        creature.setBearForm (true);
                        if (creature == Singletons.player) {
                            if (creature.isTalentKnown (Talents.BESTIAL_WRATH) && Achievements.isCompleted (Heritage.BESTIAL_VIGOUR, false)) {
                                int modifier = creature.getCharismaModifier ();
                                if (modifier < 0)
                                    modifier = 0;
                                Spells.handleSpellHit (creature, Spells.IRON_SKIN, Dice.SUCCESS, modifier, creature.getX (), creature.getY (), true);
                            }
                            Singletons.combatLog.println (Localization.getString (StrCat.ActionLogs, "You shapeshift into a bear."));
                            SoundDefines.playSound (Sound.BearMove);
                            // The achievement needs a strength modifier of at least 5 at the
                            // moment of transforming into a bear.
                            if (creature.getStrengthModifier () >= 5) {
                                Achievements.setCompleted (Heritage.THATS_GRIZZLY, true, true);
                            }
                            Statistics.set (Statistic.MONSTERS_EATEN, 0);
                        }
                    }
                }

                // Any shapeshift, in either direction and even for an unmatched talent, reveals a
                // hidden creature, so it can't stay concealed through a form change.
                creature.setHidden (false);
                Singletons.areaAnim.repaint ();
                ParticleEffects.showTalentEffect (talent, creature.getX (), creature.getY ());

                if (creature == Singletons.player) {
                    // The equipment-changed event is raised for the player only, so stats and
                    // views that depend on equipment are rebuilt for the new form.
                    Singletons.player.processCreatureEvent (new CreatureEvent (CreatureEvent.EQUIPMENT_CHANGED, Singletons.player, 0L));
                }
            }
        }
    }
}
