/*
 * Checks stackable weapons: throwing one from a stack, stack sizes per prefab, merging with
 * durability, torch wear, refusing to switch stacking off, splitting when it is off, and relog and
 * upgrade behaviour. The constructor turns StackableWeapons on and melee off before every test.
 * Dispose unequips and clears the inventory before resetting, because stacks still held would
 * block switching stacking off. At reads row 0 of the inventory, and regexes count the matching
 * lines in the output.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class StackTests : IDisposable
    {
        /// <summary>
        /// Colours printed for the amount text and hotkey: yellow on a weapon stack, white on an
        /// ordinary stack such as stones.
        /// </summary>
        private const string Yellow = "RGBA(1.000, 0.922, 0.016, 1.000)";
        private const string White = "RGBA(1.000, 1.000, 1.000, 1.000)";
        private readonly GameFixture game;

        public StackTests(GameFixture game)
        {
            this.game = game;
            game.Reset("General", "StackableWeapons", true, "General", "MeleeAttack", false);
        }

        /// <summary>Empties the inventory first: stacks left over would refuse switching stacking off.</summary>
        public void Dispose()
        {
            // Unequips from a copy of the list, then clears the live list.
            foreach (ItemDrop.ItemData item in Inventory.GetAllItems().ToList()) game.Player.UnequipItem(item, false);
            Inventory.GetAllItems().Clear();
            game.Reset();
        }

        private Inventory Inventory => game.Player.GetInventory();

        private ItemDrop.ItemData At(int x) => Inventory.GetItemAt(x, 0);

        [Fact]
        public void ThrowFromAStackTakesOneAndRefillsTheRest()
        {
            game.Run("give AxeBronze 3", "equip AxeBronze");
            // Wear is set on the whole stack of three. After one is thrown, the two left show 100,
            // and exactly one clone with stack 1 is in the world.
            At(0).m_durability = 40f;
            string output = game.Run("inv", "attack", "wait 2", "inv", "world");
            Assert.Contains($"AxeBronze 3/3 durability 40/100 quality 1 slot (0, 0) equipped amount text 3/3 {Yellow} hotkey {Yellow}", output);
            Assert.Contains("AxeBronze 2/3 durability 100/100 quality 1 slot (0, 0) equipped", output);
            Assert.Single(Regex.Matches(output, @"AxeBronze\(Clone\) pos .* stack 1"));
        }

        [Theory]
        [InlineData("AxeBronze", 3, "3/3")]
        [InlineData("SpearBronze", 5, "5/5")]
        [InlineData("KnifeFlint", 10, "10/10")]
        [InlineData("Club", 3, "3/3")]
        [InlineData("MaceBronze", 3, "3/3")]
        [InlineData("Torch", 5, "5/5")]
        [InlineData("KnifeButcher", 2, "1/1")]
        [InlineData("Stone", 30, "30/50")]
        public void StackSizesFollowTheTableAndSkipExcludedAndEverydayItems(string prefab, int count, string stack)
        {
            string output = game.Run($"give {prefab} {count}", "inv");
            // Every slot must show the expected stack text. For example, two butcher knives fill
            // two 1/1 slots, while 30 stones share one 30/50 slot.
            Assert.Equal(Inventory.GetAllItems().Count, Regex.Matches(output, $"{prefab} {stack} ").Count);
        }

        [Theory]
        [InlineData("move AxeBronze 0 0", 40f)]
        [InlineData("pickup", 40f)]
        [InlineData("move AxeBronze 0 0", 0f)]
        [InlineData("pickup", 0f)]
        public void MergingKeepsTheLowerDurabilityAndBrokenNeverJoinsWhole(string merge, float durability)
        {
            // Four axes stack as 3 and 1, so throwing from slot 0 leaves 2 there and 1 in slot 1.
            game.Run("give AxeBronze 4", "equip AxeBronze", "attack", "wait 2");
            At(0).m_durability = durability;
            if (merge == "pickup")
            {
                // Slot 0 (2 worn) goes to the ground and comes back onto slot 1 (1 whole).
                game.Run("drop AxeBronze");
            }
            string output = game.Run(merge, "inv");
            // Merging 2 worn with 1 whole gives 3/3 at the lower durability, for example 40. At 0
            // the broken pair stays apart from the whole one.
            if (durability > 0f)
            {
                Assert.Contains($"AxeBronze 3/3 durability {durability}/100", output);
                Assert.Single(Inventory.GetAllItems());
            }
            else
            {
                Assert.Contains("AxeBronze 2/3 durability 0/100", output);
                Assert.Contains("AxeBronze 1/3 durability 100/100", output);
            }
        }

        [Fact]
        public void AStackedTorchBreaksOneAtATime()
        {
            // About 20.5 s burns out one of three torches. There is exactly one "Torch broke"
            // line, and the next torch starts near 19.x of 20.
            string output = game.Run("give Torch 3", "equip Torch", "wait 20.5", "inv");
            Assert.Single(Regex.Matches(output, "Torch broke"));
            Assert.Matches(@"Torch 2/5 durability 19\.\d/20 quality 1 slot \(0, 0\) equipped", output);
        }

        [Fact]
        public void SwitchingOffIsRefusedWhileAStackHoldsMoreThanOne()
        {
            // Two axes in one stack make the console refuse the change, so the setting and the
            // stack both stay.
            string output = game.Run("give AxeBronze 2", "/maxaxe stackableweapons=false", "inv");
            Assert.Contains("Unstack weapons before disabling StackableWeapons", output);
            Assert.Equal(true, game.Setting("General", "StackableWeapons").BoxedValue);
            Assert.Contains("AxeBronze 2/3", output);
        }

        [Fact]
        public void OffSplitsArrivingStacksOnePerSlotAndNeverMerges()
        {
            // The stack of three is dropped before stacking is switched off, so the pickup shows
            // arriving stacks being split.
            game.Run("give AxeBronze 3", "give Stone 3", "drop AxeBronze", "/maxaxe stackableweapons=false");
            Assert.Equal(false, game.Setting("General", "StackableWeapons").BoxedValue);
            // Moving one axe onto another must report "Not moved" instead of merging them.
            string output = game.Run("pickup", "inv", "world", "move AxeBronze 2 0");
            Assert.Contains("Nothing picked up", game.Run("pickup"));
            Assert.Equal(3, Regex.Matches(output, @"AxeBronze 1/1 durability 100/100").Count);
            Assert.DoesNotContain("AxeBronze(Clone)", output);
            Assert.Contains($"Stone 3/50 durability 100/100 quality 1 slot (1, 0) amount text 3/50 {White} hotkey {White}", output);
            Assert.Contains("Not moved", output);
        }

        [Fact]
        public void StacksSurviveRelogAndCannotBeUpgraded()
        {
            // Stacks keep their counts across the relog, and the upgrade craft button is off with
            // its reason shown.
            string output = game.Run("give AxeBronze 2", "give SpearBronze 4", "relog", "inv", "upgrade AxeBronze");
            Assert.Contains("AxeBronze 2/3 durability 100/100", output);
            Assert.Contains("SpearBronze 4/5 durability 100/100", output);
            Assert.Contains("Craft button: off, \"Item must be unstacked\", tooltip \"Item must be unstacked\"", output);
        }
    }
}
