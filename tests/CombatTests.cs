/*
 * Checks the combat behaviour of the boss barnacle, its mini barnacle and its infestor by driving
 * the simulated game through the Game and Host helpers. Each test calls Game.Load, which restarts
 * the host and writes the given config sections, then starts a run and spawns bodies from spawn
 * cards at fixed positions. Time moves forward by fixed steps through Host.Step, Host.Run or
 * Game.RunUntil. Results are read back by finding root objects and live bodies by prefab name, and
 * state machines by their custom names.
 */
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using Xunit;

namespace SVoidBarnacle.Tests
{
    public class CombatTests
    {
        [Fact]
        public void BossAndMiniBarnaclesFireTheirOwnProjectiles()
        {
            // The multiplier of 2 is checked against the shot's damage below, and the duration of
            // 12 against both projectiles' lifetimes.
            Game.Load(("Giant Homing Void Ball Projectile Damage Multiplier", "2"), ("Giant Homing Void Ball Projectile Duration", "12"));
            Game.StartRun(1);
            CharacterBody boss = Game.Spawn(Prefabs.SBarnacleSpawnCard, new Vector3(0f, 0f, 40f));
            CharacterBody player = Game.Player(0);

            // The charge effect must show within 1 second, before the shot itself is looked for.
            Assert.True(Game.RunUntil(() => Game.Spawned("SBarnacleBossPrimaryChargeEffect").Any(), 1f));
            Assert.True(Game.RunUntil(() => Game.Spawned("SBarnacleBossPrimaryProjectile").Any(), 5f));
            GameObject shot = Game.Spawned("SBarnacleBossPrimaryProjectile").Single();
            Assert.Single(Game.Spawned("SBarnacleBossPrimaryMuzzleEffect"));
            ProjectileSimple simple = shot.GetComponent<ProjectileSimple>();
            Assert.Equal((15f, 12f), (simple.desiredForwardSpeed, simple.lifetime));
            // With boss damage d, the shot carries 2 × d from the multiplier setting.
            Assert.Equal(boss.damage * 2f, shot.GetComponent<ProjectileDamage>().damage);
            // Unity's destroyed-object check makes this pass only if the shot is gone within 11
            // seconds, short of its 12 second lifetime, so it ended by striking something; the
            // next line confirms the player lost health.
            Assert.True(Game.RunUntil(() => !shot, 11f));
            Assert.True(player.healthComponent.health < player.healthComponent.fullHealth);

            CharacterSpawnCard plainCard = ScriptableObject.CreateInstance<CharacterSpawnCard>();
            // This card wraps the game's own void barnacle master, so the duration setting can be
            // shown to reach the mini barnacle's projectile while the plain barnacle still fires
            // its usual bullet.
            plainCard.prefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/VoidBarnacle/VoidBarnacleMaster.prefab").WaitForCompletion();
            Game.Spawn(Prefabs.MiniBarnacleSpawnCard, new Vector3(0f, 0f, 80f));
            Game.Spawn(plainCard, new Vector3(20f, 0f, 80f));
            Host.Run(2f);
            GameObject mini = Game.Spawned("MiniBarnacleProjectile").Single();
            Assert.Equal(12f, mini.GetComponent<ProjectileSimple>().lifetime);
            Assert.Single(Game.Spawned("VoidBarnacleBullet"));
        }

        [Fact]
        public void OrbsFlyToEachFoeInRangeAndDropPoolsAndInfestors()
        {
            Game.Load();
            Game.StartRun(2);
            CharacterBody boss = Game.Spawn(Prefabs.SBarnacleSpawnCard, Vector3.zero);
            // The test uses the skill itself, so the AI is taken away.
            Object.DestroyImmediate(boss.master.GetComponent<RoR2.CharacterAI.BaseAI>());
            EntityStateMachine weapon = Game.Machine(boss, "Weapon");
            CharacterBody near = Game.Player(0), far = Game.Player(1);
            // The far player is 400 units away, so only the near one should get an orb.
            far.transform.position = new Vector3(0f, 0f, 400f);

            Host.Step();
            Assert.True(boss.skillLocator.secondary.ExecuteIfReady());
            Host.Step();
            Assert.IsType<Secondary>(weapon.state);
            GameObject target = Game.Spawned("OrbTargetRef").Single();
            // Single proves that only one target marker exists, placed at the near player.
            Assert.Equal(near.transform.position, target.transform.position);
            Host.Run(12f);
            Assert.False(target);
            // After 12 seconds the marker is destroyed, and one acid pool and one infestor are
            // left where the near player stands.
            Assert.Equal(near.transform.position, Game.Spawned("SBarnacleBossAcidPoolProjectile").Single().transform.position);
            Assert.Single(Game.Bodies("BeegInfestorBody"));

            // With both players 400 units away, the state starts but places no marker.
            near.transform.position = far.transform.position;
            weapon.SetNextState(new Secondary());
            Host.Step();
            Assert.Empty(Game.Spawned("OrbTargetRef"));

            far.transform.position = Vector3.zero;
            // Off the server the state is still entered, but no marker is spawned; finally turns
            // the server flag back on so later tests run as server.
            NetworkServer.active = false;
            try
            {
                weapon.SetNextState(new Secondary());
                Host.Step();
                Assert.IsType<Secondary>(weapon.state);
                Assert.Empty(Game.Spawned("OrbTargetRef"));
            }
            finally
            {
                NetworkServer.active = true;
            }
        }

        [Fact]
        public void SpecialIsPickedOnlyAtOrBelowThreeQuartersHealthAndSpawnsLarvae()
        {
            // At this attack speed the special's own length would fall below its spawn delay.
            Game.Load(("Base Attack Speed", "1.5"));
            Game.StartRun(2);
            CharacterBody boss = Game.Spawn(Prefabs.SBarnacleSpawnCard, Vector3.zero);
            EntityStateMachine weapon = Game.Machine(boss, "Weapon");

            boss.healthComponent.health = boss.healthComponent.fullHealth * 0.8f;
            // At 80% health the special is never chosen within 12 seconds, but at exactly 75% it
            // is.
            Assert.False(Game.RunUntil(() => weapon.state is Special, 12f));
            boss.healthComponent.health = boss.healthComponent.fullHealth * 0.75f;
            Assert.True(Game.RunUntil(() => weapon.state is Special, 12f));

            // The larvae must appear between 1.4 and 1.6 seconds into the special.
            Host.Run(1.4f);
            Assert.Empty(Game.Bodies("AcidLarvaBody"));
            Host.Run(0.2f);
            CharacterBody[] larvae = Game.Bodies("AcidLarvaBody");
            Assert.Equal(2, larvae.Length);
            // The mask lets other flags be set too, but both Void and IgnoreFallDamage must be
            // present.
            Assert.All(larvae, l => Assert.Equal(CharacterBody.BodyFlags.Void | CharacterBody.BodyFlags.IgnoreFallDamage, l.bodyFlags & (CharacterBody.BodyFlags.Void | CharacterBody.BodyFlags.IgnoreFallDamage)));
        }

        [Fact]
        public void InfestorLeapEndsOnLandingOnlyAfterATenthOfASecond()
        {
            Game.Load();
            Game.StartRun(1);
            CharacterBody infestor = Game.Spawn(Prefabs.InfestorSpawnCard, new Vector3(0f, 0f, 90f));
            EntityStateMachine body = Game.Machine(infestor, "Body");
            Assert.True(Game.RunUntil(() => body.state is FixedInfest, 1f));
            Host.Step();
            CharacterMotor motor = infestor.GetComponent<CharacterMotor>();
            // Putting the infestor at ground height with no velocity and marking it grounded
            // simulates a landing.
            infestor.transform.position = new Vector3(infestor.transform.position.x, 0f, infestor.transform.position.z);
            motor.velocity = Vector3.zero;
            motor.isGrounded = true;

            // At 0.04 seconds after landing the leap still holds; by 0.14 seconds the body is back
            // in its main state.
            Host.Run(0.04f);
            Assert.IsType<FixedInfest>(body.state);
            Host.Run(0.1f);
            Assert.IsType<GenericCharacterMain>(body.state);
        }
    }
}
