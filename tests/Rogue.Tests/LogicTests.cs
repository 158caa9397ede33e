/*
 * Checks combat, status effects, equipment and XML saving by calling the game's logic classes
 * directly instead of through clicks. xUnit builds a new LogicTests for each test, so each test
 * starts its own Game in a fresh home folder, and the constructor then replaces the area with a 5
 * by 5 room holding a casual warrior hero at 1,1. Tests place creatures with addCreature on free
 * cells of that room, and they read outcomes from return values, creature state, and the combat
 * log text that log() gathers. Dispose closes the game after each test.
 */
using System;
using System.IO;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Jaldalin.XML;
using Rogue.Logic;
using Rogue.Logic.Creatures;
using Rogue.Logic.Dungeons;
using Rogue.Logic.Items;
using Rogue.Logic.Knowledge;
using UnityEngine;
using Xunit;

namespace Rogue.Tests
{
    /// <summary>
    /// Combat, effects, equipment and saving through the game's own logic. The game is started
    /// for each test so that the screens the logic prints to exist; each test then plays in a small room
    /// of its own. Shares the collection of the other tests that set the game's statics.
    /// </summary>
    [Collection("BASE_PATH")]
    public class LogicTests : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so the game and its screens
        /// exist before smallRoom replaces the area.
        /// </summary>
        private readonly Game game = new Game();

        public void Dispose()
        {
            // This closes the player, resets the Steam flag, restores HOME, and deletes the
            // temporary home folder that this test's Game created.
            game.Dispose();
        }

        public LogicTests()
        {
            // Floor covers x and y from 1 to 5, and the hero stands on 1,1, so creatures added by
            // tests must go on other cells within that range.
            game.smallRoom();
        }

        /// <summary>
        /// Each call makes a new creature from its name; the cell must be free, and two tests place
        /// a rat at 2,1 beside the hero so that melee reaches it.
        /// </summary>
        private static Creature addCreature(string name, int x, int y)
        {
            Creature creature = Creature.createNamedCreature(name);
            Singletons.area.addCreature(creature, x, y);
            return creature;
        }

        /// <summary>The combat log's eight newest lines, one a line.</summary>
        private static string log()
        {
            string lines = "";
            // The loop covers children TextAnim20 to TextAnim27; tests only look for text with
            // Contains or Matches, so older or blank lines among them do no harm.
            for (int i = 20; i < 28; i++)
            {
                lines += ((TextAnim)Singletons.combatLog.findChild("TextAnim" + i)).getText() + "\n";
            }
            return lines;
        }

        /// <summary>
        /// The rat's physical resistance is 0, so no reduction applies to the roll: D3+1 gives 1 to
        /// 3 plus 1, which is 2 to 4.
        /// </summary>
        [Fact]
        public void AWeaponHitTakesWithinItsDiceAndTheLastHitKillsThroughDie()
        {
            Creature rat = addCreature("Giant rat", 2, 1);
            Weapon dagger = (Weapon)Item.createItem("Dagger", true);
            Assert.Equal("D3+1", dagger.getDamage().getExpression());
            Assert.Equal(0, rat.getModifiedPhysicalResistance(false));

            // Without a modifier a plain hit deals the dagger's own dice: 2 to 4.
            bool[] seen = new bool[6];
            for (int i = 0; i < 300; i++)
            {
                int damage = Damage.getWeaponDamage(Singletons.player, rat, dagger, null, 0, 0, false, false, false).getPhysicalDamage();
                Assert.InRange(damage, 2, 4);
                // A value outside 2 to 4 fails InRange before it could index past the array; 300
                // rolls make a missing value very unlikely.
                seen[damage] = true;
            }
            Assert.True(seen[2] && seen[3] && seen[4]);

            // Struck until it falls: every swing hits or misses, health only goes down, and the
            // end of the turn lays the dead rat down through Actions.die, once.
            int health = rat.getHealth();
            // The bound of 200 swings ends the loop even if the rat never dies, so the following
            // asserts report the failure.
            for (int i = 0; i < 200 && !rat.isDead(); i++)
            {
                Actions.handleMeleeAttack(Singletons.player, rat, dagger, 0, false);
                Assert.True(rat.getHealth() <= health);
                health = rat.getHealth();
            }
            Assert.True(rat.isDead());
            // Death empties the live creature cell at once, but the body becomes deadened and
            // appears in the dead-creature layer only when the turn ends.
            Assert.Null(Singletons.area.getCreature(2, 1));
            Assert.False(rat.isDeadened());
            Actions.handleEndOfTurn();
            Assert.True(rat.isDeadened());
            Assert.Same(rat, Singletons.area.getDeadCreature(2, 1));
        }

        /// <summary>
        /// The loop counts an update as a lost turn whenever the game is waiting for input while
        /// the hero sleeps; a three-turn sleep must give exactly 3, and the bound of 50 stops a
        /// sleep that never ends.
        /// </summary>
        [Fact]
        public void SleepCostsTheHeroItsTurnsUntilGameLogicCountsItDown()
        {
            Player player = Singletons.player;
            Assert.True(player.getEffects().addStatusEffect(Effects.ASLEEP, 3, 0, null));
            Assert.True(player.isAsleep());
            // This sets the starting state so that the first update runs as on the hero's turn.
            GameLogic.setGameState(GameState.WaitForInput);

            int missed = 0;
            for (int i = 0; i < 50 && player.isAsleep(); i++)
            {
                if (GameLogic.getGameState() == GameState.WaitForInput)
                {
                    missed++;
                }
                GameLogic.update();
            }
            Assert.False(player.isAsleep());
            Assert.Null(player.getEffects().findEffect(Effects.ASLEEP));
            Assert.Equal(3, missed);
        }

        [Fact]
        public void WornArmourRaisesThePhysicalResistanceUntilItIsTakenOff()
        {
            Creature rat = addCreature("Giant rat", 3, 3);
            Armour armour = (Armour)Item.createItem("Leather Armour", true);
            // This reading is taken before the armour is equipped, so it serves as the baseline
            // both for the rise and for the return to the same value after removal.
            int before = rat.getModifiedPhysicalResistance(false);

            rat.setEquippedItem(Equipment.ARMOUR, armour);
            Assert.Same(armour, rat.getEquippedItem(Equipment.ARMOUR));
            Assert.True(rat.getModifiedPhysicalResistance(false) > before);

            // removeItem returns true here because the armour was equipped.
            Assert.True(rat.getEquipment().removeItem(armour));
            Assert.Null(rat.getEquippedItem(Equipment.ARMOUR));
            Assert.Equal(before, rat.getModifiedPhysicalResistance(false));
        }

        [Fact]
        public void ACreatureSavedToXMLLoadsBackTheSame()
        {
            Creature rat = addCreature("Giant rat", 4, 4);
            // Armour, a SLOWED effect of duration 7 and one point of lost health give the saved
            // tree state that differs from a freshly made rat.
            rat.setEquippedItem(Equipment.ARMOUR, Item.createItem("Leather Armour", true));
            rat.getEffects().addStatusEffect(Effects.SLOWED, 7, 1, null);
            rat.adjustHealth(-1, null);

            string saved = rat.toXMLTree().ToString();
            // The rat goes through text and a new parse, not just the tree object, so the escaping
            // is part of the round trip; createSubClass must pick Beast from the saved node.
            Creature loaded = Creature.createSubClass(new XMLTree(saved).getRoot());

            Assert.IsType<Beast>(loaded);
            Assert.Equal(rat.getID(), loaded.getID());
            Assert.Equal(rat.getName(), loaded.getName());
            Assert.Equal(rat.getX(), loaded.getX());
            Assert.Equal(rat.getHealth(), loaded.getHealth());
            Assert.Equal("Leather Armour", loaded.getEquippedItem(Equipment.ARMOUR).getName());
            Assert.Equal(7, loaded.getEffects().findEffect(Effects.SLOWED).getDuration());
        }

        [Fact]
        public void TheHelmetAndArmourSlotsTakeOnlyTheirOwnKindOfArmour()
        {
            Equipment equipment = addCreature("Giant rat", 3, 4).getEquipment();
            Armour cap = (Armour)Item.createItem("Studded Cap", true);
            Armour leather = (Armour)Item.createItem("Leather Armour", true);

            // A refused item is handed back and the slot stays as it was.
            Assert.Same(leather, equipment.setItem(Equipment.HELMET, leather));
            Assert.Same(cap, equipment.setItem(Equipment.ARMOUR, cap));
            Assert.Null(equipment.getItem(Equipment.HELMET));

            Assert.Null(equipment.setItem(Equipment.HELMET, cap));
            Assert.Null(equipment.setItem(Equipment.ARMOUR, leather));
            Assert.Same(cap, equipment.getItem(Equipment.HELMET));
            Assert.Same(leather, equipment.getItem(Equipment.ARMOUR));
        }

        [Fact]
        public void DamageEffectsOfOneKindStackToFiveAtMost()
        {
            Effects effects = addCreature("Giant rat", 5, 5).getEffects();
            // Five STRENGTH_DAMAGE effects are accepted and the sixth is refused, while
            // AGILITY_DAMAGE has its own separate count.
            for (int i = 0; i < 5; i++)
            {
                Assert.True(effects.addDamageEffect(Effects.STRENGTH_DAMAGE, 0, 0, null));
            }
            Assert.False(effects.addDamageEffect(Effects.STRENGTH_DAMAGE, 0, 0, null));
            Assert.Equal(5, effects.countEffects(Effects.STRENGTH_DAMAGE));
            Assert.True(effects.addDamageEffect(Effects.AGILITY_DAMAGE, 0, 0, null));
        }

        [Fact]
        public void TheOffHandStrikeOfASweepingBlowGoesToTheCreatureAttacked()
        {
            Player hero = Singletons.player;
            // Strength 8 sweeps one creature beside the one attacked
            hero.setStrength(8);
            // A club is in the main hand and a dagger in the off hand. The snake at 1,2 is
            // diagonal to the rat at 2,1 and beside the hero, so it can take the sweep.
            hero.setEquippedItem(Equipment.PRI_MH, Item.createItem("Club", true));
            hero.setEquippedItem(Equipment.PRI_OH, Item.createItem("Dagger", true));
            Creature rat = addCreature("Giant rat", 2, 1);
            addCreature("Snake", 1, 2);
            // The stamina and full health keep the rat standing through the attack, and clearing
            // the log leaves only this attack's lines to search.
            rat.setStamina(40);
            rat.adjustHealth(rat.getMaxHealth(), null);
            Singletons.area.setKnown(2, 1, true);
            Singletons.combatLog.clear();

            Actions.attackAt(hero, 2, 1, Talents.SWEEPING_BLOW);
            // In .NET a dot does not match a newline, so dagger and the creature's name must
            // appear on the same log line; either order is accepted.
            Assert.Matches("(?i)dagger.*rat|rat.*dagger", log());
            Assert.DoesNotMatch("(?i)dagger.*snake|snake.*dagger", log());
        }

        [Fact]
        public void AnInvisibleTargetAddsFiveToItsDodgeSoOnlyACriticalHitReachesIt()
        {
            // Fists at +5 to hit against 7 + dodge 5 + 5: no roll short of a critical 12 hits
            Player hero = Singletons.player;
            hero.setStrength(12);
            Creature rat = addCreature("Giant rat", 2, 1);
            rat.setAgility(12);
            rat.setStamina(40);
            Assert.True(rat.getEffects().addStatusEffect(Effects.INVISIBLE, 1000, 1, null));
            for (int i = 0; i < 60; i++)
            {
                // Each pass resets the dodge state, health and log, so each of the 60 fist attacks
                // is judged on its own.
                rat.setDodgeState(true);
                rat.adjustHealth(rat.getMaxHealth(), null);
                Singletons.combatLog.clear();
                Actions.handleMeleeAttack(hero, rat, null, 0, false);
                Assert.DoesNotContain("You hit", log());
            }
        }

        [Fact]
        public void AFumbledThrowThatLandsOnACreatureIsNoCriticalHit()
        {
            addCreature("Giant rat", 2, 1);
            Singletons.combatLog.clear();
            // The roll is passed in as CRITICAL_FAILURE, and the target cell 2,1 holds the rat;
            // the log must report a miss that lands on a creature.
            Actions.handleThrownHit(Singletons.player, Item.createItem("Dagger", true), Dice.CRITICAL_FAILURE, 2, 1, 0);
            Assert.Contains("misses its target and hits", log());
        }

        [Fact]
        public void AMilkJarCuresTheBloodyFluxAndKeepsItsUses()
        {
            Player hero = Singletons.player;
            Assert.True(hero.getEffects().addDiseaseEffect(Effects.BLOODY_FLUX, 100, 1, null));
            Food milk = (Food)Item.createItem("Milk Jar", true);
            int uses = milk.getUseCount();
            Assert.True(milk.consume(hero));
            Assert.False(hero.isAffectedBy(Effects.BLOODY_FLUX));
            // Consuming returns true, and the use count read before the drink must be unchanged
            // afterwards.
            Assert.Equal(uses, milk.getUseCount());
        }

        [Fact]
        public void TheKingFallsToDamageThatNoWeaponDealt()
        {
            King king = new King();
            Singletons.area.addCreature(king, 2, 1);
            // The damage comes from a plain Damage of 200D6, with no weapon involved, and is at
            // least 200, applied with the hero as its source.
            Damage.applyDamageEffects(Singletons.player, king, Damage.getRandomDamage(king, new Damage("200D6")));
            Assert.True(king.getHealth() <= 0);
        }

        [Fact]
        public void APoisonCoatOfPotencyFourOrFiveKeepsItsPotencyThroughSaving()
        {
            Weapon dagger = (Weapon)Item.createItem("Dagger", true);
            dagger.setPoison(Poisons.DEADLY_POISON, 4);
            Assert.Equal(4, dagger.getPotency());
            // A weaker coat replaces the potency instead of keeping the higher one, so the final
            // coat of 5 is the value that must survive saving.
            dagger.setPoison(Poisons.DEADLY_POISON, 1);
            Assert.Equal(1, dagger.getPotency());
            dagger.setPoison(Poisons.DEADLY_POISON, 5);

            Weapon loaded = (Weapon)Item.createSubClass(new XMLTree(dagger.toXMLTree().ToString()).getRoot());

            Assert.Equal(5, loaded.getPotency());
            // The reloaded dagger must carry exactly one poison kind, not a mix built up by the
            // three coats.
            Assert.Equal(1, Poisons.getPoisonCount(loaded.getPoison()));
        }

        [Fact]
        public void AMultiShotLoosesItsVolleyAndEndsTheTurn()
        {
            Player player = Singletons.player;
            player.setEquippedItem(Equipment.PRI_MH, Item.createItem("Bow", true));
            Arrow arrows = (Arrow)Item.createItem("Arrow", true);
            arrows.setItemCount(10);
            player.setEquippedItem(Equipment.PRI_OH, arrows);
            // Both rats stand two cells east of the hero, in reach of the bow; ten arrows in the
            // off hand supply the volley.
            addCreature("Giant rat", 3, 1);
            addCreature("Giant rat", 3, 2);

            Assert.NotEqual(ActionState.CancelAction, Actions.shootAt(player, 3, 1, 2L));
            Assert.True(arrows.getItemCount() < 10);
            Assert.DoesNotContain("You can't shoot multi shot there.", log());
        }

        [Fact]
        public void AMoveOrderPassesOverAFriendLostOnTheWayToAnotherArea()
        {
            Player player = Singletons.player;
            player.addFriend(addCreature("Giant rat", 3, 3));
            // The next area's only free cell is taken when the hero arrives, and freed after.
            Area next = new Area(MapSize.Small);
            next.setFloor(1, 1, true);
            next.setFloor(2, 1, true);
            next.rebuild();
            Creature blocker = Creature.createNamedCreature("Giant rat");
            next.addCreature(blocker, 2, 1);
            Singletons.setArea(next, new Location(1, 1), false);
            Assert.Contains("Some of your friends may have gotten lost in the process.", log());
            next.removeCreature(blocker);

            // With the blocker gone, an order to 2,1 must still finish even though the friend
            // never arrived in this area.
            Assert.Equal(ActionState.FinishAction, Actions.focusAt(player, 2, 1));
            Assert.Contains("You order your friends to", log());
        }

        [Fact]
        public void AHungryCreatureWhoseTargetStandsOnItsOwnCellRestsAndDropsIt()
        {
            // A hungry creature at its food target with nothing left there to eat has no step to take
            // (and no hero in sight to go after instead).
            Singletons.area.removeCreature(Singletons.player);
            Target food = new Target(3, 3);
            Creature rat = addCreature("Giant rat", 3, 3);
            // Hunger set to twice LEVEL_RANGE makes the rat hungry; its target is its own cell, so
            // the expected result is a cleared target and an unchanged position.
            rat.setHunger(Hunger.LEVEL_RANGE * 2);
            rat.setTarget(food);
            AI.observeDecideAct(rat);
            Assert.Null(rat.getTarget());
            Assert.Same(rat, Singletons.area.getCreature(3, 3));
        }
    }
}
