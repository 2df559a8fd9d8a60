/*
 * Checks that loading the plugin writes a config with one section per setting and the expected
 * defaults, and registers exactly the listed bodies, masters, skills, entity states, projectiles,
 * effects, expansion, orb, sound bank and name strings through ContentAddition. The second test
 * passes changed settings to Game.Load and follows them into prefab stats, the saved file and the
 * boss's skill slots and AI drivers.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using R2API;
using R2API.SoundAPI;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using Xunit;

namespace SVoidBarnacle.Tests
{
    public class LoadTests
    {
        /// <summary>
        /// Entries that are System.Type give their type name and all others are cast to a Unity
        /// Object for its name, so the array keeps registration order and Assert.Equal checks that
        /// order as well as the names.
        /// </summary>
        private static string[] Names(string kind) => ContentAddition.added[kind].Select(o => o is System.Type t ? t.Name : ((Object)o).name).ToArray();

        [Fact]
        public void LoadingWritesDefaultsAndRegistersTheContent()
        {
            Game.Load();

            string config = File.ReadAllText(Game.ConfigPath);
            // Reflection counts the static non-public ConfigEntry<T> fields on MainPlugin, and
            // each must match exactly one line starting with "[" in the file, so a setting field
            // that is never bound, or an extra section, breaks the equality.
            int settings = typeof(MainPlugin).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Count(f => f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(ConfigEntry<>));
            Assert.Equal(settings, config.Split('\n').Count(l => l.StartsWith("[")));
            // Carriage returns are stripped so the checks hold with either line ending; the blank
            // line after the header means no description line, unlike the stage count entry below,
            // which carries a "##" line.
            Assert.Contains("[Base Max HP]\n\nValue = 3000", config.Replace("\r", ""));
            Assert.Contains("[Size Scale]\n\nValue = 50, 50, 49", config.Replace("\r", ""));
            Assert.Contains("[Required Stage Clear Count for Portal Spawn]\n\n## Portal will spawn every loop after this many stages are completed.\nValue = 3", config.Replace("\r", ""));

            Assert.Equal(new[] { "SuperVoidBarnacleBody", "BeegInfestorBody", "VoidTowerBody" }, Names("Body"));
            Assert.Equal(new[] { "SuperVoidBarnacleMaster", "BeegInfestorMaster", "MiniBarnacleMaster", "VoidTowerMaster" }, Names("Master"));
            // Skill defs and families are only counted, not named.
            Assert.Equal(4, ContentAddition.added["SkillDef"].Count);
            Assert.Equal(4, ContentAddition.added["SkillFamily"].Count);
            Assert.Equal(new[] { "DeathState", "FixedInfest", "Secondary", "Utility", "Special", "CharacterMain" }, Names("EntityState"));
            Assert.Equal(new[] { "SBarnacleBossDeathProjectile", "VoidTowerDeathProjectile", "SBarnacleBossPrimaryProjectile", "MiniBarnacleProjectile", "SBarnacleBossAcidPoolProjectile" }, Names("Projectile"));
            Assert.Equal(new[] { "SBarnacleBossDeathEffect", "SBarnacleBossPrimaryMuzzleEffect", "SBarnacleBossOrbEffect", "SBarnacleBossSpawnEffect" }, Names("Effect"));
            Assert.Equal(new[] { "SBarnacleExpansionDef" }, Names("ExpansionDef"));
            Assert.Equal(new[] { "SBarnacleOrb" }, Names("Orb"));
            Assert.Single(SoundBanks.banks);
            Assert.Equal("Super Void Barnacle", Language.GetString("SUPERBARNACLE_NAME"));
            Assert.Equal("Void Tower", Language.GetString("VOIDTOWER_NAME"));
        }

        [Fact]
        public void ChangedSettingsReachTheNextStart()
        {
            // Each tuple is a setting name and the value to use for this load.
            Game.Load(("Base Max HP", "4500"), ("Void Tower Base Armor", "25"), ("Giant Homing Void Ball Projectile Speed", "20"), ("Enable SVB Homing Acid Pool Skill", "false"));

            Assert.Equal(4500f, MainPlugin.characterPrefab.GetComponent<CharacterBody>().baseMaxHealth);
            Assert.Equal(25f, MainPlugin.towerPrefab.GetComponent<CharacterBody>().baseArmor);
            Assert.Equal(20f, Prefabs.SBarnacleBossPrimaryProjectile.GetComponent<ProjectileSimple>().desiredForwardSpeed);
            // The changed value is also written back to the config file.
            Assert.Contains("[Base Max HP]\n\nValue = 4500", File.ReadAllText(Game.ConfigPath).Replace("\r", ""));

            SkillLocator skills = MainPlugin.characterPrefab.GetComponent<SkillLocator>();
            // With the acid pool skill disabled, the secondary slot is empty while the primary and
            // special slots stay filled.
            Assert.True(skills.primary && skills.special);
            Assert.False(skills.secondary);
            // Single also asserts there is exactly one primary driver, whose high-priority
            // follow-up points at the driver named SummonEggs.
            AISkillDriver primary = MainPlugin.master.GetComponents<AISkillDriver>().Single(d => d.skillSlot == SkillSlot.Primary);
            Assert.Equal("SummonEggs", primary.nextHighPriorityOverride.customName);
        }
    }
}
