/*
 * Covers shield throwing on its own key, underhand versus overhand shield throws, Mjolnir-mode
 * hammer returns and the in-flight rotation of thrown axes and clubs. Tests inspect live Unity
 * objects as well as command output. Flying finds the one projectile cloned from a prefab, and
 * Animation reads the last trigger the player's animator received. ArmWithShield sets the style
 * variant on the inventory item before equipping, so the variant can be followed onto the held and
 * thrown instances.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class ShieldAndHammerTests
    {
        private readonly GameFixture game;

        public ShieldAndHammerTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>
        /// Single fails if there are zero or several clones, so exactly one must be in flight when
        /// this is called.
        /// </summary>
        private static Projectile Flying(string prefab) =>
            Object.FindObjectsOfType<Projectile>().Single(p => p.name == prefab + "(Clone)");

        private string Animation => game.Player.GetComponentInChildren<Animator>().LastTrigger;

        /// <summary>Gives an axe and a wooden shield of the given style and equips both.</summary>
        private void ArmWithShield(int variant = 0)
        {
            game.Run("give ShieldWood", "give AxeBronze", "equip AxeBronze");
            // Set on the inventory item before the shield is equipped, so the equip picks up the
            // variant.
            game.Player.GetInventory().GetAllItems().Single(i => i.m_dropPrefab.name == "ShieldWood").m_variant = variant;
            game.Run("equip ShieldWood");
        }

        [Fact]
        public void ThrowShieldKeyThrowsSpinningStyledShieldAndReequipsTheAxe()
        {
            game.Reset();
            ArmWithShield(2);
            game.Run("key G");
            // Right after the key press the shield is in the right hand with style 2, before it is
            // released.
            Assert.Equal(2, game.Player.GetComponent<VisEquipment>().GetRightItemInstance().GetComponentInChildren<ItemStyle>().m_variant);
            game.Run("wait 0.1");
            Projectile shield = Flying("ShieldWood");
            Transform attach = shield.transform.Find("attach");
            Assert.Equal(2, attach.GetComponent<ItemStyle>().m_variant);
            // An overhand throw tilts the shield 15 degrees about z, checked to one decimal place.
            Assert.Equal(15f, shield.transform.eulerAngles.z, 1);
            Quaternion rotation = shield.transform.rotation, spin = attach.localRotation;
            game.Run("wait 0.1");
            // Over the next 0.1 s the body keeps its rotation, while the attach child alone turns
            // by -72 degrees about its up axis.
            Assert.True(Quaternion.Angle(shield.transform.rotation, rotation) < 0.01f);
            Assert.True(Quaternion.Angle(attach.localRotation, Quaternion.AngleAxis(-72f, Vector3.up) * spin) < 0.1f);

            // After landing, the axe is back in the right hand and the shield lies in the world
            // with the finder ping.
            string after = game.Run("wait 5", "inv", "world");
            Assert.Contains("Right hand AxeBronze, left hand empty", after);
            Assert.Contains("ShieldWood(Clone) pos", after);
            Assert.Contains("vfx_WishbonePing(Clone)", after);
        }

        [Fact]
        public void SpearMeleeLeavesTheShieldAndAxeThrowsTheirOwnAttacks()
        {
            game.Reset();
            game.Run("give SpearBronze", "give KnifeFlint", "give ShieldWood", "give AxeBronze", "spawn Greyling 1.5",
                "equip SpearBronze", "attack", "wait 1", "relog", "equip KnifeFlint", "equip ShieldWood", "key G", "wait 2", "pickup");
            string inv = game.Run("inv");
            // Exactly one ShieldWood line must exist after the spear melee, the relog and the
            // shield throw, and that shield is back in the left hand.
            Assert.Single(inv.Split('\n'), l => l.StartsWith("ShieldWood "));
            Assert.Contains("left hand ShieldWood", inv);

            game.Set("General", "MeleeAttack", false);
            game.Run("equip AxeBronze", "attack", "wait 0.5");
            // With melee off, the axe's own attack throws it, so no AxeBronze line remains.
            Assert.DoesNotContain("AxeBronze ", game.Run("inv"));
        }

        [Fact]
        public void OverhandThrowAfterAnUnderhandOneUsesTheSpearAnimationAgain()
        {
            game.Reset("General", "UnderhandShield", true);
            ArmWithShield();
            game.Run("key G");
            // An underhand throw uses mace_secondary and a 290 degree z tilt. The later overhand
            // throw must go back to spear_throw and 15 degrees, so the underhand choice does not
            // stick.
            Assert.Equal("mace_secondary", Animation);
            game.Run("wait 0.1");
            Assert.Equal(290f, Flying("ShieldWood").transform.eulerAngles.z, 1);

            // Wait, pick up and settle so the shield is back before the second throw.
            game.Run("wait 5", "pickup", "wait 1");
            game.Set("General", "UnderhandShield", false);
            game.Run("key G");
            Assert.Equal("spear_throw", Animation);
            game.Run("wait 0.1");
            Assert.Equal(15f, Flying("ShieldWood").transform.eulerAngles.z, 1);
        }

        [Theory]
        [InlineData(true, "left hand ShieldWood")]
        [InlineData(false, "left hand empty")]
        public void PickedUpShieldIsEquippedOnlyWithAutoEquipShields(bool autoEquip, string hands)
        {
            game.Reset("General", "AutoEquipShields", autoEquip);
            ArmWithShield();
            string inv = game.Run("key G", "wait 5", "pickup", "wait 1", "inv");
            // The shield always returns to the inventory. Only AutoEquipShields decides whether it
            // goes back into the left hand.
            Assert.Contains("ShieldWood 1/1", inv);
            Assert.Contains(hands, inv);
        }

        [Fact]
        public void ThrowShieldKeyDoesNothingWithShieldsDisabled()
        {
            game.Reset("General", "EnableShields", false);
            ArmWithShield();
            // With shields off, the key neither moves the shield nor creates a thrown one.
            string output = game.Run("key G", "wait 1", "inv", "world");
            Assert.Contains("Right hand AxeBronze, left hand ShieldWood", output);
            Assert.DoesNotContain("ShieldWood(Clone) pos", output);
        }

        [Fact]
        public void MjolnirModeHammerFliesBackAndIsCaughtWithNoAttackMeanwhile()
        {
            game.Reset("General", "MeleeAttack", false, "General", "MjolnirMode", true);
            // At 1.7 s the mace is expected to exist as an item drop in the world, on its way
            // back.
            game.Run("give MaceSilver", "give AxeBronze", "equip MaceSilver", "attack", "wait 1.7");
            ItemDrop mace = Object.FindObjectsOfType<ItemDrop>().Single(d => d.name == "MaceSilver(Clone)");
            Vector3 from = mace.transform.position;
            Assert.Contains("Right hand empty", game.Run("wait 0.1", "inv"));
            // Back towards the hand at the attack's own speed (25) each physics step.
            Assert.Equal(2.5f, Vector3.Distance(from, mace.transform.position), 1);
            Assert.True(mace.transform.position.z < from.z);

            // While the hammer is away, the axe's secondary attack is refused.
            Assert.Contains("No secondary attack", game.Run("equip AxeBronze", "attack"));
            string after = game.Run("wait 3", "inv", "world");
            // After the catch the mace is in hand and no clone is left in the world.
            Assert.Contains("Right hand MaceSilver", after);
            Assert.DoesNotContain("MaceSilver(Clone)", after);
        }

        [Fact]
        public void WithoutMjolnirModeTheHammerLandsWithAFinder()
        {
            game.Reset("General", "MeleeAttack", false);
            string after = game.Run("give MaceSilver", "equip MaceSilver", "attack", "wait 5", "inv", "world");
            Assert.Contains("Right hand empty", after);
            Assert.Contains("MaceSilver(Clone) pos", after);
            Assert.Contains("vfx_WishbonePing(Clone)", after);
        }

        [Theory]
        [InlineData("AxeBronze", -45f)]
        [InlineData("Club", -30f)]
        public void ThrownAxesAndClubsFlyAtTheirRotationOffsets(string prefab, float pitch)
        {
            game.Reset("General", "MeleeAttack", false);
            game.Run("give " + prefab, "equip " + prefab, "attack", "wait 0.2");
            Projectile weapon = Flying(prefab);
            // The expected rotation looks along the velocity, then applies the pitch offset (-45
            // for axes, -30 for clubs) and a -90 degree roll.
            Quaternion expected = Quaternion.LookRotation(weapon.GetVelocity()) * Quaternion.Euler(pitch, 0f, -90f);
            Assert.True(Quaternion.Angle(weapon.transform.rotation, expected) < 0.1f);
        }
    }
}
