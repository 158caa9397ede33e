/*
 * Drives a new hero through the town's services with the driver's scripted commands ("click x y",
 * "key", "frames n") and checks the outcome in the shared Singletons state, the statistics and the
 * screen's text. Each test first calls toTown to reach the town window, then may change the hero's
 * gold or effects, then opens a service with service and picks an item with click. The gold helper
 * reads the hero's coins before and after each action so each price can be checked exactly. The
 * stash test adds the DLC to SteamApps.installedDlc before creating the game and removes it in a
 * finally block, so the static flag does not carry over to later tests.
 */
using System;
using System.Linq;
using Jaldalin.Gfx;
using Jaldalin.Gfx.Anims;
using Rogue.Gfx.Anims;
using Rogue.Gfx.Windows;
using Rogue.Logic.Creatures;
using Rogue.Logic.Items;
using Steamworks;
using Xunit;

namespace Rogue.Tests {

    /// <summary>The town's services, run as the host driver runs them, on a new hero who took the way up.</summary>
    public class TownTests {

        /// <summary>The DLC that holds the player stash.</summary>
        private const uint THE_HOARD_DLC = 1123270;

        /// <summary>
        /// A new hero, the tutorial dog's tips closed with their Okay button, then Return on the first
        /// level's way up (entrances wait 2 s after an arrival), which leads to the town. before runs
        /// between the start and the way up.
        /// </summary>
        private static void toTown(Game game, Action before = null) {
            game.newHero();
            // The cap of 40 clicks keeps the loop from running forever if the dialogue window
            // never closes; each click gets 2 frames to take effect.
            for (int i = 0; i < 40 && Singletons.dialogueWindow.isShown(); i++) {
                game.run("click 1310 855", "frames 2");
            }
            // Runs after the tips are closed and before the way up, so anything it sets is already
            // in place when the town window opens.
            before?.Invoke();
            // The 130 frames let the entrance's wait after arrival run out before Return is
            // pressed, and the 60 frames after it let the town window appear.
            game.run("frames 130", "key Return", "frames 60");
            Assert.True(Singletons.townWindow.isShown());
        }

        /// <summary>Clicks the middle of the item's picture in the window.</summary>
        private static void click(Game game, AnimObject window, Item item) {
            // Only a visible anim showing this exact item counts. First throws if there is none,
            // which fails the test instead of clicking the wrong place.
            AnimObject anim = window.listChildren(true).First(a => a is ItemAnim && ((ItemAnim) a).getItem() == item && a.isVisible());
            // Clicks the anim's centre. For example, an anim at 400,300 sized 64x64 is clicked at
            // 432 332, and then 10 frames pass for the window to react.
            game.run("click " + (anim.getScreenX() + anim.getWidth() / 2) + " " + (anim.getScreenY() + anim.getHeight() / 2), "frames 10");
        }

        /// <summary>Clicks the town button in the given slot (see TownWindow.SERVICES).</summary>
        private static void service(Game game, int slot) {
            // The buttons sit at x 260, 50 pixels apart: slot 0 is at y 268, slot 2 (repair) at
            // 368 and slot 7 (shrine) at 618.
            game.run("click 260 " + (268 + slot * 50), "frames 30");
        }

        private static int gold() {
            return Singletons.player.getItemArray().getCombinedGoldCoins();
        }

        [Fact]
        public void BuyingAnItemMovesItsPriceFromTheHerosGoldToTheMerchantAndTheItemIntoTheInventory() {
            using (Game game = new Game()) {
                toTown(game);
                Singletons.player.getItemArray().addGoldCoins(500);
                service(game, 0);
                ItemArray merchant = Singletons.lootWindow.getItemArray();
                Assert.Same(Singletons.getMerchandise(Merchant.Weaponsmith), merchant);
                // Takes the first ware the hero can pay for after the 500 added coins. First
                // throws if nothing is that cheap.
                Item item = Enumerable.Range(0, merchant.getItemCount()).Select(i => merchant.getItem(i)).First(i => i.getTradeCost() <= gold());
                // The price, the gold and the spent-gold statistic are read before the click, so
                // each can be compared afterwards by exactly the price.
                int price = item.getTradeCost(), before = gold(), spent = Statistics.get(Statistic.GOLD_SPENT);

                click(game, Singletons.lootWindow, item);

                Assert.Equal(before - price, gold());
                Assert.Equal(spent + price, Statistics.get(Statistic.GOLD_SPENT));
                Assert.False(merchant.contains(item));
                Assert.True(Singletons.player.getItemArray().contains(item));
                Assert.Contains("for " + price + " gold coins.", game.screen());
                Assert.Equal("" + gold(), ((TextAnim) Singletons.townWindow.findChild("GoldCoinsText")).getText());
            }
        }

        [Fact]
        public void BuyingWithoutEnoughGoldChangesNothing() {
            using (Game game = new Game()) {
                toTown(game);
                // Removing all the coins leaves 0, so the click must leave the gold, the statistic
                // and both item lists as they were.
                Singletons.player.getItemArray().removeGoldCoins(gold());
                service(game, 0);
                ItemArray merchant = Singletons.lootWindow.getItemArray();
                Item item = merchant.getItem(0);
                int count = merchant.getItemCount(), spent = Statistics.get(Statistic.GOLD_SPENT);

                click(game, Singletons.lootWindow, item);

                Assert.Equal(0, gold());
                Assert.Equal(spent, Statistics.get(Statistic.GOLD_SPENT));
                Assert.True(merchant.contains(item));
                // The count check shows the item was neither removed nor duplicated by the refused
                // purchase.
                Assert.Equal(count, merchant.getItemCount());
                Assert.False(Singletons.player.getItemArray().contains(item));
                Assert.Contains("You can't afford to buy", game.screen());
            }
        }

        [Fact]
        public void AWornRingOfFamiliarIsNotSold() {
            using (Game game = new Game()) {
                toTown(game);
                Item ring = Item.createItem("Ring of Familiar", true);
                Singletons.player.setEquippedItem(Equipment.RING_1, ring);

                // sellItem returns false for the worn ring, and the ring slot still holds the same
                // object.
                Assert.False(Singletons.inventoryWindow.sellItem(ring));
                Assert.Same(ring, Singletons.player.getEquippedItem(Equipment.RING_1));
            }
        }

        [Fact]
        public void ARepairRestoresAnItemsDurabilityForItsPrice() {
            using (Game game = new Game()) {
                toTown(game);
                Singletons.player.getItemArray().addGoldCoins(200);
                service(game, 2);
                Assert.Equal(InventoryMode.Repair, Singletons.inventoryWindow.getMode());
                Item weapon = Singletons.inventoryWindow.listChildren(true).OfType<ItemAnim>().Select(a => a.getItem()).First(i => i is Weapon);
                // The weapon is damaged before its price is read, and the test requires that price
                // to be above 0.
                weapon.setDamaged(true);
                int price = weapon.getRepairCost(), before = gold();
                Assert.True(price > 0);

                click(game, Singletons.inventoryWindow, weapon);

                Assert.False(weapon.isDamaged());
                Assert.Equal(before - price, gold());
                Assert.Contains("is repaired for " + price + " gold coins.", game.screen());
            }
        }

        [Fact]
        public void TheShrineCuresAPoisonOnlyWhenTheDonationIsPressed() {
            using (Game game = new Game()) {
                toTown(game);
                // Adds a deadly poison with the values 50 and 1; the cost comment below depends on
                // that 50 falling in the 30 to 59 turn range.
                Singletons.player.getEffects().addEffect(Effects.DEADLY_POISON, 50, 1, null);
                int before = gold();
                service(game, 7);
                // Opening the shrine gives its donate button the focus, which must not donate
                Assert.NotNull(Singletons.player.getEffects().findEffect(Effects.DEADLY_POISON));
                Assert.Equal(before, gold());
                AnimObject donate = Singletons.townWindow.getTempleWindow().findChild("DonateButton");
                // The 120,24 offset puts the click inside the donate button rather than on its
                // corner.
                game.run("click " + (donate.getScreenX() + 120) + " " + (donate.getScreenY() + 24), "frames 10");
                Assert.Null(Singletons.player.getEffects().findEffect(Effects.DEADLY_POISON));
                // A poison costs 12, times 1.2 for power level 1, for a duration of 30 to 59 turns
                Assert.Equal(before - 14, gold());
                Assert.Contains("Shrine of Fubar thanks you", game.screen());
            }
        }

        [Fact]
        public void WithoutTheDlcTheStashStaysHidden() {
            using (Game game = new Game()) {
                toTown(game, () => Achievements.setCompleted(Heritage.CRAFTALICIOUS, true, false));
                // With no DLC installed the stash flag stays false even though the heritage was
                // set before reaching town.
                Assert.False(Singletons.THE_HOARD);
                Assert.DoesNotContain("StashIcon", game.screen());
                // The Throw key opens the stash where it is allowed
                game.run("key F", "frames 10");
                Assert.NotEqual(InventoryMode.Fetch, Singletons.inventoryWindow.getMode());
                Assert.DoesNotContain("Stash box 1", game.screen());
            }
        }

        [Fact]
        public void WhenATestSetsTheDlcTheStashKeepsAnItemAndGivesItBack() {
            // The DLC is added before the Game is created, so the game sees it when it sets
            // Singletons.THE_HOARD.
            SteamApps.installedDlc.Add(THE_HOARD_DLC);
            try {
                using (Game game = new Game()) {
                    toTown(game, () => Achievements.setCompleted(Heritage.CRAFTALICIOUS, true, false));
                    Assert.True(Singletons.THE_HOARD);
                    AnimObject icon = Singletons.townWindow.findChild("StashIcon");
                    Assert.True(icon.isVisible());
                    game.run("click " + (icon.getScreenX() + icon.getWidth() / 2) + " " + (icon.getScreenY() + icon.getHeight() / 2), "frames 30");
                    Assert.Contains("Stash box 1", game.screen());
                    Assert.Equal(InventoryMode.Fetch, Singletons.inventoryWindow.getMode());

                    // Stashing is a Ctrl-click (the driver holds no keys), so it is called as the click does
                    Item food = Singletons.player.getItemArray().getFirstItem("Food Ration");
                    // Tab switches the inventory from Fetch to Stash mode, which stashItem needs.
                    game.run("key Tab", "frames 5");
                    Assert.Equal(InventoryMode.Stash, Singletons.inventoryWindow.getMode());
                    Assert.True(Singletons.inventoryWindow.stashItem(food));
                    Assert.True(Singletons.getStashBox(StashBox.StashBox1).contains(food));
                    Assert.False(Singletons.player.getItemArray().contains(food));

                    // Tab switches back from Stash mode, so clicking the food in the loot window
                    // fetches it from the box.
                    game.run("key Tab", "frames 5");
                    click(game, Singletons.lootWindow, food);
                    Assert.True(Singletons.player.getItemArray().contains(food));
                    Assert.False(Singletons.getStashBox(StashBox.StashBox1).contains(food));
                    Assert.Contains("You fetch", game.screen());
                }
            } finally {
                // Removing the DLC and clearing the static flag keeps later tests from seeing the
                // stash.
                SteamApps.installedDlc.Remove(THE_HOARD_DLC);
                Singletons.THE_HOARD = false;
            }
        }
    }
}
