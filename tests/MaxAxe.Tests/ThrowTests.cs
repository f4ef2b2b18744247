/*
 * Exercises the mod's throwing and secondary-attack behaviour by driving a shared game fixture
 * with text commands and checking the text it returns, the spawned Projectile objects and the
 * player's current attack. Each test resets the fixture with config entries given as section, key,
 * value triples, then runs commands such as give, equip, attack and wait, and reads world or
 * inventory dumps. Dispose resets again after every test so changed settings do not carry over,
 * and the "Game" collection keeps xUnit from running these tests in parallel on the one fixture.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class ThrowTests : IDisposable
    {
        private readonly GameFixture game;

        public ThrowTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Reset is called with no entries after each test, including those that changed a setting
        /// directly through game.Setting.
        /// </summary>
        public void Dispose() => game.Reset();

        private const string Sledge = "vfx_sledge_hit(Clone)";
        private const string Ping = "vfx_WishbonePing(Clone)";

        /// <summary>
        /// Escape makes "(Clone)" match literally instead of as a regex group, so each occurrence
        /// of the name counts once.
        /// </summary>
        private static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

        /// <summary>
        /// Single throws when no projectile or more than one carries the clone name, so the test
        /// fails unless the throw spawned exactly one.
        /// </summary>
        private static Projectile Flying(string name) => UnityEngine.Object.FindObjectsOfType<Projectile>().Single(p => p.name == name + "(Clone)");

        /// <summary>
        /// The attack in use is only reachable through the private field, so Harmony's Traverse
        /// reads it by name.
        /// </summary>
        private Attack CurrentAttack() => Traverse.Create(game.Player).Field("m_currentAttack").GetValue<Attack>();

        /// <summary>
        /// Prepends MeleeAttack=false to any extra triples; for example, ThrowMode("General",
        /// "AllowTwoHandedWeapons", true) resets with both entries.
        /// </summary>
        private void ThrowMode(params object[] more) => game.Reset(new object[] { "General", "MeleeAttack", false }.Concat(more).ToArray());

        [Fact]
        public void ThrowFliesWithTrailLeavesInventoryAndLandsWithFinder()
        {
            ThrowMode();
            // Pings already in the world are counted first, so the later checks compare against
            // this baseline.
            int pings = Count(game.Run("world"), Ping);
            game.Run("give AxeBronze 2", "give Club", "equip AxeBronze", "spawn Greyling 6", "wait 1", "attack", "wait 0.1");
            Projectile axe = Flying("AxeBronze");
            Assert.InRange(axe.GetVelocity().magnitude, 19.5f, 20.5f);
            Assert.Equal(6f, axe.m_gravity);
            Assert.NotNull(axe.transform.Find("trail(Clone)"));
            string landed = game.Run("wait 5", "world");
            Assert.Contains("Greyling took", landed);
            // The landed axe's line must show 0.00 as its second coordinate and be listed as an
            // active item.
            Assert.Matches(@"\nAxeBronze\(Clone\) pos \S+ 0\.00, [^\n]*active item", landed);
            Assert.Equal(pings + 2, Count(landed, Ping));
            // Two more seconds of waiting must add exactly one more ping.
            Assert.Equal(pings + 3, Count(game.Run("wait 2", "world"), Ping));
            string inv = game.Run("inv");
            // Of the two axes given, one stays in the inventory and in the right hand; picking up
            // the thrown one brings the count back to two.
            Assert.Equal(1, Count(inv, "AxeBronze 1/1"));
            Assert.Contains("Right hand AxeBronze", inv);
            Assert.Contains("Picked up", game.Run("pickup"));
            Assert.Equal(2, Count(game.Run("inv"), "AxeBronze 1/1"));
        }

        [Fact]
        public void SecondAttackWithinPointThreeSecondsIsDropped()
        {
            ThrowMode();
            // The second attack at 0.26 s is refused, and the one after a further 0.1 s (0.36 s in
            // total) starts.
            game.Run("give AxeBronze 3", "equip AxeBronze", "attack", "wait 0.26");
            Assert.Contains("Right hand AxeBronze", game.Run("inv"));
            Assert.Contains("No secondary attack", game.Run("attack"));
            Assert.Contains("Secondary attack started", game.Run("wait 0.1", "attack"));
        }

        [Theory]
        [InlineData("AxeBronze", false, "AxeBronze", null)]
        [InlineData("SpearBronze", false, "bronzespear_projectile", null)]
        [InlineData("Battleaxe", true, "Battleaxe", "swing_pickaxe")]
        [InlineData("THSwordKrom", false, null, "greatsword_secondary")]
        [InlineData("KnifeButcher", false, null, "knife_secondary")]
        public void BuilderFollowsSkillAndHandsRefusingTwoHandedAndExcluded(string prefab, bool twoHanded, string flying, string animation)
        {
            ThrowMode("General", "AllowTwoHandedWeapons", twoHanded);
            Assert.Contains("Secondary attack started", game.Run($"give {prefab}", $"equip {prefab}", "attack"));
            if (animation != null) Assert.Equal(animation, CurrentAttack().m_attackAnimation);
            else Assert.NotEqual("swing_pickaxe", CurrentAttack().m_attackAnimation);
            string world = game.Run("wait 0.2", "world");
            if (flying != null) Assert.Contains(flying + "(Clone)", world);
            else Assert.Contains("Right hand " + prefab, game.Run("inv"));
        }

        [Fact]
        public void MeleeSecondaryHitsWithBuiltAttackAndThrowsNothing()
        {
            game.Reset();
            game.Run("give Club", "equip Club", "spawn Greyling 1.5", "attack");
            Assert.Equal("mace_secondary", CurrentAttack().m_attackAnimation);
            Assert.Equal(2f, CurrentAttack().m_damageMultiplier);
            string world = game.Run("wait 1", "world");
            Assert.Contains("Greyling took", world);
            Assert.DoesNotContain("Club(Clone)", world);
            Assert.Contains("Right hand Club", game.Run("inv"));
        }

        [Theory]
        [InlineData("SwordBronze", true, "pierce")]
        [InlineData("KnifeFlint", false, "pierce")]
        [InlineData("Battleaxe", true, "blunt")]
        public void SecondaryDamageTypeFollowsSkill(string prefab, bool melee, string type)
        {
            game.Reset("General", "MeleeAttack", melee, "General", "AllowTwoHandedWeapons", true);
            string hit = game.Run($"give {prefab}", $"equip {prefab}", "spawn Greyling 1.5", "attack", "wait 1");
            // Captures the blunt, slash and pierce amounts from the hit report.
            Match m = Regex.Match(hit, @"\(blunt (\S+) slash (\S+) pierce (\S+) ");
            Assert.True(m.Success, hit);
            string[] types = { "blunt", "slash", "pierce" };
            // For type "blunt", group 1 must be non-zero while groups 2 and 3 must read "0".
            for (int i = 0; i < 3; i++) Assert.Equal(types[i] == type, m.Groups[i + 1].Value != "0");
        }

        [Fact]
        public void BetterDynamicsUseWeightGravityAndDrag()
        {
            ThrowMode();
            var mode = game.Setting("Throwing Dynamics", "ThrowingMode");
            // The setting's enum type is only known at runtime, so the value is parsed from its
            // name.
            mode.BoxedValue = Enum.Parse(mode.SettingType, "Better");
            game.Run("give AxeBronze", "equip AxeBronze", "attack", "wait 0.08");
            Projectile axe = Flying("AxeBronze");
            Assert.Equal(9.81f, axe.m_gravity);
            Assert.InRange(axe.GetVelocity().magnitude, 25.5f, 26f);
            game.Run("wait 0.5");
            // The speed starts between 25.5 and 26 and must fall to between 21 and 22.5 within
            // half a second.
            Assert.InRange(axe.GetVelocity().magnitude, 21f, 22.5f);
        }

        [Fact]
        public void ThrownTorchBurnsUntilOutThenGetsFinder()
        {
            ThrowMode();
            int pings = Count(game.Run("world"), Ping);
            game.Run("give Torch", "equip Torch", "attack", "wait 0.1");
            Assert.True(Flying("Torch").transform.Find("attach/equiped").gameObject.activeSelf);
            string lit = game.Run("wait 14", "world");
            // After 14 s the flame child is still active and no ping has appeared.
            Assert.Matches(@"\n    equiped [^\n]* active\n", lit);
            Assert.Equal(pings, Count(lit, Ping));
            string burntOut = game.Run("wait 14.5", "world");
            Assert.Matches(@"\n    equiped [^\n]* inactive\n", burntOut);
            // After 28.5 s the flame is inactive, and at least one new ping exists.
            Assert.True(Count(burntOut, Ping) > pings);
        }

        [Fact]
        public void SledgeAtgeirSecondaryPlaysWithoutSledgeEffectsThenRestoresThem()
        {
            game.Reset("General", "AllowTwoHandedWeapons", true);
            game.Run("give SledgeStagbreaker", "equip SledgeStagbreaker", "attack");
            Assert.Equal("atgeir_secondary", CurrentAttack().m_attackAnimation);
            int before = Count(game.Run("world"), Sledge);
            // No sledge hit effect may appear during the first, atgeir-style secondary.
            Assert.Equal(before, Count(game.Run("wait 1", "world"), Sledge));
            // The next attack is a plain one, and it must bring back exactly one sledge effect.
            Assert.True(game.Player.StartAttack(null, false));
            Assert.Equal(before + 1, Count(game.Run("wait 1", "world"), Sledge));
        }

        [Theory]
        [InlineData("AutoEquip", true, "MaceBronze", false)]
        [InlineData("AutoEquip", false, "empty", false)]
        [InlineData("AutoMelee", true, "MaceBronze", true)]
        public void BackupEquipsStrongestAndAutoMeleeSwitches(string key, bool value, string hand, bool melee)
        {
            ThrowMode("General", key, value);
            string run = game.Run("give Club", "give MaceBronze", "give AxeBronze", "equip AxeBronze", "attack", "wait 2", "inv");
            Assert.True(run.Contains("Right hand " + hand), run);
            // Only the AutoMelee case reports switching to the melee secondary; AutoEquip=false
            // leaves the hand empty.
            Assert.Equal(melee, run.Contains("Using Melee Secondary Attack"));
        }

        [Fact]
        public void ForceSimpleTrailGivesTrailRenderer()
        {
            ThrowMode("Utility", "ForceSimpleTrail", true);
            game.Run("give AxeBronze", "equip AxeBronze", "attack", "wait 0.1");
            Projectile axe = Flying("AxeBronze");
            Assert.NotNull(axe.GetComponent<TrailRenderer>());
            // The simple trail replaces the cloned trail object instead of adding to it.
            Assert.Null(axe.transform.Find("trail(Clone)"));
        }
    }
}
