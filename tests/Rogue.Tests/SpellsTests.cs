using System;
using System.IO;
using Jaldalin.Gfx;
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
    /// The spell table and the spell effects: spells kept in a creature's Spells through saving,
    /// a damage spell cast at a monster, and a miscast. Casting prints to the game's screens, so
    /// those tests start the game.
    /// </summary>
    [Collection("BASE_PATH")]
    public class SpellsTests
    {
        public SpellsTests()
        {
            Localization.initialize("test");
            Item.createItemLists();
        }

        private static Game startGame()
        {
            Game game = new Game();
            game.smallRoom();
            GameLogic.skipAnim = true;
            return game;
        }

        [Fact]
        public void SpellsOfACreatureOutliveSavingAndLoading()
        {
            // The undead mage's definition names its spells, which are read back by name.
            Singletons.initialize();
            Creature mage = Creature.createNamedCreature("Undead mage");
            Assert.True(mage.isSpellKnown(Spells.FROZEN_ORB));
            mage.setSpellKnown(Spells.HEALING_TOUCH, true);

            Creature loaded = Creature.createSubClass(mage.toXMLTree().getRoot());

            Assert.True(loaded.isSpellKnown(Spells.FROZEN_ORB));
            Assert.True(loaded.isSpellKnown(Spells.HEALING_TOUCH));
            Assert.False(loaded.isSpellKnown(Spells.FLAMING_ORB));
            Assert.Equal(mage.getKnownSpells().getValue(), loaded.getKnownSpells().getValue());
        }

        [Fact]
        public void AnOrbCastAtAMonsterTakesHealthWithinItsDice()
        {
            using Game game = startGame();
            Creature orc = Creature.createNamedCreature("Orc grunt");
            Singletons.area.addCreature(orc, 2, 1);

            int power = Math.Max(0, Actions.getSpellHitModifier(Singletons.player, Spells.FLAMING_ORB));
            // 2D6 + power, rolled twice on a critical success, doubled on vulnerable or ethereal
            // targets.
            int most = 2 * (12 + power) * (orc.isVulnerableToFire() ? 2 : 1) * (orc.isEthereal() ? 2 : 1);

            // A failed roll scatters the orb, so cast until one lands.
            bool hit = false;
            for (int i = 0; i < 100 && !hit; i++)
            {
                int before = orc.getHealth();
                Actions.castSpellAt(Singletons.player, 2, 1, Spells.FLAMING_ORB);
                int taken = before - orc.getHealth();
                if (taken > 0)
                {
                    Assert.True(taken <= most, taken + " > " + most);
                    hit = true;
                }
                orc.adjustHealth(orc.getMaxHealth(), null);
            }
            Assert.True(hit);
            Assert.True(Singletons.player.isEnemy(orc));
        }

        [Fact]
        public void ABlessedArcaneTomeAlsoTeachesASpellFromItsAppendix()
        {
            using Game game = startGame();
            Achievements.setCompleted(Heritage.SECOND_AMENDMENT, true, false);
            Achievements.setCompleted(Heritage.ARCANE_MASTERY, true, false);
            Singletons.player.setTalentKnown(Item.UNIQUE, true);
            Tome tome = (Tome)Item.createItem("Tome of " + Spells.getName(Jaldalin.Utils.BitDefines.BITSL[30]), true);
            tome.setBlessed(true);
            long before = Singletons.player.getKnownSpells().getValue();

            tome.consume(Singletons.player);

            long appendix = Singletons.player.getKnownSpells().getValue() & ~before & ~tome.getSpell();
            Assert.Equal(1, System.Numerics.BitOperations.PopCount((ulong)appendix));
            Assert.Equal(SpellSchool.Arcane, Spells.getSchool(appendix));
        }

        [Fact]
        public void AMiscastHurtsTheCasterByAD6()
        {
            using Game game = startGame();
            Player player = Singletons.player;
            int health = player.getHealth();

            Spells.handleMiscast(player, Spells.FLAMING_ORB);

            int taken = health - player.getHealth();
            Assert.InRange(taken, 1, 6);
        }
    }
}
