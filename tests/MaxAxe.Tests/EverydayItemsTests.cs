/*
 * Drives the shared game fixture with console-style commands to check that stones, eggs, wisps,
 * eitr and tankards work as thrown weapons, that group settings control equipping them, and that
 * the HUD throwing status follows the held item. Each test starts with ThrowMode, which resets the
 * fixture and switches MeleeAttack off so the secondary attack throws. Assertions read the text
 * that Run returns from commands such as world, inv and hud. The Game collection shares one
 * fixture across all test classes, so every test resets it before use.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    /// <summary>Everyday items as weapons and the throwing status on the HUD.</summary>
    [Collection("Game")]
    public class EverydayItemsTests
    {
        /// <summary>
        /// Shared fixture injected by xUnit. Its world and settings carry over between tests, which
        /// is why each test resets first.
        /// </summary>
        private readonly GameFixture game;

        public EverydayItemsTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Resets with the caller's section, key, value triples and only then switches MeleeAttack
        /// off. A caller therefore cannot leave melee on, and HudFlashes passes its own triple
        /// through here.
        /// </summary>
        private void ThrowMode(params object[] settings)
        {
            game.Reset(settings);
            game.Set("General", "MeleeAttack", false);
        }

        [Fact]
        public void StoneIsHeldSmallThrownAndGoneOnHit()
        {
            ThrowMode();
            string held = game.Run("give Stone 5", "equip Stone", "world");
            var stone = game.Player.GetRightItem();
            Assert.Equal(ItemDrop.ItemData.ItemType.OneHandedWeapon, stone.m_shared.m_itemType);
            Assert.Equal(Skills.SkillType.Clubs, stone.m_shared.m_skillType);
            // The held stone must sit on its attach object at a quarter scale, which pins down the
            // small grip pose.
            Assert.Contains("attach(Clone) pos (-0.01, -0.05, 0.02) rot (0.00, 0.00, 0.00) scale (0.25, 0.25, 0.25)", held);

            // One stone of the five is thrown. No autopickup line and 4/50 left mean it is used up
            // on the hit rather than landing back in the inventory.
            string thrown = game.Run("attack", "wait 3", "world", "inv");
            Assert.Contains("Secondary attack started", thrown);
            Assert.Contains("sfx_club_hit(Clone)", thrown);
            Assert.DoesNotContain("item autopickup", thrown);
            Assert.Contains("Stone 4/50", thrown);
        }

        [Fact]
        public void EggSplashesAtScaleOneHundredth()
        {
            ThrowMode();
            string output = game.Run("spawn Greyling 5", "give ChickenEgg", "equip ChickenEgg", "attack", "wait 1", "world");
            Assert.Contains("Greyling took", output);
            // Matched by regex because position and rotation change from run to run. Only the 0.01
            // scale is fixed.
            Assert.Matches(@"fx_egg_splash\(Clone\) pos \S+ \S+ \S+ rot \S+ \S+ \S+ scale \(0\.01, 0\.01, 0\.01\)", output);
        }

        [Theory]
        [InlineData("Wisp", "fire N frost N lightning N poison 0 spirit N", "vfx_frostarrow_hit(Clone)")]
        [InlineData("Eitr", "fire N frost N lightning N poison N spirit 0", "fx_radiation_hit(Clone)")]
        public void MagicItemsHitWithElementalDamage(string prefab, string damages, string effect)
        {
            ThrowMode();
            string output = game.Run("spawn Greyling 5", $"give {prefab}", $"equip {prefab}", "attack", "wait 1", "world");
            // Each N becomes a pattern for a nonzero number. For Wisp this means nonzero fire,
            // frost, lightning and spirit, exactly zero poison, and zero for every physical type.
            Assert.Matches(@"took [\d.]+ damage \(blunt 0 slash 0 pierce 0 chop 0 " + damages.Replace("N", @"(?!0 )[\d.]+"), output);
            Assert.Contains(effect, output);
        }

        [Fact]
        public void WispThrowLeavesTheClubsMeleeHitEffectsAlone()
        {
            ThrowMode();
            string thrown = game.Run("give Club", "give Wisp", "spawn Greyling 1.5", "equip Wisp", "attack", "wait 2", "world");
            game.Set("General", "MeleeAttack", true);
            string melee = game.Run("equip Club", "attack", "wait 1", "world");
            // Counts output lines that start with an effect name. For example, 3 camshake lines
            // after the throw means 4 are expected after the melee hit.
            int Count(string text, string effect) => text.Split('\n').Count(l => l.StartsWith(effect));
            // The melee hit must add exactly one camshake and no frost hit to the throw's counts,
            // so the wisp's hit effects have not been put onto the club.
            Assert.Equal(Count(thrown, "fx_hit_camshake(Clone)") + 1, Count(melee, "fx_hit_camshake(Clone)"));
            Assert.Equal(Count(thrown, "vfx_frostarrow_hit(Clone)"), Count(melee, "vfx_frostarrow_hit(Clone)"));
        }

        [Fact]
        public void TankardIsThrownThenBackToDrinking()
        {
            ThrowMode();
            GameObject prefab = ObjectDB.instance.GetItemPrefab("Tankard");
            var shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared;
            // Captured before the throw so that Assert.Same can prove m_startEffect still holds
            // the very same instance afterwards.
            EffectList drink = shared.m_startEffect;
            string output = game.Run("spawn Greyling 5", "give Tankard", "equip Tankard", "attack", "wait 1", "world");
            Assert.Contains("Secondary attack started", output);
            Assert.Contains("Greyling took", output);
            Assert.DoesNotContain("sfx_tankard_drink", output);
            // Checked after the throw: the tankard must keep its drinking ammo type and start
            // effect.
            Assert.Equal("mead", shared.m_ammoType);
            Assert.Same(drink, shared.m_startEffect);
        }

        [Theory]
        [InlineData("WeaponStones", "Stone")]
        [InlineData("WeaponWisps", "Wisp")]
        [InlineData("WeaponEitr", "Eitr")]
        [InlineData("WeaponEggs", "ChickenEgg")]
        public void GroupSettingRulesEquipAndSwitchingOffUnequips(string setting, string prefab)
        {
            ThrowMode();
            Assert.Contains($"Equipped {prefab}", game.Run($"give {prefab} 2", $"equip {prefab}"));
            // Turning the group setting off must unequip the held item immediately and then refuse
            // any new equip.
            game.Set("General", setting, false);
            Assert.Null(game.Player.GetRightItem());
            Assert.Contains($"Cannot equip {prefab}", game.Run($"equip {prefab}"));
        }

        [Fact]
        public void HolsteredStoneIsNotShownOnTheBack()
        {
            ThrowMode();
            string output = game.Run("give Stone 2", "equip Stone", "holster", "world");
            // Takes the first line after the BackMelee line, which is the attach object listed
            // under it, and requires it to be inactive.
            string back = output.Split('\n').SkipWhile(l => !l.Contains("BackMelee")).Skip(1).First();
            Assert.Contains("attach(Clone)", back);
            Assert.Contains("inactive", back);
        }

        [Fact]
        public void HudShowsThrowingWithTheWeaponsIcon()
        {
            ThrowMode();
            Assert.Contains("HUD Throwing icon icon_Stone steady", game.Run("give Stone 2", "equip Stone", "hud"));
        }

        [Theory]
        [InlineData("KnifeButcher", "EnableKnives", true)]
        [InlineData("Battleaxe", "AllowTwoHandedWeapons", false)]
        [InlineData("AxeBronze", "EnableAxes", false)]
        public void HudFlashesWhenTheWeaponCannotBeThrown(string prefab, string key, bool value)
        {
            // Each case sets one General setting, and the equipped weapon's icon must then flash
            // instead of staying steady.
            ThrowMode("General", key, value);
            Assert.Contains($"HUD Throwing icon icon_{prefab} flashing", game.Run($"give {prefab}", $"equip {prefab}", "hud"));
        }

        [Fact]
        public void HudShowsTheUnarmedIconWithEmptyHands()
        {
            ThrowMode();
            Assert.Contains("HUD Throwing icon icon_skill_Unarmed steady", game.Run("hud"));
        }

        [Theory]
        [InlineData("MeleeAttack", true)]
        [InlineData("ThrowingStatus", false)]
        public void HudHasNoThrowingStatusInMeleeModeOrWhenOff(string key, bool value)
        {
            ThrowMode();
            // Applied after ThrowMode, so MeleeAttack true here overrides the throwing mode that
            // ThrowMode set.
            game.Set("General", key, value);
            Assert.Contains("HUD empty", game.Run("give Stone 2", "equip Stone", "hud"));
        }
    }
}
