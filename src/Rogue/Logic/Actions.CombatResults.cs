/*
 * Resolves what happens after combat actions: a thrown item striking a creature or landing on a
 * tile, a fishing attempt, wear on weapons, shields and armour, a grease ring making a creature
 * drop its held item, picking extra targets for multi-shot and sweeping blows, and the melee lines
 * written to the combat log. All of it works on shared game state reached through Singletons,
 * mainly the area map, the player and the combat log, and writes to the log only for events
 * involving the player or, for wear, events near the player. handleThrownHit is the largest path:
 * it picks a special outcome (feeding, taming, re-equipping, cooking, breaking) or else builds a
 * damage result, prints it, applies it and then decides whether the item is placed or consumed.
 * Wear always follows the same steps: a blessed item loses its blessing, an unblessed one becomes
 * damaged, and a damaged one breaks. handleDamageToWeaponOrShield hands off-hand weapons to
 * handleDamageToWeapon, which handleThrownHit also calls.
 */
using System;
using System.Collections.Generic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using UnityEngine;
namespace Rogue.Logic
{
    /// <summary>
    /// A collection of general actions performed during combat.
    /// </summary>
    public static partial class Actions
    {
        #region Thrown actions
        /**
         * Returns true if the item should not be placed on the ground (i.e. used up)
         */
        public static bool handleThrownHit(Creature src, Item item, int result, int x, int y, long talent)
        {
            // The flag stays false unless a fragile, non-stackable item is used up, the item is
            // cooked, or it breaks; every early return below skips it and returns its own value.
            bool item_used_up = false;
            // With a null thrower or item nothing happens and false is returned, so the caller
            // treats the item as still needing a place on the ground.
            if (src != null && item != null)
            {
                // Whether a creature stands on the landing tile chooses between the hit branch and
                // the empty-tile branch below.
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    // Only Beasts are checked for feeding and taming; the else-if chain runs at
                    // most one match, and every match returns true so the food is consumed instead
                    // of dropped.
                    if (dst is Beast)
                    {
                        // The player's dog eats any Food thrown at it whoever threw it; only the
                        // log line and the cursor reset depend on the thrower being the player.
                        if (dst.isPlayerDog() && item is Food)
                        {
                            // eaten meat, do not place it on the ground
                            if (src == Singletons.player)
                            {
                                // This message is logged only when the player is the thrower.
                                Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s snaps %s and swallows it whole.", dst.getTheName(true), item.getTheName(false)), false);
                            }
                            // Meat alone also gives the dog the RENEWING_TOUCH effect with a D3+2
                            // roll, so 3 to 5, and BESTIAL with arguments 60 and 2; other Food is
                            // eaten with no effect.
                            if (item.getName().CompareTo("Meat") == 0)
                            {
                                dst.getEffects().addMagicEffect(Effects.RENEWING_TOUCH, Dice.roll("D3+2"), 0, null);
                                dst.getEffects().addStatusEffect(Effects.BESTIAL, 60, 2, null);
                            }
                            if (src == Singletons.player)
                            {
                                // The cursor animation data is cleared only for player throws,
                                // before the early return skips the rest of the method.
                                Singletons.cursorAnim.clearData(true);
                            }
                            return true;
                        }
                        else if (dst.getName().CompareTo("Dog") == 0 && item.getName().CompareTo("Meat") == 0)
                        {
                            // Each taming pair passes the item to tameCreature and returns true,
                            // so the item is never placed on the ground.
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Dire wolf") == 0 && item.getName().CompareTo("Fried Meat") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Dread bat") == 0 && item.getName().CompareTo("Fried Cap") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Giant rat") == 0 && item.getName().CompareTo("Cheese") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Giant snail") == 0 && item is Potion && (((Potion) item).getEffect() & Potions.SWIFTNESS) > 0)
                        {
                            tameCreature(src, dst, item);
                            // Besides being tamed, the snail has slow turned off and fast turned
                            // on.
                            dst.setSlow(false);
                            dst.setFast(true);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Snake") == 0 && item.getName().CompareTo("Egg") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Spider") == 0 && item.getName().CompareTo("Bread") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Fire wurm") == 0 && item.getName().CompareTo("Pepper") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Cave crab") == 0 && item.getName().CompareTo("Fish") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Whelp") == 0 && item.getName().CompareTo("Soul Gem") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Bearling") == 0 && item.getName().CompareTo("Plum") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                        else if (dst.getName().CompareTo("Big mouth") == 0 && item.getName().CompareTo("Potato") == 0)
                        {
                            tameCreature(src, dst, item);
                            return true;
                        }
                    }
                    // A critical success with a dispellable amulet on a humanoid equips it on the
                    // target; whatever was in the target's amulet slot is first moved into its
                    // item array, so it is kept and not overwritten.
                    if (dst.isHumanoid() && item is Amulet && ((Amulet) item).isDispellable() && result == Dice.CRITICAL_SUCCESS) // reattach dispellable amulet onto target
                    {
                        dst.getItemArray().addItem(dst.getEquippedItem(Equipment.AMULET));
                        dst.setEquippedItem(Equipment.AMULET, item);
                        if (src == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s folds around %s's neck and it is equipped.", item.getTheName(true), dst.getTheName(false)), false);
                        }
                        return true;
                    }
                    // A polymorphed cave bear hit with Cheese becomes a friend of the thrower: its
                    // hostility is dropped, it is fed and watered, and it takes on the thrower's
                    // friends and enemies.
                    if (dst is Monster && dst.getName().CompareTo("Cave bear") == 0 && dst.isPolymorphed() && item.getName().CompareTo("Cheese") == 0) // cheesy musk legendary effect
                    {
                        if (src == Singletons.player)
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Polymorphed cave bear snaps %s and swallows it whole.", item.getTheName(false)), false);
                        }
                        // The bear's enemies are cleared before the thrower's lists are copied, so
                        // its old enemies are not kept alongside the copied ones.
                        dst.removeAllEnemies(Singletons.area);
                        dst.setHostile(false);
                        dst.setHungerLevel(Hunger.SATIATED);
                        dst.setThirstLevel(Thirst.SATIATED);
                        src.copyFriendsToFriend(dst);
                        src.copyEnemiesToFriend(dst);
                        src.addFriend(dst);
                        if (src == Singletons.player)
                        {
                            Singletons.cursorAnim.clearData(true);
                            // Only a player throw unlocks the CHEESY_MUSK legendary effect; NPC
                            // throws still make the bear a friend.
                            Enchants.imbueLegendaryEffect(Challenge.CHEESY_MUSK, Weapon.CHEESY_MUSK);
                        }
                        // The bear's target is set to a Target built from the thrower before
                        // returning true, so the cheese is consumed.
                        dst.setTarget(new Target(src));
                        return true;
                    }
                    // Charms are matched by name; only "Deadly Ghoul Tooth" has a case, so any
                    // other charm falls through to the normal damage path.
                    if (item is Charm)
                    {
                        switch (item.getName())
                        {
                            case "Deadly Ghoul Tooth":

                                // The combat text is shown at the target's position with a value
                                // of 1000 for its last argument, whatever the target turns out to
                                // be.
                                Singletons.gameScreen.showCombatText(Localization.getString(StrCat.CombatTexts, "'Molar Varghulis'"), ColorDefines.ORANGE, dst.getX(), dst.getY(), 1000);
                                // skaldir monsters are unaffected; returning false makes the
                                // caller drop the tooth, which matches the logged message.
                                if (dst is Monster && dst.isInstanceOf("skaldir"))
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s has no effect and falls to the ground.", item.getTheName(false)), false);
                                    return false;
                                }
                                else if (dst is Daemon && dst.isInstanceOf("ch'ri"))
                                {
                                    // ch'ri daemons take 900 damage credited to the thrower
                                    // instead of dying instantly; any other target is killed
                                    // outright, and both cases consume the tooth.
                                    dst.adjustHealth(-900, src.getID());
                                }
                                else
                                {
                                    dst.killInstantly(src.getID());
                                }
                                return true;
                        }
                    }

                    // From here on a plain hit is resolved: damage is built, printed, applied, and
                    // then the item is placed or used up.
                    bool critical_hit = result == Dice.CRITICAL_SUCCESS;
                    // The bonus starts as the strength modifier; with DEADLY_THROW the agility
                    // modifier replaces it when higher, e.g. strength 2 and agility 4 give 4,
                    // while strength 3 and agility 1 keep 3.
                    int dexterity = src.getStrengthModifier();
                    if (src.isTalentKnown(Talents.DEADLY_THROW))
                    {
                        int aMod = src.getAgilityModifier();
                        if (aMod > dexterity)
                        {
                            dexterity = aMod;
                        }
                    }
                    Damage.Result damage = null;

                    if (item is Weapon && item.isThrowable())
                    {
                        // Throwable weapons go through the full weapon damage calculation with the
                        // chosen bonus and critical flag.
                        damage = Damage.getWeaponDamage(src, dst, (Weapon) item, null, talent, dexterity, critical_hit, true, false);
                    }
                    else
                    {
                        // Any other item gets a bare result carrying only the critical flag, with
                        // physical damage added just below.
                        damage = new Damage.Result(critical_hit);
                        if (item.isThrowable())
                        {
                            // Throwable non-weapons deal the whole bonus as physical damage.
                            damage.setPhysicalDamage(dexterity);
                        }
                        else
                        {
                            // Items not made for throwing deal half the bonus with integer
                            // division, e.g. 5 gives 2 and 1 gives 0.
                            damage.setPhysicalDamage(dexterity / 2);
                        }

                        // A ring hitting a ch'ri daemon sets a game event on the player and the
                        // CIRCULAR_STRIKE achievement even when the thrower is not the player, and
                        // adds magical damage equal to the ring's trade cost.
                        if (item is Ring && dst is Daemon && dst.isInstanceOf("ch'ri"))
                        {
                            Singletons.player.setCompleted(Player.GameEvent.SHROOMPION_FAILED, true);
                            Achievements.setCompleted(Challenge.CIRCULAR_STRIKE, true, true);
                            damage.setMagicalDamage(item.getTradeCost());
                        }
                    }

                    if (damage != null)
                    {
                        bool bottled_rage = false;
                        // For potions the hit is printed before the potion's effect is applied, so
                        // the log shows the hit first.
                        if (item is Potion)
                        {
                            Potion p = (Potion) item;
                            // A potion whose effect bits include STRENGTH counts as bottled rage,
                            // which changes the hit message and forces the effect to apply.
                            bottled_rage = (p.getEffect() & Potions.STRENGTH) > 0;
                            printThrownHits(src, dst, item, damage, result, bottled_rage);
                            // The potion's effect reaches the target only if the hit did some
                            // damage, it is bottled rage, or its effect has a bit in POISON_MASK;
                            // a fully resisted hit by any other potion has no effect.
                            if (damage.getCombinedDamage() > 0 || bottled_rage || (p.getEffect() & Potions.POISON_MASK) > 0)
                            {
                                Knowledge.Potions.usePotion(src, p, dst);
                            }
                            if ((p.getEffect() & Potions.STRENGTH) > 0)
                            {
                                // The BOTTLED_RAGE challenge is attached to the damage result
                                // before it is applied.
                                damage.setChallenge(Challenge.BOTTLED_RAGE);
                            }
                        }
                        else
                        {
                            printThrownHits(src, dst, item, damage, result, bottled_rage);
                        }
                        // Damage is applied only after it is printed, so the hit line comes before
                        // any death or effect messages.
                        Damage.applyDamageEffects(src, dst, damage);
                    }

                    // Weapon wear must run before the fragile test below: if it breaks a thrown
                    // weapon it marks it fragile, which makes the test treat a non-stackable
                    // weapon as used up.
                    if (result == Dice.CRITICAL_FAILURE && item is Weapon)
                    {
                        handleDamageToWeapon(src, (Weapon) item, true);
                    }
                    // Sturdy items and stackables are placed on the target's tile through
                    // checkWaterAndAddItem; fragile non-stackable items are used up.
                    if (!item.isFragile() || item is Stackable)
                    {
                        checkWaterAndAddItem(item, x, y, null);
                    }
                    else
                    {
                        item_used_up = true;
                    }
                    // The struck creature is revealed after every plain hit, whether or not damage
                    // got through.
                    revealHiddenCreature(dst);
                }
                else
                {
                    // No creature on the tile: the throw either cooks the item at a campfire,
                    // lands, or breaks.
                    int x_dist = x - src.getX();
                    int y_dist = y - src.getY();
                    int x_abs = Math.Abs(x_dist);
                    int y_abs = Math.Abs(y_dist);

                    // The distance is the larger absolute offset (Chebyshev), so diagonals count
                    // as 1; e.g. thrower at (3,3) and tile (4,5) gives offsets 1 and 2, distance
                    // 2, too far to cook.
                    int max_dist = x_abs > y_abs ? x_abs : y_abs;
                    Tile tile = Singletons.area.getTile(x, y);
                    // Cooking needs all of these: an adjacent tile, a successful roll, an
                    // untriggered campfire Trainer tile, and an item that can be cooked now.
                    if (max_dist == 1 && Dice.isSuccess(result) && tile != null && tile is Trainer && tile.getSubType() == Trainer.CAMP_FIRE && !tile.isTriggered() && item is Cookable && ((Cookable) item).isCookable())
                    {
                        Item cookedItem = ((Cookable) item).getCookedItem();
                        // The cooked item goes into the thrower's item array rather than onto the
                        // tile, and the thrown item is used up.
                        src.getItemArray().addItem(cookedItem);
                        printThrownCooked(src, item, x, y);
                        SoundDefines.playSound(Sound.OnFire, src);
                        item_used_up = true;
                    }
                    else
                    {
                        // The item lands only on a passable tile, when it is not static and is
                        // sturdy or stackable; otherwise the break branch runs.
                        if (Singletons.area.isPassable(x, y) && !item.isStatic() && (!item.isFragile() || item is Stackable))
                        {
                            printThrownLands(src, item, result, x, y);
                            // As in the hit branch, weapon wear runs first so a weapon broken by a
                            // critical failure is marked fragile and then counted as used up.
                            if (result == Dice.CRITICAL_FAILURE && item is Weapon)
                            {
                                handleDamageToWeapon(src, (Weapon) item, true);
                            }
                            if (!item.isFragile() || item is Stackable)
                            {
                                checkWaterAndAddItem(item, x, y, null);
                            }
                            else
                            {
                                item_used_up = true;
                            }
                        }
                        else
                        {
                            // Impassable tiles, static items and fragile non-stackable items all
                            // end here, and the item is always used up.
                            printThrownBreaks(src, item, result, x, y);
                            item_used_up = true;
                            // Salvage needs a player throw, an item that is identified or thrown
                            // with a critical success, the CRAFTALICIOUS heritage, and a weapon,
                            // armour, addon or shield.
                            if (src == Singletons.player && (item.isIdentified() || Dice.isCriticalSuccess(result)) && Achievements.isCompleted(Heritage.CRAFTALICIOUS, false) && (item is Weapon || item is Armour || item is Addon || item is Shield))
                            {
                                // Rocks pass every salvage check but give only a message, never
                                // scrap.
                                if (item.getName().CompareTo("Rock") == 0)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Oh my G'awd, rocks can no longer be turned into scrap!"), false);
                                }
                                else
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You salvage a piece of reusable scrap from the debris."), false);
                                    // The scrap is created with the true flag and goes straight
                                    // into the thrower's item array.
                                    Item scrap = Item.createItem("Scrap", true);
                                    src.getItemArray().addItem(scrap);
                                }
                            }
                        }
                    }
                }
            }
            // Reached by every path that did not return early; true tells the caller not to place
            // the item on the ground.
            return item_used_up;
        }
        #endregion

        #region Fishing
        /// <summary>
        /// Only the player can fish; calls for any other creature or for null do nothing.
        /// </summary>
        public static void handleFishingAttempt(Creature creature, int x, int y)
        {
            if (creature != null && creature == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You attempt to catch some fish."), false);
                SoundDefines.playSound(Sound.Search, creature);
                // Fishing always reveals the fisher, whatever the roll.
                revealHiddenCreature(creature);
                // One 2D6 roll (2 to 12) decides both outcomes: roll plus the critical success
                // modifier of 10 or more catches a fish, e.g. 8 + 2; otherwise roll minus the
                // critical failure modifier of 2 or less spawns a lurker at the fishing spot, e.g.
                // 3 - 1.
                int roll = Dice.roll("2D6");
                if (roll + creature.getCriticalSuccessModifier() >= 10)
                {
                    // If no Fish item can be created, a successful roll does nothing further.
                    Item fish = Item.createItem("Fish");
                    if (fish != null)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You catch a fish and put it in your backpack."), false);
                        SoundDefines.playLootSound(fish);
                        // When the backpack is full the fish is placed at the fisher's own
                        // position, with the fisher passed to checkWaterAndAddItem.
                        if (!creature.getItemArray().addItem(fish))
                        {
                            Singletons.combatLog.println(Localization.getString(StrCat.UseLogs, "You don't have room for %s.", fish.getPrefixedName(false)), false);
                            checkWaterAndAddItem(fish, creature.getX(), creature.getY(), creature);
                        }
                        else
                        {
                            // Insightful creatures identify the fish once it is in the backpack.
                            if (creature.isInsightful())
                            {
                                identifyItem(creature, fish);
                            }
                            SoundDefines.playLootSound(fish);
                        }
                    }
                }
                else if (roll - creature.getCriticalFailureModifier() <= 2)
                {
                    Monster.spawnLurker(x, y);
                }
            }
        }
        #endregion

        #region Handle damage
        // Wielded weapons have a chance of being fragile and breaking upon impact
        public static void handleDamageToWeapon(Creature owner, Weapon weapon, bool thrown)
        {
            // Static and unbreakable weapons never wear; a null owner or weapon does nothing.
            if (owner != null && weapon != null && !weapon.isStatic() && !weapon.isUnbreakable())
            {
                // nearby means within 8 tiles of the player on both axes; it only controls
                // logging, and wear and sound happen at any distance.
                int x_dist = Math.Abs(owner.getX() - Singletons.player.getX());
                int y_dist = Math.Abs(owner.getY() - Singletons.player.getY());
                bool nearby = x_dist <= 8 && y_dist <= 8;
                // Fragile weapons skip this roll; others fumble on 2D6 at or under 3 plus the
                // critical failure modifier, e.g. modifier 0 fails on 2 or 3, 3 chances in 36.
                if (weapon.isFragile() || Dice.roll("2D6") <= 3 + owner.getCriticalFailureModifier()) // fumble
                {
                    // Durable weapons must fail a second identical roll, so with modifier 0 an
                    // ordinary durable weapon wears with chance (3/36) squared; non-durable ones
                    // wear after the first failure.
                    if (!weapon.isDurable() || Dice.roll("2D6") <= 3 + owner.getCriticalFailureModifier())
                    {
                        // Wear steps: blessed loses only its blessing, unblessed and undamaged
                        // damageable becomes damaged, and anything else breaks, so an unblessed
                        // weapon that cannot be damaged breaks at once.
                        if (weapon.isBlessed())
                        {
                            weapon.setBlessed(false);
                            if (nearby)
                            {
                                if (owner == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s has lost its shine.", weapon.getLowerCaseName()), false);
                                }
                                else
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s has lost its shine.", owner.getLocalizedName(), weapon.getLowerCaseName()), false);
                                }
                            }
                        }
                        else if (!weapon.isDamaged() && weapon.isDamagable())
                        {
                            if (nearby)
                            {
                                if (owner == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is damaged.", weapon.getLowerCaseName()), false);
                                }
                                else
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is damaged.", owner.getLocalizedName(), weapon.getLowerCaseName()), false);
                                }
                            }
                            weapon.setDamaged(true);
                        }
                        else
                        {
                            if (nearby)
                            {
                                if (owner == Singletons.player)
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is broken.", weapon.getLowerCaseName()), false);
                                }
                                else
                                {
                                    Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is broken.", owner.getLocalizedName(), weapon.getLowerCaseName()), false);
                                }
                            }
                            // A broken thrown weapon is marked fragile so handleThrownHit treats
                            // it as used up; a wielded one is removed from the owner's equipment.
                            if (thrown)
                            {
                                weapon.setFragile(true);
                            }
                            else
                            {
                                owner.getEquipment().removeItem(weapon);
                            }
                        }
                        // The break sound plays for every wear step, including losing a blessing,
                        // near the player or not.
                        SoundDefines.playSound(Sound.BreakItem, owner);
                    }
                }
            }
        }

        // Wielded shields have a chance of being fragile and breaking after being used for attack or defense
        public static void handleDamageToWeaponOrShield(Creature owner)
        {
            // Only the off-hand item is checked; a null owner or an empty off hand does nothing.
            if (owner != null)
            {
                int x_dist = Math.Abs(owner.getX() - Singletons.player.getX());
                int y_dist = Math.Abs(owner.getY() - Singletons.player.getY());
                bool nearby = x_dist <= 8 && y_dist <= 8;
                Item offhand = owner.getOffhandItem();
                if (offhand != null && !offhand.isStatic() && !offhand.isUnbreakable())
                {
                    if (offhand is Shield)
                    {
                        // Shields wear on 2D6 at or under 2 plus the critical failure modifier,
                        // e.g. modifier 0 gives only double ones, 1 chance in 36; shields ignore
                        // the fragile, durable and damageable flags.
                        if (Dice.roll("2D6") <= 2 + owner.getCriticalFailureModifier())
                        {
                            if (offhand.isBlessed())
                            {
                                offhand.setBlessed(false);
                                if (nearby)
                                {
                                    if (owner == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s has lost its shine.", offhand.getLowerCaseName()), false);
                                    }
                                    else
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s has lost its shine.", owner.getLocalizedName(), offhand.getLowerCaseName()), false);
                                    }
                                }
                            }
                            else if (!offhand.isDamaged())
                            {
                                if (nearby)
                                {
                                    if (owner == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is damaged.", offhand.getLowerCaseName()), false);
                                    }
                                    else
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is damaged.", owner.getLocalizedName(), offhand.getLowerCaseName()), false);
                                    }
                                }
                                offhand.setDamaged(true);
                            }
                            else
                            {
                                if (nearby)
                                {
                                    if (owner == Singletons.player)
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is broken.", offhand.getLowerCaseName()), false);
                                    }
                                    else
                                    {
                                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is broken.", owner.getLocalizedName(), offhand.getLowerCaseName()), false);
                                    }
                                }
                                // A broken shield is removed from the owner's equipment.
                                owner.getEquipment().removeItem(offhand);
                            }
                            SoundDefines.playSound(Sound.BreakItem, owner);
                        }
                    }
                    else if (offhand is Weapon)
                    {
                        // Off-hand weapons use the weapon rules with thrown false, so breaking
                        // removes them from equipment.
                        handleDamageToWeapon(owner, (Weapon) offhand, false);
                    }
                }
            }
        }

        // Worn armor has a chance of being fragile and breaking after being used for attack or defense
        public static void handleDamageToArmour(Creature src, Creature dst, bool critical, int modifier)
        {
            if (dst != null)
            {
                Item armour = null;
                // Critical hits wear the body armour slot; all other hits wear the helmet slot.
                if (critical)
                {
                    armour = dst.getEquipment().getItem(Equipment.ARMOUR);
                }
                else
                {
                    armour = dst.getEquipment().getItem(Equipment.HELMET);
                }
                if (armour != null && !armour.isStatic() && !armour.isUnbreakable())
                {
                    // Only Armour instances wear, on 2D6 plus modifier of 12 or more, e.g.
                    // modifier 0 needs double six (1 in 36) and modifier 3 needs 9 or more (10 in
                    // 36); unlike weapon wear there is no distance check, so messages print
                    // wherever the wearer is.
                    if (armour is Armour && Dice.roll("2D6") + modifier >= 12)
                    {
                        if (armour.isBlessed())
                        {
                            armour.setBlessed(false);
                            if (dst == Singletons.player)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s has lost its shine.", armour.getLowerCaseName()), false);
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s has lost its shine.", dst.getLocalizedName(), armour.getLowerCaseName()), false);
                            }
                        }
                        else if (!armour.isDamaged())
                        {
                            if (dst == Singletons.player)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is damaged.", armour.getLowerCaseName()), false);
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is damaged.", dst.getLocalizedName(), armour.getLowerCaseName()), false);
                            }
                            armour.setDamaged(true);
                        }
                        else
                        {
                            if (dst == Singletons.player)
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s is broken.", armour.getLowerCaseName()), false);
                            }
                            else
                            {
                                Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s is broken.", dst.getLocalizedName(), armour.getLowerCaseName()), false);
                            }
                            // Broken armour is removed from the wearer's equipment.
                            dst.getEquipment().removeItem(armour);
                        }
                        SoundDefines.playSound(Sound.BreakItem, dst);
                    }
                }
            }
        }
        #endregion Handle damage

        // Returns true if the weapon has been unequipped
        private static bool handleRingOfGrease(Creature src, Item item)
        {
            // The conditions run left to right and stop at the first false one, so the D6 is
            // rolled only with a grease ring equipped and no disarm immunity, and the item is
            // removed only after a roll of 1; true means it left the equipment.
            if (src != null && src.getEquipment().isEquipped(Rings.getName(Rings.GREASE)) && !src.isImmuneToDisarm() && Dice.roll("D6") == 1 && item != null && src.getEquipment().removeItem(item))
            {
                bool added_to_backpack = false;
                // The item goes back into the item array only when the RING_1 slot holds something
                // and the array accepts it; otherwise it is dropped.
                if (src.getEquippedItem(Equipment.RING_1) != null && src.getItemArray().addItem(item))
                {
                    if (src == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and is unequipped.", item.getLowerCaseName()), false);
                    }
                    else if (src == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and is unequipped.", src.getLocalizedName(), item.getLowerCaseName()), false);
                    }
                    added_to_backpack = true;
                }
                if (!added_to_backpack)
                {
                    if (src == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "Your %s slips from your hand and falls to the ground.", item.getLowerCaseName()), false);
                    }
                    else if (src == Singletons.player)
                    {
                        Singletons.combatLog.println(Localization.getString(StrCat.ItemLogs, "%s's %s slips and falls to the ground.", src.getLocalizedName(), item.getLowerCaseName()), false);
                    }
                    // A dropped item is placed at the holder's own position through
                    // checkWaterAndAddItem.
                    checkWaterAndAddItem(item, src.getX(), src.getY(), src);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the primary target location first, followed by up to modifier randomly chosen
        /// occupied neighbouring tiles, or null without a source or a creature at the target.
        /// </summary>
        public static List<Location> getMultiShotLocations(Creature src, int x, int y, int modifier)
        {
            if (src != null)
            {
                // The number of extra targets is capped at 5; a modifier of 0 or less leaves only
                // the primary target.
                if (modifier > 5)
                {
                    modifier = 5;
                }
                Creature dst = Singletons.area.getCreature(x, y);
                if (dst != null)
                {
                    List<Location> spots = new List<Location>();
                    // Scans the 3x3 block around the target, skipping the centre and any tile
                    // holding the shooter.
                    for (int i = y - 1; i <= y + 1; ++i)
                    {
                        for (int j = x - 1; j <= x + 1; ++j)
                        {
                            if (j != x || i != y)
                            {
                                Creature c = Singletons.area.getCreature(j, i);
                                if (Singletons.area.getCreature(j, i) != null && c != src)
                                {
                                    spots.Add(new Location(j, i));
                                }
                            }
                        }
                    }
                    // Shuffling and then trimming from the end keeps a random subset, e.g. 4
                    // neighbours with modifier 2 removes indexes 3 and 2 and keeps 2.
                    randomizeList(spots);
                    for (int i = spots.Count - 1; i >= modifier; --i)
                    {
                        spots.RemoveAt(i);
                    }
                    // The target is inserted at index 0 after trimming, so it is always included
                    // and never counted against the modifier.
                    spots.Insert(0, new Location(x, y));
                    return spots;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the struck creature first, then up to modifier random creatures adjacent to the
        /// attacker, or null without a source or a creature at the target.
        /// </summary>
        public static List<Creature> getSweepingBlowCreatures(Creature src, int x, int y, int modifier)
        {
            if (src != null)
            {
                Creature center = Singletons.area.getCreature(x, y);
                if (center != null)
                {
                    // Neighbours are gathered around the attacker, not around the target, within
                    // radius 1.
                    List<Creature> sb_targets = Singletons.area.getCreaturesWithin(src.getX(), src.getY(), 1, true, false);
                    if (sb_targets != null)
                    {
                        // The centre is removed here and reinserted at index 0 below, so it
                        // appears exactly once and is never trimmed; unlike multi-shot the
                        // modifier is not capped.
                        if (sb_targets.Contains(center))
                        {
                            sb_targets.Remove(center);
                        }
                        randomizeList(sb_targets);
                        for (int i = sb_targets.Count - 1; i >= modifier; --i)
                        {
                            sb_targets.RemoveAt(i);
                        }
                    }
                    else
                    {
                        // A null neighbour list becomes an empty one so the centre is still
                        // returned.
                        sb_targets = new List<Creature>();
                    }
                    sb_targets.Insert(0, center);
                    return sb_targets;
                }
            }
            return null;
        }

        private static void printMeleeHit(Creature src, Creature dst, Weapon weapon, Damage.Result damage)
        {
            String hit_line = null;
            // Only hits involving the player build a line; when neither side is the player
            // hit_line stays null and nothing is printed.
            if (src == Singletons.player)
            {
                if (damage.isKillingBlow())
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "Your killing blow mortally hits %s", dst.getPrefixedName(false));
                }
                else if (damage.isCritical())
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "You critically hit %s with %s", dst.getPrefixedName(false), weapon.getPrefixedName(false));
                }
                else
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "You hit %s with %s", dst.getPrefixedName(false), weapon.getPrefixedName(false));
                }
            }
            else if (dst == Singletons.player)
            {
                if (damage.isKillingBlow())
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "%s's killing blow mortally hits you", src.getLocalizedName());
                }
                else if (damage.isCritical())
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "%s critically hits %s with %s", src.getLocalizedName(), dst.getPrefixedName(false), weapon.getPrefixedName(false));
                }
                else
                {
                    hit_line = Localization.getString(StrCat.AttackLogs, "%s hits %s with %s", src.getLocalizedName(), dst.getPrefixedName(false), weapon.getPrefixedName(false));
                }
            }
            // The suffix is picked in order: full reflection with some damage, partial reflection
            // when half the damage is still at least 1, then zero damage resisted; e.g. partial
            // reflection of 1 gives 0 on halving and ends with a plain period.
            String hit_description = ".";
            if (damage.isReflected() && damage.getCombinedDamage() > 0)
            {
                hit_description = Localization.getString(StrCat.AttackLogs, ", but all damage is reflected back!");
            }
            else if (damage.isPartially() && damage.getCombinedDamage() / 2 > 0)
            {
                hit_description = Localization.getString(StrCat.AttackLogs, ", but half of the damage is reflected back!");
            }
            else if (damage.getCombinedDamage() == 0)
            {
                hit_description = Localization.getString(StrCat.AttackLogs, ", but all damage is resisted.");
            }
            if (hit_line != null)
            {
                Singletons.combatLog.println(hit_line + hit_description, false);
                // Any logged hit on the player resets the UNTOUCHABLE_KILLS statistic to 0.
                if (dst == Singletons.player)
                {
                    Statistics.set(Statistic.UNTOUCHABLE_KILLS, 0);
                }
            }
        }

        /// <summary>
        /// Logs a miss only when the player attacks or is attacked.
        /// </summary>
        private static void printMeleeMiss(Creature src, Creature dst, Weapon weapon)
        {
            if (src == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You miss %s with %s.", dst.getPrefixedName(false), weapon.getPrefixedName(false)), false);
            }
            else if (dst == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s misses you with %s.", src.getLocalizedName(), weapon.getPrefixedName(false)), false);
            }
        }

        /// <summary>
        /// For unique weapons the log says "attack" instead of the weapon's name; as with the dodge
        /// and parry variants, only player-involved events are logged.
        /// </summary>
        private static void printIsBlockedBy(Creature src, Creature dst, Weapon weapon)
        {
            if (src == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your attack is blocked by %s.", dst.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your %s is blocked by %s.", weapon.getLowerCaseName(), dst.getPrefixedName(false)), false);
                }
            }
            else if (dst == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You block %s's attack.", src.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You block %s's %s.", src.getPrefixedName(false), weapon.getLowerCaseName()), false);
                }
            }
        }

        /// <summary>
        /// Same wording rules as the block message, for dodges.
        /// </summary>
        private static void printIsDodgedBy(Creature src, Creature dst, Weapon weapon)
        {
            if (src == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your attack is dodged by %s.", dst.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your %s is dodged by %s.", weapon.getLowerCaseName(), dst.getPrefixedName(false)), false);
                }
            }
            else if (dst == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You dodge %s's attack.", src.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You dodge %s's %s.", src.getPrefixedName(false), weapon.getLowerCaseName()), false);
                }
            }
        }

        /// <summary>
        /// Same wording rules as the block message, for parries.
        /// </summary>
        private static void printIsParriedBy(Creature src, Creature dst, Weapon weapon)
        {
            if (src == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your attack is parried by %s.", dst.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your %s is parried by %s.", weapon.getLowerCaseName(), dst.getPrefixedName(false)), false);
                }
            }
            else if (dst == Singletons.player)
            {
                if (weapon.isUnique())
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You parry %s's attack.", src.getPrefixedName(false)), false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "You parry %s's %s.", src.getPrefixedName(false), weapon.getLowerCaseName()), false);
                }
            }
        }

        /// <summary>
        /// Damage of 0 or less adds the resisted suffix; positive damage ends with a period, and
        /// the amount itself is never printed.
        /// </summary>
        private static void printShieldBashHits(Creature src, Creature dst, int damage, bool critical)
        {
            String d_string = ".";
            if (damage <= 0)
            {
                d_string = Localization.getString(StrCat.AttackLogs, ", but all damage is resisted.");
            }
            if (src == Singletons.player)
            {
                if (critical)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your shield bash critically hits %s", dst.getPrefixedName(false)) + d_string, false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your shield bash hits %s", dst.getPrefixedName(false)) + d_string, false);
                }
            }
            else if (dst == Singletons.player)
            {
                if (critical)
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s's shield bash critically hits you", src.getLocalizedName()) + d_string, false);
                }
                else
                {
                    Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s's shield bash hits you", src.getLocalizedName()) + d_string, false);
                }
            }
        }

        /// <summary>
        /// Logs a missed shield bash only when the player is the attacker or the target.
        /// </summary>
        private static void printShieldBashMiss(Creature src, Creature dst)
        {
            if (src == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "Your shield bash misses %s.", dst.getPrefixedName(false)), false);
            }
            else if (dst == Singletons.player)
            {
                Singletons.combatLog.println(Localization.getString(StrCat.AttackLogs, "%s's shield bash misses you.", src.getLocalizedName()), false);
            }
        }
    }
}
