using System;
using System.Collections.Generic;
using Jaldalin.Utils;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;

namespace Rogue.Logic {
    public static partial class Actions {
        /// <summary>
        /// Casts a spell on an item and returns true only when the spell was applied. A critical
        /// failure, a target type other than Select or Item, a null creature or item, or a spell
        /// value of zero or less all give false.
        /// </summary>
        public static bool selfCastOnItem(Creature creature, Item item, long spell) {
            if (creature != null && item != null && spell > 0) {
                int toHit = Actions.getSpellHitModifier(creature, spell);
                int result = Spells.spellToHitCheck(creature, toHit, 0, spell);
                // The to-hit roll above already used the raw modifier, which may be negative.
                // Clamping only afterwards means the roll still feels the penalty, but
                // handleSpellHitOnItem never receives a negative modifier.
                if (toHit < 0) {
                    toHit = 0;
                }
                if (Spells.getTargetType(spell) == TargetType.Select || Spells.getTargetType(spell) == TargetType.Item) {
                    if (result == Dice.CRITICAL_FAILURE) {
                        // On a critical failure the miscast handler runs and the caster is
                        // revealed. No cast message is logged and the item is not touched.
                        Spells.handleMiscast(creature, spell);
                        Actions.revealHiddenCreature(creature);
                        return false;
                    }
                    // Wording depends on the caster. The player sees their own cast. For other
                    // casters the spell is named only if the player knows it; otherwise a generic
                    // line hides it.
                    if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on %s.", new object[]{ Spells.getLowerCaseName(spell), item.getPrefixedName(false) }), false);
                    }
                    else if (Singletons.player.isSpellKnown(spell)) {
                        Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s on %s.", new object[]{ creature.getLocalizedName(), Spells.getLowerCaseName(spell), item.getPrefixedName(false) }), false);
                    }
                    else {
                        Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts a spell on %s.", new object[]{ creature.getLocalizedName(), item.getPrefixedName(false) }), false);
                    }
                    // The roll result and the clamped modifier are passed on so the item handler
                    // can grade the effect. The caster is revealed after the spell lands.
                    Spells.handleSpellHitOnItem(creature, item, spell, result, toHit);
                    Actions.revealHiddenCreature(creature);
                    return true;
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s on %s.", new object[]{ Spells.getLowerCaseName(spell), item.getPrefixedName(false) }), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return false;
        }

        /// <summary>
        /// Fires the amulet's imbued spell as a projectile at tile (x, y), and the amulet is kept.
        /// printLog only silences messages for non-player casters; the player's own line is always
        /// printed.
        /// </summary>
        public static ActionState castAmuletAt(Creature creature, Amulet amulet, int x, int y, bool printLog = true) {
            if (creature != null && amulet != null) {
                // The player may not aim at fogged tiles. Other creatures skip this test entirely.
                if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || (creature != Singletons.player)) {
                    long eff = amulet.getEffect();
                    long spell = Amulets.getImbuedSpell(eff);
                    // Only Cursor or Select spells can be aimed. Any other target type falls
                    // through to CancelAction with no message.
                    if (Spells.getTargetType(spell) == TargetType.Cursor || Spells.getTargetType(spell) == TargetType.Select) {
                        // Either a clear view of the tile or a visible wall at it is enough to
                        // allow the shot.
                        if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y)) {
                            Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
                            // Casting weakens invisibility: a duration over one is halved with
                            // integer division, so 9 becomes 4, while a duration of 1 is left as
                            // it is.
                            if (effect != null && effect.getDuration() > 1) {
                                effect.setDuration(effect.getDuration() / 2);
                            }
                            Creature target = Singletons.area.getCreature(x, y);
                            // onHit names whatever occupies the tile, for use when no creature
                            // stands there; a creature's own name replaces it below.
                            string targetName = Singletons.area.onHit(x, y);
                            if (target != null) {
                                // A hostile spell makes a not-yet-hostile target an enemy, and
                                // this happens even if the attack check below then stops the cast.
                                // The self test keeps a caster from making itself an enemy.
                                if (creature != target && !creature.isEnemy(target) && Spells.isHostileAgainst(spell, target)) {
                                    creature.addEnemy(target);
                                }
                                // When the attack is not allowed, the turn is still spent and the
                                // caster is revealed, but no projectile is launched.
                                if (!Actions.canAttackCheck(creature, target)) {
                                    Actions.revealHiddenCreature(creature);
                                    return ActionState.FinishAction;
                                }
                                targetName = target.getPrefixedName(false);
                            }
                            if (creature == Singletons.player) {
                                Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s at %s.", new object[]{ Spells.getLowerCaseName(spell), targetName }), false);
                            }
                            else if (printLog) {
                                // Observers see the spell named only if the player already knows
                                // this amulet effect.
                                if (Singletons.player.isAmuletKnown(eff)) {
                                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s at %s.", new object[]{ creature.getLocalizedName(), Spells.getLowerCaseName(spell), targetName }), false);
                                }
                                else {
                                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts a spell at %s.", new object[]{ creature.getLocalizedName(), targetName }), false);
                                }
                            }
                            Actions.revealHiddenCreature(creature);
                            // The projectile animation decides the final ActionState. The cast is
                            // always sent as Dice.SUCCESS, so this path makes no to-hit roll.
                            return Singletons.areaAnim.getProjectileAnim().castSpellAt(creature, amulet, x, y, Dice.SUCCESS);
                        }
                        else if (creature == Singletons.player) {
                            // Out of sight: the player is told and hears the can't-use sound, then
                            // CancelAction is returned.
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s there.", new object[]{ Spells.getLowerCaseName(spell) }), false);
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                    }
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast where you can't see."), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Applies an amulet's spell at the caster's own tile without a projectile. Cursor, Self
        /// and Select target types are accepted: Self logs as the start of a cast, the others as a
        /// cast on oneself.
        /// </summary>
        public static ActionState selfCastAmulet(Creature creature, Amulet amulet) {
            if (creature != null && amulet != null) {
                long eff = amulet.getEffect();
                long spell = Amulets.getImbuedSpell(eff);
                if (Spells.getTargetType(spell) == TargetType.Cursor || Spells.getTargetType(spell) == TargetType.Self || Spells.getTargetType(spell) == TargetType.Select) {
                    if (creature == Singletons.player) {
                        if (Spells.getTargetType(spell) == TargetType.Self) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You start to cast %s.", new object[]{ Spells.getLowerCaseName(spell) }), false);
                        }
                        else {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on yourself.", new object[]{ Spells.getLowerCaseName(spell) }), false);
                        }
                    }
                    else {
                        // The reflexive pronoun follows the creature, and the spell is named only
                        // when the player knows this amulet effect.
                        string himself = Localization.getPronounString(Pronoun.himself, creature);
                        if (Singletons.player.isAmuletKnown(eff)) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s on %s.", new object[]{ creature.getLocalizedName(), Spells.getLowerCaseName(spell), himself }), false);
                        }
                        else {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts a spell on %s.", new object[]{ creature.getLocalizedName(), himself }), false);
                        }
                    }
                    // The hit resolves directly at the caster's coordinates, and the turn always
                    // ends once the type check has passed.
                    Amulets.handleAmuletHit(creature, amulet, creature.getX(), creature.getY());
                    Actions.revealHiddenCreature(creature);
                    return ActionState.FinishAction;
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s on yourself.", new object[]{ Spells.getLowerCaseName(spell) }), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Follows the same targeting flow as castAmuletAt, but the target type and hostility come
        /// from the scroll's effect through Scrolls, and the scroll is used up.
        /// </summary>
        public static ActionState castScrollAt(Creature creature, Scroll scroll, int x, int y, bool printLog = true) {
            if (creature != null && scroll != null) {
                if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || (creature != Singletons.player)) {
                    long eff = scroll.getEffect();
                    if (Scrolls.getTargetType(eff) == TargetType.Cursor || Scrolls.getTargetType(eff) == TargetType.Select) {
                        if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y)) {
                            Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
                            if (effect != null && effect.getDuration() > 1) {
                                effect.setDuration(effect.getDuration() / 2);
                            }
                            Creature target = Singletons.area.getCreature(x, y);
                            string targetName = Singletons.area.onHit(x, y);
                            if (target != null) {
                                if (creature != target && !creature.isEnemy(target) && Scrolls.isHostileAgainst(eff, target)) {
                                    creature.addEnemy(target);
                                }
                                if (!Actions.canAttackCheck(creature, target)) {
                                    Actions.revealHiddenCreature(creature);
                                    return ActionState.FinishAction;
                                }
                                targetName = target.getPrefixedName(false);
                            }
                            if (creature == Singletons.player) {
                                // A cursed scroll cast by the player prints no cast message here.
                                if (!scroll.isCursed()) {
                                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s at %s.", new object[]{ scroll.getTheName(false), targetName }), false);
                                }
                            }
                            else if (printLog) {
                                Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s at %s.", new object[]{ creature.getLocalizedName(), scroll.getPrefixedName(false), targetName }), false);
                            }
                            // The scroll leaves the caster's items once the cast is committed and
                            // before the projectile launches. Casts refused above keep it.
                            creature.getItemArray().removeItem(scroll);
                            Actions.revealHiddenCreature(creature);
                            return Singletons.areaAnim.getProjectileAnim().castSpellAt(creature, scroll, x, y, Dice.SUCCESS);
                        }
                        else if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s there.", new object[]{ scroll.getTheName(false) }), false);
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                    }
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast where you can't see."), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Reads a scroll on oneself. Every target type except Item is accepted, so Cursor and
        /// Select scrolls can also be turned on the caster.
        /// </summary>
        public static ActionState selfCastScroll(Creature creature, Scroll scroll) {
            if (creature != null && scroll != null) {
                long eff = scroll.getEffect();
                if (Scrolls.getTargetType(eff) != TargetType.Item) {
                    if (creature == Singletons.player) {
                        if (Scrolls.getTargetType(eff) == TargetType.Self) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You start to cast a spell from %s.", new object[]{ scroll.getPrefixedName(false) }), false);
                        }
                        else {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You cast %s on yourself.", new object[]{ scroll.getTheName(false) }), false);
                        }
                    }
                    else {
                        // For other creatures the scroll is always named and the pronoun matches
                        // the creature.
                        Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s casts %s on %s.", new object[]{ creature.getLocalizedName(), scroll.getPrefixedName(false), Localization.getPronounString(Pronoun.himself, creature) }), false);
                    }
                    // The effect resolves first and the scroll is removed afterwards, so the hit
                    // handler still sees the scroll while it runs.
                    Scrolls.handleScrollHit(creature, scroll, creature.getX(), creature.getY());
                    creature.getItemArray().removeItem(scroll);
                    Actions.revealHiddenCreature(creature);
                    return ActionState.FinishAction;
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't cast %s on yourself.", new object[]{ scroll.getLowerCaseName() }), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Zaps a wand at a tile. A wand with no charges left, or a null argument, is refused with
        /// CancelAction and no message.
        /// </summary>
        public static ActionState zapWandAt(Creature creature, Wand wand, int x, int y, bool printLog = true) {
            if (creature != null && wand != null && wand.getCharges() > 0) {
                // A cursed wand redirects the zap to the caster's own tile. The player's message
                // depends on whether the wand was already inspected, and the wand is then marked
                // inspected, so later zaps use the shorter line.
                if (wand.isCursed()) {
                    if (creature == Singletons.player) {
                        if (wand.isInspected()) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s decides to zap you instead.", new object[]{ wand.getTheName(true) }), false);
                        }
                        else {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s is cursed and it decides to zap you instead.", new object[]{ wand.getTheName(true) }), false);
                        }
                        wand.setInspected(true);
                    }
                    // With the target moved onto the caster, the fog, sight and target-type checks
                    // below run against that tile, and the self test keeps the caster from
                    // becoming its own enemy.
                    x = creature.getX();
                    y = creature.getY();
                }
                if (Singletons.area.getShadowTile(x, y) != SHADOW_FOG || (creature != Singletons.player)) {
                    long eff = wand.getEffect();
                    if (Wands.getTargetType(eff) == TargetType.Cursor || Wands.getTargetType(eff) == TargetType.Select) {
                        if (Singletons.area.canBeSeen(creature.getX(), creature.getY(), x, y) || Singletons.area.wallCanBeSeen(creature, x, y)) {
                            Effect effect = creature.getEffects().findEffect(Effects.INVISIBLE);
                            if (effect != null && effect.getDuration() > 1) {
                                effect.setDuration(effect.getDuration() / 2);
                            }
                            Creature target = Singletons.area.getCreature(x, y);
                            string targetName = Singletons.area.onHit(x, y);
                            if (target != null) {
                                if (creature != target && !creature.isEnemy(target) && Wands.isHostileAgainst(eff, target)) {
                                    creature.addEnemy(target);
                                }
                                if (!Actions.canAttackCheck(creature, target)) {
                                    Actions.revealHiddenCreature(creature);
                                    return ActionState.FinishAction;
                                }
                                targetName = target.getPrefixedName(false);
                            }
                            if (creature == Singletons.player) {
                                // The player's normal zap line is skipped for a cursed wand
                                // because the redirect message was already printed.
                                if (!wand.isCursed()) {
                                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You zap %s at %s.", new object[]{ wand.getTheName(false), targetName }), false);
                                }
                            }
                            else if (printLog) {
                                Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "%s zaps %s at %s.", new object[]{ creature.getLocalizedName(), wand.getPrefixedName(false), targetName }), false);
                            }
                            Actions.revealHiddenCreature(creature);
                            return Singletons.areaAnim.getProjectileAnim().castSpellAt(creature, wand, x, y, Dice.SUCCESS);
                        }
                        else if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't zap %s there.", new object[]{ wand.getTheName(false) }), false);
                            SoundDefines.playSound(Sound.CantUse, null, null);
                        }
                    }
                }
                else if (creature == Singletons.player) {
                    Singletons.combatLog.println(Localization.getString(StrCat.CastLogs, "You can't zap where you can't see."), false);
                    SoundDefines.playSound(Sound.CantUse, null, null);
                }
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Fires a one-shot tool at (x, y). The trigger sound always plays, and any call with
        /// non-null arguments spends the turn, even when nothing fires.
        /// </summary>
        public static ActionState shootEqualizerAt(Creature creature, Tool tool, int x, int y, bool printLog = true) {
            if (creature != null && tool != null) {
                SoundDefines.playSound(Sound.GunTrigger, creature, null);
                // A shot happens only while the subtype is 1. It is set to 0 afterwards, so a
                // second call reaches the nothing-happens branch.
                if (tool.getSubType() == 1) {
                    SoundDefines.playSound(Sound.Equalizer, creature, null);
                    Creature target = Singletons.area.getCreature(x, y);
                    if (target != null) {
                        if (creature == Singletons.player) {
                            Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You pull the trigger and shoot %s at %s.", new object[]{ tool.getTheName(false), target.getPrefixedName(false) }), false);
                        }
                        // Outcome by target: a Monster of kind "skaldir" takes no harm, a Daemon
                        // of kind "ch'ri" loses 900 health credited to the shooter's ID, and any
                        // other creature is killed outright after a floating text appears at the
                        // tile.
                        if (target is Monster && target.isInstanceOf("skaldir")) {
                            Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "The shot hits but it glances off with a whirring sound."), false);
                        }
                        else if (target is Daemon && target.isInstanceOf("ch'ri")) {
                            target.adjustHealth(-900, creature.getID());
                        }
                        else {
                            Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "Equalized"), ColorDefines.ORANGE, x, y, 1000);
                            target.killInstantly(creature.getID());
                        }
                    }
                    else if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You pull the trigger and shoot %s at %s.", new object[]{ tool.getTheName(false), Singletons.area.onHit(x, y) }), false);
                    }
                    tool.setSubType(0);
                }
                else {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You pull the trigger but nothing happens."), false);
                }
                return ActionState.FinishAction;
            }
            return ActionState.CancelAction;
        }

        /// <summary>
        /// Marks an item identified for any creature, but records knowledge only when the creature
        /// is the player.
        /// </summary>
        public static void identifyItem(Creature creature, Item item) {
            if (creature != null && item != null) {
                item.setIdentified(true);
                if (creature == Singletons.player) {
                    if (item is Amulet) {
                        long eff = ((Amulet)item).getEffect();
                        // Knowledge is recorded only for an effect with exactly one bit set; a
                        // value combining several bits teaches nothing. The message appears only
                        // the first time, and marking the effect known again changes nothing
                        // visible.
                        if (BitDefines.countBits(eff) == 1) {
                            if (!Singletons.player.isAmuletKnown(eff)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Amulets.getLowerCaseName(eff) }), false);
                            }
                            Singletons.player.setAmuletKnown(eff, true);
                        }
                    }
                    else if (item is Ring) {
                        long eff = ((Ring)item).getEffect();
                        if (BitDefines.countBits(eff) == 1) {
                            if (!Singletons.player.isRingKnown(eff)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Rings.getLowerCaseName(eff) }), false);
                            }
                            Singletons.player.setRingKnown(eff, true);
                        }
                    }
                    else if (item is Scroll) {
                        long eff = ((Scroll)item).getEffect();
                        if (BitDefines.countBits(eff) == 1) {
                            if (!Singletons.player.isScrollKnown(eff)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Scrolls.getLowerCaseName(eff) }), false);
                            }
                            Singletons.player.setScrollKnown(eff, true);
                        }
                    }
                    else if (item is Potion) {
                        long eff = ((Potion)item).getEffect();
                        if (BitDefines.countBits(eff) == 1) {
                            if (!Singletons.player.isPotionKnown(eff)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Potions.getLowerCaseName(eff) }), false);
                            }
                            Singletons.player.setPotionKnown(eff, true);
                        }
                    }
                    else if (item is Wand) {
                        long eff = ((Wand)item).getEffect();
                        if (BitDefines.countBits(eff) == 1) {
                            if (!Singletons.player.isWandKnown(eff)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Wands.getLowerCaseName(eff) }), false);
                            }
                            Singletons.player.setWandKnown(eff, true);
                        }
                    }
                    else if (item is Tome) {
                        // Tomes are keyed by their spell rather than an effect, and the message
                        // uses the item's own name.
                        long spell = ((Tome)item).getSpell();
                        if (BitDefines.countBits(spell) == 1) {
                            if (!Singletons.player.isTomeKnown(spell)) {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ item.getLowerCaseName() }), false);
                            }
                            Singletons.player.setTomeKnown(spell, true);
                        }
                    }
                    // Enchantments are checked after, and independently of, the type checks above.
                    // Each set bit below Enchants.ENTRIES is learned on its own, so an enchant
                    // value of 5 (bits 0 and 2) teaches two enchantments.
                    if (item is Enchantable) {
                        long enchant = ((Enchantable)item).getEnchant();
                        if (enchant > 0L) {
                            for (int i = 0; i < Enchants.ENTRIES; i++) {
                                long ench = BitDefines.BITSL[i];
                                if ((enchant & ench) > 0L) {
                                    if (!Singletons.player.isEnchantKnown(ench)) {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You gain knowledge about %s.", new object[]{ Enchants.getLowerCaseName(ench) }), false);
                                    }
                                    Singletons.player.setEnchantKnown(ench, true);
                                }
                            }
                        }
                    }
                    // Runs after every identification by the player, whatever the item type.
                    Singletons.player.getEquipment().checkSilverSpoonHeritage();
                }
            }
        }

        /// <summary>
        /// Makes the player forget one random thing. Only knowledge stores whose value is non-zero
        /// join the pool, so an empty category is never picked. Calls with any other creature do
        /// nothing.
        /// </summary>
        public static void handleFadingMemories(Creature src) {
            if (src != null && src == Singletons.player) {
                List<BitStorage> pouches = new List<BitStorage>();
                if (Singletons.player.getKnownAmulets().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownAmulets());
                }
                if (Singletons.player.getKnownRings().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownRings());
                }
                if (Singletons.player.getKnownWands().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownWands());
                }
                if (Singletons.player.getKnownScrolls().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownScrolls());
                }
                if (Singletons.player.getKnownPotions().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownPotions());
                }
                if (Singletons.player.getKnownTomes().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownTomes());
                }
                if (Singletons.player.getKnownTalents().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownTalents());
                }
                if (Singletons.player.getKnownSpells().getValue() > 0) {
                    pouches.Add(Singletons.player.getKnownSpells());
                }
                if (pouches.Count > 0) {
                    // A category is picked uniformly, then toggleRandomBit picks the entry within
                    // it. A positive id means something was forgotten; otherwise nothing is
                    // printed.
                    int index = RNG.random(pouches.Count);
                    BitStorage pouch = pouches[index];
                    long id = pouch.toggleRandomBit();

                    if (id > 0) {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel that you have forgotten something."), false);
                        // Forgetting a talent or a spell raises a creature event so dependent
                        // state can react. Other categories only get the message.
                        if (pouch is Talents) {
                            src.processCreatureEvent(new CreatureEvent(CreatureEvent.TALENT_FORGOTTEN, src, 0L));
                        }
                        else if (pouch is Spells) {
                            src.processCreatureEvent(new CreatureEvent(CreatureEvent.SPELL_FORGOTTEN, src, 0L));
                        }
                    }
                }
                else {
                    // When nothing at all is known, only a flavor message is printed.
                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "You feel dumber than a rock."), false);
                }
            }
        }

        /// <summary>
        /// Decides whether a hidden tile may be discovered by searching. A null or non-hidable tile
        /// can't be found. creature must be non-null whenever the tile is a trap.
        /// </summary>
        public static bool canBeFound(Creature creature, Tile tile) {
            if (tile != null && tile.isHidable()) {
                if (tile is Trap) {
                    Trap trap = tile as Trap;
                    // With the TRAP_MASTER talent, bear traps are never found by search. The
                    // player also can't find magic traps once the ARCANE_GIMMICKRY achievement is
                    // complete. Every other hidable tile can be found.
                    if (creature.isTalentKnown(Talents.TRAP_MASTER)) {
                        if (creature == Singletons.player) {
                            if (Achievements.isCompleted(Heritage.ARCANE_GIMMICKRY, false) && trap.getSubType() == Trap.MAGIC_TRAP) {
                                return false;
                            }
                        }
                        if (trap.getSubType() == Trap.BEAR_TRAP) {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scans the square around the creature for hidden creatures, hidden tiles and hidden
        /// rooms, and stops at the first find with FinishAction. automatic marks a passive search:
        /// no sound, no self-reveal and no experience.
        /// </summary>
        public static ActionState search(Creature creature, bool automatic) {
            if (creature != null) {
                if (!automatic) {
                    SoundDefines.playSound(Sound.Search, creature, null);
                    Actions.revealHiddenCreature(creature);
                }
                int currentX = creature.getX();
                int currentY = creature.getY();
                int searchRadius = creature.getSearchRadius();
                // The square reaches searchRadius cells in each direction. A radius of 2 checks 5
                // by 5 = 25 cells, row by row from the top-left corner.
                int endY = currentY + searchRadius;
                int endX = currentX + searchRadius;
                for (int y = currentY - searchRadius; y <= endY; y++) {
                    for (int x = currentX - searchRadius; x <= endX; x++) {
                        Creature hidden = Singletons.area.getCreature(x, y);
                        // Each hidden creature gets its own search roll against 10, and the
                        // searcher never finds itself.
                        if (hidden != null && hidden.isHidden() && hidden != creature && Dice.isSuccess(Dice.searchCheck(creature, 10))) {
                            hidden.setHidden(false);
                            if (creature == Singletons.player) {
                                Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You notice something skulking in the shadows."), false);
                            }
                            else if (hidden == Singletons.player) {
                                Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "%s notices you skulking in the shadows.", new object[]{ creature.getLocalizedName() }), false);
                            }
                            // Spotting a creature gives experience only on a manual search, and
                            // only to a hostile searcher that is not friends with the creature
                            // found.
                            if (!automatic && !creature.isFriend(hidden) && creature.isHostile()) {
                                creature.gainExperience(5);
                            }
                            SoundDefines.playSound(Sound.Identify, creature, null);
                            return ActionState.FinishAction;
                        }
                        else {
                            // This branch also runs when a hidden creature stood here but its roll
                            // failed, so the same cell's tile still gets its own chance.
                            Tile tile = Singletons.area.getTile(x, y);
                            if (tile != null && tile.isHidden()) {
                                if (Actions.canBeFound(creature, tile)) {
                                    // Every findable hidden tile in range gets a separate roll, so
                                    // a larger radius gives more chances.
                                    if (Dice.isSuccess(Dice.searchCheck(creature, 10))) {
                                        tile.setHidden(false);
                                        if (creature == Singletons.player) {
                                            if (automatic) {
                                                Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You notice something and find %s nearby.", new object[]{ tile.getPrefixedName(false) }), false);
                                            }
                                            else {
                                                Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You search your surroundings and find %s.", new object[]{ tile.getPrefixedName(false) }), false);
                                                // The traps-found statistic counts only magic traps
                                                // that the player finds on a manual search.
                                                if (tile is Trap && ((Trap)tile).getSubType() == Trap.MAGIC_TRAP) {
                                                    Statistics.inc(Statistic.TRAPS_FOUND, 1);
                                                }
                                            }
                                        }
                                        if (!automatic) {
                                            creature.gainExperience(5);
                                        }
                                        SoundDefines.playSound(Sound.Identify, creature, null);
                                        return ActionState.FinishAction;
                                    }
                                }
                            }
                            else if (Singletons.area.isHidden(x, y) && creature == Singletons.player && !Singletons.player.isCompleted(Player.GameEvent.FINAL_PHASE_1)) {
                                if (Dice.isSuccess(Dice.searchCheck(creature, 10))) {
                                    if (automatic) {
                                        if (tile != null && tile is Door) {
                                            Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You notice something and find a hidden door nearby."), false);
                                        }
                                        else {
                                            Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You notice something and find a hidden passage nearby."), false);
                                        }
                                    }
                                    else {
                                        if (tile != null && tile is Door) {
                                            Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You search your surroundings and find a hidden door nearby."), false);
                                        }
                                        else {
                                            Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You search your surroundings and find a hidden passage nearby."), false);
                                        }
                                    }
                                    // The wall value is offset by the cell's parity: 64 is added
                                    // for odd x and 128 for odd y. At x 3 and y 4 that is the wall
                                    // tile plus 64.
                                    int wall = Singletons.area.getWallTile(x, y) + (x % 2 * 64) + (y % 2 * 128);
                                    Singletons.areaAnim.explodeTerrainTile(x, y, wall);
                                    // The terrain animation starts before the room is revealed in
                                    // the area.
                                    Singletons.area.revealHiddenRoom(x, y);
                                    if (!automatic) {
                                        creature.gainExperience(5);
                                    }
                                    SoundDefines.playSound(Sound.Identify, creature, null);
                                    return ActionState.FinishAction;
                                }
                            }
                        }
                    }
                }
                // A manual search that finds nothing still returns CancelAction, and only the
                // player gets a log line.
                if (!automatic) {
                    if (creature == Singletons.player) {
                        Singletons.combatLog.println(Localization.getString(StrCat.SearchLogs, "You search your surroundings."), false);
                    }
                }
            }
            return ActionState.CancelAction;
        }
    }
}
