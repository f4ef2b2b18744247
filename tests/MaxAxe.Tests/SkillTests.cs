/*
 * Checks the optional throwing skill. It is found by its description, rises on thrown hits against
 * enemies, disappears and returns with its setting, and blends into hit level, speed and spread.
 * Levels are moved with RaiseSkill by the difference to the target level. Dispose resets the
 * fixture after every test so changed settings do not leak into other classes, and each test puts
 * skill levels back itself.
 */
using System;
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace MaxAxe.Tests
{
    [Collection("Game")]
    public class SkillTests : IDisposable
    {
        private readonly GameFixture game;

        public SkillTests(GameFixture game)
        {
            this.game = game;
        }

        public void Dispose() => game.Reset();

        private Skills Skills => game.Player.GetSkills();

        /// <summary>
        /// Looked up by description each time, so tests use whatever skill type was registered.
        /// </summary>
        private Skills.SkillType Throwing => Skills.m_skills.Single(d => d.m_description == "Skill throwing things.").m_skill;

        private float Level(Skills.SkillType type) => Skills.GetSkillLevel(type);

        /// <summary>Sets a skill's level (the stand-in adds step x factor, negative factors included).</summary>
        private void SetLevel(Skills.SkillType type, float level) => game.Player.RaiseSkill(type, level - Level(type));

        private void ThrowOn() => game.Reset("Skill", "UseThrowingSkill", true, "General", "MeleeAttack", false);

        private string ThrowAxe(float greylingDistance)
        {
            string text = game.Run("give AxeBronze", "equip AxeBronze");
            // A distance of zero skips the spawn, giving a throw with nothing to hit.
            if (greylingDistance > 0f) text += game.Run($"spawn Greyling {greylingDistance}");
            return text + game.Run("attack", "wait 1.5");
        }

        [Fact]
        public void ThrowingIsListedAndRisesOneStepPerThrownHitOnAnEnemy()
        {
            ThrowOn();
            Skills.SkillType throwing = Throwing;
            float level = Level(throwing);
            Assert.Contains($"Skill Throwing {level:0.##} \"Skill throwing things.\" icon icon_MaceSilver", game.Run("skills"));

            Assert.Contains("Greyling took", ThrowAxe(6f));
            // One hit on an enemy adds exactly one level. The later throw with no target must add
            // none.
            Assert.Equal(level + 1f, Level(throwing));

            ThrowOn();
            ThrowAxe(0f);
            Assert.Equal(level + 1f, Level(throwing));
            // Puts the level back to its start so other tests see it unchanged.
            SetLevel(throwing, level);
        }

        [Fact]
        public void SwitchingOffRemovesTheSkillAndHitsRaiseNothingSwitchingOnRestoresItsLevel()
        {
            ThrowOn();
            Skills.SkillType throwing = Throwing;
            SetLevel(throwing, 5f);

            game.Set("Skill", "UseThrowingSkill", false);
            Assert.DoesNotContain("Skill Throwing", game.Run("skills"));
            string hit = ThrowAxe(6f);
            Assert.Contains("Greyling took", hit);
            Assert.DoesNotContain("Exception", hit);

            game.Set("Skill", "UseThrowingSkill", true);
            // The level of 5 set before switching off is shown again, so it survives the skill
            // being hidden.
            Assert.Contains("Skill Throwing 5 \"Skill throwing things.\"", game.Run("skills"));
            SetLevel(throwing, 0f);
        }

        /// <summary>
        /// While the throw's helper is set, the weapon skill read for the hit is (axes + 2 x throwing) / 3
        /// (only with a throwing level); speed is 20 + 3 x throwing / 100 and the spread shrinks with
        /// the blended level (at most 3 x (1 - level / 100) degrees).
        /// </summary>
        [Theory]
        [InlineData(0f, 30f)]
        [InlineData(60f, 50f)]
        public void ThrowingLevelBlendsIntoTheWeaponSkillAndSpeedsAndSteadiesTheThrow(float throwingLevel, float hitLevel)
        {
            ThrowOn();
            Skills.SkillType throwing = Throwing;
            float axes = Level(Skills.SkillType.Axes);
            SetLevel(Skills.SkillType.Axes, 30f);
            SetLevel(throwing, throwingLevel);
            try
            {
                game.Run("give AxeBronze", "equip AxeBronze", "attack");
                Projectile projectile = null;
                // Polls up to 50 times at 0.02 s, about one second, until the projectile exists.
                for (int i = 0; i < 50 && projectile == null; i++)
                {
                    game.Run("wait 0.02");
                    projectile = UnityEngine.Object.FindObjectsOfType<Projectile>().FirstOrDefault();
                }
                Assert.NotNull(projectile);

                // Reads the private m_originalHitData field through Harmony's Traverse.
                HitData hitData = Traverse.Create(projectile).Field<HitData>("m_originalHitData").Value;
                Assert.Equal(hitLevel, hitData.m_skillLevel, 3);
                Vector3 vel = projectile.GetVelocity();
                Assert.InRange(vel.magnitude, 19.85f + 0.03f * throwingLevel, 20.05f + 0.03f * throwingLevel);
                // Horizontal angle away from +z. Its absolute value is compared with the spread
                // bound.
                float yaw = Mathf.Abs(Mathf.Atan2(vel.x, vel.z) * Mathf.Rad2Deg);
                Assert.InRange(yaw, 0f, 3f * (1f - hitLevel / 100f) + 0.01f);
                // Axes is still 30 after the throw, so the blend changes only the value read for
                // the hit, not the stored skill.
                Assert.Equal(30f, Level(Skills.SkillType.Axes));
            }
            finally
            {
                // Lets the projectile finish, then restores both levels even when an assertion
                // failed.
                game.Run("wait 2");
                SetLevel(throwing, 0f);
                SetLevel(Skills.SkillType.Axes, axes);
            }
        }
    }
}
